using System;
using System.Windows.Forms;

namespace AutoTest
{
   public partial class CallControl
   {
      /// <summary>
      /// Lists the parameters of the chosen sub-script, keeping the values already typed for
      /// parameters of the same name.
      /// </summary>
      private void subScriptNameCombo_SelectedIndexChanged(object sender, EventArgs e)
      {
         System.Collections.Generic.Dictionary<string, string> values = new System.Collections.Generic.Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
         foreach (DataGridViewRow row in paramListDataGridView.Rows)
         {
            values[Convert.ToString(row.Cells[0].Value)] = Convert.ToString(row.Cells[1].Value);
         }
         paramListDataGridView.Rows.Clear();
         foreach (VWF.AT.SubroutinePair sub in VWF.AT.Config.Config.Instance.GetSubroutineNames())
         {
            if (String.Compare(sub.Item1, subScriptNameCombo.Text, StringComparison.OrdinalIgnoreCase) == 0)
            {
               foreach (string parameter in sub.Item2)
               {
                  string value;
                  paramListDataGridView.Rows.Add(parameter, values.TryGetValue(parameter, out value) ? value : string.Empty);
               }
            }
         }
      }

      /// <summary>
      /// Opens the sub-script in its own tab.
      /// </summary>
      private void branchToSubScriptButton_Click(object sender, EventArgs e)
      {
         VWF.AT.ScriptFileInfo info = VWF.AT.Config.Config.Instance.GetScriptFileInfoForName(subScriptNameCombo.Text);
         if (info == null)
         {
            MessageBox.Show(string.Format("\"{0}\" is not a script of the project folder.", subScriptNameCombo.Text), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
         }
         Form1.staticForm1.OpenScriptFile(info.FullPath);
      }
   }
}
