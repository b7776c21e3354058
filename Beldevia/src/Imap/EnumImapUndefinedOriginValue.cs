/*
 * Undefined-origin sentinel equal to uint.MaxValue, 0xFFFFFFFF.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum EnumImapUndefinedOriginValue : uint
	{
		UndefinedOriginValue = 0xFFFFFFFFu,
	}
}
