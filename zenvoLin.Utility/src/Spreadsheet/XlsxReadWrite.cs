/*
 * Moves worksheet data between .xlsx files and DataTables of CellData through EPPlus. Reading goes
 * from the public ReadExcel overloads, which check arguments and wrap a single sheet into
 * one-element lists, to GetDataTableEPPlus. That method checks that the file exists, reads a
 * temporary copy if the file is locked, loads it into a package, and fills one table per sheet,
 * with columns taken from the header row or numbered and each cell stored as trimmed text plus
 * style. WriteExcelTab and UpdateGeneralSheet load the file, change cells and write back to the
 * same path, reporting failure through a false result and errorMessage where the readers throw.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Drawing;


namespace zenvoLin.Utility.Spreadsheet
{
    public static class XlsxReadWrite
    {
       
        #region Read/Write xlsx

        /// <summary>
        /// Reads a range of cells in a sheet
        /// </summary>
        /// <param name="fileName">File name used if an exception is thrown</param>
        /// <param name="sheetNames">Names of the sheets</param>
        /// <param name="dts">List of Datatables to hold the range</param>
        /// <param name="hasHeader">whether or not the range has a header</param>
        /// <param name="numColumns">Number of columns to read</param>
        static void GetDataTableEPPlus(string fileName,
                                                List<String> sheetNames,
                                                List<DataTable> dts,
                                                List<bool> hasHeader,
                                                int numColumns)
        {

            #region no args checks
            // The three lists are matched by index, so sheetNames[n], dts[n] and hasHeader[n]
            // describe the same sheet.
            if (sheetNames.Count != dts.Count)
            {
                throw new ArgumentOutOfRangeException("dts", "Datatable list a different size than the number of sheets");
            }

            if (sheetNames.Count != hasHeader.Count)
            {
                throw new ArgumentOutOfRangeException("hasHeader", "HasHeader list a different size than the number of sheets");
            }
            #endregion


            //configure to read stuff
            string errText = "";

            #region Check file exists

            // File.Exists is false for a null or empty path too, so those also end up in this
            // exception.
            if (!File.Exists(fileName))
            {
                errText = fileName + " doesn't exist.";
                throw new Exception(errText);
            }

            //see if the file is open. This test is done by trying to read the
            //file locking the file. If it gets locked, hopefully it means someone has it open.
            bool delCopy = false;
            // Stays false unless the lock test or the fallback copy succeeds; the check after the
            // try/catch turns that into an exception carrying errText.
            bool continueRead = false;
            string copyName = string.Empty;

            try
            {

                FileInfo fi = new FileInfo(fileName);
                // Built from the full path, the ticks since midnight and the extension again, e.g.
                // "C:\d\a.xlsx" at 123456 ticks gives "C:\d\a.xlsx123456.xlsx", so the copy sits
                // beside the original.
                copyName = fi.FullName + DateTime.Now.TimeOfDay.Ticks.ToString() + fi.Extension;
                // An IOException here sends the code to the copy branch; other exception types,
                // such as UnauthorizedAccessException, are not caught and leave the method.
                using (FileStream fs = fi?.Open(
                        FileMode.Open,
                        FileAccess.Read,
                        FileShare.ReadWrite))
                {
                    continueRead = true;
                }
            }
            catch (IOException)
            {
                //copy file and try to open it
                try
                {
                    // Copying overwrites any file already at copyName; from here on fileName is
                    // the copy, so later error messages name the copy rather than the original.
                    File.Copy(fileName, copyName, true);
                    delCopy = true;
                    continueRead = true;
                    fileName = copyName;
                }
                catch(Exception ex)
                {
                    errText = "Couldn't create a copy of " + fileName + ". " + ex.Message; 
                }
            }

            if (!continueRead)
            {
                throw new Exception(errText);
            } 

            #endregion
            
            #region get data
            // The package is loaded from a stream opened with FileShare.ReadWrite, so a file
            // another process has open for writing can still be read.
            using (ExcelPackage pck = new ExcelPackage())
            {
                ExcelWorksheet ws = null;
                try
                {

                    using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        pck.Load(fs);
                    }

                    //If there are no sheet names, open the first sheet. 
                    for (int sn = 0; sn < sheetNames.Count; sn++)
                    {
                        if (!string.IsNullOrEmpty(sheetNames[sn]))
                        {
                            ws = XlsxUtils.GetExcelWorkSheet(pck, sheetNames[sn]);
                        }
                        else
                        {
                            ws = XlsxUtils.GetExcelWorkSheet(pck, "");
                        }

                        // Clear removes rows but keeps columns, and the columns below are
                        // appended, so a table that already holds a column with the same name
                        // makes Columns.Add throw.
                        dts[sn].Clear();

                        // The table is cleared before this check, so on failure it is left empty,
                        // tables for earlier sheets keep what was read, and later tables stay
                        // untouched.
                        if (ws == null)
                        {
                            //if there are names, but the first error skips everything
                            if (!string.IsNullOrEmpty(sheetNames[sn]))
                            {
                                errText = "Couldn't open the " + sheetNames[sn] + " tab of " + fileName + ".";
                            }
                            else
                            {
                                errText = "Couldn't open the first tab of " + fileName + ".";
                            }

                            throw new Exception(errText);
                        }

                        //an empty sheet has no dimension and gives an empty table
                        if (ws.Dimension == null)
                        {
                            // Leaves the table with no rows and no new columns.
                            continue;
                        }

                        //don't let the user ask for more columns than are present
                        int numColumnsUsed = Math.Min(numColumns, ws.Dimension.End.Column);

                        //columns
                        if (hasHeader[sn])
                        {
                            // Header mode reads sheet row 1 and names a column after its trimmed
                            // text, or after its 1-based number when the cell is blank, e.g. an
                            // empty third header becomes "3".
                            for (var j = 1; j <= numColumnsUsed; j++)
                            {
                                string sheetCell = ws.Cells[1, j, 1, j].Text;
                                if (string.IsNullOrEmpty(sheetCell))
                                {
                                    dts[sn].Columns.Add(String.Format("{0}", j).Trim(), typeof(CellData));
                                }
                                else
                                {
                                    dts[sn].Columns.Add(sheetCell.Trim(), typeof(CellData));
                                }
                            }
                        }
                        else
                        {
                            // Without a header the names are 0-based, so the same third column is
                            // called "2".
                            for (var j = 0; j < numColumnsUsed; j++)
                            {
                                dts[sn].Columns.Add(String.Format("{0}", j).Trim(), typeof(CellData));
                            }
                        }

                        //rows
                        for (int i = hasHeader[sn] ? 2 : 1; i <= ws.Dimension.End.Row; i++)
                        {
                            // Rows run from the first data row to the sheet's last used row and
                            // are cut off at numColumnsUsed columns; with the default of 200 and a
                            // sheet ending in column 23, only 23 are read.
                            ExcelRange row = ws.Cells[i, 1, i, numColumnsUsed];

                            // A row is added even when every cell in the sheet row is empty.
                            DataRow dataRow = dts[sn].Rows.Add();
                            int column = 0;
                            foreach (ExcelRangeBase cell in row)
                            {

                                // Counts the cells visited and is used only in the error message.
                                column++;

                                try
                                {
                                    CellData c = new CellData(cell.Text.Trim(), cell.Style);
                                    // Sheet columns are 1-based and table positions 0-based, so
                                    // sheet column 3 is stored at index 2.
                                    dataRow[cell.Start.Column - 1] = c; //can't assign by column name.
                                }
                                catch (Exception)
                                {
                                    throw new Exception(
                                        string.Format("Failed to read column {0}", column) +
                                        string.Format(" of row {0} of sheet {1} of {2}", i, sheetNames[sn], fileName));
                                }

                            }

                        }

                    }

                    return;


                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // Runs on success and on failure, so the temporary copy is deleted either way.
                    if (delCopy)
                        File.Delete(copyName);

                    ws?.Dispose();

                }

            }
            #endregion

           

        }

        /// <summary>
        /// Reads a range of cells in a sheet
        /// </summary>
        /// <param name="fileName">File path and name</param>
        /// <param name="sheetNames">Names of the sheets</param>
        /// <param name="dts">List of datatables to contain the data</param>
        /// <param name="hasHeaders">List of flags whether or not there is a header</param>
        /// <param name="numColumns">Number of columns to be read</param>
        public static void ReadExcel(string fileName,
                                                List<String> sheetNames,
                                                List<DataTable> dts,
                                                List<bool> hasHeaders,
                                                int numColumns = 200)
        {
            try
            {
                // fileName is not checked here; a null path fails the existence test in
                // GetDataTableEPPlus.
                if (dts == null) { throw new ArgumentNullException("dts"); }
                if (sheetNames == null) { throw new ArgumentNullException("sheetNames"); }
                if (hasHeaders == null) { throw new ArgumentNullException("hasHeaders"); }

                // numColumns is an upper bound that the reader lowers to the last used column of
                // each sheet.
                GetDataTableEPPlus(fileName, sheetNames, dts, hasHeaders, numColumns);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the cells in a sheet 
        /// </summary>
        /// <param name="fileName">File path and name</param>
        /// <param name="sheetName">Name of the sheet</param>
        /// <param name="hasHeader">flag whether or not there is a header</param>
        /// <param name="dt">Datatable Object to contain the data</param>
        /// <param name="numColumns">Number of columns to read</param>
        public static void ReadExcel(string fileName, string sheetName, bool hasHeader, DataTable dt, int numColumns = 200)
        {
            try
            {
                if (dt == null) { throw new ArgumentNullException("dt"); }
                if (sheetName == null) { throw new ArgumentNullException("sheetName"); }

                // Wraps the single sheet in one-element lists so the list-based overload does the
                // work; an empty sheetName is passed through as it is.
                var sheetNames = new List<string>();
                var dts = new List<DataTable>();
                var hasHeaders = new List<bool>();

                sheetNames.Add(sheetName);
                dts.Add(dt);
                hasHeaders.Add(hasHeader);


                ReadExcel(fileName, sheetNames, dts, hasHeaders, numColumns);
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// On success errorMessage keeps whatever the caller passed in, since it is only assigned
        /// on the failure paths.
        /// </summary>
        public static ExcelWorksheet GetExcelWorksheet(string spreadsheetFileWithPath,
                                                       string sheetName,
                                                       ref string errorMessage)
        {
            // The package stays open on success so the worksheet handed back remains usable;
            // it is disposed when no worksheet is returned.
            ExcelPackage pck = new ExcelPackage();
            {
                ExcelWorksheet ws = null;
                try
                {


                    using (FileStream fs = new FileStream(spreadsheetFileWithPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        pck.Load(fs);
                    }


                    // A missing sheet gives null and a message naming the tab, while any exception
                    // during load or lookup gives null and a message with the exception text.
                    ws = XlsxUtils.GetExcelWorkSheet(pck, sheetName);

                    if (ws == null)
                    {
                        errorMessage = "Couldn't open the " + sheetName + " tab of " + spreadsheetFileWithPath + ".";
                        pck.Dispose();
                        return null;
                    }
                 }
                catch (Exception e)
                {
                    errorMessage = "Couldn't write the interface file location in the General tab of " + spreadsheetFileWithPath + ". " + e.Message;
                    pck.Dispose();
                    return null;
                }

                return ws;
            }
        }

        /// <summary>
        /// An empty or null name picks the first worksheet through LINQ First, which throws
        /// InvalidOperationException when the workbook has no sheets; other names use the
        /// Worksheets indexer.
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
            catch (Exception)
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
        /// Writes the table into an existing sheet of an existing file and saves over that file,
        /// returning true with an empty errorMessage or false with the exception text, since every
        /// step inside the try is caught.
        /// </summary>
        public static bool WriteExcelTab(string spreadsheetFileWithPath, string sheetName, DataTable dataTable, bool hasHeader, out string errorMessage, bool clearSheet = false)
        {
            //write the xlsx file. 
            using (ExcelPackage pck = new ExcelPackage())
            {
                ExcelWorksheet ws = null;
                try
                {
                    using (FileStream fs = new FileStream(spreadsheetFileWithPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        pck.Load(fs);
                    }

                    // Uses this class's own lookup, unlike the other methods, which go through
                    // XlsxUtils.GetExcelWorkSheet.
                    ws = GetExcelWorkSheet(pck, sheetName);

                    if (ws == null)
                    {
                        errorMessage = "Couldn't open the " + sheetName + " tab of " + spreadsheetFileWithPath + ".";
                        return false;
                    }

                    // Without clearSheet, sheet cells that the table does not overwrite keep their
                    // old content and style.
                    if (clearSheet)
                    {
                        if (hasHeader)
                        {
                            // Skips only the first row of the used range and clears each cell of
                            // the remaining rows within the used columns, so a header in that row
                            // survives.
                            bool first = true;
                            ExcelCellAddress start = ws.Dimension.Start;
                            ExcelCellAddress end = ws.Dimension.End;
                            for (int row = start.Row; row <= end.Row; row++)
                            {
                                if (first)
                                {
                                    first = false;
                                }
                                else
                                {
                                    for (int col = start.Column; col <= end.Column; col++)
                                    {
                                        ws.Cells[row, col].Clear();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With no header every cell is cleared, values and formatting alike.
                            ws.Cells.Clear();    
                        }
                    }
                    
                    //for each row

                    int row_offset = hasHeader ? 2 : 1;
                    // Table row i goes to sheet row i + row_offset, so with a header row 0 lands
                    // on sheet row 2, and column j goes to sheet column j + 1.
                    for (int i=0; i < dataTable.Rows.Count; i++)
                    {
                        int lenToCopy = dataTable.Rows[i].ItemArray.GetLength(0);
                        
                        if (lenToCopy > 0)
                        {
                            for (int j=0; j < lenToCopy; j++)
                            {
                                // Items that are not CellData, such as DBNull for unset fields,
                                // are skipped, and the existing sheet cell is left as it is.
                                Spreadsheet.CellData c = dataTable.Rows[i].ItemArray[j] as Spreadsheet.CellData;
                                if (c!=null)
                                {
                                    // Values are always written as strings, so numbers read from a
                                    // sheet come back as text.
                                    ws.Cells[i + row_offset, j + 1].Value = c.CellValue;
                                    if(c.CellStyle != null)
                                    {
                                        // Rgb holds a hex colour string; "#" is prefixed so
                                        // ColorTranslator.FromHtml can parse it, and the fill
                                        // pattern is copied only when a colour is present.
                                        if (!string.IsNullOrEmpty(c.CellStyle.Fill.BackgroundColor.Rgb))
                                        {
                                            System.Drawing.Color BkColor = System.Drawing.ColorTranslator.FromHtml("#" + c.CellStyle.Fill.BackgroundColor.Rgb);
                                            ws.Cells[i + row_offset, j + 1].Style.Fill.PatternType = c.CellStyle.Fill.PatternType;
                                            ws.Cells[i + row_offset, j + 1].Style.Fill.BackgroundColor.SetColor(BkColor);
                                        }

                                        // Only the font name and size are passed through the new
                                        // System.Drawing.Font; the font colour is copied
                                        // separately below.
                                        ws.Cells[i + row_offset, j + 1].Style.Font.SetFromFont(new System.Drawing.Font(c.CellStyle.Font.Name, c.CellStyle.Font.Size));
                                        if (!string.IsNullOrEmpty(c.CellStyle.Font.Color.Rgb))
                                        {
                                            System.Drawing.Color FontColor = System.Drawing.ColorTranslator.FromHtml("#" + c.CellStyle.Font.Color.Rgb);
                                            ws.Cells[i + row_offset, j + 1].Style.Font.Color.SetColor(FontColor);
                                        }


                                        // Border, number format, rotation, vertical alignment and
                                        // wrapping are assigned straight from the stored style.
                                        ws.Cells[i + row_offset, j + 1].Style.Border = c.CellStyle.Border;
                                        ws.Cells[i + row_offset, j + 1].Style.Numberformat = c.CellStyle.Numberformat;
                                        ws.Cells[i + row_offset, j + 1].Style.TextRotation = c.CellStyle.TextRotation;
                                        ws.Cells[i + row_offset, j + 1].Style.VerticalAlignment = c.CellStyle.VerticalAlignment;
                                        ws.Cells[i + row_offset, j + 1].Style.WrapText = c.CellStyle.WrapText;
                                    }

                                }
                                

                            }
                            

                        }


                    }


                    // SaveAs writes over the file that was loaded, so the whole workbook,
                    // including sheets that were not touched, is rewritten.
                    FileInfo excelFile = new FileInfo(spreadsheetFileWithPath);
                    pck.SaveAs(excelFile);

                }
                catch (Exception e)
                {
                    errorMessage = "WriteExcelTab error: " + e.Message;
                    return false;
                }

             }

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Only a null spreadsheet path throws; every other problem returns false with errorMessage
        /// set.
        /// </summary>
        public static bool UpdateGeneralSheet(string spreadsheetFileWithPath, string interfaceFileWithRelativePath, out string errorMessage)
        {

            if (spreadsheetFileWithPath == null) { throw new ArgumentNullException("spreadsheetFileWithPath"); }


            string sheetName = "General";
           
            // The check trims the path and ignores case, so "Book.XLSX " passes.
            if(!spreadsheetFileWithPath.Trim().EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
            {
                errorMessage = "File name is " + spreadsheetFileWithPath + ". Only .xlsx files supported";
                return false;
            }
    
            using (ExcelPackage pck = new ExcelPackage())
            {
                ExcelWorksheet ws = null;
                try
                {

                    using (FileStream fs = new FileStream(spreadsheetFileWithPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        pck.Load(fs);
                    }

                    ws = XlsxUtils.GetExcelWorkSheet(pck, sheetName);

                    if (ws == null)
                    {
                        errorMessage = "Couldn't open the " + sheetName + " tab of " + spreadsheetFileWithPath + ".";
                        return false;
                    }

                    // Row 8, column 3 is cell C8 of the "General" sheet.
                    ws.Cells[8, 3].Value = interfaceFileWithRelativePath;
                    // The package is turned into bytes and written over the original path,
                    // replacing the file completely.
                    byte[] allData = pck.GetAsByteArray();
                   File.WriteAllBytes(spreadsheetFileWithPath, allData);


                }
                catch (Exception e)
                {
                    errorMessage = "Couldn't write the interface file location in the General tab of " + spreadsheetFileWithPath + ". " + e.Message;
                    return false;
                }
           }



            // Set to empty only on success, so callers can test it together with the return value.
            errorMessage = string.Empty;
            return true;


        }

        #endregion
    }

}
