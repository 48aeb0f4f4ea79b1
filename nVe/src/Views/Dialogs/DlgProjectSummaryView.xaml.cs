/*
 * Builds a dialog window that attaches a context menu to its log list, hides the maximize, restore
 * and minimize buttons, scales its size by TransformScale and closes when a button is clicked.
 */
using System.Windows.Controls;
using nVe.Utils;
using nVe.ViewModel;

namespace nVe.Views.Dialogs
{
	/// <summary>
	/// Interaction logic for DlgProjectSummaryView.xaml
	/// </summary>
	public partial class DlgProjectSummaryView : CommandWindow
	{
        public DlgProjectSummaryView()
        {
            this.InitializeComponent();

            // The menu comes from the list view's own resources under "SummaryContext"; if that
            // entry is not a ContextMenu, the as cast leaves the list without one.
            this.logListView.ContextMenu = this.logListView.Resources["SummaryContext"] as ContextMenu;

            // Set control box
            this.windowsChrome.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;

            MainViewModel vm = ViewModelLocator.Main;
            this.Width *= vm.TransformScale;
            this.Height *= vm.TransformScale;
        }


        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The window is only closed here and no dialog result is set.
            this.Close();
        }

       
	}
}
