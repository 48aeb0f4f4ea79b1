using System.Collections.Generic;
using System.IO;
using Xunit;
using zenvoLin.Utility.Spreadsheet;

namespace zenvoLin.Utility.Tests
{
    public class SpreadsheetToolsTests
    {
        // An interface file and one control spreadsheet naming it; the output goes to outputVariable.
        private static string ControlSpreadsheet(TestFiles files, string outputVariable)
        {
            files.Interface(files.PathOf("XREFIN_XREFOUT.xlsx"), new[] { "PUMP_SPEED" }, new[] { "VALVE_CMD" });
            Directory.CreateDirectory(files.PathOf("ce1"));
            string book = files.PathOf(Path.Combine("ce1", "io.xlsx"));
            TestFiles.Workbook(book, new Dictionary<string, string[][]>
            {
                { "General", TestFiles.General(@"..\XREFIN_XREFOUT.xlsx") },
                { "Gap Inputs", new[] { TestFiles.GapHeader, TestFiles.GapRow(1, "PUMP.SPD", "pump_speed", "DIRECT", "AI", "A") } },
                { "Gap Outputs", new[] { TestFiles.GapHeader, TestFiles.GapRow(1, "VALVE.V1", outputVariable, "DIRECT", "AO", "A") } },
            });
            return book;
        }

        [Fact]
        public void ValidateAllIoSpreadsheets_passes_a_spreadsheet_that_matches_its_interface_file()
        {
            using (var files = new TestFiles())
            {
                string book = ControlSpreadsheet(files, "VALVE_CMD");
                string error = null, interfaceFull = null;
                bool showLog = false, isWarning = false;

                Assert.True(SpreadsheetTools.ValidateAllIoSpreadsheets(files.PathOf("check.log"), new List<string> { book },
                    ref error, ref showLog, ref interfaceFull, ref isWarning), error);
                Assert.Equal(files.PathOf("XREFIN_XREFOUT.xlsx"), interfaceFull);
                Assert.Contains("PUMP_SPEED", File.ReadAllText(files.PathOf("check.log")));
            }
        }

        [Fact]
        public void ValidateAllIoSpreadsheets_reports_an_output_missing_from_XREFOUT()
        {
            using (var files = new TestFiles())
            {
                string book = ControlSpreadsheet(files, "VALVE_OPEN");
                string error = null, interfaceFull = null;
                bool showLog = false, isWarning = false;

                Assert.False(SpreadsheetTools.ValidateAllIoSpreadsheets(files.PathOf("check.log"), new List<string> { book },
                    ref error, ref showLog, ref interfaceFull, ref isWarning));
                Assert.Equal("1 Error(s) exists", error);
                Assert.True(showLog);
                Assert.Contains("VALVE_OPEN specified for control 1 does not exist in XREFOUT", File.ReadAllText(files.PathOf("check.log")));
            }
        }

        [Fact]
        public void ValidateEgdSpreadsheets_check_the_definition_against_the_interface_file()
        {
            using (var files = new TestFiles())
            {
                files.Interface(files.PathOf("XREFIN_XREFOUT.xlsx"), new[] { "PUMP_SPEED" }, new[] { "VALVE_CMD" });
                string[] header = { "Index", "Model Variable", "Data Type" };
                TestFiles.Workbook(files.PathOf("egd.xlsx"), new Dictionary<string, string[][]>
                {
                    { "Producer", new[] { header, new[] { "1", "VALVE_CMD", "A" } } },
                    { "Consumer", new[] { header, new[] { "1", "PUMP_SPEED", "A" } } },
                });
                string error = null;

                // The control produces what the model consumes, so one file suits only one side.
                Assert.True(SpreadsheetTools.ValidateEgdCSpreadsheet("egd.xlsx", files.Dir, "XREFIN_XREFOUT.xlsx", ref error), error);
                Assert.False(SpreadsheetTools.ValidateEgdMSpreadsheet("egd.xlsx", files.Dir, "XREFIN_XREFOUT.xlsx", 1, ref error));
                Assert.Equal("Producer tab, index 1: VALVE_CMD is not in XREFIN of the interface file; Consumer tab, index 1: PUMP_SPEED is not in XREFOUT of the interface file", error);
                Assert.False(SpreadsheetTools.ValidateEgdMSpreadsheet("egd.xlsx", files.Dir, "XREFIN_XREFOUT.xlsx", 0, ref error));
            }
        }

        [Fact]
        public void GetTabData_gives_the_description_without_its_number()
        {
            using (var files = new TestFiles())
            {
                string tab = files.PathOf("tmp_itab.txt");
                File.WriteAllLines(tab, new[] { TestFiles.TabLine(1, "AI", "", "PUMP.SPD", "A", "DIRECT", "Pump speed") });
                var dt = new System.Data.DataTable();
                XlsxConfig.SetupGapSheetDataTable(dt);
                using (var sr = new StreamReader(tab))
                    Assert.True(SpreadsheetTools.GetTabData(sr, new System.Collections.ObjectModel.Collection<GapBlock>(), new UseStruct(), dt, out string error), error);

                Assert.Equal("Pump speed", dt.Rows[0]["Description"].ToString());
            }
        }

        [Fact]
        public void ValidateAllIoSpreadsheets_fails_when_a_second_spreadsheet_has_no_General_sheet()
        {
            using (var files = new TestFiles())
            {
                string book = ControlSpreadsheet(files, "VALVE_CMD");
                string second = files.PathOf("io2.xlsx");
                TestFiles.Workbook(second, new Dictionary<string, string[][]> { { "Gap Inputs", new[] { TestFiles.GapHeader } } });
                string error = null, interfaceFull = null;
                bool showLog = false, isWarning = false;

                Assert.False(SpreadsheetTools.ValidateAllIoSpreadsheets(files.PathOf("check.log"), new List<string> { book, second },
                    ref error, ref showLog, ref interfaceFull, ref isWarning));
                Assert.Contains("General", error);
            }
        }
    }
}
