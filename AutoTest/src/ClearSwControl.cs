/*
 * Provides a Windows Forms control that edits one script node from three inputs: a control node
 * number, a clear operation and a variable name. The constructor passes the starting values and a
 * shared ControlVarSelector to InitializeControl; if that throws, it disposes the control and
 * rethrows. The getters return the current text of each input for the caller to store. Choosing a
 * node number rebuilds the variable box's autocomplete list from the selector. The Select button,
 * the text box's edits and its context menu hand the inputs to Module1 helpers, and the type label
 * goes with the text box.
 */
using Common.TextBoxAscii;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AutoTest
{
    public partial class ClearSwControl : UserControl
    {
        #region GENERATED_CODE

        private ComboBox clearOpCombo;
        private Label label4;
        private ComboBox nceNumberCombo;
        private Label label3;
        private TextBoxAscii varNameTextBox;
        private Button selectVarNameButton;
        private Label label2;
        private Label varNameTypeLabel;
        private ContextMenuStrip contextMenuStripGoToGAP;
        private ToolStripMenuItem gAPToolStripMenuItem;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The context menu is created on components, so disposing components here also
            // releases that menu.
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
            this.clearOpCombo = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.nceNumberCombo = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.varNameTextBox = new TextBoxAscii();
            this.selectVarNameButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.varNameTypeLabel = new System.Windows.Forms.Label();
            this.contextMenuStripGoToGAP = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.gAPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripGoToGAP.SuspendLayout();
            this.SuspendLayout();
            // 
            // clearOpCombo
            // 
            this.clearOpCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.clearOpCombo.FormattingEnabled = true;
            this.clearOpCombo.Location = new System.Drawing.Point(5, 60);
            this.clearOpCombo.Name = "clearOpCombo";
            this.clearOpCombo.Size = new System.Drawing.Size(107, 21);
            this.clearOpCombo.TabIndex = 1;
            this.clearOpCombo.SelectedIndexChanged += new System.EventHandler(this.clearOpCombo_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(5, 45);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(80, 13);
            this.label4.TabIndex = 312;
            this.label4.Text = "Clear Operation";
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
            this.label3.TabIndex = 311;
            this.label3.Text = "Control Node Number";
            // 
            // varNameTextBox
            // 
            this.varNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.varNameTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.varNameTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.varNameTextBox.ContextMenuStrip = this.contextMenuStripGoToGAP;
            this.varNameTextBox.Location = new System.Drawing.Point(60, 100);
            this.varNameTextBox.Name = "varNameTextBox";
            this.varNameTextBox.Size = new System.Drawing.Size(444, 20);
            this.varNameTextBox.TabIndex = 3;
            this.varNameTextBox.TextChanged += new System.EventHandler(this.varNameTextBox_TextChanged);
            // 
            // selectVarNameButton
            // 
            this.selectVarNameButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.selectVarNameButton.Location = new System.Drawing.Point(5, 100);
            this.selectVarNameButton.Name = "selectVarNameButton";
            this.selectVarNameButton.Size = new System.Drawing.Size(50, 20);
            this.selectVarNameButton.TabIndex = 2;
            this.selectVarNameButton.Text = "Select";
            this.selectVarNameButton.UseVisualStyleBackColor = true;
            this.selectVarNameButton.Click += new System.EventHandler(this.selectVarNameButton_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 85);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(76, 13);
            this.label2.TabIndex = 310;
            this.label2.Text = "Variable Name";
            // 
            // varNameTypeLabel
            // 
            this.varNameTypeLabel.Location = new System.Drawing.Point(60, 85);
            this.varNameTypeLabel.Name = "varNameTypeLabel";
            this.varNameTypeLabel.Size = new System.Drawing.Size(444, 13);
            this.varNameTypeLabel.TabIndex = 313;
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
            this.gAPToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.gAPToolStripMenuItem.Text = "--> GAP";
            this.gAPToolStripMenuItem.Click += new System.EventHandler(this.gAPToolStripMenuItem_Click);
            // 
            // ClearSwControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.clearOpCombo);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.nceNumberCombo);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.varNameTextBox);
            this.Controls.Add(this.selectVarNameButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.varNameTypeLabel);
            this.Name = "ClearSwControl";
            this.Size = new System.Drawing.Size(510, 130);
            this.Load += new System.EventHandler(this.ClearSwControl_Load);
            this.contextMenuStripGoToGAP.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        /// <summary>
        /// The node combo can be edited, so the text may be a typed value that is not one of its
        /// items.
        /// </summary>
        public string GetNceNumberString()
        {
            string ToReturn;
            ToReturn = nceNumberCombo.Text;
            return ToReturn;
        }
        public string GetVarNameString()
        {
            string ToReturn;
            ToReturn = varNameTextBox.Text;
            return ToReturn;
        }
        /// <summary>
        /// Returns the label's current text. It starts as "GAP BLOCK" and can be changed by the
        /// Module1 helpers that receive the label.
        /// </summary>
        public string GetVarNameTypeString()
        {
            string ToReturn;
            ToReturn = varNameTypeLabel.Text;
            return ToReturn;
        }
        /// <summary>
        /// The combo is a DropDownList, so the text is either empty or the text of one of its
        /// items.
        /// </summary>
        public string GetClearOpString()
        {
            string ToReturn;
            ToReturn = clearOpCombo.Text;
            return ToReturn;
        }
        private void selectVarNameButton_Click(object sender, EventArgs e)
        {
            string nceNumberSelection = nceNumberCombo.Text;
            // Reads the node number at click time, so the helper gets the value shown now, even if
            // it was typed and not picked from the list.
            Module1.SelectValueFromSelector(m_ValueSelector, varNameTextBox, varNameTypeLabel, false, true, false, false, nceNumberSelection);

        }
        void ClearSwControl_Load(object sender, System.EventArgs e)
        {
            // Filling the host at load time replaces the 510x130 designer size with the
            // container's size.
            this.Dock = DockStyle.Fill;
        }

        private void varNameTextBox_TextChanged(object sender, EventArgs e)
        {
            Module1.VarNameTextBox_TextChanged(sender, varNameTypeLabel, nceNumberCombo);
        }

        private void nceNumberCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no selector, the autocomplete list is left as it is. This handler runs on list
            // selection only, not on typed text.
            if (m_ValueSelector != null)
            {
                varNameTextBox.AutoCompleteCustomSource = m_ValueSelector.UpdateAutoCompleteString(nceNumberCombo.Text, AutoComplete.ClsSw);
            }
        }

        private void gAPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Module1.GAPToolStripMenuItem_Click(sender);
        }

        #endregion
        #region OURCODE
        /// <summary>
        /// The selector is shared by the Select button and the autocomplete refresh. A null value
        /// only turns off the refresh.
        /// </summary>
        public ControlVarSelector m_ValueSelector;
        string m_varName;
        public ClearSwControl(List<string> availableNCENumbers, ControlVarSelector valueSelector, string nceNumberString, string clearOpString, string varNameString, string varNameTypeString)

        {
            try
            {
                InitializeControl(availableNCENumbers, valueSelector, nceNumberString, clearOpString, varNameString, varNameTypeString);
            }
            catch
            {
                // Releases whatever was created before the failure; the bare throw keeps the
                // original exception and its stack trace.
                Dispose(true);
                throw;
            }
        }
        #endregion
    }
}
