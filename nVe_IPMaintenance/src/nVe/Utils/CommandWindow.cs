/*
 * Window base whose command handlers always allow execution and close the window through
 * SystemCommands, for use by XAML command bindings.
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
