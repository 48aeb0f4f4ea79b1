/*
 * Code-behind for the About window. It hides the chrome's maximize, restore and minimize buttons,
 * scales the window by the main view model's transform scale, and closes on the close command or
 * on a button click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using nVe.UserControls;
using nVe.ViewModel;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView
    {
        public AboutView()
        {
            InitializeComponent();

            windowsChrome.MaximizeButton.Visibility = Visibility.Hidden;
            windowsChrome.RestoreButton.Visibility = Visibility.Hidden;
            windowsChrome.MinimizeButton.Visibility = Visibility.Hidden;

            // Apply any scaling
            MainViewModel main = ViewModelLocator.Main;

            // This multiplies the size set in markup, so a 400-wide window at scale 1.5 opens 600
            // wide. An unset Width is NaN and stays NaN.
            Width *= main.TransformScale;
            Height *= main.TransformScale;
        }

        private void CommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // The command is always enabled, so the close binding is never disabled.
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Close(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The button closes the window directly instead of going through the close command.
            Close();
        }
    }
}
