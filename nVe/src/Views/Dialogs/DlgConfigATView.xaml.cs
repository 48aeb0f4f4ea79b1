/*
 * Prepares the window once its XAML is loaded: it hides the chrome's maximize, restore and
 * minimize buttons, then multiplies the design width and height by the main view model's
 * TransformScale, so 1.25 turns 400 wide into 500.
 */
using System.Runtime.Remoting.Contexts;
using nVe.Utils;
using nVe.ViewModel;
using nVe.ViewModel.Dialogs;
using System.Windows;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgConfigATView.xaml
    /// </summary>
    public partial class DlgConfigATView : CommandWindow
    {
        public DlgConfigATView()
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
