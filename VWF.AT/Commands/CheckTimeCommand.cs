using System;
using System.Globalization;
using System.Xml;

namespace VWF.AT.Commands
{
    /// <summary>
    /// Checks that the variable Var0 reaches the value Val0 (within ValueTol) DeltaT model
    /// seconds (within DeltaTTol) after the time held in the local variable LocalVarName
    /// (MODEL TIME: when the step starts): neither earlier nor later.
    /// </summary>
    public class CheckTimeCommand : BaseCommand
    {
        public CheckTimeCommand(string localVarForInitTime, string var0, string varExtra0, VarTypes varType, string val0, string valueTol,
            string deltaT, string deltaTTol, ErrorAction errorAction, string controlNumber)
            : base(CommandId.CMD_CHECK_TIME, "CHECK_TIME", controlNumber, true, string.Empty)
        {
            LocalVarName = localVarForInitTime;
            Var0 = var0;
            Var0Extra = varExtra0;
            Var0Type = varType;
            Val0 = val0;
            ValueTol = valueTol;
            DeltaT = deltaT;
            DeltaTTol = deltaTTol;
            ErrorAction = errorAction;
        }

        public string ValueTol { get; set; }
        public string DeltaT { get; set; }
        public string DeltaTTol { get; set; }

        public override string Description => $"CHECK_TIME {Var0} = {Val0} +/- {ValueTol} at {LocalVarName} + {DeltaT} +/- {DeltaTTol} s";

        public override ExecResult Execute(ScriptRunner runner)
        {
            double tol = 0, dt = 0, dtTol = 0;
            IsValidDouble(ValueTol, ref tol, false);
            IsValidDouble(DeltaT, ref dt, false);
            IsValidDouble(DeltaTTol, ref dtTol, false);
            var target = AT_Utils.TryParseBoolean(Val0, out var b) ? (b ? 1 : 0) : double.Parse(Val0, NumberStyles.Float, CultureInfo.InvariantCulture);
            var start = runner.GetValue(LocalVarName, VarTypes.LOCALSTRING, ControlNumber);
            double value;
            while (Math.Abs((value = runner.GetValue(Var0, Var0Type, ControlNumber)) - target) > tol && runner.ModelTime - start <= dt + dtTol)
            {
                if (!runner.WaitModelTime()) { return ExecResult.Stop; }
            }
            var t = runner.ModelTime - start;
            if (Math.Abs(value - target) > tol)
            {
                return runner.StepFailed(this, $"CHECK_TIME {Var0} = {AT_Utils.FormatValue(value)}, not {Val0}, after {AT_Utils.FormatValue(t)} s");
            }
            if (t < dt - dtTol)
            {
                return runner.StepFailed(this, $"CHECK_TIME {Var0} reached {Val0} after {AT_Utils.FormatValue(t)} s, before {AT_Utils.FormatValue(dt - dtTol)} s");
            }
            Logger.Instance.LogText($"CHECK_TIME {Var0} reached {Val0} after {AT_Utils.FormatValue(t)} s: passed", LogType.LOG_PASS, Id);
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            if (!validator.ControlNumberValid(ControlNumber)) { return "Invalid Control Node Number"; }
            if (string.IsNullOrEmpty(Var0) || Var0Type == VarTypes.CONSTANT || Var0Type == VarTypes.LOCALSTRING) { return "Invalid Variable Name Type"; }
            if (!validator.VariableKnown(Var0, Var0Type, ControlNumber)) { return $"Unknown variable \"{Var0}\""; }
            if (!IsValidDoubleOrBoolean(Val0)) { return "Invalid Value"; }
            var d = 0.0;
            if (!IsValidDouble(ValueTol, ref d, false)) { return "Invalid Tolerance"; }
            if (!IsValidDouble(DeltaT, ref d, false)) { return "Invalid Delta t"; }
            if (!IsValidDouble(DeltaTTol, ref d, false)) { return "Invalid Tolerance for Delta t"; }
            return validator.LocalVariableKnown(LocalVarName) ? string.Empty : $"Unknown local variable \"{LocalVarName}\"";
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("ValueTol", ValueTol);
            e.SetAttribute("DeltaT", DeltaT);
            e.SetAttribute("DeltaTTol", DeltaTTol);
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            ValueTol = e.GetAttribute("ValueTol");
            DeltaT = e.GetAttribute("DeltaT");
            DeltaTTol = e.GetAttribute("DeltaTTol");
        }
    }
}
