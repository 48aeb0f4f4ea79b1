/*
 * Turns the comma-separated variable lists in tmp_itab.txt and tmp_otab.txt into GAP blocks, model
 * variables, "Gap Inputs" and "Gap Outputs" spreadsheet rows, and XREFIN/XREFOUT interface sheets.
 * There is one tab folder per control. BuildGapToGap makes two passes over the controls. The first
 * pass runs CreateDataFromTmp_itab on each control's input file and writes that control's inputs
 * sheet. The second pass walks each output file, writes the outputs sheet and, when a model GAP
 * path is given, adds SIM_IN blocks and model rows. The controls share the allModelBlks list of
 * reserved cat.blk names and the model variable lists. Later spreadsheet rows take entries from
 * those lists by running index, so rows must come in the same order the variables were added.
 * Instance properties set at the start of each public method, such as CreateGapModel, NumControls
 * and MaxGapBlockLength, steer every helper. AutoBuildSpreadsheets is a single-control variant
 * with no model GAP.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using nVe.Utility;
using zenvoLin.Utility.GapApi;
using zenvoLin.Utility.Spreadsheet;

namespace zenvoLin.Utility.Builder
{
    public class GapToGapBuilder
    {
        #region Private Fields

        /// <summary>
        /// Module name passed to every GapApiMethods sheet and block call and to the model GAP
        /// creation call.
        /// </summary>
        private const string GapModuleName = "GAP_GAP Builder";
        private const string GapBaseCatName = "SIM_";
        /// <summary>
        /// Description of the SIM_IN sheets, whose blocks are built from tmp_otab rows, that is,
        /// values going into the model.
        /// </summary>
        private const string GapModelBaseInputDescription = "Control to Model";
        /// <summary>
        /// Description of the SIM_OUT sheet, whose blocks are built from tmp_itab rows, that is,
        /// values the model supplies.
        /// </summary>
        private const string GapModelBaseOutputDescription = "Model to Control";

        /// <summary>
        /// Flags deciding which parts BuildDescription and GetTabData put into descriptions.
        /// BuildGapToGap fills them from its arguments; AutoBuildSpreadsheets does not set them, so
        /// it uses whatever the field already holds.
        /// </summary>
        private UseStruct UseStructure;

        /// <summary>
        /// Static, so every instance shares it. Both public methods reset it to empty. On an update
        /// BuildGapToGap sets it from the model GAP file name, and it is appended to the SIM_IN and
        /// SIM_OUT category names, e.g. "SIM_IN_rev3".
        /// </summary>
        private static string Revision = string.Empty;

        #endregion

        #region Private Properties

        /// <summary>
        /// Read only by SetUnitsToCIfNeeded, where it forces a "0" model variable on unit-selection
        /// rows.
        /// </summary>
        private bool UseCForTempUnits { get; set; }
        /// <summary>
        /// True when a model GAP path is given. With it, SIM_IN blocks and model table rows are
        /// built from tmp_otab. Without it, SIM_OUT blocks are added straight from tmp_itab and
        /// inputs are listed on XREFIN.
        /// </summary>
        private bool CreateGapModel { get; set; }
        /// <summary>
        /// Only consulted by RemoveUnusedGapBlocks, which drops existing model blocks that were not
        /// regenerated.
        /// </summary>
        private bool IsUpdate { get; set; }

        /// <summary>
        /// Limit handed to NormalizeCatBlk and MakeUniqueCatBlk, and used by SetCat for its
        /// category length check; set from GetMaxGapBlockLength after CreateGapModel is known.
        /// </summary>
        private int MaxGapBlockLength { get; set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Count of controls (tab folders). Above 1, categories get a _C suffix, model sheets get a
        /// control number and channel descriptions get "for Control n".
        /// </summary>
        public int NumControls { get; set; }

        #endregion

        #region Private Methods

        /* /
         * GENERAL
         */
        private void SetSheetInfo(ref string sheetDescription, ref string categoryName, int controlNum, bool useXrefin)
        {
            // The control suffix is added only when several controls exist and the sheet is not
            // the xrefin case. For example, controlNum 1 with NumControls 2 turns "SIM_IN_rev"
            // into "SIM_IN_rev_2" and appends " - Control #2" to the description.
            if (! useXrefin && (NumControls > 1))
            {
                sheetDescription += $" - Control #{controlNum + 1}";
                categoryName     += $"_{controlNum + 1}";
            }
        }

        /// <summary>
        /// Builds a SIM_IN block for the model GAP with its cat.blk joined by a dot and a type of
        /// Boolean for any type starting with "B", otherwise Analog; group and usage are passed
        /// through as given.
        /// </summary>
        private static GapBlock CreateGapBlock(string cat, string blk, string type, string description, string units,
            string group, string usage)
        {
            GapBlockDescription gbDescription = new GapBlockDescription
            {
                Description = description,
                Units       = units,
                Group       = group,
                Usage       = usage,
            };

            GapBlock gapBlock = new GapBlock
            {
                Description = gbDescription,
                CatBlock    = $"{cat}.{blk}",
                BlockType   = CreateGBType(type),
            };

            return gapBlock;
        }

        /// <summary>
        /// The Spreadsheet Description needs to be appended to Base Description if units is empty
        /// </summary>
        /// <param name="spreadsheetDescription">from the tab spreadsheet</param>
        /// <param name="catBlk">Should be GAP Category.GAP Blk for use in the Spreadsheet Description</param>
        /// <returns>extra text in Spreadsheet Description that isn't used in the GAP Description</returns>
        private static string GetExtraDescription(string spreadsheetDescription, StringBuilder catBlk)
        {
            // Case-insensitive search, so "Speed foo.bar rpm" with catBlk "FOO.BAR" gives index 6;
            // everything after the matched cat.blk, trimmed, is returned, here "rpm".
            var idx = spreadsheetDescription.IndexOf(catBlk.ToString(), StringComparison.InvariantCultureIgnoreCase);
            if (idx >= 0)
            {
                var extraTextIdx = idx + catBlk.Length;
                return spreadsheetDescription.Substring(extraTextIdx).Trim();
            }
            // When the cat.blk does not appear in the description there is no extra text.
            return string.Empty;
        }

        /// <summary>
        /// The ref flag makes the sheet get inserted just once, right before its first block;
        /// callers reset the flag per control so each control gets its own sheet.
        /// </summary>
        private static void InsertSheet(ref bool sheetAdded, string categoryName, string sheetDescription, int sheetNumber)
        {
            if (!sheetAdded)
            {
                GapApiMethods.InsertSheet(GapModuleName, categoryName, sheetDescription, sheetNumber);
                sheetAdded = true;
            }
        }

        /// <summary>
        /// Set the Data type and the GAP Block Type in the GAP Model table
        /// </summary>
        /// <param name="dr">Contains the Data Type and GAP Block Type columns</param>
        /// <param name="type">"BIN", "BOOLEAN", or "B" for Boolean and everything else for Analog (binary in tmp_itab/otab from older GAP versions)</param>
        private static void SetInTypes(DataRow dr, string type)
        {
            // Any type beginning with "B" in either case counts as Boolean, which covers "BIN",
            // "BOOLEAN" and "B"; all other types, including an empty one, become Analog.
            if (type.StartsWith("B", StringComparison.OrdinalIgnoreCase))
            {
                dr["GAP Block Type"] = new CellData("BSIM_IN");
                dr["Data Type"]      = new CellData("B");
                return;
            }
            dr["GAP Block Type"] = new CellData("ASIM_IN");
            dr["Data Type"]      = new CellData("A");
        }

        /// <summary>
        /// The new GAP Block has all inputs, while the old GAP Block has just the done flag.  The value needs to be changed apporpriately
        /// </summary>
        private static GapBlock SetupGapBlock(string cat, string blk, string type, string defaultValue, GapBlockDescription desc, out string valueString)
        {
            // Used for the SIM_OUT blocks added without a model GAP; the caller supplies the
            // already-built description, units, group and usage.
            GapBlock gapBlock = new GapBlock
            {
                Description = desc,
                CatBlock    = $"{cat}.{blk}",
            };

            // An empty default value falls back to "0.0"; otherwise the tmp_itab value is returned
            // unchanged through valueString for AddGapBlock.
            valueString = "0.0";
            if (defaultValue.Length > 0)
            {
                valueString = defaultValue;
            }

            gapBlock.BlockType = type.StartsWith("B", StringComparison.OrdinalIgnoreCase) ? "Boolean" : "Analog";
            return gapBlock;
        }

        /// <summary>
        /// With one control the description is unchanged; with more, control index 1 turns "Speed"
        /// into "Speed for Control 2".
        /// </summary>
        private string CreateItemDescription(string spreadsheetDescription, int controlNum)
        {
            if (NumControls <= 1)
            {
                return spreadsheetDescription;
            }
            return $"{spreadsheetDescription} for Control {controlNum + 1}";
        }

        private static void AddToModelGapInputs(DataTable tableModelGapInputs, DataTable tableModelGapOutputs, string modelVariable,
            string type, List<string> allModelBlks, string spreadsheetDescription)
        {
            // Both counts are taken before the new row is added, so they describe the rows written
            // so far.
            var inputsRowCount = tableModelGapInputs.Rows.Count;
            var outputsRowCount = tableModelGapOutputs.Rows.Count;

            // The combined row count is used as a position in allModelBlks. It names the block
            // just reserved as long as each earlier allModelBlks entry produced exactly one row in
            // one of the two tables. Example: 3 output rows and 2 input rows give key 5, the sixth
            // name.
            var modelKey = outputsRowCount + inputsRowCount;

            var dr = tableModelGapInputs.NewRow();
            // Index and WX numbers are 1-based within the inputs table, so the third input row
            // gets Index "3" and "WX3".
            dr["Index"] = new CellData($"{inputsRowCount + 1}");
            dr["Model Variable"] = new CellData(modelVariable);
            SetInTypes(dr, type);
            // Every model input row gets the TB_AI_DEFAULT rule, whatever its data type.
            dr["Rules"] = new CellData("TB_AI_DEFAULT");
            var mk = modelKey;

            dr["GAP Block Name"] = new CellData(allModelBlks[mk]);
            dr["Description"] = new CellData(spreadsheetDescription);
            dr["WX"] = new CellData("WX" + $"{inputsRowCount + 1}");
            tableModelGapInputs.Rows.Add(dr);
        }

        /// <summary>
        /// With a model GAP the xref location is shifted past the xrefout inputs, so channel 4 with
        /// 3 such inputs gives 7; without one it stays 4.
        /// </summary>
        private int GetItemXrefOutLocation(int channelCount, int numXrefoutInputs)
        {
            var ixol = CreateGapModel ? channelCount + numXrefoutInputs : channelCount;
            return ixol;
        }

        /// <summary>
        /// Same "B" prefix rule as SetInTypes and SetupGapBlock, returning the GAP block type name.
        /// </summary>
        private static string CreateGBType(string type)
        {
            var gbType = type.StartsWith("B", StringComparison.OrdinalIgnoreCase) ? "Boolean" : "Analog";
            return gbType;
        }

        /* /
         * BUILD
         */

        internal bool CreateDataFromTmp_itab(Collection<GapBlock> dtSource, bool hasGapSource, int controlNum, bool noDefault, ref int numXrefoutInputs, StreamReader TabIn,
            ref int iPage, ref bool catLengthErrorDisplayed, List<string> allModelBlks, List<Builder.ModelVariable> inputModelVars, List<string> inputArray,
            ref int iBlk, DataTable tableModelGapOutputs, out string errorMessage, ref string warningMessage)
        {
            // Reads one control's tmp_itab.txt. Each data line must have at least 9 comma fields,
            // and a line containing END OF VARIABLES stops the read. A row whose value field is
            // empty, or every row when noDefault is set, becomes a model variable with a unique
            // cat.blk and a model output row. Without a model GAP it also becomes a SIM_OUT block.
            // The reader is always closed before returning or throwing.
            StringBuilder type, Extra;
            StringBuilder StringDesc;
            StringBuilder units, group, usage;

            // Without a model GAP, model-fed variables are listed on XREFIN and their blocks are
            // written here; with one, only the model tables are filled.
            var useXrefin = ! CreateGapModel;
            
            // iPage is the sheet number for InsertSheet and AddGapBlock, so it advances once per
            // control before the SIM_OUT sheet is placed.
            iPage++;
            var sheetDescription = GapModelBaseOutputDescription;
            // Because useXrefin is true whenever no model GAP is built, the control suffix is only
            // added here when a model GAP exists and there are several controls.
            var categoryName = $"SIM_OUT{Revision}";
            SetSheetInfo(ref sheetDescription, ref categoryName, controlNum, useXrefin);
            var sheetAdded = false;

            // The first line is a header and is not treated as a variable.
            TabIn.ReadLine(); // Skip the first line
            string text;
            var lineNum = 0;

            try
            {
                // Peek returns -1 at end of stream, so the loop also ends on files without an END
                // OF VARIABLES line.
                while (TabIn.Peek() >= 0)
                {
                    // Keep reading and adding until the EOF is reached.
                    text = TabIn.ReadLine();

                    if (text.Contains("END OF VARIABLES"))
                    {
                        break;
                    }

                    // Counts only data lines after the header, so error messages report the
                    // variable's position rather than the raw file line.
                    lineNum++;
                    var fields = NetSimUtils.FindFields(text, ',', 0);
                    // fields[8], the description, is read below, so any line with fewer than 9
                    // fields ends the read with an error.
                    if (fields.Count < 9)
                    {
                        TabIn.Close();
                        errorMessage = $"tmp_itab.txt line {lineNum} for control {controlNum + 1}" + " is too short";
                        return false;
                    }

                    // Field 2 holds the row's value. Field 5 is cat.blk and field 1 the variable
                    // name. SetType works out the type from fields 1 and 6. Quotes are stripped
                    // from all of them.
                    var MessageNum = new StringBuilder(fields[2].Replace("\"", ""));
                    type           = Builder.SetType(fields[1], fields[6]).Replace("\"", "");
                    var catBlk     = new StringBuilder(fields[5].Replace("\"", ""));
                    var varName    = new StringBuilder(fields[1].Replace("\"", ""));

                    // The value is captured before noDefault clears it. The GAP block still gets
                    // the value from the file as its default, while the row is forced down the
                    // model variable path.
                    var defaultValue = MessageNum.ToString();
                    if (noDefault)
                    {
                        MessageNum.Length = 0;
                    }

                    // Splits cat.blk into at most two parts on the first dot; NormalizeCatBlk then
                    // fits them to MaxGapBlockLength.
                    var catBlkList = NetSimUtils.FindFields(catBlk.ToString(), '.', 2);
                    var catLengthOk = true;
                    Builder.NormalizeCatBlk(catBlkList, ref catLengthOk, MaxGapBlockLength, ref warningMessage);

                    // SetDescriptions splits field 8 into the full description text and the Extra
                    // text used as the model variable and block description.
                    Builder.SetDescriptions(fields[8], out StringDesc, out Extra);
                    units = new StringBuilder("");
                    group = new StringBuilder();
                    usage = new StringBuilder();
                    // With a GAP source, the block's own description, units, group and usage are
                    // looked up by category and block. Any text after cat.blk in the description
                    // is kept as extra data, and StringDesc is rebuilt from all of them.
                    if (hasGapSource)
                    {
                        var ExtraGapData = string.Empty;
                        var extraDescIdx = StringDesc.ToString()
                                               .IndexOf(catBlk.ToString(), StringComparison.OrdinalIgnoreCase);

                        if (extraDescIdx >= 0)
                        {
                            var extraDescStartIdx = extraDescIdx + catBlk.Length;
                            try
                            {
                                // Takes everything after the matched cat.blk to the end of the
                                // description, trimmed.
                                ExtraGapData = StringDesc.ToString().Substring(extraDescStartIdx, StringDesc.ToString().Length - extraDescStartIdx).Trim();
                            }
                            catch (Exception e)
                            {
                                throw new Exception($"Error processing line {lineNum}" + $" of tmp_otab.txt for {TabIn}. {e.Message}");
                            }
                        }

                        var gapDescription = new StringBuilder();
                        try
                        {
                            // A failed lookup ends the read with an error message instead of an
                            // exception, after closing the reader.
                            SpreadsheetTools.ExtractData(dtSource, catBlkList[0], catBlkList[1], gapDescription, units, group, usage);
                        }
                        catch (Exception exception)
                        {
                            errorMessage = "CreateDataFromTmp_itab error: " + exception.Message;
                            TabIn.Close();
                            return false;
                        }
                        // When the GAP source has a description, Extra is replaced by that
                        // description with the extra text appended; otherwise Extra keeps the
                        // tmp_itab text.
                        UpdateGapDescription(gapDescription, ExtraGapData, Extra);
                        // Builds the row description from field 8 and the GAP data, including only
                        // the parts enabled in UseStructure.
                        var TabDescription = SpreadsheetTools.BuildDescription(fields[8], gapDescription.ToString(), units.ToString(), group.ToString(), usage.ToString(), ExtraGapData, UseStructure);

                        StringDesc.Clear();
                        StringDesc.Append(TabDescription);
                    }

                    // With several controls the category gains a _C suffix, e.g. "TURB" for
                    // control index 1 becomes "TURB_C2", unless it is already near the length
                    // limit.
                    var cat = SetCat(catBlkList[0], controlNum, ref catLengthErrorDisplayed, ref warningMessage);
                    var blk = catBlkList[1];

                    Builder.ModelVariable mdlVar = default(Builder.ModelVariable);

                    // An empty value means the model supplies this variable, so a cat.blk name is
                    // reserved for it in the model.
                    if (MessageNum.ToString().Length == 0)
                    {
                        // Use varName.Extra[2] from Tmp_itab as the variable name
                        catBlk.Clear();
                        catBlk.Append(cat + "." + blk);
                        // A name already reserved by an earlier row or control is altered in place
                        // by MakeUniqueCatBlk; if that fails, its error message is returned after
                        // the reader is closed.
                        if (allModelBlks.Contains(catBlk.ToString()))
                        {
                            var bSuccess = Builder.MakeUniqueCatBlk(catBlk, allModelBlks,
                                MaxGapBlockLength, out errorMessage);
                            if (bSuccess == false)
                            {
                                TabIn.Close();
                                return false;
                            }
                        }

                        // Reserving the name lets later rows and the tmp_otab pass avoid it.
                        // AddToModelGapInputs also looks names up in this list by position.
                        allModelBlks.Add(catBlk.ToString());

                        // The model variable is the cat.blk with the dot swapped for an
                        // underscore, e.g. "TURB_C2.SPD" becomes "TURB_C2_SPD".
                        mdlVar.Variable = catBlk.ToString().Replace('.', '_');
                        mdlVar.Description = Extra.ToString();
                        inputModelVars.Add(mdlVar);
                        // Split again because MakeUniqueCatBlk may have changed the category or
                        // block part.
                        catBlkList = NetSimUtils.FindFields(catBlk.ToString(), '.', 2);
                        cat = catBlkList[0];
                        blk = catBlkList[1];
                    }

                    // Example: category "TURB_C2", block "SPD" and variable "N1" give
                    // "TURB_C2_SPD_N1".
                    var label = $"{cat}_{blk}_{varName}";

                    if (MessageNum.ToString().Length == 0)
                    {
                        // The counter is shared by reference across all controls, so the xrefin
                        // entry index keeps rising from control to control.
                        numXrefoutInputs++;
                        if (useXrefin)
                        {
                            inputArray.Add($"{label},{numXrefoutInputs},{label}");
                        }

                        // iBlk counts blocks for this control and is passed on to AddGapBlock by
                        // reference.
                        iBlk++;
                        // Every model-fed row adds a row to the model GAP outputs table, whether
                        // or not a model GAP is built.
                        Builder.AddToModelGapOutputs(tableModelGapOutputs, mdlVar.Variable, type.ToString(),
                            allModelBlks, StringDesc.ToString());

                        // Without a model GAP the SIM_OUT sheet is inserted before the first
                        // block, and each model-fed variable becomes a block in it.
                        if (! CreateGapModel)
                        {
                            // for -xp, add GAP blocks here instead
                            InsertSheet(ref sheetAdded, categoryName, sheetDescription, iPage);

                            GapBlockDescription gapBlockDescription = new GapBlockDescription
                            {
                                Description = Extra.ToString(),
                                Units       = units.ToString(),
                                Group       = group.ToString(),
                                Usage       = usage.ToString(),
                            };

                            // The block description is Extra rather than the full row description,
                            // and its default value comes from the value captured before noDefault
                            // was applied.
                            var gapBlock = SetupGapBlock(cat, blk, type.ToString(), defaultValue, gapBlockDescription, out var valueString);

                            // Wide fixed limits of ±9e20 are given to every generated block.
                            const string minimumValue = "-9e20";
                            const string maximumValue = "9e20";

                            BlockBuilder.AddGapBlock(gapBlock, ref iPage, true, ref iBlk, true, valueString,
                                 minimumValue, maximumValue, GapModuleName, categoryName, sheetDescription);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception in the loop closes the reader and is rethrown as a new exception
                // carrying the data line number and the original message.
                TabIn.Close();
                throw new Exception($"Error reading data on line {lineNum} of tmp_itab.txt." + " " + exception.Message);
            }

            // The caller's reader is closed after this call, so anything that needs tmp_itab again
            // must open a new reader.
            TabIn.Close();
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Writes one sheet of the interface workbook with Model Variable, Index and Description
        /// columns: XREFIN when isIns is true, otherwise XREFOUT. The index is shared by reference,
        /// so XREFOUT numbering runs on through input and output variables. On XREFIN with xrefin
        /// in use it is reset to 0 before numbering. Any write error or exception returns false
        /// with a message.
        /// </summary>
        private static bool BuildXrefSheet(bool isIns, List<Builder.ModelVariable> inputVars, List<Builder.ModelVariable> outputVars, string interfaceFileWithPath, bool useXrefin, ref int index, out string errorMessage)
        {
            var sheetName = "XREFOUT";
            if (isIns)
            {
                sheetName = "XREFIN";
            }

            using (var table = new DataTable())
            {
                table.Columns.Add("Model Variable", typeof(CellData));
                table.Columns.Add("Index", typeof(CellData));
                table.Columns.Add("Description", typeof(CellData));

                if (isIns)
                {
                    if (useXrefin)
                    {
                        // Reset so XREFIN numbering is independent of the XREFOUT sheet written
                        // first.
                        index = 0; // Inputs indices always start over at 1
                        Builder.AddVarToTable(inputVars, table, ref index);
                    }
                    else
                    {
                        // There are no model variables yet, so xrefin will be manually edited later
                        var dr = table.NewRow();
                        // With a model GAP there are no xrefin variables, so a single DUMMY row
                        // with index 1 is written.
                        dr["Model Variable"] = new CellData("DUMMY");
                        dr["Index"] = new CellData("1");
                        dr["Description"] = new CellData("DUMMY");
                        table.Rows.Add(dr);
                    }
                }
                else
                {
                    // if not running "-xp" (NOT creating model GAP), then "-ip" options where used, so skip adding input variables to xrefin (add to xrefout instead)
                    if (!useXrefin)
                    {
                        // With a model GAP, model-fed inputs are listed on XREFOUT ahead of the
                        // outputs, so outputs are numbered after them.
                        Builder.AddVarToTable(inputVars, table, ref index);
                    }

                    Builder.AddVarToTable(outputVars, table, ref index);
                }

                // An error can come back either as a message or as an exception; both return
                // false.
                try
                {
                    // Don't close YCS file if an exception occurs, but do overwrite an existing file.
                    XlsxReadWrite.WriteExcelTab(interfaceFileWithPath, sheetName, table, true, out errorMessage, false);

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        return false;
                    }
                }
                catch (Exception exception)
                {
                    errorMessage = "BuildXrefSheet error: " + exception.Message;
                    return false;
                }
            }

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// With a model GAP or several folders the interface goes two levels above the first tab
        /// folder, otherwise one level. So "C:\p\c1\tmp" resolves to "C:\p\name" or "C:\p\c1\name".
        /// </summary>
        private string SetInterfaceFile(List<string> tabFolders, string interfaceName)
        {
            string interfaceFileWithPath;
            if (CreateGapModel || tabFolders.Count > 1)
            {
                interfaceFileWithPath = Path.Combine(tabFolders[0], "..", "..", interfaceName);
            }
            else
            {
                interfaceFileWithPath = Path.Combine(tabFolders[0], "..", interfaceName);
            }
            return interfaceFileWithPath;
        }

        /// <summary>
        /// Keeps the file name up to its first dot and then its trailing digits, so "plant12.gap"
        /// gives "_rev12" and "plant.gap" gives "_rev".
        /// </summary>
        private static string SetRevision(string modelGap)
        {
            var fileName = new FileInfo(modelGap);
            var nam = fileName.Name.ToArray().TakeWhile(name => !name.Equals('.'));
            var numericName = nam.ToArray().Reverse().TakeWhile(Char.IsNumber).Reverse();
            var numbersOnly = string.Concat(numericName.ToArray());
            if (!string.IsNullOrEmpty(numbersOnly))
            {
                // Parsing drops leading zeros, so "m007" gives "_rev7". A digit run too large for
                // Int32 makes Convert throw an OverflowException.
                var previousRevisionNumber = Convert.ToInt32(numbersOnly, CultureInfo.InvariantCulture);
                return $"_rev{previousRevisionNumber}";
            }
            return $"_rev";
        }

        /// <summary>
        /// Runs only on an update with existing model blocks. Existing blocks whose cat.blk was
        /// regenerated are removed from the local collection, and the blocks left over are removed
        /// from the model GAP.
        /// </summary>
        private void RemoveUnusedGapBlocks(List<string> allModelBlks, Collection<GapBlock> existingGapData)
        {
            if (IsUpdate && existingGapData.Count > 0)
            {
                foreach (var gapBlock in allModelBlks)
                {
                    // Step through all new gap blocks and remove all existing that match, leaving the cat.blks that need to be removed
                    if (existingGapData.Any(catBlock => catBlock.CatBlock == gapBlock))
                    {
                        // Each regenerated name removes only the first existing block with that
                        // cat.blk.
                        var gb = existingGapData.ToList().Find(catBlock => catBlock.CatBlock == gapBlock);
                        existingGapData.Remove(gb);
                    }
                }

                // Remove all remaining (unused) gap blocks from model GAP
                foreach (var gapBlock in existingGapData)
                {
                    // Whatever remains here had no counterpart in this build's reserved names.
                    GapApiMethods.RemoveGapBlock(gapBlock.CatBlock);
                }
            }
        }

        /// <summary>
        /// The result goes into the third argument. If the looked-up description is empty, the
        /// target keeps its text. Otherwise it becomes that description with the extra text
        /// appended with no separator, e.g. "Pump speed" and "rpm" give "Pump speedrpm".
        /// </summary>
        private static void UpdateGapDescription(StringBuilder sbDescription, string ExtraDesc, StringBuilder gapDescription)
        {
            if (sbDescription.Length > 0)
            {
                gapDescription.Clear();
                gapDescription.Append(sbDescription.ToString());
                if (ExtraDesc.Length > 0)
                {
                    gapDescription.Append(ExtraDesc);
                }
            }
        }

        /// <summary>
        /// With one control the category is returned unchanged.
        /// </summary>
        private string SetCat(string cat, int controlNumber, ref bool catLengthErrorDisplayed, ref string warningMessage)
        {
            string normalizedCategory;
            if (NumControls > 1)
            {
                normalizedCategory = $"{cat}_C{controlNumber + 1}";
                // With MaxGapBlockLength 20, categories of 17 or more characters cannot take the
                // suffix. They are kept as they are, and the warning is set only once per run via
                // the shared flag.
                if (cat.Length >= MaxGapBlockLength - 3)
                {
                    if (!catLengthErrorDisplayed)
                    {
                        warningMessage = $"Category {cat} is greater than {MaxGapBlockLength - 4}" +
                                         " characters so the category created in the model GAP will be very different than the control's.\n" +
                                         "Either shorten that category name or accept that the GAP block category in the model will be very different";
                        catLengthErrorDisplayed = true;
                    }
                    normalizedCategory = cat;
                }
            }
            else
            {
                normalizedCategory = cat;
            }

            return normalizedCategory;
        }

        /// <summary>
        /// Loads the GAP file for this control into its block collection. A null list, a missing
        /// entry or an empty name leaves the flag false and returns an empty error message. A load
        /// that reports no data is an error.
        /// </summary>
        private static void SetHasGapSource(List<string> gapFiles, List<Collection<GapBlock>> gapBlockCollList, List<bool> hasGapSource, int index, out string errorMessage)
        {
            if ((gapFiles != null) && (gapFiles.Count > index) && (gapFiles[index].Length > 0))
            {
                hasGapSource[index] = SpreadsheetTools.GetDataTableFromGAP(gapFiles[index], gapBlockCollList[index], false, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return;
                }

                if (!hasGapSource[index])
                {
                    errorMessage = "Couldn't get the tab data";
                    return;
                }
            }
            errorMessage = string.Empty;
        }

        /// <summary>
        /// Written into each control spreadsheet. The spreadsheet sits in the tab folder's parent,
        /// and in the same cases SetInterfaceFile puts the interface one level higher, so "..\name"
        /// resolves to it.
        /// </summary>
        private string SetRelativeInterface(string interfaceName)
        {
            if (CreateGapModel || (NumControls > 1))
            {
                return Path.Combine("..", interfaceName);
            }
            return interfaceName;
        }

        /// <summary>
        /// A model GAP limits cat.blk parts to 20 characters; otherwise the limit is 99.
        /// </summary>
        private int GetMaxGapBlockLength()
        {
            if (!CreateGapModel)
            {
                return 99;
            }
            return 20;
        }

        /// <summary>
        /// All but cat.blk if Description is empty
        /// </summary>
        private static void SetSheetDescription(bool hasGapSource, StringBuilder spreadsheetDescription, StringBuilder catBlk, Collection<GapBlock> gapBlockList, Collection<string> catBlkList, StringBuilder units, StringBuilder gapDescription, string baseDescription)
        {
            // Does nothing without a GAP source. At both call sites the units argument receives
            // ExtraGapData, which later becomes the SIM_IN block's units, and gapDescription
            // receives StringDesc.
            if (hasGapSource)
            {
                // Text after cat.blk in the tmp_otab description is kept and appended to the GAP
                // description.
                var ExtraDesc = GetExtraDescription(spreadsheetDescription.ToString(), catBlk);

                var desc = new StringBuilder();
                var group = new StringBuilder();
                var usage = new StringBuilder();

                SpreadsheetTools.ExtractData(gapBlockList, catBlkList[0], catBlkList[1], desc, units, group, usage);

                UpdateGapDescription(desc, ExtraDesc, gapDescription);
                // This structure is built locally and ignores UseStructure: description, units and
                // channel number are included, group and usage are not.
                var useStructure = new UseStruct
                {
                    UseDescription = true,
                    UseUnits = true,
                    UseGroup = false,
                    UseUsage = false,
                    UseChannelNumber = true
                };

                var tabDescription = SpreadsheetTools.BuildDescription(baseDescription, desc.ToString(), units.ToString(), group.ToString(), usage.ToString(), ExtraDesc, useStructure);

                // Replaces the caller's description text, which then feeds the channel description
                // and the model input row.
                spreadsheetDescription.Clear();
                spreadsheetDescription.Append(tabDescription);
            }
        }

        /// <summary>
        /// Copies each tab row into the target table. Rows with an empty Model Variable, or all
        /// rows when noDefault is set, take the next input model variable by the shared running
        /// index. That index must follow the order CreateDataFromTmp_itab added the variables.
        /// </summary>
        private void AddToTableWithModelVars(DataTable tableWithModelVars, DataTable dtTabData, bool hasGapSource, bool noDefault, List<Builder.ModelVariable> inputModelVars, ref int inputModelVarsIndex)
        {
            foreach (DataRow dr in dtTabData.Rows)
            {
                var newRow = tableWithModelVars.NewRow();
                // Copies every column value of the source row into the new row of the cloned
                // table.
                newRow.ItemArray = dr.ItemArray.Clone() as object[];

                // Non-short-circuit OR, but both operands are plain reads so the result is the
                // same as with ||.
                if ((dr["Model Variable"].ToString().Length == 0) | noDefault)
                {
                    newRow["Model Variable"] = new CellData(inputModelVars[inputModelVarsIndex].Variable);
                    if (CreateGapModel)
                    {
                        // The default rule is set only when a model GAP is built.
                        newRow["Rules"] = new CellData("TB_AI_DEFAULT");
                    }
                    inputModelVarsIndex++;
                }
                else
                {
                    // Rows that keep their own value may still be switched to "0" when Celsius
                    // temperature units are requested.
                    SetUnitsToCIfNeeded(newRow);
                }

                // there needs to be a GAP_GAP value to the Model Variable column for gap inputs (namely if ModelVariable.Length > 0 for the row
                if (!hasGapSource)
                {
                    // Without a GAP source, each row is tagged GAP_GAP in column K0.
                    newRow["K0"] = new CellData("GAP_GAP");
                }

                tableWithModelVars.Rows.Add(newRow);
            }
        }

        private void SetUnitsToCIfNeeded(DataRow dr)
        {
            // Matches the unit-selection row by its description text; the flag and the text must
            // both hold for the value to become "0".
            if (UseCForTempUnits && dr["Description"].ToString().Contains("Model Variable Units (0=C"))
            {
                dr["Model Variable"] = new CellData("0");
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Runs the full build. It copies the interface template, prepares the model GAP (new or
        /// existing), then makes two passes over the controls: tmp_itab for inputs, then tmp_otab
        /// for outputs. After the passes it writes XREFOUT and XREFIN, the model spreadsheet when a
        /// model GAP is built, removes stale blocks and saves the GAP. Any failure returns false
        /// with errorMessage set.
        /// </summary>
        public bool BuildGapToGap(List<string> tabFolders, List<string> gapFiles, bool isUpdate, string modelGap,
            string cdrName, bool noDefault, string spreadsheetName, string interfaceName, bool useDescription,
            bool useUnits, bool useGroup, bool useUsage, bool useChannelNumber, bool useCForTempUnits,
            out string errorMessage, ref string warningMessage)
        {
            // These flags shape every description built during the run, through BuildDescription
            // and GetTabData.
            UseStructure.UseDescription = useDescription;
            UseStructure.UseUnits = useUnits;
            UseStructure.UseGroup = useGroup;
            UseStructure.UseUsage = useUsage;
            UseStructure.UseChannelNumber = useChannelNumber;

            UseCForTempUnits = useCForTempUnits;

            // Any non-empty model GAP path switches the whole run to model mode.
            CreateGapModel = !string.IsNullOrEmpty(modelGap);
            IsUpdate = isUpdate;

            // Must come after CreateGapModel is set, because the limit depends on it.
            MaxGapBlockLength = GetMaxGapBlockLength();

            // Checked after the settings are stored, so an early return still leaves them set on
            // the instance.
            if ((tabFolders == null) || (tabFolders.Count < 1))
            {
                errorMessage = "Must be at least one tmp folder specified";
                return false;
            }

            // Both files are opened for every folder before any work starts, so a missing file
            // fails the run before any output is written.
            var tabIn = new List<StreamReader>();
            var tabOut = new List<StreamReader>();
            try
            {
                foreach (var tabFolder in tabFolders)
                {
                    tabIn.Add(new StreamReader(tabFolder + @"\tmp_itab.txt"));
                    tabOut.Add(new StreamReader(tabFolder + @"\tmp_otab.txt"));
                }
            }
            catch (Exception exception)
            {
                errorMessage = exception.Message;
                return false;
            }

            // The XREFIN_XREFOUT.xlsx and IO_Starter.xlsx templates are read from the executable's
            // directory and copied over any existing files.
            // The program's folder; the main module is the runtime itself under Mono.
            var exePath = AppDomain.CurrentDomain.BaseDirectory;

            // Uses the folder count, since NumControls is not set until later.
            var interfaceFileWithPath = SetInterfaceFile(tabFolders, interfaceName);

            try
            {
                /* there needs to be both an "SIM_IN" and an "SIM_OUT" for occurances of Model_GAP blocks in interface
                 * However, the number needs to vary with the type (Analog or Boolean), the number of Xrefin and Xrefout's, et al.
                 *  - that number won't be known until the blocks are created, and positions must be passed to void CreateGapBlock,
                 *  and the position must vary based on the type if the other type isn't in the same spreadsheet with the same type of data.
                 * So, I'll start by creating the file, and then delete and copy as necessary
                 */
                File.Copy(Path.Combine(exePath, "XREFIN_XREFOUT.xlsx"), interfaceFileWithPath, true);
            }
            catch (Exception exception)
            {
                // A failure to copy the interface template ends the run before any GAP work
                // starts.
                errorMessage = exception.Message;
                return false;
            }

            // Running indices into the input and output model variable lists, carried across all
            // controls as spreadsheet rows consume them.
            var inputModelVarsIndex = 0;
            var outputModelVarsIndex = 0;

            // Cleared so a revision suffix from an earlier run does not carry over.
            Revision = string.Empty;
            var existingGapData = new Collection<GapBlock>();

            // On an update, the existing model blocks are read for later pruning and the revision
            // suffix comes from the file name; otherwise a new model GAP is created when a path is
            // given.
            if (IsUpdate)
            {
                SpreadsheetTools.GetDataTableFromGAP(modelGap, existingGapData, true, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return false;
                }
                Revision = SetRevision(modelGap);
            }
            else if (CreateGapModel && !GapApiMethods.CreateMicronet102Gap(modelGap, GapModuleName, true, out errorMessage, cdrName))
            {
                return false;
            }

            // Collects model output rows across all controls for io_model.xlsx.
            using (var tableModelGapOutputs = new DataTable())
            {
                try
                {
                    XlsxConfig.SetupGapSheetDataTable(tableModelGapOutputs);
                    var hasGapSource = new List<bool>();
                    var gapBlockCollList = new List<Collection<GapBlock>>();

                    // Set here for the helpers that follow, from the same folder count used for
                    // the interface path.
                    NumControls = tabFolders.Count;
                    var allModelBlks = new List<string>();
                    var modelVarsFromInputs = new List<Builder.ModelVariable>();
                    var modelVarsFromOutputs = new List<Builder.ModelVariable>();
                    var inputArray = new List<string>(); // used for mdlvarname - xbAdapterVar - mdlVarInDescripion used on xref in tab
                    using (var dtTabData = new DataTable("Sheet Data"))
                    {
                        try
                        {
                            XlsxConfig.SetupGapSheetDataTable(dtTabData);

                            var spreadSheetName = string.Empty;
                            // The project name is used for each control's API link.
                            if (CreateGapModel)
                            {
                                spreadSheetName = GapApiMethods.GetProjectName();
                            }

                            // numXrefoutInputs starts at 1 and serves as the GAP sheet number;
                            // numAdapters starts at 0 and counts model-fed inputs.
                            var numXrefoutInputs = 1;
                            var numAdapters = 0;
                            var catLengthErrorDisplayed = false;
                            for (var iTab = 0; iTab < NumControls; iTab++)
                            {
                                gapBlockCollList.Add(new Collection<GapBlock>());

                                var numTabBlocks = 0;
                                hasGapSource.Add(false);

                                // Each control has its own optional GAP source and block
                                // collection, indexed like the folders.
                                SetHasGapSource(gapFiles, gapBlockCollList, hasGapSource, iTab, out errorMessage);
                                if (!string.IsNullOrEmpty(errorMessage))
                                {
                                    return false;
                                }

                                if (CreateGapModel)
                                {
                                    GapApiMethods.CreateApiLink(spreadSheetName, out errorMessage);
                                    if (!string.IsNullOrEmpty(errorMessage))
                                    {
                                        return false;
                                    }
                                }

                                // numAdapters fills the method's numXrefoutInputs parameter and
                                // numXrefoutInputs fills its iPage parameter, so here they carry
                                // the input count and the sheet number.
                                if (!CreateDataFromTmp_itab(gapBlockCollList[iTab], hasGapSource[iTab], iTab, noDefault, ref numAdapters,
                                    tabIn[iTab], ref numXrefoutInputs, ref catLengthErrorDisplayed, allModelBlks, modelVarsFromInputs, inputArray, ref numTabBlocks,
                                    tableModelGapOutputs, out errorMessage, ref warningMessage))
                                {
                                    return false;
                                }

                                // Each control's spreadsheet goes in its tab folder's parent,
                                // under the same file name.
                                var spreadsheetFileName = Path.Combine(tabFolders[iTab], "..", spreadsheetName);
                                try
                                {
                                    var fileInfo = new FileInfo(spreadsheetFileName); // fix relative paths
                                    spreadsheetFileName = fileInfo.FullName;

                                    // Overwrites any existing spreadsheet with the starter
                                    // template before it is filled.
                                    File.Copy(Path.Combine(exePath, "IO_Starter.xlsx"), spreadsheetFileName, true);
                                }
                                catch (Exception exception)
                                {
                                    errorMessage = exception.Message;
                                    return false;
                                }

                                var relInterfaceFile = SetRelativeInterface(interfaceName);

                                // Update the general tab
                                if (!XlsxReadWrite.UpdateGeneralSheet(spreadsheetFileName, relInterfaceFile, out errorMessage))
                                {
                                    return false;
                                }

                                try // Update the turbine spreadsheet inputs
                                {
                                    // A fresh reader is needed because CreateDataFromTmp_itab
                                    // closed the one in tabIn.
                                    using (var TabIn = new StreamReader(tabFolders[iTab] + @"\tmp_itab.txt"))
                                    {
                                        if (!SpreadsheetTools.GetTabData(TabIn, gapBlockCollList[iTab], UseStructure, dtTabData, out errorMessage))
                                        {
                                            return false;
                                        }
                                    }
                                    
                                    // Clone copies only the schema, giving an empty table for the
                                    // rows with model variables filled in.
                                    var dtTable = dtTabData.Clone();
                                    AddToTableWithModelVars(dtTable, dtTabData, hasGapSource[iTab], noDefault, modelVarsFromInputs, ref inputModelVarsIndex);

                                    if (!XlsxUtils.UpdateGapInputOutputSheet(spreadsheetFileName, "Gap Inputs", dtTable, out errorMessage))
                                    {
                                        return false;
                                    }
                                    // Cleared so the next control's rows are not mixed into its
                                    // sheet.
                                    dtTabData.Clear();
                                }
                                catch (Exception exception)
                                {
                                    errorMessage = "Couldn't create " + spreadsheetFileName + ". " + exception.Message;
                                    return false;
                                }

                                /* Now time to create all the subs for outputs */
                            }

                            var inputChannelList = new List<Builder.ChannelInfo>();
                            var outputChannelList = new List<List<Builder.ChannelInfo>>();
                            var screenCalcsArray = new List<string>();
                            using (var dtTableFromTabData = new DataTable()) // So it can be disposed of...
                            {
                                try
                                {
                                    XlsxConfig.SetupGapSheetDataTable(dtTableFromTabData);

                                    for (var iTab = 0; iTab < NumControls; iTab++)
                                    {
                                        var sheetAdded = false;

                                        // This counter now serves as the sheet number, so the
                                        // SIM_IN sheets come after the SIM_OUT sheets.
                                        numXrefoutInputs++; // Xrefin ends at the current iValue, so go the next number

                                        var sheetDescription = GapModelBaseInputDescription;
                                        var categoryName = $"SIM_IN{Revision}";
                                        // Passing false means several controls always get their
                                        // own SIM_IN sheet and category, e.g. "SIM_IN_2" for
                                        // control index 1.
                                        SetSheetInfo(ref sheetDescription, ref categoryName, iTab, false);

                                        outputChannelList.Add(new List<Builder.ChannelInfo>());

                                        var numTabBlocks = 0; // For GAP's "Number of Apis"

                                        var ignoredYcsVars = 0; // For the calculation of the index for xrefout

                                        // The first line of tmp_otab is a header.
                                        tabOut[iTab].ReadLine(); // Skip the first line
                                        while (tabOut[iTab].Peek() >= 0)
                                        {
                                            // For each AO....
                                            var text = tabOut[iTab].ReadLine();
                                            if (text.Contains("END OF VARIABLES"))
                                            {
                                                break;
                                            }

                                            // Counts data lines for the length error message.
                                            ignoredYcsVars++;
                                            var fields = NetSimUtils.FindFields(text, ',', 0);
                                            if (fields.Count < 9)
                                            {
                                                errorMessage = $"tmp_otab.txt line {ignoredYcsVars}" + $" for control {iTab + 1} is too short";
                                                return false;
                                            }

                                            var type = Builder.SetType(fields[1], fields[6]);
                                            var catBlk = new StringBuilder(fields[5]);
                                            var varName = new StringBuilder(fields[1]);

                                            varName.Replace("\"", "");
                                            type.Replace("\"", "");
                                            catBlk.Replace("\"", "");

                                            var catBlkList = new Collection<string>();
                                            catBlkList = NetSimUtils.FindFields(catBlk.ToString(), '.', 2);

                                            Builder.NormalizeCatBlk(catBlkList, ref catLengthErrorDisplayed, MaxGapBlockLength, ref warningMessage);

                                            // Field 8, unquoted and trimmed, is the description
                                            // used for the sheet, the channel and the model
                                            // variable.
                                            var MessageNum = new StringBuilder(fields[8]);
                                            MessageNum.Replace("\"", "");
                                            MessageNum = new StringBuilder(MessageNum.ToString().Trim());
                                            var StringDesc = new StringBuilder(MessageNum.ToString());
                                            var ExtraGapData = new StringBuilder("");

                                            // With a GAP source this rewrites the description and
                                            // fills ExtraGapData with the block's units.
                                            SetSheetDescription(hasGapSource[iTab], MessageNum, catBlk, gapBlockCollList[iTab],
                                                catBlkList, ExtraGapData, StringDesc, fields[8]);

                                            var cat = SetCat(catBlkList[0], iTab, ref catLengthErrorDisplayed, ref warningMessage);
                                            var blk = catBlkList[1];

                                            catBlk.Clear();
                                            catBlk.Append(cat + "." + blk);
                                            // Names are checked against every name reserved so
                                            // far, across all controls and the tmp_itab pass.
                                            if (allModelBlks.Contains(catBlk.ToString()))
                                            {
                                                var bSuccess = Builder.MakeUniqueCatBlk(catBlk, allModelBlks,
                                                    MaxGapBlockLength, out errorMessage);
                                                if (bSuccess == false)
                                                {
                                                    return false;
                                                }
                                            }

                                            allModelBlks.Add(catBlk.ToString());

                                            Builder.ModelVariable modelVariable;

                                            // Every tmp_otab row becomes an output model variable
                                            // named from its unique cat.blk.
                                            modelVariable.Variable = catBlk.ToString().Replace('.', '_');
                                            modelVariable.Description = StringDesc.ToString();
                                            modelVarsFromOutputs.Add(modelVariable);

                                            // Split again because MakeUniqueCatBlk may have
                                            // changed either part.
                                            catBlkList = NetSimUtils.FindFields(catBlk.ToString(), '.', 2);
                                            cat = catBlkList[0];
                                            blk = catBlkList[1];

                                            var label = $"{cat}_{blk}_{varName}";

                                            // Index is the count of channels already added across
                                            // all controls, so the first channel is 0.
                                            var channelInfo = new Builder.ChannelInfo
                                            {
                                                Cat = cat,
                                                Block = blk,
                                                Index = inputChannelList.Count, // Index is 0 based...
                                                MdlVar = string.Empty,
                                                Description = CreateItemDescription(MessageNum.ToString(), iTab),
                                                XrefLocation = GetItemXrefOutLocation(inputChannelList.Count, numAdapters)
                                            };
                                            inputChannelList.Add(channelInfo);

                                            if (!CreateGapModel)
                                            {
                                                screenCalcsArray.Add($"{label},{inputChannelList.Count},{label}");
                                            }

                                            numTabBlocks++; // for number of apis in the turbine GAP

                                            // With a model GAP, each row becomes a SIM_IN block in
                                            // that control's sheet and a row in the model inputs
                                            // table.
                                            if (CreateGapModel)
                                            {
                                                InsertSheet(ref sheetAdded, categoryName, sheetDescription, numXrefoutInputs);

                                                var gapBlock = CreateGapBlock(cat, blk, type.ToString(), StringDesc.ToString(), ExtraGapData.ToString(), string.Empty, string.Empty);
                                                const string valueString = "0.0";
                                                const string minimumValue = "-9e20";
                                                const string maximumValue = "9e20";

                                                BlockBuilder.AddGapBlock(gapBlock, ref numXrefoutInputs, false, ref numTabBlocks, true, valueString, minimumValue,
                                                    maximumValue, GapModuleName, categoryName, sheetDescription);

                                                // The new row is numbered from the current sizes of
                                                // both tables so that it finds its block name in
                                                // allModelBlks.
                                                AddToModelGapInputs(dtTableFromTabData, tableModelGapOutputs,
                                                    modelVariable.Variable, type.ToString(), allModelBlks,
                                                    MessageNum.ToString());
                                            }
                                        }

                                        // The reader is done; tmp_otab is reopened below for
                                        // GetTabData.
                                        tabOut[iTab].Close();

                                        var spreadsheetFileName = Path.Combine(tabFolders[iTab], "..", spreadsheetName);

                                        try
                                        {
                                            //Will write model inputs only if they don't exist
                                            using (var TabOut = new StreamReader(Path.Combine(tabFolders[iTab], "tmp_otab.txt")))
                                            {
                                                // Fills dtTabData with the output rows for this
                                                // control; failure ends the run.
                                                var success = SpreadsheetTools.GetTabData(TabOut, gapBlockCollList[iTab], UseStructure, dtTabData, out errorMessage);
                                                TabOut.Close();
                                                if (!success)
                                                {
                                                    return false;
                                                }
                                            }

                                            var dt = dtTabData.Clone();

                                            foreach (DataRow dr in dtTabData.Rows)
                                            {
                                                // Each row takes the next output model variable with
                                                // the AO_DEFAULT rule. The index runs across
                                                // controls, so rows must match tmp_otab order.
                                                var newRow = Builder.UpdateDataRow(dt, dr, modelVarsFromOutputs[outputModelVarsIndex].Variable, "AO_DEFAULT");

                                                if (!hasGapSource[iTab])
                                                {
                                                    newRow["K0"] = new CellData("GAP_GAP");
                                                }

                                                outputModelVarsIndex++;

                                                dt.Rows.Add(newRow);
                                            }

                                            if (!XlsxUtils.UpdateGapInputOutputSheet(spreadsheetFileName, "Gap Outputs", dt, out errorMessage))
                                            {
                                                return false;
                                            }
                                            // Cleared so the next control starts with an empty
                                            // table.
                                            dtTabData.Clear();
                                        }
                                        catch (Exception exception)
                                        {
                                            errorMessage = "Couldn't create " + spreadsheetFileName + ". " + exception.Message;
                                            return false;
                                        }
                                    }

                                    var numCalcs = 0;
                                    // XREFOUT is written first and XREFIN second, sharing one
                                    // index; XREFIN restarts it only when xrefin is in use.
                                    if (!BuildXrefSheet(false, modelVarsFromInputs, modelVarsFromOutputs, interfaceFileWithPath, !CreateGapModel, ref numCalcs, out errorMessage)
                                        || !BuildXrefSheet(true, modelVarsFromInputs, modelVarsFromOutputs, interfaceFileWithPath, !CreateGapModel, ref numCalcs, out errorMessage))
                                    {
                                        return false;
                                    }

                                    if (CreateGapModel)
                                    {
                                        // The model spreadsheet goes in a "model" folder two
                                        // levels above the first tab folder.
                                        var modelFile = Path.Combine(tabFolders[0], "..", "..", "model", "io_model.xlsx");

                                        if (!SpreadsheetTools.BuildModelSpreadsheet(modelFile, dtTableFromTabData, tableModelGapOutputs, out errorMessage))
                                        {
                                            return false;
                                        }
                                    }
                                }
                                finally
                                {
                                    dtTableFromTabData?.Dispose();
                                }
                            }

                            // Runs after every block name of this build is known.
                            RemoveUnusedGapBlocks(allModelBlks, existingGapData);

                            if (CreateGapModel)
                            {
                                // Changes are saved to the model GAP only in model mode.
                                GapApiMethods.SaveGap();
                            }

                            return true;
                        }
                        finally
                        {
                            dtTabData?.Dispose();
                        }
                    }
                }
                finally
                {
                    tableModelGapOutputs?.Dispose();
                }
            }
        }

        /// <summary>
        /// Builds the spreadsheet and interface for one tmp folder without a model GAP. The number
        /// of controls is forced to 1, there is no GAP source and xrefin is used. Outputs go under
        /// "__zenvoLin_Auto_Gen__" in the tmp folder.
        /// </summary>
        public bool AutoBuildSpreadsheets(string tabFolder, string projectFolder, string spreadsheetName, string interfaceName, out string errorMessage, ref string warningMessage)
        {
            // Without a folder neither tab file can be found.
            if (string.IsNullOrEmpty(tabFolder))
            {
                errorMessage = "Must specify the tmp_itab/otab folder";
                return false;
            }

            StreamReader tabIn, tabOut;

            try
            {
                // Both files are opened up front; the input reader is closed by
                // CreateDataFromTmp_itab and the output reader after its loop.
                tabIn = new StreamReader(tabFolder + @"\tmp_itab.txt");
                tabOut = new StreamReader(tabFolder + @"\tmp_otab.txt");
            }
            catch (Exception exception)
            {
                errorMessage = exception.Message;
                return false;
            }

            var inputModelVarsIndex = 0;

            // The program's folder; the main module is the runtime itself under Mono.
            var exePath = AppDomain.CurrentDomain.BaseDirectory;
            // The interface goes in an __zenvoLin_Auto_Gen__ subfolder of the tab folder.
            var interfaceFileWithPath = Path.Combine(tabFolder, "__zenvoLin_Auto_Gen__", interfaceName); // XREFIN_XREFOUT

            try
            {
                /* there needs to be both an "SIM_IN" and an "SIM_OUT" for occurances of Model_GAP blocks in interface
                 * However, the number needs to vary with the type (Analog or Boolean), the number of Xrefin and Xrefout's, et al.
                 *  - that number won't be known until the blocks are created, and positions must be passed to void CreateGapBlock,
                 *  and the position must vary based on the type if the other type isn't in the same spreadsheet with the same type of data.
                 * So, I'll start by creating the file, and then delete and copy as necessary
                 */
                var fi = new FileInfo(interfaceFileWithPath);
                // Creates the subfolder if needed so the template copy has a destination.
                Directory.CreateDirectory(fi.Directory.FullName);

                File.Copy(Path.Combine(exePath, "XREFIN_XREFOUT.xlsx"), interfaceFileWithPath, true);
            }
            catch (Exception exception)
            {
                errorMessage = exception.Message;
                return false;
            }

            var iModelVarsFromOutputs = 0;

            Revision = string.Empty;

            using (var tableModelGapOutputs = new DataTable())
            {
                try
                {
                    XlsxConfig.SetupGapSheetDataTable(tableModelGapOutputs);

                    var gapBlockList = new Collection<GapBlock>();

                    // Forced to one control with no model GAP, so no category or sheet suffixes
                    // are added and blocks are written from tmp_itab.
                    NumControls = 1;
                    CreateGapModel = false;

                    // Must follow setting CreateGapModel, so this gives the 99-character limit.
                    MaxGapBlockLength = GetMaxGapBlockLength();

                    IsUpdate = false;

                    var catLengthErrorDisplayed = false;

                    var allModelBlks = new List<string>();
                    var modelVarsFromInputs = new List<Builder.ModelVariable>();
                    var modelVarsFromOutputs = new List<Builder.ModelVariable>();
                    var inputArray = new List<string>(); // used for mdlvarname - xbAdapterVar - mdlVarInDescripion used on xref in tab
                    using (var dtTabData = new DataTable("Sheet Data"))
                    {
                        try
                        {
                            XlsxConfig.SetupGapSheetDataTable(dtTabData);

                            // The first counter fills the input-count parameter and the second the
                            // sheet number, matching the starting values in BuildGapToGap.
                            var Xrefin2_NumXrefoutInputs = 0;
                            var Overall_Index = 1;

                            var hasGapSource = false;
                            var numApiBlocks = 0;
                            var iTabNum = 0;

                            // With no model GAP this also inserts the SIM_OUT sheet and its blocks
                            // while reading tmp_itab.
                            if (!CreateDataFromTmp_itab(gapBlockList, hasGapSource, iTabNum, false, ref Xrefin2_NumXrefoutInputs, tabIn,
                                ref Overall_Index, ref catLengthErrorDisplayed, allModelBlks, modelVarsFromInputs, inputArray, ref numApiBlocks,
                                tableModelGapOutputs, out errorMessage, ref warningMessage))
                            {
                                return false;
                            }

                            // The spreadsheet path is the project folder under the tab folder, and
                            // the general sheet gets the bare interface name.
                            var spreadsheetFileName = Path.Combine(tabFolder, projectFolder, spreadsheetName);
                            try
                            {
                                var fileInfo = new FileInfo(spreadsheetFileName); // fix relative paths
                                spreadsheetFileName = fileInfo.FullName;

                                File.Copy(Path.Combine(exePath, "IO_Starter.xlsx"), spreadsheetFileName, true);
                            }
                            catch (Exception exception)
                            {
                                errorMessage = exception.Message;
                                return false;
                            }

                            // Update the general tab
                            if (!XlsxReadWrite.UpdateGeneralSheet(spreadsheetFileName, interfaceName, out errorMessage))
                            {
                                return false;
                            }

                            try // Update the turbine spreadsheet inputs
                            {
                                // A fresh reader, because the first one was closed by
                                // CreateDataFromTmp_itab.
                                using (var TabIn = new StreamReader(tabFolder + @"\tmp_itab.txt"))
                                {
                                    if (!SpreadsheetTools.GetTabData(TabIn, gapBlockList, UseStructure, dtTabData, out errorMessage))
                                    {
                                        return false;
                                    }
                                }
                                
                                var dtTable = dtTabData.Clone();

                                // With no GAP source and no noDefault, only rows with an empty
                                // Model Variable take model variables, and every row gets K0 set
                                // to GAP_GAP.
                                AddToTableWithModelVars(dtTable, dtTabData, false, false, modelVarsFromInputs, ref inputModelVarsIndex);

                                if (!XlsxUtils.UpdateGapInputOutputSheet(spreadsheetFileName, "Gap Inputs", dtTable, out errorMessage))
                                {
                                    return false;
                                }
                                dtTabData.Clear();
                            }
                            catch (Exception exception)
                            {
                                errorMessage = "Couldn't create " + spreadsheetFileName + ". " + exception.Message;
                                return false;
                            }

                            // Now time to create all the subs for outputs

                            var inputChannelList = new List<Builder.ChannelInfo>();
                            var outputChannelList = new List<List<Builder.ChannelInfo>>();
                            var screenCalcsArray = new List<string>();
                            using (var dtTableFromTabData = new DataTable())
                            {
                                try
                                {
                                    XlsxConfig.SetupGapSheetDataTable(dtTableFromTabData);

                                    Overall_Index++;

                                    var sheetDescription = GapModelBaseInputDescription;
                                    var categoryName = $"SIM_IN{Revision}";
                                    // With one control no suffix is added, so the names stay
                                    // "Control to Model" and "SIM_IN".
                                    SetSheetInfo(ref sheetDescription, ref categoryName, iTabNum, false);

                                    outputChannelList.Add(new List<Builder.ChannelInfo>());

                                    var numApiBlocks2 = 0; // For GAP's "Number of Apis"

                                    var ignoredYcsVars = 0; // For the calculation of the index for xrefout

                                    tabOut.ReadLine(); // Skip the first line
                                    while (tabOut.Peek() >= 0)
                                    {
                                        // For each AO....
                                        var text = tabOut.ReadLine();
                                        if (text.Contains("END OF VARIABLES"))
                                        {
                                            break;
                                        }

                                        ignoredYcsVars++;
                                        var fields = NetSimUtils.FindFields(text, ',', 0);
                                        if (fields.Count < 9)
                                        {
                                            errorMessage = $"tmp_otab.txt line {ignoredYcsVars}" + " for the control is too short";
                                            return false;
                                        }

                                        var type = Builder.SetType(fields[1], fields[6]);
                                        var catBlk = new StringBuilder(fields[5]);
                                        var varName = new StringBuilder(fields[1]);

                                        varName.Replace("\"", "");
                                        type.Replace("\"", "");
                                        catBlk.Replace("\"", "");

                                        var catBlkList = new Collection<string>();
                                        catBlkList = NetSimUtils.FindFields(catBlk.ToString(), '.', 2);

                                        Builder.NormalizeCatBlk(catBlkList, ref catLengthErrorDisplayed, MaxGapBlockLength, ref warningMessage);

                                        var MessageNum = new StringBuilder(fields[8]);
                                        MessageNum.Replace("\"", "");
                                        MessageNum = new StringBuilder(MessageNum.ToString().Trim());

                                        var StringDesc = new StringBuilder(MessageNum.ToString());
                                        var ExtraGapData = new StringBuilder("");

                                        // With no GAP source this call changes nothing, so both
                                        // descriptions stay the trimmed field 8.
                                        SetSheetDescription(false, MessageNum, catBlk, gapBlockList, catBlkList, ExtraGapData, StringDesc, fields[8]);

                                        // With one control the category comes back unchanged.
                                        var cat = SetCat(catBlkList[0], 0, ref catLengthErrorDisplayed, ref warningMessage);

                                        var blk = catBlkList[1];

                                        catBlk.Clear();
                                        catBlk.Append(cat + "." + blk);
                                        if (allModelBlks.Contains(catBlk.ToString()))
                                        {
                                            var bSuccess = Builder.MakeUniqueCatBlk(catBlk, allModelBlks, MaxGapBlockLength, out errorMessage);
                                            if (bSuccess == false)
                                            {
                                                return false;
                                            }
                                        }

                                        allModelBlks.Add(catBlk.ToString());

                                        Builder.ModelVariable modelVariable;

                                        modelVariable.Variable = catBlk.ToString().Replace('.', '_');
                                        modelVariable.Description = StringDesc.ToString();
                                        modelVarsFromOutputs.Add(modelVariable);

                                        catBlkList.Clear();
                                        catBlkList = NetSimUtils.FindFields(catBlk.ToString(), '.', 2);
                                        cat = catBlkList[0];
                                        blk = catBlkList[1];

                                        var label = $"{cat}_{blk}_{varName}";

                                        var channelInfo = new Builder.ChannelInfo
                                        {
                                            Cat = cat,
                                            Block = blk,
                                            Index = inputChannelList.Count, // Index is 0 based...
                                            MdlVar = "",
                                            Description = CreateItemDescription(MessageNum.ToString(), 0),
                                            XrefLocation = GetItemXrefOutLocation(inputChannelList.Count, Xrefin2_NumXrefoutInputs)
                                        };
                                        inputChannelList.Add(channelInfo);

                                        // With no model GAP every output row is listed, using the
                                        // running channel count as its number.
                                        screenCalcsArray.Add($"{label},{inputChannelList.Count},{label}");

                                        numApiBlocks2++; // for number of apis in the turbine GAP
                                    }

                                    tabOut.Close();

                                    try
                                    {
                                        //Will write model inputs only if they don't exist
                                        using (var TabOut = new StreamReader(Path.Combine(tabFolder, "tmp_otab.txt")))
                                        {
                                            var success = SpreadsheetTools.GetTabData(TabOut, gapBlockList, UseStructure, dtTabData, out errorMessage);
                                            TabOut.Close();
                                            if (!success)
                                            {
                                                return false;
                                            }
                                        }

                                        var dt = dtTabData.Clone();

                                        foreach (DataRow dr in dtTabData.Rows)
                                        {
                                            // Each output row takes the next output model variable
                                            // in tmp_otab order with the AO_DEFAULT rule.
                                            var newRow = Builder.UpdateDataRow(dt, dr, modelVarsFromOutputs[iModelVarsFromOutputs].Variable, "AO_DEFAULT");

                                            newRow["K0"] = new CellData("GAP_GAP");

                                            iModelVarsFromOutputs++;
                                            dt.Rows.Add(newRow);
                                        }

                                        if (!XlsxUtils.UpdateGapInputOutputSheet(spreadsheetFileName, "Gap Outputs", dt, out errorMessage))
                                        {
                                            return false;
                                        }
                                        dtTabData.Clear();
                                    }
                                    catch (Exception exception)
                                    {
                                        errorMessage = "Couldn't create " + spreadsheetFileName + ". " + exception.Message;
                                        return false;
                                    }

                                    var numSubs = 0;
                                    // Both sheets use xrefin, so XREFOUT lists only outputs and
                                    // XREFIN numbers inputs from the start.
                                    if (!BuildXrefSheet(false, modelVarsFromInputs, modelVarsFromOutputs, interfaceFileWithPath, true, ref numSubs, out errorMessage)
                                        || !BuildXrefSheet(true, modelVarsFromInputs, modelVarsFromOutputs, interfaceFileWithPath, true, ref numSubs, out errorMessage))
                                    {
                                        return false;
                                    }
                                }
                                finally
                                {
                                    dtTableFromTabData?.Dispose();
                                }
                            }

                            return true;
                        }
                        finally
                        {
                            dtTabData?.Dispose();
                        }
                    }
                }
                finally
                {
                    tableModelGapOutputs?.Dispose();
                }
            }
        }

        #endregion
    }
}
