using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AutoTest
{
	public partial class LogControl
	{
		private void InitializeControl(List<string> availableNCENumbers, ControlVarSelector valueSelector,
			string nceNumberString, string logOperationString,
			string varNameString, string varNameTypeString, string messageString)
		{
			InitializeComponent();
			m_AvailableNCENumbers = availableNCENumbers;
			m_ValueSelector = valueSelector;
			m_NceNumberString = nceNumberString;
			m_VarNameString = varNameString;
			m_VarNameTypeString = varNameTypeString;
			m_MessageString = messageString;
			m_splitterDistance = splitContainer1.SplitterDistance;
			logOpCombo.Items.AddRange(new object[] { LOGVAR_TYPE.VAR.ToString(), LOGVAR_TYPE.MSG.ToString() });
			// An unknown or empty operation shows a message, the default of a new LOG step.
			logOpCombo.SelectedItem = (logOperationString == LOGVAR_TYPE.VAR.ToString()) ? LOGVAR_TYPE.VAR.ToString() : LOGVAR_TYPE.MSG.ToString();
		}

		/// <summary>
		/// Swaps the nested control for the chosen operation, keeping what the old one held.
		/// </summary>
		private void logOpCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_Control != null)
			{
				if (m_Type == LOGVAR_TYPE.VAR)
				{
					m_NceNumberString = GetNceNumberString();
					m_VarNameString = GetVarNameString();
					m_VarNameTypeString = GetVarNameTypeString();
				}
				else
				{
					m_MessageString = GetMessageString();
				}
				splitContainer1.Panel2.Controls.Remove(m_Control);
				m_Control.Dispose();
			}
			m_Type = (logOpCombo.Text == LOGVAR_TYPE.VAR.ToString()) ? LOGVAR_TYPE.VAR : LOGVAR_TYPE.MSG;
			if (m_Type == LOGVAR_TYPE.VAR)
			{
				m_Control = new LogVarControl(m_AvailableNCENumbers, m_ValueSelector, m_NceNumberString, m_VarNameString, m_VarNameTypeString);
			}
			else
			{
				m_Control = new LogMessageControl(m_MessageString);
			}
			splitContainer1.Panel2.Controls.Add(m_Control);
			splitContainer1.SplitterDistance = m_splitterDistance;
			m_Control.Size = new System.Drawing.Size(this.Size.Width, m_Control.Size.Height);
		}
	}
}
