/*
 * Code-behind for a dialog that hides the resize and minimize chrome buttons and scales its size
 * by TransformScale. On each load it sets the dialog's view model options to a fixed set of
 * defaults. These defaults are: use description and units, match on description and block name
 * only, and copy format.
 */
using nVe.UserControls;
using nVe.Utils;
using nVe.ViewModel;
using nVe.ViewModel.Dialogs;
using System.Windows;
using System.Windows.Controls;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgIOUpdateView.xaml
    /// </summary>
    public partial class DlgIOUpdateView : CommandWindow
    {
        public DlgIOUpdateView()
        {
            InitializeComponent();

            // adjust the window chrome
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

            // size the window
            var model = ViewModelLocator.Main;

            Width *= model.TransformScale;
            Height *= model.TransformScale;
        }

        /// <summary>
        /// This requires the DataContext to be a DlgIOUpdateViewModel when the load event fires;
        /// the cast throws for any other type. It runs on every load, so choices from an earlier
        /// showing are reset.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // initialize view model to defaults
            DlgIOUpdateViewModel dlgIOUpdateViewModel = (DlgIOUpdateViewModel)this.DataContext;

            dlgIOUpdateViewModel.IsUseDescriptionChecked = true;
            dlgIOUpdateViewModel.IsUseUnitsChecked = true;

            // Matching starts limited to description and block name; group, units and usage
            // matching start off.
            dlgIOUpdateViewModel.IsMatchDescriptionChecked = true;
            dlgIOUpdateViewModel.IsMatchBlockNameChecked = true;
            dlgIOUpdateViewModel.IsMatchGroupChecked = false;
            dlgIOUpdateViewModel.IsMatchUnitsChecked = false;
            dlgIOUpdateViewModel.IsMatchUsageChecked = false;

            dlgIOUpdateViewModel.IsCopyFormatChecked = true;
        }
    }
}
