/*
 * Scalable dialog window without minimize, maximize or restore buttons. It closes only when
 * CloseAction approves, and every command routed through CommandBinding_CanExecute is reported as
 * unavailable.
 */
namespace nVe.Views
{
    using System.Windows;
    using System.Windows.Input;
    using nVe.Utils;
    using nVe.ViewModel;

    /// <summary>
    /// Interaction logic for CustomStatusView.xaml
    /// </summary>
    public partial class CustomStatusView : CommandWindow
    {
        public CustomStatusView()
        {
            this.InitializeComponent();
            this.windowsChrome.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;
            var main = ViewModelLocator.Main;
            // Both sides are multiplied by the main view model's scale, so a scale of 1.5 turns
            // 400×300 into 600×450.
            this.Width *= main.TransformScale;
            this.Height *= main.TransformScale;
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == SystemCommands.CloseWindowCommand)
            {
                // The window stays open unless CloseAction returns true.
                if (CloseAction())
                {
                    SystemCommands.CloseWindow(this);
                }
            }
            else
            {
                // Commands other than close are marked unhandled so they keep routing.
                e.Handled = false;
            }
        }
    }
}
