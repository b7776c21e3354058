/*
 * SMTP authentication choices; a zero-initialised value reads as SMTPAuthAutomatic.
 */
using Beldevia.Smtp;

namespace Beldevia.Smtp
{
	public enum EnumSmtpAuthSelector : uint
	{
		SMTPAuthNTLM = 4,
		SMTPAuthCramMD5 = 3,
		SMTPAuthPlain = 2,
		SMTPAuthLogin = 1,
		SMTPAuthAutomatic = 0,
	}
}
