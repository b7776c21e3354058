namespace Beldevia.Imap
{
  using System;
  using System.Runtime.InteropServices;
  using Beldevia;
  using Beldevia.Mime;
  using Exception = Beldevia.Exception;


  /// <summary>
  ///   <para> An imap response text.</para>
  /// </summary>
  public class ResponseText: IDisposable
  {
    private UInt32 mCode;
    private String mCodeText;
    private String mReadableText;
    /// <summary>
    ///   <para> An imap response text.</para>
    /// </summary>
    public  UInt32 Code
    {
      get
      {
        return mCode;
      }
    }

    /// <summary>
    ///   <para>  Value of response code, just for special code: apnd_TryCreate,
    /// autoExpunge, badCharset, referral and unknown. </para>
    /// </summary>
    public  String CodeText
    {
      get
      {
        return mCodeText;
      }
    }

    /// <summary>
    ///   <para>  Readable response text or alert message </para>
    /// </summary>
    public  String Text
    {
      get
      {
        return mText;
      }
    }
    private String mText;

    /// <summary>
    ///   <para>  Value of response code, used for aott_FetchResponse, aott_ExistsResponse
    /// and aott_ExpungeResponse </para>
    /// </summary>
    public  UInt32 Number
    {
      get
      {
        return mNumber;
      }
    }

    private UInt32 mNumber;
    /// <summary>
    ///   <para>  Value of response code, used for aott_FetchResponse, aott_ExistsResponse
    /// and aott_ExpungeResponse </para>
    /// </summary>
    public  UidPlus TextUidPlus
    {
      get
      {
        return mUidPlus;
      }
    }
    private UidPlus mUidPlus;

    /// <summary>
    ///   <para>  Value of response code, used for aott_FetchResponse, aott_ExistsResponse
    /// and aott_ExpungeResponse </para>
    /// </summary>
    public  Flags PermanentFlags
    {
      get
      {
        return mPermanentFlags;
      }
    }
    private Flags mPermanentFlags;

    /// <summary>
    ///   <para>  Value of response code, used for aott_alert, aott_parse, aott_permanentFlags,
    /// aott_capability and aott_modified  </para>
    /// </summary>
    public  StringList List
    {
      get
      {
        return mList;
      }
    }
    private StringList mList;

    /// <summary>
    ///   <para>  Readable response text.</para>
    /// </summary>
    public  String ReadableText
    {
      get
      {
        return mReadableText;
      }
    }
    /// <summary>
    /// Copies every field it needs out of the native struct at once, so the object stays valid
    /// after the engine frees or reuses the reply memory. codeText and readableText are always read
    /// as null-terminated strings, whatever the code.
    /// </summary>
    internal     unsafe  ResponseText(BeldeviaResponseText * inResponseText)
    {
      mCode = inResponseText->code;
      mCodeText = new String(inResponseText->codeText);
      mReadableText = new String(inResponseText->readableText);
      mText = null;
      mNumber = 0;
      mUidPlus = null;
      mPermanentFlags = null;
      mList = null;
      // Exactly one of Text, List, PermanentFlags, Number or TextUidPlus is filled, chosen by
      // mCode. Codes not listed here leave all five null or zero. A new code needs its own case,
      // or its payload is dropped.
      switch (mCode)
      {
        case (UInt32)EnumImapStatusResponseCodes.XUserDefinedCode:
        {
          mText = new String(inResponseText->text);
          break;
        }
        case (UInt32)EnumImapStatusResponseCodes.BadCharsetCode:
        case (UInt32)EnumImapStatusResponseCodes.CapabilityCode:
        {
          // The bad charset and capability codes share the same list payload. The pointer is
          // passed on without a null check, so the engine must supply a list for these codes.
          mList = new StringList((IntPtr)inResponseText->list);
          break;
        }
        case (UInt32)EnumImapStatusResponseCodes.PermanentFlagsCode:
        {
          // The flags and uidPlus members sit inline in the native struct, so their address is
          // taken here instead of reading a pointer field.
          mPermanentFlags = new Flags(&inResponseText->flags);
          break;
        }
        case (UInt32)EnumImapStatusResponseCodes.UIDNextCode:
        case (UInt32)EnumImapStatusResponseCodes.UIDValidityCode:
        case (UInt32)EnumImapStatusResponseCodes.UnseenCode:
        {
          // These codes carry only a number. For example, UIDVALIDITY with number 5 sets Number
          // to 5 and leaves the other payload fields null.
          mNumber = inResponseText->number;
          break;
        }
        case (UInt32)EnumImapStatusResponseCodes.AppendUIDCode:
        case (UInt32)EnumImapStatusResponseCodes.CopyUIDCode:
        {
          mUidPlus = new UidPlus(&inResponseText->uidPlus);
          break;
        }
      }
    }
    /// <summary>
    ///   <para>  Dispose the object.</para>
    /// </summary>
    protected virtual void Dispose(Boolean disposing)
    {
    }
    /// <summary>
    ///   <para>  Dispose the object.</para>
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  ///   <para> Server return the response to login or a command.</para>
  /// </summary>
  /// <remarks>
  ///   Server continue to accept command only when the response type is ResponseStatus.
  ///   Server return BYE to close the session.
  /// </remarks>
  /// <see cref="ImapSession.Login"/>
  /// <see cref="ImapSession.StartAppend"/>
  /// <see cref="ImapSession.EndAppend"/>
  /// <see cref="ImapSession.Check"/>
  /// <see cref="ImapSession.Close"/>
  /// <see cref="ImapSession.Expunge"/>
  /// <see cref="ImapSession.Logout"/>
  /// <see cref="ImapSession.Noop"/>
  /// <see cref="ImapSession.Copy"/>
  /// <see cref="ImapSession.Store"/>
  /// <see cref="ImapSession.UidCopy"/>
  /// <see cref="ImapSession.UidStore"/>
  public class StatusResponse
  {
    private UInt32 mResponseType;
    /// <summary>
    ///   <para> Server return the response to login or a command.</para>
    /// </summary>
    /// <remarks>
    ///   Server continue to accept command only when the response type is ResponseStatus.
    ///   Server return BYE to close the session.
    /// </remarks>
    /// <see cref="ImapSession.Login"/>
    /// <see cref="ImapSession.StartAppend"/>
    /// <see cref="ImapSession.EndAppend"/>
    /// <see cref="ImapSession.Check"/>
    /// <see cref="ImapSession.Close"/>
    /// <see cref="ImapSession.Expunge"/>
    /// <see cref="ImapSession.Logout"/>
    /// <see cref="ImapSession.Noop"/>
    /// <see cref="ImapSession.Copy"/>
    /// <see cref="ImapSession.Store"/>
    /// <see cref="ImapSession.UidCopy"/>
    /// <see cref="ImapSession.UidStore"/>
    public  UInt32 ResponseType
    {
      get
      {
        return mResponseType;
      }
    }

    private ResponseText mResponseText;
    /// <summary>
    ///   <para> Server return the response to login or a command.</para>
    /// </summary>
    /// <remarks>
    ///   Server continue to accept command only when the response type is ResponseStatus.
    ///   Server return BYE to close the session.
    /// </remarks>
    /// <see cref="ImapSession.Login"/>
    /// <see cref="ImapSession.StartAppend"/>
    /// <see cref="ImapSession.EndAppend"/>
    /// <see cref="ImapSession.Check"/>
    /// <see cref="ImapSession.Close"/>
    /// <see cref="ImapSession.Expunge"/>
    /// <see cref="ImapSession.Logout"/>
    /// <see cref="ImapSession.Noop"/>
    /// <see cref="ImapSession.Copy"/>
    /// <see cref="ImapSession.Store"/>
    /// <see cref="ImapSession.UidCopy"/>
    /// <see cref="ImapSession.UidStore"/>
    public  ResponseText StatusResponseText
    {
      get
      {
        return mResponseText;
      }
    }
    /// <summary>
    /// The response text is embedded in the native status struct, so it is wrapped by address. The
    /// wrapper copies its strings immediately.
    /// </summary>
    internal     unsafe  StatusResponse(BeldeviaStatusResponse * inResponse)
    {
      mResponseType = inResponse->responseType;
      mResponseText = new ResponseText(&inResponse->responseText);
    }

  }

  /// <summary>
  ///   <para> Response for command CAPABILITY.</para>
  /// </summary>
  /// <see cref="ImapSession.SendCapability"/>
  public class CapabilityResponse
  {
    private StringList mCapabilities;
    /// <summary>
    ///   <para> Response for command CAPABILITY.</para>
    /// </summary>
    /// <see cref="ImapSession.SendCapability"/>
    public  StringList Capabilities
    {
      get
      {
        return mCapabilities;
      }
    }
    internal     unsafe  CapabilityResponse(BeldeviaCapabilityResponse * inResponse)
    {
      mCapabilities = new StringList((IntPtr)inResponse->capabilities);
    }
  }

  /// <summary>
  ///   <para> Response for command LIST.</para>
  /// </summary>
  /// <see cref="ImapSession.List"/>
  public class ListResponse
  {
    /// <summary>
    ///   <para>  Attributes of mailbox </para>
    /// </summary>
    public  UInt32 Attributes
    {
      get
      {
        return mAttributes;
      }
    }
    private UInt32 mAttributes;
    /// <summary>
    ///   <para>  Custom attributes of mailbox, will set to nil if attributes has
    /// no flag mailboxCustomAttributes </para>
    /// </summary>
    public  StringList CustomAttributes
    {
      get
      {
        return mCustomAttributes;
      }
    }
    private StringList mCustomAttributes;
    /// <summary>
    ///   <para>  Delimiter of receiver </para>
    /// </summary>
    public  Char Delimiter
    {
      [return:MarshalAs(UnmanagedType.U2)]
      get
      {
        return mDelimiter;
      }
    }
    private Char mDelimiter;
    /// <summary>
    ///   <para>  Name of mailbox </para>
    /// </summary>
    public  String MailboxName
    {
      get
      {
        return mMailboxName;
      }
    }
    private String mMailboxName;
    internal     unsafe  ListResponse(BeldeviaListResponse * inResponse)
    {
      // Attributes is a bit set. CustomAttributes is built only when the native pointer is
      // non-zero.
      mAttributes = inResponse->attributes;
      // Pointers are carried through UInt32, which assumes 32-bit addresses; on a 64-bit process
      // the cast would cut the pointer.
      UInt32 customAttributes = (UInt32)inResponse->customAttributes;
      if (customAttributes != 0)
      {
        mCustomAttributes = new StringList((IntPtr)customAttributes);
      }
      else
      {
        mCustomAttributes = null;
      }
      // The native delimiter is widened straight to Char with no charset conversion, so only
      // single-byte delimiter values come through unchanged.
      mDelimiter = (Char)inResponse->delimiter;
      mMailboxName = new String(inResponse->mailboxName);
    }
  }

  /// <summary>
  ///   <para> Response for command STATUS.</para>
  /// </summary>
  /// <see cref="ImapSession.Status"/>
  public class MailboxStatusResponse
  {
    private String mMailboxName;
    /// <summary>
    ///   <para>  Name of mailbox </para>
    /// </summary>
    public  String MailboxName
    {
      get
      {
        return mMailboxName;
      }
    }
    private UInt32 mMessages;
    /// <summary>
    ///   <para>  Messages of mailbox </para>
    /// </summary>
    public  UInt32 Messages
    {
      get
      {
        return mMessages;
      }
    }
    private UInt32 mRecent;
    /// <summary>
    ///   <para>  Recent of mailbox </para>
    /// </summary>
    public  UInt32 Recent
    {
      get
      {
        return mRecent;
      }
    }
    private UInt32 mUidNext;
    /// <summary>
    ///   <para>  UidNext of mailbox </para>
    /// </summary>
    public  UInt32 UidNext
    {
      get
      {
        return mUidNext;
      }
    }
    private UInt32 mUidValidity;
    /// <summary>
    ///   <para>  Uid validity of mailbox </para>
    /// </summary>
    public  UInt32 UidValidity
    {
      get
      {
        return mUidValidity;
      }
    }
    private UInt32 mUnseen;
    /// <summary>
    ///   <para>  Number of messages which are not seen of mailbox </para>
    /// </summary>
    public  UInt32 Unseen
    {
      get
      {
        return mUnseen;
      }
    }
    internal     unsafe  MailboxStatusResponse(BeldeviaMailboxStatusResponse * inResponse)
    {
      mMailboxName = new String(inResponse->mailboxName);
      mMessages = inResponse->messages;
      mRecent = inResponse->recent;
      mUidNext = inResponse->uidNext;
      mUidValidity = inResponse->uidValidity;
      mUnseen = inResponse->unseen;
    }

  }

  /// <summary>
  ///   <para> Response for command SEARCH.</para>
  /// </summary>
  /// <see cref="ImapSession.SearchByCharset"/>
  /// <see cref="ImapSession.UidSearchByCharset"/>
  public class SearchResponse
  {
    private ImapSequenceSet mMessages;
    /// <summary>
    ///   <para>  Sequence set of messages </para>
    /// </summary>
    public  ImapSequenceSet Messages
    {
      get
      {
        return mMessages;
      }
    }
    internal     unsafe  SearchResponse(BeldeviaSearchResponse * inResponse)
    {
      // A zero pointer means the server matched no messages, and Messages is then null rather than
      // an empty set.
      UInt32 messages = (UInt32)inResponse->messages;
      if (messages != 0)
      {
        mMessages = new ImapSequenceSet(messages);
      }
      else
      {
        mMessages = null;
      }
    }
  }

  /// <summary>
  ///   <para> Response for command FLAG.</para>
  /// </summary>
  /// <see cref="ImapSession.Flags"/>
  public class FlagsResponse: Flags
  {
    /// <summary>
    /// The flags are read from the native struct by the Flags base constructor. This type only
    /// gives the FETCH-independent FLAGS reply its own name.
    /// </summary>
    internal     unsafe  FlagsResponse(BeldeviaFlags * inResponse)
                      :
                      base(inResponse)
    {
    }
  }

  /// <summary>
  ///   <para> Response for command with a number result.</para>
  /// </summary>
  /// <see cref="ImapSession.Append"/>
  public class NumberResponse
  {
    private UInt32 mNumber;
    /// <summary>
    ///   <para> Result number</para>
    /// </summary>
    public  UInt32 Number
    {
      get
      {
        return mNumber;
      }
    }
    internal     unsafe  NumberResponse(BeldeviaNumberResponse * inResponse)
    {
      mNumber = inResponse->number;
    }
  }

  /// <summary>
  ///   <para>  Added response type in version 0.9.7</para>
  /// </summary>
  public class ContinueRequestResponse
  {
    private ResponseText mResponseText;
    /// <summary>
    ///   <para>  Added response type in version 0.9.7</para>
    /// </summary>
    public  ResponseText ContinueRequestResponseText
    {
      get
      {
        return mResponseText;
      }
    }
  }

  /// <summary>
  ///   <para> Envelope of fetch response.</para>
  /// </summary>
  /// <see cref="ImapSession.Fetch"/>
  /// <see cref="ImapSession.UidFetch"/>
  public class FetchEnvelopeData
  {
    /// <summary>
    ///   <para>  Date of message </para>
    /// </summary>
    public  String Date
    {
      get
      {
        return mDate;
      }
    }
    private String mDate;
    /// <summary>
    ///   <para>  Subject of message </para>
    /// </summary>
    public  String Subject
    {
      get
      {
        return mSubject;
      }
    }
    private String mSubject;
    /// <summary>
    ///   <para>  From of message </para>
    /// </summary>
    public  ContactList From
    {
      get
      {
        return mFrom;
      }
    }
    private ContactList mFrom;
    /// <summary>
    ///   <para>  Sender of message </para>
    /// </summary>
    public  ContactList Sender
    {
      get
      {
        return mSender;
      }
    }
    private ContactList mSender;
    /// <summary>
    ///   <para>  Reply-to of message </para>
    /// </summary>
    public  ContactList ReplyTo
    {
      get
      {
        return mReplyTo;
      }
    }
    private ContactList mReplyTo;
    /// <summary>
    ///   <para>  To of message </para>
    /// </summary>
    public  ContactList To
    {
      get
      {
        return mTo;
      }
    }
    private ContactList mTo;
    /// <summary>
    ///   <para>  Cc of message </para>
    /// </summary>
    public  ContactList CC
    {
      get
      {
        return mCC;
      }
    }
    private ContactList mCC;
    /// <summary>
    ///   <para>  Bcc of message </para>
    /// </summary>
    public  ContactList BCC
    {
      get
      {
        return mBCC;
      }
    }
    private ContactList mBCC;
    /// <summary>
    ///   <para>  In-reply-to of message </para>
    /// </summary>
    public  String InReplyTo
    {
      get
      {
        return mInReplyTo;
      }
    }
    private String mInReplyTo;
    /// <summary>
    ///   <para>  Message id od message </para>
    /// </summary>
    public  String MessageID
    {
      get
      {
        return mMessageID;
      }
    }
    private String mMessageID;
    /// <summary>
    /// Every field starts as null, and each one is filled only when its native pointer is non-zero.
    /// Absent envelope parts therefore stay null instead of becoming empty strings or empty lists.
    /// </summary>
    internal     unsafe  FetchEnvelopeData(BeldeviaFetchEnvelopeData * inData)
    {
      mDate = null;
      mSubject = null;
      mFrom = null;
      mSender = null;
      mReplyTo = null;
      mTo = null;
      mCC = null;
      mBCC = null;
      mInReplyTo = null;
      mMessageID = null;
      sbyte * date = inData->date;
      if (date != null)
      {
        mDate = new String(date);
      }
      sbyte * subject = inData->subject;
      if (subject != null)
      {
        mSubject = new String(subject);
      }
      UInt32 from = (UInt32)inData->from;
      if (from != 0)
      {
        mFrom = new ContactList(from);
      }
      UInt32 sender = (UInt32)inData->sender;
      if (sender != 0)
      {
        mSender = new ContactList(sender);
      }
      UInt32 replyTo = (UInt32)inData->replyTo;
      if (replyTo != 0)
      {
        mReplyTo = new ContactList(replyTo);
      }
      UInt32 to = (UInt32)inData->to;
      if (to != 0)
      {
        mTo = new ContactList(to);
      }
      UInt32 cc = (UInt32)inData->cc;
      if (cc != 0)
      {
        mCC = new ContactList(cc);
      }
      UInt32 bcc = (UInt32)inData->bcc;
      if (bcc != 0)
      {
        mBCC = new ContactList(bcc);
      }
      sbyte * inReplyTo = inData->inReplyTo;
      if (inReplyTo != null)
      {
        mInReplyTo = new String(inReplyTo);
      }
      sbyte * messageID = inData->messageID;
      if (messageID != null)
      {
        mMessageID = new String(messageID);
      }
    }
  }

  /// <summary>
  ///   <para> The section of body.</para>
  /// </summary>
  /// <see cref="FetchResponse.sections"/>
  public class BodySectionData
  {
    /// <summary>
    ///   <para>  Section </para>
    /// </summary>
    public  String Section
    {
      get
      {
        return mSection;
      }
    }
    private String mSection;
    /// <summary>
    ///   <para>  Origin of data </para>
    /// </summary>
    public  UInt32 DataOrigin
    {
      get
      {
        return mDataOrigin;
      }
    }
    private UInt32 mDataOrigin;
    /// <summary>
    ///   <para>  Data of section </para>
    /// </summary>
    public  Byte[] Data
    {
      get
      {
        return mData;
      }
    }
    private Byte[] mData;
    /// <summary>
    /// The section bytes are copied into a managed array so they outlive the native reply. A length
    /// of 0 gives an empty array, and a negative length throws from the array allocation.
    /// </summary>
    internal     unsafe  BodySectionData(BeldeviaBodySectionData * inData)
    {
      mSection = new String(inData->section);
      mDataOrigin = inData->dataOrigin;
      mData = new Byte[inData->dataLength];
      IntPtr sectionDataPtr = new IntPtr(inData->data);
      Marshal.Copy(sectionDataPtr, mData, 0, inData->dataLength);
    }
  }

  /// <summary>
  ///   <para> Body structure of fetch response.</para>
  /// </summary>
  /// <see cref="ImapSession.Fetch"/>
  /// <see cref="ImapSession.UidFetch"/>
  /// <see cref="FetchResponse.Body"/>
  /// <see cref="FetchResponse.FetchBodyStructure"/>
  public partial class BodyStructure
  {
    private UInt32 mBodyType;
    /// <summary>
    ///   <para>  Type of content </para>
    /// </summary>
    public  UInt32 BodyType
    {
      get
      {
        return mBodyType;
      }
    }
    private ContentField mContentType;
    /// <summary>
    ///   <para>  Content type data </para>
    /// </summary>
    public  ContentField ContentType
    {
      get
      {
        return mContentType;
      }
    }
    private ContentField mContentDisposition;
    /// <summary>
    ///   <para>  Content Disposition data </para>
    /// </summary>
    public  ContentField ContentDisposition
    {
      get
      {
        return mContentDisposition;
      }
    }
    private StringList mLanguages;
    /// <summary>
    ///   <para>  Language data, nil of not set </para>
    /// </summary>
    public  StringList Languages
    {
      get
      {
        return mLanguages;
      }
    }
    private String mLocationURI;
    /// <summary>
    ///   <para>  Location URI, nil of not set </para>
    /// </summary>
    public  String LocationURI
    {
      get
      {
        return mLocationURI;
      }
    }
    private String mContentMD5;
    /// <summary>
    ///   <para>  Content MD5, nil of not set </para>
    /// </summary>
    public  String ContentMD5
    {
      get
      {
        return mContentMD5;
      }
    }
    private UInt32 mSize;
    /// <summary>
    ///   <para>  Size of content, 0 of not set </para>
    /// </summary>
    public  UInt32 Size
    {
      get
      {
        return mSize;
      }
    }
    private String mContentID;
    /// <summary>
    ///   <para>  Content ID, nil of not set </para>
    /// </summary>
    public  String ContentID
    {
      get
      {
        return mContentID;
      }
    }
    private String mContentDescription;
    /// <summary>
    ///   <para>  Content description, nil of not set </para>
    /// </summary>
    public  String ContentDescription
    {
      get
      {
        return mContentDescription;
      }
    }
    private String mContentTransferEncoding;
    /// <summary>
    ///   <para>  Content transfer encoding, nil of not set </para>
    /// </summary>
    public  String ContentTransferEncoding
    {
      get
      {
        return mContentTransferEncoding;
      }
    }

    /// <summary>
    ///   <para> Information of multipart body.</para>
    /// </summary>
    /// <see cref="BodyStructure.multipart"/>
    public class Multipart
    {
      internal  BodyStructure[] mSubParts;
      /// <summary>
      ///   <para>  Sub parts </para>
      /// </summary>
      public  BodyStructure[] SubParts
      {
        get
        {
          return mSubParts;
        }
      }
    }
    private Multipart mMultipart;
    /// <summary>
    ///   <para>  Valid of type is aot_multipart </para>
    /// </summary>
    public  Multipart multipart
    {
      get
      {
        return mMultipart;
      }
    }

    /// <summary>
    ///   <para> Information of multipart body.</para>
    /// </summary>
    /// <see cref="BodyStructure.basic"/>
    public class Basic
    {
    }
    private Basic mBasic;
    /// <summary>
    ///   <para>  Valid of type is aot_basic </para>
    /// </summary>
    public  Basic basic
    {
      get
      {
        return mBasic;
      }
    }

    /// <summary>
    ///   <para> Information of multipart body.</para>
    /// </summary>
    /// <see cref="BodyStructure.text"/>
    public class Text
    {
      internal UInt32 mLines;
      /// <summary>
      ///   <para>  Response lines </para>
      /// </summary>
      public  UInt32 Lines
      {
        get
        {
          return mLines;
        }
      }
    }
    private Text mText;
    /// <summary>
    ///   <para>  Valid of type is aot_text </para>
    /// </summary>
    public  Text text
    {
      get
      {
        return mText;
      }
    }

    /// <summary>
    ///   <para> Information of message body.</para>
    /// </summary>
    /// <see cref="BodyStructure.message"/>
    public class Message
    {
      internal FetchEnvelopeData mEnvelope;
      /// <summary>
      ///   <para>  Envelope </para>
      /// </summary>
      public  FetchEnvelopeData Envelope
      {
        get
        {
          return mEnvelope;
        }
      }
      internal UInt32 mLines;
      /// <summary>
      ///   <para>  Response lines.</para>
      /// </summary>
      public  UInt32 Lines
      {
        get
        {
          return mLines;
        }
      }
      internal BodyStructure mBody;
      /// <summary>
      ///   <para>  Body structure </para>
      /// </summary>
      public  BodyStructure Body
      {
        get
        {
          return mBody;
        }
      }
    }
    private Message mMessage;
    /// <summary>
    ///   <para>  Valid of type is aot_message </para>
    /// </summary>
    public  Message message
    {
      get
      {
        return mMessage;
      }
    }
  }

  /// <summary>
  ///   <para> Response for command FETCH.</para>
  /// </summary>
  /// <see cref="ImapSession.Fetch"/>
  /// <see cref="ImapSession.UidFetch"/>
  public class FetchResponse
  {
    private UInt32 mMessageNumber;
    /// <summary>
    ///   <para>  Message number</para>
    /// </summary>
    public  UInt32 MessageNumber
    {
      get
      {
        return mMessageNumber;
      }
    }
    private Flags mFlags;
    /// <summary>
    ///   <para>  message flags </para>
    /// </summary>
    public  Flags MessageFlags
    {
      get
      {
        return mFlags;
      }
    }
    private FetchEnvelopeData mEnvelope;
    /// <summary>
    ///   <para>  Envelope of message </para>
    /// </summary>
    public  FetchEnvelopeData Envelope
    {
      get
      {
        return mEnvelope;
      }
    }
    private String mInternalDate;
    /// <summary>
    ///   <para>  Internal date of message </para>
    /// </summary>
    public  String InternalDate
    {
      get
      {
        return mInternalDate;
      }
    }
    private UInt32 mUid;
    /// <summary>
    ///   <para>  Message uid </para>
    /// </summary>
    public  UInt32 Uid
    {
      get
      {
        return mUid;
      }
    }
    private UInt32 mRfc822Size;
    /// <summary>
    ///   <para>  Length of the message RFC822 encoding. </para>
    /// </summary>
    public  UInt32 Rfc822Size
    {
      get
      {
        return mRfc822Size;
      }
    }
    private Byte[] mRfc822;
    /// <summary>
    ///   <para>  RFC822 message data </para>
    /// </summary>
    public  Byte[] Rfc822
    {
      get
      {
        return mRfc822;
      }
    }
    private Byte[] mRfc822Header;
    /// <summary>
    ///   <para>  RFC822 header data </para>
    /// </summary>
    public  Byte[] Rfc822Header
    {
      get
      {
        return mRfc822Header;
      }
    }
    private Byte[] mRfc822Text;
    /// <summary>
    ///   <para>  RFC822  text data </para>
    /// </summary>
    public  Byte[] Rfc822Text
    {
      get
      {
        return mRfc822Text;
      }
    }

    private BodySectionData[] mSections;
    /// <summary>
    ///   <para>  Message sections </para>
    /// </summary>
    public  BodySectionData[] sections
    {
      get
      {
        return mSections;
      }
    }
    private BodyStructure mBody;
    /// <summary>
    ///   <para>  Message body </para>
    /// </summary>
    public  BodyStructure Body
    {
      get
      {
        return mBody;
      }
    }
    private BodyStructure mBodyStructure;
    /// <summary>
    ///   <para>  Message body structure </para>
    /// </summary>
    public  BodyStructure FetchBodyStructure
    {
      get
      {
        return mBodyStructure;
      }
    }
    /// <summary>
    /// Flags and envelope are always built, from structs embedded by value. Every pointer-based
    /// member stays null unless its native pointer is set.
    /// </summary>
    internal     unsafe  FetchResponse(BeldeviaFetchResponse * inResponse)
    {
      mMessageNumber = inResponse->messageNumber;
      mFlags = new Flags(&inResponse->messageFlags);
      mEnvelope = new FetchEnvelopeData(&inResponse->envelope);
      mInternalDate = null;
      mUid = inResponse->uid;
      mRfc822Size = inResponse->rfc822Size;
      mRfc822 = null;
      mRfc822Header = null;
      mRfc822Text = null;
      mSections = null;
      mBody = null;
      mBodyStructure = null;
      sbyte * internalDate = inResponse->internalDate;
      if (internalDate != null)
      {
        mInternalDate = new String(internalDate);
      }
      // Each RFC822 part is copied only when its data pointer is non-null, so an unrequested part
      // stays null rather than becoming an empty array.
      CopyRFC822Data(ref mRfc822, &inResponse->rfc822);
      CopyRFC822Data(ref mRfc822Header, &inResponse->rfc822Header);
      CopyRFC822Data(ref mRfc822Text, &inResponse->rfc822Text);
      // mSections is always allocated, so no sections gives an empty array, not null. The loop
      // bound rereads sectionCount, so it must match the count used to size the array.
      Int32 sections = inResponse->sectionCount;
      mSections = new BodySectionData[sections];
      UInt32 sectionIndex = 0;
      if (sectionIndex < (UInt32)sections)
      {
        BeldeviaBodySectionData * sectionPointer = inResponse->sections;
        while (sectionIndex < (UInt32)inResponse->sectionCount)
        {
          // The native sections form a contiguous array, stepped through by pointer arithmetic.
          mSections[sectionIndex] = new BodySectionData(sectionPointer + sectionIndex);
          sectionIndex = sectionIndex + 1;
        }
      }
      UInt32 body = (UInt32)inResponse->body;
      if (body != 0)
      {
        mBody = new BodyStructure(body);
      }
      UInt32 bodyStructure = (UInt32)inResponse->bodyStructure;
      if (bodyStructure != 0)
      {
        mBodyStructure = new BodyStructure(bodyStructure);
      }
    }
    /// <summary>
    /// dest is reset first, so a null source always leaves the target null even when it held an
    /// earlier value.
    /// </summary>
    internal     unsafe  void CopyRFC822Data(ref Byte[]  dest, BeldeviaRFC822Data * source)
    {
      dest = null;
      if (source->data != null)
      {
        dest = new Byte[source->length];
        IntPtr sourcePtr = new IntPtr(source->data);
        Marshal.Copy(sourcePtr, dest, 0, source->length);
      }
    }
  }

  /// <summary>
  ///   <para> Flags and data for command STORE.</para>
  /// </summary>
  /// <see cref="ImapSession.Store"/>
  /// <see cref="ImapSession.UidStore"/>
  public class StoreMessageData: IDisposable
  {
    /// <summary>
    /// mData is the only native memory this class owns. It is released through ClearCData by both
    /// Dispose and the finalizer.
    /// </summary>
    private IntPtr mData = IntPtr.Zero;
    /// <summary>
    /// mSelector chooses which payload applies: 0 means flags plus options, 1 means the string. The
    /// most recent setter or constructor wins.
    /// </summary>
    private UInt32 mSelector;
    private UInt32 mOptions = 0;

    private Flags mFlags;
    private String mString;
    /// <summary>
    ///   <para> Flags and data for command STORE.</para>
    /// </summary>
    /// <see cref="ImapSession.Store"/>
    /// <see cref="ImapSession.UidStore"/>
    public  StoreMessageData(String inString)
    {
      mString = inString;
      mSelector = 1;
    }
    /// <summary>
    ///   <para> Flags and data for command STORE.</para>
    /// </summary>
    /// <see cref="ImapSession.Store"/>
    /// <see cref="ImapSession.UidStore"/>
    public  StoreMessageData(Flags inFlags, UInt32 inOptions)
    {
      mFlags = inFlags;
      mOptions = inOptions;
      mSelector = 0;
    }
    /// <summary>
    ///   <para> Flags and data for command STORE.</para>
    /// </summary>
    /// <see cref="ImapSession.Store"/>
    /// <see cref="ImapSession.UidStore"/>
    public  StoreMessageData()
    {
    }

    /// <summary>
    ///   <para> Set flags</para>
    /// </summary>
    /// <remarks> The options can be seted to: soFlags, soSilent and soPlus.</remarks>
    public  void SetStoreFlags(Flags inFlags, UInt32 inOptions)
    {
      mFlags = inFlags;
      mOptions = inOptions;
      mSelector = 0;
    }
    /// <summary>
    ///   <para> Set message data</para>
    /// </summary>
    public  void SetString(String inString)
    {
      mString = inString;
      mSelector = 1;
    }

    /// <summary>
    /// Gives the session the data: the selector (0 flags and options, 1 the store string), and
    /// the string, valid until the next call or Dispose.
    /// </summary>
    internal     unsafe UInt32 GetCData(ref Flags outFlags, ref UInt32 outOptions, ref IntPtr outString)
    {
      ClearCData();
      mData = (IntPtr)NativeMethods.Ansi(mString);
      outFlags = mFlags;
      outOptions = mOptions;
      outString = mData;
      return mSelector;
    }

    /// <summary>
    /// Safe to call more than once: the pointer is zeroed after it is freed, so a second call does
    /// nothing.
    /// </summary>
    internal     void ClearCData()
    {
      if (mData != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(mData);
      }
      mData = IntPtr.Zero;
    }
    ~StoreMessageData()
    {
      ClearCData();
    }

    /// <summary>
    ///   <para>  Dispose the object.</para>
    /// </summary>
    protected virtual void Dispose(Boolean disposing)
    {
      if (disposing)
      {
        ClearCData();
      }
    }
    /// <summary>
    ///   <para>  Dispose the object.</para>
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  ///   <para> Key of searching.</para>
  /// </summary>
  /// <remarks>
  ///   The subitem in an array format of key will be set to null after set the key
  ///   for searching, So application must not release the array.
  /// </remarks>
  /// <see cref="SearchingCriteria"/>
  /// <see cref="ImapSession.SearchByCharset"/>
  /// <see cref="ImapSession.UidSearchByCharset"/>
  public class SearchingKey: IDisposable
  {
    private String[] mSearchingStringData;
    private ImapSequenceSet mMessageSequence;
    private UInt32 mNumber;
    private SearchingKey[] mSearchingKeys;
    private UInt32 mSelector;
    private IntPtr mSearchingString1;
    private IntPtr mSearchingString2;
    /// <summary>
    /// Native key array built from this key's children and freed in ClearCData. Each setter below
    /// calls ClearCData before changing the payload, so a stale native copy never outlives a
    /// change.
    /// </summary>
    private unsafe BeldeviaSearchingKey *  mCSearchingKeys;
    ~SearchingKey()
    {
      ClearCData();
      mSearchingStringData = null;
      mMessageSequence = null;
      mNumber = 0;
      mSearchingKeys = null;
    }
    /// <summary>
    ///   <para> Set type of searching key without value.</para>
    /// </summary>
    /// <remarks> The key types which is not abandon are skAll, skAnswered,
    ///   skFlagged, skNew, skOld, skRecent, skSeen, skUnanswered, skUnflagged,
    ///   skUnseen and skDraft. </remarks>
    public  void SetSearchType(UInt32 inType)
    {
      // Selectors 0 to 13 are the key types that carry no value. Anything higher needs one of the
      // typed setters and is rejected.
      if (inType <= 13)
      {
        ClearCData();
        mSearchingStringData = null;
        mMessageSequence = null;
        mNumber = 0;
        mSearchingKeys = null;
        mSelector = inType;
      }
      else
      {
        // The Beldevia Exception type is built from an error code here. IncorrectParameter is the
        // code every setter uses for a wrong key type.
        throw new Exception((int)ResultCodes.IncorrectParameter);
      }
    }
    /// <summary>
    ///   <para> Set type of searching key with messages sequence without value.</para>
    /// </summary>
    /// <remarks>The sequence set will be stored only and not be retained, So you
    /// must not release the argument before the use of current object.</remarks>
    public  void SetMessageSequence(ImapSequenceSet inSequenceSet, [MarshalAs(UnmanagedType.U1)] Boolean inUid)
    {
      ClearCData();
      mSearchingStringData = null;
      mNumber = 0;
      mSearchingKeys = null;
      // Only the reference is kept, so the sequence set must stay undisposed until this key has
      // been used.
      mMessageSequence = inSequenceSet;
      mSelector = (UInt32)(inUid ? BeldeviaEnumImapSearchOptions.skUID:
                           BeldeviaEnumImapSearchOptions.skSequence);
    }

    /// <summary>
    /// Shared by the string and date setters. It leaves mSelector for the caller to set.
    /// </summary>
    private void SetString(String inString)
    {
      ClearCData();
      mSearchingStringData = null;
      mMessageSequence = null;
      mNumber = 0;
      mSearchingKeys = null;
      mSearchingStringData = new String[1];
      mSearchingStringData[0] = inString;
    }
    /// <summary>
    ///   <para> Set type of searching key with string value.</para>
    /// </summary>
    /// <remarks> The search key types with string value are skBcc, skBody,
    /// skCc, skFrom, skKeyword, skSubject, skText and skTO</remarks>
    public  void SetString(String inString, UInt32 inType)
    {
      // Only types 22 to 30 accept a plain string value. Date types use SetDateString, and headers
      // use SetHeader.
      if ((inType >= 22 && inType <= 30))
      {
        SetString(inString);
        mSelector = inType;
      }
      else
      {
        throw new Exception((int)ResultCodes.IncorrectParameter);
      }
    }
    /// <summary>
    ///   <para> Set type of searching key with date string value.</para>
    /// </summary>
    /// <remarks>  The search key types with date string value are skBefore,
    /// skOn, skSentBefore, skSentOn, skSentSince and skSince. </remarks>
    public  void SetDateString(String inDate, UInt32 inType)
    {
      // Types 16 to 21 are the date-valued keys. Their string is stored the same way as plain
      // strings, and only the selector differs.
      if ((inType >= 16 && inType <= 21))
      {
        SetString(inDate);
        mSelector = inType;
      }
      else
      {
        throw new Exception((int)ResultCodes.IncorrectParameter);
      }
    }
    /// <summary>
    ///   <para> Set searching key with header field and value.</para>
    /// </summary>
    public  void SetHeader(String inFieldName, String inString)
    {
      ClearCData();
      mSearchingStringData = null;
      mMessageSequence = null;
      mNumber = 0;
      mSearchingKeys = null;
      // A header key carries two strings, the field name and then the value, which match
      // mSearchingString1 and mSearchingString2.
      mSearchingStringData = new String[2];
      mSearchingStringData[0] = inFieldName;
      mSearchingStringData[1] = inString;
      mSelector = 31;
    }
    /// <summary>
    ///   <para> Set message size condition without value.</para>
    /// </summary>
    /// <remarks> The search key types with message size condition are skLarger
    ///   and skSmaller</remarks>
    public  void SetMessageSize(UInt32 inSize, [MarshalAs(UnmanagedType.U1)] Boolean inLarger)
    {
      ClearCData();
      mSearchingStringData = null;
      mMessageSequence = null;
      mSearchingKeys = null;
      mNumber = inSize;
      mSelector = (UInt32)(inLarger ? BeldeviaEnumImapSearchOptions.skLarger:
                           BeldeviaEnumImapSearchOptions.skSmaller);
    }
    /// <summary>
    ///   <para> Set not condition for another condition.</para>
    /// </summary>
    public  void SetNot(SearchingKey inSearchingKey)
    {
      ClearCData();
      mSearchingStringData = null;
      mMessageSequence = null;
      mNumber = 0;
      mSearchingKeys = null;
      // NOT wraps exactly one child key and OR takes exactly two. Their slot order matches how the
      // native key array is laid out.
      mSearchingKeys = new SearchingKey[1];
      mSearchingKeys[0] = inSearchingKey;
      mSelector = 34;
    }
    /// <summary>
    ///   <para> Set or condition  for two searching key .</para>
    /// </summary>
    public  void SetOr(SearchingKey inSearchingKey1, SearchingKey inSearchingKey2)
    {
      ClearCData();
      mSearchingStringData = null;
      mMessageSequence = null;
      mNumber = 0;
      mSearchingKeys = null;
      mSearchingKeys = new SearchingKey[2];
      mSearchingKeys[0] = inSearchingKey1;
      mSearchingKeys[1] = inSearchingKey2;
      mSelector = 35;
    }
    /// <summary>
    ///   <para> Set the search key list.</para>
    /// </summary>
    public  void SetList(SearchingKey[]  inSearchingKeys)
    {
      ClearCData();
      mSearchingStringData = null;
      mMessageSequence = null;
      mNumber = 0;
      // The caller's array itself is stored, not a copy. Per the class remarks its items are set
      // to null after the key is used, so it must not be reused.
      mSearchingKeys = inSearchingKeys;
      mSelector = 36;
    }

    private void ClearData()
    {
      ClearCData();
      mSearchingStringData = null;
      mMessageSequence = null;
      mNumber = 0;
      mSearchingKeys = null;
    }

    /// <summary>
    /// Frees the two native strings and the native key array, then zeroes them, which makes
    /// repeated calls harmless. BeldeviaFree is also reached with a null pointer when nothing was
    /// built.
    /// </summary>
    private unsafe void ClearCData()
    {
      if (mSearchingString1 != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(mSearchingString1);
      }
      mSearchingString1 = IntPtr.Zero;
      if (mSearchingString2 != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(mSearchingString2);
      }
      mSearchingString2 = IntPtr.Zero;
      NativeMethods.BeldeviaFree(mCSearchingKeys);
      mCSearchingKeys = null;
    }

    /// <summary>
    ///   <para>  Dispose the object.</para>
    /// </summary>
    protected virtual void Dispose(Boolean disposing)
    {
      if (disposing)
      {
        ClearCData();
        mSearchingStringData = null;
        mMessageSequence = null;
        mNumber = 0;
        mSearchingKeys = null;
      }
    }
    /// <summary>
    ///   <para>  Dispose the object.</para>
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  ///   <para> Criteria of searching.</para>
  /// </summary>
  /// <remarks>
  ///   The subitem in an array format of  Keys property will be set to null
  ///   after called method SearchByCharset or UidSearchByCharset.
  /// </remarks>
  /// <see cref="ImapSession.SearchByCharset"/>
  /// <see cref="ImapSession.UidSearchByCharset"/>
  public class SearchingCriteria: IDisposable
  {
    private UInt32 mCharacterSet;
    private UInt32 mSelector;
    private String mCriteria;
    private SearchingKey[] mKeys;
    private IntPtr mSearchingCriteria;
    private unsafe BeldeviaSearchingKey *  mSearchingKeys;
    /// <summary>
    ///   <para> Searching by array of keys.</para>
    /// </summary>
    /// <param name="inKeys">
    ///   <para>  searching key list </para>
    /// </param>
    public unsafe  SearchingCriteria(SearchingKey[]  inKeys)
    {
      mSearchingKeys = null;
      // UInt32.MaxValue serves as the "no charset chosen" value in every constructor.
      mCharacterSet = UInt32.MaxValue;
      // mSelector 1 means key array and 0 means criteria string. The Criteria and Keys getters
      // return null for whichever form is not active.
      mSelector = 1;
      mKeys = inKeys;
    }

    /// <summary>
    ///   <para> Searching by a string.</para>
    /// </summary>
    public unsafe  SearchingCriteria(String inSearchingCriteria)
    {
      mSearchingKeys = null;
      mCharacterSet = UInt32.MaxValue;
      mSelector = 0;
      mCriteria = inSearchingCriteria;
    }

    /// <summary>
    ///   <para> Searching by a string or key array.</para>
    /// </summary>
    /// <see cref="SearchingCriteria.Criteria"/>
    /// <see cref="SearchingCriteria.Keys"/>
    public unsafe  SearchingCriteria()
    {
      // mSelector is left at 0, so this starts in string mode with a null Criteria until one of
      // the setters runs.
      mSearchingKeys = null;
      mCharacterSet = UInt32.MaxValue;
    }
    ~SearchingCriteria()
    {
      ClearCData();
    }

    /// <summary>
    ///   <para> Character set, it will be ignored when call method Search.</para>
    /// </summary>
    /// <remarks> The single byte charsets are cs_US_Ascii, cs_Iso_8859_1,
    ///   cs_EUCLikeLy, cs_Koi8_R and cs_Any. The multi-byte charsets are
    ///   cs_Unicode20, cs_UTF7 and cs_UTF8.  </remarks>
    /// <see cref="ImapSession.Search"/>
    public  UInt32 CharacterSet
    {
      get
      {
        return mCharacterSet;
      }
      set
      {
        mCharacterSet = value;
      }
    }

    /// <summary>
    ///   <para>  Criteria by a string, only valid in Search method.</para>
    /// </summary>
    /// <see cref="ImapSession.Search"/>
    public  String Criteria
    {
      get
      {
        if (mSelector == 0)
        {
          return mCriteria;
        }
        return null;
      }
      set
      {
        mSelector = 0;
        mCriteria = value;
      }
    }

    /// <summary>
    ///   <para>  Keys of searching, only valid in Search method.</para>
    /// </summary>
    /// <remarks> After call the method SearchByCharset or UidSearchByCharset, the
    ///   subitems will be set to null.</remarks>
    /// <see cref="ImapSession.Search"/>
    public  SearchingKey[]  Keys
    {
      get
      {
        if (mSelector == 1)
        {
          return mKeys;
        }
        return null;
      }
      set
      {
        // Assigning either property switches the mode, and the other property's getter then
        // returns null.
        mSelector = 1;
        mKeys = value;
      }
    }

    /// <summary>
    /// Frees the native criteria string and the native key array built for a search, then zeroes
    /// both so that Dispose followed by finalization does not free twice.
    /// </summary>
    private unsafe void ClearCData()
    {
      if (mSearchingCriteria != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(mSearchingCriteria);
      }
      mSearchingCriteria = IntPtr.Zero;
      NativeMethods.BeldeviaFree(mSearchingKeys);
      mSearchingKeys = null;
    }
    /// <summary>
    ///   <para>  Dispose the object.</para>
    /// </summary>
    protected virtual void Dispose(Boolean disposing)
    {
      if (disposing)
      {
        ClearCData();
      }
    }
    /// <summary>
    ///   <para>  Dispose the object.</para>
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
