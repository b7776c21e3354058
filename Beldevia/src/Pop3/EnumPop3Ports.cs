/*
 * Standard POP3 ports, 110 plain and 995 over SSL, stored as short.
 */
using Beldevia.Pop3;

namespace Beldevia.Pop3
{
	public enum EnumPop3Ports : short
	{
		DefaultSSLPort = 995,
		DefaultPort = 110,
	}
}
