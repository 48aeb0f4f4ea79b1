/*
 * Code-behind for the recent projects list: releasing the mouse on a RecentProject entry runs the
 * LoadRecentCommand of the RecentFiles view model, at most once per second.
 */
using nVe.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for RecentPrjUserControl.xaml
    /// </summary>
    public partial class RecentPrjUserControl : UserControl
    {
        /// <summary>
        /// Time of the last accepted click; it starts at construction time, so clicks in the first
        /// second are ignored.
        /// </summary>
        private DateTime lastDateTime = DateTime.Now;

        public RecentPrjUserControl()
        {
            InitializeComponent();
        }

        private void ListRecentPrj_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Maps the clicked element to its ListBoxItem; clicks outside any item give null and
            // are ignored.
            var container = ItemsControl.ContainerFromElement(sender as ListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (container != null)
            {
                if (container.Content is RecentProject item)
                {
                    var newTime = new TimeSpan(DateTime.Now.Ticks - lastDateTime.Ticks);

                    // Example: a second click 0.4 seconds after an accepted one is ignored, so a
                    // double-click loads only once; the time is updated only for accepted clicks.
                    if (newTime.TotalSeconds > 1)
                    {
                        lastDateTime = DateTime.Now;
                        RecentFilesViewModel recentFilesVM = ViewModelLocator.RecentFiles;
                        if (recentFilesVM.LoadRecentCommand.CanExecute(item))
                        {
                            recentFilesVM.LoadRecentCommand.Execute(item);
                        }
                    }
                }
            }
        }
    }
}
