/*
 * Code-behind for a dialog without maximize, restore or minimize buttons. It scales its initial
 * width and height by the application-wide TransformScale so it matches the main window's scaling.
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
    /// Interaction logic for DlgGapToGapView.xaml
    /// </summary>
    public partial class DlgGapToGapView : CommandWindow
    {
        public DlgGapToGapView()
        {
            InitializeComponent();

            // adjust the window chrome
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

            // size the window
            var model = ViewModelLocator.Main;

            // The window must be multiplied after InitializeComponent, or the markup's size would
            // replace the scaled values.
            Width *= model.TransformScale;
            Height *= model.TransformScale;
        }
    }
}
