/*
 * IMAP status response codes numbered 0–14; a default-initialised value of this type reads as
 * NoCode.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum EnumImapStatusResponseCodes : uint
	{
		CopyUIDCode = 14,
		AppendUIDCode = 13,
		UnseenCode = 12,
		UIDValidityCode = 11,
		UIDNextCode = 10,
		TryCreateCode = 9,
		ReadWriteCode = 8,
		ReadOnlyCode = 7,
		PermanentFlagsCode = 6,
		ParseCode = 5,
		CapabilityCode = 4,
		BadCharsetCode = 3,
		AlertCode = 2,
		XUserDefinedCode = 1,
		NoCode = 0,
	}
}
