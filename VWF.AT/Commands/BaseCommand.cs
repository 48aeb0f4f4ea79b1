using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml;

namespace VWF.AT.Commands
{
    /// <summary>
    /// Expression part of a step: up to six values V1..V6 and, when UseCalculation is set, a
    /// calculation over them; without a calculation the value is V1.
    /// </summary>
    public class MathControlData
    {
        public MathControlData(bool useCalculation, string calculation)
        {
            UseCalculation = useCalculation;
            CalculationString = calculation;
        }

        public bool UseCalculation { get; set; }
        public string CalculationString { get; set; }
        public string[] ValueStringArray { get; } = Enumerable.Repeat(string.Empty, 6).ToArray();
        public string[] ValueTypeStringArray { get; } = Enumerable.Repeat(string.Empty, 6).ToArray();
        public string[] ValueExtraArray { get; } = Enumerable.Repeat(string.Empty, 6).ToArray();
    }

    /// <summary>
    /// One step of a script. Every command keeps its data in these common fields; the derived
    /// classes set them up and execute, validate and describe the step.
    /// </summary>
    public class BaseCommand : ICloneable
    {
        public BaseCommand() : this(CommandId.CMD_NONE, string.Empty, "1", true, string.Empty) { }

        public BaseCommand(CommandId id, string cmdName, string controlNumber, bool enabled, string message)
        {
            Id = id;
            CmdName = cmdName;
            ControlNumber = controlNumber;
            Enabled = enabled;
            Message = message;
        }

        public CommandId Id { get; protected set; }
        public string CmdName { get; protected set; }
        public bool Enabled { get; set; }
        public bool IsDummy { get; set; }
        public CommandState CmdState { get; set; } = CommandState.None;
        public string ControlNumber { get; set; }
        public string Message { get; set; }

        public string Var0 { get; set; } = string.Empty;
        public string Var0Extra { get; set; } = string.Empty;
        public VarTypes Var0Type { get; set; } = VarTypes.CONSTANT;
        public string Val0 { get; set; } = string.Empty;

        public string[] ValueArray { get; private set; } = Enumerable.Repeat(string.Empty, 6).ToArray();
        public string[] ValueExtraArray { get; private set; } = Enumerable.Repeat(string.Empty, 6).ToArray();
        public VarTypes[] ValueTypeArray { get; private set; } = new VarTypes[6];
        public bool UseCalculation { get; set; }
        public string CalculationString { get; set; } = string.Empty;

        public bool UseFile { get; set; }
        public string FileName { get; set; } = string.Empty;
        public string UniqueName { get; set; } = string.Empty;
        public string LocalVarName { get; set; } = string.Empty;
        public string Timeout { get; set; } = string.Empty;
        public ErrorAction ErrorAction { get; set; } = ErrorAction.STOPALL;
        public string ErrorActionString => ErrorAction.ToString();
        public OvrdTypes OvrdType { get; set; } = OvrdTypes.OVERRIDE;

        /// <summary>
        /// Parameter pairs of CALL, SUBROUTINE and TABLE steps.
        /// </summary>
        public StringPairList Parameters { get; private set; } = new StringPairList();

        /// <summary>
        /// Copies the expression part of the step editor into the step.
        /// </summary>
        protected void SetMath(MathControlData mcd)
        {
            if (mcd == null) { return; }
            UseCalculation = mcd.UseCalculation;
            CalculationString = mcd.CalculationString ?? string.Empty;
            for (var i = 0; i < 6; i++)
            {
                ValueArray[i] = mcd.ValueStringArray[i] ?? string.Empty;
                ValueExtraArray[i] = mcd.ValueExtraArray[i] ?? string.Empty;
                ValueTypeArray[i] = GetVarTypeHelper(mcd.ValueTypeStringArray[i]);
            }
        }

        #region Run, validation and description

        /// <summary>
        /// Change of block depth before this step (ELSE, END...) and after it (IF, LOOP...).
        /// </summary>
        public virtual int IndentBefore => 0;

        public virtual int IndentAfter => 0;

