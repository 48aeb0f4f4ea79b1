#region Using directives

using System;
using System.Windows.Forms;

#endregion

namespace AutoTest
{
	/// <inheritdoc />
	public partial class NetsimDatalogControl : System.Windows.Forms.UserControl
	{
		private string m_ProjectScriptLocation;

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

        private System.Windows.Forms.ComboBox commandCombo;
        private System.Windows.Forms.Label labelOvrdType;
        private System.Windows.Forms.ComboBox nceNumberCombo;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label fileNameLabel;
        private Common.TextBoxAscii.TextBoxAscii fileNameTextBox;
        private System.Windows.Forms.ComboBox overwriteExistingCombo;
        private System.Windows.Forms.Label overwriteExistingLabel;
        private System.Windows.Forms.CheckBox commentOnlyCheckBox;
        private System.Windows.Forms.CheckBox noFieldCheckBox;
        private System.Windows.Forms.CheckBox noCatCheckBox;
        private System.Windows.Forms.CheckBox timeZeroCheckBox;
        private System.Windows.Forms.ComboBox logRateCombo;
        private System.Windows.Forms.Label logRateLabel;
        private System.Windows.Forms.Button selectFileNameButton;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
			this.commandCombo = new System.Windows.Forms.ComboBox();
			this.labelOvrdType = new System.Windows.Forms.Label();
			this.nceNumberCombo = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.fileNameLabel = new System.Windows.Forms.Label();
			this.fileNameTextBox = new Common.TextBoxAscii.TextBoxAscii();
			this.overwriteExistingCombo = new System.Windows.Forms.ComboBox();
			this.overwriteExistingLabel = new System.Windows.Forms.Label();
			this.commentOnlyCheckBox = new System.Windows.Forms.CheckBox();
			this.noFieldCheckBox = new System.Windows.Forms.CheckBox();
			this.noCatCheckBox = new System.Windows.Forms.CheckBox();
			this.timeZeroCheckBox = new System.Windows.Forms.CheckBox();
			this.logRateCombo = new System.Windows.Forms.ComboBox();
			this.logRateLabel = new System.Windows.Forms.Label();
			this.selectFileNameButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// commandCombo
			// 
			this.commandCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.commandCombo.FormattingEnabled = true;
			this.commandCombo.Location = new System.Drawing.Point(7, 74);
			this.commandCombo.Margin = new System.Windows.Forms.Padding(4);
			this.commandCombo.Name = "commandCombo";
			this.commandCombo.Size = new System.Drawing.Size(185, 24);
			this.commandCombo.TabIndex = 1;
			this.commandCombo.SelectedIndexChanged += new System.EventHandler(this.commandCombo_SelectedIndexChanged);
			// 
			// labelOvrdType
			// 
			this.labelOvrdType.AutoSize = true;
			this.labelOvrdType.Location = new System.Drawing.Point(7, 55);
			this.labelOvrdType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelOvrdType.Name = "labelOvrdType";
			this.labelOvrdType.Size = new System.Drawing.Size(71, 17);
			this.labelOvrdType.TabIndex = 323;
			this.labelOvrdType.Text = "Command";
			// 
			// nceNumberCombo
			// 
			this.nceNumberCombo.FormattingEnabled = true;
			this.nceNumberCombo.Location = new System.Drawing.Point(7, 25);
			this.nceNumberCombo.Margin = new System.Windows.Forms.Padding(4);
			this.nceNumberCombo.Name = "nceNumberCombo";
			this.nceNumberCombo.Size = new System.Drawing.Size(185, 24);
			this.nceNumberCombo.TabIndex = 0;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(7, 6);
			this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(80, 17);
			this.label3.TabIndex = 321;
			this.label3.Text = "Control Node Number";
			// 
			// fileNameLabel
			// 
			this.fileNameLabel.AutoSize = true;
			this.fileNameLabel.Location = new System.Drawing.Point(7, 105);
			this.fileNameLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.fileNameLabel.Name = "fileNameLabel";
			this.fileNameLabel.Size = new System.Drawing.Size(71, 17);
			this.fileNameLabel.TabIndex = 325;
			this.fileNameLabel.Text = "File";
			// 
			// fileNameTextBox
			// 
			this.fileNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.fileNameTextBox.Location = new System.Drawing.Point(82, 123);
			this.fileNameTextBox.Margin = new System.Windows.Forms.Padding(4);
			this.fileNameTextBox.Name = "fileNameTextBox";
			this.fileNameTextBox.Size = new System.Drawing.Size(589, 22);
			this.fileNameTextBox.TabIndex = 7;
			// 
			// overwriteExistingCombo
			// 
			this.overwriteExistingCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.overwriteExistingCombo.FormattingEnabled = true;
			this.overwriteExistingCombo.Location = new System.Drawing.Point(7, 172);
			this.overwriteExistingCombo.Margin = new System.Windows.Forms.Padding(4);
			this.overwriteExistingCombo.Name = "overwriteExistingCombo";
			this.overwriteExistingCombo.Size = new System.Drawing.Size(185, 24);
			this.overwriteExistingCombo.TabIndex = 8;
			// 
			// overwriteExistingLabel
			// 
			this.overwriteExistingLabel.AutoSize = true;
			this.overwriteExistingLabel.Location = new System.Drawing.Point(7, 154);
			this.overwriteExistingLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.overwriteExistingLabel.Name = "overwriteExistingLabel";
			this.overwriteExistingLabel.Size = new System.Drawing.Size(128, 17);
			this.overwriteExistingLabel.TabIndex = 327;
			this.overwriteExistingLabel.Text = "Overwrite Existing?";
			// 
			// commentOnlyCheckBox
			// 
			this.commentOnlyCheckBox.AutoSize = true;
			this.commentOnlyCheckBox.Location = new System.Drawing.Point(261, 91);
			this.commentOnlyCheckBox.Margin = new System.Windows.Forms.Padding(4);
			this.commentOnlyCheckBox.Name = "commentOnlyCheckBox";
			this.commentOnlyCheckBox.Size = new System.Drawing.Size(163, 21);
			this.commentOnlyCheckBox.TabIndex = 5;
			this.commentOnlyCheckBox.Text = "Comment Only in File";
			this.commentOnlyCheckBox.UseVisualStyleBackColor = true;
			// 
			// noFieldCheckBox
			// 
			this.noFieldCheckBox.AutoSize = true;
			this.noFieldCheckBox.Location = new System.Drawing.Point(261, 69);
			this.noFieldCheckBox.Margin = new System.Windows.Forms.Padding(4);
			this.noFieldCheckBox.Name = "noFieldCheckBox";
			this.noFieldCheckBox.Size = new System.Drawing.Size(164, 21);
			this.noFieldCheckBox.TabIndex = 4;
			this.noFieldCheckBox.Text = "No Field Name in File";
			this.noFieldCheckBox.UseVisualStyleBackColor = true;
			// 
			// noCatCheckBox
			// 
			this.noCatCheckBox.AutoSize = true;
			this.noCatCheckBox.Location = new System.Drawing.Point(261, 47);
			this.noCatCheckBox.Margin = new System.Windows.Forms.Padding(4);
			this.noCatCheckBox.Name = "noCatCheckBox";
			this.noCatCheckBox.Size = new System.Drawing.Size(150, 21);
			this.noCatCheckBox.TabIndex = 3;
			this.noCatCheckBox.Text = "No Category in File";
			this.noCatCheckBox.UseVisualStyleBackColor = true;
			// 
			// timeZeroCheckBox
			// 
			this.timeZeroCheckBox.AutoSize = true;
			this.timeZeroCheckBox.Location = new System.Drawing.Point(261, 25);
			this.timeZeroCheckBox.Margin = new System.Windows.Forms.Padding(4);
			this.timeZeroCheckBox.Name = "timeZeroCheckBox";
			this.timeZeroCheckBox.Size = new System.Drawing.Size(189, 21);
			this.timeZeroCheckBox.TabIndex = 2;
			this.timeZeroCheckBox.Text = "Log With Time Stamp = 0";
			this.timeZeroCheckBox.UseVisualStyleBackColor = true;
			// 
			// logRateCombo
			// 
			this.logRateCombo.FormattingEnabled = true;
			this.logRateCombo.Location = new System.Drawing.Point(539, 46);
			this.logRateCombo.Margin = new System.Windows.Forms.Padding(4);
			this.logRateCombo.Name = "logRateCombo";
			this.logRateCombo.Size = new System.Drawing.Size(64, 24);
			this.logRateCombo.TabIndex = 6;
			// 
			// logRateLabel
			// 
			this.logRateLabel.AutoSize = true;
			this.logRateLabel.Location = new System.Drawing.Point(535, 25);
			this.logRateLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.logRateLabel.Name = "logRateLabel";
			this.logRateLabel.Size = new System.Drawing.Size(100, 17);
			this.logRateLabel.TabIndex = 333;
			this.logRateLabel.Text = "Log Rate (mS)";
			// 
			// selectFileNameButton
			// 
			this.selectFileNameButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.selectFileNameButton.Location = new System.Drawing.Point(7, 123);
			this.selectFileNameButton.Margin = new System.Windows.Forms.Padding(4);
			this.selectFileNameButton.Name = "selectFileNameButton";
			this.selectFileNameButton.Size = new System.Drawing.Size(67, 25);
			this.selectFileNameButton.TabIndex = 334;
			this.selectFileNameButton.Text = "Select";
			this.selectFileNameButton.UseVisualStyleBackColor = true;
			this.selectFileNameButton.Click += new System.EventHandler(this.selectFileNameButton_Click);
			// 
			// NetsimDatalogControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.selectFileNameButton);
			this.Controls.Add(this.logRateLabel);
			this.Controls.Add(this.logRateCombo);
			this.Controls.Add(this.commentOnlyCheckBox);
			this.Controls.Add(this.noFieldCheckBox);
			this.Controls.Add(this.noCatCheckBox);
			this.Controls.Add(this.timeZeroCheckBox);
			this.Controls.Add(this.overwriteExistingCombo);
			this.Controls.Add(this.overwriteExistingLabel);
			this.Controls.Add(this.fileNameLabel);
			this.Controls.Add(this.fileNameTextBox);
			this.Controls.Add(this.commandCombo);
			this.Controls.Add(this.labelOvrdType);
			this.Controls.Add(this.nceNumberCombo);
			this.Controls.Add(this.label3);
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "NetsimDatalogControl";
			this.Size = new System.Drawing.Size(680, 209);
			this.Load += new System.EventHandler(this.NetsimDatalogControl_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		/// <summary>
		/// Method to return the node number string as typed in by the user.
		/// </summary>
		public string GetNceNumberString()
		{
			return this.nceNumberCombo.Text;
		}

        /// <summary>
        /// Method to return the datalog string as typed in by the user.
        /// </summary>
        public string GetDatalogCmdString()
        {
            return this.commandCombo.Text;
        }

        /// <summary>
        /// Method to return the datalog file string as typed in by the user.
        /// </summary>
        public string GetFileString()
        {
            return Module1.ConvertFullToRelative(this.fileNameTextBox.Text, this.m_ProjectScriptLocation);
        }

        /// <summary>
        /// Method to return the datalog Rate string as typed in by the user.
        /// </summary>
        public string GetDatalogRateString()
        {
            return this.logRateCombo.Text;
        }

        /// <summary>
        /// Method to return the datalog Time 0 check state.
        /// </summary>
        public bool GetDatalogWithTimeZero()
        {
            return this.timeZeroCheckBox.Checked;
        }

        /// <summary>
        /// Method to return the datalog no cat check state.
        /// </summary>
        public bool GetDatalogNoCat()
        {
            return this.noCatCheckBox.Checked;
        }

        /// <summary>
        /// Method to return the datalog no field name check state.
        /// </summary>
        public bool GetdatalogNoField()
        {
            return this.noFieldCheckBox.Checked;
        }

        /// <summary>
        /// Method to return the datalog comment only check state.
        /// </summary>
        public bool GetDatalogCommentOnly()
        {
            return this.commentOnlyCheckBox.Checked;
        }

        /// <summary>
        /// Method to return the datalog overwrite mode string as typed in by the user.
        /// </summary>
        public string GetdatalogOverwriteString()
        {
            return this.overwriteExistingCombo.Text;
        }

		private void NetsimDatalogControl_Load(object sender, EventArgs e)
		{
			this.Dock = DockStyle.Fill;
		}
	}
}
