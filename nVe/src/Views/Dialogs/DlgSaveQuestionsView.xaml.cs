/*
 * Sets up the save-questions dialog: the chrome keeps only its close button, and the XAML width
 * and height are each multiplied by TransformScale, so at scale 2 a 300 by 150 window opens at 600
 * by 300.
 */
using nVe.Utils;
using nVe.ViewModel;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgSaveQuestionsView.xaml
    /// </summary>
    public partial class DlgSaveQuestionsView
    {
        public DlgSaveQuestionsView()
        {
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;

            MainViewModel mainViewModel = ViewModelLocator.Main;
            Width *= mainViewModel.TransformScale;
            Height *= mainViewModel.TransformScale;
        }
    }
}
