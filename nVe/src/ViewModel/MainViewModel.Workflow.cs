/*
 * Exposes the main window's project and node workflow as CommunityToolkit RelayCommands, each
 * created on the first read of its property and cached in a backing field. Project commands (new,
 * open, close, save, archive, summary, log zip, IP map, spreadsheet validation) are enabled or
 * disabled by CanExecute lambdas that combine project open, loaded or loading state with the
 * Licensed flag. Node commands act on the node from GetCurrentNode and pass its NodeID to
 * NodeDataService or to VWF.NativeMethodAccessors. Most data-service calls take an
 * Action<NveException> callback that treats a null exception as success and hands a non-null one
 * to an NveException handler. NewCommand runs CloseProjectCommand and then reads the shared
 * CloseProjectAborted flag to decide whether to go on.
 */
using System;
using nVe.DataServices;
using nVe.Utils;
using nVe.ViewModel.Dialogs;

using CommunityToolkit.Mvvm.Input;


namespace nVe.ViewModel
{
    public partial class MainViewModel
    {
        /// <summary>
        /// Closes any open project first, then shows the project overview dialog. When the dialog
        /// returns true it reloads the project tree, records the project path in the MRU lists and
        /// refreshes the welcome background. It is disabled while a project is loaded or loading,
        /// or when the application is unlicensed.
        /// </summary>
        public RelayCommand NewCommand
        {
            get
            {
                // The ?? assignment builds the command once, so every later read returns the same
                // instance with the same CanExecute delegate.
                return _newCommand ?? (_newCommand = new RelayCommand(
                    () =>
                    {
                        // The close step runs only when a project is open and the close command's
                        // own CanExecute allows it. If CanExecute is false, no close is attempted
                        // and the overview dialog is still shown.
                        if (IsProjectOpen() && CloseProjectCommand.CanExecute(null))
                        {                                                                                                   //if the sim is running, then the commands will be disabled!
                            // The flag is reset before Execute so that a value left over from an
                            // earlier close cannot cancel this one. The close command sets it to
                            // true when clearing the project workspaces fails, and the return
                            // below then leaves the current project in place.
                            CloseProjectAborted = false;
                            CloseProjectCommand.Execute(null);
                            if (CloseProjectAborted)
                            {
                                return;
                            }
                        }
                        // The dialog view model is the shared instance from ViewModelLocator. Init
                        // is called before each show so that state from a previous use is cleared.
                        DlgProjectOverviewViewModel prjOverviewWindow = ViewModelLocator.DlgPrjOverview;
                        prjOverviewWindow.Init();
                        // ShowDialog returns a nullable bool. Only an explicit true counts as
                        // accepted. Null or false leaves the tree, the MRU lists and the
                        // background unchanged.
                        bool? dialogResult = this.DialogService.ShowDialog<Views.Dialogs.DlgProjectOverviewView>(this, prjOverviewWindow);
						if (dialogResult.HasValue && dialogResult.Value)
						{
							ReloadProjectTree();
							// The MRU lists are updated only when GetProjectInfo returns a project
							// and its FilePath is not empty.
							ProjectItem prjInfo = GetProjectInfo();
							if ((prjInfo != null) && (prjInfo.FilePath.Length > 0))
							{
								UpdateMRULists(prjInfo.FilePath);
							}

							this.UpdateWelcomeBackground();
						}
                    },
                    () => (!IsProjectLoadedOrLoading() && this.Licensed)));
            }
        }

        /// <summary>
        /// Lets the user pick a file and dispatches on its extension. A project file is opened, a
        /// file with the GAP DLL extension becomes a new project, and a .zip is extracted. Every
        /// accepted name is logged, including a name that matches none of these extensions.
        /// </summary>
        public RelayCommand OpenCommand
        {
            get
            {
                return _openCommand ?? (_openCommand = new RelayCommand(
                    () =>
                    {
                        // CheckFileExists is false, so the dialog can return a typed name for a
                        // file that does not exist. The branches below then receive that name
                        // unchanged.
                        MvvmDialogs.FrameworkDialogs.OpenFile.OpenFileDialogSettings openFileDlg = new MvvmDialogs.FrameworkDialogs.OpenFile.OpenFileDialogSettings()
                        {
                            Title = "Open " + NveAppAttributes.ProjectAlias,
                            InitialDirectory = LastProjectFolder,
                            Filter = "nVe Project|*." + VWF.NetsimDataConst.NVEPRJEXT + ";*.zip;*.dll",
							CheckFileExists = false,
						};
                        bool? result = this.DialogService.ShowOpenFileDialog(this, openFileDlg);
                        if (result.HasValue && result.Value)
                        {
                            string str = openFileDlg.FileName;
							// The extensions are tested in order (project, then DLL, then zip),
							// without regard to case. The first match wins, and a name matching
							// none of them triggers no action beyond the log line.
							if (str.EndsWith(VWF.NetsimDataConst.NVEPRJEXT, System.StringComparison.InvariantCultureIgnoreCase))
							{
								OpenNveProjectFile(str);
							}
							else if (str.EndsWith(VWF.NetsimDataConst.GAPDLLEXT, System.StringComparison.InvariantCultureIgnoreCase))
							{
								CreateNveProjectFile(str);
							}
							else if (str.EndsWith(".zip", System.StringComparison.InvariantCultureIgnoreCase))
							{
								ExtractArchive(str);
							}

							NveVMBase.ILog("Opening file: " + str);
                        }
                    },
                    () => !IsProjectLoadedOrLoading()));
            }
        }

