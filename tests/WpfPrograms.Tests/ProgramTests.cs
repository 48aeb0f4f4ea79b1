using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.ServiceModel;
using System.Threading;
using nVe;
using Nve_API;
using VWF;
using Xunit;
using zenvoLin.ViewModel.Dialogs;

namespace WpfPrograms.Tests
{
    /// <summary>
    /// What runs here of the WPF programs' jobs: the classes their commands call, reached as the
    /// programs reach them. Members the programs keep internal are called by name.
    /// </summary>
    public class ProgramTests
    {
        static object Call(string program, string type, string method, params object[] args)
        {
            var m = Assembly.Load(program).GetType(type).GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return m.Invoke(null, args);
        }

        /// <summary>
        /// The keys of a program's WPF resources (XAML and images, by path in the project).
        /// </summary>
        static string[] Resources(string program)
        {
            var assembly = Assembly.Load(program);
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream(program + ".g.resources")))
            {
                return reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToArray();
            }
        }

        /// <summary>
        /// nVe_IPMaintenance's command line with ADD_NODIALOG answers through the exit code alone:
        /// a dialog needs the program's WPF view model, which this process can't load. The address
        /// walk over a matched adapter and the add itself need Windows (Mono has no
        /// duplicate-address state, iphlpapi is Windows' own), and so does DELETE, which also
        /// builds the view model that shows its errors.
        /// </summary>
        [Fact]
        public void IPMaintenanceAddNoDialog_ReportsBadArgumentsAndUnknownAdapterByExitCode()
        {
            Func<string[], object> run = args => Call("nVe_IPMaintenance", "IPMaintenance.CommandLine", "CmdLineProcessor", args);
            Assert.Equal(-1, run(new[] { "add_nodialog", "10.1.2.x", "255.255.255.0", "" }));
            Assert.Equal(-1, run(new[] { "ADD_NODIALOG", "10.1.2.3", "mask", "" }));
            Assert.Equal(-3, run(new[] { "ADD_NODIALOG", "10.1.2.3", "255.255.255.0", "no such adapter" }));
        }

        /// <summary>
        /// NveService as the nVe Server hosts it; the calls it also writes to its window's log (a
        /// WPF view model) go to PublicAPI alone.
        /// </summary>
        class UnloggedService : NveService, INveService
        {
            public new RET_CODE RunProject() => PublicAPI.RunProject();
            public new RET_CODE PauseProject() => PublicAPI.PauseProject();
            public new RET_CODE SingleStep(int mSeconds) => PublicAPI.SingleStep(mSeconds);
        }

        /// <summary>
        /// obveMex's Single Step sends the toolbar's step size to the nVe Server: the server
        /// refuses -1 (the size before the toolbar is initialised) and steps a paused project by
        /// 160 ms (the size InitRunSpeed and InitToolbar set).
        /// </summary>
        [Fact]
        public void ObveMexSingleStep_StepsThePausedProjectOnTheServer()
        {
            string dir = Path.Combine(Path.GetTempPath(), "wpf_programs_tests_" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("nveAppData", Path.Combine(dir, "AppData"));
            string project = Path.Combine(dir, "Demo.nveprj");
            File.WriteAllText(project, "[Project]\nname=Demo\n[Node1]\nnodename=GAP1\nnodetype=VWF_GAP_NODE\nconfigfile=GAP1.nvenode\n");
            File.WriteAllText(Path.Combine(dir, "GAP1.nvenode"), "[startup]\ncontrol_dll=gap1.dll\n");
            string name = "", description = "";
            Assert.Equal(RET_CODE.Ok, PublicAPI.Initialize());
            Assert.Equal(RET_CODE.Ok, PublicAPI.OpenProject(project, ref name, ref description));

            // The server's address on this machine; one loopback address per test process.
            int pid = Process.GetCurrentProcess().Id;
            string serverIp = "127.1." + (pid >> 8 & 255) + "." + (pid & 127 | 1);
            string url = "http://" + serverIp + ":8733/Design_Time_Addresses/NveServer/ServiceNve/";
            var host = new ServiceHost(typeof(UnloggedService), new Uri(url));
            host.AddServiceEndpoint(typeof(INveService), new BasicHttpBinding(), url);
            host.Open();
            try
            {
                Func<string, object[], object> api = (method, args) => Call("obveMex", "ObveMex.APICalls", method, args);
                api("InitializeClient", new object[] { serverIp });
                Assert.Equal(RET_CODE.SUCCESS, api("RunProject", new object[0]));
                Thread.Sleep(100);
                Assert.Equal(RET_CODE.SUCCESS, api("PauseProject", new object[0]));
                Assert.Equal(NveStatus.PROJ_RUNNING, api("GetStatus", new object[0]));
                double time = (double)api("GetTime", new object[0]);

                Assert.NotEqual(RET_CODE.SUCCESS, api("SingleStep", new object[] { -1 }));
                Assert.Equal(RET_CODE.SUCCESS, api("SingleStep", new object[] { 160 }));
                Assert.Equal(time + 0.16, (double)api("GetTime", new object[0]), 6);
            }
            finally
            {
                host.Close();
                PublicAPI.CloseProject();
                PublicAPI.Uninitialize();
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Scenario Executive's message dialogs (src/Views/Dialogs) show AlertImgStr, a path
        /// relative to the dialog: each icon the view model names is embedded there.
        /// </summary>
        [Fact]
        public void ScenarioExecutiveDialogIcons_AreEmbeddedWhereTheDialogsLook()
        {
            var keys = Resources("ScenarioExecutive");
            var dialog = new Uri("http://host/src/views/dialogs/dlgokcancelview.xaml");
            foreach (DIALOG_ICON icon in Enum.GetValues(typeof(DIALOG_ICON)))
            {
                var vm = new DlgOkCancelViewModel { AlertType = icon };
                Assert.Contains(new Uri(dialog, vm.AlertImgStr).AbsolutePath.TrimStart('/').ToLowerInvariant(), keys);
            }
        }

        /// <summary>
        /// Each program's Options menu themes are the skins its SetColorTheme loads from /Skins/.
        /// </summary>
        [Theory]
        [InlineData("nVe_IPMaintenance")]
        [InlineData("obveMex")]
        [InlineData("nVeServer")]
        [InlineData("ScenarioExecutive")]
        public void ColorThemes_AreWhereSetColorThemeLooks(string program)
        {
            var keys = Resources(program);
            foreach (var theme in new[] { "light", "dark", "khaki" })
            {
                Assert.Contains("skins/" + theme + "brushes.baml", keys);
            }
        }
    }
}
