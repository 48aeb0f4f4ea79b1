using System;
using System.Collections.Generic;

namespace AutoTest
{
    public partial class ClearSwControl
    {
        private void InitializeControl(List<string> availableNCENumbers, ControlVarSelector valueSelector, string nceNumberString, string clearOpString, string varNameString, string varNameTypeString)
        {
            InitializeComponent();
            m_ValueSelector = valueSelector;
            m_varName = varNameString;
            Module1.InitNceNumberCombo(nceNumberCombo, availableNCENumbers, nceNumberString);
            varNameTextBox.Text = varNameString;
            varNameTypeLabel.Text = varNameTypeString;
            clearOpCombo.Items.AddRange(new object[] { "VAR", "ALL" });
            // A new CLEAR_SW step clears one switch.
            clearOpCombo.SelectedItem = (clearOpString == "ALL") ? "ALL" : "VAR";
        }

        /// <summary>
        /// ALL clears every switch of the node, so no switch is named.
        /// </summary>
        private void clearOpCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool oneSwitch = (clearOpCombo.Text == "VAR");
            varNameTextBox.Enabled = oneSwitch;
            selectVarNameButton.Enabled = oneSwitch;
            varNameTypeLabel.Enabled = oneSwitch;
        }
    }
}
