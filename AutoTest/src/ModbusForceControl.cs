/*
 * A user control that gathers the settings for forcing a Modbus value: a control node number, a
 * Modbus name, a read/write type, a repeat number and an exit-force flag, with a hosted
 * MathControl underneath for the value itself. The constructor runs InitializeControl, which
 * builds the designer layout, stacks the MathControl below it and fills the combos from the
 * caller's values. After that, changing the name or the checkbox reruns UpdateEnables.
 * UpdateEnables switches inputs on or off and refills the type list from m_CommsType. Callers read
 * the results back through the Get methods.
 */
using Common.TextBoxAscii;
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace AutoTest
{
    public partial class ModbusForceControl : UserControl
    {
        private ComboBox nceNumberCombo;
        private Label label3;
        private Label labelOvrdType;
        private CheckBox exitForceCheckBox;
        private Label label1;
        private ComboBox typeComboBox;
        private ComboBox modbusNameCombo;
        private TextBoxAscii repeatNumberTextBox;
        private Label label2;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Both arrays are indexed by node number, and each holds one list. UpdateEnables reads
        /// m_CommsType[m_nceNumber][index] for the selected name.
        /// </summary>
        private IList[] m_Comms;
        private IList[] m_CommsType;
        private string m_CommsString;
        private string m_CommsTypeString;
        public MathControl m_mathControl;
        private int m_nceNumber;

        public ModbusForceControl(
            List<string> availableNCENumbers,
            string nceNumberString,
            MathControl mathControl,
            IList[] comms,
            IList[] commsType,
            string modbusName,
            string functionType,
            string channelNumber,
            bool exitForce)
        {
            // If InitializeControl throws, the finally block disposes the partly built control
            // before the exception leaves the constructor.
            bool initialized = false;
            try
            {
                this.InitializeControl(
                    availableNCENumbers,
                    nceNumberString,
                    mathControl,
                    comms,
                    commsType,
                    modbusName,
                    functionType,
                    channelNumber,
                    exitForce);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                    base.Dispose(true);
            }
        }

        private void InitializeControl(
            List<string> availableNCENumbers,
            string nceNumberString,
            MathControl mathControl,
            IList[] comms,
            IList[] commsType,
            string modbusName,
            string functionType,
            string channelNumber,
            bool exitForce)
        {
            // This is set before InitializeComponent because the Resize and node-combo handlers
            // wired there read m_mathControl.
            m_mathControl = mathControl;

            InitializeComponent();

            m_mathControl.SetTitle("Set to this value");
            this.Controls.Add(m_mathControl);
            // The MathControl is placed just below the designer layout, which is 120 high. With a
            // MathControl 200 high, it sits at y=120 and this control becomes 510x320 with a
            // minimum height of 320.
            m_mathControl.Location = new Point(0, this.Size.Height);
            this.MinimumSize = new Size(this.MinimumSize.Width, this.Size.Height + m_mathControl.Size.Height);
            this.Size = new Size(this.Size.Width, this.Size.Height + m_mathControl.Size.Height);

            // Any text change this makes reaches nceNumberCombo_SelectedIndexChanged while m_Comms
            // is still null, so the comms refresh is skipped there. It runs explicitly once the
            // fields below are stored.
            AutoTest.Module1.InitNceNumberCombo(nceNumberCombo, availableNCENumbers, nceNumberString);

            this.m_Comms = comms;
            this.m_CommsType = commsType;
            this.m_CommsString = modbusName;
            this.m_CommsTypeString = functionType;
            this.UpdateCommsCombo();

            // The list starts with all four types. UpdateEnables may replace it with just the read
            // pair or the write pair. Because the box is a DropDownList, setting Text only selects
            // a matching item.
            typeComboBox.Items.Add("AR");
            typeComboBox.Items.Add("AW");
            typeComboBox.Items.Add("BR");
            typeComboBox.Items.Add("BW");
            typeComboBox.Text = this.m_CommsTypeString;

            this.repeatNumberTextBox.Text = channelNumber;

            this.exitForceCheckBox.Checked = exitForce;
            // This runs last because it depends on the name combo and the checkbox already holding
            // their initial values.
            this.UpdateEnables();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.nceNumberCombo = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.labelOvrdType = new System.Windows.Forms.Label();
            this.exitForceCheckBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.typeComboBox = new System.Windows.Forms.ComboBox();
            this.modbusNameCombo = new System.Windows.Forms.ComboBox();
            this.repeatNumberTextBox = new Common.TextBoxAscii.TextBoxAscii();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // nceNumberCombo
            // 
            this.nceNumberCombo.FormattingEnabled = true;
            this.nceNumberCombo.Location = new System.Drawing.Point(5, 20);
            this.nceNumberCombo.Name = "nceNumberCombo";
            this.nceNumberCombo.Size = new System.Drawing.Size(140, 21);
            this.nceNumberCombo.TabIndex = 314;
            this.nceNumberCombo.TextChanged += new System.EventHandler(this.nceNumberCombo_SelectedIndexChanged);
            this.nceNumberCombo.SelectedIndexChanged += new System.EventHandler(this.nceNumberCombo_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 5);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(69, 13);
            this.label3.TabIndex = 315;
            this.label3.Text = "Control Node Number";
            // 
            // labelOvrdType
            // 
            this.labelOvrdType.AutoSize = true;
            this.labelOvrdType.Location = new System.Drawing.Point(5, 45);
            this.labelOvrdType.Name = "labelOvrdType";
            this.labelOvrdType.Size = new System.Drawing.Size(77, 13);
            this.labelOvrdType.TabIndex = 317;
            this.labelOvrdType.Text = "ModBus Name";
            // 
            // exitForceCheckBox
            // 
            this.exitForceCheckBox.AutoSize = true;
            this.exitForceCheckBox.Location = new System.Drawing.Point(8, 90);
            this.exitForceCheckBox.Name = "exitForceCheckBox";
            this.exitForceCheckBox.Size = new System.Drawing.Size(103, 17);
            this.exitForceCheckBox.TabIndex = 318;
            this.exitForceCheckBox.Text = "Exit Force Mode";
            this.exitForceCheckBox.UseVisualStyleBackColor = true;
            this.exitForceCheckBox.CheckedChanged += new System.EventHandler(this.exitForceCheckBox_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(241, 45);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(31, 13);
            this.label1.TabIndex = 324;
            this.label1.Text = "Type";
            // 
            // typeComboBox
            // 
            this.typeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.typeComboBox.FormattingEnabled = true;
            this.typeComboBox.Location = new System.Drawing.Point(244, 60);
            this.typeComboBox.Name = "typeComboBox";
            this.typeComboBox.Size = new System.Drawing.Size(113, 21);
            this.typeComboBox.TabIndex = 323;
            // 
            // modbusNameCombo
            // 
            this.modbusNameCombo.FormattingEnabled = true;
            this.modbusNameCombo.Location = new System.Drawing.Point(5, 60);
            this.modbusNameCombo.Name = "modbusNameCombo";
            this.modbusNameCombo.Size = new System.Drawing.Size(204, 21);
            this.modbusNameCombo.TabIndex = 325;
            this.modbusNameCombo.SelectedIndexChanged += new System.EventHandler(this.modbusNameCombo_SelectedIndexChanged);
            // 
            // repeatNumberTextBox
            // 
            this.repeatNumberTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.repeatNumberTextBox.Location = new System.Drawing.Point(384, 61);
            this.repeatNumberTextBox.Name = "repeatNumberTextBox";
            this.repeatNumberTextBox.Size = new System.Drawing.Size(105, 20);
            this.repeatNumberTextBox.TabIndex = 328;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(381, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(82, 13);
            this.label2.TabIndex = 329;
            this.label2.Text = "Repeat Number";
            // 
            // ModbusForceControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.repeatNumberTextBox);
            this.Controls.Add(this.modbusNameCombo);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.typeComboBox);
            this.Controls.Add(this.exitForceCheckBox);
            this.Controls.Add(this.labelOvrdType);
            this.Controls.Add(this.nceNumberCombo);
            this.Controls.Add(this.label3);
            this.Name = "ModbusForceControl";
            this.Size = new System.Drawing.Size(510, 120);
            this.Load += new System.EventHandler(this.ModbusForceControl_Load);
            this.Resize += new System.EventHandler(this.ModbusForceControl_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// These getters return the raw control values with no checking.
        /// </summary>
        public string GetNceNumberString()
        {
            return this.nceNumberCombo.Text;
        }

        public string GetCommsName()
        {
            return this.modbusNameCombo.Text;
        }

        public string GetCommsTypeString()
        {
            return this.typeComboBox.Text;
        }

        public string GetChannelNumber()
        {
            return this.repeatNumberTextBox.Text;
        }

        public bool GetExitForce()
        {
            return this.exitForceCheckBox.Checked;
        }

        private void ModbusForceControl_Load(object sender, EventArgs e)
        {
            // Filling the parent triggers Resize, which stretches the MathControl to the new
            // width.
            this.Dock = DockStyle.Fill;
        }

        private void ModbusForceControl_Resize(object sender, EventArgs e)
        {
            this.m_mathControl.Size = new Size(this.Size.Width, this.m_mathControl.Size.Height);
        }

        private void nceNumberCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This handler is wired to both TextChanged and SelectedIndexChanged, so a typed node
            // number is forwarded as well as a picked one.
            if (this.m_mathControl != null)
            {
                this.m_mathControl.SetNceNumberString(this.nceNumberCombo.Text);
            }

            if (this.m_Comms != null)
                this.UpdateCommsCombo();
        }

        private void UpdateEnables()
        {
            // Everything is re-enabled first, so each branch below only has to disable things.
            this.modbusNameCombo.Enabled = true;
            this.typeComboBox.Enabled = true;
            this.repeatNumberTextBox.Enabled = true;
            this.m_mathControl.Enabled = true;

            if (this.modbusNameCombo.Text == "ALL_COMMS_STR")
            {
                this.modbusNameCombo.Enabled = false;
                this.typeComboBox.Enabled = false;
                this.repeatNumberTextBox.Enabled = false;
                this.m_mathControl.Enabled = false;
                // If this changes the checkbox, CheckedChanged reruns UpdateEnables. The name is
                // unchanged, so the second pass takes this same branch and stops.
                this.exitForceCheckBox.Checked = true;
            }
            else if (this.exitForceCheckBox.Checked)
            {
                this.typeComboBox.Enabled = false;
                this.repeatNumberTextBox.Enabled = false;
                this.m_mathControl.Enabled = false;
            }
            else
            {
                int index;
                // SelectedIndex is -1 when the name was typed rather than picked. In that case the
                // first entry's type is used.
                if (this.modbusNameCombo.SelectedIndex > 0)
                    index = this.modbusNameCombo.SelectedIndex;
                else
                    index = 0;

                this.typeComboBox.Items.Clear();

                IList commsType = this.m_CommsType[this.m_nceNumber];
                // An "S" entry offers only the write types AW and BW, and any other entry offers
                // only the read types AR and BR. Text is restored from the functionType given to
                // the constructor, not the user's last choice. If that value is not in the new
                // pair, nothing is selected.
                if ("S".Equals(commsType[index]))
                {
                    this.typeComboBox.Items.Add("AW");
                    this.typeComboBox.Items.Add("BW");
                    this.typeComboBox.Text = this.m_CommsTypeString;
                }
                else
                {
                    this.typeComboBox.Items.Add("AR");
                    this.typeComboBox.Items.Add("BR");
                    this.typeComboBox.Text = this.m_CommsTypeString;
                }
            }
        }

        /// <summary>
        /// This is wired only to SelectedIndexChanged, so typing a name without picking one does
        /// not rerun UpdateEnables.
        /// </summary>
        private void modbusNameCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateEnables();
        }

        private void exitForceCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateEnables();
        }
    }
}
