/*
 * SMTP SSL option, a single flag with value 1.
 */
using Beldevia.Smtp;

namespace Beldevia.Smtp
{
	public enum EnumSmtpSSL : uint
	{
		SmtpUseSSLOption = 1,
	}
}
