/*
 * Builds a dialog window that shows only its close button in the custom chrome. It is sized by the
 * main view model's TransformScale.
 */
using nVe.UserControls;
using nVe.Utils;
using nVe.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgNveServerView.xaml
    /// </summary>
    public partial class DlgNveServerView : CommandWindow
    {
        public DlgNveServerView()
        {
            InitializeComponent();

            // adjust the window chrome
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

            var model = ViewModelLocator.Main;

            // Scaling after InitializeComponent means a 500 by 300 window at scale 1.25 opens at
            // 625 by 375.
            Width *= model.TransformScale;
            Height *= model.TransformScale;
        }
    }
}
