using System.Windows;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgIPSettingsView.xaml
    /// </summary>
    public partial class DlgIPSettingsView : Utils.CommandWindow
    {
        /// <summary>
        /// Fixed dialog with only a close button. Its size follows the main view's zoom factor.
        /// </summary>
        public DlgIPSettingsView()
        {
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;
            // For example, a designed width of 300 at a scale of 2 becomes 600.
            var MainViewModel = nVe.ViewModel.ViewModelLocator.Main;
            this.Width = this.Width * MainViewModel.TransformScale;
            this.Height = this.Height * MainViewModel.TransformScale;
        }
    }
}
