using System;
using System.Xml;

namespace VWF.AT.Commands
{
    /// <summary>
    /// Checks that the variable Var0 comes within Tolerance of the value of the expression part
    /// within Timeout model seconds and then stays in that band for TimeBand seconds.
    /// </summary>
    public class VerifyBandCommand : BaseCommand
    {
        public VerifyBandCommand(string var0, string varExtra0, VarTypes varType, MathControlData mcd, string tolerance, string timeout, string timeBand,
            ErrorAction errorAction, string controlNumber)
            : base(CommandId.CMD_VERIFY_BAND, "VERIFY_BAND", controlNumber, true, string.Empty)
        {
            Var0 = var0;
            Var0Extra = varExtra0;
            Var0Type = varType;
            Tolerance = tolerance;
            Timeout = timeout;
            TimeBand = timeBand;
            ErrorAction = errorAction;
            SetMath(mcd);
        }

        public string Tolerance { get; set; }
        public string TimeBand { get; set; }

        public override string Description => $"VERIFY_BAND {Var0} = {MathText()} +/- {Tolerance} for {TimeBand} s within {Timeout} s";

        bool InBand(ScriptRunner runner, double tolerance, out double value, out double target)
        {
            value = runner.GetValue(Var0, Var0Type, ControlNumber);
            target = EvaluateMath(runner);
            return Math.Abs(value - target) <= tolerance;
        }

        public override ExecResult Execute(ScriptRunner runner)
        {
            double tolerance = 0, timeout = 0, band = 0;
            IsValidDouble(Tolerance, ref tolerance, false);
            IsValidDouble(Timeout, ref timeout, false);
            IsValidDouble(TimeBand, ref band, false);
            var start = runner.ModelTime;
            double value, target;
            bool inBand;
            while (!(inBand = InBand(runner, tolerance, out value, out target)) && runner.ModelTime - start < timeout && runner.WaitModelTime())
            {
            }
            if (!inBand)
            {
                return runner.StepFailed(this, $"VERIFY_BAND {Var0} = {AT_Utils.FormatValue(value)} not within {Tolerance} of {AT_Utils.FormatValue(target)}");
            }
            var entered = runner.ModelTime;
            while (runner.ModelTime - entered < band)
            {
                if (!runner.WaitModelTime()) { return ExecResult.Stop; }
                if (!InBand(runner, tolerance, out value, out target))
                {
                    return runner.StepFailed(this, $"VERIFY_BAND {Var0} = {AT_Utils.FormatValue(value)} left the band around {AT_Utils.FormatValue(target)} after {AT_Utils.FormatValue(runner.ModelTime - entered)} s");
                }
            }
            Logger.Instance.LogText($"{Description} passed", LogType.LOG_PASS, Id);
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            if (!validator.ControlNumberValid(ControlNumber)) { return "Invalid Control Node Number"; }
            if (string.IsNullOrEmpty(Var0) || !validator.VariableKnown(Var0, Var0Type, ControlNumber)) { return $"Unknown variable \"{Var0}\""; }
            var d = 0.0;
            if (!IsValidDouble(Tolerance, ref d, false)) { return "Invalid Tolerance"; }
            if (!IsValidDouble(Timeout, ref d, false)) { return "Invalid Timeout"; }
            if (!IsValidDouble(TimeBand, ref d, false)) { return "Invalid Time Band"; }
            return ValidateMath(validator);
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Tolerance", Tolerance);
            e.SetAttribute("TimeBand", TimeBand);
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            Tolerance = e.GetAttribute("Tolerance");
            TimeBand = e.GetAttribute("TimeBand");
        }
    }
}
