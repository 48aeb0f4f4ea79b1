/*
 * Edits a save-value step: a local variable name, a value-to-save choice, and a type-specific
 * child control held in m_Control. The NCE number and user prompt getters read through that child
 * only when m_Type matches its kind, caching the result in a field; for any other type they return
 * the string already stored.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AutoTest
{
    public partial class SaveValueControl : UserControl
    {
        /// <summary>
        /// GetNceNumberString checks for CONTROL_VAR and GetUserPromptString checks for USER_INPUT
        /// before casting m_Control.
        /// </summary>
        public enum SAVEVALUE_TYPE
        {
            MODEL_TIME,
            CONTROL_VAR,
            USER_INPUT,
        }

        public ControlVarSelector m_ValueSelector;
        public MathControl m_mathControl;
        string m_NceNumberString;
        string m_UserPromptString;


        public SaveValueControl(List<string> availableNCENumbers, ControlVarSelector valueSelector, string localVarName, string nceNumberString, string saveValueOperationString, MathControl mathControl, string userPromptString)
        {
            InitializeControl(availableNCENumbers, valueSelector, localVarName, nceNumberString, saveValueOperationString, mathControl, userPromptString);
        }

        List<string> m_AvailableNCENumbers;
        /// <summary>
        /// Its runtime class must match m_Type, because the getters cast it unchecked and a
        /// mismatch throws InvalidCastException.
        /// </summary>
        UserControl m_Control;
        SAVEVALUE_TYPE m_Type;

        int m_splitterDistance = 0;

        private void selectLocalVarButton_Click(object sender, EventArgs e)
        {
            Module1.SelectLocalVariable(this.localVarCombo);
        }

        public string GetNceNumberString()
        {
            // The control is a nice pointer to the value depending on the type
            if (m_Type == SAVEVALUE_TYPE.CONTROL_VAR)
            {
                // Refreshes the cached string so a later call with another type still returns this
                // last value.
                m_NceNumberString = ((SaveValueControlVarControl)m_Control).GetNceNumberString();
            }

            return m_NceNumberString;
        }

        public string GetLocalVarNameString()
        {
            // Text rather than SelectedItem, since this combo is editable and a typed name not in
            // the list is returned as well.
            return this.localVarCombo.Text;
        }

        public string GetSaveValueOperationString()
        {
            // The combo is a DropDownList, so this is a listed item or empty when nothing is
            // selected.
            return this.valToSaveCombo.Text;
        }

        public string GetUserPromptString()
        {
            // The control is a nice pointer to the value depending on the type
            if (m_Type == SAVEVALUE_TYPE.USER_INPUT)
            {
                m_UserPromptString = ((SaveValueUserInputControl)m_Control).GetUserPromptString();
            }

            return m_UserPromptString;
        }

        private void SaveValueControl_Load(object sender, EventArgs e)
        {
            // Replaces the designer's fixed 510x460 size with the parent's area.
            this.Dock = DockStyle.Fill;
        }
    }
}
