/*
 * Charset failure flag, the single bit 0x8000000 on an int-backed enum.
 */
using Beldevia.Mime;

namespace Beldevia.Mime
{
	public enum EnumFailOnUnknownCharset
	{
		FailOnUnknownCharset = 0x8000000,
	}
}
