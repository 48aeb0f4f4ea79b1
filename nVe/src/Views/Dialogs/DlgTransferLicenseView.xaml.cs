/*
 * Code-behind for the license transfer dialog: it hides the maximize, restore and minimize
 * buttons, scales its XAML size by the main TransformScale, and closes itself on Ctrl+C.
 */
using System.Windows;
using System.Windows.Input;
using nVe.ViewModel;

namespace nVe.Views.Dialogs;

public partial class DlgTransferLicenseView : Utils.CommandWindow
{
        
    public DlgTransferLicenseView()
    {
        InitializeComponent();
        windowsChrome.MaximizeButton.Visibility = Visibility.Hidden;
        windowsChrome.RestoreButton.Visibility = Visibility.Hidden;
        windowsChrome.MinimizeButton.Visibility = Visibility.Hidden;

        var vm = ViewModelLocator.Main;
        Width *= vm.TransformScale;
        Height *= vm.TransformScale;
    }

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
        // Either Ctrl key is read from the live keyboard state rather than the event, so C pressed
        // alone does nothing and Ctrl+C closes the window.
        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        {
            if (e.Key == Key.C)  //Cancel
                Close();
        }
    }
}
