/*
 * POP3 progress codes 0–15 in pairs: even means under way and the next odd value done, as
 * Pop3RetrievingMessage 8 then Pop3MessageRetrieved 9.
 */
using Beldevia.Pop3;

namespace Beldevia.Pop3
{
	public enum EnumPop3OperationCode : uint
	{
		Pop3ConnectionClosed = 15,
		Pop3ClosingConnection = 14,
		Pop3NOOPSent = 13,
		Pop3SendingNOOP = 12,
		Pop3MessageDeleted = 11,
		Pop3DeletingMessage = 10,
		Pop3MessageRetrieved = 9,
		Pop3RetrievingMessage = 8,
		Pop3GotMessageUIDLs = 7,
		Pop3GettingMessageUIDLs = 6,
		Pop3GotMessageList = 5,
		Pop3GettingMessageList = 4,
		Pop3Authenticated = 3,
		Pop3Authenticating = 2,
		Pop3ConnectedToServer = 1,
		Pop3ConnectingToServer = 0,
	}
}
