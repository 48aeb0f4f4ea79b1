using System;
using System.IO;
using System.Linq;
using System.Reflection;
using nVe.DataServices;
using nVe.Utils;
using nVe.ViewModel.Dialogs;
using Xunit;

// The engine stand-in is one static engine per process: the test classes must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace nVe.Tests
{
    /// <summary>
    /// nVe's dialog view models over a project of the engine stand-in.
    /// </summary>
    public class DialogViewModelTests
    {
        static readonly string Root = Path.Combine(Path.GetTempPath(), "nve_dlg_tests_" + Guid.NewGuid().ToString("N"));

        static DialogViewModelTests() => Environment.SetEnvironmentVariable("nveAppData", Path.Combine(Root, "AppData"));

        /// <summary>
        /// The save that the IP Map's Save and Create IP Map File commands run (the commands
        /// themselves also name MainViewModel, which does not load here).
        /// </summary>
        static bool Save(DlgIpMapViewModel vm) =>
            (bool)typeof(DlgIpMapViewModel).GetMethod("SaveIpMap", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);

        static string Ip2(ConfigDataService cds)
        {
            string ip = null;
            cds.GetIpNumbers(2, (ips, e) => ip = ips.Single(i => i.Number == 2).IP);
            return ip;
        }

        [Fact]
        public void IpMap_SavesToTheRowsNode_AndARevertAfterASave()
        {
            // A model node (no IPs) stands before the GAP node, so node 2 is the first row.
            Directory.CreateDirectory(Root);
            File.WriteAllText(Path.Combine(Root, "Model1.nvenode"), "[startup]\n");
            File.WriteAllText(Path.Combine(Root, "GAP1.nvenode"), "[startup]\n");
            string project = Path.Combine(Root, "Demo.nveprj");
            File.WriteAllText(project, "[Project]\nname=Demo\n" +
                "[Node1]\nnodename=Model1\nnodetype=VWF_OBTANIXMODEL_NODE\nconfigfile=Model1.nvenode\n" +
                "[Node2]\nnodename=GAP1\nnodetype=VWF_GAP_NODE\nconfigfile=GAP1.nvenode\nnum_ips=2\nip1=127.0.0.1\n");
            var cds = new ConfigDataService();
            var error = new NveException("callback not called");
            cds.OpenProject(project, (item, e) => error = e);
            Assert.Null(error);
            try
            {
                var row = new ControlIpList { NodeNumber = 2 };
                row.IPNumber[0] = "127.0.0.1";
                var vm = new DlgIpMapViewModel(cds, null);
                vm.IpMapVars.Add(row);
                vm.IpMapVarsClean.Add(new ControlIpList(row));

                row.IPNumber[1] = "127.0.0.1";
                Assert.True(Save(vm));
                Assert.Equal("127.0.0.1", Ip2(cds));

                // Create IP Map File saves too; the second IP put back afterwards is saved again
                row.IPNumber[1] = "";
                Assert.True(Save(vm));
                Assert.Equal("", Ip2(cds));
            }
            finally
            {
                cds.CloseProject(e => { });
            }
        }
    }
}
