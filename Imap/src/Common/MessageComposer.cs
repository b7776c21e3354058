/*
 * Builds a MIME message from a text body, an HTML body, inline parts and attachments that callers
 * set or add one at a time. The setters and Add methods only store ready-made message parts in
 * fields and lists, and nothing is nested until ComposeMessage runs. ComposeMessage works out
 * which of the four kinds are present and picks a multipart/alternative, related or mixed tree for
 * that combination, using the three Create helpers and BindAttachments. It then wraps the root in
 * a message and fills in its address, subject and MIME-Version fields. The stored parts are not
 * cleared after composing, so a later call reuses them.
 */
using System;
using System.Collections;
using System.Text;

namespace Common
{
	internal class MessageComposer
	{
	
		private Beldevia.Mime.MessagePart mTextPart; // PlainTextPart object or UnicodeTextPart object.
		private Beldevia.Mime.MessagePart mHtmlPart;
		/// <summary>
		/// Attachment parts in the order they were added. Each entry is a MessagePart, which
		/// BindAttachments casts back.
		/// </summary>
		private ArrayList mAttachments;
		/// <summary>
		/// Inline parts, each carrying the Content ID given when it was added. They go into a
		/// multipart/related part beside the HTML when there is HTML, and into multipart/mixed
		/// otherwise.
		/// </summary>
		private ArrayList mInlines;
		
		public MessageComposer()
		{
			mAttachments = new ArrayList();
			mInlines = new ArrayList();
		}
		
		/// <summary>
		/// Makes an empty multipart/alternative container with no Content ID, disposition or
		/// subparts. Callers add the text and then the HTML body, and MIME treats the last
		/// alternative as the preferred one.
		/// </summary>
		private Beldevia.Mime.MessagePart CreateAlternativeMultipart()
		{
     		Beldevia.Mime.ContentField kContent = new Beldevia.Mime.ContentField("multipart/alternative", 0);
     		Beldevia.Mime.CompositePartData kData = new Beldevia.Mime.CompositePartData();
				kData.ContentID = null;
				kData.ContentType = kContent;
				kData.ContentDisposition = null;
				kData.Encoding = 0;
				kData.SubParts = null;
			return new Beldevia.Mime.MessagePart(kData, 0);
		}
		
		/// <summary>
		/// PartType.kHtmlPart sets the type parameter to text/html, and kAlternativePart sets it to
		/// multipart/alternative.
		/// </summary>
		private Beldevia.Mime.MessagePart CreateRelatedMultipart(uint parameterValueFlag)
		{
     		Beldevia.Mime.ContentField kContent = new Beldevia.Mime.ContentField("multipart/related", 0);
     		String kParameterValue = null;
			// The type parameter names the root of the related group, so it must match what the
			// caller adds first. Cases 6 and 14 put the HTML part first and pass kHtmlPart. Cases
			// 7 and 15 put the alternative pair first and pass kAlternativePart. Any other value
			// leaves the parameter value null, and that null is passed on as it is.
			switch(parameterValueFlag)
			{
				case (uint)PartType.kHtmlPart:
					kParameterValue = "text/html";
				break;
				case (uint)PartType.kAlternativePart:
					kParameterValue = "multipart/alternative";
				break;
			}
				kContent.AddParameter("type", kParameterValue, 0);
     		Beldevia.Mime.CompositePartData kData = new Beldevia.Mime.CompositePartData();
				kData.ContentID = null;
				kData.ContentType = kContent;
				kData.ContentDisposition = null;
				kData.Encoding = 0;
				kData.SubParts = null;
			return new Beldevia.Mime.MessagePart(kData, 0);
		}

