/*
 * Handles the main window's view logic: copying from the log list, resetting its sort,
 * auto-scrolling both logs, the custom title bar, and restoring and saving window geometry, color
 * theme and scale. The constructor applies the saved theme and scale, and SourceInitialized places
 * the window from saved bounds. Closing writes the theme, scale, geometry and the view model's log
 * filter flags back to the application settings and saves them. ColorThemeSetting and
 * ScalingSetting carry the applied choices from the menu handlers to the closing handler, and both
 * log scrollers share the single AutoScroll flag.
 */
using nVe.ViewModel;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using VWF;
using Microsoft.Win32;
using System.Windows.Data;
using System.Drawing;
using System.ComponentModel;

namespace nVe.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>

    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // The context menu is looked up by key in the list view's own resources; the as-cast
            // leaves it null if that resource is not a ContextMenu.
            logListView.ContextMenu = logListView.Resources["LogViewContext"] as ContextMenu;

            this.Closing += OnClosingMainWindow;
            this.StateChanged += MainWindowStateChangeRaised;

            // Theme and scale run after InitializeComponent because they set the check state of
            // named menu items; a theme that fails to load falls back to the name Light, and an
            // unknown scale falls back to Large.
            SetColorTheme(Properties.Settings.Default.ColorTheme);
            SetScale(Properties.Settings.Default.Scaling);
        }
//
// properties
//
        private string ColorThemeSetting { get; set; }
        /// <summary>
        /// These hold the names of the theme and scale last applied; OnClosingMainWindow copies
        /// them into the settings, so they are persisted only at close.
        /// </summary>
        private string ScalingSetting { get; set; }
