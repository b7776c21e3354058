/*
 * Builds a fixed-size modal dialog entirely in code, with no designer file. The dialog collects a
 * new message's sender, recipient, subject and body. After the dialog closes, the caller reads
 * From, To, Subject and MessageText. Each property returns its text box's current contents, so a
 * field left blank reads as an empty string, and no field is checked here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Imap
{
    /// <summary>
    /// Asks for the sender, recipient, subject and text of a new message.
    /// </summary>
    public class AddMessageForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox textBoxFrom;
        private System.Windows.Forms.TextBox textBoxTo;
        private System.Windows.Forms.TextBox textBoxSubject;
        private System.Windows.Forms.TextBox textBoxText;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        public AddMessageForm()
        {
            // The labelled rows sit 26 pixels apart, at 12, 38 and 64, and the multiline body box
            // starts below them at 92.
            this.textBoxFrom = AddField("From:", 12);
            this.textBoxTo = AddField("To:", 38);
            this.textBoxSubject = AddField("Subject:", 64);
            this.textBoxText = new TextBox();
            this.textBoxText.Multiline = true;
            this.textBoxText.ScrollBars = ScrollBars.Vertical;
            this.textBoxText.Location = new Point(12, 92);
            this.textBoxText.Size = new Size(436, 200);
            this.buttonOk = new Button();
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(292, 302);
            this.buttonOk.Text = "OK";
            this.buttonCancel = new Button();
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(373, 302);
            this.buttonCancel.Text = "Cancel";
            // The three single-line rows were already added by AddField, so only the body box and
            // the two buttons are added here.
            this.Controls.AddRange(new Control[] { this.textBoxText, this.buttonOk, this.buttonCancel });
            // Esc closes the dialog with DialogResult.Cancel. No AcceptButton is set, so closing
            // with OK takes a click on buttonOk.
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(460, 337);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Add message";
        }

        /// <summary>
        /// Places a label and a 378-pixel text box on one row, with the label 3 pixels lower to
        /// line up with the box's text. It adds both to Controls and returns the box so the
        /// constructor can keep it in a field.
        /// </summary>
        private TextBox AddField(string inLabel, int inTop)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Location = new Point(12, inTop + 3);
            label.Text = inLabel;
            TextBox textBox = new TextBox();
            textBox.Location = new Point(70, inTop);
            textBox.Size = new Size(378, 20);
            this.Controls.Add(label);
            this.Controls.Add(textBox);
            return textBox;
        }

        public string From
        {
            get { return textBoxFrom.Text; }
        }

        public string To
        {
            get { return textBoxTo.Text; }
        }

        public string Subject
        {
            get { return textBoxSubject.Text; }
        }

        public string MessageText
        {
            get { return textBoxText.Text; }
        }
    }
}
