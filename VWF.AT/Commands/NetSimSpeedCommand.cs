using System;
using System.Xml;
using VWF.VWF_Common;

namespace VWF.AT.Commands
{
    /// <summary>
    /// NETSIM SPEED: sets the run speed; &lt;LAST_RUN_SPEED&gt; (no speed) goes back to the speed
    /// the last SPEED step changed.
    /// </summary>
    public class NetSimSpeedCommand : BaseCommand
    {
        public const string LastRunSpeed = "<LAST_RUN_SPEED>";

        /// <summary>
        /// Speed names by CESpeed value, from CES_QUARTER (1).
        /// </summary>
        static readonly string[] SpeedNames = { "QUARTER", "REAL_TIME", "2X", "3X", "4X", "6X", "8X", "FULL" };

        static CESpeed? _lastRunSpeed;

        public NetSimSpeedCommand(CESpeed? speed) : base(CommandId.CMD_NETSIM, "NETSIM", string.Empty, true, string.Empty)
        {
            Speed = speed;
        }

        public CESpeed? Speed { get; set; }

        public string CESpeedString => Speed.HasValue ? SpeedNames[(int)Speed.Value - 1] : LastRunSpeed;

        /// <summary>
        /// The speed of a name; null for &lt;LAST_RUN_SPEED&gt;.
        /// </summary>
        public static CESpeed? GetSpeedOP(string text)
        {
            var i = Array.IndexOf(SpeedNames, text);
            return i < 0 ? (CESpeed?)null : (CESpeed)(i + 1);
        }

        public override string Description => "NETSIM SPEED " + CESpeedString;

        public override ExecResult Execute(ScriptRunner runner)
        {
            var speed = Speed ?? _lastRunSpeed;
            if (speed.HasValue)
            {
                _lastRunSpeed = (CESpeed)NativeMethodAccessors.GetRunSpeedEnum();
                if (!NativeMethodAccessors.SetRunSpeed(speed.Value)) { return runner.StepFailed(this, Description + " failed"); }
            }
            Logger.Instance.LogText(Description + (speed.HasValue ? string.Empty : ": no speed was changed"), LogType.LOG_NORMAL, Id);
            return ExecResult.Pass;
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Operation", "SPEED");
            e.SetAttribute("Speed", CESpeedString);
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            Speed = GetSpeedOP(e.GetAttribute("Speed"));
        }
    }
}
