using System.Windows;
using System.Windows.Input;
using nVe.Utils;
using nVe.ViewModel;
using System.Windows.Controls;

namespace nVe.Views.Dialogs
{
	/// <summary>
	/// Interaction logic for DlgSetUpdateRateView.xaml
	/// </summary>
	public partial class DlgSetUpdateRateView : CommandWindow
	{
        public DlgSetUpdateRateView()
        {
            this.InitializeComponent();

            // Set focus to input box and select all content.
            this.updateRateInput.Focus();
            // Selecting everything lets the first keystroke replace the current rate.
            this.updateRateInput.SelectAll();

            // Set control box
            this.windowsChrome.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;

            MainViewModel vm = ViewModelLocator.Main;
            this.Width *= vm.TransformScale;
            this.Height *= vm.TransformScale;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Registered on the input box, after the constructor has already focused and
            // selected the input.
            this.updateRateInput.AddHandler(UIElement.GotFocusEvent, new RoutedEventHandler(TextBox_GotFocus));
            this.updateRateInput.AddHandler(UIElement.PreviewMouseDownEvent,
                    new MouseButtonEventHandler(TextBox_PreviewMouseDown));
        }

        // Select all text in text box when focus
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        // Focus on the text box when mouse down. 
        // Prevents text being selected and immediately unselected
        private void TextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The handler is registered only for TextBox, so this cast holds.
            TextBox tb = (TextBox)sender;
            // Only the click that brings focus is taken over; later clicks place the caret
            // normally.
            if (!tb.IsKeyboardFocusWithin)
            {
                tb.Focus();
                // Handling the press keeps the click from clearing the selection that GotFocus
                // just made.
                e.Handled = true;
            }
        }
    }
}
