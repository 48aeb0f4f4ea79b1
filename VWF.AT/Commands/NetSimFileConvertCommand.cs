using System.Xml;

namespace VWF.AT.Commands
{
    public enum NetSimFileConvertOperation { TMD2OTD, OTD2CSV }

    /// <summary>
    /// NETSIM TMD TO OTD / OTD TO CSV: converts a data log file, named relative to the script
    /// folder, to the next format; the new file is written beside it.
    /// </summary>
    public class NetSimFileConvertCommand : BaseCommand
    {
        public NetSimFileConvertCommand(NetSimFileConvertOperation op, string fileName)
            : base(CommandId.CMD_NETSIM, "NETSIM", string.Empty, true, string.Empty)
        {
            ConvertOp = op;
            FileName = fileName;
        }

        public NetSimFileConvertOperation ConvertOp { get; set; }

        string OperationName => ConvertOp == NetSimFileConvertOperation.TMD2OTD ? "TMD TO OTD" : "OTD TO CSV";

        public override string Description => $"NETSIM {OperationName} {FileName}";

        public override ExecResult Execute(ScriptRunner runner) =>
            NetSimCommand.Done(this, runner,
                NativeMethodAccessors.DataLogConvertCmd(ConvertOp == NetSimFileConvertOperation.TMD2OTD, NetSimCommand.ScriptFile(FileName)));

        public override string Validate(ScriptValidator validator) => string.IsNullOrEmpty(FileName) ? "Invalid File Name" : string.Empty;

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Operation", OperationName);
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            ConvertOp = e.GetAttribute("Operation") == "TMD TO OTD" ? NetSimFileConvertOperation.TMD2OTD : NetSimFileConvertOperation.OTD2CSV;
        }
    }
}
