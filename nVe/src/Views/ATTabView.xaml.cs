/*
 * Code-behind for the step list of one test-script tab, kept in step with an ATTabViewModel taken
 * from DataContext. Whenever the list's items change, each step gets a one-based Index string,
 * except the last, whose Index is left empty. The selection flows both ways: SelectionChanged
 * writes the chosen steps into the view model's SelectedVarList in table order, and UpdateSelected
 * rebuilds the list selection from that collection using each step's Index. The view model calls
 * UpdateSelected through its UpdateSelectedList event, which is attached on Loaded or
 * DataContextChanged and detached on Unloaded.
 */
namespace nVe.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using nVe.ViewModel;

    /// <summary>
    /// Interaction logic for ATTabView.xaml
    /// </summary>
    public partial class ATTabView : UserControl
    {
        private ATTabViewModel ViewModel => DataContext as ATTabViewModel;

        public ATTabView()
        {
            this.InitializeComponent();
            this.TestSteps.ItemContainerGenerator.ItemsChanged += this.ItemContainerGenerator_ItemsChanged;
        }

        ~ATTabView()
        {
            this.TestSteps.ItemContainerGenerator.ItemsChanged -= this.ItemContainerGenerator_ItemsChanged;
        }

        #region helpers

        /// <summary>
        /// Numbers the steps 1, 2, … in collection order, counting only non-null entries. A value
        /// that reaches the item count is replaced by an empty string. With three steps the Index
        /// values become "1", "2" and "". UpdateSelected treats the empty Index as the last row.
        /// </summary>
        private void ItemContainerGenerator_ItemsChanged(object sender, System.Windows.Controls.Primitives.ItemsChangedEventArgs e)
        {
            int count = this.TestSteps.Items.Count;
            int control = 1;
            if (this.TestSteps.ItemsSource != null)
            {
                var list = this.TestSteps.ItemsSource as System.Collections.ObjectModel.ObservableCollection<AT.ATStep>;
                foreach (var item in list)
                {
                    if (item != null)
                    {
                        var val = control++;
                        if (val < count)
                        {
                            item.Index = val.ToString();
                        }
                        else
                        {
                            item.Index = string.Empty;
                        }
                    }
                }
            }
        }
        #endregion

        #region events

        private void TestSteps_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // clear the highlighted list
            this.ViewModel?.SelectedVarList.Clear();
            if (this.TestSteps.SelectedItem != null && this.TestSteps.IsLoaded)
            {
                this.TestSteps.ScrollIntoView(this.TestSteps.SelectedItem);
                if (this.ViewModel != null)
                {
                    List<AT.ATStep> selectedList = new List<AT.ATStep>();
                    foreach (var item in this.TestSteps.SelectedItems)
                    {
                        selectedList.Add(item as AT.ATStep);
                    }
                    // transfer the selected variables linked to the selected steps to the same list as the steps
                    selectedList.AddRange(this.ViewModel.SelectedVarList);
                    // sort by position the steps occur in the step table
                    selectedList.Sort((p1, p2) => this.ViewModel.TestSteps.IndexOf(p1).CompareTo(this.ViewModel.TestSteps.IndexOf(p2)));
                    //make the sorted list visible to the GUI
                    foreach (var item in selectedList)
                    {
                        this.ViewModel.SelectedVarList.Add(item);
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the list selection from SelectedVarList. The collection is copied first because
        /// each change to SelectedItems raises SelectionChanged, and that handler clears and
        /// refills SelectedVarList. An Index of "3" selects row 2, and an empty Index selects the
        /// last row. Positions outside the item range are skipped.
        /// </summary>
        public void UpdateSelected()
        {
            if (this.ViewModel != null)
            {
                var list = new System.Collections.ObjectModel.ObservableCollection<AT.ATStep>(this.ViewModel.SelectedVarList);
                this.TestSteps.SelectedItems.Clear();
                foreach (var item in list)
                {
                    int val;
                    if (string.IsNullOrEmpty(item.Index))
                    {
                        val = this.TestSteps.Items.Count - 1;
                    }
                    else
                    {
                        val = int.Parse(item.Index) - 1;
                    }
                    if (val >= 0 && val < this.TestSteps.Items.Count)
                    {
                        this.TestSteps.SelectedItems.Add(this.TestSteps.Items.GetItemAt(val));
                    }
                }
            }
        }

        /// <summary>
        /// While a script is running these menu entries are disabled. Run-from-here also needs the
        /// view model's static run-from-here flag to be set.
        /// </summary>
        private void ATTabView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            EnableHeader.IsEnabled = !ATTabViewModel.IsScriptRunning;
            RunFromHereHeader.IsEnabled = !ATTabViewModel.IsScriptRunning && ATTabViewModel.IsRunFromHereEanbled;
            FindHeader.IsEnabled = !ATTabViewModel.IsScriptRunning;
            ChangeControlNumberHeader.IsEnabled = !ATTabViewModel.IsScriptRunning;
        }

        private void TestSteps_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+Up, Ctrl+Down, Ctrl+X, Ctrl+Y, Ctrl+Z and Delete move keyboard focus onto the
            // step list before the key is processed further. Other keys, and these letters with
            // other modifiers, are left alone.
            if (((e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.X || e.Key == Key.Y || e.Key==Key.Z) && e.KeyboardDevice.Modifiers == ModifierKeys.Control) || e.Key == Key.Delete)
            {
                this.TestSteps.Focus();
            }
        }

        private void TestSteps_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                // Detaching before attaching leaves exactly one subscription, however many times
                // Loaded or DataContextChanged fire.
                this.ViewModel.UpdateSelectedList -= this.UpdateSelected;
                this.ViewModel.UpdateSelectedList += this.UpdateSelected;
            }
            this.UpdateSelected();
        }
        private void ATTabView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.UpdateSelectedList -= this.UpdateSelected;
                this.ViewModel.UpdateSelectedList += this.UpdateSelected;
            }
        }
        #endregion

        #region helpers
        /// <summary>
        /// Walks up the visual tree and returns the nearest ancestor of type T, not counting
        /// current itself. Returns null once the root is passed.
        /// </summary>
        private static T TryFindParent<T>(DependencyObject current) where T : class
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(current);

            //we’ve reached the end of the tree
            if (parentObject == null)
                return null;

            //check if the parent matches the type we’re looking for
            if (parentObject is T parent)
                return parent;
            else
                return TryFindParent<T>(parentObject);
        }
        private void TestSteps_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks on a column header, or directly on a Border, are ignored. Any other
            // double-click edits the step if EditStepCommand allows it.
            var source = e.OriginalSource as DependencyObject;
            var header = TryFindParent<GridViewColumnHeader>(source);
            if (header != null)
            {
                return;
            }
            else if (e.OriginalSource is Border)
            {
                return;
            }
            else if (this.ViewModel != null && this.ViewModel.EditStepCommand.CanExecute(null))
            {
                this.ViewModel.EditStepCommand.Execute(null);
            }
        }
        #endregion

        #region unloading
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.UpdateSelectedList -= this.UpdateSelected;
            }
        }

        private void TestSteps_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!((bool)e.NewValue))
            {
                // Disabling the list drops its selection, which raises SelectionChanged and clears
                // SelectedVarList.
                this.TestSteps.SelectedIndex = -1;
            }
        }
        #endregion



    }
}
