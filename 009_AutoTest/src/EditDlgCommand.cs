using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VWF.AT.Commands;

namespace AutoTest
{
    /// <summary>
    /// The step editor: the command, its control node, its message and whether it is enabled.
    /// It holds the control nodes' variable lists (one array per node) for the step editors'
    /// drop-downs.
    /// </summary>
    public class EditDlgCommand : System.Windows.Forms.Form
    {
        private string[][] m_InSwitches, m_OutSwitches, m_allTunables, m_allVars, m_XREFINSwitches, m_XREFOUTSwitches, m_Comms, m_CommsType;
        private int[] m_ControlType;

        private Label commandLabel;
        private ComboBox commandCombo;
        private Label nceNumberLabel;
        private ComboBox nceNumberCombo;
        private Label messageLabel;
        private Common.TextBoxAscii.TextBoxAscii messageTextBox;
        private CheckBox enabledCheckBox;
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
            List<string> names = new List<string>(VWF.AT.ScriptParser.CommandFactory.Keys);
            names.Sort(StringComparer.OrdinalIgnoreCase);
            commandCombo.Items.AddRange(names.ToArray());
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
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            this.commandLabel.AutoSize = true;
            this.commandLabel.Location = new System.Drawing.Point(12, 9);
            this.commandLabel.Text = "Command";
            this.commandCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.commandCombo.Location = new System.Drawing.Point(12, 25);
            this.commandCombo.Size = new System.Drawing.Size(200, 21);
            this.nceNumberLabel.AutoSize = true;
            this.nceNumberLabel.Location = new System.Drawing.Point(230, 9);
            this.nceNumberLabel.Text = "Control Node Number";
            this.nceNumberCombo.Location = new System.Drawing.Point(230, 25);
            this.nceNumberCombo.Size = new System.Drawing.Size(140, 21);
            this.messageLabel.AutoSize = true;
            this.messageLabel.Location = new System.Drawing.Point(12, 55);
            this.messageLabel.Text = "Message";
            this.messageTextBox.Location = new System.Drawing.Point(12, 71);
            this.messageTextBox.Size = new System.Drawing.Size(358, 20);
            this.enabledCheckBox.AutoSize = true;
            this.enabledCheckBox.Location = new System.Drawing.Point(12, 100);
            this.enabledCheckBox.Text = "Enabled";
            this.okButton.Location = new System.Drawing.Point(214, 125);
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.DialogResult = DialogResult.OK;
            this.cancelButton.Location = new System.Drawing.Point(295, 125);
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(382, 160);
            this.Controls.AddRange(new Control[] { this.commandLabel, this.commandCombo, this.nceNumberLabel, this.nceNumberCombo,
                this.messageLabel, this.messageTextBox, this.enabledCheckBox, this.okButton, this.cancelButton });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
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
            commandCombo.SelectedItem = (cmd != null) ? cmd.CmdName : "COMMENT";
            Module1.InitNceNumberCombo(nceNumberCombo, Module1.AvailableNceNumbers(), (cmd != null) ? cmd.ControlNumber : "1");
            messageTextBox.Text = (cmd != null) ? cmd.Message : string.Empty;
            enabledCheckBox.Checked = (cmd == null) || cmd.Enabled;
            commandCombo.Enabled = nceNumberCombo.Enabled = messageTextBox.Enabled = enabledCheckBox.Enabled = !viewOnly;
            this.Text = viewOnly ? "View Step" : "Edit Step";
            if (ShowDialog() != DialogResult.OK || viewOnly || commandCombo.SelectedItem == null)
            {
                return null;
            }
            string name = commandCombo.SelectedItem.ToString();
            BaseCommand result = (cmd != null && cmd.CmdName == name) ? (BaseCommand)cmd.Clone() : VWF.AT.ScriptParser.CommandFactory[name]();
            result.ControlNumber = nceNumberCombo.Text;
            result.Message = messageTextBox.Text;
            result.Enabled = enabledCheckBox.Checked;
            return result;
        }
    }
}
