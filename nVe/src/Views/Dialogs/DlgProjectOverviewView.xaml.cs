/*
 * Code-behind for the project overview dialog, which hides the maximize, restore and minimize
 * buttons and scales its XAML width and height by the main TransformScale.
 */
using System.Windows;
using nVe.ViewModel;

namespace nVe.Views.Dialogs;

public partial class DlgProjectOverviewView : Utils.CommandWindow
{ 
    public DlgProjectOverviewView()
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
