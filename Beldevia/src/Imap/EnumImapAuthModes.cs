/*
 * IMAP authentication choices; a zero-initialised value reads as Automatic.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum EnumImapAuthModes : uint
	{
		LoginCommand = 5,
		NTLM = 4,
		CramMD5 = 3,
		Plain = 2,
		Login = 1,
		Automatic = 0,
	}
}
