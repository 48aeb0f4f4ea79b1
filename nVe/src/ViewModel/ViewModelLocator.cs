using System;
using System.Diagnostics;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using MvvmDialogs;
using nVe.DataServices;
using nVe.Telemetry;
using nVe.ViewModel.Dialogs;
using nVe.ViewModel.UserControls;
using IServiceProvider = System.IServiceProvider;
using zenvoLin.ViewModel;

namespace nVe.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        static ViewModelLocator() {

            // This runs once, on the first access to any static member of ViewModelLocator,
            // usually the first XAML binding to one of the properties below. Every property reads
            // from Ioc.Default, so nothing can be resolved before this constructor has finished.
            var services = new ServiceCollection();

            // The data services are registered against their interfaces, so every view model that
            // asks for one of these interfaces shares a single instance with all the others.
            services.AddSingleton<IDataService, DataService>();
            services.AddSingleton<IConfigDataService, ConfigDataService>();
            services.AddSingleton<INodeDataService, NodeDataService>();
            services.AddSingleton<ILogDataService, LogDataService>();

            // Checked only once, when the type is first touched. A debugger attached later does
            // not switch telemetry off, and detaching one does not switch it back on, for the rest
            // of the process.
            if (Debugger.IsAttached) {
                // Exactly one ITelemetry is registered either way, so classes that take ITelemetry
                // work the same under both branches.
                services.AddSingleton<ITelemetry, NullTelemetry>();
            } else {
                // As a singleton, this is constructed on the first request for ITelemetry and then
                // lives as long as the provider, which is the whole run.
                services.AddSingleton<ITelemetry, ApplicationInsightsTelemetry>();
            }

            // Registered as a ready-made instance, so this DialogService is created here at
            // startup rather than on first request. The container does not dispose it, because it
            // did not create it.
            services.AddSingleton<IDialogService>(new DialogService());
            // Each view model below is a singleton: every GetService call returns the same object.
            // A dialog opened a second time therefore sees whatever state its last use left
            // behind, unless its own code resets it. Constructors run on first request, with their
            // dependencies taken from this same provider, so the order of these lines does not
            // decide construction order. A missing dependency or a dependency cycle surfaces only
            // as an exception at that first request, not when the provider is built.
            services.AddSingleton<MainViewModel>();
            services.AddSingleton<MainTreeViewModel>();
            services.AddSingleton<WelcomeViewModel>();
            services.AddSingleton<NotesViewModel>();
            services.AddSingleton<LogsViewModel>();
            services.AddSingleton<NufMessagesViewModel>();
            services.AddSingleton<DlgGapToGapViewModel>();
            services.AddSingleton<DlgIpMapViewModel>();
            services.AddSingleton<RecentFilesViewModel>();
            services.AddSingleton<DlgTuneViewModel>();
            services.AddSingleton<DlgProjectBuildViewModel>();
            services.AddSingleton<DlgProjectSummaryViewModel>();
            services.AddSingleton<DlgAddNodeViewModel>();
            services.AddSingleton<DlgLicenseViewModel>();
            services.AddSingleton<DlgIOVarOvrdViewModel>();
            services.AddSingleton<DlgModbusForceViewModel>();
            services.AddSingleton<DlgAboutViewModel>();
            services.AddSingleton<DlgSpreadsheetViewModel>();
            services.AddSingleton<DlgIPSettingsViewModel>();
            services.AddSingleton<DlgGapBlockBuilderViewModel>();
            services.AddSingleton<DlgNodePropertiesViewModel>();
            services.AddSingleton<DlgProjectOverviewViewModel>();
            services.AddSingleton<DlgDataLoggingViewModel>();
            services.AddSingleton<DlgSetUpdateRateViewModel>();
            services.AddSingleton<DlgNewFileViewModel>();
            services.AddSingleton<DlgTransferLicenseViewModel>();
            services.AddSingleton<DlgOkCancelViewModel>();
            services.AddSingleton<DlgYesNoViewModel>();
            services.AddSingleton<DlgYesNoCancelViewModel>();
            services.AddSingleton<DlgYesNoYesToAllViewModel>();
            services.AddSingleton<DlgIOUpdateViewModel>();
            services.AddSingleton<DlgOpenFileViewModel>();
            services.AddSingleton<CustomStatusViewModel>();
            services.AddSingleton<ToolBarRunCommandsViewModel>();
            services.AddSingleton<DlgConfigATViewModel>();
            services.AddSingleton<DlgCommonCommsViewModel>();
            services.AddSingleton<DlgSnapICViewModel>();
            services.AddSingleton<DlgCreateRTArchiveViewModel>();
            services.AddSingleton<DlgATEditStepViewModel>();
            services.AddSingleton<DlgReplacementStringViewModel>();
            services.AddSingleton<ATViewModel>();
            services.AddSingleton<ATTreeViewModel>();
            services.AddSingleton<DlgVarSelectorViewModel>();
            services.AddSingleton<DlgErrorSummaryViewModel>();
            services.AddSingleton<DlgChangeNumberViewModel>();
            services.AddSingleton<AtLocalVarViewModel>();
            services.AddSingleton<DlgSaveQuestionsViewModel>();
            services.AddSingleton<DlgUserEntryViewModel>();
            services.AddSingleton<DlgScriptEndOptionsViewModel>();
            services.AddSingleton<DlgATOptionsViewModel>();
            services.AddSingleton<DlgScriptDoneViewModel>();
            services.AddSingleton<DlgUpdateFileFormatViewModel>();
            services.AddSingleton<DlgFilesFoundViewModel>();
            services.AddSingleton<DlgAtFindViewModel>();
            services.AddSingleton<DlgAtFindResultsViewModel>();
            services.AddSingleton<DlgNveServerViewModel>();
            // Each type returned by a property below needs a registration in this list.
            // Ioc.Default.GetService returns null for a type it does not know, so a binding to
            // that property would silently get null. If the same type is registered twice, the
            // later registration is the one GetService returns.
            services.AddSingleton<DlgNveServerProjectViewModel>();

