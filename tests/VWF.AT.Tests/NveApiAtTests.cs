using System.IO;
using Nve_API;
using VWF.AT.Commands;
using Xunit;

namespace VWF.AT.Tests
{
    /// <summary>
    /// The AutoTest calls of Nve_API's PublicAPI on the fixture's project, started through the API.
    /// </summary>
    [Collection("AT")]
    public class NveApiAtTests
    {
        readonly AtFixture _f;

        public NveApiAtTests(AtFixture f) { _f = f; }

        [Fact]
        public void ApiRunsStopsAndReportsScripts()
        {
            NativeMethodAccessors.CloseProject("p");
            Assert.Equal(RET_CODE.Ok, PublicAPI.Initialize());
            string name = "", desc = "";
            Assert.Equal(RET_CODE.Ok, PublicAPI.OpenProject(Path.Combine(_f.Dir, "p.nveprj"), ref name, ref desc));
            Assert.Equal(RET_CODE.Ok, PublicAPI.RunProject());

            var at = Directory.CreateDirectory(Path.Combine(_f.Dir, "AT")).FullName;
            var sp = new ScriptParser();
            sp.WriteFullXmlFile(Path.Combine(at, "Quick.xml"), new CommandList
            {
                new SetVarCommand("PUMP_SPEED", "", VarTypes.GAPBLOCK, AtFixture.Math(null, "7"), "1", OvrdTypes.OVERRIDE)
            }, false);
            var slow = Path.Combine(at, "Slow.xml");
            sp.WriteFullXmlFile(slow, new CommandList
            {
                new VerifyCommand("", ErrorAction.STOPALL, AtFixture.Math("V1 < 0", "LEVEL|GAP BLOCK"), "1", "100000")
            }, false);
            var files = PublicAPI.GetATFiles();
            Assert.Equal(2, files.Count);

            var sr = ScriptRunner.Instance;
            Assert.Equal(RET_CODE.Ok, PublicAPI.RunATFile(files.FindIndex(f => f.EndsWith("Quick.xml"))));
            AtFixture.WaitFor(() => !sr.Running);
            Assert.Equal(NveStatus.AT_STATUS_FINISHED, PublicAPI.GetAtStatus());
            Assert.True(NativeMethodAccessors.ATGetVarValue(1, EnControlVar.GAP, "PUMP_SPEED", out var speed));
            Assert.Equal(7, speed);

            Assert.Equal(RET_CODE.Ok, PublicAPI.RunAT(slow));
            Assert.Equal(NveStatus.AT_STATUS_RUNNING, PublicAPI.GetAtStatus());
            Assert.Equal(RET_CODE.Fail, PublicAPI.RunAT(slow));
            Assert.Equal(RET_CODE.Ok, PublicAPI.StopAT());
            AtFixture.WaitFor(() => !sr.Running);
            Assert.Equal(NveStatus.AT_STATUS_FINISHED, PublicAPI.GetAtStatus());

            Assert.Equal(RET_CODE.Ok, PublicAPI.StopProject());
            Assert.Equal(RET_CODE.NotInitailized, PublicAPI.RunAT(slow));
        }
    }
}
