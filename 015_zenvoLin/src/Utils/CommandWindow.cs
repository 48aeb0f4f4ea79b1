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
    }
}
