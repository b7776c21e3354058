/*
 * IMAP body part kinds; a zero-initialised value reads as Multipart.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum EnumBodyType : uint
	{
		Text = 3,
		Basic = 1,
		Multipart = 0,
		Message = 2,
	}
}
