/*
 * Keeps what is known about one IMAP message, namely its flags, its UID and a parsed MIME Message,
 * and merges each FETCH response handed to the Data setter into that state. A response carrying
 * the whole RFC822 message replaces the message outright. Header and text responses are combined
 * into a full message only when the header arrives first or in the same response. Once
 * HasFullMessageData is true, later header-only or text-only data is ignored.
 */
using System;
using Beldevia;
using Beldevia.Mime;
using Beldevia.Imap;


namespace Imap
{
    /// <summary>
    /// Summary description for ImapMessageData.
    /// </summary>
    /// 
    class ImapMessageData
    {
        public ImapMessageData()
        {
            mMessage = null;
            mFullMessageData = false;
            mFlags = 0;
            mUid = 0;
        }

        /// <summary>
        /// Used with a UID alone, for instance by ImapFolder.GetMessageDataByUid as a comparison
        /// key.
        /// </summary>
        public ImapMessageData(uint inUID)
        {
            this.mMessage = null;
            this.mFullMessageData = false;

            this.mFlags = 0;
            this.mUid = inUID;
        }

        public bool HasFullMessageData
        {
            get { return mFullMessageData; }
            set { mFullMessageData = value; }
        }

        public Message Message
        {
            get { return mMessage; }
            set { mMessage = value; }
        }

        public uint Flags
        {
            get { return mFlags; }
            set { mFlags = value; }
        }

        public uint Uid
        {
            get { return mUid; }
            set { mUid = value; }
        }

        /// <summary>
        /// Write-only: a response can update the stored state but cannot be read back.
        /// </summary>
        public FetchResponse Data
        {
            set
            {
                // Flags left undefined (not fetched) or a zero UID in a response leave the stored
                // values unchanged, so a partial fetch keeps the earlier data; zero flags clear them.
                if (value.MessageFlags.StandardFlags != (uint)EnumImapUndefinedStatus.UndefinedStatus)
                {
                    mFlags = value.MessageFlags.StandardFlags;
                }

                if (value.Uid != 0)
                {
                    mUid = value.Uid;
                }

                if (value.Rfc822 != null)
                {
                    // We have entire message - create from all data we have.

                    mMessage = new Message(value.Rfc822);
                    mFullMessageData = true;
                }
                else
                {
                    // A full message already held wins over partial header or text data, so later
                    // partial fetches cannot overwrite it.
                    if (!HasFullMessageData)
                    {
                        // The header is handled before the text, so a response carrying both
                        // builds the header message first and then appends the text to it.
                        if (value.Rfc822Header != null)
                        {
                            mMessage = new Message(value.Rfc822Header);
                        }

                        if (value.Rfc822Text != null)
                        {
                            if (null != mMessage)
                            {
                                // We have both, General and Header-Attribute-Specific
                                // output.  Just append these together.  This will override
                                // previous text-only data, though, so try to keep the
                                // *Message*/*Header* separate from *Text*.

                                byte[] oldMessageData = new byte[1];
                                uint   headerLength = 0;
                                uint   headerOffset = 0;

                                mMessage.GetData(ref oldMessageData, 
                                                 ref headerLength, 
                                                 ref headerOffset, 
                                                 0 /*no options*/);

                                // The new buffer is the first headerLength bytes of the old data
                                // followed by the text. A 120-byte header and 400 bytes of text
                                // give 520 bytes, with the text starting at offset 120.
                                byte[] newMessageData = new Byte[headerLength + value.Rfc822Text.Length];

                                Array.Copy(oldMessageData, newMessageData, headerLength);
                                Array.Copy(value.Rfc822Text, 0, newMessageData, headerLength, value.Rfc822Text.Length);

                                mMessage = new Message(newMessageData, 0);
                                mFullMessageData = true;
                            }
                            else
                            {
                                // Text without a header leaves the message null and
                                // HasFullMessageData false, so a later response can still supply
                                // both.
                                System.Console.Out.WriteLine("WARNING: Received text, but do not have header! Do nothing.");
                            }
                        }
                    }
                }
            }
        }
    
        private Message mMessage;
        private bool    mFullMessageData;

        private uint    mFlags;
        private uint    mUid;
    }
}
