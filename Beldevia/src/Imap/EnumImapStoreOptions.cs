/*
 * STORE modes 0–2, plus Silent as bit 16, which none of those values use.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum EnumImapStoreOptions : uint
	{
		Silent = 16,
		RemoveFlags = 2,
		AddFlags = 1,
		SetFlags = 0,
	}
}
