/*
 * Editor panel for the title of a script section. The constructor passes the initial text,
 * justification, underline, color, size multiplier and bold and italic flags to the control's
 * initialization, and the caller reads each setting back through the Get methods. The color comes
 * from a color dialog: the button only shows the pick as its back color, and GetColor reads the
 * dialog's current color. Key handlers on the title box let Tab insert a tab character and stop
 * Enter from starting a new line.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Common.TextBoxAscii;

namespace AutoTest
{
    public partial class TitleControl : UserControl
    {
        public TitleControl(
                            string titleString,
                            string justificationString,
                            bool underline,
                            Color titleColor,
                            string fontSizeMultiplier,
                            bool bold,
                            bool italics)
        {
            try
            {
                //
                // Required for Windows Form Designer support
                //
                InitializeControl(
                                 titleString,
                                 justificationString,
                                 underline,
                                 titleColor,
                                 fontSizeMultiplier,
                                 bold,
                                 italics);
            }
            catch
            {
                // If initialization throws, the partly built control is disposed, and the bare
                // throw rethrows the original exception with its stack trace intact.
                base.Dispose(true);
                throw;
            }

        }

        /// <summary>
        /// Builds and lays out the child controls and wires their events. The multiplier box shows
        /// one decimal place and ranges from 0.5 to 20, starting at 0.5; scale 1 in the decimal's
        /// flags word makes 5 mean 0.5.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleTextBox = new Common.TextBoxAscii.TextBoxAscii();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.justificationCombo = new System.Windows.Forms.ComboBox();
            this.underLineCheckBox = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.selectColorButton = new System.Windows.Forms.Button();
            this.checkBoxBold = new System.Windows.Forms.CheckBox();
            this.checkBoxItalics = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.numericUpDownMulitplier = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMulitplier)).BeginInit();
            this.SuspendLayout();
            //
            // titleTextBox
            //
            this.titleTextBox.AcceptsTab = true;
            this.titleTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.titleTextBox.Location = new System.Drawing.Point(5, 20);
            this.titleTextBox.Multiline = true;
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.Size = new System.Drawing.Size(499, 20);
            this.titleTextBox.TabIndex = 0;
            this.titleTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.titleTextBox_KeyDown);
            this.titleTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.titleTextBox_KeyPress);
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(156, 13);
            this.label1.TabIndex = 321;
            this.label1.Text = "Title for this section of the script";
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 13);
            this.label2.TabIndex = 324;
            this.label2.Text = "Justification";
            //
            // justificationCombo
            //
            this.justificationCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.justificationCombo.FormattingEnabled = true;
            this.justificationCombo.Location = new System.Drawing.Point(5, 60);
            this.justificationCombo.Name = "justificationCombo";
            this.justificationCombo.Size = new System.Drawing.Size(94, 21);
            this.justificationCombo.TabIndex = 1;
            //
            // underLineCheckBox
            //
            this.underLineCheckBox.AutoSize = true;
            this.underLineCheckBox.Location = new System.Drawing.Point(5, 95);
            this.underLineCheckBox.Name = "underLineCheckBox";
            this.underLineCheckBox.Size = new System.Drawing.Size(71, 17);
            this.underLineCheckBox.TabIndex = 4;
            this.underLineCheckBox.Text = "Underline";
            this.underLineCheckBox.UseVisualStyleBackColor = true;
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(125, 45);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 13);
            this.label3.TabIndex = 326;
            this.label3.Text = "Select Color";
            //
            // selectColorButton
            //
            this.selectColorButton.Location = new System.Drawing.Point(125, 60);
            this.selectColorButton.Name = "selectColorButton";
            this.selectColorButton.Size = new System.Drawing.Size(75, 23);
            this.selectColorButton.TabIndex = 2;
            this.selectColorButton.UseVisualStyleBackColor = true;
            this.selectColorButton.Click += new System.EventHandler(this.selectColorButton_Click);
            //
            // checkBoxBold
            //
            this.checkBoxBold.AutoSize = true;
            this.checkBoxBold.Location = new System.Drawing.Point(5, 115);
            this.checkBoxBold.Name = "checkBoxBold";
            this.checkBoxBold.Size = new System.Drawing.Size(47, 17);
            this.checkBoxBold.TabIndex = 5;
            this.checkBoxBold.Text = "Bold";
            this.checkBoxBold.UseVisualStyleBackColor = true;
            //
            // checkBoxItalics
            //
            this.checkBoxItalics.AutoSize = true;
            this.checkBoxItalics.Location = new System.Drawing.Point(5, 135);
            this.checkBoxItalics.Name = "checkBoxItalics";
            this.checkBoxItalics.Size = new System.Drawing.Size(53, 17);
            this.checkBoxItalics.TabIndex = 6;
            this.checkBoxItalics.Text = "Italics";
            this.checkBoxItalics.UseVisualStyleBackColor = true;
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(226, 45);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(93, 13);
            this.label4.TabIndex = 330;
            this.label4.Text = "Font Size Mutiplier";
            //
            // numericUpDownMulitplier
            //
            this.numericUpDownMulitplier.DecimalPlaces = 1;
            this.numericUpDownMulitplier.Location = new System.Drawing.Point(226, 61);
            this.numericUpDownMulitplier.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.numericUpDownMulitplier.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.numericUpDownMulitplier.Name = "numericUpDownMulitplier";
            this.numericUpDownMulitplier.Size = new System.Drawing.Size(120, 20);
            this.numericUpDownMulitplier.TabIndex = 3;
            this.numericUpDownMulitplier.Value = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            //
            // TitleControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.numericUpDownMulitplier);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.checkBoxItalics);
            this.Controls.Add(this.checkBoxBold);
            this.Controls.Add(this.selectColorButton);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.justificationCombo);
            this.Controls.Add(this.underLineCheckBox);
            this.Controls.Add(this.titleTextBox);
            this.Controls.Add(this.label1);
            this.Name = "TitleControl";
            this.Size = new System.Drawing.Size(510, 165);
            this.Load += new System.EventHandler(this.TitleControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMulitplier)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void selectColorButton_Click(object sender, EventArgs e)
        {
            if (this.colorDialog1.ShowDialog() == DialogResult.OK)
                this.selectColorButton.BackColor = this.colorDialog1.Color;
        }

        public string GetTitleString()
        {
            return this.titleTextBox.Text;
        }

        public string GetJustificationString()
        {
            return this.justificationCombo.Text;
        }

        public bool GetUnderline()
        {
            return this.underLineCheckBox.Checked;
        }

        public int GetColor()
        {

            Color selectedColor = this.colorDialog1.Color;
            // Packs the color as a 32-bit ARGB integer. Opaque red, 0xFFFF0000, comes back as
            // -65536 because the alpha byte sets the sign bit.
            int colorInt = selectedColor.ToArgb();
            return colorInt;
        }

        public string GetFontSizeMultiplierString()
        {
            // Formatting uses the current culture, so 1.5 becomes "1.5" where the decimal
            // separator is a period and "1,5" where it is a comma.
            return Convert.ToString(numericUpDownMulitplier.Value);
        }

        public bool GetBold()
        {
            return this.checkBoxBold.Checked;
        }

        public bool GetItalics()
        {
            return this.checkBoxItalics.Checked;
        }

        private void TitleControl_Load(object sender, EventArgs e)
        {
            this.Dock = DockStyle.Fill;
        }

        private void titleTextBox_KeyDown(object sender, KeyEventArgs e)
        {

            // AcceptsTab keeps Tab in the box instead of moving focus. The tab is inserted at the
            // caret by hand, and the caret is put back one past it because replacing Text resets
            // the selection. With "abcd" and the caret at 3, the text becomes "abc\td" with the
            // caret at 4.
            if (e.KeyCode == Keys.Tab)
            {
                int caretPosition = titleTextBox.SelectionStart;
                string queryText = this.titleTextBox.Text;
                string queryString = "\t";
                string newString = queryText.Insert(caretPosition, queryString);

                this.titleTextBox.Text = newString;
                titleTextBox.SelectionStart = caretPosition + 1;
            }
        }
        private void titleTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Characters 9 (tab) and 13 (carriage return) are swallowed. The KeyDown handler has
            // already inserted the tab, so letting it through would add a second one, and Enter
            // adds no line break to the multiline box.
            if (e.KeyChar == 9 || e.KeyChar == 13)
            {
                e.Handled = true;
            }
        }
    }
}
