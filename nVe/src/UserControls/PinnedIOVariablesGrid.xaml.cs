/*
 * Code-behind for a grid of pinned IO variables. It estimates the grid's height from realized row
 * and header visuals, and copies the grid's selection into the view model's selected-variable list
 * unless the view model is pinning. It also reorders rows by drag and drop: a left press records
 * the row under the pointer in rowIndex and starts a move drag, and the drop handler moves that
 * item to the row under the drop point within the ObservableCollection bound as ItemsSource. Row
 * hit-testing checks item containers in order and only finds rows whose containers have been
 * generated.
 */
using nVe.DataServices;
using nVe.ViewModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using DataGrid = System.Windows.Controls.DataGrid;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for PinnedIOVarsGrid.xaml
    /// </summary>
    public partial class PinnedIOVarsGrid : System.Windows.Controls.UserControl
    {
        public PinnedIOVarsGrid()
        {
            InitializeComponent();
            // If the resource is missing or is not a ContextMenu, the `as` cast yields null and
            // the grid gets no context menu.
            PinnedDataGridVars.ContextMenu = PinnedDataGridVars.Resources["IOVarsItemContext"] as System.Windows.Controls.ContextMenu;

        }
        public double GetGridHeight()
        {
            if (PinnedDataGridVars.Items.Count > 0)
            {
                // These visuals exist only after the grid has been templated and laid out; if any
                // is not found, the method returns 0.
                Microsoft.Windows.Themes.DataGridHeaderBorder theBorder = GetFirstVisualChild<Microsoft.Windows.Themes.DataGridHeaderBorder>(PinnedDataGridVars);
                DataGridRowHeader rowHeader0 = GetFirstVisualChild<DataGridRowHeader>(PinnedDataGridVars);
                DataGridRow theRow = GetFirstVisualChild<DataGridRow>(PinnedDataGridVars);
                if (rowHeader0 != null && theBorder != null && theRow != null)
                {
                    // Assumes every row is as tall as the first realized row, and adds only half
                    // the header border. For example, rows of 20 with 5 items, a row header of 22
                    // and a border of 30 give 100 + 22 + 15 = 137.
                    return theRow.ActualHeight * PinnedDataGridVars.Items.Count + rowHeader0.ActualHeight + theBorder.ActualHeight / 2;
                }
                else
                    return 0;
            }
            else
                return 0;
        }

        /// <summary>
        /// Depth-first pre-order search: each child is tested, then its subtree, before the next
        /// sibling. Returns null for a null root or when nothing matches.
        /// </summary>
        public static T GetFirstVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }

                    T childOfChild = GetFirstVisualChild<T>(child);
                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }
            return null;
        }

        private void PinnedDataGridVars_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(DataContext is IOVarsViewModel theIOVarsViewModel)
			{
                // While pinning, selection changes from the grid leave SelectedVarList untouched.
                if (!theIOVarsViewModel.IsPinning)
                {
                    // The list is rebuilt on each change so it mirrors SelectedItems exactly; a
                    // selected item that is not an IOVar makes the foreach cast throw.
                    theIOVarsViewModel.SelectedVarList.Clear();
                    foreach (IOVar theIOVar in PinnedDataGridVars.SelectedItems)
                        theIOVarsViewModel.SelectedVarList.Add(theIOVar);
                }
			}
        }

        private void PinnedDataGridVars_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is DataGrid theDataGrid)
			{
                // Focus landing on a checkbox cell enters edit mode and flips the box, so one
                // click toggles it. A null IsChecked stays null, because negating a null bool?
                // gives null.
                if (e.OriginalSource is DataGridCell theCell && theCell.Column is DataGridCheckBoxColumn)
				{
                    theDataGrid.BeginEdit();
                    if (theCell.Content is CheckBox theCheckbox)
                        theCheckbox.IsChecked = !theCheckbox.IsChecked;
                }
			}
        }

        private void PinnedDataGridVars_ToggleOverride(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Space)
			{
                PinnedDataGridVars.Focus();
			}
        }

        /// <summary>
        /// Lets both MouseButtonEventArgs.GetPosition and DragEventArgs.GetPosition feed the same
        /// row hit-test.
        /// </summary>
        public delegate Point GetPosition(IInputElement element);

        /// <summary>
        /// Source row of the current drag, or -1 when the last press hit no row. It is not reset
        /// after a drop.
        /// </summary>
        int rowIndex = -1;

        private void PinnedDataGridVars_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Double clicks fall through without selecting or starting a drag.
            if (e.ClickCount > 1)
            {
                return;
            }

            // if Ctrl is held, do nothing, let the normal Framework
            // selection logic do it's job.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                return;
            }

            GetPosition getPosition = e.GetPosition;

            rowIndex = GetCurrentRowIndex(getPosition);

            // A press outside every row changes no selection and starts no drag.
            if (rowIndex < 0)
            {
                return;
            }

            PinnedDataGridVars.SelectedIndex = rowIndex;

            if (PinnedDataGridVars.Items[rowIndex] is not IOVar selectedIOVar)
            {
                return;
            }

            PinnedDataGridVars.SelectedItem = PinnedDataGridVars.Items[rowIndex];

            DragDropEffects dde = DragDropEffects.Move;

            // DoDragDrop blocks until the drag ends, so the Drop handler runs inside this call and
            // may already have moved the item.
            if (System.Windows.DragDrop.DoDragDrop(PinnedDataGridVars, selectedIOVar, dde) != DragDropEffects.None)
            {
                PinnedDataGridVars.SelectedItem = selectedIOVar;
            }
        }

        private static bool GetMouseTargetRow(Visual theTarget, GetPosition position)
        {
            // The bounds are in the row's own coordinates and the point is taken relative to the
            // row, so containment means the pointer is over that row.
            System.Windows.Rect rect = VisualTreeHelper.GetDescendantBounds(theTarget);
            System.Windows.Point point = position((IInputElement)theTarget);
            return rect.Contains(point);
        }

        private DataGridRow GetRowItem(int index)
        {
            // Until containers are generated, no row can be hit and the index search returns -1.
            if (PinnedDataGridVars.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                return null;
            return PinnedDataGridVars.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
        }

        private int GetCurrentRowIndex(GetPosition pos)
        {
            int curIndex = -1;
            for (int i = 0; i < PinnedDataGridVars.Items.Count; ++i)
            {
                DataGridRow itm = GetRowItem(i);
                if (itm is not null && GetMouseTargetRow(itm, pos))
                {
                    curIndex = i;
                    break;
                }
            }
            return curIndex;
        }


        private void PinnedDataGridVars_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (rowIndex < 0)
            {
                return;
            }
            int index = GetCurrentRowIndex(e.GetPosition);

            if (index < 0)
            {
                return;
            }

            if (index == rowIndex)
            {
                return;
            }

            if(PinnedDataGridVars.ItemsSource is ObservableCollection<IOVar> theIOVarsList)
			{
                // Checks that the recorded source row still exists. For example, with 3 items,
                // rowIndex 2 passes because 3 >= 3.
                if(theIOVarsList.Count >= rowIndex + 1)
				{
                    IOVar selectedIOVar = theIOVarsList[rowIndex];
                    // Remove-then-insert puts the item at the target position. For example, with
                    // A,B,C, dragging 0 onto 2 gives B,C, then inserting gives B,C,A.
                    theIOVarsList.RemoveAt(rowIndex);
                    theIOVarsList.Insert(index, selectedIOVar);
                    PinnedDataGridVars.SelectedItem = PinnedDataGridVars.Items[index];
                }
            }
        }


        private void PinnedDataGridVars_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is DataGrid theDataGrid)
            {
                if (DataContext is IOVarsViewModel theIOVarsViewModel)
				{
                    if (theDataGrid.SelectedItem is IOVar selectedIOVar)
                    {
                        // This is a preview event, so SelectedItem is still the selection from
                        // before the right click. SelectedVarItem is set only when that item is
                        // absent from SelectedVarList; otherwise the view model is left unchanged.
                        if(!theIOVarsViewModel.SelectedVarList.Contains(selectedIOVar))						
                          theIOVarsViewModel.SelectedVarItem = selectedIOVar;
                    }
				}
            }
        }
    }
}
