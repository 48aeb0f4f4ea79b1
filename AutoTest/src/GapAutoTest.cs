/*
 * Two WinForms user controls edit the parameters of a verify command and of a verify-band command.
 * Each constructor receives the current parameter strings and a caller-supplied MathControl. It
 * builds the designer layout, places the MathControl below the fixed fields and grows the control
 * to fit it. Callers read edits back through the Get...String methods, which return each field's
 * raw Text. A change of node number is forwarded to the MathControl; the band control also
 * rebuilds its variable-name autocomplete list from the ControlVarSelector. Combo filling,
 * variable selection and the context-menu action are delegated to Module1 helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Common.TextBoxAscii;

namespace AutoTest
{
    // Verify command control
    public class VerifyControl : UserControl
    {
        private System.Windows.Forms.ComboBox varForInitTimeCombo;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox nceNumberCombo;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// Expression editor supplied by the caller; it is added to Controls, so base disposal of
        /// this control also disposes it.
        /// </summary>
        public MathControl m_mathControl;
        private System.Windows.Forms.ComboBox errorActCombo;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private TextBoxAscii timeoutTextBox;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public VerifyControl(
            List<String> availableNCENumbers,
            ControlVarSelector valueSelector,
            String nceNumberString,
            String varForInitTimeString,
            MathControl mathControl,
            String timeoutString,
            String errorActString)
        {
            // If any initialization step throws, the partly built control is disposed before the
            // exception reaches the caller.
            try // catch exception in constructor
            {
                InitializeControl(availableNCENumbers, valueSelector, nceNumberString, varForInitTimeString, mathControl, timeoutString, errorActString);
            }
            catch // exception in constructor
            {
                // Calls the base directly, so the override's components cleanup is bypassed; in
                // this class components is never assigned and stays null.
                base.Dispose(true);
                throw; // rethrow exception
            }
        }

        private void InitializeControl(
            List<String> availableNCENumbers,
            ControlVarSelector valueSelector,
            String nceNumberString,
            String varForInitTimeString,
            MathControl mathControl,
            String timeoutString,
            String errorActString)
        {
            // Must be assigned before the node combo is filled below, because filling it can raise
            // TextChanged, and that handler uses m_mathControl without a null check.
            m_mathControl = mathControl;
            InitializeComponent();
            m_mathControl.SetTitle("Expression to verify");
            this.Controls.Add(m_mathControl);
            // The designer height (90) is the bottom of the fixed fields, so the expression editor
            // starts directly below them.
            m_mathControl.Location = new System.Drawing.Point(0, this.Size.Height);
            // For example, with the designer height 90 and an editor 200 high, the total is 290.
            int totalHeight = this.Size.Height + m_mathControl.Size.Height;
            // Raises only the minimum height, so docking with Fill cannot shrink the control until
            // the expression editor is cut off; the minimum width is kept.
            this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width, totalHeight);
            this.Size = new System.Drawing.Size(this.Size.Width, totalHeight);
            Module1.InitNceNumberCombo(nceNumberCombo, availableNCENumbers, nceNumberString);
            Module1.InitLocalVarCombo(varForInitTimeCombo, varForInitTimeString);
            timeoutTextBox.Text = timeoutString;
            Module1.InitErrorActionCombo(errorActCombo, errorActString);
            
            // Keeps this instance reachable until initialization has finished; the same call ends
            // the other methods.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The finally block makes sure base disposal still runs if disposing components
            // throws.
            if( disposing ) {
                try {
                    if(components != null) {
                        components.Dispose();
                    }
                    GC.KeepAlive(this);
                }
                finally {
                    base.Dispose (true);
                }
            }
            else {
                base.Dispose (false);
            }
        }

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.varForInitTimeCombo = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.nceNumberCombo = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.errorActCombo = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.timeoutTextBox = new TextBoxAscii();
            this.SuspendLayout();
            // 
            // varForInitTimeCombo
            // 
            this.varForInitTimeCombo.FormattingEnabled = true;
            this.varForInitTimeCombo.Location = new System.Drawing.Point(185, 20);
            this.varForInitTimeCombo.Name = "varForInitTimeCombo";
            this.varForInitTimeCombo.Size = new System.Drawing.Size(140, 21);
            this.varForInitTimeCombo.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(182, 5);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(113, 13);
            this.label4.TabIndex = 312;
            this.label4.Text = "Variable for Initial Time";
            // 
            // nceNumberCombo
            // 
            this.nceNumberCombo.FormattingEnabled = true;
            this.nceNumberCombo.Location = new System.Drawing.Point(5, 20);
            this.nceNumberCombo.Name = "nceNumberCombo";
            this.nceNumberCombo.Size = new System.Drawing.Size(140, 21);
            this.nceNumberCombo.TabIndex = 0;
            this.nceNumberCombo.TextChanged += new System.EventHandler(this.nceNumberCombo_SelectedIndexChanged);
            this.nceNumberCombo.SelectedIndexChanged += new System.EventHandler(this.nceNumberCombo_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 5);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(69, 13);
            this.label3.TabIndex = 311;
            this.label3.Text = "Control Node Number";
            // 
            // errorActCombo
            // 
            this.errorActCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.errorActCombo.FormattingEnabled = true;
            this.errorActCombo.Location = new System.Drawing.Point(386, 20);
            this.errorActCombo.Name = "errorActCombo";
            this.errorActCombo.Size = new System.Drawing.Size(113, 21);
            this.errorActCombo.TabIndex = 2;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(386, 5);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(62, 13);
            this.label8.TabIndex = 323;
            this.label8.Text = "Error Action";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(5, 45);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(94, 13);
            this.label9.TabIndex = 325;
            this.label9.Text = "Timeout (seconds)";
            // 
            // timeoutTextBox
            // 
            this.timeoutTextBox.Location = new System.Drawing.Point(5, 60);
            this.timeoutTextBox.Name = "timeoutTextBox";
            this.timeoutTextBox.Size = new System.Drawing.Size(140, 20);
            this.timeoutTextBox.TabIndex = 3;
            // 
            // VerifyControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label9);
            this.Controls.Add(this.timeoutTextBox);
            this.Controls.Add(this.errorActCombo);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.varForInitTimeCombo);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.nceNumberCombo);
            this.Controls.Add(this.label3);
            this.Name = "VerifyControl";
            this.Size = new System.Drawing.Size(510, 90);
            this.Load += new System.EventHandler(this.VerifyControl_Load);
            this.Resize += new System.EventHandler(this.VerifyControl_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// The node combo uses the default DropDown style, so this can return typed text that is
        /// not one of the listed numbers.
        /// </summary>
        public string GetNceNumberString()
        {
            String result = nceNumberCombo.Text;
            GC.KeepAlive(this);
            return result;
        }

        public string GetVarForInitTimeString()
        {
            String result = varForInitTimeCombo.Text;
            GC.KeepAlive(this);
            return result;
        }

        public string GetTimeoutString()
        {
            String result = timeoutTextBox.Text;
            GC.KeepAlive(this);
            return result;
        }

        public string GetErrorActString()
        {
            // The error-action combo is a DropDownList, so its Text is always empty or one of its
            // items.
            String result = errorActCombo.Text;
            GC.KeepAlive(this);
            return result;
        }

        private void VerifyControl_Load(object sender, System.EventArgs e)
        {
            // Docking is set on Load rather than in the designer, so the control fills whatever
            // parent hosts it; the Resize handler then stretches the expression editor.
            this.Dock = System.Windows.Forms.DockStyle.Fill;
        }

        private void VerifyControl_Resize(object sender, System.EventArgs e)
        {
            // Only the width follows this control; the editor's height stays fixed, which keeps
            // the height total from construction valid.
            m_mathControl.Size = new System.Drawing.Size(this.Size.Width, m_mathControl.Size.Height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Wired to both TextChanged and SelectedIndexChanged, so picking an item can push the same
        /// number twice.
        /// </summary>
        private void nceNumberCombo_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            m_mathControl.SetNceNumberString(nceNumberCombo.Text);
            GC.KeepAlive(this);
        }
    }
    // Verify-Band command control
    public class VerifyBandControl : UserControl
    {
        /// <summary>
        /// Source of variable names for the Select button and for the autocomplete list; the list
        /// is filtered by the node number.
        /// </summary>
        public ControlVarSelector m_ValueSelector;
        private TextBoxAscii valueToleranceTextBox;
        private System.Windows.Forms.Label label4;
        private TextBoxAscii varNameTextBox;
        private System.Windows.Forms.Button selectVarNameButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label varNameTypeLabel;
        private System.Windows.Forms.ComboBox nceNumberCombo;
        private System.Windows.Forms.Label label3;
        private TextBoxAscii timeBandTextBox;
        private System.Windows.Forms.Label label5;
        private TextBoxAscii timeoutTextBox;
        private System.Windows.Forms.Label label6;
        public MathControl m_mathControl;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox errorActCombo;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripGoToGAP;
        private System.Windows.Forms.ToolStripMenuItem gAPToolStripMenuItem;
        private System.ComponentModel.IContainer components;

        public VerifyBandControl(
            List<String> availableNCENumbers,
            ControlVarSelector valueSelector,
            String nceNumberString,
            String varNameString,
            String varNameTypeString,
            MathControl mathControl,
            String valueToleranceString,
            String timeoutString,
            String timebandString,
            String errorActString)
        {
            // Same guard as in VerifyControl: a failure during initialization disposes the partly
            // built control and rethrows.
            try // catch exception in constructor
            {
                InitializeControl(availableNCENumbers, valueSelector, nceNumberString, varNameString, varNameTypeString, mathControl, valueToleranceString, timeoutString, timebandString, errorActString);
            }
            catch // exception in constructor
            {
                // Bypasses the override, so the components container, which owns the context menu,
                // is not disposed on this path.
                base.Dispose(true);
                throw; // rethrow exception
            }
        }

        private void InitializeControl(
            List<String> availableNCENumbers,
            ControlVarSelector valueSelector,
            String nceNumberString,
            String varNameString,
            String varNameTypeString,
            MathControl mathControl,
            String valueToleranceString,
            String timeoutString,
            String timebandString,
            String errorActString)
        {
            // Assigned before the combo is filled so that the TextChanged handler can update the
            // editor during filling.
            m_mathControl = mathControl;
            InitializeComponent();
            m_mathControl.SetTitle("Expression to verify within the band");
            this.Controls.Add(m_mathControl);
            m_mathControl.Location = new System.Drawing.Point(0, this.Size.Height);
            int totalHeight = this.Size.Height + m_mathControl.Size.Height;
            this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width, totalHeight);
            this.Size = new System.Drawing.Size(this.Size.Width, totalHeight);

            Module1.InitNceNumberCombo(nceNumberCombo, availableNCENumbers, nceNumberString);
            // Assigned only after the node combo is filled, so the handler's null check skips the
            // autocomplete refresh during filling; the refresh happens explicitly below.
            m_ValueSelector = valueSelector;
            varNameTextBox.Text = varNameString;
            // The type label starts as the caller's string, and GetVarNameTypeString returns its
            // current text.
            varNameTypeLabel.Text = varNameTypeString;
            valueToleranceTextBox.Text = valueToleranceString;
            timeoutTextBox.Text = timeoutString;
            timeBandTextBox.Text = timebandString;
            Module1.InitErrorActionCombo(errorActCombo, errorActString);

            // Builds the initial suggestions for the node number the combo ended up with after
            // filling.
            varNameTextBox.AutoCompleteCustomSource = m_ValueSelector.UpdateAutoCompleteString(nceNumberCombo.Text, AutoComplete.VARIABLE_NAMES);
            
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing ) {
                try {
                    // Here components is created in InitializeComponent and owns the context menu
                    // strip, so it is disposed before the base.
                    if(components != null) {
                        components.Dispose();
                    }
                    GC.KeepAlive(this);
                }
                finally {
                    base.Dispose (true);
                }
            }
            else {
                base.Dispose (false);
            }
        }

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.valueToleranceTextBox = new TextBoxAscii();
            this.label4 = new System.Windows.Forms.Label();
            this.varNameTextBox = new TextBoxAscii();
            this.selectVarNameButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.varNameTypeLabel = new System.Windows.Forms.Label();
            this.nceNumberCombo = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.timeBandTextBox = new TextBoxAscii();
            this.label5 = new System.Windows.Forms.Label();
            this.timeoutTextBox = new TextBoxAscii();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.errorActCombo = new System.Windows.Forms.ComboBox();
            this.contextMenuStripGoToGAP = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.gAPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripGoToGAP.SuspendLayout();
            this.SuspendLayout();
            // 
            // valueToleranceTextBox
            // 
            this.valueToleranceTextBox.Location = new System.Drawing.Point(5, 60);
            this.valueToleranceTextBox.Name = "valueToleranceTextBox";
            this.valueToleranceTextBox.Size = new System.Drawing.Size(113, 20);
            this.valueToleranceTextBox.TabIndex = 2;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(5, 45);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(85, 13);
            this.label4.TabIndex = 337;
            this.label4.Text = "Value Tolerance";
            // 
            // varNameTextBox
            // 
            this.varNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.varNameTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.varNameTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.varNameTextBox.ContextMenuStrip = this.contextMenuStripGoToGAP;
            this.varNameTextBox.Location = new System.Drawing.Point(60, 100);
            this.varNameTextBox.Name = "varNameTextBox";
            this.varNameTextBox.Size = new System.Drawing.Size(445, 20);
            this.varNameTextBox.TabIndex = 6;
            this.varNameTextBox.TextChanged += new System.EventHandler(this.varNameTextBox_TextChanged);
            // 
            // selectVarNameButton
            // 
            this.selectVarNameButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.selectVarNameButton.Location = new System.Drawing.Point(5, 100);
            this.selectVarNameButton.Name = "selectVarNameButton";
            this.selectVarNameButton.Size = new System.Drawing.Size(50, 20);
            this.selectVarNameButton.TabIndex = 5;
            this.selectVarNameButton.Text = "Select";
            this.selectVarNameButton.UseVisualStyleBackColor = true;
            this.selectVarNameButton.Click += new System.EventHandler(this.selectVarNameButton_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 85);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(76, 13);
            this.label2.TabIndex = 334;
            this.label2.Text = "Variable Name";
            // 
            // varNameTypeLabel
            // 
            this.varNameTypeLabel.Location = new System.Drawing.Point(64, 85);
            this.varNameTypeLabel.Name = "varNameTypeLabel";
            this.varNameTypeLabel.Size = new System.Drawing.Size(440, 13);
            this.varNameTypeLabel.TabIndex = 335;
            this.varNameTypeLabel.Text = "GAP BLOCK";
            this.varNameTypeLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // nceNumberCombo
            // 
            this.nceNumberCombo.FormattingEnabled = true;
            this.nceNumberCombo.Location = new System.Drawing.Point(5, 20);
            this.nceNumberCombo.Name = "nceNumberCombo";
            this.nceNumberCombo.Size = new System.Drawing.Size(140, 21);
            this.nceNumberCombo.TabIndex = 0;
            this.nceNumberCombo.TextChanged += new System.EventHandler(this.nceNumberCombo_SelectedIndexChanged);
            this.nceNumberCombo.SelectedIndexChanged += new System.EventHandler(this.nceNumberCombo_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 5);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(69, 13);
            this.label3.TabIndex = 333;
            this.label3.Text = "Control Node Number";
            // 
            // timeBandTextBox
            // 
            this.timeBandTextBox.Location = new System.Drawing.Point(391, 62);
            this.timeBandTextBox.Name = "timeBandTextBox";
            this.timeBandTextBox.Size = new System.Drawing.Size(113, 20);
            this.timeBandTextBox.TabIndex = 4;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(391, 47);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(107, 13);
            this.label5.TabIndex = 341;
            this.label5.Text = "Time Band (seconds)";
            // 
            // timeoutTextBox
            // 
            this.timeoutTextBox.Location = new System.Drawing.Point(199, 60);
            this.timeoutTextBox.Name = "timeoutTextBox";
            this.timeoutTextBox.Size = new System.Drawing.Size(113, 20);
            this.timeoutTextBox.TabIndex = 3;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(199, 45);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(94, 13);
            this.label6.TabIndex = 340;
            this.label6.Text = "Timeout (seconds)";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(199, 5);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(62, 13);
            this.label8.TabIndex = 343;
            this.label8.Text = "Error Action";
            // 
            // errorActCombo
            // 
            this.errorActCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.errorActCombo.FormattingEnabled = true;
            this.errorActCombo.Location = new System.Drawing.Point(199, 20);
            this.errorActCombo.Name = "errorActCombo";
            this.errorActCombo.Size = new System.Drawing.Size(113, 21);
            this.errorActCombo.TabIndex = 1;
            //
            // contextMenuStripGoToGAP
            // 
            this.contextMenuStripGoToGAP.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.gAPToolStripMenuItem});
            this.contextMenuStripGoToGAP.Name = "contextMenuStripGoToGAP";
            this.contextMenuStripGoToGAP.Size = new System.Drawing.Size(119, 26);
            // 
            // gAPToolStripMenuItem
            // 
            this.gAPToolStripMenuItem.Name = "gAPToolStripMenuItem";
            this.gAPToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.gAPToolStripMenuItem.Text = "--> GAP";
            this.gAPToolStripMenuItem.Click += new System.EventHandler(this.gAPToolStripMenuItem_Click);
            // 
            // VerifyBandControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.errorActCombo);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.timeBandTextBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.timeoutTextBox);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.valueToleranceTextBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.varNameTextBox);
            this.Controls.Add(this.selectVarNameButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.varNameTypeLabel);
            this.Controls.Add(this.nceNumberCombo);
            this.Controls.Add(this.label3);
            this.Name = "VerifyBandControl";
            this.Size = new System.Drawing.Size(510, 130);
            this.Load += new System.EventHandler(this.VerifyBandControl_Load);
            this.Resize += new System.EventHandler(this.VerifyBandControl_Resize);
            this.contextMenuStripGoToGAP.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        public string GetNceNumberString()
        {
            String result = nceNumberCombo.Text;
            GC.KeepAlive(this);
            return result;
        }

        public string GetVarNameString()
        {
            String result = varNameTextBox.Text;
            GC.KeepAlive(this);
            return result;
        }

        public string GetVarNameTypeString()
        {
            String result = varNameTypeLabel.Text;
            GC.KeepAlive(this);
            return result;
        }

        public string GetValueToleranceString()
        {
            String result = valueToleranceTextBox.Text;
            GC.KeepAlive(this);
            return result;
        }

        public string GetTimeoutString()
        {
            String result = timeoutTextBox.Text;
            GC.KeepAlive(this);
            return result;
        }

        public string GetTimebandString()
        {
            String result = timeBandTextBox.Text;
            GC.KeepAlive(this);
            return result;
        }

        public string GetErrorActString()
        {
            String result = errorActCombo.Text;
            GC.KeepAlive(this);
            return result;
        }

        private void selectVarNameButton_Click(object sender, System.EventArgs e)
        {
            // Hands the text box, the type label and the current node number to the shared helper;
            // the flags admit state and local variables but not double-buffered or derivative
            // ones.
            Module1.SelectValueFromSelector(
                m_ValueSelector,
                varNameTextBox,
                varNameTypeLabel,
                false,	//dblybuff
                false,	//derivative
                true,	//statevar
                true,	//localvar
                nceNumberCombo.Text); // NCE number string
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same Load behaviour as VerifyControl: the control fills its parent.
        /// </summary>
        private void VerifyBandControl_Load(object sender, System.EventArgs e)
        {
            this.Dock = System.Windows.Forms.DockStyle.Fill;
        }

        private void VerifyBandControl_Resize(object sender, System.EventArgs e)
        {
            // Matches the editor's width to this control and leaves its height unchanged.
            m_mathControl.Size = new System.Drawing.Size(this.Size.Width, m_mathControl.Size.Height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The null checks are needed because this handler can run while InitializeControl is
        /// filling the combo, before m_ValueSelector has been set.
        /// </summary>
        private void nceNumberCombo_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (m_mathControl != null)
            {
                m_mathControl.SetNceNumberString(nceNumberCombo.Text);
            }

            if (m_ValueSelector != null)
            {
                // Rebuilds the suggestions for each node-number change, because the available
                // variable names depend on the selected node.
                varNameTextBox.AutoCompleteCustomSource = m_ValueSelector.UpdateAutoCompleteString(nceNumberCombo.Text, AutoComplete.VARIABLE_NAMES);
            }
            GC.KeepAlive(this);
        }

        private void varNameTextBox_TextChanged(object sender, System.EventArgs e)
        {
            // Passes the type label and the node combo along with the sender, so the shared helper
            // can react to the typed variable name.
            Module1.VarNameTextBox_TextChanged(
                sender,
                varNameTypeLabel,
                nceNumberCombo);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Raised from the context menu attached to the variable-name text box; the menu item
        /// itself is passed on as sender.
        /// </summary>
        private void gAPToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            Module1.GAPToolStripMenuItem_Click(sender);
            GC.KeepAlive(this);
        }
    }
}
