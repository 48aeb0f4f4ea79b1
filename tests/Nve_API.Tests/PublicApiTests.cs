using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using Nve_API;
using SharedMemory;
using VWF;
using VWF.VWF_Common;
using Xunit;

namespace Nve_API.Tests
{
    /// <summary>
    /// PublicAPI as the nVe Server drives it, on a two-node project (a GAP node and a model node)
    /// written in the engine's project format. The engine is one per process, so the tests run in
    /// one class, one after the other, each opening and closing the project.
    /// </summary>
    public class PublicApiTests : IDisposable
    {
        static readonly string Root = Path.Combine(Path.GetTempPath(), "nve_api_tests_" + Process.GetCurrentProcess().Id);
        readonly string _dir;
        readonly string _project;

        static PublicApiTests()
        {
            Environment.SetEnvironmentVariable("nveAppData", Path.Combine(Root, "AppData"));
        }

        public PublicApiTests()
        {
            _dir = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            _project = Path.Combine(_dir, "Demo.nveprj");
            File.WriteAllText(_project,
                "[Project]\nname=Demo\ndescription=Two node demo\n" +
                "[Node1]\nnodename=GAP1\nnodetype=VWF_GAP_NODE\nconfigfile=GAP1.nvenode\n" +
                "[Node2]\nnodename=Model1\nnodetype=VWF_OBTANIXMODEL_NODE\nconfigfile=Model1.nvenode\n");
            File.WriteAllText(Path.Combine(_dir, "GAP1.nvenode"), "[startup]\ncontrol_dll=gap1.dll\n[GapVars]\nFLOW=1.5,REAL,*\n");
            File.WriteAllText(Path.Combine(_dir, "Model1.nvenode"), "[startup]\nmodel=model1.exe\n");
            Assert.Equal(RET_CODE.Ok, PublicAPI.Initialize());
        }

        public void Dispose()
        {
            if (PublicAPI.GetStatus() >= NveStatus.Off) PublicAPI.CloseProject();
            PublicAPI.Uninitialize();
            Directory.Delete(_dir, true);
        }

        void Open()
        {
            string name = "", description = "";
            Assert.Equal(RET_CODE.Ok, PublicAPI.OpenProject(_project, ref name, ref description));
        }

        static void Pump(int ms)
        {
            var until = DateTime.UtcNow.AddMilliseconds(ms);
            while (DateTime.UtcNow < until)
            {
                var frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void OpenProject_ReturnsNameAndDescription_CloseProject_ClosesIt()
        {
            string name = "", description = "";
            Assert.Equal(RET_CODE.Ok, PublicAPI.OpenProject(_project, ref name, ref description));
            Assert.Equal("Demo", name);
            Assert.Equal("Two node demo", description);
            Assert.Equal("Demo", PublicAPI.GetProjectName());
            Assert.Equal(NveStatus.Off, PublicAPI.GetStatus());

            Assert.Equal(RET_CODE.Ok, PublicAPI.CloseProject());
            Assert.Equal(NveStatus.Closed, PublicAPI.GetStatus());
            Assert.Equal(RET_CODE.NotOpen, PublicAPI.CloseProject());
        }

        [Fact]
        public void OpenProject_MissingFile_FailsAndLogsTheError()
        {
            string name = "unchanged", description = "";
            Assert.Equal(RET_CODE.Fail, PublicAPI.OpenProject(Path.Combine(_dir, "Missing.nveprj"), ref name, ref description));
            Assert.Equal("unchanged", name);

            // the error reaches the log queue that GetLogValue drains
            var found = false;
            for (var tries = 0; tries < 20 && !found; tries++)
            {
                Pump(100);
                var remaining = 1;
                while (remaining > 0 && !found)
                {
                    if (PublicAPI.GetLogValue(ref remaining, out _, out _, out var level, out var message))
                        found = level == 3 && message == "Couldn't open the project";
                }
            }
            Assert.True(found);
        }

        /// <summary>
        /// nVe's and the AT status as the Scenario Executive (015) reads them from the shared array.
        /// </summary>
        static NveStatus[] Shared()
        {
            using (var sa = new SharedArray<int>("NveSharedArray"))
                return new[] { (NveStatus)sa[(int)DBINDEX.NVESTATUS], (NveStatus)sa[(int)DBINDEX.ATSTATUS] };
        }

        [Fact]
        public void RunPauseStepStop_DriveStatusAndModelTime()
        {
            Open();
            Assert.Equal(RET_CODE.NotInitailized, PublicAPI.PauseProject());
            Assert.Equal(RET_CODE.Ok, PublicAPI.RunProject());
            Assert.Equal(NveStatus.Running, PublicAPI.GetStatus());
            Assert.Equal(100.0, PublicAPI.GetRealTimePct());
            Assert.Equal(new[] { NveStatus.Running, NveStatus.AtIdle }, Shared());
            Thread.Sleep(100);
            Assert.True(PublicAPI.GetTime() > 0);

            Assert.Equal(RET_CODE.Ok, PublicAPI.PauseProject());
            Assert.Equal(0.0, PublicAPI.GetRealTimePct());
            // 015 enables its actions while nVe reads Paused and the AT is not running
            Assert.Equal(new[] { NveStatus.Paused, NveStatus.AtIdle }, Shared());
            var paused = PublicAPI.GetTime();
            Thread.Sleep(50);
            Assert.Equal(paused, PublicAPI.GetTime());
            Assert.Equal(RET_CODE.Ok, PublicAPI.SingleStep(500));
            Assert.Equal(paused + 0.5, PublicAPI.GetTime(), 6);

            Assert.Equal(RET_CODE.Ok, PublicAPI.RunProject());
            Thread.Sleep(50);
            Assert.True(PublicAPI.GetTime() > paused + 0.5);

            Assert.Equal(RET_CODE.Ok, PublicAPI.StopProject());
            Assert.Equal(NveStatus.Off, PublicAPI.GetStatus());
            Assert.Equal(100.0, PublicAPI.GetRealTimePct());
            Assert.Equal(RET_CODE.NotInitailized, PublicAPI.SingleStep(500));
        }

        [Fact]
        public void SetRunSpeed_OnlyWhileRunning_ScalesRealTimePct()
        {
            Open();
            Assert.Equal(RET_CODE.NotInitailized, PublicAPI.SetRunSpeed((int)CESpeed.CES_4X));
            Assert.Equal(RET_CODE.Ok, PublicAPI.RunProject());
            Assert.Equal(RET_CODE.Ok, PublicAPI.SetRunSpeed((int)CESpeed.CES_4X));
            uint speed = 0;
            Assert.Equal(RET_CODE.Ok, PublicAPI.GetRunSpeed(ref speed));
            Assert.Equal((uint)CESpeed.CES_4X, speed);
            Assert.Equal(400.0, PublicAPI.GetRealTimePct());
            Assert.Equal(RET_CODE.Fail, PublicAPI.SetRunSpeed(42));
        }

        [Fact]
        public void GetGapAndModelNodes_SplitTheProjectNodesByType()
        {
            Assert.Empty(PublicAPI.GetGAPNodes());
            Open();
            var gap = PublicAPI.GetGAPNodes();
            var models = PublicAPI.GetModelNodes();
            Assert.Equal(1, Assert.Single(gap, n => n.Key == "GAP1").Value);
            Assert.Equal(2, Assert.Single(models, n => n.Key == "Model1").Value);
        }

        [Fact]
        public void UpdateNodeFile_WritesTheNodeFile_WhenLoaded()
        {
            var content = Encoding.ASCII.GetBytes("[startup]\ncontrol_dll=gap2.dll\n");
            Assert.Equal(RET_CODE.NotInitailized, PublicAPI.UpdateNodeFile(content, 1));
            Open();
            Assert.Equal(RET_CODE.Ok, PublicAPI.UpdateNodeFile(content, 1));
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(_dir, "GAP1.nvenode")));
            Assert.Equal(RET_CODE.Fail, PublicAPI.UpdateNodeFile(content, 9));
        }

