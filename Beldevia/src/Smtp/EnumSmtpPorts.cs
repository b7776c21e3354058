/*
 * Standard SMTP port 25, stored as short.
 */
using Beldevia.Smtp;

namespace Beldevia.Smtp
{
	public enum EnumSmtpPorts : short
	{
		DefaultPort = 25,
	}
}
