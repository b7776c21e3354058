/*
 * POP3 authentication choices 0–6; a zero-initialised value reads as POP3AuthAutomatic.
 */
using Beldevia.Pop3;

namespace Beldevia.Pop3
{
	public enum EnumPop3AuthSelector : uint
	{
		POP3AuthNTLM = 6,
		POP3AuthCramMD5 = 5,
		POP3AuthPlain = 4,
		POP3AuthLogin = 3,
		POP3AuthApop = 2,
		POP3AuthLoginCommand = 1,
		POP3AuthAutomatic = 0,
	}
}
