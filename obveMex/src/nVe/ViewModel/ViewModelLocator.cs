/*
 * Builds the application's dependency container once, in a static constructor that runs before the
 * first use of any ViewModelLocator member. Each view model is then exposed through a static
 * property. Every registration is a singleton, so a property returns the same instance on every
 * read. This is why the dialog view models keep their state between shows and need Init. The
 * telemetry implementation is chosen by whether a debugger is attached when the container is
 * built.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using MvvmDialogs;
using System.Diagnostics;
using nVe.Telemetry;
using nVe.ViewModel.Dialogs;
using nVe.ViewModel.UserControls;

namespace nVe.ViewModel
{
    public class ViewModelLocator
    {
        /// <summary>
        /// Runs once per application domain. This matters because the toolkit's default Ioc
        /// container accepts configuration only once.
        /// </summary>
        static ViewModelLocator()
        {
            ServiceCollection services = new ServiceCollection();

            // Checked only at startup. Attaching a debugger later does not switch the telemetry
            // implementation.
            if (Debugger.IsAttached)
                services.AddSingleton<ITelemetry, NullTelemetry>();
            else
                services.AddSingleton<ITelemetry, ApplicationInsightsTelemetry>();
            // Registered as an instance created here rather than built by the container.
            services.AddSingleton<IDialogService>(new DialogService());
            // The one MainViewModel that the dialogs and the toolbar read TransformScale, commands
            // and run speed from.
            services.AddSingleton<MainViewModel>();
            // One instance for each dialog type, so concurrent uses of the same dialog share its
            // fields.
            services.AddSingleton<DlgOkCancelViewModel>();
            services.AddSingleton<DlgYesNoViewModel>();
            services.AddSingleton<DlgYesNoCancelViewModel>();
            services.AddSingleton<DlgOpenProjectViewModel>();
            services.AddSingleton<DlgSnapshotViewModel>();
            services.AddSingleton<DlgRetrieveDatalogViewModel>();
            services.AddSingleton<DlgSelectNodeViewModel>();
            services.AddSingleton<DlgSelectAtFileViewModel>();

            // UserControl ViewModels
            services.AddSingleton<ToolBarRunCommandsViewModel>();

            // This global "Dependency Injection Container" allows us to register
            // services and then retrieve them in the view-models in a loosely-coupled way
            Ioc.Default.ConfigureServices(services.BuildServiceProvider());
        }

        #region Main Window ViewModels
        /// <summary>
        /// Resolved from the container on every read. Because the registration is a singleton, the
        /// instance never changes.
        /// </summary>
        public static MainViewModel Main => Ioc.Default.GetService<MainViewModel>();
        #endregion Main Window ViewModels

        #region Dialog ViewModels
        /// <summary>
        /// Each property is a lookup in the same container.
        /// </summary>
        public static DlgOkCancelViewModel DlgOkCancel => Ioc.Default.GetService<DlgOkCancelViewModel>();
        public static DlgYesNoViewModel DlgYesNo => Ioc.Default.GetService<DlgYesNoViewModel>();
        public static DlgYesNoCancelViewModel DlgYesNoCancel => Ioc.Default.GetService<DlgYesNoCancelViewModel>();
        public static DlgOpenProjectViewModel DlgOpenProject => Ioc.Default.GetService<DlgOpenProjectViewModel>();
        public static DlgSnapshotViewModel DlgSnapshot => Ioc.Default.GetService<DlgSnapshotViewModel>();
        public static DlgRetrieveDatalogViewModel DlgRetrieveDatalog => Ioc.Default.GetService<DlgRetrieveDatalogViewModel>();
        public static DlgSelectNodeViewModel DlgSelectNode => Ioc.Default.GetService<DlgSelectNodeViewModel>();
        public static DlgSelectAtFileViewModel DlgSelectAtFile => Ioc.Default.GetService<DlgSelectAtFileViewModel>();
        #endregion Dialog ViewModels

        #region UserControl ViewModels
        /// <summary>
        /// The toolbar's DesiredRunSpeed setter calls Main, so Main must be resolvable before an
        /// Init method runs.
        /// </summary>
        public static ToolBarRunCommandsViewModel ToolBarRun => Ioc.Default.GetService<ToolBarRunCommandsViewModel>();
        #endregion UserControl ViewModels
    }
}
