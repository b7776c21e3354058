/*
 * Message charset codes: 0–36 run without gaps, UTF_16 stands apart at 0x400, and Unknown is
 * uint.MaxValue.
 */
using Beldevia.Mime;

namespace Beldevia.Mime
{
	public enum EnumMessageCharset : uint
	{
		Unknown = 0xFFFFFFFF,
		/// <summary>
		/// At 1024, UTF_16 lies past the 0–36 run, so a range check over 0–36 excludes it.
		/// </summary>
		UTF_16 = 0x400,
		Big5 = 36,
		MacRomanLatin1 = 35,
		UTF_8 = 34,
		ISO_2022_KR = 33,
		ISO_2022_CN_EXT = 32,
		ISO_2022_CN = 31,
		ISO_2022_JP_3 = 30,
		ISO_2022_JP_1 = 29,
		ISO_2022_JP_2 = 28,
		ISO_2022_JP = 27,
		Windows1258 = 26,
		Windows1257 = 25,
		Windows1256 = 24,
		Windows1255 = 23,
		Windows1254 = 22,
		Windows1253 = 21,
		Windows1252 = 20,
		Windows1251 = 19,
		Windows1250 = 18,
		ISO8859_16 = 17,
		ISO8859_15 = 16,
		ISO8859_14 = 15,
		ISO8859_13 = 14,
		ISO8859_11 = 13,
		ISO8859_10 = 12,
		ISO8859_9 = 11,
		ISO8859_8 = 10,
		ISO8859_7 = 9,
		ISO8859_6 = 8,
		ISO8859_5 = 7,
		ISO8859_4 = 6,
		ISO8859_3 = 5,
		ISO8859_2 = 4,
		ISO8859_1 = 3,
		KOI_8U = 2,
		KOI_8R = 1,
		USASCII = 0,
	}
}
