/*
 * Editor panel for a toggle step: a control node number, a variable chosen by name and type, a
 * duration in seconds, and an embedded math control titled "Value" placed below the designed
 * controls. The node number drives the rest. Each change in the combo is pushed into the math
 * control and rebuilds the variable box's autocomplete list from the shared value selector.
 * Variable selection, name-change handling and the context-menu jump are handed to Module1, and
 * the caller reads the entered settings back as raw strings through the Get methods.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using Common.TextBoxAscii;
using System.Runtime.ExceptionServices;

namespace AutoTest
{
   public partial class ToggleControl : UserControl
    {
        /// <summary>
        /// Serves both the Select button and the autocomplete suggestions for the current node
        /// number.
        /// </summary>
        public ControlVarSelector m_ValueSelector;
        public MathControl m_mathControl;

        public ToggleControl(
            List<string> availableNCENumbers,
            ControlVarSelector valueSelector,
            string nceNumberString,
            string varNameString,
            string varNameTypeString,
            MathControl mathControl,
            string durationString)
        {
            try
            {
                //
                // Required for Windows Form Designer support
                //
                InitializeControl(
                                 availableNCENumbers,
                                 valueSelector,
                                 nceNumberString,
                                 varNameString,
                                 varNameTypeString,
                                 mathControl,
                                 durationString);

            }
            catch
            {
                // A failed initialization disposes the partly built control, and the bare throw
                // rethrows the original exception with its stack trace intact.
                base.Dispose(true);
                throw;
            }
        }

        private void InitializeControl(
            List<string> availableNCENumbers,
            ControlVarSelector valueSelector,
            string nceNumberString,
            string varNameString,
            string varNameTypeString,
            MathControl mathControl,
            string durationString)
        {
            // This is set before any size change below. The Resize handler uses this field without
            // a null check, and the Size assignments raise Resize once the handler is wired.
            m_mathControl = mathControl;
            InitializeComponent();

            m_mathControl.SetTitle("Value");
            this.Controls.Add(m_mathControl);

            // The math control sits directly under the designed controls. With the designed height
            // of 130 and a math control 100 tall, it is placed at y=130 and the panel grows to
            // 230.
            m_mathControl.Location = new Point(0, this.Size.Height);
            int height = this.Size.Height + m_mathControl.Size.Height;

            // Raising the minimum height keeps a parent from shrinking the panel over the math
            // control; the minimum width is left as it was.
            this.MinimumSize = new Size(this.MinimumSize.Width, height);
            this.Size = new Size(this.Size.Width, height);

            // statement
            Module1.InitNceNumberCombo(this.nceNumberCombo, availableNCENumbers, nceNumberString);
            // While this field is still null, the combo's change handler skips the autocomplete
            // refresh, so the list is built explicitly at the end of this method.
            m_ValueSelector = valueSelector;

            // variable
            this.varNameTextBox.Text = varNameString;
            // The type label is assigned after the name text, so any change the text-changed
            // handler made to the label is replaced by the passed-in type.
            varNameTypeLabel.Text = varNameTypeString;
            this.durationTextBox.Text = durationString;
            this.varNameTextBox.AutoCompleteCustomSource =
                m_ValueSelector.UpdateAutoCompleteString(this.nceNumberCombo.Text, AutoComplete.BITS);
        }

        public string GetNceNumberString()
        {
            return this.nceNumberCombo.Text;
        }

        public string GetVarNameString()
        {
            return this.varNameTextBox.Text;
        }

        public string GetVarNameTypeString()
        {
            return this.varNameTypeLabel.Text;
        }

        public string GetDurationString()
        {
            return this.durationTextBox.Text;
        }

        /// <summary>
        /// The selector is limited by its flags to source values only, for the node number shown in
        /// the combo when clicked.
        /// </summary>
        private void selectVarNameButton_Click(object sender, EventArgs e)
        {

            string nce = this.nceNumberCombo.Text;

            Module1.SelectValueFromSelector(
                m_ValueSelector,
                varNameTextBox,
                varNameTypeLabel,
                showSourceValues: true,
                showDestValues: false,
                showDestVectors: false,
                showConversions: false,
                nceNumber: nce);
        }

        private void ToggleControl_Load(object sender, EventArgs e)
        {
            this.Dock = DockStyle.Fill;
        }

        private void ToggleControl_Resize(object sender, EventArgs e)
        {
            var theMathControl = m_mathControl;
            // Keeps the math control as wide as the panel; its height stays fixed.
            theMathControl.Size = new Size(this.Size.Width, theMathControl.Size.Height);
        }

        /// <summary>
        /// This handler is wired to both TextChanged and SelectedIndexChanged, so typed and picked
        /// node numbers both propagate. The null checks cover events that fire before construction
        /// has set the fields.
        /// </summary>
        private void nceNumberCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            var theMathControl = m_mathControl;
            if (theMathControl != null)
            {
                theMathControl.SetNceNumberString(this.nceNumberCombo.Text);
            }

            var theValueSelector = m_ValueSelector;
            if (theValueSelector != null)
            {
                this.varNameTextBox.AutoCompleteCustomSource =
                    theValueSelector.UpdateAutoCompleteString(this.nceNumberCombo.Text, AutoComplete.BITS);
            }
        }

        private void varNameTextBox_TextChanged(object sender, EventArgs e)
        {
            Module1.VarNameTextBox_TextChanged(sender, this.varNameTypeLabel, this.nceNumberCombo);
        }

        /// <summary>
        /// The context-menu item on the variable box hands its click to Module1.
        /// </summary>
        private void gAPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Module1.GAPToolStripMenuItem_Click(sender);
        }
    }
}
