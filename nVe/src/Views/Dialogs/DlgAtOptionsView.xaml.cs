/*
 * Sets up the options dialog: once the XAML loads, the chrome keeps only its close button, and the
 * window's size is multiplied by the main view model's TransformScale, so at 1.25 a window 400
 * wide becomes 500.
 */
using nVe.Utils;
using nVe.ViewModel;

namespace nVe.Views.Dialogs
{
    public partial class DlgATOptionsView
    {
        public DlgATOptionsView()
        {
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;

            MainViewModel mainViewModel = ViewModelLocator.Main;
            Width *= mainViewModel.TransformScale;
            Height *= mainViewModel.TransformScale;
        }
    }
}
