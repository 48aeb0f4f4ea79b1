/*
 * Edits a log message in a multiline text box, where Tab inserts a tab character instead of moving
 * focus and Enter adds no line break. PreviewKeyDown inserts the tab itself, and KeyPress swallows
 * the tab and carriage return characters the keys would otherwise type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Common.TextBoxAscii;

namespace AutoTest
{
	public class LogMessageControl : UserControl
	{
		private System.Windows.Forms.Label label1;
        private TextBoxAscii messageTextBox;
		private System.ComponentModel.Container components = null;

		public LogMessageControl(string commentText)
		{
			InitializeComponent();
			messageTextBox.Text = commentText;
		}

        private void InitializeComponent()
        {
			this.label1 = new System.Windows.Forms.Label();
			this.messageTextBox = new TextBoxAscii();
			this.SuspendLayout();
			// 
			// label1
			//
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(5, 5);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(50, 13);
			this.label1.TabIndex = 314;
			this.label1.Text = "Message";
			//
			// messageTextBox
			//
			this.messageTextBox.AcceptsTab = true;
			this.messageTextBox.Anchor =
				AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.messageTextBox.Location = new System.Drawing.Point(5, 20);
			this.messageTextBox.Multiline = true;
			this.messageTextBox.Name = "messageTextBox";
			this.messageTextBox.Size = new System.Drawing.Size(499, 20);
			this.messageTextBox.TabIndex = 313;
			this.messageTextBox.KeyPress +=
				new KeyPressEventHandler(this.messageTextBox_KeyPress);
			this.messageTextBox.PreviewKeyDown +=
                new PreviewKeyDownEventHandler(this.messageTextBox_PreviewKeyDown);
			// 
			// LogMessageControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.messageTextBox);
			this.Name = "LogMessageControl";
			this.Size = new System.Drawing.Size(510, 90);
			this.Load += new System.EventHandler(this.LogMessageControl_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
        }

        public string GetMessageString()
        {
            return messageTextBox.Text;
        }

		private void LogMessageControl_Load(object sender, System.EventArgs e)
		{
			this.Dock = DockStyle.Fill;
		}

		private void messageTextBox_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
		{
			if(e.KeyCode == Keys.Tab)
			{
				//insert the tab at the selection point in the text
				int startIndex = messageTextBox.SelectionStart;
				string tempDump = messageTextBox.Text;
				// Inserts at the caret and leaves any selected text in place: "ab" with the caret
				// at 1 becomes a, tab, b, and the caret is then set to 2.
				tempDump = tempDump.Insert(startIndex, "\t");
				messageTextBox.Text = tempDump;
				//keep the cursor from jumping back to the beginning of the text
				messageTextBox.SelectionStart = startIndex + 1;
			}
		}

		private void messageTextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Without this, the tab inserted in PreviewKeyDown would be doubled by the key's own
			// character.
			if((e.KeyChar == '\t') || (e.KeyChar == '\r'))
			{
				//avoid the extra tab and new line character being entered in by the tab and enter usage
				e.Handled = true;
			}
		}

		protected override void  Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
