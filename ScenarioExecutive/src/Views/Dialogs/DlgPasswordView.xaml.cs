/*
 * Hides the window's maximize, restore and minimize chrome buttons, scales its size by the main
 * view model's TransformScale, focuses Box once loaded and closes from a button handler.
 */
using zenvoLin.ViewModel;
using System.Windows;

namespace zenvoLin.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgPasswordView.xaml
    /// </summary>
    public partial class DlgPasswordView
    {
        public DlgPasswordView()
        {
            InitializeComponent();

            // Disable Buttons
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

            // Scale Window
            var MVL = ViewModelLocator.Main;
            // Multiplies the sizes set by InitializeComponent: a scale of 1.5 turns a width of 400
            // into 600.
            Width *= MVL.TransformScale;
            Height *= MVL.TransformScale;

            Loaded += TestWindow_Loaded;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void TestWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus only succeeds on a focusable element, so that is set first.
            Box.Focusable = true;
            Box.Focus();
        }
    }
}
