using System;
using System.Windows.Forms;

namespace AutoTest
{
	public partial class MathControl
	{
		/// <summary>
		/// Checks that the calculation uses only V1 to Vn of the rows shown and evaluates, with
		/// every variable set to 1, to a number; the result is shown in a message box.
		/// </summary>
		private void buttonValidate_Click(object sender, EventArgs e)
		{
			string message = Module1.ValidateCalculation(textBoxCalc.Text, m_numVariables);
			if (message.Length == 0)
			{
				MessageBox.Show("The calculation is valid.", "Validate Calculation", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				MessageBox.Show(message, "Validate Calculation", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Shows the kind of value typed into a row in that row's type label.
		/// </summary>
		private void textBox_TextChanged(object sender, EventArgs e)
		{
			TextBox textBox = (TextBox)sender;
			// The designer's textBoxV1 has no Tag and stays hidden, so only the built rows count.
			if (textBox.Tag is int)
			{
				labelVariableTypes[(int)textBox.Tag].Text = Module1.GetVarTypeString(textBox.Text, m_nceNumberString);
			}
		}
	}
}
