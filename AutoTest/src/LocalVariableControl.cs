/*
 * Holds one local variable setting whose editing is handed to a hosted child control, m_Control,
 * with a variable type combo in the fixed top panel of a split container. The m_useFile flag
 * decides which kind of child is expected, and so where each getter reads: from the child's live
 * values or from the fields kept in this control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AutoTest
{	
	public partial class LocalVariableControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ComboBox LocalTypeCombo;
        private System.Windows.Forms.Label labelVarType;
		private System.ComponentModel.Container components = null;
		private string m_ProjectScriptLocation;

		//variable values
		private string m_localVarNameString = "";
		private string m_valueString = "";
		private bool m_useFile = false;
		private string m_fileName = "";

		/// <summary>
		/// Expected to be a LocalVariableVarControl when m_useFile is false and a
		/// LocalVariableFileControl when it is true. Otherwise the getters' casts throw
		/// InvalidCastException.
		/// </summary>
		private UserControl m_Control;
		private int m_splitterDistance;

		public LocalVariableControl(string projectScriptLocation, string localVariableName, string valueString, bool useFile, string fileName)
		{
			InitializeControl(projectScriptLocation, localVariableName, valueString, useFile, fileName);
		}

		private void InitializeComponent()
		{
			splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.labelVarType = new System.Windows.Forms.Label();
			this.LocalTypeCombo = new System.Windows.Forms.ComboBox();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer1.IsSplitterFixed = true;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Margin = new System.Windows.Forms.Padding(0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.LocalTypeCombo);
			this.splitContainer1.Panel1.Controls.Add(this.labelVarType);
			this.splitContainer1.Size = new System.Drawing.Size(510, 135);
			this.splitContainer1.SplitterWidth = 1;
			this.splitContainer1.TabIndex = 335;
			// 
			// LocalTypeCombo
			// 
			this.LocalTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.LocalTypeCombo.FormattingEnabled = true;
			this.LocalTypeCombo.Location = new System.Drawing.Point(5, 20);
			this.LocalTypeCombo.Name = "LocalTypeCombo";
			this.LocalTypeCombo.Size = new System.Drawing.Size(101, 21);
			this.LocalTypeCombo.TabIndex = 1;
			this.LocalTypeCombo.SelectedIndexChanged += new	System.EventHandler(this.LocalTypeCombo_SelectedIndexChanged);
			// 
			// labelVarType
			// 
			this.labelVarType.AutoSize = true;
			this.labelVarType.Location = new System.Drawing.Point(5, 5);
			this.labelVarType.Name = "labelVarType";
			this.labelVarType.Size = new System.Drawing.Size(101, 13);
			this.labelVarType.TabIndex = 317;
			this.labelVarType.Text = "Local Variable Type";
			// 
			// LocalVariableControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer1);
			this.Name = "LocalVariableControl";
			this.Size = new System.Drawing.Size(510, 135);
			this.Load += new System.EventHandler(this.LocalVariableControl_Load);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);

		}


		public string GetLocalVarNameString()
		{
			if(!m_useFile)
				return ((LocalVariableVarControl)m_Control).GetLocalVarNameString();

			return m_localVarNameString;
		}

		public string GetValueString()
		{
			if(!m_useFile)
				return ((LocalVariableVarControl)m_Control).GetValueString();

			return m_valueString;
		}

		/// <summary>
		/// Unlike the name and value getters, this reads the child only in file mode.
		/// </summary>
		public string GetFileNameString()
		{
			if(m_useFile)
				return ((LocalVariableFileControl)m_Control).GetFileNameString();

			return m_fileName;
		}

		public bool GetUseFile()
		{
			return m_useFile;
		}
		
		private void LocalVariableControl_Load(object sender, System.EventArgs e)
		{
			this.Dock = DockStyle.Fill;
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
