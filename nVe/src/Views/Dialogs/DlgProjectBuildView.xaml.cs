/*
 * Code-behind for the project build dialog: it hides the maximize, restore and minimize buttons
 * and scales its XAML size by the main TransformScale.
 */
using System.Windows;
using nVe.ViewModel;

namespace nVe.Views.Dialogs;

public partial class DlgProjectBuildView : Utils.CommandWindow
{
    public DlgProjectBuildView()
    {
        InitializeComponent();
        windowsChrome.MaximizeButton.Visibility = Visibility.Hidden;
        windowsChrome.RestoreButton.Visibility = Visibility.Hidden;
        windowsChrome.MinimizeButton.Visibility = Visibility.Hidden;

        var vm = ViewModelLocator.Main;
        Width *= vm.TransformScale;
        Height *= vm.TransformScale;
    }
}