        [Fact]
        public void GetDataLogFiles_ListsDatalogsOfNodeAndRamLog_RetrieveDataLogReadsThem()
        {
            var logs = Path.Combine(_dir, "DataLogs", "GAP1");
            Directory.CreateDirectory(Path.Combine(logs, "RamLog"));
            File.WriteAllText(Path.Combine(logs, "run1.log"), "Obtanix Binary Datalog File\nFLOW=1.5\n");
            File.WriteAllText(Path.Combine(logs, "RamLog", "ram1.log"), "Obtanix Binary Datalog File\n");
            File.WriteAllText(Path.Combine(logs, "notes.log"), "plain text\n");
            Open();

            var files = PublicAPI.GetDataLogFiles(1);
            Assert.Equal(new[] { "ram1", "run1" }, files.Keys.OrderBy(k => k));
            Assert.Equal(File.ReadAllBytes(files["run1"]), PublicAPI.RetrieveDataLog(files["run1"]));

            PublicAPI.CloseProject();
            Assert.Null(PublicAPI.RetrieveDataLog(files["run1"]));
        }

        [Fact]
        public void GetDataLogFiles_KeepsTheMainFolderEntry_WhenRamLogHasTheSameName()
        {
            var logs = Path.Combine(_dir, "DataLogs", "GAP1");
            Directory.CreateDirectory(Path.Combine(logs, "RamLog"));
            File.WriteAllText(Path.Combine(logs, "run1.log"), "Obtanix Binary Datalog File\n");
            File.WriteAllText(Path.Combine(logs, "RamLog", "run1.log"), "Obtanix Binary Datalog File\n");
            Open();

            Assert.Equal(Path.Combine(logs, "run1.log"), Assert.Single(PublicAPI.GetDataLogFiles(1)).Value);
        }

        [Fact]
        public void GetATFiles_ReadsTheFolderOfARelativeAtPathSetting()
        {
            File.WriteAllText(_project, File.ReadAllText(_project).Replace("description=Two node demo\n", "description=Two node demo\nat_path=Scripts\n"));
            Directory.CreateDirectory(Path.Combine(_dir, "Scripts"));
            File.WriteAllText(Path.Combine(_dir, "Scripts", "Check.xml"), "<Script/>");
            Open();

            Assert.Equal(Path.Combine(_dir, "Scripts", "Check.xml"), Assert.Single(PublicAPI.GetATFiles()));
        }

        [Fact]
        public void GetLogValue_DrainsAQueueThatReachedItsCap()
        {
            Open();
            for (var i = 0; i < 1100; i++) NativeMethodAccessors.NLogI("line " + i);
            Pump(600);

            var remaining = 1;
            for (var reads = 0; reads < 3000 && remaining > 0; reads++)
                PublicAPI.GetLogValue(ref remaining, out _, out _, out _, out _);
            Assert.Equal(0, remaining);
        }
    }
}
