/*
 * Picks whether an index counts within the list, 0, or on the server, 1.
 */
using Beldevia.Pop3;

namespace Beldevia.Pop3
{
	public enum EnumPop3MessageInfoMarkMessageReceivedFlags
	{
		MessageIndexOnServer = 1,
		MessageIndexInList = 0,
	}
}
