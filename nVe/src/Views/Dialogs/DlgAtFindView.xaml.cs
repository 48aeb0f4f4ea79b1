/*
 * Sets up the find dialog as a scaled window whose chrome keeps only its close button. The close
 * command and the Closing event both hide it rather than close it, so the same instance can be
 * reopened. Whenever the find-string box becomes visible again, keyboard focus moves into it so
 * typing can start at once.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using nVe.Utils;
using nVe.ViewModel;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgAtFindView.xaml
    /// </summary>
    public partial class DlgAtFindView
    {
        public DlgAtFindView()
        {
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

            MainViewModel mainViewModel = ViewModelLocator.Main;
            // This runs after InitializeComponent, so it scales the size the XAML set: a window
            // 400 wide at scale 1.5 becomes 600.
            Width *= mainViewModel.TransformScale;
            Height *= mainViewModel.TransformScale;
        }


        void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
            => Visibility = Visibility.Hidden;


        private void CommandWindow_Closing(object sender, CancelEventArgs e)
        {
            Visibility = Visibility.Hidden;
            e.Cancel = true;
        }

        private void FindString_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //When visiblity set to visible, give focus to the find string box.
            if (FindString.Visibility == Visibility.Visible)
            {
                Keyboard.Focus(FindString);
            }
        }
    }
}
