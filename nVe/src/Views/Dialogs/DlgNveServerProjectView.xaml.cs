/*
 * Prepares a dialog window with the maximize, restore and minimize buttons collapsed, and scales
 * its width and height by the main view model's TransformScale.
 */
using System.Windows;
using nVe.Utils;
using nVe.ViewModel;

namespace nVe.Views.Dialogs
{
	/// <summary>
	/// Interaction logic for DlgNveServerProjectView.xaml
	/// </summary>
    public partial class DlgNveServerProjectView : CommandWindow
    {
        public DlgNveServerProjectView()
        {
            this.InitializeComponent();

            // Set control box
            this.windowsChrome.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;

            MainViewModel vm = ViewModelLocator.Main;
            // Both sides grow by the same ratio: at a scale of 2, 250 by 150 becomes 500 by 300.
            this.Width *= vm.TransformScale;
            this.Height *= vm.TransformScale;
        }
    }
}
