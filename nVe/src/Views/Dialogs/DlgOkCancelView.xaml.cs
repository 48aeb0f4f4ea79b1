using System.Windows;
using nVe.Utils;
using nVe.ViewModel;

namespace nVe.Views.Dialogs
{
	/// <summary>
	/// Interaction logic for DlgOkCancelView.xaml
	/// </summary>
    public partial class DlgOkCancelView : CommandWindow
    {
        /// <summary>
        /// Confirmation dialog; it stays above all other windows until answered.
        /// </summary>
        public DlgOkCancelView()
        {
        	this.InitializeComponent();

            // Set control box
            this.windowsChrome.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            // Only close remains, so the dialog cannot be minimized behind the main window.
            this.windowsChrome.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;

            // Modify the window scale due to system settings
            MainViewModel vm = ViewModelLocator.Main;
            this.Width *= vm.TransformScale;
            this.Height *= vm.TransformScale;
            // Keeps the question visible even when another window takes focus.
            this.Topmost = true;
        }

    }
}
