/*
 * Runs the main window: it applies a stored color theme and view scale, restores and saves the
 * window's placement through the application's user settings, and drives a custom title bar. The
 * constructor applies the stored theme and scale, SourceInitialized later restores the saved
 * placement only when it fits on the screen under the saved top-left point, and closing writes
 * everything back and saves. SetColorTheme and SetScale store the names they actually applied in
 * two properties, and the closing handler persists those, so an unknown stored name is replaced by
 * its fallback on the next save.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using zenvoLin.ViewModel;
using System.Configuration;
using Microsoft.Win32;
using System.Windows.Input;
using System.Drawing;

namespace zenvoLin.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Name of the theme that is in effect, set only by SetColorTheme and written to settings
        /// on close.
        /// </summary>
        string ColorThemeSetting { get; set; }
        /// <summary>
        /// Name of the scale that is in effect, set only by SetScale and written to settings on
        /// close.
        /// </summary>
        string ScalingSetting { get; set; }

        public MainWindow()
        {
            InitializeComponent();
            Closing += OnClosingMainWindow;
            StateChanged += MainWindowStateChangeRaised;

            // Access the ViewModel as soon as the view is created, to initialize the model AND register for messages.
            MainViewModel vm = ViewModelLocator.Main;

            // Get the settings path
            string user_config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;

            // Set Color Theme
            SetColorTheme(zenvoLin.Properties.Settings.Default.ColorTheme);

            // Set Scaling
            SetScale(zenvoLin.Properties.Settings.Default.Scaling);

            // The Restore button is shown or hidden later by MainWindowStateChangeRaised, so only
            // the Maximize button is hidden permanently here.
            windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
        }

        #region Title Bar Functions for Restore, Maximize, Minimize and Close

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The title-bar commands have no conditions, so their buttons are always enabled.
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Minimize(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        private void CommandBinding_Executed_Maximize(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }

        private void CommandBinding_Executed_Restore(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

        private void MainWindowStateChangeRaised(object sender, EventArgs e)
        {
            // The border is thickened to 8 while maximized and set back to 2 otherwise, and the
            // Restore button is visible only while maximized.
            if (WindowState == WindowState.Maximized)
            {
                MainWindowBorder.BorderThickness = new System.Windows.Thickness(8);
                windowsChrome.RestoreButton.Visibility = Visibility.Visible;
            }
            else
            {
                MainWindowBorder.BorderThickness = new System.Windows.Thickness(2);
                windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            }
        }

        #endregion Title Bar Functions for Restore, Maximize, Minimize and Close

        /// <summary>
        /// The saved bounds are in WPF device-independent units, and the screen bounds are in
        /// physical pixels, so the screen edges are divided by the DPI factor before comparing. For
        /// example, AppliedDPI 144 gives a factor of 1.5 and a 2880-pixel right edge becomes 1920;
        /// a saved Left of 1500 with Width 600 reaches 2100, which counts as off the right side. If
        /// any edge is outside, none of the saved values are applied and the window keeps its XAML
        /// placement.
        /// </summary>
        private void PositionOnScreen()
        {
            //Set Window Position
            double DPIscale = ((int)Registry.GetValue("HKEY_CURRENT_USER\\Control Panel\\Desktop\\WindowMetrics", "AppliedDPI", 0)) / 96f;
            // Finds the screen that contains the saved top-left point, so a window saved on a
            // second monitor is checked against that monitor.
            Rectangle ScreenContainsWindow = System.Windows.Forms.Screen.GetBounds(new System.Drawing.Point((int)zenvoLin.Properties.Settings.Default.Left, (int)zenvoLin.Properties.Settings.Default.Top));

            bool OffTheLeftSide = zenvoLin.Properties.Settings.Default.Left < ScreenContainsWindow.Left/DPIscale;
            bool OffTheRightSide = zenvoLin.Properties.Settings.Default.Left + zenvoLin.Properties.Settings.Default.Width > ScreenContainsWindow.Right/DPIscale;
            bool OffTheTop = zenvoLin.Properties.Settings.Default.Top < ScreenContainsWindow.Top/DPIscale;
            bool OffTheBottom = zenvoLin.Properties.Settings.Default.Top + zenvoLin.Properties.Settings.Default.Height > ScreenContainsWindow.Bottom/DPIscale;

            if (!(OffTheLeftSide || OffTheRightSide || OffTheBottom || OffTheTop))
            {
                Top = zenvoLin.Properties.Settings.Default.Top;
                Left = zenvoLin.Properties.Settings.Default.Left;
                Width = zenvoLin.Properties.Settings.Default.Width;
                Height = zenvoLin.Properties.Settings.Default.Height;
                // WindowState is set last, after the restore bounds, so a maximized window still
                // un-maximizes to the saved size.
                WindowState = (WindowState)zenvoLin.Properties.Settings.Default.WindowState;
            }
        }

        /// <summary>
        /// Save the window position and state to the user.config
        /// </summary>
        /// <param name="sender">MainWindow</param>
        /// <param name="e"></param>
        private void OnClosingMainWindow(object sender, CancelEventArgs e)
        {
            // Theme and scale are taken from the tracked properties rather than from the menu
            // checks.
            zenvoLin.Properties.Settings.Default.ColorTheme = ColorThemeSetting;
            zenvoLin.Properties.Settings.Default.Scaling = ScalingSetting;

            // A minimized state is saved as Normal, so the next start never opens minimized.
            if (WindowState == WindowState.Minimized)
                zenvoLin.Properties.Settings.Default.WindowState = (int)WindowState.Normal;
            else
                zenvoLin.Properties.Settings.Default.WindowState = (int)WindowState;

            // When the window is maximized, RestoreBounds supplies the un-maximized size and
            // position, so the next start restores that size and then maximizes.
            if (zenvoLin.Properties.Settings.Default.WindowState == (int)WindowState.Maximized)
            {
                zenvoLin.Properties.Settings.Default.Top = RestoreBounds.Top;
                zenvoLin.Properties.Settings.Default.Left = RestoreBounds.Left;
                zenvoLin.Properties.Settings.Default.Height = RestoreBounds.Height;
                zenvoLin.Properties.Settings.Default.Width = RestoreBounds.Width;
            }
            else
            {
                zenvoLin.Properties.Settings.Default.Top = Top;
                zenvoLin.Properties.Settings.Default.Left = Left;
                zenvoLin.Properties.Settings.Default.Height = Height;
                zenvoLin.Properties.Settings.Default.Width = Width;
            }
            // Nothing is stored until Save runs, so changes made earlier in the session persist
            // only through this handler.
            zenvoLin.Properties.Settings.Default.Save();
        }

        // ColorTheme and Scaling functions for Options Menu
        private void OptionScale_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not MenuItem mi) return;
            // The menu item's header text is used as the scale name, so headers must match the
            // switch labels exactly, including "Extra Large".
            SetScale(mi.Header.ToString());
        }

        /// <summary>
        /// All four scale menu checks are cleared first, so exactly one ends up checked. Each case
        /// passes the same factor to the view model and to the application-wide View_Scale resource
        /// that XAML can bind to.
        /// </summary>
        private void SetScale(string scaling)
        {
            MainViewModel vm = ViewModelLocator.Main;
            OptionSmall.IsChecked = false;
            OptionMedium.IsChecked = false;
            OptionLarge.IsChecked = false;
            OptionXLarge.IsChecked = false;
            ScalingSetting = scaling;

            switch (scaling)
            {
                case "Small":
                    OptionSmall.IsChecked = true;
                    vm.SetScale(0.75);
                    Application.Current.Resources["View_Scale"] = 0.75;
                    break;

                case "Medium":
                    OptionMedium.IsChecked = true;
                    vm.SetScale(0.87);
                    Application.Current.Resources["View_Scale"] = 0.87;
                    break;

                case "Large":
                    OptionLarge.IsChecked = true;
                    vm.SetScale(1.0);
                    Application.Current.Resources["View_Scale"] = 1.0;
                    break;

                case "Extra Large":
                    OptionXLarge.IsChecked = true;
                    vm.SetScale(1.33);
                    Application.Current.Resources["View_Scale"] = 1.33;
                    break;

                // Any other name, such as an empty stored setting, falls back to Large at 1.0 and
                // rewrites ScalingSetting, so the fallback is what gets saved.
                default:
                    ScalingSetting = "Large";
                    OptionLarge.IsChecked = true;
                    vm.SetScale(1.0);
                    Application.Current.Resources["View_Scale"] = 1.0;
                    break;
            }
        }

        private void OptionColor_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not MenuItem mi) return;

            // The header text becomes the theme name, so a "Khaki" item loads
            // /Skins/KhakiBrushes.xaml.
            SetColorTheme(mi.Header.ToString());
        }

        void SetColorTheme(string theme)
        {
            // set theme and store to settings file
            try
            {
                // The path is built from the theme name, so every theme needs a matching
                // Brushes.xaml file under /Skins.
                string address = "/Skins/" + theme + "Brushes.xaml";
                // Setting Source loads the dictionary at once, so a missing or invalid file throws
                // here and goes to the catch block before the current theme is removed.
                ResourceDictionary skin = new ResourceDictionary { Source = new Uri(address, UriKind.Relative) };
                if (skin != null)
                {
                    // Index 0 of the merged dictionaries is treated as the slot for the active
                    // theme. Removing it and inserting at the same index swaps the theme without
                    // disturbing any other merged dictionaries.
                    Application.Current.Resources.MergedDictionaries.RemoveAt(0); // remove current theme
                    Application.Current.Resources.MergedDictionaries.Insert(0, skin); // apply new theme
                    ColorThemeSetting = theme;
                }
                else
                {
                    ColorThemeSetting = "Dark";
                    OptionColorLight.IsChecked = false;
                    OptionColorDark.IsChecked = true;
                    OptionColorKhaki.IsChecked = false;
                }
            }
            catch (Exception)
            {
                // On any failure the setting and the menu checks fall back to Dark, and the merged
                // dictionaries are left as they were when the failure happened.
                ColorThemeSetting = "Dark";
            }

            // set menu checks to match
            SetThemeCheck(ColorThemeSetting);
        }

        void SetThemeCheck(string theme)
        {
            // Only Dark and Khaki are matched by name, so "Light" and every other name check the
            // Light item.
            switch (theme)
            {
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

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // load window size
            PositionOnScreen(); // done after the window is shown because setting too early breaks the DPI scaling of the location
        }

        /// <summary>
        /// This has an awkward and stupid hack so the resizing works while in an unmaximized state.
        /// Not sure why the hack works but it's a necessary expedience at the moment.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Only the change to Maximized toggles the style; the other states leave WindowStyle
            // as it is.
            if (WindowState == WindowState.Maximized)
            {
                WindowStyle = WindowStyle.SingleBorderWindow;
                WindowStyle = WindowStyle.None;
            }
        }
    }

}
