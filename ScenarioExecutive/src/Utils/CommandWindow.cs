using System.Windows;
using System.Windows.Input;

namespace zenvoLin.Utils
{
    /// <summary>
    /// Window base class whose command handlers always allow execution and close this window.
    /// </summary>
    public class CommandWindow : Window
    {
        public void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

        /// <summary>
        /// The dialog's content takes its view model's TransformScale (Options > Scaling), as the
        /// dialog's size does.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            nVe.Utils.CommandWindow.ScaleByTransformScale(newContent as FrameworkElement);
        }
    }
}
