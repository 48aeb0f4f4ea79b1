/*
 * Writes rows of a DataTable whose cells hold CellData objects (a value plus an optional style)
 * into an existing worksheet of an .xlsx file through EPPlus, then saves over the same file. Each
 * public writer follows the same order: validate the path, build or adjust the table, load the
 * package from a file stream that is closed before saving, look up the sheet, write data starting
 * below the header row, then call SaveAs on the original path. One table builder matches rows
 * against keys from an existing sheet and copies rule, variable and coefficient cells plus styles
 * from the matched row; the other pairs rows with a list of model variables by position. Key
 * matching depends on the normalizing helpers at the end, which reduce descriptions and block
 * types to comparable strings. Failures inside the load-write-save block come back as false with
 * an errorMessage, while null tables and some bad arguments throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Data;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using nVe.Utility;
using System.Globalization;

namespace zenvoLin.Utility.Spreadsheet
{
    /// <summary>
    /// Stateless static helpers: every call reloads the workbook from disk and writes it back, so
    /// nothing is kept between calls.
    /// </summary>
    public static class XlsxUtils
    {
        /// <summary>
        /// An empty or null sheetName selects the first worksheet, and First() throws on a workbook
        /// with no sheets. For a named sheet, callers treat a null result as "tab not found" and
        /// return false with a message.
        /// </summary>
        public static ExcelWorksheet GetExcelWorkSheet(ExcelPackage pck, string sheetName = "")
        {
            try
            {
                if (string.IsNullOrEmpty(sheetName))
                {
                    return pck.Workbook.Worksheets.First();
                }
                else
                {
                    return pck.Workbook.Worksheets[sheetName];
                }
            }
            catch (Exception )
            {
                if (string.IsNullOrEmpty(sheetName))
                {
                    return pck.Workbook.Worksheets.First();
                }
                else
                {
                    return pck.Workbook.Worksheets[sheetName];
                }
            }
        }

        /// <summary>
        /// Writes the caller's table onto the sheet and changes that table in place: it drops the
        /// "Legacy Description" column and may overwrite "Rules" cells. The table must have "Model
        /// Variable", "Usage" and "Rules" columns, or the DataRow indexer throws.
        /// </summary>
        public static bool UpdateGapInputOutputSheet(string spreadsheetFileWithPath, string sheetName, DataTable dataTable, 
            out string errorMessage)
        {
            // The empty-path check comes before the null-table check, so an empty path with a null
            // table returns false rather than throwing. A path that is not empty is also needed
            // for the Trim call in the extension check.
            if (string.IsNullOrEmpty(spreadsheetFileWithPath))
            {
                errorMessage = "No spreadsheet was specified";
                return false;
            }
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");
            // The extension is compared after trimming and without regard to case, so "Book.XLSX "
            // passes.
            if (!spreadsheetFileWithPath.Trim().EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
            {
                errorMessage = "File is " + spreadsheetFileWithPath + ". Only.xlsx files are supported";
                return false;
            }
            // The column is removed from the caller's own table so it is not written as a sheet
            // column. Every later column moves one place left, and that position decides its sheet
            // column.
            if (dataTable.Columns.Contains("Legacy Description"))
            {
                dataTable.Columns.Remove("Legacy Description");
            }
            using (DataTable dtTemp = new DataTable())
            {
                foreach (DataColumn ds in dataTable.Columns)
                {
                    // Each column of the temporary table is typed CellData, matching the cell
                    // objects copied into it.
                    dtTemp.Columns.Add(ds.ColumnName, typeof(CellData));
                }
                int myRowIndex = 1;
                foreach (DataRow dr in dataTable.Rows)
                {
                    // A model variable counts as present only when its string form is non-empty.
                    bool hasModelVariable = dr["Model Variable"].ToString().Length > 0;
                    // Both spellings "DELTA12" and "DELTA 12" are accepted, compared with the
                    // current culture and ignoring case.
                    if ((dr["Usage"].ToString().Contains("DELTA12", StringComparison.CurrentCultureIgnoreCase)
                          || dr["Usage"].ToString().Contains("DELTA 12", StringComparison.CurrentCultureIgnoreCase)))
                    {
                        // The BLINK rule is only set when the row has no model variable. The
                        // change goes into the caller's row, and those rows are what the loop
                        // below writes to the sheet.
                        if (!hasModelVariable)
                            dr["Rules"] = new CellData("BLINK");
                    }
                    DataRow drNew = dtTemp.NewRow();
                    drNew.ItemArray = dr.ItemArray.Clone() as object[];
                    dtTemp.Rows.Add(drNew);
                    myRowIndex++;
                }//end for each row       

                using (ExcelPackage pck = new ExcelPackage())
                {
                    ExcelWorksheet ewsheet = null;
                    try
                    {
                        // FileShare.ReadWrite lets the read succeed while another process holds
                        // the file open for writing. The stream is closed before SaveAs, so the
                        // same path can be rewritten.
                        using (System.IO.FileStream tempFS = new System.IO.FileStream(spreadsheetFileWithPath, System.IO.FileMode.Open,
                            System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                        {
                            pck.Load(tempFS);
                        }
                        // If this returns null, the early return still disposes the package
                        // through its using block, and the file is not touched.
                        ewsheet = XlsxUtils.GetExcelWorkSheet(pck, sheetName);
                        if (ewsheet == null)
                        {
                            errorMessage = "Couldn't open the " + sheetName + " tab of " + spreadsheetFileWithPath + ".";
                            return false;
                        }

                        // Table column j goes to sheet column j + 1, so the third column (j = 2)
                        // of the first row lands in C2.
                        for (int i = 0; i < dataTable.Rows.Count; i++)
                        {
                            // ItemArray has one entry per table column, so the inner loop only
                            // runs when the table has at least one column.
                            int intColumnCount = dataTable.Rows[i].ItemArray.GetLength(0);
                            if (intColumnCount > 0)
                            {
                                for (int j = 0; j < intColumnCount; j++)
                                {
                                    // Values that are not CellData, such as DBNull, are skipped,
                                    // and the sheet cell keeps whatever it held before.
                                    CellData cellData = dataTable.Rows[i].ItemArray[j] as CellData;
                                    if (cellData != null)
                                    {
                                        ewsheet.Cells[i + 2, j + 1].Value = cellData.CellValue;//adding 2, because columns names are headers in row 1 and everything is 0-based.
                                                                                                //copy cell style
                                        CellStyle cellStyle = cellData.CellStyle;
                                        // In this method the style is always copied when present;
                                        // the other writers copy it only when copyFormatting is
                                        // true.
                                        if (cellStyle != null)
                                        {
                                            if (cellStyle.Fill.BackgroundColor.Rgb != null && !String.IsNullOrEmpty(cellStyle.Fill.BackgroundColor.Rgb))
                                            {
                                                // The stored Rgb is a hex string without "#", so it
                                                // is prefixed for FromHtml. An empty string is
                                                // skipped here, so FromHtml only sees a non-empty
                                                // hex string.
                                                System.Drawing.Color color = ColorTranslator.FromHtml("#" + cellStyle.Fill.BackgroundColor.Rgb);
                                                // The pattern type is set before the color because
                                                // EPPlus needs a fill pattern before a background
                                                // color can be applied.
                                                ewsheet.Cells[i + 2, j + 1].Style.Fill.PatternType = cellStyle.Fill.PatternType;
                                                ewsheet.Cells[i + 2, j + 1].Style.Fill.BackgroundColor.SetColor(color);
                                            }
                                            // Only the font name and size come from the source
                                            // style; the System.Drawing.Font is built from those
                                            // two values alone.
                                            ewsheet.Cells[i + 2, j + 1].Style.Font.SetFromFont(new System.Drawing.Font(cellStyle.Font.Name, cellStyle.Font.Size));
                                            if (cellStyle.Font.Color.Rgb != null && !String.IsNullOrEmpty(cellStyle.Font.Color.Rgb))
                                            {
                                                System.Drawing.Color color = ColorTranslator.FromHtml("#" + cellStyle.Font.Color.Rgb);
                                                ewsheet.Cells[i + 2, j + 1].Style.Font.Color.SetColor(color);
                                            }
                                            ewsheet.Cells[i + 2, j + 1].Style.Border = cellStyle.Border;
                                            ewsheet.Cells[i + 2, j + 1].Style.Numberformat = cellStyle.Numberformat;
                                            ewsheet.Cells[i + 2, j + 1].Style.TextRotation = cellStyle.TextRotation;
                                            ewsheet.Cells[i + 2, j + 1].Style.VerticalAlignment = cellStyle.VerticalAlignment;
                                            ewsheet.Cells[i + 2, j + 1].Style.WrapText = cellStyle.WrapText;
                                        }
                                    }
                                }
                            }
                        }
                        // SaveAs overwrites the file that was read. The whole package is written
                        // back, so other sheets are saved as they were loaded.
                        pck.SaveAs(new FileInfo(spreadsheetFileWithPath));
                    }
                    catch (Exception ex)
                    {
                        // Any exception from loading, the sheet lookup, cell writes or saving ends
                        // here. If it happens before SaveAs, the file on disk is unchanged.
                        errorMessage = "Couldn't create the " + sheetName + " tab of " + spreadsheetFileWithPath + ". " + ex.Message;
                        return false;
                    }
                }
            }
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Writes a section header for sheetName to the missing-data log, then builds the table by
        /// key matching, which adds to numMissing and logs unmatched rows. The rows are written
        /// like the other writers, with styles copied only when copyFormatting is true. The rows of
        /// dtTabInfo are changed in place by the builder.
        /// </summary>
        public static bool CreateExcelSheetFromTabs(string spreadsheetFileWithPath, string sheetName, DataTable dtTabInfo,
            DataTable dtExisting, List<string> existingKeys, 
            bool isInputs, MustMatchStruct mustMatchStruct, bool copyFormatting,
            bool hasBlink, bool hasA_Blink,
            ref uint numMissing, StreamWriter missingDataFileSW, out string errorMessage)
        {
            // The header is written before the extension check, so a rejected file still leaves a
            // section heading in the log.
            if (missingDataFileSW != null)
            {
                missingDataFileSW.WriteLine("");
                missingDataFileSW.WriteLine(sheetName);
                missingDataFileSW.WriteLine("------------------");
            }
            // A null path throws at Trim, because this overload has no empty check.
            if (!spreadsheetFileWithPath.Trim().EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
            {
                errorMessage = "Only .xlsx files are supported";
                return false;
            }
            // The built table is a new DataTable disposed at the end of this block. Exceptions
            // from BuildDatatable, such as a null table or a missing column, are thrown outside
            // the try and reach the caller instead of becoming a false return.
            using (DataTable dt = BuildDatatable(dtTabInfo, dtExisting, existingKeys, isInputs,
                 mustMatchStruct, hasBlink, hasA_Blink,
                 ref numMissing, missingDataFileSW))
            {

                using (ExcelPackage pck = new ExcelPackage())
                {
                    ExcelWorksheet ewsheet = null;
                    try
                    {
                        // File.OpenRead shares the file only for reading, so unlike the other
                        // writers this open fails while another process has the file open for
                        // writing.
                        using (FileStream tempFS = File.OpenRead(spreadsheetFileWithPath))
                        {
                            pck.Load(tempFS);
                        }
                        ewsheet = GetExcelWorkSheet(pck, sheetName);
                        if (ewsheet == null)
                        {
                            errorMessage = "Couldn't open the " + sheetName + " tab of " + spreadsheetFileWithPath + ".";
                            return false;
                        }

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            int intColumnCount = dt.Rows[i].ItemArray.GetLength(0);
                            if (intColumnCount > 0)
                            {
                                for (int j = 0; j < intColumnCount; j++)
                                {
                                    CellData cellData = dt.Rows[i].ItemArray[j] as CellData;
                                    if (cellData != null)
                                    {
                                        ewsheet.Cells[i + 2, j + 1].Value = cellData.CellValue;//adding 2, because columns names are headers in row 1 and everything is 0-based.

                                        // copy cell style
                                        if (copyFormatting)
                                        {
                                            // When copyFormatting is false, only values are
                                            // written, and each cell keeps the formatting already
                                            // in the sheet.
                                            CellStyle cellStyle = cellData.CellStyle;
                                            if (cellStyle != null)
                                            {
                                                if (cellStyle.Fill.BackgroundColor.Rgb != null && !String.IsNullOrEmpty(cellStyle.Fill.BackgroundColor.Rgb))
                                                {
                                                    System.Drawing.Color color = ColorTranslator.FromHtml("#" + cellStyle.Fill.BackgroundColor.Rgb);
                                                    ewsheet.Cells[i + 2, j + 1].Style.Fill.PatternType = cellStyle.Fill.PatternType;
                                                    ewsheet.Cells[i + 2, j + 1].Style.Fill.BackgroundColor.SetColor(color);
                                                }
                                                ewsheet.Cells[i + 2, j + 1].Style.Font.SetFromFont(new System.Drawing.Font(cellStyle.Font.Name, cellStyle.Font.Size));
                                                if (cellStyle.Font.Color.Rgb != null && !String.IsNullOrEmpty(cellStyle.Font.Color.Rgb))
                                                {
                                                    System.Drawing.Color color = ColorTranslator.FromHtml("#" + cellStyle.Font.Color.Rgb);
                                                    ewsheet.Cells[i + 2, j + 1].Style.Font.Color.SetColor(color);
                                                }
                                                ewsheet.Cells[i + 2, j + 1].Style.Border = cellStyle.Border;
                                                ewsheet.Cells[i + 2, j + 1].Style.Numberformat = cellStyle.Numberformat;
                                                ewsheet.Cells[i + 2, j + 1].Style.TextRotation = cellStyle.TextRotation;
                                                ewsheet.Cells[i + 2, j + 1].Style.VerticalAlignment = cellStyle.VerticalAlignment;
                                                ewsheet.Cells[i + 2, j + 1].Style.WrapText = cellStyle.WrapText;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The stream from File.OpenRead has been closed by now, so saving over the
                        // same path is possible.
                        pck.SaveAs(new FileInfo(spreadsheetFileWithPath));
                    }
                    catch (Exception ex)
                    {
                        // The message includes the exception text, which the caller gets through
                        // errorMessage.
                        errorMessage = "Couldn't create the interface file location in the " + sheetName 
                            + " tab of " + spreadsheetFileWithPath + ". " + ex.Message;
                        return false;
                    }
                }
            }
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Sets each row's "Model Variable" from modelVariables by position, then writes the rows
        /// like the other writers. Row n of dtTabInfo gets modelVariables[n]. That change is made
        /// in the caller's table as well as in the copy that is written.
        /// </summary>
        public static bool CreateExcelSheetFromTabs(string spreadsheetFileWithPath, string sheetName,
            DataTable dtTabInfo, List<string> modelVariables,
           bool copyFormatting, out string errorMessage)
        {
            // A null path throws at Trim, since there is no empty check here.
            if (!spreadsheetFileWithPath.Trim().EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
            {
                errorMessage = "Only .xlsx files are supported";
                return false;
            }
            // A count mismatch or a null list throws from BuildDatatable here, outside the try, so
            // it reaches the caller instead of returning false.
            using (DataTable dt = BuildDatatable(dtTabInfo, modelVariables))
            {
                using (ExcelPackage pck = new ExcelPackage())
                {
                    ExcelWorksheet ewsheet = null;
                    try
                    {
                        // The stream shares read and write access, like the writer that updates a
                        // single sheet in place.
                        using (System.IO.FileStream tempFS = new System.IO.FileStream(spreadsheetFileWithPath, System.IO.FileMode.Open,
                            System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                        {
                            pck.Load(tempFS);
                        }
                        // Falls back to the first worksheet when sheetName is empty.
                        ewsheet = GetExcelWorkSheet(pck, sheetName);
                        if (ewsheet == null)
                        {
                            errorMessage = "Couldn't open the " + sheetName + " tab of " + spreadsheetFileWithPath + ".";
                            return false;
                        }

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            int intColumnCount = dt.Rows[i].ItemArray.GetLength(0);
                            if (intColumnCount > 0)
                            {
                                for (int j = 0; j < intColumnCount; j++)
                                {
                                    CellData cellData = dt.Rows[i].ItemArray[j] as CellData;
                                    if (cellData != null)
                                    {
                                        ewsheet.Cells[i + 2, j + 1].Value = cellData.CellValue;//adding 2, because columns names are headers in row 1 and everything is 0-based.

                                        // copy cell style
                                        if (copyFormatting)
                                        {
                                            CellStyle cellStyle = cellData.CellStyle;
                                            if (cellStyle != null)
                                            {
                                                if (cellStyle.Fill.BackgroundColor.Rgb != null && !String.IsNullOrEmpty(cellStyle.Fill.BackgroundColor.Rgb))
                                                {
                                                    System.Drawing.Color color = ColorTranslator.FromHtml("#" + cellStyle.Fill.BackgroundColor.Rgb);
                                                    ewsheet.Cells[i + 2, j + 1].Style.Fill.PatternType = cellStyle.Fill.PatternType;
                                                    ewsheet.Cells[i + 2, j + 1].Style.Fill.BackgroundColor.SetColor(color);
                                                }
                                                ewsheet.Cells[i + 2, j + 1].Style.Font.SetFromFont(new System.Drawing.Font(cellStyle.Font.Name, cellStyle.Font.Size));
                                                if (cellStyle.Font.Color.Rgb != null && !String.IsNullOrEmpty(cellStyle.Font.Color.Rgb))
                                                {
                                                    System.Drawing.Color color = ColorTranslator.FromHtml("#" + cellStyle.Font.Color.Rgb);
                                                    ewsheet.Cells[i + 2, j + 1].Style.Font.Color.SetColor(color);
                                                }
                                                ewsheet.Cells[i + 2, j + 1].Style.Border = cellStyle.Border;
                                                ewsheet.Cells[i + 2, j + 1].Style.Numberformat = cellStyle.Numberformat;
                                                ewsheet.Cells[i + 2, j + 1].Style.TextRotation = cellStyle.TextRotation;
                                                ewsheet.Cells[i + 2, j + 1].Style.VerticalAlignment = cellStyle.VerticalAlignment;
                                                ewsheet.Cells[i + 2, j + 1].Style.WrapText = cellStyle.WrapText;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        pck.SaveAs(new FileInfo(spreadsheetFileWithPath));
                    }
                    catch (Exception ex)
                    {
                        errorMessage = "Couldn't create the interface file location in the " + sheetName
                            + " tab of " + spreadsheetFileWithPath + ". " + ex.Message;
                        return false;
                    }
                }
            }
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Copies cells from the dtExisting row at index into dr. index comes from
        /// existingKeys.IndexOf, so existingKeys must list keys in the same order as the rows of
        /// dtExisting. The rule, model variable and K/A/C columns replace the cell objects in dr
        /// outright, and these columns must exist in both tables or the indexer throws.
        /// </summary>
        private static void MapDataRowFromExisting(DataRow dr, DataTable dtExisting, int index)
        {
            dr["Rules"] = dtExisting.Rows[index]["Rules"];
            dr["Model Variable"] = dtExisting.Rows[index]["Model Variable"];
            // "Extra Rules" and "Comment" are optional in the existing table; when they are
            // missing the row gets an empty CellData, so any value from dtTabInfo is cleared. dr
            // itself must have both columns.
            if (dtExisting.Columns.Contains("Extra Rules"))
            {
                dr["Extra Rules"] = dtExisting.Rows[index]["Extra Rules"];
            }
            else dr["Extra Rules"] = new CellData("");
            if (dtExisting.Columns.Contains("Comment"))
            {
                dr["Comment"] = dtExisting.Rows[index]["Comment"];
            }
            else dr["Comment"] = new CellData("");
            dr["K0"] = dtExisting.Rows[index]["K0"];
            dr["K1"] = dtExisting.Rows[index]["K1"];
            dr["K2"] = dtExisting.Rows[index]["K2"];
            dr["A4"] = dtExisting.Rows[index]["A4"];
            dr["A20"] = dtExisting.Rows[index]["A20"];
            dr["C0"] = dtExisting.Rows[index]["C0"];
            dr["C1"] = dtExisting.Rows[index]["C1"];
            dr["C2"] = dtExisting.Rows[index]["C2"];

            //only update these if they exist in the existing
            if (dtExisting.Columns.Contains("Index"))
            {
                // For these descriptive columns only the style comes from the existing row, and
                // the value from dtTabInfo is kept. o1 refers to the same CellData object that dr
                // holds, so the style set through it shows up in dr. Group, Units and Desc are
                // optional; the other columns in this block must exist whenever "Index" does.
                object o1 = dr["Index"];
                SetCellDataStyle(dtExisting.Rows[index]["Index"], ref o1);
                o1 = dr["GAP Block Name"];
                SetCellDataStyle(dtExisting.Rows[index]["GAP Block Name"], ref o1);
                o1 = dr["Description"];
                SetCellDataStyle(dtExisting.Rows[index]["Description"], ref o1);
                o1 = dr["Usage"];
                SetCellDataStyle(dtExisting.Rows[index]["Usage"], ref o1);
                if (dtExisting.Columns.Contains("Group"))
                {
                    o1 = dr["Group"];
                    SetCellDataStyle(dtExisting.Rows[index]["Group"], ref o1);
                }
                if (dtExisting.Columns.Contains("Units"))
                {
                    o1 = dr["Units"];
                    SetCellDataStyle(dtExisting.Rows[index]["Units"], ref o1);
                }
                if (dtExisting.Columns.Contains("Desc"))
                {
                    o1 = dr["Desc"];
                    SetCellDataStyle(dtExisting.Rows[index]["Desc"], ref o1);
                }
                o1 = dr["GAP Block Type"];
                SetCellDataStyle(dtExisting.Rows[index]["GAP Block Type"], ref o1);
                o1 = dr["Data Type"];
                SetCellDataStyle(dtExisting.Rows[index]["Data Type"], ref o1);
                o1 = dr["WX"];
                SetCellDataStyle(dtExisting.Rows[index]["WX"], ref o1);
            }
        }

        /// <summary>
        /// Acts only on rows without a model variable. For inputs, a Data Type containing an
        /// uppercase "A" uses the A_BLINK substitute; any other Data Type uses BLINK. For outputs
        /// the rule is NOTHING, which also keeps the row out of the missing-data log.
        /// </summary>
        private static void HandleDelta12(DataRow dr, bool isInputs, bool hasDefaultModelValue, bool hasABlink, bool hasBlink)
        {
            if (!hasDefaultModelValue)
            {
                if (isInputs)
                {
                    // Contains(string) is ordinal and case-sensitive. "ANALOG" takes this branch,
                    // while "Real" or "analog" do not.
                    if (dr["Data Type"].ToString().Contains("A"))
                    {
                        // With hasABlink true, a row with Data Type "ANALOG" gets Model Variable
                        // A_BLINK and Rules AI_DEFAULT. With it false, only Rules becomes BLINK,
                        // Model Variable stays empty, and the row is counted as missing.
                        if (hasABlink)
                        {
                            dr["Model Variable"] = new CellData("A_BLINK");
                            dr["Rules"] = new CellData("AI_DEFAULT");
                        }
                        else
                        {
                            dr["Rules"] = new CellData("BLINK");
                        }
                    }
                    else
                    {
                        if (hasBlink)
                        {
                            dr["Model Variable"] = new CellData("BLINK");
                            dr["Rules"] = new CellData("AI_DEFAULT");
                        }
                        else
                        {
                            dr["Rules"] = new CellData("BLINK");
                        }
                    }
                }
                else
                {
                    dr["Rules"] = new CellData("NOTHING");
                }
            }
        }

        /// <summary>
        /// Used when there are no existing keys. It applies the same DELTA rules as HandleDelta12
        /// but never fills in a substitute model variable, so inputs only get Rules BLINK. Usage is
        /// compared with the current culture here, whereas the keyed path uses the invariant
        /// culture.
        /// </summary>
        private static void ApplyNotUsedRules(DataRow dr, bool isInputs, bool hasDefaultModelValue)
        {
            if ((dr["Usage"].ToString().Contains("DELTA12", StringComparison.CurrentCultureIgnoreCase)
                  || dr["Usage"].ToString().Contains("DELTA 12", StringComparison.CurrentCultureIgnoreCase)))
            {
                if (!hasDefaultModelValue)
                {
                    if (isInputs)
                    {
                        dr["Rules"] = new CellData("BLINK");
                    }
                    else
                    {
                        dr["Rules"] = new CellData("NOTHING");
                    }
                }
            }
        }

        /// <summary>
        /// Builds the output table from dtTabInfo, changing each source row in place before copying
        /// it. When existingKeys is non-empty, each row's key is looked up, and a match brings in
        /// values and styles from dtExisting at that position. dtTabInfo must have a "Legacy
        /// Description" column, because it is removed from the result at the end and removal throws
        /// if it is missing.
        /// </summary>
        public static DataTable BuildDatatable(DataTable dtTabInfo, DataTable dtExisting, List<string> existingKeys, bool isInputs,
                 MustMatchStruct mustMatchStruct,
                  bool hasBlink, bool hasABlink,
                  ref uint numMissing, StreamWriter missingDataFileSW)
        {
            if (dtTabInfo == null)
                throw new ArgumentNullException("dtTabInfo");
            if (dtExisting == null)
                throw new ArgumentNullException("dtExisting");
            DataTable dtTemp = dtTabInfo.Clone();
            // A null or empty key list sends every row to ApplyNotUsedRules. Nothing is matched,
            // logged or added to numMissing in that case.
            bool hasExistingKeys = existingKeys?.Count > 0;
            int myRowIndex = 1;
            foreach (DataRow dr in dtTabInfo.Rows)
            {
                // Read before the row is changed, so the DELTA rules look at the row's original
                // model variable.
                bool hasModelVariable = dr["Model Variable"].ToString().Length > 0;
                if (hasExistingKeys)
                {
                    StringBuilder compositeKey = new StringBuilder();
                    StringBuilder compKey2 = new StringBuilder();
                    // The primary key starts from the description and the fallback key from the
                    // legacy description, each with a leading "N -" prefix removed.
                    if (mustMatchStruct.MustMatchDescription)
                    {
                        compositeKey.Append(RemoveStartingNumber(dr["Description"].ToString().Trim()));
                        compKey2.Append(RemoveStartingNumber(dr["Legacy Description"].ToString().Trim()));
                    }
                    else
                    {
                        // In this branch both keys start from the same block-type family, so they
                        // differ only by the group, units and usage parts that only the primary
                        // key gets.
                        compositeKey.Append(GetBlockTypeInfo(dr));
                        compKey2.Append(GetBlockTypeInfo(dr));
                    }

                    if (mustMatchStruct.MustMatchCategory || mustMatchStruct.MustMatchBlockName)
                    {
                        // Splits at the first dot, so "PUMP.SPEED" gives category "PUMP" and name
                        // "SPEED", and "A.B.C" gives category "A" and name "B.C".
                        int iIndex = dr["GAP Block Name"].ToString().IndexOf(".", StringComparison.InvariantCultureIgnoreCase);
                        // A block name with no dot cannot be split into category and name, so
                        // it adds nothing to the key, and the row is still copied to the output.
                        string temp;
                        if (mustMatchStruct.MustMatchCategory && iIndex != -1)
                        {
                            temp = (dr["GAP Block Name"].ToString().Substring(0, iIndex)).Trim();
                            compositeKey.Append(temp);
                            compKey2.Append(temp);
                        }
                        if (mustMatchStruct.MustMatchBlockName && iIndex != -1)
                        {
                            temp = (dr["GAP Block Name"].ToString().Substring(iIndex + 1)).Trim();
                            compositeKey.Append(temp);
                            compKey2.Append(temp);
                        }
                    }
                    // Group, units and usage are added only to the primary key, which makes the
                    // fallback key a looser match.
                    if (mustMatchStruct.MustMatchGroup)
                    {
                        compositeKey.Append(dr["Group"].ToString().Trim());
                    }
                    if (mustMatchStruct.MustMatchUnits)
                    {
                        compositeKey.Append(dr["Units"].ToString().Trim());
                    }
                    if (mustMatchStruct.MustMatchUsage)
                    {
                        compositeKey.Append(dr["Usage"].ToString().Trim());
                    }

                    // IndexOf needs an exact, case-sensitive match, so existingKeys must already
                    // be in SimplifyDescriptions form. "Pump - Speed" becomes "PUMPSPEED". With
                    // duplicate keys, the first occurrence wins.
                    string targetKey = SimplifyDescriptions(compositeKey.ToString());
                    int index = existingKeys.IndexOf(targetKey);
                    if (index == -1)
                    {
                        string targetKey2 = SimplifyDescriptions(compKey2.ToString());
                        index = existingKeys.IndexOf(targetKey2);
                    }
                    // DELTA rows take priority: even when a key matched, nothing is copied from
                    // the existing sheet for them.
                    if ((dr["Usage"].ToString().Contains("DELTA12", StringComparison.InvariantCultureIgnoreCase)
                        || dr["Usage"].ToString().Contains("DELTA 12", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        HandleDelta12(dr, isInputs, hasModelVariable, hasABlink, hasBlink);
                    }
                    else if (index != -1)
                    {
                        MapDataRowFromExisting(dr, dtExisting, index);
                    }
                    // Model Variable is read again after the mapping, so a row that got a variable
                    // from the existing sheet or a BLINK substitute is not logged. A Rules value
                    // of NOTHING, compared without regard to case, also keeps the row out. Without
                    // a writer, numMissing is not increased.
                    if (dr["Model Variable"].ToString().Length == 0 && string.Compare(dr["Rules"].ToString(), "NOTHING", true, CultureInfo.InvariantCulture) != 0
                        && missingDataFileSW != null)
                    {
                        numMissing++;
                        // myRowIndex starts at 1 for the first data row, so adding 1 gives the
                        // sheet line with the header in line 1. The first row is logged as "Line
                        // 2". Every row advances myRowIndex, so the logged line numbers follow
                        // the sheet rows.
                        missingDataFileSW.WriteLine("Line {0}", myRowIndex + 1);
                    }
                }
                else
                {
                    // With no keys to match against, the only change is the DELTA rule for rows
                    // that have no model variable.
                    ApplyNotUsedRules(dr, isInputs, hasModelVariable);
                }
                // Array.Clone is shallow, so the new row holds the same CellData objects as the
                // changed source row.
                DataRow drNew = dtTemp.NewRow();
                drNew.ItemArray = dr.ItemArray.Clone() as object[];
                dtTemp.Rows.Add(drNew);
                myRowIndex++;
            }

            // Clone() copied the schema only, so removing the column here leaves dtTabInfo's own
            // column in place.
            dtTemp.Columns.Remove("Legacy Description");
            return dtTemp;
        }

        /// <summary>
        /// Pairs rows with modelVariables by position and changes dtTabInfo's "Model Variable"
        /// cells in place before copying each row. A null list throws ArgumentNullException, and a
        /// count that differs from the row count throws a plain Exception before any row is
        /// changed.
        /// </summary>
        public static DataTable BuildDatatable(DataTable dtTabInfo, List<string> modelVariables)
        {
            if (dtTabInfo == null)
                throw new ArgumentNullException("dtTabInfo");
            if (modelVariables == null)
                throw new ArgumentNullException("modelVariables");
            DataTable dtTemp = dtTabInfo.Clone();
            if (dtTabInfo.Rows.Count != modelVariables.Count) throw new Exception("# of model variables doesn't equal # of length of tab data");
            int n = 0;
            foreach (DataRow dr in dtTabInfo.Rows)
            {
                dr["Model Variable"] = new CellData(modelVariables[n]);
                DataRow drNew = dtTemp.NewRow();
                drNew.ItemArray = dr.ItemArray.Clone() as object[];
                dtTemp.Rows.Add(drNew);
                n++;
            }
            return dtTemp;
        }

        /// <summary>
        /// Uppercases with the invariant culture and removes every run of whitespace or hyphens, so
        /// "Inlet Temp-2" becomes "INLETTEMP2". A null argument throws.
        /// </summary>
        public static string SimplifyDescriptions(string desc)
        {
            return Regex.Replace(desc.ToUpperInvariant(), @"[\s-]+", "");
        }

        /// <summary>
        /// Text passes through NetSimUtils.DelQuotes first. A result shorter than two characters is
        /// returned as it is, without trimming. If the first character is a digit, the text after
        /// the first hyphen is returned trimmed: "12 - Pump Speed" gives "Pump Speed" and "3-way
        /// valve - open" gives "way valve - open". A leading digit with no hyphen, or no leading
        /// digit, returns the trimmed text.
        /// </summary>
        public static string RemoveStartingNumber(string str)
        {
            str = NetSimUtils.DelQuotes(str);
            if (str.Length < 2) return str;
            if (int.TryParse(str.Substring(0, 1), out _))
            {
                int iIndex = str.IndexOf('-');
                if (iIndex == -1) return str.Trim();

                return str.Substring(iIndex + 1).Trim();
            }
            return str.Trim();
        }

        /// <summary>
        /// The style is moved only when both values are exactly CellData, not a subclass, so DBNull
        /// or plain values on either side leave the target unchanged. The target object is changed
        /// directly and the reference is never reassigned.
        /// </summary>
        private static void SetCellDataStyle(object cellDataOld, ref object cellDataNew)
        {
            if (cellDataNew.GetType() == typeof(CellData) && cellDataOld.GetType() == typeof(CellData))
                (cellDataNew as CellData).CellStyle = (cellDataOld as CellData).CellStyle;
        }

        /// <summary>
        /// Each of these predicates is an exact whole-string match that ignores case, so "BI_ATL"
        /// matches here but "BI_ATL_X" does not.
        /// </summary>
        private static bool IsBinType(string GAPBlockTypeString)
        {
            return
            GAPBlockTypeString.Equals("LN_BIN", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("BI", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("DI_DISCRETE INPUT", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("BI_ATL", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("BI_L", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("BIO_BI", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Matches the listed block types that GetBlockTypeInfo turns into "BOUT".
        /// </summary>
        private static bool IsBoutType(string GAPBlockTypeString)
        {
            return
            GAPBlockTypeString.Equals("BO_ATL", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("REL_L", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("BO", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("DO_DISCRETE OUTPUT", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("BIO_BO", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("LN_BOUT", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Matches the listed block types that GetBlockTypeInfo turns into "AI__".
        /// </summary>
        private static bool IsAinType(string GAPBlockTypeString)
        {
            return
            GAPBlockTypeString.Equals("AI", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_420_ATL", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_420_L", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_420", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_420_HD", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("VI_0_10", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("VI_0_5", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("LN_AI", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_COMBO", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Matches the listed block types that GetBlockTypeInfo turns into "AO__".
        /// </summary>
        private static bool IsAoutType(string GAPBlockTypeString)
        {
            return
            GAPBlockTypeString.Equals("AO", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AO_420_ATL", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AO_420_L", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AO_0_1", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AO_4_20", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("VO_0_10", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("VO_0_5", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("VO_16_BIT", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("LN_AO_420", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AO_COMBO", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Because matching is exact, "AI_SS_DERIV" is not caught here; it falls through to the
        /// derivative check.
        /// </summary>
        private static bool IsSsType(string GAPBlockTypeString)
        {
            return
            GAPBlockTypeString.Equals("AI_SS", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_MPU_ENG", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("TSS_ATL", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("SS_COMBO", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_MPU", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Matches the listed block types that GetBlockTypeInfo turns into "AI__SS_DERIV".
        /// </summary>
        private static bool IsSsDerivType(string GAPBlockTypeString)
        {
            return
            GAPBlockTypeString.Equals("AI_SS_DERIV", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_MPU_ENG_DERIV", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("TSS_ATL_DERIV", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_MPU_DERIV", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Matches the listed block types that GetBlockTypeInfo turns into "AI__TEMP".
        /// </summary>
        private static bool IsTempType(string GAPBlockTypeString)
        {
            return
            GAPBlockTypeString.Equals("AI_RTD", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_TC", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_RTD_ATL", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_RTD_L", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_RTD", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_RTD_HD", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("LN_RTD", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_TC_ATL", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_TC_L", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_TC", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_TC_HD", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("LN_TC", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The "_UNITS" variants form their own family, separate from the plain temperature types.
        /// </summary>
        private static bool IsTempUnitsType(string GAPBlockTypeString)
        {
            return
            GAPBlockTypeString.Equals("AI_RTD_ATL_UNITS", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_RTD_L_UNITS", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_RTD_UNITS", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_RTD_HD_UNITS", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("LN_RTD_UNITS", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_TC_ATL_UNITS", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_TC_L_UNITS", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_TC_UNITS", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("AI_TC_HD_UNITS", StringComparison.OrdinalIgnoreCase) ||
            GAPBlockTypeString.Equals("LN_TC_UNITS", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Turns a row's GAP Block Type into a family label so that rows whose block types differ
        /// but belong to one family get the same key. " ai_420 " becomes "AI_420", then "AI__". No
        /// string appears in more than one list, so the order of the checks does not change the
        /// result.
        /// </summary>
        public static string GetBlockTypeInfo(DataRow dr)
        {
            // Trim and invariant uppercase make the key independent of spacing and case before any
            // list is checked.
            string GAPBlockTypeString = dr["GAP Block Type"].ToString().Trim().ToUpper(CultureInfo.InvariantCulture);
            if (IsBinType(GAPBlockTypeString))
            {
                return "BIN";
            }

            if (IsBoutType(GAPBlockTypeString))
            {
                return "BOUT";
            }

            if (IsAinType(GAPBlockTypeString))
            {
                return "AI__";
            }

            if (IsAoutType(GAPBlockTypeString))
            {
                return "AO__";
            }
            if (IsSsType(GAPBlockTypeString))
            {
                return "AI__SS";
            }
            if (IsSsDerivType(GAPBlockTypeString))
            {
                return "AI__SS_DERIV";
            }
            if (IsTempType(GAPBlockTypeString))
            {
                return "AI__TEMP";
            }
            if (IsTempUnitsType(GAPBlockTypeString))
            {
                return "AI__TEMP_UNITS";
            }
            // A type that fits no family comes back trimmed and uppercased, so two rows match only
            // if their raw types agree after that step.
            return GAPBlockTypeString;
        }
    }
}
