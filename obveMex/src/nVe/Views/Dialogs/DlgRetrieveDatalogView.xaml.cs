/*
 * Code-behind for the datalog retrieval dialog. It hides the maximize, restore and minimize chrome
 * buttons, scales the window by the main view model's transform scale, and handles the close
 * command by closing the window.
 */
using System.Windows;
using nVe.UserControls;
using nVe.ViewModel;

namespace nVe.Views.Dialogs
{
    public partial class DlgRetrieveDatalogView
    {
        public DlgRetrieveDatalogView()
        {
            InitializeComponent();

            windowsChrome.MaximizeButton.Visibility = Visibility.Hidden;
            windowsChrome.RestoreButton.Visibility = Visibility.Hidden;
            windowsChrome.MinimizeButton.Visibility = Visibility.Hidden;

            // Apply any scaling
            MainViewModel main = ViewModelLocator.Main;

            // Because the markup size is multiplied, a scale of 1.25 turns a 480-wide dialog into
            // a 600-wide one.
            Width *= main.TransformScale;
            Height *= main.TransformScale;
        }

        private void CommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // The close command is never disabled.
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Close(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

    }
}
