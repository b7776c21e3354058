/*
 * Standard IMAP ports, 143 plain and 993 over SSL, stored as short.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum EnumImapPorts : short
	{
		DefaultSSLPort = 993,
		DefaultPort = 143,
	}
}
