using nVe.Utils;
using nVe.ViewModel;
using System.Linq;
using System.Windows;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgATEditStepView.xaml
    /// </summary>
    public partial class DlgATEditStepView : CommandWindow
    {
        public DlgATEditStepView()
        {
            InitializeComponent();

            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;
            // The view model keeps the step panel it built (EditView). Dropping the DataContext on
            // close frees that panel from this window, so the next dialog can host the next one.
            Closed += (s, e) => DataContext = null;

            MainViewModel mainViewModel = ViewModelLocator.Main;
            // Scale before centring, because the centring below uses the scaled Width and Height.
            Width *= mainViewModel.TransformScale;
            Height *= mainViewModel.TransformScale;

            //Find the floating AT window and position this popup in the middle of it.
            var allWindows = Application.Current.Windows.OfType<AvalonDock.Controls.LayoutDocumentFloatingWindowControl>();
            if (allWindows.Any())
            {
                foreach (var w in allWindows)
                {
                    if (w.Title.Trim() == "AT")
                    {
                        // Without Manual, WPF ignores the Top and Left set below.
                        WindowStartupLocation = WindowStartupLocation.Manual;

                        double TargetCenterX = w.Left + w.Width / 2;
                        double TargetCenterY = w.Top + w.Height / 2;

                        // Example: an AT window at Left 100, Width 800 has centre X 500, so a
                        // 400-wide dialog gets Left 300. If several windows match, the last one
                        // wins. With no match, the startup location is unchanged.
                        Top = TargetCenterY - Height / 2;
                        Left = TargetCenterX - Width / 2;
                    }
                }
            }
        }
    }
}
