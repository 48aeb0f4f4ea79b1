using System.Collections.Generic;
using System.Linq;
using VWF.AT.Commands;
using Xunit;
using Cfg = VWF.AT.Config.Config;

namespace VWF.AT.Tests
{
    [Collection("AT")]
    public class RunTests
    {
        readonly AtFixture _f;
        readonly ScriptRunner _sr = ScriptRunner.Instance;

        public RunTests(AtFixture f)
        {
            _f = f;
            lock (f.Log) { f.Log.Clear(); }
            lock (f.Rows) { f.Rows.Clear(); }
        }

        static BaseCommand Set(string var, VarTypes type, MathControlData mcd) => new SetVarCommand(var, "", type, mcd, "1", OvrdTypes.OVERRIDE);

        static BaseCommand Verify(string calc, ErrorAction action, params string[] values) =>
            new VerifyCommand("", action, AtFixture.Math(calc, values), "1", "");

        double Engine(string name)
        {
            Assert.True(NativeMethodAccessors.ATGetVarValue(1, EnControlVar.GAP, name, out var v));
            return v;
        }

        [Fact]
        public void SetVarThenVerifyPassesAndAFailingVerifyIsLogged()
        {
            var cl = new CommandList
            {
                Set("PUMP_SPEED", VarTypes.GAPBLOCK, AtFixture.Math(null, "42")),
                Verify("V1 == 42", ErrorAction.STOPALL, "PUMP_SPEED|GAP BLOCK"),
                Verify("V1 > 10", ErrorAction.CONT, "LEVEL|GAP BLOCK"),
                new CommentCommand("after the failure"),
            };
            AtFixture.Prepare("Pass", cl);
            _sr.StartRunning(false, false, true);
            AtFixture.WaitFor(() => !_sr.Running);

            Assert.Equal(42, Engine("PUMP_SPEED"));
            Assert.Equal(new[] { CommandState.Passed, CommandState.Passed, CommandState.Failed, CommandState.Passed }, cl.Select(c => c.CmdState).ToArray());
            Assert.Single(_f.LogOf(LogType.LOG_PASS));
            var error = Assert.Single(_f.LogOf(LogType.LOG_ERROR));
            Assert.Contains("V1 > 10", error.ErrorString);
            // the variable's value, not the expression's
            Assert.Contains("(LEVEL = " + AT_Utils.FormatValue(Engine("LEVEL")) + ")", error.ErrorString);
            Assert.Equal(2, error.Ld.ScriptLineNumber);
        }

        [Fact]
        public void FailingVerifyWithStopAllEndsTheRun()
        {
            var cl = new CommandList { Verify(null, ErrorAction.STOPALL, "NO_SUCH|GAP BLOCK"), new CommentCommand("never") };
            AtFixture.Prepare("Stop", cl);
            _sr.StartRunning(false, false, true);
            AtFixture.WaitFor(() => !_sr.Running);
            Assert.Equal(CommandState.None, cl[1].CmdState);
            Assert.Contains("unknown variable", _f.LogOf(LogType.LOG_ERROR).Single().Buffer);
        }

        [Fact]
        public void LocalVariablesAreSetAndReadInARun()
        {
            // The always-run script runs first and sets <Y>.
            new ScriptParser().WriteFullXmlFile(System.IO.Path.Combine(_f.Dir, "Init.xml"),
                new CommandList { Set("<Y>", VarTypes.LOCALSTRING, AtFixture.Math(null, "2")) }, false);
            Cfg.Instance.SetAlwaysRunScript("Init");
            var cl = new CommandList
            {
                Set("<X>", VarTypes.LOCALSTRING, AtFixture.Math("V1 + 1", "6")),
                Set("PUMP_SPEED", VarTypes.GAPBLOCK, AtFixture.Math("V1 * 2", "X|LOCAL VARIABLE")),
            };
            AtFixture.Prepare("Locals", cl);
            _sr.StartRunning(false, false, true);
            AtFixture.WaitFor(() => !_sr.Running);
            Assert.True(LocalVariableManager.Instance.GetVariable("X", out var x));
            Cfg.Instance.SetAlwaysRunScript("");
            Assert.Equal("7", x);
            Assert.Equal(14, Engine("PUMP_SPEED"));
            Assert.True(LocalVariableManager.Instance.GetVariable("Y", out var y));
            Assert.Equal("2", y);
        }

