/*
 * Transfer encodings; 0 is EncodingAutomatic and 4 is EncodingUnknown.
 */
using Beldevia.Mime;

namespace Beldevia.Mime
{
	public enum EnumMessageEncoding : uint
	{
		EncodingUnknown = 4,
		Encoding7bit = 3,
		EncodingQuotedPrintable = 2,
		EncodingBase64 = 1,
		EncodingAutomatic = 0,
	}
}
