using System.Xml;

namespace VWF.AT.Commands
{
    /// <summary>
    /// Turns lock-step mode on or off. In lock-step mode the model is frozen and advances only
    /// while a step waits for model time, one step at a time (ScriptRunner.WaitModelTime); off, the
    /// model runs again.
    /// </summary>
    public class LockStepCommand : BaseCommand
    {
        public LockStepCommand(bool inLockStepMode) : base(CommandId.CMD_LOCKSTEP, "LOCKSTEP", string.Empty, true, string.Empty)
        {
            InLockStepMode = inLockStepMode;
        }

        public bool InLockStepMode { get; set; }

        public override string Description => "LOCKSTEP " + (InLockStepMode ? "ON" : "OFF");

        public override ExecResult Execute(ScriptRunner runner)
        {
            runner.InLockStep = InLockStepMode;
            if (InLockStepMode) { NativeMethodAccessors.GoToFreeze(0); } else { NativeMethodAccessors.GoToRun(0); }
            Logger.Instance.LogText(Description, LogType.LOG_NORMAL, Id);
            return ExecResult.Pass;
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("LockStep", InLockStepMode ? "true" : "false");
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            InLockStepMode = e.GetAttribute("LockStep") == "true";
        }
    }
}
