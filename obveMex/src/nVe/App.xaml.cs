using Microsoft.ApplicationInsights.DataContracts;
using nVe.Properties;
using GalaSoft.MvvmLight.Threading;
using nVe.Views;
using nVe.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Shell;
using nVe.Utils;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Interop;
using CommunityToolkit.Mvvm.DependencyInjection;
using nVe.Telemetry;

namespace nVe
{
    public partial class App : Application, ISingleInstanceApp
    {
        const string Unique = "obveMex_Unique_Application_String_xxx";

        MainWindow mainWindow;

        [STAThread]
        public static void Main()
        {
            // Only the first running instance builds and runs the App; later launches return from
            // Main without showing a window.
            if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
            {
                var application = new App();

                application.InitializeComponent();
                application.Run();

                // Allow single instance code to perform cleanup operations
                SingleInstance<App>.Cleanup();
            }
        }

        /// <summary>
        /// Arguments passed on by later launches are ignored.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            return true;
        }

        static App()
        {
            // Initialize/Setup dispatcher helper class
            DispatcherHelper.Initialize();

            // Register handler for button clicks to check IsDefault clicks
            EventManager.RegisterClassHandler(typeof(Button), ButtonBase.ClickEvent,
                new RoutedEventHandler(GenericButtonClickHandler));
        }

        /// <summary>
        /// Registered as a class handler, so it runs for every Button in the process.
        /// </summary>
        static void GenericButtonClickHandler(object sender, RoutedEventArgs e)
        {
            // Check the source of the routed event as we can only
            // handle buttons.
            Button b = sender as Button;
            if (b == null) return;

            // Focus default buttons when they are clicked
            if (b.IsDefault)
                b.Focus();
        }

        public static bool ProjectRunOnOpen { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Forces software rendering for the whole process. It is set before base.OnStartup
            // raises Startup, so the main window is created under this mode.
            RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            base.OnStartup(e);
        }

        #region Events

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            mainWindow = new MainWindow();
            // The toolbar starts at real time with the default single-step size.
            ViewModelLocator.ToolBarRun.InitRunSpeed();
            mainWindow.Closed += MainWindow_Closed;
            mainWindow.Show();
        }

        /// <summary>
        /// GetService returns null when no telemetry was registered, hence the null check.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            var telemetry = Ioc.Default.GetService<ITelemetry>();
            telemetry?.Dispose();
        }

        #endregion
    }
}
