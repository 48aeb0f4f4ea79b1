using nVe.UserControls;
using nVe.Utils;
using nVe.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace nVe.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgLicenseView.xaml
    /// </summary>
    public partial class DlgLicenseView : CommandWindow
    {
        public DlgLicenseView()
        {
            InitializeComponent();

            // adjust the window chrome
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
            windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

            var model = ViewModelLocator.Main;

            Width *= model.TransformScale;
            Height *= model.TransformScale;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Handlers are attached to this window only, so they apply to the TextBoxes it contains,
            // and a repeated load does not register them twice.
            RemoveHandler(TextBox.GotFocusEvent, new RoutedEventHandler(TextBox_GotFocus));
            AddHandler(TextBox.GotFocusEvent, new RoutedEventHandler(TextBox_GotFocus));

            RemoveHandler(TextBox.PreviewMouseDownEvent, new MouseButtonEventHandler(TextBox_PreviewMouseDown));
            AddHandler(TextBox.PreviewMouseDownEvent, new MouseButtonEventHandler(TextBox_PreviewMouseDown));
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // select the whole text so the value can be copied easily
            (e.OriginalSource as TextBox)?.SelectAll();
        }

        private void TextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var textBox = FindTextBox(e.OriginalSource as DependencyObject);
            if (textBox == null)
                return;
            // A click on an unfocused box only focuses it. Marking the event handled stops the
            // click from placing the caret and undoing the select-all.
            if (!textBox.IsKeyboardFocusWithin)
            {
                textBox.Focus();
                e.Handled = true;
            }
        }
    }
}
