/*
 * Builds a fixed-size dialog window: the maximize, restore and minimize buttons are hidden, and
 * its designed size is scaled by the main view model's TransformScale.
 */
using System.Windows;

namespace nVe.Views.Dialogs.AT
{
    /// <summary>
    /// Interaction logic for DlgChangeNumberView.xaml
    /// </summary>
    public partial class DlgChangeNumberView : Utils.CommandWindow
    {
        public DlgChangeNumberView()
        {
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;
            var MainViewModel = nVe.ViewModel.ViewModelLocator.Main;
            // Scaling is done once, at construction, so a later TransformScale change does not
            // resize an open window; for example, 300 wide at 1.5 becomes 450.
            this.Width = this.Width * MainViewModel.TransformScale;
            this.Height = this.Height * MainViewModel.TransformScale;
        }
    }
}
