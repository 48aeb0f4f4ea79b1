/*
 * Main window code-behind that keeps window placement, color theme and scale in step with saved
 * user settings. The constructor applies the saved theme and scale, which also fills
 * ColorThemeSetting and ScalingSetting; the Closing handler writes those two values back along
 * with position, size and state, then saves. PositionOnScreen runs from SourceInitialized and
 * reuses the saved bounds only when they fit on the screen that holds the saved top-left corner.
 * Menu handlers switch the theme by swapping the first merged resource dictionary and switch the
 * scale through the main view model and the View_Scale resource.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using nVe.Properties;
using nVe.ViewModel;
using Screen = System.Windows.Forms.Screen;

namespace nVe.Views {
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public partial class MainWindow {
        #region Properties

        /// <summary>
        /// Name of the theme last applied, not the one requested; written to settings on close.
        /// </summary>
        private string ColorThemeSetting { get; set; }
        /// <summary>
        /// Scale name last applied, already mapped to "Large" if the requested name was unknown.
        /// </summary>
        private string ScalingSetting { get; set; }
        #endregion



        public MainWindow() {
            InitializeComponent();
            // The tree's context menu is taken from its own resources under the key NodeContext.
            IpTreeView.ContextMenu = (ContextMenu)IpTreeView.Resources["NodeContext"];

            Closing += OnClosingMainWindow;
            StateChanged += MainWindowStateChangeRaised;
            var vm = ViewModelLocator.Main;
            // Both setters run here so the two setting properties hold valid values before any
            // close can save them.
            SetColorTheme(Settings.Default.ColorTheme);
            SetScale(Settings.Default.Scaling);
        }
        #region Main Command Button Stuff

        /// <summary>
        /// The chrome commands are always enabled.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Minimize(object sender, ExecutedRoutedEventArgs e) {
            SystemCommands.MinimizeWindow(this);
        }

        private void CommandBinding_Executed_Maximize(object sender, ExecutedRoutedEventArgs e) {
            SystemCommands.MaximizeWindow(this);
        }

        private void CommandBinding_Executed_Restore(object sender, ExecutedRoutedEventArgs e) {
            SystemCommands.RestoreWindow(this);
        }

        private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e) {
            SystemCommands.CloseWindow(this);
        }
        #endregion

        #region Main Window Actions Logic

        /// <summary>
        /// Swaps which of maximize and restore is visible, so only the one matching the new state
        /// shows, and uses an 8-unit border when maximized against 2 otherwise.
        /// </summary>
        private void MainWindowStateChangeRaised(object? sender, EventArgs? e) {
            if (WindowState == WindowState.Maximized) {
                MainWindowBorder.BorderThickness = new Thickness(8);
                windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
                windowsChrome.RestoreButton.Visibility = Visibility.Visible;
            }
            else {
                MainWindowBorder.BorderThickness = new Thickness(2);
                windowsChrome.MaximizeButton.Visibility = Visibility.Visible;
                windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;

            }
        }

        private void PositionOnScreen() {
            // Turns the applied DPI into a scale factor against 96; for example 144 gives 1.5.
            double dpi = (int)Registry.GetValue(@"HKEY_CURRENT_USER\Control Panel\Desktop\WindowMetrics", "AppliedDPI", 0) / 96.0f;

            // Screen bounds come in device pixels for the screen that holds the saved top-left
            // point.
            var currentScreen = Screen.GetBounds(new System.Drawing.Point((int)Settings.Default.Left, (int)Settings.Default.Top));

            // Dividing by the DPI factor moves the bounds into the same units as the saved values;
            // a right edge of 2880 at 1.5 compares as 1920.
            bool offScreenLeft = Settings.Default.Left < (currentScreen.Left / dpi);
            bool offScreenRight = (Settings.Default.Left + Settings.Default.Width) > (currentScreen.Right / dpi);
            bool offScreenTop = Settings.Default.Top < (currentScreen.Top / dpi);
            bool offScreenBottom = (Settings.Default.Top + Settings.Default.Height) > (currentScreen.Bottom / dpi);

            // If any edge falls outside that screen, the saved bounds and state are ignored and
            // the window keeps its XAML size and placement.
            if (offScreenLeft || offScreenRight || offScreenBottom || offScreenTop) {
                return;
            }
            Top = Settings.Default.Top;
            Left = Settings.Default.Left;
            Width = Settings.Default.Width;
            Height = Settings.Default.Height;
            // The state was saved as an int in the Closing handler.
            WindowState = (WindowState)Settings.Default.WindowState;
        }

        // Window is closing. Save the window settings
        private void OnClosingMainWindow(object? sender, CancelEventArgs? e) {
            // A minimized window is saved as Normal so the next start does not open minimized.
            bool fromMinimized = false;
            Settings.Default.ColorTheme = ColorThemeSetting;
            Settings.Default.Scaling = ScalingSetting;

            if (WindowState == WindowState.Minimized) {
                Settings.Default.WindowState = (int)WindowState.Normal;
                fromMinimized = true;
            }
            else {
                Settings.Default.WindowState = (int)WindowState;
            }

            // When minimized or maximized, Top, Left, Width and Height do not give the
            // normal-state frame, so RestoreBounds is saved instead.
            if (fromMinimized || Settings.Default.WindowState == (int)WindowState.Maximized) {
                Settings.Default.Top = RestoreBounds.Top;
                Settings.Default.Left = RestoreBounds.Left;
                Settings.Default.Height = RestoreBounds.Height;
                Settings.Default.Width = RestoreBounds.Width;
            }
            else {
                Settings.Default.Top = Top;
                Settings.Default.Left = Left;
                Settings.Default.Height = Height;
                Settings.Default.Width = Width;
            }
            // Nothing is kept between runs until this Save call.
            Settings.Default.Save();
        }
        #endregion
        #region Menu actions
        /// <summary>
        /// The menu item's header text is the scale name, so it must match a case label in
        /// SetScale.
        /// </summary>
        private void OptionScale_Click(object? sender, RoutedEventArgs? e) {
            if (sender is not MenuItem menuSender) {
                return;
            }
            SetScale(menuSender.Header.ToString());
        }

        /// <summary>
        /// Clears all four check marks, then checks exactly one; any unknown name, null included,
        /// falls to Large and overwrites ScalingSetting so the saved value stays one of the four.
        /// </summary>
        private void SetScale(string scaling) {
            var main = ViewModelLocator.Main;
            OptionSmall.IsChecked = false;
            OptionMedium.IsChecked = false;
            OptionLarge.IsChecked = false;
            OptionXLarge.IsChecked = false;
            ScalingSetting = scaling;
            switch (scaling) {
                case "Small":
                    OptionSmall.IsChecked = true;
                    main.SetScale(0.75);
                    Application.Current.Resources["View_Scale"] = 0.75;
                    break;
                case "Medium":
                    OptionMedium.IsChecked = true;
                    main.SetScale(0.87);
                    Application.Current.Resources["View_Scale"] = 0.87;
                    break;
                case "Large":
                    OptionLarge.IsChecked = true;
                    main.SetScale(1);
                    // Written as 1.0 so the resource holds a double, the same type the other cases
                    // store.
                    Application.Current.Resources["View_Scale"] = 1.0;
                    break;
                case "Extra Large":
                    OptionXLarge.IsChecked = true;
                    main.SetScale(1.33);
                    Application.Current.Resources["View_Scale"] = 1.33;
                    break;
                default:
                    ScalingSetting = "Large";
                    OptionLarge.IsChecked = true;
                    main.SetScale(1);
                    Application.Current.Resources["View_Scale"] = 1.0;
                    break;
            }
        }
        /// <summary>
        /// The header text names the theme and becomes part of the skin file name.
        /// </summary>
        private void OptionColor_Click(object? sender, RoutedEventArgs? e) {
            if (sender is not MenuItem menuSender) {
                return;
            }
            SetColorTheme(menuSender.Header.ToString());
        }
        /// <summary>
        /// Builds a relative URI such as "/Skins/DarkBrushes.xaml" for "Dark" and replaces merged
        /// dictionary 0 with it, so the theme brushes must sit first in the merged list.
        /// </summary>
        private void SetColorTheme(string theme) {
            try {
                var options = "/Skins/" + theme + "Brushes.xaml";
                var res = new ResourceDictionary { Source = new Uri(options, UriKind.Relative) };
                if (res != null) {
                    // Removing before inserting keeps just one theme dictionary in the merged
                    // list.
                    Application.Current.Resources.MergedDictionaries.RemoveAt(0);
                    Application.Current.Resources.MergedDictionaries.Insert(0, res);
                    ColorThemeSetting = theme;
                }
                else {
                    ColorThemeSetting = "Light";
                    OptionColorLight.IsChecked = true;
                    OptionColorDark.IsChecked = false;
                    OptionColorKhaki.IsChecked = false;
                }
            }
            catch {
                ColorThemeSetting = "Light";
            }
            // Check marks follow the theme that was applied, so a failed load shows Light checked.
            SetThemeCheck(ColorThemeSetting);
        }
        /// <summary>
        /// Any name other than Dark or Khaki checks Light.
        /// </summary>
        private void SetThemeCheck(string theme) {
            switch (theme) {
                case "Dark":
                    OptionColorLight.IsChecked = false;
                    OptionColorDark.IsChecked = true;
                    OptionColorKhaki.IsChecked = false;
                    break;
                case "Khaki":
                    OptionColorLight.IsChecked = false;
                    OptionColorDark.IsChecked = false;
                    OptionColorKhaki.IsChecked = true;
                    break;
                default:
                    OptionColorLight.IsChecked = true;
                    OptionColorDark.IsChecked = false;
                    OptionColorKhaki.IsChecked = false;
                    break;

            }
        }
        #endregion

        #region Window Chrome Dialog Handlers

        /// <summary>
        /// Runs once the window handle exists and before the window is shown, so saved bounds apply
        /// without a visible jump.
        /// </summary>
        private void Window_SourceInitialized(object? sender, EventArgs? e) {
            PositionOnScreen();
        }

        private void Window_StateChanged(object? sender, EventArgs? e) {
            // fixes the issue with a borderless window being maximized and covering the taskbar.
            // this will cause a visual stutter but at least the taskbar will still function usually.
            if (WindowState == WindowState.Maximized) {
                WindowStyle = WindowStyle.SingleBorderWindow;
                WindowStyle = WindowStyle.None;
            }
        }
        #endregion

        /// <summary>
        /// On a right-click, focuses the tree item under the pointer before the context menu opens
        /// and marks the event handled; clicks on empty tree space are left alone.
        /// </summary>
        private void IpTreeView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            TreeViewItem item = VisualUpwardSearch(e.OriginalSource as DependencyObject);

            if (item != null) {
                item.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Walks up the visual parents from the clicked element until it hits a TreeViewItem;
        /// returns null if the top of the tree is reached first.
        /// </summary>
        static TreeViewItem VisualUpwardSearch(DependencyObject source) {
            while (source != null && !(source is TreeViewItem))
                source = VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }
    }
}
