using System;
using System.Drawing;
using System.Globalization;

namespace AutoTest
{
    public partial class TitleControl
    {
        private void InitializeControl(
                            string titleString,
                            string justificationString,
                            bool underline,
                            Color titleColor,
                            string fontSizeMultiplier,
                            bool bold,
                            bool italics)
        {
            InitializeComponent();
            this.titleTextBox.Text = titleString;
            this.justificationCombo.Items.AddRange(new object[] { "CENTER", "LEFT", "RIGHT" });
            // A new TITLE step is centred.
            this.justificationCombo.SelectedItem = this.justificationCombo.Items.Contains(justificationString) ? justificationString : "CENTER";
            this.underLineCheckBox.Checked = underline;
            this.colorDialog1.Color = titleColor;
            this.selectColorButton.BackColor = titleColor;
            decimal multiplier;
            if (decimal.TryParse(fontSizeMultiplier, NumberStyles.Number, CultureInfo.CurrentCulture, out multiplier))
            {
                this.numericUpDownMulitplier.Value = Math.Min(this.numericUpDownMulitplier.Maximum, Math.Max(this.numericUpDownMulitplier.Minimum, multiplier));
            }
            this.checkBoxBold.Checked = bold;
            this.checkBoxItalics.Checked = italics;
        }
    }
}
