/*
 * Code-behind for a data-logging dialog whose grid lists ControlVar items. The constructor sizes
 * the window and attaches the grid's context menu. Focusing a checkbox cell lets one click toggle
 * it, Ctrl+F moves focus to the tree's search box, and the delete command removes the selected
 * rows from the grid's item collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using nVe.DataServices;
using nVe.UserControls;
using nVe.ViewModel;

namespace nVe.Views.Dialogs;

public partial class DlgDataLoggingView : Utils.CommandWindow
{
    public DlgDataLoggingView()
    {
        InitializeComponent();
        windowsChrome.MaximizeButton.Visibility = Visibility.Hidden;
        windowsChrome.RestoreButton.Visibility = Visibility.Hidden;
        windowsChrome.MinimizeButton.Visibility = Visibility.Hidden;

        var vm = ViewModelLocator.Main;
        // Scaling runs after InitializeComponent so it applies to the size set in XAML; a window
        // 400 wide at scale 1.5 opens 600 wide.
        Width *= vm.TransformScale;
        Height *= vm.TransformScale;

        DataGridVars.ContextMenu = DataGridVars.Resources["ControlVarItemContext"] as ContextMenu;
    }
    /// <summary>
    /// Within DataGridVars, clicking on a cell of a checkbox column will automatically check or uncheck the checkbox
    /// </summary>
    private void DataGridVars_GotFocus(object sender, RoutedEventArgs e)
    {
            
        if (sender is not DataGrid  dgv)
            return;
        if (e.OriginalSource is not DataGridCell dgCell) return;
        if (dgCell.Column is not DataGridCheckBoxColumn) return;
            
          
        // BeginEdit puts the cell into edit mode so its Content is the editable CheckBox; the
        // toggle below runs only on a left mouse press, so keyboard focus alone does not flip the
        // value.
        dgv.BeginEdit();
        
        if (Mouse.LeftButton != MouseButtonState.Pressed || dgCell.Content is not CheckBox c)
            return;

        c.IsChecked = !c.IsChecked;
    }

    private void DlgDataLoggingView_PreviewKeyUp(object sender, KeyEventArgs e)
    {
        // Modifiers must equal Control exactly, so Ctrl+Shift+F does not match.
        if (e is {Key: Key.F, KeyboardDevice.Modifiers: ModifierKeys.Control})
        {
            Keyboard.Focus(ControlVarsTree.txtSearch);
        }
    }

    /// <summary>
    /// Command: remove the LogVar that is associated with this control var from the log list of variables
    /// </summary>
    private void DeleteCommand(object sender, ExecutedRoutedEventArgs e)
    {
        if (DataGridVars.SelectedItems != null)
        {
            var logVars = DataGridVars.ItemsSource as ObservableCollection<ControlVar>;
            // The selection is copied first because removing rows from the source changes
            // SelectedItems, which must not change while it is being enumerated.
            List<ControlVar> varsToDelete = new List<ControlVar>();
            foreach (ControlVar cv in DataGridVars.SelectedItems)
            {
                varsToDelete.Add(cv);
            }
            foreach (ControlVar cv in varsToDelete)
            {
                logVars.Remove(cv);
            }
        }
    }
}
