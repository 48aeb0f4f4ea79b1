/*
 * Code-behind for a grid in which a click on a check-box cell both starts editing and toggles the
 * box, saving a second click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace nVe.UserControls {
  /// <summary>
  /// Interaction logic for NodeSettingsGrid.xaml
  /// </summary>
  public partial class NodeSettingsGrid : UserControl {
    public NodeSettingsGrid() {
      InitializeComponent();
    }

    private void DataGrid_GotFocus( object sender, RoutedEventArgs e ) {

      DataGrid currentGrid = sender as DataGrid;
      DataGridCell currentCell = e.OriginalSource as DataGridCell;
      if ( currentCell != null && currentCell.Column is DataGridCheckBoxColumn ) {
        currentGrid.BeginEdit();
        CheckBox currentCheckBox = currentCell.Content as CheckBox;
        // The toggle needs the left mouse button held down, so focus that reaches the cell by
        // keyboard starts editing but leaves the value unchanged.
        if ( currentCheckBox != null && Mouse.LeftButton == MouseButtonState.Pressed )
          currentCheckBox.IsChecked = !currentCheckBox.IsChecked;
      }
    }
  }
}
