using System;
using System.Collections.Generic;

namespace AutoTest
{
    public partial class SaveValueControl
    {
        private static readonly string[] s_valueToSaveNames = { "MODEL TIME", "CONTROL VARIABLE", "USER INPUT" };

        private void InitializeControl(List<string> availableNCENumbers, ControlVarSelector valueSelector, string localVarName, string nceNumberString, string saveValueOperationString, MathControl mathControl, string userPromptString)
        {
            InitializeComponent();
            m_AvailableNCENumbers = availableNCENumbers;
            m_ValueSelector = valueSelector;
            m_NceNumberString = nceNumberString;
            m_mathControl = mathControl;
            m_UserPromptString = userPromptString;
            m_splitterDistance = splitContainer1.SplitterDistance;
            Module1.InitLocalVarCombo(localVarCombo, localVarName);
            valToSaveCombo.Items.AddRange(s_valueToSaveNames);
            // A new SAVE_VALUE step saves the model time.
            valToSaveCombo.SelectedItem = valToSaveCombo.Items.Contains(saveValueOperationString) ? saveValueOperationString : s_valueToSaveNames[0];
        }

        /// <summary>
        /// Shows the panel for what is saved: nothing to set for model time, the control
        /// variable's node and expression, or the prompt put to the user.
        /// </summary>
        private void valToSaveCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_Control != null)
            {
                GetNceNumberString();
                GetUserPromptString();
                splitContainer1.Panel2.Controls.Remove(m_Control);
                if (m_Type == SAVEVALUE_TYPE.CONTROL_VAR)
                {
                    // The math control belongs to the caller; only the panel hosting it goes.
                    m_Control.Controls.Clear();
                }
                m_Control.Dispose();
            }
            m_Type = (SAVEVALUE_TYPE)Math.Max(0, valToSaveCombo.SelectedIndex);
            switch (m_Type)
            {
                case SAVEVALUE_TYPE.CONTROL_VAR:
                    m_Control = new SaveValueControlVarControl(m_AvailableNCENumbers, m_ValueSelector, m_NceNumberString, m_mathControl);
                    break;
                case SAVEVALUE_TYPE.USER_INPUT:
                    m_Control = new SaveValueUserInputControl(m_UserPromptString);
                    break;
                default:
                    m_Control = new SaveValueModelTimeControl();
                    break;
            }
            splitContainer1.Panel2.Controls.Add(m_Control);
            if (m_splitterDistance > 0)
            {
                splitContainer1.SplitterDistance = m_splitterDistance;
            }
            m_Control.Size = new System.Drawing.Size(this.Size.Width, m_Control.Size.Height);
        }
    }
}
