/*
 * Tree entry for one configured node that wraps a NodeItem and builds its child entries according
 * to the node type and the license. It also keeps an IsReadyForReload flag current from two
 * messenger notifications. "vwfnodemessage" clears the flag on reload and sets it on unload, for
 * this node's ID only. "serverstatus" clears it when the node's previous server status was a
 * disconnected, failed or bad state, then records the new status. Types without a fixed layout
 * load their sections from the config service, and each section loads its settings as leaf
 * entries.
 */
using CommunityToolkit.Mvvm.Messaging;
using nVe.Notifications;
using nVe.Utils;
using nVe.DataServices;
using VWF;
using VWF.VWF_Common;

namespace nVe.ViewModel
{
    public class NodeItemViewModel : NveTreeItemViewModel
    {
        #region Private Data
        /// <summary>
        /// Used to fetch sections for node types without a fixed child list, and handed on to each
        /// section entry.
        /// </summary>
        private readonly IConfigDataService ConfigDataService;
        private readonly NodeItem _node;
        /// <summary>
        /// Set true by CE_UNLOADED, and cleared by CE_RELOADED or by a server-status message that
        /// arrives while the node is disconnected.
        /// </summary>
        private bool _isReadyForReload;
        #endregion // Private Data

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the NodeItemViewModel class.
        /// </summary>
        public NodeItemViewModel(NodeItem node, ProjectViewModel parentProject, IConfigDataService cfgDataService)
            : base(parentProject, true)
        {
            _node = node;
            ConfigDataService = cfgDataService;
            // The guard prevents registering twice for the same message type, which
            // WeakReferenceMessenger would reject with an exception. The weak registration does
            // not keep this view model alive.
            if (!WeakReferenceMessenger.Default.IsRegistered<NotificationMessage<VWFNotification>>(this))
                WeakReferenceMessenger.Default.Register<object, NotificationMessage<VWFNotification>>(this,
                    (r, vwfm) =>
                    {
                        if (vwfm.Notification == "vwfnodemessage")
                        {
                            // A null Target means a broadcast. A targeted message is handled only
                            // by the instance it names.
                            if ((vwfm.Target != null) && (vwfm.Target != this))
                                return;     //Not for us, so ignore
                            if (Node == null)
                                return;
                            // Messages for other nodes are ignored, because every node entry
                            // receives the broadcast.
                            if (Node.NodeID != vwfm.Content.NodeID)
                                return;
                            // Any other status leaves the flag unchanged.
                            if (vwfm.Content.VWFMessage == VwfMsg.EStatus.CE_RELOADED)
                            {
                                IsReadyForReload = false;
                            }
                            else if (vwfm.Content.VWFMessage == VwfMsg.EStatus.CE_UNLOADED)
                            {
                                IsReadyForReload = true;
                            }
                        }
                    });
            if (!WeakReferenceMessenger.Default.IsRegistered<NotificationMessage<ConnectionNotification>>(this))
                WeakReferenceMessenger.Default.Register<object, NotificationMessage<ConnectionNotification>>(this,
                    (r, nm) =>
                    {
                        if (nm.Notification == "serverstatus")
                        {
                            if ((nm.Target != null) && (nm.Target != this))
                                return;     //Not for us, so ignore
                            if (Node == null)
                                return;
                            if (Node.NodeID != nm.Content.NodeID)
                                return;
                            // This tests the previous status before it is overwritten below. For
                            // example, a node that was NOT_CONNECTED clears the flag even if the
                            // new status is connected.
                            if ((Node.NodeServerStatus == NdMsg.EStatus.NOT_CONNECTED)
                                || (Node.NodeServerStatus == NdMsg.EStatus.FAILED_TO_CONNECT)
                                || (Node.NodeServerStatus == NdMsg.EStatus.BAD))
                            {
                                IsReadyForReload = false;
                            }
                            Node.NodeServerStatus = nm.Content.NodeStatus;          //Probably already set. Just make sure it is set here first
                        }
                    });
            // The other properties read _node directly, so they require a non-null node.
            if (_node != null)
                NodeDescription=_node.Description;
        }
        #endregion // Constructor

        #region Properties
        public string NodeName
        {
            get { return _node.NodeName; }
        }

        public VWF.VWF_Common.EvwNodeType NodeType
        {
            get { return _node.NodeType; }
        }

        public bool IsReadyForReload
        {
            get { return _isReadyForReload; }
            set
            {
                // PropertyChanged is raised only on a real change, so repeated notifications with
                // the same state do not refresh bindings.
                if (value != _isReadyForReload)
                {
                    _isReadyForReload = value;
                    OnPropertyChanged(nameof(IsReadyForReload));
                }
            }
        }

        public NodeItem Node
        {
            get
            {
                return _node;
            }
        }

        #endregion // Properties

        #region Public Methods

