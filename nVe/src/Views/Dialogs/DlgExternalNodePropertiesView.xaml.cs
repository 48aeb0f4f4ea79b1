/*
 * Sets up a dialog window with only its close chrome left visible. Its size is multiplied by the
 * shared TransformScale from ViewModelLocator.Main.
 */
using nVe.UserControls;
using nVe.Utils;
using nVe.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgExternalNodeProperties.xaml
    /// </summary>
    public partial class DlgExternalNodePropertiesView : CommandWindow
    {
        public DlgExternalNodePropertiesView()
        {
            InitializeComponent();

            // adjust the window chrome
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

            var model = ViewModelLocator.Main;

            // Both dimensions use the same factor, so the aspect ratio is kept: 300 by 200 at
            // scale 2 becomes 600 by 400.
            Width *= model.TransformScale;
            Height *= model.TransformScale;
        }
    }
}
