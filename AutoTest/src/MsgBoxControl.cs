#region Using directives

using System;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace AutoTest
{
	/// <summary>
	/// Summary description for MsgBoxControl.
	/// </summary>
	public partial class MsgBoxControl : System.Windows.Forms.UserControl
	{
        private System.Windows.Forms.ComboBox errorActCombo;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label1;
        private Common.TextBoxAscii.TextBoxAscii messageTextBox;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


        /// <summary>
        /// Method to return the Message string as typed in by the user.
        /// </summary>
        public string GetMessageString()
        {
            return this.messageTextBox.Text;
        }


        /// <summary>
        /// Method to return the Error Action string as typed in by the user.
        /// </summary>
        public string GetErrorActString()
        {
            // Returns the selected entry's text, which is empty when nothing is selected.
            return this.errorActCombo.Text;
        }


        /// <summary>
        /// Fills the parent once the control is loaded, so the parent's size governs the layout and
        /// the designed 510 by 90 size no longer applies. The message box stretches with the width
        /// because it is anchored left and right.
        /// </summary>
        private void MsgBoxControl_Load(object sender, EventArgs e)
        {
            this.Dock = DockStyle.Fill;
        }
	}
}