        [Fact]
        public void BreakpointSingleStepPauseAndStop()
        {
            LocalVariableManager.Instance.SetVariable("GO", "0");
            var cl = new CommandList
            {
                Set("PUMP_SPEED", VarTypes.GAPBLOCK, AtFixture.Math(null, "1")),
                Set("PUMP_SPEED", VarTypes.GAPBLOCK, AtFixture.Math(null, "2")),
                Set("PUMP_SPEED", VarTypes.GAPBLOCK, AtFixture.Math(null, "3")),
                new VerifyCommand("", ErrorAction.STOPALL, AtFixture.Math(null, "GO|LOCAL VARIABLE"), "1", "1000"),
                Set("PUMP_SPEED", VarTypes.GAPBLOCK, AtFixture.Math(null, "5")),
            };
            AtFixture.Prepare("Steps", cl);
            var cfg = Cfg.Instance;
            cfg.ToggleBreakpoint("Steps", 1);
            _sr.StartRunning(false, false, true);

            // The breakpoint stops the run before step 2.
            AtFixture.WaitFor(() => _sr.Paused);
            Assert.True(_f.RowWas("Steps", 1, CommandState.Breakpoint));
            Assert.Equal(NveStatus.AtPaused, NativeMethodAccessors.GetAtStatus());
            Assert.Equal(1, Engine("PUMP_SPEED"));
            Assert.Equal(1, cfg.GetScriptInstruction());

            // A single step runs step 2 only.
            _sr.SingleStep();
            AtFixture.WaitFor(() => _sr.Paused && cfg.GetScriptInstruction() == 2);
            Assert.Equal(2, Engine("PUMP_SPEED"));

            // Resumed, the run waits in the VERIFY; a pause asked for then takes effect after it.
            _sr.RunScript();
            AtFixture.WaitFor(() => _f.RowWas("Steps", 3, CommandState.Running));
            _sr.PauseScript();
            LocalVariableManager.Instance.SetVariable("GO", "1");
            AtFixture.WaitFor(() => _sr.Paused);
            Assert.Equal(4, cfg.GetScriptInstruction());
            Assert.Equal(3, Engine("PUMP_SPEED"));

            _sr.HandleStopModel();
            AtFixture.WaitFor(() => !_sr.Running);
            Assert.Equal(NveStatus.AT_STATUS_FINISHED, NativeMethodAccessors.GetAtStatus());
            Assert.Equal(3, Engine("PUMP_SPEED"));
            cfg.ToggleBreakpoint("Steps", 1);
            Assert.Empty(cfg.BreakpointMap);
        }

        [Fact]
        public void CallRunsASubroutineWithItsParameters()
        {
            var sp = new ScriptParser();
            var sub = new CommandList { new SubroutineCommand(new StringList { "SPEED" }), Set("PUMP_SPEED", VarTypes.GAPBLOCK, AtFixture.Math("V1 + 1", "<SPEED>")) };
            sp.WriteFullXmlFile(System.IO.Path.Combine(_f.Dir, "Sub.xml"), sub, false);
            var main = new CommandList { ScriptParser.MakeCallCommand("Sub", "STOPALL", new StringList { "SPEED=33" }), new CommentCommand("back") };
            var mainFile = System.IO.Path.Combine(_f.Dir, "Main.xml");
            sp.WriteFullXmlFile(mainFile, main, false);
            ScriptParser.ReloadScriptDictionary();
            Assert.True(ScriptParser.HasRefsToSubscript(mainFile, "Sub.xml"));
            Assert.Equal(new[] { "SPEED" }, Cfg.Instance.GetSubroutineNames().Single().Item2.ToArray());

            AtFixture.Prepare("Main", main);
            _sr.StartRunning(false, false, true);
            AtFixture.WaitFor(() => !_sr.Running);
            Assert.Equal(34, Engine("PUMP_SPEED"));
            Assert.Equal(CommandState.Passed, main[1].CmdState);
            Cfg.Instance.RemoveUserScript("Sub");
        }

        [Fact]
        public void RunFromAChosenStep()
        {
            var cl = new CommandList
            {
                Set("LEVEL", VarTypes.GAPBLOCK, AtFixture.Math(null, "100")),
                Set("PUMP_SPEED", VarTypes.GAPBLOCK, AtFixture.Math(null, "9")),
            };
            NativeMethodAccessors.ATSetVarValue(1, EnControlVar.GAP, "LEVEL", 5, false);
            AtFixture.Prepare("From", cl, 1);
            _sr.StartRunning(false, false, true);
            AtFixture.WaitFor(() => !_sr.Running);
            Assert.Equal(5, Engine("LEVEL"));
            Assert.Equal(9, Engine("PUMP_SPEED"));
        }
    }
}
