using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace nVe.Views
{
    /// <summary>
    /// Interaction logic for GapDiagnosticsView.xaml
    /// </summary>
    public partial class GapDiagnosticsView : UserControl
    {
        public GapDiagnosticsView()
        {
            InitializeComponent();
        }

        private void DataGridVars_GotFocus(object sender, RoutedEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            // Non-checkbox cells and focus on the grid itself fall through without starting an
            // edit.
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

        private static bool _classHandlersRegistered;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_classHandlersRegistered)
                return;
            _classHandlersRegistered = true;
            // Class handlers reach every TextBox in the application, not only those in this view,
            // and they stay registered once added.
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
            // Only the first click on an unfocused box is consumed, so the text selected on focus
            // stays selected. Later clicks behave normally.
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
