using System.Linq;

namespace VWF.AT.Commands
{
    /// <summary>
    /// Checks that the expression part is true (not zero). With a timeout (model seconds) the
    /// check is repeated until it passes or the model time passes the start time plus the
    /// timeout; the start time is now, or the value of the local variable named for it.
    /// </summary>
    public class VerifyCommand : BaseCommand
    {
        public VerifyCommand(string localVarForInitTime, ErrorAction errorAction, MathControlData mcd, string controlNumber, string timeout)
            : base(CommandId.CMD_VERIFY, "VERIFY", controlNumber, true, string.Empty)
        {
            LocalVarName = localVarForInitTime;
            ErrorAction = errorAction;
            Timeout = timeout;
            SetMath(mcd);
        }

        public override string Description => $"VERIFY {MathText()}" + (string.IsNullOrEmpty(Timeout) ? string.Empty : $" within {Timeout} s");

        public override ExecResult Execute(ScriptRunner runner)
        {
            var timeout = 0.0;
            IsValidDouble(Timeout, ref timeout, false);
            var start = string.IsNullOrEmpty(LocalVarName) ? runner.ModelTime : runner.GetValue(LocalVarName, VarTypes.LOCALSTRING, ControlNumber);
            double value;
            while ((value = EvaluateMath(runner)) == 0 && runner.ModelTime - start < timeout && runner.WaitModelTime())
            {
            }
            if (value != 0)
            {
                Logger.Instance.LogText($"VERIFY {MathText()} passed", LogType.LOG_PASS, Id);
                return ExecResult.Pass;
            }
            // The failure reports the values of the variables the expression reads, not its result.
            var values = Enumerable.Range(0, 6).Where(i => !string.IsNullOrEmpty(ValueArray[i]) && ValueTypeArray[i] != VarTypes.CONSTANT)
                .Select(i => $"{ValueArray[i]} = {AT_Utils.FormatValue(runner.GetValue(ValueArray[i], ValueTypeArray[i], ControlNumber))}");
            return runner.StepFailed(this, $"VERIFY {MathText()} failed ({string.Join(", ", values)})");
        }

        public override string Validate(ScriptValidator validator)
        {
            if (!validator.ControlNumberValid(ControlNumber)) { return "Invalid Control Node Number"; }
            var d = 0.0;
            if (!string.IsNullOrEmpty(Timeout) && !IsValidDouble(Timeout, ref d, false)) { return "Invalid Timeout"; }
            if (!string.IsNullOrEmpty(LocalVarName) && !validator.LocalVariableKnown(LocalVarName)) { return $"Unknown local variable \"{LocalVarName}\""; }
            return ValidateMath(validator);
        }
    }
}
