using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VWF.AT.Commands;

namespace VWF
{
    /// <summary>
    /// Kind of an entry of the script folder: a folder, a script, the always-run script.
    /// </summary>
    public enum ScriptTreeNode { DIRECTORY, SCRIPT_FILE, DEFAULT_FILE, File = SCRIPT_FILE, InitFile = DEFAULT_FILE }
}

namespace VWF.AT
{
    public class StringList : List<string>
    {
        public StringList() { }
        public StringList(IEnumerable<string> items) : base(items) { }
    }

    /// <summary>
    /// A name and its value: a CALL or SUBROUTINE parameter, a TABLE point. The step editor's grids
    /// edit both in place.
    /// </summary>
    public class StringPair
    {
        public StringPair(string item1, string item2) { Item1 = item1; Item2 = item2; }

        public string Item1 { get; set; }

        public string Item2 { get; set; }
    }

    public class StringPairList : List<StringPair> { }

    /// <summary>
    /// A subroutine script's name and the names of its parameters.
    /// </summary>
    public class SubroutinePair : Tuple<string, StringList>
    {
        public SubroutinePair(string name, StringList parameters) : base(name, parameters) { }
    }

    public class SubroutineList : List<SubroutinePair> { }

    /// <summary>
    /// Step positions (0 based) of a script's breakpoints.
    /// </summary>
    public class BreakpointList : List<int> { }

    /// <summary>
    /// A script file of the project folder, as ReloadScriptDictionary finds it.
    /// </summary>
    public class ScriptFileInfo
    {
        public string ScriptName { get; set; } = string.Empty;
        public string FullPath { get; set; } = string.Empty;
        public ScriptTreeNode NodeType { get; set; } = ScriptTreeNode.SCRIPT_FILE;
        public bool IsSubroutine { get; set; }
        public StringList Parameters { get; set; } = new StringList();
    }

    public enum FileSaveOptions { FILESAVE_YES, FILESAVE_NO, FILESAVE_YES_TO_ALL, FILESAVE_NO_TO_ALL, FILESAVE_CANCEL }

    public enum RunStateEnum { NOT_RUNNING, RunStateRunning, RUN_TO_BREAKPOINT, INIT_RUN_LINE }

    /// <summary>
    /// A node's answer to an AT message, in managed form.
    /// </summary>
    public class MessageResponse
    {
        public uint MsgId { get; set; }
        public int Result { get; set; }
        public double Value { get; set; }

        public static explicit operator MessageResponse(MessageResponseUnsafe msg)
        {
            return new MessageResponse { MsgId = msg.MsgId, Result = msg.Result, Value = msg.Value };
        }
    }

    /// <summary>
    /// Variable names of each control node (one entry per AT/GAP node, in node order), filled by
    /// NodeDataService.PopulateATScriptData and read by the step editors and the runner.
    /// </summary>
    public class ScriptData
    {
        public static ScriptData Instance { get; } = new ScriptData();

        public List<ObservableCollection<string>> VariableListsGAP { get; } = new List<ObservableCollection<string>>();
        public List<ObservableCollection<string>> VariableListsGAPTune { get; } = new List<ObservableCollection<string>>();
        public List<ObservableCollection<string>> VariableListsInSw { get; } = new List<ObservableCollection<string>>();
        public List<List<string>> VariableListsInSwNoSpaces { get; } = new List<List<string>>();
        public List<Dictionary<string, string>> VariableMapsInSwExtra { get; } = new List<Dictionary<string, string>>();
        public List<ObservableCollection<string>> VariableListsOutSw { get; } = new List<ObservableCollection<string>>();
        public List<List<string>> VariableListsOutSwNoSpaces { get; } = new List<List<string>>();
        public List<Dictionary<string, string>> VariableMapsOutSwExtra { get; } = new List<Dictionary<string, string>>();
        public List<ObservableCollection<string>> VariableListsXrefInSw { get; } = new List<ObservableCollection<string>>();
        public List<ObservableCollection<string>> VariableListsXrefOutSw { get; } = new List<ObservableCollection<string>>();
        public List<ObservableCollection<string>> VariableListsModbus { get; } = new List<ObservableCollection<string>>();
        public List<ObservableCollection<string>> VariableListsAllComms { get; } = new List<ObservableCollection<string>>();

        public static void ClearCollections()
        {
            var sd = Instance;
            sd.VariableListsGAP.Clear(); sd.VariableListsGAPTune.Clear();
            sd.VariableListsInSw.Clear(); sd.VariableListsInSwNoSpaces.Clear(); sd.VariableMapsInSwExtra.Clear();
            sd.VariableListsOutSw.Clear(); sd.VariableListsOutSwNoSpaces.Clear(); sd.VariableMapsOutSwExtra.Clear();
            sd.VariableListsXrefInSw.Clear(); sd.VariableListsXrefOutSw.Clear();
            sd.VariableListsModbus.Clear(); sd.VariableListsAllComms.Clear();
        }

        /// <summary>
        /// The spreadsheet's extra text of a switch (empty for anything that is not a switch or
        /// has none). controlNumber is the 1-based control node number.
        /// </summary>
        public string GetSwitchExtraData(string varName, string controlNumber, string varType)
        {
            if (string.IsNullOrEmpty(varName) || !int.TryParse(controlNumber, out var n) || n < 1) { return string.Empty; }
            List<Dictionary<string, string>> maps;
            var type = BaseCommand.GetVarTypeHelper(varType);
            if (type == VarTypes.INPUTSWITCH) { maps = VariableMapsInSwExtra; }
            else if (type == VarTypes.OUTPUTSWITCH) { maps = VariableMapsOutSwExtra; }
            else { return string.Empty; }
            if (n > maps.Count) { return string.Empty; }
            return maps[n - 1].TryGetValue(varName.ToUpper(), out var extra) ? extra : string.Empty;
        }
    }
}
