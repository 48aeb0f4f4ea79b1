using System;
using System.Windows.Forms;

namespace AutoTest
{
   public partial class CallControl
   {
      /// <summary>
      /// The editor of a CALL of subScriptNameString; it takes over parameters, the block of the
      /// call's parameter rows (name, value).
      /// </summary>
      public unsafe CallControl(string subScriptNameString, std.bi* parameters) : this()
      {
         m_CurrentCallParameters = parameters;
         foreach (VWF.AT.SubroutinePair sub in VWF.AT.Config.Config.Instance.GetSubroutineNames())
         {
            subScriptNameCombo.Items.Add(sub.Item1);
         }
         foreach (string[] row in Module1.TableRows(parameters))
         {
            paramListDataGridView.Rows.Add(row[0], row[1]);
         }
         subScriptNameCombo.Text = subScriptNameString;
      }

      /// <summary>
      /// The parameter rows shown, in a new block the control keeps.
      /// </summary>
      public unsafe std.bi* GetParameters()
      {
         System.Collections.Generic.List<string[]> rows = new System.Collections.Generic.List<string[]>();
         foreach (DataGridViewRow row in paramListDataGridView.Rows)
         {
            rows.Add(new string[] { Convert.ToString(row.Cells[0].Value), Convert.ToString(row.Cells[1].Value) });
         }
         if (m_CurrentCallParameters != null)
         {
            Module1.ataa(m_CurrentCallParameters);
            Module1.delete(m_CurrentCallParameters, (uint)sizeof(std.bi));
         }
         m_CurrentCallParameters = Module1.NewTable(rows);
         return m_CurrentCallParameters;
      }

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
