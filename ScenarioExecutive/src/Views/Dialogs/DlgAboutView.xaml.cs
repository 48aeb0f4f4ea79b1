/*
 * Code-behind for the About dialog: after loading its XAML it hides the maximize, restore and
 * minimize title-bar buttons and scales its size to the main view model's TransformScale.
 */
using zenvoLin.Utils;
using zenvoLin.ViewModel;
using System.Windows;

namespace zenvoLin.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgAboutView.xaml
    /// </summary>
    public partial class DlgAboutView : CommandWindow
    {
        public DlgAboutView()
        {
            InitializeComponent();

            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

            MainViewModel mvm = ViewModelLocator.Main;
            // The size set in XAML is multiplied once at construction, so a 400 by 200 dialog at
            // scale 0.75 opens as 300 by 150.
            Width *= mvm.TransformScale;
            Height *= mvm.TransformScale;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
