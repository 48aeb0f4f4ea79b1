using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using zenvoLin.Utility;

namespace zenvoLin.Utility.Spreadsheet
{
    /// <summary>
    /// this class generates GAP spreadsheet (input and output) from either a preexisting specreadsheet of .gap binary file
    /// </summary>
    public static class SpreadsheetUtility
    {
        #region Static Methods

        /// <summary>
        /// Builds a new spreadsheet from the .tab files, carrying over matching rows from an existing spreadsheet.
        /// </summary>
        /// <param name="gapFile">The .gap file to use</param>
        /// <param name="tabLocation">Where the .tab files are located.</param>
        /// <param name="existingSpreadsheet">Location of an existing spreadsheet, or blank to use .gap file.</param>
        /// <param name="newSpreadsheetFileWithPath">Where to save your new spreadsheet.</param>
        /// <param name="useDescription">Boolean value that denotes whether to match on description. Defaults to true for backwards compatibility.</param>
        /// <param name="useUnits">Same, but for units/usage.</param>
        /// <param name="useGroup">Same, but for group assignment.</param>
        /// <param name="useUsage">Same but for usage.</param>
        /// <param name="useChannelNumber">Same, but for channel number.</param>
        /// <param name="mustMatchDescription">If 'TRUE', the blocks must match in description.</param>
        /// <param name="mustMatchBlockName">If 'TRUE', the variables must match in block name.</param>
        /// <param name="mustMatchCategory">If 'TRUE', the variables must match in block category.</param>
        /// <param name="mustMatchGroup">If 'TRUE', the variables must match in group assignment.</param>
        /// <param name="mustMatchUnits">If 'TRUE', the variables must match in number of units.</param>
        /// <param name="mustMatchUsage">If 'TRUE', the variables must match in blueprint usage.</param>
        /// <param name="copyFormatting">Whether to copy conditional formatting from the old file.</param>
        public static bool RunSpreadsheetUtility(string gapFile, string tabLocation, string existingSpreadsheet, string newSpreadsheetFileWithPath, bool useDescription, bool useUnits, bool useGroup, bool useUsage, bool useChannelNumber, bool mustMatchDescription, bool mustMatchBlockName, bool mustMatchCategory, bool mustMatchGroup, bool mustMatchUnits, bool mustMatchUsage, bool copyFormatting, ref uint numMissing,  out string errorMessage)
        {
            // gapFile is not checked here because it may be null or empty, which means no model
            // file is used.
            if ((existingSpreadsheet == null) || (newSpreadsheetFileWithPath == null) || (tabLocation == null))
            {
                errorMessage = "Programmer's error. Parameters to RunSpreadsheetUtility must not be null";
                return false;
            }

            UseStruct useStruct = new()
            {
                UseDescription = useDescription,
                UseUnits = useUnits,
                UseGroup = useGroup,
                UseUsage = useUsage,
                UseChannelNumber = useChannelNumber,
            };
            MustMatchStruct mustMatchStruct = new()
            {
                MustMatchDescription = mustMatchDescription,
                MustMatchBlockName = mustMatchBlockName,
                MustMatchCategory = mustMatchCategory,
                MustMatchGroup = mustMatchGroup,
                MustMatchUnits = mustMatchUnits,
                MustMatchUsage = mustMatchUsage,
            };

            Cursor.Current = Cursors.WaitCursor;

            StreamWriter missingDataFileStreamWriter = null;
            bool hasBlink = false;
            bool hasA_Blink = false;
            Collection<GapBlock> gapBlocks = new();

            // The model file is optional. An empty name skips loading, leaving gapBlocks empty. A
            // name that fails to load aborts before the output file is touched.
            if ((!string.IsNullOrEmpty(gapFile)) && (!SpreadsheetTools.GetDataTableFromGAP(gapFile, gapBlocks, false, out errorMessage)))
            {
                // If we ask to use a GAP file, we should succeed in loading it.
                return false;
            }
            try
            {
                FileInfo fileInfo = new(newSpreadsheetFileWithPath);
                string outputFolderPath = fileInfo.Directory.FullName;          // We'll write the missingData.txt file here

                // The data from the existing spreadsheet is going to prepopulate the new spreadsheet
                // in the format of a .tab file.
                using DataTable existingDataTableInput = new();
                // This list contains keys in the order in which they were loaded, so it can lookup index
                // positions in the data table.
                List<string> existingKeysInput = new();

                using DataTable existingDataTableOutput = new();
                List<string> existingKeysOutput = new();

                StringBuilder interfaceFile = new();

                // Without an existing spreadsheet, the key lists stay empty. No missing-data file
                // is created, and the writer passed on below stays null.
                if ((existingSpreadsheet != null) && (existingSpreadsheet.Length > 0))
                {
                    if (!GetExistingData(existingSpreadsheet, existingDataTableInput, existingKeysInput, existingDataTableOutput, existingKeysOutput, interfaceFile, mustMatchStruct, ref hasBlink, ref hasA_Blink, out errorMessage))
                    {
                        return false;
                    }
                }

                // Create a copy of the starter file. We'll add sheets to this.
                // The program's folder; the main module is the runtime itself under Mono.
                string starterFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IO_Starter.xlsx");
                // The output always starts from the starter workbook next to the executable,
                // overwriting any file at the target path. The sheets below are then added to that
                // copy.
                File.Copy(starterFile, newSpreadsheetFileWithPath, true);

                // Create the "Sheet data" table that is used to hold data in a format that matches the tab
                // delimited format that was used to write this code first.
                using DataTable sheetDataTable = new("Sheet Data");
                XlsxConfig.SetupGapSheetDataTable(sheetDataTable);

                string missingDataFile = outputFolderPath + "\\missingData.txt";

                // The General sheet is updated only when an interface file name was recovered from
                // an existing spreadsheet.
                if (interfaceFile.ToString().Length > 0)
                {
                    if (!XlsxReadWrite.UpdateGeneralSheet(
                        newSpreadsheetFileWithPath,
                        interfaceFile.ToString(),
                        out errorMessage))
                    {
                        return false;
                    }
                }

                // Create a missing data file, but only when there's a missing block to write.
                if (existingKeysInput.Count > 0 || existingKeysOutput.Count > 0)
                {
                    try
                    {
                        missingDataFileStreamWriter = new StreamWriter(missingDataFile);
                        missingDataFileStreamWriter.WriteLine(
                            "Spreadsheet lines that are missing model variables ");
                        missingDataFileStreamWriter
                            .WriteLine("------------------------------------------");
                    }
                    catch (Exception ep)
                    {
                        errorMessage = ep.Message;
                    }
                }

                // The input and output tab files are expected under these fixed names in
                // tabLocation.
                using (StreamReader sr = new(tabLocation + "\\tmp_itab.txt"))
                {
                    if (!SpreadsheetTools.GetTabData(sr, gapBlocks, useStruct, sheetDataTable, out errorMessage))
                    {
                        return false;
                    }
                }

                // This function copies the formatting from the old spreadsheet into the new one.
                string sheetName;
                sheetName = "Gap Inputs";

                if (!XlsxUtils.CreateExcelSheetFromTabs(
                    newSpreadsheetFileWithPath,
                    sheetName,
                    sheetDataTable,
                    existingDataTableInput,
                    existingKeysInput,
                    true,
                    mustMatchStruct,
                    copyFormatting,
                    hasBlink,
                    hasA_Blink,
                    ref numMissing,
                    missingDataFileStreamWriter,
                    out errorMessage))
                {
                    return false;
                }

                // The same table is reused for the output sheet. It is cleared so that input rows
                // are not written into "Gap Outputs".
                sheetDataTable.Clear();

                using (StreamReader sr = new(tabLocation + "\\tmp_otab.txt"))
                {
                    if (!SpreadsheetTools.GetTabData(sr, gapBlocks, useStruct, sheetDataTable, out errorMessage))
                    {
                        return false;
                    }
                }

                // This function copies the formatting from the old spreadsheet into the new one.
                sheetName = "Gap Outputs";

                if (!XlsxUtils.CreateExcelSheetFromTabs(
                    newSpreadsheetFileWithPath,
                    sheetName,
                    sheetDataTable,
                    existingDataTableOutput,
                    existingKeysOutput,
                    false,
                    mustMatchStruct,
                    copyFormatting,
                    hasBlink,
                    hasA_Blink,
                    ref numMissing,
                    missingDataFileStreamWriter,
                    out errorMessage))
                {
                    return false;
                }
            }
            catch (Exception ep)
            {
                errorMessage = "Couldn't create " + newSpreadsheetFileWithPath + ". " + ep.Message;
                return false;
            }
            finally
            {
                // The writer is flushed and closed on every exit path, including early returns, so
                // the rows logged so far are kept. The wait cursor is always restored here as
                // well.
                if (missingDataFileStreamWriter != null)
                {
                    missingDataFileStreamWriter.Flush();
                    missingDataFileStreamWriter.Close();
                }
                Cursor.Current = Cursors.Default;
            }

            return true;
        }