            // This must stay the last step. The provider is built from the collection as it stands
            // now, so a service added after this line could not be resolved. Ioc.Default accepts
            // configuration only once and throws on a second call. The static constructor runs
            // once per application domain, which keeps that rule. If anything in this constructor
            // throws, every later access to ViewModelLocator fails with
            // TypeInitializationException.
            Ioc.Default.ConfigureServices(services.BuildServiceProvider());
        }
        // end public ViewModelLocator() {


        /// <summary>
        /// Gets the Main property.
        /// </summary>
        public static MainViewModel Main => Ioc.Default.GetService<MainViewModel>();

        /// <summary>
        /// Gets the MainTree property.
        /// </summary>
        public static MainTreeViewModel MainTree => Ioc.Default.GetService<MainTreeViewModel>();

        /// <summary>
        /// Gets the ATTree property.
        /// </summary>
        public static ATTreeViewModel ATTree => Ioc.Default.GetService<ATTreeViewModel>();

        /// <summary>
        /// Gets the Welcome property.
        /// </summary>
        public static WelcomeViewModel Welcome => Ioc.Default.GetService<WelcomeViewModel>();

        /// <summary>
        /// Gets the Notes property.
        /// </summary>
        public static NotesViewModel Notes => Ioc.Default.GetService<NotesViewModel>();

        /// <summary>
        /// Gets the AT property.
        /// </summary>
        public static ATViewModel AT => Ioc.Default.GetService<ATViewModel>();

        /// <summary>
        /// Gets the RecentFiles property.
        /// </summary>
        public static RecentFilesViewModel RecentFiles => Ioc.Default.GetService<RecentFilesViewModel>();

        /// <summary>
        /// Gets the NLogs property.
        /// </summary>
        public static LogsViewModel NLogs => Ioc.Default.GetService<LogsViewModel>();

        /// <summary>
        /// Gets the DlgTune property.
        /// </summary>
        public static DlgTuneViewModel DlgTune => Ioc.Default.GetService<DlgTuneViewModel>();

        /// <summary>
        /// Gets the DlgProjectBuild property.
        /// </summary>
        public static DlgProjectBuildViewModel DlgProjectBuild => Ioc.Default.GetService<DlgProjectBuildViewModel>();

        /// <summary>
        /// Gets the DlgProjectSummary property.
        /// </summary>
        public static DlgProjectSummaryViewModel DlgProjectSummary => Ioc.Default.GetService<DlgProjectSummaryViewModel>();

        /// <summary>
        /// Gets the AddNode property.
        /// </summary>
        public static DlgAddNodeViewModel AddNode => Ioc.Default.GetService<DlgAddNodeViewModel>();

        /// <summary>
        /// Gets the License property.
        /// </summary>
        public static DlgLicenseViewModel License => Ioc.Default.GetService<DlgLicenseViewModel>();

        /// <summary>
        /// Gets the DlgIOVarOvrdViewModel property.
        /// </summary>
        public static DlgIOVarOvrdViewModel DlgIOVarOvrd => Ioc.Default.GetService<DlgIOVarOvrdViewModel>();

        /// <summary>
        /// Gets the DlgModbusForceViewModel property.
        /// </summary>
        public static DlgModbusForceViewModel DlgModbusForce => Ioc.Default.GetService<DlgModbusForceViewModel>();

        /// <summary>
        /// Gets the DlgAbout property.
        /// </summary>
        public static DlgAboutViewModel DlgAbout => Ioc.Default.GetService<DlgAboutViewModel>();

        /// <summary>
        /// Gets the DlgIPSettings property.
        /// </summary>
        public static DlgIPSettingsViewModel DlgIPSettings => Ioc.Default.GetService<DlgIPSettingsViewModel>();

        /// <summary>
        /// Gets the DlgGapBlockBuilder property.
        /// </summary>
        public static DlgGapBlockBuilderViewModel DlgGapBlockBuilder => Ioc.Default.GetService<DlgGapBlockBuilderViewModel>();

        /// <summary>
        /// Gets the DlgGapToGap property.
        /// </summary>
        public static DlgGapToGapViewModel DlgGapToGap => Ioc.Default.GetService<DlgGapToGapViewModel>();

        /// <summary>
        /// Gets the DlgIpMap property.
        /// </summary>
        public static DlgIpMapViewModel DlgIpMap => Ioc.Default.GetService<DlgIpMapViewModel>();

        /// <summary>
        /// Gets the DlgSpreadsheet property.
        /// </summary>
        public static DlgSpreadsheetViewModel DlgSpreadsheet => Ioc.Default.GetService<DlgSpreadsheetViewModel>();

        /// <summary>
        /// Gets the DlgATEditStep property.
        /// </summary>
        public static DlgATEditStepViewModel DlgATEditStep => Ioc.Default.GetService<DlgATEditStepViewModel>();

        /// <summary>
        /// Gets the DlgReplacementString property.
        /// </summary>
        public static DlgReplacementStringViewModel DlgReplacementString => Ioc.Default.GetService<DlgReplacementStringViewModel>();

        /// <summary>
        /// Gets the DlgUpdateFileFormatViewModel property.
        /// </summary>
        public static DlgUpdateFileFormatViewModel DlgUpdateFileFormat => Ioc.Default.GetService<DlgUpdateFileFormatViewModel>();

        /// <summary>
        /// Gets the DlgSaveQuestions property.
        /// </summary>
        public static DlgSaveQuestionsViewModel DlgSaveQuestions => Ioc.Default.GetService<DlgSaveQuestionsViewModel>();

        /// <summary>
        /// Gets the AtLocalVar property.
        /// </summary>
        public static AtLocalVarViewModel AtLocalVar => Ioc.Default.GetService<AtLocalVarViewModel>();

        /// <summary>
        /// Gets the DlgErroSummary property.
        /// </summary>
        public static DlgErrorSummaryViewModel DlgErrorSummary => Ioc.Default.GetService<DlgErrorSummaryViewModel>();

        /// <summary>
        /// Gets the DlgFilesFoundViewModel property.
        /// </summary>
        public static DlgFilesFoundViewModel DlgFilesFound => Ioc.Default.GetService<DlgFilesFoundViewModel>();

        /// <summary>
        /// Gets the DlgChangeNumber property.
        /// </summary>
        public static DlgChangeNumberViewModel DlgChangeNumber => Ioc.Default.GetService<DlgChangeNumberViewModel>();

        /// <summary>
        /// Gets the DlgUserEntry property.
        /// </summary>
        public static DlgUserEntryViewModel DlgUserEntry => Ioc.Default.GetService<DlgUserEntryViewModel>();

        /// <summary>
        /// Gets the DlgAtFind property.
        /// </summary>
        public static DlgAtFindViewModel DlgAtFind => Ioc.Default.GetService<DlgAtFindViewModel>();

        /// <summary>
        /// Gets the DlgAtFindResults property.
        /// </summary>
        public static DlgAtFindResultsViewModel DlgAtFindResults => Ioc.Default.GetService<DlgAtFindResultsViewModel>();

        /// <summary>
        /// Gets the DlgScriptEndOptions property.
        /// </summary>
        public static DlgScriptEndOptionsViewModel DlgScriptEndOptions => Ioc.Default.GetService<DlgScriptEndOptionsViewModel>();

        /// <summary>
        /// Gets the DlgATOptions property.
        /// </summary>
        public static DlgATOptionsViewModel DlgATOptions => Ioc.Default.GetService<DlgATOptionsViewModel>();

        /// <summary>
        /// Gets the DlgScriptDoneViewModel property.
        /// </summary>
        public static DlgScriptDoneViewModel DlgScriptDone => Ioc.Default.GetService<DlgScriptDoneViewModel>();

        /// <summary>
        /// Gets the DlgNodeProperties property.
        /// </summary>
        public static DlgNodePropertiesViewModel DlgNodeProperties => Ioc.Default.GetService<DlgNodePropertiesViewModel>();

        /// <summary>
        /// Gets the DlgPrjOverview property.
        /// </summary>
        public static DlgProjectOverviewViewModel DlgPrjOverview => Ioc.Default.GetService<DlgProjectOverviewViewModel>();

        /// <summary>
        /// Gets the DlgDataLoging property.
        /// </summary>
        public static DlgDataLoggingViewModel DlgDataLogging => Ioc.Default.GetService<DlgDataLoggingViewModel>();

        /// <summary>
        /// Gets the DlgVarSelectorViewModel property.
        /// </summary>
        public static DlgVarSelectorViewModel DlgVarSelector => Ioc.Default.GetService<DlgVarSelectorViewModel>();

        /// <summary>
        /// Gets the DlgSetUpdateRate property.
        /// </summary>
        public static DlgSetUpdateRateViewModel DlgSetUpdateRate => Ioc.Default.GetService<DlgSetUpdateRateViewModel>();

        /// <summary>
        /// Gets the DlgNewFile property.
        /// </summary>
        public static DlgNewFileViewModel DlgNewFile => Ioc.Default.GetService<DlgNewFileViewModel>();

        /// <summary>
        /// Gets the DlgTransferLicense property.
        /// </summary>
        public static DlgTransferLicenseViewModel DlgTransferLicense => Ioc.Default.GetService<DlgTransferLicenseViewModel>();

        /// <summary>
        /// Gets the DlgOkCancel property.
        /// </summary>
        public static DlgOkCancelViewModel DlgOkCancel => Ioc.Default.GetService<DlgOkCancelViewModel>();

        /// <summary>
        /// Gets the DlgYesNo property.
        /// </summary>
        public static DlgYesNoViewModel DlgYesNo => Ioc.Default.GetService<DlgYesNoViewModel>();

        /// <summary>
        /// Gets the DlgYesNoCancel property.
        /// </summary>
        public static DlgYesNoCancelViewModel DlgYesNoCancel => Ioc.Default.GetService<DlgYesNoCancelViewModel>();

        /// <summary>
        /// Gets the DlgYesNoYesToAll property.
        /// </summary>
        public static DlgYesNoYesToAllViewModel DlgYesNoYesToAll => Ioc.Default.GetService<DlgYesNoYesToAllViewModel>();

        /// <summary>
        /// Gets the DlgIOUpdate property.
        /// </summary>
        public static DlgIOUpdateViewModel DlgIOUpdate => Ioc.Default.GetService<DlgIOUpdateViewModel>();

        /// <summary>
        /// Gets the DlgOpenFile property.
        /// </summary>
        public static DlgOpenFileViewModel DlgOpenFile => Ioc.Default.GetService<DlgOpenFileViewModel>();

        /// <summary>
        /// Gets the CustomStatus property.
        /// </summary>
        public static CustomStatusViewModel CustomStatus => Ioc.Default.GetService<CustomStatusViewModel>();

        /// <summary>
        /// Gets the ToolBarRunCommands property.
        /// </summary>
        public static ToolBarRunCommandsViewModel ToolBarRunCommands => Ioc.Default.GetService<ToolBarRunCommandsViewModel>();

        /// <summary>
        /// Gets the AllNufMsg property.
        /// </summary>
        public static NufMessagesViewModel AllNufMsg => Ioc.Default.GetService<NufMessagesViewModel>();

        /// <summary>
        /// Gets the DlgConfigAT property.
        /// </summary>
        public static DlgConfigATViewModel DlgConfigAT => Ioc.Default.GetService<DlgConfigATViewModel>();

        /// <summary>
        /// Gets the DlgCommonComms property.
        /// </summary>
        public static DlgCommonCommsViewModel DlgCommonComms => Ioc.Default.GetService<DlgCommonCommsViewModel>();

        /// <summary>
        /// Gets the DlgSnapIC property.
        /// </summary>
        public static DlgSnapICViewModel DlgSnapIC => Ioc.Default.GetService<DlgSnapICViewModel>();

        /// <summary>
        /// Gets the DlgCreateRTArchive property.
        /// </summary>
        public static DlgCreateRTArchiveViewModel DlgCreateRTArchive => Ioc.Default.GetService<DlgCreateRTArchiveViewModel>();

        /// <summary>
        /// Gets the DlgNveServer property.
        /// </summary>
        public static DlgNveServerViewModel DlgNveServer => Ioc.Default.GetService<DlgNveServerViewModel>();

        /// <summary>
        /// Gets the DlgNveServerProject property.
        /// </summary>
        public static DlgNveServerProjectViewModel DlgNveServerProject => Ioc.Default.GetService<DlgNveServerProjectViewModel>();

        /// <summary>
        /// Cleans up all the resources.
        /// </summary>
        public static void Cleanup()
        {
        }


    }
    // end public class ViewModelLocator {


}
// end namespace nVe.ViewModel
