/*
 * Sets up the script-end options dialog: maximize, restore and minimize are collapsed so only
 * close remains, and the XAML-set size is multiplied by TransformScale, so a window 350 wide
 * becomes 525 at scale 1.5.
 */
using nVe.Utils;
using nVe.ViewModel;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgScriptEndOptionsView.xaml
    /// </summary>
    public partial class DlgScriptEndOptionsView
    {
        public DlgScriptEndOptionsView()
        {
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;

            MainViewModel mainViewModel = ViewModelLocator.Main;
            Width *= mainViewModel.TransformScale;
            Height *= mainViewModel.TransformScale;
        }
    }
}
