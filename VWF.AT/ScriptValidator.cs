using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using VWF.AT.Commands;

namespace VWF.AT
{
    /// <summary>
    /// Checks a script before it runs: every step's own checks (control number, variables known
    /// to the project, values, expressions) and that its blocks are closed. The mistakes found are
    /// listed by GetErrorSummary.
    /// </summary>
    public class ScriptValidator
    {
        readonly List<LogData> _errors = new List<LogData>();

        /// <summary>
        /// Local variables the script sets before the step being checked.
        /// </summary>
        readonly HashSet<string> _locals = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Blocks (IF, ELSEIF, ELSE, LOOP steps) open at the step being checked, innermost last.
        /// </summary>
        readonly List<BaseCommand> _blocks = new List<BaseCommand>();

        /// <summary>
        /// The innermost block open at the step being checked (null at the top level).
        /// </summary>
        public BaseCommand OpenBlock => _blocks.LastOrDefault();

        public bool InLoop => _blocks.Any(b => b is LoopCommand);

        public List<LogData> GetErrorSummary() => _errors;

        /// <summary>
        /// Checks a script by name ("name" or "name.xml"): the copy in memory when it is open,
        /// else its file in the script folder.
        /// </summary>
        public bool ValidateScript(string scriptName)
        {
            _errors.Clear();
            var cfg = Config.Config.Instance;
            var name = Path.GetFileNameWithoutExtension(scriptName);
            CommandList cl;
            if (cfg.CheckScriptOpen(name))
            {
                cl = cfg.GetScript(name);
            }
            else
            {
                var sfi = cfg.GetScriptFileInfoForName(name);
                if (sfi == null) { ScriptParser.ReloadScriptDictionary(); sfi = cfg.GetScriptFileInfoForName(name); }
                var sp = new ScriptParser();
                bool a = true, b = false;
                if (sfi == null || !sp.LoadFile(sfi.FullPath, ScriptParser.SwitchInfoUpdateType.SWITCHINFOUPDATE_NONE, ref a, ref b))
                {
                    AddError($"Script \"{name}\" not found", 0, name);
                    return false;
                }
                cl = sp.Commands;
            }
            return ValidateCommands(name, cl);
        }

        public bool ValidateCommands(string name, CommandList cl)
        {
            _locals.Clear();
            _blocks.Clear();
            var depth = 0;
            for (var i = 0; i < cl.Count; i++)
            {
                var cmd = cl[i];
                if (cmd.IsDummy || !cmd.Enabled) { continue; }
                var err = cmd.Validate(this);
                if (!string.IsNullOrEmpty(err)) { AddError($"{cmd.CmdName}: {err}", i, name); }
                depth += cmd.IndentBefore;
                if (depth < 0)
                {
                    AddError($"{cmd.CmdName} has no block to close", i, name);
                    depth = 0;
                }
                depth += cmd.IndentAfter;
                if (cmd.IndentBefore < 0 && _blocks.Count > 0) { _blocks.RemoveAt(_blocks.Count - 1); }
                if (cmd.IndentAfter > 0) { _blocks.Add(cmd); }
                if (cmd.Var0Type == VarTypes.LOCALSTRING && !string.IsNullOrEmpty(cmd.Var0)) { _locals.Add(LocalVariableManager.StripBrackets(cmd.Var0)); }
                if (!string.IsNullOrEmpty(cmd.LocalVarName) && cmd.Id != CommandId.CMD_VERIFY) { _locals.Add(LocalVariableManager.StripBrackets(cmd.LocalVarName)); }
            }
            if (depth > 0) { AddError("A block is not closed at the end of the script", cl.Count - 1, name); }
            return _errors.Count == 0;
        }

        void AddError(string line, int lineNumber, string fileName) =>
            _errors.Add(new LogData { Line = line, LineType = LogType.LOG_ERROR, ScriptLineNumber = lineNumber, ScriptFileName = fileName });

        int NumControlNodes()
        {
            var n = ScriptData.Instance.VariableListsGAP.Count;
            return n > 0 ? n : NativeMethodAccessors.ATNumControlNodes();
        }

        /// <summary>
        /// A control number is a node number of the project, or a local variable &lt;NAME&gt;.
        /// </summary>
        public bool ControlNumberValid(string controlNumber)
        {
            if (string.IsNullOrEmpty(controlNumber)) { return false; }
            if (LocalVariableManager.StripBrackets(controlNumber) != controlNumber.Trim()) { return LocalVariableKnown(controlNumber); }
            return int.TryParse(controlNumber, out var n) && n >= 1 && n <= NumControlNodes();
        }

        /// <summary>
        /// A local variable the script sets from here on.
        /// </summary>
        public void NoteLocal(string name) => _locals.Add(LocalVariableManager.StripBrackets(name));

        /// <summary>
        /// MODEL TIME is known too: the runner sets it to the model time before each step.
        /// </summary>
        public bool LocalVariableKnown(string name) =>
            _locals.Contains(LocalVariableManager.StripBrackets(name)) || LocalVariableManager.Instance.IsVariableKnown(name) ||
            LocalVariableManager.StripBrackets(name).Equals("MODEL TIME", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// A constant is a number or T/F/TRUE/FALSE; a local variable must be set before or known;
        /// a control variable must be one of the control node's variables of that kind.
        /// </summary>
        public bool VariableKnown(string name, VarTypes type, string controlNumber)
        {
            var local = LocalVariableManager.StripBrackets(name) != name.Trim();
            if (type == VarTypes.CONSTANT && !local)
            {
                return AT_Utils.TryParseBoolean(name, out _) || double.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
            }
            if (type == VarTypes.LOCALSTRING || local) { return LocalVariableKnown(name); }
            if (!int.TryParse(controlNumber, out var n) || n < 1) { return true; }
            var sd = ScriptData.Instance;
            if (sd.VariableListsGAP.Count >= n)
            {
                switch (type)
                {
                    case VarTypes.GAPTUNABLE: return sd.VariableListsGAPTune[n - 1].Contains(name);
                    case VarTypes.INPUTSWITCH: return sd.VariableListsInSw[n - 1].Contains(name);
                    case VarTypes.OUTPUTSWITCH: return sd.VariableListsOutSw[n - 1].Contains(name);
                    case VarTypes.XREFINSWITCH: return sd.VariableListsXrefInSw[n - 1].Contains(name);
                    case VarTypes.XREFOUTSWITCH: return sd.VariableListsXrefOutSw[n - 1].Contains(name);
                    default: return sd.VariableListsGAP[n - 1].Contains(name);
                }
            }
            return NativeMethodAccessors.ATGetVarValue(n, ScriptRunner.Kind(type), name, out _);
        }
    }
}
