namespace VWF.AT.Commands
{
    /// <summary>
    /// Deletes the data log files of a control node.
    /// </summary>
    public class DeleteDlogsCommand : BaseCommand
    {
        public DeleteDlogsCommand(string controlNumber) : base(CommandId.CMD_DELETE_DLOGS, "DELETE_DLOGS", controlNumber, true, string.Empty) { }

        public override string Description => "DELETE_DLOGS of control node " + ControlNumber;

        public override ExecResult Execute(ScriptRunner runner)
        {
            if (!NativeMethodAccessors.DeleteDlogs(ScriptRunner.NodeId(ControlNumber))) { return runner.StepFailed(this, Description + " failed"); }
            Logger.Instance.LogText(Description, LogType.LOG_NORMAL, Id);
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator) =>
            validator.ControlNumberValid(ControlNumber) ? string.Empty : "Invalid Control Node Number";
    }
}
