using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Shell;
using nVe.ViewModel;
using nVe.Views;

namespace nVe
{
    /// <summary>
    /// nVe Server entry: one instance per user. "-min" on the command line starts the window minimized.
    /// </summary>
    public partial class App : Application, ISingleInstanceApp
    {
        private const string Unique = "nVeServer_Unique_Application_String";

        public static bool StartMinimized { get; set; } = false;

        [STAThread]
        public static void Main()
        {
            if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
            {
                var application = new App();
                application.InitializeComponent();
                application.Run();

                SingleInstance<App>.Cleanup();
            }
        }

        /// <summary>
        /// A second launch brings the running server's window forward.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            if (MainWindow.WindowState == WindowState.Minimized)
            {
                MainWindow.WindowState = WindowState.Normal;
            }
            MainWindow.Activate();
            return true;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            foreach (string arg in e.Args)
            {
                if (arg.Equals("-min", StringComparison.InvariantCultureIgnoreCase))
                {
                    StartMinimized = true;
                }
            }

            MainWindow = new MainWindow { DataContext = ViewModelLocator.Main };
            MainWindow.Show();
        }
    }
}
