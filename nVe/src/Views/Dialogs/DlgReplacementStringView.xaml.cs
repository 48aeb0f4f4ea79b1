/*
 * Sets up the replacement-string dialog with close-only chrome and a size scaled by
 * TransformScale. Unlike the find dialogs, its close command really closes the window through
 * SystemCommands.CloseWindow, so this instance can't be shown again afterwards.
 */
using nVe.Utils;
using nVe.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgReplacementStringView.xaml
    /// </summary>
    public partial class DlgReplacementStringView
    {
        void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e) => SystemCommands.CloseWindow(this);

        public DlgReplacementStringView()
        {
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

            MainViewModel mainViewModel = ViewModelLocator.Main;
            Width *= mainViewModel.TransformScale;
            Height *= mainViewModel.TransformScale;
        }
    }
}
