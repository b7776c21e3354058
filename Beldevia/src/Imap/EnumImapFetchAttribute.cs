/*
 * Attributes an IMAP fetch can request, numbered 0 through 9 without gaps.
 */
using System;
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum EnumImapFetchAttribute : uint
	{
		Uid = 9,
		BodyStructure = 8,
		Body = 7,
		RFC822Text = 6,
		RFC822Size = 5,
		RFC822Header = 4,
		RFC822 = 3,
		InternalDate = 2,
		Envelope = 0,
		Flags = 1,
	}
}
