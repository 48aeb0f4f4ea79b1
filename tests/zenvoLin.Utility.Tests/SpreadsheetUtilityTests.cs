using System.Collections.Generic;
using System.Data;
using System.IO;
using Xunit;
using zenvoLin.Utility.Spreadsheet;

namespace zenvoLin.Utility.Tests
{
    public class SpreadsheetUtilityTests
    {
        [Fact]
        public void RunSpreadsheetUtility_carries_over_the_rows_that_match_the_existing_spreadsheet()
        {
            using (var files = new TestFiles())
            {
                File.WriteAllLines(files.PathOf("tmp_itab.txt"), new[]
                {
                    TestFiles.TabLine(1, "AI", "", "PUMP.SPD", "A", "DIRECT", "Pump speed"),
                    TestFiles.TabLine(2, "BI", "", "PUMP.RUN", "B", "DIRECT", "Pump running"),
                });
                File.WriteAllLines(files.PathOf("tmp_otab.txt"), new[] { TestFiles.TabLine(1, "AO", "", "VALVE.V1", "A", "DIRECT", "Valve") });
                string existing = files.PathOf("old.xlsx");
                TestFiles.Workbook(existing, new Dictionary<string, string[][]>
                {
                    { "General", TestFiles.General("XREFIN_XREFOUT.xlsx") },
                    { "Gap Inputs", new[] { TestFiles.GapHeader, TestFiles.GapRow(7, "PUMP.SPD", "PUMP_SPEED", "SCALE", "AI_420", "A") } },
                    { "Gap Outputs", new[] { TestFiles.GapHeader } },
                });
                string newBook = files.PathOf("new.xlsx");
                uint numMissing = 0;

                Assert.True(SpreadsheetUtility.RunSpreadsheetUtility("", files.Dir, existing, newBook, true, false, false, false, false,
                    false, true, true, false, false, false, false, ref numMissing, out string error), error);

                var inputs = new DataTable();
                XlsxReadWrite.ReadExcel(newBook, "Gap Inputs", true, inputs);
                Assert.Equal("PUMP_SPEED", inputs.Rows[0]["Model Variable"].ToString());
                Assert.Equal("SCALE", inputs.Rows[0]["Rules"].ToString());
                Assert.Equal("", inputs.Rows[1]["Model Variable"].ToString());
                Assert.Equal(1u, numMissing);
                Assert.Contains("Line 3", File.ReadAllText(files.PathOf("missingData.txt")));
                string message = null;
                Assert.Equal(files.PathOf("XREFIN_XREFOUT.xlsx"), SpreadsheetTools.GetInterfaceFile(newBook, ref message));
            }
        }

        [Fact]
        public void RunSpreadsheetUtility_matches_past_an_existing_row_whose_block_name_has_no_period()
        {
            using (var files = new TestFiles())
            {
                File.WriteAllLines(files.PathOf("tmp_itab.txt"), new[] { TestFiles.TabLine(1, "AI", "", "PUMP.SPD", "A", "DIRECT", "Pump speed") });
                File.WriteAllLines(files.PathOf("tmp_otab.txt"), new[] { TestFiles.TabLine(1, "AO", "", "VALVE.V1", "A", "DIRECT", "Valve") });
                string existing = files.PathOf("old.xlsx");
                TestFiles.Workbook(existing, new Dictionary<string, string[][]>
                {
                    { "General", TestFiles.General("XREFIN_XREFOUT.xlsx") },
                    { "Gap Inputs", new[] { TestFiles.GapHeader, TestFiles.GapRow(1, "SPARE", "SPARE_IN", "DIRECT", "AI_420", "A"),
                        TestFiles.GapRow(2, "PUMP.SPD", "PUMP_SPEED", "SCALE", "AI_420", "A") } },
                    { "Gap Outputs", new[] { TestFiles.GapHeader } },
                });
                string newBook = files.PathOf("new.xlsx");
                uint numMissing = 0;

                Assert.True(SpreadsheetUtility.RunSpreadsheetUtility("", files.Dir, existing, newBook, true, false, false, false, false,
                    false, true, true, false, false, false, false, ref numMissing, out string error), error);

                var inputs = new DataTable();
                XlsxReadWrite.ReadExcel(newBook, "Gap Inputs", true, inputs);
                Assert.Equal("PUMP_SPEED", inputs.Rows[0]["Model Variable"].ToString());
            }
        }
    }
}
