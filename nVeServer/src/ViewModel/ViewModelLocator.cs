/*
 * Builds the application's service container once, in the static constructor that runs before any
 * locator member is first used, and exposes the registered view models. Each view model is
 * registered as a singleton, so every access returns the same instance and the dialogs must be
 * reset through their Init before reuse. Telemetry uses NullTelemetry when a debugger is attached
 * and ApplicationInsightsTelemetry otherwise.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using MvvmDialogs;
using nVe.DataServices;
using nVe.Telemetry;
using nVe.ViewModel.Dialogs;

namespace nVe.ViewModel
{
    public class ViewModelLocator
    {
        static ViewModelLocator()
        {
            var services = new ServiceCollection();
            if (System.Diagnostics.Debugger.IsAttached)
            {
                services.AddSingleton<ITelemetry, NullTelemetry>();
            }
            else
            {
                services.AddSingleton<ITelemetry, ApplicationInsightsTelemetry>();
            }
            services.AddSingleton<IDialogService>(new DialogService());
            services.AddSingleton<IConfigDataService, ConfigDataService>();
            services.AddSingleton<MainViewModel>();
            services.AddSingleton<DlgManageProjectsViewModel>();
            services.AddSingleton<DlgAddProjectViewModel>();
            services.AddSingleton<DlgOkCancelViewModel>();


            Ioc.Default.ConfigureServices(services.BuildServiceProvider());
        }

        /// <summary>
        /// MainViewModel is built on first access, which runs its whole startup sequence.
        /// </summary>
        public static MainViewModel Main => Ioc.Default.GetService<MainViewModel>();
        public static DlgManageProjectsViewModel DlgManageProjects => Ioc.Default.GetService<DlgManageProjectsViewModel>();
        public static DlgAddProjectViewModel DlgAddProject => Ioc.Default.GetService<DlgAddProjectViewModel>();
        public static DlgOkCancelViewModel DlgOkCancel => Ioc.Default.GetService<DlgOkCancelViewModel>();

    }
}
