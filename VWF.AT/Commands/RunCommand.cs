using System.Xml;

namespace VWF.AT.Commands
{
    /// <summary>
    /// Lets the model run for Time seconds of model time: it is put in run (in lock-step mode the
    /// waiting steps it) and the script goes on when the time has passed.
    /// </summary>
    public class RunCommand : BaseCommand
    {
        public RunCommand(string time) : base(CommandId.CMD_RUN, "RUN", string.Empty, true, string.Empty)
        {
            Time = time;
        }

        public string Time { get; set; }

        public override string Description => $"RUN {Time} s";

        public override ExecResult Execute(ScriptRunner runner)
        {
            var time = 0.0;
            IsValidDouble(Time, ref time, false);
            var start = runner.ModelTime;
            if (!runner.InLockStep && !NativeMethodAccessors.GoToRun(0)) { return runner.StepFailed(this, "RUN: the model is not started"); }
            while (runner.ModelTime - start < time && runner.WaitModelTime())
            {
            }
            if (runner.ModelTime - start < time) { return ExecResult.Stop; }
            Logger.Instance.LogText($"RUN {Time} s: model time {AT_Utils.FormatValue(runner.ModelTime)} s", LogType.LOG_NORMAL, Id);
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            var d = 0.0;
            return IsValidDouble(Time, ref d, false) ? string.Empty : "Invalid Time entered";
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Time", Time);
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            Time = e.GetAttribute("Time");
        }
    }
}
