namespace VWF.AT.Commands
{
    /// <summary>
    /// A remark; a run writes it to the log.
    /// </summary>
    public class CommentCommand : BaseCommand
    {
        public CommentCommand(string comment) : base(CommandId.CMD_COMMENT, "COMMENT", string.Empty, true, comment) { }

        public string Comment => Message;

        public override string Description => "// " + Message;

        public override ExecResult Execute(ScriptRunner runner)
        {
            Logger.Instance.LogText("// " + Message, LogType.LOG_NORMAL, Id);
            return ExecResult.Pass;
        }
    }
}
