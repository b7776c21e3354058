/*
 * IMAP progress codes 0–41 come in pairs: each even value names an operation under way and the
 * next odd value its completion, as SelectingMailbox 20 then MailboxSelected 21.
 */
using Beldevia.Imap;

namespace Beldevia.Imap
{
	public enum EnumImapOperationCode : uint
	{
		/// <summary>
		/// ConnectionClosed 41 is the highest code, and a completed code is always its in-progress
		/// code plus one, as ExpungingMessages 36 to MessagesExpunged 37.
		/// </summary>
		ConnectionClosed = 41,
		ClosingConnection = 40,
		NOOPSent = 39,
		SendingNOOP = 38,
		MessagesExpunged = 37,
		ExpungingMessages = 36,
		MessagesDataStored = 35,
		StoringMessagesData = 34,
		MessagesCopied = 33,
		CopyingMessages = 32,
		MessagesFetched = 31,
		FetchingMessages = 30,
		MessageSearchFinished = 29,
		SearchingMessages = 28,
		MessageAppended = 27,
		AppendingMessage = 26,
		Checked = 25,
		Checking = 24,
		MailboxClosed = 23,
		ClosingMailbox = 22,
		MailboxSelected = 21,
		SelectingMailbox = 20,
		MailboxStatusRetrieved = 19,
		RetrievingMailboxStatus = 18,
		MailboxExamined = 17,
		ExaminingMailbox = 16,
		MailboxListRetrieved = 15,
		RetrievingMailboxList = 14,
		MailboxRenamed = 13,
		RenamingMailbox = 12,
		MailboxUnSubscribed = 11,
		UnSubsribingMailbox = 10,
		MailboxSubscribed = 9,
		SubsribingMailbox = 8,
		MailboxDeleted = 7,
		DeletingMailbox = 6,
		MailboxCreated = 5,
		CreatingMailbox = 4,
		Authenticated = 3,
		Authenticating = 2,
		ConnectedToServer = 1,
		ConnectingToServer = 0,
	}
}
