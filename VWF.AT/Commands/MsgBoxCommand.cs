using System.Xml;

namespace VWF.AT.Commands
{
    /// <summary>
    /// Shows the message to the user: OK waits for the box to close; YESNO fails, as the error
    /// action says, when the answer is No. When the run bypasses message boxes
    /// (ScriptRunner.BypassMessageBox) the message is only logged and the step passes.
    /// </summary>
    public class MsgBoxCommand : BaseCommand
    {
        public MsgBoxCommand(MsgBoxType type, ErrorAction errorAction, string message)
            : base(CommandId.CMD_MSGBOX, "MSGBOX", string.Empty, true, message)
        {
            Type = type;
            ErrorAction = errorAction;
        }

        public MsgBoxType Type { get; set; }

        public string GetStringForMsgBoxType() => Type.ToString();

        public override string Description => $"MSGBOX ({GetStringForMsgBoxType()}): {Message}";

        public override ExecResult Execute(ScriptRunner runner)
        {
            if (runner.BypassMessageBox)
            {
                Logger.Instance.LogText($"{Description} (bypassed)", LogType.LOG_NORMAL, Id);
                return ExecResult.Pass;
            }
            if (Type == MsgBoxType.OK)
            {
                ViewModelEvents.ShowOkDialog("AutoTest", Message);
            }
            else if (!ViewModelEvents.ShowYesNoDialog("AutoTest", Message))
            {
                return runner.StepFailed(this, $"MSGBOX: No to \"{Message}\"");
            }
            Logger.Instance.LogText(Description, LogType.LOG_NORMAL, Id);
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator) => string.IsNullOrEmpty(Message) ? "Invalid Message" : string.Empty;

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Type", GetStringForMsgBoxType());
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            Type = GetMsgBoxTypeForString(e.GetAttribute("Type"));
        }
    }
}
