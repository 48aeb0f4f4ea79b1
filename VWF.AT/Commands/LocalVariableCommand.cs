using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VWF.AT.Commands
{
    /// <summary>
    /// Sets the local variable Var0 to the text Val0, or to the value of local variable &lt;X&gt;
    /// when Val0 names one. With UseFile the variables come from a file of the script folder,
    /// named without its extension (.csv, .int or .scd): one NAME,VALUE per line.
    /// </summary>
    public class LocalVariableCommand : BaseCommand
    {
        static readonly string[] Extensions = { string.Empty, ".csv", ".int", ".scd" };

        public LocalVariableCommand(string var0, string val0, bool useFile, string fileName)
            : base(CommandId.CMD_LOCALVARIABLE, "LOCALVARIABLE", string.Empty, true, string.Empty)
        {
            Var0 = var0;
            Var0Type = VarTypes.LOCALSTRING;
            Val0 = val0;
            UseFile = useFile;
            FileName = fileName;
        }

        public override string Description => UseFile ? $"LOCALVARIABLE FILE {FileName}" : $"LOCALVARIABLE {Var0} = {Val0}";

        string FullPath => Extensions.Select(x => Path.Combine(Config.Config.Instance.ProjectScriptLocation, FileName + x)).FirstOrDefault(File.Exists);

        /// <summary>
        /// The NAME,VALUE pairs of the file; null when it cannot be read.
        /// </summary>
        List<StringPair> ReadFile()
        {
            var path = FullPath;
            if (path == null) { return null; }
            try
            {
                return File.ReadAllLines(path).Select(l => l.Split(new[] { ',' }, 2)).Where(p => p.Length == 2 && p[0].Trim().Length > 0)
                    .Select(p => new StringPair(p[0].Trim(), p[1].Trim())).ToList();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return null;
            }
        }

        public override ExecResult Execute(ScriptRunner runner)
        {
            var lvm = LocalVariableManager.Instance;
            if (UseFile)
            {
                var pairs = ReadFile();
                if (pairs == null) { return runner.StepFailed(this, $"LOCALVARIABLE: cannot read file \"{FileName}\""); }
                foreach (var p in pairs) { lvm.SetVariable(p.Item1, p.Item2); }
                Logger.Instance.LogText($"{Description}: {pairs.Count} variables set", LogType.LOG_NORMAL, Id);
                return ExecResult.Pass;
            }
            var value = Val0;
            if (LocalVariableManager.StripBrackets(value) != value.Trim() && !lvm.GetVariable(value, out value))
            {
                return runner.StepFailed(this, $"LOCALVARIABLE: unknown local variable {Val0}");
            }
            lvm.SetVariable(Var0, value);
            Logger.Instance.LogText($"LOCALVARIABLE {Var0} = {value}", LogType.LOG_NORMAL, Id);
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            if (UseFile)
            {
                if (string.IsNullOrEmpty(FileName)) { return "Empty File Name"; }
                var pairs = ReadFile();
                if (pairs == null) { return $"Local variable file \"{FileName}\" not found"; }
                foreach (var p in pairs) { validator.NoteLocal(p.Item1); }
                return string.Empty;
            }
            if (string.IsNullOrEmpty(Var0)) { return "Invalid Local Variable"; }
            if (Var0.Contains("<") || Var0.Contains(">")) { return "The Local Variable name cannot have a '<' or '>' character."; }
            if (string.IsNullOrEmpty(Val0)) { return "Invalid Value"; }
            if (LocalVariableManager.StripBrackets(Val0) != Val0.Trim() && !validator.LocalVariableKnown(Val0)) { return $"Unknown local variable \"{Val0}\""; }
            return string.Empty;
        }
    }
}
