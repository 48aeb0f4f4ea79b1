/*
 * New-file dialog that focuses the name box, hides the maximize, restore and minimize buttons, and
 * multiplies its XAML size by the main view model's TransformScale.
 */
using nVe.Utils;
using nVe.ViewModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace nVe.Views.Dialogs;

/// <summary>
/// Interaction logic for DlgNewFileView.xaml
/// </summary>
public partial class DlgNewFileView :CommandWindow {
    public DlgNewFileView() {
        InitializeComponent();
        // Asks for keyboard focus on the name field as soon as the controls exist, before the
        // chrome is adjusted.
        newViewName.Focus();
        windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
        windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
        windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;
        var vm = ViewModelLocator.Main;
        Width *= vm.TransformScale;
        Height *= vm.TransformScale;
    }
}
