/*
 * Turns per-control tab exports into spreadsheet project files. For each tab folder it reads
 * tmp_itab.txt and tmp_otab.txt, creates a model workbook from a starter template in the matching
 * destination folder, and at the end fills one shared XREFIN_XREFOUT workbook in the project
 * folder. The input lines of every folder are parsed first and the output lines second. Each pass
 * derives unique block names and model variables, which collect in lists shared by all folders.
 * When the Gap Inputs and Gap Outputs sheets are written, those variables are taken by a running
 * index, so the rows GetTabData returns must match the parsed lines in count and order.
 * BuildXrefSheet writes the cross-reference sheets only after both passes, from the complete
 * variable lists.
 */
using zenvoLin.Utility.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Text;
using nVe.Utility;

namespace zenvoLin.Utility.Builder
{
    /// <summary>
    /// Holds only static members. Failures come back as a false return with errorMessage set,
    /// except exceptions rethrown by CreateDataFromTmp_itabIPCS, which leave the entry point as
    /// exceptions.
    /// </summary>
    public class BuildIPCSProjectFiles
    {
        #region BuildIPCSProjectfiles

        /// <summary>
        /// Builds IPCS project files
        /// </summary>
        public static bool BuildIPCSProjectfiles( List<string> tabFolders,List<string> destinationFolders, List<string> nodeNameList, string projectfolder, out string errorMessage )
        {
            // tabFolders, destinationFolders and nodeNameList are read in parallel by folder
            // index, so the last two need at least as many entries as tabFolders. A null or empty
            // tabFolders fails here, before any file is opened.
            if (tabFolders == null || tabFolders.Count < 1)
            {
                errorMessage = "Must be at least one tmp folder specified";
                return false;
            }


            // One reader per folder for each tab file, kept in folder order.
            // CreateDataFromTmp_itabIPCS closes the input readers, and the output readers are
            // closed after their parse loop.
            List<StreamReader> inputTabSr = new List<StreamReader>();
            List<StreamReader> outputTabSr = new List<StreamReader>();

            #region initialize input and output streams for multiple tabFolders

            try
            {
                foreach (string tabFolder in tabFolders)
                {
                    // The paths are joined with a literal backslash, while later reopenings of
                    // tmp_itab.txt use Path.Combine.
                    string inPath = tabFolder + "\\tmp_itab.txt";
                    string outPath = tabFolder + "\\tmp_otab.txt";
                    inputTabSr.Add(new StreamReader(inPath));
                    outputTabSr.Add(new StreamReader(outPath));
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }

            #endregion

            // The program's folder; the main module is the runtime itself under Mono.
            string executableFolder = AppDomain.CurrentDomain.BaseDirectory;

            #region copy and rename the xrefin xrefout files


            // Copies the cross-reference template from the program folder into the project folder,
            // overwriting any earlier copy. The two xref sheets are written into this copy at the
            // very end.
            string destinationPath = NetSimUtils.CombinePathClean(projectfolder, "XREFIN_XREFOUT.xlsx");
            try
            {
                File.Copy(NetSimUtils.CombinePathClean(executableFolder, "XREFIN_XREFOUT.xlsx"), destinationPath, true);
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }

            #endregion

            // Running indexes into inputModelVars and outputModelVars. They are never reset per
            // folder, so the first sheet row of folder 2 takes the variable right after the last
            // one used for folder 1.
            int numXrefInMdlvars = 0;
            int numXrefOutMdlvars = 0;


            // Receives one row per parsed input variable through AddToModelGapOutputs.
            using (DataTable tableModelGapOutputs = new DataTable())
            {
                XlsxConfig.SetupGapSheetDataTable(tableModelGapOutputs);


                // One GapBlock collection per tab folder, passed to GetTabData for both that
                // folder's input file and its output file.
                List<Collection<GapBlock>> GapBlockcollectionList = new List<Collection<GapBlock>>();

                int numXrefoutInputs = 0;
                int numTabFolders = tabFolders.Count;
                // Shared by every NormalizeCatBlk call in the output pass and starts false. The
                // input pass uses its own per-line flag instead.
                bool UpdateCategoryBlockNumberPresent = false;
                // Every block name assigned so far, covering inputs and outputs of all folders.
                // Because of this, an output name is made unique against input names too.
                List<string> allModelBlks = new List<string>();
                List<Builder.ModelVariable> inputModelVars = new List<Builder.ModelVariable>();
                List<Builder.ModelVariable> outputModelVars = new List<Builder.ModelVariable>();

                List<string> inputArray = new List<string>();
                // Length limit passed to MakeUniqueCatBlk in both passes and to NormalizeCatBlk in
                // the output pass.
                int maxGapBlkNameLength = 99;

                // Scratch table reused for every GetTabData call. It is cleared after each sheet
                // is written, so no rows carry over between folders or between the passes.
                using (DataTable dataTable = new DataTable("Sheet Data"))
                {
                    XlsxConfig.SetupGapSheetDataTable(dataTable);

                    #region create XREFIN file 
                    // First pass: parse a folder's input lines, then create that folder's model
                    // workbook and fill its Gap Inputs sheet.
                    for (int i = 0; i < numTabFolders; i++)
                    {
                        GapBlockcollectionList.Add(new Collection<GapBlock>());
                        // This call is outside any try block, so an exception rethrown by the
                        // parser ends this method with that exception rather than a false return.
                        if (!CreateDataFromTmp_itabIPCS(i, numTabFolders, maxGapBlkNameLength, ref numXrefoutInputs, inputTabSr[i],
                                                    allModelBlks, inputModelVars, inputArray, tableModelGapOutputs, nodeNameList[i], out errorMessage))
                        {
                            return false;
                        }

                        #region Create the Model
                        // The workbook is named after the node and copied from IO_Starter.xlsx
                        // with overwrite. For example, node N1 gives N1.xlsx inside
                        // destinationFolders[i].
                        string newMdlName = nodeNameList[i] + ".xlsx";
                        string newModelMdlPath = NetSimUtils.CombinePathClean(destinationFolders[i], newMdlName);

                        try
                        {
                            File.Copy(Path.Combine(executableFolder, "IO_Starter.xlsx"), newModelMdlPath, true);
                        }
                        catch (Exception e)
                        {
                            errorMessage = e.Message;
                            return false;
                        }

                        // This relative link reaches the shared workbook only when the destination
                        // folder is a direct child of projectfolder.
                        string RelativeXrefPath = Path.Combine("..", "XREFIN_XREFOUT.xlsx");

                        bool success = XlsxReadWrite.UpdateGeneralSheet(newModelMdlPath, RelativeXrefPath, out errorMessage);
                        if (!success) return false;

                        #region Create gapbuilder inputs
                        try
                        {

                            // tmp_itab.txt is opened again from the start, because the first
                            // reader was consumed and closed by the parser.
                            using (StreamReader tabIn = new StreamReader(Path.Combine(tabFolders[i], "tmp_itab.txt")))
                            {
                                UseStruct use = new UseStruct { UseDescription = false, UseUnits = false, UseGroup = false, UseUsage = false, UseChannelNumber = false };

                                if (!SpreadsheetTools.GetTabData(tabIn, GapBlockcollectionList[i], use, dataTable, out errorMessage)) return false;

                            }

                            // Clone copies the column layout but no rows.
                            DataTable dataTableInputs = dataTable.Clone();


                            foreach (DataRow row in dataTable.Rows)
                            {
                                // Sheet row k overall gets the kth input model variable. If
                                // GetTabData yields more rows than the parser produced variables,
                                // the index runs past the list and the catch below reports it.
                                DataRow newRow = Builder.UpdateDataRow(dataTableInputs, row, inputModelVars[numXrefInMdlvars].Variable, "AI_DEFAULT");

                                numXrefInMdlvars++;
                                dataTableInputs.Rows.Add(newRow);
                            }


                            bool b = XlsxUtils.UpdateGapInputOutputSheet(newModelMdlPath, "Gap Inputs", dataTableInputs, out errorMessage);

                            if (!b) return false;
                            dataTable.Clear();
                        }
                        catch (Exception e)
                        {
                            errorMessage = "Couldn't create " + newModelMdlPath + ". " + e.Message; ;
                            return false;
                        }
                        #endregion
                        #endregion
                    }

                    // OutputIndex gives each output channel its position across all folders.
                    // OCIndex gets one empty list per folder.
                    List<Builder.ChannelInfo> OutputIndex = new List<Builder.ChannelInfo>();
                    List<List<Builder.ChannelInfo>> OCIndex = new List<List<Builder.ChannelInfo>>();
                    List<string> outputLines = new List<string>();
                    using (DataTable dataTableOutputs = new DataTable())
                    {
                        XlsxConfig.SetupGapSheetDataTable(dataTableOutputs);

                        #endregion create XREFIN file


                        #region OUTPUT tmp files

                        // Second pass: parse each folder's output lines the same way as inputs,
                        // then add the Gap Outputs sheet to the workbook the first pass created.
                        for (int i = 0; i < numTabFolders; i++)
                        {
                            OCIndex.Add(new List<Builder.ChannelInfo>());

                            int lineCount = 0;
                            // Skips the header line. Reading stops at end of stream or at the
                            // first line containing END OF VARIABLES.
                            outputTabSr[i].ReadLine();
                            while (outputTabSr[i].Peek() >= 0)
                            {
                                string sline = outputTabSr[i].ReadLine();
                                if (sline.Contains("END OF VARIABLES"))
                                    break;

                                lineCount++;
                                Collection<string> blocks = NetSimUtils.FindFields(sline, ',', 0);
                                // Fields up to index 8 are read below, so a line with fewer than 9
                                // fields is rejected. The error gives the 1-based data line and
                                // control number.
                                if (blocks.Count < 9)
                                {
                                    errorMessage = String.Format("tmp_otab.txt line {0} for control {1} is too short", lineCount, i + 1);
                                    return false;
                                }

                                StringBuilder blockName;

                                if (blocks[6].Contains("A"))
                                    blockName = new StringBuilder("A");
                                else if (blocks[6].Contains("B"))
                                    blockName = new StringBuilder("B");
                                else
                                    blockName = new StringBuilder(blocks[1]);

                                // Field 5 holds the dotted category.block name, and field 1 the
                                // type appended to the channel name.
                                StringBuilder nameCatBlk = new StringBuilder(blocks[5]);
                                StringBuilder type = new StringBuilder(blocks[1]);

                                type.Replace("\"", "");
                                blockName.Replace("\"", "");

                                nameCatBlk.Replace("\"", "");

                                // Splits on '.' into category and block number, used as parts[0]
                                // and parts[1].
                                Collection<string> parts = NetSimUtils.FindFields(nameCatBlk.ToString(), '.', 2);

                                string str_cblock = "";
                                Builder.NormalizeCatBlk(parts, ref UpdateCategoryBlockNumberPresent, maxGapBlkNameLength, ref str_cblock);


                                StringBuilder description = new StringBuilder(blocks[8]);
                                description.Replace("\"", "");
                                description = new StringBuilder(description.ToString().Trim());
                                StringBuilder descriptionScratch = new StringBuilder(description.ToString());


                                string controlName;
                                // With several folders, the control number is appended so that
                                // equal category names from different controls stay apart. For
                                // example, category FIC101, block 3, node N1 and the second folder
                                // give N1_FIC101_C2.3.
                                if (numTabFolders > 1) controlName = string.Format("{0}_C{1}", parts[0], i+1); else controlName =  parts[0];

                                string blockNumber = parts[1];

                                nameCatBlk.Clear();
                                nameCatBlk.Append(nodeNameList[i] + "_" + controlName + "." + blockNumber);
                                // A name already taken by any input or earlier output is changed
                                // in place by MakeUniqueCatBlk before it is recorded.
                                if (allModelBlks.Contains(nameCatBlk.ToString()))
                                {//make unique
                                    if (!Builder.MakeUniqueCatBlk(nameCatBlk, allModelBlks, maxGapBlkNameLength, out errorMessage))
                                        return false;
                                }
                                allModelBlks.Add(nameCatBlk.ToString());

                                // replace . with _ in output names
                                Builder.ModelVariable mvar;
                                mvar.Variable = nameCatBlk.ToString().Replace('.', '_');
                                mvar.Description = descriptionScratch.ToString();
                                outputModelVars.Add(mvar);



                                // Re-split after any uniqueness change so the channel uses the
                                // final name. parts[0] now includes the node prefix.
                                parts = NetSimUtils.FindFields(nameCatBlk.ToString(), '.', 2);
                                controlName = parts[0];
                                blockNumber = parts[1];

                                // Continuing the example with type AO, this gives
                                // N1_FIC101_C2_3_AO.
                                string tmp_var3 = string.Format("{0}_{1}_{2}", controlName, blockNumber, type);

                                Builder.ChannelInfo newCI = new Builder.ChannelInfo();
                                newCI.Cat = controlName;
                                newCI.Block = blockNumber;
                                // Index and XrefLocation are the 0-based position before the add,
                                // while outputName below uses the 1-based count after it.
                                newCI.Index = OutputIndex.Count;
                                newCI.MdlVar = string.Empty;
                                // With several folders the description gets a control suffix, e.g.
                                // "Flow for Control 2".
                                if (numTabFolders > 1) newCI.Description = string.Format("{0} for Control {1}", description, i + 1); else newCI.Description = description.ToString();
                                newCI.XrefLocation = OutputIndex.Count;
                                OutputIndex.Add(newCI);

                                string outputName = string.Format("{0},{1},{2}", tmp_var3, OutputIndex.Count, tmp_var3);
                                outputLines.Add(outputName);
                            }
                            outputTabSr[i].Close();


                            #region Create the Model
                            string newMdlName = nodeNameList[i] + ".xlsx";
                            string newModelMdlPath = NetSimUtils.CombinePathClean(destinationFolders[i], newMdlName);

                            try
                            {

                                // Reopened from the start, because the reader above has been read
                                // to its end and closed.
                                using (StreamReader tabOut = new StreamReader(tabFolders[i] + "\\tmp_otab.txt"))
                                {
                                    UseStruct use = new UseStruct { UseDescription = false, UseUnits = false, UseGroup = false, UseUsage = false, UseChannelNumber = false };

                                    bool b = SpreadsheetTools.GetTabData(tabOut, GapBlockcollectionList[i], use, dataTable, out errorMessage);
                                    tabOut.Close();

                                    if (!b) return false;
                                }

                                DataTable dataTableOutputsTop = dataTable.Clone();

                                foreach (DataRow row in dataTable.Rows)
                                {
                                    // Same running-index mapping as the Gap Inputs sheet, with
                                    // AO_DEFAULT and outputModelVars.
                                    DataRow newRow = Builder.UpdateDataRow(dataTableOutputsTop, row, outputModelVars[numXrefOutMdlvars].Variable, "AO_DEFAULT");

                                    numXrefOutMdlvars++;
                                    dataTableOutputsTop.Rows.Add(newRow);
                                }

                                bool b2 = XlsxUtils.UpdateGapInputOutputSheet(newModelMdlPath, "Gap Outputs", dataTableOutputsTop, out errorMessage);
                                if (!b2) return false;
                                // Cleared so the next folder's GetTabData starts from an empty
                                // table.
                                dataTable.Clear();

                            }
                            catch (Exception ex)
                            {
                                errorMessage = "Couldn't update " + newModelMdlPath + ". " + ex.Message;
                                return false;
                            }


                            #endregion

                        }


                        #endregion output tmp files

                        #region Create xrefout file
                        // Writes the XREFOUT sheet and then the XREFIN sheet into the copied
                        // workbook. Both calls share xrefoutOutputs by reference, so the second
                        // call sees the count left by the first.
                        int xrefoutOutputs = 0;
                        if (!Builder.BuildXrefSheet(false /* not XREFIN*/, inputModelVars, outputModelVars,
                                                          destinationPath, true,
                                                          ref xrefoutOutputs, out errorMessage)) return false;


                        if (!Builder.BuildXrefSheet(true /* XREFIN*/, inputModelVars, outputModelVars,
                                                        destinationPath, true,
                                                      ref xrefoutOutputs, out errorMessage)) return false;
                        #endregion

                        return true;
                    }
                }
            }
        }

        /// <summary>
        /// Read data from the input tab file tmp_itab.txt
        /// </summary>
        /// <returns></returns>
        private static bool CreateDataFromTmp_itabIPCS( int controlNum, int controlCount, int maxGapBlkNameLength, ref int numXrefoutInputs,
                                                  StreamReader TabIn, List<string> allModelBlks, List<Builder.ModelVariable> inputModelVars, List<string> inputArray,
                                                  DataTable tableModelGapOutputs, string modelVarPrepend, out string errorMessage )
        {
            // Parses one folder's tmp_itab.txt after its header line. For each data line it builds
            // a unique block name prefixed with modelVarPrepend, and appends a ModelVariable to
            // inputModelVars, an entry to inputArray and a row to tableModelGapOutputs. The reader
            // is closed on every exit path.
            TabIn.ReadLine();
            StringBuilder type, group, nameCatBlk;


            int iIndex = 0;
            try
            {
                while (TabIn.Peek() >= 0)
                {
                    string sline = TabIn.ReadLine();
                    if (sline.Contains("END OF VARIABLES"))
                        break;

                    // 1-based count of data lines read, used in both error messages.
                    iIndex++;
                    Collection<string> blocks = NetSimUtils.FindFields(sline, ',', 0);

                    // Fields up to index 8 are read below, so shorter lines fail with a message
                    // naming the line and the 1-based control.
                    if (blocks.Count < 9)
                    {
                        TabIn.Close();
                        errorMessage = String.Format("tmp_itab.txt line {0} for control {1}", iIndex, controlNum + 1) + " is too short";
                        return false;
                    }


                    group = new StringBuilder(blocks[2]);
                    // The type comes from fields 1 and 6 through SetType. bvar keeps field 1 alone
                    // for the channel name.
                    type = Builder.SetType(blocks[1], blocks[6]);
                    nameCatBlk = new StringBuilder(blocks[5]);

                    StringBuilder bvar = new StringBuilder(blocks[1]);
                    bvar.Replace("\"", "");
                    type.Replace("\"", "");
                    nameCatBlk.Replace("\"", "");

                    group.Clear();
                    Collection<string> parts = NetSimUtils.FindFields(nameCatBlk.ToString(), '.', 2);

                    // Each line uses a fresh flag set to true and a limit of 999, unlike the
                    // output pass with its shared flag and maxGapBlkNameLength.
                    bool updateCategoryBlockNumberPresent = true;
                    string str_cblock = "";
                    Builder.NormalizeCatBlk(parts, ref updateCategoryBlockNumberPresent, 999, ref str_cblock);



                    StringBuilder description, descriptionScratch;
                    Builder.SetDescriptions(blocks[8], out description, out descriptionScratch);

                    string controlName;
                    string blockNumber="";
                     // Same naming rule as outputs: with several controls, e.g. category FIC101 in
                     // control 1 of node N1 becomes N1_FIC101_C1, plus the block number.
                     if (controlCount > 1) controlName = string.Format("{0}_C{1}", parts[0], controlNum+1); else controlName = parts[0];

                    blockNumber = parts[1];

                    nameCatBlk.Clear();

                    nameCatBlk.Append(modelVarPrepend + "_" + controlName + "." + blockNumber);

                    // Uniqueness is checked against names from all earlier folders as well. If
                    // MakeUniqueCatBlk fails, its errorMessage is returned.
                    if (allModelBlks.Contains(nameCatBlk.ToString()))
                    {//make unique

                        if (!Builder.MakeUniqueCatBlk(nameCatBlk, allModelBlks, maxGapBlkNameLength, out errorMessage))
                        {
                            TabIn.Close();
                            return false;
                        }
                    }

                    allModelBlks.Add(nameCatBlk.ToString());

                    Builder.ModelVariable mvar;
                    mvar.Variable = nameCatBlk.ToString().Replace('.', '_');
                    mvar.Description = descriptionScratch.ToString();
                    inputModelVars.Add(mvar);
                 
                  


                    // Re-split so the channel name reflects any uniqueness change.
                    parts = NetSimUtils.FindFields(nameCatBlk.ToString(), '.', 2);
                    controlName = parts[0];
                    blockNumber = parts[1];

                    string tmp_var3 = string.Format("{0}_{1}_{2}", controlName, blockNumber, bvar);
                    // Passed by reference and never reset, so numbering continues across folders.
                    // Two lines in folder 1 and one in folder 2 give 1, 2, 3.
                    numXrefoutInputs++;
                    inputArray.Add(string.Format("{0},{1},{2}", tmp_var3, numXrefoutInputs, tmp_var3));

                    Builder.AddToModelGapOutputs(tableModelGapOutputs, mvar.Variable, type.ToString(),
                            allModelBlks, description.ToString());

                }//until lines in tmp file is done
            }
            catch (Exception e)
            {
                TabIn.Close();
                // Any failure inside the loop is wrapped in a new Exception that carries the
                // data-line count and the original message.
                throw new Exception(String.Format("Error reading data on line {0} of tmp_itab.txt.", iIndex) + " " + e.Message);
            }
            TabIn.Close();
            // Cleared on success, because the out parameter is otherwise assigned only on failure
            // paths.
            errorMessage = string.Empty;
            return true;
        }
        #endregion




        
    }
}
