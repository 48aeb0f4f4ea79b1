/*
 * Builds one leaf entry in the node tree for a single action on a node. The constructor rejects a
 * null parent and stores the node, name and action. It copies the node type from the parent, then
 * sets a fixed description text chosen by a switch on the action. Read-only properties expose the
 * stored values. The LoadChildren override adds nothing.
 */
using System;
using System.Windows;
using nVe.DataServices;
using VWF;
using VWF_Common = VWF.VWF_Common;

namespace nVe.ViewModel
{
    /// <summary>
    /// Leaf tree item for one action under a node. It carries the action, a name and a description
    /// text for display.
    /// </summary>
    public class NodeDetailViewModel : NveTreeItemViewModel
    {
        /// <summary>
        /// All four fields are readonly and assigned only in the constructor, so an instance never
        /// changes what it shows after creation.
        /// </summary>
        readonly string _name;
        readonly NodeAction _action;
        readonly VWF_Common.EvwNodeType _nodeType;
        readonly NodeItem _node;

        /// <summary>
        /// parentNode must not be null. The node type is copied from the parent once and is not
        /// tracked after construction.
        /// </summary>
        public NodeDetailViewModel(NodeItem node, string name, NodeAction ndAction, NodeItemViewModel parentNode)
            : base(parentNode, false)
        {
            // The check guards the read of parentNode.NodeType below. Without it, a null parent
            // would fail there with a NullReferenceException instead of naming the argument.
            if (parentNode == null)
                throw new ArgumentNullException("parentNode");

            // The node and the name are stored as given, with no check, so Node and Name return
            // exactly what the caller passed, null included.
            _node = node;
            _action = ndAction;
            _name = name;
            // This is a snapshot. If the parent's NodeType changes later, this entry keeps the
            // value it read here.
            _nodeType = parentNode.NodeType;
            // The description text depends only on the action. An action not listed here leaves
            // NodeDescription unset.
            switch (ndAction)
            {
                case NodeAction.Prop:
                    NodeDescription = "Show the node properties window";
                    break;
                case NodeAction.Nuf:
                    NodeDescription = "Show the node user feedback tab";
                    break;
                case NodeAction.CV:
                    NodeDescription = "Show the Gap Variables tab";
                    break;
                case NodeAction.InSw:
                    NodeDescription = "Show the Input Switches tab";
                    break;
                case NodeAction.OutSw:
                    NodeDescription = "Show the Output Switches tab";
                    break;
                case NodeAction.XrefIn:
                    NodeDescription = "Show the XREF Input Switches tab";
                    break;
                case NodeAction.XrefOut:
                    NodeDescription = "Show the XREF Output Switches tab";
                    break;
                case NodeAction.BP:
                    NodeDescription = "Show the Breakpoints tab";
                    break;
                case NodeAction.Comms:
                    NodeDescription = "Show the Communications Settings tab";
                    break;
                case NodeAction.DataLog:
                    NodeDescription = "Show the Data Logging window";
                    break;
                case NodeAction.GoToGapSelection:
                    NodeDescription = "Browse for GAP";
                    break;
                case NodeAction.Diag:
                    NodeDescription = "Show the Diagnostics window";
                    break;
                case NodeAction.ModbusForce:
                    NodeDescription = "Show the Modbus Force window";
                    break;
                // EgdModel and EgdControl use the same Diagnostics text as Diag, so these three
                // actions display an identical description.
                case NodeAction.EgdModel:
                    NodeDescription = "Show the Diagnostics window";
                    break;
                case NodeAction.EgdControl:
                    NodeDescription = "Show the Diagnostics window";
                    break;
                case NodeAction.Misc:
                    NodeDescription = "Show the Miscellaneous window";
                    break;
                case NodeAction.IOXls:
                    NodeDescription = "Show the IO spreadsheet selection window";
                    break;
                case NodeAction.IPSets:
                    NodeDescription = "Show the IP settings window";
                    break;
                default:
                    break;
            }
        }

        #region Properties
        /// <summary>
        /// Getter-only properties with no setter mean bindings can read these values but never
        /// write them back.
        /// </summary>
        public NodeItem Node
        {
            get => _node;
        }
        public string Name
        {
            get => _name;
        }
        public VWF_Common.EvwNodeType NodeType
        {
            get => _nodeType;
        }

        /// <summary>
        /// The property has the same name as the enum type NodeAction. C# still resolves
        /// NodeAction.Prop in the constructor's switch to the enum member, because a member that
        /// shares its type's name may refer to either.
        /// </summary>
        public NodeAction NodeAction
        {
            get => _action;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Detail entries are leaves, so expanding one never adds children.
        /// </summary>
        protected override void LoadChildren()
        {
            // No children
        }

        #endregion Methods
    }
}
