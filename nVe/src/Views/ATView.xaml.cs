/*
 * Code-behind for the script editor screen, which has two scrolling log viewers (full log and
 * summary) and a tab strip. The constructor passes both FlowDocuments to the ATViewModel and
 * applies the log font stored in the shared Config instance. Both viewers use the same
 * "LogContext" menu. Each menu handler finds the viewer it acts on through the menu's
 * PlacementTarget, then prints, copies, changes the font or jumps to a GAP in that viewer. Each
 * viewer keeps its own auto-scroll flag, so new log output follows the end unless the user has
 * scrolled away from the bottom.
 */
namespace nVe.Views
{
    using System;
    using System.IO;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Xps;
    using nVe.ViewModel;
    using VWF.AT.Config;

    /// <summary>
    /// Interaction logic for ATView.xaml
    /// </summary>
    public partial class ATView : UserControl
    {
        #region private fields
        private ATViewModel ViewModel => DataContext as ATViewModel;
        /// <summary>
        /// Auto-scroll flags for the full log and for the summary. They start on, so the logs
        /// follow new output until the user scrolls up.
        /// </summary>
        private bool AutoScroll = true;
        private bool AutoScrollSummary = true;
        #endregion
        public ATView()
        {
            this.InitializeComponent();
            // DataContext must already hold an ATViewModel once InitializeComponent returns,
            // because the log documents are handed to it here.
            this.ViewModel.ATFlow = this.FlowDoc;
            this.ViewModel.ATFlowSummary = this.FlowDocSummary;
            this.rtbLog.ContextMenu = this.rtbLog.Resources["LogContext"] as ContextMenu;
            this.rtbLogSummary.ContextMenu = this.rtbLog.Resources["LogContext"] as ContextMenu;
            var config = VWF.AT.Config.Config.Instance;
            // A stored size of zero or an empty family counts as having no saved font, and the
            // size falls back to 10.
            if (config.LogFontSettings.FontSize != 0f && !string.IsNullOrEmpty(config.LogFontSettings.FontFamily))
            {
                this.rtbLogSummary.Document.FontSize = (double)config.LogFontSettings.FontSize;
                this.rtbLogSummary.Document.FontFamily = new FontFamily(System.Drawing.Text.GenericFontFamilies.Serif.ToString());
                this.rtbLog.Document.FontSize = (double)config.LogFontSettings.FontSize;
                this.rtbLog.Document.FontFamily = new FontFamily(config.LogFontSettings.FontFamily);
            }
            else
            {
                this.rtbLogSummary.Document.FontSize = 10;
                this.rtbLogSummary.Document.FontFamily = new FontFamily(config.LogFontSettings.FontFamily);
                this.rtbLog.Document.FontSize = 10;
                this.rtbLog.Document.FontFamily = new FontFamily(config.LogFontSettings.FontFamily);
            }
            this.MRUList.MenuClick += new EventHandler<Utils.MenuClickEventArgs>((s, e) =>
            {
                this.AT_LoadRecent(e.Filepath);
            });  
        }

        #region events

        private void AT_LoadRecent(string file)
        {
            if (this.ViewModel.OpenFileCommand.CanExecute(file))
            {
                this.ViewModel.OpenFileCommand.Execute(file);
            }
        }

        #endregion

        #region helpers
        /// <summary>
        /// Keeps the document page width equal to the viewer width, with a floor of 50, so log text
        /// wraps at the visible edge. A width of 30 gives 50.
        /// </summary>
        private void rtbLog_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
            if (e.WidthChanged)
            {
                this.rtbLog.Document.PageWidth = Math.Max(50, this.rtbLog.ActualWidth);
            }
        }

        private void rtbLogSummary_SizeChanged(object sender, SizeChangedEventArgs e)
        {
           
            if (e.WidthChanged)
            {
                this.rtbLogSummary.Document.PageWidth = Math.Max(50, this.rtbLogSummary.ActualWidth);
            }
        }

