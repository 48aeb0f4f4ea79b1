using System;
using System.Windows.Forms;

namespace AutoTest
{
	public partial class MathControl
	{
		/// <summary>
		/// Shows a step's expression: its values V1 to V6 with their kinds (VarTypes names) and,
		/// when used, its calculation; the values of node nceNumberString.
		/// </summary>
		public void SetMathData(bool useCalculation, string calculation, string[] values, VWF.AT.Commands.VarTypes[] types, string nceNumberString)
		{
			SetNceNumberString(nceNumberString);
			int last = Array.FindLastIndex(values, v => !String.IsNullOrEmpty(v));
			m_numVariables = useCalculation ? Math.Max(1, last + 1) : 1;
			buttonAdd.Enabled = m_numVariables < 6;
			buttonRemove.Enabled = m_numVariables > 1;
			checkBoxUseMath.Checked = useCalculation;
			if (useCalculation)
			{
				textBoxCalc.Text = calculation;
			}
			for (int i = 0; i < m_numVariables; i++)
			{
				textBoxVariables[i].Text = values[i];
				labelVariableTypes[i].Text = String.IsNullOrEmpty(values[i]) ? string.Empty : types[i].ToString();
			}
			UpdateControlsShowing();
		}

		/// <summary>
		/// The expression as shown, for a step of node nceNumberString (switch values carry their
		/// spreadsheet text).
		/// </summary>
		public VWF.AT.Commands.MathControlData GetMathData(string nceNumberString)
		{
			VWF.AT.Commands.MathControlData data = new VWF.AT.Commands.MathControlData(GetUseCalculation(), GetCalculationString());
			for (int i = 0; i < (data.UseCalculation ? m_numVariables : 1); i++)
			{
				data.ValueStringArray[i] = GetValueString(i);
				data.ValueTypeStringArray[i] = GetValueTypeString(i);
				data.ValueExtraArray[i] = VWF.AT.ScriptData.Instance.GetSwitchExtraData(GetValueString(i), nceNumberString, GetValueTypeString(i));
			}
			return data;
		}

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
