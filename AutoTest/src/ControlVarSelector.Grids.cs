using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VWF.AT.Commands;

namespace AutoTest
{
	public partial class ControlVarSelector
	{
		/// <summary>
		/// The selector over the control nodes' variables (one array per node, node n at n-1): all
		/// GAP variables, the tunables, the input, output, XREFIN and XREFOUT switches, and the
		/// nodes' types; the local variables are the scripts' own.
		/// </summary>
		public ControlVarSelector(string[][] allVars, string[][] allTunables, string[][] inSwitches, string[][] outSwitches,
			string[][] xrefInSwitches, string[][] xrefOutSwitches, int[] nodeType)
		{
			InitializeComponent();
			m_AllGapList = allVars;
			m_TuneGapList = allTunables;
			m_InSwList = inSwitches;
			m_OutSwList = outSwitches;
			m_XrefinSwList = xrefInSwitches;
			m_XrefoutSwList = xrefOutSwitches;
			m_NodeType = nodeType;
			m_LocalVarList = new List<string>();
			m_AllGapDataGrid = AddGrid(GAP, allVars);
			m_TuneGapDataGrid = AddGrid(GAPTune, allTunables);
			m_InSwDataGrid = AddGrid(InSw, inSwitches);
			m_OutSwDataGrid = AddGrid(OutSw, outSwitches);
			m_XrefinSwDataGrid = AddGrid(XrefIn, xrefInSwitches);
			m_XrefoutSwDataGrid = AddGrid(XrefOut, xrefOutSwitches);
			m_LocalVarDataGrid = AddGrid(LocalVariable, null);
			m_CENumber = 1;
			int nodes = allVars.Length;
			m_AllVarsACS = new AutoCompleteStringCollection[nodes];
			m_NCEVarsACS = new AutoCompleteStringCollection[nodes];
			m_NCESwitchesVarsACS = new AutoCompleteStringCollection[nodes];
			m_NCEWritablesACS = new AutoCompleteStringCollection[nodes];
			m_NCEWritablesAndLocalsACS = new AutoCompleteStringCollection[nodes];
			for (int i = 0; i < nodes; i++)
			{
				m_NCESwitchesVarsACS[i] = Join(Node(inSwitches, i), Node(outSwitches, i), Node(xrefInSwitches, i), Node(xrefOutSwitches, i));
				m_NCEVarsACS[i] = Join(allVars[i], m_NCESwitchesVarsACS[i].Cast<string>());
				m_NCEWritablesACS[i] = Join(Node(allTunables, i), m_NCESwitchesVarsACS[i].Cast<string>());
			}
			UpdateLocalVariables();
		}

		private static string[] Node(string[][] lists, int i)
		{
			return (i < lists.Length) ? lists[i] : new string[0];
		}

		private static AutoCompleteStringCollection Join(params IEnumerable<string>[] parts)
		{
			AutoCompleteStringCollection names = new AutoCompleteStringCollection();
			foreach (IEnumerable<string> part in parts)
			{
				names.AddRange(part.ToArray());
			}
			return names;
		}

		private ControlVarSelectorDataGrid AddGrid(TabPage page, string[][] lists)
		{
			ControlVarSelectorDataGrid grid = new ControlVarSelectorDataGrid(textBoxValue, this, (lists != null && lists.Length > 0) ? lists[0] : new string[0]);
			grid.Dock = DockStyle.Fill;
			page.Controls.Add(grid);
			return grid;
		}

		/// <summary>
		/// Brings the local variables (as &lt;NAME&gt;) up to date in their page and in the
		/// suggestions that include them.
		/// </summary>
		public void UpdateLocalVariables()
		{
			m_LocalVarList.Clear();
			foreach (string name in Module1.LocalVariableNames())
			{
				m_LocalVarList.Add("<" + name + ">");
			}
			for (int i = 0; i < m_NCEVarsACS.Length; i++)
			{
				m_AllVarsACS[i] = Join(m_NCEVarsACS[i].Cast<string>(), m_LocalVarList);
				m_NCEWritablesAndLocalsACS[i] = Join(m_NCEWritablesACS[i].Cast<string>(), m_LocalVarList);
			}
			m_LocalVarDataGrid.SetDataList(m_LocalVarList);
		}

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
