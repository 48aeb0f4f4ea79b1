namespace VWF.AT.Commands
{
    /// <summary>
    /// Saves the model's state as a snapshot (.nsi) that LOAD restores. A name may hold local
    /// variables, e.g. "snap_&lt;RUN&gt;".
    /// </summary>
    public class SaveCommand : BaseCommand
    {
        public SaveCommand(string snapshotName) : base(CommandId.CMD_SAVE, "SAVE", string.Empty, true, string.Empty)
        {
            FileName = snapshotName;
        }

        public override string Description => "SAVE " + FileName;

        public override ExecResult Execute(ScriptRunner runner)
        {
            var name = LoadCommand.ExpandLocals(FileName);
            if (!NativeMethodAccessors.SaveSnapshot(name)) { return runner.StepFailed(this, $"SAVE: cannot save snapshot \"{name}\""); }
            Logger.Instance.LogText("SAVE " + name, LogType.LOG_NORMAL, Id);
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator) => LoadCommand.ValidateSnapshotName(FileName);
    }
}
