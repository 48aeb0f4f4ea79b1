using System;
using System.Xml;

namespace VWF.AT.Commands
{
    /// <summary>
    /// Forces a Modbus register of a control node, named by the Modbus block (channel), the
    /// function type (AR, AW, BR, BW) and the repeat number, to the value of the expression part;
    /// with ExitForce the channel (ALL_COMMS: every channel) leaves force mode.
    /// </summary>
    public class ModbusForceCommand : BaseCommand
    {
        public ModbusForceCommand(string modbusName, string functionType, bool exitForce, string repeatNumber, MathControlData mcd, string controlNumber)
            : base(CommandId.CMD_MODBUS_FORCE, "MODBUS_FORCE", controlNumber, true, string.Empty)
        {
            ModbusName = modbusName;
            FunctionType = functionType;
            ExitForce = exitForce;
            RepeatNumber = repeatNumber;
            SetMath(mcd);
        }

        public string ModbusName { get; set; }
        public string FunctionType { get; set; }
        public bool ExitForce { get; set; }
        public string RepeatNumber { get; set; }

        public override string Description =>
            $"MODBUS_FORCE {ModbusName} " + (ExitForce ? "exit force" : $"{FunctionType} {RepeatNumber} = {MathText()}");

        public override ExecResult Execute(ScriptRunner runner)
        {
            var nid = ScriptRunner.NodeId(ControlNumber);
            if (ExitForce)
            {
                if (!NativeMethodAccessors.ATModbusExitForce(nid, ModbusName)) { return runner.StepFailed(this, Description + " failed"); }
                Logger.Instance.LogText(Description, LogType.LOG_NORMAL, Id);
                return ExecResult.Pass;
            }
            var value = EvaluateMath(runner);
            if (!NativeMethodAccessors.ATModbusForce(nid, ModbusName, FunctionType, RepeatNumber, value)) { return runner.StepFailed(this, Description + " failed"); }
            Logger.Instance.LogText($"MODBUS_FORCE {ModbusName} {FunctionType} {RepeatNumber} = {AT_Utils.FormatValue(value)}", LogType.LOG_NORMAL, Id);
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            if (!validator.ControlNumberValid(ControlNumber)) { return "Invalid Control Node Number"; }
            if (string.IsNullOrEmpty(ModbusName)) { return "Must enter the name of a modbus block"; }
            if (ExitForce) { return string.Empty; }
            if (ModbusName.Equals("ALL_COMMS", StringComparison.OrdinalIgnoreCase)) { return "ALL_COMMS is not valid unless exiting force mode"; }
            var n = 0;
            if (!IsValidInteger(RepeatNumber, ref n)) { return "Must enter a valid repeat number"; }
            return ValidateMath(validator);
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Modbus", ModbusName);
            e.SetAttribute("FunctionType", FunctionType);
            e.SetAttribute("Repeat", RepeatNumber);
            e.SetAttribute("ExitForce", ExitForce ? "true" : "false");
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            ModbusName = e.GetAttribute("Modbus");
            FunctionType = e.GetAttribute("FunctionType");
            RepeatNumber = e.GetAttribute("Repeat");
            ExitForce = e.GetAttribute("ExitForce") == "true";
        }
    }
}
