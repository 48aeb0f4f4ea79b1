using System.Xml;

namespace VWF.AT.Commands
{
    /// <summary>
    /// A heading written to the log in its own font, colour and alignment.
    /// </summary>
    public class TitleCommand : BaseCommand
    {
        public TitleCommand(string title, bool underline, string justifyTypeString, int color, string fontSizeMultiplier, bool bold, bool italics)
            : base(CommandId.CMD_TITLE, "TITLE", string.Empty, true, title)
        {
            Underline = underline;
            JustifyTypeString = justifyTypeString;
            Color = color;
            FontSizeMultiplier = fontSizeMultiplier;
            Bold = bold;
            Italics = italics;
        }

        public string Title => Message;

        public bool Underline { get; set; }
        public string JustifyTypeString { get; set; }
        public int Color { get; set; }
        public string FontSizeMultiplier { get; set; }
        public bool Bold { get; set; }
        public bool Italics { get; set; }

        public override string Description => "TITLE: " + Message;

        TextProperties Properties()
        {
            var size = 1.0;
            IsValidDouble(FontSizeMultiplier, ref size, false);
            return new TextProperties
            {
                Color = Color, Justification = JustifyTypeString, FontSizeMultiplier = size, Bold = Bold, Italics = Italics, Underline = Underline
            };
        }

        public override ExecResult Execute(ScriptRunner runner)
        {
            Logger.Instance.LogText(Message, LogType.LOG_TITLE, Id, Properties());
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            var d = 0.0;
            if (!IsValidDouble(FontSizeMultiplier, ref d, false) || d <= 0) { return "Invalid font size multiplier"; }
            return JustifyTypeString == "CENTER" || JustifyTypeString == "LEFT" || JustifyTypeString == "RIGHT" ? string.Empty : "Invalid justification";
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Underline", Underline ? "true" : "false");
            e.SetAttribute("Justification", JustifyTypeString);
            e.SetAttribute("Color", Color.ToString());
            e.SetAttribute("FontSize", FontSizeMultiplier);
            e.SetAttribute("Bold", Bold ? "true" : "false");
            e.SetAttribute("Italics", Italics ? "true" : "false");
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            Underline = e.GetAttribute("Underline") == "true";
            JustifyTypeString = e.GetAttribute("Justification");
            Color = int.TryParse(e.GetAttribute("Color"), out var c) ? c : System.Drawing.Color.Black.ToArgb();
            FontSizeMultiplier = e.GetAttribute("FontSize");
            Bold = e.GetAttribute("Bold") == "true";
            Italics = e.GetAttribute("Italics") == "true";
        }
    }
}
