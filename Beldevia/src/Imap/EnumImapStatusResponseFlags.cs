/*
 * Message flag bits as powers of two, from Answered 1 up to 32.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum EnumImapStatusResponseFlags : uint
	{
		Recent = 32,
		AllowKeywords = 32,
		Draft = 16,
		Seen = 8,
		Deleted = 4,
		Flagged = 2,
		Answered = 1,
	}
}
