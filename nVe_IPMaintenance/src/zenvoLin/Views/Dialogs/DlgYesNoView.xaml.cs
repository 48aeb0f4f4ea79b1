/*
 * Yes/No prompt that hides the maximize, restore and minimize chrome buttons, multiplies its size
 * by the main view model's TransformScale and stays topmost.
 */
using nVe.Utils;
using nVe.ViewModel;
using System.Windows;

namespace nVe.Views.Dialogs;

/// <summary>
/// Interaction logic for DlgYesNoView.xaml
/// </summary>
public partial class DlgYesNoView : CommandWindow {
    public DlgYesNoView() {
        InitializeComponent();
        windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
        windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
        windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;
        var vm = ViewModelLocator.Main;
        Width *= vm.TransformScale;
        Height *= vm.TransformScale;
        // Topmost stops the question from being hidden behind the main window.
        Topmost = true;
    }
}
