/*
 * Code-behind for a grid of ModbusVar rows with copy, paste and delete commands. CopyCommand fills
 * CopyList, and PasteCommand reads it, so paste does nothing until a copy has run with rows
 * selected. On first load, class handlers are registered on every TextBox in the application:
 * focusing one selects all its text, and the first click into an unfocused box only gives it
 * focus.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using nVe.DataServices;

namespace nVe.Views
{
    /// <summary>
    /// Interaction logic for ModbusForceView.xaml
    /// </summary>
    public partial class ModbusForceView : UserControl
    {
        public ModbusForceView()
        {
            InitializeComponent();
            this.DataGridVars.ContextMenu = DataGridVars.Resources["ModbusForceItemContext"] as ContextMenu;
        }

        /// <summary>
        /// Holds the rows taken by the last copy and stays null until then. A copy with nothing
        /// selected keeps the earlier list.
        /// </summary>
        List<ModbusVar> CopyList { get; set; }

        private void DataGridVars_GotFocus(object sender, RoutedEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            // Here the mouse check is part of the outer condition, so focus that arrives by
            // keyboard does not even begin an edit.
            if (e.OriginalSource is DataGridCell {Column: DataGridCheckBoxColumn} && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                // Without BeginEdit() and CommitEdit(), the checkbox values in the grid will not update
                // the underlying value.

                dataGrid.BeginEdit();
                if (((DataGridCell)e.OriginalSource).Content is CheckBox checkbox)
                    checkbox.IsChecked = !checkbox.IsChecked;
            }
        }

        /// <summary>
        /// The flag is static, so the registration runs once per process however many views load.
        /// Class handlers apply to every TextBox, and registering them twice would run each handler
        /// twice.
        /// </summary>
        private static bool textBoxHandlersRegistered;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (textBoxHandlersRegistered)
                return;
            textBoxHandlersRegistered = true;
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
            // Marking the first click handled stops it from placing the caret, so the select-all
            // done on focus survives; later clicks behave normally.
            if (!textBox.IsKeyboardFocusWithin)
            {
                // If the text box is not yet focused, give it the focus and
                // stop further processing of this click event.
                textBox.Focus();
                e.Handled = true;
            }
        }

        private void CopyCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (DataGridVars.SelectedItems.Count > 0)
            {
                this.CopyList = new List<ModbusVar>();

                foreach (ModbusVar var in DataGridVars.SelectedItems)
                {
                    this.CopyList.Add(var);
                }
            }
        }

        private void PasteCommand(object sender, ExecutedRoutedEventArgs e)
        {

            if (this.CopyList != null)
            {
                if (DataGridVars.SelectedItem != null)
                {
                    // The pre-increment inserts the pasted rows after the selected one, in order.
                    // With index 2 selected and three rows copied, they go to positions 3, 4 and
                    // 5.
                    int row = DataGridVars.SelectedIndex;
                    ObservableCollection<ModbusVar> items = DataGridVars.ItemsSource as ObservableCollection<ModbusVar>;

                    foreach (var var in this.CopyList)
                    {
                        // Each inserted row is a new ModbusVar built from the copied one, so the
                        // same instance is not placed in the collection twice.
                        items.Insert(++row, new ModbusVar(var) );
                    }
                }
                else
                {
                    // With no row selected, the copied rows are added to the grid's selection, and
                    // the collection is left unchanged.
                    foreach (ModbusVar var in this.CopyList)
                    {
                        DataGridVars.SelectedItems.Add(var);
                    }
                }
            }
        }


        private void DeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (DataGridVars.SelectedItems != null)
            {
                ObservableCollection<ModbusVar> items = DataGridVars.ItemsSource as ObservableCollection<ModbusVar>;
                List<ModbusVar> deleteList = new List<ModbusVar>();

                // As with copy, the selection is snapshotted before removal because removing rows
                // changes SelectedItems while it is being enumerated.
                foreach (ModbusVar var in DataGridVars.SelectedItems)
                {
                    deleteList.Add(var);
                }

                foreach (ModbusVar var in deleteList)
                {
                    items.Remove(var);
                }
            }
        }


    }
}
