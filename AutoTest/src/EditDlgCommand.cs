using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VWF.AT.Commands;

namespace AutoTest
{
    /// <summary>
    /// The step editor: the command, its control node, its message and whether it is enabled,
    /// and below them the editor of the chosen command's own fields (SetVarControl for SETVAR,
    /// RunCommandControl for RUN, ...). It holds the control nodes' variable lists (one array per
    /// node) the editors choose from.
    /// </summary>
    public partial class EditDlgCommand : System.Windows.Forms.Form
    {
        private string[][] m_InSwitches, m_OutSwitches, m_allTunables, m_allVars, m_XREFINSwitches, m_XREFOUTSwitches, m_Comms, m_CommsType;
        private int[] m_ControlType;
        private ControlVarSelector m_ValueSelector;

        // The step edited (null for a new one), the editor of the chosen command's fields (none
        // for a command without fields of its own) and the expression editor it shows, if any.
        private BaseCommand m_cmd;
        private Control m_commandControl;
        private MathControl m_mathControl;
        private bool m_viewOnly;

        private Label commandLabel;
        private ComboBox commandCombo;
        private Label nceNumberLabel;
        private ComboBox nceNumberCombo;
        private Label messageLabel;
        private Common.TextBoxAscii.TextBoxAscii messageTextBox;
        private CheckBox enabledCheckBox;
        private Panel commandPanel;
        private Button okButton;
        private Button cancelButton;

