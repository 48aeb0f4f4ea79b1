/*
 * Code-behind for the Yes/No/Cancel dialog: it hides the maximize, restore and minimize title-bar
 * buttons and multiplies its XAML size by the main view model's TransformScale.
 */
using zenvoLin.Utils;
using zenvoLin.ViewModel;
using System.Windows;

namespace zenvoLin.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgYesNoCancelView.xaml
    /// </summary>
    public partial class DlgYesNoCancelView : CommandWindow
    {
        public DlgYesNoCancelView()
        {
            InitializeComponent();

            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

            MainViewModel mvm = ViewModelLocator.Main;
            // At scale 1.33, a 300 by 150 dialog opens as 399 by 199.5.
            Width *= mvm.TransformScale;
            Height *= mvm.TransformScale;
        }
    }
}
