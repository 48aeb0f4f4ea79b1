/*
 * Opens a dialog window with its maximize, restore and minimize buttons hidden, and scales its
 * width and height by the TransformScale of the main view model.
 */
using System.Windows;
using System.Windows.Controls;
using nVe.Utils;
using nVe.ViewModel;

namespace nVe.Views.Dialogs
{
	/// <summary>
	/// Interaction logic for DlgOpenFileView.xaml
	/// </summary>
    public partial class DlgOpenFileView : CommandWindow
    {
        public DlgOpenFileView()
        {
            this.InitializeComponent();

            // Set control box
            this.windowsChrome.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;

            MainViewModel vm = ViewModelLocator.Main;
            // At a scale of 1.25, a 480 by 320 window becomes 600 by 400.
            this.Width *= vm.TransformScale;
            this.Height *= vm.TransformScale;

        }


    }
}