        public EditDlgCommand(string[][] inSwitches, string[][] outSwitches, string[][] allTunables, string[][] allVars,
            string[][] xrefInSwitches, string[][] xrefOutSwitches, string[][] comms, string[][] commsType, int[] controlType)
        {
            m_InSwitches = inSwitches;
            m_OutSwitches = outSwitches;
            m_allTunables = allTunables;
            m_allVars = allVars;
            m_XREFINSwitches = xrefInSwitches;
            m_XREFOUTSwitches = xrefOutSwitches;
            m_Comms = comms;
            m_CommsType = commsType;
            m_ControlType = controlType;
            InitializeComponent();
            m_ValueSelector = new ControlVarSelector(allVars, allTunables, inSwitches, outSwitches, xrefInSwitches, xrefOutSwitches, controlType);
            List<string> names = new List<string>(VWF.AT.ScriptParser.CommandFactory.Keys);
            names.Sort(StringComparer.OrdinalIgnoreCase);
            commandCombo.Items.AddRange(names.ToArray());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RemoveCommandControl();
                m_ValueSelector.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.commandLabel = new Label();
            this.commandCombo = new ComboBox();
            this.nceNumberLabel = new Label();
            this.nceNumberCombo = new ComboBox();
            this.messageLabel = new Label();
            this.messageTextBox = new Common.TextBoxAscii.TextBoxAscii();
            this.enabledCheckBox = new CheckBox();
            this.commandPanel = new Panel();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            this.commandLabel.AutoSize = true;
            this.commandLabel.Location = new System.Drawing.Point(12, 9);
            this.commandLabel.Text = "Command";
            this.commandCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.commandCombo.Location = new System.Drawing.Point(12, 25);
            this.commandCombo.Name = "commandCombo";
            this.commandCombo.Size = new System.Drawing.Size(200, 21);
            this.commandCombo.SelectedIndexChanged += new EventHandler(this.commandCombo_SelectedIndexChanged);
            this.nceNumberLabel.AutoSize = true;
            this.nceNumberLabel.Location = new System.Drawing.Point(230, 9);
            this.nceNumberLabel.Text = "Control Node Number";
            this.nceNumberCombo.Location = new System.Drawing.Point(230, 25);
            this.nceNumberCombo.Size = new System.Drawing.Size(140, 21);
            this.enabledCheckBox.AutoSize = true;
            this.enabledCheckBox.Location = new System.Drawing.Point(390, 27);
            this.enabledCheckBox.Text = "Enabled";
            this.messageLabel.AutoSize = true;
            this.messageLabel.Location = new System.Drawing.Point(12, 55);
            this.messageLabel.Text = "Message";
            this.messageTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.messageTextBox.Location = new System.Drawing.Point(12, 71);
            this.messageTextBox.Size = new System.Drawing.Size(600, 20);
            this.commandPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.commandPanel.Location = new System.Drawing.Point(12, 100);
            this.commandPanel.Name = "commandPanel";
            this.commandPanel.Size = new System.Drawing.Size(600, 530);
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.Location = new System.Drawing.Point(456, 640);
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.DialogResult = DialogResult.OK;
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.Location = new System.Drawing.Point(537, 640);
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(624, 675);
            this.MinimumSize = new System.Drawing.Size(640, 500);
            this.Controls.AddRange(new Control[] { this.commandLabel, this.commandCombo, this.nceNumberLabel, this.nceNumberCombo,
                this.enabledCheckBox, this.messageLabel, this.messageTextBox, this.commandPanel, this.okButton, this.cancelButton });
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditDlgCommand";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Edit Step";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Shows cmd (a new COMMENT step when null) for editing; returns the edited step, or null
        /// when cancelled or viewOnly.
        /// </summary>
        public BaseCommand EditCommand(BaseCommand cmd, bool viewOnly)
        {
            m_cmd = cmd;
            m_viewOnly = viewOnly;
            // Cleared first, so that choosing the same command again still shows this step.
            commandCombo.SelectedIndex = -1;
            Module1.InitNceNumberCombo(nceNumberCombo, Module1.AvailableNceNumbers(), (cmd != null) ? cmd.ControlNumber : "1");
            commandCombo.SelectedItem = (cmd != null) ? cmd.CmdName : "COMMENT";
            messageTextBox.Text = (cmd != null) ? cmd.Message : string.Empty;
            enabledCheckBox.Checked = (cmd == null) || cmd.Enabled;
            commandCombo.Enabled = enabledCheckBox.Enabled = commandPanel.Enabled = !viewOnly;
            this.Text = viewOnly ? "View Step" : "Edit Step";
            BaseCommand result = null;
            if (ShowDialog() == DialogResult.OK && !viewOnly && commandCombo.SelectedItem != null)
            {
                result = MakeCommand(commandCombo.SelectedItem.ToString());
                // Only a command that has a control node and no editor choosing it takes the one
                // chosen here.
                if (!String.IsNullOrEmpty(result.ControlNumber) && m_commandControl == null)
                {
                    result.ControlNumber = nceNumberCombo.Text;
                }
                if (!CarriesMessage(result.CmdName))
                {
                    result.Message = messageTextBox.Text;
                }
                result.Enabled = enabledCheckBox.Checked;
            }
            RemoveCommandControl();
            m_cmd = null;
            return result;
        }

        /// <summary>
        /// Commands whose editor holds the message (the comment, title, log or box text).
        /// </summary>
        private static bool CarriesMessage(string name)
        {
            return Array.IndexOf(new string[] { "COMMENT", "TITLE", "LOG", "MSGBOX" }, name) >= 0;
        }

        /// <summary>
        /// Hosts the editor of the chosen command, filled from the step when it is of that
        /// command, else from a new step of it.
        /// </summary>
        private void commandCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            RemoveCommandControl();
            if (commandCombo.SelectedItem == null)
            {
                return;
            }
            string name = commandCombo.SelectedItem.ToString();
            BaseCommand cmd = (m_cmd != null && String.Compare(m_cmd.CmdName, name, StringComparison.OrdinalIgnoreCase) == 0) ?
                m_cmd : VWF.AT.ScriptParser.CommandFactory[name]();
            m_commandControl = MakeControl(name, cmd);
            if (m_commandControl != null)
            {
                m_commandControl.Dock = DockStyle.Fill;
                commandPanel.Controls.Add(m_commandControl);
            }
            nceNumberCombo.Enabled = !m_viewOnly && m_commandControl == null && !String.IsNullOrEmpty(cmd.ControlNumber);
            messageTextBox.Enabled = !m_viewOnly && !CarriesMessage(cmd.CmdName);
            if (CarriesMessage(cmd.CmdName))
            {
                messageTextBox.Text = cmd.Message;
            }
        }

        private void RemoveCommandControl()
        {
            if (m_commandControl != null)
            {
                commandPanel.Controls.Remove(m_commandControl);
                m_commandControl.Dispose();
                m_commandControl = null;
            }
            if (m_mathControl != null)
            {
                m_mathControl.Dispose();
                m_mathControl = null;
            }
        }

        /// <summary>
        /// A new expression editor showing cmd's expression.
        /// </summary>
        private MathControl NewMathControl(BaseCommand cmd)
        {
            m_mathControl = new MathControl(m_ValueSelector);
            m_mathControl.SetMathData(cmd.UseCalculation, cmd.CalculationString, cmd.ValueArray, cmd.ValueTypeArray, cmd.ControlNumber);
            return m_mathControl;
        }
    }
}
