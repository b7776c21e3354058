/*
 * STATUS items as bit flags; AllStatusData 31 is 1|2|4|8|16, every item at once.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum EnumImapMailboxStatus : uint
	{
		AllStatusData = 31,
		UnseenMessages = 16,
		UidValidity = 8,
		UidNext = 4,
		RecentMessages = 2,
		MessagesNumber = 1,
	}
}
