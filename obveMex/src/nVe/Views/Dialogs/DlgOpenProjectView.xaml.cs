/*
 * Code-behind for the open-project dialog. It hides every chrome button except close, scales width
 * and height by the main view model's transform scale, and closes the window when the bound close
 * command runs.
 */
using System.Windows;
using System.Windows.Controls;
using nVe.Properties;
using nVe.UserControls;
using nVe.ViewModel;
using Ookii.Dialogs.Wpf;

namespace nVe.Views.Dialogs
{
    public partial class DlgOpenProjectView
    {
        public DlgOpenProjectView()
        {
            InitializeComponent();

            windowsChrome.MaximizeButton.Visibility = Visibility.Hidden;
            windowsChrome.RestoreButton.Visibility = Visibility.Hidden;
            windowsChrome.MinimizeButton.Visibility = Visibility.Hidden;

            // Apply any scaling
            MainViewModel main = ViewModelLocator.Main;

            // The markup size is multiplied by the shared scale, so a scale of 1 leaves the dialog
            // unchanged.
            Width *= main.TransformScale;
            Height *= main.TransformScale;
        }

        private void CommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // The command can always execute.
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Close(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

    }
}
