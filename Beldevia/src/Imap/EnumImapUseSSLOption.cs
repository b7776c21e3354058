/*
 * SSL option for IMAP, a single flag with value 1.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum EnumImapUseSSLOption : uint
	{
		UseSSLOption = 1,
	}
}
