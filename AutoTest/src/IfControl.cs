/*
 * Edits a condition step: a combo box for picking a control node number sits above a supplied
 * MathControl, which this control hosts, sizes and keeps updated. Construction stores the math
 * control, builds the designer controls, stacks the math control just below them and grows this
 * control's height to fit both. After that, each combo text change is passed to the math control,
 * and each resize stretches it to this control's width.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AutoTest
{
	public class IfControl : UserControl
	{
		public MathControl m_mathControl=null;

        private System.Windows.Forms.ComboBox nceNumberCombo;
        private System.Windows.Forms.Label label3;
        private System.ComponentModel.Container components = null;
		public IfControl(List<string> availableNCENumbers, string nceNumberString, MathControl mathControl)
		{
			InitializeControl(availableNCENumbers, nceNumberString, mathControl);
		}

        void InitializeControl(List<string> availableNCENumbers, string nceNumberString, MathControl mathControl)
        {
			m_mathControl = mathControl;
            InitializeComponent();
			m_mathControl.SetTitle("Value");
			Controls.Add(m_mathControl);

			m_mathControl.Location = new System.Drawing.Point(0, this.Size.Height);

			// Stacked height: for example, 50 for the combo area plus a 100-pixel math control
			// gives 150. This is also set as the minimum height so the math control is not
			// clipped.
			int controlHeight = this.Size.Height + m_mathControl.Size.Height;
			this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width, controlHeight);
			this.Size = new System.Drawing.Size(this.Size.Width, controlHeight);

            Module1.InitNceNumberCombo(nceNumberCombo, availableNCENumbers, nceNumberString);
        }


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
			this.nceNumberCombo.TabIndex = 316;
			this.nceNumberCombo.TextChanged += new System.EventHandler(this.nceNumberCombo_SelectedIndexChanged);
			this.nceNumberCombo.SelectedIndexChanged += new	System.EventHandler(this.nceNumberCombo_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(5, 5);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(69, 13);
			this.label3.TabIndex = 317;
			this.label3.Text = "Control Node Number";
			// 
			// IfControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.nceNumberCombo);
			this.Controls.Add(this.label3);
			this.Name = "IfControl";
			this.Size = new System.Drawing.Size(510, 50);
			this.Load += new System.EventHandler(this.IfControl_Load);
			this.Resize += new System.EventHandler(this.IfControl_Resize);
			this.ResumeLayout(false);
			this.PerformLayout();		
		}

        public string GetNceNumberString()
        {
            return nceNumberCombo.Text;
        }


		private void IfControl_Load(object sender, System.EventArgs e)
		{
			this.Dock = DockStyle.Fill;
		}

		private void IfControl_Resize(object sender, System.EventArgs e)
		{
			m_mathControl.Size = new Size(this.Size.Width, m_mathControl.Size.Height);
		}

		/// <summary>
		/// Wired to both TextChanged and SelectedIndexChanged, so typed and picked values both
		/// reach the math control.
		/// </summary>
		private void nceNumberCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(m_mathControl != null)
				m_mathControl.SetNceNumberString(nceNumberCombo.Text);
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
