/*
 * Provides the parameters of a "remove task" step: a control-node combo, a "Remove All" check box,
 * and a unique task-name combo that is shown only when Remove All is unchecked. The constructor
 * builds the designer controls, fills both combos through Module1, then applies the initial check
 * state, which drives the name field's visibility.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;

namespace AutoTest
{
    public class RemoveTaskControl : System.Windows.Forms.UserControl
	{
        // Controls
        private System.Windows.Forms.ComboBox nceNumberCombo;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox removeAllCheckBox;
        private System.Windows.Forms.ComboBox comboBoxUniqueName;
		private System.ComponentModel.Container components;

        //////////////////////////////////////////////////////////////////////////
        // Constructor
        //////////////////////////////////////////////////////////////////////////
        public RemoveTaskControl(List<string> availableNCENumbers, string nceNumberString, bool removeAll, string uniqueNameString)
		{
            // The constructor only delegates, so all setup lives in InitializeControl.
            InitializeControl(availableNCENumbers, nceNumberString, removeAll, uniqueNameString);
        }

        private void InitializeControl(List<string> availableNCENumbers, string nceNumberString, bool removeAll, string uniqueNameString)
        {
            // Call the initializing function
            InitializeComponent();

            // Initialize dynamic controls
            Module1.InitTaskNameCombo(comboBoxUniqueName, uniqueNameString);
            // These calls must follow InitializeComponent, because the combos they fill are
            // created there.
            Module1.InitNceNumberCombo(nceNumberCombo, availableNCENumbers, nceNumberString);

            // Setting Checked to true raises CheckedChanged and hides the name field. When
            // removeAll is false the state does not change, no event fires, and the field stays
            // visible as designed.
            removeAllCheckBox.Checked = removeAll;
        }

        /// <summary>
        /// When disposing, it releases the component container; the finally guarantees
        /// base.Dispose(true) runs even if that throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }

		/// <summary>
		/// Lays out the check box at the left, the node combo beside it, and the name label and
		/// combo below. Both combos allow free typing.
		/// </summary>
		private void InitializeComponent()
		{
            this.nceNumberCombo = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.removeAllCheckBox = new System.Windows.Forms.CheckBox();
            this.comboBoxUniqueName = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // nceNumberCombo
            // 
            this.nceNumberCombo.FormattingEnabled = true;
            this.nceNumberCombo.Location = new System.Drawing.Point(113, 20);
            this.nceNumberCombo.Name = "nceNumberCombo";
            this.nceNumberCombo.Size = new System.Drawing.Size(140, 21);
            this.nceNumberCombo.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(113, 5);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(69, 13);
            this.label3.TabIndex = 315;
            this.label3.Text = "Control Node Number";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(72, 13);
            this.label2.TabIndex = 317;
            this.label2.Text = "Unique Name";
            // 
            // removeAllCheckBox
            // 
            this.removeAllCheckBox.AutoSize = true;
            this.removeAllCheckBox.Location = new System.Drawing.Point(10, 14);
            this.removeAllCheckBox.Name = "removeAllCheckBox";
            this.removeAllCheckBox.Size = new System.Drawing.Size(80, 17);
            this.removeAllCheckBox.TabIndex = 0;
            this.removeAllCheckBox.Text = "Remove All";
            this.removeAllCheckBox.UseVisualStyleBackColor = true;
            this.removeAllCheckBox.CheckedChanged += new System.EventHandler(this.removeAllCheckBox_CheckedChanged);
            // 
            // comboBoxUniqueName
            // 
            this.comboBoxUniqueName.FormattingEnabled = true;
            this.comboBoxUniqueName.Location = new System.Drawing.Point(5, 60);
            this.comboBoxUniqueName.Name = "comboBoxUniqueName";
            this.comboBoxUniqueName.Size = new System.Drawing.Size(177, 21);
            this.comboBoxUniqueName.TabIndex = 2;
            // 
            // RemoveTaskControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboBoxUniqueName);
            this.Controls.Add(this.removeAllCheckBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.nceNumberCombo);
            this.Controls.Add(this.label3);
            this.Name = "RemoveTaskControl";
            this.Size = new System.Drawing.Size(510, 90);
            this.Load += new System.EventHandler(this.RemoveTaskControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        ////////////////////////////////////////////////////////////////////////
        // Parameter get functions
        ////////////////////////////////////////////////////////////////////////
        public string GetNceNumberString() { return nceNumberCombo.Text; }
        /// <summary>
        /// Returns the typed or selected text as-is, including while the field is hidden.
        /// </summary>
        public string GetUniqueNameString() { return comboBoxUniqueName.Text; }
        /// <summary>
        /// Marshals the bool as one byte for interop callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]public bool GetRemoveAll() { return removeAllCheckBox.Checked; }

        ////////////////////////////////////////////////////////////////
        // Update Visibility
        ////////////////////////////////////////////////////////////////
        private void removeAllCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Visibility is the inverse of Checked: the name only matters when a single task is
            // being removed.
            bool visibility = !removeAllCheckBox.Checked;
            label2.Visible = visibility;
            comboBoxUniqueName.Visible = visibility;
        }

        ////////////////////////////////////////////////////////////////////////
        // Resizing
        ////////////////////////////////////////////////////////////////////////
        private void RemoveTaskControl_Load(object sender, System.EventArgs e)
        {
            // Fill docking makes the control take its parent's full area.
            this.Dock = System.Windows.Forms.DockStyle.Fill;
        }
    }
}
