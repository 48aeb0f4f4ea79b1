/*
 * Code-behind for the snapshot dialog. It scales the window by the main view model's transform
 * scale and closes on the bound close command; the chrome buttons are left as the markup sets
 * them.
 */
using System.Windows;
using System.Windows.Controls;
using nVe.Properties;
using nVe.UserControls;
using nVe.ViewModel;
using Ookii.Dialogs.Wpf;

namespace nVe.Views.Dialogs
{
    public partial class DlgSnapshotView
    {
        public DlgSnapshotView()
        {
            InitializeComponent();

            // Apply any scaling
            MainViewModel main = ViewModelLocator.Main;

            // The markup size is multiplied once per instance; scale 2 doubles both sides.
            Width *= main.TransformScale;
            Height *= main.TransformScale;
        }

        private void CommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // The command is always executable.
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Close(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

    }
}
