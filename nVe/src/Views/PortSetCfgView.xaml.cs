/*
 * Code-behind for the port settings tree. It attaches the tree's context menu, selects the first
 * top-level item whenever ItemsSource changes, and makes a right click select the item under the
 * pointer so the context menu acts on that item. The current selection is kept in a field, but
 * only when it is a port setting view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using nVe.ViewModel;

namespace nVe.Views
{
    using System;

    /// <summary>
    /// Interaction logic for PortSetCfgView.xaml
    /// </summary>
    public partial class PortSetCfgView : UserControl
    {
        public PortSetCfgView()
        {
            InitializeComponent();

            PortSetCfgTree.ContextMenu = PortSetCfgTree.Resources["CommonParametersContext"] as ContextMenu;
        }

        private PortSettingViewModel _selectedItem;

        private void PortSetCfgTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            _selectedItem = this.PortSetCfgTree.SelectedItem as PortSettingViewModel;
        }

        private void PortSetCfgTree_Loaded(object sender, RoutedEventArgs e)
        {
            // TreeView exposes no public event for ItemsSource changes, so a dependency property
            // descriptor is used to watch that property on this tree.
            var descriptor = System.ComponentModel.DependencyPropertyDescriptor
                .FromProperty(ItemsControl.ItemsSourceProperty, typeof(TreeView));

            descriptor?.AddValueChanged(PortSetCfgTree, ItemSourcePropertyIsChanged);
        }

        private void ItemSourcePropertyIsChanged(object sender, EventArgs e)
        {
            // The container for the first item may not have been generated yet; in that case
            // nothing is selected.
            var viewModel = (TreeViewItem) PortSetCfgTree.ItemContainerGenerator.ContainerFromIndex(0);
            if (viewModel != null)
                viewModel.IsSelected = true;
        }

        private void PortSetCfgTree_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);
                if (treeViewItem != null)
                {
                    treeViewItem.Focus();
                    treeViewItem.IsSelected = true;
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
                
            }
        }

        static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            // Walks up the visual parents of the clicked element and returns null when no
            // TreeViewItem encloses it, so a click on empty tree space leaves the selection
            // unchanged.
            while (source != null && !(source is TreeViewItem))
                source = VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }
    }
}
