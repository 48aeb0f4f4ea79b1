#region Using directives

using System;
using System.Windows.Forms;

#endregion

namespace AutoTest
{
	/// <inheritdoc />
	public partial class MsgBoxControl : System.Windows.Forms.UserControl
	{
		/// <inheritdoc />
		public MsgBoxControl(string MessageString, string errorActString)
		{
			this.InitializeControl(MessageString, errorActString);
		}

		/// <summary>
		/// Method to initialize all the controls in the uxUserControl for display.
		/// </summary>
		private void InitializeControl(string MessageString, string errorActString)
		{
			this.InitializeComponent();
			Module1.InitErrorActionCombo(this.errorActCombo, errorActString);
			this.messageTextBox.Text = MessageString;
		}

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
					this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.errorActCombo = new System.Windows.Forms.ComboBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.messageTextBox = new Common.TextBoxAscii.TextBoxAscii();
			this.SuspendLayout();
			// 
			// errorActCombo
			// 
			this.errorActCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.errorActCombo.FormattingEnabled = true;
			this.errorActCombo.Location = new System.Drawing.Point(5, 60);
			this.errorActCombo.Name = "errorActCombo";
			this.errorActCombo.Size = new System.Drawing.Size(113, 21);
			this.errorActCombo.TabIndex = 1;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(5, 45);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(62, 13);
			this.label8.TabIndex = 310;
			this.label8.Text = "Error Action";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(5, 5);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(50, 13);
			this.label1.TabIndex = 312;
			this.label1.Text = "Message";
			// 
			// messageTextBox
			// 
			this.messageTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.messageTextBox.Location = new System.Drawing.Point(5, 20);
			this.messageTextBox.Name = "messageTextBox";
			this.messageTextBox.Size = new System.Drawing.Size(499, 20);
			this.messageTextBox.TabIndex = 0;
			// 
			// MsgBoxControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.messageTextBox);
			this.Controls.Add(this.errorActCombo);
			this.Controls.Add(this.label8);
			this.Name = "MsgBoxControl";
			this.Size = new System.Drawing.Size(510, 90);
			this.Load += new System.EventHandler(this.MsgBoxControl_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
