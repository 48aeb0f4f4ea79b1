/*
 * Constructs a dialog window that hides its maximize, restore and minimize buttons. It then
 * resizes itself by the main view model's TransformScale.
 */
using nVe.UserControls;
using nVe.Utils;
using nVe.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgGapBlockBuilderView.xaml
    /// </summary>
    public partial class DlgGapBlockBuilderView : CommandWindow
    {
        public DlgGapBlockBuilderView()
        {
            InitializeComponent();

            // adjust the window chrome
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

            var model = ViewModelLocator.Main;

            // The scale is read once, at construction, so a later change to TransformScale does
            // not resize an open dialog.
            Width *= model.TransformScale;
            Height *= model.TransformScale;
        }
    }
}
