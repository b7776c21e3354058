/*
 * Mirrors the server's mailbox list and each mailbox's state by subscribing to a session's
 * response events. LIST responses add an ImapFolder for each name not yet known. EXISTS, RECENT,
 * EXPUNGE, FETCH and FLAGS responses are routed to the folder they name, and each of them records
 * that name in mSelectedName. Status responses carry no mailbox name, so they go to the command's
 * destination mailbox or else to the last recorded name. A response for a name that LIST never
 * reported is dropped.
 */
using System;
using System.Collections.Generic;

using Beldevia;
using Beldevia.Mime;
using Beldevia.Imap;

namespace Imap
{
    /// <summary>
    /// Keeps the list of folders that LIST reported and feeds each folder with the responses that
    /// concern it.
    /// </summary>
    class ImapResponseHandler
    {
        /// <summary>
        /// The list keeps the order in which LIST responses arrived, and the indices from
        /// GetFolderIndex and GetFolderAtIndex refer to that order. A delete shifts every later
        /// index down by one.
        /// </summary>
        private List<ImapFolder> mFolders;

        // The mailbox that the last SELECT named; its untagged response codes come without a name.
        private string mSelectedName;

        /// <summary>
        /// Subscribes to seven of the session's events. Nothing here unsubscribes, so the handler
        /// keeps receiving responses for as long as the session raises them.
        /// </summary>
        public ImapResponseHandler(ref ImapSession inSession)
        {
            mFolders = new List<ImapFolder>();
            inSession.ProcessList += new Response_ProcessListHandler(this.ProcessList);
            inSession.ProcessExists += new Response_ProcessExistsHandler(this.ProcessExists);
            inSession.ProcessRecent += new Response_ProcessRecentHandler(this.ProcessRecent);
            inSession.ProcessExpunge += new Response_ProcessExpungeHandler(this.ProcessExpunge);
            inSession.ProcessFetch += new Response_ProcessFetchHandler(this.ProcessFetch);
            inSession.ProcessFlags += new Response_ProcessFlagsHandler(this.ProcessFlags);
            inSession.ProcessStatus += new Response_ProcessStatusHandler(this.ProcessStatus);
        }

        public int FoldersCount
        {
            get { return mFolders.Count; }
        }

        public ImapFolder GetFolderAtIndex(int inIndex)
        {
            // Any index out of range, including the -1 that GetFolderIndex returns for an unknown
            // name, gives null instead of throwing.
            if ((inIndex >= 0) && (inIndex < mFolders.Count))
            {
                return mFolders[inIndex];
            }
            return null;
        }

        public int GetFolderIndex(string inName)
        {
            // Finds the first folder whose name is exactly equal, using ordinal, case-sensitive
            // comparison, and returns -1 when none matches.
            return mFolders.FindIndex(delegate(ImapFolder folder) { return folder.Name == inName; });
        }

        public ImapFolder FindFolderByName(string inName)
        {
            return GetFolderAtIndex(GetFolderIndex(inName));
        }

        public void ClearFolderList()
        {
            mFolders.Clear();
        }

        public void DeleteFolderFromFolderList(string inName)
        {
            // Removes only folders with exactly that name, so deleting "a" keeps "a/b" in the
            // list.
            mFolders.RemoveAll(delegate(ImapFolder folder) { return folder.Name == inName; });
        }

        /// <summary>
        /// Renames the folder and the folders below it.
        /// </summary>
        public void RenameFoldersInFolderList(string inOldName, string inNewName)
        {
            // Example with delimiter '/', renaming "a" to "x": "a" becomes "x", and "a/b" becomes
            // "x/b" because Substring(1) keeps "/b". "ab" is untouched because it does not start
            // with "a/".
            foreach (ImapFolder folder in mFolders)
            {
                if (folder.Name == inOldName)
                {
                    folder.Name = inNewName;
                }
                else if (folder.Name.StartsWith(inOldName + folder.Delimiter))
                {
                    folder.Name = inNewName + folder.Name.Substring(inOldName.Length);
                }
            }
        }

        private void ProcessList(ref ListResponse inResponse)
        {
            // A repeated LIST for a known name is ignored, so the list gains no duplicates and the
            // existing folder is not rebuilt from the new response.
            if (FindFolderByName(inResponse.MailboxName) == null)
            {
                mFolders.Add(new ImapFolder(ref inResponse));
            }
        }

        /// <summary>
        /// Records the name before the lookup, so even a name with no folder becomes the fallback
        /// for later status responses.
        /// </summary>
        private ImapFolder Selected(string inMailbox)
        {
            mSelectedName = inMailbox;
            return FindFolderByName(inMailbox);
        }

        private void ProcessExists(string inMailbox, ref NumberResponse inResponse)
        {
            ImapFolder folder = Selected(inMailbox);
            if (folder != null)
            {
                folder.Exists = inResponse.Number;
            }
        }

        private void ProcessRecent(string inMailbox, ref NumberResponse inResponse)
        {
            ImapFolder folder = Selected(inMailbox);
            if (folder != null)
            {
                folder.Recent = inResponse.Number;
            }
        }

        private void ProcessExpunge(string inMailbox, ref NumberResponse inResponse)
        {
            ImapFolder folder = Selected(inMailbox);
            if (folder != null)
            {
                folder.MessageDeleted(inResponse.Number);
            }
        }

        private void ProcessFetch(string inMailbox, ref FetchResponse inResponse)
        {
            ImapFolder folder = Selected(inMailbox);
            if (folder != null)
            {
                folder.AddMessageData(ref inResponse);
            }
        }

        private void ProcessFlags(string inMailbox, ref FlagsResponse inResponse)
        {
            ImapFolder folder = Selected(inMailbox);
            if (folder != null)
            {
                folder.Flags = inResponse.StandardFlags;
                folder.CustomFlags = inResponse.CustomFlags;
            }
        }

        private void ProcessStatus(ref ImapCommandData inCommand, ref StatusResponse inResponse)
        {
            ResponseText text = inResponse.StatusResponseText;
            // The command's destination mailbox wins. When it is null, the name last recorded by
            // Selected is used.
            ImapFolder folder = FindFolderByName(inCommand.DestMailboxName ?? mSelectedName);
            if (folder == null)
            {
                return;
            }
            // Codes not listed here are ignored. ReadOnly changes only on the two read-only and
            // read-write codes and otherwise keeps its last value.
            switch ((EnumImapStatusResponseCodes)text.Code)
            {
                case EnumImapStatusResponseCodes.PermanentFlagsCode:
                    folder.PermanentFlags = text.PermanentFlags.StandardFlags;
                    folder.PermanentCustomFlags = text.PermanentFlags.CustomFlags;
                    break;
                case EnumImapStatusResponseCodes.UIDValidityCode:
                    folder.UidValidity = text.Number;
                    break;
                case EnumImapStatusResponseCodes.UIDNextCode:
                    folder.NextUid = text.Number;
                    break;
                case EnumImapStatusResponseCodes.UnseenCode:
                    folder.Unseen = text.Number;
                    break;
                case EnumImapStatusResponseCodes.ReadOnlyCode:
                    folder.ReadOnly = true;
                    break;
                case EnumImapStatusResponseCodes.ReadWriteCode:
                    folder.ReadOnly = false;
                    break;
                case EnumImapStatusResponseCodes.AppendUIDCode:
                    // Pairs the messages remembered on the command with the destination UIDs
                    // carried by the response.
                    ImapSequenceSet uids = text.TextUidPlus.DestSequenceSet;
                    folder.MessagesAppended(inCommand.AppendedMessages, ref uids);
                    break;
            }
        }
    }
}
