/*
 * Connects native node messages and per-node variable tables to the rest of the server. Node
 * messages arrive through a library-wide event, are matched by message key, and are forwarded to
 * at most one registered callback per message kind. GAP, switch-in/out and cross-reference in/out
 * variables are read index by index through NativeMethodAccessors and cached per node id in
 * _nodeVars, so later requests can skip the native reads unless a reload is asked for. Comms names
 * are read fresh on every request. PopulateATScriptData drives these readers for each
 * executable-type node and appends one collection per node to each ScriptData list, keeping the
 * lists aligned by position. InitNodeDataService must run first, because it attaches the message
 * handler.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using VWF;
using VWF.VWF_Local;
using nVe.Utils;
using System.Globalization;
using VWF.VWF_Common;
using VWF.AT;
using System.Diagnostics;

namespace nVe.DataServices
{
    public class NodeDataService : INodeDataService
    {
        /// <summary>
        /// Per-node cache keyed by node id. An entry is created the first time any variable
        /// category is requested for that node. No method here removes entries, so cached lists
        /// persist until a reload clears and refills them.
        /// </summary>
        readonly Dictionary<uint, NodeVars> _nodeVars = new Dictionary<uint, NodeVars>();
        /// <summary>
        /// Guards the event subscription, so repeated InitNodeDataService calls attach
        /// NodeMessageHandler only once and messages are not dispatched twice.
        /// </summary>
        private bool _isInitClient;                // Is communications interface (client) initialized

        // Callbacks for node messages
        private Action<uint> _callbackConnectedNode;
        private Action<uint> _callbackShutdown;
        private Action<uint> _callbackHeartbeat;
        /// <summary>
        /// Receives the node id, MessageDbl, MessageInt and MessageString from key 0xC000 messages,
        /// in that order.
        /// </summary>
        private Action<uint, double, int, string> _callbackNUF;
        /// <summary>
        /// The load-complete callback and the three closing callbacks below share this shape: node
        /// id, MessageInt, MessageString.
        /// </summary>
        private Action<uint, int, string> _callbackLoadComplete;
        private Action<uint, int, string> _callbackPrjClosing;
        private Action<uint, int, string> _callbackNodeClosing;
        private Action<uint, int, string> _callbackPrjClosed;
        /// <summary>
        /// The dynamic IO and CE callbacks receive only the node id and MessageString.
        /// </summary>
        private Action<uint, string> _callbackDynIOLoadComplete;
        private Action<uint, string> _callbackCeUnloadComplete;
        private Action<uint, string> _callbackCeReloadComplete;
        /// <summary>
        /// Fed from NodeAtMessageEventArgs rather than from the key table: node id, Time and Msg.
        /// </summary>
        private Action<uint, double, MessageResponseUnsafe> _callbackAtResponseRec;
        private Action<uint> _callbackBPDisabled;
        /// <summary>
        /// Receives the MessageInt of key 0x900B messages as its second argument.
        /// </summary>
        private Action<uint, int> _callbackBreakpointHit;

        /// <summary>
        /// Attaches NodeMessageHandler to NodeMessageEvent once, then reports completion through
        /// the callback. The callback is required and is invoked synchronously before this method
        /// returns.
        /// </summary>
        public void InitNodeDataService(Action<Exception> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            // Nothing in this method assigns nvex, so the callback always receives null.
            nVe.Utils.NveException nvex = null;

            if (!_isInitClient)
            {
                // Until this subscription exists, node messages never reach any registered
                // callback.
                VWF.VWF_Model.vwfLibInterface.NodeMessageEvent += NodeMessageHandler;

                _isInitClient = true;
            }
        
            callback(nvex);
        }

        // Public registration methods

        public void RegisterNodeConnectedCallback(Action<uint> callback)
        {
            // Each Register method stores a single delegate and replaces any earlier one rather
            // than adding to it. Passing null turns that message kind off, because dispatch uses
            // null-conditional invocation.
            _callbackConnectedNode = callback;
        }

        public void RegisterNodeShutdownCallback(Action<uint> callback)
        {
            _callbackShutdown = callback;
        }

        public void RegisterNodeHeartbeatCallback(Action<uint> callback)
        {
            _callbackHeartbeat = callback;
        }

        public void RegisterNUFCallback(Action<uint, double, int, string> callback)
        {
            _callbackNUF = callback;
        }

        public void RegisterLoadCompleteCallback(Action<uint, int, string> callback)
        {
            _callbackLoadComplete = callback;
        }

        public void RegisterPrjClosingCallback(Action<uint, int, string> callback)
        {
            _callbackPrjClosing = callback;
        }

        public void RegisterNodeClosingCallback(Action<uint, int, string> callback)
        {
            _callbackNodeClosing = callback;
        }

        public void RegisterPrjClosedCallback(Action<uint, int, string> callback)
        {
            _callbackPrjClosed = callback;
        }

        public void RegisterDynIOLoadCompleteCallback(Action<uint, string> callback)
        {
            _callbackDynIOLoadComplete = callback;
        }

        public void RegisterCeUnloadCompleteCallback(Action<uint, string> callback)
        {
            _callbackCeUnloadComplete = callback;
        }

        public void RegisterCeReloadCompleteCallback(Action<uint, string> callback)
        {
            _callbackCeReloadComplete = callback;
        }

        public void RegisterAtResponseRecCallback(Action<uint, double, MessageResponseUnsafe> callback)
        {
            _callbackAtResponseRec = callback;
        }

        public void RegisterBPDisabledCallback(Action<uint> callback)
        {
            _callbackBPDisabled = callback;
        }

        public void RegisterBreakpointHitCallback(Action<uint, int> callback)
        {
            _callbackBreakpointHit = callback;
        }

        /// <summary>
        /// Runs for every NodeMessageEvent raised by the library. AT responses are recognised by
        /// their event-args type; every other event is treated as a NodeMessageEventArgs and routed
        /// by MsgKey.
        /// </summary>
        private void NodeMessageHandler(object sender, EventArgs e)
        {
            if (e is VWF.NodeAtMessageEventArgs) // AT Message Responses
            {
                var nm = (VWF.NodeAtMessageEventArgs)e;

                // Skipped silently when no AT response callback is registered.
                _callbackAtResponseRec?.Invoke(nm.NodeId, nm.Time, nm.Msg);

            }
            else
            {
                // The cast requires every non-AT event to be a NodeMessageEventArgs; any other
                // EventArgs type raises InvalidCastException here.
                var msg = (VWF.NodeMessageEventArgs)e;
                // The table is rebuilt on each message, and each lambda reads its callback field
                // only when invoked, so whichever callback is registered at dispatch time is the
                // one called.
                var msgDelegateList = new Dictionary<uint, Action<NodeMessageEventArgs>>()
                {
                    // Valid MsgKeys        Meaning
                    //--------------------+-------------------
                    // 0x8100   (33024)    Node connected to server
                    // 0x9001   (36865)    Node sent Shutdown Request
                    // 0x9005   (36869)    Node sent Heartbeat
                    // 0x9004   (36868)    Node has loaded Dynamic IO
                    // 0x9003   (36867)    CE to Unload IO Complete
                    // 0x9007   (36871)    CE to Reload IO Complete
                    // 0x900A   (36874)    Breakpoints disabled
                    // 0x900B   (36875)    Breakpoint hit
                    // 0xC000   (49152)    Node sent NUF message
                    // 0xC010   (49168)    Node Load is Complete (Initialization Complete)
                    // 0xC016   (49174)    Node Project is Closing
                    // 0xC017   (49175)    Node is Closing
                    // 0xC018   (49176)    Node Project is Closed
                    {0x8100, nm => {
                        // Connection and shutdown are the only keys that are also logged, with the
                        // node id and message text.
                        NativeMethodAccessors.NLogV("NodeDataService Node Message: CONNECTED: " + nm.NodeId + " " + nm.MessageString);
                        _callbackConnectedNode?.Invoke(nm.NodeId);
                        } },
                    {0x9001, (nm) => {
                        NativeMethodAccessors.NLogV("NodeDataService Node Message: SHUTDOWN: " + nm.NodeId + " " + nm.MessageString);
                        _callbackShutdown?.Invoke(nm.NodeId); } },
                    {0x9005, (nm) => { _callbackHeartbeat?.Invoke(nm.NodeId); } },
                    {0xC000, (nm) => { _callbackNUF?.Invoke(nm.NodeId, nm.MessageDbl, nm.MessageInt, nm.MessageString); } },
                    {0xC010, (nm) => { _callbackLoadComplete?.Invoke(nm.NodeId, nm.MessageInt, nm.MessageString); } },
                    {0xC016, (nm) => { _callbackPrjClosing?.Invoke(nm.NodeId, nm.MessageInt, nm.MessageString); } },
                    {0xC017, (nm) => { _callbackNodeClosing?.Invoke(nm.NodeId, nm.MessageInt, nm.MessageString); } },
                    {0xC018, (nm) => { _callbackPrjClosed?.Invoke(nm.NodeId, nm.MessageInt, nm.MessageString); } },
                    // Dynamic IO messages
                    {0x9004, (nm) => { _callbackDynIOLoadComplete?.Invoke(nm.NodeId, nm.MessageString); } },
                    {0x9003, (nm) => { _callbackCeUnloadComplete?.Invoke(nm.NodeId, nm.MessageString); } },
                    {0x9007, (nm) => { _callbackCeReloadComplete?.Invoke(nm.NodeId, nm.MessageString); } },
                    // IAT
                    {0x900A, (nm) => { _callbackBPDisabled?.Invoke(nm.NodeId); } },
                    {0x900B, (nm) => { _callbackBreakpointHit?.Invoke(nm.NodeId, nm.MessageInt); } },

                };
                // Exactly one handler runs per known key; keys absent from the table fall through
                // to a warning.
                if (msgDelegateList.TryGetValue(msg.MsgKey, out var callback))
                {
                    callback(msg);
                }
                else
                {
                    // Logs the key in decimal and as four hex digits, e.g. key 36880 prints as
                    // 36880 (0x9010).
                    NativeMethodAccessors.NLogW("Unhandled Node MessageHandeler key " + msg.MsgKey + " (0x" + msg.MsgKey.ToString("X4", CultureInfo.InvariantCulture) + ")");
                }
            }
        }

        /// <summary>
        /// Rebuilds the IAT script variable tables in the ScriptData singleton from niList. The
        /// collections are cleared before dataLoaded is checked, so a false flag leaves them empty.
        /// For each EXE, OWEXE or OW node, six reads run with reload forced. Each successful
        /// callback appends one collection to every list it fills, so index k of each list refers
        /// to the k-th such node.
        /// </summary>
        public void PopulateATScriptData(bool dataLoaded, Collection<NodeItem> niList)
        {
            var scriptData = ScriptData.Instance;
            ScriptData.ClearCollections();

            if (!dataLoaded) { return; }
            foreach (var ni in niList)
            {
                switch (ni.NodeType)
		        {
			        case EvwNodeType.EXE:
                    case EvwNodeType.OWEXE:
                    case EvwNodeType.OW:
                        // The fetchers call their callbacks synchronously, so this node's GAP
                        // entries are appended before the switch reads below run for the same
                        // node.
                        GetGapVarsList(ni, true, (item, error) =>
                        {
                            // Returning without appending leaves this category one entry short for
                            // the node, which the length check after the loop reports. The same
                            // holds for every error branch below.
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, isServerMessage: true);
                                return;
                            }
                            var scriptDataGapVarsList = new ObservableCollection<string>();
                            var tunableGaps = new ObservableCollection<string>();
                            foreach (var gv in item)
                            {
                                scriptDataGapVarsList.Add(gv.VarName);
                                // Tunable names are a subset of the full GAP list. Both
                                // collections are appended together, so the two lists keep equal
                                // counts.
                                if (gv.IsTunable)
                                {
                                    tunableGaps.Add(gv.VarName);
                                }
                            }

                            scriptData.VariableListsGAP.Add(scriptDataGapVarsList);
                            scriptData.VariableListsGAPTune.Add(tunableGaps);
                        });
                        GetIOVarsList(ni, true, EnControlVar.SWIN, (item, error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, isServerMessage: true);
                                return;
                            }
                            var scriptDataInSwVarsList = new ObservableCollection<string>();
                            // Each input switch yields three parallel products: the raw name, a
                            // cleaned name, and entries in the name/Extra map.
                            var scriptDataInSwVarsListNS = new List<string>();
                            var mapInSwExtra = new Dictionary<string, string>();
                            foreach (var iov in item)
                            {
                                scriptDataInSwVarsList.Add(iov.VarName);
                                // The cleaned copy loses runs of non-ASCII characters and all
                                // whitespace, e.g. "Pump 1\r\nRun" becomes "Pump1Run". The list
                                // above keeps the raw name.
                                var iovString = iov.VarName;
                                // Remove any Unicode (non-ASCII) characters
                                iovString = Regex.Replace(iovString, @"[^\u0000-\u007F]+", string.Empty);
                                // Remove any whitespace (could indicate a CR or LF in the variable name)
                                iovString = Regex.Replace(iovString, @"\s+", string.Empty);
                                scriptDataInSwVarsListNS.Add(iovString);

                                try
                                {
                                    // The map is filled in both directions in upper case, name to
                                    // Extra and Extra to name, so a lookup can start from either
                                    // side.
                                    mapInSwExtra.Add(iov.VarName.ToUpper(), iov.Extra.ToUpper());
                                    mapInSwExtra.Add(iov.Extra.ToUpper(), iov.VarName.ToUpper());
                                }
                                catch (ArgumentException)
                                {
                                    // Dictionary.Add throws ArgumentException on a repeated key,
                                    // including when a name equals its own Extra ignoring case. If
                                    // only the second Add fails, the forward entry stays. The
                                    // reported line is the current list count, which is the
                                    // 1-based position of this variable.
                                    NativeMethodAccessors.NLogW(String.Format("Bad data on line {0}", scriptDataInSwVarsList.Count) + " of the spreadsheet for node " + ni.NodeName + ". Run the spreadsheet utility to fix.");
                                }
                            }
                            // All three SWIN collections and the map are appended only after the
                            // loop, so a successful read contributes exactly one of each per node.
                            scriptData.VariableMapsInSwExtra.Add(mapInSwExtra);
                            scriptData.VariableListsInSw.Add(scriptDataInSwVarsList);
                            scriptData.VariableListsInSwNoSpaces.Add(scriptDataInSwVarsListNS);
                        });
                        // Output switches get the same processing as input switches, using the
                        // output lists and map.
                        GetIOVarsList(ni, true, EnControlVar.SWOUT, (item, error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, isServerMessage: true);
                                return;
                            }
                            var scriptDataOutSwVarsList = new ObservableCollection<string>();
                            var scriptDataOutSwVarsListNS = new List<string>();
                            var mapOutSwExtra = new Dictionary<string, string>();
                            foreach (var iov in item)
                            {
                                scriptDataOutSwVarsList.Add(iov.VarName);
                                var iovString = iov.VarName;
                                // Remove any Unicode (non-ASCII) characters
                                iovString = Regex.Replace(iovString, @"[^\u0000-\u007F]+", string.Empty);
                                // Remove any whitespace (could indicate a CR or LF in the variable name)
                                iovString = Regex.Replace(iovString, @"\s+", string.Empty);
                                scriptDataOutSwVarsListNS.Add(iovString);
                                
                                try
                                {
                                    mapOutSwExtra.Add(iov.VarName.ToUpper(), iov.Extra.ToUpper());
                                    mapOutSwExtra.Add(iov.Extra.ToUpper(), iov.VarName.ToUpper());
                                }
                                catch (ArgumentException)
                                {
                                    NativeMethodAccessors.NLogW(String.Format("Bad data on line {0}", scriptDataOutSwVarsList.Count) + " of the spreadsheet for node " + ni.NodeName + ". Run the spreadsheet utility to fix.");
                                }
                            }
                            scriptData.VariableListsOutSw.Add(scriptDataOutSwVarsList);
                            scriptData.VariableListsOutSwNoSpaces.Add(scriptDataOutSwVarsListNS);
                            scriptData.VariableMapsOutSwExtra.Add(mapOutSwExtra);
                        });
                        // Cross-reference inputs contribute only raw names; no cleaned list or
                        // Extra map is built for them.
                        GetIOVarsList(ni, true, EnControlVar.XREFIN, (item, error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, isServerMessage: true);
                                return;
                            }
                            var scriptDataXrefInSwVarsList = new ObservableCollection<string>();
                            foreach (var iov in item)
                            {
                                scriptDataXrefInSwVarsList.Add(iov.VarName);
                            }
                            scriptData.VariableListsXrefInSw.Add(scriptDataXrefInSwVarsList);
                        });
                        GetIOVarsList(ni, true, EnControlVar.XREFOUT, (item, error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, isServerMessage: true);
                                return;
                            }
                            var scriptDataXrefOutSwVarsList = new ObservableCollection<string>();
                            foreach (var iov in item)
                            {
                                scriptDataXrefOutSwVarsList.Add(iov.VarName);
                            }
                            scriptData.VariableListsXrefOutSw.Add(scriptDataXrefOutSwVarsList);
                        });
                        // Comms names bypass the _nodeVars cache, so they are read from the native
                        // side on every population.
                        GetCommsNamesList(ni, (item, error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, isServerMessage: true);
                                return;
                            }
                            // The all-comms list starts with the two fixed entries. It then gains
                            // each distinct non-empty comms name, which also goes into the Modbus
                            // list. Duplicates are detected by exact string comparison against the
                            // Modbus list.
                            var scriptDataExtraVarsList = new ObservableCollection<string>() { "ALL_COMMS", "SERVLINK" };
                            var scriptDataModbusVarsList = new ObservableCollection<string>();
                            foreach (var iov in item)
                            {
                                if (!string.IsNullOrEmpty(iov) && !scriptDataModbusVarsList.Contains(iov))
                                {
                                    scriptDataModbusVarsList.Add(iov);
                                    scriptDataExtraVarsList.Add(iov);
                                }
                            }
                            scriptData.VariableListsModbus.Add(scriptDataModbusVarsList); ;
                            scriptData.VariableListsAllComms.Add(scriptDataExtraVarsList);
                            // After this append, if the Modbus count differs from the GAP count,
                            // both comms lists get one extra empty collection, e.g. GAP at 3 and
                            // Modbus at 2 brings Modbus to 3.
                            if (scriptData.VariableListsModbus.Count != scriptData.VariableListsGAP.Count)
                            {
                                scriptData.VariableListsModbus.Add(new ObservableCollection<string>());
                                scriptData.VariableListsAllComms.Add(new ObservableCollection<string>());
                            }
                        });
                        break;
                    // ROOT and every other node type add nothing, so they take no position in the
                    // ScriptData lists.
                    case EvwNodeType.ROOT:
                        break;
                    default:
                        break;
                }
            }

            // Runs after all nodes are processed, so a failed category on any node makes the whole
            // call throw, with the partial data already written to ScriptData.
            if (InconsistentLengths())
            {
                throw new NveException("All IAT variable lists must contain the same number of observable collections");
            }
        }

        /// <summary>
        /// Compares the counts of nine ScriptData lists against the GAP list. The two Extra maps
        /// are not part of the comparison.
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

        // Get the GAP variables
        public void GetGapVarsList(NodeItem ni, bool reLoad, Action<Collection<GapVar>, NveException> callback)
        {
            // Invokes the callback synchronously, exactly once. A null node yields an empty
            // collection plus an error instead of an exception. A null callback throws before any
            // read.
            if (callback == null)
            { throw new ArgumentNullException("callback"); }

            NveException nvex;
            Collection<GapVar> gapVars;
            if (ni == null)
            {
                nvex = new NveException("Get GAP variables request failed : node is null");
                gapVars = new Collection<GapVar>();
            }
            else
            {
                // reLoad is passed through; true discards the cached GAP list and reads it again
                // from the node.
                gapVars = GetNodeGapVars(ni.NodeID, reLoad, out nvex);
            }
            callback(gapVars, nvex);
        }

        // Supports IO switches and XREFs
        public void GetIOVarsList(NodeItem ni, bool bReLoad, EnControlVar varType, Action<Collection<IOVar>, NveException> callback)
        {
            // Same contract as GetGapVarsList, with varType choosing which cached list is read.
            if (callback == null)
            { throw new ArgumentNullException("callback"); }

            NveException nvex = null;
            Collection<IOVar> varsList = new Collection<IOVar>();

            if (ni == null)
            {
                nvex = new NveException("Get IO variables request failed : node is null");
            }
            else
            {
                switch (varType)
                {
                    case EnControlVar.SWIN:
                        varsList = GetNodeIOVarsInSw(ni.NodeID, bReLoad, out nvex);
                        break;
                    case EnControlVar.SWOUT:
                        varsList = GetNodeIOVarsOutSw(ni.NodeID, bReLoad, out nvex);
                        break;
                    case EnControlVar.XREFIN:
                        varsList = GetNodeIOVarsXrefIn(ni.NodeID, bReLoad, out nvex);
                        break;
                    case EnControlVar.XREFOUT:
                        varsList = GetNodeIOVarsXrefOut(ni.NodeID, bReLoad, out nvex);
                        break;
                    // A varType outside the four handled values returns an empty list and a null
                    // error.
                    default:
                        break;
                }
            }
            callback(varsList, nvex);

        }

        /// <summary>
        /// Static because it uses no cached state; every call reads comms names from the native
        /// side.
        /// </summary>
        public static void GetCommsNamesList(NodeItem ni, Action<List<string>, NveException> callback)
        {
            if (callback == null)
            { throw new ArgumentNullException("callback"); }

            NveException nvex;
            List<string> commsNames = new List<string>();
            if (ni == null)
            {
                nvex = new NveException("Get comms names request failed : node is null");
            }
            else
            {
                commsNames = GetNodeCommsNames(ni.NodeID, out nvex);
            }
            callback(commsNames, nvex);
        }
        // create a collection of the fields in our gapvar structure and return the collection and a NveException object
        // if there is an error.
        private Collection<GapVar> GetNodeGapVars(uint nid, bool bReLoad, out NveException nvex)
        {
            // Cache rule: when bReLoad is false, an existing non-empty list is returned as is. An
            // empty cached list counts as not loaded and is read again. When bReLoad is true, the
            // cached list is cleared and refilled.
            nvex = null;
            Collection<GapVar> gapVarsList;
            NodeVars nodeVars;
            if (_nodeVars.TryGetValue(nid, out nodeVars))
            {
                gapVarsList = nodeVars.GapVarsList;
                if (!bReLoad)
                {
                    if (gapVarsList.Count > 0) { return gapVarsList; } // just the cached version
                }
                else { gapVarsList.Clear(); } // else we want to reload
            }
            else
            {
                // The first request for this node creates its NodeVars entry, which the other
                // category readers then share.
                var nVars = new NodeVars();
                _nodeVars.Add(nid, nVars);
                gapVarsList = nVars.GapVarsList;
            }
            // if we get here we must reload
            var num_gaps = NativeMethodAccessors.GetNumGapVars(nid);
            // A negative count records an error. The loop below then does not run, so an empty
            // list is returned along with the error.
            if (num_gaps < 0)
            {
                string pstrErrorMsg = "Error getting the number of GAP Variables";
                nvex = new NveException(pstrErrorMsg);
            }

            for (int ii = 0; ii < num_gaps; ii++)
            {
                bool tBool = false;
                // GetGapVar supplies the name, value, type and a marker; a marker of exactly "*"
                // flags the variable as tunable.
                if (NativeMethodAccessors.GetGapVar(nid, ii, out var gapName, out var gapValue, out var gapType, out var gv5))
                {
                    if (gv5 == "*") { tBool = true; }
                    gapVarsList.Add(new GapVar
                    {
                        IsTunable = tBool,
                        VarName = gapName,
                        VarValue = gapValue,
                        VarType = gapType,
                        Index = ii,
                        NodeID = nid
                    });
                }
                else
                {
                    // Reading stops at the first failed index. Entries read before it stay in the
                    // cached list, so a later call with bReLoad false returns them with a null
                    // error.
                    string pstrErrorMsg = "ERROR(1): Initialize Gap values failed at index " + ii + " -- Gap Variable Name is Empty";
                    nvex = new NveException(pstrErrorMsg);
                    break;
                }
            }
            return gapVarsList;
        }
        
        /// <summary>
        /// Decides whether a switch name starts a new category block. lastCatBlock carries the
        /// previous block name between calls, so names must be passed in list order. For a name
        /// with a dash past index 0, the block is the trimmed text before the character that
        /// precedes the dash. E.g. "Pump A - Run" gives "Pump A" and is primary if that differs,
        /// ignoring case, from the last block; a following "Pump A - Stop" is not primary.
        /// </summary>
        private static bool IsPrimarySwitch(ref string lastCatBlock, string currentSwitch)
        {
            bool result = true;
            int dashIndex = currentSwitch.IndexOf('-');
            if (dashIndex > 0)
            {
                // The substring ends one character before the dash, dropping the separator usually
                // found there. With the dash at index 1, the block is empty.
                string catBlock = currentSwitch.Substring(0, dashIndex - 1);
                if (catBlock.Trim().Equals(lastCatBlock, StringComparison.InvariantCultureIgnoreCase))
                {
                    result = false;
                }
                else
                {
                    lastCatBlock = catBlock.Trim();
                }
                // Names containing any of these status markers are never primary. The block name
                // was already updated above, though, so a following entry in the same block is not
                // primary either.
                if (currentSwitch.Contains("(1=true) - ") ||
                    currentSwitch.Contains("LNK_ERR - ") ||
                    currentSwitch.Contains("CAN_LOAD - ") ||
                    currentSwitch.Contains("Group Fault - ") ||
                    currentSwitch.Contains("Alarm Output - ") ||
                    currentSwitch.Contains("Watchdog Status (0=OK)") ||
                    currentSwitch.Contains("(0=no fault) - ") ||
                    currentSwitch.Contains("RXTXERRS - "))
                {
                    result = false;
                }
            }
            else
            {
                // Without a dash past index 0, the name is always primary and becomes the block
                // itself, untrimmed.
                lastCatBlock = currentSwitch;
            }

            return result;
        }

        /// <summary>
        /// Follows the same caching rules as GetNodeGapVars, applied to the input switch list.
        /// Unlike the GAP reader, a negative count just yields an empty list with no error.
        /// </summary>
        private Collection<IOVar> GetNodeIOVarsInSw(uint nid, bool bReLoad, out NveException nvex)
        {
            nvex = null;
            Collection<IOVar> inSwIOList;//collection of IOVar structures
            NodeVars nodeVars;
            if (_nodeVars.TryGetValue(nid, out nodeVars))
            {
                inSwIOList = nodeVars.InSwList;
                if (!bReLoad)
                {
                    if (inSwIOList.Count > 0) { return inSwIOList; } // just the cached version
                }
                else
                {
                    inSwIOList.Clear();
                } // else we want to reload
            }
            else
            {
                var num = new NodeVars();
                _nodeVars.Add(nid, num);
                inSwIOList = num.InSwList;
            }


            // if we get here we must reload
            var num_gaps = NativeMethodAccessors.GetNumIOVarsInSw(nid);
            // Block tracking restarts on every load, so the first dashed name of a node is
            // compared against an empty block.
            string lastCatBlock = "";
            for (var ii = 0; ii < num_gaps; ii++)
            {
                if (NativeMethodAccessors.GetGapInSw(nid, ii, out var gname, out var gvalue, out var igsOverride, out var eName))
                {
                    bool isPrimarySwitch = IsPrimarySwitch(ref lastCatBlock, gname);
                    // Description drops every " - AI_DEFAULT" occurrence, while VarName keeps the
                    // full text.
                    string shortTitle = gname.Replace(" - AI_DEFAULT", "");
                    inSwIOList.Add(new IOVar
                    {
                        NodeID = nid,
                        EVarType = EnControlVar.SWIN,
                        VarName = gname,
                        Override = igsOverride,
                        VarValue = gvalue,
                        Index = ii,
                        Description = shortTitle,
                        IsPrimary = isPrimarySwitch,
                        Extra = eName
                    });
                }
                else
                {
                    // As with GAP variables, entries read before the failure remain in the cache.
                    string pstrErrorMsg = "ERROR(1): Initialize IO Switch In values failed at index " + ii + " -- IO Variable Name is Empty";
                    nvex = new NveException(pstrErrorMsg);
                    break;
                }
            }
            return inSwIOList;
        }

        /// <summary>
        /// Mirrors GetNodeIOVarsInSw for output switches, except that " - AO_DEFAULT" is the text
        /// removed from the description.
        /// </summary>
        private Collection<IOVar> GetNodeIOVarsOutSw(uint nid, bool bReLoad, out NveException nvex)
        {
            nvex = null;
            Collection<IOVar> outSwIOList;//collection of IOVar structures
            NodeVars nodeVars;
            if (_nodeVars.TryGetValue(nid, out nodeVars))
            {
                outSwIOList = nodeVars.OutSwList;
                if (!bReLoad)
                {
                    if (outSwIOList.Count > 0) { return outSwIOList; } // just the cached version
                }
                else
                {
                    outSwIOList.Clear();
                } // else we want to reload
            }
            else
            {
                var nVars = new NodeVars();
                _nodeVars.Add(nid, nVars);
                outSwIOList = nVars.OutSwList;
            }

            string lastCatBlock = "";
            var num_gaps = NativeMethodAccessors.GetNumIOVarsOutSw(nid);
            for (int ii = 0; ii < num_gaps; ii++)
            {
                if (NativeMethodAccessors.GetGapOutSw(nid, ii, out var gname, out var gvalue, out var igsOverride, out var eName))
                {
                    bool isPrimarySwitch = IsPrimarySwitch(ref lastCatBlock, gname);
                    string shortTitle = gname.Replace(" - AO_DEFAULT", "");
                    outSwIOList.Add(new IOVar
                    {
                        NodeID = nid,
                        EVarType = EnControlVar.SWOUT,
                        VarName = gname,
                        Override = igsOverride,
                        VarValue = gvalue,
                        Index = ii,
                        Description = shortTitle,
                        IsPrimary = isPrimarySwitch,
                        Extra = eName
                    });
                }
                else
                {
                    string pstrErrorMsg = "ERROR(1): Initialize IO Switch Out values failed at index " + ii + " -- IO Variable Name is Empty";
                    nvex = new NveException(pstrErrorMsg);
                    break;
                }
            }
            return outSwIOList;
        }

        /// <summary>
        /// The cross-reference readers share the cache rules but skip the block logic: every entry
        /// is primary, Description is the raw name, and Extra is left unset.
        /// </summary>
        private Collection<IOVar> GetNodeIOVarsXrefIn(uint nid, bool bReLoad, out NveException nvex)
        {
            nvex = null;
            Collection<IOVar> inSwXrefIOList;//collection of IOVar structures
            NodeVars nodeVars;
            if (_nodeVars.TryGetValue(nid, out nodeVars))
            {
                inSwXrefIOList = nodeVars.XInSwList;
                if (!bReLoad)
                {
                    if (inSwXrefIOList.Count > 0)
                    {
                        return inSwXrefIOList; // just the cached version
                    }
                }
                else
                {
                    inSwXrefIOList.Clear();
                } // else we want to reload
            }
            else
            {
                var nVars = new NodeVars();
                _nodeVars.Add(nid, nVars);
                inSwXrefIOList = nVars.XInSwList;
            }

            // if we get here we must reload
            var num_gaps = NativeMethodAccessors.GetNumIOVarsXrefIn(nid);
            for (int ii = 0; ii < num_gaps; ii++)
            {
                if (NativeMethodAccessors.GetGapXrefIn(nid, ii, out var gname, out var gvalue, out var igsOverride))
                {
                    inSwXrefIOList.Add(new IOVar
                    {
                        NodeID = nid,
                        EVarType = EnControlVar.XREFIN,
                        VarName = gname,
                        Override = igsOverride,
                        VarValue = gvalue,
                        Index = ii,
                        Description = gname,
                        IsPrimary = true
                    });
                }
                else
                {
                    string pstrErrorMsg = "ERROR(1): Initialize IO Xref In values failed at index " + ii + " -- IO Variable Name is Empty";
                    nvex = new NveException(pstrErrorMsg);
                    break;
                }
            }
            return inSwXrefIOList;
        }

        /// <summary>
        /// Same as GetNodeIOVarsXrefIn, for output cross-references stored in XOutSwList.
        /// </summary>
        private Collection<IOVar> GetNodeIOVarsXrefOut(uint nid, bool bReLoad, out NveException nvex)
        {
            nvex = null;
            Collection<IOVar> outSwXrefIOList;//collection of IOVar structures
            NodeVars nodeVars;
            if (_nodeVars.TryGetValue(nid, out nodeVars))
            {
                outSwXrefIOList = nodeVars.XOutSwList;
                if (!bReLoad)
                {
                    if (outSwXrefIOList.Count > 0)
                    {
                        return outSwXrefIOList; // just the cached version
                    }
                }
                else
                {
                    outSwXrefIOList.Clear();
                } // else we want to reload
            }
            else
            {
                var nVars = new NodeVars();
                _nodeVars.Add(nid, nVars);
                outSwXrefIOList = nVars.XOutSwList;
            }

            // if we get here we must reload
            var num_gaps = NativeMethodAccessors.GetNumIOVarsXrefOut(nid);
            for (int ii = 0; ii < num_gaps; ii++)
            {
                if (NativeMethodAccessors.GetGapXrefOut(nid, ii, out var gname, out var gvalue, out var igsOverride))
                {
                    outSwXrefIOList.Add(new IOVar
                    {
                        NodeID = nid,
                        EVarType = EnControlVar.XREFOUT,
                        VarName = gname,
                        Override = igsOverride,
                        VarValue = gvalue,
                        Index = ii,
                        Description = gname,
                        IsPrimary = true
                    });
                }
                else
                {
                    string pstrErrorMsg = "ERROR(1): Initialize IO Xref Out values failed at index " + ii + " -- IO Variable Name is Empty";
                    nvex = new NveException(pstrErrorMsg);
                    break;
                }
            }
            return outSwXrefIOList;
        }

        /// <summary>
        /// Reads comms names without caching. A name the native call fails to return is skipped
        /// rather than reported, so nvex stays null and the list can be shorter than the count.
        /// </summary>
        private static List<string> GetNodeCommsNames(uint nid, out NveException nvex)
        {
            List<string> inSwCommsNames = new List<string>();//list of comms in the above named node

            nvex = null;

            var num_gaps = NativeMethodAccessors.GetNumCommsNames(nid);
            for (uint ii = 0; ii < num_gaps; ii++)
            {
                // Each read starts from an empty string, passed by ref for GetCommName to fill.
                string commName = string.Empty;
                if (NativeMethodAccessors.GetCommName(nid, ii, ref commName))
                {
                    inSwCommsNames.Add(commName);
                }
            }
            return inSwCommsNames;
        }
    }
}
