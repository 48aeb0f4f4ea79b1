using nVe.DataServices;
using nVe.ViewModel;
using Ookii.Dialogs.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VWF;
using VWF.VWF_Common;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for NveTreeUserControl.xaml
    /// </summary>
    public partial class NveTreeUserControl : UserControl
    {
        #region Private Fields

        private NveTreeItemViewModel _selectedItem;
        private Point startDrag;

        #endregion

        #region Constructor
        
        public NveTreeUserControl()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Only unsets the flag on the item. _selectedItem keeps its reference until the tree
        /// raises SelectedItemChanged.
        /// </summary>
        public void ClearSelectedItem()
        {
            if (_selectedItem != null)
                _selectedItem.IsSelected = false;
        }

        /// <summary>
        /// GAP, user control and EGD control nodes each have an advanced variant of their menu.
        /// AdvancedMenuChecked is read only when the selection changes.
        /// </summary>
        private void SetProjectTreeContextGap()
        {
            if (ViewModelLocator.Main.AdvancedMenuChecked)
            {
                ProjectTree.ContextMenu = ProjectTree.Resources["CENodeContextAdv"] as ContextMenu;
            }
            else
            {
                ProjectTree.ContextMenu = ProjectTree.Resources["CENodeContext"] as ContextMenu;
            }
        }
        private void SetProjectTreeContextUserControl()
        {
            if (ViewModelLocator.Main.AdvancedMenuChecked)
            {
                ProjectTree.ContextMenu = ProjectTree.Resources["UCNodeContextAdv"] as ContextMenu;
            }
            else
            {
                ProjectTree.ContextMenu = ProjectTree.Resources["UCNodeContext"] as ContextMenu;
            }
        }
        private void SetProjectTreeContextEgdControl()
        {
            if (ViewModelLocator.Main.AdvancedMenuChecked)
            {
                ProjectTree.ContextMenu = ProjectTree.Resources["EGD_CNodeContextAdv"] as ContextMenu;
            }
            else
            {
                ProjectTree.ContextMenu = ProjectTree.Resources["EGD_CNodeContext"] as ContextMenu;
            }
        }

        #region Handlers

        /// <summary>
        /// Picks the tree's context menu from the exact runtime type of the selection. Because the
        /// test is GetType() == typeof, a subclass does not match its base type's branch, and types
        /// not listed get no menu. Node-backed items also publish their node as SelectedNodeItem.
        /// For the project item, SelectedNodeItem keeps its previous value.
        /// </summary>
        private void ProjectTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Update the selected item
            _selectedItem = ProjectTree.SelectedItem as NveTreeItemViewModel;
            if (_selectedItem == null)
            {
                ProjectTree.ContextMenu = null;
                return;
            }
            
            MainTreeViewModel vm = ViewModelLocator.MainTree;

            if (_selectedItem.GetType() == typeof(ProjectViewModel))
            {
                ProjectTree.ContextMenu = ProjectTree.Resources["ProjectContext"] as ContextMenu;
            }
            else if (_selectedItem.GetType() == typeof(NodeItemViewModel))
            {
                NodeItemViewModel nodeItem = _selectedItem as NodeItemViewModel;
                vm.SelectedNodeItem = nodeItem.Node;

                // Node types not listed here leave whichever menu was set before.
                switch (nodeItem.NodeType)
                {
                    case EvwNodeType.EN_GAP_TYPE: SetProjectTreeContextGap(); break;
                    case EvwNodeType.EN_USER_CONTROL: SetProjectTreeContextUserControl(); break;
                    case EvwNodeType.EN_EGD_CONTROL: SetProjectTreeContextEgdControl(); break;
                    case EvwNodeType.EN_WW_TYPE:
                        ProjectTree.ContextMenu = ProjectTree.Resources["WWNodeContext"] as ContextMenu;
                        break;
                    case EvwNodeType.EN_CONSTRAINT_TYPE:
                        ProjectTree.ContextMenu = ProjectTree.Resources["ExternalModelNodeContext"] as ContextMenu;
                        break;
                    case EvwNodeType.EN_EGD_MODEL_TYPE:
                        ProjectTree.ContextMenu = ProjectTree.Resources["EgdModelNodeContext"] as ContextMenu;
                        break;
                    default: break;
                }
            }
            else if (_selectedItem.GetType() == typeof(CommsNodeDetailViewModel))
            {
                CommsNodeDetailViewModel commsVM = _selectedItem as CommsNodeDetailViewModel;
                vm.SelectedNodeItem = commsVM.Node;
                ProjectTree.ContextMenu =
                    ProjectTree.Resources["CommsNodeDetailContext"] as ContextMenu;
            }
            else if (_selectedItem.GetType() == typeof(DataLogNodeDetailViewModel))
            {
                DataLogNodeDetailViewModel datalogVM = _selectedItem as DataLogNodeDetailViewModel;
                vm.SelectedNodeItem = datalogVM.Node;
                ProjectTree.ContextMenu =
                    ProjectTree.Resources["DataLogNodeDetailContext"] as ContextMenu;
            }
            else if (_selectedItem.GetType() == typeof(GapVarNodeDetailViewModel))
            {
                GapVarNodeDetailViewModel gapVM = _selectedItem as GapVarNodeDetailViewModel;
                vm.SelectedNodeItem = gapVM.Node;
                ProjectTree.ContextMenu =
                    ProjectTree.Resources["GapVarNodeDetailContext"] as ContextMenu;
            }
            else if (_selectedItem.GetType() == typeof(IOVarNodeDetailViewModel))
            {
                IOVarNodeDetailViewModel ioVM = _selectedItem as IOVarNodeDetailViewModel;
                vm.SelectedNodeItem = ioVM.Node;
                ProjectTree.ContextMenu =
                    ProjectTree.Resources["IOVarNodeDetailContext"] as ContextMenu;
            }
            else if (_selectedItem.GetType() == typeof(SpreadsheetNodeDetailViewModel))
            {
                SpreadsheetNodeDetailViewModel xlsVM = _selectedItem as SpreadsheetNodeDetailViewModel;
                vm.SelectedNodeItem = xlsVM.Node;
                ProjectTree.ContextMenu =
                    ProjectTree.Resources["SpreadsheetNodeDetailContext"] as ContextMenu;
            }
            else if (_selectedItem.GetType() == typeof(NodeDetailViewModel))
            {
                NodeDetailViewModel nodeVM = _selectedItem as NodeDetailViewModel;
                vm.SelectedNodeItem = nodeVM.Node;
                ProjectTree.ContextMenu =
                    ProjectTree.Resources["NodeDetailContext"] as ContextMenu;
            }
            else
            {
                ProjectTree.ContextMenu = null;
            }
        }

        /// <summary>
        /// Selects the item under the pointer before the context menu opens. This means
        /// ProjectTree_SelectedItemChanged has already swapped in the menu for that node.
        /// VisualTreeHelper.GetParent throws for non-visual sources such as text elements. Such
        /// exceptions are swallowed, and the selection stays as it was.
        /// </summary>
        private void ProjectTree_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                TreeViewItem sourceElement = VisualUpwardSearch(e.OriginalSource as DependencyObject);
                if (sourceElement != null)
                {
                    sourceElement.Focus();
                    sourceElement.IsSelected = true;
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns null when the source is not inside a TreeViewItem.
        /// </summary>
        private static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            while (source != null && !(source is TreeViewItem))
                source = VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }

        /// <summary>
        /// The menu Tag chooses what GapVarsCfgFile is set to before NewControlVarsCommand runs.
        /// DefaultView sets it empty, and NewView and OpenView set their marker strings. Any other
        /// tag keeps the current value.
        /// </summary>
        private void GapVarNodeDetailItem_Click(object sender, RoutedEventArgs e)
        {
            if (_selectedItem == null)
                return;

            MainTreeViewModel vm = ViewModelLocator.MainTree;

            MenuItem menuItem = (MenuItem)sender;
            if (_selectedItem.GetType() == typeof(GapVarNodeDetailViewModel))
            {
                GapVarNodeDetailViewModel gapDetail = _selectedItem as GapVarNodeDetailViewModel;
                vm.SelectedNodeItem = gapDetail.Node;
                // Nodes with GAP variables disabled get a warning instead of the view.
                if (gapDetail.Node.GetNodeDisableGapVars())
                {
                    ViewModelLocator.Main.ShowOKMessage("GAP Variable View Disabled", "GAP variable data for this node has been disabled. Go to this GAP node's properties to change this setting.", EnLogLevel.Warning, 10);
                    return;
                }
                switch (menuItem.Tag.ToString())
                {
                    case "DefaultView":
                        gapDetail.Node.GapVarsCfgFile = string.Empty;
                        if (vm.NewControlVarsCommand.CanExecute(gapDetail.Node))
                            vm.NewControlVarsCommand.Execute(gapDetail.Node);
                        break;

                    case "NewView":
                        gapDetail.Node.GapVarsCfgFile = "**NewView**";
                        if (vm.NewControlVarsCommand.CanExecute(gapDetail.Node))
                            vm.NewControlVarsCommand.Execute(gapDetail.Node);
                        break;

                    case "OpenView":
                        gapDetail.Node.GapVarsCfgFile = "**OpenView**";
                        if (vm.NewControlVarsCommand.CanExecute(gapDetail.Node))
                            vm.NewControlVarsCommand.Execute(gapDetail.Node);
                        break;
                    default:
                        if (vm.NewControlVarsCommand.CanExecute(gapDetail.Node))
                            vm.NewControlVarsCommand.Execute(gapDetail.Node);
                        break;
                }
            }
        }

        /// <summary>
        /// Uses the same Tag scheme as GapVarNodeDetailItem_Click, applied to IOVarsCfgFile. The
        /// three named cases also copy the detail's NodeAction onto the node, because
        /// NewIOVarsCommand is shared by the input, output and cross-reference handlers. The
        /// default case copies neither value.
        /// </summary>
        private void IOVarNodeDetailItem_Click(object sender, RoutedEventArgs e)
        {
            if (_selectedItem == null)
                return;

            MainTreeViewModel vm = ViewModelLocator.MainTree;

            MenuItem menuItem = (MenuItem)sender;
            if (_selectedItem.GetType() == typeof(IOVarNodeDetailViewModel))
            {
                IOVarNodeDetailViewModel ioDetail = _selectedItem as IOVarNodeDetailViewModel;
                vm.SelectedNodeItem = ioDetail.Node;

                switch (menuItem.Tag.ToString())
                {
                    case "DefaultView":
                        ioDetail.Node.IOVarsCfgFile = string.Empty;
                        ioDetail.Node.NodeAction = ioDetail.NodeAction;
                        if (vm.NewIOVarsCommand.CanExecute(ioDetail.Node))
                            vm.NewIOVarsCommand.Execute(ioDetail.Node);
                        break;

                    case "NewView":
                        ioDetail.Node.IOVarsCfgFile = "**NewView**";
                        ioDetail.Node.NodeAction = ioDetail.NodeAction;
                        if (vm.NewIOVarsCommand.CanExecute(ioDetail.Node))
                            vm.NewIOVarsCommand.Execute(ioDetail.Node);
                        break;

                    case "OpenView":
                        ioDetail.Node.IOVarsCfgFile = "**OpenView**";
                        ioDetail.Node.NodeAction = ioDetail.NodeAction;
                        if (vm.NewIOVarsCommand.CanExecute(ioDetail.Node))
                            vm.NewIOVarsCommand.Execute(ioDetail.Node);
                        break;
                    default:
                        if (vm.NewIOVarsCommand.CanExecute(ioDetail.Node))
                            vm.NewIOVarsCommand.Execute(ioDetail.Node);
                        break;
                }
            }
        }

        /// <summary>
        /// Runs the detail item's NodeAction. Each listed type is cast to NodeDetailViewModel, so
        /// every one must derive from it or the cast throws. Project and node items do nothing
        /// here.
        /// </summary>
        private void TreeViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_selectedItem == null)
                return;

            #region NodeDetailViewModel

            if (_selectedItem.GetType() == typeof(NodeDetailViewModel))
            {
                ExecNodeItemDefaultCommand((NodeDetailViewModel)_selectedItem);
            }
            else if (_selectedItem.GetType() == typeof(CommsNodeDetailViewModel))
            {
                ExecNodeItemDefaultCommand((NodeDetailViewModel)_selectedItem);
            }
            else if (_selectedItem.GetType() == typeof(DataLogNodeDetailViewModel))
            {
                ExecNodeItemDefaultCommand((NodeDetailViewModel)_selectedItem);
            }
            else if (_selectedItem.GetType() == typeof(GapVarNodeDetailViewModel))
            {
                ExecNodeItemDefaultCommand((NodeDetailViewModel)_selectedItem);
            }
            else if (_selectedItem.GetType() == typeof(SpreadsheetNodeDetailViewModel))
            {
                ExecNodeItemDefaultCommand((NodeDetailViewModel)_selectedItem);
            }
            else if (_selectedItem.GetType() == typeof(EgdModelViewModel))
            {
                ExecNodeItemDefaultCommand((NodeDetailViewModel)_selectedItem);
            }
            else if (_selectedItem.GetType() == typeof(EgdControlViewModel))
            {
                ExecNodeItemDefaultCommand((NodeDetailViewModel)_selectedItem);
            }
            else if (_selectedItem.GetType() == typeof(IOVarNodeDetailViewModel))
            {
                // An empty IOVarsCfgFile gives the same setup as the DefaultView menu entry before
                // the action runs.
                NodeDetailViewModel detail = (NodeDetailViewModel)_selectedItem;
                detail.Node.IOVarsCfgFile = "";
                ExecNodeItemDefaultCommand(detail);
            }
            #endregion
        }

        private void NodeDetailItem_Click(object sender, RoutedEventArgs e)
        {
            if (_selectedItem == null)
                return;

            MainTreeViewModel vm = ViewModelLocator.MainTree;

            MenuItem menuItem = (MenuItem)sender;
            if (_selectedItem.GetType() == typeof(NodeDetailViewModel))
            {
                NodeDetailViewModel nodeDetail = _selectedItem as NodeDetailViewModel;
                vm.SelectedNodeItem = nodeDetail.Node;

                if (menuItem.Tag.ToString() == "ShowView")
                {
                    ExecNodeItemDefaultCommand(nodeDetail);
                }
            }
        }

        private void SpreadsheetNodeDetailItem_Click(object sender, RoutedEventArgs e)
        {
            if (_selectedItem == null)
                return;

            MainTreeViewModel vm = ViewModelLocator.MainTree;

            MenuItem menuItem = (MenuItem)sender;
            if (_selectedItem.GetType() == typeof(SpreadsheetNodeDetailViewModel))
            {
                SpreadsheetNodeDetailViewModel xlsDetail = _selectedItem as SpreadsheetNodeDetailViewModel;
                vm.SelectedNodeItem = xlsDetail.Node;

                if (menuItem.Tag.ToString() == "ShowView")
                {
                    ExecNodeItemDefaultCommand(xlsDetail);
                }
            }
        }
        private static void HandleNodeDetails(NodeDetailViewModel nodeDetail)
        {
            MainTreeViewModel mainTreeVM = ViewModelLocator.MainTree;
            if (mainTreeVM.ShowNodeDetailsCommand.CanExecute(nodeDetail.Node))
                mainTreeVM.ShowNodeDetailsCommand.Execute(nodeDetail.Node);
        }
        private static void HandleNuf(NodeDetailViewModel nodeDetail)
        {
            MainTreeViewModel mainTreeVM = ViewModelLocator.MainTree;
            if (mainTreeVM.NodeUserFeedbackCommand.CanExecute(nodeDetail.Node))
                mainTreeVM.NodeUserFeedbackCommand.Execute(nodeDetail.Node);
        }
        private static void HandleXls(NodeDetailViewModel nodeDetail)
        {
            MainTreeViewModel mainTreeVM = ViewModelLocator.MainTree;
            if (mainTreeVM.IOSpreadSheetCommand.CanExecute(nodeDetail.Node))
                mainTreeVM.IOSpreadSheetCommand.Execute(nodeDetail.Node);
        }
        private static void HandleGoToGap(NodeDetailViewModel nodeDetail)
        {
            MainTreeViewModel mainTreeVM = ViewModelLocator.MainTree;
            if (mainTreeVM.GoToGAPSelectionCommand.CanExecute(nodeDetail.Node))
                mainTreeVM.GoToGAPSelectionCommand.Execute(nodeDetail.Node);
        }
        private static void HandleIPSettings(NodeDetailViewModel nodeDetail)
        {
            MainTreeViewModel mainTreeVM = ViewModelLocator.MainTree;
            if (mainTreeVM.IPSettingsCommand.CanExecute(nodeDetail.Node))
                mainTreeVM.IPSettingsCommand.Execute(nodeDetail.Node);
        }
        /// <summary>
        /// Clears GapVarsCfgFile as the DefaultView menu entry does.
        /// </summary>
        private static void HandleControlVars(NodeDetailViewModel nodeDetail)
        {
            MainTreeViewModel mainTreeVM = ViewModelLocator.MainTree;
            nodeDetail.Node.GapVarsCfgFile = string.Empty;
            if (mainTreeVM.NewControlVarsCommand.CanExecute(nodeDetail.Node))
                mainTreeVM.NewControlVarsCommand.Execute(nodeDetail.Node);
        }
        /// <summary>
        /// The four I/O handlers differ only in the NodeAction stored on the node before the shared
        /// NewIOVarsCommand runs. The config file is cleared as in the DefaultView case.
        /// </summary>
        private static void HandleInSw(NodeDetailViewModel nodeDetail)
        {
            MainTreeViewModel mainTreeVM = ViewModelLocator.MainTree;
            nodeDetail.Node.IOVarsCfgFile = string.Empty;
            nodeDetail.Node.NodeAction = NodeAction.InSw;
            if (mainTreeVM.NewIOVarsCommand.CanExecute(nodeDetail.Node))
                mainTreeVM.NewIOVarsCommand.Execute(nodeDetail.Node);
        }
        private static void HandleOutSw(NodeDetailViewModel nodeDetail)
        {
            MainTreeViewModel mainTreeVM = ViewModelLocator.MainTree;
            nodeDetail.Node.IOVarsCfgFile = string.Empty;
            nodeDetail.Node.NodeAction = NodeAction.OutSw;
            if (mainTreeVM.NewIOVarsCommand.CanExecute(nodeDetail.Node))
                mainTreeVM.NewIOVarsCommand.Execute(nodeDetail.Node);
        }
        private static void HandleXrefIn(NodeDetailViewModel nodeDetail)
        {
            MainTreeViewModel mainTreeVM = ViewModelLocator.MainTree;
            nodeDetail.Node.IOVarsCfgFile = string.Empty;
            nodeDetail.Node.NodeAction = NodeAction.XrefIn;
            if (mainTreeVM.NewIOVarsCommand.CanExecute(nodeDetail.Node))
                mainTreeVM.NewIOVarsCommand.Execute(nodeDetail.Node);
        }
        private static void HandleXrefOut(NodeDetailViewModel nodeDetail)
        {
            MainTreeViewModel mainTreeVM = ViewModelLocator.MainTree;
            nodeDetail.Node.IOVarsCfgFile = string.Empty;
            nodeDetail.Node.NodeAction = NodeAction.XrefOut;
            if (mainTreeVM.NewIOVarsCommand.CanExecute(nodeDetail.Node))
                mainTreeVM.NewIOVarsCommand.Execute(nodeDetail.Node);
        }
        private static void HandleBreakpoints(NodeDetailViewModel nodeDetail)
        {
            MainTreeViewModel mainTreeVM = ViewModelLocator.MainTree;
            if (mainTreeVM.ShowBreakpointsCommand.CanExecute(nodeDetail.Node))
                mainTreeVM.ShowBreakpointsCommand.Execute(nodeDetail.Node);
        }
        private static void HandleDiagnostics(NodeDetailViewModel nodeDetail)
        {
            MainTreeViewModel mainTreeVM = ViewModelLocator.MainTree;
            if (mainTreeVM.ShowDiagnosticsCommand.CanExecute(nodeDetail.Node))
                mainTreeVM.ShowDiagnosticsCommand.Execute(nodeDetail.Node);
        }
        private static void HandleModbusForce(NodeDetailViewModel nodeDetail)
        {
            MainTreeViewModel mainTreeVM = ViewModelLocator.MainTree;
            if (mainTreeVM.ShowModbusForceCommand.CanExecute(nodeDetail.Node))
                mainTreeVM.ShowModbusForceCommand.Execute(nodeDetail.Node);
        }
        private static void HandleEgdModel(NodeDetailViewModel nodeDetail)
        {
            MainTreeViewModel mainTreeVM = ViewModelLocator.MainTree;
            if (mainTreeVM.ShowEgdModelCommand.CanExecute(nodeDetail.Node))
                mainTreeVM.ShowEgdModelCommand.Execute(nodeDetail.Node);
        }
        private static void HandleEgdControl(NodeDetailViewModel nodeDetail)
        {
            MainTreeViewModel mainTreeVM = ViewModelLocator.MainTree;
            if (mainTreeVM.ShowEgdControlCommand.CanExecute(nodeDetail.Node))
                mainTreeVM.ShowEgdControlCommand.Execute(nodeDetail.Node);
        }
        private static void HandleEgdComms(NodeDetailViewModel nodeDetail)
        {
            MainTreeViewModel mainTreeVM = ViewModelLocator.MainTree;
            if (mainTreeVM.CommsConfigCommand.CanExecute(nodeDetail.Node))
                mainTreeVM.CommsConfigCommand.Execute(nodeDetail.Node);
        }
        private static void HandleDataLog(NodeDetailViewModel nodeDetail)
        {
            MainTreeViewModel mainTreeVM = ViewModelLocator.MainTree;
            if (mainTreeVM.DataLogConfigCommand.CanExecute(nodeDetail.Node))
                mainTreeVM.DataLogConfigCommand.Execute(nodeDetail.Node);
        }

        /// <summary>
        /// Maps a detail item's NodeAction to its view-model command. Each command is tried with
        /// the node and skipped when CanExecute is false. Unlisted actions do nothing.
        /// </summary>
        private static void ExecNodeItemDefaultCommand(NodeDetailViewModel nodeDetail)
        {
            switch (nodeDetail.NodeAction)
            {
                case NodeAction.Prop: HandleNodeDetails(nodeDetail); break;
                case NodeAction.Nuf: HandleNuf(nodeDetail); break;
                case NodeAction.IOXls: HandleXls(nodeDetail); break;
                case NodeAction.GoToGapSelection: HandleGoToGap(nodeDetail); break;
                case NodeAction.IPSets: HandleIPSettings(nodeDetail); break;
                case NodeAction.CV: HandleControlVars(nodeDetail); break;
                case NodeAction.InSw: HandleInSw(nodeDetail); break;
                case NodeAction.OutSw: HandleOutSw(nodeDetail); break;
                case NodeAction.XrefIn: HandleXrefIn(nodeDetail); break;
                case NodeAction.XrefOut: HandleXrefOut(nodeDetail); break;
                case NodeAction.BP: HandleBreakpoints(nodeDetail); break;
                case NodeAction.Diag: HandleDiagnostics(nodeDetail); break;
                case NodeAction.ModbusForce: HandleModbusForce(nodeDetail); break;
                case NodeAction.EgdModel: HandleEgdModel(nodeDetail); break;
                case NodeAction.EgdControl: HandleEgdControl(nodeDetail); break;
                case NodeAction.Comms: HandleEgdComms(nodeDetail); break;
                case NodeAction.DataLog: HandleDataLog(nodeDetail); break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Refreshes GAP command states just before the menu shows. Override ranges and serial
        /// analyzer state are only updated with a loaded project. Start/stop availability is
        /// rechecked even without one. A null SelectedNodeItem skips all of it.
        /// </summary>
        private void ProjectTree_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            MainTreeViewModel vm = ViewModelLocator.MainTree;
            if (vm.SelectedNodeItem?.NodeType == VWF.VWF_Common.EvwNodeType.EN_GAP_TYPE)
            {
                if (ViewModelLocator.Main.IsProjectLoaded)
                {
                    vm.UpdateOverrideRangesCommand();
                    vm.UpdateSerialAnalyzerStateCommand();
                }
                vm.CanStartAll();
                vm.CanStopAll();
            }
        }

        /// <summary>
        /// Recorded relative to the root (GetPosition(null)) so that PreviewMouseMove can measure
        /// how far the pointer moved in the same coordinates.
        /// </summary>
        private void ProjectTree_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startDrag = e.GetPosition(null);
        }

        private void ProjectTree_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Nodes can only be dragged while no project is loaded or loading.
                if (ViewModelLocator.Main.IsProjectLoadedOrLoading())
                    return;

                Point dragPos = e.GetPosition(null);
                Vector dragOffset = startDrag - dragPos;
                // The drag starts only once the pointer passes the system drag threshold on either
                // axis, so a plain click still just selects.
                if (Math.Abs(dragOffset.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(dragOffset.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    TreeView view = sender as TreeView;
                    if (view != null)
                    {
                        TreeViewItem item = FindAnchestor<TreeViewItem>((DependencyObject)e.OriginalSource);
                        if (item != null)
                        {
                            // The payload is the selected tree item, not necessarily the one under
                            // the pointer. Only NodeItemViewModel entries can be dragged.
                            NodeItemViewModel nodeItem = view.SelectedItem as NodeItemViewModel;
                            if (nodeItem != null)
                            {
                                DataObject dragData = new DataObject(nodeItem);
                                DragDrop.DoDragDrop(item, dragData, DragDropEffects.Move);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the nearest T, starting with current itself and walking up visual parents.
        /// Returns null when there is none.
        /// </summary>
        private static T FindAnchestor<T>(DependencyObject current)
            where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }

        /// <summary>
        /// Only the first dropped file is looked at. Its extension, compared case-insensitively,
        /// picks one of three actions: unzip, open a project, or create a project from a GAPDLLEXT
        /// file. Other extensions are ignored.
        /// </summary>
        private static void HandleFileDrop(DragEventArgs e)
        {
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
            if (files[0].EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase))
            {
                MainViewModel vm = ViewModelLocator.Main;
                // A missing main view model counts as loaded, so the zip is refused. Unzipping is
                // only offered when no project is loaded or loading.
                if (vm?.IsProjectLoadedOrLoading() ?? true)
                {
                    vm?.ShowOKMessage("Extract and open zip file", "Project must be shutdown to extract and unzip", EnLogLevel.Fatal, -1.0);
                    return;
                }
                if (vm?.ShowYesNoDialog("Extract and open zip file", $"Are you sure you want to unzip and open {files[0]}?", ViewModel.Dialogs.DIALOG_ICON.Default) == true)
                {
                    if (vm?.CloseProjectCommand.CanExecute(null) == true)
                    {
                        // Cleared before closing so that a flag left from an earlier close cannot
                        // cancel this unzip. If the user aborts the close, nothing is extracted.
                        vm.CloseProjectAborted = false;
                        vm?.CloseProjectCommand.Execute(null);
                        if (vm.CloseProjectAborted)
                            return;
                    }
                    if (vm?.UnzipProjectCommand.CanExecute(null) == true)
                    {
                        vm?.UnzipProjectCommand.Execute(files[0]);
                    }
                }
            }
            else if (files[0].EndsWith(NetsimDataConst.NVEPRJEXT, StringComparison.InvariantCultureIgnoreCase))
            {
                MainViewModel vm = ViewModelLocator.Main;
                if (vm?.OpenProjectCommand.CanExecute(null) == true)
                {
                    vm?.OpenProjectCommand.Execute(files[0]);
                }
            }
            else if (files[0].EndsWith(NetsimDataConst.GAPDLLEXT, StringComparison.InvariantCultureIgnoreCase))
            {
                // A dropped GAPDLLEXT file is handed to CreateProjectCommand as the basis of a new
                // project.
                MainViewModel vm = ViewModelLocator.Main;

                if (vm?.CreateProjectCommand.CanExecute(null) == true)
                {
                    vm?.CreateProjectCommand.Execute(files[0]);
                }
            }
        }

        /// <summary>
        /// Node payloads reorder nodes, and file lists go to HandleFileDrop. A node dropped on
        /// anything whose DataContext is not a NodeItemViewModel does nothing.
        /// </summary>
        private void ProjectTree_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(NodeItemViewModel)))
            {
                TreeViewItem item = FindAnchestor<TreeViewItem>((DependencyObject)e.OriginalSource);

                if (item != null)
                {
                    NodeItemViewModel dropNode = item.DataContext as NodeItemViewModel;
                    if (dropNode != null)
                    {
                        NodeItemViewModel dragNode = e.Data.GetData(typeof(NodeItemViewModel)) as NodeItemViewModel;
                        // ChangeNodeOrder receives the dragged node and the node under the drop
                        // point, in that order.
                        if (dragNode != null)
                            ViewModelLocator.MainTree.ChangeNodeOrder(dragNode, dropNode);
                    }
                }
            }
            else if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                HandleFileDrop(e);
            }
        }

        /// <summary>
        /// Data other than a dragged node gets no drop effect on entry.
        /// </summary>
        private void ProjectTree_DragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(NodeItemViewModel)))
                e.Effects = DragDropEffects.None;
        }

        /// <summary>
        /// No parameter is passed, so the node to remove is not taken from this control.
        /// </summary>
        private void ProjectTree_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                MainViewModel mainVM = ViewModelLocator.Main;
                if (mainVM != null)
                {
                    if (mainVM.RemoveNodeCommand.CanExecute(null))
                        mainVM.RemoveNodeCommand.Execute(null);
                }
            }
        }
        private string searchterm = "";
        private DateTime LastSearch = DateTime.Now;
        private void ProjectTree_KeyUp(object sender, KeyEventArgs e)
        {
            // Keys ordered before Key.A in the Key enum clear the type-ahead prefix. These include
            // Return, the arrows and the top-row digit keys.
            if (e.Key < Key.A)
            {
                searchterm = "";
            }
            if (_selectedItem != null)
            {
                // Return expands or collapses project and node items. Any other item runs the same
                // action as a double-click.
                if (e.Key == Key.Return)
                {
                    if (_selectedItem.GetType() == typeof(ProjectViewModel))
                    {
                        _selectedItem.IsExpanded = !_selectedItem.IsExpanded;
                    }
                    else if (_selectedItem.GetType() == typeof(NodeItemViewModel))
                    {
                        _selectedItem.IsExpanded = !_selectedItem.IsExpanded;
                    }
                    else
                    {
                        // The double-click handler reads only _selectedItem, so null event args
                        // are accepted.
                        TreeViewItem_MouseDoubleClick(sender, null);
                    }
                }
            }
        }
        /// <summary>
        /// Type-ahead: characters typed less than 0.2 s apart build one prefix. That prefix is
        /// matched case-insensitively against NodeName of the project's direct node children.
        /// Example: "a" and then "b" 0.15 s later searches "ab"; a "c" 0.5 s after that starts over
        /// with "c".
        /// </summary>
        private void ProjectTree_TextInput(object sender, TextCompositionEventArgs e)
        {
            TimeSpan ts = DateTime.Now - LastSearch;
            if (ts.TotalSeconds > 0.2)
            {
                searchterm = "";
            }
            LastSearch = DateTime.Now;
            searchterm += e.Text;
            // Nothing selected means the scan may match from the first child.
            searchstartfound = (ProjectTree.SelectedItem == null);
            if (ProjectTree != null)
            {
                if (ProjectTree.Items.Count > 0)
                {
                    // Only the first root item is searched, and it is taken to be the
                    // ProjectViewModel. Children that are not NodeItemViewModel, and nested items,
                    // are not searched.
                    ProjectViewModel pvm = ProjectTree.Items[0] as ProjectViewModel;
                    if (pvm.IsSelected)
                        searchstartfound = true;
                    // First pass: matches nodes after the current selection.
                    foreach (NveTreeItemViewModel ntivm in pvm.Children)
                    {
                        NodeItemViewModel niv = ntivm as NodeItemViewModel;
                        if (niv != null)
                            if (SearchTreeView(niv, searchterm) == SearchReturn.Found)
                            {
                                return;
                            }
                    }
                    // Second pass: searchstartfound is now set, so the search wraps round to nodes
                    // before the selection.
                    foreach (NveTreeItemViewModel ntivm in pvm.Children)
                    {
                        NodeItemViewModel niv = ntivm as NodeItemViewModel;
                        if (niv != null)
                            if (SearchTreeView(niv, searchterm) == SearchReturn.Found)
                            {
                                return;
                            }
                    }

                }
            }
        }
        /// <summary>
        /// True once the scan has passed the selected node, or from the start when nothing or the
        /// project item is selected. Only then can a name match be taken.
        /// </summary>
        private bool searchstartfound = false;
        /// <summary>
        /// Done marks a full cycle back to the selection. Only Found ends the scan in
        /// ProjectTree_TextInput.
        /// </summary>
        private enum SearchReturn
        {
            NotFound,
            Done,
            Found
        }
        /// <summary>
        /// Tests one top-level node against the typed prefix. It is called for each child over two
        /// passes, and searchstartfound carries state between calls so that a match is only taken
        /// after the current selection. Example: children A1, B1, A2 with B1 selected, typing "a".
        /// A1 is skipped, B1 sets the flag, and A2 gets selected. With A2 selected instead, the
        /// first pass only sets the flag at A2, and the second pass wraps round to A1.
        /// </summary>
        private SearchReturn SearchTreeView(NodeItemViewModel node, string searchterm)
        {
            // A prefix of two or more characters may stay on the selected node if it still
            // matches, so typing "ab" after "a" does not jump past the current node.
            if ((searchterm.Length > 1 && node.IsSelected) || searchstartfound)
            {
                if (node.NodeName.StartsWith(searchterm, StringComparison.InvariantCultureIgnoreCase))
                {
                    node.IsSelected = true;
                    return SearchReturn.Found;
                }
            }
            // Reaching the selected node with the flag already set means the wrap-around found
            // nothing. Done is returned, but the callers only stop on Found.
            if (node.IsSelected)
            {
                if (searchstartfound)
                {
                    return SearchReturn.Done;
                }
                searchstartfound = true;
            }
            return SearchReturn.NotFound;
        }
        #endregion
    }
}
