using System;
using System.Windows;
using CommunityToolkit.Mvvm.DependencyInjection;
using IPMaintenance;
using nVe.Telemetry;
using nVe.Views;

namespace nVe
{
    /// <summary>
    /// With arguments (command ip mask [adapter]) the address is added or deleted by the command
    /// line and the process ends with its code; without, the main window opens.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args.Length > 0) {
                // Error dialogs open and close before any main window, so only Shutdown ends the run.
                ShutdownMode = ShutdownMode.OnExplicitShutdown;
                Environment.ExitCode = CommandLine.CmdLineProcessor(Arg(e, 0), Arg(e, 1), Arg(e, 2), Arg(e, 3));
                Shutdown(Environment.ExitCode);
                return;
            }
            new MainWindow().Show();
        }

        /// <summary>
        /// A missing argument is empty: an empty ip or mask fails its check, an empty adapter
        /// matches every adapter.
        /// </summary>
        private static string Arg(StartupEventArgs e, int index)
        {
            return index < e.Args.Length ? e.Args[index] : string.Empty;
        }

        /// <summary>
        /// Disposing the telemetry sends the program's Closed event.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            Ioc.Default.GetService<ITelemetry>()?.Dispose();
        }
    }
}
