/*
 * Shows a modal dialog that lists local variables in a combo box, with a box for a new name and
 * Add and Delete buttons. Each constructor builds the controls and then calls InitChoices; one of
 * them also preselects a starting value if it is in the list. OK sets DialogResult.OK and Cancel
 * is the form's CancelButton, so either one closes the dialog. The caller then reads
 * GetSelectedVariable. The Add button is enabled only while the new name is non-empty and has no
 * angle brackets. The double and int type buttons are hidden and disabled.
 */
using Common.TextBoxAscii;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace AutoTest
{
    /// <summary>
    /// LocalVariableSelector is a class that holds a dialog box that lets the user select or add a local variable
    /// </summary>
    public partial class LocalVariableSelector : Form
    {
        #region GENERATED_CODE

        private Button buttonOK;
        private Button buttonCancel;
        private ComboBox cbLocalVariable;
        private Label label1;
        private Button addVariable;
        /// <summary>
        /// Checked by default but hidden and disabled, so the user cannot change the type from this
        /// dialog.
        /// </summary>
        private RadioButton typeDouble;
        private RadioButton typeInt;
        private TextBoxAscii variableName;
        private Button delVariable;
        private Label label2;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.cbLocalVariable = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.addVariable = new System.Windows.Forms.Button();
            this.typeDouble = new System.Windows.Forms.RadioButton();
            this.typeInt = new System.Windows.Forms.RadioButton();
            this.variableName = new TextBoxAscii();
            this.delVariable = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(232, 12);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(232, 73);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // cbLocalVariable
            // 
            this.cbLocalVariable.FormattingEnabled = true;
            this.cbLocalVariable.Location = new System.Drawing.Point(12, 27);
            this.cbLocalVariable.Name = "cbLocalVariable";
            this.cbLocalVariable.Size = new System.Drawing.Size(201, 21);
            this.cbLocalVariable.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(60, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Local Variable";
            // 
            // addVariable
            // 
            this.addVariable.Enabled = false;
            this.addVariable.Location = new System.Drawing.Point(232, 120);
            this.addVariable.Name = "addVariable";
            this.addVariable.Size = new System.Drawing.Size(75, 23);
            this.addVariable.TabIndex = 7;
            this.addVariable.Text = "Add";
            this.addVariable.UseVisualStyleBackColor = true;
            this.addVariable.Click += new System.EventHandler(this.addVariable_Click);
            // 
            // typeDouble
            // 
            this.typeDouble.AutoSize = true;
            this.typeDouble.Checked = true;
            this.typeDouble.Enabled = false;
            this.typeDouble.Location = new System.Drawing.Point(12, 145);
            this.typeDouble.Name = "typeDouble";
            this.typeDouble.Size = new System.Drawing.Size(57, 17);
            this.typeDouble.TabIndex = 8;
            this.typeDouble.TabStop = true;
            this.typeDouble.Text = "double";
            this.typeDouble.UseVisualStyleBackColor = true;
            this.typeDouble.Visible = false;
            // 
            // typeInt
            // 
            this.typeInt.AutoSize = true;
            this.typeInt.Enabled = false;
            this.typeInt.Location = new System.Drawing.Point(77, 145);
            this.typeInt.Name = "typeInt";
            this.typeInt.Size = new System.Drawing.Size(36, 17);
            this.typeInt.TabIndex = 9;
            this.typeInt.Text = "int";
            this.typeInt.UseVisualStyleBackColor = true;
            this.typeInt.Visible = false;
            // 
            // variableName
            // 
            this.variableName.Location = new System.Drawing.Point(12, 120);
            this.variableName.Name = "variableName";
            this.variableName.Size = new System.Drawing.Size(201, 20);
            this.variableName.TabIndex = 3;
            this.variableName.TextChanged += new System.EventHandler(this.variableName_TextChanged);
            // 
            // delVariable
            // 
            this.delVariable.Location = new System.Drawing.Point(232, 44);
            this.delVariable.Name = "delVariable";
            this.delVariable.Size = new System.Drawing.Size(75, 23);
            this.delVariable.TabIndex = 5;
            this.delVariable.Text = "Delete";
            this.delVariable.UseVisualStyleBackColor = true;
            this.delVariable.Click += new System.EventHandler(this.delVariable_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 101);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(101, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "New Variable Name";
            // 
            // LocalVariableSelector
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(320, 171);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.delVariable);
            this.Controls.Add(this.variableName);
            this.Controls.Add(this.typeInt);
            this.Controls.Add(this.typeDouble);
            this.Controls.Add(this.addVariable);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbLocalVariable);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LocalVariableSelector";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Local Variable";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        /// <summary>
        /// Setting DialogResult on a modal form closes it, and ShowDialog returns OK to the caller.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            //for no particular reason except trying to keep a fairly clean interface
            //this is the way we'll return, i.e. closing this dialog with NO and OK which 
            // will be caught where this is instantiated
            this.DialogResult = DialogResult.OK;
        }
        #endregion
        #region OURCODE
        private void variableName_TextChanged(object sender, EventArgs e)
        {
            // Examples: "count" enables Add, an empty box disables it, and "a<b" shows the error
            // and disables it. The message appears again on every edit while a bracket is still in
            // the box.
            if (!variableName.Text.Contains(@"<") && !variableName.Text.Contains(@">"))
            {
                if (variableName.TextLength > 0)
                {
                    addVariable.Enabled = true;
                }
                else
                {
                    addVariable.Enabled = false;
                }
            }
            else
            {
                MessageBox.Show("Local Variable name cannot contain a '<' or '>' character.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                addVariable.Enabled = false;
            }
        }

        public LocalVariableSelector()
        {
            try
            {
                InitializeComponent();
                InitChoices();
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }
        public LocalVariableSelector(string initialValue)
        {
            try
            {
                InitializeComponent();
                InitChoices();
                // Preselects only an exact match among the list items. For "x", with items "x" and
                // "y", "x" is selected. With "z" or an empty string nothing is selected, and
                // GetSelectedVariable returns "" until the user picks an item.
                if (initialValue != "" && cbLocalVariable.Items.Contains(initialValue))
                {
                    cbLocalVariable.SelectedItem = initialValue;
                }
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }
        public string GetSelectedVariable()
        {
            // An index of -1 means no item is selected. An empty string is returned instead of
            // null, so callers can compare with "" directly.
            if (cbLocalVariable.SelectedIndex != -1)
            {
                return cbLocalVariable.SelectedItem.ToString();
            }
            else
            {
                return "";
            }
        }
        #endregion
    }
}
