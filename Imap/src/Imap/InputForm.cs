/*
 * Builds in code a small fixed dialog with one text box for a mailbox name, which the caller reads
 * through FolderName after the dialog closes. Enter maps to OK and Esc to Cancel through
 * AcceptButton and CancelButton. The form sets no window title.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Imap
{
    /// <summary>
    /// Asks for a mailbox name.
    /// </summary>
    public class InputForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Unlike the other controls, buttonAccept is public, so code outside the form can reach
        /// it.
        /// </summary>
        public System.Windows.Forms.Button buttonAccept;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Label labelName;

        public InputForm()
        {
            this.labelName = new Label();
            this.labelName.AutoSize = true;
            this.labelName.Location = new Point(12, 15);
            this.labelName.Text = "Mailbox name:";
            this.textBoxName = new TextBox();
            this.textBoxName.Location = new Point(95, 12);
            this.textBoxName.Size = new Size(220, 20);
            this.buttonAccept = new Button();
            this.buttonAccept.DialogResult = DialogResult.OK;
            this.buttonAccept.Location = new Point(159, 45);
            this.buttonAccept.Text = "OK";
            this.buttonCancel = new Button();
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(240, 45);
            this.buttonCancel.Text = "Cancel";
            this.Controls.AddRange(new Control[] { this.labelName, this.textBoxName, this.buttonAccept, this.buttonCancel });
            this.AcceptButton = this.buttonAccept;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(327, 80);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
        }

        public string FolderName
        {
            // Returns the text as typed, untrimmed and possibly empty; the dialog does not check
            // it.
            get { return textBoxName.Text; }
        }
    }
}
