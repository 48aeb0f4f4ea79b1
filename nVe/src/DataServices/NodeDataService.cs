using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.Messaging;
using nVe.Utils;
using VWF;
using VWF.AT;
using VWF.VWF_Common;
using VWF.VWF_Model;

namespace nVe.DataServices
{
    /// <summary>
    /// The Node Data service is an adapter for accessing the VWF_Core data
    /// </summary>
    public class NodeDataService : INodeDataService
    {
        /// <summary>
        /// Per-node cache of variable lists, keyed by node ID. An entry is created on the first
        /// list request for a node. It is dropped on node start, node restart, project start and
        /// control executive reload.
        /// </summary>
        private readonly Dictionary<uint, NodeVars> _nodeVars = new Dictionary<uint, NodeVars>();

        /// <summary>
        /// Set once the native event has been subscribed. It blocks a second subscription, which
        /// would deliver every node message twice.
        /// </summary>
        private bool _isInitClient;
        private Action<uint> _callbackConnectedNode;
        private Action<uint> _callbackShutdown;
        private Action<uint> _callbackHeartbeat;
        private Action<uint, double, int, string> _callbackNUF;
        private Action<uint, int, string> _callbackLoadComplete;
        private Action<uint, int, string> _callbackPrjClosing;
        private Action<uint, int, string> _callbackNodeClosing;
        private Action<uint, int, string> _callbackPrjClosed;
        private Action<uint, string> _callbackDynIOLoadComplete;
        private Action<uint, string> _callbackCeUnloadComplete;
        private Action<uint, string> _callbackCeReloadComplete;
        private Action<uint, double, MessageResponseUnsafe> _callbackAtResponseRec;
        private Action<uint> _callbackBreakpointDisabled;
        private Action<uint, int> _callbackBreakpointHit;

        /// <summary>
        /// Initializes the node data service
        /// </summary>
        /// <param name="callback">Will be called when the init is complete</param>
        public void InitNodeDataService(Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!_isInitClient)
            {
                vwfLibInterface.NodeMessageEvent += NodeMessageHandler;
                _isInitClient = true;
            }

            // The callback always receives null, because this method reports no failure.
            callback(nvex);
        }

        /// <summary>
        /// Register the callback when something happens to a controller
        /// </summary> 
        /// <param name="callback">callback called when message received</param>
        public void RegisterNodeConnectedCallback(Action<uint> callback)
        {
            // Callbacks accumulate with +=, so every registered listener is called, in
            // registration order. Registering the same delegate twice makes it run twice per
            // message. No method in this class removes a listener.
            _callbackConnectedNode += callback;
        }

        /// <summary>
        /// Register the callback when a node performs a shut down
        /// </summary> 
        /// <param name="callback">callback called when message received</param>
        public void RegisterNodeShutdownCallback(Action<uint> callback)
        {
            _callbackShutdown += callback;
        }

        /// <summary>
        /// Register if there is a change of state of a node
        /// </summary> 
        /// <param name="callback">callback called when message received</param>
        public void RegisterNodeHeartbeatCallback(Action<uint> callback)
        {
            _callbackHeartbeat += callback;
        }
        
        /// <summary>
        /// Register the new update frame callback
        /// </summary> 
        /// <param name="callback">new update frame callback</param>
        public void RegisterNUFCallback(Action<uint, double, int, string> callback)
        {
            _callbackNUF += callback;
        }

        /// <summary>
        /// Register if there is a start up error on one of the nodes
        /// </summary>
        /// <param name="callback">callback called when start up message(s) are received</param>
        public void RegisterLoadCompleteCallback(Action<uint, int, string> callback)
        {
            _callbackLoadComplete += callback;
        }

        /// <summary>
        /// Register to be alerted when a project is shutting down
        /// </summary> 
        /// <param name="callback">prj shutdown callback</param>
        public void RegisterPrjClosingCallback(Action<uint, int, string> callback)
        {
            _callbackPrjClosing += callback;
        }

        /// <summary>
        /// Register to be alerted when a node is shutting down
        /// </summary> 
        /// <param name="callback">node closing callback</param>
        public void RegisterNodeClosingCallback(Action<uint, int, string> callback)
        {
            _callbackNodeClosing += callback;
        }

        /// <summary>
        /// Register to be alerted when a project has closed
        /// </summary> 
        /// <param name="callback">prj closed callback</param>
        public void RegisterPrjClosedCallback(Action<uint, int, string> callback)
        {
            _callbackPrjClosed += callback;
        }

        /// <summary>
        /// Register the Dynamic IO loaded callback
        /// </summary>
        /// <param name="callback">Dynamic IO loaded callback</param>
        public void RegisterDynIOLoadCompleteCallback(Action<uint, string> callback)
        {
            // Unlike the other registrations, this one assigns. Only the most recently registered
            // callback receives Dynamic IO load messages, and passing null removes it.
            _callbackDynIOLoadComplete = callback;
        }

        /// <summary>
        /// Register the Control Executive unloaded callback
        /// </summary>
        /// <param name="callback">CE unloaded callback</param>
        public void RegisterCeUnloadCompleteCallback(Action<uint, string> callback)
        {
            _callbackCeUnloadComplete += callback;
        }

        /// <summary>
        /// Register the Control Executive reloaded callback
        /// </summary>
        /// <param name="callback">CE reloaded callback</param>
        public void RegisterCeReloadCompleteCallback(Action<uint, string> callback)
        {
            _callbackCeReloadComplete += callback;
        }

        /// <summary>
        /// Register the AT Response Message callback
        /// </summary>
        /// <param name="callback">AT Response Message callback</param>
        public void RegisterAtResponseRecCallback(Action<uint, double, MessageResponseUnsafe> callback)
        {
            _callbackAtResponseRec += callback;
        }

        /// <summary>
        /// Register a callback alerting that the AT Breakpoint task is disabled
        /// </summary>
        /// <param name="callback">Breakpoint disabled callback</param>
        public void RegisterBreakpointDisabledCallback(Action<uint> callback)
        {
            _callbackBreakpointDisabled += callback;
        }

        /// <summary>
        /// Register a callback alerting that the AT Breakpoint task has been hit
        /// </summary>
        /// <param name="callback">Breakpoint hit callback</param>
        public void RegisterBreakpointHitCallback(Action<uint, int> callback)
        {
            _callbackBreakpointHit += callback;
        }

