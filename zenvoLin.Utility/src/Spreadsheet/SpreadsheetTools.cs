/*
 * Builds IO spreadsheet tables from comma-separated cross-reference lines, adds GAP block
 * descriptions read through the GAP API, and checks a set of control spreadsheets against the
 * XREFIN and XREFOUT tabs of an interface workbook. On the build path, GetDataTableFromGAP fills a
 * GapBlock collection. GetTabData then reads each line, splits out category and block with
 * GetCatBlock, and fills one row per line through BuildDataRow, which uses ExtractData and the two
 * description builders. BuildModelSpreadsheet copies a template workbook and writes both tables
 * sorted by block name. On the check path, ValidateAllIoSpreadsheets finds the interface file from
 * the first spreadsheet's General sheet, gathers per-spreadsheet variable lists, cross-checks them
 * in the Create* methods, and writes a text report. The class is static and keeps no state, so all
 * data moves through parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using nVe.Utility;
using zenvoLin.Utility.EgdTools;
using zenvoLin.Utility.GapApi;
using zenvoLin.Utility.Spreadsheet;

namespace zenvoLin.Utility.Spreadsheet
{
    /// <summary>
    /// Tools to:
    /// 1) Build a spreadsheet from GAP data:
    ///    a) Creates the DataTables used
    ///    b) Determines the GAP data info tests needed
    ///    c) Extensions provide data association
    /// 
    /// 2) Validate xls files:
    ///    a) General tab
    ///    b) input and output tabs
    ///    c) Aliases are correct and no duplicates
    /// </summary>
    public static class SpreadsheetTools
    {
        #region Methods

        /// <summary>
        /// Used to extract the data from DataTable passed. (GapBlock.UserBlockDescription)
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="Category"></param>
        /// <param name="Name"></param>
        /// <param name="BlockDescription"></param>
        /// <param name="BlockUnits"></param>
        /// <param name="BlockGroup"></param>
        /// <param name="BlockUsage"></param>
        public static void ExtractData(Collection<GapBlock> dt, string Category, string Name, StringBuilder BlockDescription, StringBuilder BlockUnits, StringBuilder BlockGroup, StringBuilder BlockUsage)
        {
            // Only the collection and the four builders are checked for null; a null Category or
            // Name is concatenated as an empty string.
            if (dt == null)
            {
                throw new ArgumentNullException(paramName: nameof(dt));
            }

            if (BlockDescription == null)
            {
                throw new ArgumentNullException(paramName: nameof(BlockDescription));
            }

            if (BlockUnits == null)
            {
                throw new ArgumentNullException(paramName: nameof(BlockUnits));
            }

            if (BlockGroup == null)
            {
                throw new ArgumentNullException(paramName: nameof(BlockGroup));
            }

            if (BlockUsage == null)
            {
                throw new ArgumentNullException(paramName: nameof(BlockUsage));
            }

            //Get the User Description data
            foreach (var currentRow in dt)
            {
                // The key is matched exactly and case-sensitively. With Category "CAT" and Name
                // "BLK", only a block whose CatBlock is "CAT.BLK" matches. If nothing matches, all
                // four builders stay unchanged.
                if (currentRow.CatBlock == Category + "." + Name)
                {
                    // The builders are appended to, not cleared, so a caller needs empty ones to
                    // get only this block's text. BuildDataRow passes fresh builders on every
                    // call.
                    BlockDescription.Append(currentRow.Description.Description);
                    BlockUnits.Append(currentRow.Description.Units);
                    BlockGroup.Append(currentRow.Description.Group);
                    BlockUsage.Append(currentRow.Description.Usage);
                    // Stopping at the first match means a later block with the same key is never
                    // read.
                    break;
                }
            }
        }

        /// <summary>
        /// Used to get the GapBlocks from GAP.
        /// </summary>
        /// <param name="gapFile"></param>
        /// <param name="gapBlockList"></param>
        /// <param name="simBlocksOnly"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool GetDataTableFromGAP(string gapFile, Collection<GapBlock> gapBlockList, bool simBlocksOnly, out string errorMessage)
        {
            // Both arguments must be non-null. GAP failures do not throw here; they come back as
            // false with the API's message in errorMessage.
            if (gapFile == null)
            {
                throw new ArgumentNullException(paramName: nameof(gapFile));
            }

            if (gapBlockList == null)
            {
                throw new ArgumentNullException(paramName: nameof(gapBlockList));
            }

            // A false result with an empty message means GAP is simply not open yet, so it is
            // opened. A false result with a message is a failure and ends the call.
            if (!GapApiMethods.IsGapOpen(gapFile, out errorMessage))
            {
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return false;
                }

                // The return value of OpenGap is not used; success is judged only by whether
                // errorMessage stayed empty.
                GapApiMethods.OpenGap(gapFile, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return false;
                }
            }

            // The block list is read with the same file name, and its result and message are
            // returned unchanged to the caller.
            return GapApiMethods.ReadHwGapBlkList(gapFile, gapBlockList, simBlocksOnly, out errorMessage);
        }

        /// <summary>
        /// Used to build the Description of the Gap Block.
        /// </summary>
        /// <param name="baseDescription"></param>
        /// <param name="description"></param>
        /// <param name="units"></param>
        /// <param name="group"></param>
        /// <param name="usage"></param>
        /// <param name="extraDescription"></param>
        /// <param name="useStruct"></param>
        /// <returns></returns>
        public static string BuildDescription(string baseDescription, string description, string units, string group, string usage, string extraDescription, UseStruct useStruct)
        {
            // Collects the chosen parts in a fixed order (channel, description, units, group,
            // usage, extra) and joins them with " - ". All string arguments must be non-null
            // because their Length is read or searched.
            List<string> descriptions = new List<string>();

            if (useStruct.UseChannelNumber)
            {
                // The channel number is the text before the first space, skipping the first
                // character. For "\"12 Pump\"" the space is at index 3 and Substring(1, 3) gives
                // "12 ".
                int spaceIndex = baseDescription.IndexOf(" ", StringComparison.OrdinalIgnoreCase);
                if ((spaceIndex > 0))
                {
                    int channelNumber;
                    // Int32.TryParse accepts the trailing space, so "12 " parses to 12. Text that
                    // is not an integer, or a space at index 1, adds no channel part.
                    if (Int32.TryParse(baseDescription.Substring(1, spaceIndex), out channelNumber))
                    {
                        descriptions.Add(String.Format("{0}", channelNumber));
                    }
                }
            }

            // Each optional part is added only when its flag is set and it is non-empty, so the
            // joined text never has an empty segment between two separators.
            if (useStruct.UseDescription && (description.Length > 0))
            {
                descriptions.Add(description);
            }

            if (useStruct.UseUnits && (units.Length > 0))
            {
                descriptions.Add(units);
            }

            if (useStruct.UseGroup && (group.Length > 0))
            {
                descriptions.Add(group);
            }

            if (useStruct.UseUsage && (usage.Length > 0))
            {
                descriptions.Add(usage);
            }

            // The extra description is added whenever it is non-empty, whatever the flags say.
            if (extraDescription.Length > 0)
            {
                descriptions.Add(extraDescription);
            }

            StringBuilder retval = new StringBuilder();
            // Parts ["12", "Pump", "psi"] become "12 - Pump - psi". With no parts the result is an
            // empty string.
            foreach (string tempDesc in descriptions)
            {
                if (retval.Length == 0)
                {
                    retval.Append(tempDesc);
                }
                else
                {
                    retval.Append(" - " + tempDesc);
                }
            }

            return retval.ToString();
        }

        /// <summary>
        /// Get the category and block from the OrigBlk string passed.
        /// </summary>
        /// <param name="inString"></param>
        /// <param name="category"></param>
        /// <param name="block"></param>
        /// <returns></returns>
        private static string GetCatBlock(string inString, out string category, out string block)
        {
            // The input must contain a dot, or ArgumentException is thrown with the text.
            if (inString.IndexOf(".", StringComparison.InvariantCultureIgnoreCase) == -1)
            {
                throw new ArgumentException("Can't get cat.block from " + inString);
            }

            // The first and last characters are dropped, so "\"CAT.BLK\"" becomes "CAT.BLK". That
            // unquoted form is returned and later searched for in field 8.
            string tempStr = inString.Substring(1, inString.Length - 2);
            // Category is the part before the first dot and block the part before the second; any
            // further dotted parts are ignored.
            string[] strBits = tempStr.Split(new char[] { '.' });
            category = string.Format(CultureInfo.InvariantCulture, strBits[0]);
            block = string.Format(CultureInfo.InvariantCulture, strBits[1]);
            return tempStr;
        }

        /// <summary>
        /// Used to determine if the line is valid.
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private static bool DataIsValid(Collection<string> list)
        {
            // Only field 5 is checked, and only for a dot. The caller guarantees at least ten
            // fields, so index 5 exists.
            if (list[5].IndexOf(".", StringComparison.InvariantCultureIgnoreCase) == -1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Used to get the TabData from the stream.
        /// </summary>
        /// <param name="sr"></param>
        /// <param name="gapInfoCollection"></param>
        /// <param name="useStruct"></param>
        /// <param name="dtTabData"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool GetTabData(StreamReader sr, Collection<GapBlock> gapInfoCollection, UseStruct useStruct, DataTable dtTabData, out string errorMessage)
        {
            // lineIndex counts every line read and is used in messages. sprsIndex counts only
            // accepted lines and becomes the 1-based Index of each row.
            int lineIndex = 0;
            int sprsIndex = 0;

            // sprsIndex is the row number in the spreadsheet.

            try
            {
                // Get the data.
                while ((sr != null) && (sr.Peek() >= 0))
                {
                    lineIndex++;

                    // Get the data from the line in the xref file and then
                    // split it into a list.
                    string readLine = sr.ReadLine();
                    // Each line is split on commas by FindFields; the positions used below (1, 2,
                    // 3, 5, 6, 7, 8) index into this list.
                    var list = NetSimUtils.FindFields(readLine, ',', 0);

                    // Lines with fewer than ten fields are skipped without an error and do not
                    // advance sprsIndex.
                    if (list.Count >= 10)
                    {
                        // "Data" is the CatBlock in Quotes as it appears on the ACM row
                        if (!DataIsValid(list))
                        {
                            // The first line with no dot in field 5 stops the read and returns
                            // false. Rows already added to dtTabData stay in it.
                            errorMessage = string.Format("Invalid data found in {0} on line", sr?.BaseStream) + string.Format("{0}. Data: {1}", lineIndex, readLine);
                            return false;
                        }

                        // Two bits, category.block
                        sprsIndex++;
                        // catBlockString is the unquoted "CAT.BLK" form; category and block are
                        // its first two dotted parts.
                        string catBlockString = GetCatBlock(list[5], out string category, out string block);

                        // Field 8 is searched case-insensitively for the block key. When the key
                        // is not found, both derived descriptions stay empty.
                        int descEndIndex = list[8].IndexOf(catBlockString, StringComparison.InvariantCultureIgnoreCase);
                        string descriptionNoNumber = string.Empty;
                        string extraDesc = string.Empty;

                        if (descEndIndex >= 0)
                        {
                            // Worked example: field 8 is "\"12 CAT.BLK Pump\"" (17 chars). The key
                            // sits at index 4, so leftSize is 11 and rightSize is 17 - 11 - 1 = 5.
                            // Substring(11, 5) is " Pump", which trims to "Pump".
                            int leftSize = descEndIndex + catBlockString.Length;
                            try
                            {
                                int rightSize = list[8].Length - leftSize - 1;

                                descriptionNoNumber = NetSimUtils.DelQuotes(list[8].Substring(leftSize, rightSize)).Trim();
                                // extraDesc runs from the key to the end of the field, so in the
                                // example it is "CAT.BLK Pump\"", including the closing quote.
                                extraDesc = (list[8].Substring(descEndIndex)).Trim();
                            }
                            catch (Exception x)
                            {
                                // A substring that runs out of range is rethrown with the line's
                                // text. The outer catch then turns it into the false return.
                                throw new Exception("Error processing line " + readLine + string.Format(" of {0}. {1}", sr, x.Message));
                            }
                        }

                        // dtTabData must already have every column that BuildDataRow writes.
                        // Otherwise the DataRow indexer throws and the outer catch reports the
                        // line.
                        DataRow rowCopy = dtTabData?.NewRow();
                        BuildDataRow(ref rowCopy, sprsIndex, list, descriptionNoNumber, extraDesc, category, block, gapInfoCollection, useStruct);

                        // Rows are added in file order, so Index follows the order of accepted
                        // lines, not line numbers.
                        dtTabData.Rows.Add(rowCopy);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the whole read and returns false with the line count reached.
                // Rows added before it remain in the table.
                errorMessage = "Failed getting the data from" + string.Format(" {0} on line {1}.", (sr?.BaseStream as FileStream).Name, lineIndex) + " Error: " + e.Message + ".";
                return false;
            }
            // Success is reported only after the reader is exhausted.
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Used to build a ModelSpreadsheet from the starting template using the X-Ref data.
        /// </summary>
        /// <param name="modelSpreadsheetWithPath"></param>
        /// <param name="dtin"></param>
        /// <param name="dtOut"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool BuildModelSpreadsheet(string modelSpreadsheetWithPath, DataTable dtin, DataTable dtOut, out string errorMessage)
        {
            // The steps run in a fixed order: copy the template, update the General sheet, then
            // write Gap Outputs, then Gap Inputs. Each step stops the method on failure, and the
            // copied workbook is left in place.
            try
            {
                // The template must sit next to the running executable under the name
                // IO_starter.xlsx.
                // The program's folder; the main module is the runtime itself under Mono.
                string processingPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IO_starter.xlsx");
                // Overwrite is enabled, so an existing workbook at the destination is replaced by
                // a fresh template copy.
                File.Copy(processingPath, modelSpreadsheetWithPath, true);
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }

            // A fixed relative path with a backslash separator is written. GetInterfaceFileInfo
            // resolves whatever path the General sheet holds against the workbook's own folder.
            if (!XlsxReadWrite.UpdateGeneralSheet(modelSpreadsheetWithPath, @"..\XREFIN_XREFOUT.xlsx", out errorMessage))
            {
                return false;
            }

            try
            {
                // The sorted copy is disposed once written. A duplicate block name makes the sort
                // throw, which the catch below reports as "Couldn't create".
                using (DataTable dtAlphOut = CreateAlphabeticalDataTable(dtOut))
                {
                    // Outputs are written before inputs; if the outputs write fails, the inputs
                    // tab is never updated.
                    if (!XlsxUtils.UpdateGapInputOutputSheet(modelSpreadsheetWithPath, "Gap Outputs", dtAlphOut, out errorMessage))
                    {
                        return false;
                    }
                }

                using (DataTable dtAlphIn = CreateAlphabeticalDataTable(dtin))
                {
                    if (!XlsxUtils.UpdateGapInputOutputSheet(modelSpreadsheetWithPath, "Gap Inputs", dtAlphIn, out errorMessage))
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                errorMessage = "Couldn't create " + modelSpreadsheetWithPath + ". " + e.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Used to get the Interface File from the Spreadsheet.
        /// </summary>
        /// <param name="spreadsheetFile"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static string GetInterfaceFile(string spreadsheetFile, ref string errorMessage)
        {
            // The resolved path is returned on success. On failure the result is an empty string
            // and errorMessage is set, because the boolean from GetInterfaceFileInfo is not passed
            // on.
            string interfaceFile;
            GetInterfaceFileInfo(spreadsheetFile, out interfaceFile, ref errorMessage);

            return interfaceFile;
        }

        /// <summary>
        /// Used to validate all the IO spreadsheets against the interface file.
        /// </summary>
        /// <param name="outputFile"></param>
        /// <param name="spreadsheets"></param>
        /// <param name="errorMessage"></param>
        /// <param name="showLogFileMessage"></param>
        /// <param name="interfaceFileFull"></param>
        /// <param name="isWarning"></param>
        /// <returns></returns>
        public static bool ValidateAllIoSpreadsheets(string outputFile, List<string> spreadsheets, ref string errorMessage, ref bool showLogFileMessage, ref string interfaceFileFull, ref bool isWarning)
        {
            // The two sets hold the upper-cased variable names from the interface workbook's
            // XREFIN and XREFOUT tabs. A HashSet makes duplicates detectable as they are added.
            HashSet<string> AllXrefinVars = new HashSet<string>();
            HashSet<string> AllXrefoutVars = new HashSet<string>();
            // Each inner list holds one spreadsheet's names, added in the order of the
            // spreadsheets list. Position + 1 is therefore the CE or control number the Create*
            // methods report.
            List<List<string>> AllXrefinsUsedAsInput = new List<List<string>>();
            List<List<string>> AllXrefoutsUsedAsInput = new List<List<string>>();
            List<List<string>> AllXrefoutsUsedAsOutput = new List<List<string>>();
            // errorList, warningList and noticeList decide the return value and the order of the
            // report; the four usage lists only fill report sections.
            List<string> errorList = new List<string>();
            List<string> warningList = new List<string>();
            List<string> noticeList = new List<string>();
            List<string> xrefinUses = new List<string>();
            List<string> xrefoutUses = new List<string>();
            List<string> xrefoutUnused = new List<string>();
            List<string> xrefoutAsTiebackUses = new List<string>();

            List<string> tempRtn;
            string outputFileName = outputFile;

            // Build a list of X-Ref In and Out variables and a list of X-Ref Out variables used as inputs.
            if (spreadsheets.Count < 1)
            {
                // An empty list returns false without setting errorMessage and without writing the
                // report.
                return false;
            }

            string interfaceFile;
            // The interface file comes from the first spreadsheet only; the others are only
            // compared against it.
            bool rtn = GetInterfaceFileInfo(spreadsheets[0], out interfaceFile, ref errorMessage);
            if (!rtn)
            {
                return false;
            }

            FileInfo fi;
            try
            {
                // The FileInfo constructor throws on an empty or malformed path, and that is
                // reported as not finding the file.
                fi = new FileInfo(interfaceFile);
            }
            catch (Exception e)
            {
                errorMessage = "Couldn't find the interface file: " + interfaceFile + ". Error is " + e.Message;
                return false;
            }

            // Existence is checked before any reading, so a missing interface file gives its own
            // clear message.
            if (!File.Exists(fi.FullName))
            {
                errorMessage = "Interface file specified in the spreadsheet for the first GAP node could not be found. Looking for " + fi.FullName;
                return false;
            }

            // Only a failed read stops the method. Duplicate names inside XREFIN or XREFOUT go to
            // errorList and checking continues.
            rtn = GetXrefinXrefoutLists(interfaceFile, AllXrefinVars, AllXrefoutVars, errorList, ref errorMessage);
            if (!rtn)
            {
                return false;
            }

            // A name in both tabs is only a warning. It still makes the method return false unless
            // there are errors, but with isWarning set.
            foreach (var xrefOutVr in AllXrefinVars)
            {
                if (AllXrefoutVars.Contains(xrefOutVr))
                {
                    warningList.Add("Warning: " + xrefOutVr + " is in both XREFIN and XREFOUT in the interface spreadsheet. This can cause an issue when used with a tieback rule.");
                }
            }

            // Build a list of X-Ref In and Out variables used as inputs and a list of X-Ref Out variables used as outputs.
            int ceNumber = 1;
            // With a single spreadsheet, messages and usage lines leave out CE numbers;
            // GetCeString and the Create* methods read this flag.
            bool isonlyCe = spreadsheets.Count == 1;
            // interfaceFileFull is set only after the interface file has been found. On earlier
            // returns it keeps the caller's value.
            interfaceFileFull = fi.FullName;

            foreach (string spreadsheetFile in spreadsheets)
            {
                // Spreadsheets after the first are checked against CE 1's interface file. A
                // mismatch is logged as an error, but the spreadsheet is still processed.
                if (ceNumber > 1)
                {
                    if (!GetInterfaceFileInfo(spreadsheetFile, out string interfaceFileRelative, ref errorMessage))
                    {
                        return false;
                    }

                    FileInfo fiIntrFull = new FileInfo(interfaceFileRelative);
                    // Both paths are compared through FileInfo.FullName, ignoring case, so
                    // different relative spellings of the same file compare equal.
                    if (!fiIntrFull.FullName.Equals(fi.FullName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        errorList.Add(string.Format("Error: CE {0} is not using the same", ceNumber) + " interface file as CE 1");
                    }
                }

                List<string> Errors = new List<string>();
                List<string> tabList = new List<string>();
                List<DataTable> tabDT = new List<DataTable>();
                List<bool> tabGeneral = new List<bool>();

                // The two tables live only for one spreadsheet. The name lists taken from them are
                // plain strings and survive after the tables are disposed.
                using (DataTable dtGapIn = new DataTable())
                using (DataTable dtGapOut = new DataTable())
                {
                    tabList.Add("Gap Inputs");
                    tabDT.Add(dtGapIn);
                    tabGeneral.Add(true);

                    tabList.Add("Gap Outputs");
                    tabDT.Add(dtGapOut);
                    tabGeneral.Add(true);

                    try
                    {
                        // Both tabs are read in one call. Any read failure aborts the whole check
                        // with false, and no report file is written.
                        XlsxReadWrite.ReadExcel(spreadsheetFile, tabList, tabDT, tabGeneral, 200);
                    }
                    catch (Exception e)
                    {
                        errorMessage = "ValidateAllIoSpreadsheets error: " + e.Message;
                        return false;
                    }

                    // Names under TB_ rules go into Errors, which becomes this CE's tieback list.
                    // All other input names are returned and kept as XREFIN uses.
                    tempRtn = GetSpreadsheetInputsList(dtGapIn, errorList, Errors, ceNumber, isonlyCe);

                    AllXrefinsUsedAsInput.Add(tempRtn);
                    AllXrefoutsUsedAsInput.Add(Errors);

                    // Duplicate and blank-rule problems in Gap Outputs are added straight to
                    // errorList by this call.
                    tempRtn = GetSpreadsheetOutputsList(dtGapOut, errorList, ceNumber, isonlyCe);
                    AllXrefoutsUsedAsOutput.Add(tempRtn);

                    ceNumber++;
                }
            }

            // The first three calls build the usage sections; CreateXrefoutList also logs outputs
            // claimed by more than one CE. The last three add errors and notices for names the
            // interface file does not define.
            CreateXrefoutTiebackList(AllXrefoutsUsedAsInput, AllXrefoutVars, isonlyCe, xrefoutAsTiebackUses);
            CreateXrefinList(AllXrefinsUsedAsInput, AllXrefinVars, isonlyCe, xrefinUses);
            CreateXrefoutList(AllXrefoutsUsedAsOutput, AllXrefoutVars, isonlyCe, xrefoutUses, errorList, xrefoutUnused);
            CreateXrefinErrorList(AllXrefinsUsedAsInput, AllXrefinVars, AllXrefoutVars, errorList, noticeList);
            CreateXrefoutErrorList(AllXrefoutsUsedAsOutput, AllXrefoutVars, errorList);
            CreateXrefoutTieBackErrorList(AllXrefoutsUsedAsInput, AllXrefoutVars, errorList);

            // Output the errors and the X-Ref use list.
            try
            {
                // The report file is created or overwritten. Its order is errors, warnings,
                // notices, then the tieback section (only when non-empty), then the XREFIN,
                // XREFOUT and unused headers, which are always written.
                using (StreamWriter sw = new StreamWriter(outputFileName))
                {
                    errorList.ForEach(line => sw.WriteLine(line));
                    warningList.ForEach(line => sw.WriteLine(line));
                    noticeList.ForEach(line => sw.WriteLine(line));

                    // xrefoutAsTiebackUses
                    if (xrefoutAsTiebackUses.Count > 0)
                    {
                        sw.WriteLine("");
                        sw.WriteLine("XREFOUT tieback usage:");
                        xrefoutAsTiebackUses.ForEach(line => sw.WriteLine(line));
                    }

                    // xrefin
                    sw.WriteLine("");
                    sw.WriteLine("XREFIN usage:");
                    xrefinUses.ForEach(line => sw.WriteLine(line));

                    // xrefout used list
                    sw.WriteLine("");
                    sw.WriteLine("XREFOUT usage:");
                    xrefoutUses.ForEach(line => sw.WriteLine(line));

                    // xrefout unused list
                    sw.WriteLine("");
                    sw.WriteLine("Unused XREFOUT:");
                    xrefoutUnused.ForEach(line => sw.WriteLine(line));
                }
            }
            catch (Exception e)
            {
                // A failed write returns false with the IO message. The error and warning counts
                // are then not reported.
                errorMessage = e.Message;
                return false;
            }

            // If there are errors, send back a message.
            if (errorList.Count > 0)
            {
                // Errors take priority over warnings. Either one returns false and sets
                // showLogFileMessage so the caller can point to the report.
                errorMessage = string.Format("{0} Error(s) exists", errorList.Count);
                showLogFileMessage = true;
                return false;
            }
            else if (warningList.Count > 0)
            {
                // With warnings only, isWarning is set so the caller can tell this false apart
                // from a real failure. Notices alone never cause a false return.
                errorMessage = string.Format("{0} Warning(s) exists", warningList.Count);
                showLogFileMessage = true;
                isWarning = true;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Used to validate the Egd Control Spreadsheet data.
        /// </summary>
        /// <param name="ioFile"></param>
        /// <param name="cfgPath"></param>
        /// <param name="interfaceFileRelative"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool ValidateEgdCSpreadsheet(string ioFile, string cfgPath, string interfaceFileRelative, ref string errorMessage)
        {
            // Checking the control configuration is handed entirely to EgdConfiguration, and its
            // result and message are passed back.
            return EgdConfiguration.ValidateControlConfig(ioFile, cfgPath, interfaceFileRelative, ref errorMessage);
        }

        /// <summary>
        /// Used to validate the Egd Model Spreadsheet data.
        /// </summary>
        /// <param name="ioFile"></param>
        /// <param name="cfgPath"></param>
        /// <param name="interfaceFileRelative"></param>
        /// <param name="modelNumber"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool ValidateEgdMSpreadsheet(string ioFile, string cfgPath, string interfaceFileRelative, int modelNumber, ref string errorMessage)
        {
            // Same as the control check, with the model number also passed to the model
            // configuration check.
            return EgdConfiguration.ValidateModelConfig(ioFile, cfgPath, interfaceFileRelative, modelNumber, ref errorMessage);
        }

        /// <summary>
        /// Used to build the DataRow with the list reference.
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="rowIndex"></param>
        /// <param name="list"></param>
        /// <param name="descriptionNoNumber"></param>
        /// <param name="extraDesc"></param>
        /// <param name="category"></param>
        /// <param name="block"></param>
        /// <param name="gapInfoCollection"></param>
        /// <param name="useStruct"></param>
        private static void BuildDataRow(ref DataRow dr, int rowIndex, Collection<string> list, string descriptionNoNumber, string extraDesc, string category, string block, Collection<GapBlock> gapInfoCollection, UseStruct useStruct)
        {
            // The four builders stay empty unless a GAP collection is given and a block matches
            // "category.block". These empty builders then fill the Usage, Group, Units and Desc
            // columns.
            StringBuilder units = new StringBuilder();
            StringBuilder group = new StringBuilder();
            StringBuilder usage = new StringBuilder();
            StringBuilder description = new StringBuilder();
            if (gapInfoCollection != null)
            {
                // Get the appended Data.
                ExtractData(gapInfoCollection, category, block, description, units, group, usage);

                // Both built descriptions are written only when the GAP block gave a description,
                // or gave units while units are enabled. Only this branch sets "Legacy
                // Description".
                if ((description.Length > 0) || ((units.Length > 0) && useStruct.UseUnits))
                {
                    string legacyDescription = BuildLegacyDescription(list[8], description.ToString(), units.ToString(), group.ToString(), usage.ToString(), extraDesc, useStruct);
                    dr["Legacy Description"] = new CellData(legacyDescription);

                    string newDescription = BuildDescription(list[8], description.ToString(), units.ToString(), group.ToString(), usage.ToString(), extraDesc, useStruct);
                    dr["Description"] = new CellData(newDescription);
                }
                else if (useStruct.UseChannelNumber)
                {
                    // With channel numbers on but no usable GAP text, the whole field 8 is used
                    // with quotes removed.
                    dr["Description"] = new CellData(NetSimUtils.DelQuotes(list[8]));
                }
                else
                {
                    // Otherwise only the text after the block key in field 8 is used, as derived
                    // in GetTabData; it is empty when the key was not found.
                    dr["Description"] = new CellData(NetSimUtils.DelQuotes(descriptionNoNumber));
                }
            }
            else
            {
                // With no GAP collection at all, field 8 is used as is, minus quotes.
                dr["Description"] = new CellData(NetSimUtils.DelQuotes(list[8]));
            }
            // Index is the spreadsheet row number from GetTabData, not the line number in the
            // source file.
            dr["Index"] = new CellData(rowIndex.ToString());
            dr["GAP Block Name"] = new CellData(NetSimUtils.DelQuotes(list[5]));
            dr["Usage"] = new CellData(NetSimUtils.DelQuotes(usage.ToString()));
            dr["Group"] = new CellData(NetSimUtils.DelQuotes(group.ToString()));
            dr["Units"] = new CellData(NetSimUtils.DelQuotes(units.ToString()));
            dr["Desc"] = new CellData(NetSimUtils.DelQuotes(description.ToString()));

            // The remaining columns copy fixed fields of the split line: 7 rules, 1 block type, 6
            // data type, 2 model variable and 3 WX.
            dr["Rules"] = new CellData(NetSimUtils.DelQuotes(list[7]));
            dr["GAP Block Type"] = new CellData(NetSimUtils.DelQuotes(list[1]));
            dr["Data Type"] = new CellData(NetSimUtils.DelQuotes(list[6]));
            dr["Model Variable"] = new CellData(NetSimUtils.DelQuotes(list[2]));
            dr["WX"] = new CellData(NetSimUtils.DelQuotes(list[3]));
        }

        /// <summary>
        /// Part of building the specification.
        /// </summary>
        /// <param name="column8"></param>
        /// <param name="description"></param>
        /// <param name="units"></param>
        /// <param name="group"></param>
        /// <param name="usage"></param>
        /// <param name="extraDescription"></param>
        /// <param name="useStruct"></param>
        /// <returns></returns>
        private static string BuildLegacyDescription(string column8, string description, string units, string group, string usage, string extraDescription, UseStruct useStruct)
        {
            // Builds the older description form: any text before the first space (skipping the
            // first character) plus a space, then each chosen part prefixed by "-" with no spaces,
            // the extra text appended directly, and one trailing space. Any null argument throws.
            if (column8 == null || description == null || units == null || group == null || usage == null || extraDescription == null)
            {
                throw new Exception("Invalid parameters passed to BuildDescription");
            }

            StringBuilder retval = new StringBuilder();

            // Unlike BuildDescription, this prefix is added whatever UseChannelNumber says and is
            // not parsed as a number.
            int spaceIndex = column8.IndexOf(" ", StringComparison.InvariantCultureIgnoreCase);
            if (spaceIndex > 0)
            {
                string eNum = string.Format(CultureInfo.InvariantCulture, column8.Substring(1, spaceIndex));
                // Substring(1, spaceIndex) already ends with the space, so "\"12 Pump\"" gives "12
                // " and the format adds a second one, giving "12  ".
                retval.AppendFormat(CultureInfo.InvariantCulture, "{0} ", eNum);
            }

            if (useStruct.UseDescription && (description.Length > 0))
            {
                retval.AppendFormat(CultureInfo.InvariantCulture, "-{0}", description);
            }

            // appending units to description.
            if (useStruct.UseUnits && (units.Length > 0))
            {
                retval.AppendFormat(CultureInfo.InvariantCulture, "-{0}", units);
            }

            if (useStruct.UseGroup && (group.Length > 0))
            {
                retval.AppendFormat(CultureInfo.InvariantCulture, "-{0}", group);
            }

            if (useStruct.UseUsage && (usage.Length > 0))
            {
                retval.AppendFormat(CultureInfo.InvariantCulture, "-{0}", usage);
            }

            // The extra description is appended with no separator, directly after the last part.
            if (extraDescription.Length > 0)
            {
                retval.Append(extraDescription);
            }

            if (retval.Length > 2)
            {
                // Only the range from index 1 to the second-to-last character is searched. For "12
                // -T-°C" (9 chars) indices 1 to 7 are covered, so the ° at 7 becomes "deg " and
                // the text becomes "12  -T-deg C"; a ° as the very first or last character is
                // kept.
                retval.Replace("°", "deg ", 1, retval.Length - 2);
            }

            // The trailing space is added after the replacement, so it is never part of the
            // searched range.
            retval.Append(' ');

            return retval.ToString();
        }

        /// <summary>
        /// Builds an alphabetical copy of the passed in DataTable.
        /// </summary>
        /// <param name="dtSource"></param>
        /// <returns></returns>
        private static DataTable CreateAlphabeticalDataTable(DataTable dtSource)
        {
            // Clone copies only the columns, not the rows.
            DataTable retVal = dtSource?.Clone();
            try
            {
                // Rows are keyed by the string form of "GAP Block Name" with ordinal comparison,
                // so uppercase letters sort before lowercase, for example "B" before "a". Add
                // throws ArgumentException on a duplicate name, and that propagates to the caller.
                var sortedDict = new SortedDictionary<string, int>(StringComparer.Ordinal);
                int cnt = 0;
                for (; cnt < dtSource.Rows.Count; cnt++)
                {
                    // Add the name of the GAP block and the index to sortedDict.
                    sortedDict.Add(dtSource.Rows[cnt]["GAP Block Name"].ToString(), cnt);
                }

                // Now extract the DataRow from the DataTable - dtSource - in alphabetical order.
                var dictionaryValues = sortedDict.Values.GetEnumerator();
                cnt = 0;
                // The dictionary's values are source row positions in key order, so rows are
                // copied in alphabetical order of block name.
                while (dictionaryValues.MoveNext())
                {
                    DataRow newRow = retVal.NewRow();
                    newRow.ItemArray = (dtSource.Rows[dictionaryValues.Current]).ItemArray.Clone() as object[];
                    retVal.Rows.Add(newRow);
                    // Only the copy's Index is replaced, with its 1-based sorted position; the
                    // source row keeps its original Index.
                    retVal.Rows[cnt]["Index"] = new CellData(string.Format("{0}", cnt + 1));
                    cnt++;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return retVal;
        }

        /// <summary>
        /// Used to get the InterfaceFile Information.
        /// </summary>
        /// <param name="spreadsheetFile"></param>
        /// <param name="interfaceFileFullPath"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        private static bool GetInterfaceFileInfo(string spreadsheetFile, out string interfaceFileFullPath, ref string errorMessage)
        {
            // Reads the interface path from the spreadsheet's General sheet and resolves it
            // against the spreadsheet's folder. A read failure returns false with an empty path
            // and the exception message.
            StringBuilder interfaceFileStr = new StringBuilder();
            try
            {
                GetInterfaceFile(spreadsheetFile, interfaceFileStr);
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                interfaceFileFullPath = string.Empty;
                return false;
            }

            FileInfo fi = new FileInfo(spreadsheetFile);

            // The path is resolved relative to the spreadsheet's own directory, not the process
            // working directory, so each CE can hold its own relative reference.
            string xrefPath = NetSimUtils.CombinePathClean(fi.Directory.ToString(), interfaceFileStr.ToString());

            interfaceFileFullPath = xrefPath;

            return true;
        }

        /// <summary>
        /// Used to get the Interface File from the Data Table.
        /// </summary>
        /// <param name="fileWithPath"></param>
        /// <param name="interfaceFile"></param>
        private static void GetInterfaceFile(string fileWithPath, StringBuilder interfaceFile)
        {
            using (DataTable emptySheetTable = new DataTable())
            {
                try
                {
                    // Only the "General" sheet is read. The interface path is taken from row 7,
                    // column 2 (both zero-based) of the resulting table.
                    XlsxReadWrite.ReadExcel(fileWithPath, "General", false, emptySheetTable, 200);

                    // Get the cell that contains the interface file listing.
                    interfaceFile.Append(emptySheetTable.Rows[7][2].ToString());
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the " for CE n" suffix for messages, or nothing when only one spreadsheet is
        /// checked.
        /// </summary>
        private static string GetCeString(int ceNumber, bool isonlyCe)
        {
            if (isonlyCe)
            {
                return "";
            }

            return string.Format(" for CE {0}", ceNumber);
        }

        /// <summary>
        /// This builds a list of variables in GAP Inputs for a control spreadsheet.
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="errorList"></param>
        /// <param name="XrefoutList"></param>
        /// <param name="ceNumber"></param>
        /// <returns></returns>
        private static List<string> GetSpreadsheetInputsList(DataTable dt, List<string> errorList, List<string> XrefoutList, int ceNumber, bool isonlyCe)
        {
            // Names are upper-cased with the invariant culture so they compare correctly with the
            // interface sets, which are upper-cased the same way. Any exception stops the
            // remaining rows and is logged as a single error for this tab.
            List<string> inputList = new List<string>();

            try
            {
                foreach (DataRow r in dt.Rows)
                {
                    string varName = r["Model Variable"].ToString().Trim().ToUpper(CultureInfo.InvariantCulture);
                    string rule = r["Rules"].ToString().Trim();

                    // A blank variable or a blank rule is logged with the row's Index and the row
                    // is skipped. The variable is checked first, so a row missing both reports
                    // only the variable.
                    if (string.IsNullOrEmpty(varName.Trim()))
                    {
                        string indx = r["Index"].ToString().Trim();
                        errorList.Add("Error in GAP Inputs tab" + GetCeString(ceNumber, isonlyCe) + ". Model Variable is blank for index " + indx);
                        continue;
                    }

                    if (string.IsNullOrEmpty(rule.Trim()))
                    {
                        string indx = r["Index"].ToString().Trim();
                        errorList.Add("Error in GAP Inputs tab" + GetCeString(ceNumber, isonlyCe) + ". Rule is blank for index " + indx);
                        continue;
                    }

                    bool buildingXrefout = false;
                    // Rules starting with "TB_", in any case, send their names to the tieback list
                    // instead of the inputs list.
                    if (rule.StartsWith("TB_", StringComparison.InvariantCultureIgnoreCase))
                    {
                        buildingXrefout = true;
                    }

                    // Values that start with "0" or parse as a float are not collected at all.
                    if (!varName.StartsWith("0", StringComparison.InvariantCultureIgnoreCase) && !float.TryParse(varName, out _))
                    {
                        string trimmedVar = varName;
                        int nextIndex;
                        // A cell can list several names separated by commas. For "A, B" the loop
                        // yields "A", then "B", each trimmed. An empty piece, such as after a
                        // trailing comma, is collected as an empty name.
                        do
                        {
                            nextIndex = trimmedVar.IndexOf(",", StringComparison.InvariantCultureIgnoreCase);
                            string tempVar;
                            if (nextIndex == -1)
                            {
                                tempVar = trimmedVar;
                            }
                            else
                            {
                                tempVar = trimmedVar.Substring(0, nextIndex);
                                trimmedVar = trimmedVar.Substring(nextIndex + 1);
                            }
                            tempVar = tempVar.Trim();

                            if (buildingXrefout)
                            {
                                // Each list is kept unique within one spreadsheet. The same name
                                // under both a TB_ rule and another rule lands in both lists.
                                if (!XrefoutList.Contains(tempVar))
                                {
                                    XrefoutList.Add(tempVar);
                                }
                            }
                            else
                            {
                                if (!inputList.Contains(tempVar))
                                {
                                    inputList.Add(tempVar);
                                }
                            }
                        } while (nextIndex != -1);
                    }
                }
            }
            catch (Exception e)
            {
                errorList.Add("Error in GAP Inputs tab" + GetCeString(ceNumber, isonlyCe) + ". Exception Error: " + e.Message);
            }

            return inputList;
        }

        /// <summary>
        /// This builds a list of variables in GAP Outputs for a control spreadsheet.
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="errorList"></param>
        /// <param name="ceNumber"></param>
        /// <returns></returns>
        private static List<string> GetSpreadsheetOutputsList(DataTable dt, List<string> errorList, int ceNumber, bool isonlyCe)
        {
            // Output names are upper-cased like the inputs. Any exception ends the scan of the
            // remaining rows with one logged error.
            List<string> outputList = new List<string>();

            try
            {
                foreach (DataRow r in dt.Rows)
                {
                    string varName = r["Model Variable"].ToString().Trim().ToUpper(CultureInfo.InvariantCulture).Trim();
                    string rule = r["Rules"].ToString().Trim();

                    // A blank rule is always an error. The rule is checked before the variable,
                    // unlike on the inputs tab.
                    if (string.IsNullOrEmpty(rule.Trim()))
                    {
                        string indx = r["Index"].ToString().Trim();
                        errorList.Add("Error in GAP Outputs tab" + GetCeString(ceNumber, isonlyCe) + ". Rule is blank for index " + indx);
                        continue;
                    }

                    if (string.IsNullOrEmpty(varName.Trim()))
                    {
                        string indx = r["Index"].ToString().Trim();
                        // A blank variable is accepted only when the rule is "NOTHING", compared
                        // without regard to case.
                        if (!string.Equals(rule, "NOTHING", StringComparison.InvariantCultureIgnoreCase))
                        {
                            errorList.Add("Error in GAP Outputs tab" + GetCeString(ceNumber, isonlyCe) + ". Model Variable is blank for index " + indx + " and the rule is not \"NOTHING\"");
                        }

                        continue;
                    }

                    // This comparison is case-sensitive, so a "nothing" rule with a variable still
                    // has its names collected.
                    if (rule != "NOTHING")
                    {
                        string trimmedVar = varName;
                        int nextIndex;
                        do
                        {
                            nextIndex = trimmedVar.IndexOf(",", StringComparison.InvariantCultureIgnoreCase);
                            string tempVar;
                            if (nextIndex == -1)
                            {
                                tempVar = trimmedVar;
                            }
                            else
                            {
                                tempVar = trimmedVar.Substring(0, nextIndex);
                                trimmedVar = trimmedVar.Substring(nextIndex + 1);
                            }
                            tempVar = tempVar.Trim();

                            if (outputList.Contains(tempVar))
                            {
                                // A repeated output name is an error unless the rule text contains
                                // one of these substrings, matched case-sensitively. The repeat is
                                // never added again either way, so the list stays unique.
                                if (!rule.Contains("SET_LATCH") && !rule.Contains("RESET_LATCH") && !rule.Contains("ADD") && !rule.Contains("OR") && !rule.Contains("AND"))
                                {
                                    if (isonlyCe)
                                    {
                                        errorList.Add("Error: " + tempVar + " is in GAP Outputs multiple times.");
                                    }
                                    else
                                    {
                                        errorList.Add(string.Format("Error: {0} is in CE {1}", tempVar, ceNumber) + " GAP Outputs multiple times.");
                                    }
                                }
                            }
                            else
                            {
                                outputList.Add(tempVar);
                            }
                        } while (nextIndex != -1);
                    }
                }
            }
            catch (Exception e)
            {
                errorList.Add("Error in GAP Outputs tab" + GetCeString(ceNumber, isonlyCe) + ". Exception Error: " + e.Message);
            }

            return outputList;
        }

        /// <summary>
        /// This builds a list of xrefouts used as inputs in individual control spreadsheets.
        /// </summary>
        /// <param name="xrefoutsUsedAsInput"></param>
        /// <param name="xrefoutVars"></param>
        /// <param name="isOnlyCe"></param>
        /// <param name="xrefoutAsTiebackUses"></param>
        private static void CreateXrefoutTiebackList(List<List<string>> xrefoutsUsedAsInput, HashSet<string> xrefoutVars, bool isOnlyCe, List<string> xrefoutAsTiebackUses)
        {
            // For each interface XREFOUT name used as a tieback, builds a line listing the CEs
            // that use it, for example "V as tieback: 1, 3". With one CE the line is just "V as
            // tieback". Names no CE uses are left out, and lines follow the HashSet's enumeration
            // order.
            foreach (string tempStr in xrefoutVars)
            {
                StringBuilder retStr = new StringBuilder(tempStr + " as tieback");
                int index = 1;
                bool foundFlag = false;

                foreach (List<string> xrefList in xrefoutsUsedAsInput)
                {
                    if (xrefList.Contains(tempStr))
                    {
                        if (isOnlyCe)
                        {
                            foundFlag = true;
                        }
                        else if (!foundFlag)
                        {
                            retStr.Append(string.Format(": {0}", index));
                            foundFlag = true;
                        }
                        else
                        {
                            retStr.Append(string.Format(", {0}", index));
                        }
                    }

                    // index advances for every CE list, matched or not, so the numbers stay
                    // aligned with spreadsheet order.
                    index++;
                }

                if (foundFlag)
                {
                    xrefoutAsTiebackUses.Add(retStr.ToString());
                }
            }
        }

        /// <summary>
        /// This builds a list of xrefins used in individual control spreadsheets.
        /// </summary>
        /// <param name="xrefinsUsed"></param>
        /// <param name="xrefinVars"></param>
        /// <param name="isOnlyCe"></param>
        /// <param name="xrefinUses"></param>
        private static void CreateXrefinList(List<List<string>> xrefinsUsed, HashSet<string> xrefinVars, bool isOnlyCe, List<string> xrefinUses)
        {
            // Same scheme as the tieback list for XREFIN names used as inputs, without a suffix.
            // Several CEs may share an input with no error.
            foreach (string tempStr in xrefinVars)
            {
                StringBuilder retStr = new StringBuilder(tempStr);
                int index = 1;
                bool foundFlag = false;

                foreach (List<string> xrefList in xrefinsUsed)
                {
                    if (xrefList.Contains(tempStr))
                    {
                        if (isOnlyCe)
                        {
                            foundFlag = true;
                        }
                        else if (!foundFlag)
                        {
                            retStr.Append(string.Format(": {0}", index));
                            foundFlag = true;
                        }
                        else
                        {
                            retStr.Append(string.Format(", {0}", index));
                        }
                    }

                    index++;
                }

                if (foundFlag)
                {
                    xrefinUses.Add(retStr.ToString());
                }
            }
        }

        /// <summary>
        /// This builds a list of xrefouts used in individual control spreadsheets.
        /// </summary>
        /// <param name="xrefoutsUsed"></param>
        /// <param name="xrefoutVars"></param>
        /// <param name="isOnlyCe"></param>
        /// <param name="xrefoutUses"></param>
        /// <param name="errorList"></param>
        /// <param name="xrefoutUnused"></param>
        private static void CreateXrefoutList(List<List<string>> xrefoutsUsed, HashSet<string> xrefoutVars, bool isOnlyCe, List<string> xrefoutUses, List<string> errorList, List<string> xrefoutUnused)
        {
            // An XREFOUT name written as an output by more than one CE is an error. For a name in
            // CE 1 and CE 3 the line reads "V: 1, 3 (*** Error ***)", and an error says control 3
            // reuses control 1's variable.
            foreach (string tempStr in xrefoutVars)
            {
                StringBuilder retStr = new StringBuilder(tempStr);
                int index = 1;
                int firstFound = 0;
                bool foundFlag = false;

                foreach (List<string> xrefList in xrefoutsUsed)
                {
                    if (xrefList.Contains(tempStr))
                    {
                        foundFlag = true;
                        // With a single CE, a name can appear in only one list, so no reuse error
                        // can come from here.
                        if (isOnlyCe)
                        {
                            foundFlag = true;
                        }
                        else if (firstFound == 0)
                        {
                            retStr.Append(string.Format(": {0}", index));
                            firstFound = index;
                        }
                        else
                        {
                            retStr.Append(string.Format(", {0} (*** Error ***)", index));
                            errorList.Add(string.Format("Error: {0} for control {1}", tempStr, index) + string.Format(" already used by control {0}", firstFound));
                        }
                    }

                    index++;
                }

                // Names that no CE writes are collected in the unused list instead of the usage
                // list.
                if (foundFlag)
                {
                    xrefoutUses.Add(retStr.ToString());
                }
                else
                {
                    xrefoutUnused.Add(tempStr);
                }
            }
        }

        /// <summary>
        /// This checks if xrefin variables are being used as inputs without actually being 
        /// in the xrefin list.
        /// </summary>
        /// <param name="xrefinsUsed"></param>
        /// <param name="xrefinVars"></param>
        /// <param name="xrefoutVars"></param>
        /// <param name="errorList"></param>
        /// <param name="noticeList"></param>
        private static void CreateXrefinErrorList(List<List<string>> xrefinsUsed, HashSet<string> xrefinVars, HashSet<string> xrefoutVars, List<string> errorList, List<string> noticeList)
        {
            // An input name missing from XREFIN is only a notice when XREFOUT has it, and an error
            // when neither tab does.
            int ceNo = 1;

            foreach (List<string> xrefList in xrefinsUsed)
            {
                foreach (string tempStr in xrefList)
                {
                    if (!xrefinVars.Contains(tempStr))
                    {
                        if (xrefoutVars.Contains(tempStr))
                        {
                            noticeList.Add("Information: " + tempStr + " specified for control" + string.Format(" {0} input switches is referencing an XREFOUT variable.", ceNo));
                        }
                        else
                        {
                            errorList.Add("Error: " + tempStr + " specified for control " + string.Format("{0} does not exist in XREFIN or XREFOUT", ceNo));
                        }
                    }
                }

                ceNo++;
            }
        }

        /// <summary>
        /// This checks if xrefouts used as outputs is not really in the xrefout list.
        /// </summary>
        /// <param name="xrefoutsUsed"></param>
        /// <param name="xrefoutVars"></param>
        /// <param name="errorList"></param>
        private static void CreateXrefoutErrorList(List<List<string>> xrefoutsUsed, HashSet<string> xrefoutVars, List<string> errorList)
        {
            // Every output name must be defined in XREFOUT; each one that is not gives an error
            // naming its control number.
            int ceNo = 1;

            foreach (List<string> xrefList in xrefoutsUsed)
            {
                foreach (string tempStr in xrefList)
                {
                    if (!xrefoutVars.Contains(tempStr))
                    {
                        errorList.Add("Error: " + tempStr + " specified for control " + string.Format("{0} does not exist in XREFOUT", ceNo));
                    }
                }

                ceNo++;
            }
        }

        /// <summary>
        /// This checks if xrefouts used as inputs is not really in the xrefout list.
        /// </summary>
        /// <param name="xrefoutsUsedAsInput"></param>
        /// <param name="xrefoutVars"></param>
        /// <param name="errorList"></param>
        private static void CreateXrefoutTieBackErrorList(List<List<string>> xrefoutsUsedAsInput, HashSet<string> xrefoutVars, List<string> errorList)
        {
            // Tieback names from TB_ rules must be defined in XREFOUT; each one that is not gives
            // an error for its control.
            int ceNo = 1;

            foreach (List<string> xrefList in xrefoutsUsedAsInput)
            {
                foreach (string tempStr in xrefList)
                {
                    if (!xrefoutVars.Contains(tempStr))
                    {
                        errorList.Add("Error: " + tempStr + " specified for control " + string.Format("{0} as a tieback does not exist in XREFOUT", ceNo));
                    }
                }

                ceNo++;
            }
        }

        /// <summary>
        /// Build the xrefoutVar and xrefinVar sets from the Interface File.
        /// </summary>
        /// <param name="interfaceFile"></param>
        /// <param name="xrefinVars"></param>
        /// <param name="xrefoutVars"></param>
        /// <param name="errorList"></param>
        /// <param name="errorMessage"></param>
        private static bool GetXrefinXrefoutLists(string interfaceFile, HashSet<string> xrefinVars, HashSet<string> xrefoutVars, List<string> errorList, ref string errorMessage)
        {
            // Reads the first column of the XREFIN and XREFOUT tabs into the two sets. Names are
            // upper-cased with the invariant culture to match the spreadsheet lists.
            using (DataTable xrefinTab = new DataTable())
            using (DataTable xrefoutTab = new DataTable())
            {
                List<string> tabNames = new List<string>();
                List<DataTable> tableList = new List<DataTable>();
                List<bool> generalList = new List<bool>();

                // Set the data tables to import
                tabNames.Add("XREFIN");
                tableList.Add(xrefinTab);
                generalList.Add(false);

                tabNames.Add("XREFOUT");
                tableList.Add(xrefoutTab);
                generalList.Add(false);

                // Import the data.
                try
                {
                    // A read failure returns false with a prefixed message; the sets may then be
                    // incomplete.
                    XlsxReadWrite.ReadExcel(interfaceFile, tabNames, tableList, generalList, 200);
                }
                catch (Exception e)
                {
                    errorMessage = "GetXrefinXrefoutLists error: " + e.Message;
                    return false;
                }

                // Build the sets and list any obvious errors.
                foreach (DataRow r in xrefinTab.Rows)
                {
                    // A cell with exactly "Model Variable", after trimming and case-sensitive, is
                    // skipped wherever it appears. "END_OF_VARS" ends the tab, so later rows are
                    // ignored.
                    if (r[0].ToString().Trim() == "Model Variable")
                    {
                        continue;
                    }
                    else if (r[0].ToString().Trim() == "END_OF_VARS")
                    {
                        break;
                    }
                    else
                    {
                        // HashSet.Add returns false for a name already present, which is logged as
                        // a duplicate while the scan continues.
                        if (!xrefinVars.Add(r[0].ToString().ToUpper(CultureInfo.InvariantCulture)))
                        {
                            errorList.Add(r[0].ToString().ToUpper(CultureInfo.InvariantCulture) + " is in XREFIN multiple times");
                        }
                    }
                }

                foreach (DataRow r in xrefoutTab.Rows)
                {
                    if (r[0].ToString().Trim() == "Model Variable")
                    {
                        continue;
                    }
                    else if (r[0].ToString().Trim() == "END_OF_VARS")
                    {
                        break;
                    }
                    else
                    {
                        if (!xrefoutVars.Add(r[0].ToString().ToUpper(CultureInfo.InvariantCulture)))
                        {
                            errorList.Add(r[0].ToString().ToUpper(CultureInfo.InvariantCulture) + " is in XREFOUT multiple times");
                        }
                    }
                }

                // Returns true even when duplicates were found; those are reported only through
                // errorList.
                return true;
            }
        }
        #endregion Methods
    }
}
