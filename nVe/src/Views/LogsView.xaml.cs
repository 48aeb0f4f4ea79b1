/*
 * Code-behind for the log list. It refreshes the logs when loaded, copies the selected messages to
 * the clipboard on Ctrl+C, and lets context menu items show or hide the date-time and node-name
 * columns or clear the sorting. The initial visibility of those columns comes from the main view
 * model's settings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VWF;
using nVe.ViewModel;
using System.Text;
using System;
using System.Windows.Data;

namespace nVe.Views
{
    public partial class LogsView
    {
        public LogsView() : base()
        {
            InitializeComponent();
            logListView.ContextMenu = logListView.Resources["LogViewContext"] as ContextMenu;
            // When the main view model is not available, both optional columns start collapsed.
            ShowDateTimeLogView(ViewModelLocator.Main?.ShowDateTimeLogView ?? false);
            ShowNodeNameLogView(ViewModelLocator.Main?.ShowNodeNameLogView ?? false);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var logsVW = ViewModelLocator.NLogs;

            if (logsVW.RefreshLogsCommand.CanExecute(null))
                logsVW.RefreshLogsCommand.Execute(null);
        }

        private void CopySelectedValuesToClipboard()
        {
            var selected = new StringBuilder();
            // Each selected message becomes its own line, so three selected items give three
            // lines, each ending in a line break; nothing is copied when no item is selected.
            if (logListView.SelectedItems.Count > 0)
            {
                foreach (LogItem item in logListView.SelectedItems)
                {
                    selected.AppendLine(item.Message);
                }

                // A clipboard failure is shown to the user in a message box instead of propagating
                // out of the key handler.
                try
                {
                    Clipboard.SetData(DataFormats.Text, selected.ToString());
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Failed to copy data to the clipboard. Error is " + exc.Message + ".");
                }
            }
        }

        private void LogListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender != logListView)
                return;
            // Ctrl is read from the current keyboard state, so either the left or the right Ctrl
            // key together with C triggers the copy.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (e.Key == Key.C)
                {
                    CopySelectedValuesToClipboard();
                }
            }
        }

        private void ShowDateTimeLogView(bool show)
        {
            DateTimeColumn.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }
        private void ShowNodeNameLogView(bool show)
        {
            NodeNameColumn.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ShowDateTimeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var mi = sender as MenuItem;
            // The menu item's checked state at the moment of the click decides whether the column
            // is shown.
            if (mi != null)
                ShowDateTimeLogView(mi.IsChecked);
        }

        private void ShowNodeNameMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var mi = sender as MenuItem;
            if (mi != null)
                ShowNodeNameLogView(mi.IsChecked);
        }

        private void ResetSortMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var dataView = CollectionViewSource.GetDefaultView(logListView.ItemsSource);
            if (dataView != null)
            {
                // Clearing the sort descriptions restores the source order, and resetting each
                // column's SortDirection removes the sort arrows so the headers match.
                dataView.SortDescriptions.Clear();
                foreach (var gridColumn in logListView.Columns)
                {
                    gridColumn.SortDirection = null;
                }
            }
        }
    }
}
