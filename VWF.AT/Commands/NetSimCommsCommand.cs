using System.Xml;

namespace VWF.AT.Commands
{
    public enum CommsOperation { START, STOP }

    /// <summary>
    /// NETSIM COMMUNICATIONS: starts or stops a communications channel of a control node: a
    /// Modbus channel by name, SERVLINK, or ALL_COMMS (all of the node's channels).
    /// </summary>
    public class NetSimCommsCommand : BaseCommand
    {
        public NetSimCommsCommand(string commsName, CommsOperation op, string controlNumber)
            : base(CommandId.CMD_NETSIM, "NETSIM", controlNumber, true, string.Empty)
        {
            CommsName = commsName;
            CommsOp = op;
        }

        public string CommsName { get; set; }
        public CommsOperation CommsOp { get; set; }

        public override string Description => $"NETSIM COMMUNICATIONS {CommsOp} {CommsName} on control node {ControlNumber}";

        public override ExecResult Execute(ScriptRunner runner)
        {
            var nid = ScriptRunner.NodeId(ControlNumber);
            var start = CommsOp == CommsOperation.START;
            bool ok;
            switch (CommsName)
            {
                case "ALL_COMMS": ok = start ? NativeMethodAccessors.StartAllComs(nid) : NativeMethodAccessors.StopAllComs(nid); break;
                case "SERVLINK": ok = start ? NativeMethodAccessors.StartServLinkComs(nid) : NativeMethodAccessors.StopSrvLinkComs(nid); break;
                default: ok = start ? NativeMethodAccessors.StartModBusComs(nid, CommsName) : NativeMethodAccessors.StopModBusComs(nid, CommsName); break;
            }
            return NetSimCommand.Done(this, runner, ok);
        }

        public override string Validate(ScriptValidator validator)
        {
            if (!validator.ControlNumberValid(ControlNumber)) { return "Invalid Control Node Number"; }
            return string.IsNullOrEmpty(CommsName) ? "Invalid Communications Channel" : string.Empty;
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Operation", "COMMUNICATIONS");
            e.SetAttribute("Comms", CommsName);
            e.SetAttribute("StartStop", CommsOp.ToString());
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            CommsName = e.GetAttribute("Comms");
            CommsOp = e.GetAttribute("StartStop") == "START" ? CommsOperation.START : CommsOperation.STOP;
        }
    }
}
