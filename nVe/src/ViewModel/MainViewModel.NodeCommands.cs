/*
 * Supplies the commands behind the main view model's node and project actions. Per-node commands
 * open definition files, folders and the property, spreadsheet, IP-settings and data-logging
 * dialogs, while project-wide commands load, start, stop and unload the simulation. Each command
 * is built on the first read of its property and cached in a backing field, so every binding gets
 * the same instance. Dialog view models are shared instances from ViewModelLocator and are
 * re-initialised before each use. Loading runs a fixed sequence of checks, each of which can clear
 * ProjectOKtoLoad, and the nodes are started through NodeDataService only if the flag is still
 * set.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using VWF;
using VWF.VWF_Common;
using nVe.DataServices;
using nVe.Utility;
using nVe.Utils;
using nVe.ViewModel.Dialogs;
using nVe.Views.Dialogs;
using static nVe.ViewModel.NveConst;

namespace nVe.ViewModel
{
    public partial class MainViewModel : WorkspaceViewModel
    {
        #region EditDefinitionFileCommand

        /// <summary>
        /// Opens the node's EGD definition file with the program registered for its file type, and
        /// reports a missing file or a failed launch in an error dialog.
        /// </summary>
        public RelayCommand<nVe.DataServices.NodeItem> EditDefinitionFileCommand
        {
            get { return _editDefinitionFileCommand ?? (_editDefinitionFileCommand = new RelayCommand<nVe.DataServices.NodeItem>((p) =>
            {
                // The path is the node's config folder joined with its definition file name, so
                // both must be set for the existence check to find anything.
                string definitionFilePath = NetSimUtils.CombinePathClean(p.GetConfigPath(), p.GetNodeEgdDefinition());
                Debug.WriteLine("EditDefinitionFileCommand Invoked " + definitionFilePath);
                if (File.Exists(definitionFilePath))
                {
                    try
                    {
                        // Process.Start with a document path relies on the shell association, so a
                        // missing associated application surfaces as an exception caught below.
                        Process.Start(definitionFilePath);
                    }
                    catch
                    {
                        ShowOkDialog("Error editing file", definitionFilePath + " could not be opened. Is Microsoft Excel installed?", DIALOG_ICON.Error);
                    }
                }
                else
                {
                    ShowOkDialog("Error editing file", definitionFilePath + " does not exists", DIALOG_ICON.Error);
                }
            })); }
        }
        #endregion

        #region ModelFolderCommand

        /// <summary>
        /// Opens the node's config folder in the shell, or shows an error dialog when the node or
        /// its path is missing or the launch fails.
        /// </summary>
        public RelayCommand<nVe.DataServices.NodeItem> ModelFolderCommand
        {
            get
            {
                return _modelFolderCommand ?? (_modelFolderCommand = new RelayCommand<nVe.DataServices.NodeItem>((p) =>
                    {
                        Debug.WriteLine("ModelFolderCommand Invoked");

                        // The null-conditional lets a null parameter fall into the same "not set"
                        // dialog as an empty path instead of throwing.
                        var modelPath = p?.GetConfigPath();

                        if (string.IsNullOrEmpty(modelPath))
                        {
                            ShowOkDialog("Error opening folder", "The model folder is not set.", DIALOG_ICON.Error);
                            return;
                        }

                        try
                        {
                            var di = new DirectoryInfo(modelPath);
                            // The path is wrapped in double quotes so that a folder name
                            // containing spaces reaches the shell as one argument.
                            var diExr = $"\"{di}\"";
                            Process.Start(diExr);
                        }
                        catch (Exception ex)
                        {
                            ShowOkDialog("Error opening folder", modelPath + " could not be opened. " + ex.Message, DIALOG_ICON.Error);
                        }
                    }));
            }
        }
        #endregion

        #region ShowNodeCommand
        /// <summary>
        /// Shows the GAP node property dialog on the shared view model that ShowNodeCommand has
        /// already initialised, and applies the edits only when the dialog returns true.
        /// </summary>
        private void ShowGapProperties(nVe.DataServices.NodeItem p)
        {
            // The name is captured before the dialog opens, because vm.Node is the same object as
            // p and the dialog may rename it in place; without this snapshot a rename could not be
            // detected.
            string originalName = p.NodeName;
            var vm = ViewModelLocator.DlgNodeProperties;
            bool? diagRes = DialogService.ShowDialog<DlgGapNodePropertiesView>(this, vm);
            if (diagRes == true)
            {
                // if gapvars disabled was checked 
                if (p.GetNodeDisableGapVars())
                {
                    DockManagerViewModel.ClearGapVarDependantWorkspaces();
                }

                UpdateNode(vm.Node);
                if (vm.Node.NodeName != originalName)
                {
                    // A renamed node changes the tree, so the whole project file is reopened; with
                    // no project info the rename is saved but the tree is not rebuilt.
                    var prj = GetProjectInfo();
                    if (prj != null)
                    {
                        OpenNveProjectFile(prj.FilePath); // reload the tree
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the GAP dialog minus the GAP-variable handling: confirm, UpdateNode, then
        /// reload the tree if the name changed.
        /// </summary>
        private void ShowUserControlProperties(nVe.DataServices.NodeItem p)
        {
            string originalName = p.NodeName;
            var vm = ViewModelLocator.DlgNodeProperties;
            
            bool? diagRes = DialogService.ShowDialog<DlgUserControlPropertiesView>(this, vm);
            if (diagRes == true)
            {

                UpdateNode(vm.Node);
                if (vm.Node.NodeName != originalName)
                {
                    var prj = GetProjectInfo();
                    if (prj != null)
                    {
                        OpenNveProjectFile(prj.FilePath); // reload the tree
                    }
                }
            }
        }
        /// <summary>
        /// Shows the EGD control node property dialog and applies it the same way, reloading the
        /// project tree after a rename.
        /// </summary>
        private void ShowEgdControlProperties(nVe.DataServices.NodeItem p)
        {
            string originalName = p.NodeName;
            var vm = ViewModelLocator.DlgNodeProperties;

            bool? diagRes = DialogService.ShowDialog<DlgEgdControlNodePropertiesView>(this, vm);
            if (diagRes == true)
            {

                UpdateNode(vm.Node);
                if (vm.Node.NodeName != originalName)
                {
                    var prj = GetProjectInfo();
                    if (prj != null)
                    {
                        OpenNveProjectFile(prj.FilePath); // reload the tree
                    }
                }
            }
        }
        /// <summary>
        /// Shows the model node property dialog for this node type; confirmed edits go through
        /// UpdateNode, and a rename reloads the tree.
        /// </summary>
        private void ShowObtanixModelProperties(nVe.DataServices.NodeItem p)
        {
            string originalName = p.NodeName;
            var vm = ViewModelLocator.DlgNodeProperties;
            bool? diagRes = DialogService.ShowDialog<DlgObtanixNodePropertiesView>(this, vm);
            if (diagRes == true)
            {

                UpdateNode(vm.Node);
                if (vm.Node.NodeName != originalName)
                {
                    var prj = GetProjectInfo();
                    if (prj != null)
                    {
                        OpenNveProjectFile(prj.FilePath); // reload the tree
                    }
                }
            }
        }
        /// <summary>
        /// Shows the EGD model node property dialog; while a project is loaded or loading, the
        /// definition must pass CanIoDefinitionLoad under the edited name before anything is saved.
        /// </summary>
        private void ShowEgdModelProperties(nVe.DataServices.NodeItem p)
        {
            string originalName = p.NodeName;
            var vm = ViewModelLocator.DlgNodeProperties;
            bool? diagRes = DialogService.ShowDialog<DlgEgdModelNodePropertiesView>(this, vm);

            if (diagRes == true)
            {
                if (IsProjectLoaded || IsProjectLoadedOrLoading())
                {
                    // The check uses the edited node name from the dialog, so a name that the
                    // running project cannot load blocks the save entirely and UpdateNode is never
                    // called.
                    if (!CanIoDefinitionLoad(NetSimUtils.CombinePathClean(p.GetConfigPath(), p.GetNodeEgdDefinition()), vm.Node.NodeName))
                    {
                        ShowOkDialog("Save EGD Model Node Properties", "Cannot save these settings while running due to an error", DIALOG_ICON.Error);
                        return;
                    }
                }

                UpdateNode(vm.Node);
                if (vm.Node.NodeName != originalName)
                {
                    var prj = GetProjectInfo();
                    if (prj != null)
                    {
                        OpenNveProjectFile(prj.FilePath); // reload the tree
                    }
                }

                // The EGD definition is re-read by node ID after the update, so the data service
                // picks up the saved settings and any new definition file.
                NodeDataService.ReadEgdDefinition(p.NodeID);
            }
        }
        /// <summary>
        /// Shows the external node property dialog and applies it with the same confirm, update and
        /// rename-reload steps.
        /// </summary>
        private void ShowExternalModelProperties(nVe.DataServices.NodeItem p)
        {
            string originalName = p.NodeName;
            var vm = ViewModelLocator.DlgNodeProperties;
            bool? diagRes = DialogService.ShowDialog<DlgExternalNodePropertiesView>(this, vm);
            if (diagRes == true)
            {
                UpdateNode(vm.Node);
                if (vm.Node.NodeName != originalName)
                {
                    var prj = GetProjectInfo();
                    if (prj != null)
                    {
                        OpenNveProjectFile(prj.FilePath); // reload the tree
                    }
                }
            }
        }
        /// <summary>
        /// Prepares the shared node-properties view model and dispatches on the node type to the
        /// matching dialog helper.
        /// </summary>
        public RelayCommand<nVe.DataServices.NodeItem> ShowNodeCommand
        {
            get
            {
                return _showNodeCommand ?? (_showNodeCommand = new RelayCommand<nVe.DataServices.NodeItem>((p) =>
                    {
                        Debug.WriteLine("ShowNodeCommand Invoked");
                        var vm = ViewModelLocator.DlgNodeProperties;
                        // Init, LoadNodeSettings and the Node assignment must all happen here,
                        // because every helper reads vm.Node and the node's settings without
                        // loading them itself.
                        vm.Init();
                        p.LoadNodeSettings();
                        vm.Node = p;
                        // A node type without a case below gets no dialog; the view model is still
                        // re-initialised and its settings loaded.
                        switch (p.NodeType)
                        {
                            case EvwNodeType.EvwNTObtanixGap:
                            {
                                ShowGapProperties(p);
                                break;
                            }
                            case EvwNodeType.EvwNTUserControlNode:
                            {
                                ShowUserControlProperties(p);
                                break;
                            }
                            case EvwNodeType.EvwNTEgdControlNode:
                            {
                                ShowEgdControlProperties(p);
                                break;
                            }
                            case EvwNodeType.EvwNTObtanixModel:
                            {
                                ShowObtanixModelProperties(p);
                                break;
                            }
                            case EvwNodeType.EvwNTEgdModel:
                            {
                                ShowEgdModelProperties(p);
                                break;
                            }
                            case EvwNodeType.EvwNTExternalNode:
                            {
                                ShowExternalModelProperties(p);
                                break;
                            }
                        }
                    }));
            }
        }
        #endregion

        #region SpreadsheetCommand

        /// <summary>
        /// Opens the spreadsheet dialog for a node and, when it returns true, writes the node
        /// settings back through UpdateNodeSettings; it is always executable.
        /// </summary>
        public RelayCommand<nVe.DataServices.NodeItem> SpreadsheetCommand
        {
            get { return _spreadsheetCommand ?? (_spreadsheetCommand = new RelayCommand<nVe.DataServices.NodeItem>((p) =>
            {
                var vm = ViewModelLocator.DlgSpreadsheet;
                vm.Init();
                p.LoadNodeSettings();
                vm.Node = p;
                var diagRes = DialogService.ShowDialog<DlgSpreadsheetView>(this, vm);
                if (diagRes == true)
                {
                    vm.Node.UpdateNodeSettings();
                }
            },
            (p) =>
            {
                return true;
            })); }
        }
        #endregion

        #region IPSettingsCommand

        /// <summary>
        /// Opens the IP settings dialog for a node unless IPs are already given in the node
        /// properties, in which case an information dialog is shown instead.
        /// </summary>
        public RelayCommand<nVe.DataServices.NodeItem> IPSettingsCommand
        {
            get 
            { return _ipSettingsCommand ?? (_ipSettingsCommand = new RelayCommand<nVe.DataServices.NodeItem>((p) =>
            {
                var vm = ViewModelLocator.DlgIPSettings;
                vm.Init();              // creates new instances
                p.LoadNodeSettings();   // load up the node settings

                
                // Settings must be loaded first, because GetNodeIPs reads them; any non-empty
                // value makes the node-properties IPs take precedence over this dialog.
                if (!string.IsNullOrEmpty(p.GetNodeIPs()))
                {
                    ShowOkDialog("IP Setting Dialog", "Cannot set the IPs in this dialog when the IPs are specified in the node properties", DIALOG_ICON.Info);
                    return;
                }


                vm.NodeData = p; // pass the node
                // The dialog result is not checked here.
                DialogService.ShowDialog<DlgIPSettingsView>(this, vm);

            },
            (p) =>
            {
                return true;
            })); }
        }
        #endregion

        /// <summary>
        /// Applies one scale factor to both transform properties and forwards it to the dock
        /// manager so the docked views match the main view.
        /// </summary>
        public void SetScale(double scaling)
        {
            TransformScale = scaling;
            TransformScaleContext = scaling;
            DockManagerViewModel.SetViewScaling(scaling);
        }

        #region GoToGAPSelectionCommand

        /// <summary>
        /// Lets the user pick a GAP file for a node, stores it on the node, and offers to open it
        /// when it is not already open.
        /// </summary>
        public RelayCommand<nVe.DataServices.NodeItem> GoToGAPSelectionCommand
        {
            get { return _goToGAPSelectionCommand ?? (_goToGAPSelectionCommand = new RelayCommand<nVe.DataServices.NodeItem>((p) =>
            {
                // The dialog starts in the app project path unless a better folder is found below.
                string projPath = NveAppAttributes.ProjectPath;
                // A non-empty NodeGAP takes priority: if that file exists the dialog starts in its
                // folder, and if it does not, the XCfg branch is skipped and the project path
                // stays.
                if (p.NodeGAP.Length > 0)
                {
                    if (File.Exists(p.NodeGAP))
                    {
                        DirectoryInfo di = new DirectoryInfo(p.NodeGAP);
                        if (di.Parent.Exists)
                        {
                            projPath = di.Parent.FullName;
                        }
                    }
                }
                else if (p.XCfg != null && File.Exists(p.XCfg))
                {
                    DirectoryInfo di = new DirectoryInfo(p.XCfg);
                    if (di.Parent.Exists)
                    {
                        // For a file path, Parent is its folder and Parent.Parent the folder
                        // above; for example Proj\Cfg\n.xml gives Proj as the start folder.
                        projPath = di.Parent.Parent.FullName;
                    }
                }
                OpenFileDialogSettings ofn = new OpenFileDialogSettings
                {
                    Title = "Select GAP",
                    InitialDirectory = projPath,
                    Filter = "GAP Files|*.GAP3;*.GAP4|All Files (*.*)|*.*",
                    CheckFileExists = true
                };

                var result = DialogService.ShowOpenFileDialog(this, ofn);

                if (result == true)
                {
                    // The chosen file is stored on the node before the open check, so it is kept
                    // even if the check reports an error.
                    p.NodeGAP = ofn.FileName;
                    string _message;
                    bool open = NativeMethodAccessors.IsGapOpen(ofn.FileName, out _message);
                    // A message from IsGapOpen is shown, but the flow goes on and the open prompt
                    // can still follow when open is false.
                    if (!string.IsNullOrEmpty(_message))
                    {
                        ShowOkDialog("Go To Gap Failure", _message, DIALOG_ICON.Error);
                    }

                    if (open == false)
                    {
                        var openGap = ShowYesNoDialog("Open GAP?", "Open the GAP now?");
                        if (openGap == true)
                        {
                            CallGapSelection(ofn.FileName);
                        }
                    }
                }
            },
            (p) =>
            {
                return true;
            })); }
        }

        /// <summary>
        /// Opens a GAP file on a worker thread while the custom status window is shown, then
        /// reports any error and closes the window.
        /// </summary>
        private async void CallGapSelection(string gapFile)
        {
            CustomStatusViewModel vm = CustomStatusViewModel;
            vm.StatusMessage = gapFile + " is opening";
            vm.WindowTitle = "Please Wait ...";
            RaiseCustomStatusShowEvent();
            // The variable is assigned inside the lambda, which the compiler cannot count as
            // definite assignment, so it needs an initial value before it can be read after the
            // await.
            string gapError = "await failed";

            // ConfigureAwait(true) resumes on the captured context, so the dialog and the
            // status-close event below run on the UI thread.
            await Task.Run(() => NativeMethodAccessors.OpenGap(gapFile, out gapError)).ConfigureAwait(true);
            if (!String.IsNullOrEmpty(gapError))
            {
                ShowOkDialog("Opening Gap", gapError, DIALOG_ICON.Error);
            }
            RaiseCustomStatusCloseEvent(true);

        }

        #endregion

        #region dataLogConfigCommand

        /// <summary>
        /// Opens the data-logging dialog for a node; it can execute only while a project is open.
        /// </summary>
        public RelayCommand<nVe.DataServices.NodeItem> DataLogConfigCommand
        {
            get { return _dataLogConfigCommand ?? (_dataLogConfigCommand = new RelayCommand<nVe.DataServices.NodeItem>((p) =>
            {
                var vm = ViewModelLocator.DlgDataLogging;
                vm.Init();

                // we want to load the node's settings to find the config path
                p.LoadNodeSettings();

                // With GAP variables disabled the dialog is not shown; a message is shown instead
                // and InitDlg never runs.
                if (p.GetNodeDisableGapVars())
                {
                    // not available if nodegapvar settings disabled
                    ShowOKMessage("Breakpoint View Disabled", "GAP variable data for this node has been disabled. Go to this GAP node's properties to change this setting.", EnLogLevel.INFO, 10);
                    return;
                }
                else
                {
                    vm.InitDlg(p);
                }
                DialogService.ShowDialog<DlgDataLoggingView>(this, vm);
            },
            (p) =>
            {
                // only allow if project is opened
                return IsProjectOpen();
            })); }
        }
        #endregion

        #region DataLogFolderCommand

        /// <summary>
        /// Opens the folder of the node's log data in the shell, falling back to the node's config
        /// folder.
        /// </summary>
        public RelayCommand<nVe.DataServices.NodeItem> DataLogFolderCommand
        {

            get
            {
                return _dataLogFolderCommand ?? (_dataLogFolderCommand = new RelayCommand<nVe.DataServices.NodeItem>((p) => 
                    {
                        string folder = p.GetConfigPath();
                        // LogDataPath is treated as a file path and its directory is used only if
                        // that directory exists; for example a path ending in logs\run.csv opens
                        // logs, and a non-existent logs folder leaves the config folder.
                        if (!String.IsNullOrEmpty(p.LogDataPath))
                        {
                            FileInfo fi = new FileInfo(p.LogDataPath);
                            string dir = fi.DirectoryName;
                            if (Directory.Exists(dir))
                            {
                                folder = dir;
                            }
                        }
                        var di = new DirectoryInfo(folder);
                        // Quoted for the same reason as the model folder: paths with spaces must
                        // reach the shell as one argument.
                        var diExr = $"\"{di}\"";
                        Process.Start(diExr);
                    }));
            }
        }
        #endregion

        #region Project Overview Command

        /// <summary>
        /// Shows the project overview dialog for the loaded project, then refreshes the node
        /// descriptions and the welcome background when it returns true.
        /// </summary>
        public RelayCommand ProjectOverviewCommand
        {
            get { return _projectOverviewCommand ?? (_projectOverviewCommand = new RelayCommand(() =>
            {
                var vm = ViewModelLocator.DlgPrjOverview;
                vm.Init();
                ProjectItem prj = GetProjectInfo();
                // With no project info the dialog is not shown; the problem goes only to the log.
                if (prj == null)
                {
                    // error
                    NLog("Project Overview Is not available. Verify a valid project is loaded");
                    return;
                }
                // load settings for project
                vm.InitProjectViewSettings(prj);
                bool? diagRes = DialogService.ShowDialog<DlgProjectOverviewView>(this, vm);
                if (diagRes == true)
                {
                    ViewModelLocator.MainTree.UpdateAllNodeDescriptions();

                    UpdateWelcomeBackground();
                }
            }, () => { return true; })); }
        }

        #endregion
        #region StartCommsAllNodes

        /// <summary>
        /// Starts communications on every node; errors come back through the callback and are
        /// passed to the shared handler. It can execute only while a project is loaded.
        /// </summary>
        public RelayCommand StartCommsAllNodesCommand
        {
            get
            {
                return _startCommsAllNodesCommand ?? (_startCommsAllNodesCommand = new RelayCommand(() =>
                    {
                        NodeDataService.StartCommsAllNodes(delegate(NveException error)
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, true);
                            }
                        });
                    }, () => { return IsProjectLoaded; }));
            }
        }
        #endregion

        #region StopCommsAllNodes

        /// <summary>
        /// Stops communications on every node, with the same error callback and the same
        /// IsProjectLoaded guard as the start command.
        /// </summary>
        public RelayCommand StopCommsAllNodesCommand
        {
            get
            {
                return _stopCommsAllNodesCommand ?? (_stopCommsAllNodesCommand = new RelayCommand(() =>
                    {
                        NodeDataService.StopCommsAllNodes(delegate(NveException error)
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, true);
                            }
                        });
                    }, () => { return IsProjectLoaded; }));
            }
        }
        #endregion

        #region DeleteAllDlogs

        /// <summary>
        /// Asks the node data service to delete all dlogs, routing any error to the shared handler;
        /// it can execute only while a project is loaded.
        /// </summary>
        public RelayCommand DeleteAllDlogsCommand
        {
            get
            {
                return _deleteAllDlogsCommand ?? (_deleteAllDlogsCommand = new RelayCommand(() =>
                    {
                        NodeDataService.DeleteAllDlogsCommand(delegate(NveException error)
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, true);
                            }
                        });

                    }, () => { return IsProjectLoaded; }));
            }
        }
        #endregion
        #region ClearSwitchesAllNodes

        /// <summary>
        /// Clears the IO switches through the node data service with the arguments given here; it
        /// can execute only while a project is loaded.
        /// </summary>
        public RelayCommand ClearSwitchesAllNodesCommand
        {
            get
            {
                return _clearSwitchesAllNodesCommand ?? (_clearSwitchesAllNodesCommand = new RelayCommand(() =>
                    {
                        NodeDataService.ClearAllIoSwitches(0u, "ALL");
                    }, () => { return IsProjectLoaded; }));
            }
        }
        #endregion

        #region LoadAllNodes
        /// <summary>
        /// Runs the full load sequence in LoadAllNodes; CanProjectLoad decides whether the command
        /// is enabled.
        /// </summary>
        public RelayCommand LoadAllNodesCommand
        {
            get { return _loadAllNodesCommand ?? (_loadAllNodesCommand = new RelayCommand(() =>
            {
                LoadAllNodes();
                
            }, () => { return CanProjectLoad(); })); }
        }

        /// <summary>
        /// Walks the top-level tree items, reports each node to telemetry, and builds the IO
        /// spreadsheet for each EGD control node.
        /// </summary>
        private void BuildEgdControlSpreadsheets()
        {
            foreach (NveTreeItemViewModel item in ViewModelLocator.MainTree.Project.Children)
            {
                if (item is NodeItemViewModel node)
                {
                    Telemetry.LoadNode(node?.Node);
                    if (node.NodeType == EvwNodeType.EvwNTEgdControlNode)
                    {
                        string message;

                        NativeMethodAccessors.BuildEgdControlSpreadsheet(node.Node.NodeID, node.Node.GetConfigPath(), node.Node.GetNodeEgdDefinition(),
                            NetsimDataConst.IOAUTOGENERATED, out message);
                        // The first build that returns a message clears ProjectOKtoLoad and ends
                        // the loop, so later nodes are neither built nor reported to telemetry.
                        if (!string.IsNullOrEmpty(message))
                        {
                            ShowOkDialog("Verify Fail",
                                "Couldn't create the IO spreadsheet for node " + node.Node.NodeName + ". Error is " + message,
                                DIALOG_ICON.Error);
                            ProjectOKtoLoad = false;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the pre-load checks only if the flag is still set; once inside, all three checks
        /// run even after one fails, so the user can see up to three dialogs.
        /// </summary>
        private void VerifyProjectOKtoLoad()
        {
            if (ProjectOKtoLoad)
            {
                // When the project qualifies for auto-built spreadsheets, the xlsx load check is
                // skipped, because those spreadsheets are created later by HandleSingleNode.
                if (!CanAutoBuildSS())
                {
                    if (!CanAllXlsxLoad())
                    {
                        ShowOkDialog("Verify Fail",
                            "Couldn't load all the spreadsheets",
                            DIALOG_ICON.Error);
                        ProjectOKtoLoad = false;
                    }
                }
                if (!NativeMethodAccessors.KillConflictingPrograms())
                {
                    ShowOkDialog("Verify Fail",
                        "At least one conflicting program was running and the user didn't want to close it",
                        DIALOG_ICON.Error);
                    ProjectOKtoLoad = false;
                }
                // Unsaved communications configuration tabs block the load, because LoadAllNodes
                // closes those views once the checks pass.
                if (DockManagerViewModel.IsPortSetCfgViewDirty())
                {
                    ShowOkDialog("Verify Fail",
                        "There is at least one communications configuration tab which has unsaved changes. Please close the tab(s) and run again.",
                        DIALOG_ICON.Error);
                    ProjectOKtoLoad = false;
                }
            }
        }

        /// <summary>
        /// Blocks the load when a component of an earlier run is still active, but only if no
        /// earlier check has already failed.
        /// </summary>
        private void CheckSimulationHung()
        {
            if (ProjectOKtoLoad)
            {
                if (NativeMethodAccessors.SimulationHung())
                {
                    ShowOkDialog("Simulation Hung",
                        "Component from previous NetSim project is still running. Possibly the model's .exe is still running.",
                        DIALOG_ICON.Error);
                    ProjectOKtoLoad = false;
                }
            }
        }
        /// <summary>
        /// Reports nodes from the previous run that are still counted as connected, then starts a
        /// fresh empty collection for this run.
        /// </summary>
        private void CheckForConnectedNodes()
        {
            // On the first load the collection is still null, so nothing is reported.
            if (_connectedNodes != null && ConfigDataService.GetNumberOfConnectedNodes(_connectedNodes) != 0)
            {
                // Telemetry and the log use the size of the collection, not the value returned by
                // GetNumberOfConnectedNodes.
                Telemetry.ShutdownNodeError(_connectedNodes.Count);
                VLog($"{_connectedNodes.Count} nodes did not properly shutdown last run");
            }

            _connectedNodes = new Collection<uint>();
        }

        /// <summary>
        /// True only when the project has exactly one top-level item and that node is a GAP or user
        /// control node; with zero or two or more items it is false.
        /// </summary>
        private static bool CanAutoBuildSS()
        {
            ProjectViewModel p = ViewModelLocator.MainTree.Project;
            return (p.Children.Count == 1 && (((p.Children[0] as NodeItemViewModel).NodeType == EvwNodeType.EvwNTObtanixGap) ||
                                             ((p.Children[0] as NodeItemViewModel).NodeType == EvwNodeType.EvwNTUserControlNode)));
        }

        /// <summary>
        /// Only handles single gap nodes or usercontrol nodes via auto-ss creation
        /// </summary>
        /// <returns>true is we load the node. false if can't</returns>
        private static bool HandleSingleNode()
        {
            // Whether anything is created is decided by NeedAutoCreateSpreadsheet; when nothing is
            // needed the method still returns true.
            if (NativeMethodAccessors.NeedAutoCreateSpreadsheet(NetsimDataConst.IOAUTOGENERATED, NetsimDataConst.XREFAUTOGENERATED, NetsimDataConst.AUTOPROJECTFOLDER))
            {
                if (NativeMethodAccessors.AutoCreateSpreadsheet(NetsimDataConst.IOAUTOGENERATED, NetsimDataConst.XREFAUTOGENERATED, NetsimDataConst.AUTOPROJECTFOLDER))
                {
                    NLog("Auto-created the spreadsheet successfully.");
                }
                else
                {
                    // error
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sends the project name, the number of top-level items, whether a welcome image is set
        /// and the license level to telemetry.
        /// </summary>
        private void ReportLoadProjectToTelemetry()
        {
            var project = ViewModelLocator.MainTree.Project;

            this.Telemetry.LoadProject(project.ProjectName, project.Children.Count, !string.IsNullOrEmpty(project.ProjectInfo.WelcomeImage), this.NveLicenseLevel.ToString());
        }

        /// <summary>
        /// Turns AT comms auto start on or off from the project setting, which defaults to "no".
        /// </summary>
        private void SetATAutoStart()
        {
            // The comparison is exact and case-sensitive: only "yes" enables auto start, so "Yes"
            // or "true" leave it off.
            bool bAutoStartAt = ConfigDataService.GetProjectSetting(ConstVals.VWFS_PRJ_START_AT_COMMS, "no", "Project Overview Setting Start AT Comms. Default no") == "yes";
            if (!NativeMethodAccessors.AutoStartATComms(bAutoStartAt))
            {
                ShowOkDialog("Error Starting Project",
                    "Couldn't set AT Comms auto start",
                    DIALOG_ICON.Error);
            }
        }

        /// <summary>
        /// Shows a status window, runs the checks that gate ProjectOKtoLoad, and either starts all
        /// nodes or marks the load as failed.
        /// </summary>
        private void LoadAllNodes()
        {
            AbortedStart = false;
            CustomStatusViewModel vm = CustomStatusViewModel;
            vm.StatusMessage = GetProjectInfo()?.Name + " is validating";
            vm.WindowTitle = "Please Wait ...";
            RaiseCustomStatusShowEvent();

            // Sets the starting value of the flag; each step below can only clear it, never set it
            // back.
            SetProjectOKtoLoad(); // cursory check

            BuildEgdControlSpreadsheets();

            // attempt to validate the sss
            if (GetProjectInfo().ValidateSpreadsheets && !(CanAutoBuildSS()))
            {
                this.CustomStatusViewModel.StatusMessage = GetProjectInfo()?.Name + " is validating spreadsheets";
                ValidateSSOnRun();
            }

            VerifyProjectOKtoLoad();

            CheckSimulationHung();

            if (ProjectOKtoLoad)
            {
                // Old communications configuration views are closed before loading, which is why
                // VerifyProjectOKtoLoad refused to go on while any of them was dirty.
                DockManagerViewModel.CloseAllPortSetCfgViews(); // clear out all the old views    
                this.CustomStatusViewModel.StatusMessage = GetProjectInfo()?.Name + " is loading";

                CheckForConnectedNodes();

                IsProjectLoadRequested = true;
                // Each load starts at real-time-high speed, and the toolbar is re-initialised to
                // match.
                RunSpeedEnumValue = CESpeed.ceRealTimeHi;
                ViewModelLocator.ToolBarRunCommands.InitRunSpeed();  // set it for real time high
                ViewModelLocator.AllNufMsg.ClearNufWiews();

                ReportLoadProjectToTelemetry();

                // Auto-build failure undoes the load request, closes the status window and reports
                // loading failed, so no node is started.
                if (!HandleSingleNode())
                {
                    // error
                    ShowOkDialog("Auto-build Spreadsheets",
                        "Auto build of spreadsheets failed. Refer to nVe log for details.",
                        DIALOG_ICON.Error);
                    AbortedStart = true;
                    IsProjectRunning = false;
                    IsProjectLoadRequested = false;
                    RaiseCustomStatusCloseEvent(true);
                    NodeDataService.SetNveStatus(NveStatus.nveftLoadingFailed);

                    return;
                }

                // AT comms auto start is set after the spreadsheets exist and before the nodes
                // start.
                SetATAutoStart();

                // Failures here and in KillProjectObtanixModels are reported, but the load
                // continues.
                if (!NativeMethodAccessors.MakeInstanceEqualNodeNum())
                {
                    // error - let it go
                    ShowOkDialog("Error Starting Project",
                        "Couldn't assign the proper instance number to each GAP node",
                        DIALOG_ICON.Error);
                }

                if (!NativeMethodAccessors.KillProjectObtanixModels())
                {
                    // error - let it go
                    ShowOkDialog("Error Starting Project",
                        "Couldn't shutdown instances of the models already running",
                        DIALOG_ICON.Error);
                }

                // Starting is asynchronous; on an error the callback marks the project loaded,
                // drops the load request and hands the error to the shared handler. On success
                // this method leaves the status window open.
                NodeDataService.StartAllNodes(delegate(NveException error)
                {
                    if (error != null)
                    {
                        IsProjectLoaded = true;
                        IsProjectLoadRequested = false;
                        NveException.HandleNodeDataException(error, true);
                    }
                });
            }
            else
            {
                // On a failed check the status window closes here; the dialog that explains the
                // failure was shown by the check itself.
                RaiseCustomStatusCloseEvent(true);
                IsProjectRunning = false;
                AbortedStart = true;

                NodeDataService.SetNveStatus(NveStatus.nveftLoadingFailed);
            }
        }
        #endregion
        #region SaveNotesCommand

        /// <summary>
        /// Saves the project notes; it can execute only while a project is open.
        /// </summary>
        public RelayCommand SaveNotesCommand
        {
            get { return _saveNotesCommand ?? (_saveNotesCommand = new RelayCommand(() =>
            {
                SaveProjectNotes();
            }, () => { return IsProjectOpen(); })); }
        }
        #endregion
        #region CloseProjectCommand

        /// <summary>
        /// Unloads the project; when AT is running the user must confirm first, and declining
        /// cancels the unload.
        /// </summary>
        public RelayCommand UnloadProjectCommand
        {
            get { return _unloadProjectCommand ?? (_unloadProjectCommand = new RelayCommand(
                () =>
                {
                    
                    ATViewModel vm_at = ViewModelLocator.AT;
                    if (ATViewModel.SR != null && ATViewModel.SR.Running)
                    {
                        // ask the user what to do
                        if (!ShowYesNoDialog("Shutdown Project", "AT is running. Continue and stop AT?", DIALOG_ICON.Warn))
                        {
                            return;
                        }
                        else
                        {
                            // close at
                            if (vm_at.StopCommand.CanExecute(null))
                            {
                                // AT is stopped through its own command, and only if that command
                                // reports it can execute.
                                vm_at.StopCommand.Execute(null);
                            }
                        }
                    }                   

                    // The run speed is reset and the simulation paused, when pause can execute,
                    // before ShutdownProject runs.
                    ViewModelLocator.ToolBarRunCommands.InitRunSpeed();
                    if (this.PauseCommand.CanExecute(null))
                    {
                        this.PauseCommand.Execute(null);
                    }
                    ShutdownProject();
                }, () =>
                {
                    return IsProjectLoadedOrLoading();
                })); }
        }
        #endregion


        /// <summary>
        /// Public entry point that saves a snapshot by name, passing false for both extra flags of
        /// SaveSnapIC.
        /// </summary>
        public void SaveSnapAPI(string snapName)
        {
            SaveSnapIC(snapName, false, false);
        }

        /// <summary>
        /// Public entry point that restores a snapshot by name with the fixed extra arguments
        /// shown.
        /// </summary>
        public void RestoreSnapAPI(string snapName)
        {
            RestoreSnap(snapName, false, -1, false);
        }

        /// <summary>
        /// Casts the service to its concrete type; a different implementation would raise
        /// InvalidCastException.
        /// </summary>
        public nVe.DataServices.NodeDataService GetNDS()
        {
            return (nVe.DataServices.NodeDataService)NodeDataService;
        }

        /// <summary>
        /// Casts the config service to its concrete type, with the same cast rule as GetNDS.
        /// </summary>
        public nVe.DataServices.ConfigDataService GetCDS()
        {
            return (nVe.DataServices.ConfigDataService)ConfigDataService;
        }

        /// <summary>
        /// Returns the loaded project's location, or the app-wide project path when no project info
        /// is available.
        /// </summary>
        public string GetProjectPath()
        {
            string projPath = NveAppAttributes.ProjectPath;
            var pr = GetProjectInfo();
            if (pr != null)
            {
                projPath = pr.Location;
            }

            return projPath;
        }

        /// <summary>
        /// Returns the tree node's name for an ID, or an empty string when the ID is 0 or no node
        /// matches.
        /// </summary>
        public static string GetNodeName(uint nid)
        {
            string name = "";
            if (nid > 0)
            {
                var node = ViewModelLocator.MainTree.GetNodeItemByID(nid);
                if (node != null)
                {
                    name = node.NodeName;
                }
            }

            return name;
        }
    }

}
