/*
 * One node of the adapter and address tree, holding its label, its children, the adapter or
 * address it stands for, and whether add or delete applies to it.
 */
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;

namespace nVe.ViewModel;

public class TreeItem(string displayName, ObservableCollection<TreeItem>? treeItems, NodeType nodeType)
{
    public string DisplayName { get; set; } = displayName;
    public NetworkInterface? NetworkIntfc { get; set; }
    public ObservableCollection<TreeItem>? TreeItems { get; set; } = treeItems;
    public bool NodeType { get; set; }
    public string Ip { get; set; } = string.Empty;
    public bool CanAdd { get; set; } = nodeType == nVe.ViewModel.NodeType.CanAdd;
    public bool CanDelete { get; set; } = nodeType == nVe.ViewModel.NodeType.CanDelete;
}
