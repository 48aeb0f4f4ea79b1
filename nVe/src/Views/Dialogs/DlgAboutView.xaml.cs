/*
 * Builds a dialog window that is sized once by the main view model's TransformScale, with
 * maximize, restore and minimize hidden, and closes it from a button click.
 */
using System.Windows;
using System.Windows.Controls;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgAboutView.xaml
    /// </summary>
    public partial class DlgAboutView : Utils.CommandWindow
    {
        public DlgAboutView()
        {
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;
            var MainViewModel = nVe.ViewModel.ViewModelLocator.Main;
            this.Width = this.Width * MainViewModel.TransformScale;
            this.Height = this.Height * MainViewModel.TransformScale;
        }

        /// <summary>
        /// A closed WPF Window cannot be shown again, so each later showing of this dialog needs a
        /// new instance.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
