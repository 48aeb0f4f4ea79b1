using System.Xml;

namespace VWF.AT.Commands
{
    /// <summary>
    /// Ends a task of the run (a CHECKEVENT monitor, a TABLE output) by its name, kept in
    /// UniqueName, or all of them.
    /// </summary>
    public class RemoveTaskCommand : BaseCommand
    {
        public RemoveTaskCommand(string taskName, bool removeAll, string controlNumber)
            : base(CommandId.CMD_REMOVETASK, "REMOVETASK", controlNumber, true, string.Empty)
        {
            UniqueName = taskName;
            RemoveAll = removeAll;
        }

        public bool RemoveAll { get; set; }

        public string TaskName => UniqueName;

        public override string Description => "REMOVETASK " + (RemoveAll ? "ALL" : TaskName);

        public override ExecResult Execute(ScriptRunner runner)
        {
            if (RemoveAll) { ATTasks.RemoveAll(); }
            var removed = RemoveAll || ATTasks.Remove(TaskName);
            Logger.Instance.LogText(Description + (removed ? string.Empty : ": the task had ended"), LogType.LOG_NORMAL, Id);
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            if (RemoveAll) { return string.Empty; }
            if (!validator.ControlNumberValid(ControlNumber)) { return "Invalid Control Node Number"; }
            return string.IsNullOrEmpty(TaskName) ? "Invalid task name" : string.Empty;
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("RemoveAll", RemoveAll ? "true" : "false");
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            RemoveAll = e.GetAttribute("RemoveAll") == "true";
        }
    }
}
