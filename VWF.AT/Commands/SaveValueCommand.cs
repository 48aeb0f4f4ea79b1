using System;
using System.Xml;

namespace VWF.AT.Commands
{
    public enum SaveValueOperation { MODEL_TIME, CONTROL_VAR, USER_INPUT }

    /// <summary>
    /// Saves into the local variable LocalVarName the model time, the value of the expression
    /// part (a control variable), or the text the user enters at UserPrompt.
    /// </summary>
    public class SaveValueCommand : BaseCommand
    {
        static readonly string[] OperationNames = { "MODEL TIME", "CONTROL VARIABLE", "USER INPUT" };

        public SaveValueCommand(SaveValueOperation operation, string localVarName, string userPrompt, MathControlData mcd, string controlNumber)
            : base(CommandId.CMD_SAVE_VALUE, "SAVE_VALUE", controlNumber, true, string.Empty)
        {
            Operation = operation;
            LocalVarName = localVarName;
            UserPrompt = userPrompt;
            SetMath(mcd);
        }

        public SaveValueOperation Operation { get; set; }
        public string UserPrompt { get; set; }
        public string SaveValueOperationString => OperationNames[(int)Operation];

        /// <summary>
        /// The operation for its name; any other text is MODEL TIME.
        /// </summary>
        public static SaveValueOperation GetSaveValueOperation(string text)
        {
            var i = Array.FindIndex(OperationNames, n => n.Equals(text, StringComparison.OrdinalIgnoreCase));
            return i < 0 ? SaveValueOperation.MODEL_TIME : (SaveValueOperation)i;
        }

        public override string Description =>
            $"SAVE_VALUE {LocalVarName} = " + (Operation == SaveValueOperation.CONTROL_VAR ? MathText() : Operation == SaveValueOperation.USER_INPUT ? $"USER INPUT \"{UserPrompt}\"" : "MODEL TIME");

        public override ExecResult Execute(ScriptRunner runner)
        {
            string value;
            switch (Operation)
            {
                case SaveValueOperation.CONTROL_VAR: value = AT_Utils.FormatValue(EvaluateMath(runner)); break;
                case SaveValueOperation.USER_INPUT: value = ViewModelEvents.ShowUserEntry(UserPrompt); break;
                default: value = AT_Utils.FormatValue(runner.ModelTime); break;
            }
            LocalVariableManager.Instance.SetVariable(LocalVarName, value);
            Logger.Instance.LogText($"SAVE_VALUE {LocalVarName} = {value}", LogType.LOG_NORMAL, Id);
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            if (AT_Utils.InvalidName(LocalVarName)) { return "Invalid Local Variable"; }
            if (Operation == SaveValueOperation.USER_INPUT && string.IsNullOrEmpty(UserPrompt)) { return "Invalid User Prompt"; }
            if (Operation != SaveValueOperation.CONTROL_VAR) { return string.Empty; }
            if (!validator.ControlNumberValid(ControlNumber)) { return "Invalid Control Node Number"; }
            return ValidateMath(validator);
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Operation", SaveValueOperationString);
            if (!string.IsNullOrEmpty(UserPrompt)) { e.SetAttribute("Prompt", UserPrompt); }
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            Operation = GetSaveValueOperation(e.GetAttribute("Operation"));
            UserPrompt = e.GetAttribute("Prompt");
        }
    }
}
