using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Imap
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBoxServer;
        private System.Windows.Forms.TextBox textBoxAccount;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.NumericUpDown numericUpDownPort;
        private System.Windows.Forms.Button buttonGet;
        private System.Windows.Forms.Button buttonAnother;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.CheckBox checkBoxUseSsl;
        private System.Windows.Forms.ComboBox comboBoxAuthType;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.ListView listViewMailboxes;
        private System.Windows.Forms.Button buttonRename;
        private System.Windows.Forms.Button buttonRemoveMailbox;
        private System.Windows.Forms.Button buttonAddMailbox;
        private System.Windows.Forms.ColumnHeader columnHeaderMailboxesNames;
        private System.Windows.Forms.ListView listViewMessages;
        private System.Windows.Forms.ColumnHeader columnHeaderMsgsNames;
        private System.Windows.Forms.Button buttonDeleteMessage;
        private System.Windows.Forms.Button buttonAddMessage;
        private System.Windows.Forms.Button buttonExpunge;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelText;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBarPercent;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Button buttonUndelete;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox textBoxLicKey;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxServer = new System.Windows.Forms.TextBox();
            this.textBoxAccount = new System.Windows.Forms.TextBox();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.numericUpDownPort = new System.Windows.Forms.NumericUpDown();
            this.buttonGet = new System.Windows.Forms.Button();
            this.buttonAnother = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.checkBoxUseSsl = new System.Windows.Forms.CheckBox();
            this.comboBoxAuthType = new System.Windows.Forms.ComboBox();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelText = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBarPercent = new System.Windows.Forms.ToolStripProgressBar();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.buttonRemoveMailbox = new System.Windows.Forms.Button();
            this.buttonAddMailbox = new System.Windows.Forms.Button();
            this.listViewMailboxes = new System.Windows.Forms.ListView();
            this.columnHeaderMailboxesNames = new System.Windows.Forms.ColumnHeader();
            this.buttonRename = new System.Windows.Forms.Button();
            this.buttonUndelete = new System.Windows.Forms.Button();
            this.buttonExpunge = new System.Windows.Forms.Button();
            this.listViewMessages = new System.Windows.Forms.ListView();
            this.columnHeaderMsgsNames = new System.Windows.Forms.ColumnHeader();
            this.buttonDeleteMessage = new System.Windows.Forms.Button();
            this.buttonAddMessage = new System.Windows.Forms.Button();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.label6 = new System.Windows.Forms.Label();
            this.textBoxLicKey = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).BeginInit();
            this.statusStrip.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 41);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Mail server:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(30, 67);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(50, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Account:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(24, 93);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Password:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(51, 118);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(29, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Port:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(25, 145);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(55, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Auth type:";
            // 
            // textBoxServer
            // 
            this.textBoxServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxServer.Location = new System.Drawing.Point(86, 38);
            this.textBoxServer.Name = "textBoxServer";
            this.textBoxServer.Size = new System.Drawing.Size(597, 20);
            this.textBoxServer.TabIndex = 1;
            this.textBoxServer.Text = "your.mailserver.net";
            // 
            // textBoxAccount
            // 
            this.textBoxAccount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxAccount.Location = new System.Drawing.Point(86, 64);
            this.textBoxAccount.Name = "textBoxAccount";
            this.textBoxAccount.Size = new System.Drawing.Size(597, 20);
            this.textBoxAccount.TabIndex = 2;
            this.textBoxAccount.Text = "your.account";
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxPassword.Location = new System.Drawing.Point(86, 90);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new System.Drawing.Size(597, 20);
            this.textBoxPassword.TabIndex = 3;
            this.textBoxPassword.Text = "password";
            // 
            // numericUpDownPort
            // 
            this.numericUpDownPort.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDownPort.Location = new System.Drawing.Point(86, 116);
            this.numericUpDownPort.Maximum = new decimal(new int[] {
            65000,
            0,
            0,
            0});
            this.numericUpDownPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownPort.Name = "numericUpDownPort";
            this.numericUpDownPort.Size = new System.Drawing.Size(120, 20);
            this.numericUpDownPort.TabIndex = 4;
            this.numericUpDownPort.Value = new decimal(new int[] {
            143,
            0,
            0,
            0});
            // 
            // buttonGet
            // 
            this.buttonGet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonGet.Location = new System.Drawing.Point(689, 12);
            this.buttonGet.Name = "buttonGet";
            this.buttonGet.Size = new System.Drawing.Size(92, 23);
            this.buttonGet.TabIndex = 7;
            this.buttonGet.Text = "Get mailboxes";
            this.buttonGet.UseVisualStyleBackColor = true;
            this.buttonGet.Click += new System.EventHandler(this.buttonGet_Click);
            // 
            // buttonAnother
            // 
            this.buttonAnother.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAnother.Enabled = false;
            this.buttonAnother.Location = new System.Drawing.Point(689, 41);
            this.buttonAnother.Name = "buttonAnother";
            this.buttonAnother.Size = new System.Drawing.Size(92, 23);
            this.buttonAnother.TabIndex = 8;
            this.buttonAnother.Text = "Another server";
            this.buttonAnother.UseVisualStyleBackColor = true;
            this.buttonAnother.Click += new System.EventHandler(this.buttonAnother_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.Location = new System.Drawing.Point(689, 70);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(92, 23);
            this.buttonClose.TabIndex = 9;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // checkBoxUseSsl
            // 
            this.checkBoxUseSsl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxUseSsl.AutoSize = true;
            this.checkBoxUseSsl.Location = new System.Drawing.Point(212, 117);
            this.checkBoxUseSsl.Name = "checkBoxUseSsl";
            this.checkBoxUseSsl.Size = new System.Drawing.Size(165, 17);
            this.checkBoxUseSsl.TabIndex = 5;
            this.checkBoxUseSsl.Text = "Use secure connection (SSL)";
            this.checkBoxUseSsl.UseVisualStyleBackColor = true;
            // 
            // comboBoxAuthType
            // 
            this.comboBoxAuthType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxAuthType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAuthType.FormattingEnabled = true;
            this.comboBoxAuthType.Items.AddRange(new object[] {
            "Automatic",
            "LOGIN",
            "PLAIN",
            "Cram-MD5",
            "NTLM",
            "USER/PASS"});
            this.comboBoxAuthType.Location = new System.Drawing.Point(86, 142);
            this.comboBoxAuthType.Name = "comboBoxAuthType";
            this.comboBoxAuthType.Size = new System.Drawing.Size(291, 21);
            this.comboBoxAuthType.TabIndex = 6;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelText,
            this.toolStripProgressBarPercent});
            this.statusStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.statusStrip.Location = new System.Drawing.Point(0, 606);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(793, 22);
            this.statusStrip.TabIndex = 14;
            this.statusStrip.Text = "statusStrip1";
            // 
            // toolStripStatusLabelText
            // 
            this.toolStripStatusLabelText.Name = "toolStripStatusLabelText";
            this.toolStripStatusLabelText.Size = new System.Drawing.Size(38, 17);
            this.toolStripStatusLabelText.Text = "Ready";
            // 
            // toolStripProgressBarPercent
            // 
            this.toolStripProgressBarPercent.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripProgressBarPercent.Name = "toolStripProgressBarPercent";
            this.toolStripProgressBarPercent.Size = new System.Drawing.Size(100, 16);
            this.toolStripProgressBarPercent.Step = 1;
            this.toolStripProgressBarPercent.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.splitContainer);
            this.groupBox1.Location = new System.Drawing.Point(12, 169);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(769, 434);
            this.groupBox1.TabIndex = 15;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Server file system:";
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.IsSplitterFixed = true;
            this.splitContainer.Location = new System.Drawing.Point(3, 16);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.buttonRemoveMailbox);
            this.splitContainer.Panel1.Controls.Add(this.buttonAddMailbox);
            this.splitContainer.Panel1.Controls.Add(this.listViewMailboxes);
            this.splitContainer.Panel1.Controls.Add(this.buttonRename);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.buttonUndelete);
            this.splitContainer.Panel2.Controls.Add(this.buttonExpunge);
            this.splitContainer.Panel2.Controls.Add(this.listViewMessages);
            this.splitContainer.Panel2.Controls.Add(this.buttonDeleteMessage);
            this.splitContainer.Panel2.Controls.Add(this.buttonAddMessage);
            this.splitContainer.Size = new System.Drawing.Size(763, 415);
            this.splitContainer.SplitterDistance = 254;
            this.splitContainer.TabIndex = 0;
            // 
            // buttonRemoveMailbox
            // 
            this.buttonRemoveMailbox.FlatAppearance.BorderSize = 0;
            this.buttonRemoveMailbox.Font = new System.Drawing.Font("Times New Roman", 5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonRemoveMailbox.Location = new System.Drawing.Point(23, 9);
            this.buttonRemoveMailbox.Name = "buttonRemoveMailbox";
            this.buttonRemoveMailbox.Size = new System.Drawing.Size(16, 16);
            this.buttonRemoveMailbox.TabIndex = 1;
            this.buttonRemoveMailbox.TabStop = false;
            this.buttonRemoveMailbox.Text = "-";
            this.buttonRemoveMailbox.UseVisualStyleBackColor = true;
            this.buttonRemoveMailbox.Click += new System.EventHandler(this.buttonRemoveMailbox_Click);
            // 
            // buttonAddMailbox
            // 
            this.buttonAddMailbox.FlatAppearance.BorderSize = 0;
            this.buttonAddMailbox.Font = new System.Drawing.Font("Times New Roman", 5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonAddMailbox.Location = new System.Drawing.Point(3, 9);
            this.buttonAddMailbox.Name = "buttonAddMailbox";
            this.buttonAddMailbox.Size = new System.Drawing.Size(16, 16);
            this.buttonAddMailbox.TabIndex = 0;
            this.buttonAddMailbox.TabStop = false;
            this.buttonAddMailbox.Text = "+";
            this.buttonAddMailbox.UseVisualStyleBackColor = true;
            this.buttonAddMailbox.Click += new System.EventHandler(this.buttonAddMailbox_Click);
            // 
            // listViewMailboxes
            // 
            this.listViewMailboxes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewMailboxes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderMailboxesNames});
            this.listViewMailboxes.FullRowSelect = true;
            this.listViewMailboxes.HideSelection = false;
            this.listViewMailboxes.Location = new System.Drawing.Point(3, 32);
            this.listViewMailboxes.MultiSelect = false;
            this.listViewMailboxes.Name = "listViewMailboxes";
            this.listViewMailboxes.Size = new System.Drawing.Size(248, 380);
            this.listViewMailboxes.TabIndex = 3;
            this.listViewMailboxes.UseCompatibleStateImageBehavior = false;
            this.listViewMailboxes.View = System.Windows.Forms.View.Details;
            this.listViewMailboxes.VirtualMode = true;
            this.listViewMailboxes.Resize += new System.EventHandler(this.listViewMailboxes_Resize);
            this.listViewMailboxes.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.listViewMailboxes_RetrieveVirtualItem);
            this.listViewMailboxes.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewMailboxes_ItemSelectionChanged);
            // 
            // columnHeaderMailboxesNames
            // 
            this.columnHeaderMailboxesNames.Text = "Mailboxes";
            this.columnHeaderMailboxesNames.Width = 244;
            // 
            // buttonRename
            // 
            this.buttonRename.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonRename.Location = new System.Drawing.Point(176, 3);
            this.buttonRename.Name = "buttonRename";
            this.buttonRename.Size = new System.Drawing.Size(75, 23);
            this.buttonRename.TabIndex = 2;
            this.buttonRename.Text = "Rename";
            this.buttonRename.UseVisualStyleBackColor = true;
            this.buttonRename.Click += new System.EventHandler(this.buttonRename_Click);
            // 
            // buttonUndelete
            // 
            this.buttonUndelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonUndelete.Location = new System.Drawing.Point(346, 3);
            this.buttonUndelete.Name = "buttonUndelete";
            this.buttonUndelete.Size = new System.Drawing.Size(75, 23);
            this.buttonUndelete.TabIndex = 2;
            this.buttonUndelete.Text = "Undelete";
            this.buttonUndelete.UseVisualStyleBackColor = true;
            this.buttonUndelete.Click += new System.EventHandler(this.buttonUndelete_Click);
            // 
            // buttonExpunge
            // 
            this.buttonExpunge.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonExpunge.Location = new System.Drawing.Point(427, 3);
            this.buttonExpunge.Name = "buttonExpunge";
            this.buttonExpunge.Size = new System.Drawing.Size(75, 23);
            this.buttonExpunge.TabIndex = 3;
            this.buttonExpunge.Text = "Expunge";
            this.buttonExpunge.UseVisualStyleBackColor = true;
            this.buttonExpunge.Click += new System.EventHandler(this.buttonExpunge_Click);
            // 
            // listViewMessages
            // 
            this.listViewMessages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewMessages.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderMsgsNames});
            this.listViewMessages.FullRowSelect = true;
            this.listViewMessages.HideSelection = false;
            this.listViewMessages.Location = new System.Drawing.Point(3, 32);
            this.listViewMessages.Name = "listViewMessages";
            this.listViewMessages.Size = new System.Drawing.Size(499, 380);
            this.listViewMessages.TabIndex = 4;
            this.listViewMessages.UseCompatibleStateImageBehavior = false;
            this.listViewMessages.View = System.Windows.Forms.View.Details;
            this.listViewMessages.VirtualMode = true;
            this.listViewMessages.ItemActivate += new System.EventHandler(this.listViewMessages_ItemActivate);
            this.listViewMessages.Resize += new System.EventHandler(this.listViewMessages_Resize);
            this.listViewMessages.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.listViewMessages_RetrieveVirtualItem);
            this.listViewMessages.CacheVirtualItems += new System.Windows.Forms.CacheVirtualItemsEventHandler(this.listViewMessages_CacheVirtualItem);
            // 
            // columnHeaderMsgsNames
            // 
            this.columnHeaderMsgsNames.Text = "Messages";
            this.columnHeaderMsgsNames.Width = 494;
            // 
            // buttonDeleteMessage
            // 
            this.buttonDeleteMessage.FlatAppearance.BorderSize = 0;
            this.buttonDeleteMessage.Font = new System.Drawing.Font("Times New Roman", 5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonDeleteMessage.Location = new System.Drawing.Point(23, 9);
            this.buttonDeleteMessage.Name = "buttonDeleteMessage";
            this.buttonDeleteMessage.Size = new System.Drawing.Size(16, 16);
            this.buttonDeleteMessage.TabIndex = 1;
            this.buttonDeleteMessage.TabStop = false;
            this.buttonDeleteMessage.Text = "-";
            this.buttonDeleteMessage.UseVisualStyleBackColor = true;
            this.buttonDeleteMessage.Click += new System.EventHandler(this.buttonDeleteMessage_Click);
            // 
            // buttonAddMessage
            // 
            this.buttonAddMessage.FlatAppearance.BorderSize = 0;
            this.buttonAddMessage.Font = new System.Drawing.Font("Times New Roman", 5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonAddMessage.Location = new System.Drawing.Point(3, 9);
            this.buttonAddMessage.Name = "buttonAddMessage";
            this.buttonAddMessage.Size = new System.Drawing.Size(16, 16);
            this.buttonAddMessage.TabIndex = 0;
            this.buttonAddMessage.TabStop = false;
            this.buttonAddMessage.Text = "+";
            this.buttonAddMessage.UseVisualStyleBackColor = true;
            this.buttonAddMessage.Click += new System.EventHandler(this.buttonAddMessage_Click);
            // 
            // timer
            // 
            this.timer.Interval = 60000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 15);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(68, 13);
            this.label6.TabIndex = 16;
            this.label6.Text = "Licence key:";
            // 
            // textBoxLicKey
            // 
            this.textBoxLicKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLicKey.Location = new System.Drawing.Point(86, 12);
            this.textBoxLicKey.Name = "textBoxLicKey";
            this.textBoxLicKey.Size = new System.Drawing.Size(597, 20);
            this.textBoxLicKey.TabIndex = 0;
            this.textBoxLicKey.Enter += new System.EventHandler(this.textBoxLicKey_Enter);
            this.textBoxLicKey.Leave += new System.EventHandler(this.textBoxLicKey_Leave);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(793, 628);
            this.Controls.Add(this.textBoxLicKey);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.comboBoxAuthType);
            this.Controls.Add(this.checkBoxUseSsl);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonAnother);
            this.Controls.Add(this.buttonGet);
            this.Controls.Add(this.numericUpDownPort);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.textBoxAccount);
            this.Controls.Add(this.textBoxServer);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.MinimumSize = new System.Drawing.Size(801, 603);
            this.Name = "MainForm";
            this.Text = "IMAP Example";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).EndInit();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
