using System.Xml;

namespace VWF.AT.Commands
{
    /// <summary>
    /// NETSIM OVERRIDE RANGE: puts a control node into override ranges mode, or takes it out.
    /// </summary>
    public class NetsimOverrideRangeCommand : BaseCommand
    {
        public NetsimOverrideRangeCommand(bool inOverrideRangeMode, string controlNumber)
            : base(CommandId.CMD_NETSIM, "NETSIM", controlNumber, true, string.Empty)
        {
            InOverrideRangeMode = inOverrideRangeMode;
        }

        public bool InOverrideRangeMode { get; set; }

        public override string Description => $"NETSIM OVERRIDE RANGE {(InOverrideRangeMode ? "ON" : "OFF")} on control node {ControlNumber}";

        public override ExecResult Execute(ScriptRunner runner)
        {
            var nid = ScriptRunner.NodeId(ControlNumber);
            return NetSimCommand.Done(this, runner,
                InOverrideRangeMode ? NativeMethodAccessors.EnterOverrideRangesMode(nid) : NativeMethodAccessors.ExitOverrideRangesMode(nid));
        }

        public override string Validate(ScriptValidator validator) =>
            validator.ControlNumberValid(ControlNumber) ? string.Empty : "Invalid Control Node Number";

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Operation", "OVERRIDE RANGE");
            e.SetAttribute("On", InOverrideRangeMode ? "true" : "false");
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            InOverrideRangeMode = e.GetAttribute("On") == "true";
        }
    }
}
