/*
 * Add-IP dialog: a fixed-size window with no maximize, restore or minimize buttons whose XAML
 * width and height are multiplied by the main view model's TransformScale.
 */
using nVe.Utils;
using nVe.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace nVe.Views.Dialogs;

/// <summary>
/// Interaction logic for DlgAddIPView.xaml
/// </summary>
public partial class DlgAddIpView : CommandWindow {
    public DlgAddIpView() {
        InitializeComponent();
        windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
        windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
        windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;
        var vm = ViewModelLocator.Main;
        // With a TransformScale of 1.33, a 300-wide window opens about 399 wide.
        Width *= vm.TransformScale;
        Height *= vm.TransformScale;
    }

    #region Main Command Button Stuff

    /// <summary>
    /// Any button wired here closes the window and sets no DialogResult.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e) {
        Close();
    }
    #endregion
}
