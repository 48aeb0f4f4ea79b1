namespace zenvoLin.Utility.Builder
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Text;
    using zenvoLin.Utility.Spreadsheet;
    using nVe.Utility;

    /// <summary>
    /// Class to make categories/blocks fit Micronet standards and be unique
    /// </summary>
    public static class Builder
    {
        /// <summary>
        /// Holds the index, xref position, cat, block, description and model variable of one
        /// channel.
        /// </summary>
        internal class ChannelInfo
        {
            #region Public Fields

            public int Index;
            public int XrefLocation;
            public string Cat;
            public string Block;
            public string Description;
            public string MdlVar;

            #endregion Public Fields
        }

        /// <summary>
        /// Model Variable components
        /// </summary>
        internal struct ModelVariable
        {
            #region Public Fields

            /// <summary>
            /// GAP Variable in model
            /// </summary>
            internal string Variable;

            /// <summary>
            /// Description of variable
            /// </summary>
            internal string Description;

            #endregion Public Fields
        }

        #region Static Methods

        /// <summary>
        /// Normalizes the category block.
        /// </summary>
        /// <param name="catBlkList">The catBlk list.</param>
        /// <param name="lengthErrorDisplayed">if set to <c>true</c> [length error displayed].</param>
        /// <param name="maxGapFieldLength">Maximum length of the gap field.</param>
        /// <param name="warningMessage">The warningMessage message.</param>
        internal static void NormalizeCatBlk(
            Collection<string> catBlkList,
            ref bool lengthErrorDisplayed,
            int maxGapFieldLength,
            ref string warningMessage)
        {
            // First description format, next class name suggestions
            if (catBlkList.Count > 2)
            {
                // save the first field
                string oldCat = catBlkList[0];

                StringBuilder cat = new StringBuilder();

                // Save last field - description
                string description = catBlkList[catBlkList.Count - 1];

                int count = catBlkList.Count - 1;
                cat.Append(catBlkList[0]);

                // Each pass reads slot 1 and removes it, so the next middle field slides into slot
                // 1; the loop runs count-1 times for count-1 middle fields.
                for (int j = 1; j < count; j++)
                {
                    cat.Append('_');
                    cat.Append(catBlkList[1]);
                    catBlkList.RemoveAt(1);
                }

                // A joined name as long as the limit or longer keeps only the first field, and the
                // warning is shown once per run through the shared flag.
                if (cat.Length >= maxGapFieldLength)
                {
                    if (!lengthErrorDisplayed)
                    {
                        warningMessage = string.Format("Category {0} is greater than {1}", cat, maxGapFieldLength - 4) +
                            " characters so the category created in the model GAP will be very different than the control's.\nEither shorten that category name or accept that the GAP block category in the model will be very different";
                        lengthErrorDisplayed = true;
                    }

                    // The extra fields were already removed in the loop, so only the first field
                    // and the description are kept.
                    catBlkList[0] = oldCat;   // Use short as possible
                }
                else
                {
                    catBlkList[0] = cat.ToString();
                }

                catBlkList[1] = description;
            }
        }

        #region Unique and Build Functions

        /// <summary>
        /// Make the category block a unique name
        /// </summary>
        /// <param name="catBlk">Category.Block</param>
        /// <param name="allModelBlks">List of all blocks in model</param>
        /// <param name="maxLength">Max catBlk length for GAP</param>
        /// <param name="errorMessage">Error message - nun is empty</param>
        /// <returns>True is no Error</returns>
        internal static bool MakeUniqueCatBlk(StringBuilder catBlk, List<string> allModelBlks, int maxLength, out string errorMessage)
        {
            if (catBlk == null)
            {
                errorMessage = "Null category.block was passed to MakeUniqueCatBlk";
                return false;
            }

            if (allModelBlks == null)
            {
                errorMessage = "Null list of blocks was passed to MakeUniqueCatBlk";
                return false;
            }

            int f = 0;
            char chrOuter;

            StringBuilder fin = new StringBuilder(catBlk.ToString());

            // I added this to capture MSD_I_AAA was being shortened to a cat field that was rejected becasue it was in the model but really was different
            Collection<string> splitCatBlk = NetSimUtils.FindFields(fin.ToString(), '.', 0);
            // When the block part already fills the maximum length nothing can be appended to it,
            // so the category is changed instead; otherwise letters are appended to the block.
            if (splitCatBlk[1].Length == maxLength)
            {
                // IN_CHECKDIFPOS.A1_IN_SRH_MSD - 'MSD' the above makes A1_IN_SRH_MSD into A1_IN_SRH_M series which is already in use for some other block in the system module
                f = 0;

                StringBuilder catPart = new StringBuilder(splitCatBlk[0]);

                int lenBlkCtr = catPart.ToString().Length;

                char chr;
                while (allModelBlks.Contains(fin.ToString()))
                {
                    // Has to shorted!
                    if (f++ > 25)
                    {
                        if (lenBlkCtr < maxLength - 1)
                        {
                            // Add alpha characters
                            // Set last character to future A
                            if (catPart[maxLength - 2].Equals('_'))  // Brackets fields {}
                            {
                                catPart.Remove(maxLength - 2, 1);
                                catPart.Insert(maxLength - 2, "A");  // Start with a letter ana alpha numerics
                            }
                            else
                            {
                                // Increment last character Z to AB
                                chrOuter = catPart[maxLength - 2];

                                // relpace last character to inremented character
                                catPart.Remove(maxLength - 2, 1);
                                catPart.Insert(maxLength - 2, ++chrOuter);
                            }
                        }
                        else
                        {
                            errorMessage = string.Format("Cannot make {0} unique.", catBlk) + " You must shorten either the category or block name to use this tool";
                            return false;
                        }

                        f = 1;
                    }

                    // f of 1 gives A and 26 gives Z, since 65 is the code of A.
                    chr = (char)(f + 64);   // Computer character position
                    // A short category is padded with underscores so the suffix letter always sits
                    // at position maxLength-1; for maxLength 10 and category AB this gives
                    // AB_______A.
                    if (catPart.ToString().Length < maxLength - 1)
                    {
                        int diff = maxLength - 1 - catPart.ToString().Length;
                        catPart.Append('_', diff);
                        catPart.Append(chr);
                    }
                    else if (catPart.ToString().Length == maxLength - 1)
                    {
                        catPart.Insert(maxLength - 1, chr);
                    }
                    else
                    {
                        catPart.Remove(maxLength - 1, 1);
                        catPart.Insert(maxLength - 1, chr);
                    }

                    fin.Length = 0;
                    fin.Append(catPart.ToString());
                    fin.Append('.');
                    fin.Append(splitCatBlk[1]);
                }

                catBlk.Length = 0;
                catBlk.Append(fin.ToString());
            }
            else
            {
                // old way
                // IN_CHECKDIFPOS.AAA - Add 'A' to the left to make it unique, then 'B' and so on
                f = 0;

                while (allModelBlks.Contains(fin.ToString()))
                {
                    StringBuilder blkPart = new StringBuilder(splitCatBlk[1]);
                    int lenBlkCtr = blkPart.ToString().Length;

                    f++;
                    // Suffixes run A to Z, then two letters for counts up to 676, then three
                    // letters; each wider step needs one more free character in the block name.
                    if (f < 27)
                    {
                        if (lenBlkCtr > maxLength - 1)
                        {
                            errorMessage = string.Format("Cannot make {0} unique.", catBlk) + " You must shorten theblock name to use this tool";
                            return false;
                        }

                        chrOuter = (char)(f + 64);
                        blkPart.Append(chrOuter);
                    }
                    else if (f < 677)
                    {
                        if (lenBlkCtr > maxLength - 2)
                        {
                            errorMessage = string.Format("Cannot make {0} unique.", catBlk) + " You must shorten theblock name to use this tool";
                            return false;
                        }

                        // For f of 27 this gives A then B, so AB, not AA, follows Z.
                        chrOuter = (char)((f / 26) + 64);
                        blkPart.Append(chrOuter);

                        chrOuter = (char)((f % 26) + 65);
                        blkPart.Append(chrOuter);
                    }
                    else if (f < 17577)
                    {
                        if (lenBlkCtr > maxLength - 3)
                        {
                            errorMessage = string.Format("Cannot make {0} unique.", catBlk) + " You must shorten theblock name to use this tool";
                            return false;
                        }

                        // z, y and x are the base-26 digits of f; f of 677 gives A, A, B.
                        int z = f / 26 / 26;
                        int y = (f - (z * 26 * 26)) / 26;
                        int x = f - (z * 26 * 26) - (y * 26);

                        chrOuter = (char)(z + 64);
                        blkPart.Append(chrOuter);
                        chrOuter = (char)(y + 65);
                        blkPart.Append(chrOuter);
                        chrOuter = (char)(x + 65);
                        blkPart.Append(chrOuter);
                    }

                    fin.Length = 0;
                    fin.Append(splitCatBlk[0]);
                    fin.Append('.');
                    fin.Append(blkPart.ToString());
                }

                catBlk.Length = 0;
                catBlk.Append(fin.ToString());
            }

            errorMessage = string.Empty;

            return true;
        }

        /// <summary>
        /// Updates the datarow with the data specific to this dataTable
        /// </summary>
        /// <param name="dt">table to add the new Row</param>
        /// <param name="dr">dataRow from which this row is basis for the new row</param>
        /// <param name="modelVariable">new modelVariable</param>
        /// <param name="rules">new rules</param>
        /// <returns>DataRow for the new row</returns>
        internal static DataRow UpdateDataRow(DataTable dt, DataRow dr, string modelVariable, string rules)
        {
            DataRow row = dt.NewRow();

            // The values are cloned so the new row does not share the source row's array; only the
            // model variable and rules differ.
            row.ItemArray = dr.ItemArray.Clone() as object[];

            row["Model Variable"] = new CellData(modelVariable);
            row["Rules"] = new CellData(rules);

            return row;
        }

        /// <summary>
        /// Normalizes the input variables and output variables into a ModelInterface Excel spreadsheet
        /// </summary>
        /// <param name="isIns">Whether this is the XREFins or XREFOut sheet</param>
        /// <param name="inputVars">Modified input variables to write on the XREFins sheet if isIns is true</param>
        /// <param name="outputVars">ModelVariables found in the model file to write on the XREFOuts sheet if isIns is false</param>
        /// <param name="interfaceFileWithPath">The path and new name of the interface file that will be created</param>
        /// <param name="useXrefin">Use the Input or not, usually a warning dialog will ask if we should or not</param>
        /// <param name="index">current index count, I hope this can be refercnced just added the initial lines starting with one</param>
        /// <param name="errorMessage">filled in if there's a problem with the ModelInterface operation</param>
        /// <returns>if the operation succeeded</returns>
        internal static bool BuildXrefSheet(bool isIns, List<ModelVariable> inputVars, List<ModelVariable> outputVars, string interfaceFileWithPath, bool useXrefin, ref int index, out string errorMessage)
        {
            string xref = "XREFOUT";
            if (isIns)
            {
                xref = "XREFIN";
            }

            using (DataTable dt = new DataTable())
            {
                dt.Columns.Add("Model Variable", typeof(CellData));
                dt.Columns.Add("Index", typeof(CellData));
                dt.Columns.Add("Description", typeof(CellData));
                if (isIns)
                {
                    // v2.1, At the suggestion of the UI guys we are deciding to leave the XREFIN sheet emptym as the GAP doesn't use it
                    // v2.1, but the model does little compiler tricks to figure valid input values that that might be in the model.
                    // v2.1, However the users want to see what the XREFIN's valid for future use so ask first if we should include or not
                    if (useXrefin)
                    {
                        // The XREFIN sheet restarts its index at 1; the XREFOUT sheet carries on
                        // from the index passed in.
                        index = 0;
                        AddVarToTable(inputVars, dt, ref index);
                    }
                    else
                    {
                        // If inputs are not used, one DUMMY row is written so the XREFIN sheet is
                        // never empty.
                        DataRow row = dt.NewRow();
                        row["Model Variable"] = new CellData("DUMMY");
                        row["Index"] = new CellData("1");
                        row["Description"] = new CellData("DUMMY");
                        dt.Rows.Add(row);
                    }
                }
                else
                {
                    // Inputs left off the XREFIN sheet are listed first on XREFOUT, so outputs are
                    // numbered after them.
                    if (!useXrefin)
                    {
                        AddVarToTable(inputVars, dt, ref index);
                    }

                    AddVarToTable(outputVars, dt, ref index);
                }

                try
                {
                    XlsxReadWrite.WriteExcelTab(interfaceFileWithPath, xref, dt, true, out errorMessage, false);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        return false;
                    }
                }
                catch (Exception e)
                {
                    errorMessage = "BuildXrefSheet error: " + e.Message;
                    return false;
                }
            }

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Add an output variables to the Interface Information dataTable
        /// </summary>
        /// <param name="vars">The output variables</param>
        /// <param name="dt">The InterfaceInformation file dataTable</param>
        /// <param name="index">index number on XREFOUT sheet</param>
        internal static void AddVarToTable(List<ModelVariable> vars, DataTable dt, ref int index)
        {
            if (vars == null || dt == null)
            {
                return;
            }

            foreach (ModelVariable mv in vars)
            {
                DataRow row = dt.NewRow();
                row["Model Variable"] = new CellData(mv.Variable);
                row["Index"] = new CellData((++index).ToString());
                // A variable with no description uses its own name as the description.
                if (mv.Description.Length > 0)
                {
                    row["Description"] = new CellData(mv.Description);
                }
                else
                {
                    row["Description"] = new CellData(mv.Variable);
                }

                dt.Rows.Add(row);
            }
        }

        /// <summary>
        /// Set the type of variable - double, float or whatever - from the model block type such as ABBSLLWO
        /// </summary>
        /// <param name="blockType">Block type from model</param>
        /// <param name="type">Old type to be set - single character for example 'D'</param>
        /// <returns>A for buit-in float, current float - 4 bytes. or B for current IEEE double - 8 bytes</returns>
        internal static StringBuilder SetType(string blockType, string type)
        {
            // A in the old type wins over B; if it has neither, the block type is returned as it
            // is.
            if (type.Contains("A") || type.Contains("B"))
            {
                if (type.Contains("A"))
                {
                    return new StringBuilder("A");
                }

                return new StringBuilder("B");
            }

            return new StringBuilder(blockType);
        }

        /// <summary>
        /// Set the descriptions #2 in the global model gap outputs sheet and #3 gap blocsk 'at' column B
        /// </summary>
        /// <param name="description">Text including CR LF</param>
        /// <param name="spreadsheetDescription">For GlobalModelOutputsSheet which removes CR LF using sentence format - If less than 80 characters including double quotation marks in gap</param>
        /// <param name="gapDescription">For GAP block.  If longer than 80 characters (with CRLF counting as 2 characters so null as an empty description </param>
        internal static void SetDescriptions(string description, out StringBuilder spreadsheetDescription, out StringBuilder gapDescription)
        {
            spreadsheetDescription = new StringBuilder(description);
            // Quotation marks are removed before trimming, so spaces next to them are trimmed too;
            // both outputs hold the same text.
            spreadsheetDescription.Replace("\"", "");  // Remove double quotation marks
            spreadsheetDescription = new StringBuilder(spreadsheetDescription.ToString().Trim());

            gapDescription = new StringBuilder(spreadsheetDescription.ToString());
        }

        /// <summary>
        /// Add a variable to the GloobalModelGapOututs
        /// </summary>
        /// <param name="tableModelGapOutputs">GlobalInfo dataTable</param>
        /// <param name="modelVariable">The original model variable name exactly as in the TDU text output file, such as CCHKWELLF.CSGTZTRUE</param>
        /// <param name="type">Block type and can be changed to used data type</param>
        /// <param name="allModelBlks">List to add to check for duplicates</param>
        /// <param name="spreadsheetDescription">Description possibly null and model description is unknown.  Sentence capital, not Title Capital</param>
        internal static void AddToModelGapOutputs(DataTable tableModelGapOutputs, string modelVariable, string type, List<string> allModelBlks, string spreadsheetDescription)
        {
            // Get the size. Move to end of the model file
            int index = tableModelGapOutputs.Rows.Count;

            DataRow row = tableModelGapOutputs.NewRow();

            row["Index"] = new CellData(string.Format("{0}", index + 1));
            row["Model Variable"] = new CellData(modelVariable);
            SetOutTypes(row, type.ToString());
            row["Rules"] = new CellData("AO_DEFAULT");
            // allModelBlks must already hold an entry at this index, or this throws.
            row["GAP Block Name"] = new CellData(allModelBlks[index]);  // 8.1, Has to be CATBLK not GRP_CATBLK
            row["Description"] = new CellData(spreadsheetDescription ?? string.Empty);
            row["WX"] = new CellData("WX" + string.Format("{0}", index + 1));

            tableModelGapOutputs.Rows.Add(row);
        }

        /// <summary>
        /// Calculate and set the type of an output bsaed on the block name of from the file specified type
        /// </summary>
        /// <param name="dr">DataRow debug log to add result to</param>
        /// <param name="type">For example, A, D, B, LW, LL</param>
        internal static void SetOutTypes(DataRow dr, string type)
        {
            // Only types starting with B are boolean; every other type, such as A, D, LW or LL, is
            // written as an analog output.
            if (type.StartsWith("B", StringComparison.OrdinalIgnoreCase))
            {
                dr["GAP Block Type"] = new CellData("BSIM_OUT");
                dr["Data Type"] = new CellData("B");
            }
            else
            {
                dr["GAP Block Type"] = new CellData("ASIM_OUT");
                dr["Data Type"] = new CellData("A");
            }
        }

        #endregion Unique and Build Functions
        #endregion Static Methods
    }
}
