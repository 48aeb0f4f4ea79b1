/*
 * Code-behind for a variable picker whose tabs hold data grids, one per kind of variable, in a
 * fixed-size window scaled by the main view model's TransformScale. GetVarTypeForIndex maps a tab
 * position to a VarTypes value. On load, the view model's selection for the current tab is moved
 * to its list's first entry, then its last, then restored. Any grid selection change scrolls the
 * selected row into view. Switching tabs reselects the text of ChosenValue in the new grid, and
 * double-clicking a row runs the view model's OK command when it allows.
 */
using System.Windows.Controls;
using nVe.Utils;
using VWF.AT.Commands;
using VWF.VWF_Common;
using nVe.ViewModel;
using nVe.ViewModel.Dialogs;
using System.Windows;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgVarSelectorView.xaml
    /// </summary>
    public partial class DlgVarSelectorView : CommandWindow
    {
        public DlgVarSelectorView()
        {           
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;

            MainViewModel vm = ViewModelLocator.Main;

            Width *= vm.TransformScale;
            Height *= vm.TransformScale;
        }

        /// <summary>
        /// Scrolls to show the currently selected value at the top of the grid.
        /// </summary>
        /// <param name="dataGrid">The grid to change.</param>
        static void ScrollSelectedIntoView(DataGrid dataGrid)
        {
            // SelectedIndex of -1 means nothing is selected, so there is no row to scroll to.
            if (null == dataGrid || -1 == dataGrid.SelectedIndex) return;
            // Forces any pending layout pass first, so the scroll is computed against the grid's
            // current rows.
            dataGrid.UpdateLayout();
            dataGrid.ScrollIntoView(dataGrid.Items[dataGrid.SelectedIndex]);
        }

        /// <summary>
        /// Sets an EventHandler for SelectionChanged for all the DataGrids.
        /// Delegates to the static ScrollSelectedIntoView method.
        /// </summary>
        /// <param name="sender">Should only be a DataGrid.</param>
        /// <param name="e">Ignored.</param>
        void Grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Senders that are not a DataGrid are ignored.
            if (sender is DataGrid dataGrid) ScrollSelectedIntoView(dataGrid);
        }

        /// <summary>
        /// Index 0 gives GAPBASE and 4 gives XREFIN; an index outside 0 to 7, such as -1 or 8,
        /// keeps the CONSTANT default, the same as index 6.
        /// </summary>
        public static VarTypes GetVarTypeForIndex(int index)
        {
            VarTypes result = VarTypes.CONSTANT;
            switch (index)
            {
                case 0:
                    result = VarTypes.GAPBASE;
                    break;
                case 1:
                    result = VarTypes.GAPTUNE;
                    break;
                case 2:
                    result = VarTypes.INTERNALSW;
                    break;
                case 3:
                    result = VarTypes.OUTPUTSW;
                    break;
                case 4:
                    result = VarTypes.XREFIN;
                    break;
                case 5:
                    result = VarTypes.XREFOUT;
                    break;
                case 6:
                    result = VarTypes.CONSTANT;
                    break;
                case 7:
                    result = VarTypes.LOCALVAR;
                    break;
            }
            return result;
        }

        void VariableTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tabsControl = sender as TabControl;
            if (tabsControl != null)
            {
                TabItem tabItem = tabsControl.SelectedItem as TabItem;
                if (tabItem != null)
                {
                    DataGrid dataGrid = tabItem.Content as DataGrid;
                    // Selects, in the newly shown grid, the item equal to the Text of ChosenValue,
                    // so the chosen value stays highlighted across tabs; tabs whose content is not
                    // a DataGrid are skipped.
                    if (dataGrid != null && ChosenValue != null)
                    {
                        dataGrid.SelectedItem = ChosenValue.Text;
                    }
                }
            }
        }

        private void DataGridRow_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DataContext must be a DlgVarSelectorViewModel or null; with null, the ?. makes the
            // comparison false and nothing runs.
            DlgVarSelectorViewModel dataContext = (DlgVarSelectorViewModel)DataContext;
            if (dataContext?.OKCommand.CanExecute(null) == true) dataContext.OKCommand.Execute(null);
        }

        private void CommandWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            DlgVarSelectorViewModel vm = (DlgVarSelectorViewModel)DataContext;
            // The type from the tab index goes to its string form and back through the BaseCommand
            // helpers, and the switch uses whatever GetVarTypeHelper returns.
            VarTypes varType = BaseCommand.GetVarTypeHelper(BaseCommand.GetStringForVarType(GetVarTypeForIndex(vm.SelectedIndex)));
            switch (varType)
            {
                case VarTypes.GAPBASE:
                    // A null list makes ?.Count null and null > 1 false, so null lists and lists
                    // with one or no entries are left alone.
                    if (vm.VariableListsGAP?.Count > 1)
                    {
                        string temp = vm.SelectedGAP;
                        // The selection is set to the first entry, then the last, then back to its
                        // saved value. Its final value is unchanged, but each assignment passes
                        // through the property setter once; every case below does the same for its
                        // own list.
                        vm.SelectedGAP = vm.VariableListsGAP[0];
                        vm.SelectedGAP = vm.VariableListsGAP[vm.VariableListsGAP.Count - 1];
                        vm.SelectedGAP = temp;
                    }

                    break;
                case VarTypes.GAPTUNE:
                    if (vm.VariableListsGAPTune?.Count > 1)
                    {
                        string temp = vm.SelectedGAPTune;
                        vm.SelectedGAPTune = vm.VariableListsGAPTune[0];
                        vm.SelectedGAPTune = vm.VariableListsGAPTune[vm.VariableListsGAPTune.Count - 1];
                        vm.SelectedGAPTune = temp;
                    }

                    break;
                case VarTypes.INTERNALSW:
                    if (vm.VariableListsInSw?.Count > 1)
                    {
                        string temp = vm.SelectedInSw;
                        vm.SelectedInSw = vm.VariableListsInSw[0];
                        vm.SelectedInSw = vm.VariableListsInSw[vm.VariableListsInSw.Count - 1];
                        vm.SelectedInSw = temp;
                    }

                    break;
                case VarTypes.OUTPUTSW:
                    if (vm.VariableListsOutSw?.Count > 1)
                    {
                        string temp = vm.SelectedOutSw;
                        vm.SelectedOutSw = vm.VariableListsOutSw[0];
                        vm.SelectedOutSw = vm.VariableListsOutSw[vm.VariableListsOutSw.Count - 1];
                        vm.SelectedOutSw = temp;
                    }

                    break;
                case VarTypes.XREFIN:
                    if (vm.VariableListsXREFIN?.Count > 1)
                    {
                        string temp = vm.SelectedXREFIN;
                        vm.SelectedXREFIN = vm.VariableListsXREFIN[0];
                        vm.SelectedXREFIN = vm.VariableListsXREFIN[vm.VariableListsXREFIN.Count - 1];
                        vm.SelectedXREFIN = temp;
                    }

                    break;
                case VarTypes.XREFOUT:
                    if (vm.VariableListsXREFOUT?.Count > 1)
                    {
                        string temp = vm.SelectedXREFOUT;
                        vm.SelectedXREFOUT = vm.VariableListsXREFOUT[0];
                        vm.SelectedXREFOUT = vm.VariableListsXREFOUT[vm.VariableListsXREFOUT.Count - 1];
                        vm.SelectedXREFOUT = temp;
                    }

                    break;
                case VarTypes.CONSTANT:
                    if (vm.VariableListsConstant?.Count > 1)
                    {
                        string temp = vm.SelectedConstant;
                        vm.SelectedConstant = vm.VariableListsConstant[0];
                        vm.SelectedConstant = vm.VariableListsConstant[vm.VariableListsConstant.Count - 1];
                        vm.SelectedConstant = temp;
                    }

                    break;
                case VarTypes.LOCALVAR:
                    if (vm.VariableListsLV?.Count > 1)
                    {
                        string temp = vm.SelectedLV;
                        vm.SelectedLV = vm.VariableListsLV[0];
                        vm.SelectedLV = vm.VariableListsLV[vm.VariableListsLV.Count - 1];
                        vm.SelectedLV = temp;
                    }
                    // Any other VarTypes value matches no case and leaves every selection
                    // untouched.
                    break;
            }
        }
    }
}
