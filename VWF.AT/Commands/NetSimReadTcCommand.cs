using System.Xml;

namespace VWF.AT.Commands
{
    /// <summary>
    /// NETSIM READ_TC: loads a tuning constants file (NAME=value lines), named relative to the
    /// script folder, into a control node.
    /// </summary>
    public class NetSimReadTcCommand : BaseCommand
    {
        public NetSimReadTcCommand(string fileName, ErrorAction errorAction, string controlNumber)
            : base(CommandId.CMD_NETSIM, "NETSIM", controlNumber, true, string.Empty)
        {
            FileName = fileName;
            ErrorAction = errorAction;
        }

        public override string Description => $"NETSIM READ_TC {FileName} on control node {ControlNumber}";

        public override ExecResult Execute(ScriptRunner runner) =>
            NetSimCommand.Done(this, runner, NativeMethodAccessors.LoadTc(ScriptRunner.NodeId(ControlNumber), NetSimCommand.ScriptFile(FileName)));

        public override string Validate(ScriptValidator validator)
        {
            if (!validator.ControlNumberValid(ControlNumber)) { return "Invalid Control Node Number"; }
            return string.IsNullOrEmpty(FileName) ? "Invalid File Name" : string.Empty;
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Operation", "READ_TC");
        }
    }
}
