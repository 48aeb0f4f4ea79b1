/*
 * Sets up the file-format update dialog as a CommandWindow with only a close button in its chrome,
 * then multiplies the XAML width and height by the main view model's TransformScale.
 */
using nVe.Utils;
using nVe.ViewModel;

namespace nVe.Views.Dialogs
{
    public partial class DlgUpdateFileFormatView : CommandWindow
    {
        public DlgUpdateFileFormatView()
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
