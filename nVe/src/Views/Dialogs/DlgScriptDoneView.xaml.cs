/*
 * Sets up the script-done dialog with every chrome button collapsed, close included, so the title
 * bar offers no button for leaving it. After the XAML loads, its width and height are multiplied
 * by the main view model's TransformScale.
 */
using nVe.Utils;
using nVe.ViewModel;
using System.Windows;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgScriptDoneView.xaml
    /// </summary>
    public partial class DlgScriptDoneView
    {
        public DlgScriptDoneView()
        {
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.CloseButton.Visibility = Visibility.Collapsed;

            MainViewModel mainViewModel = ViewModelLocator.Main;
            Width *= mainViewModel.TransformScale;
            Height *= mainViewModel.TransformScale;
        }
    }
}
