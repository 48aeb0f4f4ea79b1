using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AutoTest
{
    /// <summary>
    /// The EndIfControl is the UserControl that is defined for handling the EndIf node of an AutoTest script
    /// </summary>
    public class EndIfControl : UserControl
    {
        #region GENERATED_CODE

        /// <summary>
        /// Like the else step, end-if takes no parameters. The control is an empty 510 by 10 strip
        /// and is disposed if initialization throws.
        /// </summary>
        public EndIfControl()
        {
            try
            {
                InitializeComponent();
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is declared further down and never assigned, so it is always null and
            // only base disposal runs.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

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
            this.SuspendLayout();
            // 
            // EndIfControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "EndIfControl";
            this.Size = new System.Drawing.Size(510, 10);
            this.ResumeLayout(false);
        }

        #endregion

        #endregion
    }
}
