/*
 * Code-behind for the node selection dialog. It hides the chrome's maximize, restore and minimize
 * buttons, scales the dialog by the main view model's transform scale, and closes it when the
 * bound close command executes.
 */
using nVe.ViewModel;
using System.Windows;
using nVe.Properties;
using nVe.UserControls;

namespace nVe.Views.Dialogs
{
    public partial class DlgSelectNodeView
    {
        public DlgSelectNodeView()
        {
            InitializeComponent();

            windowsChrome.MaximizeButton.Visibility = Visibility.Hidden;
            windowsChrome.RestoreButton.Visibility = Visibility.Hidden;
            windowsChrome.MinimizeButton.Visibility = Visibility.Hidden;

            // Apply any scaling
            MainViewModel main = ViewModelLocator.Main;

            // At a scale of 1.5, a 200-high dialog from markup opens 300 high.
            Width *= main.TransformScale;
            Height *= main.TransformScale;
        }

        private void CommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // The close command is enabled without condition.
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Close(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

    }
}
