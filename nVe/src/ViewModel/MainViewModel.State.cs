/*
 * Holds the main view model's project-state checks, dialog helpers and launch actions. The GoToGap
 * overloads settle on a GAP file, asking the user only when none is known, then hand it to
 * GoToBlockByName, which opens the file and branches to a block on worker threads while a status
 * window shows progress. The predicate methods combine IsProjectLoadRequested, IsProjectLoaded and
 * IsProjectRunning with the main tree's project and NodeDataService's DLL status to decide which
 * commands may run. The dialog helpers reuse shared view models from ViewModelLocator, calling
 * Init on each before it is shown. Other methods start external tools, save or restore snapshots,
 * and shut the project down, and InitMain loads user settings, starts the node library and starts
 * licence checks.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Extensions.DependencyInjection;

using VWF;
using VWF.VWF_Common;
using CommunityToolkit.Mvvm.Messaging;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using MvvmDialogs.FrameworkDialogs.SaveFile;

using nVe.DataServices;
using nVe.Notifications;
using nVe.Telemetry;
using nVe.Utility;
using nVe.Utils;
using nVe.ViewModel.Dialogs;
using nVe.Views.Dialogs;


namespace nVe.ViewModel
{
	public partial class MainViewModel : WorkspaceViewModel
    {
        #region Constants

        /// <summary>
        /// These are matched against NodeDataService.GetDllLoadStatus. Any status other than these
        /// two makes both IsNodeDllLoaded and IsNodeDllUnloaded return false.
        /// </summary>
        private const int DllLoadStatusNotLoaded = 0;
        private const int DllLoadStatusReadyToRun = 1;

        #endregion Constants

        #region Methods

        /// <summary>
        /// Always asks the user for a GAP file, starting in the project folder. Nothing is stored,
        /// so every call shows the dialog again.
        /// </summary>
        public void GoToGap(string varName)
        {
            #region Verify GAP exists
            string gapDir = GetProjectPath();
            var settings = new OpenFileDialogSettings
            {
                Title = "Select GAP",
                InitialDirectory = gapDir,
                Filter = "GAP Files|*.GAP3;*.GAP4|All Files (*.*)|*.*",
                CheckFileExists = true
            };

            // GetValueOrDefault turns a null result (window closed) into false, so closing the
            // dialog counts as a cancel and no branch is attempted.
            if (!DialogService.ShowOpenFileDialog(this, settings).GetValueOrDefault())
            {
                return;
            }
            #endregion

            GoToBlockByName(varName, settings.FileName);
        }

        /// <summary>
        /// Asks for a file only when the node has no GAP path. The chosen file is written back to
        /// ni.NodeGAP, so later calls for the same node skip the dialog.
        /// </summary>
        public void GoToGap(NodeItem ni, string varName)
        {
            #region Verify GAP Exists
            if (ni == null) throw new ArgumentNullException(nameof(ni));

            if (ni.NodeGAP.Length == 0)
            {
                // Starts from the project path and moves to the parent of the node's config path
                // when that resolves. Any exception in the lookup, such as a null Parent, leaves
                // the project path in place.
                string gapDir = NveAppAttributes.ProjectPath;
                try
                {
                    var d = new DirectoryInfo(ni.GetConfigPath());
                    gapDir = d.Parent.FullName;
                }
                catch
                {
                    ;
                }
                var settings = new OpenFileDialogSettings
                {
                    Title = "Select GAP",
                    InitialDirectory = gapDir,
                    Filter = "GAP Files|*.GAP3;*.GAP4|All Files (*.*)|*.*",
                    CheckFileExists = true
                };

                if (DialogService.ShowOpenFileDialog(this, settings).GetValueOrDefault())
                {
                    ni.NodeGAP = settings.FileName;
                }
                else
                {
                    return;
                }
            }
            #endregion Verify GAP Exists

            // ni.NodeGAP is non-empty here: it was either already set or just filled from the
            // dialog.
            GoToBlockByName(varName, ni.NodeGAP);
        }


        /// <summary>
        /// This is async void, so callers return at once and cannot await it or catch its
        /// exceptions. ConfigureAwait(true) resumes each step on the calling (UI) context, which
        /// lets it update the status view model and show dialogs after each worker call.
        /// </summary>
        async void GoToBlockByName(string varName, string nodeGap)
        {
            CustomStatusViewModel customStatusVM = CustomStatusViewModel;
            customStatusVM.StatusMessage = "Branching to Gap block";
            customStatusVM.WindowTitle = "Please Wait ...";
            RaiseCustomStatusShowEvent();
            var fi = new FileInfo(nodeGap);
            customStatusVM.StatusMessage = "Opening " + fi.Name;

            // Both worker calls write into this one variable through their out parameter, so each
            // check below reads the result of the call just before it.
            string errorMessage = "await failed";

            //OpenGap is not a long running operation but still running in a spereate thread to keep this thread
            //free to update the UI while opening the GAP
            await Task.Run(() => NativeMethodAccessors.OpenGap(nodeGap, out errorMessage)).ConfigureAwait(true);

            // If the open fails, the status window closes before the error dialog appears and the
            // branch step is skipped.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                RaiseCustomStatusCloseEvent(false);
                ShowOkDialog("Go To Gap Error", errorMessage, Dialogs.DIALOG_ICON.Error);
                return;
            }

            customStatusVM.StatusMessage = "Branching to Gap block";

            await Task.Run(() =>
                NodeDataService.GoToBlockByName(varName, nodeGap, out errorMessage)
            ).ConfigureAwait(true);

            // A branch failure shows its dialog while the status window is still up. The window is
            // closed afterwards whether the branch succeeded or not.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                ShowOkDialog("Go To Gap Error", errorMessage, Dialogs.DIALOG_ICON.Error);
            }

            RaiseCustomStatusCloseEvent(false);
        }

        //This only does the validation check not the load
        public bool CanIoDefinitionLoad(string nodeIoDefinition, string nodeName)
        {
            //CanIoDefinitionLoad is okay, because the NodeItem.NodeIoDefinition should be empty if not assigned and file exists at this location setup
            if (String.IsNullOrEmpty(nodeIoDefinition))
            {
                return true;
            }

            // A path that is set but missing is reported to the user, and the caller gets false.
            bool ok = File.Exists(nodeIoDefinition);
            if (!ok)
            {
                ShowOkDialog("IO Definition Error", "Couldn't find \"" + nodeIoDefinition + "\" for node \"" + nodeName + "\".", Dialogs.DIALOG_ICON.Error);
            }

            return ok;
        }

        //This only does the validation check not the load
        public bool CanSpreadsheetLoad(string nodeSpreadsheet, string nodeName)
        {
            //CanSpreadsheetLoad is okay, because the NodeItem.NodeSpreadsheet should be empty if not assigned and file exists at this location setup
            if (String.IsNullOrEmpty(nodeSpreadsheet))
            {
                return true;
            }

            bool ok = File.Exists(nodeSpreadsheet);
            if (!ok)
            {
                ShowOkDialog("Spreadsheet Error", "Couldn't find \"" + nodeSpreadsheet + "\" for GAP node \"" + nodeName + "\".", Dialogs.DIALOG_ICON.Error);
                return false;
            }

            string errorMessage;
            // The spreadsheet file is checked first. The native accessor then derives a separate
            // interface spreadsheet path, and that file must exist too. A non-empty errorMessage
            // from the accessor stops the check before the second file test.
            string interfaceSpreadsheet = NativeMethodAccessors.GetSpreadsheetInterfaceFile(nodeSpreadsheet, out errorMessage);
            bool retVal = true;
            if (!String.IsNullOrEmpty(errorMessage))
            {
                ShowOkDialog("Spreadsheet Error", errorMessage, Dialogs.DIALOG_ICON.Error);
                return false;
            }

            if (!File.Exists(interfaceSpreadsheet))
            {
                ShowOkDialog("Spreadsheet Error", "Couldn't find \"" + interfaceSpreadsheet + "\" for GAP node \"" + nodeName + "\".", Dialogs.DIALOG_ICON.Error);
                return false;
            }
            return retVal;
        }

        /// <summary>
        /// Static pass-through to the native check, so it does not depend on this instance's state.
        /// </summary>
        private static bool CanAllXlsxLoad()
        {
            return NativeMethodAccessors.CanAllXlsxLoad();
        }

        /// <summary>
        /// Returns false when the project isn't loaded or the main tree is null. Otherwise it
        /// relies on the tree's own per-node load flag.
        /// </summary>
        private bool AreAllNodesLoaded()
        {
            if (!IsProjectLoaded)
            {
                return false;
            }
            MainTreeViewModel mtview = ViewModelLocator.MainTree;
            return mtview?.AreAllNodesLoaded ?? false;
        }

        /// <summary>
        /// Checks only run while a project is open. With no open project this returns true even for
        /// a null node. Failures are raised as critical node-feedback messages with timeout -1. The
        /// ref argument is read but never reassigned.
        /// </summary>
        public bool IsNveProjectNodeValid(ref NodeItem nd)
        {
            if (IsProjectOpen())
            {
                if (GetProjectInfo() == null)
                {
                    ShowOKMessage("Project is not valid", "No project is loaded. ", EnLogLevel.Critical, -1);
                    return false;
                }
                if (nd == null)
                {
                    ShowOKMessage("Node is not valid", "Node is empty. ", EnLogLevel.Critical, -1);
                    return false;
                }
            }
            // project closed
            return true;
        }

        /// <summary>
        /// A project counts as open as soon as the main tree holds a Project, whether or not it has
        /// been loaded.
        /// </summary>
        public static bool IsProjectOpen()
        {
            MainTreeViewModel mtview = ViewModelLocator.MainTree;
            return mtview?.Project != null;
        }

        public bool IsProjectOpenAndNotLoaded()
        {
            if (IsProjectLoaded == false && IsProjectOpen())
            {
                return true;
            }
            return false;
        }

        public bool IsProjectOpenAndNotLoading()
        {
            if (IsProjectLoadRequested == false && IsProjectOpen())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts every child of the project, not only node items, so any child at all gives true.
        /// </summary>
        public static bool ProjectHasNodes()
        {
            ProjectViewModel pvm = ViewModelLocator.MainTree.Project;
            if (pvm == null || pvm.Children.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loading needs a project that has children, is not yet loaded and has no pending load
        /// request. At least one child must also be a node item of type Gap, RtlabApp or Io.
        /// Children of other view model types are ignored by the scan.
        /// </summary>
        public bool CanProjectLoad()
        {
            ProjectViewModel pvm = ViewModelLocator.MainTree.Project;
            if (pvm == null || pvm.Children.Count == 0 || IsProjectLoaded == true)
            {
                return false;
            }

            // Check if there are any GAP, RT-Lab, or IO nodes in project
            bool foundNode = false;
            foreach (NveTreeItemViewModel nvci in pvm.Children)
            {
                if (nvci is NodeItemViewModel nivm)
                {
                    if (nivm.Node.NodeType == EvwNodeType.Gap ||
                        nivm.Node.NodeType == EvwNodeType.RtlabApp ||
                        nivm.Node.NodeType == EvwNodeType.Io)
                    {
                        foundNode = true;
                        break;
                    }
                }
            }
            if (!foundNode) return false;

            // IsProjectLoaded was already ruled out above, so in practice only the pending-request
            // flag can still block the load here.
            return (IsProjectLoadRequested == false && IsProjectLoaded == false);
        }

        public bool IsProjectLoadedOrLoading()
        {
            if (IsProjectLoadRequested || IsProjectLoaded)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for more than one node item. For example, a project with exactly one node
        /// gives false.
        /// </summary>
        private bool MultipleNodes()
        {
            ProjectItem pi = GetProjectInfo();
            if (pi != null && pi.NodeItems.Count > 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false when no node is selected. Otherwise it defers to the per-node check, which
        /// also returns false when the project isn't loaded.
        /// </summary>
        public bool IsCurrentNodeDllLoaded()
        {
            NodeItem currentnode = GetCurrentNode();
            if (currentnode == null)
            {
                return false;
            }

            return IsNodeDllLoaded(currentnode.NodeID);
        }

        /// <summary>
        /// Status 1 (DllLoadStatusReadyToRun) is the only loaded value. An unloaded project gives
        /// false without querying the service.
        /// </summary>
        public bool IsNodeDllLoaded(uint nodeId)
        {
            if (!IsProjectLoaded)
            {
                return false;
            }

            return (NodeDataService.GetDllLoadStatus(nodeId) == DllLoadStatusReadyToRun);
        }

        public bool IsCurrentNodeDllUnloaded()
        {
            NodeItem currentnode = GetCurrentNode();
            if (currentnode == null)
            {
                return false;
            }

            return IsNodeDllUnloaded(currentnode.NodeID);
        }

        /// <summary>
        /// Like IsNodeDllLoaded, this returns false for an unloaded project, so a node counts as
        /// unloaded only while the project is loaded.
        /// </summary>
        public bool IsNodeDllUnloaded(uint nodeId)
        {
            if (!IsProjectLoaded)
            {
                return false;
            }

            return (NodeDataService.GetDllLoadStatus(nodeId) == DllLoadStatusNotLoaded);
        }

        public bool IsStartNodesThreadsRunning()
        {
            return (NodeDataService.GetStartNodesThreadsRunning());
        }

        /// <summary>
        /// Unload is allowed once a load has been requested or completed, but not while
        /// NodeDataService reports its start-nodes threads as still running.
        /// </summary>
        public bool CanPrjUnload()
        {
            bool nodesRunningTasks = NodeDataService.GetStartNodesThreadsRunning();
            return ((IsProjectLoadRequested || IsProjectLoaded) && !nodesRunningTasks);
        }

        /// <summary>
        /// Both conditions must hold. AreAllNodesLoaded already requires a loaded project, so
        /// ServerTime is only compared when one is loaded.
        /// </summary>
        public bool IsProjectReadyToSnapIC()
        {
            return (AreAllNodesLoaded() && ServerTime > 1);
        }

        /// <summary>
        /// Unlike IsProjectReadyToSingleStep, this does not require a loaded project. It needs an
        /// open project with nodes, no run in progress and no pending load request.
        /// </summary>
        public bool IsProjectReadyToRun()
        {
            return (IsProjectOpen() && ProjectHasNodes() &&
                    !IsProjectRunning && !IsProjectLoadRequested);
        }

        public bool IsProjectReadyToPause()
        {
            return (IsProjectRunning);
        }

        public bool IsProjectReadyToSingleStep()
        {
            return (IsProjectLoaded && !IsProjectRunning);
        }

        /// <summary>
        /// Auto-run is reported only when the open project contains at least one node of type
        /// MasterNuf.
        /// </summary>
        public bool IsProjectSetToAutoRun()
        {
            bool retVal = false;
            if (IsProjectOpen())
            {
                ProjectItem pi = GetProjectInfo();
                if (pi != null)
                {
                    if (pi.ProjectHasNodeofType(EvwNodeType.MasterNuf))
                    {
                        retVal = true;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Validates the spreadsheets and writes findings to dynamicIoLog.txt in the project
        /// folder. This method only ever clears ProjectOKtoLoad, on an empty project path or a
        /// failed validation, and never sets it to true.
        /// </summary>
        private void ValidateSSOnRun()
        {
            string filepath = GetProjectPath();
            if (filepath.Length == 0)
            {
                ShowOkDialog("Verify Fail", "Project file does not exist.", Dialogs.DIALOG_ICON.Error);
                ProjectOKtoLoad = false;
                return;
            }

            string logfile = NetSimUtils.CombinePathClean(filepath, "dynamicIoLog.txt");

            bool isWarning = false;
            bool showLogFileMessage = false;

            // The callback captures isWarning and showLogFileMessage, so it reads whatever
            // ValidateSpreadsheets has written into them through the out parameters by the time it
            // runs.
            ConfigDataService.ValidateSpreadsheets(logfile, out showLogFileMessage, out isWarning, error =>
            {
                // A null error means validation passed and ProjectOKtoLoad stays as it was.
                if (error is null)
                {
                    return;
                }

                if (isWarning)
                {
                    //there was no error
                    return;
                }

                if (showLogFileMessage)
                {
                    // Dispatcher.Invoke runs the yes/no prompt on the UI thread and blocks until
                    // the user answers. Only a yes passes the log path to Process.Start.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (ShowYesNoDialog("Spreadsheet Validation", error.Message + ". Refer to " + logfile + " for details. Would you like to open it?", Dialogs.DIALOG_ICON.Error))
                        {
                            System.Diagnostics.Process.Start(logfile);
                        }
                    });

                    // This OK dialog is shown after the yes/no prompt whatever the answer, so the
                    // user sees two dialogs in the log-file case.
                    ShowOkDialog("Verify Fail", "Spreadsheet validation failed. If you would like to disable this validation check on project run command, change the option in the project properties. Refer to " + logfile + " for more details.", Dialogs.DIALOG_ICON.Error);
                }
                else
                {
                    ShowOkDialog("Verify Fail", "Spreadsheet validation failed. If you would like to disable this validation check on project run command, change the option in the project properties. Details: " + error.Message + ".", Dialogs.DIALOG_ICON.Error);
                }

                ProjectOKtoLoad = false;
            });
        }

        /// <summary>
        /// Checks run in order and the first failure shows its own message and clears
        /// ProjectOKtoLoad. The flag is set to true only when every check passes, including the
        /// native check that each node has a valid IP.
        /// </summary>
        private void SetProjectOKtoLoad()
        {
            if (!ProjectHasNodes())
            {
                ShowOkDialog("Verify Fail", "Project load check failed: project has 0 nodes", Dialogs.DIALOG_ICON.Error);
                ProjectOKtoLoad = false;
            }
            else if (!IsProjectOpen())
            {
                ShowOkDialog("Verify Fail", "Project load check failed: project is not open", Dialogs.DIALOG_ICON.Error);
                ProjectOKtoLoad = false;
            }
            else if (IsProjectLoadedOrLoading())
            {
                ShowOkDialog("Verify Fail", "Project load check failed: project is already loaded", Dialogs.DIALOG_ICON.Error);
                ProjectOKtoLoad = false;
            }
            else if (!NativeMethodAccessors.AreAllIpsValid())
            {
                ShowOkDialog("Verify Fail", "Project IP address validation check failed: Must specify valid IPs for each node. Refer to Log View for details", Dialogs.DIALOG_ICON.Error);
                ProjectOKtoLoad = false;
            }
            else
            {
                ProjectOKtoLoad = true;
            }
        }

        /// <summary>
        /// Every message is queued for the status bar with 0.5 passed along. Only levels at or
        /// below Warning in the enum's order also pop up, titled with the node name or "All Nodes"
        /// when the name is empty. dSec becomes the popup timeout.
        /// </summary>
        public void HandleNewNufMessage(LogItem li, double dSec)
        {
            if (li == null) return;

            // Queue up message to be displayed on status bar timer event
            QueueUpStatusMessage(li, 0.5);

            // Display errors and warnings
            if (li.Level <= EnLogLevel.Warning)
            {
                string title = "Node Feedback - ";
                if (!String.IsNullOrEmpty(li.NodeName))
                {
                    title += li.NodeName;
                }
                else
                {
                    title += "All Nodes";
                }
                ShowOKMessage(title, li.Message, li.Level, dSec);
            }
        }

        /// <summary>
        /// Only raises the show event for node feedback and does not wait for the user, unlike the
        /// dialog helpers below.
        /// </summary>
        public void ShowOKMessage(string title, string message, EnLogLevel level = EnLogLevel.INFO, double timeout = -1)
        {
            RaiseShowNufEvent(title, message, level, timeout);
        }

        public void ShowAtErrorSummary()
        {
            RaiseAtErrorSummaryShowEvent();
        }

        public void ShowAtLocalVar()
        {
            RaiseAtLocalVarShowEvent();
        }

        public void ShowAtFindResults()
        {
            RaiseAtFindResultsEvent();
        }

        public void HideAtFindResults()
        {
            RaiseAtFindResultsCloseEvent();
        }

        public void ShowGapTune()
        {
            RaiseShowGapTuneEvent();
        }

        public void ShowIOVarOvrd()
        {
            RaiseShowIOVarOvrdEvent();
        }

        public void ShowAtFind()
        {
            RaiseAtFindEvent();
        }

        /// <summary>
        /// Uses the shared view model from the locator, and Init resets it before it is reused.
        /// Only an explicit true result gives true, so both "No" and the window-close null give
        /// false.
        /// </summary>
        public bool ShowYesNoDialog(string title, string message, Dialogs.DIALOG_ICON level = Dialogs.DIALOG_ICON.Default)
        {
            bool retVal = false;

            var vm = ViewModelLocator.DlgYesNo;
            vm.Init();
            vm.WindowTitle = title;
            vm.Message = message;
            vm.AlertType = level;

            bool? result = DialogService.ShowDialog<DlgYesNoView>(this, vm);

            // result is null for click 'X' close window
            if (result == true)
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the raw nullable result, so callers can tell all three outcomes apart, null
        /// included.
        /// </summary>
        public bool? ShowYesNoCancelDialog(string title, string message, Dialogs.DIALOG_ICON level)
        {
            var vm = ViewModelLocator.DlgYesNoCancel;
            vm.Init();
            vm.WindowTitle = title;
            vm.Message = message;
            vm.AlertType = level;

            bool? result = DialogService.ShowDialog<DlgYesNoCancelView>(this, vm);

            return result;
        }

        public bool? ShowYesNoYesToAllDialog(string title, string message, Dialogs.DIALOG_ICON level)
        {
            var vm = ViewModelLocator.DlgYesNoYesToAll;
            vm.Init();
            vm.WindowTitle = title;
            vm.Message = message;
            vm.AlertType = level;

            bool? result = DialogService.ShowDialog<DlgYesNoYesToAllView>(this, vm);

            return result;
        }

        /// <summary>
        /// Shares the DlgOkCancel view model with ShowOkCancelDialog. That is why each helper sets
        /// IsCancelVisible itself before showing the dialog. The dialog result is discarded.
        /// </summary>
        public void ShowOkDialog(string title, string message, Dialogs.DIALOG_ICON level = Dialogs.DIALOG_ICON.Default)
        {
            var vm = ViewModelLocator.DlgOkCancel;
            vm.Init();
            vm.WindowTitle = title;
            vm.Message = message;
            vm.AlertType = level;
            vm.IsCancelVisible = false;

            DialogService.ShowDialog<DlgOkCancelView>(this, vm);
        }

        public bool ShowOkCancelDialog(string title, string message, Dialogs.DIALOG_ICON level)
        {
            bool retVal = false;

            var vm = ViewModelLocator.DlgOkCancel;
            vm.Init();
            vm.WindowTitle = title;
            vm.Message = message;
            vm.AlertType = level;
            vm.IsCancelVisible = true;

            bool? result = DialogService.ShowDialog<DlgOkCancelView>(this, vm);

            // result is null for click 'X' close window
            if (result == true)
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Requests shutdown of all nodes and reports any error through the callback. It then
        /// clears the load, load-request and running flags, so the state predicates above report no
        /// loaded, loading or running project. The project itself stays open here, so
        /// GetProjectInfo still returns it for the log and telemetry calls.
        /// </summary>
        public void ShutdownProject()
        {
            Telemetry.GenericEvent("ShutdownProject called");

            WelcomeViewModel wvm = ViewModelLocator.Welcome;
            wvm.RecentProjectHeight = wvm.SavedRecentProjectHeight;
            ViewModelLocator.AllNufMsg.ClearNufMessages();
            NLog("Project \"" + GetProjectInfo()?.Name + "\" shutting down");

            NodeDataService.ShutdownAllNodes(error =>
            {
                if (error != null)
                {
                    //this may not really to possible happen any more since it is an async call now.
                    //when the async call first kicks off NodeDataService will check for the normal exceptions
                    //returned by the native code. However, since this is a synchronous view model call we
                    //might want to either return an error here if the NodeDataService has an error or better
                    //yet disable the GUI until the operation is complete.
                    NveException.HandleNodeDataException(error, true);
                }
            });

            Telemetry.ShutdownProject(GetProjectInfo()?.Name);
            RaiseCustomStatusCloseEvent(true);
            SendClearTimeNotification(0);

            IsProjectLoadRequested = false;
            IsProjectLoaded = false;
            IsProjectRunning = false;
            DockManagerViewModel.TurnOffGAPVariableUpdates();
        }

        /// <summary>
        /// Clears the connected-node set. The project is closed only when its
        /// CloseProjectOnShutdown option is set; otherwise it stays open but unloaded.
        /// </summary>
        private void FinishProjectCloseAfterShutdown()
        {
            _connectedNodes.Clear();
            VLog("Project Shutdown Complete");

            if (GetProjectInfo() != null && GetProjectInfo().CloseProjectOnShutdown)
            {
                CloseCurrentProject();
            }
        }


        /// <summary>
        /// Stores the level together with the text so the status bar can style the message by
        /// severity.
        /// </summary>
        private void ShowStatusMessage(string message, EnLogLevel lvl)
        {
            LastNufMessageLevel = lvl;
            StatusInfo = message;
        }

        /// <summary>
        /// Allows one instance only: if a process with that name exists, its main window is brought
        /// forward and nothing new is started.
        /// </summary>
        private void RunAT()
        {
            var listProcess = Process.GetProcessesByName("nVe_AT");
            if (listProcess.Length != 0)
            {
                ShowOKMessage("Running nVe AT command", "nVe AT is already running. Only one instance is allowed", EnLogLevel.Info, 10);
                NativeMethodAccessors.SafeSwitchToThisWindow(listProcess[0].MainWindowHandle, true);
                return;
            }

            string npathATandExe = Path.Combine(NveAppAttributes.ATPath, "nVe_AT.exe");
            string projFolderParam = "";
            var pi = GetProjectInfo();
            if (pi != null)
            {
                if (pi.ATPath.Length > 0)
                {
                    // Location and ATPath are joined by plain string concatenation, so the path
                    // separator has to come from one of the two values.
                    if (Directory.Exists(pi.Location + pi.ATPath))
                    {
                        projFolderParam = "-folder \"" + pi.Location + pi.ATPath + "\"";
                    }
                    else{
                        // A missing AT folder is reported, but the tool is still started below
                        // without the -folder argument.
                        ShowOKMessage("Error Running nVe AT command", pi.Location + pi.ATPath + " does not exist.", EnLogLevel.Error, -1);
                    }
                }
            }
            // Any failure to start, such as a missing executable, is logged and shown to the user
            // instead of being thrown.
            try
            {
                Process.Start(npathATandExe, projFolderParam);
            }
            catch
            {
                ELog("Error opening " + npathATandExe + ".");
                ShowOKMessage("Error Running nVe AT command", npathATandExe + " could not be opened.", EnLogLevel.Error, -1);
            }
        }

        /// <summary>
        /// Starts the IP maintenance executable with no arguments and does not check for an already
        /// running instance. Start failures are logged and shown.
        /// </summary>
        private void RunNve_IPMaintenance()
        {
            string npathATandExe = Path.Combine(NveAppAttributes.Nve_IPMaintnenancePath, "nVe_IPMaintenance.exe");
            try
            {
                ProcessStartInfo start = new ProcessStartInfo();
                start.FileName = npathATandExe;
                start.Arguments = "";
                Process.Start(start);
            }
            catch
            {
                ELog("Error opening " + npathATandExe + ".");
                ShowOKMessage("Error Running IP maintenance command", npathATandExe + " could not be opened.", EnLogLevel.Error, -1);
            }
        }

        /// <summary>
        /// Tries the 32-bit Program Files folder first, then the plain Program Files folder. The
        /// first path that exists is started. If neither exists, a not-installed error is logged
        /// and shown.
        /// </summary>
        private void RunControlAssistant()
        {
            string npath = Environment.ExpandEnvironmentVariables("%ProgramFiles(x86)%") + "\\Obtanix\\Control Assistant 4\\CtrlAssist.exe";
            if (File.Exists(npath))
            {
                try
                {
                    Process.Start(npath);
                }
                catch
                {
                    ELog("Error opening " + npath + ".");
                    ShowOKMessage("Error Running Control Assistant", npath + " could not be opened.", EnLogLevel.Error, -1);
                }
            }
            else
            {
                npath = Environment.ExpandEnvironmentVariables("%ProgramFiles%") + "\\Obtanix\\Control Assistant 4\\CtrlAssist.exe";
                if (File.Exists(npath))
                {
                    try
                    {
                        Process.Start(npath);
                    }
                    catch
                    {
                        ELog("Error opening " + npath + ".");
                        ShowOKMessage("Error Running Control Assistant", npath + " could not be opened.", EnLogLevel.Error, -1);
                    }
                }
                else
                {
                    ELog("Control Assistant 4 not installed.");
                    ShowOKMessage("Error Running Control Assistant", "Control Assistant 4 not installed.", EnLogLevel.Error, -1);
                }
            }
        }

        /// <summary>
        /// Uses the same two-folder lookup as RunControlAssistant. The ProgramFiles(x86) path wins
        /// when both folders hold the executable.
        /// </summary>
        private void RunToolKit()
        {
            string npath = Environment.ExpandEnvironmentVariables("%ProgramFiles(x86)%") + "\\Obtanix\\ToolKit\\ToolKitWin.exe";
            if (File.Exists(npath))
            {
                try
                {
                    Process.Start(npath);
                }
                catch
                {
                    ELog("Error opening " + npath + ".");
                    ShowOKMessage("Error Running ToolKit", npath + " could not be opened.", EnLogLevel.Error, -1);
                }
            }
            else {
                npath = Environment.ExpandEnvironmentVariables("%ProgramFiles%") + "\\Obtanix\\ToolKit\\ToolKitWin.exe";
                if (File.Exists(npath))
                {
                    try
                    {
                        Process.Start(npath);
                    }
                    catch
                    {
                        ELog("Error opening " + npath + ".");
                        ShowOKMessage("Error Running ToolKit", npath + " could not be opened.", EnLogLevel.Error, -1);
                    }
                }
                else
                {
                    ELog("ToolKit not installed.");
                    ShowOKMessage("Error Running ToolKit", "ToolKit not installed.", EnLogLevel.Error, -1);
                }
            }
        }

        /// <summary>
        /// A non-empty filename saves a named snapshot using t0. An empty filename takes a quick
        /// snapshot and ignores t0. quietMode suppresses the error handler. filename must not be
        /// null, because its Length is read directly.
        /// </summary>
        public void SaveSnapIC(string filename = "", bool t0 = false, bool quietMode = false)
        {
            if (filename.Length > 0)
            {
                NodeDataService.SaveSnapIC(filename, t0, error =>
                {
                    if (error != null)
                    {
                        if (!quietMode) { NveException.HandleNodeDataException(error, true); }
                        return;
                    }
                });
            }
            else
            {
                NodeDataService.SnapQuick(error =>
                {
                    if (error != null)
                    {
                        if (!quietMode) { NveException.HandleNodeDataException(error, true); }
                        return;
                    }
                });
            }
        }

        /// <summary>
        /// The snapshot extension is appended here, so callers pass the name without it. For
        /// example, "run1" becomes "run1." followed by SnapICFileExt. An empty name does nothing
        /// and reports nothing.
        /// </summary>
        public void RestoreSnap(string filename, bool includeSwitches, double time, bool quietMode = false)
        {
            if (filename.Length > 0)
            {
                NodeDataService.RestoreSnap(filename + "." + NveAppAttributes.SnapICFileExt, includeSwitches, time, error =>
                {
                    if (error != null)
                    {
                        if (!quietMode) { NveException.HandleNodeDataException(error, true); }
                        return;
                    }
                });
            }
        }
        #endregion Methods

        #region Constructor
        /// <summary>
        /// The IsRegistered guard stops a second registration, because WeakReferenceMessenger
        /// throws when the same recipient registers twice for one message type. Each notification
        /// string updates its own counter, and unknown strings are ignored.
        /// </summary>
        private void InitMain()
        {
            if (!WeakReferenceMessenger.Default.IsRegistered<NotificationMessage<LogCounterNotification>>(this))
            {
                WeakReferenceMessenger.Default.Register<NotificationMessage<LogCounterNotification>>(this, (r, nm) =>
                {
                    if (nm.Notification == "logcountererr")
                    {
                        ErrorCount = nm.Content.Count;
                    }
                    else if (nm.Notification == "logcounterwrn")
                    {
                        WarningCount = nm.Content.Count;
                    }
                    else if (nm.Notification == "logcounternot")
                    {
                        NoticeCount = nm.Content.Count;
                    }
                    else if (nm.Notification == "logcounterinf")
                    {
                        InfoCount = nm.Content.Count;
                    }
                });
            }


            #region Get Settings
            string filename = String.Empty;

            try
            {
                // Reload rereads stored settings. When UpgradeRequired is set, Upgrade carries
                // values over from earlier settings, and clearing the flag keeps this from
                // happening on every start.
                Properties.Settings.Default.Reload();
                if (Properties.Settings.Default.UpgradeRequired)
                {
                    Properties.Settings.Default.Upgrade();
                    Properties.Settings.Default.UpgradeRequired = false;
                }

                AdvancedMenuChecked = Properties.Settings.Default.AdvancedMenu;
                LastProjectFolder = Properties.Settings.Default.LastProjectFolder;
                _wrapNufViews = Properties.Settings.Default.WrapNufViews;
                _showDateTimeLogView = Properties.Settings.Default.ShowDateTimeLogView;
                _showNodeNameLogView = Properties.Settings.Default.ShowNodeNameLogView;
                // The stored setting is an integer, cast directly to LicenseLevel.
                NveLicenseLevel = (LicenseLevel)Properties.Settings.Default.LicenseLevel;
            }
            catch (ConfigurationErrorsException configEx)
            {
                // The corrupt file's name comes from the exception itself or from its inner
                // exception. If neither yields an existing file, startup continues and the fields
                // above keep whatever values they already had.
                if (configEx.Filename != null)
                {
                    filename = configEx.Filename;
                }
                else if (configEx.InnerException != null)
                {
                    filename = ((ConfigurationErrorsException)configEx.InnerException).Filename;
                }

                if (File.Exists(filename))
                {
                    var configFile = new FileInfo(filename);
                    // The watcher is created before the delete so the deletion is not missed.
                    // WaitForChanged blocks only if the file is still present right after
                    // File.Delete. The process then exits, so the user must restart to get a fresh
                    // config.
                    using (var configFsw = new FileSystemWatcher(configFile.Directory.FullName, configFile.Name))
                    {
                        File.Delete(filename);
                        if (File.Exists(filename))
                        {
                            configFsw.WaitForChanged(WatcherChangeTypes.Deleted);
                        }
                        MessageBox.Show("User configuration file " + filename + " is corrupt and has been deleted. Please restart nVe to recover.",
                                                "Starting nVe", MessageBoxButton.OK, MessageBoxImage.Error);
                        Environment.Exit(0);
                    }
                }
            }
            #endregion

            #region Init NodeLib
            // Node library errors are handled inside InitNodeLib, so startup continues past this
            // call either way.
            InitNodeLib();
            #endregion

            #region CustomStatusView
            CustomStatusViewModel = ViewModelLocator.CustomStatus;
            #endregion

            #region License Checks
            // Starts the periodic licence verification timer with 15 and also runs an immediate
            // check when the command allows it.
            StartLicenseVerifyTimer(15);

            if (LicenseCheckCommand.CanExecute(null))
            {
                LicenseCheckCommand.Execute(null);
            }
            #endregion //License Checks


        }
        #region Init NodeLib
        /// <summary>
        /// The connected-node monitor is started only when NodeDataService reports no error. On
        /// failure the error goes to the shared exception handler instead.
        /// </summary>
        private void InitNodeLib()
        {
            NodeDataService.InitNodeDataService(_initNodeDataServiceError =>
            {
                if (_initNodeDataServiceError != null)
                {
                    NveException.HandleNodeDataException(_initNodeDataServiceError, true);
                }
                else
                {
                    // Start timer that monitors numbers of connected nodes
                    MonitorConnectedNodes();
                }
            });
        }
        #endregion Init NodeLib
        #endregion Constructor

    }
}
