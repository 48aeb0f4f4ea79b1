using System.IO;
using System.Linq;
using VWF.AT.Commands;
using Xunit;

namespace VWF.AT.Tests
{
    /// <summary>
    /// The flow, variable, check and output steps in scripts written to a file, read back and run
    /// against the engine stand-in; and the mistakes their validators find.
    /// </summary>
    [Collection("AT")]
    public class FlowCommandTests
    {
        readonly AtFixture _f;
        readonly ScriptRunner _sr = ScriptRunner.Instance;

        public FlowCommandTests(AtFixture f)
        {
            _f = f;
            lock (f.Log) { f.Log.Clear(); }
        }

        static BaseCommand Set(string var, VarTypes type, string calc, params string[] values) =>
            new SetVarCommand(var, "", type, AtFixture.Math(calc, values), "1", OvrdTypes.OVERRIDE);

        static BaseCommand If(string calc, params string[] values) => new IfCommand(AtFixture.Math(calc, values), "1");

        static BaseCommand ElseIf(string calc, params string[] values) => new ElseIfCommand(AtFixture.Math(calc, values), "1");

        static string Local(string name)
        {
            Assert.True(LocalVariableManager.Instance.GetVariable(name, out var value));
            return value;
        }

        static double Gap(string name)
        {
            Assert.True(NativeMethodAccessors.ATGetVarValue(1, EnControlVar.GAP, name, out var v));
            return v;
        }

        [Fact]
        public void IfChainsAndLoopsTakeTheRightPathsAndBreakLoopLeavesEarly()
        {
            File.WriteAllText(Path.Combine(_f.Dir, "pts.csv"), "A,B\n1,2\n3,4\n5,6\n");
            var cl = _f.Run("Flow",
                Set("<C>", VarTypes.LOCALSTRING, null, "0"),
                Set("<S>", VarTypes.LOCALSTRING, null, "0"),
                Set("PUMP_SPEED", VarTypes.GAPBLOCK, null, "0"),
                Set("LEVEL", VarTypes.GAPBLOCK, null, "0"),
                new LoopIntegerCommand("1", "10", "I", "1"),
                If("V1 == 1", "I|LOCAL VARIABLE"),
                Set("PUMP_SPEED", VarTypes.GAPBLOCK, null, "7"),
                ElseIf("V1 == 2", "I|LOCAL VARIABLE"),
                Set("LEVEL", VarTypes.GAPBLOCK, null, "20"),
                ElseIf("V1 == 5", "I|LOCAL VARIABLE"),
                new BreakLoopCommand(),
                new ElseCommand(),
                Set("<C>", VarTypes.LOCALSTRING, "V1 + 1", "C|LOCAL VARIABLE"),
                new EndifCommand(),
                new EndLoopCommand(),
                new LoopCollectionCommand("pts.csv"),
                Set("<S>", VarTypes.LOCALSTRING, "V1 + V2 * V3", "S|LOCAL VARIABLE", "A|LOCAL VARIABLE", "B|LOCAL VARIABLE"),
                new EndLoopCommand());

            Assert.All(cl, c => Assert.NotEqual(CommandState.Failed, c.CmdState));
            Assert.Equal((7.0, 20.0), (Gap("PUMP_SPEED"), Gap("LEVEL")));
            Assert.Equal(("2", "5", "44"), (Local("C"), Local("I"), Local("S")));
        }

        [Fact]
        public void VariablesFromFileAndSavedValuesAreLoggedAndMessageBoxesBypassed()
        {
            File.WriteAllText(Path.Combine(_f.Dir, "vars.csv"), "GAIN,3\nWHO,pump\n");
            _sr.BypassMessageBox = true;
            var cl = _f.Run("Vars",
                new LocalVariableCommand("", "", true, "vars"),
                new LocalVariableCommand("WHO2", "<WHO>", false, ""),
                Set("LEVEL", VarTypes.GAPBLOCK, null, "5"),
                new SaveValueCommand(SaveValueCommand.GetSaveValueOperation("CONTROL VARIABLE"), "SAVED", "", AtFixture.Math("V1 * V2", "LEVEL|GAP BLOCK", "GAIN|LOCAL VARIABLE"), "1"),
                new VerifyCommand("", ErrorAction.STOPALL, AtFixture.Math("V1 == 15", "SAVED|LOCAL VARIABLE"), "1", ""),
                new LogCommand(LogCommand.GetLogOperation("VAR"), "", "SAVED", "", VarTypes.LOCALSTRING, "1"),
                new LogCommand(LogOperation.MSG, "all set", "", "", VarTypes.CONSTANT, "1"),
                new MsgBoxCommand(MsgBoxType.YESNO, ErrorAction.CONT, "Go on?"));
            _sr.BypassMessageBox = false;

            Assert.All(cl, c => Assert.Equal(CommandState.Passed, c.CmdState));
            Assert.Equal(("pump", "15"), (Local("WHO2"), Local("SAVED")));
            var lines = _f.LogOf(LogType.LOG_NORMAL).Select(l => l.Ld.Line).ToList();
            Assert.Contains("SAVED = 15", lines);
            Assert.Contains("all set", lines);
            Assert.Contains(lines, l => l.Contains("Go on?") && l.EndsWith("(bypassed)"));

            // Not bypassed, with nobody to answer Yes, the box fails.
            Assert.Equal(CommandState.Failed, _f.Run("Box", new MsgBoxCommand(MsgBoxType.YESNO, ErrorAction.CONT, "Go on?")).Single().CmdState);
        }

