/*
 * Single IMAP expunge option with value 1; no member is zero.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum EnumImapExpungeOptions : uint
	{
		ImapNoCustomExpungeOption = 1,
	}
}
