using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using VWF;
using Xunit;
using zenvoLin.Utility;
using zenvoLin.Utility.Builder;
using zenvoLin.Utility.GapApi;
using zenvoLin.Utility.Spreadsheet;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GAP.Tests
{
    /// <summary>
    /// Installs the GAP stand-in where GapApiMethods looks for GAP (ProgramFiles(x86)\Obtanix\GAP4)
    /// and selects net.tcp, as a machine without named pipes needs.
    /// </summary>
    public sealed class GapInstall : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "GAP.Tests." + Guid.NewGuid().ToString("N"));

        public GapInstall()
        {
            string gap4 = Path.Combine(Folder, "Obtanix", "GAP4");
            Directory.CreateDirectory(gap4);
            foreach (var file in new[] { "GAP4.exe", "GAPAPI.dll", "MicroNet 1.02.Template" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(gap4, file));
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", Folder);
            Environment.SetEnvironmentVariable("GAP_API_TRANSPORT", "net.tcp");
        }

        public void Dispose()
        {
            // A test that failed half-way leaves its GAP running (a GAP that has just exited throws).
            foreach (var gap in Process.GetProcessesByName("GAP4"))
                try
                {
                    if (gap.MainModule.FileName.StartsWith(Folder))
                        gap.Kill();
                }
                catch (InvalidOperationException) { }
            Directory.Delete(Folder, true);
        }
    }

    public class GapTests : IClassFixture<GapInstall>
    {
        private readonly GapInstall _install;

        public GapTests(GapInstall install) => _install = install;

        private string NewFolder(string name) => Directory.CreateDirectory(Path.Combine(_install.Folder, name)).FullName;

        private static string Cell(string workbook, string sheet, int row, int column)
        {
            using (var package = new ExcelPackage(new FileInfo(workbook)))
                return package.Workbook.Worksheets[sheet].Cells[row, column].Text;
        }

        /// <summary>Writes a control's tmp_itab.txt and tmp_otab.txt (header, rows, end marker).</summary>
        private static string WriteTabs(string tmpFolder)
        {
            Directory.CreateDirectory(tmpFolder);
            const string header = "Index,Name,CatBlk,Type,Description\r\n", end = "END OF VARIABLES\r\n";
            File.WriteAllText(Path.Combine(tmpFolder, "tmp_itab.txt"), header +
                "1,\"FLOW_IN\",,0,0,\"PUMP.FLOW\",A,AI,\"E1 PUMP.FLOW Pump flow\",0\r\n" +
                "2,\"RUN_IN\",,0,0,\"PUMP.RUN\",B,BI,\"E2 PUMP.RUN Pump running\",0\r\n" + end);
            File.WriteAllText(Path.Combine(tmpFolder, "tmp_otab.txt"), header +
                "1,\"VALVE_OUT\",,0,0,\"PUMP.VALVE\",A,AO,\"E3 PUMP.VALVE Valve demand\",0\r\n" + end);
            return tmpFolder;
        }

        [Fact]
        public void MicronetGap_IsBuiltSavedClosedAndReopened()
        {
            string gap = Path.Combine(NewFolder("micronet"), "Pump.GAP4");
            Assert.Equal((int)InstalledGaps.Gap4Only, GapApiMethods.GetInstalledGaps());
            Assert.True(GapApiMethods.CreateMicronet102Gap(gap, "PUMP", true, out string error, "pump.cdr"), error);
            Assert.All(new[] { "_MASTER._SYS_INFO", "HARDWARE.CPU_MC5200", "HARDWARE.MICRONET12" }, b => Assert.True(GapApiMethods.GapBlockExists(b)));

            Assert.True(GapApiMethods.InsertSheet("PUMP", "SIM_OUT", "Model to Control", 2));
            Assert.True(GapApiMethods.SetSheetInfo(gap, "PUMP", "SIM_OUT_1", "Renamed", 2, out error), error);
            Assert.True(GapApiMethods.SetSheetInfo(gap, "PUMP", "SIM_IN", "Control to Model", 3, out error), error);
            Assert.False(GapApiMethods.SetSheetInfo(gap, "NONE", "X", "X", 1, out error));
            Assert.Equal("Could not get the number of sheets for " + gap, error);
            GapApiMethods.AddGapBlock("ASIM_OUT", "SIM.FLOW", "10", "PUMP", 2, 400, 100);
            Assert.True(GapApiMethods.SetBlockDescription("SIM.FLOW", "Flow", "kg/s", "PUMPS", "DELTA12"));
            Assert.True(GapApiMethods.SetGapBlockIn("SIM.FLOW", "*5 (0, 10)"));
            GapApiMethods.AddGapBlock("BSIM_OUT", "SIM.SPARE", "10", "PUMP", 3, 400, 100);
            Assert.True(GapApiMethods.GapBlockExists("SIM.SPARE"));
            GapApiMethods.RemoveGapBlock("SIM.SPARE");
            Assert.False(GapApiMethods.GapBlockExists("SIM.SPARE"));
            Assert.True(GapApiMethods.SaveGap());
            Assert.True(GapApiMethods.CloseGap(gap, out error), error);
            Assert.False(GapApiMethods.IsGapOpen(gap, out error));
            Assert.Contains("Category=\"SIM_OUT_1\" Description=\"Renamed\"", File.ReadAllText(gap));

            Assert.True(GapApiMethods.OpenGap(gap, out error), error);
            Assert.True(GapApiMethods.IsGapOpen(gap, out error), error);
            var blocks = new Collection<GapBlock>();
            Assert.True(GapApiMethods.ReadHwGapBlkList(gap, blocks, false, out error), error);
            Assert.Equal("HARDWARE.CPU_MC5200 HARDWARE.MICRONET12 SIM.FLOW", string.Join(" ", blocks.Select(b => b.CatBlock)));
            var flow = blocks.Last();
            Assert.Equal("Flow kg/s PUMPS DELTA12 *5 (0, 10)", $"{flow.Description.Description} {flow.Description.Units} {flow.Description.Group} {flow.Description.Usage} {flow.Input}");
            Assert.True(GapApiMethods.GoToBlockByName("see (\"SIM.FLOW.IN\") here", gap, out error), error);
            Assert.False(GapApiMethods.GoToBlockByName("SIM.NONE", gap, out error));
            Assert.Equal("Could not go to \"SIM.NONE\" in " + gap, error);
            Assert.False(GapApiMethods.GoToBlockByName("FLOW", gap, out error));
            Assert.True(GapApiMethods.CloseGap(gap, out error), error);
        }

        [Fact]
        public void MicronetGap_NeedsAnInstalledGap()
        {
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", NewFolder("empty"));
            try
            {
                Assert.Equal((int)InstalledGaps.Neither, GapApiMethods.GetInstalledGaps());
                Assert.False(GapApiMethods.CreateMicronet102Gap(Path.Combine(_install.Folder, "x.GAP4"), "X", true, out string error));
                Assert.Equal("GAP4 not installed.", error);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ProgramFiles(x86)", _install.Folder);
            }

            // A GAP3 asked for where only GAP4 is installed is built as a GAP4.
            string gap = Path.Combine(NewFolder("fallback"), "Pump.GAP4");
            Assert.True(GapApiMethods.CreateMicronet102Gap(Path.ChangeExtension(gap, "GAP3"), "PUMP", false, out string fallbackError), fallbackError);
            Assert.True(GapApiMethods.CloseGap(gap, out fallbackError), fallbackError);
            Assert.True(File.Exists(gap));
        }

        [Fact]
        public void GapBlockBuilder_BuildsSimBlocksFromCsv()
        {
            string folder = NewFolder("blockbuilder"), csv = Path.Combine(folder, "blocks.csv"), gap = Path.Combine(folder, "Blocks.GAP4");
            File.WriteAllText(csv, "Category,Block,Description,Type,Use,Default,Min,Max\r\n" +
                "pump,flow,Pump flow,A,Out,5,0,100\r\n" +
                "pump,run,Pump running,B,In\r\n" +
                "pump,speed,Integers are no sim blocks,I,Out,3\r\n" +
                "pump,bad name,A space in the name,A,Out\r\n");
            Assert.True(BlockBuilder.GapBlockBuilder(csv, gap, true, true, out string error), error);

            var blocks = new Collection<GapBlock>();
            Assert.True(SpreadsheetTools.GetDataTableFromGAP(gap, blocks, true, out error), error);
            Assert.Equal("PUMP.FLOW=*5 (0, 100) PUMP.RUN=", string.Join(" ", blocks.Select(b => $"{b.CatBlock}={b.Input}")));
            Assert.Equal("Pump flow", blocks[0].Description.Description);
            Assert.True(GapApiMethods.CloseGap(gap, out error), error);
        }

        [Fact]
        public void BuildGapToGap_BuildsWorkbooksAndModelGap()
        {
            string root = NewFolder("gaptogap"), tmp = WriteTabs(Path.Combine(root, "ctrl1", "tmp"));
            string model = Path.Combine(NewFolder(Path.Combine("gaptogap", "model")), "Model.GAP4"), warning = "";
            Assert.True(new GapToGapBuilder().BuildGapToGap(new List<string> { tmp }, null, false, model, "model.cdr", false, "ctrl1.xlsx", "XREFIN_XREFOUT.xlsx",
                true, true, false, false, true, false, out string error, ref warning), error);

            string spreadsheet = Path.Combine(root, "ctrl1", "ctrl1.xlsx"), xref = Path.Combine(root, "XREFIN_XREFOUT.xlsx");
            Assert.Equal(Path.Combine("..", "XREFIN_XREFOUT.xlsx"), Cell(spreadsheet, "General", 8, 3));
            Assert.Equal("PUMP.FLOW PUMP_FLOW", Cell(spreadsheet, "Gap Inputs", 2, 2) + " " + Cell(spreadsheet, "Gap Inputs", 2, 4));
            Assert.Equal("PUMP_VALVE", Cell(spreadsheet, "Gap Outputs", 2, 4));
            // With a model GAP the inputs are listed in XREFOUT ahead of the outputs; XREFIN is left to edit.
            Assert.Equal("PUMP_FLOW PUMP_RUN PUMP_VALVE DUMMY", string.Join(" ", new[] { 2, 3, 4 }.Select(r => Cell(xref, "XREFOUT", r, 1))) + " " + Cell(xref, "XREFIN", 2, 1));
            Assert.Equal("PUMP_FLOW", Cell(Path.Combine(root, "model", "io_model.xlsx"), "Gap Outputs", 2, 4));
            Assert.True(GapApiMethods.GapBlockExists("PUMP.VALVE"));
            Assert.True(GapApiMethods.CloseGap(model, out error), error);
            Assert.Contains("Block Type=\"ASIM_IN\" Name=\"PUMP.VALVE\"", File.ReadAllText(model));
        }

        [Fact]
        public void AutoBuildSpreadsheets_BuildsWorkbookAndInterface()
        {
            string tmp = WriteTabs(Path.Combine(NewFolder("autobuild"), "tmp")), gap = Path.Combine(_install.Folder, "autobuild", "Auto.GAP4"), warning = "";
            // The signals' blocks go into the GAP linked, in its GAP_GAP Builder module.
            Assert.True(GapApiMethods.CreateMicronet102Gap(gap, "GAP_GAP Builder", false, out string error), error);
            Assert.True(new GapToGapBuilder().AutoBuildSpreadsheets(tmp, NewFolder("autobuild_project"), "auto.xlsx", "XREFIN_XREFOUT.xlsx", out error, ref warning), error);
            Assert.Equal("PUMP_FLOW", Cell(Path.Combine(tmp, "__zenvoLin_Auto_Gen__", "XREFIN_XREFOUT.xlsx"), "XREFIN", 2, 1));
            Assert.Equal("PUMP.VALVE", Cell(Path.Combine(_install.Folder, "autobuild_project", "auto.xlsx"), "Gap Outputs", 2, 2));
            Assert.True(GapApiMethods.GapBlockExists("PUMP.FLOW"));
            Assert.True(GapApiMethods.CloseGap(gap, out error), error);
        }

        [Fact]
        public void BuildIPCSProjectfiles_BuildsNodeWorkbooksAndInterface()
        {
            string project = NewFolder("ipcs"), tmp = WriteTabs(Path.Combine(project, "node1", "tmp")), node = Path.Combine(project, "node1");
            Assert.True(BuildIPCSProjectFiles.BuildIPCSProjectfiles(new List<string> { tmp }, new List<string> { node }, new List<string> { "NODE1" }, project, out string error), error);
            Assert.Equal(Path.Combine("..", "XREFIN_XREFOUT.xlsx"), Cell(Path.Combine(node, "NODE1.xlsx"), "General", 8, 3));
            Assert.Equal("NODE1_PUMP_VALVE", Cell(Path.Combine(node, "NODE1.xlsx"), "Gap Outputs", 2, 4));
            Assert.Equal("NODE1_PUMP_VALVE", Cell(Path.Combine(project, "XREFIN_XREFOUT.xlsx"), "XREFOUT", 2, 1));
            Assert.False(BuildIPCSProjectFiles.BuildIPCSProjectfiles(new List<string> { project }, new List<string> { node }, new List<string> { "NODE1" }, project, out error));
            Assert.Contains("tmp_itab.txt", error);
        }
    }
}
