/*
 * Declares the memory layouts through which the wrappers read what the native layer returns: empty
 * marker structs used only as pointer targets, and field-only structs. Larger responses embed
 * smaller structs by value, so a status response holds its response text, which holds flags and
 * UID-plus data. The wrappers read these layouts through pointers, so field order and field sizes
 * decide every offset. None of these types has methods.
 */
namespace Beldevia
{
	// The native layer's types. The opaque ones are never dereferenced: a pointer to one is a
	// handle into NativeMethods's table. The structs hold just the fields that the wrappers read; string
	// fields point to zero-terminated text, handle fields hold a table handle.
	public struct BeldeviaOpaqueImapSession {}
	public struct BeldeviaOpaqueSmtpSession {}
	public struct BeldeviaOpaquePop3Session {}
	public struct BeldeviaOpaquePop3MessageInfoList {}
	public struct BeldeviaOpaqueStringList {}
	public struct BeldeviaOpaqueContactList {}
	public struct BeldeviaOpaqueContentField {}
	public struct BeldeviaOpaqueMessage {}
	public struct BeldeviaOpaqueMessagePart {}
	public struct BeldeviaSearchingKey {}

	internal unsafe struct BeldeviaPartData
	{
		public int mDataType;
		public uint mEncoding;
		public sbyte* mContentIDEncoded;
		public BeldeviaOpaqueContentField* mContentTypeEncoded;
		public BeldeviaOpaqueContentField* mContentDispositionEncoded;
		/// <summary>
		/// bytes, unicode and filepath are char*, so each element is a 16-bit UTF-16 unit in C#,
		/// unlike the sbyte* text fields elsewhere in this file.
		/// </summary>
		public char* bytes;
		public char* unicode;
		public char* filepath;
		public int length;
		public uint charSetIndex;
		public int numParts;
		/// <summary>
		/// A pointer to pointers: the field holds the address of an array whose elements each point
		/// to an opaque part.
		/// </summary>
		public BeldeviaOpaqueMessagePart** parts;
	}

	internal struct BeldeviaFlags
	{
		public int flags;
		public int customFlags;
	}

	internal struct BeldeviaUidPlus
	{
		public int uidValidity;
		public int sourceSet;
		public int destSet;
	}

	internal unsafe struct BeldeviaResponseText
	{
		public uint code;
		public sbyte* codeText;
		public sbyte* readableText;
		public sbyte* text;
		public BeldeviaOpaqueStringList* list;
		/// <summary>
		/// Flags and UID-plus data are embedded by value, so a field added to BeldeviaFlags or
		/// BeldeviaUidPlus shifts every field after it here and in BeldeviaStatusResponse.
		/// </summary>
		public BeldeviaFlags flags;
		public uint number;
		public BeldeviaUidPlus uidPlus;
	}

	internal struct BeldeviaStatusResponse
	{
		public uint responseType;
		/// <summary>
		/// The response text is embedded whole, so this struct's size grows with
		/// BeldeviaResponseText.
		/// </summary>
		public BeldeviaResponseText responseText;
	}

	internal unsafe struct BeldeviaListResponse
	{
		public uint attributes;
		public BeldeviaOpaqueStringList* customAttributes;
		/// <summary>
		/// The delimiter is one byte, not a pointer to text.
		/// </summary>
		public byte delimiter;
		public sbyte* mailboxName;
	}

	internal unsafe struct BeldeviaFetchEnvelopeData
	{
		public sbyte* date;
		public sbyte* subject;
		public BeldeviaOpaqueContactList* from;
		public BeldeviaOpaqueContactList* sender;
		public BeldeviaOpaqueContactList* replyTo;
		public BeldeviaOpaqueContactList* to;
		public BeldeviaOpaqueContactList* cc;
		public BeldeviaOpaqueContactList* bcc;
		public sbyte* inReplyTo;
		public sbyte* messageID;
	}

	internal unsafe struct BeldeviaBodySectionData
	{
		public sbyte* section;
		public uint dataOrigin;
		/// <summary>
		/// data is byte* rather than sbyte*, and it is paired with dataLength.
		/// </summary>
		public byte* data;
		public int dataLength;
	}

	internal unsafe struct BeldeviaRFC822Data
	{
		public byte* data;
		public int length;
	}

	internal unsafe struct BeldeviaFetchResponse
	{
		public uint messageNumber;
		public BeldeviaFlags messageFlags;
		public BeldeviaFetchEnvelopeData envelope;
		public sbyte* internalDate;
		public uint uid;
		public uint rfc822Size;
		public BeldeviaRFC822Data rfc822;
		public BeldeviaRFC822Data rfc822Header;
		public BeldeviaRFC822Data rfc822Text;
		public int sectionCount;
		/// <summary>
		/// sections points directly at BeldeviaBodySectionData values, not at pointers as
		/// BeldeviaPartData.parts does.
		/// </summary>
		public BeldeviaBodySectionData* sections;
		/// <summary>
		/// body and bodyStructure are untyped, so a reader has to cast them before use.
		/// </summary>
		public void* body;
		public void* bodyStructure;
	}

	internal struct BeldeviaNumberResponse
	{
		public uint number;
	}

	internal unsafe struct BeldeviaSearchResponse
	{
		public void* messages;
	}

	internal unsafe struct BeldeviaMailboxStatusResponse
	{
		public sbyte* mailboxName;
		public uint messages;
		public uint recent;
		public uint uidNext;
		public uint uidValidity;
		public uint unseen;
	}

	internal unsafe struct BeldeviaCapabilityResponse
	{
		public BeldeviaOpaqueStringList* capabilities;
	}

	internal unsafe struct BeldeviaFetchMessageAttribute
	{
		public uint selector;
		public sbyte* section;
		public sbyte* partial;
	}

	internal unsafe struct BeldeviaMessageInfo
	{
		/// <summary>
		/// mMessageUID is char*, 16-bit units like the text fields of BeldeviaPartData, not sbyte*.
		/// </summary>
		public char* mMessageUID;
		public uint mMessageNumber;
		public uint mMessageSize;
		public uint mMessageTimeLag;
	}
}