        private static bool GetExistingData(string fileName, DataTable dtIn, List<string> existingKeysIn, DataTable dtOut, List<string> existingKeysOut, StringBuilder interfaceFile, MustMatchStruct mustMatchStruct, ref bool hasBlink, ref bool hasA_Blink, out string errorMessage)
        {
            // This function opens the old .xlsx file and pulls its sheets out, loading them into DataTables.
            // It also stripes the key index (names or whatever) so they can be looked up later.
            if (!fileName.Trim().EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase) && !fileName.Trim().EndsWith(".xlsm", StringComparison.OrdinalIgnoreCase))
            {
                errorMessage = "File name is " + fileName + ". Only .xlsx and .xlsm are supported";
                return false;
            }

            if (!GetInterfaceFile(fileName, interfaceFile, out bool isGapInputsStyle))
            {
                errorMessage = "Cannot find the interface file name in the" + String.Format(" General Tab for {0}.", interfaceFile);
                return false;
            }

            List<string> existingSheetNames = new();
            List<DataTable> existingDataTables = new();
            List<bool> isInputSheet = new() { };

            // In the "Gap Inputs" style, both sheets are read with the input flag set to true. In
            // the older style, both are read with false. The flag follows the layout, not the
            // sheet's direction.
            if (isGapInputsStyle)
            {
                existingSheetNames.Add("Gap Inputs");
                existingDataTables.Add(dtIn);
                isInputSheet.Add(true);
                existingSheetNames.Add("Gap Outputs");
                existingDataTables.Add(dtOut);
                isInputSheet.Add(true);
                try
                {
                    XlsxReadWrite.ReadExcel(fileName, existingSheetNames, existingDataTables, isInputSheet, 200);
                }
                catch (Exception ep)
                {
                    errorMessage = ep.Message;
                    return false;
                }
                if (!GetExistingKeys("Gap Inputs", dtIn, existingKeysIn, mustMatchStruct, ref hasBlink, ref hasA_Blink, out errorMessage))
                {
                    return false;
                }

                return GetExistingKeys("Gap Outputs", dtOut, existingKeysOut, mustMatchStruct, ref hasBlink, ref hasA_Blink, out errorMessage);
            }
            else
            {
                existingSheetNames.Add("AIINN");
                existingDataTables.Add(dtIn);
                isInputSheet.Add(false);
                existingSheetNames.Add("AIOUT");
                existingDataTables.Add(dtOut);
                isInputSheet.Add(false);
                try
                {
                    XlsxReadWrite.ReadExcel(fileName, existingSheetNames, existingDataTables, isInputSheet, 200);
                }
                catch (Exception ep)
                {
                    errorMessage = ep.Message;
                    return false;
                }
                if (!GetExistingKeys("AIINN", dtIn, existingKeysIn, mustMatchStruct, ref hasBlink, ref hasA_Blink, out errorMessage))
                {
                    return false;
                }

                return GetExistingKeys("AIOUT", dtOut, existingKeysOut, mustMatchStruct, ref hasBlink, ref hasA_Blink, out errorMessage);
            }
        }

