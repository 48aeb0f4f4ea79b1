using System;
using System.Collections.Generic;
using System.IO;
using OfficeOpenXml;

namespace zenvoLin.Utility.Tests
{
    /// <summary>
    /// A temp folder per test, and workbooks and .tab files written into it.
    /// </summary>
    public sealed class TestFiles : IDisposable
    {
        // The columns of a GAP sheet (XlsxConfig.SetupGapSheetDataTable) without Legacy Description.
        public static readonly string[] GapHeader = { "Index", "GAP Block Name", "Description", "Model Variable", "Rules", "Extra Rules", "Comment",
            "K0", "K1", "K2", "A4", "A20", "C0", "C1", "C2", "Usage", "Group", "Units", "Desc", "GAP Block Type", "Data Type", "WX" };

        public string Dir { get; } = Path.Combine(Path.GetTempPath(), "zvl_" + Guid.NewGuid().ToString("N"));

        public TestFiles() => Directory.CreateDirectory(Dir);

        public string PathOf(string name) => Path.Combine(Dir, name);

        /// <summary>Writes a workbook; each sheet is a list of rows of cell texts.</summary>
        public static void Workbook(string file, Dictionary<string, string[][]> sheets)
        {
            using (var pck = new ExcelPackage())
            {
                foreach (var sheet in sheets)
                {
                    var ws = pck.Workbook.Worksheets.Add(sheet.Key);
                    for (int r = 0; r < sheet.Value.Length; r++)
                        for (int c = 0; c < sheet.Value[r].Length; c++)
                            ws.Cells[r + 1, c + 1].Value = sheet.Value[r][c];
                }
                pck.SaveAs(new FileInfo(file));
            }
        }

        /// <summary>A General sheet naming the interface file in C8.</summary>
        public static string[][] General(string interfaceFile)
        {
            var rows = new string[8][];
            for (int i = 0; i < 7; i++) rows[i] = new[] { "" };
            rows[7] = new[] { "Interface", "", interfaceFile };
            return rows;
        }

        /// <summary>A GAP sheet row: block, model variable, rule, block type, data type.</summary>
        public static string[] GapRow(int index, string block, string modelVariable, string rule, string blockType, string dataType)
        {
            var row = new string[GapHeader.Length];
            for (int i = 0; i < row.Length; i++) row[i] = "";
            row[0] = index.ToString();
            row[1] = block;
            row[2] = block + " description";
            row[3] = modelVariable;
            row[4] = rule;
            row[19] = blockType;
            row[20] = dataType;
            return row;
        }

        /// <summary>An interface workbook with XREFIN and XREFOUT lists.</summary>
        public void Interface(string file, string[] xrefin, string[] xrefout)
        {
            Workbook(file, new Dictionary<string, string[][]>
            {
                { "XREFIN", Column("Model Variable", xrefin) },
                { "XREFOUT", Column("Model Variable", xrefout) },
            });
        }

        public static string[][] Column(string header, string[] values)
        {
            var rows = new List<string[]> { new[] { header } };
            foreach (var v in values) rows.Add(new[] { v });
            rows.Add(new[] { "END_OF_VARS" });
            return rows.ToArray();
        }

        /// <summary>A tmp_itab/tmp_otab line as GAP writes it.</summary>
        public static string TabLine(int n, string blockType, string modelVariable, string catBlock, string dataType, string rule, string description) =>
            $"{n},\"{blockType}\",\"{modelVariable}\",\"W{n}\",0,\"{catBlock}\",\"{dataType}\",\"{rule}\",\"{n} {catBlock} {description}\",0";

        public void Dispose()
        {
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
