/*
 * Drives the project lifecycle in the main view model: it registers callbacks on NodeDataService
 * that turn native node events into node status changes, and broadcasts them through
 * WeakReferenceMessenger. Several DispatcherTimers poll the model for time, speed and run state,
 * re-check the license, end a timed run, and watch for all nodes to disconnect during shutdown. A
 * queue of status messages feeds the status bar one entry at a time. Opening, creating, deleting
 * and saving project files go through ConfigDataService. Opening first validates the project and
 * then checks the license. The callbacks only take effect once MonitorConnectedNodes has run, and
 * the node callbacks depend on GetNode to map a native node ID to a tree item.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Threading;

using CommunityToolkit.Mvvm.Messaging;
using nVe.DataServices;
using nVe.Notifications;
using nVe.Utils;
using nVe.ViewModel.Dialogs;

using NetSimNative = VWF.NativeMethodAccessors;

using System.Threading.Tasks;
using System.Threading;
using VWF.AT.CommonTypes;
using System.ComponentModel;
 
namespace nVe.ViewModel
{
    public partial class MainViewModel : WorkspaceViewModel 
    {
        #region Node Callbacks
        /// <summary>
        /// Registers one lambda per native event. Most of them look the node up with GetNode and do
        /// nothing when it returns null, so events for IDs outside the open project (or ID 0) are
        /// ignored.
        /// </summary>
        void MonitorConnectedNodes()
        {
            // A shutdown only marks the node NOT_CONNECTED and broadcasts it. It does not remove
            // the ID from _connectedNodes, which the shutdown timer later counts.
            NodeDataService.RegisterNodeShutdownCallback((uint nid) => {
                var ni = GetNode(nid);
                if (ni != null) {
                    ni.NodeServerStatus = Notifications.NdMsg.EStatus.NOT_CONNECTED;
                    SendStatusNotification(ni);
                }
            });

            // Records the node in _connectedNodes before looking it up. A node outside the project
            // is still counted there, even though only a warning is logged for it.
            NodeDataService.RegisterNodeConnectedCallback((uint nid) => {
                // Add to our list of connected nodes
                if (!_connectedNodes.Contains(nid)) {
                    _connectedNodes.Add(nid);
                } else {
                    // A duplicate connect leaves the list unchanged. The rest of the handler still
                    // runs, so the node is re-marked CONNECTED.
                    NLog(String.Format("Attempted to add a node ({0}) that already existed", nid));
                }
                
                // The total is the size of _connectedNodes, which includes IDs that GetNode cannot
                // resolve.
                ILog(string.Format("Node Connected: {0} for a total of {1}", nid, _connectedNodes.Count));

                var ni = GetNode(nid);
                if (ni != null) {
                    ni.NodeServerStatus = Notifications.NdMsg.EStatus.CONNECTED;
                    SendStatusNotification(ni);

                    // The ID was just added or was already present, so the count is at least one
                    // here. Each connect of a known node therefore starts the 500 ms model timer,
                    // or re-arms it with the same interval.
                    if (_connectedNodes.Count > 0) {
                        StartModelTimer(500);
                    }
                    else {
                        StopModelTimer();
                    }
                }
                else {
                    WLog("Node Connected message for node that is not in the current project: " + nid);
                }
            });

            // A heartbeat only updates the status when the native DLL load status for the node is
            // 1. Other load states leave the previous status showing.
            NodeDataService.RegisterNodeHeartbeatCallback((uint nid) => {
                var ni = GetNode(nid);
                if (ni != null && NodeDataService.GetDllLoadStatus(ni.NodeID) == 1) {
                    ni.NodeServerStatus = Notifications.NdMsg.EStatus.HEARTBEAT;
                    SendStatusNotification(ni);
                }
            });

            // IsProjectClosing is raised even when the reporting node is unknown, because the flag
            // is project-wide rather than per node.
            NodeDataService.RegisterPrjClosingCallback((uint nid, int n, string msg) => {
                var ni = GetNode(nid);
                if (ni != null) {
                    ni.NodeServerStatus = Notifications.NdMsg.EStatus.PROJECT_CLOSING;
                    SendStatusNotification(ni);
                }
                IsProjectClosing = true;
            });

            // Clears IsProjectClosing and stops the model polling. StopModelTimer also drops the
            // timer instance, so the next connect builds a new one.
            NodeDataService.RegisterPrjClosedCallback((uint nid, int n, string msg) => {
                var ni = GetNode(nid);
                if (ni != null) {
                    ni.NodeServerStatus = Notifications.NdMsg.EStatus.PROJECT_CLOSED;
                    SendStatusNotification(ni);
                }
                IsProjectClosing = false;
                StopModelTimer();
            });

            // Closes every docked workspace bound to this node. The native ID is cast to int
            // because that is what the dock manager takes.
            NodeDataService.RegisterNodeClosingCallback((uint nid, int n, string msg) => {
                DockManagerViewModel.ClearWorkspacesForNodeID((int)nid);
            });

            // The status broadcast uses a freshly built NodeItem rather than a project node, so
            // subscribers get a PROJECT_LOADED status without a node from the tree. The load is
            // then marked done and the pending request flag is cleared.
            NodeDataService.RegisterLoadCompleteCallback((uint nid, int n, string msg) => {
                // reset node status to pick up changes to permissions granted in config
                SendStatusNotification(new NodeItem(ConfigDataService) { NodeServerStatus = Notifications.NdMsg.EStatus.PROJECT_LOADED });

                IsProjectLoaded = true;
                IsProjectLoadRequested = false;

                var prj = GetProjectInfo();
                // GetProjectInfo re-reads the project settings from config, so a change to Run At
                // Full Speed made since the open is honoured here.
                if (prj.RunAtFullSpeed) {
                    RunSpeedEnumValue = VWF.VWF_Common.CESpeed.MaxFull;
                    SetRunSpeed();
                }

                // Auto-run only happens when every node is a control node, Start Paused is off and
                // the Run command currently allows it. Otherwise the project stays loaded and
                // waiting.
                if (  prj.ProjectHasOnlyControlNodes()
                   && prj.StartPaused == false 
                   && RunCommand.CanExecute(null) ) {
                    RunCommand.Execute(null);
                }

                // close any open views that could be effected by project-specific settings
                DockManagerViewModel.CloseAllPortSetCfgViews();
                // Both view kinds are closed for all nodes, so they reopen with the
                // project-specific settings that were just loaded.
                DockManagerViewModel.CloseAllModbusForceViews();

                // Values may have changed between the time the GAP Model was initialized in the DockManagerViewModel and now making serialized layout info incorrect
                DockManagerViewModel.UpdateGAPVariableIndexes();

                // don't close until external application started
                if (prj.ProjectWaitsForModel()) {
                    // When the project waits for an external model, the progress window stays open
                    // with a new message instead of closing. It is closed later by another
                    // completion callback, such as the DynIO one.
                    CustomStatusViewModel.StatusMessage = "Ready for external model to start";
                    CustomStatusViewModel.WindowTitle = "Project Load Complete";
                } else { 
                    RaiseCustomStatusCloseEvent(true);
                }

                // A non-zero n is treated as a failed load. The flags above have already marked
                // the project loaded, so only the dialog reports the failure.
                if (n != 0) {
                    ShowOkDialog("Project Loading", "Load failed. Refer to the Log View to see which node didn't start and restart the project.", DIALOG_ICON.Error);
                }
            });

            // Tells DynIO subscribers on the "vwfnodemessage" channel that the node's dynamic IO
            // is loaded, then closes the progress window.
            NodeDataService.RegisterDynIOLoadCompleteCallback((uint nid, string msg) => {
                var ni = GetNode(nid);
                if (ni != null) {
                    // Send update to dynIO
                    VWFNotification newMsg = new VWFNotification(nid, ni.NodeName, VWF.VwfMsg.EStatus.DYN_IO_LOADED);
                    WeakReferenceMessenger.Default.Send(new Notifications.NotificationMessage<VWFNotification>(newMsg, "vwfnodemessage"));

                    RaiseCustomStatusCloseEvent(true);
                    ViewModelLocator.AT.DataLoaded = true; // This is to enable ATViewModel subscribe "at msg rec" button after two Dynatic IO and GAP live
                }
            });

            // Broadcasts CE_UNLOADED before updating the node's own status. The node is then shown
            // as DLL_UNLOADED, and every per-node view that depends on the unloaded code is closed
            // or stops updating.
            NodeDataService.RegisterCeUnloadCompleteCallback((uint nid, string msg) => {
                var ni = GetNode(nid);
                if (ni != null) {
                    // send message of CustomEvalUnloaded to turn off the buttons corresponding to CE
                    VWFNotification newMsg = new VWFNotification(nid, ni.NodeName, VWF.VwfMsg.EStatus.CE_UNLOADED);
                    WeakReferenceMessenger.Default.Send(new Notifications.NotificationMessage<VWFNotification>(newMsg, "vwfnodemessage"));

                    RaiseCustomStatusCloseEvent(true);
                    ni.NodeServerStatus = Notifications.NdMsg.EStatus.DLL_UNLOADED;
                    SendStatusNotification(ni);

                    DockManagerViewModel.ClosePortSetCfgView(ni.NodeID);
                    DockManagerViewModel.CloseBreakpointView(ni.NodeID);
                    DockManagerViewModel.CloseModbusForceView(ni.NodeID);
                    DockManagerViewModel.TurnOffGAPVariableUpdates(ni.NodeID);
                }
            });

            // Same view cleanup as the unload handler, but the node returns to CONNECTED. The GAP
            // indexes are refreshed for this node only.
            NodeDataService.RegisterCeReloadCompleteCallback((uint nid, string msg) => {
                var ni = GetNode(nid);
                if (ni != null) {
                    // send message of CustomEvalReloaded to reset the buttons corresponding to CE
                    VWFNotification newMsg = new VWFNotification(nid, ni.NodeName, VWF.VwfMsg.EStatus.CE_RELOADED);
                    WeakReferenceMessenger.Default.Send(new Notifications.NotificationMessage<VWFNotification>(newMsg, "vwfnodemessage"));
                    ni.NodeServerStatus = Notifications.NdMsg.EStatus.CONNECTED;
                    SendStatusNotification(ni);
                    
                    DockManagerViewModel.ClosePortSetCfgView(ni.NodeID);
                    DockManagerViewModel.CloseBreakpointView(ni.NodeID);
                    DockManagerViewModel.CloseModbusForceView(ni.NodeID);
                    DockManagerViewModel.TurnOffGAPVariableUpdates(ni.NodeID);

                    // since SnapshotNamePositions gets updated when runtime tokens are updated and this doesn't happen during CE reload the GAP variable indexes may be out of date
                    DockManagerViewModel.UpdateGAPVariableIndexes(ni.NodeID);

                    RaiseCustomStatusCloseEvent(true);
                }
            });

            // Every exception here is swallowed, so a failed conversion or a handler error never
            // reaches the native caller.
            NodeDataService.RegisterAtResponseRecCallback((uint nid, double mdlTime, VWF.AT.MessageResponseUnsafe msg) => {
                try {
                    // Converts the native response struct into the managed MessageResponse before
                    // passing it on.
                    VWF.AT.MessageResponse responsemsg = (VWF.AT.MessageResponse)msg;

                    // Handle pressing "at msg send" at the same time of "project resetting"
                    if (ATViewModel.SR != null) {
                        ATViewModel.SR.HandleAtResponse(responsemsg);
                    }
                }
                catch (Exception) {
                    // nothing to do
                }
            });

            // If the node is not a GapNode, the cast throws and the catch drops the event. The
            // same happens if no breakpoint view is open for the node and bvm comes back null.
            NodeDataService.RegisterBreakpointDisabledCallback((uint nid) => {
                try {
                    // Get the node and update its context group
                    GapNode node = (GapNode)GetNode(nid);

                    // update the breakpoint view
                    BreakpointsViewModel bvm = (BreakpointsViewModel)ViewModelLocator.Main.DockManagerViewModel.GetCurrentWorkSpaControlTypeForNode(typeof(BreakpointsViewModel), node);
                    bvm.RespondBreakpointsUpdated();
                }
                catch (Exception) {
                    // nothing to do
                }
            });
        }

        #endregion

        #region Timers
        /// <summary>
        /// Reuses the existing timer when there is one and only updates its interval. Calling this
        /// again while it runs just re-arms it.
        /// </summary>
        void StartModelTimer(int msec)
        {
            if (modelUpdateTimer == null) {
                modelUpdateTimer = new DispatcherTimer();
                modelUpdateTimer.Tick += ModelUpdateTimer_Tick;
            }

            // The TimeSpan arguments are days, hours, minutes, seconds and milliseconds, so 500
            // gives a half-second tick.
            modelUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, msec);
            modelUpdateTimer.Start();
        }

        /// <summary>
        /// Setting the field to null forces StartModelTimer to build a new timer, and attach the
        /// tick handler once more, on its next call.
        /// </summary>
        public void StopModelTimer()
        {
            modelUpdateTimer?.Stop();
            modelUpdateTimer = null;
        }
        /// <summary>
        /// Runs on the UI thread every tick. It refreshes command states, the model time, the
        /// real-time speed percentage and the run state.
        /// </summary>
        void ModelUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Makes WPF re-query CanExecute on all commands, so toolbar buttons follow state
            // changes that come from the native side.
            CommandManager.InvalidateRequerySuggested();

            // Send updates to any subscribers
            SendTimeNotification(0);

            // Query native and update run speed
            RunSpeed = NodeDataService.GetRealTimePct();

            // Update live run state
            if (IsProjectLoaded) {
                // Run state 1 means running; any other value is shown as not running. The state is
                // only polled once the project is loaded.
                int nState = NodeDataService.GetRunState();
                bool bRunning = nState == 1;
                
                if (bRunning == false) {
                    IsProjectRunning = false;
                }
                else {
                    IsProjectRunning = true;
                }
            }
        }

        /// <summary>
        /// The interval is whole minutes, so StartLicenseVerifyTimer(30) checks every half hour.
        /// The timer instance is reused across calls.
        /// </summary>
        void StartLicenseVerifyTimer(int minutes)
        {
            VLog("START License Verify Timer " );
            if (licenseVerifyTimer == null) {
                licenseVerifyTimer = new DispatcherTimer();
                licenseVerifyTimer.Tick += LicenseVerifyTimer_Tick;
            }

            licenseVerifyTimer.Interval = new TimeSpan(0, 0, minutes, 0, 0);
            licenseVerifyTimer.Start();
        }

        public void StopLicenseVerifyTimer()
        {
            VLog("STOP License Verify Timer " );
            licenseVerifyTimer?.Stop();
            licenseVerifyTimer = null;            
        }

        /// <summary>
        /// NveLicenseLevel is only written when the check finds no license, so a higher level found
        /// later does not raise the stored level here.
        /// </summary>
        void LicenseVerifyTimer_Tick(object sender, EventArgs e)
        {
            string warning = string.Empty;

            VWF.VWF_Common.LicenseLevel level = GetLicenseLevelWRetry(out warning);
            if (level <= VWF.VWF_Common.LicenseLevel.None) {
                ShowOKMessage("No License", "No license detected", VWF.EnLogLevel.Error, 60.0);
                NveLicenseLevel = level;
            }
        }

        /// <summary>
        /// Arms a one-off deadline for a timed run: the first tick shuts down and kills the
        /// process, so the timer never needs to be stopped.
        /// </summary>
        void StartProjectRunTimer(int minutes)
        {
            VLog("START Project Run Timer");

            if (ProjectRunTimer == null) {
                ProjectRunTimer = new DispatcherTimer();
                ProjectRunTimer.Tick += ProjectRunTimer_Tick;
            }

            ProjectRunTimer.Interval = new TimeSpan(0, 0, minutes, 0, 0);
            ProjectRunTimer.Start();
        }

        /// <summary>
        /// ShutdownProject runs first so the nodes get the shutdown request before Kill ends the
        /// process at once.
        /// </summary>
        void ProjectRunTimer_Tick(object sender, EventArgs e)
        {
            // Shutdown project and allow it to exit gracefully before killing
            ShutdownProject();

            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Unlike the other Start methods, this always creates a new timer and attaches the tick
        /// handler to it.
        /// </summary>
        void StartProjectShutdownTimer(int msec)
        {
            VLog("START Project Shutdown Timer");

            prjShutdownTimer = new DispatcherTimer();            
            prjShutdownTimer.Tick += PrjShutdownTimer_Tick;
            prjShutdownTimer.Interval = new TimeSpan(0, 0, 0, 0, msec);
            prjShutdownTimer.Start();
        }

        public void StopProjectShutdownTimer()
        {
            VLog("STOP Project Shutdown Timer");

            prjShutdownTimer?.Stop();
            prjShutdownTimer = null;
        }

        /// <summary>
        /// Polls every interval until no node in _connectedNodes is reported as connected. Only
        /// then does it stop polling, finish closing the project and, if requested, exit the
        /// application.
        /// </summary>
        void PrjShutdownTimer_Tick(object sender, EventArgs e)
        {            
            // The count comes from ConfigDataService checked against _connectedNodes, not from the
            // list size, because IDs stay in the list after a node shuts down.
            int nNodesConnected = ConfigDataService.GetNumberOfConnectedNodes(_connectedNodes);

            if (nNodesConnected == 0) {
                VLog("Project Shutdown In Process and no nodes are still connected");
                StopProjectShutdownTimer();
                FinishProjectCloseAfterShutdown();

                // Exit on request 
                if (CloseNveRequest == true) {
                    // Exit only happens when CloseNveRequest is set and the Exit command can run.
                    // Otherwise the application stays open with the project closed.
                    if (ExitCommand.CanExecute(null)) {
                        ExitCommand.Execute(null);
                    }
                }
            }
            else {
                VLog(String.Format("Project Shutdown In Process: {0} nodes are still connected", nNodesConnected));
                Telemetry.GenericEvent(String.Format("Project Shutdown In Process: {0} nodes are still connected", nNodesConnected));
            }
        }
        #endregion

        #region Send Notifications
        /// <summary>
        /// Static, so callbacks and other code can broadcast a node's current status without an
        /// instance. A null node is ignored, and subscribers listen on the "serverstatus" token.
        /// </summary>
        public static void SendStatusNotification(NodeItem ni)
        {
            if (ni == null)
                return;

            Notifications.ConnectionNotification nm = new Notifications.ConnectionNotification(ni.NodeID, ni.NodeName, ni.NodeServerStatus);
            WeakReferenceMessenger.Default.Send(new Notifications.NotificationMessage<Notifications.ConnectionNotification>(nm, "serverstatus"));
        }

        /// <summary>
        /// Stores the native server time in ServerTime and broadcasts it on "servertime". The model
        /// timer passes 0 as the node ID.
        /// </summary>
        void SendTimeNotification(uint nid)
        {
            ServerTime = NodeDataService.GetServerTime();

            Notifications.TimeNotification nm = new Notifications.TimeNotification(nid, _serverTime);
            WeakReferenceMessenger.Default.Send(new Notifications.NotificationMessage<Notifications.TimeNotification>(nm, "servertime"));
        }

        void SendClearTimeNotification(uint nid)
        {
            // -1.0 marks the time as cleared for subscribers, since it is broadcast on the same
            // "servertime" channel as real times.
            ServerTime = -1.0;

            Notifications.TimeNotification nm = new Notifications.TimeNotification(nid, _serverTime);
            WeakReferenceMessenger.Default.Send(new Notifications.NotificationMessage<Notifications.TimeNotification>(nm, "servertime"));
        }
        #endregion

        #region Status Updates        
        /// <summary>
        /// Called every 500 ms. Each tick drops the message on show and shows the next one, and it
        /// keeps dropping while more than five remain. With eight queued, one tick removes three
        /// and leaves five, showing the fourth.
        /// </summary>
        void StatusUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Stop timer if no more messages and reset everything
            if (statusMessages.Count == 0) {
                LastNufStatusMessage = null;
                StopStatusUpdateTimer();
                return;
            }

            if (LastNufStatusMessage != null)  {
                // When the last message is removed, LastNufStatusMessage still points at it. The
                // next tick then finds the list empty, clears it and stops the timer.
                do {
                    // Remove last message
                    statusMessages.Remove(LastNufStatusMessage);

                    // Advance to next pending log item
                    if (0 < statusMessages.Count) {
                        LastNufStatusMessage = statusMessages[0];
                        StatusInfo = LastNufStatusMessage.NodeName + " : " + LastNufStatusMessage.Message;
                        LastNufMessageLevel = LastNufStatusMessage.Level;
                    }
                }
                while (statusMessages.Count > 5);
                return;
            }

            // Reached only when messages are queued but none is marked as shown. The timer stops
            // and leaves them until the next QueueUpStatusMessage.
            StopStatusUpdateTimer();
        }

        /// <summary>
        /// Reuses the timer if it exists, so each new queued message simply keeps the 500 ms cycle
        /// going.
        /// </summary>
        void StartStatusUpdateTimer()
        {
            if (statusUpdateTimer == null) {
                statusUpdateTimer = new DispatcherTimer();
                statusUpdateTimer.Tick += StatusUpdateTimer_Tick;
            }

            statusUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            statusUpdateTimer.Start();
        }

        public void StopStatusUpdateTimer()
        {
            statusUpdateTimer?.Stop();
            statusUpdateTimer = null;
        }

        /// <summary>
        /// Messages without a node name are shown under "All Nodes". dSec is stored on the queued
        /// item, and the display pace comes from the status timer.
        /// </summary>
        void QueueUpStatusMessage(VWF.LogItem li, double dSec)
        {
            var nodeName = "All Nodes";
            if (!String.IsNullOrEmpty(li.NodeName)) {
                nodeName = li.NodeName;
            }
            statusMessages.Add(new StatusMessage() { NodeName = nodeName, Message = li.Message, TimeOutSec = dSec, Level = li.Level, Type = li.Type });

            // If no message currently being shown, show this one
            if (LastNufStatusMessage == null) {
                // The head of the queue becomes the shown message only when nothing is showing.
                // Later messages wait for the timer to advance.
                LastNufStatusMessage = statusMessages[0];
                StatusInfo = LastNufStatusMessage.NodeName + ": " +  LastNufStatusMessage.Message;
                LastNufMessageLevel = LastNufStatusMessage.Level;
            }

            // Start status update timer
            StartStatusUpdateTimer();
        }
        #endregion
        
        #region Project File Handling
        /// <summary>
        /// Validates in a loop, so fixes made through the dialogs are re-validated. Only then does
        /// it open through ConfigDataService, check the license against the project's nodes, reset
        /// the AT form and load the project notes. An empty path throws ArgumentException.
        /// </summary>
        void OpenNveProjectFile(string pathToProjectFile)
        {
            if (String.IsNullOrEmpty(pathToProjectFile)) {
                throw new ArgumentException("nVe project path cannot be blank", nameof(pathToProjectFile));
            }

            #region Validate Project
            // The loop ends only on a clean validation or when the user agrees to drop missing
            // nodes. Every other branch either returns or loops to validate again.
            bool bValHandlingComplete = false;
            do { 
                // Checked on every pass. If the current project refuses to close, for example
                // because its workspaces could not be cleared, the open is abandoned.
                if (IsProjectOpen() == true) {
                    // Try to close project
                    if (!ClearCurrentProject(false))
                        return;
                }

                // Check for missing files
                if (!System.IO.File.Exists(pathToProjectFile))
                {
                    var message = "Project file: " + pathToProjectFile + " does not exist. Removing from recent projects list";
                    NLog(message);
                    ShowOKMessage("Project File Not Found", message, VWF.EnLogLevel.Information);
                    ViewModelLocator.RecentFiles?.RemoveRecentProject(pathToProjectFile);
                    NodeDataService.SetNveStatus(VWF.NveStatus.NVS_STOPPED);
                    return;
                }

                // perform other checking on the project
                string MissingConfigName = string.Empty;
                // MissingConfigName is filled by the validator so the prompts can name the node
                // whose configuration file was not found.
                var valret = ConfigDataService.ValidateProject(pathToProjectFile, ref MissingConfigName);
                if (valret == VWF.VWF_Common.EvmReturnCodes.ERRVMCFGISMISSING)
                {
                    // The node config file is missing
                    if (ShowYesNoDialog("Browse for the missing configuration file?"
                        , "Cannot find the valid configuration file for node \"" + MissingConfigName + "\". Would you like to browse for it?", DIALOG_ICON.Warn))
                    {
                        // give them a chance to browse for it
                        FileInfo prjinfo = new FileInfo(pathToProjectFile);

                        var settings = new MvvmDialogs.FrameworkDialogs.OpenFile.OpenFileDialogSettings {
                            Title = "New Configuration File",
                            InitialDirectory = prjinfo.DirectoryName,
                            Filter = "nVe Node|*." + VWF.NetsimDataConst.NVENODEEXT,
                            CheckFileExists = true
                        };
                        var result = DialogService.ShowOpenFileDialog(this, settings);

                        // Whether or not a replacement file was chosen, the loop validates again.
                        // Cancelling the file dialog therefore brings the same prompts back.
                        if (result == true)
                        {
                            ConfigDataService.ReplaceConfigFile(pathToProjectFile, MissingConfigName, settings.FileName);                            
                        }
                        // else we attempted to replace the cfg file so attempt to validate the prj again
                    }
                    else if (ShowYesNoDialog("Delete Missing Nodes?"
                        , "Would you like to delete the missing nodes from the project?", DIALOG_ICON.Warn)) {
                        // Ends validation without replacing the file, so the open continues with
                        // the nodes the validator reported as missing.
                        bValHandlingComplete = true;
                    }
                    else { 
                        // give up opening this project since they refused to browse for the missing cfg
                        ShowOkDialog("Project Open Failed", "Project Open was aborted", DIALOG_ICON.Info);
                        NodeDataService.SetNveStatus(VWF.NveStatus.NVS_STOPPED);
                        return;
                    }
                } else if (valret == VWF.VWF_Common.EvmReturnCodes.ERRDLLREQNEWEXT)
                {
                    // The snapshot file extension should be updated
                    if (ShowOkCancelDialog("Update snapshot file extensions?",
                        "Snapshot files found with legacy extension. The file extension will be converted to the new format.", DIALOG_ICON.Warn))
                    {
                        // Converts the legacy snapshot extensions in place, then loops to validate
                        // the project again.
                        ConfigDataService.UpdateNsiExt(pathToProjectFile);
                    }
                    else
                    {
                        // Declining the conversion abandons the open without setting the native
                        // status, unlike the missing-file branches.
                        return;
                    }
                } else {
                    // Continue with init and open
                    bValHandlingComplete = true;
                }
            }
            while (bValHandlingComplete == false);
            #endregion

            #region Open Project
            // Set inside the open callback when an error or a license check stops the open. It is
            // checked after OpenProject so the AT form and notes steps are skipped.
            bool abortOpening = false;
            // All work that needs the opened project runs in this callback: tree reload, MRU
            // update, log settings, license checks, toolbar init and optional auto-run.
            ConfigDataService.OpenProject(pathToProjectFile, (item, error) => {
                if (error != null) {
                    // Open error, bail out
                    ShowOkDialog("Project Error", error.Message, DIALOG_ICON.Error);
                    abortOpening = true;
                    return;
                }

                // The tree is rebuilt before the license checks because those read the project's
                // children from ViewModelLocator.MainTree.
                ReloadProjectTree();
                UpdateMRULists(pathToProjectFile);

                FileInfo prjinfo = new FileInfo(pathToProjectFile);
                LastProjectFolder = prjinfo.DirectoryName;

                // Update Log Settings and Init Log View
                GetLogSettings();

                // Project Title
                string projectName = string.Empty;
                var prj = GetProjectInfo();
                projectName = prj?.Name;

                #region License Check
                // GAP only is the last option presented for licensees
                bool ProjectContainsNonGapNode = false;

                ProjectViewModel pjvm = ViewModelLocator.MainTree.Project;
                // Counts every child of the project tree item, whether or not it is a node item.
                bool hasMultipleNodes = pjvm.Children.Count > 1;

                foreach (NveTreeItemViewModel node in pjvm.Children)
                {
                    // Children that are not NodeItemViewModel are skipped. The first node whose
                    // type is not EvwFonts sets the flag and ends the scan.
                    NodeItemViewModel font = node as NodeItemViewModel;
                    if (font != null) {
                        if (font.NodeType != VWF.VWF_Common.EvwNodeType.EvwFonts) {
                            ProjectContainsNonGapNode = true;
                            break;
                        }
                    }
                }

                // Check for level of nodes against license
                if (NveLicenseLevel < VWF.VWF_Common.LicenseLevel.Nve 
                    && hasMultipleNodes) {
                    // Below the Nve level, any project with more than one child is refused. For
                    // example, two children under a lower license close the project and set the
                    // native status to stopped.
                    ShowOkDialog("License Error", "Unlicensed nVe can only open a project with a single GAP node", DIALOG_ICON.Error);
                    CloseCurrentProject();
                    NodeDataService.SetNveStatus(VWF.NveStatus.NVS_STOPPED);
                    abortOpening = true;
                    return;
                }

                // Below the Pro level, only projects made entirely of EvwFonts nodes may stay
                // open. A single node of any other type triggers this refusal.
                if (NveLicenseLevel < VWF.VWF_Common.LicenseLevel.Pro
                    && ProjectContainsNonGapNode) {
                    ShowOkDialog("License Error", "Only GAP nodes are supported for the license level of GAP Only", DIALOG_ICON.Default);
                    CloseCurrentProject();
                    NodeDataService.SetNveStatus(VWF.NveStatus.NVS_STOPPED);
                    abortOpening = true;
                    return;
                }
                #endregion

                // Status
                ShowStatusMessage("Project " + projectName + " is open.", VWF.EnLogLevel.Information);

                // Change background
                UpdateWelcomeBackground();

                // Tell the toolbar cmds that a new prj is open
                ViewModelLocator.ToolBarRunCommands.InitToolbar();

                // Load and start it any projects
                if (App.ProjectRunOnOpen == true) {
                    ShowStatusMessage("Project " + projectName + " is auto-running.", VWF.EnLogLevel.Information);

                    // ProjectRunOnOpen is cleared only when loading actually starts, so a project
                    // opened while loading is unavailable still auto-runs on a later open.
                    if (LoadAllNodesCommand.CanExecute(null) == true) {
                        App.ProjectRunOnOpen = false;
                        LoadAllNodesCommand.Execute(null);
                    }

                    // A positive ProjectRunMinutes arms the run timer, which ends the whole
                    // process after that many minutes.
                    if (App.ProjectRunMinutes > 0) {
                        // start a timer to close this project after the time has expired
                        StartProjectRunTimer(App.ProjectRunMinutes);
                    }
                }
            });

            if (abortOpening) {
                return;
            }
            #endregion

            #region Open AT Form
            // Clears the AT form's loaded flag and shows its buttons as disconnected. The DynIO
            // load callback sets DataLoaded again later.
            ATViewModel atvm = ViewModelLocator.AT;
            atvm.DataLoaded = false;
            atvm.SetBtnCmdStates(CommonTypes.ATStatuses.Disconnected);
            #endregion

            #region Project Notes
            LoadProjectNotes();

            // GetProjectInfo re-reads the settings here, so OpenPrjNotes reflects the project that
            // was just opened.
            if (GetProjectInfo().OpenPrjNotes == true) {
                ShowNotesCommand.Execute(null);
            }
            #endregion
        }

        /// <summary>
        /// Builds a project from a DLL on a worker thread while a progress window is shown. It then
        /// closes the project at the native level and opens it through the normal open path.
        /// </summary>
        void CreateNveProjectFile(string dll)
        {
            if (IsProjectOpen() == true) {
                // Try to close project
                if (!ClearCurrentProject(false))
                    return;
            }

            System.IO.FileInfo fileinfo = new System.IO.FileInfo(dll);
            var name = fileinfo.Name;
            // Strips the extension from the file name: for "Model.dll", 9 - 4 = 5 characters
            // remain, giving "Model".
            var baseName = name.Remove(fileinfo.Name.Length - fileinfo.Extension.Length);

            string errMsg = string.Empty;
            string projectName = string.Empty;

            CustomStatusViewModel.StatusMessage = "Creating nVe Project";
            CustomStatusViewModel.WindowTitle = "Please Wait ...";
            RaiseCustomStatusShowEvent();

            // projectName and errMsg are captured locals, written as out parameters on the worker
            // thread and read in the continuation.
            System.Threading.Tasks.Task.Factory.StartNew(() => {
                return NetSimNative.BuildProjectFromDll(dll, baseName, out projectName, out errMsg);
            }).ContinueWith(t => {
                // The continuation runs on the captured UI synchronization context, so it can
                // close the progress window and show dialogs directly.
                RaiseCustomStatusCloseEvent(true);
                if (!String.IsNullOrEmpty(errMsg)) {
                    ShowOkDialog("Project Creation Error", errMsg, DIALOG_ICON.Error);
                    return;
                }

                // Close the prj at the native level
                NetSimNative.CloseProject(projectName);
                // Any non-empty error message stops before this point, so only a successfully
                // built project file is opened.
                OpenNveProjectFile(projectName);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Removes the path from the recent list first, so the entry disappears even if the close
        /// is refused or the file is already gone.
        /// </summary>
        void DeleteNveProjectFile(string pathToProjectFile)
        {
            ViewModelLocator.RecentFiles?.RemoveRecentProject(pathToProjectFile);

            if (IsProjectOpen() == true) {
                // Try to close project
                if (!ClearCurrentProject(false))
                    return;
            }

            if (!System.IO.File.Exists(pathToProjectFile))
            {
                var message = "Project file: " + pathToProjectFile + " does not exist. Removing from recent projects list";
                NLog(message);
                ShowOKMessage("Project File Not Found", message, VWF.EnLogLevel.Information);
                return;
            }

            // Config errors from the delete are routed to the shared handler. Nothing else is done
            // after a successful delete.
            ConfigDataService.DeleteProject(pathToProjectFile, cben => {
                if (cben != null) {
                    NveException.HandleCfgDataException(cben, true);
                }
            });
        }

        void SaveNveProjectFile()
        {
            bool saveFailed = false;
            // saveFailed is a captured local that the save callback sets when the save reports an
            // error.
            ConfigDataService.SaveProject(error => {
                if (error != null) {
                    saveFailed = true;
                    NveException.HandleCfgDataException(error, true);
                }
            });

            // Write log settings to config
            SaveLogSettings();

            // The dirty flag is cleared after the save call and the log settings write, only when the save reported no error.
            if (!saveFailed) {
                IsProjectDirty = false;
            }
        }
        #endregion

        #region Project Notes
        /// <summary>
        /// Copies the notes from the Notes view model into this view model before writing them to
        /// the project settings, so both hold the saved text.
        /// </summary>
        void SaveProjectNotes()
        {
            var vm = ViewModelLocator.Notes;
            this.ProjectNotes = vm.ProjectNotes;
            ConfigDataService.UpdateProjectSetting(NveConst.ConstVals.VWFS_PRJ_NOTES, ProjectNotes, setErr => {
                if (setErr != null) {
                    NveException.HandleCfgDataException(setErr, true);
                }
            });
        }

        void LoadProjectNotes()
        {
            // An empty string is the default when the project has no notes setting.
            ProjectNotes = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_PRJ_NOTES, "", "Project specific notes");
        }
        #endregion

        #region Project Properties
        /// <summary>
        /// Update the Most Recently Used lists
        /// </summary>
        /// <param name="pathXcf">Xcf Recent Item</param>
        static void UpdateMRULists(string pathXcf)
        {
            // Update MRU list
            Util.MRU.InsertFile(pathXcf);

            // Set the list box in the Welcome screen, which should update
            ViewModelLocator.RecentFiles?.UpdateMRUList();
        }

        /// <summary>
        /// Returns false, and stores the refusal in CloseProjectAborted, when the project
        /// workspaces cannot all be cleared. In that case nothing else is reset. Otherwise it
        /// resets speed, tree, flags and queued status messages before closing the configuration.
        /// </summary>
        public bool ClearCurrentProject(bool bReloadTree = true )
        {
            // Close any open workspaces for project nodes
            CloseProjectAborted = !DockManagerViewModel.ClearAllProjectSpecificWorkspaces();
            // Returning before any reset leaves the project fully intact, so callers can simply
            // abandon their own operation.
            if (CloseProjectAborted) {
                return false;
            }

            // Reset the run speed to min
            ViewModelLocator.ToolBarRunCommands?.InitRunSpeed();

            // Clear the project tree
            ViewModelLocator.MainTree?.ClearTreeView();

            // Save this before closing
            var prj = GetProjectInfo();

            // Run and load flags are cleared before the close callback, so they are already false
            // while the close is in progress.
            IsProjectRunning = false;
            IsProjectLoaded = false;
            statusMessages.Clear();

            // Close nVe Project
            ConfigDataService.CloseProject(error => {
                // With bReloadTree false, as the open, create and delete paths here pass it, the
                // tree, title and closed message are skipped. The welcome background is refreshed
                // in every case.
                if (error != null) {
                    NveException.HandleCfgDataException(error, true);
                }
                else {
                    // App is closing, some lists in tree may be refed w/o checking list itself so
                    // skip this for app exit
                    if (bReloadTree) {
                        ReloadProjectTree();
                        ProjectTitle = NveAppAttributes.ProjectEmpty;

                        if (prj != null) {
                            ShowStatusMessage(Path.Combine(prj.Location, prj.Name) + " is closed.", VWF.EnLogLevel.Information);
                        }
                    }
                }

                UpdateWelcomeBackground();
            });

            return true;
        }
        #endregion

        #region Close Project After Shutdown
        /// <summary>
        /// Prepares project for close once shutdown process is complete
        /// </summary>
        public void CloseProjectAfterShutdown()
        {
            // Marks the project to be closed on shutdown, then polls every 500 ms until the nodes
            // have disconnected. PrjShutdownTimer_Tick finishes the close.
            Telemetry.GenericEvent("CloseProjectAfterShutdown called");

            var selectednode = GetProjectInfo();
            if (selectednode != null) {
                selectednode.CloseProjectOnShutdown = true;
            }

            StartProjectShutdownTimer(500);
        }        
        #endregion

        #region Other Project Features
        /// <summary>
        /// Returns null when no project is available, otherwise the AT path just read from
        /// settings.
        /// </summary>
        public string GetAtFolder()
        {
            return GetProjectInfo()?.ATPath;
        }

        /// <summary>
        /// Returns null when the tree has no project. Otherwise it returns the tree's ProjectInfo
        /// after refreshing its settings from config, so every call reads the settings again.
        /// </summary>
        public ProjectItem GetProjectInfo() 
        {
            // Might not be anything loaded
            ProjectItem pi = null;

            // Init App wide prj vars
            ProjectViewModel prj = ViewModelLocator.MainTree.Project;

            if (prj == null)
                return pi;

            pi = prj.ProjectInfo;
            // Mutates the same ProjectItem the tree holds, so callers and the tree see the
            // refreshed values.
            GetProjectSettings(ref pi);

            return pi;
        }

        /// <summary>
        /// Each boolean is true only when the stored string equals VWFS_TRUE; any other string
        /// gives false. The defaults are used when a setting is absent. Only NveException is
        /// caught, and the fields read before the failure keep their new values.
        /// </summary>
        private void GetProjectSettings(ref ProjectItem prj)
		{
			try
			{
                // Run at Full Speed
                string rfstr = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_PRJ_RUN_FSP, "yes", "Project Overview Setting Run At Full Speed. Default yes");
                prj.RunAtFullSpeed = (rfstr == NveConst.ConstVals.VWFS_TRUE);

                // Validate Spreadsheets
                string vsstr = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_PRJ_VALIDATE_SS, "yes", "Project Overview Setting Validate Spreadsheet when run. Default yes");
                prj.ValidateSpreadsheets = (vsstr == NveConst.ConstVals.VWFS_TRUE);

                // Start Paused
                string pausestr = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_PRJ_START_PAUSED, "no", "Project Overview Setting Start Paused. Default no");
                prj.StartPaused = (pausestr == NveConst.ConstVals.VWFS_TRUE);

                // Open Project Notes when project is loaded
                string openpn = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_OPEN_PRJ_NOTES, "no", "Open Project Notes When Project is Loaded. Default no");
                prj.OpenPrjNotes = (openpn == NveConst.ConstVals.VWFS_TRUE);

                // Project Welcome image
                string welimage = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_PRJ_WELCOME_IMAGE, "", "Project Overview Welcome Image. Default blank");
                prj.WelcomeImage = welimage;

                // Project AT folder
                string atfolder = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_PRJ_AT_PATH, "", "Project AT Path. Default blank");
                prj.ATPath = atfolder;
            }
			catch (NveException nex)
			{
                NveException.HandleCfgDataException(nex, true);
			}
		}
        #endregion

        #region Node Level Operations
        /// <summary>
        /// Returns null when no project is open, otherwise the tree's selected node, which may
        /// itself be null.
        /// </summary>
        static NodeItem GetCurrentNode()
        {
            NodeItem node = null;

            if (IsProjectOpen() == true) {
                node = ViewModelLocator.MainTree?.SelectedNodeItem;
            }

            return node;
        }

        /// <summary>
        /// ID 0 is treated as no node and returns null without querying the tree. The same holds
        /// when the tree or a matching item is missing.
        /// </summary>
        public static NodeItem GetNode(uint nid)
        {
            NodeItem node = null;

            if( nid > 0 )
            {
                node = ViewModelLocator.MainTree?.GetNodeItemByID(nid);
            }

            return node;
        }
        #endregion
    }
}
