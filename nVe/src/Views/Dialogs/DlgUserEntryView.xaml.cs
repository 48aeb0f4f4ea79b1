/*
 * Sets up the dialog after its XAML loads by hiding the chrome's maximize, restore and minimize
 * buttons. It then multiplies the design width and height by the main view model's TransformScale,
 * so 1.5 turns 200 high into 300.
 */
using nVe.Utils;
using nVe.ViewModel;
using nVe.ViewModel.Dialogs;
using System.Windows.Controls;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgUserEntryView.xaml
    /// </summary>
    public partial class DlgUserEntryView : CommandWindow
    {
        public DlgUserEntryView()
        {
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;
            MainViewModel vm = ViewModelLocator.Main;

            Width *= vm.TransformScale;
            Height *= vm.TransformScale;
        }
    }
}
