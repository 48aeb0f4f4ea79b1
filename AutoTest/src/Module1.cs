using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using VWF;
using VWF.AT.Commands;
using zenvoLin.Utility.GapApi;

namespace AutoTest
{
    /// <summary>
    /// The flat functions the forms and step editors call: the native objects' lifetime and
    /// their operations on the VWF.AT engine, the combo fillers and the value selection helpers.
    /// </summary>
    public static unsafe class Module1
    {
        // Activity counts last shown by Form1's comm lights.
        public static uint oldTotalRec;
        public static uint oldTotalSent;

        /// <summary>
        /// The GAP file the "--> GAP" menus go to; chosen through Form1's Select GAP menu.
        /// </summary>
        public static string gapFileName = string.Empty;

        /// <summary>
        /// Per AT control node, the type of each of its communications channels ("S" for a Modbus
        /// slave, "M" for a master), parallel to ScriptData's VariableListsModbus.
        /// </summary>
        public static readonly List<string[]> commsTypes = new List<string[]>();

        /// <summary>
        /// The form's engine objects, for the editors and dialogs that reach the engine.
        /// </summary>
        public static ScriptRunner* scriptRunner;
        public static ATConfig* config;
        public static LocalVariableManager* localVariableManager;

        #region Native objects
        /// <summary>
        /// A new zeroed native object whose handle refers to target.
        /// </summary>
        public static T* New<T>(object target) where T : unmanaged
        {
            T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
            *p = default(T);
            *(IntPtr*)p = GCHandle.ToIntPtr(GCHandle.Alloc(target));
            return p;
        }

        /// <summary>
        /// The engine object a native object's handle refers to.
        /// </summary>
        public static object Target(void* p)
        {
            return GCHandle.FromIntPtr(*(IntPtr*)p).Target;
        }

        public static VWF.AT.ScriptRunner Runner(ScriptRunner* sr)
        {
            return (VWF.AT.ScriptRunner)Target(sr);
        }

        public static VWF.AT.Config.Config Config(ATConfig* c)
        {
            return (VWF.AT.Config.Config)Target(c);
        }

        public static VWF.AT.LocalVariableManager LocalVariables()
        {
            return (VWF.AT.LocalVariableManager)Target(localVariableManager);
        }

        /// <summary>
        /// Releases a native object's handle (if ataa has not already) and its memory.
        /// </summary>
        public static void delete(void* p, uint size)
        {
            IntPtr handle = *(IntPtr*)p;
            if (handle != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(handle).Free();
            }
            Marshal.FreeHGlobal((IntPtr)p);
        }