		/// <summary>
		/// Makes the multipart/mixed container that holds a body followed by inline or attached
		/// parts.
		/// </summary>
		private Beldevia.Mime.MessagePart CreateMixedMultipart()
		{
     		Beldevia.Mime.ContentField kContent = new Beldevia.Mime.ContentField("multipart/mixed");
     		Beldevia.Mime.CompositePartData kData = new Beldevia.Mime.CompositePartData();
				kData.ContentID = null;
				kData.ContentType = kContent;
				kData.ContentDisposition = null;
				kData.Encoding = 0;
				kData.SubParts = null;
			return new Beldevia.Mime.MessagePart(kData, 0);
		}
		
		/// <summary>
		/// Copies the stored parts into an array in list order and adds them to the container in
		/// one call. In every case that has a body, this is called after the body subpart is added.
		/// Each list entry must be a MessagePart, which holds for everything the Add methods store.
		/// </summary>
		private void BindAttachments(ref Beldevia.Mime.MessagePart inMessagePart, ref ArrayList inAttachments)
		{
			Beldevia.Mime.MessagePart[] kMessageParts = new Beldevia.Mime.MessagePart[inAttachments.Count];
			for(int i = 0; i < inAttachments.Count; i++)
			{
				kMessageParts[i] = (Beldevia.Mime.MessagePart)inAttachments[i];
			}
			inMessagePart.AddSubParts(kMessageParts, 0);
		}

		/// <summary>
		/// Stores the raw bytes, with the given character set code, as the text body. It replaces
		/// any body set earlier through this method or UnicodeText, since both write mTextPart.
		/// </summary>
		public void SetText(Byte[] inPlainText, uint inCharacterSet)
		{
     		Beldevia.Mime.PlainTextPartData kData = new Beldevia.Mime.PlainTextPartData();
				kData.ContentID = null;	
				kData.ContentType = null;
				kData.ContentDisposition = null;
				kData.Encoding = 0;
				kData.CharacterSet = inCharacterSet;
				kData.Text = inPlainText;
			mTextPart = new Beldevia.Mime.MessagePart(kData, 0);
		}
		
		/// <summary>
		/// Write-only. Stores the string as a Unicode text body in mTextPart, replacing any text
		/// set by SetText.
		/// </summary>
		public string UnicodeText
		{
			set
			{
			     Beldevia.Mime.UnicodeTextPartData kData = new Beldevia.Mime.UnicodeTextPartData();
					kData.ContentID = null;
					kData.ContentType = null;
					kData.ContentDisposition = null;
					kData.Encoding = 0;
					kData.Text = value;
				mTextPart = new Beldevia.Mime.MessagePart(kData, 0);
			}
		}
		
		/// <summary>
		/// Write-only. Each assignment replaces any earlier HTML body.
		/// </summary>
		public string Html
		{
			set
			{
			     Beldevia.Mime.HtmlTextPartData kData = new Beldevia.Mime.HtmlTextPartData();
					kData.ContentID = null;
					kData.ContentType = null;
					kData.ContentDisposition = null;
					kData.Encoding = 0;
					// The HTML goes to the part as UTF-8, which keeps every character.
					UTF8Encoding kEncoding = new UTF8Encoding();
					// A null value makes GetBytes throw ArgumentNullException.
					kData.Html = kEncoding.GetBytes(value);
				mHtmlPart = new Beldevia.Mime.MessagePart(kData, 0);
			}
		}

		/// <summary>
		/// Stores the bytes as an attachment and puts inFileName in both the Content-Type name and
		/// the Content-Disposition filename parameters. The media type itself is left null. Empty
		/// data or an empty name adds nothing and raises no error. A null argument throws when its
		/// Length is read.
		/// </summary>
		public void AddAttachmentFromData(byte[] inData, string inFileName)
		{
			if((inData.Length == 0)||(inFileName.Length == 0))
				return;	
     		Beldevia.Mime.ContentField kContent = new Beldevia.Mime.ContentField(null, 0);
     		Beldevia.Mime.ContentField kDisposition = new Beldevia.Mime.ContentField("attachment", 0);
				kContent.AddParameter("name", inFileName, 0);
				kDisposition.AddParameter("filename", inFileName, 0);
     		Beldevia.Mime.DataPartData kData = new Beldevia.Mime.DataPartData();
				kData.ContentID = null;
				kData.ContentType = kContent;
				kData.ContentDisposition = kDisposition;
				kData.Encoding = 0;
				kData.Data = inData;
			mAttachments.Add(new Beldevia.Mime.MessagePart(kData, 0));
		}

