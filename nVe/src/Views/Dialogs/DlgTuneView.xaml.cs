/*
 * Keeps one tuning dialog instance for reuse: closing, OK, Escape, Return and the close command
 * only hide it. Each time it becomes visible, Init rescales it from its designed size to the
 * current TransformScale. Init also retitles it from the view model's IsTypeBool, and the setting
 * box gets focus with its text selected. Loading registers class handlers so that TextBoxes select
 * all their text on focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;


namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgTuneView.xaml
    /// </summary>
    public partial class DlgTuneView : Utils.CommandWindow
    {
        public DlgTuneView()
        {
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;
            Init();
        }

        /// <summary>
        /// NaN marks the designed size as not yet captured, so that only the first Init records it.
        /// </summary>
        private double baseWidth = double.NaN;
        private double baseHeight = double.NaN;

        /// <summary>
        /// Multiplies the original size by the main view's zoom. For example, 200 high at 1.25
        /// becomes 250.
        /// </summary>
        private void Init()
        {
            var MainViewModel = nVe.ViewModel.ViewModelLocator.Main;
            // After the first capture, every rescale starts from the stored size; for example, 200
            // high at 1.25 gives 250 each time, not 312.5 on the next show.
            if (double.IsNaN(baseWidth) && double.IsNaN(baseHeight)) {
                baseWidth = this.Width;
                baseHeight = this.Height;
            }
            this.Width= baseWidth * MainViewModel.TransformScale;
            this.Height = baseHeight * MainViewModel.TransformScale;

            // The DataContext must already be a DlgTuneViewModel whenever Init runs, including
            // from the constructor, or this cast throws. The title is chosen on every show because
            // the same window is reused for Boolean and other variables.
            if ( ((nVe.ViewModel.Dialogs.DlgTuneViewModel)this.DataContext).IsTypeBool == true) {
                this.Title = "Tune Boolean";
            } else {
                this.Title = "Tune Variable";
            }
        }

        void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        void TextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            if (!tb.IsKeyboardFocusWithin) {
                tb.Focus();
                e.Handled = true;
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape || e.Key == Key.Return) {
                this.Visibility = Visibility.Hidden;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Class handlers apply to every TextBox in the application, not just the ones in this
            // window.
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotFocusEvent, new RoutedEventHandler(TextBox_GotFocus));
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(TextBox_PreviewMouseDown));
            // The call is queued at Render priority so focus and selection land after layout.
            Application.Current.Dispatcher.BeginInvoke((Action)(() => {
                setting.Focus(); setting.SelectAll();
            }), DispatcherPriority.Render);
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This also fires when the window is hidden; only becoming visible recomputes size and
            // title and refocuses the setting box.
            if (this.IsVisible == true) {
                Init();
                Application.Current.Dispatcher.BeginInvoke((Action)(() => {
                    setting.Focus(); setting.SelectAll();
                }), DispatcherPriority.Render);
            }
        }

        private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Cancelling the close keeps the instance reusable; it is only hidden.
        /// </summary>
        private void CommandWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
            e.Cancel = true;
        }

    }
}
