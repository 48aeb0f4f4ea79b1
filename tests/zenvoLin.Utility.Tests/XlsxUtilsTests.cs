using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using Xunit;
using zenvoLin.Utility.Spreadsheet;

namespace zenvoLin.Utility.Tests
{
    public class XlsxUtilsTests
    {
        // Reads a .tab file the way the builders do, with the GAP blocks' user descriptions.
        private static DataTable ReadTab(string tabFile, Collection<GapBlock> gapBlocks)
        {
            var dt = new DataTable("Sheet Data");
            XlsxConfig.SetupGapSheetDataTable(dt);
            using (var sr = new StreamReader(tabFile))
            {
                Assert.True(SpreadsheetTools.GetTabData(sr, gapBlocks, new UseStruct { UseDescription = true }, dt, out string error), error);
            }
            return dt;
        }

        [Fact]
        public void CreateExcelSheetFromTabs_writes_the_tab_rows_with_their_model_variables()
        {
            using (var files = new TestFiles())
            {
                string tab = files.PathOf("tmp_itab.txt");
                File.WriteAllLines(tab, new[]
                {
                    "header line",
                    TestFiles.TabLine(1, "AI", "", "PUMP.SPD", "A", "DIRECT", "Pump speed"),
                    TestFiles.TabLine(2, "BI", "", "PUMP.RUN", "B", "DIRECT", "Pump running"),
                });
                string book = files.PathOf("io.xlsx");
                TestFiles.Workbook(book, new Dictionary<string, string[][]> { { "Gap Inputs", new[] { TestFiles.GapHeader } } });

                Assert.True(XlsxUtils.CreateExcelSheetFromTabs(book, "Gap Inputs", ReadTab(tab, new Collection<GapBlock>()),
                    new List<string> { "SPEED", "RUNNING" }, false, out string error), error);

                var read = new DataTable();
                XlsxReadWrite.ReadExcel(book, "Gap Inputs", true, read);
                Assert.Equal(2, read.Rows.Count);
                Assert.Equal("PUMP.RUN", read.Rows[1]["GAP Block Name"].ToString());
                Assert.Equal("RUNNING", read.Rows[1]["Model Variable"].ToString());
                Assert.Equal("B", read.Rows[1]["Data Type"].ToString());
            }
        }

        [Fact]
        public void UpdateGapInputOutputSheet_gives_a_DELTA12_row_without_model_variable_the_BLINK_rule()
        {
            using (var files = new TestFiles())
            {
                string tab = files.PathOf("tmp_otab.txt");
                File.WriteAllLines(tab, new[]
                {
                    TestFiles.TabLine(1, "BO", "", "LAMP.L1", "B", "DIRECT", "Lamp"),
                    TestFiles.TabLine(2, "AO", "VALVE_POS", "VALVE.V1", "A", "DIRECT", "Valve"),
                });
                var gapBlocks = new Collection<GapBlock>
                {
                    new GapBlock { CatBlock = "LAMP.L1", Description = new GapBlockDescription { Description = "Lamp", Usage = "DELTA12" } },
                };
                string book = files.PathOf("io.xlsx");
                TestFiles.Workbook(book, new Dictionary<string, string[][]> { { "Gap Outputs", new[] { TestFiles.GapHeader } } });

                Assert.True(XlsxUtils.UpdateGapInputOutputSheet(book, "Gap Outputs", ReadTab(tab, gapBlocks), out string error), error);

                var read = new DataTable();
                XlsxReadWrite.ReadExcel(book, "Gap Outputs", true, read);
                Assert.Equal("BLINK", read.Rows[0]["Rules"].ToString());
                Assert.Equal("DELTA12", read.Rows[0]["Usage"].ToString());
                Assert.Equal("DIRECT", read.Rows[1]["Rules"].ToString());
                Assert.Equal("VALVE_POS", read.Rows[1]["Model Variable"].ToString());
            }
        }

        [Fact]
        public void UpdateGapInputOutputSheet_writes_rows_read_with_their_styles_from_a_sheet_with_indexed_colours()
        {
            using (var files = new TestFiles())
            {
                string book = files.PathOf("io.xlsx");
                TestFiles.Workbook(book, new Dictionary<string, string[][]>
                    { { "Gap Inputs", new[] { TestFiles.GapHeader, TestFiles.GapRow(1, "PUMP.SPD", "PUMP_SPEED", "DIRECT", "AI", "A") } } });
                // An indexed (not RGB) font colour reads back with an empty Rgb.
                using (var pck = new OfficeOpenXml.ExcelPackage(new FileInfo(book)))
                {
                    pck.Workbook.Worksheets["Gap Inputs"].Cells[2, 2].Style.Font.Color.Indexed = 3;
                    pck.Save();
                }
                var dt = new DataTable();
                XlsxReadWrite.ReadExcel(book, "Gap Inputs", true, dt);

                Assert.True(XlsxUtils.UpdateGapInputOutputSheet(book, "Gap Inputs", dt, out string error), error);
            }
        }

        [Fact]
        public void BuildDatatable_keeps_a_row_whose_block_name_has_no_dot()
        {
            var dt = new DataTable();
            XlsxConfig.SetupGapSheetDataTable(dt);
            foreach (var block in new[] { "SPARE", "PUMP.SPD" })
            {
                DataRow row = dt.Rows.Add();
                row["GAP Block Name"] = new CellData(block);
            }
            uint numMissing = 0;

            DataTable built = XlsxUtils.BuildDatatable(dt, new DataTable(), new List<string> { "NOMATCH" }, true,
                new MustMatchStruct { MustMatchCategory = true }, false, false, ref numMissing, null);

            Assert.Equal(new[] { "SPARE", "PUMP.SPD" }, new[] { built.Rows[0]["GAP Block Name"].ToString(), built.Rows[1]["GAP Block Name"].ToString() });
        }
    }
}
