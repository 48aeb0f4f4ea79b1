/*
 * After loading its XAML, the dialog hides the chrome's maximize, restore and minimize buttons and
 * scales its design size by the main view model's TransformScale.
 */
using System.Runtime.Remoting.Contexts;
using nVe.Utils;
using nVe.ViewModel;
using nVe.ViewModel.Dialogs;
using System.Windows;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgCreateRTArchiveView.xaml
    /// </summary>
    public partial class DlgCreateRTArchiveView : CommandWindow
    {
        public DlgCreateRTArchiveView()
        {
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;
            MainViewModel vm = ViewModelLocator.Main;

            // Both dimensions use the same factor, so the design aspect ratio is kept; a scale of
            // 2 turns 300 by 200 into 600 by 400.
            Width *= vm.TransformScale;
            Height *= vm.TransformScale;
        }
    }
}
