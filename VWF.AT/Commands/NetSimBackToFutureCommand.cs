using System.Xml;

namespace VWF.AT.Commands
{
    /// <summary>
    /// NETSIM BACK TO THE FUTURE: turns the mode on (a snapshot of the present state is kept to
    /// return to) or off.
    /// </summary>
    public class NetSimBackToFutureCommand : BaseCommand
    {
        public NetSimBackToFutureCommand(bool inBackToFutureMode) : base(CommandId.CMD_NETSIM, "NETSIM", string.Empty, true, string.Empty)
        {
            InBackToFutureMode = inBackToFutureMode;
        }

        public bool InBackToFutureMode { get; set; }

        public override string Description => "NETSIM BACK TO THE FUTURE " + (InBackToFutureMode ? "ON" : "OFF");

        public override ExecResult Execute(ScriptRunner runner) =>
            NetSimCommand.Done(this, runner, NativeMethodAccessors.BackToTheFuture(InBackToFutureMode));

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Operation", "BACK TO THE FUTURE");
            e.SetAttribute("On", InBackToFutureMode ? "true" : "false");
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            InBackToFutureMode = e.GetAttribute("On") == "true";
        }
    }
}
