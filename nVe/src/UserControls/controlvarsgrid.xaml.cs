/*
 * Lets the user reorder and delete ControlVar rows in a DataGrid. A single left-button press
 * stores the row under the pointer in rowIndex, selects it and starts a move drag. The drop
 * handler finds the target row the same way and moves the item within the ObservableCollection
 * bound as ItemsSource. Both handlers share one row lookup, which hit-tests each generated row
 * against a position delegate. A focus handler makes checkbox cells toggle on one click.
 */
using log4net;
using nVe.DataServices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace nVe.UserControls
{
    public partial class ControlVarsGrid : UserControl
    {
        /// <summary>
        /// Matches the GetPosition methods of both MouseButtonEventArgs and DragEventArgs, so one
        /// lookup serves mouse and drag events.
        /// </summary>
        public delegate Point GetPosition(IInputElement element);

        /// <summary>
        /// Source row of the current drag, or -1 when the last press hit no row; DataGridVars_Drop
        /// reads it.
        /// </summary>
        private int rowIndex = -1;

        public ControlVarsGrid()
        {
            InitializeComponent();
            // The as cast leaves ContextMenu null if the resource is missing or is not a
            // ContextMenu.
            DataGridVars.ContextMenu = DataGridVars.Resources["ControlVarItemContext"] as System.Windows.Controls.ContextMenu;
        }

        private void DataGridVars_GotFocus(object sender, RoutedEventArgs e)
        {
            DataGrid grid = sender as DataGrid;

            // Beginning an edit and inverting IsChecked while the left button is down makes a
            // single click toggle the box.
            if (e.OriginalSource is DataGridCell cell && cell.Column is DataGridCheckBoxColumn)
            {
                grid.BeginEdit();
                if (Mouse.LeftButton == MouseButtonState.Pressed && cell.Content is CheckBox)
                {
                    CheckBox c = cell.Content as CheckBox;
                    c.IsChecked = !c.IsChecked;
                }
            }
        }

        private void DataGridVars_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Double clicks return early, so rowIndex keeps the value from the first click.
            if (e.ClickCount > 1)
                return;

            rowIndex = GetCurrentRowIndex(e.GetPosition);

            if (rowIndex < 0) return;

            DataGridVars.SelectedIndex = rowIndex;
            ControlVar selectedVar = DataGridVars.Items[rowIndex] as ControlVar;

            if (selectedVar == null) return;

            DataGridVars.SelectedItem = DataGridVars.Items[rowIndex];
            DragDropEffects dragdropeffects = DragDropEffects.Move;
            // DoDragDrop blocks until the drag ends, so DataGridVars_Drop has already moved the
            // item before the selection is restored here.
            if (DragDrop.DoDragDrop(DataGridVars, selectedVar, dragdropeffects)
                        != DragDropEffects.None)
            {
                DataGridVars.SelectedItem = selectedVar;
            }
        }

        private static bool GetMouseTargetRow(Visual theTarget, GetPosition position)
        {
            // The bounds and the point are both relative to the row, so Contains tells whether the
            // pointer is inside it.
            Rect rect = VisualTreeHelper.GetDescendantBounds(theTarget);
            Point point = position((IInputElement)theTarget);
            return rect.Contains(point);
        }

        private DataGridRow GetRowItem(int index)
        {
            // Before the containers are generated, no row can be found; rows that are not realized
            // also come back null and are skipped.
            if (DataGridVars.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                return null;
            }
            return DataGridVars.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
        }

        private int GetCurrentRowIndex(GetPosition pos)
        {
            int curIndex = -1;
            for (int i = 0; i < DataGridVars.Items.Count; i++)
            {
                DataGridRow itm = GetRowItem(i);
                if (itm == null)
                    continue;
                if (GetMouseTargetRow(itm, pos))
                {
                    curIndex = i;
                    break;
                }
            }
            return curIndex;
        }

        private void DataGridVars_Drop(object sender, DragEventArgs e)
        {
            if (rowIndex < 0) return;

            int index = GetCurrentRowIndex(e.GetPosition);
            if (index < 0) return;
            if (index == rowIndex) return;

            ObservableCollection<ControlVar> items = DataGridVars.ItemsSource as ObservableCollection<ControlVar>;

            // Example: with items A,B,C,D, rowIndex 1 and drop index 3, RemoveAt gives A,C,D and
            // Insert gives A,C,D,B, placing B at the drop row.
            if (items != null && items.Count >= rowIndex + 1)
            {
                ControlVar droppedData = items[rowIndex];
                items.RemoveAt(rowIndex);
                items.Insert(index, droppedData);
                DataGridVars.SelectedItem = DataGridVars.Items[index];
            }
        }

        private void DeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (DataGridVars.SelectedItems != null)
            {
                var dataContext = DataGridVars.ItemsSource as ObservableCollection<ControlVar>;

                // The selection is copied first because removing items from ItemsSource changes
                // SelectedItems.
                var selectedVars = new List<ControlVar>();
                foreach (ControlVar pVar in DataGridVars.SelectedItems)
                    selectedVars.Add(pVar);

                foreach (var pVar in selectedVars)
                    dataContext.Remove(pVar);
            }
        }
    }
}
