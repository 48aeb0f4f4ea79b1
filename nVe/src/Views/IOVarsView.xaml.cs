/*
 * Code-behind for the I/O variables view that stops the third grid row from growing taller than
 * the pinned list and scrolls the variables grid after a find. A splitter drag and the view
 * model's ListHeightUpdate event both call UpdateHeight, and its FindCommandCompleted event
 * triggers scrolling. These handlers are attached each time the DataContext changes to a non-null
 * view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using nVe.ViewModel;

namespace nVe.Views
{
    /// <summary>
    /// Interaction logic for IOVarsView.xaml
    /// </summary>
    public partial class IOVarsView : UserControl
    {
        public IOVarsView()
        {
            InitializeComponent();
        }

        public void UpdateHeight()
        {
            // If the row is taller than the pinned list needs, setting its height to Auto lets it
            // shrink to fit its content.
            if (IoVarsViewGrid.RowDefinitions[2].ActualHeight > PinnedList.GetGridHeight())
                IoVarsViewGrid.RowDefinitions[2].Height = GridLength.Auto;
        }

        private void VarListGridSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            UpdateHeight();
        }

        private void PinnedList_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IOVarsViewModel viewModel = (IOVarsViewModel) this.DataContext;
            if (viewModel != null) viewModel.ListHeightUpdate += UpdateHeight;
        }

        private void FindCommandCompleted()
        {
            IOVarsGrid.ScrollIntoView();
        }

        private void IOVarsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IOVarsViewModel viewModel = (IOVarsViewModel) this.DataContext;
            if (viewModel != null) viewModel.FindCommandCompleted += FindCommandCompleted;
        }

        private void IOVarsView_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                Keyboard.Focus(txtSearch);
        }
    }
}
