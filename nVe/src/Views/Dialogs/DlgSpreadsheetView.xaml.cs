/*
 * Code-behind for the spreadsheet dialog. It hides the maximize, restore and minimize buttons,
 * scales its XAML size by the main TransformScale, and asks for confirmation before closing while
 * a newly selected spreadsheet is still unsaved.
 */
using System.Windows;
using nVe.ViewModel;
using nVe.ViewModel.Dialogs;

namespace nVe.Views.Dialogs;

public partial class DlgSpreadsheetView : Utils.CommandWindow
{
    public DlgSpreadsheetView()
    {
        InitializeComponent();
        windowsChrome.MaximizeButton.Visibility = Visibility.Hidden;
        windowsChrome.RestoreButton.Visibility = Visibility.Hidden;
        windowsChrome.MinimizeButton.Visibility = Visibility.Hidden;
        
        var vm = ViewModelLocator.Main;
        Width *=  vm.TransformScale;
        Height *=  vm.TransformScale;
    }

    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        var vm = ViewModelLocator.DlgSpreadsheet;
        // With no spreadsheet view model, or when NewSpreadsheet is false, closing goes ahead
        // unasked; otherwise answering no sets Cancel and the window stays open.
        if (vm != null &&vm.NewSpreadsheet)
        {
            if (!ViewModelLocator.Main.ShowYesNoDialog("IO Spreadsheet", 
                    "A new spreadsheet file has been selected but has not been saved in the node's configuration. Continue without saving?", 
                    DIALOG_ICON.Warn))
            {
                e.Cancel = true;
            }
        }
    }
}
