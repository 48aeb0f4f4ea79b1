/*
 * Builds a dialog window with the maximize, restore and minimize buttons hidden and its designed
 * size scaled once by the main view model's TransformScale, and closes it when the bound close
 * command runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace nVe.Views.Dialogs.AT
{
    /// <summary>
    /// Interaction logic for DlgFilesFoundView.xaml
    /// </summary>
    public partial class DlgFilesFoundView : Utils.CommandWindow
    {
        public DlgFilesFoundView()
        {
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;
            var MainViewModel = nVe.ViewModel.ViewModelLocator.Main;
            this.Width = this.Width * MainViewModel.TransformScale;
            this.Height = this.Height * MainViewModel.TransformScale;
        }

        /// <summary>
        /// Closes the window for real through SystemCommands rather than hiding it, so this
        /// instance cannot be shown again afterwards.
        /// </summary>
        private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }
    }
}
