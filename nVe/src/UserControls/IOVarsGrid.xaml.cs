/*
 * Code-behind for a grid of IOVar rows bound to an IOVarsViewModel. It copies the grid's selected
 * rows into the view model's SelectedVarList, lets a click that focuses a checkbox cell toggle it
 * at once, and attaches the grid's context menu.
 */
using nVe.DataServices;
using nVe.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for IOVarsGrid.xaml
    /// </summary>
    public partial class IOVarsGrid : UserControl
    {
        public IOVarsGrid()
        {
            InitializeComponent();

            //Associate the Contextmenu
            DataGridVars.ContextMenu = DataGridVars.Resources["IOVarsItemContext"] as System.Windows.Controls.ContextMenu;
        }

        private void DataGridVars_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IOVarsViewModel vm = this.DataContext as IOVarsViewModel;

            //Sync the Registry list with the DataGrid selection
            if (!vm.IsPinning)
            {
                vm.SelectedVarList.Clear();
                foreach (IOVar io in DataGridVars.SelectedItems)
                {
                    vm.SelectedVarList.Add(io);
                }
            }
        }

        public void ScrollIntoView()
        {
            //Scrolls to the selected item - use when reattaching dock
            if (DataGridVars.SelectedItem != null)
            {
                DataGridVars.ScrollIntoView(DataGridVars.SelectedItem);
            }
        }

        private void DataGridVars_GotFocus(object sender, RoutedEventArgs e)
        {
            // Lookup for the source to be DataGridCell
            if (sender is DataGrid grid)
            {
                if (e.OriginalSource is DataGridCell cell)
                {
                    if (cell.Column is DataGridCheckBoxColumn)
                    {
                        // A cell that receives focus in a checkbox column enters edit mode and
                        // flips its checkbox, so one click toggles the value and does not just
                        // select the cell.
                        grid.BeginEdit(); //Enter edit mode to allow toggling

                        if (cell.Content is CheckBox theCheckbox )
                        {
                            theCheckbox.IsChecked = !theCheckbox.IsChecked;
                        }
                    }
                }
            }
        }

        private void DataGridVars_ToggleOverride(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                DataGridVars.Focus();
            }
        }

    }
}
