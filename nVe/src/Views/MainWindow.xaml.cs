using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Resources;

using AvalonDock;
using AvalonDock.Layout;
using AvalonDock.Controls;
using AvalonDock.Themes;
using ResourceKeys = AvalonDock.Themes.VS2013.Themes.ResourceKeys;

using VWF;

using nVe.Utils;
using nVe.ViewModel;
using nVe.Views.Services;
using nVe.UserControls;

using System.Printing;

namespace nVe.Views
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		private readonly NveSplashScreen splash;
		private string ColorThemeSetting { get; set; }
		private string ScalingSetting { get; set; }

		public MainWindow()
		{
			NativeMethodAccessors.NLogV("Open SplashScreen");
			splash = new NveSplashScreen();
			splash.Show();
		
			InitializeComponent();
			Closing += OnClosingMainWindow;
			this.StateChanged += this.MainWindowStateChangeRaised;

			var vm = ViewModelLocator.Main;
			vm.EventCustomStatusClose += this.OnCustomStatusClose;
			vm.EventCustomStatusShow += this.OnCustomStatusOpen;
			vm.EventShowNuf += this.OnNufMessageShow;
			vm.EventShowAtErrorSummary += this.OnAtErrorSummaryShow;
            vm.EventShowAtFindResults += this.OnAtFindResultsShow;
            vm.EventHideAtFindResults += this.OnAtFindResultsHide;
			vm.EventShowGapTune += this.OnGapTuneShow;
			vm.EventShowIOVarOvrd += this.OnIOVarOvrdShow;
			vm.EventShowAtFind += this.OnAtFindShow;
			vm.EventShowAtLocalVar += this.OnAtLocalVarShow;

			// Recent files are always opened as projects through OpenProjectCommand.
			this.MRUList.MenuClick += (s, e) => { MainWindow_LoadRecent(e.Filepath); };

			// These calls touch the menu items and workspaceDock, so they must come after
			// InitializeComponent.
			SetColorTheme(Properties.Settings.Default.ColorTheme);
			SetScale(Properties.Settings.Default.Scaling);

		}

		//------------------------------------
		// Support for custom chrome actions.
		//------------------------------------
		private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}
        private void CommandBinding_Executed_Minimize(object sender, ExecutedRoutedEventArgs e)
		{
			SystemCommands.MinimizeWindow((Window)this);
		}
		private void CommandBinding_Executed_Maximize(object sender, ExecutedRoutedEventArgs e)
		{
			SystemCommands.MaximizeWindow((Window)this);
		}
		private void CommandBinding_Executed_Restore(object sender, ExecutedRoutedEventArgs e)
		{
			SystemCommands.RestoreWindow((Window)this);
		}
		private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
		{
			SystemCommands.CloseWindow((Window)this);
		}
        private void MainWindowStateChangeRaised(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                // The border thickness and the swap of the maximize and restore buttons follow the
                // window state; this handler and Window_StateChanged both run on each change.
                MainWindowBorder.BorderThickness = new Thickness(8);
                this.windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
                this.windowsChrome.RestoreButton.Visibility = Visibility.Visible;
            }
            else
            {
                MainWindowBorder.BorderThickness = new Thickness(2);
                this.windowsChrome.MaximizeButton.Visibility = Visibility.Visible;
                this.windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
            }
        }

        private void PositionOnScreen()
        {
			//
			//  User control placement on screens with differing scheme scalings
			//	is tricky.
			//
			int dpi = (int)(Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Control Panel\\Desktop\\WindowMetrics", "AppliedDPI", 0)!);
			// AppliedDPI is the user's scaling in dots per inch, so 96 gives 1.0 and 144 gives
			// 1.5. The screen bounds below are in device pixels and are divided by this to compare
			// them with the saved WPF units.
			float DeviceDpi = dpi / 96.0f;
			// The screen is picked from the saved top-left corner, truncated to whole pixels, so a
			// window saved on a second monitor is checked against that monitor.
			System.Drawing.Rectangle mywind = System.Windows.Forms.Screen.GetBounds(new System.Drawing.Point(((int)Properties.Settings.Default.Left), ((int)Properties.Settings.Default.Top)));

			bool LeftExtended = Properties.Settings.Default.Left < (mywind.Left / DeviceDpi);
			bool LeftFits = Properties.Settings.Default.Left + Properties.Settings.Default.Width > (mywind.Right / DeviceDpi);
			bool TopExtended = Properties.Settings.Default.Top < (mywind.Top / DeviceDpi);
			bool TopFits = Properties.Settings.Default.Top + Properties.Settings.Default.Height > (mywind.Bottom / DeviceDpi);
			// The saved placement is restored only when the whole rectangle lies on that one
			// screen; otherwise the XAML defaults stay. Example: a 1920x1080 screen at 1.5 spans
			// 1280x720 units, so a saved Left of 100 with a Width of 1300 reaches 1400 and is
			// rejected.
			if (!LeftExtended && !LeftFits && !TopFits && !TopExtended)
			{
				Top = Properties.Settings.Default.Top;
				Left = Properties.Settings.Default.Left;
				Width = Properties.Settings.Default.Width;
				Height = Properties.Settings.Default.Height;
				// Only Normal or Maximized can come back here, because a minimized window is saved
				// as 0 (Normal) on exit.
				WindowState = (System.Windows.WindowState)Properties.Settings.Default.WindowState;
			}
		}

		//------------------------------------
		// Handle the window events
		//------------------------------------
		/// <summary>
		/// Event handler for mainwindows loaded event.  Use this event for GUI only
		/// initialization, no long blocking tasks allowed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			var vm = ViewModelLocator.Main;
			if (vm != null)
			{
				/* Set up views that default to open. */
				if (vm.OpenStartupViewsCommand.CanExecute(null))
					vm.OpenStartupViewsCommand.Execute(null);

				/* Check for items passed at startup to open. */
				if ((App.ProjectToOpen.Length > 0) || (App.ConfigurationToOpen.Length > 0))
				{
					// The splash is closed before any startup command runs. ContentRendered closes
					// it again for the plain start.
					splash?.Close();
					if (vm.LicenseCheckCommand.CanExecute(null))
						vm.LicenseCheckCommand.Execute(null);

					// Only one startup item is acted on: a project file opens, a GAP DLL creates a
					// project, and the configuration is built only when the project path matches
					// neither and RunConfigurationTool is set.
					if (App.ProjectToOpen.EndsWith(NetsimDataConst.NVEPRJEXT, StringComparison.InvariantCultureIgnoreCase))
					{
						if (vm.OpenProjectCommand.CanExecute(App.ProjectToOpen))
							vm.OpenProjectCommand.Execute(App.ProjectToOpen);
					}
					else if (App.ProjectToOpen.EndsWith(NetsimDataConst.GAPDLLEXT, StringComparison.InvariantCultureIgnoreCase))
					{
						if (vm.CreateProjectCommand.CanExecute(App.ProjectToOpen))
							vm.CreateProjectCommand.Execute(App.ProjectToOpen);
					}
					else if ((App.ConfigurationToOpen.EndsWith(NetsimDataConst.CONFIGEXT, StringComparison.InvariantCultureIgnoreCase)) 
							&& App.RunConfigurationTool && vm.IPCSProjectBuildCommand.CanExecute(App.ConfigurationToOpen))
						vm.IPCSProjectBuildCommand.Execute(App.ConfigurationToOpen);
				}
			}
		}

		/// <summary>
		/// GUI window finished loading.   Proceed now with loading any
		/// open requests or auto-open processing.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_ContentRendered(object sender, EventArgs e)
		{
			splash?.Close();

			/* Minimized Windows startup processing */
			if (App.StartMinimized)
				WindowState = WindowState.Minimized;

			/* Start a server if requested */
			if (App.StartServer && ViewModelLocator.DlgNveServer.StartCommand.CanExecute(null))
				ViewModelLocator.DlgNveServer.StartCommand.Execute(null);
		}

		/// <summary>
		/// Handler when the user is about to close the window so
		/// we may get a chance to make sure things are cleaned up
		/// to have a graceful and proper app exit.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnClosingMainWindow(object sender, CancelEventArgs e)
		{
			int nDoNotSaveState = 0;  // off
			var vm = ViewModelLocator.Main;

			// Give the overall GUI a chance to allow a shutdown,  
			if ((vm != null) && (!vm.ConfirmAppExit()))
			{
				// Cancelling here returns before anything is closed or saved.
				e.Cancel = true;
				return;
			}

			// AvalonDock doesn't close floating windows when the main window
			// is closing.  To avoid the frustration with closing floating
			// child windows at shutdown,  do that here.
			this.workspaceDock.FloatingWindows.ToList().ForEach(floatingWindow =>
			{
				floatingWindow.Close();
			});

			//
			//  Save the user settings for the app
			Properties.Settings.Default.ColorTheme = ColorThemeSetting;
			Properties.Settings.Default.Scaling = ScalingSetting;

			// A minimized exit is stored as Normal so the next start is not minimized;
			// App.StartMinimized is the only path to a minimized start.
			if (this.WindowState == System.Windows.WindowState.Minimized)
				Properties.Settings.Default.WindowState = 0;
			else
				Properties.Settings.Default.WindowState = (int)this.WindowState;

			/* Remember where the user left the app rather than how
			 * the app looks like on exit.   Move from minimize or
			 * maximize state back to normal.
			 */
			if ((nDoNotSaveState != 0) || (Properties.Settings.Default.WindowState == (int)System.Windows.WindowState.Maximized))
			{
				Properties.Settings.Default.Top = RestoreBounds.Top;
				Properties.Settings.Default.Left = RestoreBounds.Left;
				Properties.Settings.Default.Height = RestoreBounds.Height;
				Properties.Settings.Default.Width = RestoreBounds.Width;
			}
			else
			{
				Properties.Settings.Default.Top = Top;
				Properties.Settings.Default.Left = Left;
				Properties.Settings.Default.Height = Height;
				Properties.Settings.Default.Width = Width;
			}

			Properties.Settings.Default.Save();

			//
			//  View model cleanup
			//
			vm?.Cleanup();
		}

		/// <summary>
		/// Mouse click event handler to load a Project from MRU file list.
		/// </summary>
		/// <param name="filePath">File name associated with the requested menu item.</param>
		private static void MainWindow_LoadRecent(string filePath)
		{
			var vm = ViewModelLocator.Main;
			if (vm != null)
			{
				if (vm.OpenProjectCommand.CanExecute(filePath))
					vm.OpenProjectCommand.Execute(filePath);
			}
		}

		private void OptionScale_Click(object sender, RoutedEventArgs e)
		{
			if (sender is MenuItem item)
				SetScale(item.Header.ToString());
		}

		private void SetScale(string scaling)
		{
			var vm = ViewModelLocator.Main;
			
			//  Menu bar UI
			OptionSmall.IsChecked = false;
			OptionMedium.IsChecked = false;
			OptionLarge.IsChecked = false;
			OptionXLarge.IsChecked = false;
			ScalingSetting = scaling;
			// The keys must match the Scaling menu headers exactly. Any other value, including an
			// old saved one, becomes Large (1.0) and is saved as Large.
			switch (scaling)
			{
				case "Small":
					this.OptionSmall.IsChecked = true;
					vm.SetScale(0.75d);
					// Stored as a double so XAML bindings on View_Scale get a numeric scale.
					Application.Current.Resources["View_Scale"] = (double)0.75;
					break;
				case "Medium":
					this.OptionMedium.IsChecked = true;
					vm.SetScale(0.87d);
					Application.Current.Resources["View_Scale"] = (double)0.87;
					break;
				case "Large":
					this.OptionLarge.IsChecked = true;
					vm.SetScale(1.0d);
					Application.Current.Resources["View_Scale"] = (double)1.0;
					break;
				case "Extra Large":
					this.OptionXLarge.IsChecked = true;
					vm.SetScale(1.33d);
					Application.Current.Resources["View_Scale"] = (double)1.33;
					break;
				default:
					ScalingSetting = "Large";
					this.OptionLarge.IsChecked = true;
					vm.SetScale(1.0d);
					Application.Current.Resources["View_Scale"] = (double)1.0;
					break;
			}
		}

		private void OptionColor_Click(object sender, RoutedEventArgs e)
		{
			if (sender is MenuItem item)
				SetColorTheme(item.Header.ToString());
		}

		private void SetColorTheme(string theme)
		{
			try
			{
				// The theme name is used as given in the path, e.g. "Dark" becomes
				// "/Skins/DarkBrushes.xaml".
				string skinPath = "/Skins/" + theme + "Brushes.xaml";


				// Setting Source loads the file at once, so an unknown theme name throws here
				// rather than later.
				ResourceDictionary brushes = new ResourceDictionary() { Source = new Uri(skinPath, UriKind.Relative) };
				if (brushes != null)
				{
					// Slot 0 of the merged dictionaries is reserved for the brush dictionary;
					// other dictionaries must sit after it. If the list is empty, RemoveAt throws
					// and the catch falls back to Light.
					Application.Current.Resources.MergedDictionaries.RemoveAt(0);
					Application.Current.Resources.MergedDictionaries.Insert(0, brushes);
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
			catch (System.Exception)
			{
				// On any failure the stored setting and the check marks fall back to Light.
				ColorThemeSetting = "Light";
			}

			SetThemeCheck(ColorThemeSetting);
			SetAvalonDockTheme(ColorThemeSetting);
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
				default:
					OptionColorLight.IsChecked = true;
					OptionColorDark.IsChecked = false;
					OptionColorKhaki.IsChecked = false;
					break;
			}
		}

		private void SetAvalonDockTheme(string theme)
		{
			// The override is removed first so the Add below does not fail on a duplicate key when
			// switching themes; Khaki adds none and keeps the VS2010 tab colours.
			if (this.workspaceDock.Resources.Contains(ResourceKeys.DocumentWellTabSelectedActiveBackground))
				this.workspaceDock.Resources.Remove(ResourceKeys.DocumentWellTabSelectedActiveBackground);

			switch (theme)
			{
				case "Dark":
					try
					{
						// Make sure the active group brush is visible on the selected tab;  otherwise it is black.
						this.workspaceDock.Resources.Add(ResourceKeys.DocumentWellTabSelectedActiveBackground, this.FindResource("Brush_BackgroundStatus"));
						var theme1 = new Vs2013DarkTheme();
						this.workspaceDock.Theme = theme1;
					}
					catch (Exception)
					{ }
					break;
				case "Khaki":
					try
					{
						var theme2 = new VS2010Theme();
						this.workspaceDock.Theme = theme2;
					}
					catch (Exception)
					{ }
					break;
				default:
					try
					{
						// Make sure the active group brush is visible on the selected tab;  otherwise it is white.
						this.workspaceDock.Resources.Add(ResourceKeys.DocumentWellTabSelectedActiveBackground, this.FindResource("Brush_BackgroundStatus"));

						var theme0 = new Vs2013LightTheme();
						this.workspaceDock.Theme = theme0;
					}
					catch (Exception)
					{ }
					break;
			}
		}

		/// <summary>
		/// Handling to close the CustomStatus dialog
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnCustomStatusClose(object sender, EventArgs e)
		{
			ViewService.CloseCustomStatus();
		}

		/// <summary>
		/// Handling to show/open the CustomStatus dialog
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnCustomStatusOpen(object sender, EventArgs e)
		{
			// DataContext is ViewModelLocator.Main by the XAML, so the scale is copied when the
			// dialog opens; later scale changes do not reach an open dialog.
			var vm = (((MainViewModel)DataContext).CustomStatusViewModel);

			MainViewModel mainVM = ViewModelLocator.Main;
			if (mainVM != null)
			{
				vm.TransformScale = mainVM.TransformScale;
			}

			ViewService.ShowCustomStatus(this, (CustomStatusViewModel)vm);
		}

		/// <summary>
		/// Handler for informing the user of project emergencies (Nuf Channel).
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnNufMessageShow(object sender, EventArgs e)
		{
			// Determine structure type.
			NufMessageEventArgs nufArg = (NufMessageEventArgs)e;

			// Take action based on message type.
			ViewService.ShowNuf(this, nufArg.Level, nufArg.Title, nufArg.Message, nufArg.TimeOutSec);
		}

		/// <summary>
		/// Handler for the Automation syntax error window (modeless dialog).
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAtErrorSummaryShow(object sender, EventArgs e)
		{
			// Take action based on user request.
			ViewService.ShowAtErrorSummary(this);
		}

		/// <summary>
		/// Handler for the Automation find results window (Find/Find-Replace Tool).
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAtFindResultsShow(object sender, EventArgs e)
		{
			// Take action based on user request.
			ViewService.ShowAtFindResults(this);
		}

        /// <summary>
        /// Handler for hiding the Automation find results window (Find/Find-Replace Tool).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAtFindResultsHide(object sender, EventArgs e)
        {
            // Take action based on user request.
            ViewService.HideAtFindResults();
        }

        /// <summary>
        /// Handler for the Gap Tuning window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGapTuneShow(object sender, EventArgs e)
		{
			// Take action based on user request.
			ViewService.ShowGapTune(this);
		}

		/// <summary>
		/// Handler for the I/O Variable Override window.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnIOVarOvrdShow(object sender, EventArgs e)
		{
			// Take action based on user request.
			ViewService.ShowIOVarOvrd(this);
		}

		/// <summary>
		/// Handler for the Automation find (Find/Find-Replace Tool) dialog.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAtFindShow(object sender, EventArgs e)
		{
			// Take action based on user request.
			ViewService.ShowAtFind(this);
		}

		/// <summary>
		/// Handler for the Automation Local Variables (Invoke External Tool) dialog.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAtLocalVarShow(object sender, EventArgs e)
		{
			// Take action based on user request.
			ViewService.ShowAtLocalVar(this);
		}


		//------------------------------------
		// Handle the window and dock events
		//------------------------------------
		/// <summary>
		/// Anytime AvalonDock makes a change we need to confirm the 
		/// floating window properties are correct.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DockingManager_LayoutUpdated(object sender, EventArgs e)
		{
			double transformScale = (DataContext as MainViewModel).TransformScale;

			// Ensure all of our floating windows are set out as expected
			foreach (LayoutContent layoutContent in ((ILayoutElement)workspaceDock.Layout).Descendents().OfType<LayoutContent>())
			{
				if (layoutContent.Content is WorkspaceViewModel viewModel)
				{
					// Only floating content takes the user scale; docked content is always reset
					// to 1.0 when it is docked again.
					viewModel.TransformScale = layoutContent.IsFloating ? transformScale : 1.0;
				}
			}

			workspaceDock.FloatingWindows.ToList().ForEach(floatingWindow =>
			{
				// Cannot have windows belonging to windows.
				if (floatingWindow.Owner != null)
				{
					// Realize the window will no longer have a owner so do some setup.
					floatingWindow.OwnedByDockingManagerWindow = false;
					floatingWindow.Owner = null;

					// Allow window on the task bar.
					floatingWindow.ShowInTaskbar = true;

					if (floatingWindow.Model is LayoutDocumentFloatingWindow floatingDocWindow)
					{
						// A document window title is based on the internals of the document itself.
						floatingWindow.Title = floatingDocWindow?.Root?.ActiveContent?.Title ?? "";
					}
				}
			});
		}

		private void OptionAdvanced_Click(object sender, RoutedEventArgs e)
		{
			this.MainTreeView.ClearSelectedItem();
		}

		private void MenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
		{

		}

		private void TabsToFront_Click(object sender, RoutedEventArgs e)
		{
			// The main window takes focus last, so it ends up active after each floating window
			// has been focused.
			this.workspaceDock.FloatingWindows.ToList().ForEach(floatingWindow => { floatingWindow.Focus(); });
			this.Focus();
		}
		private void Window_SourceInitialized(object sender, EventArgs e)
		{
			// Runs before the window is first shown, so the restored bounds are in place before
			// anything is drawn.
			PositionOnScreen();
		}
		private void Window_StateChanged(object sender, EventArgs e)
		{
			if (this.WindowState == WindowState.Maximized)
			{
				// If exiting anything but NORMAL,  the border style needs these lines.
				WindowStyle = System.Windows.WindowStyle.SingleBorderWindow;
				WindowStyle = System.Windows.WindowStyle.None;
			}
		}
	}
}
