/*
 * Sets up a fixed-size dialog scaled by the main view model's TransformScale whose close command
 * and window close both hide it instead. The window object therefore stays open and can be made
 * visible again.
 */
using System.Runtime.Remoting.Contexts;
using nVe.Utils;
using nVe.ViewModel;
using nVe.ViewModel.Dialogs;
using System.Windows;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgErrorSummaryView.xaml
    /// </summary>
    public partial class DlgErrorSummaryView : CommandWindow
    {
        public DlgErrorSummaryView()
        {
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;
            MainViewModel vm = ViewModelLocator.Main;

            Width *= vm.TransformScale;
            Height *= vm.TransformScale;
        }
        /// <summary>
        /// The close command only changes Visibility, so the window keeps its contents and is not
        /// closed.
        /// </summary>
        private void CommandBinding_Executed_Close(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            //Instead of closing just hide the window 
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Setting Cancel stops the close that the title bar or system menu started, and hiding
        /// then gives the user the look of a closed dialog.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //Instead of closing just hide the window
            e.Cancel = true;
            Visibility = Visibility.Hidden;
        }
    }
}
