using System.Windows;
using System.Windows.Input;

namespace nVe.Utils
{
    /// <summary>
    /// Allows superclasses to have command bindings to close themselves automatically
    /// </summary>
    public class CommandWindow : Window
    {
        /// <summary>
        /// Returns true for every command source
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Every bound command stays enabled, so the close binding is never greyed out.
            e.CanExecute = true;
        }

        /// <summary>
        /// Closes the window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
        {
            // Closes this window whichever command or sender triggered the binding.
            SystemCommands.CloseWindow(this);
        }
    }
}
