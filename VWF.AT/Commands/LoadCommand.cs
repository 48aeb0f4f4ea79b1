using System.Text.RegularExpressions;
using System.Xml;

namespace VWF.AT.Commands
{
    /// <summary>
    /// Restores the model from a snapshot (.nsi) saved by SAVE or the program, with or without
    /// the switches' values. A name may hold local variables, e.g. "snap_&lt;RUN&gt;".
    /// </summary>
    public class LoadCommand : BaseCommand
    {
        public LoadCommand(string snapshotName, bool loadSwitches) : base(CommandId.CMD_LOAD, "LOAD", string.Empty, true, string.Empty)
        {
            FileName = snapshotName;
            LoadSwitches = loadSwitches;
        }

        public bool LoadSwitches { get; set; }

        public override string Description => $"LOAD {FileName}" + (LoadSwitches ? " (with switch values)" : string.Empty);

        public override ExecResult Execute(ScriptRunner runner)
        {
            var name = ExpandLocals(FileName);
            if (!NativeMethodAccessors.LoadSnapshot(name, LoadSwitches)) { return runner.StepFailed(this, $"LOAD: cannot load snapshot \"{name}\""); }
            Logger.Instance.LogText($"LOAD {name}: model time {AT_Utils.FormatValue(runner.ModelTime)} s", LogType.LOG_NORMAL, Id);
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator) => ValidateSnapshotName(FileName);

        /// <summary>
        /// A snapshot name has no folder; a name without local variables has at most 89 characters.
        /// </summary>
        internal static string ValidateSnapshotName(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Contains("/") || name.Contains("\\")) { return "Invalid Snapshot Name entered"; }
            var open = name.IndexOf('<');
            if (open > -1 && name.LastIndexOf('>') > open) { return string.Empty; }
            return name.Length > 89 ? "Name greater than 89" : string.Empty;
        }

        /// <summary>
        /// The text with each &lt;NAME&gt; of a known local variable replaced by its value.
        /// </summary>
        internal static string ExpandLocals(string text) =>
            Regex.Replace(text ?? string.Empty, "<([^<>]+)>", m => LocalVariableManager.Instance.GetVariable(m.Groups[1].Value, out var v) ? v : m.Value);

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("LoadSwitches", LoadSwitches ? "true" : "false");
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            LoadSwitches = e.GetAttribute("LoadSwitches") == "true";
        }
    }
}
