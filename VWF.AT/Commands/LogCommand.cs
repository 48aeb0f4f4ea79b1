using System;
using System.Xml;

namespace VWF.AT.Commands
{
    public enum LogOperation { VAR, MSG }

    /// <summary>
    /// Writes a line to the run log: the message, or (VAR) the variable Var0 and its value.
    /// </summary>
    public class LogCommand : BaseCommand
    {
        public LogCommand(LogOperation operation, string message, string var0, string varExtra0, VarTypes varType, string controlNumber)
            : base(CommandId.CMD_LOG, "LOG", controlNumber, true, message)
        {
            Operation = operation;
            Var0 = var0;
            Var0Extra = varExtra0;
            Var0Type = varType;
        }

        public LogOperation Operation { get; set; }

        public string StringForLogOperation => Operation.ToString();

        /// <summary>
        /// The operation for its name; any other text is MSG.
        /// </summary>
        public static LogOperation GetLogOperation(string text) =>
            string.Equals(text, "VAR", StringComparison.OrdinalIgnoreCase) ? LogOperation.VAR : LogOperation.MSG;

        public override string Description => Operation == LogOperation.VAR ? $"LOG {Var0}" : $"LOG: {Message}";

        public override ExecResult Execute(ScriptRunner runner)
        {
            var line = Message;
            if (Operation == LogOperation.VAR)
            {
                // A local variable may hold text; anything else is a number.
                var local = Var0Type == VarTypes.LOCALSTRING || LocalVariableManager.StripBrackets(Var0) != Var0.Trim();
                if (!local || !LocalVariableManager.Instance.GetVariable(Var0, out var value))
                {
                    value = AT_Utils.FormatValue(runner.GetValue(Var0, Var0Type, ControlNumber));
                }
                line = $"{Var0} = {value}";
            }
            Logger.Instance.LogText(line, LogType.LOG_NORMAL, Id);
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            if (Operation == LogOperation.MSG) { return string.IsNullOrEmpty(Message) ? "Invalid Message" : string.Empty; }
            if (Var0Type != VarTypes.LOCALSTRING && !validator.ControlNumberValid(ControlNumber)) { return "Invalid Control Node Number"; }
            return !string.IsNullOrEmpty(Var0) && validator.VariableKnown(Var0, Var0Type, ControlNumber) ? string.Empty : $"Unknown variable \"{Var0}\"";
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Operation", StringForLogOperation);
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            Operation = GetLogOperation(e.GetAttribute("Operation"));
        }
    }
}
