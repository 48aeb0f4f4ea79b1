using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using MvvmDialogs;

using nVe.Telemetry;
using System.Diagnostics;
using nVe.ViewModel.Dialogs;

namespace nVe.ViewModel;

/// <summary>
/// A simple View Model locator for ViewModels to make it easy to bind the main UI and Dialog windows
/// against the logical objects.
/// </summary>
public class ViewModelLocator
{
    /// <summary>
    /// Runs once, before the first use of any member below, so the container is configured before
    /// anything resolves a view model.
    /// </summary>
    static ViewModelLocator()
    {
        // Configure the services
        ServiceCollection services = new();

        // Register the services we need
        if (Debugger.IsAttached) {
            // Under a debugger no telemetry is sent.
            services.AddSingleton<ITelemetry, NullTelemetry>();
        }
        else {
            services.AddSingleton<ITelemetry, ApplicationInsightsTelemetry>();
        }

        services.AddSingleton<IDialogService>(new DialogService());

        // Register the tab view models here so we can get singletons back using ioc.Default.
        services.AddSingleton<MainViewModel>();
        services.AddSingleton<DlgOkCancelViewModel>();
        services.AddSingleton<DlgYesNoViewModel>();
        // Registered as singletons, so the same dialog view model is reused for every open and its
        // state carries over between uses.
        services.AddSingleton<DlgAddIpViewModel>();
        
        // Build the service provider
        Ioc.Default.ConfigureServices(services.BuildServiceProvider());
    }

    /// <summary>
    /// GetService returns null for a type that isn't registered here. The About view model is not
    /// registered and is created directly.
    /// </summary>
    public static MainViewModel Main => Ioc.Default.GetService<MainViewModel>();
    public static DlgOkCancelViewModel DlgOkCancel => Ioc.Default.GetService<DlgOkCancelViewModel>();
    public static DlgYesNoViewModel DlgYesNo => Ioc.Default.GetService<DlgYesNoViewModel>();
    public static DlgAddIpViewModel DlgAddIp => Ioc.Default.GetService<DlgAddIpViewModel>();
}
