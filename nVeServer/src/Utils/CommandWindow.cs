/*
 * Window base whose command handlers can be bound in XAML. CanExecute always allows the command,
 * and the close handler shuts this window through SystemCommands.
 */
using System.Windows;
using System.Windows.Input;

namespace nVe.Utils
{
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
    }
}
