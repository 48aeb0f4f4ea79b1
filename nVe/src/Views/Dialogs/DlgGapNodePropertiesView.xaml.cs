/*
 * Code-behind for the gap node properties dialog: after loading its XAML it hides the maximize,
 * restore and minimize buttons and multiplies its width and height by the main view model's
 * TransformScale.
 */
using System.Windows;
using nVe.ViewModel;

namespace nVe.Views.Dialogs;

public partial class DlgGapNodePropertiesView : Utils.CommandWindow
{
    public DlgGapNodePropertiesView()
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
