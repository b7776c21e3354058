using Beldevia.Imap;

namespace Beldevia.Imap
{
	/// <summary>
	/// Search keys that carry a sequence set or a size; they take the numbers that
	/// EnumImapSearchOptions leaves free.
	/// </summary>
	public enum BeldeviaEnumImapSearchOptions : uint
	{
		skUID = 14,
		skSequence = 15,
		skLarger = 32,
		skSmaller = 33,
	}
}