		/// <summary>
		/// Works like AddAttachmentFromData, but the part holds the file path instead of bytes. The
		/// path is stored here, not checked or read, and only the two strings are tested for
		/// emptiness.
		/// </summary>
		public void AddAttachmentFromFile(string inFileName, string inFileFullPath)
		{
			if((inFileName.Length == 0)||(inFileFullPath.Length == 0))
				return;			
     		Beldevia.Mime.ContentField kContent = new Beldevia.Mime.ContentField(null, 0);
     		Beldevia.Mime.ContentField kDisposition = new Beldevia.Mime.ContentField("attachment", 0);
				kContent.AddParameter("name", inFileName, 0);
				kDisposition.AddParameter("filename", inFileName, 0);
     		Beldevia.Mime.FilePartData kData = new Beldevia.Mime.FilePartData();
				kData.ContentID = null;
				kData.ContentType = kContent;
				kData.ContentDisposition = kDisposition;
				kData.Encoding = 0;
				kData.FilePath = inFileFullPath;
			mAttachments.Add(new Beldevia.Mime.MessagePart(kData, 0));
		}

		/// <summary>
		/// Works like AddAttachmentFromData, but with an inline disposition and the given Content
		/// ID, which the HTML body can refer to. The id is not checked and may be null or empty.
		/// </summary>
		public void AddInlineFromData(byte[] inData, string inFileName, string inContentId)
		{
			if((inData.Length == 0)||(inFileName.Length == 0))
				return;
     		Beldevia.Mime.ContentField kContent = new Beldevia.Mime.ContentField(null, 0);
     		Beldevia.Mime.ContentField kDisposition = new Beldevia.Mime.ContentField("inline", 0);
				kContent.AddParameter("name", inFileName, 0);
				kDisposition.AddParameter("filename", inFileName, 0);
     		Beldevia.Mime.DataPartData kData = new Beldevia.Mime.DataPartData();
				kData.ContentID = inContentId;
				kData.ContentType = kContent;
				kData.ContentDisposition = kDisposition;
				kData.Encoding = 0;
				kData.Data = inData;
			mInlines.Add(new Beldevia.Mime.MessagePart(kData, 0));
		}
		
		/// <summary>
		/// File-path form of AddInlineFromData, with the same emptiness checks on the names.
		/// </summary>
		public void AddInlineFromFile(string inFileName, string inFileFullPath, string inContentId)
		{
			if((inFileName.Length == 0)||(inFileFullPath.Length == 0))
				return;			
     		Beldevia.Mime.ContentField kContent = new Beldevia.Mime.ContentField(null, 0);
     		Beldevia.Mime.ContentField kDisposition = new Beldevia.Mime.ContentField("inline", 0);
				kContent.AddParameter("name", inFileName, 0);
				kDisposition.AddParameter("filename", inFileName, 0);
     		Beldevia.Mime.FilePartData kData = new Beldevia.Mime.FilePartData();
				kData.ContentID = inContentId;
				kData.ContentType = kContent;
				kData.ContentDisposition = kDisposition;
				kData.Encoding = 0;
				kData.FilePath = inFileFullPath;
			mInlines.Add(new Beldevia.Mime.MessagePart(kData, 0));
		}
		
