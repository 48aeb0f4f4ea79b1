using System.IO;
using System.Linq;
using VWF.AT.Commands;
using Xunit;
using Cfg = VWF.AT.Config.Config;

namespace VWF.AT.Tests
{
    [Collection("AT")]
    public class ScriptFileTests
    {
        readonly AtFixture _f;

        public ScriptFileTests(AtFixture f) { _f = f; }

        [Fact]
        public void SavedScriptLoadsAgainWithTheSameSteps()
        {
            var sample = Path.Combine(_f.Dir, "Sample.xml");
            File.Copy("Sample.xml", sample, true);
            var sp = new ScriptParser();
            bool changed = false, archaic = false;
            var ut = ScriptParser.FileUpdateType.FILEUPDATE_NONE;
            Assert.True(sp.OpenFile(sample, ref changed, ref archaic, ref ut));
            Assert.False(changed);
            Assert.Equal(new[] { "TITLE", "COMMENT", "SETVAR", "VERIFY" }, sp.Commands.Select(c => c.CmdName));

            var copy = Path.Combine(_f.Dir, "Copy.xml");
            sp.WriteFullXmlFile(copy, sp.Commands, true);
            var sp2 = new ScriptParser();
            sp2.OpenFile(copy, ref changed, ref archaic, ref ut);
            Assert.Equal(sp.Commands.Count, sp2.Commands.Count);
            Assert.All(sp.Commands.Zip(sp2.Commands, (a, b) => a.IsEqual(b)), Assert.True);
            Assert.Equal("V1 > V2", sp2.Commands[3].CalculationString);
            Assert.True(Cfg.Instance.IsLockedScript("Copy"));
        }

        [Fact]
        public void LockSetForTheProjectStandsWhenTheScriptTreeIsReadAgain()
        {
            new ScriptParser().WriteFullXmlFile(Path.Combine(_f.Dir, "Locked.xml"), new CommandList { new CommentCommand("x") }, false);
            Cfg.Instance.SetScriptLocked("Locked", true);
            Cfg.Instance.LoadProjectFile();
            var item = new PluginService.ItemProvider().GetItems(_f.Dir, null).OfType<FileItem>().Single(i => i.BaseName == "Locked");
            Assert.True(item.IsLocked);
            Assert.True(Cfg.Instance.IsLockedScript("Locked"));
            Cfg.Instance.SetScriptLocked("Locked", false);
        }

        [Fact]
        public void OlderFormatIsReadAndMarkedForUpdate()
        {
            var old = Path.Combine(_f.Dir, "Old.xml");
            File.WriteAllText(old, "<AutoTest><Command Name=\"SETVAR\" Node=\"1\" Disabled=\"1\"><Var type=\"GAPBLOCK\">LEVEL</Var>" +
                "<Value1 type=\"CONSTANT\">3</Value1></Command><Command Name=\"comment\" Message=\"hi\" /></AutoTest>");
            ScriptParser.FileUpdateType Ask() => ScriptParser.FileUpdateType.FILEUPDATE_UPDATEONLY;
            ViewModelEvents.UpdateFileFormatEvent += Ask;
            var sp = new ScriptParser();
            bool changed = false, archaic = false;
            var ut = ScriptParser.FileUpdateType.FILEUPDATE_NONE;
            sp.OpenFile(old, ref changed, ref archaic, ref ut);
            ViewModelEvents.UpdateFileFormatEvent -= Ask;

            Assert.True(changed);
            Assert.Equal(ScriptParser.FileUpdateType.FILEUPDATE_UPDATEONLY, ut);
            var set = sp.Commands[0];
            Assert.Equal(("1", VarTypes.GAPBLOCK, "LEVEL", "3", false), (set.ControlNumber, set.Var0Type, set.Var0, set.ValueArray[0], set.Enabled));
            Assert.Equal("hi", sp.Commands[1].Message);

            sp.WriteFullXmlFile(old, sp.Commands, false);
            bool upToDate = true, valuesChanged = false;
            Assert.True(new ScriptParser().LoadFile(old, ScriptParser.SwitchInfoUpdateType.SWITCHINFOUPDATE_NONE, ref upToDate, ref valuesChanged));
            Assert.True(upToDate);
        }

        [Fact]
        public void ValidatorReportsAMistakeAndPassesAGoodScript()
        {
            var good = new CommandList
            {
                new SetVarCommand("PUMP_SPEED", "", VarTypes.GAPBLOCK, AtFixture.Math(null, "42"), "1", OvrdTypes.OVERRIDE),
                new VerifyCommand("", ErrorAction.STOPALL, AtFixture.Math("V1 >= 40", "PUMP_SPEED|GAP BLOCK"), "1", "2"),
            };
            var bad = new CommandList
            {
                new CommentCommand("x"),
                new SetVarCommand("NO_SUCH_VAR", "", VarTypes.GAPBLOCK, AtFixture.Math(null, "42"), "1", OvrdTypes.OVERRIDE),
                new VerifyCommand("", ErrorAction.STOPALL, AtFixture.Math("V1 >", "PUMP_SPEED|GAP BLOCK"), "2", ""),
            };
            var sp = new ScriptParser();
            sp.WriteFullXmlFile(Path.Combine(_f.Dir, "Good.xml"), good, false);
            sp.WriteFullXmlFile(Path.Combine(_f.Dir, "Bad.xml"), bad, false);
            ScriptParser.ReloadScriptDictionary();

            var v = new ScriptValidator();
            Assert.True(v.ValidateScript("Good.xml"));
            Assert.False(v.ValidateScript("Bad"));
            var errors = v.GetErrorSummary();
            Assert.Equal(new[] { 1, 2 }, errors.Select(e => e.ScriptLineNumber));
            Assert.Contains("NO_SUCH_VAR", errors[0].Line);
            Assert.Contains("Control Node Number", errors[1].Line);
        }
    }
}
