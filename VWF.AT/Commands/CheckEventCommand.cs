namespace VWF.AT.Commands
{
    /// <summary>
    /// Starts the monitor task UniqueName: from now on, until REMOVETASK or the end of the run,
    /// the expression part must stay false (zero). When it turns true the event is reported as the
    /// step's error action says and the monitor ends.
    /// </summary>
    public class CheckEventCommand : BaseCommand
    {
        public CheckEventCommand(string taskName, MathControlData mcd, ErrorAction errorAction, string controlNumber)
            : base(CommandId.CMD_CHECKEVENT, "CHECKEVENT", controlNumber, true, string.Empty)
        {
            UniqueName = taskName;
            ErrorAction = errorAction;
            SetMath(mcd);
        }

        public string TaskName => UniqueName;

        public override string Description => $"CHECKEVENT {TaskName}: {MathText()}";

        public override ExecResult Execute(ScriptRunner runner)
        {
            ATTasks.Add(TaskName, this, r =>
            {
                if (EvaluateMath(r) == 0) { return true; }
                r.StepFailed(this, $"CHECKEVENT {TaskName}: {MathText()} occurred at {AT_Utils.FormatValue(r.ModelTime)} s");
                return false;
            });
            Logger.Instance.LogText(Description, LogType.LOG_NORMAL, Id);
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            if (!validator.ControlNumberValid(ControlNumber)) { return "Invalid Control Node Number"; }
            if (string.IsNullOrEmpty(TaskName)) { return "Invalid Task Name"; }
            return ValidateMath(validator);
        }
    }
}