        private static bool GetInterfaceFile(string fileName, StringBuilder interfaceFile, out bool isGapInputsStyle)
        {
            using (DataTable dt = new())
            {
                List<string> sheetNames = new() { "General" };
                List<DataTable> dataTables = new() { dt };
                List<bool> isInputSheet = new() { false };
                isGapInputsStyle = false;

                try
                {
                    XlsxReadWrite.ReadExcel(fileName, sheetNames, dataTables, isInputSheet, 200);
                    // The sheet name and cell position tell the two layouts apart. The cell at row
                    // 8, column 3 of "General" marks the newer layout, and the cell at row 5,
                    // column 3 of "General Data" marks the older AIINN/AIOUT layout. Any
                    // exception, such as a missing sheet or too few rows, falls through to the
                    // next attempt.
                    interfaceFile.Append(dt.Rows[7][2].ToString());
                    isGapInputsStyle = true;
                    return true;
                }
                catch { }
                // A failed first attempt can still have appended text to interfaceFile before it
                // threw. The text is appended only after the read and the index both succeed, so a
                // partial value is not left behind.
                try
                {
                    sheetNames.Clear();
                    sheetNames.Add("General Data");
                    XlsxReadWrite.ReadExcel(fileName, sheetNames, dataTables, isInputSheet, 200);
                    interfaceFile.Append(dt.Rows[4][2].ToString());
                    return true;
                }
                catch { }

                // When neither layout is found, interfaceFile stays as it was. The caller then
                // formats that value into its error text.
                return false;
            }
        }

