using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace AutoTest
{
	// A user control that allows the user to select between logging 
	// a free text message and logging a variable, then uses a
	// nested TextMessageControl or LogVarControl for operation...
	public partial class LogControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ComboBox logOpCombo;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.SplitContainer splitContainer1;

		public enum LOGVAR_TYPE
		{
			MSG,
			VAR
		}

		private System.ComponentModel.Container components = null;
		private ControlVarSelector m_ValueSelector;
		private string m_NceNumberString;
		private string m_VarNameString;
		private string m_VarNameTypeString;
		private string m_MessageString;
		private List<string> m_AvailableNCENumbers;
		private UserControl m_Control;
		private LOGVAR_TYPE m_Type;
		private int m_splitterDistance;

		public LogControl(List<string> availableNCENumbers, ControlVarSelector valueSelector, 
			string nceNumberString, string logOperationString, 
			string varNameString, string varNameTypeString, string messageString)
		{
			try
			{
				InitializeControl(availableNCENumbers, valueSelector, 
					nceNumberString, logOperationString, varNameString, varNameTypeString, messageString);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		private void ReleaseComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.logOpCombo = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// logOpCombo
			// 
			this.logOpCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.logOpCombo.FormattingEnabled = true;
			this.logOpCombo.Location = new System.Drawing.Point(5, 20);
			this.logOpCombo.Name = "logOpCombo";
			this.logOpCombo.Size = new System.Drawing.Size(107, 21);
			this.logOpCombo.TabIndex = 1;
			this.logOpCombo.SelectedIndexChanged += new System.EventHandler(this.logOpCombo_SelectedIndexChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(5, 5);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(74, 13);
			this.label4.TabIndex = 316;
			this.label4.Text = "Log Operation";
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer1.IsSplitterFixed = true;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.logOpCombo);
			this.splitContainer1.Panel1.Controls.Add(this.label4);
			this.splitContainer1.Size = new System.Drawing.Size(510, 140);
			this.splitContainer1.SplitterDistance = 50;
			this.splitContainer1.SplitterWidth = 1;
			this.splitContainer1.TabIndex = 317;
			// 
			// LogControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer1);
			this.Name = "LogControl";
			this.Size = new System.Drawing.Size(510, 140);
			this.Load += new System.EventHandler(this.LogControl_Load);
			this.Resize += new System.EventHandler(this.LogControl_Resize);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		// this is used to return NON-empty strings to the calling app
		public string GetNceNumberString()
		{
			// Each getter casts m_Control by m_Type, so m_Type and the nested control's class must
			// always change together or the cast throws.
			if (m_Type == LOGVAR_TYPE.VAR)
			{
				return ((LogVarControl)m_Control).GetNceNumberString();
			}
			else
			{
				// we don't want to clobber whatever is in the NceNumberCombo in the calling app, so return
				// the original string that was set in the constructor
				return m_NceNumberString;
			}
		}
		public string GetVarNameString()
		{
			if (m_Type == LOGVAR_TYPE.VAR)
			{
				return ((LogVarControl)m_Control).GetVarNameString();
			}
			else
			{
				// we don't want to clobber whatever is in the VarNameTextBox in the calling app, so return
				// the original string that was set in the constructor
				return m_VarNameString;
			}
		}
		public string GetVarNameTypeString()
		{
			if (m_Type == LOGVAR_TYPE.VAR)
			{
				return ((LogVarControl)m_Control).GetVarNameTypeString();
			}
			else
			{
				// we don't want to clobber whatever is in the VarNameTypeLabel in the calling app, so return
				// the original string that was set in the constructor
				return m_VarNameTypeString;
			}
		}

		// get the messageString from m_control if type == MSG, else return original string
		public string GetMessageString()
		{
			// In VAR mode the message text stays as it was given to the constructor, so a message
			// typed earlier is not lost.
			if (m_Type == LOGVAR_TYPE.MSG)
			{
				return ((LogMessageControl)m_Control).GetMessageString();
			}
			else
			{
				// we don't want to clobber whatever is in the MessageTextBox in the calling app, so return
				// the original string that was set in the constructor
				return m_MessageString;
			}
		}

		public string GetLogOperationString()
		{
			// The combo is a DropDownList, so this text is always one of its items, or empty if
			// nothing is selected.
			return logOpCombo.Text;
		}

		private void LogControl_Load(object sender, EventArgs e)
		{
			// this control fills its parent
			this.Dock = DockStyle.Fill;
		}
		private void LogControl_Resize(object sender, EventArgs e)
		{
			// m_Control is null until a nested control is created, and Resize can fire before
			// that.
			if (m_Control != null)
			{
				// the child control keeps its own height, but its width follows
				// the width of the LogControl when the LogControl is resized
				m_Control.Size = new System.Drawing.Size(this.Size.Width, m_Control.Size.Height);
			}
		}
		/// <summary>
		/// Designer components are released first; base disposal still runs in the finally block if
		/// that release throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseComponents();
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
			{
				base.Dispose( disposing );
			}
		}
	}
}