        /// <summary>
        /// Closes the current project in stages. It first asks to stop AT if it is running, then
        /// clears project-specific workspaces, then either shuts down a loaded or loading project
        /// or closes an idle one. It is enabled only while a project is open and start-node threads
        /// are not running.
        /// </summary>
        public RelayCommand CloseProjectCommand
        {
            get
            {
                return _closeProjectCommand ?? (_closeProjectCommand = new RelayCommand(
                    () =>
                    {
                        this.Telemetry.GenericEvent("Starting project close");
                        // Comparing to true treats a null ATViewModel.SR the same as one that is
                        // not running, so no prompt appears in either case.
                        if (ATViewModel.SR?.Running == true)
                        {
                            this.Telemetry.GenericEvent("AT is running. Try to stop it");
                            bool yesno = ShowYesNoDialog("Close Project", "AT is running. Continue and stop AT?", Dialogs.DIALOG_ICON.Warn);
                            this.Telemetry.GenericEvent("AT is running. Showed close project dialog");
                            // Answering No returns at once and the project stays open.
                            // CloseProjectAborted is not written on this path.
                            if (yesno)
                            {
                                this.Telemetry.GenericEvent("AT is running. Chose to stop AT");
                                // The test helper is stopped first, then SR.HandleStopModel is
                                // called, and only after both does the close go on to the
                                // workspaces.
                                ViewModelLocator.AT.StopTestHelper(true);
                                ATViewModel.SR.HandleStopModel();
                            }
                            else
                            {
                                return;
                            }

                            this.Telemetry.GenericEvent("AT stopped");
                        }
                        // ClearAllProjectSpecificWorkspaces returning false aborts the close.
                        // NewCommand reads the resulting flag after calling Execute.
                        CloseProjectAborted = !DockManagerViewModel.ClearAllProjectSpecificWorkspaces();
                        if (CloseProjectAborted)
                        {
                            return;
                        }
                        // A loaded or loading project is paused if PauseCommand allows it, then
                        // CloseProjectAfterShutdown is called before ShutdownProject. The idle
                        // branch instead calls CloseCurrentProject first and
                        // CloseProjectAfterShutdown second. Keep each branch's order when editing.
                        if (IsProjectLoadedOrLoading())
                        {
                            this.Telemetry.GenericEvent("Project is running. Try to stop it");
                            if (PauseCommand.CanExecute(null))
                                PauseCommand.Execute(null);
                            CloseProjectAfterShutdown();
                            ShutdownProject();
                        }
                        else
                        {
                            CloseCurrentProject();
                            CloseProjectAfterShutdown();
                        }
                    },
                    () => (IsProjectOpen() && !IsStartNodesThreadsRunning())));
            }
        }

        /// <summary>
        /// Builds a runtime archive of the open project. ConfigDataService first fills an
        /// ArchiveOptions with the files it finds, and returns false to stop the command. The
        /// archive dialog is then initialised and filled from those options. The archive path
        /// defaults to the project folder plus the project name and .zip.
        /// </summary>
        public RelayCommand CreateRuntimeArchiveCommand
        {
            get
            {
                return _createRuntimeArchiveCommand ?? (_createRuntimeArchiveCommand = new RelayCommand(
                    () =>
                    {
                        ProjectItem prjInfo = GetProjectInfo();
                        string projectLocation = GetProjectPath();
                        ArchiveOptions rtOpt = new ArchiveOptions();
                        // Any NveException reported through the callback goes to
                        // HandleCfgDataException. Separately, a false return value ends the
                        // command before the dialog is touched.
                        if (!ConfigDataService.GetRuntimeArchiveCommandQuestions(projectLocation,
                                                                                 rtOpt,
                                                                                 new Action<NveException>((error) =>
                                                                                 {
                                                                                     if (error != null)
                                                                                         NveException.HandleCfgDataException(error);
                                                                                 })))
                        {
                            return;
                        }
                        DlgCreateRTArchiveViewModel createArchiveWindow = ViewModelLocator.DlgCreateRTArchive;
                        createArchiveWindow.Init();
                        // Init sets IsProjectArchivable. When it is false the command ends without
                        // copying the options or showing the dialog.
                        if (!createArchiveWindow.IsProjectArchivable)
                        {
                            return;
                        }
                        createArchiveWindow.FoundSnapshotFiles = rtOpt.SnapshotFiles;
                        createArchiveWindow.FoundLegacyFiles = rtOpt.LegacyFiles;
                        createArchiveWindow.FoundExtraModels = rtOpt.ExtraModels;
                        createArchiveWindow.FoundToolkit = rtOpt.ToolkitFiles;
                        createArchiveWindow.FoundControlAssistant = rtOpt.ControlAssistantFiles;
                        // The dialog's GapFiles collection is rebuilt only when its contents
                        // differ from the scanned list. An unchanged list therefore raises no
                        // Clear or Add notifications, and the dialog's GapFilesChanged is not
                        // called.
                        if (GapFilesChanged(rtOpt.GapFiles, createArchiveWindow.GapFiles))
                        {
                            createArchiveWindow.GapFiles.Clear();
                            foreach (var str in rtOpt.GapFiles)
                            {
                                createArchiveWindow.GapFiles.Add(str);
                            }
                            createArchiveWindow.GapFilesChanged();
                        }
                        createArchiveWindow.ProjectLocation = projectLocation;
                        // Example: a project location of C:\Sims with a project named Plant gives
                        // C:\Sims\Plant.zip. A trailing backslash on the location would be kept,
                        // giving a doubled separator.
                        createArchiveWindow.ArchiveFile = projectLocation + @"\" + prjInfo.Name + @".zip";
                        this.DialogService.ShowDialog<Views.Dialogs.DlgCreateRTArchiveView>(this, createArchiveWindow);
                    },
                    () => (IsProjectOpen() && this.Licensed)));
            }
        }