        /// <summary>
        /// Pause all nodes operation
        /// </summary>
        /// <param name="callback">Called when the request is performed</param> 
        public void PauseAllNodes(Action<NveException> callback)
        {
            // The command methods share one pattern. A null callback throws at once. A failure of
            // the request itself is passed to the callback as an NveException rather than thrown.
            // The callback runs synchronously, exactly once, before the method returns, and
            // receives null on success.
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.GoToFreeze(0))
            {
                const string message = "pause request failed";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Run all nodes operation
        /// </summary>
        /// <param name="callback">Called when the request is performed</param> 
        public void RunAllNodes(Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.GoToRun(0))
            {
                const string message = "Run request failed";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Tell all nodes to single step
        /// </summary>
        /// <param name="stepSize">How many frames to step</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void SingleStep(int stepSize, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            // stepSize is forwarded without checks, so zero or negative values reach the native
            // call as given.
            if (!NativeMethodAccessors.SingleStep(stepSize))
            {
                const string message = "Could not update Single Step Size setting";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Start the AT Comms
        /// </summary>
        /// <param name="callback">Called when the request is performed</param> 
        public void StartATComs(Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.StartAtComs())
            {
                const string message = "Could not Start AT Comms.";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Stop the AT Comms
        /// </summary>
        /// <param name="callback">Called when the request is performed</param> 
        public void StopATComs(Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.StopAtComs())
            {
                const string message = "Could not Stop AT Comms.";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Start All Comms running on a node
        /// </summary>
        /// <param name="nid">The node ID to get Comms info for</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void StartAllComs(uint nid, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.StartAllComs(nid))
            {
                const string message = "Could not Start All Comms.";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Stop All Comms running on a node
        /// </summary>
        /// <param name="nid">The node ID to get Comms info for</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void StopAllComs(uint nid, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.StopAllComs(nid))
            {
                const string message = "Could not Stop All Comms.";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Start Mod Bus Comms
        /// </summary>
        /// <param name="nid">The node ID to get Comms info for</param>
        /// <param name="portName">The port to trigger</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void StartModBusComs(uint nid, string portName, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.StartModBusComs(nid, portName))
            {
                const string message = "Could not Start Modbus Comms.";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Stop Mod Bus Comms
        /// </summary>
        /// <param name="nid">The node ID to get Comms info for</param>
        /// <param name="portName">The port to trigger</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void StopModBusComs(uint nid, string portName, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.StopModBusComs(nid, portName))
            {
                const string message = "Could not Stop Modbus Comms.";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Start Servlink Comms
        /// </summary>
        /// <param name="nid">The node ID to start Servlink Comms at</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void StartServLinkComs(uint nid, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.StartServLinkComs(nid))
            {
                const string message = "Could not Start Servlink Comms.";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Stop Servlink Comms
        /// </summary>
        /// <param name="nid">The node ID to stop Servlink Comms at</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void StopSrvLinkComs(uint nid, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.StopSrvLinkComs(nid))
            {
                const string message = "Could not Stop Servlink Comms.";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Start OPC_UA Comms
        /// </summary>
        /// <param name="nid">The node ID to start OPC_UA Comms at</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void StartOpcUaComs(uint nid, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.StartOpcUaComs(nid))
            {
                const string message = "Could not Start OPC-UA Comms.";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Stop OPC_UA Comms
        /// </summary>
        /// <param name="nid">The node ID to stop OPC_UA Comms at</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void StopOpcUaComs(uint nid, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.StopOpcUaComs(nid))
            {
                const string message = "Could not Stop OPC-UA Comms.";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Load a Tunable file onto the node
        /// </summary>
        /// <param name="nid">The node ID to start Comms at</param>
        /// <param name="filename">The TC file to load</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void LoadTc(uint nid, string filename, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            // A null or empty file name is rejected before the native call is made. A
            // whitespace-only name is not rejected and is passed on.
            if (filename == null || filename.Length == 0)
            {
                const string message = "Must specify a TC file";
                nvex = new NveException(message);
            }
            else if (!NativeMethodAccessors.LoadTc(nid, filename))
            {
                const string message = "Could not Read Tunable File ";
                nvex = new NveException(message + filename);
            }

            callback(nvex);
        }

        /// <summary>
        /// Load a Input/Output file onto the node
        /// </summary>
        /// <param name="nid">The node ID to start Comms at</param>
        /// <param name="filename">The IO file to load</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void LoadDIO(uint nid, string filename, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (filename == null || filename.Length == 0)
            {
                const string message = "Must specify an IO file";
                nvex = new NveException(message);
            }
            else if (!NativeMethodAccessors.LoadDIO(nid, filename))
            {
                const string message = "Could not Read DIO File ";
                nvex = new NveException(message + filename);
            }

            callback(nvex);
        }

        /// <summary>
        /// Save a snapshot or IC
        /// </summary>
        /// <param name="filename">file to save as</param>
        /// <param name="bT0">if we should save an IC rather than a snapshot</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void SaveSnapIC(string filename, bool bT0, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            // As in LoadTc, the native call is skipped for a null or empty name.
            if (filename == null || filename.Length == 0)
            {
                const string message = "Must specify a file";
                nvex = new NveException(message);
            }
            else if (!NativeMethodAccessors.SaveSnapshot(filename, bT0))
            {
                string message;
                // bT0 only changes which kind of file the failure message names.
                if (bT0)
                {
                    message = "Could not save IC " + filename;
                }
                else
                {
                    message = "Could not save Snapshot " + filename;
                }

                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Restore a Snapshot
        /// </summary>
        /// <param name="filename">The snapshot file</param>
        /// <param name="includeSwitches">If we should restore switches as well</param>
        /// <param name="time">Time of the snapshot to restore from</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void RestoreSnap(string filename, bool includeSwitches, double time, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            // The same empty-name check applies here. includeSwitches and time are forwarded
            // unchanged.
            if (filename == null || filename.Length == 0)
            {
                const string message = "Must specify a file";
                nvex = new NveException(message);
            }
            else if (!NativeMethodAccessors.LoadSnapshot(filename, includeSwitches, time))
            {
                const string message = "Could not Restore Snapshot ";
                nvex = new NveException(message + filename);
            }

            callback(nvex);
        }

        /// <summary>
        /// Perform a Back to the Future command
        /// </summary>
        /// <param name="bON">Back to the Future ON if true</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void SnapBTF(bool bON, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.BackToTheFuture(bON))
            {
                const string message = "Could not execute Back to the Future.";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Perform a Quick Snapshot to the default file
        /// </summary>
        /// <param name="callback">Called when the request is performed</param> 
        public void SnapQuick(Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.QuickSnap())
            {
                const string message = "Could not Execute Quick Snapshot.";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Delete all Snapshots in the project directory
        /// </summary>
        /// <param name="callback">Called when the request is performed</param> 
        public void DeleteAllSnaps(Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.DeleteAllSnapshotFiles())
            {
                const string message = "Could not delete snapshots.";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Show the GAP Node Proc
        /// </summary>
        /// <param name="ni">the node</param>
        /// <param name="callback">Callback when the data has been updated</param>
        public void ShowNodeProc(NodeItem ni, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            // A null node is reported through the callback instead of being thrown, so callers
            // handle it like any other failure.
            if (ni == null)
            {
                const string message = "Show process request failed : node is null";
                nvex = new NveException(message);
            }
            else if (!NativeMethodAccessors.ShowServer(ni.NodeID))
            {
                const string message = "Show process request failed for Node: ";
                nvex = new NveException(message + ni.NodeName + " node ID: " + ni.NodeID);
            }

            callback(nvex);
        }

        /// <summary>
        /// Hide the GAP Node Proc
        /// </summary>
        /// <param name="ni">the node</param>
        /// <param name="callback">Callback when the data has been updated</param>
        public void HideNodeProc(NodeItem ni, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (ni == null)
            {
                const string message = "Hide process request failed : node is null";
                nvex = new NveException(message);
            }
            else if (!NativeMethodAccessors.HideServer(ni.NodeID))
            {
                const string message = "Hide process request failed for Node: ";
                nvex = new NveException(message + ni.NodeName + " node ID: " + ni.NodeID);
            }

            callback(nvex);
        }

        /// <summary>
        /// Reset the longest PID wait on this node
        /// </summary>
        /// <param name="ni">the node</param>
        /// <param name="callback">Callback when the data has been updated</param>
        public void ResetLongestPid(NodeItem ni, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (ni == null)
            {
                const string message = "Reset Longest Pid request failed : node is null";
                nvex = new NveException(message);
            }
            else if (!NativeMethodAccessors.ResetLongestPid(ni.NodeID))
            {
                const string message = "Reset Longest Pid request failed for Node: ";
                nvex = new NveException(message + ni.NodeName + " node ID: " + ni.NodeID);
            }

            callback(nvex);
        }

        /// <summary>
        /// Restart Egd Port.
        /// </summary>
        /// <param name="nid">the node id</param>
        /// <param name="portName">name of port to restart</param>
        /// <param name="callback">Callback when the data has been updated</param>
        public void RestartEgdPort(uint nid, string portName, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.RestartEgdPort(nid, portName))
            {
                const string message = "Restart EGD port request failed for Node: ";
                // Only the node ID is available here, so the message contains no node name.
                nvex = new NveException(message + nid);
            }

            callback(nvex);
        }

        /// <summary>
        /// Unload the model running on a GAP node
        /// </summary>
        /// <param name="ni">the node</param>
        /// <param name="callback">Callback when the data has been updated</param>
        public void UnloadModel(NodeItem ni, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            NveException nvex = null;
            if (ni == null)
            {
                const string message = "Unload model request failed : node is null";
                nvex = new NveException(message);
            }
            else if (!NativeMethodAccessors.UnloadModel(ni.NodeID))
            {
                const string message = "Unload model request failed for Node: ";
                nvex = new NveException(message + ni.NodeName + " node ID: " + ni.NodeID);
            }

            callback(nvex);
        }

        /// <summary>
        /// Set the AutoKill global flag
        /// </summary>
        /// <param name="ni">the node</param>
        /// <param name="SetAutoKill">Value to set</param>
        /// <param name="callback">Callback when the data has been updated</param>
        public void SetAutoKill(NodeItem ni, long SetAutoKill, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            NveException nvex = null;
            // The long is cast to int in an unchecked context, which keeps only the low 32 bits.
            // For example, 4294967297 becomes 1 and 2147483648 becomes -2147483648.
            if (!NativeMethodAccessors.SetAutoKill((int)SetAutoKill))
            {
                const string message = "Set Auto Kill request failed";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// StartDataLog
        /// </summary>
        /// <param name="nid">the node</param>
        /// <param name="logfile">File name to start logging to</param>
        /// <param name="callback">Callback when the data has been updated</param>
        public void StartDataLog(uint nid, string logfile, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;
            // Start and stop share one native data log command, and true selects start. logfile is
            // not checked here.
            if (!NativeMethodAccessors.DataLogCmd(nid, true, logfile))
            {
                const string message = "Start Data Log request failed";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// StopDataLog
        /// </summary>
        /// <param name="nid">the node</param>
        /// <param name="callback">Callback when the data has been updated</param>
        public void StopDataLog(uint nid, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;
            // false selects stop in the same native command that StartDataLog uses.
            if (!NativeMethodAccessors.DataLogCmd(nid, false, ""))
            {
                const string message = "Stop Data Log request failed";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// ConvertTmdToOtd
        /// </summary>
        /// <param name="tmdFileName">the filename to convert</param>
        /// <param name="callback">Callback when the data has been updated</param>
        public void ConvertTmdToOtd(string tmdFileName, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;
            // true selects the TMD to OTD conversion, while ConvertOtdToCsv passes false. The file
            // name is not checked here.
            if (!NativeMethodAccessors.DataLogConvertCmd(true, tmdFileName))
            {
                const string message = "Data Log Conversion request failed";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// ConvertOtdToCsv
        /// </summary>
        /// <param name="otdFileName">the filename to convert</param>
        /// <param name="callback">Callback when the data has been updated</param>
        public void ConvertOtdToCsv(string otdFileName, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;
            if (!NativeMethodAccessors.DataLogConvertCmd(false, otdFileName))
            {
                const string message = "Data Log Conversion request failed";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Build the GAP blocks
        /// </summary>
        /// <param name="csvFile">The CSV file (can be empty)</param>
        /// <param name="gapFile">Gap file</param>
        /// <param name="buildSimBlocks">Whether we should build _SIM blocks</param>
        /// <param name="createChassis">Whether we should build GapchassisToLayout</param>
        /// <param name="errorMessage">Err message(s), if any</param>
        /// <param name="callback">Callback for when we are done</param>
        public void GapBlockBuilder(string csvFile, string gapFile, bool buildSimBlocks, bool createChassis, out string errorMessage, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            // errorMessage is an out parameter filled by the native call, so the caller receives
            // it whether or not the build succeeded. A non-empty native message takes precedence
            // over the generic one.
            if (!NativeMethodAccessors.GapBlockBuilder(csvFile, gapFile, buildSimBlocks, createChassis, out errorMessage))
            {
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    nvex = new NveException(errorMessage);
                }
                else
                {
                    const string message = "Gap Block Builder failed";
                    nvex = new NveException(message);
                }
            }
            
            callback(nvex);
        }

        /// <summary>
        /// Run the Spreadsheet Tool
        /// </summary>
        /// <param name="tabLocation">The location of the .tab files, NOT including base model (plus "\mfsDBase")</param>
        /// <param name="gapFile">File to use</param>
        /// <param name="templateSpreadsheet">File to read from</param>
        /// <param name="newSpreadsheet">One to write to</param>
        /// <param name="useDesc">What columns to match, and in what order</param>
        /// <param name="matchDesc">What criteria to match on</param>
        /// <param name="copyFormatting">True if we should copy formatting from the template file</param>
        /// <param name="numMissing">Number of CSVs that were not found (out)</param>
        /// <param name="errorMessage">Any error messages (out)</param>
        /// <param name="callback">Callback to indicate completion</param>
        public void RunSpreadsheetTool(string tabLocation, string gapFile, string templateSpreadsheet,
            string newSpreadsheet, bool useDesc, bool useUnits, bool useGroup, bool useUsage, bool useChannelNumber,
            bool matchDesc, bool matchBlockName, bool matchCatName, bool matchGroup, bool matchUnits, bool matchUsage,
            bool copyFormatting, ref uint numMissing, out string errorMessage, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.RunSpreadsheetTool(tabLocation, gapFile, templateSpreadsheet, newSpreadsheet,
                useDesc, useUnits, useGroup, useUsage, useChannelNumber, matchDesc, matchBlockName, matchCatName,
                matchGroup, matchUnits, matchUsage, copyFormatting, ref numMissing, out errorMessage))
            {
                // The exception carries the native error text unchanged. numMissing is passed by
                // ref, so the native call sees the caller's value and any change it makes reaches
                // the caller.
                nvex = new NveException(errorMessage);
            }
            
            callback(nvex);
        }

        /// <summary>
        /// Run the Tab 2 Gap Conversion tool
        /// </summary>
        /// <param name="tabFolders">Directories that will be explored for .tab files</param>
        /// <param name="gapFiles">gaps.unv triplet file(s)</param>
        /// <param name="isUpdate">Whether we should update the gaps.unv and save ourselves</param>
        /// <param name="gapModelName">If set, updates the GAP model name and channel numbers</param>
        /// <param name="cdrName">If set, updates the cdr reference in the gaps.unv</param>
        /// <param name="noDefaults">If true, don't save any block(s) with default values</param>
        /// <param name="spreadsheetName">If set, output a spreadsheet to the given location</param>
        /// <param name="interfaceFile">Option to get descriptions, etc from a CSV or XLSX spreadsheet</param>
        /// <param name="errorMessage">Contains error string</param>
        /// <param name="warningMessage">Contains warning string</param>
        public void BuildGapToGap(Collection<string> tabFolders, Collection<string> gapFiles, bool isUpdate, string gapModelName,
            string cdrName, bool noDefaults, string spreadsheetName, string interfaceFile, bool useDescription, bool useUnits,
            bool useGroup, bool useUsage, bool useChannelNumber, bool useCForTempUnits, out string errorMessage, out string warningMessage)
        {
            // This method has no callback and creates no NveException. Results come back only
            // through the two out strings.
            NativeMethodAccessors.BuildGapToGap(tabFolders, gapFiles, isUpdate, gapModelName, cdrName, noDefaults, spreadsheetName,
                interfaceFile, useDescription, useUnits, useGroup, useUsage, useChannelNumber, useCForTempUnits, out errorMessage, out warningMessage);
        }

        /// <summary>
        /// Enter the override mode
        /// </summary>
        /// <param name="nid">The node ID to start override at</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void EnterOverrideRangesMode(uint nid, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.EnterOverrideRangesMode(nid))
            {
                const string message = "Enter Override Ranges Mode failed";
                nvex = new NveException(message);
            }
            callback(nvex);
        }

        /// <summary>
        /// Exit the override mode
        /// </summary>
        /// <param name="nid">The node ID to stop override at</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void ExitOverrideRangesMode(uint nid, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.ExitOverrideRangesMode(nid))
            {
                const string message = "Exit Override Ranges Mode failed";
                nvex = new NveException(message);
            }
            callback(nvex);
        }

        /// <summary>
        /// Enter the serial analyzer mode
        /// </summary>
        /// <param name="nid">The node ID to start serial analyzer at</param>
        /// <param name="callback">Called when the request is performed</param>
        public void EnterSerialAnalyzerMode(uint nid, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.EnterSerialAnalyzerMode(nid))
            {
                const string message = "Enter serial analyzer Mode failed";
                nvex = new NveException(message);
            }
            callback(nvex);
        }

        /// <summary>
        /// Exit the serial analyzer mode
        /// </summary>
        /// <param name="nid">The node ID to stop serial analyzer at</param>
        /// <param name="callback">Called when the request is performed</param>
        public void ExitSerialAnalyzerMode(uint nid, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.ExitSerialAnalyzerMode(nid))
            {
                const string message = "Exit serial analyzer Mode failed";
                nvex = new NveException(message);
            }
            callback(nvex);
        }

        /// <summary>
        /// Save the EE file
        /// </summary>
        /// <param name="nid">The node ID to save EE</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void SaveEE(uint nid, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.SaveEE(nid))
            {
                const string message = "Save EE request failed";
                nvex = new NveException(message);
            }
            callback(nvex);
        }

        /// <summary>
        /// Unload the DLL.
        /// </summary>
        /// <param name="nid">The node ID to Unload the DLL</param>
        /// <param name="callback">Called when the request is performed</param>
        public void UnloadDll(uint nid, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.UnloadDll(nid))
            {
                const string message = "Unload dll request failed";
                nvex = new NveException(message);
            }
            callback(nvex);
        }

        /// <summary>
        /// Reload the DLL.
        /// </summary>
        /// <param name="nid">The node ID to reload the DLL</param>
        /// <param name="callback">Called when the request is performed</param>
        public void ReloadDll(uint nid, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.ReloadDll(nid))
            {
                const string message = "Reload dll request failed";
                nvex = new NveException(message);
            }
            callback(nvex);
        }

        /// <summary>
        /// DeleteEE
        /// </summary>
        /// <param name="nid">The node ID to delete</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void DeleteEE(uint nid, Action<NveException> callback)
        { 
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            NveException nvex = null;

            if (!NativeMethodAccessors.DeleteEE(nid))
            {
                const string message = "Delete EE request failed";
                nvex = new NveException(message);
            }
            callback(nvex);
        }

        /// <summary>
        /// Start a single node
        /// </summary>
        /// <param name="ni">the node to start</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void StartNode(NodeItem ni, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            NveException nvex = null;

            if (ni == null)
            {
                const string message = "Start node request failed : node is null";
                nvex = new NveException(message);
            }
            else
            {
                // The node's cached variable lists are dropped before the start attempt, so list
                // requests made after the start read fresh data. The cache is dropped even if the
                // start then fails.
                ClearThisNodesVars(ni.NodeID);
                if (!ni.StartNode())
                {
                    const string message = "Failed to start ";
                    nvex = new NveException(message + ni.NodeName + " node ID: " + ni.NodeID);
                }
            }

            callback(nvex);
        }

        /// <summary>
        /// Restart a single node
        /// </summary>
        /// <param name="ni">the node to restart</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void RestartNode(NodeItem ni, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            NveException nvex = null;

            if (ni == null)
            {
                const string message = "Restart node request failed : node is null";
                nvex = new NveException(message);
            }
            else
            {
                // As in StartNode, the cache is dropped before the restart, whether or not the
                // restart succeeds.
                ClearThisNodesVars(ni.NodeID);
                if (!ni.RestartNode())
                {
                    const string message = "Failed to restart ";
                    nvex = new NveException(message + ni.NodeName + " node ID: " + ni.NodeID);
                }
            }

            callback(nvex);
        }

        /// <summary>
        /// Start all nodes via the project
        /// </summary>
        /// <param name="callback">Called when the request is performed</param> 
        public void StartAllNodes(Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            NveException nvex = null;
            // All cached lists are dropped before the project start, whether or not it succeeds.
            ClearNodeVars();
            
            if (!NativeMethodAccessors.StartNode(0))
            {
                const string message = "Failed to start project";
                nvex = new NveException(message);
            }
            callback(nvex);
        }

        /// <summary>
        /// Start the enabled comms for all GAP nodes
        /// </summary>
        /// <param name="callback">Called when the request is performed</param> 
        public void StartCommsAllNodes(Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            NveException nvex = null;
            if (!NativeMethodAccessors.StartCommsAllNodes())
            {
                const string message = "Failed to start enabled comms for all GAP nodes";
                nvex = new NveException(message);
            }
            callback(nvex);
        }

        /// <summary>
        /// Stops the currently running comms for all GAP nodes
        /// </summary>
        /// <param name="callback">Called when the request is performed</param> 
        public void StopCommsAllNodes(Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            NveException nvex = null;
            if (!NativeMethodAccessors.StopCommsAllNodes())
            {
                const string message = "Failed to stop running comms for all GAP nodes";
                nvex = new NveException(message);
            }
            callback(nvex);
        }

        /// <summary>
        /// Deletes all continious datalog(s) for Gap nodes via the SimBuilder project
        /// </summary>
        /// <param name="callback">Called when the request is performed</param> 
        public void DeleteAllDlogsCommand(Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            NveException nvex = null;
            if (!NativeMethodAccessors.DeleteAllDlogsCommand())
            {
                const string message = "Failed to delete all continious datalogs for all GAP nodes";
                nvex = new NveException(message);
            }
            callback(nvex);
        }

        /// <summary>
        /// Checks to see if the NodeStartupThread(s) are running on the control nodes. !This is currently not used or supported.!
        /// </summary>   
        public bool GetStartNodesThreadsRunning()
        {
            return NativeMethodAccessors.GetStartNodesThreadsRunning();
        }

        /// <summary>
        /// Shutdown a single node
        /// </summary>
        /// <param name="ni">The node to shut down</param>
        /// <param name="callback">Called when the request is performed</param> 
        public void ShutdownNode(NodeItem ni, Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            NveException nvex = null;

            if (ni == null)
            {
                const string message = "Shutdown request failed : node is null";
                nvex = new NveException(message);
            }
            else if (!NativeMethodAccessors.SendShutdownReq(ni.NodeID))
            {
                const string message = "Failed to shutdown ";
                nvex = new NveException(message + ni.NodeName + " node ID: " + ni.NodeID);
            }

            callback(nvex);
        }

        /// <summary>
        /// Shutdown all nodes via the project
        /// </summary>
        /// <param name="callback">Called when the request is performed</param> 
        public void ShutdownAllNodes(Action<NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            NveException nvex = null;
            
            if (!NativeMethodAccessors.SendShutdownReq(0))
            {
                const string message = "Failed to shutdown project";
                nvex = new NveException(message);
            }

            callback(nvex);
        }

        /// <summary>
        /// Get the variables list for the ni
        /// </summary>
        /// <param name="ni">the node</param>
        /// <param name="reLoad">T/F deep reload</param>
        /// <param name="callback">Callback when the data is retrieved</param>
        public void GetGapVarsList(NodeItem ni, bool reLoad, Action<Collection<GapVar>, NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            NveException nvex;
            Collection<GapVar> gapVars;
            if (ni == null)
            {
                const string message = "Get GAP variables request failed : node is null";
                nvex = new NveException(message);
                // A non-null empty collection is passed along with the error, so callbacks can
                // iterate it without a null check.
                gapVars = new Collection<GapVar>();
            }
            else
            {
                gapVars = GetNodeGapVars(ni.NodeID, reLoad, out nvex);
            }

            callback(gapVars, nvex);
        }

        /// <summary>
        /// Get variable's value by the index
        /// </summary>
        /// <param name="nid">node ID</param>
        /// <param name="index">variable's index</param>
        /// <returns>variable's value</returns>
        public string GetGapValueByIndex(uint nid, int index)
        {
            return NativeMethodAccessors.GetGapValue(nid, index);
        }

        /// <summary>
        /// Set variable's value by the index
        /// </summary>
        /// <param name="nid">node ID</param>
        /// <param name="index">variable's index</param>
        /// <param name="newVal">variable's new value</param>
        public bool SetGapValueByIndex(uint nid, int index, string newVal)
        {
            return NativeMethodAccessors.SetGapVarByIndex(nid, index, newVal);
        }

        /// <summary>
        /// Try to step to a different model block by BlockName
        /// </summary>
        /// <param name="szBlockName">Block Name(ex: t_NCELL01_SWAN1-02)</param>
        /// <param name="szGapName">Bus Name(ex: A328GAP)</param>
        /// <param name="errorMessage">Blank on success</param>
        public bool GoToBlockByName(string szBlockName, string szGapName, out string errorMessage)
        {
            return NativeMethodAccessors.GoToBlockByName(szBlockName, szGapName, out errorMessage);
        }

        /// <summary>
        /// Gets the I/O variables list for the ni
        /// </summary>
        /// <param name="ni">the node</param>
        /// <param name="bReLoad">whether to reload</param>
        /// <param name="varType">switch in, switch out, xref in, xref out</param>
        /// <param name="callback">Callback when the data is retrieved</param>
        public void GetIOVarsList(NodeItem ni, bool bReLoad, EnControlVar varType, Action<Collection<IOVar>, NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            NveException nvex = null;
            // The list starts empty, so a null node or a varType not handled by the switch still
            // passes a non-null collection. An unhandled varType also passes a null error.
            var ioVars = new Collection<IOVar>();
            if (ni == null)
            {
                const string message = "Get IO variables request failed : node is null";
                nvex = new NveException(message);
            }
            else
            {
                switch (varType)
                {
                    case EnControlVar.SWIN:
                        ioVars = GetNodeIOVarsInSw(ni.NodeID, bReLoad, out nvex);
                        break;

                    case EnControlVar.SWOUT:
                        ioVars = GetNodeIOVarsOutSw(ni.NodeID, bReLoad, out nvex);
                        break;

                    case EnControlVar.XREFIN:
                        ioVars = GetNodeIOVarsXrefIn(ni.NodeID, bReLoad, out nvex);
                        break;

                    case EnControlVar.XREFOUT:
                        ioVars = GetNodeIOVarsXrefOut(ni.NodeID, bReLoad, out nvex);
                        break;
                }
            }

            callback(ioVars, nvex);
        }

        /// <summary>
        /// Gets the Comms Names list for the ni
        /// </summary>
        /// <param name="ni">the node</param>
        /// <param name="callback">Callback when the data is retrieved</param>
        public static void GetCommsNamesList(NodeItem ni, Action<List<string>, NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            NveException nvex;
            var namesCollection = new List<string>();
            if (ni == null)
            {
                const string message = "Get comms names request failed : node is null";
                nvex = new NveException(message);
            }
            else
            {
                // GetNodeCommsNames always reports a null error, so for a non-null node the
                // callback receives null.
                namesCollection = GetNodeCommsNames(ni.NodeID, out nvex);
            }

            callback(namesCollection, nvex);
        }

        /// <summary>
        /// Gets the Run State status of the nodes
        /// </summary>
        /// <returns>RunState</returns>
        public int GetRunState()
        {
            return NativeMethodAccessors.GetRunState();
        }

        /// <summary>
        /// Gets the Max Real Time Factor of the nodes
        /// </summary>
        /// <returns>RealTimePct</returns>
        public uint GetRealTimePct()
        {
            return NativeMethodAccessors.GetRealTimePct();
        }

        /// <summary>
        /// Gets the Avg Real Time Factor of the nodes
        /// </summary>
        /// <returns>RunSpeedEnum</returns>
        public uint GetRunSpeedEnum()
        {
            return NativeMethodAccessors.GetRunSpeedEnum();
        }

        /// <summary>
        /// Get SWIN input value
        /// </summary>
        /// <param name="nid">id of the node</param>
        /// <param name="index">the switch index</param>
        /// <param name="ovrd">if the switch has been ovverided to a different value</param>
        /// <returns>the current value for the input switch</returns>
        public string GetGapInSw(uint nid, int index, out int ovrd)
        {
            return NativeMethodAccessors.GetGapInSwValue(nid, index, out ovrd);
        }

        /// <summary>
        /// Set SWIN input value
        /// </summary>
        /// <param name="cv">the switch variable to set</param>
        /// <returns>success T/F</returns>
        public bool SetGapInSw(IOVar cv)
        {
            if (cv == null)
            {
                throw new ArgumentNullException(nameof(cv));
            }
            
            // cv supplies the node, the index, the value and the override flag, so the IOVar must
            // carry the index the list was built with.
            return NativeMethodAccessors.SetGapInSwByIndex(cv.NodeID, cv.Index, cv.VarValue, cv.Override);
        }

        /// <summary>
        /// Get SWOUT input value
        /// </summary>
        /// <param name="nid">id of the node</param>
        /// <param name="index">the switch index</param>
        /// <param name="ovrd">if the switch has been ovverided to a different value</param>
        /// <returns>the current value for the input switch</returns>
        public string GetGapOutSw(uint nid, int index, out int ovrd)
        {
            return NativeMethodAccessors.GetGapOutSwValue(nid, index, out ovrd);
        }

        /// <summary>
        /// Set SWOUT input value
        /// </summary>
        /// <param name="cv">the switch variable to set</param>
        /// <returns>success T/F</returns>
        public bool SetGapOutSw(IOVar cv)
        {
            if (cv == null)
            {
                throw new ArgumentNullException(nameof(cv));
            }
            
            // As with SetGapInSw, every argument comes from cv.
            return NativeMethodAccessors.SetGapOutSwByIndex(cv.NodeID, cv.Index, cv.VarValue, cv.Override);
        }

        /// <summary>
        /// FreezeAllIoSwitches on a node
        /// </summary>
        /// <param name="nid">the id of the node</param>
        /// <param name="ioType">which switches to freeze</param>
        /// <returns>success T/F</returns>
        public bool FreezeAllIoSwitches(uint nid, string ioType)
        {
            return NativeMethodAccessors.FreezeAllIoSwitches(nid, ioType);
        }

        /// <summary>
        /// ClearAllIoSwitches on a node
        /// </summary>
        /// <param name="nid">the id of the node</param>
        /// <param name="ioType">which switches to clear</param>
        /// <returns>success T/F</returns>
        public bool ClearAllIoSwitches(uint nid, string ioType)
        {
            return NativeMethodAccessors.ClearAllIoSwitches(nid, ioType);
        }

        /// <summary>
        /// Deletes Dlog
        /// </summary>
        /// <param name="nid">the id of the node</param>
        /// <returns>success T/F</returns>
        public bool DeleteDlogs(uint nid)
        {
            return NativeMethodAccessors.DeleteDlogs(nid);
        }

        /// <summary>
        /// CanXlsxLoad
        /// </summary>
        /// <param name="nid">the id of the node</param>
        /// <returns>success T/F</returns>
        public bool CanXlsxLoad(uint nid)
        {
            return NativeMethodAccessors.CanlXlsxLoad(nid);
        }

        /// <summary>
        /// Populate the data needed for AT Scripting 
        /// </summary>
        /// <param name="dataLoaded">If the data has been loaded</param>
        /// <param name="niList">All nodes</param>
        /// <exception cref="NveException">NVEX</exception>
        public void PopulateATScriptData(bool dataLoaded, Collection<NodeItem> niList)
        {
            // This runs before the dataLoaded check, so a call with false leaves every script list
            // empty.
            ScriptData.ClearCollections();

            if (!dataLoaded)
            {
                return;
            }

            // niList must not be null when dataLoaded is true, because foreach over null throws
            // NullReferenceException.
            foreach (var ni in niList)
            {
                var eType = ni.NodeType;
                // Only AT and GAP node types contribute entries, and all other types are skipped
                // entirely. Position i in each script list therefore refers to the i-th qualifying
                // node, not the i-th node in niList.
                if ((eType != EvwNodeType.AT_NODE) &&
                    (eType != EvwNodeType.GAP_NODE) &&
                    (eType != EvwNodeType.GAP_NODE_ONLY))
                {
                    continue;
                }

                // 0 gapvarlist
                GetGapVarsList(ni, true,
                    (item, error) =>
                    {
                        // Every request method used here calls its callback before returning, so
                        // the script lists fill in node order. If a request reports an error, this
                        // node gets no entry in the matching lists. That shifts the positions of
                        // later nodes and makes the count check at the end fail.
                        if (error != null)
                        {
                            NveException.HandleNodeDataException(error, true);
                        }
                        else
                        {
                            // The tunable names form a subset of the full list, in the same order.
                            var newgapvarlist = new ObservableCollection<string>();
                            var newgaptunelist = new ObservableCollection<string>();

                            foreach (var var in item)
                            {
                                newgapvarlist.Add(var.VarName);
                                if (var.IsTunable)
                                    newgaptunelist.Add(var.VarName);
                            }

                            ScriptData.Instance.VariableListsGAP.Add(newgapvarlist);
                            ScriptData.Instance.VariableListsGAPTune.Add(newgaptunelist);
                        }
                    });

                // 1 inswitchlist
                GetIOVarsList(ni, true, EnControlVar.SWIN,
                    (item, error) =>
                    {
                        if (error != null)
                        {
                            NveException.HandleNodeDataException(error, true);
                        }
                        else
                        {
                            var newswinlist = new ObservableCollection<string>();
                            var newswinlist2 = new List<string>();
                            var newdictextra = new Dictionary<string, string>();

                            foreach (var var in item)
                            {
                                newswinlist.Add(var.VarName);
                                // The no-spaces list holds the same names in the same order,
                                // reduced to ASCII with no whitespace. The example in the comment
                                // below becomes "Meter1-_t_FR_PSL_UNIT-01".
                                var foo = var.VarName;
                                // strip out non-ASCII characters and spaces e.g. "Meter 1 - _t_FR_PSL_UNIT-01 输出"
                                foo = Regex.Replace(foo, @"[^\u0000-\u007F]+", string.Empty);
                                // Whitespace is removed after the non-ASCII pass, so spaces left
                                // beside the removed characters also go.
                                foo = Regex.Replace(foo, @"\s+", string.Empty);
                                newswinlist2.Add(foo);
                                try
                                {
                                    // The map works in both directions, name to extra and extra to
                                    // name, and is upper-cased so lookups can ignore case.
                                    // Dictionary.Add throws ArgumentException on a duplicate key.
                                    // That happens when a name or an extra value repeats, or when
                                    // a name equals its own extra value. If the first Add
                                    // succeeded before the second threw, that half of the pair
                                    // stays in the map.
                                    newdictextra.Add(var.VarName.ToUpper(), var.Extra.ToUpper());
                                    newdictextra.Add(var.Extra.ToUpper(), var.VarName.ToUpper());
                                }
                                catch (System.ArgumentException argumentException)
                                {
                                    NativeMethodAccessors.NLogW($"Bad data on line {newswinlist.Count}" +
                                                               $" of the spreadsheet for node {ni.NodeName}." +
                                                               " Run the spreadsheet utility to fix." +
                                                               argumentException.Message);
                                }
                            }
                            // The extra map, the name list and the no-spaces list are appended
                            // together, which keeps their positions aligned per node.
                            ScriptData.Instance.VariableMapsInSwExtra.Add(newdictextra);
                            ScriptData.Instance.VariableListsInSw.Add(newswinlist);
                            ScriptData.Instance.VariableListsInSwNoSpaces.Add(newswinlist2);
                        }
                    });

                // 2 outswitchlist
                GetIOVarsList(ni, true, EnControlVar.SWOUT,
                    (item, error) =>
                    {
                        if (error != null)
                        {
                            NveException.HandleNodeDataException(error, true);
                        }
                        else
                        {
                            var newswoutlist = new ObservableCollection<string>();
                            var newswoutlist2 = new List<string>();
                            var newdictextra = new Dictionary<string, string>();

                            foreach (var var in item)
                            {
                                newswoutlist.Add(var.VarName);
                                var foo = var.VarName;
                                // strip out non-ASCII characters and spaces e.g. "Meter 1 - _t_FR_PSL_UNIT-01 输出"
                                foo = Regex.Replace(foo, @"[^\u0000-\u007F]+", string.Empty);
                                foo = Regex.Replace(foo, @"\s+", string.Empty);
                                newswoutlist2.Add(foo);
                                try
                                {
                                    // Follows the same two-way upper-case map and duplicate-key
                                    // behaviour as for input switches.
                                    newdictextra.Add(var.VarName.ToUpper(), var.Extra.ToUpper());
                                    newdictextra.Add(var.Extra.ToUpper(), var.VarName.ToUpper());
                                }
                                catch (System.ArgumentException argumentException)
                                {
                                    // The line reported is again the 1-based position of the
                                    // current output switch.
                                    NativeMethodAccessors.NLogW($"Bad data on line {newswoutlist.Count}" +
                                        $" of the spreadsheet for node {ni.NodeName}." +
                                        " Run the spreadsheet utility to fix." +
                                        argumentException.Message);
                                }
                            }
                            ScriptData.Instance.VariableListsOutSw.Add(newswoutlist);
                            ScriptData.Instance.VariableListsOutSwNoSpaces.Add(newswoutlist2);
                            ScriptData.Instance.VariableMapsOutSwExtra.Add(newdictextra);
                        }
                    });

                // 3 xreflistin
                GetIOVarsList(ni, true, EnControlVar.XREFIN,
                    (item, error) =>
                    {
                        if (error != null)
                        {
                            NveException.HandleNodeDataException(error, true);
                        }
                        else
                        {
                            var newxinswlist = new ObservableCollection<string>();

                            foreach (var var in item)
                            {
                                newxinswlist.Add(var.VarName);
                            }

                            ScriptData.Instance.VariableListsXrefInSw.Add(newxinswlist);
                        }
                    });
                
                // 4 xreflistout
                GetIOVarsList(ni, true, EnControlVar.XREFOUT,
                    (item, error) =>
                    {
                        if (error != null)
                        {
                            NveException.HandleNodeDataException(error, true);
                        }
                        else
                        {
                            var newxoutswlist = new ObservableCollection<string>();

                            foreach (var var in item)
                            {
                                newxoutswlist.Add(var.VarName);
                            }

                            ScriptData.Instance.VariableListsXrefOutSw.Add(newxoutswlist);
                        }
                    });

                // 5 commslist (All entries and non-entries)
                GetCommsNamesList(ni,
                    (item, error) =>
                    {
                        if (error != null)
                        {
                            NveException.HandleNodeDataException(error, true);
                        }
                        else
                        {
                            // The full comms list always begins with these two fixed entries,
                            // followed by the node's names. For example, names "", "P1", "P1",
                            // "P2" give the Modbus list P1, P2 and the full list ALL_COMMS,
                            // SERVLINK, P1, P2.
                            var alist = new ObservableCollection<string>
                            {
                                "ALL_COMMS", "SERVLINK"
                            };

                            var newcommslist = new ObservableCollection<string>();
                            foreach (var commsname in item)
                            {
                                // Empty names and repeated names are dropped. The fixed entries
                                // are not checked against, so a node name equal to one of them
                                // appears twice in the full list.
                                if (!string.IsNullOrEmpty(commsname) && !newcommslist.Contains(commsname))
                                {
                                    newcommslist.Add(commsname);
                                    alist.Add(commsname);
                                }
                            }
                            ScriptData.Instance.VariableListsModbus.Add(newcommslist);
                            ScriptData.Instance.VariableListsAllComms.Add(alist);

                            // don't want to error out if one or more has comms, and one or more does not
                            if (ScriptData.Instance.VariableListsModbus.Count != ScriptData.Instance.VariableListsGAP.Count)
                            {
                                // Only one empty pair is added per node, so this evens out a
                                // difference of exactly one entry.
                                ScriptData.Instance.VariableListsModbus.Add(new ObservableCollection<string>());
                                ScriptData.Instance.VariableListsAllComms.Add(new ObservableCollection<string>());
                            }
                        }
                    });
            }

            // The check runs once, after all nodes have been processed. When it fails, the lists
            // stay as they were filled and the exception goes to the caller.
            if (InconsistentLengths())
                throw new NveException("All IAT variable lists must contain the same number of observable collections");


        }

        /// <summary>
        /// Returns true when any script list's count differs from the GAP list count. Each
        /// qualifying node is expected to add exactly one entry to every list compared here.
        /// </summary>
        private static bool InconsistentLengths()
        {
            return ScriptData.Instance.VariableListsGAP.Count != ScriptData.Instance.VariableListsGAPTune.Count ||
                ScriptData.Instance.VariableListsGAP.Count != ScriptData.Instance.VariableListsInSw.Count ||
                ScriptData.Instance.VariableListsGAP.Count != ScriptData.Instance.VariableListsInSwNoSpaces.Count ||
                ScriptData.Instance.VariableListsGAP.Count != ScriptData.Instance.VariableListsAllComms.Count ||
                ScriptData.Instance.VariableListsGAP.Count != ScriptData.Instance.VariableListsModbus.Count ||
                ScriptData.Instance.VariableListsGAP.Count != ScriptData.Instance.VariableListsOutSw.Count ||
                ScriptData.Instance.VariableListsGAP.Count != ScriptData.Instance.VariableListsOutSwNoSpaces.Count ||
                ScriptData.Instance.VariableListsGAP.Count != ScriptData.Instance.VariableListsXrefInSw.Count ||
                ScriptData.Instance.VariableListsGAP.Count != ScriptData.Instance.VariableListsXrefOutSw.Count;
        }

        /// <summary>
        /// Read the node's egd definition
        /// </summary>                         
        /// <param name="nid">the node</param>                     
        /// <returns>T/F if egd definition was correctly read</returns>
        public bool ReadEgdDefinition(uint nid)
        {
            return NativeMethodAccessors.ReadEgdDefinition(nid);
        }

        /// <summary>
        /// Get Producer value for an index
        /// </summary>                         
        /// <param name="nid">the node</param>
        /// <param name="index">the index into the producers</param>                     
        /// <returns>string representation of value</returns>
        public string GetEgdProducerValue(uint nid, int index)
        {
            // The extra out value from the native call is discarded, and only the string is
            // returned.
            return NativeMethodAccessors.GetEgdProducerValue(nid, index, out _);
        }

        /// <summary>
        /// Get Consumer value for an index
        /// </summary>                         
        /// <param name="nid">the node</param>                    
        /// <param name="index">the index into the consumers</param>
        /// <returns>string representation of value</returns>
        public string GetEgdConsumerValue(uint nid, int index)
        {
            return NativeMethodAccessors.GetEgdConsumerValue(nid, index, out _);
        }

        /// <summary>
        /// Get The Egd FileName and Ip's
        /// </summary>
        /// <param name="nid">the id of the node</param>
        /// <param name="bReLoad">whether to reload</param>
        /// <param name="callback">callback for after we asynchronously get the data</param>
        public void GetEgdModelInfo(uint nid, bool bReLoad, Action<Collection<ControlVar>, Collection<ControlVar>, string, int, int, int, int, int, bool, NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            // Model name, port and the other settings come straight from the native call and are
            // passed to the callback unchanged. The two variable counts are used only to size the
            // list reads below.
            NativeMethodAccessors.GetEgdModelInfo(nid, out var modelName, out var egdPort, 
                out var producerMulticastTTL, out var numProducerVars, out var numConsumerVars, 
                out var usePIDforConsumerSequenceNumber, out var consumerTimeoutMS, out var egdSetting, out var altConsumerIP);
                // Producers are read first. When they fail, the consumers are not read, and the
                // callback gets an empty consumer collection along with the producer error.
                var producerCollection = GetEgdProducerList(nid, numProducerVars, bReLoad, out var nvex);
                var consumerCollection = new Collection<ControlVar>();
                
                // don't read the consumers if we don't have to.
                if (nvex == null)
                {
                    consumerCollection = GetEgdConsumerList(nid, numConsumerVars, bReLoad, out nvex);
                }
            callback(producerCollection, consumerCollection, modelName, egdPort, producerMulticastTTL,
                usePIDforConsumerSequenceNumber, consumerTimeoutMS, egdSetting, altConsumerIP, nvex);
        }

        /// <summary>
        /// Get The Egd File and Ip's
        /// </summary>
        /// <param name="nid">the id of the node</param>
        /// <param name="callback">callback for after we asynchronously get the data</param>
        public void GetEgdControlInfo(uint nid, Action<string, int, int, int, bool, NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            NativeMethodAccessors.GetEgdControlInfo(nid, out var modelName, out var egdPort, 
                out var producerMulticastTTL, out var usePIDforConsumerSequenceNumber, 
                out var altConsumerIP);
            // The error argument passed to the callback is always null.
            callback(modelName, egdPort, producerMulticastTTL, usePIDforConsumerSequenceNumber, altConsumerIP, null);

        }

        /// <summary>
        /// Get Egd Status Information
        /// </summary>
        /// <param name="nid">the node id</param>
        /// <param name="callback">callback for after we asynchronously get the data</param>
        public void GetEgdStatus(uint nid, Action<string, bool, string, bool, string, string, int, NveException> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            NveException nvex = null;
            // The out values go to the callback even when the call fails, so callers should ignore
            // them whenever the error is non-null.
            if (!NativeMethodAccessors.GetEgdStatus(nid, out var szActiveEgdDefinitionFile, out var bDefBoxesPresent, out var szConsumerIP,
                    out var bConsumerReceivedPacket, out var szConsumerPacketTimeString, out var szConsumerPacketErrors,
                    out var nLogID_ProducerCounter))
            {
                nvex = new NveException("Failed to get the EGD status data");
            }

            callback(szActiveEgdDefinitionFile, bDefBoxesPresent, szConsumerIP, bConsumerReceivedPacket, szConsumerPacketTimeString, szConsumerPacketErrors, nLogID_ProducerCounter, nvex);
        }

        /// <summary>
        /// Get XrefIn input value
        /// </summary>
        /// <param name="nid">id of the node</param>
        /// <param name="index">the Xref index</param>
        /// <param name="ovrd">if the Xref has been ovverided to a different value</param>
        /// <returns>the current value for the input Xref</returns>
        public string GetGapXrefIn(uint nid, int index, out int ovrd)
        {
            return NativeMethodAccessors.GetGapXrefInValue(nid, index, out ovrd);
        }

        /// <summary>
        /// Set XrefIn input value
        /// </summary>
        /// <param name="cv">the Xref variable to set</param>
        /// <returns>success T/F</returns>
        public bool SetGapXrefIn(IOVar cv)
        {
            if (cv == null)
            {
                throw new ArgumentNullException(nameof(cv));
            }
            
            // As with SetGapInSw, every argument comes from cv.
            return NativeMethodAccessors.SetGapXrefInByIndex(cv.NodeID, cv.Index, cv.VarValue, cv.Override);
        }

        /// <summary>
        /// Get XrefOut value
        /// </summary>
        /// <param name="nid">id of the node</param>
        /// <param name="index">the Xref index</param>
        /// <param name="ovrd">if the Xref has been ovverided to a different value</param>
        /// <returns>the current value for the output Xref</returns>
        public string GetGapXrefOut(uint nid, int index, out int ovrd)
        {
            return NativeMethodAccessors.GetGapXrefOutValue(nid, index, out ovrd);
        }
        
        /// <summary>
        /// Set XrefOut value
        /// </summary>
        /// <param name="cv">the Xref variable to set</param>
        /// <returns>success T/F</returns>
        public bool SetGapXrefOut(IOVar cv)
        {
            if (cv == null)
            {
                throw new ArgumentNullException(nameof(cv));
            }
            
            return NativeMethodAccessors.SetGapXrefOutByIndex(cv.NodeID, cv.Index, cv.VarValue, cv.Override);
        }

        /// <summary>
        /// Gets Platform name from dll
        /// </summary>
        /// <param name="cid">The Controller ID</param>
        /// <param name="value">output platform string</param>
        /// <returns>Returns false if no data could be found.</returns>
        public bool GetPlatformName(uint cid, out string value)
        {
            return NativeMethodAccessors.GetPlatformName(cid, out value);
        }

        /// <summary>
        /// Follows the same form as GetThisPIDWait: it returns whether a value was obtained, with
        /// the wait time in value.
        /// </summary>
        public bool GetLongestPIDWait(uint cid, out double value)
        {
            return NativeMethodAccessors.GetLongestPIDWait(cid, out value);
        }

        /// <summary>
        /// Get This PID Wait
        /// </summary>
        /// <param name="cid">id of the Node</param>
        /// <param name="value">Pid Wait time value</param>
        /// <returns>T/F data was gotten</returns>
        public bool GetThisPIDWait(uint cid, out double value)
        {
            return NativeMethodAccessors.GetThisPIDWait(cid, out value);
        }

        /// <summary>
        /// Get Last PID Wait
        /// </summary>
        /// <param name="cid">id of the Node</param>
        /// <param name="value">Pid Wait time value</param>
        /// <returns>T/F data was gotten</returns>
        public bool GetLastPIDWait(uint cid, out double value)
        {
            return NativeMethodAccessors.GetLastPIDWait(cid, out value);
        }

        /// <summary>
        /// Get AT tasks
        /// </summary>
        /// <param name="cid">id of the Node</param>
        /// <returns>AT tasks</returns>
        public Collection<TaskItem> GetAtTasks(uint cid)
        {
            return NativeMethodAccessors.GetAtTasks(cid);
        }

        /// <summary>
        /// Get GTS Code Version
        /// </summary>
        /// <param name="cid">id of the Node</param>
        /// <param name="value">version id string(s)</param>
        /// <returns>T/F data was gotten</returns>
        public bool GetCoderVersion(uint cid, out string value)
        {
            return NativeMethodAccessors.GetCoderVersion(cid, out value);
        }

        /// <summary>
        /// GetMR_R
        /// </summary>
        /// <param name="cid">Controller ID</param>
        /// <param name="slot">slot index</param>
        /// <param name="value">value of the float</param>
        /// <returns>True/False</returns>
        public bool GetMR_R(uint cid, uint slot, out string value)
        {
            return NativeMethodAccessors.GetMR_R(cid, slot, out value);
        }

        /// <summary>
        /// GetMR_I
        /// </summary>
        /// <param name="cid">Controller ID</param>
        /// <param name="slot">slot index</param>
        /// <param name="value">value of the int</param>
        /// <returns>True/False</returns>
        public bool GetMR_I(uint cid, uint slot, out string value)
        {
            return NativeMethodAccessors.GetMR_I(cid, slot, out value);
        }

        /// <summary>
        /// GetMR_B
        /// </summary>
        /// <param name="cid">Controller ID</param>
        /// <param name="slot">slot index</param>
        /// <param name="value">value of the bool/bit</param>
        /// <returns>True/False</returns>
        public bool GetMR_B(uint cid, uint slot, out string value)
        {
            return NativeMethodAccessors.GetMR_B(cid, slot, out value);
        }


        /// <summary>
        /// SetMRReq
        /// </summary>
        /// <param name="cid">The Controller ID</param>
        /// <param name="index">record slot referenced</param>
        /// <param name="slot">record slot</param>
        /// <returns>success T/F</returns>
        public bool SetMr_RReq(uint cid, int index, uint slot)
        {
            // The type letter selects float, integer or bit records, matching GetMR_R, GetMR_I and
            // GetMR_B.
            return NativeMethodAccessors.SetMrReq(cid, index, 'R', slot);
        }

        /// <summary>
        /// Integer-record form of SetMr_RReq.
        /// </summary>
        public bool SetMr_IReq(uint cid, int index, uint slot)
        {
            return NativeMethodAccessors.SetMrReq(cid, index, 'I', slot);
        }

        /// <summary>
        /// Bit-record form of SetMr_RReq.
        /// </summary>
        public bool SetMr_BReq(uint cid, int index, uint slot)
        {
            return NativeMethodAccessors.SetMrReq(cid, index, 'B', slot);
        }

        /// <summary>
        /// GetNumMrR
        /// </summary>
        /// <param name="cid">The Controller ID</param>
        /// <returns>number of float records</returns>
        public int GetNumMrR(uint cid)
        {
            return NativeMethodAccessors.GetNumMrR(cid);
        }

        /// <summary>
        /// GetNumMrI
        /// </summary>
        /// <param name="cid">The Controller ID</param>
        /// <returns>number of integer records</returns>
        public int GetNumMrI(uint cid)
        {
            return NativeMethodAccessors.GetNumMrI(cid);
        }

        /// <summary>
        /// GetNumMrB
        /// </summary>
        /// <param name="cid">The Controller ID</param>
        /// <returns>number of bit/boolean records</returns>
        public int GetNumMrB(uint cid)
        {
            return NativeMethodAccessors.GetNumMrB(cid);
        }

        /// <summary>
        /// GetModbusStatus
        /// </summary>
        /// <param name="cid">The Controller ID</param>
        /// <param name="nIndex">if not 0 the index to the ModBus Device, else -1 for all</param> 
        /// <returns>Status of Modbus Device(s)</returns>
        public int GetModbusStatus(uint cid, int nIndex)
        {
            return NativeMethodAccessors.GetModbusStatus(cid, nIndex);
        }

        /// <summary>
        /// GetNumForcableAnalogs
        /// </summary>
        /// <param name="cid">The Controller id</param>
        /// <param name="nIndex">The index of the ModBus Device</param>
        /// <returns>Number of Forcable Analogs</returns>
        public int GetNumForcableAnalogs(uint cid, int nIndex)
        {
            return NativeMethodAccessors.GetNumForcableAnalogs(cid, nIndex);
        }

        /// <summary>
        /// GetNumForcableBooleans
        /// </summary>
        /// <param name="cid">The Controller id</param>
        /// <param name="nIndex">The index of the ModBus Device</param>
        /// <returns>Number of Forcable Booleans</returns>
        public int GetNumForcableBooleans(uint cid, int nIndex)
        {
            return NativeMethodAccessors.GetNumForcableBooleans(cid, nIndex);
        }

        /// <summary>
        /// GetForcableAnalogsOffset
        /// </summary>
        /// <param name="cid">The Controller id</param>
        /// <param name="nIndex">The index of the ModBus Device</param>
        /// <returns>Offset to first Forcable Analogs</returns>
        public int GetForcableAnalogsOffset(uint cid, int nIndex)
        {
            return NativeMethodAccessors.GetForcableAnalogsOffset(cid, nIndex);
        }

        /// <summary>
        /// GetForcableBooleansOffset
        /// </summary>
        /// <param name="cid">The Controller id</param>
        /// <param name="nIndex">The index of the ModBus Device</param>
        /// <returns>Offset to First Forcable Booleans</returns>
        public int GetForcableBooleansOffset(uint cid, int nIndex)
        {
            return NativeMethodAccessors.GetForcableBooleansOffset(cid, nIndex);
        }

        /// <summary>
        /// GetResolvedIP
        /// </summary>
        /// <param name="cid">The Controller id</param>
        /// <param name="nIndex">The index of the ModBus Device</param>
        /// <returns>IP Address as a String</returns>
        public string GetResolvedIP(uint cid, int nIndex)
        {
            return NativeMethodAccessors.GetResolvedIP(cid, nIndex);
        }

        /// <summary>
        /// Get the AT Running State
        /// </summary>
        /// <param name="cid">Controller ID</param>
        /// <returns>If it's running during AT run session</returns>
        public bool ATCommsRunning(uint cid)
        {
            // Only a native value of exactly 1 counts as running. Zero, negative and any other
            // values give false.
            return NativeMethodAccessors.ATCommsRunning(cid) == 1;
        }

        /// <summary>
        /// Get the AT Run Mode
        /// </summary>
        /// <param name="cid">Controller ID</param>
        /// <returns>EWVAT_RunMode</returns>
        public ATRunMode ATRunMode(uint cid)
        {
            // The int is cast without a range check, so a value with no named member comes through
            // as an unnamed ATRunMode value.
            return (ATRunMode)NativeMethodAccessors.ATRunMode(cid);
        }

        /// <summary>
        /// Get the AT AllEnabledModbusOn
        /// </summary>
        /// <param name="cid">Controller ID</param>
        /// <returns>1 on 0 off</returns>
        public int AllEnabledModbusOn(uint cid)
        {
            return NativeMethodAccessors.AllEnabledModbusOn(cid);
        }

        /// <summary>
        /// Get the AT AllEnabledModbusOff
        /// </summary>
        /// <param name="cid">Controller ID</param>
        /// <returns>1 off 0 on</returns>
        public int AllEnabledModbusOff(uint cid)
        {
            return NativeMethodAccessors.AllEnabledModbusOff(cid);
        }

        /// <summary>
        /// Get ServlinkOn
        /// </summary>
        /// <param name="cid">Controller ID</param>
        /// <returns>1 on 0 off</returns>
        public int ServlinkOn(uint cid)
        {
            return NativeMethodAccessors.ServlinkOn(cid);
        }

        /// <summary>
        /// Get EnabledServlinkOn
        /// </summary>
        /// <param name="cid">Controller ID</param>
        /// <returns>1 on 0 off</returns>
        public int EnabledServlinkOn(uint cid)
        {
            return NativeMethodAccessors.EnabledServlinkOn(cid);
        }

        /// <summary>
        /// Get OpcUaOn
        /// </summary>
        /// <param name="cid">Controller ID</param>
        /// <returns>1 on 0 off</returns>
        public int OpcUaOn(uint cid)
        {
            return NativeMethodAccessors.OpcUaOn(cid);
        }

        /// <summary>
        /// Get EnabledOpcUaOn
        /// </summary>
        /// <param name="cid">Controller ID</param>
        /// <returns>1 on 0 off</returns>
        public int EnabledOpcUaOn(uint cid)
        {
            return NativeMethodAccessors.EnabledOpcUaOn(cid);
        }

        /// <summary>
        /// Get GetOverrideRangesMode
        /// </summary>
        /// <param name="cid">Controller ID</param>
        /// <returns>1 off 0 on</returns>
        public int GetOverrideRangesMode(uint cid)
        {
            return NativeMethodAccessors.GetOverrideRangesMode(cid);
        }

        /// <summary>
        /// Get GetDataLogState
        /// </summary>
        /// <param name="cid">Controller ID</param>
        /// <returns>1 off 0 on</returns>
        public int GetDataLogState(uint cid)
        {
            return NativeMethodAccessors.GetDataLogState(cid);
        }


        /// <summary>
        /// Get GetSerialAnalyzerState
        /// </summary>
        /// <param name="cid">Controller ID</param>
        /// <returns>1 off 0 on</returns>
        public int GetSerialAnalyzerState(uint cid)
        {
            return NativeMethodAccessors.GetSerialAnalyzerState(cid);
        }

        /// <summary>
        /// Get GetDllLoadStatus
        /// </summary>
        /// <param name="cid">Controller ID</param>
        /// <returns>0 not loaded, 1 loaded, -9 failed to load</returns>
        public int GetDllLoadStatus(uint cid)
        {
            return NativeMethodAccessors.GetDllLoadStatus(cid);
        }

        /// <summary>
        /// The Node message event handler for managed code.
        /// </summary>
        private void NodeMessageHandler(object sender, EventArgs e)
        {
            // AT responses arrive as their own event args type and are routed before the cast
            // below. The cast expects every other event to carry NodeMessageEventArgs, so any
            // other type throws InvalidCastException there.
            if (e is NodeAtMessageEventArgs at)
            {
                _callbackAtResponseRec?.Invoke(at.NodeId, at.Time, at.Msg);
                return;
            }

            var nmea = (NodeMessageEventArgs)e;

            // The dispatch table is rebuilt for every message. Each entry forwards to the
            // registered callbacks, and when no callback is registered the null-conditional call
            // does nothing.
            var dispatch = new Dictionary<uint, Action<NodeMessageEventArgs>>
            {
                {
                    (uint) CtrlMssg.MsgKeyNodeConnected,
                    (nm) =>
                    {
                        NativeMethodAccessors.NLogV("NodeDataService Node Message: CONNECTED: " +
                                              nm.NodeId + " " + nm.MessageString);
                        _callbackConnectedNode?.Invoke(nm.NodeId);
                    }
                },
                {
                    (uint) CtrlMssg.MsgKeyNodeShutdown,
                    (nm) =>
                    {
                        NativeMethodAccessors.NLogV("NodeDataService Node Message: SHUTDOWN: " + nm.NodeId +
                                              " " + nm.MessageString);
                        _callbackShutdown?.Invoke(nm.NodeId);
                    }
                },
                {
                    (uint) CtrlMssg.MsgStateChange,
                    (nm) =>
                    {
                        _callbackHeartbeat?.Invoke(nm.NodeId);
                    }
                },
                {
                    (uint) CtrlMssg.MsgKeyNewUpdateFrame,
                    (nm) =>
                    {
                        _callbackNUF?.Invoke(nm.NodeId, nm.MessageDbl, nm.MessageInt, nm.MessageString);
                    }
                },
                {
                    (uint) CtrlMssg.MsgKeyLoadComplete,
                    (nm) => { _callbackLoadComplete?.Invoke(nm.NodeId, nm.MessageInt, nm.MessageString); }
                },
                {
                    (uint) CtrlMssg.MsgKeyPrjClosing,
                    (nm) => { _callbackPrjClosing?.Invoke(nm.NodeId, nm.MessageInt, nm.MessageString); }
                },
                {
                    (uint) CtrlMssg.MsgKeyNodeGracefulShutdown, 
                    (nm) => { _callbackNodeClosing?.Invoke(nm.NodeId, nm.MessageInt, nm.MessageString); }
                },
                {
                    (uint) CtrlMssg.MsgKeyPrjClosed,
                    (nm) => { _callbackPrjClosed?.Invoke(nm.NodeId, nm.MessageInt, nm.MessageString); }
                },
                {
                    (uint) CtrlMssg.MsgDynIOLoadComplete,
                    (nm) => { _callbackDynIOLoadComplete?.Invoke(nm.NodeId, nm.MessageString); }
                },
                {
                    (uint) CtrlMssg.MsgCeUnloadComplete,
                    (nm) => { _callbackCeUnloadComplete?.Invoke(nm.NodeId, nm.MessageString); }
                },
                {
                    (uint) CtrlMssg.MsgCeReloadComplete,
                    (nm) =>
                    {
                        // The cache is dropped before listeners run. A listener that requests
                        // variable lists from inside its callback therefore gets fresh data from
                        // the reloaded node.
                        ClearThisNodesVars(nm.NodeId);
                        _callbackCeReloadComplete?.Invoke(nm.NodeId, nm.MessageString);
                    }                                                                
                },
                {
                    (uint) CtrlMssg.MsgDynIOBreakpointDisabled,
                    (nm) => { _callbackBreakpointDisabled?.Invoke(nm.NodeId); }
                },
                {
                    (uint) CtrlMssg.MsgDynIOBreakpointHit,
                    (nm) => { _callbackBreakpointHit?.Invoke(nm.NodeId, nm.MessageInt); }
                }
            };

            // Keys missing from the table are only logged, in decimal and as at least four hex
            // digits. For example, 300 is logged as "300 (0x012C)".
            if (dispatch.TryGetValue(nmea.MsgKey, out var foo))
            {
                foo(nmea);
            }
            else
            {
                NativeMethodAccessors.NLogW($"Unhandled Node MessageHandler key {nmea.MsgKey}" +
                                      $" (0x{nmea.MsgKey:X4})");
            }
        }

        /// <summary>
        /// Use a shim class in VWF_Model to get the system time from Managed code
        /// </summary>
        /// <returns>System time in seconds</returns>
        public double GetServerTime()
        {
            return vwfLibInterface.SystemTime;
        }

        /// <summary>
        /// Gets the top level green gear tray item's status
        /// </summary>
        /// <returns>the status</returns>
        public NveStatus GetNveStatus()
        {
            return NativeMethodAccessors.GetNveStatus();
        }

        /// <summary>
        /// Sets the top level green gear tray item's status
        /// </summary>
        /// <param name="status">the status</param>
        public void SetNveStatus(NveStatus status)
        {
            NativeMethodAccessors.SetNveStatus(status);
        }

        /// <summary>
        /// Gets the AT tray item's status
        /// </summary>
        /// <returns>the status</returns>
        public NveStatus GetAtStatus()
        {
            return NativeMethodAccessors.GetAtStatus();
        }

        /// <summary>
        /// Sets the AT tray item's status
        /// </summary>
        /// <param name="status">the status</param>
        public void SetAtStatus(NveStatus status)
        {
            NativeMethodAccessors.SetAtStatus(status);
        }

        /// <summary>
        /// Gets the number of Control nodes that are running
        /// </summary>
        /// <returns>Number of nodes</returns>
        public int GetNumControlNodesRunning()
        {
            return NativeMethodAccessors.GetNumControlNodesRunning();
        }

        /// <summary>
        /// Empties every node's lists before dropping the entries, so collections already handed
        /// out are emptied as well. The dictionary is left with no entries.
        /// </summary>
        private void ClearNodeVars()
        {
            foreach (var pair in _nodeVars)
            {
                pair.Value.ClearVarLists();
            }
            _nodeVars.Clear();
        }

        /// <summary>
        /// Drops one node's cache so the next list request reads fresh data. The lists are cleared
        /// before the entry is removed, so collections already handed to callers are emptied too. A
        /// node with no entry is ignored.
        /// </summary>
        private void ClearThisNodesVars(uint nid)
        {
            if (_nodeVars.TryGetValue(nid, out var vars))
            {
                vars.ClearVarLists();
                _nodeVars[nid] = null;
                _nodeVars.Remove(nid);
            }
        }

        /// <summary>
        /// Returns the node's cached GAP variable list, filling it from the native side when
        /// needed. With bReLoad false, a non-empty cached list is returned as is. An empty one is
        /// queried again on every call, so a node with no variables is never served from the cache.
        /// With bReLoad true, the cached collection is cleared in place and refilled. A caller
        /// still holding the collection from an earlier call sees it emptied and refilled rather
        /// than receiving a new instance.
        /// </summary>
        private Collection<GapVar> GetNodeGapVars(uint nid, bool bReLoad, out NveException nvex)
        {
            nvex = null;

            var gapVars = new Collection<GapVar>();

            if (_nodeVars.TryGetValue(nid, out var vars))
            {
                gapVars = vars.GapVarsList;

                if (!bReLoad)
                {
                    // don't reload. return the cached collection.
                    if (gapVars.Count > 0)
                    {
                        return gapVars;
                    }
                }
                else
                {
                    gapVars.Clear();
                }
            }
            else
            {
                // The first list request for a node creates its NodeVars entry. Later requests for
                // any list of the same node reuse that entry, so all of a node's lists share one
                // cache record.
                var tempNodeVar = new NodeVars();
                _nodeVars.Add(nid, tempNodeVar);
                gapVars = tempNodeVar.GapVarsList;
            }

            var numGapVars = NativeMethodAccessors.GetNumGapVars(nid);
            // A negative count produces an error, but the loop below then does not run. The result
            // is an empty collection, which stays in the cache and is queried again on the next
            // request.
            if (numGapVars < 0)
            {
                var message = "Error getting the number of GAP Variables";
                nvex = new NveException(message);
            }

            for (var i = 0; i < numGapVars; i++)
            {
                var isTunable = false;

                if (NativeMethodAccessors.GetGapVar(nid, i, out var entry, out var value, out var type, out var access))
                {
                    // Only an access string of exactly "*" sets IsTunable. Any other value,
                    // including an empty one, leaves it false.
                    if (access == "*")
                    {
                        isTunable = true;
                    }

                    // Index keeps the 0-based native position i of the variable. It is assigned
                    // before any failure check, so indices in the list are always contiguous from
                    // 0.
                    gapVars.Add(new GapVar
                    {
                        IsTunable = isTunable,
                        VarName = entry,
                        VarValue = value,
                        VarType = type,
                        Index = i,
                        NodeID = nid
                    });
                }
                else
                {
                    // Reading stops at the first failed index, and the entries read before it stay
                    // in the cache. Because the list is then non-empty, a later call without
                    // reload returns this partial list. For example, a failure at index 5 leaves
                    // entries 0 to 4 cached until the next reload or cache drop.
                    var message = "ERROR(1): Initialize Gap values failed at index " + i + " -- Gap Variable Name is Empty";
                    nvex = new NveException(message);
                    break;
                }
            }

            return gapVars;
        }

        /// <summary>
        /// Determines if the switch is Primary or not
        /// </summary>
        /// <param name="lastCatBlock">Last primary switch block/category ref var</param>
        /// <param name="currentSwitch">Current switch</param>
        /// <returns>if the switch is the primary switch for that block/sub-block</returns>
        private static bool IsPrimarySwitch(ref string lastCatBlock, string currentSwitch)
        {
            // Decides whether a switch starts a new block. Switches must be passed in list order,
            // and lastCatBlock carries the prefix of the last block between calls. The sequence
            // "PUMP1 - RUN", "PUMP1 - STOP", "VALVE - OPEN" gives true, false, true, and
            // afterwards lastCatBlock holds "VALVE".
            var isPrimary = true;
            var hyphenIndex = currentSwitch.IndexOf('-');

            // A hyphen only counts after the first character. A name with no hyphen, or one that
            // starts with a hyphen, goes to the else branch. There the whole name, untrimmed,
            // becomes the compare string, and the switch is primary.
            if (hyphenIndex > 0)
            {
                // cherry pick the primary value
                var switchcompareblock = currentSwitch.Substring(0, hyphenIndex - 1);

                // The prefix stops one character before the hyphen, which drops the space that
                // normally precedes it. In "PUMP1 - RUN" the hyphen is at index 6, so the prefix
                // is the first 5 characters, "PUMP1". When the hyphen is at index 1, as in "A-B",
                // the prefix is empty. An empty prefix equals the empty compare string each list
                // starts with, so such a switch is non-primary even when it comes first. The
                // comparison ignores case and culture, so "pump1 - STOP" after "PUMP1 - RUN" is
                // also non-primary.
                if (switchcompareblock.Trim().Equals(lastCatBlock, StringComparison.InvariantCultureIgnoreCase))
                {
                    // not primary
                    isPrimary = false;
                }
                else
                {
                    // Set our new "last" compare string
                    lastCatBlock = switchcompareblock.Trim();
                }
                // These markers force the switch to non-primary after the compare string has
                // already been updated. A marked switch can therefore still open a new block for
                // the switches that follow it. The markers are matched case-sensitively anywhere
                // in the name.
                if ((currentSwitch.Contains("(1=true) - ")) || // should catch all alarm "Out" switches
                    (currentSwitch.Contains("LNK_ERR - ")) ||
                    (currentSwitch.Contains("CAN_LOAD - ")) ||
                    (currentSwitch.Contains("Group Fault - ")) ||
                    (currentSwitch.Contains("Alarm Output - ")) ||
                    (currentSwitch.Contains("Watchdog Status (0=OK)")) ||
                    (currentSwitch.Contains("(0=no fault) - ")) ||
                    (currentSwitch.Contains("RXTXERRS - "))
                   )
                {
                    isPrimary = false;
                }
            }
            else
            {
                // Set our new "last" compare string
                lastCatBlock = currentSwitch;
            }

            return isPrimary;
        }

        /// <summary>
        /// Follows the same caching rules as GetNodeGapVars, applied to the input switch list.
        /// lastBlock is reset to empty for every fill, so primary detection restarts at the first
        /// switch.
        /// </summary>
        private Collection<IOVar> GetNodeIOVarsInSw(uint nid, bool bReLoad, out NveException nvex)
        {
            nvex = null;

            Collection<IOVar> ioVars;
            if (_nodeVars.TryGetValue(nid, out var vars))
            {
                ioVars = vars.InSwList;

                if (!bReLoad)
                {
                    // don't reload. return the cached collection.
                    if (ioVars.Count > 0)
                    {
                        return ioVars;
                    }
                }
                else
                {
                    ioVars.Clear();
                }
            }
            else
            {
                var tempNodeVar = new NodeVars();
                _nodeVars.Add(nid, tempNodeVar);
                ioVars = tempNodeVar.InSwList;
            }

            var numInSw = NativeMethodAccessors.GetNumIOVarsInSw(nid);
            var lastBlock = "";
            for (var i = 0; i < numInSw; i++)
            {
                if (NativeMethodAccessors.GetGapInSw(nid, i, out var entry, out var value, out var ovrd, out var extra))
                {
                    // This must run in index order, because IsPrimarySwitch compares each switch
                    // with the block remembered from the switches before it.
                    var isPrimary = IsPrimarySwitch(ref lastBlock, entry);

                    // Clean up the switches text for extra fluff
                    var cleanCategory = entry.Replace(" - AI_DEFAULT", "");

                    // Description drops the " - AI_DEFAULT" text, so "FLOW - AI_DEFAULT" becomes
                    // "FLOW". VarName keeps the full text as the native side reported it, and the
                    // script lists use VarName.
                    ioVars.Add(new IOVar
                    {
                        NodeID = nid,
                        EVarType = EnControlVar.SWIN,
                        VarName = entry,
                        Override = ovrd,
                        VarValue = value,
                        Index = i,
                        Description = cleanCategory,
                        IsPrimary = isPrimary,
                        Extra = extra
                    });
                }
                else
                {
                    // As with GAP variables, a failure stops the read and leaves the switches
                    // already read in the cache.
                    var message = $"ERROR(1): Initialize IO Switch In values failed at index {i} -- IO Variable Name is Empty";
                    nvex = new NveException(message);
                    break;
                }
            }

            return ioVars;
        }

        /// <summary>
        /// Follows the same caching and primary-detection rules as GetNodeIOVarsInSw, applied to
        /// output switches, with its own lastBlock starting empty.
        /// </summary>
        private Collection<IOVar> GetNodeIOVarsOutSw(uint nid, bool bReLoad, out NveException nvex)
        {
            nvex = null;

            Collection<IOVar> ioVars;
            if (_nodeVars.TryGetValue(nid, out var vars))
            {
                ioVars = vars.OutSwList;

                if (!bReLoad)
                {
                    // don't reload. return the cached collection.
                    if (ioVars.Count > 0)
                    {
                        return ioVars;
                    }
                }
                else
                {
                    ioVars.Clear();
                }
            }
            else
            {
                var tempNodeVar = new NodeVars();
                _nodeVars.Add(nid, tempNodeVar);
                ioVars = tempNodeVar.OutSwList;
            }

            var lastBlock = "";
            var numOut = (int)NativeMethodAccessors.GetNumIOVarsOutSw(nid);
            for (var i = 0; i < numOut; i++)
            {
                if (NativeMethodAccessors.GetGapOutSw(nid, i, out var entry, out var value, out var ovrd, out var extra))
                {

                    var isPrimary = IsPrimarySwitch(ref lastBlock, entry);

                    // Clean up the switches text for extra fluff
                    var cleanCategory = entry.Replace(" - AO_DEFAULT", "");

                    // Here the " - AO_DEFAULT" text is removed from Description, while VarName
                    // stays unchanged.
                    ioVars.Add(new IOVar
                    {
                        NodeID = nid,
                        EVarType = EnControlVar.SWOUT,
                        VarName = entry,
                        Override = ovrd,
                        VarValue = value,
                        Index = i,
                        Description = cleanCategory,
                        IsPrimary = isPrimary,
                        Extra = extra
                    });
                }
                else
                {
                    var message = $"ERROR(1): Initialize IO Switch Out values failed at index {i} -- IO Variable Name is Empty";
                    nvex = new NveException(message);
                    break;
                }
            }

            return ioVars;
        }

        /// <summary>
        /// Xref lists follow the same caching rules but do no primary detection. Every entry has
        /// IsPrimary true and the raw name as Description. No extra value is read, so Extra keeps
        /// its default.
        /// </summary>
        private Collection<IOVar> GetNodeIOVarsXrefIn(uint nid, bool bReLoad, out NveException nvex)
        {
            nvex = null;

            Collection<IOVar> ioVars;
            if (_nodeVars.TryGetValue(nid, out var vars))
            {
                ioVars = vars.XInSwList;

                if (!bReLoad)
                {
                    // don't reload. return the cached collection.
                    if (ioVars.Count > 0)
                    {
                        return ioVars;
                    }
                }
                else
                {
                    ioVars.Clear();
                }
            }
            else
            {
                var tempNodeVar = new NodeVars();
                _nodeVars.Add(nid, tempNodeVar);
                ioVars = tempNodeVar.XInSwList;
            }

            var numXrefIn = (int)NativeMethodAccessors.GetNumIOVarsXrefIn(nid);
            for (var i = 0; i < numXrefIn; i++)
            {
                if (NativeMethodAccessors.GetGapXrefIn(nid, i, out var entry, out var value, out var ovrd))
                {
                    ioVars.Add(new IOVar
                    {
                        NodeID = nid,
                        EVarType = EnControlVar.XREFIN,
                        VarName = entry,
                        Override = ovrd,
                        VarValue = value,
                        Index = i,
                        Description = entry,
                        IsPrimary = true
                    });
                }
                else
                {
                    var message = "ERROR(1): Initialize IO Xref In values failed at index " + i + " -- IO Variable Name is Empty";
                    nvex = new NveException(message);
                    break;
                }
            }

            return ioVars;
        }

        /// <summary>
        /// Comms names are not cached, unlike the variable lists, so each call asks the native side
        /// again. A name that fails to read is skipped without an error. nvex is therefore always
        /// null, and the list can be shorter than the reported count.
        /// </summary>
        private static List<string> GetNodeCommsNames(uint nid, out NveException nvex)
        {
            var nameList = new List<string>();
            nvex = null;

            var numNames = NativeMethodAccessors.GetNumCommsNames(nid);
            for (var i = 0u; i < numNames; i++)
            {
                var name = string.Empty;
                if (NativeMethodAccessors.GetCommName(nid, i, ref name))
                {
                    nameList.Add(name);
                }
            }

            return nameList;
        }

        /// <summary>
        /// Follows the same rules as GetNodeIOVarsXrefIn, applied to output xrefs.
        /// </summary>
        private Collection<IOVar> GetNodeIOVarsXrefOut(uint nid, bool bReLoad, out NveException nvex)
        {
            nvex = null;

            Collection<IOVar> ioVars;
            if (_nodeVars.TryGetValue(nid, out var vars))
            {
                ioVars = vars.XOutSwList;

                if (!bReLoad)
                {
                    // don't reload. return the cached collection.
                    if (ioVars.Count > 0)
                    {
                        return ioVars;
                    }
                }
                else
                {
                    ioVars.Clear();
                }
            }
            else
            {
                var tempNodeVar = new NodeVars();
                _nodeVars.Add(nid, tempNodeVar);
                ioVars = tempNodeVar.XOutSwList;
            }

            var numXrefOut = (int)NativeMethodAccessors.GetNumIOVarsXrefOut(nid);
            for (var i = 0; i < numXrefOut; i++)
            {
                if (NativeMethodAccessors.GetGapXrefOut(nid, i, out var entry, out var value, out var ovrd))
                {
                    ioVars.Add(new IOVar
                    {
                        NodeID = nid,
                        EVarType = EnControlVar.XREFOUT,
                        VarName = entry,
                        Override = ovrd,
                        VarValue = value,
                        Index = i,
                        Description = entry,
                        IsPrimary = true
                    });
                }
                else
                {
                    var message = "ERROR(1): Initialize IO Xref Out values failed at index " + i + " -- IO Variable Name is Empty";
                    nvex = new NveException(message);
                    break;
                }
            }

            return ioVars;
        }

        /// <summary>
        /// Producer entries get Index i + 1, so they are numbered from 1, unlike the 0-based GAP
        /// and switch lists. The third producer, for example, has Index 3. The count comes from the
        /// caller, not from a native count query. A non-empty cached list is returned as is, even
        /// if the caller's count has changed since it was filled.
        /// </summary>
        private Collection<ControlVar> GetEgdProducerList(uint nid, int NumProducerVars, bool bReLoad, out NveException nvex)
        {
            nvex = null;

            Collection<ControlVar> varCollection;
            if (_nodeVars.TryGetValue(nid, out var vars))
            {
                varCollection = vars.ProducerList;

                if (!bReLoad)
                {
                    // don't reload. return the cached collection.
                    if (varCollection.Count > 0)
                    {
                        return varCollection;
                    }
                }
                else
                {
                    varCollection.Clear();
                }
            }
            else
            {
                var tempNodeVar = new NodeVars();
                _nodeVars.Add(nid, tempNodeVar);
                varCollection = tempNodeVar.ProducerList;
            }

            for (var i = 0; i < NumProducerVars; i++)
            {
                if (NativeMethodAccessors.GetEgdProducer(nid, i, out var desc, out var varType))
                {
                    varCollection.Add(new ControlVar
                    {
                        NodeID = nid,
                        Index = i + 1,
                        Description = desc,
                        VarType = varType
                    });
                }
                else
                {
                    var message = "ERROR(1): Initialize EGD Producer failed at index " + i + " -- Variable Name is Empty";
                    nvex = new NveException(message);
                    break;
                }
            }

            return varCollection;
        }

        /// <summary>
        /// Follows the same rules as GetEgdProducerList: entries are numbered from 1, the count
        /// comes from the caller, and a non-empty cached list is returned without a reload.
        /// </summary>
        private Collection<ControlVar> GetEgdConsumerList(uint nid, int NumConsumerVars, bool bReLoad, out NveException nvex)
        {
            nvex = null;

            Collection<ControlVar> varCollection;
            if (_nodeVars.TryGetValue(nid, out var vars))
            {
                varCollection = vars.ConsumerList;

                if (!bReLoad)
                {
                    // don't reload. return the cached collection.
                    if (varCollection.Count > 0)
                    {
                        return varCollection;
                    }
                }
                else
                {
                    varCollection.Clear();
                }
            }
            else
            {
                var tempNodeVar = new NodeVars();
                _nodeVars.Add(nid, tempNodeVar);
                varCollection = tempNodeVar.ConsumerList;
            }

            for (var i = 0; i < NumConsumerVars; i++)
            {
                if (NativeMethodAccessors.GetEgdConsumer(nid, i, out var desc, out var varType))
                {
                    varCollection.Add(new ControlVar
                    {
                        NodeID = nid,
                        Index = i + 1,
                        Description = desc,
                        VarType = varType
                    });
                }
                else
                {
                    var message = "ERROR(1): Initialize EGD Consumer failed at index " + i + " -- Variable Name is Empty";
                    nvex = new NveException(message);
                    break;
                }
            }

            return varCollection;
        }
    }
}
