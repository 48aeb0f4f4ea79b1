/*
 * Code-behind for the control variables view: Ctrl+F moves keyboard focus to the tree's search
 * box, and the delete button removes the grid's selected variables from the collection bound to
 * the grid.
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
    /// Interaction logic for ControlVarsView.xaml
    /// </summary>
    public partial class ControlVarsView : UserControl
    {
        public ControlVarsView()
        {
            InitializeComponent();
        }

        private void ControlVarsView_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                Keyboard.Focus(ControlVarsTree.txtSearch);
        }


        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (ControlVarsGrid.DataGridVars.SelectedItems != null)
            {
                var sourceList = ControlVarsGrid.DataGridVars.ItemsSource as ObservableCollection<ControlVar>;

                // Selected items are copied first because removing an item from the bound
                // collection also drops it from SelectedItems, which would change that collection
                // while it is being enumerated.
                var varsToDelete = new List<ControlVar>();
                foreach (ControlVar cv in ControlVarsGrid.DataGridVars.SelectedItems)
                    varsToDelete.Add(cv);

                foreach (ControlVar cv in varsToDelete)
                    sourceList.Remove(cv);
            }
        }
    }
}
