using System.Collections.Generic;
using System.Data;
using Xunit;
using zenvoLin.Utility.Spreadsheet;

namespace zenvoLin.Utility.Tests
{
    public class XlsxReadWriteTests
    {
        [Fact]
        public void WriteExcelTab_then_ReadExcel_round_trips_the_rows()
        {
            using (var files = new TestFiles())
            {
                string book = files.PathOf("io.xlsx");
                TestFiles.Workbook(book, new Dictionary<string, string[][]> { { "Gap Inputs", new[] { TestFiles.GapHeader } } });
                var dt = new DataTable();
                XlsxConfig.SetupGapSheetDataTable(dt);
                DataRow row = dt.NewRow();
                row["Index"] = new CellData("1");
                row["GAP Block Name"] = new CellData("PUMP.SPD");
                row["Model Variable"] = new CellData("PUMP_SPEED");
                dt.Rows.Add(row);

                Assert.True(XlsxReadWrite.WriteExcelTab(book, "Gap Inputs", dt, true, out string error), error);

                var read = new DataTable();
                XlsxReadWrite.ReadExcel(book, "Gap Inputs", true, read);
                Assert.Single(read.Rows);
                Assert.Equal("PUMP.SPD", read.Rows[0]["GAP Block Name"].ToString());
                Assert.Equal("PUMP_SPEED", read.Rows[0]["Model Variable"].ToString());
            }
        }

        [Fact]
        public void UpdateGeneralSheet_sets_the_interface_file_that_GetInterfaceFile_resolves()
        {
            using (var files = new TestFiles())
            {
                string book = files.PathOf("io.xlsx");
                TestFiles.Workbook(book, new Dictionary<string, string[][]> { { "General", TestFiles.General("old.xlsx") } });

                Assert.True(XlsxReadWrite.UpdateGeneralSheet(book, @"..\XREFIN_XREFOUT.xlsx", out string error), error);

                string message = null;
                Assert.Equal(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "XREFIN_XREFOUT.xlsx"),
                    SpreadsheetTools.GetInterfaceFile(book, ref message));
                Assert.False(XlsxReadWrite.UpdateGeneralSheet(files.PathOf("io.xls"), "x.xlsx", out error));
            }
        }

        [Fact]
        public void ReadExcel_of_an_empty_sheet_gives_an_empty_table_and_GetExcelWorksheet_a_usable_sheet()
        {
            using (var files = new TestFiles())
            {
                string book = files.PathOf("io.xlsx");
                TestFiles.Workbook(book, new Dictionary<string, string[][]>
                {
                    { "General", TestFiles.General("x.xlsx") },
                    { "Gap Outputs", new string[0][] },
                });

                var read = new DataTable();
                XlsxReadWrite.ReadExcel(book, "Gap Outputs", true, read);
                Assert.Empty(read.Rows);

                string error = null;
                Assert.Equal("x.xlsx", XlsxReadWrite.GetExcelWorksheet(book, "General", ref error).Cells[8, 3].Text);
            }
        }
    }
}
