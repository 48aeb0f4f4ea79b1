/*
 * Sets up a dialog window that hides its maximize, restore and minimize buttons and scales its
 * width and height by the main view model's TransformScale.
 */
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using nVe.Utils;
using nVe.ViewModel;

namespace nVe.Views.Dialogs
{
	/// <summary>
	/// Interaction logic for DlgNufMessageView.xaml
	/// </summary>
    public partial class DlgNufMessageView : CommandWindow
    {
        public DlgNufMessageView()
        {
            this.InitializeComponent();

            // Set control box
            this.windowsChrome.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;

            MainViewModel vm = ViewModelLocator.Main;
            // Scales both sides by one factor: 300 by 200 at a scale of 1.5 becomes 450 by 300.
            this.Width *= vm.TransformScale;
            this.Height *= vm.TransformScale;
        }

    }
}
