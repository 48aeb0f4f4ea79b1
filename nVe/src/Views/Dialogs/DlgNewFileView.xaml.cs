using System.Windows;
using System.Windows.Controls;
using nVe.Utils;
using nVe.ViewModel;

namespace nVe.Views.Dialogs
{
	/// <summary>
	/// Interaction logic for DlgNewFileView.xaml
	/// </summary>
    public partial class DlgNewFileView : CommandWindow
    {
        /// <summary>
        /// Opens with the name box focused so a name can be typed at once.
        /// </summary>
        public DlgNewFileView()
        {
            this.InitializeComponent();

            //Set Focus to the text box 
            this.newViewName.Focus();

            // With these hidden, the dialog can only be closed, not resized or minimized.
            this.windowsChrome.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;
            // Modify the window scale due to system settings
            MainViewModel vm = ViewModelLocator.Main;
            // A 300 by 150 window at scale 2 opens as 600 by 300.
            this.Width *= vm.TransformScale;
            this.Height *= vm.TransformScale;
        }
    }
}
