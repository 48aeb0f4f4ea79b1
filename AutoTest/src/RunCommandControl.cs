/*
 * Provides a single time value, in seconds, for a "run command" step. The value is held in an
 * ASCII text box seeded from the constructor argument and returned verbatim by GetTimeString.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Common.TextBoxAscii;

namespace AutoTest
{
    public class RunCommandControl : System.Windows.Forms.UserControl
	{
        // Controls
        private TextBoxAscii timeTextBox;
        private System.Windows.Forms.Label label1;
		private System.ComponentModel.Container components;

        //////////////////////////////////////////////////////////////////////////
        // Constructor
        //////////////////////////////////////////////////////////////////////////
        public RunCommandControl(string timeString)
		{
            // Seeding the text box must wait until InitializeComponent has created it, which
            // InitializeControl handles.
            InitializeControl(timeString);
        }

        private void InitializeControl(string timeString)
        {
            // Call the initializing function
            InitializeComponent();
            // The stored string is shown unchanged; no numeric check is done here.
            timeTextBox.Text = timeString;
        }

        /// <summary>
        /// Releases the component container when disposing, with base cleanup guaranteed by the
        /// finally.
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
		/// The text box is anchored left, top and right, so it widens with the control once docked.
		/// </summary>
		private void InitializeComponent()
		{
            this.timeTextBox = new Common.TextBoxAscii.TextBoxAscii();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // timeTextBox
            // 
            this.timeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.timeTextBox.Location = new System.Drawing.Point(5, 20);
            this.timeTextBox.Name = "timeTextBox";
            this.timeTextBox.Size = new System.Drawing.Size(500, 20);
            this.timeTextBox.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(81, 13);
            this.label1.TabIndex = 113;
            this.label1.Text = "Time (Seconds)";
            // 
            // RunCommandControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.timeTextBox);
            this.Name = "RunCommandControl";
            this.Size = new System.Drawing.Size(510, 50);
            this.Load += new System.EventHandler(this.RunCommandControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        ////////////////////////////////////////////////////////////////////////
        // Parameter get functions
        ////////////////////////////////////////////////////////////////////////
        public string GetTimeString() { return timeTextBox.Text; }

        ////////////////////////////////////////////////////////////////////////
        // Resizing
        ////////////////////////////////////////////////////////////////////////
        private void RunCommandControl_Load(object sender, System.EventArgs e)
        {
            // Fill docking lets the anchored text box stretch with the parent.
            this.Dock = System.Windows.Forms.DockStyle.Fill;
        }
    }
}
