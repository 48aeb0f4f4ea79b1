/*
 * Code-behind for a dialog holding the IpMapGrid DataGrid. The constructor gives the grid its
 * context menu, hides the resize chrome and scales the window. PasteCommand writes clipboard text
 * into existing grid rows and columns, starting at the current cell; it never adds rows.
 */
using nVe.UserControls;
using nVe.Utils;
using nVe.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgIpMap.xaml
    /// </summary>
    public partial class DlgIpMapView : CommandWindow
    {
        public DlgIpMapView()
        {
            InitializeComponent();

            // The menu comes from the grid's own resources under NodeContext; if that resource is
            // not a ContextMenu, the grid gets no menu.
            IpMapGrid.ContextMenu = IpMapGrid.Resources["NodeContext"] as ContextMenu;

            // adjust the window chrome
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

            // size the window
            var model = ViewModelLocator.Main;

            Width *= model.TransformScale;
            Height *= model.TransformScale;
        }

        /// <summary>
        /// handles paste command from datagrid. pasted rows are written into the existing rows starting at the current cell
        /// </summary>
        private void PasteCommand(object sender, ExecutedRoutedEventArgs args)
        {
            var rows = (Clipboard.GetText()).Split(new char[] { '\r' });
            // Splits the clipboard text on newlines, then on tabs, and strips one trailing '\r' or
            // ',' from each cell. Rows whose cells are all empty are dropped. For
            // "A\tB\r\nC\tD\r\n" this gives [[A,B],[C,D]].
            string[][] rowValues = (Clipboard.GetData(DataFormats.Text) as string ?? "")
                .Split(new char[] { '\n' })
                .Select(row => row.Split(new char[] { '\t' })
                    .Select(cell => cell.Length > 0 && 
                                   (cell[cell.Length - 1] == '\r' || cell[cell.Length - 1] == ',') 
                                    ? cell.Substring(0, cell.Length - 1) : cell).ToArray())
                .Where(a => a.Any(b => { return b.Length > 0; })).ToArray();
            // An empty or blank clipboard leaves the grid unchanged.
            if (rowValues.Length == 0)
            {
                return;
            }

            int firstCutPasteRowIndex = this.IpMapGrid.ItemContainerGenerator.IndexFromContainer((this.IpMapGrid.ItemContainerGenerator.ContainerFromItem(this.IpMapGrid.CurrentCell.Item) as DataGridRow));
            // Pasted rows beyond the last item are discarded. With 10 items, current row 8 and 3
            // pasted rows, only rows 8 and 9 are filled. Rows without a realized container are
            // skipped.
            var rowContainers = Enumerable.Range(firstCutPasteRowIndex, Math.Min(this.IpMapGrid.Items.Count - firstCutPasteRowIndex, rowValues.Length))
                .Select(rowIndex => this.IpMapGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow)
                .Where(a => a != null).ToArray();
            // The columns are taken in on-screen order from the current cell's column, as many as
            // the widest pasted row.
            var columns = this.IpMapGrid.Columns.OrderBy(column => column.DisplayIndex)
                .SkipWhile(column => column != this.IpMapGrid.CurrentCell.Column).Take(rowValues.Max(row => row.Length)).ToArray();
            for (var rowIndex = 0; rowIndex < rowContainers.Length; rowIndex++)
            {
                // The row's own index is used, so a skipped container does not shift later rows
                // onto the wrong pasted line.
                var row = rowValues[this.IpMapGrid.ItemContainerGenerator.IndexFromContainer(rowContainers[rowIndex]) - firstCutPasteRowIndex];
                for (var columnIndex = 0; columnIndex < columns.Length; columnIndex++)
                {
                    // Short rows paste "" into their remaining columns.
                    var value = columnIndex >= row.Length ? "" : row[columnIndex];
                    columns[columnIndex].OnPastingCellClipboardContent(rowContainers[rowIndex].Item, value);
                }
            }
        }
    }
}
