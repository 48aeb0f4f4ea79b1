/*
 * Lets the Space key fire the Apply button's command in this dialog, but only while the selected
 * type does not start with "A" and no repeat-count box, comment box or enabled check box has
 * focus. The selection and focus handlers keep SpaceEnabled in step with IsAnalog and with focus.
 * Key-down shows Apply as pressed and runs its command once, and IsSpaceActive holds off more runs
 * until key-up releases the button. The window's size is scaled by the main view model's
 * TransformScale.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using nVe.Utils;
using nVe.ViewModel;
using System.Reflection;

namespace nVe.Views.Dialogs
{
	/// <summary>
	/// Interaction logic for DlgModbusForceView.xaml
	/// </summary>
	public partial class DlgModbusForceView : CommandWindow
	{
        /// <summary>
        /// Set by the type selection: true when the selected item's text starts with "A" in any
        /// case, such as "analog" or "A1".
        /// </summary>
        public bool IsAnalog { get; set; }
        /// <summary>
        /// Gates the Space hot key: false while a text box or the check box has focus, otherwise
        /// equal to !IsAnalog.
        /// </summary>
        public bool SpaceEnabled { get; set; }
        /// <summary>
        /// True from a key-down that ran the command until the next key-up, so auto-repeated
        /// key-downs while Space is held don't run it again.
        /// </summary>
        public bool IsSpaceActive { get; set; }

		public DlgModbusForceView()
		{
			this.InitializeComponent();

            // Set control box
            this.windowsChrome.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
            this.windowsChrome.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;

            MainViewModel vm = ViewModelLocator.Main;
            // Both sides use the same factor: 400 by 200 at a scale of 1.25 becomes 500 by 250.
            this.Width *= vm.TransformScale;
            this.Height *= vm.TransformScale;

		}
        private void TypeComboBox_SelectionChanged (object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if ((cb != null) && (cb.SelectedItem != null))
            {
                // The item's ToString text is matched, so the result depends on how the bound
                // items render as text.
                IsAnalog = cb.SelectedItem.ToString().StartsWith("A", StringComparison.InvariantCultureIgnoreCase);
                SpaceEnabled = !IsAnalog;
                if (ApplyButton != null)
                {
                    // Makes Enter trigger Apply again after a type change.
                    ApplyButton.IsDefault = true;
                }
            }
        }
        private void RepeatNumberTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (ApplyButton != null)
            {
                // Enter and Space are taken from Apply while a repeat count is typed, so both keys
                // reach the text box.
                ApplyButton.IsDefault = false;
                SpaceEnabled = false;
            }
        }
        private void RepeatNumberTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ApplyButton != null)
            {
                ApplyButton.IsDefault = true;
                // Space comes back only for non-analog types.
                SpaceEnabled = !IsAnalog;
            }
        }
        private void CommentTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            SpaceEnabled = false;
        }
        private void CommentTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SpaceEnabled = !IsAnalog;
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // A preview event on the window, so it runs before the focused control handles the
            // key.
            if (SpaceEnabled && (!IsSpaceActive) && (e.Key == Key.Space) && !IsAnalog)
            {
                //{ Hack to make hot key work
                Type t = typeof(Button);
                MethodInfo method = t.GetMethod("set_IsPressed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                // Calls Button's non-public IsPressed setter so Apply looks pressed while Space is
                // held; the key-up handler sets it back.
                method.Invoke(ApplyButton, new object[1] { true });
                //}

                if (ApplyButton.Command.CanExecute(null))
                {
                    ApplyButton.Command.Execute(null);
                    IsSpaceActive = true;
                }
            }
        }

        private void Window_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (IsSpaceActive)
            {
                // Cleared first so the next Space press can fire again.
                IsSpaceActive = false;
                //{ Reset the state
                Type t = typeof(Button);
                MethodInfo method = t.GetMethod("set_IsPressed", BindingFlags.NonPublic | BindingFlags.Instance);
                method.Invoke(ApplyButton, new object[1] { false });
                //}
            }
        }

        private void EnabledCheckBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Space stays with the check box while it has focus.
            SpaceEnabled =false;

        }

        private void EnabledCheckBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SpaceEnabled = !IsAnalog;
        }
    }
}
