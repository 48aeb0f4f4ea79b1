using System;
using System.Windows.Forms;

namespace AutoTest
{
    /// <summary>
    /// Asks what to do with a script that has not been saved. The answer is the dialog result:
    /// Yes to save, Abort to save under another name, Ignore to go on without saving, Cancel to
    /// go back.
    /// </summary>
    public class AskFileSave : System.Windows.Forms.Form
    {
        private Label messageLabel;
        private Button saveButton;
        private Button saveAsButton;
        private Button dontSaveButton;
        private Button cancelButton;

        public AskFileSave()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.messageLabel = new Label();
            this.saveButton = new Button();
            this.saveAsButton = new Button();
            this.dontSaveButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            this.messageLabel.Location = new System.Drawing.Point(12, 12);
            this.messageLabel.Size = new System.Drawing.Size(376, 48);
            this.messageLabel.Name = "messageLabel";
            this.saveButton.Location = new System.Drawing.Point(12, 70);
            this.saveButton.Size = new System.Drawing.Size(85, 23);
            this.saveButton.Text = "Save";
            this.saveButton.DialogResult = DialogResult.Yes;
            this.saveAsButton.Location = new System.Drawing.Point(106, 70);
            this.saveAsButton.Size = new System.Drawing.Size(85, 23);
            this.saveAsButton.Text = "Save As...";
            this.saveAsButton.DialogResult = DialogResult.Abort;
            this.dontSaveButton.Location = new System.Drawing.Point(200, 70);
            this.dontSaveButton.Size = new System.Drawing.Size(95, 23);
            this.dontSaveButton.Text = "Don't Save";
            this.dontSaveButton.DialogResult = DialogResult.Ignore;
            this.cancelButton.Location = new System.Drawing.Point(304, 70);
            this.cancelButton.Size = new System.Drawing.Size(85, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.AcceptButton = this.saveButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(400, 105);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.saveAsButton);
            this.Controls.Add(this.dontSaveButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AskFileSave";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Save Script";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Shows message; before a run, going on without saving runs the script as it was last
        /// saved.
        /// </summary>
        public void SetDisplayMode(bool run, string message)
        {
            this.messageLabel.Text = message;
            this.dontSaveButton.Text = run ? "Run Saved Version" : "Don't Save";
        }
    }
}
