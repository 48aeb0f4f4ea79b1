/*
 * Edits the breakpoint list of one node. When the node is connected, it fetches the node's
 * variable names through the node data service and builds a dotted-name tree for picking
 * variables. It then reads the saved breakpoints through the native config accessors, matching
 * each to a loaded variable by name. Any edit to the list, to an item or to the conjunction marks
 * the tab as modified. Save writes the list to the config, and Apply also sends a
 * breakpoints-changed notice that clears the flag on success. Node must be set before
 * InitWorkspace, and variables must load before breakpoints are read.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using nVe.Notifications;
using nVe.DataServices;
using nVe.Utility;
using nVe.Utils;
using static VWF.NativeMethodAccessors;
using VWF.VWF_Common;

namespace nVe.ViewModel
{
    /// <summary>
    /// Uses ModifiedFlag, DisplayName and UnmodDisplayName from the base workspace; every edit path
    /// sets the modified marker prefix on the tab name and ModifiedFlag together so the two stay in
    /// step.
    /// </summary>
    public class BreakpointsViewModel : WorkspaceViewModel
    {

        /// <summary>
        /// Supplies the node's variable list and the breakpoint-hit callback registered in the
        /// constructor.
        /// </summary>
        private readonly INodeDataService NodeDataService;
        /// <summary>
        /// Used only to send the breakpoints-changed notice after Apply writes the config.
        /// </summary>
        private readonly IConfigDataService ConfigDataService;

        #region Relay Commands

        private RelayCommand _ovrdFilterCommand;
        public RelayCommand OvrdFilterCommand
        {
            get
            {
                return _ovrdFilterCommand ?? (_ovrdFilterCommand = new RelayCommand(
                    () =>
                    {
                    },                            // Do Nothing
                    () => true));
            }
        }

        private RelayCommand _filterCommand;
        public RelayCommand FilterCommand
        {
            get
            {
                return _filterCommand ?? (_filterCommand = new RelayCommand(
                    () =>
                    {
                        // Rebuilds the visible tree from names containing VarFilter; the message
                        // shows the filter in quotes, so a filter of temp gives "temp". CanExecute
                        // goes through IsFilterOK, so an empty filter cannot run.
                        GetFilteredTree();
                        FilterMessage = $"\"{VarFilter}\"";
                    },
                    () => IsFilterOK()));
            }
        }

        private RelayCommand _clearFilterCommand;
        public RelayCommand ClearFilterCommand
        {
            get
            {
                return _clearFilterCommand ?? (_clearFilterCommand = new RelayCommand(
                    () =>
                    {
                        // Resetting the filter and loading with an empty string shows the cached
                        // full tree again rather than rebuilding it.
                        VarFilter = string.Empty;
                        LoadTreeItems("");
                        FilterMessage = "None";

                    },
                    () => true));
            }
        }

        private RelayCommand _clearBPsCommand;
        public RelayCommand ClearBPsCommand
        {
            get
            {
                return _clearBPsCommand ?? (_clearBPsCommand = new RelayCommand(
                    () =>
                    {
                        // Marks the tab modified only when something was removed, so clearing an
                        // already empty list leaves it unmodified.
                        if (SelectedBreakPoints.Count > 0)
                        {
                            SelectedBreakPoints.Clear();
                            DisplayName = NveAppAttributes.ModifiedFlagTabDisplay + UnmodDisplayName;
                            ModifiedFlag = true;
                        }
                    },
                    () => true));
            }
        }

        private RelayCommand _enableBPsCommand;
        public RelayCommand EnableBPsCommand
        {
            get
            {
                return _enableBPsCommand ?? (_enableBPsCommand = new RelayCommand(
                    () =>
                    {
                        // Tracks whether any item actually flipped, so enabling a list whose items
                        // are all enabled already does not mark the tab modified.
                        var changed = false;
                        foreach (var bpVar in SelectedBreakPoints)
                        {
                            if (!bpVar.BreakEnabled)
                            {
                                changed = true;
                                bpVar.BreakEnabled = true;
                            }
                        }

                        if (changed)
                        {
                            DisplayName = NveAppAttributes.ModifiedFlagTabDisplay + UnmodDisplayName;
                            ModifiedFlag = true;
                        }
                    }));
            }
        }

        private RelayCommand _disableBPsCommand;
        public RelayCommand DisableBPsCommand
        {
            get
            {
                return _disableBPsCommand ?? (_disableBPsCommand = new RelayCommand(
                    () =>
                    {
                        var changed = false;
                        foreach (var bpVar in SelectedBreakPoints)
                        {
                            if (bpVar.BreakEnabled)
                            {
                                changed = true;
                                bpVar.BreakEnabled = false;
                            }
                        }

                        if (changed)
                        {
                            DisplayName = NveAppAttributes.ModifiedFlagTabDisplay + UnmodDisplayName;
                            ModifiedFlag = true;
                        }
                    }));
            }
        }

        private RelayCommand _applyBPsCommand;
        public RelayCommand ApplyBPsCommand
        {
            get
            {
                return _applyBPsCommand ?? (_applyBPsCommand = new RelayCommand(
                    () =>
                    {
                        // NeedApply is cleared at once, but ModifiedFlag is cleared only in the
                        // asynchronous callback after the notice succeeds, so on failure Apply
                        // stays enabled through ModifiedFlag.
                        ApplyBPChanges();
                        NeedApply = false;
                    },
                    () => NeedApply || ModifiedFlag));
            }
        }

        private RelayCommand _saveBPsCommand;
        public RelayCommand SaveBPsCommand
        {
            get
            {
                return _saveBPsCommand ?? (_saveBPsCommand = new RelayCommand(
                    () =>
                    {
                        // Writes the config only; no notice is sent and ModifiedFlag is left set,
                        // so the tab stays marked modified and Apply stays enabled.
                        SaveBPChanges();
                    },
                    () => ModifiedFlag));
            }
        }

        private RelayCommand<ControlVarTreeItemViewModel> _addTreeVarsCommand;
        public RelayCommand<ControlVarTreeItemViewModel> AddTreeVarsCommand
        {
            get
            {
                return _addTreeVarsCommand ?? (_addTreeVarsCommand = new RelayCommand<ControlVarTreeItemViewModel>(
                    (p) =>
                    {
                        // PathName is the full dotted name, and it must equal a loaded variable
                        // name exactly; a group node such as pump in pump.speed has no matching
                        // variable, so nothing is added. The same variable can be added more than
                        // once.
                        var varname = p.PathName;
                        var cVar = GetVarFromListByName(varname);
                        if (cVar == null)
                        {
                            return;
                        }
                        var item = new BreakPointVar(cVar);
                        SelectedBreakPoints.Add(item);
                        DisplayName = NveAppAttributes.ModifiedFlagTabDisplay + UnmodDisplayName;
                        ModifiedFlag = true;
                    }
                    ));
            }
        }

        private RelayCommand _goToGAPCommand;
        public RelayCommand GoToGAPCommand
        {
            get
            {
                // Enabled only while a breakpoint is selected; if there is no main view model the
                // call does nothing.
                return _goToGAPCommand ?? (_goToGAPCommand = new RelayCommand(
                    () =>  ViewModelLocator.Main?.GoToGap(Node, SelectedBreakPoint.VarName),
                    () => SelectedBreakPoint != null));
            }
        }

        private RelayCommand _showHelpCommand;
        public RelayCommand ShowHelpCommand
        {
            get
            {
                return _showHelpCommand ?? (_showHelpCommand = new RelayCommand(
                    () =>
                    {
                        var mainVM = ViewModelLocator.Main;
                        // Help opens only through the main view's command, and only when that
                        // command reports it can execute.
                        if (mainVM?.ShowHelpHtmlCommand.CanExecute(null) == true)
                        {
                            mainVM.ShowHelpHtmlCommand.Execute(@"GAP Node Breakpoints.html");
                        }
                    }));
            }
        }

        #endregion Relay Commands

        #region Properties

        private bool _isVarSelected;
        public bool IsVarSelected
        {
            get => _isVarSelected;
            set
            {
                if (_isVarSelected == value)
                    return;

                _isVarSelected = value;
                OnPropertyChanged("IsVarSelected");
            }
        }

        /// <summary>
        /// Reads the main view model on each access; returns false when there is no main view
        /// model.
        /// </summary>
        public static bool IsProjectLoaded
        {
            get
            {
                var mainVM = ViewModelLocator.Main;
                return mainVM is { IsProjectLoaded: true };
            }
        }

        private string _varFilter = string.Empty;
        public string VarFilter
        {
            get => _varFilter;
            set
            {
                if (_varFilter == value)
                    return;

                _varFilter = value;
                OnPropertyChanged("VarFilter");
            }
        }

        private int _totalVarCount;
        public int TotalVarCount
        {
            get => _totalVarCount;
            set
            {
                if (_totalVarCount == value)
                    return;

                _totalVarCount = value;
                OnPropertyChanged("TotalVarCount");
            }
        }

        private string _statusMessage = string.Empty;
        public string StatusMessage
        {
            get => _statusMessage;
            set
            {
                if (_statusMessage == value)
                    return;

                _statusMessage = value;
                OnPropertyChanged("StatusMessage");
            }
        }

        private string _filterMessage = "None";
        public string FilterMessage
        {
            get => _filterMessage;
            set
            {
                if (_filterMessage == value)
                    return;

                _filterMessage = value;
                OnPropertyChanged("FilterMessage");
            }
        }

        private BreakPointVar _selectedBreakPoint;
        public BreakPointVar SelectedBreakPoint
        {
            get => _selectedBreakPoint;
            set
            {
                if (_selectedBreakPoint != value)
                {
                    _selectedBreakPoint = value;
                    OnPropertyChanged("SelectedBreakPoint");
                    // Keeps IsVarSelected in step with the selection so bindings can enable
                    // controls without a null check.
                    IsVarSelected = value != null;
                }
            }
        }

        /// <summary>
        /// Order matters: position i is saved as config index i + 1, and the hit callback's index n
        /// addresses this list directly.
        /// </summary>
        public ObservableCollection<BreakPointVar> SelectedBreakPoints { get; } = new ObservableCollection<BreakPointVar>();

        /// <summary>
        /// Variables of the current node; name lookups scan it from the start.
        /// </summary>
        public ObservableCollection<ControlVar> ControlVars { get; } = new ObservableCollection<ControlVar>();

        NodeItem _node;
        public NodeItem Node
        {
            get => _node;
            set
            {
                // Null is ignored, so once set the node cannot be cleared; NodeID is copied from
                // each new node.
                if (value == null)
                    return;

                if (_node == value)
                    return;

                _node = value;
                NodeID = _node.NodeID;
                OnPropertyChanged("Node");
            }
        }

        public ObservableCollection<ControlVarTreeItemViewModel> VarnameTreeItems { get; } = new ObservableCollection<ControlVarTreeItemViewModel>();

        private string _searchText = string.Empty;
        public string SearchText
        {
            get => _searchText;
            set
            {
                if (_searchText == value)
                    return;

                _searchText = value;
                OnPropertyChanged("SearchText");
            }
        }
        /// <summary>
        /// Flat dotted variable names in the order the service returned them; both the full and the
        /// filtered tree are built from this list.
        /// </summary>
        private readonly List<string> _varnameslist = new List<string>();
        /// <summary>
        /// Cache of the unfiltered tree. It is built on the first unfiltered load after each variable load and then reused.
        /// </summary>
        private readonly ObservableCollection<ControlVarTreeItemViewModel> _fullVarList = new ObservableCollection<ControlVarTreeItemViewModel>();

        /// <summary>
        /// Also set by ReadBreakpointsFromConfig, so loading a config whose conjunction differs
        /// from the current value marks the tab modified too.
        /// </summary>
        private bool _isAnd;
        public bool IsAnd
        {
            get => _isAnd;
            set
            {
                if (_isAnd == value)
                    return;

                _isAnd = value;
                DisplayName = NveAppAttributes.ModifiedFlagTabDisplay + UnmodDisplayName;
                ModifiedFlag = true;
                OnPropertyChanged("IsAnd");
            }
        }

        public static bool IsIoSwitch => false;
        private bool _canGoToGap;
        public bool CanGoToGap
        {
            get => _canGoToGap;
            set
            {
                if (_canGoToGap == value)
                    return;

                _canGoToGap = value;
                OnPropertyChanged("CanGoToGap");
            }
        }

        private bool _canAddToView;
        public bool CanAddToView
        {
            get => _canAddToView;
            set
            {
                if (_canAddToView == value)
                    return;

                _canAddToView = value;
                OnPropertyChanged("CanAddToView");
            }
        }

        private bool _showContextMenu;
        public bool ShowContextMenu
        {
            get => _showContextMenu;
            set
            {
                if (_showContextMenu == value)
                    return;

                _showContextMenu = value;
                OnPropertyChanged("ShowContextMenu");
            }
        }

        /// <summary>
        /// Set by InitWorkspace when a project is loaded, so Apply is enabled before any edit;
        /// cleared after Apply runs.
        /// </summary>
        private bool _needApply;
        public bool NeedApply
        {
            get => _needApply;
            set
            {
                if (_needApply == value)
                    return;

                _needApply = value;
                OnPropertyChanged("NeedApply");
            }
        }
        #endregion Properties

        #region Methods

        private void GetControlVars()
        {
            ControlVars.Clear();
            // Only client nodes fetch variables, and only while connected or on heartbeat; other
            // node types leave ControlVars empty, and unknown types only report a status.
            switch (Node.NodeType)
            {
                case EvwNodeType.ENTClient:
                    if (Node.NodeServerStatus is NdMsg.EStatus.CONNECTED or NdMsg.EStatus.HEARTBEAT)
                    {
                        GetGapControlVars();
                    }
                    break;

                case EvwNodeType.ENTUnknown:
                    StatusMessage = "Project Node Type is not set. Node Status: " + NdMsg.GetStat(Node.NodeServerStatus);
                    NveVMBase.ILog(StatusMessage);
                    break;
            }
        }

        private void GetFilteredTree()
        {
            LoadTreeItems(VarFilter);
        }

        /// <summary>
        /// Only an empty filter is rejected; a filter of spaces still runs and matches names
        /// containing spaces.
        /// </summary>
        private bool IsFilterOK()
        {
            if (VarFilter.Length == 0)
                return false;

            return true;
        }

        private bool IsBPListModified()
        {
            return ModifiedFlag;
        }

        private RelayCommand _refreshTreeCommand;
        public RelayCommand RefreshTreeCommand
        {
            get
            {
                // Forces a fresh fetch by passing reload true, which also clears ControlVars
                // first.
                return _refreshTreeCommand ?? (_refreshTreeCommand = new RelayCommand(
                    () => GetGapControlVars(true)));
            }
        }

        /// <summary>
        /// Without reload, ControlVars is not cleared here; GetControlVars clears it before
        /// calling, and the callback appends to it.
        /// </summary>
        private void GetGapControlVars(bool reload = false)
        {
            if (reload)
                ControlVars.Clear();
            NodeDataService.GetGapVarsList(Node, reload, (item, error) =>
            {
                // On error nothing below runs, so the name list, cached tree and breakpoints keep
                // their previous contents.
                if (error != null)
                {
                    NveException.HandleNodeDataException(error);
                    return;
                }

                // Clearing the cached tree makes the next unfiltered load rebuild it from the new
                // names.
                _varnameslist.Clear();
                _fullVarList.Clear();
                foreach (var var in item)
                {
                    ControlVars.Add(new GapVar(var));
                    _varnameslist.Add(var.VarName);
                }

                // For example, variables pump.speed, pump.temp and valve give a count of 3 and
                // top-level groups pump and valve.
                TotalVarCount = ControlVars.Count;
                // Shows the unfiltered tree whatever VarFilter currently holds.
                LoadTreeItems("");

                // now load breakpoints for this node
                if (ControlVars.Count != 0)
                    ReadBreakpointsFromConfig();
            });          
        }

        private void ApplyBPChanges()
        {                 
            SaveBreakpointsToConfig();
            // On success the tab returns to its unmodified name; on error the flag stays set.
            ConfigDataService.SendBreakPointsChanged(Node.NodeID, true, (error) =>
            {
                if (error != null)
                {
                    NveException.HandleCfgDataException(error);
                    return;
                }
                ModifiedFlag = false;
                DisplayName = UnmodDisplayName;
            });
        }

        private void SaveBPChanges()
        {
            SaveBreakpointsToConfig();
        }

        /// <summary>
        /// Exact, case-sensitive comparison; returns the first match, or null when no variable has
        /// that name.
        /// </summary>
        private ControlVar GetVarFromListByName(string varName)
        {
            ControlVar controlVar = null;
            foreach (var var in ControlVars)
            {
                if (var.VarName == varName)
                    return var;
            }

            return controlVar;
        }

        private void SaveBreakpointsToConfig()
        {
            // Resetting first keeps breakpoints removed from the list from staying in the config;
            // the list is then written at contiguous indices from 1, so three items go to 1, 2 and
            // 3.
            ResetNodeBreakpoints(NodeID);
            var count = SelectedBreakPoints.Count;
            for (var i = 0; i < count; i++)
            {
                SetNodeBreakpoint(NodeID, i + 1, SelectedBreakPoints[i].VarName, SelectedBreakPoints[i].VarCompareRule,
                    SelectedBreakPoints[i].CompareValueForOutput, SelectedBreakPoints[i].VarType, SelectedBreakPoints[i].EnabledFlagForOutput, SelectedBreakPoints[i].AutoDisableForOutput);
            }
            SetNodeBreakpointConjunction(NodeID, IsAnd ? "AND" : "OR");
        }
        /// <summary>
        /// Reads indices 1, 2, 3 and so on until GetNodeBreakpoint returns false, so reading stops
        /// at the first missing index. Entries whose variable is not loaded are skipped, so the
        /// list can be shorter than the config and later entries move to lower positions.
        /// </summary>
        private void ReadBreakpointsFromConfig()
        {
            var atEnd = false;
            var varName = "";
            var varRule = "";
            var rValue = "";
            var rTime = "";
            var enabled = "";
            var autoDisable = "";
            var index = 1;

            // Replaces the whole list, discarding any unsaved edits.
            SelectedBreakPoints.Clear();
            while (!atEnd)
            {
                // First get the next breakpoint defn from the cfg doc (if any left)
                if (GetNodeBreakpoint(NodeID, index, ref varName, ref varRule, ref rValue,
                    ref rTime, ref enabled, ref autoDisable))
                {
                    // convert breakpoint info to a breakpoint
                    var controlVar = GetVarFromListByName(varName);
                    if (controlVar != null)
                    {
                        // The item is fully set up before it is added, so its property changes
                        // occur before the collection handler subscribes to it and do not mark the
                        // tab modified.
                        var bpVar = new BreakPointVar(controlVar)
                        {
                            VarCompareRule = varRule,
                        };
                        bpVar.SetCompareValueFromInput(rValue);
                        bpVar.SetEnabledFlagFromInput(enabled);  //allow for old .cfg format
                        bpVar.SetAutoDisableFromInput(autoDisable);
                        SelectedBreakPoints.Add(bpVar);
                    }
                }
                else
                {
                    atEnd = true;
                }
                index++;
            }

            // Starts as OR; any stored value other than exactly AND results in OR.
            var conjunction = "OR";
            GetNodeBreakpointConjunction(NodeID, ref conjunction);
            IsAnd = (conjunction == "AND");
        }

        /// <summary>
        /// For the names pump.speed, pump.temp and valve, the top level is the groups pump (two
        /// names) and valve (one name); each tree item builds its own children from its group.
        /// </summary>
        private void LoadTreeItems(string filter = "")
        {
            // full tree is no filter
            if (filter.Length == 0)
            {
                // only load once
                if (!_fullVarList.Any())
                {
                    // GroupBy keeps groups in the order their keys first appear in the name list.
                    var gapItemGroups = _varnameslist.GroupBy(name => GetNodeName(name)).ToList();
                    for (var i = 0; i < gapItemGroups.Count; i++)
                    {
                        _fullVarList.Add(new ControlVarTreeItemViewModel(gapItemGroups[i].Key, gapItemGroups[i].ToList()));
                    }
                }
                // The same cached item instances are shown each time, so their expansion state
                // survives filtering and clearing.
                VarnameTreeItems.Clear();
                foreach (var treeItem in _fullVarList)
                {
                    VarnameTreeItems.Add(treeItem);
                }
            }
            else
            {
                // we are filtering the tree on text that contains a var name
                VarnameTreeItems.Clear();
                // Case-insensitive substring match on the whole dotted name, so PUMP matches
                // pump.speed; non-matches come back empty and are dropped before grouping, and new
                // tree items are built on every filtered load.
                var gapItemGroups = _varnameslist.Select(x => GetFilteredName(x, filter)).ToList().
                    Where(y => y.Length > 0).GroupBy(name => GetNodeName(name)).ToList();
                for (var i = 0; i < gapItemGroups.Count; i++)
                {
                    var nvTreeItem = new ControlVarTreeItemViewModel(gapItemGroups[i].Key, gapItemGroups[i].ToList());
                    // The limit counts top-level groups, not leaves, so a few groups with many
                    // leaves are still fully expanded.
                    if (gapItemGroups.Count < 20)
                    {
                        // expand all the nodes for all items - but if item
                        //  count is fairly large (due to broad filter) then expanding
                        //  every item is too slow, so limit it.
                        nvTreeItem.ExpandAllNodes(true);
                    }
                    VarnameTreeItems.Add(nvTreeItem);
                }
            }
        }
        #endregion Methods

        #region Utility Functions
        /// <summary>
        /// Returns the text before the first dot: pump.speed.max gives pump and valve gives valve.
        /// A name starting with a dot does not match, because the pattern needs at least one
        /// non-dot character first, so it gives an empty string, as does a null or empty name.
        /// </summary>
        private static string GetNodeName(string varname)
        {
            const string pattern = @"^([^.]+)(\..*)?";
            if (string.IsNullOrEmpty(varname))
            {
                return "";
            }
            var mtc = "";
            try
            {
                if (Regex.IsMatch(varname, pattern))
                {
                    mtc = Regex.Match(varname, pattern).Result("$1");
                }
            }
            catch (NotSupportedException)
            {
                // RightToLeft not supported.
                return "";
            }
            catch (ArgumentException)
            {
                // There was a problem with the <pattern> or replacement pattern.
                return "";
            }

            return mtc;
        }

        /// <summary>
        /// Returns the name itself or an empty string, so the caller can drop non-matches by
        /// length; the comparison ignores case under the current culture.
        /// </summary>
        private static string GetFilteredName(string varname, string filter)
        {
            if (string.IsNullOrEmpty(varname))
            {
                return "";
            }
            var listItem = "";
            if (varname.Contains(filter, System.StringComparison.CurrentCultureIgnoreCase))
            {
                listItem = varname;
            }
            return listItem;
        }
        #endregion Utility Functions

        /// <summary>
        /// Reloads the node's config before reading, so the list reflects the stored breakpoints
        /// and any unsaved edits are replaced.
        /// </summary>
        public void RespondBreakpointsUpdated()
        {
            ReLoadCfgFile(NodeID);
            ReadBreakpointsFromConfig();
        }

        public BreakpointsViewModel(INodeDataService nodeData, IConfigDataService cfgData)
        {
            NodeDataService = nodeData;
            ConfigDataService = cfgData;

            SelectedBreakPoints.CollectionChanged += SelectedBreakPoints_CollectionChanged; ;
            // A negative index clears every hit marker; an index inside the list marks that one
            // item; anything else, or a different node, is ignored. A new hit does not clear
            // earlier markers.
            NodeDataService.RegisterBreakpointHitCallback((nid, n) =>
            {
                if (nid == NodeID) //only respond if it is the same NodeID
                    if(n < 0)
                    {
                        foreach (var item in SelectedBreakPoints)
                            item.IsHit = false;
                    }
                    else if(n < SelectedBreakPoints.Count)
                        SelectedBreakPoints[n].IsHit = true;
            });
        }

        /// <summary>
        /// Subscribes each added item to BPItem_PropertyChanged and unsubscribes each item reported
        /// as removed.
        /// </summary>
        private void SelectedBreakPoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (BreakPointVar item in e.OldItems)
                {
                    item.PropertyChanged -= BPItem_PropertyChanged;
                }
            }
            if (e.NewItems != null)
                foreach (BreakPointVar item in e.NewItems)
                {
                    item.PropertyChanged += BPItem_PropertyChanged;
                }
        }
        
        /// <summary>
        /// Any property change on any subscribed item marks the tab modified, whichever property it
        /// was.
        /// </summary>
        private void BPItem_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            DisplayName = NveAppAttributes.ModifiedFlagTabDisplay + UnmodDisplayName;
            ModifiedFlag = true;
        }
        #region WorkspaceViewModel Methods

        public override void InitWorkspace()
        {
            base.InitWorkspace();
            // The unmodified name is kept so that the modified marker can be prefixed and later
            // removed.
            DisplayName = Node.NodeName + NveAppAttributes.BreakpointsViewBaseName;
            DisplayNameUnMod = DisplayName;
            if (Node != null)
            {
                StatusMessage = NdMsg.GetStat(Node.NodeServerStatus);
                GetControlVars();
                // With a project loaded, Apply is enabled immediately so the current list can be
                // pushed without editing it first.
                if (IsProjectLoaded)
                    NeedApply = true;
            }
            // The IsRegistered check keeps repeated initialisation from registering a second
            // handler for the same recipient.
            if (!WeakReferenceMessenger.Default.IsRegistered<NotificationMessage<ConnectionNotification>>(this))
            {
                WeakReferenceMessenger.Default.Register<NotificationMessage<ConnectionNotification>>(this, (r, nm) =>
                {
                    // Only serverstatus messages for this node are handled, and messages targeted
                    // at another window are ignored.
                    if (nm.Notification == "serverstatus")
                    {
                        if (nm.Target != null && nm.Target != this)   // if a target & not to this window exit
                            return;
                        if (Node == null)
                            return;
                        if (Node.NodeID != nm.Content.NodeID)
                            return;
                        Node.NodeServerStatus = nm.Content.NodeStatus;
                        StatusMessage = NdMsg.GetStat(Node.NodeServerStatus);
                        // CONNECTED always refetches, HEARTBEAT fetches only if nothing is loaded
                        // yet, and any other status clears ControlVars while leaving the tree and
                        // breakpoint list as they are.
                        if (Node.NodeServerStatus is NdMsg.EStatus.CONNECTED)
                        {
                            GetControlVars();
                        }
                        else if (Node.NodeServerStatus is NdMsg.EStatus.HEARTBEAT)
                        {
                            if (ControlVars.Count == 0)
                            {
                                GetControlVars();
                            }
                        }
                        else
                        {
                            ControlVars.Clear();
                        }
                    }
                });
            }
        }

        public override bool IsWorkspaceOkToClose(bool closingAll)
        {
            var canClose = true;
            var mainVM = ViewModelLocator.Main;
            if (!NoSaveOnClose)
            {
                if (ModifiedFlag)
                {
                    // After a Yes To All, later tabs close without asking because
                    // CloseAllWithoutSaving is set.
                    if (!mainVM.CloseAllWithoutSaving)
                    {
                        bool? dlgResult = null;
                        if (closingAll)
                            dlgResult = mainVM?.ShowYesNoYesToAllDialog($"WARNING: {DisplayNameUnMod} view is modified", "Do you want to close without saving?", Dialogs.DIALOG_ICON.Warn);
                        else
                            dlgResult = mainVM?.ShowYesNoDialog($"WARNING: {DisplayNameUnMod} view is modified", "Do you want to close without saving?", Dialogs.DIALOG_ICON.Warn);

                        // A null result stands for Yes To All and sets the shared flag; true
                        // closes; false keeps the tab open. If there is no main view model the
                        // result is null and is treated the same as Yes To All.
                        if (!dlgResult.HasValue)  // Yes To All Selected
                        {
                            mainVM.CloseAllWithoutSaving = true;
                            canClose = true;
                        }
                        else if (dlgResult == false)  // cancel clicked
                        {
                            canClose = false;
                        }
                    }
                }
            }
            return canClose;
        }

        protected override void OnDispose()
        {
            // Removes the server status handler registered in InitWorkspace so that it stops
            // updating this instance.
            WeakReferenceMessenger.Default.UnregisterAll(this);
            base.OnDispose();
        }

        public override void ClearModifiedFlag()
        {
            ModifiedFlag = false;
            // The marker is removed only when the name starts with it, compared without case, so
            // calling this on an unmodified tab leaves the name unchanged.
            if (DisplayName.StartsWith(NveAppAttributes.ModifiedFlagTabDisplay, System.StringComparison.CurrentCultureIgnoreCase))
                DisplayName = DisplayName.Remove(0,NveAppAttributes.ModifiedFlagTabDisplay.Length);
        }
        #endregion WorkspaceViewModel Methods
    }
}
