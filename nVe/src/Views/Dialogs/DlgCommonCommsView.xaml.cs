/*
 * Code-behind for a fixed-size dialog, scaled by the main view model's TransformScale, whose data
 * grid lets a row that is the only selection be unselected by clicking it again. The mouse handler
 * compares the clicked grid's single selected row with the row remembered from the previous click.
 */
using System.Windows.Controls;
using System.Windows.Input;
using nVe.Utils;
using nVe.ViewModel;
using nVe.ViewModel.Dialogs;
using System.Windows;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgCommonCommsView.xaml
    /// </summary>
    public partial class DlgCommonCommsView : CommandWindow
    {
        /// <summary>
        /// Row that was the only selection after the last click, or null after a multi-row
        /// selection or after a toggle-off.
        /// </summary>
        private DataGridRow SelectedCommsRow;
        public DlgCommonCommsView()
        {
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;
            MainViewModel vm = ViewModelLocator.Main;

            // Design size is multiplied by the scale, so a scale of 1.5 turns a width of 400 into
            // 600.
            Width *= vm.TransformScale;
            Height *= vm.TransformScale;
        }
        //Make select/unselect for grid multiselect to want toggle
        private void CommsVars_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender != null)
            {
                DataGrid grid = sender as DataGrid;
                if (grid != null && grid.SelectedItems != null)
                {
                    if (grid.SelectedItems.Count == 1)
                    {
                        DataGridRow dataGridRow = grid.ItemContainerGenerator.ContainerFromItem(grid.SelectedItem) as DataGridRow;
                        // Trace: the first click on row A stores A; a second click on A finds it
                        // equal, unselects it and forgets it, so a third click selects it again.
                        if (dataGridRow != null && SelectedCommsRow == dataGridRow)
                        {
                            dataGridRow.IsSelected = false;
                            SelectedCommsRow = null;
                        }
                        else
                        {
                            SelectedCommsRow = dataGridRow;
                        }
                    }
                    else
                    {
                        // With zero or several rows selected nothing is remembered, so the next
                        // single-row click starts a fresh toggle.
                        SelectedCommsRow = null;
                    }
                }
            }
        }
    }
}