        private static void AssignColumnIndex(DataTable dt)
        {
            // assign names to columns and skip those will empty(column) or ITEM column
            int index = 0;
            // The placeholders are read from row 0, so RemoveHeaderRows must first drop every row
            // above the <CONT_ID> row. The index advances for every cell, including unrecognised
            // ones, so columns stay aligned with their positions.
            foreach (object item in dt.Rows[0].ItemArray)
            {
                switch (item.ToString())
                {
                    case "<CONT_ID>":
                        dt.Columns[index].ColumnName = "Usage";
                        break;

                    case "<POINT_TYPE>":
                        dt.Columns[index].ColumnName = "GAP Block Type";
                        break;

                    case "<PROCESS_VAR>":
                        dt.Columns[index].ColumnName = "Model Variable";
                        break;

                    case "<CONTROL_VAR>":
                        dt.Columns[index].ColumnName = "WX";
                        break;

                    case "<BITS>":
                        dt.Columns[index].ColumnName = "SPARE_1";
                        break;

                    case "<CONTROL_BLOCK>":
                        dt.Columns[index].ColumnName = "GAP Block Name";
                        break;

                    case "<LOCATION>":
                        dt.Columns[index].ColumnName = "Data Type";
                        break;

                    case "<CONV_TYPE>":
                        dt.Columns[index].ColumnName = "Rules";
                        break;

                    case "<DESC>":
                        dt.Columns[index].ColumnName = "Description";
                        break;

                    case "<COMMENT>":
                        dt.Columns[index].ColumnName = "Comment";
                        break;

                    case "<K0>":
                        dt.Columns[index].ColumnName = "K0";
                        break;

                    case "<K1>":
                        dt.Columns[index].ColumnName = "K1";
                        break;

                    case "<K2>":
                        dt.Columns[index].ColumnName = "K2";
                        break;

                    case "<A4>":
                        dt.Columns[index].ColumnName = "A4";
                        break;

                    case "<A20>":
                        dt.Columns[index].ColumnName = "A20";
                        break;

                    case "<C0>":
                        // Each entry maps a placeholder from the header row to the column name the
                        // rest of this class reads, such as "Rules", "Description", "GAP Block
                        // Name" and "Usage". A sheet without those placeholders keeps its default
                        // column names and lookups by name later fail.
                        dt.Columns[index].ColumnName = "C0";
                        break;

                    case "<C1>":
                        dt.Columns[index].ColumnName = "C1";
                        break;

                    case "<C2>":
                        dt.Columns[index].ColumnName = "C2";
                        break;

                    // Both conversion placeholders map to the same name. If both appear, only the
                    // first is renamed, because a DataTable rejects duplicate column names.
                    case "<CONV_BEFORE_SW>":
                    case "<CONV_AFTER_SW>":
                        if (!dt.Columns.Contains("Extra Rules"))
                        {
                            dt.Columns[index].ColumnName = "Extra Rules";
                        }
                        break;
                }

                index++;
            }
        }

        private static void ReplaceLegacyRules(DataRow dr)
        {
            // change MAX_K to CEILING K and other name changes
            if (dr["Rules"].ToString().Contains("MAX_K"))
            {
                (dr["Rules"] as CellData).CellValue = dr["Rules"].ToString().Replace("MAX_K", "CEILING_K");
            }

            if (dr["Rules"].ToString().Contains("MAX_A"))
            {
                (dr["Rules"] as CellData).CellValue = dr["Rules"].ToString().Replace("MAX_A", "CEILING_A");
            }

            if (dr["Rules"].ToString().Contains("MIN_K"))
            {
                (dr["Rules"] as CellData).CellValue = dr["Rules"].ToString().Replace("MIN_K", "FLOOR_K");
            }

            if (dr["Rules"].ToString().Contains("MIN_A"))
            {
                (dr["Rules"] as CellData).CellValue = dr["Rules"].ToString().Replace("MIN_A", "FLOOR_A");
            }
        }