		/// <summary>
		/// Returns null when nothing was set, since no case matches a sum of zero. From is always
		/// set, even when null. Sender, To, CC and BCC are set only when non-null.
		/// </summary>
		public Beldevia.Mime.Message ComposeMessage(Beldevia.Mime.ContactList inFromContact, Beldevia.Mime.ContactList inSenderContact, Beldevia.Mime.ContactList inToContact, Beldevia.Mime.ContactList inCCContact, Beldevia.Mime.ContactList inBCContact, string inMessageSubject)
   		{
			// Each kind that is present adds its flag. The cases below read the sum as 1 for text,
			// 2 for HTML, 4 for inlines and 8 for attachments. For example, text plus HTML plus
			// attachments gives 1 + 2 + 8 = 11.
			uint kFlag = (mTextPart == null) ? 0 : (uint)Part.kTextFlag;
				 kFlag += (mHtmlPart == null) ? 0 : (uint)Part.kHtmlFlag;
				 kFlag += (mInlines.Count == 0) ? 0 : (uint)Part.kInlineFlag;
				 kFlag += (mAttachments.Count == 0) ? 0 : (uint)Part.kAttachmentFlag;
			Beldevia.Mime.Message kMessage = null;
			Beldevia.Mime.MessagePart kMixedMultipart = null;
			Beldevia.Mime.MessagePart kAlternativeMultipart = null;
			Beldevia.Mime.MessagePart kRelatedMultipart = null;
			// Every multipart case leaves its root in kMixedMultipart, whatever that root's actual
			// type is, so a single check after the switch wraps it.
			switch(kFlag)
			{
				case 1:
					kMessage = new Beldevia.Mime.Message(mTextPart, 0);
				break;
				case 2:
					kMessage = new Beldevia.Mime.Message(mHtmlPart, 0);
				break;
				// Inlines with no HTML to refer to them are carried in a mixed part, as in cases
				// 5, 12 and 13.
				case 4:
					kMixedMultipart = CreateMixedMultipart();
					BindAttachments(ref kMixedMultipart, ref mInlines);
				break;
				case 8:
					kMixedMultipart = CreateMixedMultipart();
					BindAttachments(ref kMixedMultipart, ref mAttachments);
				break;
				// Text and HTML alone make multipart/alternative the root.
				case 3:
					kMixedMultipart = CreateAlternativeMultipart();
					kMixedMultipart.AddSubParts(new Beldevia.Mime.MessagePart[] {mTextPart, mHtmlPart}, 0);
				break;
				case 5:
					kMixedMultipart = CreateMixedMultipart();
					kMixedMultipart.AddSubParts(new Beldevia.Mime.MessagePart[] {mTextPart}, 0);
					BindAttachments(ref kMixedMultipart, ref mInlines);
				break;
				case 9:
					kMixedMultipart = CreateMixedMultipart();
					kMixedMultipart.AddSubParts(new Beldevia.Mime.MessagePart[] {mTextPart}, 0);
					BindAttachments(ref kMixedMultipart, ref mAttachments);
				break;
				// HTML with inlines makes multipart/related the root, with the HTML first and then
				// the inlines.
				case 6:
					kMixedMultipart = CreateRelatedMultipart((uint)PartType.kHtmlPart);
					kMixedMultipart.AddSubParts(new Beldevia.Mime.MessagePart[] {mHtmlPart}, 0);
					BindAttachments(ref kMixedMultipart, ref mInlines);
				break;
				case 10:
					kMixedMultipart = CreateMixedMultipart();
					kMixedMultipart.AddSubParts(new Beldevia.Mime.MessagePart[] {mHtmlPart}, 0);
					BindAttachments(ref kMixedMultipart, ref mAttachments);
				break;
				case 12:
					kMixedMultipart = CreateMixedMultipart();
					BindAttachments(ref kMixedMultipart, ref mInlines);
					BindAttachments(ref kMixedMultipart, ref mAttachments);
				break;
				// Alternative nests inside related, so the inlines sit beside both bodies.
				case 7:
					kAlternativeMultipart = CreateAlternativeMultipart();
					kAlternativeMultipart.AddSubParts(new Beldevia.Mime.MessagePart[] {mTextPart, mHtmlPart}, 0);
					kMixedMultipart = CreateRelatedMultipart((uint)PartType.kAlternativePart);
					kMixedMultipart.AddSubParts(new Beldevia.Mime.MessagePart[] {kAlternativeMultipart}, 0);
					BindAttachments(ref kMixedMultipart, ref mInlines);
				break;
				// Alternative nests inside mixed, followed by the attachments.
				case 11:
					kAlternativeMultipart = CreateAlternativeMultipart();
					kAlternativeMultipart.AddSubParts(new Beldevia.Mime.MessagePart[] {mTextPart, mHtmlPart}, 0);
					kMixedMultipart = CreateMixedMultipart();
					kMixedMultipart.AddSubParts(new Beldevia.Mime.MessagePart[] {kAlternativeMultipart}, 0);
					BindAttachments(ref kMixedMultipart, ref mAttachments);
				break;
				case 13:
					kMixedMultipart = CreateMixedMultipart();
					kMixedMultipart.AddSubParts(new Beldevia.Mime.MessagePart[] {mTextPart}, 0);
					BindAttachments(ref kMixedMultipart, ref mInlines);
					BindAttachments(ref kMixedMultipart, ref mAttachments);
				break;
				// Related (HTML plus inlines) nests inside mixed, followed by the attachments.
				case 14:
					kRelatedMultipart = CreateRelatedMultipart((uint)PartType.kHtmlPart);
					kRelatedMultipart.AddSubParts(new Beldevia.Mime.MessagePart[] {mHtmlPart}, 0);
					BindAttachments(ref kRelatedMultipart, ref mInlines);
					kMixedMultipart = CreateMixedMultipart();
					kMixedMultipart.AddSubParts(new Beldevia.Mime.MessagePart[] {kRelatedMultipart}, 0);
					BindAttachments(ref kMixedMultipart, ref mAttachments);
				break;
				// With all four kinds the tree is mixed[related[alternative[text, html],
				// inlines...], attachments...].
				case 15:
					kAlternativeMultipart = CreateAlternativeMultipart();
					kAlternativeMultipart.AddSubParts(new Beldevia.Mime.MessagePart[] {mTextPart, mHtmlPart}, 0);
					kRelatedMultipart = CreateRelatedMultipart((uint)PartType.kAlternativePart);
					kRelatedMultipart.AddSubParts(new Beldevia.Mime.MessagePart[] {kAlternativeMultipart}, 0);
					BindAttachments(ref kRelatedMultipart, ref mInlines);
					kMixedMultipart = CreateMixedMultipart();
					kMixedMultipart.AddSubParts(new Beldevia.Mime.MessagePart[] {kRelatedMultipart}, 0);
					BindAttachments(ref kMixedMultipart, ref mAttachments);
				break;
			}

			if(kMixedMultipart != null)
				kMessage = new Beldevia.Mime.Message(kMixedMultipart, 0);

			if(kMessage != null)
			{
				kMessage.SetContactList(inFromContact, (uint)Beldevia.Mime.EnumMessageFieldType.From);
				if(inSenderContact != null)
					kMessage.SetContactList(inSenderContact, (uint)Beldevia.Mime.EnumMessageFieldType.Sender);
				if(inToContact != null)
					kMessage.SetContactList(inToContact, (uint)Beldevia.Mime.EnumMessageFieldType.To);
				if(inCCContact != null)
					kMessage.SetContactList(inCCContact, (uint)Beldevia.Mime.EnumMessageFieldType.CC);			
				if(inBCContact != null)
					kMessage.SetContactList(inBCContact, (uint)Beldevia.Mime.EnumMessageFieldType.BCC);
				// Subject is set even when null, and MIME-Version is always written as 1.0.
				kMessage.SetField(null, inMessageSubject, (uint)Beldevia.Mime.EnumMessageFieldType.Subject);
				kMessage.SetField(null, "1.0", (uint)Beldevia.Mime.EnumMessageFieldType.MimeVersion);
			}
			return kMessage;
   		}
	}
}
