/*
 * Code-behind for the yes/no dialog. It shows only the close button on the custom chrome, sizes
 * the window by the main view model's transform scale, and closes the window when the bound close
 * command executes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using nVe.Properties;
using nVe.UserControls;
using nVe.ViewModel;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgYesNoView.xaml
    /// </summary>
    public partial class DlgYesNoView
    {
        public DlgYesNoView()
        {
            InitializeComponent();

            windowsChrome.MaximizeButton.Visibility = Visibility.Hidden;
            windowsChrome.RestoreButton.Visibility = Visibility.Hidden;
            windowsChrome.MinimizeButton.Visibility = Visibility.Hidden;

            // Apply any scaling
            MainViewModel main = ViewModelLocator.Main;

            // The transform scale multiplies the markup size once here. At scale 1.75, a 400 by
            // 160 dialog becomes 700 by 280.
            Width *= main.TransformScale;
            Height *= main.TransformScale;
        }

        private void CommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // The command is reported as always executable, so the close binding stays active.
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Close(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The window is closed through SystemCommands, the same path the chrome's close button
            // takes.
            SystemCommands.CloseWindow(this);
        }

    }
}
