/*
 * Sets up a dialog window with its maximize, restore and minimize buttons collapsed, and scales
 * its width and height by the main view model's TransformScale.
 */
using System.Windows;
using System.Windows.Controls;
using nVe.Utils;
using nVe.ViewModel;

namespace nVe.Views.Dialogs
{
	/// <summary>
	/// Interaction logic for DlgSnapICView.xaml
	/// </summary>
    public partial class DlgSnapICView : CommandWindow
    {
        public DlgSnapICView()
        {
            InitializeComponent();

            // Set control box
            this.windowsChrome.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;

            MainViewModel vm = ViewModelLocator.Main;
            // Width and height scale together: 360 by 240 at a scale of 1.5 becomes 540 by 360.
            this.Width *= vm.TransformScale;
            this.Height *= vm.TransformScale;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            

        }

        private void snapCombo_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
