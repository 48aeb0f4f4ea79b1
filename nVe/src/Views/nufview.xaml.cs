/*
 * Code-behind for a log list that scrolls to its newest entry whenever the bound collection
 * changes. It also copies the messages of the selected LogItem rows to the clipboard on Ctrl+C,
 * one message per line.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Specialized;
using VWF;

namespace nVe.Views
{
    /// <summary>
    /// Interaction logic for NufView.xaml
    /// </summary>
    public partial class NufView : UserControl
    {
        public NufView()
        {
            InitializeComponent();
            ((INotifyCollectionChanged)nufListview.Items.SourceCollection).CollectionChanged += NufView_CollectionChanged;
            this.LogContent.ContextMenu = NufViewGrid.Resources["NufViewContext"] as ContextMenu;
        }

        /// <summary>
        /// Walks the list's template for its ScrollViewer: the first visual child must be a
        /// Decorator whose first child is the ScrollViewer. Before the template is applied the list
        /// has no children, so nothing scrolls. The handler runs on every change, including
        /// removals.
        /// </summary>
        private void NufView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Make sure there is an ScrollViewer within listview to scroll.
            if (VisualTreeHelper.GetChildrenCount(this.nufListview) > 0)
            {
                var border = VisualTreeHelper.GetChild(this.nufListview, 0) as Decorator;
                if (border != null)
                {
                    var scroll = VisualTreeHelper.GetChild(border, 0) as ScrollViewer;
                    if (scroll != null)
                        scroll.ScrollToBottom();
                }
            }
        }

        private void CopySelectedValuesToClipboard()
        {
            var logText = new StringBuilder();
            if (nufListview.SelectedItems.Count > 0)
            {
                foreach (LogItem item in nufListview.SelectedItems)
                {
                    // Null messages become empty lines, so the copied text has one line for each
                    // selected item.
                    logText.AppendLine(item.Message ?? "");
                }
                
                // Clipboard access can fail, for example when another process holds the clipboard,
                // so the error is shown instead of escaping the key handler.
                try
                {
                    Clipboard.SetData(DataFormats.Text, logText.ToString());
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Failed to copy data to the clipboard. Error is " + ex.Message + ".");    
                }
            }
        }

        private void LogListView_KeyDown(object sender, KeyEventArgs e)
        {
            // Ignores key events that reach this handler from any sender other than the log list.
            if (sender != nufListview) return;

            // Reads the live state of both physical Ctrl keys, so either one together with C
            // triggers the copy.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (e.Key == Key.C)
                {
                    CopySelectedValuesToClipboard();
                }
            }
        }


    }
}
