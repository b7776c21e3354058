/*
 * Builds a tree of BodyStructure wrappers from a fetched MailKit BodyPart. The internal
 * constructor reads the part behind a handle and hands it to the private constructor, which
 * recurses into the children of a multipart and into the body of an embedded message. The content
 * type and disposition each become a new content-field handle built by ContentFieldData.Add, and
 * the languages become a new string-list handle. An embedded message's envelope is filled into a
 * native struct whose string buffers are freed once FetchEnvelopeData has been built from it.
 */
namespace Beldevia.Imap
{
  using System;
  using System.Collections.Generic;
  using Beldevia.Mime;
  using MailKit;

  public partial class BodyStructure
  {
    /// <summary>
    /// Takes over the handle of a fetched body structure (a MailKit BodyPart).
    /// </summary>
    internal unsafe BodyStructure(UInt32 inBodyStructure)
      : this(NativeMethods.Get<BodyPart>((void *)inBodyStructure))
    {
      // The chained constructor has already walked the whole part tree by the time this body runs,
      // so the reference to the handle is released here.
      NativeMethods.BeldeviaObjectRelease((void *)inBodyStructure);
    }

    private unsafe BodyStructure(BodyPart inPart)
    {
      // Every kind of part gets its content type, parameters included, before the branch on its
      // kind.
      mContentType = Field(inPart.ContentType.MimeType, inPart.ContentType.Parameters);
      // A multipart takes the first branch. Every other part is read as a BodyPartBasic.
      BodyPartMultipart multipart = inPart as BodyPartMultipart;
      BodyPartBasic basic = inPart as BodyPartBasic;
      if (multipart != null)
      {
        mBodyType = (UInt32)EnumBodyType.Multipart;
        mMultipart = new Multipart();
        mMultipart.mSubParts = new BodyStructure[multipart.BodyParts.Count];
        for (int i = 0; i < mMultipart.mSubParts.Length; i++)
        {
          // Recursion keeps the server's order of the children, and its depth follows the nesting
          // of the message.
          mMultipart.mSubParts[i] = new BodyStructure(multipart.BodyParts[i]);
        }
        // A multipart only gets disposition, languages and location. The return skips the ID,
        // description, encoding and size that basic parts carry.
        Describe(multipart.ContentDisposition, multipart.ContentLanguage, multipart.ContentLocation);
        return;
      }
      Describe(basic.ContentDisposition, basic.ContentLanguage, basic.ContentLocation);
      mContentID = basic.ContentId;
      mContentDescription = basic.ContentDescription;
      mContentTransferEncoding = basic.ContentTransferEncoding;
      mContentMD5 = basic.ContentMd5;
      mSize = basic.Octets;
      // Text and message parts are kinds of basic part. A basic part that is neither of the two
      // becomes EnumBodyType.Basic.
      BodyPartText text = inPart as BodyPartText;
      BodyPartMessage message = inPart as BodyPartMessage;
      if (text != null)
      {
        mBodyType = (UInt32)EnumBodyType.Text;
        mText = new Text();
        mText.mLines = text.Lines;
      }
      else if (message != null)
      {
        mBodyType = (UInt32)EnumBodyType.Message;
        mMessage = new Message();
        mMessage.mLines = message.Lines;
        // The embedded message's own body is walked with the same constructor, so a forwarded
        // message yields a nested tree.
        mMessage.mBody = message.Body == null ? null : new BodyStructure(message.Body);
        if (message.Envelope != null)
        {
          // Collects every native string that FillEnvelope allocates. The finally block frees them
          // whether or not building the wrapper throws.
          List<IntPtr> buffers = new List<IntPtr>();
          BeldeviaFetchEnvelopeData envelope = new BeldeviaFetchEnvelopeData();
          try
          {
            ImapSession.FillEnvelope(message.Envelope, &envelope, buffers);
            mMessage.mEnvelope = new FetchEnvelopeData(&envelope);
          }
          finally
          {
            NativeMethods.Free(buffers);
          }
        }
      }
      else
      {
        mBodyType = (UInt32)EnumBodyType.Basic;
        mBasic = new Basic();
      }
    }

    private void Describe(MimeKit.ContentDisposition inDisposition, string[] inLanguages, Uri inLocation)
    {
      if (inDisposition != null)
      {
        mContentDisposition = Field(inDisposition.Disposition, inDisposition.Parameters);
      }
      if (inLanguages != null)
      {
        // The languages are copied into a new list, and the handle of that list is what the
        // StringList wrapper receives.
        mLanguages = new StringList(NewHandle(new List<string>(inLanguages)));
      }
      // A missing location leaves mLocationURI null rather than an empty string.
      mLocationURI = inLocation == null ? null : inLocation.ToString();
    }

    private static unsafe UInt32 NewHandle(object inObject)
    {
      return (UInt32)NativeMethods.Add(inObject);
    }

    private static unsafe ContentField Field(string inValue, MimeKit.ParameterList inParameters)
    {
      // Each call creates a new ContentFieldData with its own copy of the parameters, so the
      // wrapper shares nothing with the MimeKit part.
      return new ContentField((UInt32)ContentFieldData.Add(inValue, inParameters));
    }
  }
}
