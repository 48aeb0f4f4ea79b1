using System.IO;
using System.Linq;

namespace VWF.AT.Commands
{
    /// <summary>
    /// Runs another script (a subroutine) and comes back. Each parameter NAME=VALUE sets the
    /// local variable NAME before the call; a value &lt;X&gt; passes local variable X's value.
    /// The called script's name is kept in UniqueName.
    /// </summary>
    public class CallCommand : BaseCommand
    {
        public CallCommand(string callName, ErrorAction errorAction, StringPairList parameters)
            : base(CommandId.CMD_CALL, "CALL", string.Empty, true, string.Empty)
        {
            UniqueName = callName;
            ErrorAction = errorAction;
            if (parameters != null) { Parameters.AddRange(parameters); }
        }

        public string CallName => UniqueName;

        public override string Description =>
            $"CALL {CallName}" + (Parameters.Count > 0 ? "(" + string.Join(", ", Parameters.Select(p => $"{p.Item1}={p.Item2}")) + ")" : string.Empty);

        public override ExecResult Execute(ScriptRunner runner)
        {
            var cfg = Config.Config.Instance;
            var cl = cfg.GetScript(CallName);
            if (!cfg.CheckScriptOpen(CallName))
            {
                var sfi = cfg.GetScriptFileInfoForName(CallName);
                if (sfi == null) { ScriptParser.ReloadScriptDictionary(); sfi = cfg.GetScriptFileInfoForName(CallName); }
                var sp = new ScriptParser();
                bool upToDate = true, changed = false;
                if (sfi == null || !sp.LoadFile(sfi.FullPath, ScriptParser.SwitchInfoUpdateType.SWITCHINFOUPDATE_NONE, ref upToDate, ref changed))
                {
                    return runner.StepFailed(this, $"CALL: script \"{CallName}\" not found");
                }
                cl = sp.Commands;
                cfg.UpdateScriptNoSubs(CallName, cl);
                cfg.UpdateScript(CallName, cl);
                ViewModelEvents.SetCommandVecForNewTab(CallName, Path.GetDirectoryName(sfi.FullPath), sfi.FullPath, Config.Config.CopyCommandVec(cl), false, true);
            }
            var lvm = LocalVariableManager.Instance;
            foreach (var p in Parameters)
            {
                var value = p.Item2 ?? string.Empty;
                if (LocalVariableManager.StripBrackets(value) != value.Trim() && !lvm.GetVariable(value, out value))
                {
                    return runner.StepFailed(this, $"CALL: unknown local variable {p.Item2}");
                }
                lvm.SetVariable(p.Item1, value);
            }
            Logger.Instance.LogText(Description, LogType.LOG_NORMAL, Id);
            var caller = cfg.GetScriptName();
            cfg.PushScript(CallName, cfg.GetScriptFileInfoForName(CallName)?.FullPath ?? string.Empty);
            Logger.Instance.LogIndent();
            var result = runner.RunCommands(CallName, cl);
            Logger.Instance.LogUnindent();
            cfg.PopScript();
            runner.NextInstruction = cfg.GetScriptInstruction() + 1;
            if (result == ExecResult.Pass) { return ExecResult.Pass; }
            return runner.StopAllRequested ? ExecResult.Stop : runner.StepFailed(this, $"CALL: script \"{CallName}\" stopped (called from \"{caller}\")");
        }

        public override string Validate(ScriptValidator validator)
        {
            if (AT_Utils.InvalidName(CallName)) { return "Invalid Sub-Script Name"; }
            if (Parameters.Any(p => string.IsNullOrEmpty(p.Item2))) { return "Invalid CALL parameter value"; }
            var cfg = Config.Config.Instance;
            if (cfg.GetScriptFileInfoForName(CallName) == null) { ScriptParser.ReloadScriptDictionary(); }
            return cfg.GetScriptFileInfoForName(CallName) == null && !cfg.CheckScriptOpen(CallName) ? $"Script \"{CallName}\" not found" : string.Empty;
        }
    }
}
