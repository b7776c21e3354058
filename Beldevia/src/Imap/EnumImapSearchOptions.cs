/*
 * IMAP search criteria with explicit codes declared out of numeric order, so moving a line changes
 * no value; date criteria sit at 16–21.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum EnumImapSearchOptions : uint
	{
		Body = 23,
		All = 0,
		Unkeyword = 30,
		Text = 29,
		Keyword = 27,
		Cc = 24,
		Bcc = 22,
		SentSince = 21,
		SentOn = 20,
		SentBefore = 19,
		Since = 18,
		On = 17,
		Before = 16,
		Unflagged = 12,
		Undraft = 11,
		Undeleted = 10,
		Unanswered = 9,
		Old = 6,
		New = 5,
		Subject = 28,
		From = 26,
		To = 25,
		Unseen = 13,
		Seen = 8,
		Recent = 7,
		Flagged = 4,
		Draft = 3,
		Deleted = 2,
		Answered = 1,
	}
}
