#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

#endregion

namespace AutoTest
{
	/// <inheritdoc />
	public partial class NetsimCommsControl : System.Windows.Forms.UserControl
	{
		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private System.Windows.Forms.ComboBox nceNumberCombo;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox commsChanNameCombo;
		private System.Windows.Forms.Label labelOvrdType;
		private System.Windows.Forms.ComboBox startStopCombo;
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.Container components = null;
		#endregion
		#region Data Members
		// Array of arrays for the communications channel names that correspond
		// to each Control Node.
		IList[] m_Comms;
		// Holds the new communications channel name data
		string m_CommsChannelString;
		#endregion
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.nceNumberCombo = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.commsChanNameCombo = new System.Windows.Forms.ComboBox();
			this.labelOvrdType = new System.Windows.Forms.Label();
			this.startStopCombo = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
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
			this.label3.TabIndex = 165;
			this.label3.Text = "Control Node Number";
			// 
			// commsChanNameCombo
			// 
			this.commsChanNameCombo.FormattingEnabled = true;
			this.commsChanNameCombo.Location = new System.Drawing.Point(5, 60);
			this.commsChanNameCombo.Name = "commsChanNameCombo";
			this.commsChanNameCombo.Size = new System.Drawing.Size(204, 21);
			this.commsChanNameCombo.TabIndex = 1;
			// 
			// labelOvrdType
			// 
			this.labelOvrdType.AutoSize = true;
			this.labelOvrdType.Location = new System.Drawing.Point(5, 45);
			this.labelOvrdType.Name = "labelOvrdType";
			this.labelOvrdType.Size = new System.Drawing.Size(157, 13);
			this.labelOvrdType.TabIndex = 319;
			this.labelOvrdType.Text = "Communications Channel Name";
			// 
			// startStopCombo
			// 
			this.startStopCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.startStopCombo.FormattingEnabled = true;
			this.startStopCombo.Location = new System.Drawing.Point(5, 100);
			this.startStopCombo.Name = "startStopCombo";
			this.startStopCombo.Size = new System.Drawing.Size(204, 21);
			this.startStopCombo.TabIndex = 2;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(5, 85);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 13);
			this.label1.TabIndex = 321;
			this.label1.Text = "Start/Stop";
			// 
			// NetsimCommsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.startStopCombo);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.commsChanNameCombo);
			this.Controls.Add(this.labelOvrdType);
			this.Controls.Add(this.nceNumberCombo);
			this.Controls.Add(this.label3);
			this.Name = "NetsimCommsControl";
			this.Size = new System.Drawing.Size(510, 170);
			this.Load += new System.EventHandler(this.NetsimCommsControl_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		/// <summary>
		/// Method to return the node number string as typed in by the user.
		/// </summary>
		public string GetNceNumberString()
		{
			return this.nceNumberCombo.Text;
		}

		/// <summary>
		/// Method to return the communications channel name string as typed in by the user.
		/// </summary>
		public string GetCommsChannelString()
		{
			return this.commsChanNameCombo.Text;
		}
		/// <summary>
		/// nceNumberCombo selected index changed event handler.
		/// </summary>
		private void nceNumberCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.UpdateCommsCombo();
		}
		/// <summary>
		/// Method to return the start stop string as typed in by the user.
		/// </summary>
		public string GetStartStopString()
		{
			return this.startStopCombo.Text;
		}
		private void NetsimCommsControl_Load(object sender, EventArgs e)
		{
			this.Dock = DockStyle.Fill;
		}
	}
}
