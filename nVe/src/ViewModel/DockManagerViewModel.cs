using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using MvvmDialogs;
using nVe.DataServices;

namespace nVe.ViewModel
{
    /// <summary>
    /// The document tabs of the main window. A node's tab of a kind is opened once per node and
    /// brought to the front when asked again; closing asks the tab (IsWorkspaceOkToClose) first.
    /// </summary>
    public class DockManagerViewModel : NveVMBase
    {
        private readonly IDialogService DialogService;
        private readonly IConfigDataService ConfigDataService;
        private readonly INodeDataService NodeDataService;

        public DockManagerViewModel(IEnumerable<WorkspaceViewModel> workspaceViewModels, IDialogService dlgService,
            IConfigDataService cfgDataService, INodeDataService nodeDataService)
        {
            DialogService = dlgService;
            ConfigDataService = cfgDataService;
            NodeDataService = nodeDataService;

            Workspaces = new ObservableCollection<WorkspaceViewModel>();
            Workspaces.CollectionChanged += OnWorkspacesChanged;
            if (workspaceViewModels != null)
            {
                foreach (var wvm in workspaceViewModels)
                    Workspaces.Add(wvm);
            }
        }

        public ObservableCollection<WorkspaceViewModel> Workspaces { get; }

        WorkspaceViewModel _activeWorkspace;
        public WorkspaceViewModel ActiveWorkspace
        {
            get { return _activeWorkspace; }
            set
            {
                if (value != null)
                {
                    value.RequestFocus = true;
                    value.RequestFocus = false;
                }
                if (_activeWorkspace == value)
                    return;
                _activeWorkspace = value;
                OnPropertyChanged("ActiveWorkspace");
            }
        }

