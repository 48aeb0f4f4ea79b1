using System.Globalization;
using System.IO;
using System.Xml;

namespace VWF.AT.Commands
{
    public enum DataLogOperation { CONFIG, START, STOP }

    public enum OverwriteOperation { OVERWRITE, NO_OVERWRITE }

    /// <summary>
    /// NETSIM DATA LOG on a control node: CONFIGURE sets it up from a configuration file in the
    /// script folder, with a log rate (ms) and the file options; START starts logging to a file
    /// in the node's data log folder (.tmd when no extension is given), replacing a file of that
    /// name only with OVERWRITE; STOP ends logging.
    /// </summary>
    public class NetSimDataLogCommand : BaseCommand
    {
        public NetSimDataLogCommand(DataLogOperation dop, OverwriteOperation oop, string fileName, int logRate,
            bool timeZero, bool noCat, bool noField, bool onlyComment, string controlNumber)
            : base(CommandId.CMD_NETSIM, "NETSIM", controlNumber, true, string.Empty)
        {
            DataLogOp = dop;
            OverwriteOp = oop;
            FileName = fileName;
            LogRate = logRate;
            TimeZero = timeZero;
            NoCat = noCat;
            NoField = noField;
            OnlyComment = onlyComment;
        }

        public DataLogOperation DataLogOp { get; set; }
        public OverwriteOperation OverwriteOp { get; set; }
        public int LogRate { get; set; }
        public bool TimeZero { get; set; }
        public bool NoCat { get; set; }
        public bool NoField { get; set; }
        public bool OnlyComment { get; set; }

        public string DataLogOperationString => DataLogOp == DataLogOperation.CONFIG ? "CONFIGURE" : DataLogOp.ToString();

        public override string Description =>
            $"NETSIM DATA LOG {DataLogOperationString} " + (DataLogOp == DataLogOperation.STOP ? string.Empty : FileName + " ") + "on control node " + ControlNumber;

        public override ExecResult Execute(ScriptRunner runner)
        {
            var nid = ScriptRunner.NodeId(ControlNumber);
            switch (DataLogOp)
            {
                case DataLogOperation.CONFIG:
                    return NetSimCommand.Done(this, runner,
                        NativeMethodAccessors.ATDataLogConfig(nid, NetSimCommand.ScriptFile(FileName), LogRate, TimeZero, NoCat, NoField, OnlyComment));
                case DataLogOperation.START:
                    var name = LoadCommand.ExpandLocals(FileName);
                    var path = Path.Combine(NativeMethodAccessors.GetDataLogPath(nid), Path.HasExtension(name) ? name : name + ".tmd");
                    if (OverwriteOp == OverwriteOperation.NO_OVERWRITE && File.Exists(path))
                    {
                        return runner.StepFailed(this, $"NETSIM DATA LOG: \"{path}\" exists and is not to be overwritten");
                    }
                    return NetSimCommand.Done(this, runner, NativeMethodAccessors.DataLogCmd(nid, true, path));
                default:
                    return NetSimCommand.Done(this, runner, NativeMethodAccessors.DataLogCmd(nid, false, string.Empty));
            }
        }

        public override string Validate(ScriptValidator validator)
        {
            if (!validator.ControlNumberValid(ControlNumber)) { return "Invalid Control Node Number"; }
            var what = DataLogOp == DataLogOperation.CONFIG ? "Configuration" : "Datalog";
            if (DataLogOp == DataLogOperation.STOP) { return string.Empty; }
            if (string.IsNullOrEmpty(FileName)) { return what + " File Name cannot be blank"; }
            if (AT_Utils.InvalidName(FileName, false)) { return what + " File Name has invalid characters"; }
            return DataLogOp == DataLogOperation.CONFIG && LogRate <= 0 ? "Configuration Log Rate is not valid" : string.Empty;
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Operation", "DATA LOG");
            e.SetAttribute("DataLog", DataLogOperationString);
            e.SetAttribute("Overwrite", OverwriteOp == OverwriteOperation.OVERWRITE ? "true" : "false");
            e.SetAttribute("LogRate", LogRate.ToString(CultureInfo.InvariantCulture));
            e.SetAttribute("TimeZero", TimeZero ? "true" : "false");
            e.SetAttribute("NoCat", NoCat ? "true" : "false");
            e.SetAttribute("NoField", NoField ? "true" : "false");
            e.SetAttribute("OnlyComment", OnlyComment ? "true" : "false");
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            var op = e.GetAttribute("DataLog");
            DataLogOp = op == "CONFIGURE" ? DataLogOperation.CONFIG : op == "START" ? DataLogOperation.START : DataLogOperation.STOP;
            OverwriteOp = e.GetAttribute("Overwrite") == "true" ? OverwriteOperation.OVERWRITE : OverwriteOperation.NO_OVERWRITE;
            LogRate = int.TryParse(e.GetAttribute("LogRate"), out var rate) ? rate : 0;
            TimeZero = e.GetAttribute("TimeZero") == "true";
            NoCat = e.GetAttribute("NoCat") == "true";
            NoField = e.GetAttribute("NoField") == "true";
            OnlyComment = e.GetAttribute("OnlyComment") == "true";
        }
    }
}