        private static bool RemoveHeaderRows(DataTable dt, out string errorMessage)
        {
            // Removes the header rows above the row whose first column holds <CONT_ID>.
            while (dt.Rows[0][0].ToString() != "<CONT_ID>") // Terminate once found the correct variable names
            {
                dt.Rows.Remove(dt.Rows[0]);
                if (dt.Rows.Count < 1)
                {
                    errorMessage = "<CONT_ID> name did not show up in the first column in this tab.";
                    return false;
                }
            }

            AssignColumnIndex(dt);
            // The placeholder row is dropped only after AssignColumnIndex has read it. Reversing
            // these two steps would name the columns from a data row.
            dt.Rows.Remove(dt.Rows[0]);

            // Removes this row if the block number is blank or there is a value "CONTROL START" in the first box
            if ((dt.Rows[0][1].ToString().Length == 0) || (dt.Rows[0][0].ToString() == "CONTROL START"))
            {
                dt.Rows.Remove(dt.Rows[0]);
            }

            errorMessage = string.Empty;
            return true;
        }

        private static bool BuildKey(DataRow dr, MustMatchStruct mustMatchStruct, StringBuilder sbKey)
        {
            // Keys are built by concatenating the selected fields with no separator. For example,
            // with category and block name selected, "AB.C" and "A.BC" both contribute "ABC".
            // Distinct rows can therefore share a key.
            if (mustMatchStruct.MustMatchDescription)
            {
                sbKey.Append(XlsxUtils.RemoveStartingNumber(dr["Description"].ToString().Trim()));
            }
            else
            {
                // otherwise we just want the block type
                sbKey.Append(XlsxUtils.GetBlockTypeInfo(dr));
            }

            // The block name is split at its first period, giving a category and a name. For
            // example, "PUMP.P101" gives category "PUMP" and name "P101". A name with no period
            // cannot supply either part, so the row gets no key.
            if (mustMatchStruct.MustMatchCategory || mustMatchStruct.MustMatchBlockName)
            {
                int indexPeriod = dr["GAP Block Name"].ToString().IndexOf(".", StringComparison.OrdinalIgnoreCase);
                // Returning false leaves sbKey partly filled. The caller discards the builder in
                // that case and never reads it.
                if (indexPeriod == -1)
                {
                    // this row is not importable
                    return false;
                }
                string strPart;
                if (mustMatchStruct.MustMatchCategory)
                {
                    strPart = dr["GAP Block Name"].ToString().Substring(0, indexPeriod).Trim();
                    sbKey.Append(strPart);
                }

                if (mustMatchStruct.MustMatchBlockName)
                {
                    strPart = dr["GAP Block Name"].ToString().Substring(indexPeriod + 1).Trim();
                    sbKey.Append(strPart);
                }
            }

            if (mustMatchStruct.MustMatchGroup)
            {
                sbKey.Append(dr["Group"].ToString().Trim());
            }

            if (mustMatchStruct.MustMatchUnits)
            {
                sbKey.Append(dr["Units"].ToString().Trim());
            }

            if (mustMatchStruct.MustMatchUsage)
            {
                sbKey.Append(dr["Usage"].ToString().Trim());
            }

            return true;
        }

        private static bool GetExistingKeys(string sheetName, DataTable dt, List<string> existingKeys, MustMatchStruct mustMatchStruct, ref bool hasBlink, ref bool hasA_Blink, out string errorMessage)
        {
            // remove the header rows is required
            if (((sheetName == "AIINN") || (sheetName == "AIOUT")) && (!RemoveHeaderRows(dt, out errorMessage)))
            {
                // keep errorMessage from above function
                return false;
            }

            foreach (DataRow dr in dt.Rows)
            {
                // The BLINK and A_BLINK flags are shared across the input and output sheets. Once
                // set, they stay true and are passed to both sheet builds.
                if (dr["Model Variable"].ToString() == "BLINK")
                {
                    hasBlink = true;
                }

                if (dr["Model Variable"].ToString() == "A_BLINK")
                {
                    hasA_Blink = true;
                }

                // Legacy rule names are rewritten before the key is built. The rows in dt are
                // therefore carried over with the updated names.
                ReplaceLegacyRules(dr);

                // build the key from the fields selected for matching...see BuildKey above.
                StringBuilder sbModvarKey = new();

                // If we can't build a key, hold this row's position with an empty key.
                if (BuildKey(dr, mustMatchStruct, sbModvarKey))
                {
                    // add it to the existing keys and we'll use that to look up and match during our new spreadsheet build.
                    existingKeys.Add(XlsxUtils.SimplifyDescriptions(sbModvarKey.ToString()));
                }
                else
                {
                    existingKeys.Add(string.Empty);
                }
            }

            errorMessage = string.Empty;
            return true;
        }
        #endregion static methods
    }
}
