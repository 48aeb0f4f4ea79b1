namespace VWF.AT.Commands
{
    /// <summary>
    /// Sets a control variable (or a local variable) to the value of the expression part.
    /// Switches are overridden, or biased when the override type is BIAS.
    /// </summary>
    public class SetVarCommand : BaseCommand
    {
        public SetVarCommand(string var0, string varExtra0, VarTypes varType, MathControlData mcd, string controlNumber, OvrdTypes ovrdType)
            : base(CommandId.CMD_SETVAR, "SETVAR", controlNumber, true, string.Empty)
        {
            Var0 = var0;
            Var0Extra = varExtra0;
            Var0Type = varType;
            OvrdType = ovrdType;
            SetMath(mcd);
        }

        public override string Description => $"SETVAR {Var0} = {MathText()}";

        public override ExecResult Execute(ScriptRunner runner)
        {
            var value = EvaluateMath(runner);
            runner.SetValue(Var0, Var0Type, ControlNumber, value, OvrdType);
            Logger.Instance.LogText($"SETVAR {Var0} = {AT_Utils.FormatValue(value)}", LogType.LOG_NORMAL, Id);
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            if (!validator.ControlNumberValid(ControlNumber)) { return "Invalid Control Node Number"; }
            if (string.IsNullOrEmpty(Var0) || Var0Type == VarTypes.CONSTANT) { return "Invalid variable to set"; }
            if (!validator.VariableKnown(Var0, Var0Type, ControlNumber)) { return $"Unknown variable \"{Var0}\""; }
            return ValidateMath(validator);
        }
    }
}
