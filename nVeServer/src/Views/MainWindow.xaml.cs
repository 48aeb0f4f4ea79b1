/*
 * Code-behind for the main window with a custom title bar. The constructor wires the closing and
 * state handlers and applies the saved theme and scale. SourceInitialized then restores the saved
 * bounds, but only if they fit on a monitor. Menu clicks change the theme by swapping the first
 * merged resource dictionary, and change the scale through the main view model. The chosen names
 * are kept so the closing handler can save them with the window bounds before it tells the main
 * view model the application is exiting. The log viewer follows new content until the user scrolls
 * away from the bottom.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Win32;
using nVe.ViewModel;
using nVe.Properties;
using nVe.Utils;

namespace nVe.Views
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// True while the log should follow new content; user scrolling in
		/// LogScrollerViewer_ScrollChanged turns it on or off.
		/// </summary>
		private bool AutoScroll = true;    //Logging auto scroll
		private string ColorThemeSetting { get; set; }
		private string ScalingSetting { get; set; }
		/// <summary>
		/// Constructor
		/// </summary>
		public MainWindow()
		{
			InitializeComponent();

			Closing += OnClosingMainWindow; 
			StateChanged += (MainWindowStateChangeRaised);

			// These two calls also fill ColorThemeSetting and ScalingSetting, which
			// OnClosingMainWindow writes back to the settings.
			SetColorTheme(Settings.Default.ColorTheme);

			SetScale(Settings.Default.Scaling);
		}
		private void LogScrollerViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			ScrollViewer? sv = sender as ScrollViewer;
			if (sv != null)
			{
				// When the extent has not changed, only the user can have moved the view.
				// Auto-scroll stays on only while the offset sits exactly at the bottom.
				if (e.ExtentHeightChange == 0)
				{   // Content unchanged : user scroll event
					if (sv.VerticalOffset == sv.ScrollableHeight)
					{   // Scroll bar is in bottom
						// Set auto scroll mode
						AutoScroll = true;
					}
					else
					{   // Scroll bar isn't in bottom
						// Unset auto scroll mode
						AutoScroll = false;
					}
				}

				// If content grew while following, jumping to the full extent pins the view to the
				// new bottom.
				if (AutoScroll && e.ExtentHeightChange != 0)
				{   // Content scroll event : auto scroll eventhandle
					// Scroll to bottom of scroll viewer
					sv.ScrollToVerticalOffset(sv.ExtentHeight);
				}
			}
		}
		private void rtbLog_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			
			// recalculate the width of the document page to match the scroll viewer window.
			if (e.WidthChanged)
			{
				// Matching the page width to the control makes text wrap at the visible width. A
				// width below 50 is raised to 50, so an ActualWidth of 30 gives 50.
				rtbLog.Document.PageWidth = Math.Max(50, rtbLog.ActualWidth);
			}
		}

		void LogSummaryScrollerViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			ScrollViewer? sv = sender as ScrollViewer;
			if (sv != null)
			{
				// e.Delta / 10 uses integer division, so one 120 notch moves 12 units. Scrolling
				// down gives a negative delta, which raises the offset. Setting Handled stops the
				// default wheel scroll.
				sv.ScrollToVerticalOffset(sv.VerticalOffset - e.Delta / 10);

				e.Handled = true;
			}

		}

		private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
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
			if (WindowState == WindowState.Maximized)
			{
				// A maximized window gets an 8-unit border; otherwise it is 2. Only the button for
				// the available action, restore or maximize, is shown.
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
		private void PositionOnScreen()
		{
			// Reads the DPI the user applied and turns it into a factor relative to 96, for
			// example 144 / 96 = 1.5.
			int scaleBasePercent = (int)Registry.GetValue(@"HKEY_CURRENT_USER\Control Panel\Desktop\WindowMetrics", "AppliedDPI", 0);
			double dpiScale = scaleBasePercent / 96f;

			// Bounds of the monitor at the saved top-left corner, in pixels. Dividing by dpiScale
			// converts them to the units of the saved settings, so a Right of 2880 at 1.5 becomes
			// 1920.
			System.Drawing.Rectangle rect = System.Windows.Forms.Screen.GetBounds(new System.Drawing.Point((int)Settings.Default.Left, (int)Settings.Default.Top));

			// Determine if window is on a monitor that is not displayed (off screen)
			bool leftoff = Settings.Default.Left < rect.Left / dpiScale;
			bool rightoff = Settings.Default.Left + Settings.Default.Width > rect.Right / dpiScale;
			bool topoff = Settings.Default.Top < rect.Top / dpiScale;
			bool bottomoff = Settings.Default.Top + Settings.Default.Height > rect.Bottom / dpiScale;

			// The saved size and state are applied only when every edge fits inside that monitor.
			// Otherwise the window keeps its XAML defaults.
			if (!leftoff && !rightoff && !bottomoff && !topoff)
			{
				Top = Settings.Default.Top;
				Left = Settings.Default.Left;
				Width = Settings.Default.Width;
				Height = Settings.Default.Height;
				WindowState = (WindowState)Settings.Default.WindowState;
			}
			return;
		}
		
		/// <summary>
		/// Saves the theme, scale, window state and bounds, then notifies the main view model that
		/// the application is exiting.
		/// </summary>
		private void OnClosingMainWindow(object sender, CancelEventArgs e)
		{
			bool minimized = false;

			Settings.Default.ColorTheme = ColorThemeSetting;
			Settings.Default.Scaling = ScalingSetting;

			// A minimized window is saved as Normal (0), so the next start does not open
			// minimized.
			if (WindowState == WindowState.Minimized)
			{   // Unable to get a restore bounds if window was maximized then it was minimized.  Therefore, we put it to normal state and then read the RestoreBounds
				Settings.Default.WindowState = 0;
				minimized = true;
			}
			else
			{
				Settings.Default.WindowState = (int)WindowState;
			}

			// State 2 is WindowState.Maximized. For a minimized or maximized window, RestoreBounds
			// holds the normal-size placement, which is saved instead of the current Top, Left,
			// Width and Height.
			if (minimized || (Settings.Default.WindowState == 2))// Set to Normal if we are maximized values so we restore to our windowed size
			{
				Settings.Default.Top = RestoreBounds.Top;
				Settings.Default.Left = RestoreBounds.Left;
				Settings.Default.Height = RestoreBounds.Height;
				Settings.Default.Width = RestoreBounds.Width;
			}
			else
			{
				Settings.Default.Top = Top;
				Settings.Default.Left = Left;
				Settings.Default.Height = Height;
				Settings.Default.Width = Width;
			}
			Settings.Default.Save();

			MainViewModel rootModel = ViewModelLocator.Main;
			rootModel.OnApplicationExit();
		}
		private void OptionScale_Click(object sender, RoutedEventArgs e)
		{
			MenuItem? mi = sender as MenuItem;
			if (mi == null)
				return;

			// The menu header text is the scale name, so it must match one of the SetScale case
			// labels, or Large is used.
			SetScale(mi.Header.ToString());
		}
		private void SetScale(string scaling)
		{
			MainViewModel rootModel = ViewModelLocator.Main;

			// All four options are cleared first, so only the matched one ends up checked.
			OptionSmall.IsChecked = false;
			OptionMedium.IsChecked = false;
			OptionLarge.IsChecked = false;
			OptionXLarge.IsChecked = false;
			ScalingSetting = scaling;

			// Each name maps to one factor, which goes to the main view model and to the
			// View_Scale application resource. For example, "Small" gives 0.75.
			switch (scaling)
			{
				case "Small":
					OptionSmall.IsChecked = true;
					rootModel.SetScale(0.75);
					Application.Current.Resources["View_Scale"] = 0.75;
					break;
				case "Medium":
					OptionMedium.IsChecked = true;
					rootModel.SetScale(0.87);
					Application.Current.Resources["View_Scale"] = 0.87;
					break;
				case "Large":
					OptionLarge.IsChecked = true;
					rootModel.SetScale(1.0);
					Application.Current.Resources["View_Scale"] = 1.0;
					break;
				case "Extra Large":
					OptionXLarge.IsChecked = true;
					rootModel.SetScale(1.33);
					Application.Current.Resources["View_Scale"] = 1.33;
					break;
				// Any unknown or null name falls back to Large at 1.0 and stores "Large", so the
				// next start reads a valid value.
				default:
					ScalingSetting = "Large";
					OptionLarge.IsChecked = true;
					rootModel.SetScale(1.0);
					Application.Current.Resources["View_Scale"] = 1.0;
					break;
			}
		}

		private void OptionColor_Click(object sender, RoutedEventArgs e)
		{
			MenuItem? mi = sender as MenuItem;
			if (mi == null)
				return;

			SetColorTheme(mi.Header.ToString());
		}
		private void SetColorTheme(string theme)
		{
			// Set color theme
			try
			{
				// A theme name such as "Dark" becomes the relative path /Skins/DarkBrushes.xaml.
				string? newSource = "/Skins/" + theme + "Brushes.xaml";

				ResourceDictionary? resourceObject = new ResourceDictionary() { Source = new Uri(newSource, UriKind.Relative) };
				if (resourceObject != null)
				{
					// The theme is expected to be the first merged dictionary; it is replaced in
					// place so later dictionaries keep their order.
					Application.Current.Resources.MergedDictionaries.RemoveAt(0);
					Application.Current.Resources.MergedDictionaries.Insert(0, resourceObject);

					ColorThemeSetting = theme;
				}
				else
				{   // Default to light theme
					ColorThemeSetting = "Light";
					OptionColorLight.IsChecked = true;
					OptionColorDark.IsChecked = false;
					OptionColorKhaki.IsChecked = false;
				}
			}
			catch (Exception)
			{   // Default to light theme
				ColorThemeSetting = "Light";
			}

			// Syncs the menu checks with whatever name was finally recorded.
			SetThemeCheck(ColorThemeSetting);
		}
		private void SetThemeCheck(string theme)
		{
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
				// Any name other than Dark or Khaki checks Light.
				default:
					OptionColorLight.IsChecked = true;
					OptionColorDark.IsChecked = false;
					OptionColorKhaki.IsChecked = false;
					break;
			}
		}

		/// <summary>
		/// Runs once the window handle exists and before the window is shown, so the saved
		/// placement is applied without a visible jump.
		/// </summary>
		private void Window_SourceInitialized(object sender, EventArgs e)
		{
			PositionOnScreen();
			return; 
		}

		private void Window_StateChanged(object sender, EventArgs e)
		{
			if(WindowState == WindowState.Maximized)
			{ 
				// Toggling the window style forces the window to redraw the top task bar and re-get proper maximized size and location
				WindowStyle = WindowStyle.SingleBorderWindow;
				WindowStyle = WindowStyle.None;
			}
		}

		private void serverIP_DropDownClosed(object sender, EventArgs e)
		{
			// Moves keyboard focus to the log viewer once the server address drop-down closes.
			LogScrollerViewer.Focus();
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			// The start-minimized request is applied after the first render, so the window has
			// been laid out before it is minimized.
			if (App.StartMinimized == true)
			{
				WindowState = WindowState.Minimized;
			}
		}
	}
}
