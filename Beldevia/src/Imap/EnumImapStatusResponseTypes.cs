/*
 * Untagged response kinds take values 0–4, while the tagged values use only the high bit
 * 0x80000000.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum EnumImapStatusResponseTypes : uint
	{
		TaggedOkResponse = 2147483648,
		TaggedStatusResponse = 2147483648,
		ByeResponse = 4,
		PreauthResponse = 3,
		BadResponse = 2,
		NoResponse = 1,
		OkResponse = 0,
	}
}