        /// <summary>
        /// Re-reads the description from the wrapped node, picking up changes made after
        /// construction.
        /// </summary>
        public override void UpdateNodeDescription()
        {
            NodeDescription = _node.Description;
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Fixed layouts exist for six node types. For NT_UCN_VED, licensing decides how many
        /// entries appear: 3 unlicensed (feedback, IP settings, communication settings) and 15
        /// licensed. The other fixed layouts do not check the license.
        /// </summary>
        protected override void LoadChildren()
        {
            switch (NodeType)
            {
                case VWF.VWF_Common.EvwNodeType.NT_UCN_VED:
                    {
                        Children.Add(new NodeDetailViewModel(_node, "Node Feedback", NodeAction.Nuf, this));
                        if (IsLicensed)
                        {
                            Children.Add(new SpreadsheetNodeDetailViewModel(_node, "I/O Spreadsheet", NodeAction.IOXls, this));
                        }
                        Children.Add(new NodeDetailViewModel(_node, "IP Settings", NodeAction.IPSets, this));
                        if (IsLicensed)
                        {
                            Children.Add(new GapVarNodeDetailViewModel(_node, "GAP Variables", NodeAction.CV, this));
                            Children.Add(new IOVarNodeDetailViewModel(_node, "Input Switches", NodeAction.InSw, this));
                            Children.Add(new IOVarNodeDetailViewModel(_node, "Output Switches", NodeAction.OutSw, this));
                            Children.Add(new IOVarNodeDetailViewModel(_node, "XREFIN", NodeAction.XrefIn, this));
                            Children.Add(new IOVarNodeDetailViewModel(_node, "XREFOUT", NodeAction.XrefOut, this));
                        }
                        Children.Add(new CommsNodeDetailViewModel(_node, "Communication Settings", NodeAction.Comms, this));
                        if (IsLicensed)
                        {

                            Children.Add(new NodeDetailViewModel(_node, "Modbus Force", NodeAction.ModbusForce, this));
                            Children.Add(new NodeDetailViewModel(_node, "Breakpoints", NodeAction.BP, this));
                            Children.Add(new DataLogNodeDetailViewModel(_node, "Data Logging", NodeAction.DataLog, this));
                            Children.Add(new NodeDetailViewModel(_node, "Go To GAP Selection", NodeAction.GoToGapSelection, this));
                            Children.Add(new NodeDetailViewModel(_node, "Diagnostics", NodeAction.Diag, this));
                            Children.Add(new NodeDetailViewModel(_node, "Properties", NodeAction.Prop, this));
                        }
                        break;
                    }

                case VWF.VWF_Common.EvwNodeType.NT_UCN_VEDFBD:
                    {
                        Children.Add(new NodeDetailViewModel(_node, "Node Feedback", NodeAction.Nuf, this));
                        Children.Add(new SpreadsheetNodeDetailViewModel(_node, "I/O Spreadsheet", NodeAction.IOXls, this));
                        Children.Add(new NodeDetailViewModel(_node, "IP Settings", NodeAction.IPSets, this));
                        Children.Add(new IOVarNodeDetailViewModel(_node, "Input Switches", NodeAction.InSw, this));
                        Children.Add(new IOVarNodeDetailViewModel(_node, "Output Switches", NodeAction.OutSw, this));
                        Children.Add(new IOVarNodeDetailViewModel(_node, "XREFIN", NodeAction.XrefIn, this));
                        Children.Add(new IOVarNodeDetailViewModel(_node, "XREFOUT", NodeAction.XrefOut, this));
                        Children.Add(new NodeDetailViewModel(_node, "Properties", NodeAction.Prop, this));
                        break;
                    }

                case VWF.VWF_Common.EvwNodeType.NT_UCN_COM:
                    {
                        Children.Add(new NodeDetailViewModel(_node, "Node Feedback", NodeAction.Nuf, this));
                        Children.Add(new IOVarNodeDetailViewModel(_node, "Input Switches", NodeAction.InSw, this));
                        Children.Add(new IOVarNodeDetailViewModel(_node, "Output Switches", NodeAction.OutSw, this));
                        Children.Add(new IOVarNodeDetailViewModel(_node, "XREFIN", NodeAction.XrefIn, this));
                        Children.Add(new IOVarNodeDetailViewModel(_node, "XREFOUT", NodeAction.XrefOut, this));
                        // COM nodes open Diagnostics with the EgdControl action, not the Diag
                        // action used for VED nodes.
                        Children.Add(new NodeDetailViewModel(_node, "Diagnostics", NodeAction.EgdControl, this));
                        Children.Add(new NodeDetailViewModel(_node, "Properties", NodeAction.Prop, this));
                        break;
                    }

                case VWF.VWF_Common.EvwNodeType.NT_UCN_VEDENG:
                    {
                        Children.Add(new NodeDetailViewModel(_node, "Properties", NodeAction.Prop, this));
                        break;
                    }

                case VWF.VWF_Common.EvwNodeType.NT_UCN_VEDTNG:
                    {
                        Children.Add(new NodeDetailViewModel(_node, "Properties", NodeAction.Prop, this));
                        break;
                    }

                case VWF.VWF_Common.EvwNodeType.NT_UCN_VEDCNG:
                    {
                        // CNG nodes open Diagnostics with the EgdModel action.
                        Children.Add(new NodeDetailViewModel(_node, "Diagnostics", NodeAction.EgdModel, this));
                        Children.Add(new NodeDetailViewModel(_node, "Properties", NodeAction.Prop, this));
                        break;
                    }
                // Sections arrive through a callback. An error or a null result leaves the node
                // with no children, and each section gets the same config service so it can load
                // its own settings.
                default:
                    {
                        ConfigDataService.GetSections(_node, (item, error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleCfgDataException(error);
                                return;
                            }

                            if (item == null)
                            {
                                return;
                            }

                            var inodesections = item;
                            foreach (var s in inodesections)
                            {
                                Children.Add(new NodeSectionViewModel(s, this, ConfigDataService));
                            }
                        });
                        break;
                    }
            }

        }

        #endregion // Private Helpers
    }

}
