using System;
using System.Collections.Generic;

using Beldevia;
using Beldevia.Mime;
using Beldevia.Imap;

namespace Imap
{
    /// <summary>
    /// Summary description for ImapFolder.
    /// </summary>
    /// 
    class ImapFolder
    {
        // List response members
        public uint               Attributes;
        public StringList         CustomAttributes;
        public char               Delimiter;
        public string             Name;

        // States
        public uint               Flags;
        private StringList		  mCustomFlags;
        public bool               ReadOnly;

        public uint               Exists;
        public uint               Recent;
        public uint               Unseen;

        public uint               PermanentFlags;
        private StringList mPermanentCustomFlags;

        private uint          mNextUid;

        private uint          mUidValidity;
        
        private ImapMessageData[] mMessages;

        private ImapSequenceSet mFoundMessageList;

        private ImapSequenceSet mSelectedForDeletion;

        private ImapMessageData mCompareData;

        public ImapFolder(ref ListResponse inListResponse)
        {
            // Holds a message for every sequence number seen, index n-1 for number n; slots never
            // fetched stay null.
            mMessages = new ImapMessageData[0];

            // Copy list response data

            Attributes        = inListResponse.Attributes;
            StringList customAttr = inListResponse.CustomAttributes;
            if (null != customAttr)
                CustomAttributes  = new StringList(customAttr);
            Delimiter         = inListResponse.Delimiter;
            Name              = inListResponse.MailboxName;

            Flags             = 0;
            ReadOnly          = true;

            Exists            = 0;
            Recent            = 0;
            Unseen            = 0;

            PermanentFlags    = 0;

            mNextUid          = 0;
            mUidValidity      = 0;


        }

        public StringList CustomFlags
        {
            // Custom Flags
            get { return mCustomFlags; }
            set { mCustomFlags = value; }
        }

        public StringList PermanentCustomFlags
        {
            // Permanent Custom Flags
            get { return mPermanentCustomFlags; }
            set { mPermanentCustomFlags = value; }
        }

        public uint NextUid
        {
            get { return mNextUid; }
            set
            {
                mNextUid = value;
            }
        }

        public uint UidValidity
        {
            get { return mUidValidity; }
            set
            {
                // A change of UIDVALIDITY empties every slot but keeps the array length, so
                // sequence numbers still map to the same indexes.
                if (mUidValidity != value)
                {
                    // The old uids for the messages are not valid any more because of this new uid validity value.
                    Array.Clear(mMessages, 0, mMessages.Length);
                }

                mUidValidity = value;
            }
        }

        public ImapSequenceSet FoundMessageList
        {
            get { return mFoundMessageList; }
            set { mFoundMessageList = value; }
        }

        public ImapSequenceSet SelectedForDeletion
        {
            get { return mSelectedForDeletion; }
            set { mSelectedForDeletion = value; }
        }

        public bool IsMarkedForDeletion(uint inMessageNumber)
        {
            ImapSequenceSet aImapSelectedForDeletionSet = this.SelectedForDeletion;

            // The message number goes through GetMessageDataAtIndex, which returns null out of
            // range or for an empty slot; such a message is not marked.
            ImapMessageData aMessageData = this.GetMessageDataAtIndex(inMessageNumber);
            if (null != aImapSelectedForDeletionSet && null != aMessageData && aImapSelectedForDeletionSet.ContainsNumber(aMessageData.Uid))
            {
                return true;
            }

            return false;
        }

        public void FlushSelectedForDeletion()
        {
            this.mSelectedForDeletion = null;
        }

        public void AddMessageData(ref FetchResponse inResponse)
        {
            // Add message data to array

            // Message sequence numbers run from 1 to the number of existing messages.
            if (inResponse.MessageNumber == 0 || inResponse.MessageNumber > Exists)
            {
                return;
            }

            if (inResponse.MessageNumber > mMessages.Length)
            {
                // Grows the array only up to the highest number seen; for example Exists 10 and a
                // fetch of message 7 into an empty array gives length 7 with slots 0 to 5 null.
                Array.Resize(ref mMessages, (int) inResponse.MessageNumber);
            }

            if (null == mMessages[inResponse.MessageNumber-1])
            {
                mMessages[inResponse.MessageNumber-1] = new ImapMessageData();
            }

            // A later fetch for the same number merges into the existing entry instead of
            // replacing it.
            mMessages[inResponse.MessageNumber-1].Data = inResponse;
        } // AddMessageData

        public ImapMessageData GetMessageDataAtIndex(uint inMessageNumber)
        {
            // Convert 1-based number to 0-based index.

            if ((inMessageNumber > 0) && (inMessageNumber <= mMessages.Length))
            {
                return mMessages[inMessageNumber-1];
            }

            return null;
        } // GetMessageDataAtIndex

        /// <summary>
        /// Used as the Array.FindIndex predicate; it compares against mCompareData, which must be
        /// set just before the search.
        /// </summary>
        private bool CompareData(ImapMessageData inData)
        {
            if (null != inData && mCompareData.Uid == inData.Uid)
            {
                return true;
            }
            else
            {
                return false;
            }
        } // CompareData

        public ImapMessageData GetMessageDataByUid(uint inUID)
        {
            mCompareData = new ImapMessageData(inUID);
            // Linear search that skips null slots; if two entries share a UID, the first one found
            // is returned.
            int aIndex = Array.FindIndex(mMessages, CompareData);

            if (aIndex >= 0)
            {
                return mMessages[aIndex];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a compacted copy without null slots, growing it one element at a time. Dropping
        /// the gaps shifts every later entry to a lower index.
        /// </summary>
        protected ImapMessageData[] RemoveZeros(ref ImapMessageData[] inArray)
        {
            ImapMessageData[] outArray = new ImapMessageData[0];

            int newArrayIndex = 1;

            for (int i=0; i<inArray.Length; i++)
            {
                if (null != inArray[i])
                {
                    Array.Resize(ref outArray, newArrayIndex);
                    outArray[newArrayIndex-1] = inArray[i];
                    newArrayIndex++;
                }
            }

            return outArray;
        } // RemoveZeros

        public void MessageDeleted(uint inMessageNumber)
        {
            // Number 0 wraps the int index to -1 and makes Array.Copy throw; numbers past the
            // array length leave the array alone but still decrement Exists.
            if (inMessageNumber <= mMessages.Length)
            {
                // Moving the later entries down one closes the gap the way server sequence numbers
                // renumber after an expunge; other empty slots stay where they are.
                Array.Copy(mMessages, (int) inMessageNumber, mMessages, (int) inMessageNumber-1, mMessages.Length - (int) inMessageNumber);
                Array.Resize(ref mMessages, mMessages.Length - 1);
            }

            // Exists is unsigned, so this wraps to uint.MaxValue if it is already 0.
            Exists --;
        } // MessageDeleted

        public void MessagesAppended(Message[] inMessages,
                                     ref ImapSequenceSet inUidSequenceSet)
        {
        }

    } // ImapFolder
} // namespace Imap