        void OnWorkspacesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var w in e.NewItems.OfType<WorkspaceViewModel>())
                    w.RequestClose += OnWorkspaceRequestClose;
            }
            if (e.OldItems != null)
            {
                foreach (var w in e.OldItems.OfType<WorkspaceViewModel>())
                    w.RequestClose -= OnWorkspaceRequestClose;
            }
        }

        void OnWorkspaceRequestClose(object sender, EventArgs e)
        {
            CloseWorkspace((WorkspaceViewModel)sender, false);
        }

        /// <summary>
        /// Closes the tab if it agrees; returns false when it refused.
        /// </summary>
        bool CloseWorkspace(WorkspaceViewModel workspace, bool closingAll)
        {
            if (!workspace.IsWorkspaceOkToClose(closingAll))
                return false;
            Workspaces.Remove(workspace);
            workspace.IsClosed = true;
            workspace.Dispose();
            if (ActiveWorkspace == workspace)
                ActiveWorkspace = Workspaces.LastOrDefault();
            return true;
        }

        /// <summary>
        /// Closes every tab the predicate picks; false when one of them refused.
        /// </summary>
        bool CloseWorkspaces(Func<WorkspaceViewModel, bool> which)
        {
            bool allClosed = true;
            foreach (var w in Workspaces.Where(which).ToList())
                allClosed &= CloseWorkspace(w, true);
            return allClosed;
        }

        void Show(WorkspaceViewModel workspace)
        {
            workspace.InitWorkspace();
            if (!Workspaces.Contains(workspace))
            {
                workspace.IsClosed = false;
                Workspaces.Add(workspace);
            }
            workspace.TransformScale = TransformScale;
            ActiveWorkspace = workspace;
        }

        T FindNodeWorkspace<T>(uint nodeID) where T : WorkspaceViewModel =>
            Workspaces.OfType<T>().FirstOrDefault(w => w.NodeID == nodeID);

        public WorkspaceViewModel GetCurrentWorkSpaControlTypeForNode(Type type, NodeItem node) =>
            node == null ? null : Workspaces.FirstOrDefault(w => w.GetType() == type && w.NodeID == node.NodeID);

        #region Show
        public void ShowWelcomeView() => Show(ViewModelLocator.Welcome);

        public void ShowNotesView()
        {
            ViewModelLocator.Notes.Init();
            Show(ViewModelLocator.Notes);
        }

        public void ShowLogsView() => Show(ViewModelLocator.NLogs);

        public void ShowATView() => Show(ViewModelLocator.AT);

        public void ShowNufView(NodeItem node) =>
            Show(FindNodeWorkspace<NufViewModel>(node.NodeID) ?? new NufViewModel() { Node = node });

        public void ShowGapDiagnosticsView(NodeItem node) =>
            Show(FindNodeWorkspace<GapDiagnosticsViewModel>(node.NodeID) ?? new GapDiagnosticsViewModel(NodeDataService) { Node = node });

        public void ShowEgdModelView(NodeItem node) =>
            Show(FindNodeWorkspace<EgdModelViewModel>(node.NodeID) ?? new EgdModelViewModel(ConfigDataService, NodeDataService, DialogService) { Node = node });

        public void ShowEgdControlView(NodeItem node) =>
            Show(FindNodeWorkspace<EgdControlViewModel>(node.NodeID) ?? new EgdControlViewModel(ConfigDataService, NodeDataService, DialogService) { Node = node });

        public void ShowControlVarsView(NodeItem node) =>
            Show(FindNodeWorkspace<ControlVarsViewModel>(node.NodeID) ?? new ControlVarsViewModel(ConfigDataService, DialogService, NodeDataService) { Node = node });

        public void ShowIOVarsView(NodeItem node) =>
            Show(FindNodeWorkspace<IOVarsViewModel>(node.NodeID) ?? new IOVarsViewModel(NodeDataService) { Node = node });

        public void ShowBreakpointsView(NodeItem node) =>
            Show(FindNodeWorkspace<BreakpointsViewModel>(node.NodeID) ?? new BreakpointsViewModel(NodeDataService, ConfigDataService) { Node = node });

        public void ShowPortSetCfgView(NodeItem node) => Show(GetPortSetCfgViewModel(node));

        /// <summary>
        /// The force tab works on the node's communications settings, so it takes the node's
        /// communications tab model (made, not shown, when none is open).
        /// </summary>
        public void ShowModbusForceView(NodeItem node) =>
            Show(FindNodeWorkspace<ModbusForceViewModel>(node.NodeID) ?? new ModbusForceViewModel(GetPortSetCfgViewModel(node), ConfigDataService, DialogService));

        PortSetCfgViewModel GetPortSetCfgViewModel(NodeItem node)
        {
            var portws = FindNodeWorkspace<PortSetCfgViewModel>(node.NodeID);
            if (portws == null)
            {
                portws = new PortSetCfgViewModel(ConfigDataService, NodeDataService, DialogService);
                portws.InitDataFromNode(node);
            }
            return portws;
        }
        #endregion

        #region Close
        public bool ClearAllProjectSpecificWorkspaces() =>
            CloseWorkspaces(w => !(w is WelcomeViewModel || w is LogsViewModel || w is ATViewModel));

        /// <summary>
        /// Closes the tabs that show a node's GAP variables.
        /// </summary>
        public void ClearGapVarDependantWorkspaces() =>
            CloseWorkspaces(w => w is ControlVarsViewModel || w is BreakpointsViewModel || w is GapDiagnosticsViewModel);

        public void ClearWorkspacesForNodeID(int nid) => CloseWorkspaces(w => w.NodeID == nid);

        public void CloseAllPortSetCfgViews() => CloseWorkspaces(w => w is PortSetCfgViewModel);

        public void CloseAllModbusForceViews() => CloseWorkspaces(w => w is ModbusForceViewModel);

        public void ClosePortSetCfgView(uint nid) => CloseWorkspaces(w => w is PortSetCfgViewModel && w.NodeID == nid);

        public void CloseBreakpointView(uint nid) => CloseWorkspaces(w => w is BreakpointsViewModel && w.NodeID == nid);

        public void CloseModbusForceView(uint nid) => CloseWorkspaces(w => w is ModbusForceViewModel && w.NodeID == nid);
        #endregion

        #region GAP variables
        public void TurnOffGAPVariableUpdates()
        {
            foreach (var cv in Workspaces.OfType<ControlVarsViewModel>())
                cv.TurnOffGAPVariableUpdates();
        }

        public void TurnOffGAPVariableUpdates(uint nid) => FindNodeWorkspace<ControlVarsViewModel>(nid)?.TurnOffGAPVariableUpdates();

        public void UpdateGAPVariableIndexes()
        {
            foreach (var cv in Workspaces.OfType<ControlVarsViewModel>())
                cv.UpdateVariableIndexes();
        }

        public void UpdateGAPVariableIndexes(uint nid) => FindNodeWorkspace<ControlVarsViewModel>(nid)?.UpdateVariableIndexes();
        #endregion

        public bool IsPortSetCfgViewDirty() => Workspaces.OfType<PortSetCfgViewModel>().Any(w => w.ModifiedFlag);

        /// <summary>
        /// Asks every modified tab whether it may be closed (it offers to save); false when one
        /// refuses.
        /// </summary>
        public bool CheckModifiedFlags() => Workspaces.Where(w => w.ModifiedFlag).ToList().All(w => w.IsWorkspaceOkToClose(true));

        /// <summary>
        /// Ends the AutoTest run thread before the program exits.
        /// </summary>
        public void StopAtExecuteThread() => ATViewModel.SR?.TerminateRunThread.Set();

        public void SetViewScaling(double scaling)
        {
            TransformScale = scaling;
            foreach (WorkspaceViewModel wvm in Workspaces)
            {
                wvm.TransformScale = scaling;
                wvm.TransformScaleContext = scaling;
            }
        }
    }
}
