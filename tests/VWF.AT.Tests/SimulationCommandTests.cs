using System;
using System.IO;
using System.Linq;
using VWF.AT.Commands;
using VWF.VWF_Common;
using Xunit;

namespace VWF.AT.Tests
{
    /// <summary>
    /// The simulation steps (RUN, LOAD, SAVE, CLEAR_SW, MODBUS_FORCE, NETSIM ...) in scripts written
    /// to a file, read back and run against the started engine stand-in.
    /// </summary>
    [Collection("AT")]
    public class SimulationCommandTests : IDisposable
    {
        readonly AtFixture _f;

        public SimulationCommandTests(AtFixture f)
        {
            _f = f;
            lock (f.Log) { f.Log.Clear(); }
            Assert.True(NativeMethodAccessors.StartNode(0));
            NativeMethodAccessors.GoToFreeze(0);
        }

        public void Dispose() => NativeMethodAccessors.SendShutdownReq(0);

        static BaseCommand Set(string var, VarTypes type, string value) => new SetVarCommand(var, "", type, AtFixture.Math(null, value), "1", OvrdTypes.OVERRIDE);

        static double Gap(string name)
        {
            Assert.True(NativeMethodAccessors.ATGetVarValue(1, EnControlVar.GAP, name, out var v));
            return v;
        }

        [Fact]
        public void RunAdvancesModelTimeAtTheSpeedSet()
        {
            var t0 = VWF_Model.vwfLibInterface.SystemTime;
            _f.Run("Run", new NetSimSpeedCommand(NetSimSpeedCommand.GetSpeedOP("4X")), new RunCommand("0.4"), new NetSimCommand(NetSimOperation.PAUSE, "1"));
            var advanced = VWF_Model.vwfLibInterface.SystemTime - t0;
            Assert.InRange(advanced, 0.4, 1.2);
            Assert.Equal(0, NativeMethodAccessors.GetRunState());
            Assert.Equal((uint)CESpeed.CES_4X, NativeMethodAccessors.GetRunSpeedEnum());

            _f.Run("Speed", new NetSimSpeedCommand(NetSimSpeedCommand.GetSpeedOP(NetSimSpeedCommand.LastRunSpeed)));
            Assert.Equal((uint)CESpeed.CES_REAL_TIME, NativeMethodAccessors.GetRunSpeedEnum());
        }

        [Fact]
        public void SaveThenLoadRestoresAVariable()
        {
            LocalVariableManager.Instance.SetVariable("N", "7");
            _f.Run("Snap", Set("PUMP_SPEED", VarTypes.GAPBLOCK, "10"), new SaveCommand("snap_<N>"),
                Set("PUMP_SPEED", VarTypes.GAPBLOCK, "20"), new LoadCommand("snap_<N>", false));
            Assert.True(File.Exists(Path.Combine(_f.Dir, "Snapshots", "snap_7.nsi")));
            Assert.Equal(10, Gap("PUMP_SPEED"));
        }

        [Fact]
        public void ClearSwEndsTheOverridesSet()
        {
            _f.Run("Clear", Set("START_PB", VarTypes.INPUTSWITCH, "1"));
            NativeMethodAccessors.GetGapInSwValue(1, 0, out var before);
            _f.Run("Clear", new ClearSwCommand(ClearOperation.VAR, "START_PB", "", VarTypes.INPUTSWITCH, "1"));
            var value = NativeMethodAccessors.GetGapInSwValue(1, 0, out var after);
            Assert.Equal((1, 0, "1"), (before, after, value));
        }

        [Fact]
        public void ModbusForceSetsTheNamedRegisterAndExitEndsIt()
        {
            _f.Run("Modbus", new ModbusForceCommand("P1", "AW", false, "3", AtFixture.Math("V1 + 1", "6"), "1"),
                new ModbusForceCommand("P1", "AW", false, "3", AtFixture.Math(null, "8"), "1"));
            string modbus = "", comment = "", type = "", repeat = "", value = "", factor = "", repValue = "", enabled = "";
            Assert.True(NativeMethodAccessors.GetNodeModbusForce(1, 1, ref modbus, ref comment, ref type, ref repeat, ref value, ref factor, ref repValue, ref enabled));
            Assert.Equal(("P1", "AW", "3", "8", "TRUE"), (modbus, type, repeat, value, enabled));
            Assert.False(NativeMethodAccessors.GetNodeModbusForce(1, 2, ref modbus, ref comment, ref type, ref repeat, ref value, ref factor, ref repValue, ref enabled));

            _f.Run("Modbus", new ModbusForceCommand("ALL_COMMS", "", true, "", null, "1"));
            NativeMethodAccessors.GetNodeModbusForce(1, 1, ref modbus, ref comment, ref type, ref repeat, ref value, ref factor, ref repValue, ref enabled);
            Assert.Equal("FALSE", enabled);
        }

        [Fact]
        public void DataLogIsStartedStoppedAndConverted()
        {
            var log = Path.Combine("DataLogs", "G1", "run1");
            File.WriteAllText(Path.Combine(_f.Dir, "points.txt"), "PUMP_SPEED\n");
            _f.Run("Log", new NetSimDataLogCommand(DataLogOperation.CONFIG, OverwriteOperation.NO_OVERWRITE, "points.txt", 5, false, false, false, false, "1"),
                new NetSimDataLogCommand(DataLogOperation.START, OverwriteOperation.NO_OVERWRITE, "run1", 5, false, false, false, false, "1"),
                new NetSimDataLogCommand(DataLogOperation.STOP, OverwriteOperation.NO_OVERWRITE, "", 5, false, false, false, false, "1"),
                new NetSimFileConvertCommand(NetSimFileConvertOperation.TMD2OTD, log + ".tmd"),
                new NetSimFileConvertCommand(NetSimFileConvertOperation.OTD2CSV, log + ".otd"));
            Assert.Equal(0, NativeMethodAccessors.GetDataLogState(1));
            Assert.Contains(File.ReadAllLines(Path.Combine(_f.Dir, log + ".csv")), l => l.StartsWith("PUMP_SPEED,"));

            // Without OVERWRITE an existing log is kept and the step fails.
            var again = new NetSimDataLogCommand(DataLogOperation.START, OverwriteOperation.NO_OVERWRITE, "run1", 5, false, false, false, false, "1") { ErrorAction = ErrorAction.CONT };
            Assert.Equal(CommandState.Failed, _f.Run("Log", again).Single().CmdState);
            Assert.Equal(0, NativeMethodAccessors.GetDataLogState(1));
        }

        [Fact]
        public void ValidatorFindsMistakesInSimulationSteps()
        {
            var v = new ScriptValidator();
            var cl = new CommandList
            {
                new LoadCommand("", true),
                new RunCommand("-1"),
                new NetSimSetIpCommand("127.0.0.1", "300.1.2.3", "", "", "", "", "", "", "1"),
                new ModbusForceCommand("ALL_COMMS", "AW", false, "1", AtFixture.Math(null, "1"), "1"),
                new NetSimSpeedCommand(CESpeed.CES_2X),
            };
            Assert.False(v.ValidateCommands("Bad", cl));
            Assert.Equal(new[]
            {
                "LOAD: Invalid Snapshot Name entered", "RUN: Invalid Time entered", "NETSIM: IP 2 is not a valid IP",
                "MODBUS_FORCE: ALL_COMMS is not valid unless exiting force mode",
            }, v.GetErrorSummary().Select(e => e.Line));
        }
    }
}
