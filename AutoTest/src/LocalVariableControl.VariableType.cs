using System;
using System.Windows.Forms;

namespace AutoTest
{
	public partial class LocalVariableControl
	{
		private void InitializeControl(string projectScriptLocation, string localVariableName, string valueString, bool useFile, string fileName)
		{
			InitializeComponent();
			m_ProjectScriptLocation = projectScriptLocation;
			m_localVarNameString = localVariableName;
			m_valueString = valueString;
			m_useFile = useFile;
			m_fileName = fileName;
			m_splitterDistance = splitContainer1.SplitterDistance;
			LocalTypeCombo.Items.AddRange(new object[] { "SINGLE", "FILE" });
			LocalTypeCombo.SelectedItem = useFile ? "FILE" : "SINGLE";
		}

		/// <summary>
		/// SINGLE edits one variable and its value, FILE names a file of variables; the panel
		/// shown is swapped, keeping what the old one held.
		/// </summary>
		private void LocalTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_Control != null)
			{
				if (m_useFile)
				{
					m_fileName = GetFileNameString();
				}
				else
				{
					m_localVarNameString = GetLocalVarNameString();
					m_valueString = GetValueString();
				}
				splitContainer1.Panel2.Controls.Remove(m_Control);
				m_Control.Dispose();
			}
			m_useFile = (LocalTypeCombo.Text == "FILE");
			if (m_useFile)
				m_Control = new LocalVariableFileControl(m_ProjectScriptLocation, m_fileName);
			else
				m_Control = new LocalVariableVarControl(m_localVarNameString, m_valueString);
			splitContainer1.Panel2.Controls.Add(m_Control);
			splitContainer1.SplitterDistance = m_splitterDistance;
			m_Control.Size = new System.Drawing.Size(this.Size.Width, m_Control.Size.Height);
		}
	}
}
