/*
 * Code-behind for the notes editor that records unsaved edits in the view model and adds the
 * modified marker to the tab name.
 */
using System.Windows;
using System.Windows.Controls;
using nVe.Utils;
using nVe.ViewModel;

namespace nVe.Views
{
    using System;

    /// <summary>
    /// Interaction logic for NotesView.xaml
    /// </summary>
    public partial class NotesView : UserControl
    {
        public NotesView()
        {
            InitializeComponent();
        }

        private void NotesTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var viewModel = (NotesViewModel) this.DataContext;
            // The first text change after the view opens is treated as the initial load and only
            // sets ViewOpen; later changes mark the note as modified.
            if (viewModel.ViewOpen)
                viewModel.SetModifiedFlag();
            else
                viewModel.ViewOpen = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = (NotesViewModel) this.DataContext;
            // The prefix check ignores case, so loading the view again never adds the marker
            // twice.
            if (viewModel.ModifiedFlag && !viewModel.DisplayName.StartsWith(NveAppAttributes.ModifiedFlagTabDisplay,
                StringComparison.CurrentCultureIgnoreCase))
                viewModel.DisplayName = NveAppAttributes.ModifiedFlagTabDisplay + viewModel.DisplayName;
        }
    }
}