        /// <summary>
        /// Runs the step. The base command (a blank or dummy step) does nothing.
        /// </summary>
        public virtual ExecResult Execute(ScriptRunner runner) => ExecResult.Pass;

        /// <summary>
        /// Returns the first mistake in the step, or an empty string.
        /// </summary>
        public virtual string Validate(ScriptValidator validator) => string.Empty;

        /// <summary>
        /// The step as shown in the step list and the log.
        /// </summary>
        public virtual string Description => CmdName;

        public override string ToString() => Description;

        /// <summary>
        /// Value of the expression part, through the runner's variable lookup.
        /// </summary>
        public double EvaluateMath(ScriptRunner runner)
        {
            var values = new double[6];
            for (var i = 0; i < 6; i++)
            {
                if (!string.IsNullOrEmpty(ValueArray[i]))
                {
                    values[i] = runner.GetValue(ValueArray[i], ValueTypeArray[i], ControlNumber);
                }
            }
            if (!UseCalculation) { return values[0]; }
            return AT_Utils.Evaluate(CalculationString, values);
        }

        /// <summary>
        /// The expression as text, e.g. "V1 + V2 [V1=PUMP, V2=3]".
        /// </summary>
        protected string MathText()
        {
            var used = Enumerable.Range(0, 6).Where(i => !string.IsNullOrEmpty(ValueArray[i])).ToList();
            if (!UseCalculation) { return used.Count > 0 ? ValueArray[0] : string.Empty; }
            return CalculationString + " [" + string.Join(", ", used.Select(i => $"V{i + 1}={ValueArray[i]}")) + "]";
        }

