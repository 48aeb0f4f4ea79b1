using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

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

        /// <summary>
        /// The dialog's content takes its view model's TransformScale (Options > Scaling), as the
        /// dialog's size does.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            ScaleByTransformScale(newContent as FrameworkElement);
        }

        /// <summary>
        /// Scales an element by its data context's TransformScale.
        /// </summary>
        public static void ScaleByTransformScale(FrameworkElement content)
        {
            if (content != null)
            {
                ScaleTransform scale = new ScaleTransform();
                BindingOperations.SetBinding(scale, ScaleTransform.ScaleXProperty, new Binding("TransformScale"));
                BindingOperations.SetBinding(scale, ScaleTransform.ScaleYProperty, new Binding("TransformScale"));
                content.LayoutTransform = scale;
            }
        }

        /// <summary>
        /// The TextBox that holds d (an event's original source), or null.
        /// </summary>
        protected static TextBox FindTextBox(DependencyObject d)
        {
            while (d != null && !(d is TextBox))
                d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
            return d as TextBox;
        }
    }
}
