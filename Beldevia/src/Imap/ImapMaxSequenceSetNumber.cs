/*
 * Sequence-set enum whose only member, Number, has value 0.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum ImapMaxSequenceSetNumber : uint
	{
		Number = 0,
	}
}
