/*
 * Shows a single checkbox for whether a step runs in lock-step mode. It is set either from a plain
 * flag or from a LockStepCommand structure, and it reports the current checked state back.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AutoTest
{
    public class LockStepControl : UserControl
    {
        private System.Windows.Forms.CheckBox lockStepCheckBox;
        private System.ComponentModel.Container components = null;

        public LockStepControl(bool inLockStep)
        {
            InitializeControl(inLockStep);
        }

		/// <summary>
		/// Needs an unsafe context, and command must point to a valid LockStepCommand. Its
		/// inLockStep field is read once and the pointer is not kept.
		/// </summary>
		public unsafe LockStepControl (LockStepCommand *command)
		{
			InitializeControl(command->inLockStep);
		}

        private void InitializeControl(bool inLockStep)
        {
            InitializeComponent();

            lockStepCheckBox.Checked = inLockStep;
        }

		private void InitializeComponent()
		{
			this.lockStepCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// lockStepCheckBox
			// 
			this.lockStepCheckBox.AutoSize = true;
			this.lockStepCheckBox.Location = new System.Drawing.Point(5, 5);
			this.lockStepCheckBox.Name = "lockStepCheckBox";
			this.lockStepCheckBox.Size = new System.Drawing.Size(116, 17);
			this.lockStepCheckBox.TabIndex = 315;
			this.lockStepCheckBox.Text = "In Lock-Step mode";
			this.lockStepCheckBox.UseVisualStyleBackColor = true;
			// 
			// LockStepControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lockStepCheckBox);
			this.Name = "LockStepControl";
			this.Size = new System.Drawing.Size(510, 25);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

        /// <summary>
        /// Returns the live checkbox state, not the value given at construction.
        /// </summary>
        public bool GetInLockStep()
        {
            return lockStepCheckBox.Checked;
        }

        protected override void  Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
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
