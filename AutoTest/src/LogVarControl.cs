/*
 * Edits one variable to log: a node-number combo, a variable-name text box with a type label above
 * it, a Select button and a right-click menu on the name box. The constructor fills these from the
 * caller's strings. Picking a node rebuilds the name box's autocomplete list through the
 * ControlVarSelector, and the getters return whatever text the controls hold at the time of the
 * call. Clicks and text changes are passed on to Module1 helpers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AutoTest
{
	// A user control that allows the user to enter log variables ...

	public class LogVarControl : UserControl
	{
		private System.Windows.Forms.ComboBox nceNumberCombo;
		private System.Windows.Forms.Label label3;
		public ControlVarSelector m_ValueSelector;
		private Common.TextBoxAscii.TextBoxAscii varNameTextBox;
		private System.Windows.Forms.Button selectVarNameButton;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label varNameTypeLabel;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripGoToGAP;
		private System.Windows.Forms.ToolStripMenuItem gAPToolStripMenuItem;
		/// <summary>
		/// The context menu is created with this container, so disposing the container in
		/// ReleaseComponents also disposes the menu.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public LogVarControl(List<string> availableNCENumbers, ControlVarSelector valueSelector, string nceNumberString, string varNameString, string varNameTypeString)
		{
			// If any step throws, the partly built control is disposed and the exception is
			// rethrown to the caller.
			try
			{
				InitializeComponent();

				// initialize class members
				Module1.InitNceNumberCombo(this.nceNumberCombo, availableNCENumbers, nceNumberString);
				// This is assigned after the combo is filled, so the selection handler can run
				// while it is still null; that is why the handler checks for null.
				m_ValueSelector = valueSelector;
				this.varNameTextBox.Text = varNameString;
				// This is set after the name, so the label keeps the passed type string even if
				// the TextChanged handler fired by the line above changes it.
				varNameTypeLabel.Text = varNameTypeString;

				// The autocomplete list is built here from the starting node, so it does not
				// depend on the selection handler having run. valueSelector must not be null at
				// this point.
				varNameTextBox.AutoCompleteCustomSource =
					m_ValueSelector.UpdateAutoCompleteString(nceNumberCombo.Text, AutoComplete.VAR_ACTUAL);
			}
			catch
			{
				// clean up if initialization throws
				base.Dispose(true);
				// rethrow
				throw;
			}
		}

		private void ReleaseComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.nceNumberCombo = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.varNameTextBox = new Common.TextBoxAscii.TextBoxAscii();
			this.selectVarNameButton = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.varNameTypeLabel = new System.Windows.Forms.Label();
			this.contextMenuStripGoToGAP = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.gAPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStripGoToGAP.SuspendLayout();
			this.SuspendLayout();
			// 
			// nceNumberCombo
			// 
			this.nceNumberCombo.FormattingEnabled = true;
			this.nceNumberCombo.Location = new System.Drawing.Point(5, 20);
			this.nceNumberCombo.Name = "nceNumberCombo";
			this.nceNumberCombo.Size = new System.Drawing.Size(140, 21);
			this.nceNumberCombo.TabIndex = 0;
			this.nceNumberCombo.SelectedIndexChanged += new System.EventHandler(this.nceNumberCombo_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(5, 5);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(69, 13);
			this.label3.TabIndex = 323;
			this.label3.Text = "Control Node Number";
			// 
			// varNameTextBox
			// 
			this.varNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.varNameTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this.varNameTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
			this.varNameTextBox.ContextMenuStrip = this.contextMenuStripGoToGAP;
			this.varNameTextBox.Location = new System.Drawing.Point(60, 60);
			this.varNameTextBox.Name = "varNameTextBox";
			this.varNameTextBox.Size = new System.Drawing.Size(445, 20);
			this.varNameTextBox.TabIndex = 2;
			this.varNameTextBox.TextChanged += new System.EventHandler(this.varNameTextBox_TextChanged);
			// 
			// selectVarNameButton
			// 
			this.selectVarNameButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.selectVarNameButton.Location = new System.Drawing.Point(5, 60);
			this.selectVarNameButton.Name = "selectVarNameButton";
			this.selectVarNameButton.Size = new System.Drawing.Size(50, 20);
			this.selectVarNameButton.TabIndex = 1;
			this.selectVarNameButton.Text = "Select";
			this.selectVarNameButton.UseVisualStyleBackColor = true;
			this.selectVarNameButton.Click += new System.EventHandler(this.selectVarNameButton_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(5, 45);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(76, 13);
			this.label2.TabIndex = 326;
			this.label2.Text = "Variable Name";
			// 
			// varNameTypeLabel
			// 
			this.varNameTypeLabel.Location = new System.Drawing.Point(60, 45);
			this.varNameTypeLabel.Name = "varNameTypeLabel";
			this.varNameTypeLabel.Size = new System.Drawing.Size(444, 13);
			this.varNameTypeLabel.TabIndex = 327;
			this.varNameTypeLabel.Text = "GAP BLOCK";
			this.varNameTypeLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// contextMenuStripGoToGAP
			// 
			this.contextMenuStripGoToGAP.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.gAPToolStripMenuItem});
			this.contextMenuStripGoToGAP.Name = "contextMenuStripGoToGAP";
			this.contextMenuStripGoToGAP.Size = new System.Drawing.Size(119, 26);
			// 
			// gAPToolStripMenuItem
			// 
			this.gAPToolStripMenuItem.Name = "gAPToolStripMenuItem";
			this.gAPToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
			this.gAPToolStripMenuItem.Text = "--> GAP";
			this.gAPToolStripMenuItem.Click += new System.EventHandler(this.gAPToolStripMenuItem_Click);
			// 
			// LogVarControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.varNameTextBox);
			this.Controls.Add(this.selectVarNameButton);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.varNameTypeLabel);
			this.Controls.Add(this.nceNumberCombo);
			this.Controls.Add(this.label3);
			this.Name = "LogVarControl";
			this.Size = new System.Drawing.Size(510, 90);
			this.Load += new System.EventHandler(this.LogVarControl_Load);
			this.contextMenuStripGoToGAP.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public string GetNceNumberString()
		{
			return nceNumberCombo.Text;
		}
		public string GetVarNameString()
		{
			return varNameTextBox.Text;
		}
		public string GetVarNameTypeString()
		{
			return varNameTypeLabel.Text;
		}

		private void selectVarNameButton_Click(object sender, EventArgs e)
		{
			// The node is read at click time, so the selector uses the node that is chosen now.
			string nceNumberString = this.nceNumberCombo.Text;

			Module1.SelectValueFromSelector((ControlVarSelector) m_ValueSelector, 
				this.varNameTextBox, this.varNameTypeLabel, false, false, false, false, nceNumberString);
		}
		private void LogVarControl_Load(object sender, EventArgs e)
		{
			// this control fills its parent
			this.Dock = DockStyle.Fill;
		}
		private void varNameTextBox_TextChanged(object sender, EventArgs e)
		{
			Module1.VarNameTextBox_TextChanged(sender, this.varNameTypeLabel, this.nceNumberCombo);
		}
		private void nceNumberCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			ControlVarSelector valueSelector = (ControlVarSelector) m_ValueSelector;
			if (valueSelector != null)
			{
				varNameTextBox.AutoCompleteCustomSource =
					valueSelector.UpdateAutoCompleteString(nceNumberCombo.Text, AutoComplete.VAR_ACTUAL);
			}
		}
		private void gAPToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Module1.GAPToolStripMenuItem_Click(sender);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseComponents();
				}
				finally 
				{
					base.Dispose( disposing ); 
				}
			}
			else
			{
				base.Dispose( disposing );
			}
		}
	}
}
