/*
 * Code-behind for the open-file dialog. It leaves only the close button on the custom chrome,
 * enlarges the window by the main view model's transform scale, and wires the close command to
 * SystemCommands.CloseWindow.
 */
using System.Windows;
using System.Windows.Controls;
using nVe.Properties;
using nVe.UserControls;
using nVe.ViewModel;
using Ookii.Dialogs.Wpf;

namespace nVe.Views.Dialogs
{
    public partial class DlgOpenFileView
    {
        public DlgOpenFileView()
        {
            InitializeComponent();

            windowsChrome.MaximizeButton.Visibility = Visibility.Hidden;
            windowsChrome.RestoreButton.Visibility = Visibility.Hidden;
            windowsChrome.MinimizeButton.Visibility = Visibility.Hidden;

            // Apply any scaling
            MainViewModel main = ViewModelLocator.Main;

            // The scale is applied once, in the constructor, to the markup size; at scale 2 a 300
            // by 200 dialog becomes 600 by 400.
            Width *= main.TransformScale;
            Height *= main.TransformScale;
        }

        private void CommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // The command is unconditionally enabled.
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Close(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

    }
}
