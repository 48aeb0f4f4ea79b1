/*
 * Edits a set-variable step: a node number combo, an override type, a variable name with its type
 * label, and a MathControl for the value placed below the designer layout. The node number drives
 * the rest: each text or selection change pushes it to the MathControl and rebuilds the name box's
 * autocomplete list from the ControlVarSelector. The select button and name-change handler also
 * pass it to Module1. The getters return the controls' current text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace AutoTest
{
    public partial class SetVarControl : UserControl
    {
        public ControlVarSelector m_ValueSelector;
        public MathControl m_mathControl;

        public SetVarControl(List<string> availableNCENumbers, ControlVarSelector valueSelector, string nceNumberString, string overrideTypeString, string varNameString, string varNameTypeString, MathControl mathControl)
        {
            InitializeControl(availableNCENumbers, valueSelector, nceNumberString, overrideTypeString, varNameString, varNameTypeString, mathControl);
        }

        private void InitializeControl(List<string> availableNCENumbers, ControlVarSelector valueSelector, string nceNumberString, string overrideTypeString, string varNameString, string varNameTypeString, MathControl mathControl)
        {
            this.m_mathControl = mathControl;

            // The designer sets Size to 510x90, which the next lines use to place the math control
            // underneath.
            InitializeComponent();

            this.m_mathControl.SetTitle("Value");

            this.Controls.Add(this.m_mathControl);
            // Starts at the current bottom edge, so with height 90 the math control sits at y=90.
            m_mathControl.Location = new Point(0, this.Size.Height);

            // For example, 90 plus a math height of 200 gives 290. MinimumSize is raised too, so
            // fill docking cannot shrink it below that.
            int newHeight = Size.Height + m_mathControl.Size.Height;
            MinimumSize = new Size(MinimumSize.Width, newHeight);
            Size = new Size(Size.Width, newHeight);

            // If filling this combo fires its change handler, m_ValueSelector is still null there,
            // so only the math control receives the number.
            Module1.InitNceNumberCombo(nceNumberCombo, availableNCENumbers, nceNumberString);
            Module1.InitOvrdTypeCombo(ovrdTypeCombo, overrideTypeString);

            m_ValueSelector = valueSelector;
            varNameTextBox.Text = varNameString;
            varNameTypeLabel.Text = varNameTypeString;

            // Set up the autocomplete.
            varNameTextBox.AutoCompleteCustomSource = m_ValueSelector.UpdateAutoCompleteString(nceNumberCombo.Text, AutoComplete.StructVar);
        }

        public string GetNceNumberString()
        {
            return this.nceNumberCombo.Text;
        }

        public string GetOverrideTypeString()
        {
            return this.ovrdTypeCombo.Text;
        }

        public string GetVarNameString()
        {
            return this.varNameTextBox.Text;
        }

        public string GetVarNameTypeString()
        {
            return this.varNameTypeLabel.Text;
        }

        private void selectVarNameButton_Click(object sender, EventArgs e)
        {
            string nceNumberString = this.nceNumberCombo.Text;
            // Reads the node number at click time so the selection uses the node currently shown.
            Module1.SelectValueFromSelector(m_ValueSelector, varNameTextBox, varNameTypeLabel, true, false, false, true, nceNumberString);
        }

        private void SetVarControl_Load(object sender, EventArgs e)
        {
            this.Dock = DockStyle.Fill;
        }

        private void varNameTextBox_TextChanged(object sender, EventArgs e)
        {
            Module1.VarNameTextBox_TextChanged(sender, varNameTypeLabel, nceNumberCombo);
        }

        private void SetVarControl_Resize(object sender, EventArgs e)
        {
            // Only the width follows this control; the math control keeps its own height.
            if (m_mathControl != null)
                m_mathControl.Size = new Size(Size.Width, m_mathControl.Size.Height);
        }

        /// <summary>
        /// Wired to both TextChanged and SelectedIndexChanged, so typing a number refreshes as well
        /// as picking one.
        /// </summary>
        private void nceNumberCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_mathControl != null)
                m_mathControl.SetNceNumberString(nceNumberCombo.Text);
            if (m_ValueSelector != null)
                varNameTextBox.AutoCompleteCustomSource = m_ValueSelector.UpdateAutoCompleteString(nceNumberCombo.Text, AutoComplete.StructVar);
        }

        private void gAPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Handles the name box's context menu item, passing the menu item as sender.
            Module1.GAPToolStripMenuItem_Click(sender);
        }
    }
}
