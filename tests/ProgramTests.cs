/*
 * Drives a session against the test Server and checks that ImapResponseHandler and its ImapFolder
 * objects reflect what the server reports. Responses reach the handler only through the events it
 * subscribes to in its constructor, so every state checked here follows a session call. LIST
 * creates the folder, SELECT fills its counts and flags, FETCH fills message data, STORE changes
 * flags, and EXPUNGE removes messages. The one local step is keeping the folder's set of messages
 * marked for deletion.
 */
using System;
using Beldevia.Imap;
using Imap;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program's own classes joined to a session the way MainForm joins them.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh Server and
        /// handler.
        /// </summary>
        private readonly Server mServer = new Server();
        private readonly ImapResponseHandler mHandler;

        public ProgramTests()
        {
            ImapSession session = mServer.Session;
            // The handler subscribes to this session's events, so responses to later calls through
            // mServer.Session reach it.
            mHandler = new ImapResponseHandler(ref session);
        }

        private ImapFolder Select(string inMailbox)
        {
            // LIST comes first because the handler creates folders only from LIST responses.
            // SELECT responses for a name with no folder would be dropped.
            mServer.Session.ListMailboxes("", inMailbox);
            mServer.Session.SelectMailbox(inMailbox, 0);
            return mHandler.FindFolderByName(inMailbox);
        }

        [Fact]
        public void FolderListFollowsListCreateRenameAndDelete()
        {
            string name = mServer.NewMailbox();
            mServer.Session.CreateMailbox(name + "/inner");
            mServer.Session.ListMailboxes("", "*", 0);
            int count = mHandler.FoldersCount;
            Assert.NotNull(mHandler.FindFolderByName("INBOX"));
            // The delimiter comes from the LIST response for the child mailbox.
            Assert.Equal('/', mHandler.FindFolderByName(name + "/inner").Delimiter);
            // count is one past the last valid index, so the lookup returns null.
            Assert.Null(mHandler.GetFolderAtIndex(count));

            mServer.Session.CreateMailbox(name + "2");
            mServer.Session.ListMailboxes("", name + "2");
            mServer.Session.ListMailboxes("", "*", 0);
            // The new name was listed twice but is added once, because ProcessList skips known
            // names.
            Assert.Equal(count + 1, mHandler.FoldersCount);
            Assert.Equal(name + "2", mHandler.GetFolderAtIndex(mHandler.GetFolderIndex(name + "2")).Name);

            mServer.Session.RenameMailbox(name, name + "3");
            // The server rename does not change the local list. RenameFoldersInFolderList moves
            // the parent and its child to the new prefix.
            mHandler.RenameFoldersInFolderList(name, name + "3");
            Assert.NotNull(mHandler.FindFolderByName(name + "3/inner"));
            Assert.Null(mHandler.FindFolderByName(name));

            mServer.Session.DeleteMailbox(name + "2");
            mHandler.DeleteFolderFromFolderList(name + "2");
            Assert.Equal(-1, mHandler.GetFolderIndex(name + "2"));
            mHandler.ClearFolderList();
            Assert.Equal(0, mHandler.FoldersCount);
        }

        [Fact]
        public void SelectedFolderKeepsCountsAndUidValidity()
        {
            string name = mServer.NewMailbox();
            mServer.Append(name, "one");
            ImapFolder folder = Select(name);
            Assert.Equal(1u, folder.Exists);
            Assert.Equal(1u, folder.Recent);
            Assert.Equal(1u, folder.Unseen);
            Assert.Equal(2u, folder.NextUid);
            Assert.False(folder.ReadOnly);
            // The UIDValidity recorded on SELECT has to match the value the server reports for the
            // same code.
            Assert.Equal(mServer.Status(EnumImapStatusResponseCodes.UIDValidityCode).StatusResponseText.Number, folder.UidValidity);
            Assert.NotEqual(0u, folder.UidValidity);
            Assert.NotEqual(0u, folder.PermanentFlags & 4u);

            // Exists reaches 2 without another SELECT, so the handler receives the new count from
            // responses to the append.
            mServer.Append(name, "two");
            Assert.Equal(2u, folder.Exists);
        }

        /// <summary>
        /// Builds the attribute array from one required value plus any others, so (1, 4, 9) gives
        /// [1, 4, 9], and passes it to Server.Fetch with the set.
        /// </summary>
        private static void FetchLikeMainForm(Server inServer, ImapSequenceSet inSet, uint inAttribute, params uint[] inMore)
        {
            uint[] attributes = new uint[inMore.Length + 1];
            attributes[0] = inAttribute;
            inMore.CopyTo(attributes, 1);
            inServer.Fetch(inSet, attributes);
        }

        [Fact]
        public void MessagesFetchedHeaderFirstThenTextBecomeWhole()
        {
            string name = mServer.NewMailbox();
            mServer.Append(name, "first");
            mServer.Append(name, "second");
            ImapFolder folder = Select(name);

            FetchLikeMainForm(mServer, Server.Set(1, 2), 1, 4, 9);
            // Message data is looked up by message number, starting at 1.
            ImapMessageData second = folder.GetMessageDataAtIndex(2);
            Assert.False(second.HasFullMessageData);
            Assert.Equal(2u, second.Uid);
            Assert.Equal("second", second.Message.GetField(null, 7));
            Assert.Same(second, folder.GetMessageDataByUid(2));

            // The first fetch leaves message 2 partial; only this fetch, with a different
            // attribute, makes HasFullMessageData true.
            FetchLikeMainForm(mServer, Server.Set(2), 6);
            Assert.True(second.HasFullMessageData);
            Common.MessagePartEnumerator enumerator = new Common.MessagePartEnumerator(second.Message);
            enumerator.Enumerate();
            Assert.Equal("second", enumerator.Subject);
            Assert.Equal("text of second", enumerator.Text.TrimEnd());
            // Message 1 was not in the second fetch, so it stays partial.
            Assert.False(folder.GetMessageDataAtIndex(1).HasFullMessageData);
        }

        [Fact]
        public void DeletedMarksAndExpungeRenumberTheFolder()
        {
            string name = mServer.NewMailbox();
            foreach (string subject in new[] { "a", "b", "c", "d" })
                mServer.Append(name, subject);
            // Selected again, no message is \Recent, so removing \Deleted leaves no flag at all;
            // message 1 is never fetched.
            Select(name);
            ImapFolder folder = Select(name);
            // Message 1 is left out, so its entry stays empty through the expunge.
            FetchLikeMainForm(mServer, Server.Set(2, 3, 4), 1, 4, 9);

            // Messages 2 and 3 are marked by UID, not by sequence number.
            ImapSequenceSet marked = Server.Set(folder.GetMessageDataAtIndex(2).Uid, folder.GetMessageDataAtIndex(3).Uid);
            folder.SelectedForDeletion = marked;
            mServer.Session.Store(ref marked, new StoreMessageData(new Flags(4u), 1u), 1u);
            Assert.Equal(4u, folder.GetMessageDataAtIndex(2).Flags & 4u);
            FetchLikeMainForm(mServer, Server.Set(2), 6);
            // Fetching the whole message again keeps flag bit 4 set.
            Assert.Equal(4u, folder.GetMessageDataAtIndex(2).Flags & 4u);
            Assert.True(folder.IsMarkedForDeletion(3));
            Assert.False(folder.IsMarkedForDeletion(4));
            Assert.False(folder.IsMarkedForDeletion(1));

            ImapSequenceSet unmarked = Server.Set(folder.GetMessageDataAtIndex(3).Uid);
            // Removing message 3 from SelectedForDeletion changes IsMarkedForDeletion at once.
            // After the second Store, that message's flags read 0.
            folder.SelectedForDeletion.RemoveSequenceSet(ref unmarked);
            mServer.Session.Store(ref unmarked, new StoreMessageData(new Flags(4u), 2u), 1u);
            Assert.False(folder.IsMarkedForDeletion(3));
            Assert.Equal(0u, folder.GetMessageDataAtIndex(3).Flags);

            ImapSequenceSet deleteSet = folder.SelectedForDeletion;
            // Expunging the marked set removes message 2, and later messages move down a number:
            // old 3 becomes 2 and old 4 becomes 3.
            mServer.Session.Expunge(ref deleteSet);
            folder.FlushSelectedForDeletion();
            Assert.Equal(3u, folder.Exists);
            Assert.Null(folder.GetMessageDataAtIndex(1));
            Assert.Equal(3u, folder.GetMessageDataAtIndex(2).Uid);
            Assert.Equal("d", folder.GetMessageDataAtIndex(3).Message.GetField(null, 7));
            Assert.Null(folder.GetMessageDataAtIndex(4));
        }
    }
}
