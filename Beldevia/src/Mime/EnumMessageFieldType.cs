/*
 * Header field kinds numbered 1–9; no member has value 0.
 */
using Beldevia.Mime;

namespace Beldevia.Mime
{
	public enum EnumMessageFieldType : uint
	{
		XPriority = 9,
		MimeVersion = 8,
		Subject = 7,
		BCC = 6,
		ReplyTo = 5,
		Sender = 4,
		CC = 3,
		To = 2,
		From = 1,
	}
}
