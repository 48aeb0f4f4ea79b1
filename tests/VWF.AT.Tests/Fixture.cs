using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using VWF;
using VWF.AT;
using VWF.AT.Commands;
using Xunit;
using Cfg = VWF.AT.Config.Config;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VWF.AT.Tests
{
    [CollectionDefinition("AT")]
    public class AtCollection : ICollectionFixture<AtFixture> { }

    /// <summary>
    /// A temp folder holding the AT settings and scripts, and an engine project with one GAP
    /// node (PUMP_SPEED, LEVEL) and an input switch, loaded into the engine stand-in.
    /// </summary>
    public class AtFixture : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "vwfat_" + Guid.NewGuid().ToString("N"));
        public readonly List<ATLogItem> Log = new List<ATLogItem>();
        public readonly List<Config.ViewRowDetails> Rows = new List<Config.ViewRowDetails>();

        public AtFixture()
        {
            Directory.CreateDirectory(Dir);
            Cfg.ConfigFile = Path.Combine(Dir, "ATConfig.xml");
            Cfg.Instance.SetProjectScriptLocation(Dir);
            ViewModelEvents.RequestUpdateLog += item => { lock (Log) { Log.Add(item); } };
            ViewModelEvents.RequestViewRowDetails += row => { lock (Rows) { Rows.Add(row); } };
            File.WriteAllText(Path.Combine(Dir, "p.nveprj"), "[Project]\nname=p\n[Node1]\nnodename=G1\nnodetype=VWF_GAP_NODE\nconfigfile=g1.nvenode\n");
            File.WriteAllText(Path.Combine(Dir, "g1.nvenode"), "[GapVars]\nPUMP_SPEED=0\nLEVEL=5\n[InSw]\nSTART_PB=0\n");
            NativeMethodAccessors.NVWFLoadDLL(Path.Combine(Dir, "nve.log"), "t", "1", "nVe", 6);
            string name = "", desc = "";
            Assert.True(NativeMethodAccessors.OpenProject(Path.Combine(Dir, "p.nveprj"), ref name, ref desc));
        }

        public void Dispose()
        {
            NativeMethodAccessors.CloseProject("p");
            Directory.Delete(Dir, true);
        }

        public static MathControlData Math(string calc, params string[] values)
        {
            var mcd = new MathControlData(calc != null, calc ?? string.Empty);
            for (var i = 0; i < values.Length; i++)
            {
                var parts = values[i].Split('|');
                mcd.ValueStringArray[i] = parts[0];
                mcd.ValueTypeStringArray[i] = parts.Length > 1 ? parts[1] : "CONSTANT";
            }
            return mcd;
        }

        public static void WaitFor(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Registers a script the way the AT view does before a run, from step start.
        /// </summary>
        public static void Prepare(string name, CommandList cl, int start = 0)
        {
            var cfg = Cfg.Instance;
            cfg.UpdateScriptNoSubs(name, cl);
            cfg.UpdateScript(name, cl);
            cfg.SetScript(name, name + ".xml");
            cfg.UpdateScriptInstruction(start);
        }

        /// <summary>
        /// Writes the steps to a script file, reads it back (same steps) and runs it.
        /// </summary>
        public CommandList Run(string name, params BaseCommand[] steps)
        {
            var file = Path.Combine(Dir, name + ".xml");
            var sp = new ScriptParser();
            var cl = new CommandList();
            cl.AddRange(steps);
            sp.WriteFullXmlFile(file, cl, false);
            bool upToDate = true, changed = false;
            Assert.True(sp.LoadFile(file, ScriptParser.SwitchInfoUpdateType.SWITCHINFOUPDATE_NONE, ref upToDate, ref changed));
            Assert.All(steps.Zip(sp.Commands, (a, b) => a.IsEqual(b)), Assert.True);
            Prepare(name, sp.Commands);
            ScriptRunner.Instance.StartRunning(false, false, true);
            WaitFor(() => !ScriptRunner.Instance.Running);
            return sp.Commands;
        }

        public bool RowWas(string tab, int index, CommandState state)
        {
            lock (Rows) { return Rows.Any(r => r.TabName == tab && r.Index == index && r.State == state); }
        }

        public List<ATLogItem> LogOf(LogType type)
        {
            lock (Log) { return Log.Where(l => l.Ld.LineType == type).ToList(); }
        }
    }
}
