using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;

using MvvmDialogs;

using zenvoLin.Telemetry;
using zenvoLin.ViewModel.Dialogs;

using System.Diagnostics;

namespace zenvoLin.ViewModel
{
    /// <summary>
    /// This class implements the view model locator for the system.
    /// </summary>
    public class ViewModelLocator
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
        }

        /// <summary>
        /// A static constructor is guaranteed to run only once, before any instance of its class is created or any static members are referenced.
        /// </summary>
        static ViewModelLocator()
        {
            // Registrations are built once and handed to Ioc.Default. Every static property below
            // resolves from that single provider.
            var serviceCollection = new ServiceCollection();

            // With a debugger attached, telemetry goes to NullTelemetry. Otherwise usage data goes
            // to Application Insights.
            if (Debugger.IsAttached)
            {
                serviceCollection.AddSingleton<ITelemetry, NullTelemetry>();
            }
            else
            {
                serviceCollection.AddSingleton<ITelemetry, ApplicationInsightsTelemetry>();
            }

            // The instance is created here, so every consumer shares this one DialogService.
            serviceCollection.AddSingleton<IDialogService>(new DialogService());

            // All view models are singletons, so each dialog reuses one instance and its Init must
            // reset state before every showing.
            serviceCollection.AddSingleton<MainViewModel>();
            serviceCollection.AddSingleton<DlgOkCancelViewModel>();
            serviceCollection.AddSingleton<DlgYesNoViewModel>();
            serviceCollection.AddSingleton<DlgYesNoCancelViewModel>();
            serviceCollection.AddSingleton<DlgPasswordViewModel>();
            serviceCollection.AddSingleton<DlgRestoreSSViewModel>();

            Ioc.Default.ConfigureServices(serviceCollection.BuildServiceProvider());
        }
        #endregion Constructor

        #region Properties
        public static MainViewModel Main => Ioc.Default.GetService<MainViewModel>();

        public static DlgOkCancelViewModel DlgOkCancel => Ioc.Default.GetService<DlgOkCancelViewModel>();

        public static DlgYesNoViewModel DlgYesNo => Ioc.Default.GetService<DlgYesNoViewModel>();

        public static DlgYesNoCancelViewModel DlgYesNoCancel => Ioc.Default.GetService<DlgYesNoCancelViewModel>();

        public static DlgPasswordViewModel DlgPassword => Ioc.Default.GetService<DlgPasswordViewModel>();
        public static DlgRestoreSSViewModel DlgRestoreSS => Ioc.Default.GetService<DlgRestoreSSViewModel>();
        #endregion Properties
    }
}
