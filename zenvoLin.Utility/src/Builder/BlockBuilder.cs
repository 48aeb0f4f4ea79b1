namespace zenvoLin.Utility.Builder
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using GapApi;
    using nVe.Utility;

    /// <summary>
    /// Class to build GAP blocks from list of ecel Block descriptions
    /// </summary>
    public class BlockBuilder
    {
        /// <summary>
        /// Build a GAP file from a CSV file written from an excel file sheet with Block descriptions
        /// <para>CSV format: A.CatBlk, B.Type (B,F,S,N,I,...for example 0 for false. 1 for true), C.Description, D.Max, E.Units, F.Group, G.Usage</para>
        /// <para>For example, MIS-ANNULUS,X1.MDLVAR,Description of the variable (99) ...</para>
        /// </summary>
        /// <param name="csvFile">Renamed csv file - use .csv file (actually comma deleminated file)</param>
        /// <param name="gapFile">This looked file will have blocks added and then the block file must be closed!</param>
        /// <param name="SIMBlock">Set true to build a GAP block file of signals between the GAP and SIM. If False input and output block catblocks must match </param>
        /// <param name="createHardware">True if Hardeware guide will be needed, false if it is already defined</param>
        /// <param name="errorMessage">Returns nul string if no error</param>
        /// <returns>True if no error</returns>
        public static bool GapBlockBuilder(string csvFile, string gapFile, bool SIMBlock, bool createHardware, out string errorMessage)
        {
            try
            {
                using (StreamReader sr = new StreamReader(csvFile))
                {
                    // Create a new file - delete first
                    GapApi.GapApiMethods.CreateMicronet102Gap(gapFile, "Block Builder", createHardware, out errorMessage, string.Empty);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        return false;
                    }

                    int iPage = 1;   // Current page number
                    if (createHardware)
                    {
                        iPage++;
                        GapApiMethods.InsertSheet("Block Builder", "BLK_BLD", "Block Builder Blocks", iPage);
                    }
                    else
                    {
                        // Set the Block Blocks sheet
                        GapApiMethods.SetSheetInfo(gapFile, "Block Builder", "BLK_BLD", "Block Builder Blocks", iPage, out errorMessage);
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            return false;
                        }
                    }

                    // Add the Xrefs
                    int iIn = 0; // Input counter
                    int iOut = 0; // Input counter
                    while (sr.Peek() >= 0)
                    {
                        // catblk,type,description,max,use
                        string line = sr.ReadLine();
                        // iIn counts every line read, headers and blank rows included; it is not
                        // used to place blocks.
                        iIn++;
                        // Get the first field which is the cat.blk
                        Collection<string> list = NetSimUtils.FindFields(line, ',', 5);

                        // find block type
                        string blockType = GetTrimUpperListItem(list, 3);
                        if (IsNotABSOrIBlock(blockType))
                        {
                            continue;
                        }

                        string catDotBlk = GetTrimUpperListItem(list, 0);

                        string blk = GetTrimUpperListItem(list, 1);

                        string description = GetTrimListItem(list, 2);

                        string inorOut = GetTrimUpperListItem(list, 4);

                        // Default, min and max read fields 6, 7 and 8, but FindFields was asked
                        // for 5, so whether those are ever present depends on how FindFields
                        // treats that limit.
                        string aDefault = Set6thAsDefault(list);
                        string aMin = SetMin(list, blockType);
                        string aMax = SetMax(list, blockType);

                        // iOut is incremented before AddGapBlock, so the first block placed gets
                        // counter 1, which AddGapBlock treats as one-based.
                        iOut++;
                        GapBlockDescription gapBlockDescription = new GapBlockDescription { Description = description };  // Insert the description
                        // Any usage text starting with O, in either case, makes an output;
                        // everything else, empty included, is an input.
                        bool output = inorOut.StartsWith("O", StringComparison.OrdinalIgnoreCase);
                        AddGapBlock(new GapBlock { CatBlock = catDotBlk + "." + blk, Description = gapBlockDescription, BlockType = blockType }, ref iPage, output, ref iOut, SIMBlock, aDefault, aMin, aMax, "Block Builder", "BLK_BLD", "Block Builder Blocks");
                    }
                }

                // Saved only after the reader is closed and every row has been added; an exception
                // on any row skips the save and returns its message.
                GapApi.GapApiMethods.SaveGap();
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Add a GAP block
        /// </summary>
        /// <param name="gapBlock">Contains cat, block, description and units</param>
        /// <param name="iPage">Current page</param>
        /// <param name="output">True for output else input</param>
        /// <param name="iBlk">input or output block counter</param>
        /// <param name="simBlock">Set true to create a SIM block</param>
        /// <param name="aDefault">Default block value</param>
        /// <param name="aMin">Minimum data value</param>
        /// <param name="aMax">Maximum data value</param>
        /// <param name="moduleName">Gap module name</param>
        /// <param name="sheetCategory">Sheet category name</param>
        /// <param name="sheetDescription">Sheet description</param>
        public static void AddGapBlock(GapBlock gapBlock, ref int iPage, bool output, ref int iBlk, bool simBlock, string aDefault, string aMin, string aMax, string moduleName, string sheetCategory, string sheetDescription)
        {
            // Blocks fill 20 to a column before starting the next; counter 1 gives column 1 row 1,
            // counter 21 gives column 1 row 2.
            int iCol = ((iBlk - 1) % 20) + 1;   // One based column number 1 - 20
            int iRow = ((iBlk - 1) / 20) + 1;

            // Each row group moves 800 to the right and each slot 100 down, so counter 21 lands at
            // x 1200, y 100.
            int x = 400 + ((iRow - 1) * 800);  // Start with 400 and go up
            int y = 100 + ((iCol - 1) * 100);

            // Simulation blocks can only be input or output blocks, not module names
            if ((simBlock && !((gapBlock.BlockType.StartsWith("B", StringComparison.OrdinalIgnoreCase)) || (gapBlock.BlockType.StartsWith("A", StringComparison.OrdinalIgnoreCase)))))
            {
                // A skipped block gives its counter back so the next block reuses the same slot.
                iBlk--;
                return;
            }

            // Checked before AddGapBlock so the later steps can tell a block added now from one
            // that was already in the file.
            bool exists = GapApi.GapApiMethods.GapBlockExists(gapBlock.CatBlock);

            string gapBlockType;
            string gapFieldValue = string.Empty;
            string gapFieldName = string.Empty;

            if (simBlock)
            {
                if (output)
                {
                    // insert simulation outs and description
                    SetOutputSimGapProperties(gapBlock.BlockType, aDefault, aMin, aMax, out gapBlockType, out gapFieldValue, out gapFieldName);
                }
                else
                {
                    gapBlockType = SetInputSimGapPoperty(gapBlock.BlockType);
                }
            }
            else
            {
                SetNameGapProperties(gapBlock.BlockType, aDefault, aMin, aMax, out gapBlockType, out gapFieldValue);
                gapFieldName = "IN";
            }

            // Every block is added with the same size of 10.
            string size = "10";

            GapApi.GapApiMethods.AddGapBlock(gapBlockType, gapBlock.CatBlock, size, moduleName, iPage, x, y);
            GapApi.GapApiMethods.SetBlockDescription(gapBlock.CatBlock, gapBlock.Description.Description, gapBlock.Description.Units, gapBlock.Description.Group, gapBlock.Description.Usage);

            // The IN field is only written on new blocks, so rerunning over an existing file keeps
            // the values already set there; sim inputs have no field name and are never given one.
            if (!exists && !String.IsNullOrEmpty(gapFieldName))
            {
                GapApi.GapApiMethods.SetGapBlockIn(gapBlock.CatBlock, gapFieldValue);
            }

            if (exists)
            {
                // An existing block does not take up a new slot, so the counter is stepped back
                // for the next one.
                iBlk--;  // Don't bump it up if exists
            }

            // At 80 blocks a new sheet is started; the counter is set to 0 because the caller
            // increments it before the next block.
            if (iBlk >= 80)
            {
                iPage++;
                GapApi.GapApiMethods.InsertSheet(moduleName, sheetCategory, sheetDescription, iPage);
                iBlk = 0;   // Zero based counter
            }
        }

        /// <summary>
        /// Set max value from block type if not set
        /// </summary>
        /// <param name="blockType">GAP Block type to set - A, B, S, I type, and others</param>
        /// <returns>The maximum value</returns>
        private static string SetMax(string blockType)
        {
            string maxValue;

            if (blockType.StartsWith("I", StringComparison.OrdinalIgnoreCase))
            {
                maxValue = "2147483647";
            }
            else
            {
                maxValue = "9e20";
            }

            return maxValue;
        }

        /// <summary>
        /// Set the max value from the excel list
        /// </summary>
        /// <param name="list">A list with the max value</param>
        /// <param name="blockType">GAP Block type to set - A, B, S, I type, and others</param>
        /// <returns>The maximum value to set</returns>
        private static string SetMax(Collection<string> list, string blockType)
        {
            string maxValue;

            // Set max
            if ((list.Count >= 8) && (list[7].Length > 0))
            {
                maxValue = list[7];
            }
            else
            {
                maxValue = SetMax(blockType);
            }

            return maxValue;
        }

        /// <summary>
        /// Set min value from block type if not set
        /// </summary>
        /// <param name="blockType">GAP Block type to set - A, B, S, I type, and others</param>
        /// <returns>The minimum value</returns>
        private static string SetMin(string blockType)
        {
            string minValue;

            // Set default min
            if (blockType.StartsWith("I", StringComparison.OrdinalIgnoreCase))
            {
                minValue = "-2147483648";
            }
            else
            {
                minValue = "-9e20";
            }

            return minValue;
        }

        private static string SetMin(Collection<string> list, string blockType)
        {
            string minValue;

            // Set min
            if ((list.Count >= 7) && (list[6].Length > 0))
            {
                minValue = list[6];
            }
            else
            {
                minValue = SetMin(blockType);
            }

            return minValue;
        }

        private static string SetInputSimGapPoperty(string blockType)
        {
            string gapBlockType;

            // System input
            if (blockType.StartsWith("B", StringComparison.OrdinalIgnoreCase))
            {
                gapBlockType = "BSIM_IN";
            }
            else
            {
                gapBlockType = "ASIM_IN";
            }

            return gapBlockType;
        }

        private static void SetOutputSimGapProperties(string blockType, string aDefault, string aMin, string aMax, out string gapBlockType, out string gapFieldValue, out string gapFieldName)
        {
            if (blockType.StartsWith("B", StringComparison.OrdinalIgnoreCase))
            {
                gapBlockType = "BSIM_OUT";
                // Any default that parses as a number becomes a boolean: 0 gives *FALSE, anything
                // else, such as 1 or 0.5, gives *TRUE; text is passed through unchanged.
                if (double.TryParse(aDefault, NumberStyles.Number, CultureInfo.GetCultureInfo("en-US"), out double outDefault))
                {
                    if (outDefault == 0.0)
                    {
                        gapFieldValue = "*FALSE";
                    }
                    else
                    {
                        gapFieldValue = "*TRUE";
                    }
                }
                else
                {
                    gapFieldValue = aDefault;
                }
            }
            else
            {
                gapBlockType = "ASIM_OUT";
                if (double.TryParse(aDefault, NumberStyles.Number, CultureInfo.GetCultureInfo("en-US"), out _))
                {
                    // A numeric default 5 with range 0 and 100 is written as *5 (0, 100); a
                    // non-numeric default goes in as it stands with no range.
                    gapFieldValue = "*" + aDefault + " (" + aMin + ", " + aMax + ")";
                }
                else
                {
                    gapFieldValue = aDefault;
                }
            }

            gapFieldName = "IN";
        }

        private static void SetNameGapProperties(string blockType, string aDefault, string aMin, string aMax, out string gapBlockType, out string gapFieldValue)
        {
            if (blockType.StartsWith("B", StringComparison.OrdinalIgnoreCase))
            {
                SetBNameGapProperties(aDefault, out gapBlockType, out gapFieldValue);
            }
            else if (blockType.StartsWith("A", StringComparison.OrdinalIgnoreCase))
            {
                SetANameGapProperties(aDefault, aMin, aMax, out gapBlockType, out gapFieldValue);
            }
            else if (blockType.StartsWith("I", StringComparison.OrdinalIgnoreCase))
            {
                SetINameGapProperties(aDefault, aMin, aMax, out gapBlockType, out gapFieldValue);
            }
            else if (blockType.StartsWith("S", StringComparison.OrdinalIgnoreCase))
            {
                SetSNameGapProperties(aDefault, out gapBlockType, out gapFieldValue);
            }
            else
            {
                // NOT type B signal
                gapBlockType = string.Empty;
                gapFieldValue = string.Empty;
            }
        }

        private static void SetBNameGapProperties(string aDefault, out string gapBlockType, out string gapFieldValue)
        {
            gapBlockType = "B_NAME";
            if (double.TryParse(aDefault, NumberStyles.Number, CultureInfo.GetCultureInfo("en-US"), out double outDefault))
            {
                if (outDefault == 0.0)
                {
                    gapFieldValue = "*FALSE";
                }
                else
                {
                    gapFieldValue = "*TRUE";
                }
            }
            else
            {
                gapFieldValue = aDefault;
            }
        }

        private static void SetANameGapProperties(string aDefault, string aMin, string aMax, out string gapBlockType, out string gapFieldValue)
        {
            gapBlockType = "A_NAME";
            if (double.TryParse(aDefault, NumberStyles.Number, CultureInfo.GetCultureInfo("en-US"), out _))
            {
                gapFieldValue = "*" + aDefault + " (" + aMin + ", " + aMax + ")";
            }
            else
            {
                gapFieldValue = aDefault;
            }
        }

        private static void SetINameGapProperties(string aDefault, string aMin, string aMax, out string gapBlockType, out string gapFieldValue)
        {
            gapBlockType = "I_NAME";
            if (int.TryParse(aDefault, NumberStyles.Number, CultureInfo.GetCultureInfo("en-US"), out _))
            {
                gapFieldValue = "*" + aDefault + " (" + aMin + ", " + aMax + ")";
            }
            else
            {
                gapFieldValue = aDefault;
            }
        }

        private static void SetSNameGapProperties(string aDefault, out string gapBlockType, out string gapFieldValue)
        {
            gapBlockType = "S_NAME";
            gapFieldValue = aDefault;
        }

        private static string Set6thAsDefault(Collection<string> list)
        {
            string aDefault;

            // Set 6th column as default or 0.0
            if ((list.Count >= 6) && (list[5].Length > 0))
            {
                aDefault = list[5];
            }
            else
            {
                aDefault = "0.0";
            }

            return aDefault;
        }

        private static string GetTrimUpperListItem(Collection<string> stringList, int index)
        {
            if (stringList.Count > index)
            {
                // Upper-cased with the invariant culture so block names and types compare the same
                // on any machine locale.
                return stringList[index].Trim().ToUpper(CultureInfo.InvariantCulture);
            }

            return string.Empty;
        }

        private static string GetTrimListItem(Collection<string> stringList, int index)
        {
            if (stringList.Count > index)
            {
                return stringList[index].Trim();
            }

            return string.Empty;
        }

        // These are empty rows and spreadsheet headers
        private static bool IsNotABSOrIBlock(string blockType)
        {
            return !blockType.StartsWith("A", StringComparison.OrdinalIgnoreCase) &&
            !blockType.StartsWith("B", StringComparison.OrdinalIgnoreCase) &&
            !blockType.StartsWith("S", StringComparison.OrdinalIgnoreCase) &&
            !blockType.StartsWith("I", StringComparison.OrdinalIgnoreCase);
        }
    }
}
