/*
 * Starts the WPF application as a single process instance, loads the native library through
 * NVWFLoadDLL with a log file, turns command-line arguments into static startup settings, and then
 * shows the main window. Main lets only the first launch build and run App. Arguments from later
 * launches are delivered to the running instance through SignalExternalCommandLineArgs, which maps
 * a command word to shutdown, snapshot load or save, and script-run actions on the shared view
 * models from ViewModelLocator. Unhandled exceptions are logged and reported to telemetry, and the
 * telemetry service is disposed when Run returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shell;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using log4net;
using GalaSoft.MvvmLight.Threading;
using VWF;
using nVe.Utility;
using nVe.Utils;
using nVe.ViewModel;
using nVe.Views;
using DialogIcon = nVe.ViewModel.Dialogs.DIALOG_ICON;
using CommunityToolkit.Mvvm.DependencyInjection;
using nVe.Telemetry;
using Microsoft.ApplicationInsights.DataContracts;
using VWF.AT;
using VWF.AT.Config;
using VWF.AT.Commands;

namespace nVe
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, Microsoft.Shell.ISingleInstanceApp
    {
        /// <summary>
        /// Logger named after the App type, which is the declaring type of the static initializer.
        /// It is public and static so it serves as the application-wide log.
        /// </summary>
        public static readonly ILog AppLog = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Path of a project to open at startup, empty when none is given. A project-extension
        /// argument sets it as a full path and a GAPDLLEXT argument sets it as typed. When several
        /// arguments match, the last one wins.
        /// </summary>
        public static string ProjectToOpen { get; set; } = string.Empty;

        /// <summary>
        /// Full path of a configuration file named on the command line. It stays empty when none
        /// was given.
        /// </summary>
        public static string ConfigurationToOpen { get; set; } = string.Empty;

        /// <summary>
        /// Set by the -c argument. Along with StartMinimized (-min) and StartServer (-server),
        /// Application_Startup turns these flags on and never clears them.
        /// </summary>
        public static bool RunConfigurationTool { get; set; } = false;

        public static bool StartMinimized { get; set; } = false;
        public static bool StartServer { get; set; } = false;

        /// <summary>
        /// Holds the window created at the end of Application_Startup, after all arguments have
        /// been parsed.
        /// </summary>
        private MainWindow mainWindow;
        
        /// <summary>
        /// Key passed to SingleInstance. Every launch must pass the same string to be recognised as
        /// the same application.
        /// </summary>
        private const string Unique = "nVe_Unique_Application_String";
       
        /// <summary>
        /// The static constructor runs before Main, because Main is a static member of this class.
        /// So the dispatcher helper and the button class handler are in place before any window
        /// exists.
        /// </summary>
        static App()
        {
            DispatcherHelper.Initialize();
            // Make sure that whenever a default button is clicked that it is focused
            // so that focus policy is upheld
            EventManager.RegisterClassHandler(typeof(Button), ButtonBase.ClickEvent, new RoutedEventHandler(GenericButtonClickHandler));
        }

        /// <summary>
        /// Class handler for every Button click. Senders that are not Buttons return early, and
        /// buttons that are not default are left alone.
        /// </summary>
        private static void GenericButtonClickHandler(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;

            if (button == null)
            {
                return;
            }

            if (button.IsDefault)
            {
                button.Focus();
            }
        }

        /// <summary>
        /// WPF requires the UI thread to be in a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Only the first launch gets true here and builds the application. A later launch
            // skips the whole block, and its arguments are delivered to the running instance
            // through SignalExternalCommandLineArgs.
            if (Microsoft.Shell.SingleInstance<App>.InitializeAsFirstInstance(Unique))
            {
                // Call custom application logic.
                var application = new App();

                application.InitializeComponent();

                // Run blocks until the application shuts down, so the cleanup below runs only
                // then. It never runs when the process ends through Environment.Exit.
                application.Run();

                // Cleanup to the Single Instance Shared Service.
                Ioc.Default.GetService<ITelemetry>()?.Dispose();
                Microsoft.Shell.SingleInstance<App>.Cleanup();
            }

        }

        /// <summary>
        /// Set by a -r argument. ProjectRunMinutes holds the number that follows it and stays 0
        /// when none is given or the number does not parse.
        /// </summary>
        public static bool ProjectRunOnOpen { get; set; }

        public static int ProjectRunMinutes { get; set; }

        /// <summary>
        /// The high word of RenderCapability.Tier is the rendering tier, and 0 means no hardware
        /// acceleration. For example, a Tier of 0x00020000 shifts to 2 and keeps hardware
        /// rendering.
        /// </summary>
        public static bool ForceSoftwareRendering => (RenderCapability.Tier >> 16) == 0;

        protected override void OnStartup(StartupEventArgs e)
        {
            // This is set before base.OnStartup raises the Startup event, so windows created by
            // startup handlers already use software-only rendering.
            if (ForceSoftwareRendering)
            {
                RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }

            base.OnStartup(e);
        }

        /// <summary>
        /// A context menu opens outside the scaled window, so it takes the user scale itself
        /// (Options > Scaling), as TransformScaleContext gives it.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // A new transform replaces any earlier one each time the menu opens. So a scale of 1.5
            // always gives 1.5 by 1.5, instead of compounding.
            double scale = ViewModelLocator.Main.TransformScaleContext;
            ((ContextMenu)sender).LayoutTransform = new ScaleTransform(scale, scale);
        }

		private void Application_Startup(object sender, StartupEventArgs e)
		{
		    AppLog.Info("Application Startup");

            // Add the event handler for handling unhandled exceptions to the event.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionOccured);

			AppLog.Info("Starting App");

			// Write System info to log for system status
			LogMachineDetails();

            // These values are passed to the native loader. The version reads as the file version,
            // then " Build: ", then the assembly version.
            string title = nVe.Utils.NveAppAttributes.Title;
            string version = nVe.Utils.NveAppAttributes.FileVersion + " Build: " + nVe.Utils.NveAppAttributes.AssemblyVersion;
            string product = nVe.Utils.NveAppAttributes.ProductName;

            string load_error = "";

            try
			{
				string data_directory = VWF.NveDataConst.NveAppDataLocation;
				// Make a copy of any existing log file
				if (File.Exists(Path.Combine(data_directory, "nVe.log")))
				{
					try
					{
						File.Copy(Path.Combine(data_directory, "nVe.log"), Path.Combine(data_directory, "nVe.bak.log"), true);
						// Not critical if this fails
					}
					catch (Exception)
					{}
				}

				// A false return means the library loaded but rejected this application. The error
				// is logged and shown, and the process exits with code 0 without creating a
				// window.
				if (!NativeMethodAccessors.NVWFLoadDLL(Path.Combine(data_directory, "nVe.log"), title, version, product, (int)NetsimDataConst.NVELOGLEVEL))
				{
					load_error = " vwfLib.dll is incompatible with this application!";
					AppLog.Error(load_error);
					MessageBox.Show("nVe Startup Error: " + load_error, "nVe Error", MessageBoxButton.OK, MessageBoxImage.Error);
					Environment.Exit(0);
				}
			}
			catch (DllNotFoundException dllnfe)
			{
				// most likely either the DLL can't be loaded (or doesn't exist) or it isn't compatable with the App
				load_error = dllnfe.Message;
				// A missing or unloadable library surfaces as DllNotFoundException. Other
				// exception types from the load are not caught here.
				AppLog.Error(load_error);
				MessageBox.Show("nVe Startup Error: " + load_error, "nVe Error", MessageBoxButton.OK, MessageBoxImage.Error);
				Environment.Exit(0);
			}

            // Each argument takes the first check it matches, in order. Extensions are matched
            // with Contains, so a path holding the extension anywhere counts. A later matching
            // argument overwrites an earlier one.
            foreach(var arg in e.Args)
            {
                if (arg.Contains("." + NetsimDataConst.NVEPRJEXT, StringComparison.InvariantCultureIgnoreCase))
                {
                    if(File.Exists(arg))
                    {
                        // Stored as a full path so that later use does not depend on the current
                        // directory.
                        ProjectToOpen = new FileInfo(arg).FullName;
                    }
                    else
                    {
                        // A missing project file stops startup with exit code 0, while a missing
                        // configuration file below exits with -1.
                        MessageBox.Show($"{arg} specified on the command line doesn't exist", "nVe Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        Environment.Exit(0);
                    }        
                }
                  
                else if (arg.Contains("." + NetsimDataConst.GAPDLLEXT, StringComparison.InvariantCultureIgnoreCase))
                {
                    // GAPDLLEXT arguments are stored as typed, without an existence check or path
                    // expansion.
                    ProjectToOpen = arg;
                }

                else if (arg.Contains("." + NetsimDataConst.CONFIGEXT, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (File.Exists(arg))
                    {
                        ConfigurationToOpen = new FileInfo(arg).FullName;
                    }
                    else
                    {
                        MessageBox.Show($"{arg} specified on the command line doesn't exist", "nVe Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        Environment.Exit(-1);
                    }
                }
                                        
                else if (arg.StartsWith("-r", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Any argument that starts with -r lands here, so "-r" alone only sets the run
                    // flag.
                    ProjectRunOnOpen = true;
                    // We need to check if there is a time after the "-r";
                    // e.g. "-r15" would be saying run for 15 minutes
                    if (!arg.Equals("-r", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Remove(0, 2) strips the prefix. "-r15" gives "15" and a 15-minute run,
                        // while "-rx" fails to parse and leaves ProjectRunMinutes unchanged.
                        if (int.TryParse(arg.Remove(0, 2), out int runMinutes))
                        {
                            ProjectRunMinutes = runMinutes;
                        }
                    }
                }
                    
                else if (arg.Equals("-c", StringComparison.InvariantCultureIgnoreCase))
                {
                    RunConfigurationTool = true;
                }
                else if (arg.Equals("-min", StringComparison.InvariantCultureIgnoreCase))
                {
                    StartMinimized = true;
                }
                else if (arg.Equals("-server", StringComparison.InvariantCultureIgnoreCase))
                {
                    StartServer = true;
                }
                else if (arg.Equals("shutdown", StringComparison.CurrentCultureIgnoreCase) || arg.Equals("-shutdown", StringComparison.CurrentCultureIgnoreCase))
                {
                    // On the first instance, a shutdown argument exits before any window exists.
                    // An already running instance handles the same word in
                    // SignalExternalCommandLineArgs.
                    Environment.Exit(0);
                }
            }

            // Created only after every argument is parsed, so the static startup settings are in
            // place when the window is built.
            mainWindow = new MainWindow();
            mainWindow.Show();
		}

        private void UnhandledExceptionOccured(object sender, UnhandledExceptionEventArgs args)
        {
	        // This path is only shown to the user; this handler does not write to it.
	        string errorReportFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"nVe", "log.txt");
            Exception e = (Exception)args.ExceptionObject;
            AppLog.Fatal("Application has crashed", e);
            // The telemetry service may be absent, so each call is null-conditional. It is
            // disposed right after the crash is reported.
            var telemetry = Ioc.Default.GetService<ITelemetry>();
            telemetry?.UnhandledException(e);
            telemetry?.Dispose();
            MessageBox.Show($"Something has gone terribly wrong and the application must close. Please find a report on the issue at: {errorReportFilePath}.{Environment.NewLine}If the problem persists, please contact Obtanix, Inc. at netsim@obtanix.com.");
		}

		/// <summary>
		/// Method will log specific information about the computer this instance of nVe is running on.
		/// </summary>
		private static void LogMachineDetails()
		{
			// Any failure while reading computer details is caught and only a message is shown.
			// Startup carries on afterwards.
			try
			{
				// Instantiate a new computer information container.
				// Should a hardware failure require this application to
				// thurrow an exception, this step is responsible.
				Microsoft.VisualBasic.Devices.ComputerInfo ci = new Microsoft.VisualBasic.Devices.ComputerInfo();
				// TotalPhysicalMemory is in bytes and is logged unformatted, for example "RAM:
				// 17179869184".
				string systemDetails = "OS: " + ci.OSPlatform + " v" + ci.OSVersion + Environment.NewLine + ci.OSFullName + Environment.NewLine +
									   string.Format("RAM: {0}{1}", ci.TotalPhysicalMemory, Environment.NewLine) + "Language: " + ci.InstalledUICulture.EnglishName;

				AppLog.Info(systemDetails);
			}
			catch
			{
				MessageBox.Show("Windows Management Instrumentation (WMI) is most likely corrupt and application will not run.");
			}
		}

        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // A telemetry event is recorded for every forwarded launch, before any argument
            // checks.
            var telemetry = Ioc.Default.GetService<ITelemetry>();
            telemetry?.GenericEvent("Another instance was commanded to open");

            // This instance cannot serve null arguments or a missing main view model. It tells the
            // user to retry and exits with code 0.
            if(args == null || ViewModelLocator.Main == null)
            {
                MessageBox.Show($"Previous nVe instance did not shutdown correctly. Try again.", "nVe Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Environment.Exit(0);
            }

            // Set only when no command below matches. It decides whether the window is brought
            // forward.
            bool empty_or_unknown = false;

            // Check for -shutdown as a special case before we handle other arguements
            if (args.Count == 2 &&
                (args[1].Equals("shutdown", StringComparison.InvariantCultureIgnoreCase) || args[1].Equals("-shutdown", StringComparison.InvariantCultureIgnoreCase))
                )
            {
                // The shutdown steps run in this order. First a running AT script is stopped, then
                // run speed is reset and the run is paused. Finally the close request is flagged
                // before the project is closed and shut down.
                var atvm = ViewModelLocator.AT;
                if (ATViewModel.SR?.Running == true && atvm.StopCommand.CanExecute(null))
                {
                    atvm.StopCommand.Execute(null);
                }

                ViewModelLocator.ToolBarRunCommands.InitRunSpeed();     // set run speed = realtime

                if (ViewModelLocator.Main.PauseCommand.CanExecute(null))
                {
                    ViewModelLocator.Main.PauseCommand.Execute(null);
                }

                ViewModelLocator.Main.CloseNveRequest = true;
                ViewModelLocator.Main.CloseProjectAfterShutdown();
                ViewModelLocator.Main.ShutdownProject();
            }
            else if (args.Count == 3 &&
                     args[1].Equals("-load", StringComparison.InvariantCultureIgnoreCase))
            {
                // Load and save act only when the native status is Initialized; otherwise nothing
                // happens and true is still returned. The -loadq and -saveq forms differ from
                // -load and -save only in the last argument passed.
                if (NativeMethodAccessors.GetNveStatus() == NveStatus.Initialized)
                {
                    ViewModelLocator.Main.RestoreSnap(args[2], false, -1, false);
                }
            }
            else if (args.Count == 3 &&
                     args[1].Equals("-loadq", StringComparison.InvariantCultureIgnoreCase))
            {
                if (NativeMethodAccessors.GetNveStatus() == NveStatus.Initialized)
                {
                    ViewModelLocator.Main.RestoreSnap(args[2], false, -1, true);
                }
            }
            else if (args.Count == 3 &&
                     args[1].Equals("-save", StringComparison.InvariantCultureIgnoreCase))
            {
                if (NativeMethodAccessors.GetNveStatus() == NveStatus.Initialized)
                {
                    ViewModelLocator.Main.SaveSnapIC(args[2], false, false);
                }
            }
            else if (args.Count == 3 &&
                     args[1].Equals("-saveq", StringComparison.InvariantCultureIgnoreCase))
            {
                if (NativeMethodAccessors.GetNveStatus() == NveStatus.Initialized)
                {
                    ViewModelLocator.Main.SaveSnapIC(args[2], false, true);
                }
            }
            else if ((args.Count == 3 || args.Count == 4) &&
                     args[1].Equals("-at", StringComparison.InvariantCultureIgnoreCase))
            {
                // -at also requires that the AT status is not Finished. An optional fourth
                // argument names the log file.
                if (NativeMethodAccessors.GetNveStatus() == NveStatus.Initialized)
                {
                    if (NativeMethodAccessors.GetAtStatus() != NveStatus.Finished)
                    {
                        HandleAT(args);
                    }
                }
            }
            else if ((args.Count == 3 || args.Count == 4) &&
                     args[1].Equals("-atq", StringComparison.InvariantCultureIgnoreCase))
            {
                if (NativeMethodAccessors.GetNveStatus() == NveStatus.Initialized)
                {
                    // This is the only path that returns false, and only when HandleATQuiet
                    // refuses to start the script. When the AT status is Finished, nothing runs
                    // and true is returned.
                    if (NativeMethodAccessors.GetAtStatus() != NveStatus.Finished && !HandleATQuiet(args))
                    {
                        return false;
                    }
                }
            }
            else if (args.Count == 2 &&
                     args[1].Equals("-ats", StringComparison.InvariantCultureIgnoreCase))
            {
                // -ats stops a running script through the headless stop, and does nothing when no
                // script is running.
                ScriptRunner sr = ScriptRunner.Instance;
                if (sr.Running)
                {
                    sr.HandleStopHeadless();
                }
            }
            else
            {
                // Something outside the App sent in an arguement, but we didn't understand it
                empty_or_unknown = true;
            }

            if (empty_or_unknown)
            {
                // A minimized window is restored first, then activated, and a notice is shown.
                BringWindowToForeground();
                // if empty or unknown arguements, for what ever reason, we still
                // need to bring the present instance to the front.
                if (MainWindow != null)
                {
                    this.MainWindow.Activate();
                    ViewModelLocator.Main?.ShowOkDialog("nVe", "nVe already running. Switching to active instance", DialogIcon.Info );
                }
            }

            // add one second to stop performance issue on Modelica Dymola DLLs from locking up nVe
            // not needed in Visual Studio runs
            System.Threading.Thread.Sleep(1000);
            // Every path except a refused -atq reaches this return after the one-second pause.
            return true;

        }

        /// <summary>
        /// Runs a script through the AT view model. args[2] must be an existing file, and headless
        /// mode is switched on before the AT view is shown. The file is then opened and run if the
        /// commands allow it.
        /// </summary>
        private static void HandleAT(IList<string> args)
        {
            if (!File.Exists(args[2]))
            {
                return;
            }

            ViewModelLocator.AT.RunHeadless = true;
            ViewModelLocator.Main.ShowATCommand.Execute(null);
            if (ViewModelLocator.AT?.OpenFileCommand.CanExecute(args[2]) == true)
            {
                ViewModelLocator.AT.OpenFileCommand.Execute(args[2]);
                if (ViewModelLocator.AT.RunCommand.CanExecute(args[2]))
                {
                    if (args.Count == 4)
                    {
                        // "report" becomes "report.rtf". "Report.RTF" is kept as is, because the
                        // check ignores case.
                        if (args[3].EndsWith(".rtf", StringComparison.CurrentCultureIgnoreCase))
                        {
                            ViewModelLocator.AT.LogFile = args[3];
                        }
                        else
                        {
                            ViewModelLocator.AT.LogFile = args[3] + ".rtf";
                        }
                    }
                    ViewModelLocator.AT.RunCommand.Execute(args[2]);
                }
            }
        }

        /// <summary>
        /// Runs a script through Config and ScriptRunner without the AT view. Returns false when
        /// the file is missing or a script is already running, and true once the run has started.
        /// </summary>
        private static bool HandleATQuiet(IList<string> args)
        {
            Config config = Config.Instance;
            if (!File.Exists(args[2]))
            {
                return false;
            }

            FileInfo script_file_info = new FileInfo(args[2]);

            ScriptParser sp = new ScriptParser();
            ScriptRunner sr = ScriptRunner.Instance;

            if (sr.Running)
            {
                return false;
            }
            // Set only after both refusal checks, so a refused request leaves the runner's setting
            // untouched.
            sr.BypassMessageBox = true;
            bool valid = false;
            bool edit = false;
            ScriptParser.FileUpdateType updates = ScriptParser.FileUpdateType.None;
            sp.OpenFile(args[2], ref valid, ref edit, ref updates);
            // The parsed commands are copied and stored in Config under the file name without its
            // folder. That name is the key used by the calls that follow, and SetScript pairs it
            // with the full path.
            CommandList cl = Config.CopyCommandVec(sp.Commands);
            config.UpdateScriptNoSubs(script_file_info.Name, cl);
            config.UpdateScript(script_file_info.Name, cl); // UpdateScript = ValidateScript + UpdateScriptNoSubs
            config.SetScript(script_file_info.Name, args[2]);
            config.UpdateScriptInstruction(0);
            sr.StartRunning(false, false, true);
            return true;
        }

        /// <summary>
        /// Only changes a minimized window back to Normal; the caller handles activation.
        /// </summary>
        private void BringWindowToForeground()
        {
            if (MainWindow?.WindowState == WindowState.Minimized)
            {
                MainWindow.WindowState = WindowState.Normal;
            }
        }

    }
}
