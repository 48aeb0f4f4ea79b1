/*
 * Provides a "save value" step: a control-node combo at the top with a caller-supplied MathControl
 * stacked below it. This control's height grows to fit both. Any change to the node combo, by
 * typing or by picking an item, is pushed into the math control, and resizing keeps the math
 * control as wide as this control.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;

namespace AutoTest
{
    public class SaveValueControlVarControl : System.Windows.Forms.UserControl
	{
        // Controls
        private System.Windows.Forms.ComboBox nceNumberCombo;
        private System.Windows.Forms.Label label3;
 		private System.ComponentModel.Container components;
        /// <summary>
        /// Owned by the caller and placed inside this control; the Resize and combo handlers
        /// dereference it.
        /// </summary>
        public MathControl m_mathControl;

        //////////////////////////////////////////////////////////////////////////
        // Constructor
        //////////////////////////////////////////////////////////////////////////
        public SaveValueControlVarControl(List<string> availableNCENumbers, ControlVarSelector valueSelector, string nceNumberString, MathControl mathControl)
        {
            // Assigned before InitializeComponent because that method attaches the Resize and
            // combo handlers that use it.
            m_mathControl = mathControl;
            // Call the initializing function
            InitializeComponent();

            // Initialize parts of the control
            m_mathControl.SetTitle("Value");
            this.Controls.Add(m_mathControl);
			// Placed at the current height, 50 px from the designer, so it sits directly below the
			// combo.
			m_mathControl.Location = new System.Drawing.Point(0, this.Size.Height);

			// For example, a 120 px math control gives 50 + 120 = 170, which becomes both the
			// minimum and the actual height, so docking cannot clip it.
			int totalHeight = this.Size.Height + m_mathControl.Size.Height;
			this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width, totalHeight);
			this.Size = new System.Drawing.Size(this.Size.Width, totalHeight);

            // Runs last, after the handlers and the math control are in place, so a node number
            // set here also reaches the math control.
            Module1.InitNceNumberCombo(nceNumberCombo, availableNCENumbers, nceNumberString);
        }

        /// <summary>
        /// Releases the component container when disposing, with base.Dispose(true) in a finally.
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
		/// Both TextChanged and SelectedIndexChanged on the combo go to one handler, so typed and
		/// picked node numbers are treated the same.
		/// </summary>
		private void InitializeComponent()
		{
			this.nceNumberCombo = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// nceNumberCombo
			// 
			this.nceNumberCombo.FormattingEnabled = true;
			this.nceNumberCombo.Location = new System.Drawing.Point(5, 20);
			this.nceNumberCombo.Name = "nceNumberCombo";
			this.nceNumberCombo.Size = new System.Drawing.Size(140, 21);
			this.nceNumberCombo.TabIndex = 318;
			this.nceNumberCombo.TextChanged += new System.EventHandler(this.nceNumberCombo_SelectedIndexChanged);
			this.nceNumberCombo.SelectedIndexChanged += new System.EventHandler(this.nceNumberCombo_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(5, 4);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(69, 13);
			this.label3.TabIndex = 319;
			this.label3.Text = "Control Node Number";
			// 
			// SaveValueControlVarControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.Controls.Add(this.nceNumberCombo);
			this.Controls.Add(this.label3);
			this.Name = "SaveValueControlVarControl";
			this.Size = new System.Drawing.Size(510, 50);
			this.Load += new System.EventHandler(this.SaveValueControlVarControl_Load);
			this.Resize += new System.EventHandler(this.SaveValueControlVarControl_Resize);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

        ////////////////////////////////////////////////////////////////////////
        // Parameter get functions
        ////////////////////////////////////////////////////////////////////////
        public string GetNceNumberString() { return nceNumberCombo.Text; }

        //////////////////////////////////////////////////////////////////////////
        // Resizing
        //////////////////////////////////////////////////////////////////////////
        private void SaveValueControlVarControl_Load(object sender, System.EventArgs e)
        {
            // Fill docking sizes the control to its parent and raises Resize.
            this.Dock = System.Windows.Forms.DockStyle.Fill;
        }
        private void SaveValueControlVarControl_Resize(object sender, System.EventArgs e)
        {
            // Only the width follows; the math control keeps its own height.
            this.m_mathControl.Size = new System.Drawing.Size(this.Size.Width, this.m_mathControl.Size.Height);
        }
        private void nceNumberCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
			// Copies the combo text on each change, so the math control always holds the latest
			// node number, even partial typed text.
			this.m_mathControl.SetNceNumberString(nceNumberCombo.Text);
        }
    }
}
