/*
 * Undefined-status sentinel equal to uint.MaxValue, 0xFFFFFFFF.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum EnumImapUndefinedStatus : uint
	{
		UndefinedStatus = 0xFFFFFFFFu,
	}
}
