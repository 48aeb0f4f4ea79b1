/*
 * Code-behind for the file selection dialog. It keeps only the close chrome button, resizes the
 * window by the main view model's transform scale, and routes the close command to
 * SystemCommands.CloseWindow.
 */
using System.Windows;
using nVe.UserControls;
using nVe.ViewModel;

namespace nVe.Views.Dialogs
{
    public partial class DlgSelectAtFileView
    {
        public DlgSelectAtFileView()
        {
            InitializeComponent();

            windowsChrome.MaximizeButton.Visibility = Visibility.Hidden;
            windowsChrome.RestoreButton.Visibility = Visibility.Hidden;
            windowsChrome.MinimizeButton.Visibility = Visibility.Hidden;

            // Apply any scaling
            MainViewModel main = ViewModelLocator.Main;

            // The width and height from markup are each multiplied by the same factor, so the
            // aspect ratio is kept.
            Width *= main.TransformScale;
            Height *= main.TransformScale;
        }

        private void CommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // The command is always allowed.
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Close(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

    }
}
