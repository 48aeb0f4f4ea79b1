using System.Xml;

namespace VWF.AT.Commands
{
    /// <summary>
    /// What CLEAR_SW clears: the override of one switch, or of all switches of the node.
    /// </summary>
    public enum ClearOperation { VAR, ALL }

    /// <summary>
    /// Ends switch overrides on a control node: of the switch Var0, or of all its switches.
    /// </summary>
    public class ClearSwCommand : BaseCommand
    {
        public ClearSwCommand(ClearOperation op, string var0, string varExtra0, VarTypes varType, string controlNumber)
            : base(CommandId.CMD_CLEAR_SW, "CLEAR_SW", controlNumber, true, string.Empty)
        {
            ClearOp = op;
            Var0 = var0;
            Var0Extra = varExtra0;
            Var0Type = varType;
        }

        public ClearOperation ClearOp { get; set; }

        public string StringForClearOperation => ClearOp.ToString();

        public override string Description => "CLEAR_SW " + (ClearOp == ClearOperation.ALL ? "ALL" : Var0);

        static bool IsSwitch(VarTypes t) =>
            t == VarTypes.INPUTSWITCH || t == VarTypes.OUTPUTSWITCH || t == VarTypes.XREFINSWITCH || t == VarTypes.XREFOUTSWITCH;

        public override ExecResult Execute(ScriptRunner runner)
        {
            var nid = ScriptRunner.NodeId(ControlNumber);
            var ok = true;
            if (ClearOp == ClearOperation.ALL)
            {
                foreach (var kind in new[] { "SWIN", "SWOUT", "XREFIN", "XREFOUT" }) { ok &= NativeMethodAccessors.ClearAllIoSwitches(nid, kind); }
            }
            else
            {
                ok = NativeMethodAccessors.ATClearOverride(nid, ScriptRunner.Kind(Var0Type), Var0);
            }
            if (!ok) { return runner.StepFailed(this, $"{Description}: failed on control node {ControlNumber}"); }
            Logger.Instance.LogText(Description, LogType.LOG_NORMAL, Id);
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            if (!validator.ControlNumberValid(ControlNumber)) { return "Invalid Control Node Number"; }
            if (ClearOp == ClearOperation.ALL) { return string.Empty; }
            if (string.IsNullOrEmpty(Var0)) { return "Invalid Variable Name entered"; }
            if (!IsSwitch(Var0Type)) { return "Variable Name is not a switch"; }
            return validator.VariableKnown(Var0, Var0Type, ControlNumber) ? string.Empty : $"Unknown variable \"{Var0}\"";
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Operation", StringForClearOperation);
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            ClearOp = e.GetAttribute("Operation") == "VAR" ? ClearOperation.VAR : ClearOperation.ALL;
        }
    }
}
