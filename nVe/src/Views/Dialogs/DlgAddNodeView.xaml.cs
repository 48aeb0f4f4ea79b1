using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgAddNodeView.xaml
    /// </summary>
    public partial class DlgAddNodeView : Utils.CommandWindow
    {
        public DlgAddNodeView()
        {
            InitializeComponent();
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;
            // The shared view model builds its input panel (ControlView) anew on each Init. Dropping
            // the DataContext on close keeps this closed window from taking the next panel, so the
            // next dialog can host it.
            Closed += (s, e) => DataContext = null;
            // The size follows the main view's zoom. For example, 400 wide at a scale of 1.25
            // becomes 500.
            var MainViewModel = nVe.ViewModel.ViewModelLocator.Main;
            this.Width = this.Width * MainViewModel.TransformScale;
            this.Height = this.Height * MainViewModel.TransformScale;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The handlers are attached to this window, so they apply only to its own text boxes.
            this.AddHandler(UIElement.GotFocusEvent, new RoutedEventHandler(TextBox_GotFocus));
            this.AddHandler(UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(TextBox_PreviewMouseDown));
        }

        /// <summary>
        /// Select the whole content so that typing replaces the old value.
        /// </summary>
        void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = e.OriginalSource as TextBox;
            if (tb == null) return;
            tb.SelectAll();
        }

        /// <summary>
        /// A click on an unfocused box only focuses it. Marking the click handled stops it from
        /// placing the caret and clearing the selection made on focus. Clicks inside a box that
        /// already has focus pass through.
        /// </summary>
        void TextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBox tb = FindTextBox(e.OriginalSource as DependencyObject);
            if (tb != null && !tb.IsKeyboardFocusWithin) {
                tb.Focus();
                e.Handled = true;
            }
        }
    }
}
