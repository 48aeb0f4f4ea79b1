/*
 * Sets up the find-results dialog as a scaled window whose chrome keeps only its close button.
 * Both the close command and the Closing event just hide it, so one instance can be shown again
 * with its results intact.
 */
using nVe.Utils;
using nVe.ViewModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace nVe.Views.Dialogs
{
    public partial class DlgAtFindResultsView
    {
        public DlgAtFindResultsView()
        {
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

            MainViewModel mainViewModel = ViewModelLocator.Main;
            Width *= mainViewModel.TransformScale;
            Height *= mainViewModel.TransformScale;
        }


        void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
            => Visibility = Visibility.Hidden;


        private void CommandWindow_Closing(object sender, CancelEventArgs e)
        {
            Visibility = Visibility.Hidden;
            // Cancelling keeps the window usable; once a WPF window has really closed, calling
            // Show on it again throws.
            e.Cancel = true;
        }


    }
}