//
// message log methods
//
        #region message log control

        private bool AutoScroll = true;

        /// <summary>
        /// ExtentHeightChange separates user scrolling from content growth. With no growth, the
        /// offset decides whether auto-scroll stays on (at the bottom) or turns off. With growth
        /// and auto-scroll on, it jumps to the end so new lines stay visible. The flag is shared
        /// with ProjectLogScrollerViewer_ScrollChanged, so scrolling up in one log also stops
        /// auto-scroll in the other until one is moved back to the bottom.
        /// </summary>
        private void CommandLogScrollerViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scroller = sender as ScrollViewer;
            if (scroller != null)
            {
                // User scroll event : set or unset auto-scroll mode
                if (e.ExtentHeightChange == 0)
                {   // Content unchanged : user scroll event
                    if (scroller.VerticalOffset == scroller.ScrollableHeight)
                    {   // Scroll bar is in bottom
                        // Set auto-scroll mode
                        AutoScroll = true;
                    }
                    else
                    {   // Scroll bar isn't in bottom
                        // Unset auto-scroll mode 
                        AutoScroll = false;
                    }
                }

                // Content scroll event : auto-scroll eventually
                if (AutoScroll && e.ExtentHeightChange != 0)
                {   // Content changed and auto-scroll mode set
                    // Autoscroll
                    scroller.ScrollToVerticalOffset(scroller.ExtentHeight);
                }
            }
        }

        private void cmdLog_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
            {
                // Keeps the document page width in step with the control so text wraps to the
                // visible width, with a floor of 50; an ActualWidth of 30 gives a page width of
                // 50.
                cmdLog.Document.PageWidth = Math.Max(50, cmdLog.ActualWidth);
            }
        }

        private void CommandLogScrollerViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Scrolling by mouse wheel in text block part of log-view has been handled with no effect,
            // therefore the scrolling will be handled manualy.
            ScrollViewer scroller = sender as ScrollViewer;
            if (scroller != null)
            {
                // Delta is usually 120 per wheel notch, so integer division moves the view 12
                // units per notch, up for a positive Delta and down for a negative one; marking
                // the event handled keeps it from going on to the inner element.
                scroller.ScrollToVerticalOffset(scroller.VerticalOffset - e.Delta / 10);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Uses the same auto-scroll logic as CommandLogScrollerViewer_ScrollChanged and reads and
        /// writes the same AutoScroll field.
        /// </summary>
        private void ProjectLogScrollerViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scroller = sender as ScrollViewer;
            if (scroller != null)
            {
                // User scroll event : set or unset auto-scroll mode
                if (e.ExtentHeightChange == 0)
                {   // Content unchanged : user scroll event
                    if (scroller.VerticalOffset == scroller.ScrollableHeight)
                    {   // Scroll bar is in bottom
                        // Set auto-scroll mode
                        AutoScroll = true;
                    }
                    else
                    {   // Scroll bar isn't in bottom
                        // Unset auto-scroll mode 
                        AutoScroll = false;
                    }
                }

                // Content scroll event : auto-scroll eventually
                if (AutoScroll && e.ExtentHeightChange != 0)
                {   // Content changed and auto-scroll mode set
                    // Autoscroll
                    scroller.ScrollToVerticalOffset(scroller.ExtentHeight);
                }
            }
        }

        private void prjLog_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Builds one line per selected log item's Message, in SelectedItems order, and puts the
        /// result on the clipboard as plain text; with no selection it does nothing. The foreach
        /// casts each selected item to LogItem. A clipboard failure is reported in a message box
        /// instead of being thrown.
        /// </summary>
        private void CopySelectedValuesToClipboard()
        {
            StringBuilder copyText = new StringBuilder();
            if (logListView.SelectedItems.Count > 0)
            {
                foreach (LogItem item in logListView.SelectedItems)
                {
                    copyText.AppendLine(item.Message);
                }
                
                try
                {
                    Clipboard.SetData(DataFormats.Text, copyText.ToString());
                }
                catch (Exception e)
                {
                    MessageBox.Show("Failed to copy data to the clipboard. Error is " + e.Message + ".");
                }

            }
        }

        private void LogListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender != logListView)
            {
                return;
            }

            // Ctrl is read from the current keyboard state, so either Ctrl key together with C
            // copies the selection.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (e.Key == Key.C)
                {
                    CopySelectedValuesToClipboard();
                }
            }
        }

        private void ResetSortMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the sort descriptions returns the default view to source order. Resetting
            // each column's SortDirection removes the header sort arrows, which clearing the view
            // alone does not do.
            ICollectionView view = CollectionViewSource.GetDefaultView(logListView.ItemsSource);
            if (view != null)
            {
                view.SortDescriptions.Clear();
                foreach (DataGridColumn column in logListView.Columns)
                {
                    column.SortDirection = null;
                }
            }
        }

        private void ProjectLogScrollerViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Scrolling by mouse wheel in text block part of log-view has been handled with no effect,
            // therefore the scrolling will be handled manualy.
            ScrollViewer scroller = sender as ScrollViewer;
            if (scroller != null)
            {
                scroller.ScrollToVerticalOffset(scroller.VerticalOffset - e.Delta / 10);
                e.Handled = true;
            }
        }

        #endregion

        private void ShowDateTimeLogView(bool show)
        {
            // Collapsed rather than hidden, so the column takes no width.
            DateTimeColumn.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ShowDateTimeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item != null)
            {
                // The item's checked state is read after the click, so it already gives the wanted
                // visibility.
                ShowDateTimeLogView(item.IsChecked);
            }
        }
//
// title bar commands
//
        #region menu chrome title bar commands

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled, so the minimize, maximize, restore and close bindings can run at any
            // time.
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
            // Only the button that applies to the new state is shown, either maximize or restore,
            // and the border is 8 when maximized and 2 otherwise; a minimized window counts as not
            // maximized.
            if (WindowState == WindowState.Maximized)
            {
                MainWindowBorder.BorderThickness = new Thickness(8);
                windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
                windowsChrome.RestoreButton.Visibility = Visibility.Visible;
            }
            else
            {
                MainWindowBorder.BorderThickness = new Thickness(2);
                windowsChrome.MaximizeButton.Visibility = Visibility.Visible;
                windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            }

        }

        #endregion
        