        /// <summary>
        /// Order-sensitive comparison of two string lists. It returns true on any difference in
        /// count or in the string at the same position. For example, {"a","b"} against {"b","a"} is
        /// true at index 0, two empty lists are false, and equal lists in the same order are false.
        /// </summary>
        private static bool GapFilesChanged(System.Collections.ObjectModel.Collection<string> gapFiles1, System.Collections.ObjectModel.ObservableCollection<string> gapFiles2)
        {
            if (gapFiles1.Count != gapFiles2.Count)
            {
                return true;
            }
            var i = 0;
            foreach (var str in gapFiles1)
            {
                // The post-increment walks gapFiles2 in step with the foreach over gapFiles1. The
                // equal-count check above keeps the index within range. Strings are compared with
                // ordinal, case-sensitive ==.
                if (str != gapFiles2[i++])
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Writes IP_Map.txt in the project folder through the native accessor and reports the
        /// result in a dialog. The error text from the out parameter is shown only on failure.
        /// </summary>
        public RelayCommand CreateIpMapFileCommand
        {
            get
            {
                return _createIpMapFileCommand ?? (_createIpMapFileCommand = new RelayCommand(
                    () =>
                    {
                        // IpMapFileWPath is set before the native call, so the property holds the
                        // path even when creation fails.
                        IpMapFileWPath = Utility.NetSimUtils.CombinePathClean(GetProjectPath(), "IP_Map.txt");
                        string error;
                        var res = VWF.NativeMethodAccessors.CreateIpMapFile(IpMapFileWPath, out error);
                        if (res)
                        {
                            ShowOkDialog("Create IP Map", "Created: " + IpMapFileWPath, Dialogs.DIALOG_ICON.Info);
                        }
                        else
                        {
                            ShowOkDialog("Create IP Map", "Failed: " + error, Dialogs.DIALOG_ICON.Error);
                        }
                    },
                    () => (IsProjectOpen() && Licensed)));
            }
        }


        /// <summary>
        /// Asks for a save location and zips the log files there through ConfigDataService. It
        /// reports an error through the NveException handler, or reports success with the chosen
        /// file name.
        /// </summary>
        public RelayCommand ZipLogsCommand
        {
            get
            {
                return _zipLogsCommand ?? (_zipLogsCommand = new RelayCommand(
                    () =>
                    {
                        string projectLocation = GetProjectPath();
                        // Without a project path, the save dialog starts in
                        // NveAppAttributes.ProjectPath instead.
                        if (projectLocation.Length == 0)
                        {
                            projectLocation = NveAppAttributes.ProjectPath;
                        }
                        // OverwritePrompt asks before replacing an existing zip. The suggested
                        // name is AllLogs.zip.
                        MvvmDialogs.FrameworkDialogs.SaveFile.SaveFileDialogSettings saveFileDlg = new MvvmDialogs.FrameworkDialogs.SaveFile.SaveFileDialogSettings()
                        {
                            DefaultExt = "zip",
                            Title = "Select the Log file",
							CheckFileExists = false,
							CheckPathExists = true,
                            Filter = "Zip File (*.zip)|*.zip",
                            InitialDirectory = projectLocation,
                            FileName = "AllLogs.zip",
                            OverwritePrompt = true
                        };
                        bool? result = this.DialogService.ShowSaveFileDialog(this, saveFileDlg);
                        if (result.HasValue && result.Value)
                        {
                            // The callback captures saveFileDlg, so the success message shows the
                            // same FileName that was passed to CreateLogZip.
                            ConfigDataService.CreateLogZip(saveFileDlg.FileName, new Action<NveException>((error) =>
                            {
                                if (error != null)
                                    NveException.HandleErrorException<NveException>(error, "Error Creating Zip File");
                                else
                                    ShowOKMessage("Create Log Files Zip Command", saveFileDlg.FileName + " created");
                            }));
                        }
                    },
                    () => (IsProjectOpen() && this.Licensed)));
            }
        }

        /// <summary>
        /// Opens the project folder by handing its quoted path to Process.Start. It shows a message
        /// and stops when GetProjectPath returns an empty string.
        /// </summary>
        public RelayCommand ProjectFolderCommand
        {
            get
            {
                return _projectFolderCommand ?? (_projectFolderCommand = new RelayCommand(
                    () =>
                    {
                        var prjInfo = GetProjectInfo();
                        System.IO.FileInfo fileInfo = string.IsNullOrEmpty(prjInfo?.FilePath) ? null : new System.IO.FileInfo(prjInfo.FilePath);
                        string projectLocation = GetProjectPath();
                        if (projectLocation.Length == 0)
                        {
                            ShowOKMessage("Browse Project Folder Failure", "Couldn't find the project path");
                            return;
                        }
                        System.IO.DirectoryInfo projectLocationInfo = new System.IO.DirectoryInfo(projectLocation);
                        // The DirectoryInfo formats to its path, and the surrounding quotes keep a
                        // path that contains spaces together as one argument.
                        System.Diagnostics.Process.Start(string.Format("\"{0}\"", projectLocationInfo));
                    },
                    () => IsProjectOpen()));
            }
        }

        /// <summary>
        /// Fills the project summary dialog with one block of lines per node: a numbered header,
        /// then the DLL, exe, spreadsheet or definition files that apply to the node type. Each
        /// file is followed by its last write time or a line saying it does not exist.
        /// </summary>
        public RelayCommand ProjectSummaryCommand
        {
            get
            {
                return _projectSummaryCommand ?? (_projectSummaryCommand = new RelayCommand(
                    () =>
                    {
                        var prjInfo = GetProjectInfo();
                        DlgProjectSummaryViewModel projSummaryWindow = ViewModelLocator.DlgProjectSummary;
                        projSummaryWindow.Init();
                        projSummaryWindow.PrjSummary.Add("Project = " + prjInfo.Name);
                        ProjectViewModel prj = ViewModelLocator.MainTree.Project;
                        var nNumNodes = 0;
                        // Only children that are NodeItemViewModel are summarised and counted. Any
                        // other child of the project is skipped without using up a number.
                        foreach (var node in prj.Children)
                        {
                            var nodeViewModel = node as NodeItemViewModel;
                            if (nodeViewModel != null)
                            {
                                // The spreadsheet, definition and exe paths below are resolved
                                // against the parent of XCfg. For example, XCfg C:\P\N1\node.xcfg
                                // has the parent C:\P\N1, so io.xls becomes C:\P\N1\io.xls. DLL
                                // paths are resolved against GetConfigPath instead.
                                System.IO.DirectoryInfo cfgInfo = new System.IO.DirectoryInfo(nodeViewModel.Node.XCfg);
                                var type = nodeViewModel.Node.NodeType;

                                switch (type)
                                {
                                    case VWF.VWF_Common.EvwNodeType.vwfGap:
                                        // Node numbers are 1-based. nNumNodes holds the count
                                        // already processed, so the first node prints as Node 1.
                                        projSummaryWindow.PrjSummary.Add(string.Format("Node {0} is a GAP node named {1}",nNumNodes+1,nodeViewModel.Node.NodeName));
                                        string dllFile = Utility.NetSimUtils.CombinePathClean(nodeViewModel.Node.GetConfigPath(),nodeViewModel.Node.GetNodeDll());
                                        projSummaryWindow.PrjSummary.Add("\tDll is " + dllFile);
                                        if (System.IO.File.Exists(dllFile))
                                        {
                                            // Last write times are formatted by string.Format with
                                            // the current culture, so the date text depends on the
                                            // machine's locale.
                                            projSummaryWindow.PrjSummary.Add(string.Format("\tDll date is {0}", System.IO.File.GetLastWriteTime(dllFile)));
                                        }
                                        else
                                        {
                                            projSummaryWindow.PrjSummary.Add("\tDll does not exist");
                                        }
                                        // The spreadsheet lines appear only when the node names an
                                        // IO spreadsheet. An empty or null name adds no
                                        // spreadsheet line at all.
                                        if (!string.IsNullOrEmpty(nodeViewModel.Node.GetNodeIOXls()))
                                        {
                                            string ioFile = Utility.NetSimUtils.CombinePathClean(cfgInfo.Parent.FullName, nodeViewModel.Node.GetNodeIOXls());
                                            if (System.IO.File.Exists(ioFile))
                                            {
                                                System.IO.FileInfo ioInfo = new System.IO.FileInfo(ioFile);
                                                projSummaryWindow.PrjSummary.Add("\tSpreadsheet is " + ioInfo.FullName);
                                                projSummaryWindow.PrjSummary.Add("\tSpreadsheet date is" +
                                                            string.Format(" {0}", System.IO.File.GetLastWriteTime(ioFile)));
                                            }
                                            else
                                            {
                                                projSummaryWindow.PrjSummary.Add("\tSpreadsheet is " + ioFile);
                                                projSummaryWindow.PrjSummary.Add("\tSpreadsheet does not exist");
                                            }
                                        }
                                        break;

                                    // A User Control node reports the same DLL and spreadsheet
                                    // details as a GAP node.
                                    case VWF.VWF_Common.EvwNodeType.vwfUc:
                                        projSummaryWindow.PrjSummary.Add(string.Format("Node {0} is a User Control node named ", nNumNodes + 1) + nodeViewModel.Node.NodeName);
                                        string ucDllFile = Utility.NetSimUtils.CombinePathClean(nodeViewModel.Node.GetConfigPath(), nodeViewModel.Node.GetNodeDll());
                                        projSummaryWindow.PrjSummary.Add("\tDll is " + ucDllFile);
                                        if (System.IO.File.Exists(ucDllFile))
                                        {
                                            projSummaryWindow.PrjSummary.Add("\tDll date is " +string.Format("{0}", System.IO.File.GetLastWriteTime(ucDllFile)));
                                        }
                                        else
                                        {
                                            projSummaryWindow.PrjSummary.Add("\tDll does not exist");
                                        }
                                        if (!string.IsNullOrEmpty(nodeViewModel.Node.GetNodeIOXls()))
                                        {
                                            string ioFile = Utility.NetSimUtils.CombinePathClean(cfgInfo.Parent.FullName, nodeViewModel.Node.GetNodeIOXls());
                                            if (System.IO.File.Exists(ioFile))
                                            {
                                                System.IO.FileInfo ioInfo = new System.IO.FileInfo(ioFile);
                                                projSummaryWindow.PrjSummary.Add("\tSpreadsheet is " + ioInfo.FullName);
                                                projSummaryWindow.PrjSummary.Add("\tSpreadsheet date is " +
                                                            string.Format("{0}", System.IO.File.GetLastWriteTime(ioFile)));
                                            }
                                            else
                                            {
                                                projSummaryWindow.PrjSummary.Add("\tSpreadsheet is " + ioFile);
                                                projSummaryWindow.PrjSummary.Add("\tSpreadsheet does not exist");
                                            }
                                        }
                                        break;

                                    // An EGD node has no DLL line. Its definition file is reported
                                    // only inside the spreadsheet block, so a node with no
                                    // spreadsheet name shows no definition file either.
                                    case VWF.VWF_Common.EvwNodeType.vwfEgd:
                                        projSummaryWindow.PrjSummary.Add(string.Format("Node {0} ", nNumNodes + 1) + @"is an EGD node named " + nodeViewModel.Node.NodeName);
                                        if (!string.IsNullOrEmpty(nodeViewModel.Node.GetNodeIOXls()))
                                        {
                                            string ioFile = Utility.NetSimUtils.CombinePathClean(cfgInfo.Parent.FullName, nodeViewModel.Node.GetNodeIOXls());
                                            if (System.IO.File.Exists(ioFile))
                                            {
                                                System.IO.FileInfo ioInfo = new System.IO.FileInfo(ioFile);
                                                projSummaryWindow.PrjSummary.Add("\tSpreadsheet is " + ioInfo.FullName);
                                                projSummaryWindow.PrjSummary.Add("\tSpreadsheet date is " +
                                                            string.Format("{0}", System.IO.File.GetLastWriteTime(ioFile)));
                                            }
                                            else
                                            {
                                                projSummaryWindow.PrjSummary.Add("\tSpreadsheet is " + ioFile);
                                                projSummaryWindow.PrjSummary.Add("\tSpreadsheet does not exist");
                                            }
                                            string defFile = Utility.NetSimUtils.CombinePathClean(cfgInfo.Parent.FullName, nodeViewModel.Node.GetNodeEgdDefinition());
                                            projSummaryWindow.PrjSummary.Add("\tDefinition file is " + defFile);
                                            if (System.IO.File.Exists(defFile))
                                            {
                                                projSummaryWindow.PrjSummary.Add("\tDefinition file date is " +
                                                            string.Format("{0}", System.IO.File.GetLastWriteTime(defFile)));
                                            }
                                            else
                                            {
                                                projSummaryWindow.PrjSummary.Add("\tDefinition file does not exist");
                                            }
                                        }
                                        break;

                                    // The model exe path is joined to the XCfg parent folder, and
                                    // only the exe and its date are listed.
                                    case VWF.VWF_Common.EvwNodeType.vwfWoodHAL:
                                        string halFile = Utility.NetSimUtils.CombinePathClean(cfgInfo.Parent.FullName, nodeViewModel.Node.GetNodeModelExe());
                                        projSummaryWindow.PrjSummary.Add(string.Format("Node {0} is a Obtanix Model node named", nNumNodes + 1) + " " + nodeViewModel.Node.NodeName);
                                        projSummaryWindow.PrjSummary.Add("\tExe is " + halFile);
                                        if (System.IO.File.Exists(halFile))
                                        {
                                            projSummaryWindow.PrjSummary.Add(string.Format("\tExe date is {0}", System.IO.File.GetLastWriteTime(halFile)));
                                        }
                                        else
                                        {
                                            projSummaryWindow.PrjSummary.Add("\tExe does not exist");
                                        }
                                        break;

                                    // An EGD Model node lists its definition file unconditionally,
                                    // unlike the EGD node above.
                                    case VWF.VWF_Common.EvwNodeType.vwfEgdModel:
                                        string egdFile = Utility.NetSimUtils.CombinePathClean(cfgInfo.Parent.FullName, nodeViewModel.Node.GetNodeEgdDefinition());
                                        projSummaryWindow.PrjSummary.Add(string.Format("Node {0} is an EGD Model node named ", nNumNodes+1) + nodeViewModel.Node.NodeName);
                                        projSummaryWindow.PrjSummary.Add("\tDefinition file is " + egdFile);
                                        if (System.IO.File.Exists(egdFile))
                                        {
                                            projSummaryWindow.PrjSummary.Add("\tDefinition file date is " + string.Format("{0}", System.IO.File.GetLastWriteTime(egdFile)));
                                        }
                                        else
                                        {
                                            projSummaryWindow.PrjSummary.Add("\tDefinition file does not exist");
                                        }
                                        break;

                                    // An External Model node gets only its header line.
                                    case VWF.VWF_Common.EvwNodeType.vwfExecutable:
                                        projSummaryWindow.PrjSummary.Add(string.Format("Node {0} is an External Model node named ", nNumNodes+1) + nodeViewModel.Node.NodeName);
                                        break;
                                }
                                // The counter advances for every NodeItemViewModel, including node
                                // types with no case in the switch. Such nodes add no lines but
                                // still use up a number.
                                nNumNodes++;
                            }
                        }
                        this.DialogService.ShowDialog<Views.Dialogs.DlgProjectSummaryView>(this, projSummaryWindow);
                    },
                    () => (IsProjectOpen() && this.Licensed)));
            }
        }
		

		/// <summary>
		/// Validates the project spreadsheets and writes details to dynamicIoLog.txt in the project
		/// folder. With no project path it shows an error message and does not start.
		/// </summary>
		public RelayCommand ValidateSpreadsheetsCommand
		{
			get
			{
				return _validateSpreadsheetsCommand ?? (_validateSpreadsheetsCommand = new RelayCommand(
					() =>
					{
						string projectLocation = GetProjectPath();
						if (projectLocation.Length == 0)
						{
							ShowOKMessage("Spreadsheet Validation Error", "Couldn't find the project path to validate the spreadsheets");
							return;
						}
						var vssLog = System.IO.Path.Combine(projectLocation, "dynamicIoLog.txt");
						ValidateSpreadsheetsAsync(vssLog);
					},
					() => (IsProjectOpen() && this.Licensed)));
			}
		}

		/// <summary>
		/// Shows the status window, runs ConfigDataService.ValidateSpreadsheets on a thread-pool
		/// task, then closes the window and reports in a continuation. The continuation is
		/// scheduled on the synchronization context captured at this call, so the method must be
		/// called from the UI thread for the dialogs to run there.
		/// </summary>
		void ValidateSpreadsheetsAsync(string logfile)
		{
			CustomStatusViewModel statusVM = this.CustomStatusViewModel;
			statusVM.StatusMessage = "Validating Spreadsheets";
			statusVM.WindowTitle = "Please Wait ...";
			RaiseCustomStatusShowEvent();

			// These locals are captured by both lambdas. The task writes them through the out
			// arguments and the error callback, and the continuation reads them only after the
			// task has finished.
			string errorMessage = string.Empty;
			bool isWarning = false;
			bool showLogFileMessage = false;
			// The error callback only stores the message. An empty errorMessage after the task is
			// taken to mean success.
			System.Threading.Tasks.Task.Factory.StartNew(()=> ConfigDataService.ValidateSpreadsheets(logfile,out showLogFileMessage, out isWarning, new Action<NveException>((error) =>
			{
				if (error != null)
					errorMessage = error.Message;
			})))
			.ContinueWith((t) =>
			{
				// ContinueWith without options runs whether the task completes or faults, so the
				// status window is closed in either case.
				RaiseCustomStatusCloseEvent(true);
				if (!string.IsNullOrEmpty(errorMessage))
				{
					var icon = Dialogs.DIALOG_ICON.Error;
					var title = "Spreadsheet Validation";
					// isWarning changes the icon only on the prompt that offers to open the log.
					if (isWarning)
						icon = Dialogs.DIALOG_ICON.Warn;
					// When the validation asks for the log to be mentioned, the user is offered to
					// open it, and the method returns so that the plain OK dialog below is not
					// also shown.
					if (showLogFileMessage)
					{
						if (ShowYesNoDialog(title, errorMessage + ". Refer to " + logfile + " for details. Would you like to open it?", icon))
						{
							// The log path is passed straight to Process.Start, which opens it
							// with the application registered for its file type.
							System.Diagnostics.Process.Start(logfile);
						}
						return;
					}
					ShowOkDialog(title, errorMessage, Dialogs.DIALOG_ICON.Error);
				}
				else
				{
					// On success the user is always offered to open the log.
					if (ShowYesNoDialog("Spreadsheet Validation Success", "Spreadsheets validated. Refer to " + logfile + " for details. Would you like to open it?", Dialogs.DIALOG_ICON.Info))
					{
						System.Diagnostics.Process.Start(logfile);
					}
				}


			}, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
		}


		/// <summary>
		/// Adds a node to the current project through AddNodeItemToCurrentPrj. It is enabled only
		/// when a project is open and the application is licensed.
		/// </summary>
		public RelayCommand AddNodeCommand
        {
            get
            {
                return _addNodeCommand ?? (_addNodeCommand = new RelayCommand(
                    () =>
                    {
						AddNodeItemToCurrentPrj();
                    },
                    () => (IsProjectOpen() && this.Licensed)));
            }
        }

        /// <summary>
        /// Removes the selected node after a Yes/No confirmation. On success it reopens the project
        /// file so the tree reflects the removal. It is disabled while the project is loaded or
        /// loading.
        /// </summary>
        public RelayCommand RemoveNodeCommand
        {
            get
            {
                return _removeNodeCommand ?? (_removeNodeCommand = new RelayCommand(
                    () =>
                    {
                        NodeItem node = GetCurrentNode();
                        if (node == null)
                        {
                            NveVMBase.ILog("No Node is Selected, cannot remove empty refernce");
                            return;
                        }
                        // Answering No leaves the configuration untouched.
                        if (!ShowYesNoDialog("Remove Project Node", "Are you sure you want to remove " + node.NodeName + "?", Dialogs.DIALOG_ICON.Warn))
                        {
                            return;
                        }
                        ConfigDataService.RemoveProjectNode(node,
                                                            new Action<NveException>((error) =>
                                                            {
                                                                if (error != null)
                                                                    NveException.HandleCfgDataException(error);
                                                                else
                                                                {
                                                                    // Reloading depends on GetProjectInfo returning a
                                                                    // project. When it returns null the node is removed
                                                                    // but the project is not reopened.
                                                                    ProjectItem prjInfo = GetProjectInfo();
                                                                    if (prjInfo != null)
                                                                    {
                                                                        OpenNveProjectFile(prjInfo.FilePath);
                                                                    }
                                                                }
                                                            }));
                    },
                    () => (IsProjectOpen() && !IsProjectLoadedOrLoading() && this.Licensed)));
            }
        }

        /// <summary>
        /// Loads a tunable .tc file into the selected node after an OK/Cancel warning. The file
        /// dialog starts in the node's config path and accepts only existing files. It needs a
        /// loaded project and a licence.
        /// </summary>
        public RelayCommand LoadTuneCommand
        {
            get
            {
                return _loadTuneCommand ?? (_loadTuneCommand = new RelayCommand(
                    () =>
                    {
                        var node = GetCurrentNode();
                        if (node == null)
                        {
                            NveVMBase.WLog("No node is selected. Cannot Load TC file.");
                            return;
                        }
                        // Cancel ends the command before the file dialog opens.
                        bool yesno = ShowOkCancelDialog("Load TC file Warning", "Loading tunables without locking IO may result in unexpected behavior", Dialogs.DIALOG_ICON.Warn);
                        if (!yesno)
                        {
                            return;
                        }
                        MvvmDialogs.FrameworkDialogs.OpenFile.OpenFileDialogSettings openFileDlg = new MvvmDialogs.FrameworkDialogs.OpenFile.OpenFileDialogSettings()
                        {
                            Title = "Select .tc file",
                            InitialDirectory = node.GetConfigPath(),
                            Filter = "Tunable Files|*.tc",
                            CheckFileExists = true
                        };
                        bool? result = this.DialogService.ShowOpenFileDialog(this, openFileDlg);
                        if (result.HasValue && result.Value)
                        {
                            // The node is identified to NodeDataService by NodeID. Errors go to
                            // HandleNodeDataException.
                            NodeDataService.LoadTc(node.NodeID, openFileDlg.FileName, new Action<NveException>((error) =>
                            {
                                if (error != null)
                                    NveException.HandleNodeDataException<NveException>(error);
                            }));
                        }
                    },
                    () => (IsProjectLoaded && this.Licensed)));
            }
        }

        /// <summary>
        /// Deletes the selected node's continuous datalog files. No error callback is passed to
        /// DeleteDlogs.
        /// </summary>
        public RelayCommand DeleteDlogsCommand
        {
            get
            {
                return _DeleteDlogsCommand ?? (_DeleteDlogsCommand = new RelayCommand(
                    () =>
                    {
                        var node = GetCurrentNode();
                        if (node == null)
                        {
                            NveVMBase.WLog("No node is selected. Cannot delete continuous datalog files.");
                            return;
                        }
                        NodeDataService.DeleteDlogs(node.NodeID);
                    },
                    () => (IsProjectLoaded && this.Licensed)));
            }
        }

        /// <summary>
        /// Clears every IO switch override on the selected node, with "ALL" passed as the scope
        /// argument.
        /// </summary>
        public RelayCommand ClearSwitchOverridesCommand
        {
            get
            {
                return _clearSwitchOverridesCommand ?? (_clearSwitchOverridesCommand = new RelayCommand(
                    () =>
                    {
                        var node = GetCurrentNode();
                        if (node == null)
                        {
                            NveVMBase.WLog("No node is selected. Cannot Clear Switch Overrides.");
                            return;
                        }
                        NodeDataService.ClearAllIoSwitches(node.NodeID, "ALL");
                    },
                    () => (IsProjectLoaded && this.Licensed)));
            }
        }

        /// <summary>
        /// Clears the selected node's Modbus overrides by calling the native accessor directly.
        /// Unlike the commands around it, it needs only a loaded project, with no licence check.
        /// </summary>
        public RelayCommand ClearModbusOverridesCommand
        {
            get
            {
                return _clearModbusOverridesCommand ?? (_clearModbusOverridesCommand = new RelayCommand(
                    () =>
                    {
                        var node = GetCurrentNode();
                        if (node == null)
                        {
                            NveVMBase.WLog("No node is selected. Cannot Clear Modbus Overrides.");
                            return;
                        }
                        VWF.NativeMethodAccessors.ClearAllModbusOverrides(node.NodeID);
                    },
                    () => (IsProjectLoaded)));
            }
        }


        /// <summary>
        /// Unloads the selected node's DLL. The status window is shown with the DLL name before
        /// NodeDataService.UnloadDll is called. It is enabled only when the current node's DLL is
        /// loaded and MultipleNodes() is true.
        /// </summary>
        public RelayCommand UnloadDllCommand
        {
            get
            {
                return _unloadDllCommand ?? (_unloadDllCommand = new RelayCommand(
                    () =>
                    {
                        var node = GetCurrentNode();
                        if (node == null)
                        {
                            NveVMBase.WLog("No node is selected. Cannot unload the dll.");
                            return;
                        }
                        CustomStatusViewModel statusVM = this.CustomStatusViewModel;
                        statusVM.StatusMessage = node.GetNodeDll() + " is unloading";
                        statusVM.WindowTitle = "Please Wait ...";
                        RaiseCustomStatusShowEvent();
                        NodeDataService.UnloadDll(node.NodeID, new Action<NveException>((error) =>
                        {
                            if (error != null)
                                NveException.HandleNodeDataException<NveException>(error);
                        }));
                    },
                    () => (IsCurrentNodeDllLoaded() && MultipleNodes())));
            }
        }

        /// <summary>
        /// Reloads the selected node's DLL, with the same status window pattern as
        /// UnloadDllCommand. It is enabled only when the current node's DLL is unloaded, so it
        /// pairs with UnloadDllCommand.
        /// </summary>
        public RelayCommand ReloadDllCommand
        {
            get
            {
                return _reloadDllCommand ?? (_reloadDllCommand = new RelayCommand(
                    () =>
                    {
                        var node = GetCurrentNode();
                        if (node == null)
                        {
                            NveVMBase.WLog("No node is selected. Cannot reload the dll.");
                            return;
                        }
                        CustomStatusViewModel statusVM = this.CustomStatusViewModel;
                        statusVM.StatusMessage = node.GetNodeDll() + " is reloading";
                        statusVM.WindowTitle = "Please Wait ...";
                        RaiseCustomStatusShowEvent();
                        NodeDataService.ReloadDll(node.NodeID, new Action<NveException>((error) =>
                        {
                            if (error != null)
                                NveException.HandleNodeDataException<NveException>(error);
                        }));
                    },
                    () => (IsCurrentNodeDllUnloaded())));
            }
        }

        /// <summary>
        /// Saves the selected node's EE file through NodeDataService. It needs the current node's
        /// DLL to be loaded.
        /// </summary>
        public RelayCommand SaveEECommand
        {
            get
            {
                return _saveEECommand ?? (_saveEECommand = new RelayCommand(
                    () =>
                    {
                        var node = GetCurrentNode();
                        if (node == null)
                        {
                            NveVMBase.WLog("No node is selected. Cannot Save EE file.");
                            return;
                        }
                        NodeDataService.SaveEE(node.NodeID, new Action<NveException>((error) =>
                        {
                            if (error != null)
                                NveException.HandleNodeDataException<NveException>(error);
                        }));
                    },
                    () => (IsCurrentNodeDllLoaded())));
            }
        }

        /// <summary>
        /// Deletes the selected node's EE file. It has the same loaded-DLL requirement and error
        /// handling as SaveEECommand.
        /// </summary>
        public RelayCommand DeleteEECommand
        {
            get
            {
                return _deleteEECommand ?? (_deleteEECommand = new RelayCommand(
                    () =>
                    {
                        var node = GetCurrentNode();
                        if (node == null)
                        {
                            NveVMBase.WLog("No node is selected. Cannot Delete EE file.");
                            return;
                        }
                        NodeDataService.DeleteEE(node.NodeID, new Action<NveException>((error) =>
                        {
                            if (error != null)
                                NveException.HandleNodeDataException<NveException>(error);
                        }));
                    },
                    () => (IsCurrentNodeDllLoaded())));
            }
        }

        /// <summary>
        /// Saves the project through SaveNveProjectFile. It is enabled only when a project is open
        /// and the application is licensed.
        /// </summary>
        public RelayCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new RelayCommand(
                    () =>
                    {
                        this.SaveNveProjectFile();
                    },
                    () => (IsProjectOpen() && this.Licensed)));
            }
        }
    }
}
