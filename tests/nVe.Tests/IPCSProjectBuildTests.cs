using System;
using System.IO;
using System.Linq;
using nVe.DataServices;
using nVe.Utils;
using nVe.ViewModel;
using OfficeOpenXml;
using Xunit;

namespace nVe.Tests
{
    /// <summary>
    /// The IPCS Project Builder dialog and `nve defs.xcfg -c`: a definition workbook and the template
    /// folders it names become a project of one node per row.
    /// </summary>
    public class IPCSProjectBuildTests
    {
        static readonly string Root = Path.Combine(Path.GetTempPath(), "nve_tests_" + Guid.NewGuid().ToString("N"));

        static IPCSProjectBuildTests() => Environment.SetEnvironmentVariable("nveAppData", Path.Combine(Root, "AppData"));

        static string Definition(params string[] rows)
        {
            Directory.CreateDirectory(Root);
            string file = Path.Combine(Root, "Plant.xcfg");
            using (var pck = new ExcelPackage())
            {
                var ws = pck.Workbook.Worksheets.Add("Nodes");
                ws.Cells[1, 1].Value = "Node";
                ws.Cells[1, 2].Value = "Template";
                for (int i = 0; i < rows.Length; i++)
                {
                    ws.Cells[i + 2, 1].Value = rows[i].Split(',')[0];
                    ws.Cells[i + 2, 2].Value = rows[i].Split(',')[1];
                }
                pck.SaveAs(new FileInfo(file));
            }
            return file;
        }

        static void Template(string name)
        {
            string dir = Directory.CreateDirectory(Path.Combine(Root, "Templates", name)).FullName;
            const string header = "Index,Name,CatBlk,Type,Description\r\n", end = "END OF VARIABLES\r\n";
            File.WriteAllText(Path.Combine(dir, "tmp_itab.txt"), header + "1,\"FLOW_IN\",,0,0,\"PUMP.FLOW\",A,AI,\"E1 PUMP.FLOW Pump flow\",0\r\n" + end);
            File.WriteAllText(Path.Combine(dir, "tmp_otab.txt"), header + "1,\"VALVE_OUT\",,0,0,\"PUMP.VALVE\",A,AO,\"E3 PUMP.VALVE Valve demand\",0\r\n" + end);
        }

        [Fact]
        public void BuildProject_MakesOneUserControlNodePerRow_OrReportsAMissingTemplate()
        {
            Template("pump");
            string templates = Path.Combine(Root, "Templates");
            Assert.Null(IPCSProjectBuild.BuildProject(Definition("CTRL1,pump", "CTRL2,pump"), templates, out string project));
            // built twice: the second build replaces the first
            Assert.Null(IPCSProjectBuild.BuildProject(Definition("CTRL1,pump", "CTRL2,pump"), templates, out project));
            Assert.Equal(Path.Combine(Root, "Plant.nveprj"), project);
            Assert.True(File.Exists(Path.Combine(Root, "XREFIN_XREFOUT.xlsx")));

            var cds = new ConfigDataService();
            var error = new NveException("callback not called");
            cds.OpenProject(project, (item, e) => error = e);
            Assert.Null(error);
            NodeItem[] nodes = null;
            cds.GetProjectNodes((n, e) => nodes = n);
            Assert.Equal(new[] { "CTRL1", "CTRL2" }, nodes.Select(n => n.NodeName));
            Assert.All(nodes, n => Assert.Equal(VWF.VWF_Common.EvwNodeType.VWF_USERCONTROL_NODE, n.NodeType));
            Assert.Equal("CTRL2.xlsx", new UserControlNode(nodes[1]).GetNodeIOXls());
            Assert.True(File.Exists(Path.Combine(Root, "CTRL2", "CTRL2.xlsx")));
            error = new NveException("callback not called");
            cds.CloseProject(e => error = e);
            Assert.Null(error);

            error = IPCSProjectBuild.BuildProject(Definition("CTRL1,pump", "CTRL3,valve"), templates, out project);
            Assert.Contains("valve", error.Message);
        }
    }
}
