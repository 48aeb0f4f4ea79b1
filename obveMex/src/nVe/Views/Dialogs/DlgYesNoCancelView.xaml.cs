/*
 * Code-behind for the yes/no/cancel dialog. It hides the maximize, restore and minimize chrome
 * buttons, scales the window by the main view model's transform scale, and closes it through
 * SystemCommands when the close command runs.
 */
using System.Windows;
using nVe.UserControls;
using nVe.ViewModel;

namespace nVe.Views.Dialogs
{
    public partial class DlgYesNoCancelView
    {
        public DlgYesNoCancelView()
        {
            InitializeComponent();

            windowsChrome.MaximizeButton.Visibility = Visibility.Hidden;
            windowsChrome.RestoreButton.Visibility = Visibility.Hidden;
            windowsChrome.MinimizeButton.Visibility = Visibility.Hidden;

            // Apply any scaling
            MainViewModel main = ViewModelLocator.Main;

            // This multiplies the markup size, so a 360-wide dialog at scale 1.5 opens 540 wide.
            Width *= main.TransformScale;
            Height *= main.TransformScale;
        }

        private void CommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // The command can execute at any time.
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Close(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

    }
}
