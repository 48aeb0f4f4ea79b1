using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AutoTest
{
    /// <summary>
    /// ElseControl is the UserControl that defines 'Else' parameters for AutoTest script 
    /// </summary>
	public class ElseControl : UserControl
	{
	#region GENERATED_CODE
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// An else step has no parameters, so this control holds no inputs and only reserves a 510
		/// by 10 strip. A failed initialization disposes it before rethrowing.
		/// </summary>
		public ElseControl()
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
            // components stays null here, so this falls through to base disposal.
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
            this.SuspendLayout();
            // 
            // ElseControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ElseControl";
            this.Size = new System.Drawing.Size(510, 10);
            this.ResumeLayout(false);

		}
		#endregion
	#endregion
	}
}
