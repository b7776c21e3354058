/*
 * IMAP fetch presets with explicit values: All 0, Full 1, Fast 2.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum EnumImapDataFetchOptions : uint
	{
		All = 0,
		Fast = 2,
		Full = 1,
	}
}
