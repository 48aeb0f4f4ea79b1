using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace nVe.Views
{
    /// <summary>
    /// Interaction logic for EgdModelView.xaml
    /// </summary>
    public partial class EgdModelView : UserControl
    {
        private static bool classHandlersRegistered;

        public EgdModelView()
        {
            InitializeComponent();
        }

        private void DataGridVars_GotFocus(object sender, RoutedEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            // Only checkbox cells are affected. Focus on other cells or on the grid itself passes
            // through unchanged.
            if (e.OriginalSource is DataGridCell {Column: DataGridCheckBoxColumn})
            {
                // Without BeginEdit() and CommitEdit(), the checkbox values in the grid will not update
                // the underlying value.

                dataGrid.BeginEdit();
                // Flipping the box on focus lets a single click change the value of a checkbox
                // cell.
                if (Mouse.LeftButton == MouseButtonState.Pressed && ((DataGridCell)e.OriginalSource).Content is CheckBox checkbox)
                    checkbox.IsChecked = !checkbox.IsChecked;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Class handlers cover every TextBox in the application, not just those in this view,
            // and they stay registered once added.
            if (classHandlersRegistered)
                return;
            classHandlersRegistered = true;
            EventManager.RegisterClassHandler(typeof(TextBox), GotFocusEvent, new RoutedEventHandler(TextBox_GotFocus));
            EventManager.RegisterClassHandler(typeof(TextBox), PreviewMouseDownEvent, new MouseButtonEventHandler(TextBox_PreviewMouseDown));
        }

        private static void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }
    
        private static void TextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // Swallowing the first click stops the caret placement from clearing the selection
            // made on focus.
            if (!textBox.IsKeyboardFocusWithin)
            {
                // If the text box is not yet focused, give it the focus and
                // stop further processing of this click event.
                textBox.Focus();
                e.Handled = true;
            }
        }


    }
}
