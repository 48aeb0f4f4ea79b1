using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace nVe.Views
{
    /// <summary>
    /// Interaction logic for EgdControlView.xaml
    /// </summary>
    public partial class EgdControlView : UserControl
    {
        private static bool _classHandlersRegistered;

        public EgdControlView()
        {
            InitializeComponent();
        }

        private void DataGridVars_GotFocus(object sender, RoutedEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            // Only checkbox columns are toggled here. Focus landing on any other cell or element
            // leaves the grid untouched.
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
            // Class handlers apply to every TextBox in the application, not only to this view's,
            // and they stay registered once added.
            if (_classHandlersRegistered)
                return;
            _classHandlersRegistered = true;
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
            // Only the first click on an unfocused box is swallowed, so the select-all from focus
            // is kept. Later clicks place the caret normally.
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
