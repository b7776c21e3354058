/*
 * A Windows Forms client for browsing and editing mailboxes on an IMAP server through the IMAP
 * library's session and response-handler objects. buttonGet_Click calls Connect, which creates the
 * session, connects and authenticates; the server's mailbox list is then loaded into
 * mResponseHandler, and both list views run in virtual mode, building each row on request from
 * that handler's folder list and from the active folder's cached message data. Selecting a mailbox
 * row selects it on the server and sizes the message list, whose CacheVirtualItems handler fetches
 * flags, headers and UIDs for visible rows that are not yet loaded. mImapSession is null whenever
 * no session is open, and most handlers test it first; ResetConnection returns the form to that
 * state. Deleting stores the \Deleted flag by UID and collects the UIDs in the folder's
 * SelectedForDeletion set until Expunge removes them.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Beldevia.Imap;

namespace Imap
{
	public partial class MainForm : System.Windows.Forms.Form
	{
        #region myConstants
        /// <summary>
        /// Mailbox attributes are masked to the standard ones and then compared for equality with
        /// the no-select value, not tested bit by bit, so these two constants are always used
        /// together.
        /// </summary>
        private const uint FolderAttributesMask = (uint)EnumImapMailboxAttributes.StandardAttibutesMask;
        private const uint FolderAttributeNoSelect = (uint)EnumImapMailboxAttributes.NoselectAttribute;

        /// <summary>
        /// List rows ask for flags, header and UID; opening a message asks for the message text
        /// only, since the header is already loaded.
        /// </summary>
        private const uint FetchAttrFlags = (uint)EnumImapFetchAttribute.Flags;
        private const uint FetchAttrRfc822Header = (uint)EnumImapFetchAttribute.RFC822Header;
        private const uint FetchAttrRfc822Text = (uint)EnumImapFetchAttribute.RFC822Text;
        private const uint FetchAttrUid = (uint)EnumImapFetchAttribute.Uid;

        /// <summary>
        /// The subject is the only field of a parsed message that appears in a message row.
        /// </summary>
        private const uint MimeFieldSubject = (uint)Beldevia.Mime.EnumMessageFieldType.Subject;

        /// <summary>
        /// Used to set and clear the flag on the server and to test the cached flags when a message
        /// row is coloured.
        /// </summary>
        private const uint FlagDeleted = (uint)EnumImapStatusResponseFlags.Deleted;

        /// <summary>
        /// Add and remove choose the direction of a flag store; the UID option makes the server
        /// read the sequence set as UIDs rather than as sequence numbers.
        /// </summary>
        private const uint StoreAddFlags = (uint)EnumImapStoreOptions.AddFlags;
        private const uint StoreRemoveFlags = (uint)EnumImapStoreOptions.RemoveFlags;
        private const uint StoreByUid = (uint)EnumImapUIDOptions.ImapUIDOption;

        /// <summary>
        /// Passed to the ImapSession constructor together with the connection type; ConnectionPlain
        /// sets no SSL option.
        /// </summary>
        private const uint SessionTimeoutSeconds = 60u;
        private const uint ConnectionPlain = 0u;
        private const uint ConnectionSsl = (uint)EnumImapUseSSLOption.UseSSLOption;

        /// <summary>
        /// Connect lists these in the same order as the items of the authentication combo box,
        /// because it picks one by the combo's SelectedIndex.
        /// </summary>
        private const uint AuthAutomatic = (uint)EnumImapAuthModes.Automatic;
        private const uint AuthLogin = (uint)EnumImapAuthModes.Login;
        private const uint AuthPlain = (uint)EnumImapAuthModes.Plain;
        private const uint AuthCramMd5 = (uint)EnumImapAuthModes.CramMD5;
        private const uint AuthNtlm = (uint)EnumImapAuthModes.NTLM;
        private const uint AuthUserPass = (uint)EnumImapAuthModes.LoginCommand;

        /// <summary>
        /// Passed as the mode argument of every SelectMailbox call in this form.
        /// </summary>
        private const uint MailboxReadWrite = 0u;
        #endregion

        #region myVariables
        /// <summary>
        /// Null whenever no session is open. The response handler is created together with the
        /// session in Connect and keeps the folder list and its message data; ResetConnection
        /// empties it but does not drop it.
        /// </summary>
        private ImapSession mImapSession;
        private ImapResponseHandler mResponseHandler;
        /// <summary>
        /// One-item caches for the two virtual lists: the index of the last row built and its item,
        /// with -1 meaning nothing is cached. The colours belong to those cached items.
        /// </summary>
        private int mLastRetriveMsgIndex;
        private int mLastRetriveFolderIndex;
        private ListViewItem mLastRetriveMsgItem;
        private ListViewItem mLastRetriveFolderItem;
        private Color mMsgItemColor;
        private Color mFolderItemColor;
        #endregion

        #region MyMethods
		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Index 0 is "Automatic" in the combo's item list.
			comboBoxAuthType.SelectedIndex=0;
            // Ticks do nothing until a session exists, so the timer can run from the start.
            timer.Start();
            // -1 never matches a row index, so the first request for any row builds it.
            mLastRetriveMsgIndex = -1;
            mLastRetriveFolderIndex = -1;
            // Blank rows until the first items are built: Mono's list views ask for rows while
            // no mailbox is selected.
            mLastRetriveMsgItem = new ListViewItem("");
            mLastRetriveFolderItem = new ListViewItem("");
		}

        /// <summary>
        /// Exit raises FormClosing on the open forms, and that handler is where the session is
        /// disconnected.
        /// </summary>
        private void buttonClose_Click(object sender, System.EventArgs e)
        {
           Application.Exit();
          
        }

        /// <summary>
        /// The single column is kept as wide as the client area so it spans the whole view after a
        /// resize.
        /// </summary>
        private void listViewMailboxes_Resize(object sender, System.EventArgs e)
        {
            columnHeaderMailboxesNames.Width = listViewMailboxes.ClientSize.Width;
        }

        private void listViewMessages_Resize(object sender, System.EventArgs e)
        {
            columnHeaderMsgsNames.Width = listViewMessages.ClientSize.Width;
        }
 
        /// <summary>
        /// A row is rebuilt only when a different index is requested; repeated requests for the
        /// same row, e.g. two paints of row 3, get the same cached item back.
        /// </summary>
        private void listViewMailboxes_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            if (mLastRetriveFolderIndex != e.ItemIndex)
            {
                mLastRetriveFolderIndex = e.ItemIndex;
                mFolderItemColor = Color.Black;
                if (mResponseHandler.GetFolderAtIndex(e.ItemIndex) != null)
                {
                    ImapFolder folder = mResponseHandler.GetFolderAtIndex(e.ItemIndex);
                    mLastRetriveFolderItem = new ListViewItem(folder.Name);
                   
                    // Unselectable folders are shown grey; ItemSelectionChanged skips the SELECT
                    // for the same test.
                    if ((folder.Attributes & FolderAttributesMask) == FolderAttributeNoSelect)
                    {
                        mFolderItemColor = Color.Gray;
                    }
                   
                }
            }
            e.Item = mLastRetriveFolderItem;
            // The colour is set only when it changes: Mono's list view repaints the item on every
            // set, and the repaint asks for the item again.
            if (e.Item.ForeColor != mFolderItemColor)
                e.Item.ForeColor = mFolderItemColor;
        }

        /// <summary>
        /// Loads the rows the list is about to show in one fetch. Row indexes are 0-based and IMAP
        /// sequence numbers 1-based, so with StartIndex 0, EndIndex 4 and rows 1 and 2 already
        /// loaded, the set holds 1, 4 and 5.
        /// </summary>
        private void listViewMessages_CacheVirtualItem(object sender, CacheVirtualItemsEventArgs e)
        {
            ImapFolder folder = GetActiveMailbox();
            if (folder != null)
            {
                // An empty mailbox has nothing to fetch, so no request is sent.
                if (folder.Exists > 0)
                {
                    ImapSequenceSet msgSequence=new ImapSequenceSet();
                    FetchMessageAttribute[] fetchAttr = new FetchMessageAttribute[3];
                    
                    fetchAttr[0] = new FetchMessageAttribute(FetchAttrFlags);
                    fetchAttr[1] = new FetchMessageAttribute(FetchAttrRfc822Header);
                    fetchAttr[2] = new FetchMessageAttribute(FetchAttrUid);
                    
                    // EndIndex is inclusive, hence the <= bound.
                    for (int i=e.StartIndex; i <= e.EndIndex; i++)
                    {
                        if (folder.GetMessageDataAtIndex((uint)(i + 1)) == null)
                        {
                            msgSequence.AddNumber((uint)(i + 1));
                        }
                    }
                    if (msgSequence.GetCount() > 0)
                    {
                         // The return value is not used; if the fetch fails, those rows stay blank
                         // in RetrieveVirtualItem.
                         FetchData(fetchAttr, ref msgSequence);
                    }
               }
            }
        }

        /// <summary>
        /// Builds a message row from cached message data: the subject becomes the text and the
        /// \Deleted flag picks the colour, pink when the folder reports the message as marked for
        /// deletion and red otherwise, with every other row black.
        /// </summary>
        private void listViewMessages_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            if (mLastRetriveMsgIndex != e.ItemIndex)
            {
                mLastRetriveMsgIndex = e.ItemIndex;
                mMsgItemColor = Color.Black;
                ImapFolder folder = GetActiveMailbox();
                if (folder != null)
                {
                    if ((e.ItemIndex <= folder.Exists) && (folder.Exists > 0))
                    {
                        // Converts the 0-based row index into the 1-based message sequence number.
                        uint msgIndex=(uint)e.ItemIndex+1;
                        if (folder.GetMessageDataAtIndex(msgIndex) != null)
                        {
                            Beldevia.Mime.Message msg = folder.GetMessageDataAtIndex(msgIndex).Message;
                            mLastRetriveMsgItem = new ListViewItem(msg.GetField(null, MimeFieldSubject));
                            
                            if ((folder.GetMessageDataAtIndex(msgIndex).Flags & FlagDeleted) > 0)
                            {
                                if (folder.IsMarkedForDeletion(msgIndex))
                                {
                                    mMsgItemColor = Color.Pink;
                                }
                                else
                                {
                                    mMsgItemColor = Color.Red;
                                }
                            }
                        }
                        else
                        {
                            // Headers for this row have not arrived yet, so a blank row is shown;
                            // CacheVirtualItems fills it in on a later paint. The blank row is not
                            // kept for its index, since Mono asks for rows before their cache.
                            mLastRetriveMsgItem = new ListViewItem("");
                            mMsgItemColor = Color.Black;
                            mLastRetriveMsgIndex = -1;
                        }
                    }
                }
             }
            e.Item = mLastRetriveMsgItem;
            // The colour is set only when it changes: Mono's list view repaints the item on every
            // set, and the repaint asks for the item again.
            if (e.Item.ForeColor != mMsgItemColor)
                e.Item.ForeColor = mMsgItemColor;
        }

        /// <summary>
        /// Opens a new session from the form's fields and fills the mailbox list. Both virtual
        /// lists are emptied before any network work, so they stop asking for rows while the folder
        /// data is being replaced.
        /// </summary>
        private void buttonGet_Click(object sender, System.EventArgs e)
        {
            try
            {
                //activate license key
                Beldevia.License.Key = textBoxLicKey.Text;

                //disable virtual list
                listViewMailboxes.VirtualListSize = 0;
                listViewMessages.VirtualListSize = 0;
                
                //if connection is alive then reinit ImapHandler
                if (mImapSession != null)
                {
                    // Dropping the reference makes Connect build a new session and a new response
                    // handler.
                    mImapSession = null;
                }
                
                //connect and authenticate
                bool connected = false;
                // Connect reports and resets on its own failures, so a false result needs no
                // further handling here.
                if (!Connect(ref connected))
                {
                    return;
                }
                
                //clear folder list
                mResponseHandler.ClearFolderList();
                
                //setup event handlers
                mImapSession.OnOperation += new Beldevia.Event_OnOperationEventHandler(this.mailit_OnOperation);
                mImapSession.OnDataSent += new Beldevia.Event_OnDataEventHandler(this.mailit_OnDataSent);
                mImapSession.OnDataReceived += new Beldevia.Event_OnDataEventHandler(this.mailit_OnDataReceived);
                mImapSession.OnServerError += new Beldevia.Event_OnServerErrorEventHandler(this.mailit_OnServerError);
                
               //get folders list
                mImapSession.ListMailboxes("", "*", 0u);
                
                //get number of folders
                MailboxesNumber = (uint)mResponseHandler.FoldersCount;
                if (MailboxesNumber > 0)
                {
                    // Selecting the first row raises ItemSelectionChanged, which selects that
                    // mailbox on the server and loads its message count.
                    listViewMailboxes.Items[0].Selected = true;
                }
                
                //reset progress bar
                toolStripProgressBarPercent.Value = 0;
                
                //toggle controls
                buttonAnother.Enabled = true;
                textBoxServer.Enabled = false;
                textBoxAccount.Enabled = false;
                textBoxPassword.Enabled = false;
                numericUpDownPort.Enabled = false;
                checkBoxUseSsl.Enabled = false;
                buttonGet.Enabled = false;
                comboBoxAuthType.Enabled = false;
                textBoxLicKey.Enabled = false;
            }
            catch(Beldevia.InvalidLicenseException)
            {
                // The session is released before the message box is shown, so the form is back in
                // its signed-out state when the user reads it.
                ResetConnection();
                MessageBox.Show("Licence key is invalid. Restart application and enter valid key.", "Error");
                toolStripStatusLabelText.Text = "";
            }
            catch(Beldevia.Exception ex)
            {
                ResetConnection();
                FormatError(ex);
            }
        }

        /// <summary>
        /// Runs on the designer's 60000 ms interval. A NOOP lets the server report changes; both
        /// lists are then rebuilt from the refreshed counts, and the active mailbox row is selected
        /// again, which re-runs ItemSelectionChanged for it.
        /// </summary>
        private void timer_Tick(object sender, System.EventArgs e)
        {
            try
            {
                if (mImapSession != null)
                {
                    mImapSession.Noop();
                    ImapFolder folder = GetActiveMailbox();
                    if (folder != null)
                    {
                        MailboxesNumber = (uint)mResponseHandler.FoldersCount;
                        MessagesNumber = folder.Exists;
                        listViewMailboxes.Items[mResponseHandler.GetFolderIndex(folder.Name)].Selected = true;
                    }
                }
            }
            catch(Beldevia.Exception ex)
            {
                ResetConnection();
                FormatError(ex);
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The timer is stopped first so no tick sends a NOOP on a session that is being
            // disconnected.
            timer.Stop();
            try
            {
                if (mImapSession != null)
                {
                    mImapSession.Disconnect();
                }
            }
            catch(Beldevia.Exception ex)
            {
                ResetConnection();
                FormatError(ex);
            }
        }

        /// <summary>
        /// Permanently removes messages the user marked with the delete button. Nothing happens,
        /// and no prompt appears, while the folder has no SelectedForDeletion set; the prompt
        /// defaults to No.
        /// </summary>
        private void buttonExpunge_Click(object sender, System.EventArgs e)
        {
            try
            {
                ImapFolder folder = GetActiveMailbox();
                if (folder != null)
                {
                    if (folder.SelectedForDeletion != null)
                    {
                        if (MessageBox.Show(this, "Do you really want to delete message(s) from server?", "ImapGUI",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            // The set holds the UIDs gathered by buttonDeleteMessage_Click and is
                            // passed to Expunge.
                            ImapSequenceSet deleteSet = folder.SelectedForDeletion;
                            mImapSession.Expunge(ref deleteSet);
                            // Clears the local set once the expunge is done, so later deletions
                            // start a fresh one.
                            folder.FlushSelectedForDeletion();
                            // Re-selecting the row selects the mailbox again, so folder.Exists
                            // reflects the removed messages before the list is resized.
                            listViewMailboxes.Items[mResponseHandler.GetFolderIndex(folder.Name)].Selected = true;
                            MessagesNumber = folder.Exists;
                            toolStripStatusLabelText.Text = "";
                        }
                    }
                }
            }
            catch(Beldevia.Exception ex)
            {
                FormatError(ex);
            }
        }
      
        /// <summary>
        /// Returns the form to its signed-out state. No logout is sent here, but the session and its
        /// connection are released; callers that want one call Disconnect first, as
        /// buttonAnother_Click does.
        /// </summary>
        private void ResetConnection()
        {
            // The folder list is emptied before the list sizes are set to zero, so no row is built
            // from the old data.
            if (mResponseHandler != null)
            {
                mResponseHandler.ClearFolderList();
            }
            if (mImapSession != null)
            {
                mImapSession.Dispose();
            }
            mImapSession = null;
            // Zero sizes empty both virtual lists.
            MailboxesNumber = 0;
            MessagesNumber = 0;
            
            //toggle controls
            buttonAnother.Enabled = true;
            textBoxServer.Enabled = true;
            textBoxAccount.Enabled = true;
            textBoxPassword.Enabled = true;
            numericUpDownPort.Enabled = true;
            checkBoxUseSsl.Enabled = true;
            buttonGet.Enabled = true;
            comboBoxAuthType.Enabled = true;
            textBoxLicKey.Enabled = true;
            
            toolStripStatusLabelText.Text = "";
            textBoxServer.Focus();
        }

        /// <summary>
        /// Library errors are written to the console as their error code only; nothing is shown in
        /// the form.
        /// </summary>
        private void FormatError(Beldevia.Exception inException)
        {
            Console.Out.WriteLine(inException.ErrorCode);
        }

        /// <summary>
        /// Creates, connects and authenticates a session only when none exists, and returns true at
        /// once when one does. outConnected is true only when this call built a new session, which
        /// tells callers that any mailbox selection has to be repeated on it. Returns false after a
        /// library error, by which point ResetConnection has already run.
        /// </summary>
        private bool Connect(ref bool outConnected)
        {
            try
            {
                outConnected = false;
                
                if (mImapSession == null)
                {
                    uint connectionType=ConnectionPlain;
                    
                    if (checkBoxUseSsl.Checked)
                    {
                        connectionType=ConnectionSsl;
                    }
                    
                    // The port and SSL choice are read from the form only here, so they apply just
                    // to newly created sessions.
                    mImapSession = new ImapSession(SessionTimeoutSeconds, connectionType);
                    
                    mResponseHandler = new ImapResponseHandler(ref mImapSession);
                    
                    mImapSession.Connect(textBoxServer.Text, (short)numericUpDownPort.Value);
                    
                    // Same order as the combo's items, e.g. index 3 ("Cram-MD5") picks
                    // AuthCramMd5.
                    uint[] authTypes = new uint[6]
                        {AuthAutomatic,
                             AuthLogin,
                             AuthPlain,
                             AuthCramMd5,
                             AuthNtlm,
                             AuthUserPass};

                    
                    if (comboBoxAuthType.SelectedIndex != -1)
                    {
                        mImapSession.Authenticate(textBoxAccount.Text, textBoxPassword.Text, authTypes[comboBoxAuthType.SelectedIndex]);
                    }
                    
                    outConnected = true;
                    toolStripProgressBarPercent.Value = 0;
                }                
            }
            catch(Beldevia.Exception ex)
                {
                    // Releases whatever part of the session was already created before the error
                    // is logged.
                    ResetConnection();
                    FormatError(ex);
                    return false;
                }
            return true;
        }

        /// <summary>
        /// Runs one FETCH for the given attributes over the given set and then resets the progress
        /// bar and status text. Refresh repaints the status strip at once instead of waiting for
        /// the message loop. Returns false after logging a library error.
        /// </summary>
        private bool FetchData(FetchMessageAttribute[] inFetchAttr, ref ImapSequenceSet msgSequence)
        {
            try
            {
                FetchMessageData fetchData = new FetchMessageData(inFetchAttr);
                mImapSession.Fetch(ref msgSequence, ref fetchData);

                toolStripProgressBarPercent.Value = 0;
                toolStripStatusLabelText.Text = "";
                statusStrip.Refresh();
                    
               return true;
             }
             catch(Beldevia.Exception ex)
             {
                 FormatError(ex);
                 return false;
             }
        }

        private void mailit_OnDataSent(object sender, Beldevia.DataEventArgs e)
        {
            
            toolStripProgressBarPercent.Value = 0;
            // Multiplying before dividing keeps whole percents in integer arithmetic: 512 of 2048
            // bytes gives 51200 / 2048 = 25.
            int pos = (int)(100UL * e.TransferedSize / e.TotalSize);
            toolStripProgressBarPercent.Value = pos;
        }

        private void mailit_OnDataReceived(object sender, Beldevia.DataEventArgs e)
        {
            toolStripProgressBarPercent.Value = 0;
            // Same percentage as for sent data, e.g. 1024 of 4096 bytes gives 25.
            int pos = (int)(100UL * e.TransferedSize / e.TotalSize);
            toolStripProgressBarPercent.Value = pos;
        }

        private void mailit_OnServerError(object sender, Beldevia.ServerErrorEventArgs e)
        {
            // Shows the server's reply text in the status strip.
            toolStripStatusLabelText.Text = "The server error encountered was: " + e.ServerReply;
        }

        /// <summary>
        /// The operation code is used directly as an index into this table, where each entry
        /// announcing the start of an operation is followed by the one reporting its completion.
        /// </summary>
        private void mailit_OnOperation(object sender, Beldevia.OperationEventArgs e)
        {
            string[] eventMessages = new string[42] { "Connecting to server...", 
                                                    "Successfully connected to server.",
                                                    "Authenticating on server...",
                                                    "Successfully authenticated on server.",
                                                    "Creating folder...",
                                                    "Folder successfully created.",
                                                    "Deleting folder...",
                                                    "Folder successfully deleted.",
                                                    "Subsribing folder...",
                                                    "Folder successfully subscribed.",
                                                    "Unsubsribing folder...",
                                                    "Folder successfully unsubscribed.",
                                                    "Renaming folder...",
                                                    "Folder successfully renamed.",
                                                    "Retrieving folder list...",
                                                    "Folder list successfully retrieved.",
                                                    "Examining folder...",
                                                    "Folder successfully examined.",
                                                    "Retrieving folder status...",
                                                    "Folder status successfully retrieved.",
                                                    "Selecting folder...",
                                                    "Folder successfully selected.",
                                                    "Closing folder...",
                                                    "Folder successfully closed.",
                                                    "Checking...",
                                                    "Checked.",
                                                    "Appending message...",
                                                    "Message successfully appended.",
                                                    "Searching messages...",
                                                    "Message search finished.",
                                                    "Fetching messages...",
                                                    "Messages successfully fetched.",
                                                    "Copying messages...",
                                                    "Messages successfully copied.",
                                                    "Storing messages data...",
                                                    "Messages data successfully stored.",
                                                    "Expunging messages...",
                                                    "Messages successfully expunged.",
                                                    "Sending NOOP.",
                                                    "NOOP successfully sent.",
                                                    "Closing connection.",
                                                    "Connection successfully closed."};

            toolStripStatusLabelText.Text = eventMessages[e.OperationCode];
            // Forces the repaint so the message appears while the operation is still running.
            statusStrip.Refresh();
        }

        /// <summary>
        /// Fires for deselected rows as well; only a newly selected row selects its mailbox on the
        /// server and resizes the message list from folder.Exists, read after the select.
        /// Unselectable folders are left unselected on the server.
        /// </summary>
        private void listViewMailboxes_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            try
            {
                if (e.IsSelected)
                {
                    //connect and authenticate
                    bool connected = false;
                    // Builds a new session only if none exists; with an open session nothing is
                    // sent here.
                    if (!Connect(ref connected))
                    {
                        return;
                    }
                    
                    //get folder name
                    string folderName = e.Item.Text;
                    
                    //get folder selected, select messages
                    ImapFolder folder = mResponseHandler.FindFolderByName(folderName);
                    if ((folder.Attributes & FolderAttributesMask) != FolderAttributeNoSelect)
                    {
                        mImapSession.SelectMailbox(folderName, MailboxReadWrite);
                        MessagesNumber = folder.Exists;
                        toolStripStatusLabelText.Text = "";
                    }
                }
            }
            catch(Beldevia.Exception ex)
            {
                ResetConnection();
                FormatError(ex);
            }
        }

        /// <summary>
        /// The selected row takes precedence over the focused row. Returns null when no row
        /// applies, the name is empty, the folder is not in the handler's list or nothing is
        /// connected yet (Mono's list view asks for its cache before any row exists).
        /// </summary>
        private ImapFolder GetActiveMailbox()
        {
            if ((mResponseHandler != null) &&
                (((mResponseHandler.FoldersCount > 0) && (listViewMailboxes.FocusedItem != null)) ||
                (listViewMailboxes.SelectedIndices.Count > 0)))
            {
                string folderName;
                if (listViewMailboxes.SelectedIndices.Count > 0)
                {
                    int selectedIndex = listViewMailboxes.SelectedIndices[0];
                    folderName = mResponseHandler.GetFolderAtIndex(selectedIndex).Name;
                }
                else
                {
                    folderName = listViewMailboxes.FocusedItem.Text;
                }

                if (folderName.Length != 0)
                {
                    ImapFolder folder = mResponseHandler.FindFolderByName(folderName);
                    if (folder != null)
                    {
                        return folder;
                    }
                }
            }
            return null;
        }

        public uint MailboxesNumber
        {
            // Setting the size to 0 and switching the view away and back makes the control drop
            // its drawn rows and request every item again, even when the count is unchanged; the
            // one-item cache is emptied too, so those requests rebuild their rows.
            set
            {
                listViewMailboxes.VirtualListSize = 0;
                mLastRetriveFolderIndex = -1;
                listViewMailboxes.View = View.List;
                listViewMailboxes.VirtualListSize = (int)value;
                listViewMailboxes.View = View.Details;
            }
            get
            {
                return (uint)listViewMailboxes.VirtualListSize;
            }
        }

        /// <summary>
        /// Works the same way as MailboxesNumber for the message list: the rows are dropped, the
        /// cached row is discarded and every row is requested again. The getter returns the current
        /// virtual size.
        /// </summary>
        public uint MessagesNumber
        {
            set
            {
                listViewMessages.VirtualListSize = 0;
                mLastRetriveMsgIndex = -1;
                listViewMessages.View = View.List;
                listViewMessages.VirtualListSize = (int)value;
                listViewMessages.View = View.Details;
            }
            get
            {
                return (uint)listViewMessages.VirtualListSize;
            }
        }

        /// <summary>
        /// Opens a window for each selected message. If Connect had to build a new session, the
        /// mailbox is selected on it first so the fetch uses the right folder. The window is shown
        /// modeless with this form as its owner.
        /// </summary>
        private void listViewMessages_ItemActivate(object sender, System.EventArgs e)
        {
            try
            {
                //connect and authenticate
                bool connected = false;
                if (!Connect(ref connected))
                {
                    return;
                }
                    
                //get selected folder
                ImapFolder folder = GetActiveMailbox();
                if ((folder.Attributes & FolderAttributesMask) != FolderAttributeNoSelect)
                {
                    //if connected , select mailbox
                    if (connected)
                    {
                        mImapSession.SelectMailbox(folder.Name, MailboxReadWrite);
                    }
                    
                    //get selected messages
                    ListView.SelectedIndexCollection selectedItems = listViewMessages.SelectedIndices;
                    foreach (int itemIndex in selectedItems)
                    {
                        // Row index to 1-based sequence number, as in the list handlers.
                        uint selectedIndex = (uint)(itemIndex + 1);
                        bool isMessageDataValid = true;
                        // Only headers are loaded for the list; the message text is fetched on
                        // first open, joined to the header and reused after that.
                        if (!folder.GetMessageDataAtIndex(selectedIndex).HasFullMessageData)
                        {
                            FetchMessageAttribute[] fetchAttr = new FetchMessageAttribute[1];
                            fetchAttr[0] = new FetchMessageAttribute(FetchAttrRfc822Text);
                            ImapSequenceSet msgSequence = new ImapSequenceSet();
                            msgSequence.AddNumber(selectedIndex, 0u);
                            isMessageDataValid = FetchData(fetchAttr, ref msgSequence);
                        }

                        // The window opens only when the message text was already loaded or the
                        // fetch for it succeeded.
                        if (isMessageDataValid)
                        {
                            MessageForm messageForm=new
                                 MessageForm(folder.GetMessageDataAtIndex(selectedIndex).Message);
                            messageForm.Show(this);
                        }
                    }
                }                    
            }
            catch(Beldevia.Exception ex)
            {
                FormatError(ex);
            }                
        }

        /// <summary>
        /// After the user confirms, deletes the selected mailbox on the server, drops it from the
        /// handler's list, rebuilds the mailbox list and selects the first row.
        /// </summary>
        private void buttonRemoveMailbox_Click(object sender, System.EventArgs e)
        {
            if ((mImapSession != null) && (listViewMailboxes.SelectedIndices.Count > 0))
            {
                if (MessageBox.Show(this, "Do you really want to delete the selected folder?", "ImapGUI",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    try
                    {
                        ImapFolder folder = GetActiveMailbox();
                        mImapSession.DeleteMailbox(folder.Name);
                        mResponseHandler.DeleteFolderFromFolderList(folder.Name);
                        MailboxesNumber = (uint)mResponseHandler.FoldersCount;
                        listViewMailboxes.Items[0].Selected = true;
                    }
                    catch (Beldevia.Exception ex)
                    {
                        FormatError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the handler's local list for the name first and shows a notice when it is already
        /// there. Otherwise the mailbox is created and then listed by its exact name, so the
        /// handler learns of it before the list is rebuilt and the new row is selected by its
        /// index.
        /// </summary>
        private void buttonAddMailbox_Click(object sender, System.EventArgs e)
        {
            if (mImapSession != null)
            {
                InputForm inputForm = new InputForm();
                inputForm.Text = "Create mailbox";
                inputForm.buttonAccept.Text = "Create";

                if (inputForm.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        ImapFolder folder = mResponseHandler.FindFolderByName(inputForm.FolderName);

                        if (folder == null)
                        {
                            mImapSession.CreateMailbox(inputForm.FolderName);
                            mImapSession.ListMailboxes("", inputForm.FolderName);
                            MailboxesNumber = (uint)mResponseHandler.FoldersCount;
                            listViewMailboxes.Items[mResponseHandler.GetFolderIndex(inputForm.FolderName)].Selected = true;
                        }
                        else
                        {
                            MessageBox.Show(this, String.Format("Mailbox {0:S} already exist.",inputForm.FolderName), "ImapGUI",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                    catch(Beldevia.Exception ex)
                    {
                        FormatError(ex);
                    }
                }                
            }
        }

        /// <summary>
        /// Renames the active mailbox when the new name differs from the current one, then updates
        /// the handler's list, rebuilds the mailbox list and selects the row under the new name.
        /// </summary>
        private void buttonRename_Click(object sender, System.EventArgs e)
        {
            if (mImapSession != null)
            {
                InputForm inputForm = new InputForm();
                inputForm.Text = "Rename mailbox";
                inputForm.buttonAccept.Text = "OK";
                if (inputForm.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        ImapFolder folder = GetActiveMailbox();
                        if (folder.Name.CompareTo(inputForm.FolderName) != 0)
                        {
                            mImapSession.RenameMailbox(folder.Name, inputForm.FolderName);
                            mResponseHandler.RenameFoldersInFolderList(folder.Name, inputForm.FolderName);
                            MailboxesNumber = (uint)mResponseHandler.FoldersCount;
                            listViewMailboxes.Items[mResponseHandler.GetFolderIndex(inputForm.FolderName)].Selected = true;
                        }
                    }
                    catch (Beldevia.Exception ex)
                    {
                        FormatError(ex);
                    }
                  }
            }
         }

        /// <summary>
        /// After the user confirms, the selected rows' UIDs are collected into one set. The first
        /// such set becomes the folder's SelectedForDeletion; later ones are merged into it.
        /// Re-selecting the mailbox row afterwards reloads the message count, which rebuilds the
        /// rows so their colours are recomputed.
        /// </summary>
        private void buttonDeleteMessage_Click(object sender, System.EventArgs e)
        {
            if ((mImapSession != null) && (listViewMessages.SelectedIndices.Count > 0))
            {
                if (MessageBox.Show(this, "Do you really want to mark selected message(s) as deleted?", "ImapGUI",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    try
                    {
                        ImapFolder folder = GetActiveMailbox();
                        StoreMessageData storeData = new StoreMessageData(
                            new Flags(FlagDeleted),
                            StoreAddFlags);
                        ImapSequenceSet msgSequence = new ImapSequenceSet();
                        foreach (int itemIndex in listViewMessages.SelectedIndices)
                        {
                            msgSequence.AddNumber(folder.GetMessageDataAtIndex((uint)(itemIndex + 1)).Uid);
                        }
                        if (msgSequence.GetCount() > 0)
                        {
                            if (folder.SelectedForDeletion == null)
                            {
                                folder.SelectedForDeletion = msgSequence;
                            }
                            else
                            {
                                folder.SelectedForDeletion.AddSequenceSet(ref msgSequence);
                            }
                            // The set holds UIDs, so the flags are stored by UID.
                            mImapSession.Store(ref msgSequence, storeData, 
                                StoreByUid);
                            listViewMailboxes.Items[mResponseHandler.GetFolderIndex(folder.Name)].Selected = true;
                            toolStripStatusLabelText.Text = "";
                        } 
                    }
                    catch(Beldevia.Exception ex)
                    {
                        FormatError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Clears \Deleted for the selected rows both on the server, by UID, and in the cached
        /// flags, so the rows turn black again; the same UIDs are taken out of SelectedForDeletion
        /// so a later Expunge leaves them in place.
        /// </summary>
        private void buttonUndelete_Click(object sender, System.EventArgs e)
        {
             if ((mImapSession != null) && (listViewMessages.SelectedIndices.Count > 0))
             {
                 try
                 {
                     ImapFolder folder = GetActiveMailbox();
                     StoreMessageData storeData = new StoreMessageData(
                                              new Flags(FlagDeleted),
                                              StoreRemoveFlags);
                     ImapSequenceSet msgSequence = new ImapSequenceSet();
                     uint selectedIndex = 0;
                     foreach (int itemIndex in listViewMessages.SelectedIndices)
                     {
                         selectedIndex = (uint)(itemIndex + 1);
                         msgSequence.AddNumber(folder.GetMessageDataAtIndex(selectedIndex).Uid);
                         // The cached flags are changed right away, so the next rebuild of the row
                         // colours it black without waiting for a new fetch.
                         folder.GetMessageDataAtIndex(selectedIndex).Flags = 
                             folder.GetMessageDataAtIndex(selectedIndex).Flags & ~FlagDeleted;
                    }
                     if (msgSequence.GetCount() > 0)
                     {
                         if (folder.SelectedForDeletion != null)
                         {
                             folder.SelectedForDeletion.RemoveSequenceSet(ref msgSequence);
                         }
                         mImapSession.Store(ref msgSequence, storeData, 
                                StoreByUid);
                         listViewMailboxes.Items[mResponseHandler.GetFolderIndex(folder.Name)].Selected = true;
                         toolStripStatusLabelText.Text = "";
                     } 
                 }
                 catch(Beldevia.Exception ex)
                 {
                        FormatError(ex);
                 }
             }
        }

        /// <summary>
        /// Re-shows the same dialog until both sender and recipient are filled in or the user
        /// cancels; the values already typed stay in the reused form.
        /// </summary>
        private void buttonAddMessage_Click(object sender, System.EventArgs e)
        {
            if (mImapSession != null)
            {
                AddMessageForm addMsgForm = new AddMessageForm();
                while (true)
                {
                    if (addMsgForm.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    string errorText = "";
                    if (addMsgForm.From.Length == 0)
                    {
                        errorText = "You must enter sender address.";
                    }
                    else if (addMsgForm.To.Length == 0)
                    {
                         errorText = "You must enter recipient address.";
                    }

                    if (errorText.Length > 0)
                    {
                        MessageBox.Show(this, errorText, "ImapGUI",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        break;
                    }
                }
                // Composes a message with one sender, one recipient, the subject and the Unicode
                // text, appends it to the active mailbox, and selects the mailbox again so
                // folder.Exists includes the new message before the list is resized.
                try
                {
                    ImapFolder folder = GetActiveMailbox();

                    toolStripStatusLabelText.Text = "Composing message...";
                    Common.MessageComposer composer = new Common.MessageComposer();
                    composer.UnicodeText = addMsgForm.MessageText;
                    Beldevia.Mime.ContactList toList = new Beldevia.Mime.ContactList();
                    toList.AddContact(addMsgForm.To, null, 0u);
                    Beldevia.Mime.ContactList fromList = new Beldevia.Mime.ContactList();
                    fromList.AddContact(addMsgForm.From, null, 0u);
                    Beldevia.Mime.Message msg = composer.ComposeMessage(fromList, null, toList, null, null, addMsgForm.Subject);
                    toolStripStatusLabelText.Text = "Message successfully composed.";

                    //append message
                    if (msg != null)
                    {
                        mImapSession.AppendMessage(folder.Name, null, null, ref msg);
                        mImapSession.SelectMailbox(folder.Name, MailboxReadWrite);
                        MessagesNumber = folder.Exists;
                    }
                }
                catch(Beldevia.Exception ex)
                {
                    FormatError(ex);
                }
            }
        }

        /// <summary>
        /// Attempts a logout; an error from it is only logged, and ResetConnection runs in every
        /// case.
        /// </summary>
        private void buttonAnother_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (mImapSession != null)
                {
                    mImapSession.Disconnect();
                }
            }
            catch(Beldevia.Exception ex)
            {
                FormatError(ex);
            }
            ResetConnection();
        }
        #endregion

        /// <summary>
        /// Clears the placeholder text when the field gets focus, so the user types into an empty
        /// box.
        /// </summary>
        private void textBoxLicKey_Enter(object sender, EventArgs e)
        {
            if(textBoxLicKey.Text.CompareTo("Put your license key here.") == 0)
            {
                textBoxLicKey.Text = "";
            }
        }

        /// <summary>
        /// Puts the placeholder back when the field is left empty.
        /// </summary>
        private void textBoxLicKey_Leave(object sender, EventArgs e)
        {
            if(textBoxLicKey.Text.Length == 0)
            {
                textBoxLicKey.Text = "Put your license key here.";
            }
        }
	}
}
