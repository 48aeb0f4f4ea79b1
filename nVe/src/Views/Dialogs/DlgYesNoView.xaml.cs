/*
 * Code-behind for the yes/no prompt, which hides the maximize, restore and minimize buttons,
 * scales its XAML size by the main TransformScale and keeps itself above other windows.
 */
using System.Windows;
using nVe.ViewModel;

namespace nVe.Views.Dialogs;

public partial class DlgYesNoView : Utils.CommandWindow
{
    public DlgYesNoView()
    {
        InitializeComponent();
        windowsChrome.MaximizeButton.Visibility = Visibility.Hidden;
        windowsChrome.RestoreButton.Visibility = Visibility.Hidden;
        windowsChrome.MinimizeButton.Visibility = Visibility.Hidden;

        var vm = ViewModelLocator.Main;
        Width *= vm.TransformScale;
        Height *= vm.TransformScale;
        Topmost = true;
    }
}
