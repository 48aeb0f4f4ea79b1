using System.Windows;
using System.Windows.Controls;
using nVe.ViewModel;
using VWF.AT;

namespace nVe.UserControls
{
    /// <summary>
    /// The AutoTest script folder tree; the selected entry is the tree view model's SelectedNodeItem.
    /// </summary>
    public partial class ATTreeUserControl : UserControl
    {
        public ATTreeUserControl()
        {
            InitializeComponent();
        }

        private void ScriptTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (DataContext is ATTreeViewModel vm)
                vm.SelectedNodeItem = e.NewValue as Item;
        }
    }
}