        /// <summary>
        /// Right-clicking a TextBlock named TabHeader shows only the menu entries tagged "Header";
        /// any other target shows only the untagged entries. A TextBlock whose text matches a tab's
        /// name also selects that tab. If several tabs share the name, the last match is selected.
        /// </summary>
        private void ATView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var newTab = false;
            if (e.OriginalSource is TextBlock textBlock)
            {
                if (textBlock.Name.Equals("TabHeader"))
                {
                    newTab = true;
                }
                foreach(var item in this.ViewModel.ScriptTabs)
                {
                    if(item.TabName.Equals(textBlock.Text))
                    {
                        this.ViewModel.SelectedItem = item;
                    }
                }
            }
            foreach (var item in this.TabContextMenu.Items)
            {
                var header = false;
                if (item is MenuItem menuItem && menuItem.Tag != null && ((string)menuItem.Tag).Equals("Header"))
                {
                    header = true;
                }
                (item as Control).Visibility = ((header && newTab) || (!header && !newTab)) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            } 
        }
        /// <summary>
        /// Prints a copy of the document. The copy is made by saving to XAML and loading it back,
        /// so the page size, padding and column changes below leave the on-screen log untouched.
        /// </summary>
        static void DoThePrint(FlowDocument document)
        {

            MemoryStream stream = new MemoryStream();
            TextRange source = new TextRange(document.ContentStart,
                document.ContentEnd);

            source.Save(stream, DataFormats.Xaml);
            stream.Position = 0;

            FlowDocument documentCopy = new FlowDocument();
            TextRange dest = new TextRange(documentCopy.ContentStart,
                documentCopy.ContentEnd);
            dest.Load(stream, DataFormats.Xaml);

            // Create a XpsDocumentWriter object, implicitly opening a Windows common
            // printing dialog, and allowing the user to select a printer.

            // get information about the dimensions of the seleted printer+media.
            System.Printing.PrintDocumentImageableArea ia = null;
            // Shows the system print dialog. If no writer or imageable area comes back, nothing is
            // printed.
            XpsDocumentWriter docWriter = System.Printing.PrintQueue.CreateXpsDocumentWriter(ref ia);

            if (docWriter != null && ia != null)
            {
                DocumentPaginator paginator = ((IDocumentPaginatorSource)documentCopy).DocumentPaginator;

                // Change the PageSize and PagePadding for the document to match the CanvasSize for the printer device.
                paginator.PageSize = new Size(ia.MediaSizeWidth, ia.MediaSizeHeight);
                // Each margin is at least 72 device-independent units (three quarters of an inch),
                // or the printer's unprintable border if that is larger. With a media width of
                // 816, origin 48 and extent 720, the right margin is max(816 − 768, 72) = 72.
                Thickness t = new Thickness(72);
                documentCopy.PagePadding = new Thickness(
                                 Math.Max(ia.OriginWidth, t.Left),
                                   Math.Max(ia.OriginHeight, t.Top),
                                   Math.Max(ia.MediaSizeWidth - (ia.OriginWidth + ia.ExtentWidth), t.Right),
                                   Math.Max(ia.MediaSizeHeight - (ia.OriginHeight + ia.ExtentHeight), t.Bottom));

                // An infinite column width keeps the text in a single column across the page.
                documentCopy.ColumnWidth = double.PositiveInfinity;

                // Send content to the printer.
                docWriter.Write(paginator);
            }
        }

        private void PrintLog_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem item)
            {
                if (item.CommandParameter is ContextMenu menu)
                {
                    var target = menu.PlacementTarget as FlowDocumentScrollViewer;
                    if (target != null)
                    {
                        FlowDocument doc = target.Document;
                        try
                        {
                            DoThePrint(doc);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Print failed: " + ex.Message);
                        }
                    }
                }
            }
        }

        private void CopyLog_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem item)
            {
                if (item.CommandParameter is ContextMenu menu)
                {
                    var target = menu.PlacementTarget as FlowDocumentScrollViewer;
                    if (target != null)
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            try
                            {
                                // With nothing selected, the user is asked to confirm before the
                                // whole log is copied. Cancelling copies nothing.
                                if (target.Selection.Text.Length == 0)
                                {
                                    if (ViewModelLocator.Main.ShowOkCancelDialog("Copy All", "Nothing is selected to copy so the entire log will be copied.", nVe.ViewModel.Dialogs.DIALOG_ICON.Info))
                                    {
                                        DataObject dataObject = new DataObject();
                                        TextRange range = new TextRange(target.Document.ContentStart, target.Document.ContentEnd);
                                        range.Save(ms, DataFormats.Rtf, true);
                                        if (ms.Length > 0)
                                        {
                                            // The RTF bytes are decoded as UTF-8 and stored as the
                                            // Rtf format. Plain text is added alongside it so
                                            // targets without RTF support can still paste.
                                            dataObject.SetData(DataFormats.Rtf, Encoding.UTF8.GetString(ms.ToArray()));
                                            dataObject.SetData(DataFormats.Text, range.Text);
                                        }
                                        Clipboard.SetDataObject(dataObject);
                                    }
                                }
                                else
                                {
                                    target.Selection.Save(ms, DataFormats.Rtf, true);
                                    if (ms.Length > 0)
                                    {
                                        DataObject dataObject = new DataObject();
                                        dataObject.SetData(DataFormats.Rtf, Encoding.UTF8.GetString(ms.ToArray()));
                                        dataObject.SetData(DataFormats.Text, target.Selection.Text);
                                        Clipboard.SetDataObject(dataObject);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show("Copy to clipboard failed: " + ex.Message);
                            }
                        }
                    }
                }
            }
        }

        private void SelectFont_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem item)
            {
                if (item.CommandParameter is ContextMenu menu)
                {
                    var target = menu.PlacementTarget as FlowDocumentScrollViewer;
                    if (target != null)
                    {
                        var fd = new System.Windows.Forms.FontDialog();
                        // The dialog opens on the viewer's current family and size.
                        fd.Font = new System.Drawing.Font(target.Document.FontFamily.Source, (float)target.Document.FontSize);
                        if(fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            var config = VWF.AT.Config.Config.Instance;
                            target.Document.FontSize = (double)fd.Font.Size;
                            target.Document.FontFamily = new System.Windows.Media.FontFamily(fd.Font.Name);
                            // The choice is applied to this viewer only. It is also saved to the
                            // shared LogFontSettings, which the constructor reads on the next
                            // construction.
                            config.LogFontSettings.FontFamily = fd.Font.Name;
                            config.LogFontSettings.FontSize = fd.Font.Size;
                            config.SaveConfigData();
                        }
                    }
                }
            }
        }

        private void LogScrollerViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (sender is ScrollViewer scrollViewer)
            {
                bool doneScrolling;
                // The viewer named LogScrollerViewer uses AutoScroll, and any other viewer uses
                // AutoScrollSummary.
                if(string.Equals(scrollViewer.Name, "LogScrollerViewer"))
                {
                    doneScrolling = this.AutoScroll;
                }
                else
                {
                    doneScrolling = this.AutoScrollSummary;
                }
                // An unchanged extent means the user moved the scrollbar. Ending at the bottom
                // turns auto-scroll on for that viewer, and anywhere else turns it off.
                if (e.ExtentHeightChange == 0)
                {   // Content unchanged : user scroll event
                    if (scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight)
                    {   // Scroll bar is in bottom
                        // Set autoscroll mode
                        doneScrolling = true;
                    }
                    else
                    {   // Scroll bar isn't in bottom
                        // Unset autoscroll mode
                        doneScrolling = false;
                    }
                }
                // When content grows while auto-scroll is on, the view jumps to the new end.
                if (doneScrolling && e.ExtentHeightChange != 0)
                {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.ExtentHeight);
                }
                if (string.Equals(scrollViewer.Name, "LogScrollerViewer"))
                {
                    this.AutoScroll = doneScrolling;
                }
                else this.AutoScrollSummary = doneScrolling;
            }
        }

        private void GoToGapClick(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem item)
            {
                if (item.CommandParameter is ContextMenu menu)
                {
                    var target = menu.PlacementTarget as FlowDocumentScrollViewer;
                    if (target != null)
                    {
                        var selectedText = target.Selection.Text;
                        if (string.IsNullOrEmpty(selectedText))
                        {
                            return;
                        }
                        // The selected log text is passed unchanged to GoToGAPCommand.
                        this.ViewModel.GoToGAPCommand.Execute(selectedText);
                    }
                }
            }
        }

        private void rtbLog_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if(sender is FlowDocumentScrollViewer flowDocument)
            {
                var selectedText = flowDocument.Selection.Text;
                foreach(var item in flowDocument.ContextMenu.Items)
                {
                    if(item is MenuItem menu && string.Equals(menu.Name, "RtbLogGoToGapButton"))
                    {
                        // The GAP entry is enabled only when the selection contains a period.
                        // "a.b" enables it and "abc" does not.
                        menu.IsEnabled = !string.IsNullOrEmpty(selectedText) && selectedText.Contains(".");
                        break;
                    }
                }
            }
        }
        #endregion

        private void LogSummaryScrollerViewer_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if(sender is ScrollViewer scroller)
            {
                // Scrolls by a tenth of the wheel delta, using integer division. A standard notch
                // of 120 moves 12 units, upward when the delta is positive. Marking the event
                // handled stops the default, larger scroll step.
                scroller.ScrollToVerticalOffset(scroller.VerticalOffset - e.Delta / 10);
                e.Handled = true;
            }
        }

    }
}
