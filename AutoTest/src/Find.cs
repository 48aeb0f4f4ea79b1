using System;
using System.Windows.Forms;

namespace AutoTest
{
    /// <summary>
    /// Finds text in the steps of the project's scripts; the steps found are listed in Form1's
    /// find results. Closing only hides it.
    /// </summary>
    public class Find : System.Windows.Forms.Form
    {
        private Label findLabel;
        private Common.TextBoxAscii.TextBoxAscii findTextBox;
        private CheckBox includeCommandNameCheckBox;
        private Button findAllButton;

        public Find()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.findLabel = new Label();
            this.findTextBox = new Common.TextBoxAscii.TextBoxAscii();
            this.includeCommandNameCheckBox = new CheckBox();
            this.findAllButton = new Button();
            this.SuspendLayout();
            this.findLabel.AutoSize = true;
            this.findLabel.Location = new System.Drawing.Point(12, 9);
            this.findLabel.Text = "Find what";
            this.findTextBox.Location = new System.Drawing.Point(12, 25);
            this.findTextBox.Size = new System.Drawing.Size(280, 20);
            this.includeCommandNameCheckBox.AutoSize = true;
            this.includeCommandNameCheckBox.Location = new System.Drawing.Point(12, 52);
            this.includeCommandNameCheckBox.Text = "Include command names";
            this.findAllButton.Location = new System.Drawing.Point(217, 50);
            this.findAllButton.Size = new System.Drawing.Size(75, 23);
            this.findAllButton.Text = "Find All";
            this.findAllButton.Click += new EventHandler(this.findAllButton_Click);
            this.AcceptButton = this.findAllButton;
            this.ClientSize = new System.Drawing.Size(304, 85);
            this.Controls.AddRange(new Control[] { this.findLabel, this.findTextBox, this.includeCommandNameCheckBox, this.findAllButton });
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "Find";
            this.ShowInTaskbar = false;
            this.Text = "Find";
            this.FormClosing += new FormClosingEventHandler(this.Find_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public void MakeVisible(bool visible)
        {
            if (visible)
            {
                Show();
                Activate();
                findTextBox.Focus();
            }
            else
            {
                Hide();
            }
        }

        private void findAllButton_Click(object sender, EventArgs e)
        {
            if (findTextBox.Text.Length > 0)
            {
                Form1.staticForm1.FindAll(findTextBox.Text, includeCommandNameCheckBox.Checked);
            }
        }

        private void Find_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