//
// menu option, window closing, and positioning methods
//
        #region menu options, window closing, and positioning

        private void PositionOnScreen()
        {
            // AppliedDPI divided by 96 gives the display scale, for example 144 / 96 = 1.5. Screen
            // bounds are in device pixels, so each edge is divided by this scale before it is
            // compared with the saved window values in WPF units.
            double scalingFactor = (int)Registry.GetValue(@"HKEY_CURRENT_USER\Control Panel\Desktop\WindowMetrics", "AppliedDPI", 0) / 96d;
            // The screen is chosen by the saved top-left point, so the whole saved rectangle must
            // fit on the monitor that holds that corner.
            Rectangle rect = System.Windows.Forms.Screen.GetBounds(new System.Drawing.Point((int)Properties.Settings.Default.Left, (int)Properties.Settings.Default.Top));

            // As a worked case, a screen Right of 2880 at scale 1.5 becomes 1920; a saved Left of
            // 1500 with a Width of 600 ends at 2100, so the window counts as clipped.
            bool windowClipped = Properties.Settings.Default.Left < (rect.Left/scalingFactor);
            windowClipped = windowClipped || (Properties.Settings.Default.Left + Properties.Settings.Default.Width > rect.Right/scalingFactor);
            windowClipped = windowClipped || (Properties.Settings.Default.Top < rect.Top/scalingFactor);
            windowClipped = windowClipped || (Properties.Settings.Default.Top + Properties.Settings.Default.Height > rect.Bottom/scalingFactor);

            // When the window is clipped, none of the saved values are applied, not even
            // WindowState, and the XAML size and position are kept.
            if (!windowClipped)
            {
                Top = Properties.Settings.Default.Top;
                Left = Properties.Settings.Default.Left;
                Width = Properties.Settings.Default.Width;
                Height = Properties.Settings.Default.Height;
                WindowState = (WindowState)Properties.Settings.Default.WindowState;
            }
        }

        private void OnClosingMainWindow(object sender, CancelEventArgs e)
        {
            bool closing_minimized = false;

            Properties.Settings.Default.ColorTheme = ColorThemeSetting;
            Properties.Settings.Default.Scaling = ScalingSetting;
            // A minimized window is saved as state 0 (Normal), so the next start does not open
            // minimized.
            if (WindowState == WindowState.Minimized)
            {
                Properties.Settings.Default.WindowState = 0;
                closing_minimized = true;
            }
            else
            {
                Properties.Settings.Default.WindowState = (int)WindowState;
            }

            // For minimized or maximized (2) windows, the window's current Top, Left, Width and
            // Height describe that state, so RestoreBounds is saved instead to keep the
            // normal-size geometry.
            if (closing_minimized || Properties.Settings.Default.WindowState == 2)
            {
                Properties.Settings.Default.Top = this.RestoreBounds.Top;
                Properties.Settings.Default.Left = this.RestoreBounds.Left;
                Properties.Settings.Default.Height = this.RestoreBounds.Height;
                Properties.Settings.Default.Width = this.RestoreBounds.Width;
            }
            else
            {
                Properties.Settings.Default.Top = this.Top;
                Properties.Settings.Default.Left = this.Left;
                Properties.Settings.Default.Height = this.Height;
                Properties.Settings.Default.Width = this.Width;
            }

            // The log display flags are read from the main view model, and the Save at the end
            // writes all the changed settings at once.
            MainViewModel mainVM = ViewModelLocator.Main;
            Properties.Settings.Default.ShowDateTimeLogView = mainVM.ShowDateTime;
            Properties.Settings.Default.ShowErrors = mainVM.ShowErrors;
            Properties.Settings.Default.ShowWarnings = mainVM.ShowWarnings;
            Properties.Settings.Default.ShowNotices = mainVM.ShowNotices;
            Properties.Settings.Default.ShowInfo = mainVM.ShowInfo;
            Properties.Settings.Default.ShowVerbose = mainVM.ShowVerbose;
            Properties.Settings.Default.Save();
        }

        private void OptionScale_Click(object sender, RoutedEventArgs e)
        {
            MenuItem scaleMenuItem = sender as MenuItem;
            if (scaleMenuItem == null) return;

            // The menu item's Header text is the scale name, so headers must match the case labels
            // in SetScale exactly, or they fall to the Large default.
            SetScale(scaleMenuItem.Header.ToString());
        } //end OptionScale_Click


        private void SetScale(string scaling)
        {
            MainViewModel mainVM = ViewModelLocator.Main;
            // All four scale items are unchecked first so that exactly one ends up checked. The
            // chosen factor goes both to the view model and to the application resource
            // View_Scale, so code and resource lookups see the same value.
            OptionSmall.IsChecked = false;
            OptionMedium.IsChecked = false;
            OptionLarge.IsChecked = false;
            OptionXLarge.IsChecked = false;
            ScalingSetting = scaling;

            switch (scaling)
            {
                case "Small":
                    OptionSmall.IsChecked = true;
                    mainVM.SetScale(0.75);
                    Application.Current.Resources["View_Scale"] = 0.75;
                    break;
                case "Medium":
                    OptionMedium.IsChecked = true;
                    mainVM.SetScale(0.87);
                    Application.Current.Resources["View_Scale"] = 0.87;
                    break;
                case "Large":
                    OptionLarge.IsChecked = true;
                    mainVM.SetScale(1.00);
                    Application.Current.Resources["View_Scale"] = 1.00;
                    break;
                case "Extra Large":
                    OptionXLarge.IsChecked = true;
                    mainVM.SetScale(1.33);
                    Application.Current.Resources["View_Scale"] = 1.33;
                    break;
                // Any unknown name, including a null setting, maps to Large at 1.00, and
                // ScalingSetting is rewritten so that a valid name is saved at close.
                default:
                    ScalingSetting = "Large";
                    OptionLarge.IsChecked = true;
                    mainVM.SetScale(1.00);
                    Application.Current.Resources["View_Scale"] = 1.00;
                    break;
            }
        }

        private void OptionColor_Click(object sender, RoutedEventArgs e)
        {
            MenuItem themeMenuItem = sender as MenuItem;
            if (themeMenuItem == null) return;

            // As with scale, the Header text is passed as the theme name.
            SetColorTheme(themeMenuItem.Header.ToString());
         }

        private void SetColorTheme(string theme)
        {
            try
            {
                // A theme name maps to a brush file, for example Dark gives
                // /Skins/DarkBrushes.xaml. Setting Source loads the file, and a failed load goes
                // to the catch, which records the name Light.
                string theme_path = "/Skins/" + theme + "Brushes.xaml";
                ResourceDictionary theme_file = new ResourceDictionary();
                theme_file.Source = new System.Uri(theme_path, System.UriKind.Relative);
                if (theme_file != null)
                {
                    // The theme is expected at index 0 of the merged dictionaries; whatever sits
                    // there is replaced, and the other merged dictionaries keep their places.
                    Application.Current.Resources.MergedDictionaries.RemoveAt(0);
                    Application.Current.Resources.MergedDictionaries.Insert(0, theme_file);
                    ColorThemeSetting = theme;
                }
                else
                {
                    ColorThemeSetting = "Light";
                    OptionColorLight.IsChecked = true;
                    OptionColorDark.IsChecked = false;
                    OptionColorKhaki.IsChecked = false;
                }
            }
            catch (Exception)
            {
                ColorThemeSetting = "Light";
            }
            // The menu checks follow ColorThemeSetting, the name actually recorded, not the name
            // that was requested.
            SetThemeCheck(ColorThemeSetting);
         }

        private void SetThemeCheck(string theme)
        {
            // Any name other than Dark or Khaki checks Light.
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
            // Positioning runs at SourceInitialized, after the window handle exists and before the
            // window is shown, so the saved bounds are in place at first display.
            PositionOnScreen();
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Each time the window maximizes, its style is switched to SingleBorderWindow and
            // straight back to None, which leaves it borderless.
            if (WindowState == WindowState.Maximized)
            {   //  Resize window to maximum size. Shrink it if its too big 
                WindowStyle = WindowStyle.SingleBorderWindow;
                WindowStyle = WindowStyle.None;
            }
        }
        #endregion

    } //end MainWindow
} //end nVe.Views