        [Fact]
        public void TimedChecksInLockStepWithTableAndEventTasks()
        {
            Assert.True(NativeMethodAccessors.StartNode(0));
            try
            {
                var ramp = new StringPairList { new StringPair("0", "0"), new StringPair("1", "10") };
                BaseCommand Table() => new TableCommand("T1", "", "", VarTypes.CONSTANT, "PUMP_SPEED", "", VarTypes.GAPBLOCK, true, true, "", "", false, ramp, "1", OvrdTypes.OVERRIDE);
                BaseCommand Band(string target, string tol, string band) =>
                    new VerifyBandCommand("PUMP_SPEED", "", VarTypes.GAPBLOCK, AtFixture.Math(null, target), tol, "2", band, ErrorAction.CONT, "1");
                var cl = _f.Run("Timed",
                    Set("LEVEL", VarTypes.GAPBLOCK, null, "5"),
                    new LockStepCommand(true),
                    Table(),
                    new CheckTimeCommand("MODEL TIME", "PUMP_SPEED", "", VarTypes.GAPBLOCK, "10", "0.01", "1", "0.05", ErrorAction.CONT, "1"),
                    Table(),
                    Band("5", "0.5", "0.5"),
                    Band("10", "0.1", "0.2"),
                    new CheckEventCommand("E1", AtFixture.Math("V1 > 50", "LEVEL|GAP BLOCK"), ErrorAction.CONT, "1"),
                    new ToggleCommand("LEVEL", "", VarTypes.GAPBLOCK, AtFixture.Math(null, "100"), "0.1", "1"),
                    new LockStepCommand(false));

                var failed = CommandState.Failed;
                Assert.Equal(new[] { 5 }, Enumerable.Range(0, cl.Count).Where(i => cl[i].CmdState == failed));
                Assert.Equal((5.0, 10.0), (Gap("LEVEL"), Gap("PUMP_SPEED")));
                var errors = _f.LogOf(LogType.LOG_ERROR).Select(l => l.Ld.Line).ToList();
                Assert.Equal(2, errors.Count);
                Assert.Contains("left the band", errors[0]);
                Assert.StartsWith("CHECKEVENT E1", errors[1]);
            }
            finally
            {
                NativeMethodAccessors.SendShutdownReq(0);
            }
        }

        [Fact]
        public void ValidatorFindsMisplacedBlocksAndBadStepData()
        {
            var badPoints = new StringPairList { new StringPair("0", "0"), new StringPair("0", "1") };
            var cl = new CommandList
            {
                new ElseCommand(),
                If(null, "1"),
                new ElseCommand(),
                ElseIf(null, "1"),
                new EndLoopCommand(),
                new BreakLoopCommand(),
                new LoopIntegerCommand("1", "3", "I", "0"),
                new EndLoopCommand(),
                new LocalVariableCommand("", "", true, "no_such_file"),
                new SaveValueCommand(SaveValueOperation.USER_INPUT, "ANSWER", "", null, "1"),
                new TableCommand("T", "LEVEL", "", VarTypes.GAPBLOCK, "PUMP_SPEED", "", VarTypes.GAPBLOCK, false, true, "", "", false, badPoints, "1", OvrdTypes.OVERRIDE),
                new VerifyBandCommand("LEVEL", "", VarTypes.GAPBLOCK, AtFixture.Math(null, "1"), "-1", "0", "0", ErrorAction.STOPALL, "1"),
                new CheckTimeCommand("MODEL TIME", "LEVEL", "", VarTypes.GAPBLOCK, "1", "0", "x", "0", ErrorAction.STOPALL, "1"),
                new CheckEventCommand("", AtFixture.Math(null, "1"), ErrorAction.STOPALL, "1"),
                new ToggleCommand("3", "", VarTypes.CONSTANT, AtFixture.Math(null, "1"), "0", "1"),
                new LogCommand(LogOperation.VAR, "", "NO_SUCH", "", VarTypes.GAPBLOCK, "1"),
                new MsgBoxCommand(MsgBoxType.OK, ErrorAction.STOPALL, ""),
                new SetVarFileCommand("no_such.txt", "1"),
                new EndifCommand(),
            };
            var validator = new ScriptValidator();
            Assert.False(validator.ValidateCommands("Bad", cl));

            var expected = new[]
            {
                (0, "ELSE has no block to close"), (3, "ELSEIF after ELSE"), (4, "ENDLOOP closes an IF"), (5, "BREAKLOOP outside a LOOP"),
                (6, "Increment"), (8, "not found"), (9, "User Prompt"), (10, "point number 2"), (11, "Tolerance"), (12, "Delta t"),
                (13, "Task Name"), (14, "variable to toggle"), (15, "NO_SUCH"), (16, "Message"), (17, "not found"),
            };
            var errors = validator.GetErrorSummary();
            Assert.Equal(expected.Select(e => e.Item1), errors.Select(e => e.ScriptLineNumber));
            Assert.All(expected.Zip(errors, (e, l) => l.Line.Contains(e.Item2)), Assert.True);
        }
    }
}