        /// <summary>
        /// Empties a table block before delete frees it: its rows are released.
        /// </summary>
        public static void ataa(std.bi* table)
        {
            if (table->handle != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(table->handle).Free();
                table->handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// A new table block holding rows.
        /// </summary>
        public static std.bi* NewTable(List<string[]> rows)
        {
            return New<std.bi>(rows);
        }

        public static List<string[]> TableRows(std.bi* table)
        {
            return (List<string[]>)Target(table);
        }
        #endregion

        #region Config
        /// <summary>
        /// Stores whether tooltips are shown (1) or not (0).
        /// </summary>
        public static void avpv(ATConfig* c, int toolTips)
        {
            c->toolTips = toolTips;
        }

        /// <summary>
        /// Sets the step a run starts from (0 for the first).
        /// </summary>
        public static void avrc(ATConfig* c, uint startRow)
        {
            Config(c).StartingInstruction = (int)startRow;
        }

        /// <summary>
        /// Turns validating a script before each run on or off.
        /// </summary>
        public static void avpt(ATConfig* c, bool autoValidate)
        {
            Config(c).AutoRunValidate = autoValidate;
        }

        /// <summary>
        /// Removes the breakpoints of every script.
        /// </summary>
        public static void avrk(ATConfig* c)
        {
            Config(c).BreakpointMap.Clear();
        }

        public static void SCRIPT_setLineViolationCount(ATConfig* c, int count)
        {
            c->lineViolationCount = count;
        }
        #endregion

        #region Script runner
        /// <summary>
        /// Brings the runner's fields up to date with the engine and readies it for a run: the
        /// signal that ends the run thread is cleared.
        /// </summary>
        public static void cgxi(ScriptRunner* sr)
        {
            VWF.AT.ScriptRunner runner = Runner(sr);
            runner.TerminateRunThread.Reset();
            sr->inTestMode = runner.Running ? 1 : 0;
        }

        /// <summary>
        /// Pauses the running script after its present step.
        /// </summary>
        public static void cgzk(ScriptRunner* sr)
        {
            Runner(sr).PauseScript();
        }

        /// <summary>
        /// Ends the run. The run thread may be waiting on the form, so the stop is not waited for
        /// here.
        /// </summary>
        public static void SCRIPT_stopScript(ScriptRunner* sr)
        {
            VWF.AT.ScriptRunner runner = Runner(sr);
            ThreadPool.QueueUserWorkItem(delegate { runner.HandleStopModel(); });
        }

        /// <summary>
        /// Counts AT messages the nodes send back as received.
        /// </summary>
        private static void vwfLibInterface_NodeMessageEvent(object sender, EventArgs e)
        {
            if (e is NodeAtMessageEventArgs && scriptRunner != null)
            {
                scriptRunner->m_totalRec++;
            }
        }

        /// <summary>
        /// Counts AT messages sent to the nodes.
        /// </summary>
        private static void Runner_MessageSent(object sender, EventArgs e)
        {
            if (scriptRunner != null)
            {
                scriptRunner->m_totalSent++;
            }
        }

        /// <summary>
        /// Starts communications with the simulation (ADS): unless the engine already has one,
        /// the project named in the communication setup is opened in the engine and its nodes
        /// started.
        /// </summary>
        public static void STARTUP_startADSCOMM(ScriptRunner* sr)
        {
            VWF.VWF_Model.vwfLibInterface.NodeMessageEvent -= vwfLibInterface_NodeMessageEvent;
            VWF.VWF_Model.vwfLibInterface.NodeMessageEvent += vwfLibInterface_NodeMessageEvent;
            Runner(sr).MessageSent -= Runner_MessageSent;
            Runner(sr).MessageSent += Runner_MessageSent;
            string project = ComSetup.AdsProjectFile;
            string name = string.Empty, description = string.Empty;
            if (NativeMethodAccessors.GetNodeCount() == 0 && project.Length > 0 && File.Exists(project))
            {
                NativeMethodAccessors.OpenProject(project, ref name, ref description);
            }
            if (NativeMethodAccessors.GetNodeCount() > 0 && NativeMethodAccessors.GetNveStatus() != NveStatus.Running)
            {
                NativeMethodAccessors.StartNode(0);
            }
            if (NativeMethodAccessors.GetNveStatus() == NveStatus.Running)
            {
                Form1.staticForm1.SetLabelTextAndState("comState", "ADS Connected", 4);
            }
            else
            {
                Form1.staticForm1.SetLabelTextAndState("comState", "ADS Not Running", 3);
            }
        }

        /// <summary>
        /// Starts communications with the test machines (TM), the simulation's AT control nodes:
        /// the form is called back when at least one of them runs, or when none does.
        /// </summary>
        public static void STARTUP_startTMCOMM(ScriptRunner* sr)
        {
            Form1 form = Form1.staticForm1;
            if (NativeMethodAccessors.ATNumControlNodes() > 0 && NativeMethodAccessors.GetNumControlNodesRunning() > 0)
            {
                VWF.AT.LocalVariableManager.Instance.TotalNumNCEs = NativeMethodAccessors.ATNumControlNodes().ToString();
                LoadScriptData();
                form.SetLabelTextAndState("comState", "Connected", 1);
                form.CommsHaveStartedCallback();
            }
            else
            {
                form.SetLabelTextAndState("comState", "No TM control nodes", 3);
                form.CommsFailedToStartCallBack();
            }
        }

        /// <summary>
        /// Lists each AT control node's variables (node n at n-1) for the step editors and the
        /// validator: its GAP variables and tunables (access "*"), its switches by kind and its
        /// communications channels.
        /// </summary>
        private static void LoadScriptData()
        {
            VWF.AT.ScriptData.ClearCollections();
            commsTypes.Clear();
            VWF.AT.ScriptData data = VWF.AT.ScriptData.Instance;
            for (int n = 1; n <= NativeMethodAccessors.ATNumControlNodes(); n++)
            {
                uint nid = NativeMethodAccessors.ATNodeId(n);
                ObservableCollection<string> gap = new ObservableCollection<string>(), tunables = new ObservableCollection<string>();
                string name, value, type, access, extra;
                int ovrd;
                for (int i = 0; NativeMethodAccessors.GetGapVar(nid, i, out name, out value, out type, out access); i++)
                {
                    gap.Add(name);
                    if (access == "*")
                    {
                        tunables.Add(name);
                    }
                }
                data.VariableListsGAP.Add(gap);
                data.VariableListsGAPTune.Add(tunables);
                data.VariableMapsInSwExtra.Add(new Dictionary<string, string>());
                data.VariableMapsOutSwExtra.Add(new Dictionary<string, string>());
                data.VariableListsInSw.Add(new ObservableCollection<string>());
                data.VariableListsOutSw.Add(new ObservableCollection<string>());
                for (int i = 0; NativeMethodAccessors.GetGapInSw(nid, i, out name, out value, out ovrd, out extra); i++)
                {
                    data.VariableListsInSw[n - 1].Add(name);
                    data.VariableMapsInSwExtra[n - 1][name.ToUpper()] = extra;
                }
                for (int i = 0; NativeMethodAccessors.GetGapOutSw(nid, i, out name, out value, out ovrd, out extra); i++)
                {
                    data.VariableListsOutSw[n - 1].Add(name);
                    data.VariableMapsOutSwExtra[n - 1][name.ToUpper()] = extra;
                }
                data.VariableListsXrefInSw.Add(new ObservableCollection<string>());
                for (int i = 0; NativeMethodAccessors.GetGapXrefIn(nid, i, out name, out value, out ovrd); i++)
                {
                    data.VariableListsXrefInSw[n - 1].Add(name);
                }
                data.VariableListsXrefOutSw.Add(new ObservableCollection<string>());
                for (int i = 0; NativeMethodAccessors.GetGapXrefOut(nid, i, out name, out value, out ovrd); i++)
                {
                    data.VariableListsXrefOutSw[n - 1].Add(name);
                }
                ObservableCollection<string> comms = new ObservableCollection<string>();
                for (uint i = 0; i < NativeMethodAccessors.GetNumCommsNames(nid); i++)
                {
                    string comm = string.Empty;
                    NativeMethodAccessors.GetCommName(nid, i, ref comm);
                    comms.Add(comm);
                }
                data.VariableListsModbus.Add(comms);
                // A node with no channels still gets one entry: the editor reads the first entry's
                // type for a name typed in.
                commsTypes.Add(comms.Select(comm => CommType(nid, comm)).DefaultIfEmpty("M").ToArray());
                data.VariableListsAllComms.Add(new ObservableCollection<string>(new string[] { "ALL_COMMS", "SERVLINK" }.Concat(comms)));
            }
        }

        /// <summary>
        /// "S" when the channel is one of the node's Modbus slaves, else "M": the node's port
        /// settings (portset.cfg) name the slaves portname0 to portname999 and the masters from
        /// portname1000 on.
        /// </summary>
        private static string CommType(uint nid, string comm)
        {
            string section, setting;
            for (uint s = 1; s <= NativeMethodAccessors.GetNodeSectionCount(nid); s++)
            {
                if (!NativeMethodAccessors.GetNodeSectionName(nid, s, out section) || section != "portset.cfg")
                {
                    continue;
                }
                for (uint i = 1; NativeMethodAccessors.GetNodeSettingName(nid, s, i, out setting); i++)
                {
                    string def = string.Empty, type = string.Empty, descr = string.Empty, unit = string.Empty, min = string.Empty, max = string.Empty;
                    int index;
                    if (setting.StartsWith("portname", StringComparison.OrdinalIgnoreCase) && int.TryParse(setting.Substring(8), out index) &&
                        NativeMethodAccessors.GetNodeCfgItemSettingEx(nid, section, setting, ref def, ref type, ref descr, ref unit, ref min, ref max) == comm)
                    {
                        return index < 1000 ? "S" : "M";
                    }
                }
            }
            return "M";
        }

        /// <summary>
        /// Shows the engine's model time in the form's clock (hours:minutes:seconds).
        /// </summary>
        public static void UpdateModelTime()
        {
            TimeSpan time = TimeSpan.FromSeconds(VWF.VWF_Model.vwfLibInterface.SystemTime);
            IntPtr text = Marshal.StringToHGlobalAnsi(string.Format("{0:00}:{1:00}:{2:00.0}", (int)time.TotalHours, time.Minutes, time.Seconds + time.Milliseconds / 1000.0));
            Form1.UpdateTime((sbyte*)text);
            Marshal.FreeHGlobal(text);
        }
        #endregion

        #region Combo fillers
        /// <summary>
        /// Lists the control nodes and shows nceNumberString, or the first node when it is empty.
        /// </summary>
        public static void InitNceNumberCombo(ComboBox combo, List<string> availableNCENumbers, string nceNumberString)
        {
            combo.Items.Clear();
            if (availableNCENumbers != null)
            {
                combo.Items.AddRange(availableNCENumbers.ToArray());
            }
            if (!String.IsNullOrEmpty(nceNumberString))
            {
                combo.Text = nceNumberString;
            }
            else if (combo.Items.Count > 0)
            {
                combo.SelectedIndex = 0;
            }
        }

        public static void InitErrorActionCombo(ComboBox combo, string errorActString)
        {
            InitFixedCombo(combo, Enum.GetNames(typeof(ErrorAction)), errorActString, ErrorAction.STOPALL.ToString());
        }

        public static void InitOvrdTypeCombo(ComboBox combo, string overrideTypeString)
        {
            InitFixedCombo(combo, Enum.GetNames(typeof(OvrdTypes)), overrideTypeString, OvrdTypes.OVERRIDE.ToString());
        }

        private static void InitFixedCombo(ComboBox combo, string[] names, string value, string defaultValue)
        {
            combo.Items.Clear();
            combo.Items.AddRange(names);
            combo.SelectedItem = Array.IndexOf(names, value) >= 0 ? value : defaultValue;
        }

        /// <summary>
        /// Lists the local variables, as &lt;NAME&gt;, and shows localVarString.
        /// </summary>
        public static void InitLocalVarCombo(ComboBox combo, string localVarString)
        {
            combo.Items.Clear();
            foreach (string name in LocalVariableNames())
            {
                combo.Items.Add("<" + name + ">");
            }
            combo.Text = localVarString;
        }

        /// <summary>
        /// Lists the task names the scripts use and shows uniqueNameString.
        /// </summary>
        public static void InitTaskNameCombo(ComboBox combo, string uniqueNameString)
        {
            combo.Items.Clear();
            foreach (string name in LocalVariables().TaskNames.Keys)
            {
                combo.Items.Add(name);
            }
            combo.Text = uniqueNameString;
        }

        /// <summary>
        /// The control node numbers of the engine's project, "1" to the number of AT nodes.
        /// </summary>
        public static List<string> AvailableNceNumbers()
        {
            List<string> numbers = new List<string>();
            for (int i = 1; i <= NativeMethodAccessors.ATNumControlNodes(); i++)
            {
                numbers.Add(i.ToString());
            }
            return numbers;
        }

        public static List<string> LocalVariableNames()
        {
            List<string> names = new List<string>();
            foreach (VWF.AT.LocalVariableData v in LocalVariables().LocalVariables)
            {
                names.Add(v.VarName);
            }
            return names;
        }
        #endregion

        #region Value selection
        /// <summary>
        /// Lets the user pick a local variable (or add one) for combo.
        /// </summary>
        public static void SelectLocalVariable(ComboBox combo)
        {
            LocalVariableSelector selector = new LocalVariableSelector(VWF.AT.LocalVariableManager.StripBrackets(combo.Text));
            if (selector.ShowDialog() == DialogResult.OK)
            {
                InitLocalVarCombo(combo, "<" + selector.GetSelectedVariable() + ">");
            }
            selector.Dispose();
        }

        /// <summary>
        /// Shows the value selector for node nceNumber; the four flags, in order, are the
        /// selector's pages to offer (ControlVarSelector.DisplayChoices: tunables only, switches
        /// only, constants, local variables). The chosen value goes into textBox and its kind
        /// into typeLabel.
        /// </summary>
        public static void SelectValueFromSelector(ControlVarSelector selector, TextBox textBox, Label typeLabel,
            bool showSourceValues, bool showDestValues, bool showDestVectors, bool showConversions, string nceNumber)
        {
            int node;
            if (!int.TryParse(nceNumber, out node))
            {
                node = 0;
            }
            selector.UpdateLocalVariables();
            selector.FillList(node);
            selector.DisplayChoices(showSourceValues, showDestValues, showDestVectors, showConversions);
            selector.SetSelectedString(textBox.Text, ControlVarSelector.TabNameOfType(typeLabel.Text));
            if (selector.ShowDialog() == DialogResult.OK)
            {
                textBox.Text = selector.GetSelectedString();
                typeLabel.Text = ControlVarSelector.TypeOfTabName(selector.GetSelectedTabName());
            }
        }

        /// <summary>
        /// Shows in typeLabel the kind of value typed into the sender text box for the node in
        /// nceNumberCombo.
        /// </summary>
        public static void VarNameTextBox_TextChanged(object sender, Label typeLabel, ComboBox nceNumberCombo)
        {
            typeLabel.Text = GetVarTypeString(((TextBox)sender).Text, nceNumberCombo.Text);
        }

        /// <summary>
        /// The kind of a value: a number is a CONSTANT, &lt;NAME&gt; a local variable, a switch or
        /// tunable name of the node its switch or tunable type, any other name a GAP block.
        /// </summary>
        public static string GetVarTypeString(string name, string nceNumberString)
        {
            name = name.Trim();
            if (name.Length == 0)
            {
                return string.Empty;
            }
            double d;
            if (double.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return VarTypes.CONSTANT.ToString();
            }
            if (name.StartsWith("<") && name.EndsWith(">"))
            {
                return VarTypes.LOCALSTRING.ToString();
            }
            VWF.AT.ScriptData data = VWF.AT.ScriptData.Instance;
            int node;
            if (int.TryParse(nceNumberString, out node) && node >= 1)
            {
                if (Listed(data.VariableListsInSw, node, name)) return VarTypes.INPUTSWITCH.ToString();
                if (Listed(data.VariableListsOutSw, node, name)) return VarTypes.OUTPUTSWITCH.ToString();
                if (Listed(data.VariableListsXrefInSw, node, name)) return VarTypes.XREFINSWITCH.ToString();
                if (Listed(data.VariableListsXrefOutSw, node, name)) return VarTypes.XREFOUTSWITCH.ToString();
                if (Listed(data.VariableListsGAPTune, node, name)) return VarTypes.GAPTUNABLE.ToString();
            }
            return VarTypes.GAPBLOCK.ToString();
        }

        private static bool Listed(List<System.Collections.ObjectModel.ObservableCollection<string>> lists, int node, string name)
        {
            if (node > lists.Count)
            {
                return false;
            }
            foreach (string s in lists[node - 1])
            {
                if (String.Compare(s, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Index into per-node lists (node n is entry n-1) of the node typed in a combo; the first
        /// entry when it is not a node number in range.
        /// </summary>
        public static int NodeIndex(string nceNumberString, int count)
        {
            int node;
            if (int.TryParse(nceNumberString, out node) && node >= 1 && node <= count)
            {
                return node - 1;
            }
            return 0;
        }

        /// <summary>
        /// Empty when calculation is one the engine can work out using only V1 to V
        /// numVariables; else what is wrong with it.
        /// </summary>
        public static string ValidateCalculation(string calculation, int numVariables)
        {
            for (int i = numVariables + 1; i <= 6; i++)
            {
                string v = "V" + i.ToString();
                if (calculation.IndexOf(v, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return v + " is not one of the variables.";
                }
            }
            return VWF.AT.AT_Utils.CheckExpression(calculation);
        }
        #endregion

        /// <summary>
        /// fullPath relative to projectScriptLocation when it lies in that folder, else unchanged
        /// (an empty box stays empty).
        /// </summary>
        public static string ConvertFullToRelative(string fullPath, string projectScriptLocation)
        {
            if (String.IsNullOrEmpty(fullPath) || String.IsNullOrEmpty(projectScriptLocation))
            {
                return fullPath;
            }
            return VWF.AT.AT_Utils.ConvertFullToRelative(fullPath, projectScriptLocation);
        }

        /// <summary>
        /// Goes, in the GAP tool, to the block named in the text box the "--> GAP" menu was
        /// opened on.
        /// </summary>
        public static void GAPToolStripMenuItem_Click(object sender)
        {
            Control source = ((ContextMenuStrip)((ToolStripMenuItem)sender).Owner).SourceControl;
            string errorMessage;
            if (!GapApiMethods.GoToBlockByName(source.Text, gapFileName, out errorMessage))
            {
                MessageBox.Show(errorMessage, "GAP", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
