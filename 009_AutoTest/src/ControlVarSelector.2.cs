using System;
using System.Windows.Forms;
using VWF.AT.Commands;

namespace AutoTest
{
	public partial class ControlVarSelector
	{
		/// <summary>
		/// The names a text box of node nceNumber suggests for the kind of value it takes: switch
		/// bits, writable variables, writable variables and local variables, every name, or the
		/// node's variables. A node number that is not a listed node suggests nothing.
		/// </summary>
		public AutoCompleteStringCollection UpdateAutoCompleteString(string nceNumber, AutoComplete which)
		{
			AutoCompleteStringCollection[] lists;
			if (which == AutoComplete.BITS || which == AutoComplete.ClsSw)
			{
				lists = m_NCESwitchesVarsACS;
			}
			else if (which == AutoComplete.StructVar)
			{
				lists = m_NCEWritablesACS;
			}
			else if (which == AutoComplete.GridValue)
			{
				lists = m_NCEWritablesAndLocalsACS;
			}
			else if (which == AutoComplete.All)
			{
				lists = m_AllVarsACS;
			}
			else
			{
				lists = m_NCEVarsACS;
			}
			int node;
			if (lists == null || !int.TryParse(nceNumber, out node) || node < 1 || node > lists.Length || lists[node - 1] == null)
			{
				return new AutoCompleteStringCollection();
			}
			return lists[node - 1];
		}

		// The value kinds (VWF.AT VarTypes names) the selector's pages hold, page by page.
		private static readonly string[] s_tabNames = { "tabPageConstant", "GAP", "GAPTune", "InSw", "OutSw", "XrefIn", "XrefOut", "LocalVariable" };
		private static readonly VarTypes[] s_tabTypes = { VarTypes.CONSTANT, VarTypes.GAPBLOCK, VarTypes.GAPTUNABLE, VarTypes.INPUTSWITCH,
			VarTypes.OUTPUTSWITCH, VarTypes.XREFINSWITCH, VarTypes.XREFOUTSWITCH, VarTypes.LOCALSTRING };

		/// <summary>
		/// The page holding values of the kind typeName; empty for an unknown kind.
		/// </summary>
		public static string TabNameOfType(string typeName)
		{
			for (int i = 0; i < s_tabTypes.Length; i++)
			{
				if (s_tabTypes[i].ToString() == typeName)
				{
					return s_tabNames[i];
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// The kind of value the page tabName holds.
		/// </summary>
		public static string TypeOfTabName(string tabName)
		{
			int i = Array.IndexOf(s_tabNames, tabName);
			return (i >= 0) ? s_tabTypes[i].ToString() : VarTypes.CONSTANT.ToString();
		}

		public string GetSelectedTabName()
		{
			return (tabControlGetVar.SelectedTab != null) ? tabControlGetVar.SelectedTab.Name : string.Empty;
		}
	}
}
