/*
 * Sets up a fixed-size dialog whose chrome shows no maximize, restore or minimize button. Its
 * design width and height are multiplied by the main view model's TransformScale, so a scale of
 * 0.8 turns 500 wide into 400.
 */
using System.Runtime.Remoting.Contexts;
using nVe.Utils;
using nVe.ViewModel;
using nVe.ViewModel.Dialogs;
using System.Windows;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgEgdControlNodePropertiesView.xaml
    /// </summary>
    public partial class DlgEgdControlNodePropertiesView : CommandWindow
    {
        public DlgEgdControlNodePropertiesView()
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
