/*
 * POP3 SSL option, a single flag with value 1.
 */
using Beldevia.Pop3;

namespace Beldevia.Pop3
{
	public enum EnumPop3SSL : uint
	{
		Pop3UseSSLOption = 1,
	}
}
