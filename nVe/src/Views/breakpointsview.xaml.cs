/*
 * Code-behind for a grid of BreakPointVar rows. It attaches the grid's context menu, makes a
 * single click toggle checkbox cells, and sends Ctrl+F to the search box of the variable tree. Its
 * delete command removes the selected rows from the collection the grid is bound to.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using nVe.DataServices;
using nVe.UserControls;

namespace nVe.Views
{
    /// <summary>
    /// Interaction logic for BreakpointsView.xaml
    /// </summary>
    public partial class BreakpointsView : UserControl
    {
        public BreakpointsView()
        {
            InitializeComponent();
            // The menu is looked up by key in the grid's own resources; if that entry is not a
            // ContextMenu, `as` yields null and the grid has no context menu.
            this.DataGridVars.ContextMenu = DataGridVars.Resources["BreakPointVarItemContext"] as ContextMenu;
        }

        private void DataGridVars_GotFocus(object sender, RoutedEventArgs e)
        {
            var dataGrid = sender as DataGrid;

            if (dataGrid == null) { return; }

            if (e.OriginalSource is DataGridCell { Column: DataGridCheckBoxColumn })
            {
                // Without BeginEdit() and CommitEdit(), the checkbox values in the grid will not update
                // the underlying value.

                dataGrid.BeginEdit();
                // Toggling only while the left button is down means focus that arrives by keyboard
                // enters edit mode without flipping the value. Tabbing into a cell only begins the
                // edit, while clicking it begins the edit and toggles, so one click changes the
                // value.
                if (Mouse.LeftButton == MouseButtonState.Pressed && ((DataGridCell)e.OriginalSource).Content is CheckBox checkbox)
                    checkbox.IsChecked = !checkbox.IsChecked;
            }
        }

        private void BreakpointsView_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Comparing Modifiers for equality requires Ctrl alone, so Ctrl+Shift+F does not move
            // the focus.
            if (e.Key == Key.F && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                Keyboard.Focus(ControlVarsTree.txtSearch);
            }
        }

        private void DeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (DataGridVars.SelectedItems != null)
            {
                ObservableCollection<BreakPointVar> items = DataGridVars.ItemsSource as ObservableCollection<BreakPointVar>;
                List<BreakPointVar> deleteList = new List<BreakPointVar>();

                // The selection is copied out first because removing rows from the bound
                // collection also changes SelectedItems, and changing a collection while
                // enumerating it throws.
                foreach (BreakPointVar var in DataGridVars.SelectedItems)
                {
                    deleteList.Add(var);
                }

                foreach (BreakPointVar var in deleteList)
                {
                    items.Remove(var);
                }
            }
        }


    }
}
