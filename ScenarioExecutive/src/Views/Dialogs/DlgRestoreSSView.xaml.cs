/*
 * Hides the window's maximize, restore and minimize chrome buttons and scales its width and height
 * by the main view model's TransformScale.
 */
using zenvoLin.ViewModel;
using System.Windows;

namespace zenvoLin.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgRestoreSSView.xaml
    /// </summary>
    public partial class DlgRestoreSSView
    {
        public DlgRestoreSSView()
        {
            InitializeComponent();

            // Disable Buttons
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

            // Scale Window
            var MVL = ViewModelLocator.Main;
            // Runs after InitializeComponent so the sizes set in XAML are the ones that get
            // scaled.
            Width *= MVL.TransformScale;
            Height *= MVL.TransformScale;
        }


    }
}
