using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace VWF.AT.Commands
{
    /// <summary>
    /// Sets control variables of a control node from a file of the script folder: one
    /// NAME=VALUE (or NAME,VALUE) per line; a NAME is a GAP variable or else a switch of the node.
    /// </summary>
    public class SetVarFileCommand : BaseCommand
    {
        static readonly VarTypes[] Kinds = { VarTypes.GAPBLOCK, VarTypes.INPUTSWITCH, VarTypes.OUTPUTSWITCH, VarTypes.XREFINSWITCH, VarTypes.XREFOUTSWITCH };

        public SetVarFileCommand(string fileName, string controlNumber)
            : base(CommandId.CMD_SETVAR_FILE, "SETVAR_FILE", controlNumber, true, string.Empty)
        {
            FileName = fileName;
        }

        public override string Description => $"SETVAR_FILE {FileName}";

        bool Exists(ScriptRunner runner, string name, VarTypes kind)
        {
            try
            {
                runner.GetValue(name, kind, ControlNumber);
                return true;
            }
            catch (ATException)
            {
                return false;
            }
        }

        public override ExecResult Execute(ScriptRunner runner)
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(AT_Utils.GetFullPath(Config.Config.Instance.ProjectScriptLocation, FileName));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return runner.StepFailed(this, $"SETVAR_FILE: cannot read \"{FileName}\": {e.Message}");
            }
            var count = 0;
            foreach (var p in lines.Select(l => l.Split(new[] { '=', ',' }, 2)).Where(p => p.Length == 2 && p[0].Trim().Length > 0))
            {
                var name = p[0].Trim();
                if (!double.TryParse(p[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                {
                    if (!AT_Utils.TryParseBoolean(p[1], out var b)) { throw new ATException($"\"{p[1].Trim()}\" for {name} is not a number"); }
                    value = b ? 1 : 0;
                }
                var kind = Kinds.FirstOrDefault(k => Exists(runner, name, k));
                runner.SetValue(name, kind, ControlNumber, value, OvrdTypes.OVERRIDE);
                count++;
            }
            Logger.Instance.LogText($"{Description}: {count} variables set", LogType.LOG_NORMAL, Id);
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            if (!validator.ControlNumberValid(ControlNumber)) { return "Invalid Control Node Number"; }
            if (string.IsNullOrEmpty(FileName) || AT_Utils.InvalidName(FileName, false)) { return "Invalid File Name"; }
            return File.Exists(AT_Utils.GetFullPath(Config.Config.Instance.ProjectScriptLocation, FileName)) ? string.Empty : $"File \"{FileName}\" not found";
        }
    }
}
