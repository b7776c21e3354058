/*
 * UID command option, a single flag with value 1.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum EnumImapUIDOptions : uint
	{
		ImapUIDOption = 1,
	}
}
