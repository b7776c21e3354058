/*
 * Picks which message count to take: download 0, deletion 1, server 2.
 */
using Beldevia.Pop3;

namespace Beldevia.Pop3
{
	public enum EnumPop3MessageInfoListGetCountFlags : uint
	{
		MessagesOnServer = 2,
		MessagesForDeletion = 1,
		MessagesForDownload = 0,
	}
}
