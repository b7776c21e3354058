/*
 * Runs a MessagePartEnumerator over the message once and joins its header values, body and
 * attachment names into a single string. That string is shown in a read-only text box that fills
 * the window. The window title is set to the subject.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Imap
{
    /// <summary>
    /// Shows a message: its From, To, CC and Subject, its text (the HTML when it has no text) and
    /// the file names of its attachments.
    /// </summary>
    public class MessageForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox textBoxMessage;

        public MessageForm(Beldevia.Mime.Message inMessage)
        {
            Common.MessagePartEnumerator enumerator = new Common.MessagePartEnumerator(inMessage);
            enumerator.Enumerate();

            string text = "From: " + enumerator.From + "\r\n" +
                          "To: " + enumerator.To + "\r\n" +
                          "CC: " + enumerator.CC + "\r\n" +
                          "Subject: " + enumerator.Subject + "\r\n\r\n" +
                          (enumerator.Text.Length > 0 ? enumerator.Text : enumerator.Html);
            // Attachment names go on one line, separated by spaces. The data and content ID that
            // GetAttachmentAtIndex also fills are not shown.
            if (enumerator.AttachmentsCount > 0)
            {
                text += "\r\n\r\nAttachments:";
                for (int i = 0; i < enumerator.AttachmentsCount; i++)
                {
                    byte[] data = null;
                    string fileName = "";
                    string contentID = null;
                    enumerator.GetAttachmentAtIndex(i, ref data, ref fileName, ref contentID);
                    text += " " + fileName;
                }
            }

            this.textBoxMessage = new TextBox();
            this.textBoxMessage.Dock = DockStyle.Fill;
            this.textBoxMessage.Multiline = true;
            this.textBoxMessage.ReadOnly = true;
            this.textBoxMessage.ScrollBars = ScrollBars.Both;
            // Line ends are normalised in two steps. Each CRLF first becomes LF, then every LF
            // becomes CRLF, so bare LFs and CRLFs all end up as CRLF. Replacing LF directly would
            // turn an existing CRLF into CR CR LF.
            this.textBoxMessage.Text = text.Replace("\r\n", "\n").Replace("\n", "\r\n");
            this.Controls.Add(this.textBoxMessage);
            this.ClientSize = new Size(600, 400);
            this.Text = enumerator.Subject;
        }
    }
}