        /// <summary>
        /// Checks the control number and every variable named by the expression part.
        /// </summary>
        protected string ValidateMath(ScriptValidator validator)
        {
            if (UseCalculation)
            {
                var err = AT_Utils.CheckExpression(CalculationString);
                if (!string.IsNullOrEmpty(err)) { return "Error in calculation string: " + err; }
                for (var i = 0; i < 6; i++)
                {
                    if (string.IsNullOrEmpty(ValueArray[i]) && CalculationString.IndexOf($"V{i + 1}", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return $"Value must be entered for V{i + 1} because it is used in the equation";
                    }
                }
            }
            else if (string.IsNullOrEmpty(ValueArray[0]))
            {
                return "Invalid Value entered";
            }
            for (var i = 0; i < 6; i++)
            {
                if (!string.IsNullOrEmpty(ValueArray[i]) && !validator.VariableKnown(ValueArray[i], ValueTypeArray[i], ControlNumber))
                {
                    return $"Unknown variable \"{ValueArray[i]}\"";
                }
            }
            return string.Empty;
        }

        #endregion

        #region Script file

        /// <summary>
        /// Writes the step's fields as attributes and child elements of a Step element; empty
        /// fields are left out.
        /// </summary>
        public virtual void WriteXml(XmlElement e)
        {
            e.SetAttribute("Cmd", CmdName);
            e.SetAttribute("Enabled", Enabled ? "true" : "false");
            void Attr(string name, string value) { if (!string.IsNullOrEmpty(value)) { e.SetAttribute(name, value); } }
            Attr("ControlNumber", ControlNumber);
            Attr("Message", Message);
            Attr("FileName", FileName);
            Attr("UniqueName", UniqueName);
            Attr("LocalVar", LocalVarName);
            Attr("Timeout", Timeout);
            if (ErrorAction != ErrorAction.STOPALL) { e.SetAttribute("ErrorAction", ErrorActionString); }
            if (OvrdType != OvrdTypes.OVERRIDE) { e.SetAttribute("Override", OvrdType.ToString()); }
            if (UseFile) { e.SetAttribute("UseFile", "true"); }
            var doc = e.OwnerDocument;
            if (!string.IsNullOrEmpty(Var0))
            {
                var v = doc.CreateElement("Var");
                v.SetAttribute("Type", GetStringForVarType(Var0Type));
                if (!string.IsNullOrEmpty(Var0Extra)) { v.SetAttribute("Extra", Var0Extra); }
                v.InnerText = Var0;
                e.AppendChild(v);
            }
            if (!string.IsNullOrEmpty(Val0)) { e.AppendChild(doc.CreateElement("Val")).InnerText = Val0; }
            for (var i = 0; i < 6; i++)
            {
                if (string.IsNullOrEmpty(ValueArray[i])) { continue; }
                var v = doc.CreateElement("Value");
                v.SetAttribute("Index", (i + 1).ToString());
                v.SetAttribute("Type", GetStringForVarType(ValueTypeArray[i]));
                if (!string.IsNullOrEmpty(ValueExtraArray[i])) { v.SetAttribute("Extra", ValueExtraArray[i]); }
                v.InnerText = ValueArray[i];
                e.AppendChild(v);
            }
            if (UseCalculation) { e.AppendChild(doc.CreateElement("Calculation")).InnerText = CalculationString; }
            foreach (var p in Parameters)
            {
                var v = doc.CreateElement("Param");
                v.SetAttribute("Name", p.Item1);
                if (p.Item2 != null) { v.SetAttribute("Value", p.Item2); }
                e.AppendChild(v);
            }
        }

        /// <summary>
        /// Reads what WriteXml wrote.
        /// </summary>
        public virtual void ReadXml(XmlElement e)
        {
            string Attr(string name) => e.HasAttribute(name) ? e.GetAttribute(name) : string.Empty;
            Enabled = !Attr("Enabled").Equals("false", StringComparison.OrdinalIgnoreCase);
            ControlNumber = e.HasAttribute("ControlNumber") ? Attr("ControlNumber") : ControlNumber;
            Message = Attr("Message");
            FileName = Attr("FileName");
            UniqueName = Attr("UniqueName");
            LocalVarName = Attr("LocalVar");
            Timeout = Attr("Timeout");
            if (e.HasAttribute("ErrorAction")) { ErrorAction = GetErrorActionHelper(Attr("ErrorAction")); }
            if (e.HasAttribute("Override")) { OvrdType = GetOvrdTypeHelper(Attr("Override")); }
            UseFile = Attr("UseFile") == "true";
            Parameters.Clear();
            foreach (XmlElement c in e.ChildNodes.OfType<XmlElement>())
            {
                switch (c.Name)
                {
                    case "Var":
                        Var0 = c.InnerText;
                        Var0Type = GetVarTypeHelper(c.GetAttribute("Type"));
                        Var0Extra = c.GetAttribute("Extra");
                        break;
                    case "Val":
                        Val0 = c.InnerText;
                        break;
                    case "Value":
                        var i = int.Parse(c.GetAttribute("Index")) - 1;
                        ValueArray[i] = c.InnerText;
                        ValueTypeArray[i] = GetVarTypeHelper(c.GetAttribute("Type"));
                        ValueExtraArray[i] = c.GetAttribute("Extra");
                        break;
                    case "Calculation":
                        UseCalculation = true;
                        CalculationString = c.InnerText;
                        break;
                    case "Param":
                        Parameters.Add(new StringPair(c.GetAttribute("Name"), c.HasAttribute("Value") ? c.GetAttribute("Value") : null));
                        break;
                }
            }
        }

        #endregion

        #region Copies and comparison

        public object Clone()
        {
            var copy = (BaseCommand)MemberwiseClone();
            copy.ValueArray = (string[])ValueArray.Clone();
            copy.ValueExtraArray = (string[])ValueExtraArray.Clone();
            copy.ValueTypeArray = (VarTypes[])ValueTypeArray.Clone();
            copy.Parameters = new StringPairList();
            copy.Parameters.AddRange(Parameters);
            return copy;
        }

        /// <summary>
        /// A copy of the step, of the same command class.
        /// </summary>
        public static BaseCommand MakeCommandFromBaseCommand(BaseCommand cmd) => (BaseCommand)cmd.Clone();

        /// <summary>
        /// Same command with the same data (state aside).
        /// </summary>
        public bool IsEqual(BaseCommand other)
        {
            if (other == null || other.GetType() != GetType()) { return false; }
            var a = new XmlDocument();
            var b = new XmlDocument();
            var ea = a.CreateElement("Step");
            var eb = b.CreateElement("Step");
            WriteXml(ea);
            other.WriteXml(eb);
            return ea.OuterXml == eb.OuterXml;
        }

        /// <summary>
        /// True when text occurs, in any case, in the step's variables, values, message or
        /// parameters, or in its command name when includeCommandName is set.
        /// </summary>
        public bool IsStringInCommand(string text, bool includeCommandName)
        {
            var fields = new[] { includeCommandName ? CmdName : null, Var0, Val0, Message, FileName, UniqueName, LocalVarName, CalculationString }
                .Concat(ValueArray).Concat(Parameters.SelectMany(p => new[] { p.Item1, p.Item2 }));
            return fields.Any(f => !string.IsNullOrEmpty(f) && f.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0);
        }

        #endregion

        #region Helpers

        static readonly string[] VarTypeNames =
            { "CONSTANT", "GAP BLOCK", "GAP TUNABLE", "INPUT SWITCH", "OUTPUT SWITCH", "XREFIN SWITCH", "XREFOUT SWITCH", "LOCAL VARIABLE" };

        public static string GetStringForVarType(VarTypes type) => VarTypeNames[(int)type];

        /// <summary>
        /// Type for its text; older files' short names (GAPBLOCK, INPUTSW, XREFIN, LOCALVARIABLE...)
        /// are read too. Unknown text is a constant.
        /// </summary>
        public static VarTypes GetVarTypeHelper(string text)
        {
            var t = (text ?? string.Empty).Replace(" ", "").ToUpperInvariant();
            switch (t)
            {
                case "GAPBLOCK": case "GAP": return VarTypes.GAPBLOCK;
                case "GAPTUNABLE": case "GAPTUNE": return VarTypes.GAPTUNABLE;
                case "INPUTSWITCH": case "INPUTSW": case "INSW": return VarTypes.INPUTSWITCH;
                case "OUTPUTSWITCH": case "OUTPUTSW": case "OUTSW": return VarTypes.OUTPUTSWITCH;
                case "XREFINSWITCH": case "XREFINSW": case "XREFIN": return VarTypes.XREFINSWITCH;
                case "XREFOUTSWITCH": case "XREFOUTSW": case "XREFOUT": return VarTypes.XREFOUTSWITCH;
                case "LOCALVARIABLE": case "LOCALSTRING": case "LOCALVAR": return VarTypes.LOCALSTRING;
                default: return VarTypes.CONSTANT;
            }
        }

        public static ErrorAction GetErrorActionHelper(string text) =>
            Enum.TryParse(text, true, out ErrorAction a) ? a : ErrorAction.STOPALL;

        public static OvrdTypes GetOvrdTypeHelper(string text) =>
            string.Equals(text, "BIAS", StringComparison.OrdinalIgnoreCase) ? OvrdTypes.BIAS : OvrdTypes.OVERRIDE;

        public static string GetStringForOvrdType(OvrdTypes type) => type.ToString();

        public static MsgBoxType GetMsgBoxTypeForString(string text) =>
            string.Equals(text, "OK", StringComparison.OrdinalIgnoreCase) ? MsgBoxType.OK : MsgBoxType.YESNO;

        public static bool IsValidDouble(string text, ref double value, bool allowNegative = true)
        {
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) { return false; }
            if (!allowNegative && d < 0) { return false; }
            value = d;
            return true;
        }

        public static bool IsValidDoubleOrBoolean(string text)
        {
            var d = 0.0;
            return AT_Utils.TryParseBoolean(text, out _) || IsValidDouble(text, ref d);
        }

        public static bool IsValidInteger(string text, ref int value, bool allowNegative = true)
        {
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n)) { return false; }
            if (!allowNegative && n < 0) { return false; }
            value = n;
            return true;
        }

        public static bool IsValidIP(string text) =>
            IPAddress.TryParse(text, out var ip) && text.Count(c => c == '.') == 3;

        #endregion
    }
}
