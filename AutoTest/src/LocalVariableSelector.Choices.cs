using System;
using System.Globalization;
using System.Windows.Forms;

namespace AutoTest
{
    public partial class LocalVariableSelector
    {
        /// <summary>
        /// Lists the local variables the scripts know.
        /// </summary>
        private void InitChoices()
        {
            cbLocalVariable.Items.Clear();
            cbLocalVariable.Items.AddRange(Module1.LocalVariableNames().ToArray());
            addVariable.Enabled = false;
            delVariable.Enabled = cbLocalVariable.Items.Count > 0;
        }

        /// <summary>
        /// Adds the typed variable, starting at zero as an integer or a double, and selects it.
        /// </summary>
        private void addVariable_Click(object sender, EventArgs e)
        {
            string name = variableName.Text.Trim();
            VWF.AT.LocalVariableManager manager = Module1.LocalVariables();
            if (!manager.IsVariableKnown(name))
            {
                manager.SetVariable(name, typeInt.Checked ? "0" : (0.0).ToString("F1", CultureInfo.InvariantCulture));
            }
            InitChoices();
            cbLocalVariable.SelectedItem = VWF.AT.LocalVariableManager.StripBrackets(name);
            variableName.Text = string.Empty;
        }

        /// <summary>
        /// Removes the selected variable.
        /// </summary>
        private void delVariable_Click(object sender, EventArgs e)
        {
            if (cbLocalVariable.SelectedIndex == -1)
            {
                return;
            }
            string name = cbLocalVariable.SelectedItem.ToString();
            VWF.AT.LocalVarSortedCollection variables = Module1.LocalVariables().LocalVariables;
            for (int i = variables.Count - 1; i >= 0; i--)
            {
                if (String.Compare(variables[i].VarName, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    variables.RemoveAt(i);
                }
            }
            InitChoices();
        }
    }
}
