using System;
using System.Xml;

namespace VWF.AT.Commands
{
    /// <summary>
    /// NETSIM operations without parameters of their own.
    /// </summary>
    public enum NetSimOperation { UNKNOWN, RUN, PAUSE, DELETE_EE, DELETE_SNAPSHOTS, SAVE_TC }

    /// <summary>
    /// A NETSIM step: an operation of the simulation (CE). The operations with parameters are the
    /// other NetSim*Command classes; all are NETSIM steps told apart by their Operation attribute
    /// (the operation's name in the step editor, e.g. "SPEED"). This class runs the model (RUN),
    /// freezes it (PAUSE), deletes the snapshots, and saves or deletes a node's tunables (EE).
    /// </summary>
    public class NetSimCommand : BaseCommand
    {
        static readonly string[] OperationNames = { "UNKNOWN", "RUN", "PAUSE", "DELETE EE", "DELETE SNAPSHOTS", "SAVE TUNABLES" };

        public NetSimCommand(NetSimOperation op, string controlNumber) : base(CommandId.CMD_NETSIM, "NETSIM", controlNumber, true, string.Empty)
        {
            Operation = op;
        }

        public NetSimOperation Operation { get; set; }

        public string NetSimOperationString => OperationNames[(int)Operation];

        bool OnNode => Operation == NetSimOperation.DELETE_EE || Operation == NetSimOperation.SAVE_TC;

        public override string Description => "NETSIM " + NetSimOperationString + (OnNode ? " on control node " + ControlNumber : string.Empty);

        public override ExecResult Execute(ScriptRunner runner)
        {
            bool ok;
            switch (Operation)
            {
                case NetSimOperation.RUN: ok = NativeMethodAccessors.GoToRun(0); break;
                case NetSimOperation.PAUSE: ok = NativeMethodAccessors.GoToFreeze(0); break;
                case NetSimOperation.DELETE_EE: ok = NativeMethodAccessors.DeleteEE(ScriptRunner.NodeId(ControlNumber)); break;
                case NetSimOperation.DELETE_SNAPSHOTS: ok = NativeMethodAccessors.DeleteAllSnapshotFiles(); break;
                case NetSimOperation.SAVE_TC: ok = NativeMethodAccessors.SaveEE(ScriptRunner.NodeId(ControlNumber)); break;
                default: ok = false; break;
            }
            return Done(this, runner, ok);
        }

        public override string Validate(ScriptValidator validator)
        {
            if (Operation == NetSimOperation.UNKNOWN) { return "Unknown NETSIM operation"; }
            return OnNode && !validator.ControlNumberValid(ControlNumber) ? "Invalid Control Node Number" : string.Empty;
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Operation", NetSimOperationString);
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            var i = Array.IndexOf(OperationNames, e.GetAttribute("Operation"));
            Operation = i < 0 ? NetSimOperation.UNKNOWN : (NetSimOperation)i;
        }

        /// <summary>
        /// The empty NETSIM step of an operation name, for the script reader.
        /// </summary>
        public static BaseCommand MakeForOperation(string operation)
        {
            switch (operation)
            {
                case "BACK TO THE FUTURE": return new NetSimBackToFutureCommand(false);
                case "COMMUNICATIONS": return new NetSimCommsCommand(string.Empty, CommsOperation.START, "1");
                case "DATA LOG": return new NetSimDataLogCommand(DataLogOperation.START, OverwriteOperation.NO_OVERWRITE, string.Empty, 5, false, false, false, false, "1");
                case "OTD TO CSV": return new NetSimFileConvertCommand(NetSimFileConvertOperation.OTD2CSV, string.Empty);
                case "TMD TO OTD": return new NetSimFileConvertCommand(NetSimFileConvertOperation.TMD2OTD, string.Empty);
                case "OVERRIDE RANGE": return new NetsimOverrideRangeCommand(false, "1");
                case "READ_TC": return new NetSimReadTcCommand(string.Empty, ErrorAction.STOPALL, "1");
                case "SET IP": return new NetSimSetIpCommand(null, null, null, null, null, null, null, null, "1");
                case "SPEED": return new NetSimSpeedCommand(VWF_Common.CESpeed.CES_REAL_TIME);
                default: return new NetSimCommand(NetSimOperation.UNKNOWN, "1");
            }
        }

        /// <summary>
        /// Full path of a file named relative to the script folder (local variables expanded).
        /// </summary>
        internal static string ScriptFile(string name) =>
            AT_Utils.GetFullPath(Config.Config.Instance.ProjectScriptLocation, LoadCommand.ExpandLocals(name));

        /// <summary>
        /// Logs a done step, or fails it when the engine refused.
        /// </summary>
        internal static ExecResult Done(BaseCommand cmd, ScriptRunner runner, bool ok)
        {
            if (!ok) { return runner.StepFailed(cmd, cmd.Description + " failed"); }
            Logger.Instance.LogText(cmd.Description, LogType.LOG_NORMAL, cmd.Id);
            return ExecResult.Pass;
        }
    }
}
