using System.Collections;
using System.Collections.Generic;

namespace AutoTest
{
	public partial class NetsimCommsControl
	{
		public NetsimCommsControl(List<string> availableNCENumbers, IList[] comms, string nceNumberString,
			string commsChannelString, string startStopString)
		{
			InitializeComponent();
			m_Comms = comms;
			m_CommsChannelString = commsChannelString;
			startStopCombo.Items.AddRange(new object[] { "START", "STOP" });
			startStopCombo.SelectedItem = (startStopString == "STOP") ? "STOP" : "START";
			// This raises nceNumberCombo_SelectedIndexChanged, which fills the channel list.
			Module1.InitNceNumberCombo(nceNumberCombo, availableNCENumbers, nceNumberString);
			UpdateCommsCombo();
		}

		/// <summary>
		/// Lists the communications channels of the chosen node (node n is entry n-1 of m_Comms)
		/// and shows the channel given at construction.
		/// </summary>
		private void UpdateCommsCombo()
		{
			if (m_Comms == null || m_Comms.Length == 0)
			{
				return;
			}
			commsChanNameCombo.Items.Clear();
			foreach (object name in m_Comms[Module1.NodeIndex(nceNumberCombo.Text, m_Comms.Length)])
			{
				commsChanNameCombo.Items.Add(name);
			}
			commsChanNameCombo.Text = m_CommsChannelString;
		}
	}
}
