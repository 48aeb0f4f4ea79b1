/*
 * Keeps one dialog instance alive for reuse: closing, OK, Escape, Return and the close command
 * only hide it. Each time it becomes visible it is rescaled from its designed size to the current
 * TransformScale, and tbOverrideVal gets focus with its text selected. Loading registers class
 * handlers so that TextBoxes select all their text on focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;


namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgIOVarOvrdView.xaml
    /// </summary>
    public partial class DlgIOVarOvrdView : Utils.CommandWindow
    {
        public DlgIOVarOvrdView()
        {
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;
            Init();
        }

        /// <summary>
        /// Set by the first Init. Later calls then scale from the stored designed size instead of
        /// the current, already scaled one, which would compound: 200 would become 250, then 312.5,
        /// at a scale of 1.25.
        /// </summary>
        private bool baseSizeSet = false;
        private double baseWidth;
        private double baseHeight;

        /// <summary>
        /// Multiplies the original size by the main view's zoom. For example, 200 high at 1.25
        /// becomes 250.
        /// </summary>
        private void Init()
        {
            var MainViewModel = nVe.ViewModel.ViewModelLocator.Main;
            if (!baseSizeSet) {
                baseWidth = this.Width;
                baseHeight = this.Height;
                baseSizeSet = true;
            }
            this.Width = baseWidth * MainViewModel.TransformScale;
            this.Height = baseHeight * MainViewModel.TransformScale;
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
            // The call is queued at Render priority so focus and selection run after layout, once
            // the box is ready to take focus.
            Application.Current.Dispatcher.BeginInvoke((Action)(() => {
                tbOverrideVal.Focus(); tbOverrideVal.SelectAll();
            }), DispatcherPriority.Render);
        }

        void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        /// <summary>
        /// Focuses a text box on its first click and marks the event handled, so the click cannot
        /// place the caret and undo the SelectAll from GotFocus.
        /// </summary>
        void TextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            if (!tb.IsKeyboardFocusWithin) {
                tb.Focus();
                e.Handled = true;
            }
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This also fires when the window is hidden; only becoming visible rescales it and
            // refocuses the box.
            if (this.IsVisible == true) {
                Init();
                Application.Current.Dispatcher.BeginInvoke((Action)(() => {
                    tbOverrideVal.Focus(); tbOverrideVal.SelectAll();
                }), DispatcherPriority.Render);
            }
        }

        private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Cancelling keeps the instance reusable; the window is hidden instead, and it is set up
        /// again when it next becomes visible.
        /// </summary>
        private void CommandWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
            e.Cancel = true;
        }

    }
}
