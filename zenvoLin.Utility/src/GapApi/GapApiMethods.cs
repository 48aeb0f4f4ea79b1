using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Threading;
using GAPAPI;
using nVe.Utility;
using VWF;

namespace zenvoLin.Utility.GapApi
{
    /// <summary>
    /// This class is static and contains methods for interfacing with the Partner API in GAP
    /// </summary>
    public static class GapApiMethods
    {
        // GAP project process
        private static Process _gapProcess;
        // custom object that contains information used to get and set the state of GAP
        private static IAPI _api;
        // channel factory used to create the API client
        private static ChannelFactory<IAPI> _cf;
        // general error message from the GAP API
        private static string _errorMessage = string.Empty;
        // address of the linked GAP process
        private static string _uri = "";
        // save the gap name so it can be retrieved and re-opened if GAP is externally closed
        private static string _gapName = "";
        
        #region Public methods
        /// <summary>
        /// This method opens GAP and gets the GAP API ready for communication
        /// </summary>
        /// <param name="gapName">The name of the GAP file</param>
        /// <param name="errorMessage">Error message to return</param>
        /// <returns>Returns true if successful</returns>
        public static bool OpenGap(string gapName, out string errorMessage)
        {
            // first, make sure the GAP project is not already open
            if (IsGapOpen(gapName, out errorMessage))
                return true;

            // looking for the open project failed
            if (!string.IsNullOrEmpty(errorMessage))
                return false;

            // either not open yet or there isn't a GAP3 or GAP4 running with the project open
            // create a new process
            _gapProcess = new System.Diagnostics.Process();

            // save the gap name in case the gap is closed and has to be re-opened
            _gapName = gapName;
            // Process.Start or WaitForInputIdle can throw. The catch below reports the exe path
            // and arguments that were tried, so a failed start can be reproduced by hand.
            try
            {
                // The working directory is the caller's current directory, so relative paths on
                // the GAP command line resolve against it.
                _gapProcess.StartInfo.WorkingDirectory = Environment.CurrentDirectory;

                // which version of GAP is installed? If none, let the user know
                string path = GetGetProgramPath();
                // An empty path means neither a GAP4 nor a GAP3 folder exists under Program
                // Files\Obtanix. GetGetProgramPath checks only the folders, not the exe files.
                if (string.IsNullOrEmpty(path))
                {
                    errorMessage = "Neither GAP3 nor GAP4 is installed";
                    return false;
                }

                _gapProcess.StartInfo.FileName = path;
                // The project name is wrapped in quotes so a path with spaces reaches GAP as one
                // argument.
                _gapProcess.StartInfo.Arguments = "\"" + gapName + "\"";

                // On Windows 6.x and later the process is launched through the shell. On older
                // versions the default StartInfo setting is kept.
                if (Environment.OSVersion.Version.Major >= 6)
                    _gapProcess.StartInfo.UseShellExecute = true;

                // start
                if (!_gapProcess.Start())
                {
                    errorMessage = "Couldn't start GAP.";
                    return false;
                }

                // we need to wait until the project is completely open
                int gapOpenWaitSeconds = 300;
                // WaitForInputIdle waits up to 300 s (300 * 1000 ms) for the GAP window to become
                // idle. On timeout the throw goes to the catch, which returns false with the
                // message.
                // Over net.tcp (Mono, no window messages) there is no input-idle state; the Ping
                // wait in CreateApiClient below waits for GAP instead.
                if (!API.NetTcp && !_gapProcess.WaitForInputIdle(gapOpenWaitSeconds * 1000))
                    throw new Exception("Gave up waiting for GAP to open. Try again after GAP finishes opening");

                // create the API
                _uri = API.Uri(_gapProcess.Id);
                // CreateApiClient keeps retrying until the named pipe opened by this process id
                // answers a Ping, or gives up and returns null.
                _api = CreateApiClient(_uri);    // new client API
            }
            catch (Exception ex)
            {
                // _errorMessage keeps the last failure for the class. The caller gets the same
                // text prefixed with the project name.
                _errorMessage = ex.Message + " (" + _gapProcess.StartInfo.FileName + " " + _gapProcess.StartInfo.Arguments + ")";
                Trace.WriteLine(_errorMessage);
                errorMessage = " Error opening " + gapName + ". " + _errorMessage;
                return false;
            }
            // On success errorMessage is cleared, and _gapProcess, _uri and _api all refer to the
            // newly started GAP.
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// This method closes GAP
        /// </summary>
        /// <param name="gapName">The name of the GAP file</param>
        /// <param name="errorMessage">Error message to return</param>
        /// <returns>Returns true if successful</returns>
        public static bool CloseGap(string gapName, out string errorMessage)
        {
            // make sure the GAP project is open
            if (!IsGapOpen(gapName, out errorMessage))
                return true;

            // check that we have a link to the GAP
            if (!CreateApiLink(gapName, out errorMessage))
                return false;

            // process is open so close it
            Result result = _api.Close();
            // The 250 ms pause gives GAP time to shut down before the caller continues, for
            // example before reopening the same file.
            Thread.Sleep(250);
            // Returns true when the project was not open at all, and false when no link could be
            // made or Close did not report success.
            return (result.ResultCode == ResultCode.Success);
        }

        /// <summary>
        /// This method checks if the GAP file has been opened
        /// </summary>
        /// <param name="gapName">Full path and name of the GAP file</param>
        /// <param name="errorMessage">Error message returned</param>
        /// <returns>Bool true if successful</returns>
        public static bool IsGapOpen(string gapName, out string errorMessage)
        {
            // This returns false with an empty errorMessage for "not open". A non-empty message
            // means the search itself failed, and OpenGap relies on that difference.
            errorMessage = string.Empty;
            Process[] processes;
            Process[] gap4processes;
            try
            {
                // get an array of the GAP and GAP4 processes, if any
                processes = Process.GetProcessesByName("GAP");
                // GAP3 runs as GAP.exe and GAP4 as GAP4.exe, so both process names are searched.
                gap4processes = Process.GetProcessesByName("GAP4");
            }
            catch (Exception)
            {
                errorMessage = "Failed trying to find running GAP instances";
                return false;
            }

            // With no GAP processes running the answer is simply "not open", so errorMessage stays
            // empty.
            if (processes.Length == 0 && gap4processes.Length == 0)
                return false;   // no GAP processes

            // GAP processes are running
            FileInfo destination = new FileInfo(gapName);
            // Paths are compared by FileInfo.FullName, so relative and absolute forms of the same
            // path match. The string comparison is case-sensitive.
            IAPI api;

            // check each GAP process looking for a matching file name
            foreach (Process process in processes)
            {
                // ask each process for its project file name
                api = CreateApiClient(API.Uri(process.Id), true);   // API.Uri(pid) - use process id to identify address
                // With giveUpQuick, a process that never answers is skipped after three tries,
                // about 1.5 s, instead of blocking the search.
                if (api != null)
                {
                    // A GAP with no project loaded returns an empty name and is skipped.
                    string gapFileName = api.GetProjectFileName().Value;
                    if (!string.IsNullOrEmpty(gapFileName))
                    {
                        try
                        {
                            // FileInfo throws on names that are not valid paths. That ends the
                            // whole search with a message instead of going on to the next process.
                            FileInfo gapFile = new FileInfo(gapFileName);
                            if (destination.FullName == gapFile.FullName)
                                return true;   // this proj is open so get out of this method
                        }
                        catch (Exception ex)
                        {
                            errorMessage = "IsGapOpen error: " + ex.Message;
                            return false;
                        }
                    }
                }
            }   // close the GAP 3 loop

            // it's not found so look through the GAP 4 processes
            foreach (Process process in gap4processes)
            {
                // ask each process for its project file name
                api = CreateApiClient(API.Uri(process.Id), true);   // API.Uri(pid) - use process id to identify address
                // Same check as the GAP3 loop, applied to GAP4 processes.
                if (api != null)
                {
                    string gapFileName = api.GetProjectFileName().Value;
                    if (!string.IsNullOrEmpty(gapFileName))
                    {
                        try
                        {
                            FileInfo gapFile = new FileInfo(gapFileName);
                            if (destination.FullName == gapFile.FullName)
                                return true;   // this proj is open so get out of this method
                        }
                        catch (Exception ex)
                        {
                            errorMessage = "IsGapOpen Gap4 error: " + ex.Message;
                            return false;
                        }
                    }
                }
            }   // close the GAP4 loop
            // GAP processes are running but none has this project open, so errorMessage stays
            // empty.
            return false;   // GAP exe's are running but gap file wasn't found
        }

        /// <summary>
        /// Returns null when no link has been made yet.
        /// </summary>
        public static string GetProjectName()
        {
            return _api?.GetProjectFileName().Value;
        }
        
        /// <summary>
        /// This method will create the link between in this, the instance, of GAP and the other Gap process
        /// </summary>
        /// <param name="gapName">Full path and name of the GAP file</param>
        /// <param name="errorMessage">Error message returned</param>
        /// <returns>Bool true if successful</returns>
        public static bool CreateApiLink(string gapName, out string errorMessage)
        {
            // save the gap name in case the gap is closed and has to be re-opened
            _gapName = gapName;

            // go through the list of processes and look for a match
            Process[] processes;
            // Every branch that returns true leaves _api and _uri linked to the GAP that holds
            // gapName. Later calls such as GapBlockExists and SetSheetInfo use that link.
            Process[] gap4processes;
            try
            {
                processes = Process.GetProcessesByName("GAP");
                gap4processes = Process.GetProcessesByName("GAP4");
            }
            catch (Exception)
            {
                errorMessage = "Failed trying to find running GAP instances";
                return false;
            }

            try
            {
                // No GAP is running, so OpenGap starts one and the link is made to that new
                // process.
                if (processes.Length == 0 && gap4processes.Length == 0)
                {
                    // either GAP3 or GAP4 was not open so try and open it
                    if (!OpenGap(gapName, out errorMessage))
                        return false;

                    // open the API layer
                    _uri = API.Uri(_gapProcess.Id);
                    // OpenGap already set _api for this same uri. Creating the client again runs a
                    // new Ping handshake.
                    _api = CreateApiClient(_uri);
                    return true;
                }

                FileInfo destination = new FileInfo(gapName);
                // _api is overwritten for each process tried, so if nothing matches it is left
                // pointing at the last process checked.
                foreach (Process process in processes)
                {
                    // go through the list of processes and look for a match
                    _uri = API.Uri(process.Id);
                    _api = CreateApiClient(_uri, true);
                    if (_api == null)
                        continue;
                    string gap3FileName = _api.GetProjectFileName().Value;
                    if (string.IsNullOrEmpty(gap3FileName))
                        continue;
                    FileInfo source = new FileInfo(gap3FileName);
                    if (destination.FullName == source.FullName)
                    {
                        errorMessage = string.Empty;
                        return true;
                    }
                }

                // For GAP4 processes a null client is skipped, and a bad file name is ignored
                // rather than ending the search.
                foreach (Process process in gap4processes)
                {
                    // go through the list of processes and look for a match
                    _uri = API.Uri(process.Id);
                    _api = CreateApiClient(_uri, true);
                    if (_api != null)
                    {
                        string gapFileName = _api.GetProjectFileName().Value;
                        try
                        {
                            FileInfo source = new FileInfo(gapFileName);
                            if (destination.FullName == source.FullName)
                            {
                                errorMessage = string.Empty;
                                return true;   // this proj is open so set up the link
                            }
                        }
                        catch { }    // happens when Gapname is "" because the GAP was closed
                    }
                }
                // processes were found, none with a matching file name, so don't know which GAP is the right one. Open it
                if (!OpenGap(gapName, out errorMessage))
                    return false;

                // open the API layer so we can go to the desired block
                _uri = API.Uri(_gapProcess.Id);
                _api = CreateApiClient(_uri);
                // A null client means the new GAP's pipe never answered within the retry limit.
                if (_api == null)
                    return false;
            }
            catch (Exception ex)
            {
                errorMessage = "Failed to create an API link for " + gapName + ". " + ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Send a message to the GAP document containing the indicated block and bring it to the front.
        /// Makes the GAP visible if it were hidden.
        /// </summary>
        /// <param name="blockName">Category and name of the GAP block. Surrounding text is ignored, allowing
        /// for simply copying the block name</param>
        /// <param name="gapName">Name of the GAP file</param>
        /// <param name="errorMessage">Error message returned</param>
        /// <returns>Bool indicating success or failure</returns>
        public static bool GoToBlockByName(string blockName, string gapName, out string errorMessage)
        {
            // remove double quotes and parenthesis so the block name can just be copied from CIM and used directly
            blockName = blockName.Replace("\"", "");
            // Parentheses and quotes are stripped so a copied reference such as ("CAT.BLOCK")
            // reduces to CAT.BLOCK.
            blockName = blockName.Replace("(", "");
            blockName = blockName.Replace(")", "");

            // keep only the words directly before and after the first dot, the category and the block name
            int dot = blockName.IndexOf(".");
            // dot > 0 also skips a leading dot. Example: "see CAT.BLOCK here" has dot = 7, s1 =
            // "see CAT" gives startIndex 4, s2 = "BLOCK here" gives endIndex 7+1+5 = 13, and
            // Substring(4, 9) is "CAT.BLOCK".
            if (dot > 0)
            {
                // get away from the surrounding text and get down to the actual block name
                string s1 = blockName.Substring(0, dot);
                string s2 = blockName.Substring(dot + 1);
                int startIndex;
                if (s1.Contains(" "))
                    startIndex = s1.LastIndexOf(" ") + 1;
                else
                    startIndex = 0;

                int endIndex;
                if (s2.Contains(" "))
                    endIndex = s1.Length + 1 + s2.IndexOf(" ");
                else
                    endIndex = blockName.Length;

                blockName = blockName.Substring(startIndex, endIndex - startIndex);
            }

            // Only the first two dot-separated parts are kept, so "CAT.BLOCK.FIELD" navigates to
            // "CAT.BLOCK". A name with no dot is rejected.
            string[] gapBlockElements = blockName.Split('.');   //blockName will have 2 elements, category and blockname
            if (gapBlockElements.Length >= 2)
                blockName = gapBlockElements[0] + "." + gapBlockElements[1];
            else
            {
                errorMessage = $"\"{blockName}\" is not a valid GAP block name";
                return false;
            }
            try
            {
                // GoToBlock handles relinking itself. This catch covers exceptions thrown from its
                // recovery path.
                return GoToBlock(blockName, gapName, out errorMessage);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Determines if a block exists in a GAP document.
        /// </summary>
        /// <param name="blockName">block name to search, standard GAP underscore format</param>
        /// <returns>True if the block exists</returns>
        public static bool GapBlockExists(string blockName)
        {
            // Returns false for a missing block. It throws if no link has been made, because _api
            // is null then.
            return _api.GetBlockProperties(blockName).Result.ResultCode == ResultCode.Success;
        }

        /// <summary>
        /// This method sets up sheet parameters
        /// </summary>
        /// <param name="sheetCategory">Block category to filter to</param>
        /// <param name="sheetDescription">Sheet description to filter to</param>
        /// <param name="sheetNumber">Sheet number to filter to</param>
        /// <param name="errorMessage">Error message returned</param>
        /// <returns>Bool true if successful</returns>
        public static bool SetSheetInfo(string gapFile, string moduleName, string sheetCategory, string sheetDescription, int sheetNumber, out string errorMessage)
        {
            // check to see if the sheet already exists
            IntegerResult intResult = _api.GetNumSheets(moduleName);
            // GetNumSheets must succeed before the count can decide between inserting a new sheet
            // and updating an existing one.
            if (intResult.Result.ResultCode != ResultCode.Success)
            {
                errorMessage = "Could not get the number of sheets for " + gapFile;
                return false; }
            // Sheet numbers above the current count are inserted. Numbers up to the count have
            // their category and description overwritten.
            if (sheetNumber > intResult.Value)
            {
                // sheet number doesn't exist yet. Add it with its properties
                if (_api.InsertSheet(moduleName, sheetNumber, "B/A3", sheetCategory, sheetDescription).ResultCode != ResultCode.Success)
                {
                    errorMessage = $"Could not insert sheet {sheetNumber} for {gapFile}";
                    return false;
                }
            }
            else
            {
                // set or change its properties
                if (_api.SetSheetCategory(moduleName, sheetNumber, sheetCategory).ResultCode != ResultCode.Success)
                {
                    // When the category update fails, the description is not attempted.
                    errorMessage = $"Could not set sheet category for sheet number {sheetNumber}" + " for " + gapFile;
                    return false;
                }
                if (_api.SetSheetDescription(moduleName, sheetNumber, sheetDescription).ResultCode != ResultCode.Success)
                {
                    errorMessage = $"Could not set sheet description for sheet number {sheetNumber}" + " for " + gapFile;
                    return false;
                }
            }
            // On success every sheet update above has reported Success.
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// This method adds a GAP block to the GAP file
        /// </summary>
        /// <param name="blockType">Block type</param>
        /// <param name="blockName">Block name</param>
        /// <param name="rateGroup">Rate group for the block</param>
        /// <param name="moduleName">Module name for the block</param>
        /// <param name="sheetNumber">Sheet number for the block</param>
        /// <param name="x">X coordinate for the block</param>
        /// <param name="y">Y coordinate for the block</param>
        /// <returns>Bool true if successful</returns>
        public static bool AddGapBlock(string blockType, string blockName, string rateGroup,
                                       string moduleName, int sheetNumber, int x, int y)
        {
            // check to see if the block exists in the sheet already
            if (!GapBlockExists(blockName))
            {
                // block doesn't exist yet. Add it and set the rate group
                _api.CreateBlock(blockType, blockName, moduleName, sheetNumber, x, y);
                // The rate group is set only for a newly created block. An existing block keeps
                // its current rate group.
                _api.SetRategroup(blockName, rateGroup);
            }
            // Always returns true, whether the block already existed or was just created.
            return true;
        }

        /// <summary>
        /// This method removes a GAP block from the GAP file
        /// </summary>
        /// <param name="blockName">Block name</param>
        /// <returns>Bool true if successful</returns>
        public static bool RemoveGapBlock(string blockName)
        {
            // Always returns true.
            _api.DeleteBlock(blockName);
            return true;
        }

        /// <summary>
        /// This method sets a GAP block in description
        /// </summary>
        /// <param name="blockName">Block name</param>
        /// <param name="description">Description value to set</param>
        /// <param name="units">Block units value to set</param>
        /// <param name="group">Block group value to set</param>
        /// <param name="usage">Block usage value to set</param>
        /// <returns>Bool true if successful</returns>
        public static bool SetBlockDescription(string blockName, string description,
                                               string units, string group, string usage)
        {
            // Each property is written only when it differs from GAP's current value, which avoids
            // needless edits. A failed write does not stop the remaining ones; it only makes the
            // result false.
            bool result = true;
            // block exists already. Check if properties need to be set and do so, if so
            if (description != _api.GetBlockDescription(blockName).Value)
                if (_api.SetBlockDescription(blockName, description).ResultCode != ResultCode.Success)
                    result = false;
            if (units != _api.GetBlockUnits(blockName).Value)
                if (_api.SetBlockUnits(blockName, units).ResultCode != ResultCode.Success)
                    result = false;
            if (!_api.IsBlockUnitsShown(blockName).Value)
                if (_api.ShowBlockUnits(blockName, true).ResultCode != ResultCode.Success)
                    result = false;
            if (group != _api.GetBlockGroup(blockName).Value)
                if (_api.SetBlockGroup(blockName, group).ResultCode != ResultCode.Success)
                    result = false;
            if (usage != _api.GetBlockUsage(blockName).Value)
                if (_api.SetBlockUsage(blockName, usage).ResultCode != ResultCode.Success)
                    result = false;
            return result;
        }
        
        /// <summary>
        /// This method sets the input value for an SVAP block in GAP.
        /// SVAP blocks are ASIM_IN and BSIM_IN
        /// </summary>
        /// <param name="blockName">Block name</param>
        /// <param name="value">Value to set, SIM number in string format</param>
        /// <returns>Returns true if successful</returns>
        public static bool SetGapBlockIn(string blockName, string value)
        {
            // The value is written to the block's IN field, named "<block>.IN".
            return _api.SetInputValue($"{blockName}.IN", value).ResultCode == ResultCode.Success;
        }

        /// <summary>
        /// This method saves a GAP project
        /// </summary>
        /// <returns>Bool true if successful</returns>
        public static bool SaveGap()
        {
            // Saves the project under its current file name; SaveProjectAs is used elsewhere to
            // save under a new name.
            return _api.SaveProject("").ResultCode == ResultCode.Success;
        }
        
        /// <summary>
        /// This method will insert a GAP sheet in a specified module
        /// </summary>
        /// <param name="moduleName">Module name</param>
        /// <param name="sheetCategory">Sheet category or name</param>
        /// <param name="sheetDescription">Sheet description or title</param>
        /// <param name="sheetNumber">Sheet number</param>
        /// <returns>Bool true if successful</returns>
        public static bool InsertSheet(string moduleName, string sheetCategory, string sheetDescription, int sheetNumber)
        {
            // Uses the same "B/A3" argument as the insert in SetSheetInfo.
            return _api.InsertSheet(moduleName, sheetNumber, "B/A3", sheetCategory, sheetDescription).ResultCode == ResultCode.Success;
        }

        /// <summary>
        /// This method is used to determine which version of GAP is installed
        /// </summary>
        /// <returns>InstalledGaps value as an int</returns>
        public static int GetInstalledGaps()
        {
            // Install detection under ProgramFiles(x86) on 64-bit Windows and ProgramFiles
            // otherwise. GapPath relies on this result.
            string sProgramPath;

            // standard install path
            if (Environment.Is64BitOperatingSystem)
                sProgramPath = Environment.ExpandEnvironmentVariables("%ProgramFiles(x86)%");
            else
                sProgramPath = Environment.ExpandEnvironmentVariables("%ProgramFiles%");

            string gapExePath = sProgramPath + @"\Obtanix";
            InstalledGaps ig;
            // An install counts only when both the folder and the exe exist. GetGetProgramPath
            // checks only the folder.
            // The file names are spelled as GapPath starts them; ".Exe" missed them on case-sensitive
            // file systems.
            bool hasGap3 = Directory.Exists(gapExePath + @"\GAP3") && File.Exists(gapExePath + @"\GAP3\GAP.exe");
            bool hasGap4 = Directory.Exists(gapExePath + @"\GAP4") && File.Exists(gapExePath + @"\GAP4\GAP4.exe");

            if (hasGap3 && hasGap4)
                ig = InstalledGaps.Both;
            else if (hasGap3)
                ig = InstalledGaps.Gap3Only;
            else if (hasGap4)
                ig = InstalledGaps.Gap4Only;
            else ig = InstalledGaps.Neither;
            // return as an int
            return (int)ig;
        }

        /// <summary>
        /// This method creates a MN1.02 Template GAP project.
        /// </summary>
        /// <param name="gapFile">Name of the new GAP file, includes a full path in the name</param>
        /// <param name="moduleName">Name the template module is renamed to</param>
        /// <param name="createHardware">If true create the SYS_INFO, CPU, and MICRONET12 blocks</param>
        /// <param name="errorMessage">Error message to return</param>
        /// <param name="cdrName">CDR file name to set in the GAP</param>
        /// <returns>Bool true if successful</returns>
        public static bool CreateMicronet102Gap(string gapFile, string moduleName, bool createHardware, out string errorMessage, string cdrName = "")
        {
            string templateName = "MicroNet 1.02.Template";
            // The extension test is case-sensitive: only ".GAP3" selects GAP3, and any other name,
            // including ".gap3", requests GAP4.
            GapType gapType = gapFile.EndsWith(".GAP3") ? GapType.Gap3 : GapType.Gap4;

            // CreateGap starts GAP on the template and links _api to it. Everything below acts on
            // that new GAP.
            if (!CreateGap(templateName, out errorMessage, gapType, out GapType gapTypeUsed))
                return false;

            FileInfo fi = new FileInfo(gapFile);
            // The target folder is created first so SaveProjectAs has somewhere to write.
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(fi.DirectoryName);

            // the requested gap isn't available. Fix the file name if there's a mismatch
            if (gapType != gapTypeUsed)
            {
             // The extension is swapped to the GAP actually started. Example: "C:\P\Pump.GAP3"
             // with only GAP4 installed becomes "C:\P\Pump.GAP4".
             gapFile = fi.FullName.Remove(fi.FullName.Length - fi.Extension.Length);
             gapFile += gapTypeUsed == GapType.Gap3 ? ".GAP3" : ".GAP4";
            }

            // After this save the running GAP holds gapFile, so later saves and renames apply to
            // the new project, not the template.
            Result apiResult = _api.SaveProjectAs(gapFile, "");
            if (apiResult.ResultCode != ResultCode.Success)
            {
                errorMessage = $"Could not save {gapFile}. Error is {apiResult.ResultCode}";
                return false;
            }

            // fi still holds the originally requested name. The module to rename is the first
            // element found in that name with "1" appended.
            Collection<string> templateModuleElements = NetSimUtils.FindFields(fi.Name.ToString(), '.', 0);
            StringResult stringResult = _api.RenameModule(templateModuleElements[0] + "1", moduleName);
            if (stringResult.Result.ResultCode != ResultCode.Success)
            {
                errorMessage = "Could not rename the module to " + moduleName + " in " + gapFile + "." +
                               $" Error is {stringResult.Result.ResultCode}";
                return false;
            }

            // create the hardware blocks on sheet 1
            if (createHardware)
                if (!BuildMNHardwareSheet(gapFile, moduleName, out errorMessage))
                    return false;

            // The CDR file spec is set only on GAP4. With GAP3 cdrName is ignored.
            if (!string.IsNullOrEmpty(cdrName) && gapTypeUsed == GapType.Gap4)
                _api.SetCdrFileSpec(cdrName);

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// This method reads the GAP sheet block list of hardware blocks
        /// </summary>
        /// <param name="gapFile">Path and Name of the GAP file</param>
        /// <param name="gapBlockList">GAP block list</param>
        /// <param name="simBlocksOnly">bool, true selects only the sim hardware blocks, false selects all the hardware blocks</param>
        /// <param name="errorMessage">Error message returned</param>
        /// <returns>Bool true if successful</returns>
        public static bool ReadHwGapBlkList(string gapFile, Collection<GapBlock> gapBlockList, bool simBlocksOnly, out string errorMessage)
        {
            // The list is appended to and never cleared, so the caller controls whether it starts
            // empty.
            if (gapBlockList == null)
                throw new ArgumentNullException(nameof(gapBlockList));
            try
            {
                if (!CreateApiLink(gapFile, out errorMessage))
                {
                    errorMessage = $"Error creating the GAP API link for {gapFile}";
                    return false;
                }
                // get all the block names in the gap file. Select only sim hardware blocks to add to the list
                StringArrayResult blockNames = _api.GetBlockNames();
                BlockProperties blockProperties;
                foreach (string blockName in blockNames.Value)
                {
                    blockProperties = _api.GetBlockProperties(blockName).Value;
                    // A block passes this test if it is a hardware block or one of the four SIM
                    // I/O types.
                    if (blockProperties.IsHardwareBlock || blockProperties.Type == "ASIM_OUT" || blockProperties.Type == "BSIM_OUT" ||
                        blockProperties.Type == "ASIM_IN" || blockProperties.Type == "BSIM_IN")
                    {
                        // by default, only select the simulation hardware blocks unless the user requested all types
                        if (!simBlocksOnly || !blockProperties.IsHardwareBlock)
                        {
                            GapBlockDescription gbd = new GapBlockDescription
                            {
                                Description = blockProperties.Description,
                                Units = blockProperties.Units,
                                Group = blockProperties.Group,
                                Usage = blockProperties.Usage
                            };
                            GapBlock gapBlock = new GapBlock
                            {
                                CatBlock = blockProperties.Category + "." + blockProperties.BlockName,
                                Description = gbd
                            };
                            // Only the SIM output blocks have their IN value read. All other kept
                            // blocks get an empty Input.
                            if (blockProperties.Type == "ASIM_OUT" || blockProperties.Type == "BSIM_OUT")
                                gapBlock.Input = _api.GetInputValue($"{blockName}.IN").Value;
                            else
                                gapBlock.Input = string.Empty;
                            gapBlockList.Add(gapBlock);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errorMessage = $"Error reading the simulation hardware blocks from {gapFile}. " + ex.Message;
                return false;
            }
            errorMessage = string.Empty;
            return true;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// This method handles the going to the desired GAP block after the process has been opened
        /// </summary>
        /// <param name="blockName">Name of the GAP block to find/navigate to</param>
        /// <param name="gapName">Name of the GAP file</param>
        /// <param name="errorMessage">Error message returned</param>
        /// <returns>Bool true if successful</returns>
        private static bool GoToBlock(string blockName, string gapName, out string errorMessage)
        {
            // If the link is stale, any exception in the try, including a null _api, falls into
            // the catch, which relinks and retries once.
            errorMessage = string.Empty;
            try
            {
                // a different GAP file was requested, so the link has to be created again
                if (gapName != _gapName)
                {
                    // Saving the new name before the throw lets the catch link to the requested
                    // project.
                    _gapName = gapName;
                    // force a trip to the catch 
                    throw new Exception();
                }

                // go to the block
                _api.SetAlwaysOnTop();
                _api.ResetAlwaysOnTop();
                // A fresh client is made on each navigation so a channel that faulted since the
                // last call is not reused.
                _api = CreateApiClient(_uri);
                if (_api != null)
                {
                    if (_api.GotoBlock(blockName).ResultCode != ResultCode.Success)
                    {
                        errorMessage = $"Could not go to \"{blockName}\" in {_gapName}";
                        return false;
                    }
                }
                else
                {
                    errorMessage = $"Could not create link to {_gapName}";
                    return false;
                }
            }
            catch
            {
                // user  could have closed the GAP, so have to restart it and link to it
                if (CreateApiLink(_gapName, out errorMessage))
                {
                    // go to the block
                    _api.SetAlwaysOnTop();
                    _api.ResetAlwaysOnTop();
                    if (_api.GotoBlock(blockName).ResultCode != ResultCode.Success)
                    {
                        errorMessage = $"Could not go to \"{blockName}\" in {_gapName}";
                        return false;
                    }
                }
                else
                    return false;
            }

            return true;
        }

        /// <summary>
        /// This method gets the path to the desired GAP executable
        /// </summary>
        /// <returns>GAP program path</returns>
        private static string GetGetProgramPath()
        {
            // GAP4 is preferred when both folders exist. The result is empty when neither folder
            // exists.
            string sProgramPath;

            // standard install path
            if (Environment.Is64BitOperatingSystem)
                sProgramPath = Environment.ExpandEnvironmentVariables("%ProgramFiles(x86)%");
            else
                sProgramPath = Environment.ExpandEnvironmentVariables("%ProgramFiles%");

            string gapExePath = sProgramPath + @"\Obtanix";

            if (Directory.Exists(gapExePath + @"\GAP4"))
                gapExePath += @"\GAP4\GAP4.exe";
            else if (Directory.Exists(gapExePath + @"\GAP3"))
                gapExePath += @"\GAP3\GAP.exe";
            else
                gapExePath = string.Empty;

            return gapExePath;
        }

        /// <summary>
        /// This method creates an API client
        /// </summary>
        /// <param name="uri">Uniform resource identifier or address of the other gap process</param>
        /// <param name="giveUpQuick">optional bool, IsGapOpen will call this with giveUpQuick = true</param>
        /// <returns>The API client class</returns>
        private static IAPI CreateApiClient(string uri, bool giveUpQuick = false)
        {
            // Every call replaces _cf, so only the most recent factory is held.
            _cf = new ChannelFactory<IAPI>(API.Binding(1024 * 1024 * 4), new EndpointAddress(uri));
            // retry every 500 ms up to 2000 times while GAP starts, unless giveUpQuick is true, then stop after three tries
            int attempts = 0;
            // Normal mode allows up to 2000 tries with 500 ms between them, about 1000 s of
            // waiting while GAP starts. Returns null if the pipe never answers.
            while (attempts < 2000)
            {
                // With giveUpQuick, tries 0, 1 and 2 run and the fourth pass returns null, for
                // about 1.5 s of sleeping in total.
                if (attempts > 2 & giveUpQuick)
                {
                    return null;
                }

                try
                {
                    IAPI api = _cf.CreateChannel();
                    (api as IClientChannel).OperationTimeout = TimeSpan.FromMinutes(10);
                    // CreateChannel does not connect. Ping is what proves the pipe exists and the
                    // service answers.
                    api.Ping();
                    return api;
                }
                catch
                {
                    // the wcf client api creation will thrown when the pipe does not yet exist
                    Thread.Sleep(500);
                }

                attempts += 1;
            }

            return null;
        }

        /// <summary>
        /// This method sets up the hardware sheet: it names sheet 1 MICRONET, creates the SYS_INFO,
        /// CPU_MC5200 and MICRONET12 blocks and connects the CPU to the first slot of the MICRONET12.
        /// </summary>
        /// <param name="gapFile">GAP file to setup</param>
        /// <param name="moduleName">Module name to set</param>
        /// <param name="errorMessage">Error message to be returned</param>
        /// <returns>Bool true if successful</returns>
        private static bool BuildMNHardwareSheet(string gapFile, string moduleName, out string errorMessage)
        {
            // set sheet 1 category to the controller hardware name
            if (_api.SetSheetCategory(moduleName, 1, "MICRONET").ResultCode != ResultCode.Success)
            {
                errorMessage = "Could not set the category name to MICRONET for " + gapFile;
                return false;
            }

            // create the SYS_INFO and name its CTRL_ID after the module
            string blockName = "_MASTER._SYS_INFO";
            // Block order matters: the CPU must exist before MICRONET12.SLOT_1 can refer to it
            // below. Each step stops on its first failure, which can leave the sheet partly built.
            if (_api.CreateBlock("SYS_INFO", blockName, moduleName, 1, 1496, 216).ResultCode != ResultCode.Success)
            {
                errorMessage = "Could not create SYS_INFO for " + gapFile;
                return false;
            }

            // CTRL_ID takes the module name.
            if (_api.SetInputValue(blockName + ".CTRL_ID", moduleName).ResultCode != ResultCode.Success)
            {
                errorMessage = "Could not set SYS_INFO.CTRL_ID for " + gapFile;
                return false;
            }

            if (_api.SetInputValue(blockName + ".A_STEP_PER", "*true").ResultCode != ResultCode.Success)
            {
                errorMessage = "Could not set SYS_INFO.A_STEP_PER for " + gapFile;
                return false;
            }

            // create the CPU
            blockName = "HARDWARE.CPU_MC5200";
            if (_api.CreateBlock("CPU_MC5200", blockName, moduleName, 1, 1036, 216).ResultCode != ResultCode.Success)
            {
                errorMessage = "Could not create CPU_MC5200 for " + gapFile;
                return false;
            }

            // create the MICRONET12 and connect the CPU to its first slot
            blockName = "HARDWARE.MICRONET12";
            if (_api.CreateBlock("MICRONET12", blockName, moduleName, 1, 708, 216).ResultCode != ResultCode.Success)
            {
                errorMessage = "Could not create MICRONET12 for " + gapFile;
                return false;
            }

            // SLOT_1 is set to the CPU's _REF, which places the CPU in the first slot of the
            // MICRONET12.
            if (_api.SetInputValue(blockName + ".SLOT_1", "HARDWARE.CPU_MC5200._REF").ResultCode != ResultCode.Success)
            {
                errorMessage = "Could not set MICRONET12.SLOT_1 for " + gapFile;
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Gets a valid GAP3 or GAP4 executable path.
        /// </summary>
        /// <param name="gapType">GAP type requested</param>
        /// <param name="errorMessage">Error message returned</param>
        /// <param name="gapTypeUsed">reference to the GAP type being used, helpful if a different type is returned than the gap type specified</param>
        /// <returns>GAP executable path</returns>
        private static string GapPath(GapType gapType, out string errorMessage, out GapType gapTypeUsed)
        {
            // Any non-empty errorMessage, except the GAP3-to-GAP4 fallback notice, makes
            // CreateGap stop.
            errorMessage = string.Empty;
            gapTypeUsed = gapType;
            string sProgramPath;

            // standard install path
            if (Environment.Is64BitOperatingSystem)
                sProgramPath = Environment.ExpandEnvironmentVariables("%ProgramFiles(x86)%");
            else
                sProgramPath = Environment.ExpandEnvironmentVariables("%ProgramFiles%");

            string gapPath = sProgramPath + @"\Obtanix";
            // Install detection needs both the folder and the exe, unlike GetGetProgramPath.
            InstalledGaps installedGaps = (InstalledGaps)GetInstalledGaps();

            if (gapType == GapType.Gap3)
            {
                if (installedGaps == InstalledGaps.Gap3Only || installedGaps == InstalledGaps.Both)
                {
                    gapPath += @"\GAP3\GAP.exe";
                }
                else if (installedGaps == InstalledGaps.Gap4Only)
                {
                    gapPath += @"\GAP4\GAP4.exe";
                    // gapTypeUsed tells the caller that GAP4 was chosen, so the file extension can
                    // be changed to match.
                    gapTypeUsed = GapType.Gap4;
                    errorMessage = @"GAP3 was specified but is not installed. Using GAP4.";
                }
                else
                {
                    errorMessage = @"Neither GAP3 nor GAP4 are installed.";
                }
            }
            else if (gapType == GapType.Gap4)
            {
                if (installedGaps == InstalledGaps.Gap4Only || installedGaps == InstalledGaps.Both)
                {
                    gapPath += @"\GAP4\GAP4.exe";
                }
                else
                {
                    errorMessage = @"GAP4 not installed.";
                }
            }
            else if (gapType == GapType.GapBest)
            {
                // GapBest prefers GAP4 and falls back to GAP3.
                if (installedGaps == InstalledGaps.Gap4Only || installedGaps == InstalledGaps.Both)
                {
                    gapPath += @"\GAP4\GAP4.exe";
                    gapTypeUsed = GapType.Gap4;
                }
                else if (installedGaps == InstalledGaps.Gap3Only)
                {
                    gapPath += @"\GAP3\GAP.exe";
                    gapTypeUsed = GapType.Gap3;
                }
            }

            return gapPath;
        }

        /// <summary>
        /// Make a new GAP project from a template version.
        /// </summary>
        /// <param name="templateVersion">The name of the template project, eg. "MicroNet 1.02.Template"</param>
        /// <param name="errorMessage">Error message returned</param>
        /// <param name="gapType">GAP type requested</param>
        /// <param name="gapTypeUsed">Reference to the gap type included in the method so that tools consuming this
        /// method can act on that gap type</param> 
        /// <returns>Bool true if successful</returns>
        private static bool CreateGap(string templateVersion, out string errorMessage, GapType gapType, out GapType gapTypeUsed)
        {
            // This replaces any earlier _gapProcess. The class tracks only the most recently
            // started GAP.
            _gapProcess = new Process();
            gapTypeUsed = gapType;

            try
            {
                _gapProcess.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
                string path = GapPath(gapType, out errorMessage, out gapTypeUsed);
                // A non-empty message from GapPath ends the attempt before any process is started,
                // unless GapPath fell back to a different GAP type.
                if (!string.IsNullOrEmpty(errorMessage) && gapTypeUsed == gapType)
                    return false;

                _gapProcess.StartInfo.FileName = path;
                // The template name is quoted so names with spaces such as "MicroNet
                // 1.02.Template" reach GAP as one argument.
                _gapProcess.StartInfo.Arguments = "\"" + templateVersion + "\"";

                if (Environment.OSVersion.Version.Major >= 6)
                    _gapProcess.StartInfo.UseShellExecute = true;

                // start GAP
                if (!_gapProcess.Start())
                {
                    errorMessage = "Couldn't start GAP.";
                    return false;
                }

                // we need to wait until the project is completely open
                int gapOpenWaitSeconds = 60;
                // The wait here is 60 s, shorter than the 300 s that OpenGap allows for opening a
                // project.
                // Over net.tcp (Mono, no window messages) there is no input-idle state; the Ping
                // wait in CreateApiClient below waits for GAP instead.
                if (!API.NetTcp && !_gapProcess.WaitForInputIdle(gapOpenWaitSeconds * 1000))
                    throw new Exception("Gave up waiting for GAP to open. Try again after GAP finishes opening");

                // create the API
                _uri = API.Uri(_gapProcess.Id);
                _api = CreateApiClient(_uri);
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message + " (" + _gapProcess.StartInfo.FileName + " " + _gapProcess.StartInfo.Arguments + ")";
                Trace.WriteLine(_errorMessage);
                errorMessage = " Error starting GAP. " + _errorMessage;
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }
        #endregion
    }
}
