/*
 * Code-behind for the Yes/No dialog: it hides the maximize, restore and minimize title-bar
 * buttons, scales its XAML size by the main view model's TransformScale, and stays above other
 * windows.
 */
using zenvoLin.Utils;
using zenvoLin.ViewModel;
using System.Windows;

namespace zenvoLin.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgYesNoView.xaml
    /// </summary>
    public partial class DlgYesNoView : CommandWindow
    {
        public DlgYesNoView()
        {
            InitializeComponent();

            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

            MainViewModel mvm = ViewModelLocator.Main;
            // The scale is read once at construction.
            Width *= mvm.TransformScale;
            Height *= mvm.TransformScale;

            Topmost = true;
        }
    }
}
