using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using VWF;
using VWF.VWF_Common;
using static VWF.NativeMethodAccessors;
using nVe.Utils;
using VWF.AT;

namespace nVe.DataServices;

/// <summary>
/// Relays native node messages to one registered listener per event and caches each node's variable
/// lists by node id, so repeated requests for the same node reuse the same collections.
/// </summary>
public class NodeDataService : INodeDataService
{
    /// <summary>
    /// Guards the event subscription so that calling InitNodeDataService again does not attach
    /// NodeMessageHandler a second time and deliver every message twice.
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
    private Action<uint> _callbackBPDisabled;
    private Action<uint, int> _callbackBreakpointHit;

    /// <summary>
    /// One entry per node id, created lazily by whichever Get*Vars method first sees that id. The
    /// entry is never removed here, so cached lists outlive a node unless a reload is forced.
    /// </summary>
    private readonly Dictionary<uint, NodeVars> _nodeVars = new();

    /// <summary>
    /// Init the LoadX Client
    /// </summary>
    public void InitNodeDataService(Action<Exception> callback)
    {
        // The callback is the only way the result is reported, so a null callback is rejected up
        // front rather than being silently skipped.
        if (callback is null)
            throw new ArgumentNullException(nameof(callback));

        Exception error = null;

        // The native event is static-like and shared, so the subscription happens at most once per
        // service instance. Later calls only report success.
        if (!_isInitClient)
        {
            VWF.VWF_Model.vwfLibInterface.NodeMessageEvent += NodeMessageHandler;
            _isInitClient = true;
        }

        // The error is always null on this path, so callers always receive a null exception.
        callback.Invoke(error);
    }

