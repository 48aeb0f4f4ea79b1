namespace VWF.AT.Commands
{
    /// <summary>
    /// Sets the variable Var0 to the value of the expression part for Timeout model seconds (the
    /// duration), then back to the value it had.
    /// </summary>
    public class ToggleCommand : BaseCommand
    {
        public ToggleCommand(string var0, string varExtra0, VarTypes varType, MathControlData mcd, string duration, string controlNumber)
            : base(CommandId.CMD_TOGGLE, "TOGGLE", controlNumber, true, string.Empty)
        {
            Var0 = var0;
            Var0Extra = varExtra0;
            Var0Type = varType;
            Timeout = duration;
            SetMath(mcd);
        }

        public override string Description => $"TOGGLE {Var0} = {MathText()} for {Timeout} s";

        public override ExecResult Execute(ScriptRunner runner)
        {
            var duration = 0.0;
            IsValidDouble(Timeout, ref duration, false);
            var old = runner.GetValue(Var0, Var0Type, ControlNumber);
            var value = EvaluateMath(runner);
            runner.SetValue(Var0, Var0Type, ControlNumber, value, OvrdTypes.OVERRIDE);
            Logger.Instance.LogText($"TOGGLE {Var0} = {AT_Utils.FormatValue(value)} for {Timeout} s", LogType.LOG_NORMAL, Id);
            var start = runner.ModelTime;
            while (runner.ModelTime - start < duration && runner.WaitModelTime())
            {
            }
            runner.SetValue(Var0, Var0Type, ControlNumber, old, OvrdTypes.OVERRIDE);
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            if (!validator.ControlNumberValid(ControlNumber)) { return "Invalid Control Node Number"; }
            if (string.IsNullOrEmpty(Var0) || Var0Type == VarTypes.CONSTANT) { return "Invalid variable to toggle"; }
            if (!validator.VariableKnown(Var0, Var0Type, ControlNumber)) { return $"Unknown variable \"{Var0}\""; }
            var d = 0.0;
            if (!IsValidDouble(Timeout, ref d, false)) { return "Invalid Duration"; }
            return ValidateMath(validator);
        }
    }
}
