/*
 * Mailbox attribute bits: value & 768 isolates HasChildren 256 and HasNoChildren 512, and value &
 * 3 isolates Noselect, Marked and Unmarked.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum EnumImapMailboxAttributes : uint
	{
		ChildrenAttibutesMask = 768,
		HasNoChildren = 512,
		HasChildren = 256,
		NoinferiorsAttribute = 16,
		StandardAttibutesMask = 3,
		UnmarkedAttribute = 3,
		MarkedAttribute = 2,
		NoselectAttribute = 1,
		NoAttributes = 0,
	}
}