    /// <summary>
    /// Each Register method replaces any earlier listener rather than adding to it, so only the
    /// last registration for an event is called. Passing null unregisters, because every invoke
    /// uses ?.Invoke.
    /// </summary>
    public void RegisterNodeConnectedCallback(Action<uint> callback)
    {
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
    /// This function is the handler to receive MessageClasses from LoadX via NativeMethodAccessors
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void NodeMessageHandler(object sender, EventArgs e)
    {
        // Interface Refactor: when we establish a hard cast and stop inheriting MessageEventArgs we can simplify the at response message here to remove the cast
        // we can then make the at message event unnecessary and just use the message event we are already listening to
        if (e is NodeAtMessageEventArgs atMessage)
        {
            // AT responses carry a time and a message object instead of the generic int, double
            // and string fields, so they are dispatched here and return before the cast below,
            // which would otherwise throw for this event type.
            _callbackAtResponseRec?.Invoke(atMessage.NodeId, atMessage.Time, atMessage.Msg);
            return;
        }

        // A direct cast throws InvalidCastException for any other EventArgs type. Only
        // NodeAtMessageEventArgs is filtered out above.
        var msg = (NodeMessageEventArgs)e;

        // The table is rebuilt on every message. The keys must stay unique, because a duplicate
        // key makes the collection initializer throw ArgumentException on every incoming message.
        Dictionary<uint, Action<NodeMessageEventArgs>> messageCallbackMapping = new()
        {
            //                DataRequestMsgKeyType values
            {(uint)DataRequestMsgKeyType.EvwDrConnected, nm =>
                {
                    NativeMethodAccessors.NLogV("NodeDataService Node Message: CONNECTED: " + nm.NodeId + " " + nm.MessageString);
                    _callbackConnectedNode?.Invoke(nm.NodeId);
                }
            },
            {(uint)DataRequestMsgKeyType.EvwDrShutdown, nm =>
                {
                    NativeMethodAccessors.NLogV("NodeDataService Node Message: SHUTDOWN: " + nm.NodeId + " " + nm.MessageString);
                    _callbackShutdown?.Invoke(nm.NodeId);
                }
            },
            {(uint)DataRequestMsgKeyType.EvwDrHeartbeat, nm => {
                    _callbackHeartbeat?.Invoke(nm.NodeId);
                }
            },
            {(uint)DataRequestMsgKeyType.EvwDrNUF, nm => { _callbackNUF?.Invoke(nm.NodeId, nm.MessageDbl, nm.MessageInt, nm.MessageString); } },
            {(uint)DataRequestMsgKeyType.EvwDrLoadComplete, nm => { _callbackLoadComplete?.Invoke( nm.NodeId, nm.MessageInt, nm.MessageString); } },
            {(uint)DataRequestMsgKeyType.EvwDrProjectClosing, nm => { _callbackPrjClosing?.Invoke( nm.NodeId, nm.MessageInt, nm.MessageString); } },
            {(uint)DataRequestMsgKeyType.EvwDrNodeClosing, nm => { _callbackNodeClosing?.Invoke( nm.NodeId, nm.MessageInt, nm.MessageString); } },
            {(uint)DataRequestMsgKeyType.EvwDrProjectClosed, nm => { _callbackPrjClosed?.Invoke( nm.NodeId,  nm.MessageInt, nm.MessageString); } },
            {(uint)DataRequestMsgKeyType.EvwDrDynIOLoadComplele, nm => { _callbackDynIOLoadComplete?.Invoke(nm.NodeId, nm.MessageString); } },
            {(uint)DataRequestMsgKeyType.EvwDrCeUnloadComplele, nm => { _callbackCeUnloadComplete?.Invoke(nm.NodeId, nm.MessageString); } },
            {(uint)DataRequestMsgKeyType.EvwDrCeReloadComplele, nm => { _callbackCeReloadComplete?.Invoke(nm.NodeId,  nm.MessageString); } },
            {(uint)DataRequestMsgKeyType.EvwDrBPDisabled, nm => { _callbackBPDisabled?.Invoke(nm.NodeId); } },
            {(uint)DataRequestMsgKeyType.EvwDrBPHit, nm => { _callbackBreakpointHit?.Invoke(nm.NodeId, nm.MessageInt); } }
        };

        // A message key with no entry is logged as a warning instead of being thrown, so new
        // native message types do not break the handler.
        if (msg != null && messageCallbackMapping.TryGetValue(msg.MsgKey, out var action))
        {
            action(msg);
        }
        else
        {
            // The key is logged both in decimal and as four-digit hex. For example, key 258 is
            // written as "258 (0x0102)".
            NativeMethodAccessors.NLogW("Unhandled Node MessageHandeler key " + msg.MsgKey + " (0x" + msg.MsgKey.ToString("X4", System.Globalization.CultureInfo.InvariantCulture) + ")");
        }
    }

    /// <summary>
    /// Rebuilds the script-editor lists from scratch. The lists are cleared even when no data is
    /// loaded, so a false dataLoaded leaves them all empty.
    /// </summary>
    public void PopulateATScriptData(bool dataLoaded, Collection<NodeItem> niList)
    {
        var sdi = ScriptData.Instance;
        ScriptData.ClearCollections();

        if (!dataLoaded)
            return;

        // this route is model agnostic - changes made for GapSolution Models to add additional AT variables
        // refactor - can we somehow make this use the interface, not the level node specifically? we need all the level node types
        // need a similar interface for map views
        foreach (var ni in niList)
        {
            // Only level node types contribute entries. Every other node type adds nothing, which
            // keeps the per-node lists aligned by position across all collections.
            switch (ni.NodeType)
            {
                case EvwNodeType.VWF_NT_LEVEL_MM:
                case EvwNodeType.VWF_NT_LEVEL_RS:
                case EvwNodeType.VWF_NT_LEVEL_XFMM:
                {
                    // Each level node must append exactly one collection to each list. The
                    // position in the list identifies the node, so when a callback returns early
                    // on error, that list falls one entry behind and InconsistentLengths will
                    // throw.
                    GetGapVarsList(ni, true, (item, error) =>
                    {
                        if (error != null)
                        {
                            NveException.HandleNodeDataException(error, true);
                            return;
                        }

                        var varNames     = new ObservableCollection<string>();
                        var varNamesTune = new ObservableCollection<string>();

                        foreach (var variable in item)
                        {
                            varNames.Add(variable.VarName);
                            // Tunable names go into both lists, so the Tune list is always a
                            // subset of the GAP list for the same node.
                            if (variable.IsTunable)
                                varNamesTune.Add(variable.VarName);
                        }

                        sdi.VariableListsGAP.Add(varNames);
                        sdi.VariableListsGAPTune.Add(varNamesTune);
                    });

                    // The GAP callback has already added this node's entry by now, so
                    // VariableListsGAP.Count equals the current node position plus one while the
                    // remaining callbacks run.
                    GetIOVarsList(ni, true, EnControlVar.SWIN, (item, error) =>
                    {
                        if (error != null)
                        {
                            NveException.HandleNodeDataException(error, true);
                            return;
                        }

                        var varNames     = new ObservableCollection<string>();
                        var varNamesClean = new List<string>();
                        var varNamesMap  = new Dictionary<string, string>();

                        foreach (var variable in item)
                        {
                            varNames.Add(variable.VarName);

                            // this section is used to create Search/Replace lists for Script Evaluation.  IAT needs specific order of items to do replacement correctly.
                            // first we take each variable name from IOVar list in order that they are found in the node
                            var tempName = variable.VarName;
                            // next, use Regular Expression to replace all special characters and spaces in the string that match expression pattern
                            // see: http://stackoverflow.com/a/5591365
                            tempName = Regex.Replace(tempName, @"[^\u0000-\u007F]+", string.Empty);
                            // This is to replace Whitespace such as the non-breaking space
                            // see: http://stackoverflow.com/a/5591365
                            tempName = Regex.Replace(tempName, @"\s+", string.Empty);
                            // Both regexes remove characters outright, with no replacement. For
                            // example, "Pump 1 Speed" becomes "Pump1Speed", and characters outside
                            // ASCII are dropped.
                            varNamesClean.Add(tempName);

                            // Each name and its Extra are mapped in both directions, upper-cased.
                            // If a name repeats, or a name equals an Extra, Add throws
                            // ArgumentException. That is only logged, and the rest of the row's
                            // mappings are skipped.
                            try
                            {
                                varNamesMap.Add(variable.VarName.ToUpper(), variable.Extra.ToUpper());
                                varNamesMap.Add(variable.Extra.ToUpper(), variable.VarName.ToUpper());
                            }
                            catch (ArgumentException)
                            {
                                // varNames.Count already includes the current row, so the number
                                // reported is one-based.
                                NLogW($"Bad data on line {varNames.Count}" + $" of the spreadsheet for node {ni.NodeName}. Run the spreadsheet utility to fix.");
                            }
                        }

                        sdi.VariableMapsInSwExtra.Add(varNamesMap);
                        sdi.VariableListsInSw.Add(varNames);
                        sdi.VariableListsInSwNoSpaces.Add(varNamesClean);
                    });

                    GetIOVarsList(ni, true, EnControlVar.SWOUT, (item, error) =>
                    {
                        if (error != null)
                        {
                            NveException.HandleNodeDataException(error, true);
                            return;
                        }

                        var varNames      = new ObservableCollection<string>();
                        var varNamesClean  = new List<string>();
                        var varNamesMap   = new Dictionary<string, string>();

                        foreach (var variable in item)
                        {
                            varNames.Add(variable.VarName);

                            // this section is used to create Search/Replace lists for Script Evaluation.  IAT needs specific order of items to do replacement correctly.
                            // first we take each variable name from IOVar OUT list in order that they are found in the node 
                            var tempName = variable.VarName;
                            // next, use Regular Expression to replace all special characters and spaces in the string that match expression pattern
                            // see: http://stackoverflow.com/a/5591365
                            tempName = Regex.Replace(tempName, @"[^\u0000-\u007F]+", string.Empty);
                            // This is to replace Whitespace such as the non-breaking space
                            // see: http://stackoverflow.com/a/5591365
                            tempName = Regex.Replace(tempName, @"\s+", string.Empty);
                            varNamesClean.Add(tempName);

                            // As in the input-switch branch, a duplicate here is only logged, and
                            // the rest of the row's mappings are skipped.
                            try
                            {
                                varNamesMap.Add(variable.VarName.ToUpper(), variable.Extra.ToUpper());
                                varNamesMap.Add(variable.Extra.ToUpper(), variable.VarName.ToUpper());
                            }
                            catch (ArgumentException)
                            {
                                NLogW($"Bad data on line {varNames.Count}" + $" of the spreadsheet for node {ni.NodeName}. Run the spreadsheet utility to fix.");
                            }
                        }

                        sdi.VariableListsOutSw.Add(varNames);
                        sdi.VariableListsOutSwNoSpaces.Add(varNamesClean);
                        sdi.VariableMapsOutSwExtra.Add(varNamesMap);
                    });

                    GetIOVarsList(ni, true, EnControlVar.XREFIN, (item, error) =>
                    {
                        if (error != null)
                        {
                            NveException.HandleNodeDataException(error, true);
                            return;
                        }

                        var varNames = new ObservableCollection<string>();

                        foreach (var variable in item)
                            varNames.Add(variable.VarName);

                        sdi.VariableListsXrefInSw.Add(varNames);
                    });

                    GetIOVarsList(ni, true, EnControlVar.XREFOUT, (item, error) =>
                    {
                        if (error != null)
                        {
                            NveException.HandleNodeDataException(error, true);
                            return;
                        }

                        var varNames = new ObservableCollection<string>();

                        foreach (var variable in item)
                            varNames.Add(variable.VarName);

                        sdi.VariableListsXrefOutSw.Add(varNames);
                    });


                    GetCommsNamesList(ni, (item, error) =>
                    {
                        if (error != null)
                        {
                            NveException.HandleNodeDataException(error, true);
                            return;
                        }

                        // The two fixed entries come first in the combined list, ahead of the
                        // node's own comm names.
                        var varNamesAll     = new ObservableCollection<string>() { "ALL_COMMS", "SERVLINK" };
                        var varNamesModbus  = new ObservableCollection<string>();

                        foreach (var commName in item)
                        {
                            // Empty names and repeated names are skipped, so each distinct comm
                            // name appears once, in first-seen order.
                            if (string.IsNullOrEmpty(commName))
                                continue;

                            if (varNamesModbus.Contains(commName))
                                continue;

                            varNamesModbus.Add(commName);
                            varNamesAll.Add(commName);
                        }

                        sdi.VariableListsModbus.Add(varNamesModbus);
                        sdi.VariableListsAllComms.Add(varNamesAll);

                        // seems to me that this is ensuring that all comms node types get comms variable entries,
                        // which do not exist otherwise since comms nodes are not CeNodes
                        // we should ensure, when making script data, that the CeNode types have valid data here to begin with
                        if (sdi.VariableListsModbus.Count != sdi.VariableListsGAP.Count)
                        {
                            sdi.VariableListsModbus.Add([]);
                            sdi.VariableListsAllComms.Add([]);
                        }
                    });
                    break;
                }
            }
        }

        // Thrown after all nodes have been processed. The lists stay populated, possibly
        // misaligned, when the exception leaves this method.
        if (InconsistentLengths())
        {
            throw new NveException("All IAT variable lists must contain the same number of observable collections");
        }
    }

    // REFACTOR IN PROGRESS: this check is to avoid a crash in IAT as this can get out of sync under certain conditions (switching models)
    // so, we are testing for this state and throwing an error to avoid it
    // there are hidden problems here
    private static bool InconsistentLengths()
    {
        // Every list is compared against VariableListsGAP, and each entry is indexed by node
        // position, so any mismatch in count means some node is missing an entry in some list.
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
    /// Provides a list of GAP Variables for the node.  If reLoad parameter is true, it forces the original list to be cleared and reloaded.
    /// </summary>
    /// <param name="ni"></param>
    /// <param name="reLoad">Triggers a list refresh when 'True'</param>
    /// <param name="callback"> The result of the operation:
    /// Collection'GapVar': A collection of GAP variables
    /// nveException: An optional error message
    /// </param>
    public void GetGapVarsList(NodeItem ni, bool reLoad, Action<Collection<GapVar>, NveException> callback)
    {
        if (callback is null)
            throw new ArgumentNullException(nameof(callback));

        NveException error;
        Collection<GapVar> gvars;

        // A null node still produces an empty, non-null collection along with the error, so
        // callers can iterate the result without checking for null.
        if (ni is null)
        {
            error = new NveException("Get GAP variables request failed : node is null");
            gvars = [];
        }
        else
        {
            gvars = GetNodeGapVars(ni.NodeID, reLoad, out error);
        }

        callback(gvars, error);
    }

    public void GetIOVarsList(NodeItem ni, bool bReLoad, EnControlVar varType, Action<Collection<IOVar>, NveException> callback)
    {
        if (callback is null)
            throw new ArgumentNullException(nameof(callback));

        // If varType is none of the four handled switch values, the callback receives an empty
        // collection and a null error.
        NveException error = null;
        var ioVars = new Collection<IOVar>();

        if (ni is null)
            error = new NveException("Get IO variables request failed : node is null");
        else
        {
            switch (varType)
            {
                case EnControlVar.SWIN:
                    ioVars = GetNodeIOVarsInSw(ni.NodeID, bReLoad, out error);
                    break;
                case EnControlVar.SWOUT:
                    ioVars = GetNodeIOVarsOutSw(ni.NodeID, bReLoad, out error);
                    break;
                case EnControlVar.XREFIN:
                    ioVars = GetNodeIOVarsXrefIn(ni.NodeID, bReLoad, out error);
                    break;
                case EnControlVar.XREFOUT:
                    ioVars = GetNodeIOVarsXrefOut(ni.NodeID, bReLoad, out error);
                    break;
            }
        }

        callback(ioVars, error);
    }

    /// <summary>
    /// This method is static and does not use the per-node cache, so comm names are fetched from
    /// the native side on every call.
    /// </summary>
    public static void GetCommsNamesList(NodeItem ni, Action<List<string>, NveException> callback)
    {
        if (callback is null)
            throw new ArgumentNullException(nameof(callback));

        NveException error;
        List<string> commNames = [];

        if (ni is null)
        {
            error = new NveException("Get comms names request failed : node is null");
        }
        else
        {
            commNames = GetNodeCommsNames(ni.NodeID, out error);
        }

        callback(commNames, error);
    }

    /// <summary>
    /// Uses LoadX method to get requested GAP list, and creates the GAP collection for reference
    /// </summary>
    /// <param name="nid">Node id for reference</param>
    /// <param name="nvex">NveException object, to log any exceptions</param>
    private Collection<GapVar> GetNodeGapVars(uint nid, bool bReLoad, out NveException nvex)
    {
        nvex = null;
        Collection<GapVar> gapList;

        if (_nodeVars.TryGetValue(nid, out var nodeVars))
        {
            gapList = nodeVars.GapVarsList;

            // An empty cached list counts as "not loaded" and is fetched again. Because of this, a
            // node that has no variables is queried every time.
            if (bReLoad == false)
            {
                // dont reload, return cached copy if it exists
                if (gapList.Count > 0)
                    return gapList;
            }
            else
            {
                // Force a refresh, remove the cached copy before reloading
                gapList.Clear();
            }
        }
        else
        {
            // new node
            var nodevars = new NodeVars();
            _nodeVars.Add(nid, nodevars);
            gapList = nodevars.GapVarsList;
        }


        var numGapVars = GetNumGapVars(nid); //NumGapVars accessor

        // A negative count is recorded as an error, but the method does not return. The loop below
        // then runs zero times and the cleared list comes back empty.
        if (numGapVars < 0)
        {
            var errorMsg = "Error getting the number of GAP Variables";
            nvex = new NveException(errorMsg);
        }

        for (var ii = 0; ii < numGapVars; ii++)
        {
            var isTunable = false;
            var validVar = GetGapVar(nid, ii, out var varName, out var gapValue, out var varType, out var isTunableStr);

            if (validVar)
            {
                // node aware
                if (isTunableStr == "*")
                    isTunable = true;

                var gapVar = new GapVar
                {
                    IsTunable = isTunable,
                    VarName = varName,
                    VarValue = gapValue,
                    VarType = varType,
                    Index = ii,
                    NodeID = nid
                };

                gapList.Add(gapVar);
            }
            else
            {
                var errorMsg = "ERROR(1): Initialize Gap values failed at index " + ii + " -- Gap Variable Name is Empty";
                nvex = new NveException(errorMsg);
                // Reading stops at the first invalid index. Variables before it stay in the cache,
                // so the next call without reload returns this partial list.
                break;
            }
        }

        return gapList;
    }

    /// <summary>
    /// Returns a value indicating whether the current switch is the Primary or not
    /// </summary>
    /// <param name="lastCatBlock">The last category block processed - this value is supplied as a ref param as this method will update it</param>
    /// <param name="currentSwitch">The current switch being processed</param>
    /// <returns></returns>
    private static bool IsPrimarySwitch(ref string lastCatBlock, string currentSwitch)
    {
        var primarySwitch = true;

        // A dash at position 0 is treated the same as having no dash.
        var indexOfDash = currentSwitch.IndexOf('-');
        if (indexOfDash > 0)
        {
            // grab the string prior to the first dash
            var currentCatBlock = currentSwitch.Substring(0, indexOfDash - 1);

            // Category blocks are compared case-insensitively. A switch is primary only when it
            // starts a new block, so each run of switches sharing a category yields a single
            // primary entry.
            if (currentCatBlock.Trim().Equals(lastCatBlock, StringComparison.InvariantCultureIgnoreCase))
            {
                // this is a continuation
                primarySwitch = false;
            }
            else
            {
                // new block 
                lastCatBlock = currentCatBlock.Trim();
            }

            // determine if the current switch is in our exception list
            // if so, we mark it as not primary
            if (currentSwitch.Contains("(1=true) - ") ||
                currentSwitch.Contains("LNK_ERR - ") ||
                currentSwitch.Contains("CAN_LOAD - ") ||
                currentSwitch.Contains("Group Fault - ") ||
                currentSwitch.Contains("Alarm Output - ") ||
                currentSwitch.Contains("Watchdog Status (0=OK)") ||
                currentSwitch.Contains("(0=no fault) - ") ||
                currentSwitch.Contains("RXTXERRS - "))
            {
                primarySwitch = false;
            }
        }
        else
        {
            // new block 
            // there is no dash - it does not make sense; always take this one
            lastCatBlock = currentSwitch;
        }

        return primarySwitch;
    }

    /// <summary>
    /// Uses LoadX method to get requested Input Switch IO List, and creates the IO collection for reference
    /// </summary>
    /// <param name="nid">Node Id for reference</param>
    /// <param name="bReLoad">When 'true', will force the Input Switch list to be refreshed and reloaded from load file.</param>
    /// <param name="nvex">NveException for capturing error codes</param>
    private Collection<IOVar> GetNodeIOVarsInSw(uint nid, bool bReLoad, out NveException nvex)
    {
        nvex = null;
        Collection<IOVar> inSwList;

        if (_nodeVars.TryGetValue(nid, out var nodeVars))
        {
            inSwList = nodeVars.InSwList;
            if (bReLoad == false)
            {
                // dont reload, return cached copy if it exists
                if (inSwList.Count > 0)
                    return inSwList;
            }
            else // refresh forced
            {
                // Force a refresh by removing the cached copy of data.
                inSwList.Clear();
            }
        }
        else
        {
            // new node
            var nodevars = new NodeVars();
            _nodeVars.Add(nid, nodevars);
            inSwList = nodevars.InSwList;
        }

        var numIOVarsInSw = GetNumIOVarsInSw(nid);
        // The primary-switch tracking starts fresh for every reload and depends on the native
        // index order. Reading the switches in any other order would change which switches are
        // marked primary.
        var currentCatBlock = "";

        for (var ii = 0; ii < numIOVarsInSw; ii++)
        {
            var valid = GetGapInSw(nid, ii, out var varName, out var varValue, out var varOverride, out var varExtra);

            if (valid)
            {
                // node aware
                var primarySwitch = IsPrimarySwitch(ref currentCatBlock, varName);

                // strip unnecessary content for display
                var description = varName.Replace(" - AI_DEFAULT", "");
                var ioVar = new IOVar
                {
                    NodeID = nid,
                    EVarType = EnControlVar.SWIN,
                    VarName = varName,
                    Override = varOverride,
                    VarValue = varValue,
                    Index = ii,
                    Description = description,
                    IsPrimary = primarySwitch,
                    Extra = varExtra
                };

                inSwList.Add(ioVar);
            }
            else
            {
                var errorMsg = "ERROR(1): Initialize IO Switch In values failed at index " + ii + " -- IO Variable Name is Empty";
                nvex = new NveException(errorMsg);
                break;
            }
        }

        return inSwList;
    }

    /// <summary>
    /// Uses LoadX method to get requested Output Switch IO List, and creates the IO collection for reference
    /// </summary>
    /// <param name="nid">Node Id for reference</param>
    /// <param name="bReLoad">When 'true', will force the Output Switch list to be refreshed and reloaded from load file.</param>
    /// <param name="nvex">NveException for capturing error codes</param>
    private Collection<IOVar> GetNodeIOVarsOutSw(uint nid, bool bReLoad, out NveException nvex)
    {
        nvex = null;
        Collection<IOVar> outSwList;

        if (_nodeVars.TryGetValue(nid, out var nodeVars))
        {
            outSwList = nodeVars.OutSwList;
            if (bReLoad == false)
            {
                // dont reload, return cached copy if it exists
                if (outSwList.Count > 0)
                    return outSwList;
            }
            else
            {
                // Force a refresh by removing the cached copy of data.
                outSwList.Clear();
            }
        }
        else
        {
            // new node
            var nodevars = new NodeVars();
            _nodeVars.Add(nid, nodevars);
            outSwList = nodevars.OutSwList;
        }

        // The count is cast to int so it can be compared with the loop index.
        var numIOVarsOutSw = (int)GetNumIOVarsOutSw(nid);
        var currentCatBlock = "";

        for (var ii = 0; ii < numIOVarsOutSw; ii++)
        {
            var valid = GetGapOutSw(nid, ii, out var varName, out var varValue, out var varOverride, out var varExtra);

            if (valid)
            {
                // node aware
                var primarySwitch = IsPrimarySwitch(ref currentCatBlock, varName);

                // strip unnecessary content for display
                var description = varName.Replace(" - AO_DEFAULT", "");
                var ioVar = new IOVar
                {
                    NodeID = nid,
                    EVarType = EnControlVar.SWOUT,
                    VarName = varName,
                    Override = varOverride,
                    VarValue = varValue,
                    Index = ii,
                    Description = description,
                    IsPrimary = primarySwitch,
                    Extra = varExtra
                };

                outSwList.Add(ioVar);
            }
            else
            {
                var errorMsg = "ERROR(1): Initialize IO Switch Out values failed at index " + ii + " -- IO Variable Name is Empty";
                nvex = new NveException(errorMsg);
                break;
            }
        }

        return outSwList;
    }

    /// <summary>
    /// Uses LoadX method to get requested Xref In IO List, and creates the IO collection for reference
    /// </summary>
    /// <param name="nid">Node Id for reference</param>
    /// <param name="bReLoad">When 'true', will force the Cross Reference In list to be refreshed and reloaded from load file.</param>
    /// <param name="nvex">NveException for capturing error codes</param>
    private Collection<IOVar> GetNodeIOVarsXrefIn(uint nid, bool bReLoad, out NveException nvex)
    {
        nvex = null;
        Collection<IOVar> xInSwList;

        if (_nodeVars.TryGetValue(nid, out var nodeVars))
        {
            xInSwList = nodeVars.XInSwList;
            if (bReLoad == false)
            {
                // dont reload, return cached copy if it exists
                if (xInSwList.Count > 0)
                    return xInSwList;
            }
            else
            {
                // Force a refresh by removing the cached copy of data.
                xInSwList.Clear();
            }
        }
        else
        {
            // new node
            var nodevars = new NodeVars();
            _nodeVars.Add(nid, nodevars);
            xInSwList = nodevars.XInSwList;
        }

        var numIOVarsXrefIn = (int)GetNumIOVarsXrefIn(nid); //NumIOVarsXrefIn accessor

        for (var ii = 0; ii < numIOVarsXrefIn; ii++)
        {
            var valid = GetGapXrefIn(nid, ii, out var varName, out var varValue, out var varOverride); //GetGapXrefIn accessor

            if (valid)
            {
                // node aware
                var ioVar = new IOVar
                {
                    NodeID = nid,
                    EVarType = EnControlVar.XREFIN,
                    VarName = varName,
                    Override = varOverride,
                    VarValue = varValue,
                    Index = ii,
                    Description = varName, // There is no description on Xrefs, will simply use var name.
                    IsPrimary = true
                };

                xInSwList.Add(ioVar);
            }
            else
            {
                var errorMsg = "ERROR(1): Initialize IO Xref In values failed at index " + ii + " -- IO Variable Name is Empty";
                nvex = new NveException(errorMsg);
                break;
            }
        }

        return xInSwList;
    }

    /// <summary>
    /// Uses LoadX method to get requested Xref Out IO List, and creates the IO collection for reference
    /// </summary>
    /// <param name="nid">Node Id for reference</param>
    /// <param name="bReLoad">When 'true', will force the Cross Reference Out list (i.e. Xref to Switch) to be refreshed and reloaded from load file.</param>
    /// <param name="nvex">NveException for capturing error codes</param>
    private Collection<IOVar> GetNodeIOVarsXrefOut(uint nid, bool bReLoad, out NveException nvex)
    {
        nvex = null;
        Collection<IOVar> xOutSwList;

        if (_nodeVars.TryGetValue(nid, out var nodeVars))
        {
            xOutSwList = nodeVars.XOutSwList;
            if (bReLoad == false)
            {
                // dont reload, return cached copy if it exists
                if (xOutSwList.Count > 0)
                    return xOutSwList;
            }
            else
            {
                // Force a refresh by removing the cached copy of data.
                xOutSwList.Clear();
            }
        }
        else
        {
            // new node
            var nodevars = new NodeVars();
            _nodeVars.Add(nid, nodevars);
            xOutSwList = nodevars.XOutSwList;
        }

        var numIOVarsXrefOut = (int)GetNumIOVarsXrefOut(nid); //NumIOVarsXrefOut accessor

        for (var ii = 0; ii < numIOVarsXrefOut; ii++)
        {
            //GetGapXrefOut accessor
            var valid = GetGapXrefOut(nid, ii, out var varName, out var varValue, out var varOverride);

            if (valid)
            {
                // node aware
                var ioVar = new IOVar
                {
                    NodeID = nid,
                    EVarType = EnControlVar.XREFOUT,
                    VarName = varName,
                    Override = varOverride,
                    VarValue = varValue,
                    Index = ii,
                    Description = varName, // There is no description on Xrefs, will simply use var name.
                    IsPrimary = true
                };

                xOutSwList.Add(ioVar);
            }
            else
            {
                var errorMsg = "ERROR(1): Initialize IO Xref Out values failed at index " + ii + " -- IO Variable Name is Empty";
                nvex = new NveException(errorMsg);
                break;
            }
        }

        return xOutSwList;
    }

    /// <summary>
    /// Uses LoadX method to get the node's comms names list
    /// </summary>
    /// <param name="nid">Node Id for reference</param>
    /// <param name="nvex">NveException for capturing error codes</param>
    private static List<string> GetNodeCommsNames(uint nid, out NveException nvex)
    {
        List<string> commNameList = new();
        nvex = null;

        var numComms = GetNumCommsNames(nid);
        // When GetCommName returns false, that index is skipped instead of stopping the loop, so
        // the list can be shorter than numComms.
        for (uint commIdx = 0; commIdx < numComms; commIdx++)
        {
            var tmpCommName = string.Empty;
            if (GetCommName(nid, commIdx, ref tmpCommName))
            {
                commNameList.Add(tmpCommName);
            }
        }

        return commNameList;
    }
}
