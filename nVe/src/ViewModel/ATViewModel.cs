/*
 * Manages the AT script workspace. It keeps one ATTabViewModel per open script, passes editing
 * commands to the selected tab, and drives the shared ScriptRunner through run, single-step, pause
 * and stop. Script contents move between each tab's TestSteps and the Config singleton
 * (UpdateScript, UpdateScriptNoSubs, GetScript, GetScriptNoSubs), and ScriptParser reads and
 * writes them as XML files. Runner and config callbacks arrive through static ViewModelEvents
 * handlers that are subscribed in the constructor and removed in the finalizer. Log items from
 * those handlers are appended to two FlowDocuments, and SetBtnCmdStates recomputes the button
 * flags from Status, DataLoaded and ProjectLoaded after most state changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using AT;
using VWF;
using VWF.AT;
using VWF.AT.Commands;
using VWF.AT.CommonTypes;
using CommonTypes = VWF.AT.CommonTypes;
using Config = VWF.AT.Config;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using MvvmDialogs.FrameworkDialogs.SaveFile;
using nVe.DataServices;
using nVe.Telemetry;
using nVe.Utility;
using nVe.Utils;
using nVe.ViewModel.Dialogs;
using Ookii.Dialogs.Wpf;

namespace nVe.ViewModel {
    /// <summary>
    /// Workspace view model behind the AT tab. It owns the open script tabs, the run and log state,
    /// and the file open, save and close logic, and works on Config.Config.Instance and the static
    /// ScriptRunner.
    /// </summary>
    public class ATViewModel : WorkspaceViewModel {
        /// <summary>
        /// Used by DataLoaded to push project nodes into the script data and count running control
        /// nodes, and by OpenFileCommand to report SR_READY when running headless.
        /// </summary>
        readonly INodeDataService NodeDataService;

        /// <summary>
        /// Receives generic event strings when the tab opens or closes, when tests start or stop,
        /// and when logs are saved or breakpoints cleared.
        /// </summary>
        readonly ITelemetry Telemetry;

        /// <summary>
        /// AddLogItem sets this for error, command-error and warning lines; SetBtnCmdStates clears
        /// it when the status becomes Ready.
        /// </summary>
        private bool HasErrors { get; set; }

        public IDialogService DialogService { get; set; }

        public IConfigDataService ConfigDataService { get; set; }

        /// <summary>
        /// When set, StopTestHelper writes the log here without a dialog if called with showDialog
        /// false; RunCommand clears it unless RunHeadless is on, so a headless run keeps a preset
        /// path.
        /// </summary>
        public string LogFile { get; set; } = string.Empty;

        /// <summary>
        /// Created and started by InitRefreshTimer; the finalizer stops it.
        /// </summary>
        private DispatcherTimer? ModelTimeUpdateTimer { get; set; }

        /// <summary>
        /// The DispatcherTimer raises Tick on the UI thread every msec milliseconds; the
        /// constructor passes 1000, so the tick runs once a second.
        /// </summary>
        void InitRefreshTimer(int msec) {
            ModelTimeUpdateTimer = new DispatcherTimer();
            ModelTimeUpdateTimer.Tick += FormUpdateTimer_Tick;
            ModelTimeUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, msec);
            ModelTimeUpdateTimer.Start();
        }

        /// <summary>
        /// Refreshes the local "MODEL TIME" variable from the main view model's ServerTime only
        /// while the runner is idle, so the variable is not overwritten during a script run.
        /// </summary>
        void FormUpdateTimer_Tick(object? sender, EventArgs e) {
            if (!SR.Running) {
                LocalVariableManager.Instance.SetTimeVariable("MODEL TIME", ViewModelLocator.Main.ServerTime);
            }
        }

        /// <summary>
        /// NumLogWrites and NumLogSummaryWrites count every line written to ATFlow and
        /// ATFlowSummary; the two ParagraphWrites counters count writes since each document last
        /// started a paragraph and are reset by AddToFlowDoc and AddToFlowSummaryDoc.
        /// </summary>
        private int NumLogWrites = 0, FlowWritesToParagraph = 0,
            NumLogSummaryWrites = 0, FlowSummaryWritesToParagraph = 0;

        /// <summary>
        /// Init compares this folder with the requested one to decide whether to rebuild the tree
        /// and the tabs; a folder that no longer exists is treated as empty.
        /// </summary>
        public string LastFolder { get; set; } = string.Empty;

        /// <summary>
        /// Backing field for ATModifiedFlag.
        /// </summary>
        bool _ATModifiedFlag = false;


        /// <summary>
        /// Exposes the modified state of the whole workspace and mirrors it into the base
        /// ModifiedFlag and the tab caption.
        /// </summary>
        public bool ATModifiedFlag {
            get { return _ATModifiedFlag; }
            set {
                // A request to clear the flag is turned back into true while any tab still has
                // DirtyFile set, so the workspace reads clean only after every tab is saved; for
                // example, clearing with one dirty tab leaves newValue true.
                var newValue = value;
                if (!newValue) {
                    foreach (var tab in ScriptTabs) {
                        if (tab.DirtyFile) {
                            newValue = true; break;
                        }
                    }
                }
                // Returns early when nothing changes, so the caption and property notification are
                // not redone.
                if (_ATModifiedFlag == newValue) { return; }
                _ATModifiedFlag = newValue;
                ModifiedFlag = newValue;
                OnPropertyChanged(nameof(ATModifiedFlag));

                // This branch tests the caller's value: true puts the modified marker in front of
                // DisplayNameUnMod, false has ClearModifiedFlag strip the marker.
                if (value) {
                    DisplayName = NveAppAttributes.ModifiedFlagTabDisplay + DisplayNameUnMod;
                } else {
                    ClearModifiedFlag();
                }
            }
        }

        /// <summary>
        /// Full run log. WriteToDocument appends every log line here, and SaveLog writes it as RTF.
        /// </summary>
        public FlowDocument ATFlow { get; set; } = new FlowDocument();
        /// <summary>
        /// Summary log. It gets only summary entries for snapshot imports, integration-time changes
        /// and errors, and SaveLog writes it next to the full log with a "_summary" suffix.
        /// </summary>
        public FlowDocument ATFlowSummary { get; set; } = new FlowDocument();

        /// <summary>
        /// One tab view model per open script. CloseScriptHelper keeps at least one tab by
        /// resetting the last one instead of removing it, and several methods index ScriptTabs[0].
        /// </summary>
        readonly ObservableCollection<ATTabViewModel> _scriptTabs = new ObservableCollection<ATTabViewModel>();
        public ObservableCollection<ATTabViewModel> ScriptTabs { get { return _scriptTabs; } }

        /// <summary>
        /// The active script tab. The step-editing commands forward to it, and run, stop and
        /// validate reselect it to match the runner's current script.
        /// </summary>
        ATTabViewModel _selectedItem;
        public ATTabViewModel SelectedItem {
            get { return _selectedItem; }
            set {
                if (_selectedItem == value) { return; }

                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// Backing list for CopiedSteps, which InsertAsCall empties before inserting a call step.
        /// </summary>
        List<ATStep> _copiedSteps = new List<ATStep>();

        public List<ATStep> CopiedSteps {
            get { return _copiedSteps; }
            private set { _copiedSteps = value; }
        }

        /// <summary>
        /// Set true when the status becomes Ready and false when it moves to Running.
        /// </summary>
        private bool WasInNotRunning { get; set; } = true;

        /// <summary>
        /// Last status passed to SetBtnCmdStates; StopTestHelper reads it to decide whether a stop
        /// counts as a restart.
        /// </summary>
        CommonTypes.CommonTypes.ATStatuses _status;
        public CommonTypes.CommonTypes.ATStatuses Status {
            get { return _status; }
            set {
                if (_status == value) { return; }
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        /// <summary>
        /// Bound to the validate-on-run option; ValidateOnRunCommand copies it into
        /// Config.AutoRunValidate, which StartHelperFunction checks before each run from the top.
        /// </summary>
        bool _validateOnRun;
        public bool ValidateOnRun {
            get { return _validateOnRun; }
            set {
                if (_validateOnRun == value) { return; }
                _validateOnRun = value;
                OnPropertyChanged(nameof(ValidateOnRun));
            }
        }

        /// <summary>
        /// Autocomplete sources, one List&lt;string&gt; per index of
        /// ScriptData.Instance.VariableListsGAP; each of the five collections is rebuilt together
        /// by UpdateAutoCompleteSources.
        /// </summary>
        public Collection<List<string>> AllVarsACS { get; } = new Collection<List<string>>();

        public Collection<List<string>> ControlVarsACS { get; } = new Collection<List<string>>();

        public Collection<List<string>> ControlSwitchesVarsACS { get; } = new Collection<List<string>>();

        public Collection<List<string>> ControlWritablesACS { get; } = new Collection<List<string>>();

        public Collection<List<string>> ControlWritablesAndLocalsACS { get; } = new Collection<List<string>>();

        /// <summary>
        /// Caption for the stop button; SetScriptStatus replaces it when a status carries non-empty
        /// stop text.
        /// </summary>
        string _stopText = "Stop";

        bool _sRRunning = false;
        bool _runCommandEnabled = false;
        bool _notRunning = true;
        bool _stopCommandEnabled = false;
        bool _pauseCommandEnabled = false;
        bool _singleStepCommandEnabled = false;

        /// <summary>
        /// Mirrors whether the runner is executing, set through SetSRRunning. Going false also
        /// clears RunHeadless, so headless mode lasts for one run only.
        /// </summary>
        public bool SRRunning {
            get { return _sRRunning; }
            set {
                if (_sRRunning == value) { return; }
                _sRRunning = value;
                if (!value) { RunHeadless = false; }
                OnPropertyChanged(nameof(SRRunning));
            }
        }

        public bool RunCommandEnabled {
            get { return _runCommandEnabled; }
            set {
                if (_runCommandEnabled == value) { return; }
                _runCommandEnabled = value;
                OnPropertyChanged(nameof(RunCommandEnabled));
            }
        }

        public bool NotRunning {
            get { return _notRunning; }
            set {
                if (_notRunning == value) { return; }
                _notRunning = value;
                OnPropertyChanged(nameof(NotRunning));
            }
        }

        public bool StopCommandEnabled {
            get { return _stopCommandEnabled; }
            set {
                if (_stopCommandEnabled == value) { return; }
                _stopCommandEnabled = value;
                OnPropertyChanged(nameof(StopCommandEnabled));
            }
        }

        public bool PauseCommandEnabled {
            get { return _pauseCommandEnabled; }
            set {
                if (_pauseCommandEnabled == value) { return; }
                _pauseCommandEnabled = value;
                OnPropertyChanged(nameof(PauseCommandEnabled));
            }
        }

        /// <summary>
        /// Reads false while no project is loaded, whatever was stored, so the single-step button
        /// also depends on ProjectLoaded.
        /// </summary>
        public bool SingleStepCommandEnabled {
            get { return _singleStepCommandEnabled && ProjectLoaded; }
            set {
                if (_singleStepCommandEnabled == value) { return; }
                _singleStepCommandEnabled = value;
                OnPropertyChanged(nameof(SingleStepCommandEnabled));
            }
        }

        /// <summary>
        /// The setter has no equality check. Every assignment queries the project nodes again,
        /// repopulates the script data and, when true, rebuilds the autocomplete lists and the
        /// button states.
        /// </summary>
        bool _dataLoaded = false;
        public bool DataLoaded {
            get { return _dataLoaded; }
            set {
                _dataLoaded = value;
                // Collects the node items returned by GetProjectNodes; it stays empty when data is
                // not loaded or the call reports an error.
                Collection<NodeItem> niList = new Collection<NodeItem>();
                if (_dataLoaded) {
                    //This has to be loaded 1st,because the list will be empty otherwise if a project is running without issue
                    ConfigDataService.GetProjectNodes(delegate (NodeItem[] item, NveException? error) {
                        // On error the exception is handed to HandleCfgDataException and the list
                        // stays empty, but PopulateATScriptData still runs on the next statement.
                        if (error != null) {
                            NveException.HandleCfgDataException(error, true);
                            return;
                        }
                        if (item != null) {
                            foreach (NodeItem nitem in item) {
                                niList.Add(nitem);
                            }
                        }
                    });
                }
                // Runs for both true and false; with false it receives an empty node list together
                // with the false flag.
                NodeDataService.PopulateATScriptData(_dataLoaded, niList);
                // The count of running control nodes is stored on the local variable manager as a
                // string.
                LocalVariableManager.Instance.TotalNumNCEs = NodeDataService.GetNumControlNodesRunning().ToString();
                // Autocomplete sources and button states are only refreshed once data is
                // available, since both read ScriptData.
                if (_dataLoaded) {
                    UpdateAutoCompleteSources();
                    SetBtnCmdStates(Status);
                }

                OnPropertyChanged(nameof(DataLoaded));
            }
        }

        /// <summary>
        /// Rebuilds the five autocomplete collections from ScriptData and the local variables. GAP
        /// names go into All and Control; GAP tune names into Writables and WritablesAndLocals; the
        /// four switch lists into all five; locals, wrapped in angle brackets, into All and
        /// WritablesAndLocals.
        /// </summary>
        public void UpdateAutoCompleteSources() {
            // Clearing first drops stale per-index lists, so calling this again after data reloads
            // does not duplicate entries.
            AllVarsACS.Clear();
            ControlVarsACS.Clear();
            ControlSwitchesVarsACS.Clear();
            ControlWritablesACS.Clear();
            ControlWritablesAndLocalsACS.Clear();

            // The number of GAP lists sets the number of indexes. The tune, switch and
            // cross-reference lists are indexed the same way, so each must have at least this many
            // entries.
            var eindex = ScriptData.Instance.VariableListsGAP.Count;
            for (var count = 0; count < eindex; count++) {
                AllVarsACS.Add(new List<string>());
                ControlVarsACS.Add(new List<string>());
                ControlSwitchesVarsACS.Add(new List<string>());
                ControlWritablesACS.Add(new List<string>());
                ControlWritablesAndLocalsACS.Add(new List<string>());

                // GAP variables are read-only here: they go into the All and Control lists but not
                // into any writable list.
                foreach (var cg in ScriptData.Instance.VariableListsGAP[count]) {
                    AllVarsACS[count].Add(cg);
                    ControlVarsACS[count].Add(cg);
                }

                // GAP tune names are writable only and are not added to AllVarsACS or
                // ControlVarsACS.
                foreach (var gt in ScriptData.Instance.VariableListsGAPTune[count]) {
                    ControlWritablesACS[count].Add(gt);
                    ControlWritablesAndLocalsACS[count].Add(gt);
                }

                // Input, output and cross-reference switch names are added to all five
                // collections, so they are offered wherever any variable kind is accepted.
                foreach (var csi in ScriptData.Instance.VariableListsInSw[count]) {
                    AllVarsACS[count].Add(csi);
                    ControlVarsACS[count].Add(csi);
                    ControlSwitchesVarsACS[count].Add(csi);
                    ControlWritablesACS[count].Add(csi);
                    ControlWritablesAndLocalsACS[count].Add(csi);
                }

                foreach (var cso in ScriptData.Instance.VariableListsOutSw[count]) {
                    AllVarsACS[count].Add(cso);
                    ControlVarsACS[count].Add(cso);
                    ControlSwitchesVarsACS[count].Add(cso);
                    ControlWritablesACS[count].Add(cso);
                    ControlWritablesAndLocalsACS[count].Add(cso);
                }

                foreach (var xsi in ScriptData.Instance.VariableListsXrefInSw[count]) {
                    AllVarsACS[count].Add(xsi);
                    ControlVarsACS[count].Add(xsi);
                    ControlSwitchesVarsACS[count].Add(xsi);
                    ControlWritablesACS[count].Add(xsi);
                    ControlWritablesAndLocalsACS[count].Add(xsi);
                }

                foreach (var xso in ScriptData.Instance.VariableListsXrefOutSw[count]) {
                    AllVarsACS[count].Add(xso);
                    ControlVarsACS[count].Add(xso);
                    ControlSwitchesVarsACS[count].Add(xso);
                    ControlWritablesACS[count].Add(xso);
                    ControlWritablesAndLocalsACS[count].Add(xso);
                }

                // The same set of local variables is added at every index, shown as <name> to
                // match how locals are written in scripts.
                foreach (var lv in LocalVariableManager.Instance.LocalVariables) {
                    AllVarsACS[count].Add($"<{lv.VarName}>");
                    ControlWritablesAndLocalsACS[count].Add($"<{lv.VarName}>");
                }
                // Each list is sorted ignoring case; for example, "b" and "A" end up as "A", "b".
                AllVarsACS[count].Sort((p1, p2) => string.Compare(p1, p2, true));
                ControlVarsACS[count].Sort((p1, p2) => string.Compare(p1, p2, true));
                ControlSwitchesVarsACS[count].Sort((p1, p2) => string.Compare(p1, p2, true));
                ControlWritablesACS[count].Sort((p1, p2) => string.Compare(p1, p2, true));
                ControlWritablesAndLocalsACS[count].Sort((p1, p2) => string.Compare(p1, p2, true));
            }
        }

        bool _projectLoaded;
        /// <summary>
        /// Setting true also sets DataLoaded, which reloads node data before the status is chosen
        /// below.
        /// </summary>
        public bool ProjectLoaded {
            get { return _projectLoaded; }
            set {
                if (_projectLoaded == value) { return; }
                _projectLoaded = value;
                if (_projectLoaded) { DataLoaded = true; }
                OnPropertyChanged(nameof(ProjectLoaded));
                CommonTypes.CommonTypes.ATStatuses status;
                // The status is Ready when a project is loaded and the first tab has any step. The
                // placeholder dummy step counts, so a fresh tab from Init already yields Ready.
                if (_projectLoaded && ScriptTabs.Count > 0 && ScriptTabs[0].TestSteps.Count > 0) {
                    status = CommonTypes.CommonTypes.ATStatuses.Ready;
                } else {
                    status = CommonTypes.CommonTypes.ATStatuses.Disabled;
                }
                SetBtnCmdStates(status);
            }
        }

        /// <summary>
        /// Bound caption of the stop button, changed through SetScriptStatus.
        /// </summary>
        public string StopText {
            get { return _stopText; }
            set {
                if (_stopText == value) { return; }
                _stopText = value;
                OnPropertyChanged(nameof(StopText));
            }
        }

        string _atStatus = string.Empty;
        /// <summary>
        /// Status text shown to the user, chosen by SetBtnCmdStates from data state and Status.
        /// </summary>
        public string AtStatus {
            get { return _atStatus; }
            set {
                if (_atStatus == value) { return; }
                _atStatus = value;
                OnPropertyChanged(nameof(AtStatus));
            }
        }

        /// <summary>
        /// A single parser reused by open, format checks and writes; its Commands, DirtyFile and
        /// SwitchDescChanges reflect whichever file it loaded last.
        /// </summary>
        public ScriptParser SP { get; }

        /// <summary>
        /// The shared ScriptRunner singleton, assigned in the constructor and read by the timer
        /// tick, the static CloseAT and every run and stop path.
        /// </summary>
        public static ScriptRunner SR { get; private set; }

        /// <summary>
        /// Public flag with no reads or writes in this class.
        /// </summary>
        public bool DisplayedCollisionError { get; set; } = false;

        /// <summary>
        /// SingleStepHelper sets this to RunStateRunning after starting or stepping.
        /// </summary>
        public RunStateEnum RunState { get; set; }

        /// <summary>
        /// StopTestHelper clears this at every stop.
        /// </summary>
        public bool SaveSnapshotOnError { get; set; }

        /// <summary>
        /// When true, suppresses prompts in Init, OpenFileCommand, save-on-close, validation
        /// failure, the script-done box and the error summary. SRRunning going false and
        /// StopTestHelper both clear it.
        /// </summary>
        public bool RunHeadless { get; set; }

        #region Constructor, Handlers, and Destructor

        /// <summary>
        /// Stores the injected services, loads the project file, subscribes sixteen handlers to the
        /// static ViewModelEvents and starts the one-second model-time timer.
        /// </summary>
        public ATViewModel(IDialogService dialogService, INodeDataService nodeData, IConfigDataService configDataService, ITelemetry telemetry) {
            NodeDataService = nodeData;
            DialogService = dialogService;
            ConfigDataService = configDataService;
            Telemetry = telemetry;
            SP = new ScriptParser();
            // Every instance assigns the same runner singleton to the static SR.
            SR = ScriptRunner.Instance;

            // Loads the project configuration before any handler can run, so Config data is ready
            // for later calls.
            Config.Config.Instance.LoadProjectFile();
            // These handlers are the channel through which the runner and Config reach this view
            // model; they are removed in the finalizer.
            ViewModelEvents.ShowScriptDoneBoxEvent += ShowScriptDoneBoxHandler;
            ViewModelEvents.ResetStatusForTabEvent += ResetStatusForTabHandler;
            ViewModelEvents.ShowReplaceStringDialogEvent += ShowReplaceStringDialogHandler;
            ViewModelEvents.UpdateFileFormatEvent += UpdateFileFormatHandler;
            ViewModelEvents.ShowOkErrorDialogEvent += ShowOkErrorDialogHandler;
            ViewModelEvents.ShowYesNoDialogEvent += ShowYesNoDialogHandler;
            ViewModelEvents.ShowOkDialogEvent += ShowOkDialogHandler;
            ViewModelEvents.ShowUserEntryEvent += ShowUserEntryHandler;
            ViewModelEvents.SetCommandVecForNewTabEvent += SetCommandVecForTabHandler;
            ViewModelEvents.RequestShowELog += ELogHandler;
            ViewModelEvents.RequestViewRowDetails += UpdateViewRowDetails;
            ViewModelEvents.RequestUpdateLog += UpdateLog;
            ViewModelEvents.RequestSetScriptStatus += SetScriptStatus;
            ViewModelEvents.RequestSetSRRunning += SetSRRunning;
            ViewModelEvents.RequestStopHelper += StopTestHelper;
            ViewModelEvents.RequestCloseTab += CloseTab;
            InitRefreshTimer(1000);
        }

        /// <summary>
        /// Signals the runner's terminate event, stops the timer and removes the same sixteen
        /// handlers that the constructor added.
        /// </summary>
        ~ATViewModel() {
            SR?.TerminateRunThread.Set();
            ModelTimeUpdateTimer?.Stop();

            ViewModelEvents.ShowScriptDoneBoxEvent -= ShowScriptDoneBoxHandler;
            ViewModelEvents.ResetStatusForTabEvent -= ResetStatusForTabHandler;
            ViewModelEvents.ShowReplaceStringDialogEvent -= ShowReplaceStringDialogHandler;
            ViewModelEvents.UpdateFileFormatEvent -= UpdateFileFormatHandler;
            ViewModelEvents.ShowOkErrorDialogEvent -= ShowOkErrorDialogHandler;
            ViewModelEvents.ShowYesNoDialogEvent -= ShowYesNoDialogHandler;
            ViewModelEvents.ShowOkDialogEvent -= ShowOkDialogHandler;
            ViewModelEvents.ShowUserEntryEvent -= ShowUserEntryHandler;
            ViewModelEvents.SetCommandVecForNewTabEvent -= SetCommandVecForTabHandler;
            ViewModelEvents.RequestShowELog -= ELogHandler;
            ViewModelEvents.RequestViewRowDetails -= UpdateViewRowDetails;
            ViewModelEvents.RequestUpdateLog -= UpdateLog;
            ViewModelEvents.RequestSetScriptStatus -= SetScriptStatus;
            ViewModelEvents.RequestSetSRRunning -= SetSRRunning;
            ViewModelEvents.RequestStopHelper -= StopTestHelper;
            ViewModelEvents.RequestCloseTab -= CloseTab;
            Telemetry.GenericEvent("Closed AT Tab");
        }
        #endregion
        #region Init

        /// <summary>
        /// Makes sure the "run a project first" warning in OpenFileCommand is shown once per view
        /// model.
        /// </summary>
        bool DataNotLoadedDisplayed { get; set; }

        /// <summary>
        /// Prepares the workspace for a project folder. When the folder changed, or either folder
        /// is missing, it rebuilds the tree and replaces all tabs with one empty tab; otherwise it
        /// only refreshes the button states.
        /// </summary>
        public void Init(string folder) {
            Telemetry.GenericEvent("Opened AT Tab");

            Config.Config cfg = Config.Config.Instance;
            // Copies the saved auto-validate setting into the bound ValidateOnRun.
            ValidateOnRun = cfg.AutoRunValidate;

            // We need to reload the script data when the last project folder isn't the same as the new project folder
            var reload = false;

            // Folders that no longer exist become empty strings, which forces a reload below.
            if (!Directory.Exists(LastFolder)) {
                LastFolder = string.Empty;
            }
            if (!Directory.Exists(folder)) {
                folder = string.Empty;
            }
            // An empty LastFolder (first Init) or an empty target always reloads, without asking.
            if (string.IsNullOrEmpty(LastFolder) || string.IsNullOrEmpty(folder)) {
                reload = true;
            } else {
                // Folders are compared by parent path and leaf name with case-sensitive Equals;
                // for example, C:\p\scripts against C:\q\scripts differs in the parent and
                // triggers the prompt.
                DirectoryInfo oldDir = new DirectoryInfo(LastFolder);
                DirectoryInfo newDir = new DirectoryInfo(folder);
                if (!((oldDir.Parent!.FullName.Equals(newDir.Parent!.FullName)) && oldDir.Name.Equals(newDir.Name))) {
                    MainViewModel vm = ViewModelLocator.Main;
                    bool yesNo = true;
                    // Headless mode takes the yes answer without showing a dialog; with no main
                    // view model the answer is no and nothing reloads.
                    if (!RunHeadless) {
                        yesNo = vm?.ShowYesNoDialog("AT", "Project has changed. Do you want to use the new AT folder?", DIALOG_ICON.Warn) ?? false;
                    }
                    if (yesNo) {
                        reload = true;
                        LastFolder = folder;
                    }
                }
            }
            // When reloading, the configured script location is updated only if the new folder
            // exists; otherwise the existing ProjectScriptLocation is kept and becomes LastFolder.
            if (reload) {
                if (Directory.Exists(folder)) {
                    cfg.SetProjectScriptLocation(folder);
                }
                ATTreeViewModel atTree = ViewModelLocator.ATTree;
                atTree.ATFolder = cfg.ProjectScriptLocation;
                LastFolder = atTree.ATFolder;
                // The project file is reloaded after the location change, so the tree and scripts
                // read the new folder's settings.
                cfg.LoadProjectFile();
                atTree.InitMainTreeView();
                atTree.ReLoadTreeView();

                // All existing tabs are replaced by one cleared tab holding only the dummy step,
                // so no script from the old folder stays open.
                ATTabViewModel atvm = new ATTabViewModel(DialogService);
                atvm.ClearTab();
                // The dummy CMD_NONE step is the empty placeholder row kept at the end of every
                // tab's step list.
                ATStep step = new ATStep {
                    Cmd = new BaseCommand(CommandId.CMD_NONE, string.Empty, "", true, "") {
                        IsDummy = true
                    }, Enabled = true
                };
                atvm.TestSteps.Add(step);
                ScriptTabs.Clear();
                ScriptTabs.Add(atvm);
                SelectedItem = atvm;
                // Buttons stay disabled until a script is opened; the undo point records the empty
                // starting state.
                SetBtnCmdStates(CommonTypes.CommonTypes.ATStatuses.Disabled);
                atvm.CreateUndoRedoPoint();
            } else {
                SetBtnCmdStates(Status);
            }
        }
        #endregion
        #region Static functions
        /// <summary>
        /// Adds the opened script's full path to the most-recently-used list.
        /// </summary>
        private static void UpdateMRULists(string scriptFile) {
            ATUtil.MRU.InsertFile(scriptFile);
        }

        /// <summary>
        /// Publishes a tab's steps to Config. It builds the command list and the breakpoint indexes
        /// from the steps, resets row states so step 0 is Next, and keeps the breakpoint map in
        /// line with the new list.
        /// </summary>
        public static void UpdateScript(string name, ObservableCollection<ATStep> steps) {
            BreakpointList bpList = new BreakpointList();
            CommandList commList = new CommandList();

            var index = 0;
            // Breakpoints are recorded by step position; for example, breakpoints on steps 1 and 3
            // give bpList [1, 3].
            foreach (ATStep step in steps) {
                commList.Add(step.Cmd);
                if (step.BpEnabled) { bpList.Add(index); }
                // Row state goes through the locator's AT view model, with step 0 marked Next and
                // the others None; that method ignores dummy rows.
                if (index == 0) {
                    ViewModelLocator.AT.InvalidateListViewItem(name, index,
                        CommandState.Next, setAsSelected: false);
                } else {
                    ViewModelLocator.AT.InvalidateListViewItem(name, index, CommandState.None, false);
                }
                index++;
            }
            // An existing map entry is replaced, or removed when no breakpoints remain; a new
            // entry is added only when there is at least one breakpoint.
            if (Config.Config.Instance.BreakpointMap.ContainsKey(name)) {
                if (bpList.Count > 0) { Config.Config.Instance.BreakpointMap[name] = bpList; }
                else { Config.Config.Instance.BreakpointMap.Remove(name); }
            } else if (bpList.Count > 0) {
                Config.Config.Instance.BreakpointMap.Add(name, bpList);
            }

            Config.Config.Instance.UpdateScript(name, commList);
        }
        #endregion
        #region Workspace

        /// <summary>
        /// The plain name saved in DisplayNameUnMod is what ATModifiedFlag adds the modified marker
        /// to.
        /// </summary>
        public override void InitWorkspace() {
            base.InitWorkspace();
            DisplayName = "AT";
            DisplayNameUnMod = DisplayName;
        }

        /// <summary>
        /// Refuses to close while the runner is executing. If scripts are modified it asks once,
        /// and only then closes every tab.
        /// </summary>
        public override bool IsWorkspaceOkToClose(bool closingAll) {
            if (SR?.Running ?? false) {
                ViewModelLocator.Main?.ShowOkDialog("ERROR: AT script running", "You must stop the AT script before closing this tab", DIALOG_ICON.Error);
                return false;
            }
            bool okToClose = true;
            if (ATModifiedFlag) {
                okToClose = ViewModelLocator.Main?.ShowYesNoDialog("WARNING: Unsaved scripts in AT", "Do you want to close without saving them?", DIALOG_ICON.Warn) ?? false;
                if (okToClose) {
                    // Clearing DirtyFile on every tab makes SaveScriptHelper return at once for
                    // each tab, so CloseAllTabsCommand closes them without a save prompt per tab.
                    foreach (ATTabViewModel tab in ScriptTabs) {
                        tab.DirtyFile = false;
                    }
                }
            }
            if (okToClose) {
                // Closing goes through the command so it follows the same path as the menu item.
                CloseAllTabsCommand.Execute(null);
            }
            return okToClose;
        }

        protected override void OnDispose() {
            base.OnDispose();
        }

        /// <summary>
        /// Removes the modified marker from the start of the caption, comparing with
        /// CurrentCultureIgnoreCase, and clears the base flag.
        /// </summary>
        public override void ClearModifiedFlag() {
            ModifiedFlag = false;
            if (DisplayName.StartsWith(NveAppAttributes.ModifiedFlagTabDisplay, StringComparison.CurrentCultureIgnoreCase)) {
                DisplayName = DisplayName.Remove(0, NveAppAttributes.ModifiedFlagTabDisplay.Length);
            }
        }
        #endregion
        #region Commands

        /// <summary>
        /// Inserts a call to the named subroutine into the selected tab. It reloads the script
        /// dictionary, builds the call with an empty value for each declared parameter, inserts it
        /// at the selected row and republishes the tab.
        /// </summary>
        public void InsertAsCall(string subScriptName) {
            CopiedSteps.Clear();
            Config.Config cfg = Config.Config.Instance;

            // The dictionary is reloaded so subroutines added since the last load are found by
            // GetSubroutineNames.
            ScriptParser.ReloadScriptDictionary();

            StringList? subParameters = new StringList();


            // Names match ignoring case, and each parameter becomes "name="; for example,
            // parameters A and B give ["A=", "B="]. Parameters from every matching pair are
            // appended.
            foreach (SubroutinePair pair in cfg.GetSubroutineNames()) {
                if (pair.Item1.Equals(subScriptName, StringComparison.CurrentCultureIgnoreCase) &&
                    pair.Item2 != null) {
                    foreach (string parm in pair.Item2) {
                        subParameters.Add(parm + "=");
                    }
                }
            }
            // The call command is built with the literal "WARN" as its second argument and then
            // converted to a BaseCommand for the step.
            CallCommand call = ScriptParser.MakeCallCommand(subScriptName, "WARN", subParameters);

            var step = new ATStep {
                Cmd = BaseCommand.MakeCommandFromBaseCommand(call), Enabled = true,
                CommandIndents = 0
            };

            // With no row selected (SelectedVarIndex below zero) the call goes to the top of the
            // script.
            var index = 0;

            if (SelectedItem != null) {
                if (SelectedItem.SelectedVarIndex >= 0) {
                    index = SelectedItem.SelectedVarIndex;
                }
                SelectedItem.TestSteps.Insert(index, step);
                // Republishing refreshes Config's command list and breakpoint map; the indents are
                // then re-read so the new step and those below it show the right nesting.
                UpdateScript(SelectedItem.TabName, SelectedItem.TestSteps);
                UpdateDisplayedIndents(SelectedItem);
                SelectedItem.DirtyFile = true;
            }
        }

        // Validate on Run
        RelayCommand? _ValidateOnRunCommand;
        /// <summary>
        /// Created on first read and cached in its backing field, as every command property here
        /// is, so bindings share one instance. Executing copies the current ValidateOnRun value
        /// into Config.AutoRunValidate.
        /// </summary>
        public RelayCommand ValidateOnRunCommand {
            get {
                return _ValidateOnRunCommand ?? (_ValidateOnRunCommand = new RelayCommand(() => {
                    Config.Config.Instance.AutoRunValidate = ValidateOnRun;
                }, () => true));
            }
        }

        // Show local vars
        RelayCommand? _showAtLocalVar;
        /// <summary>
        /// Asks the main view model to show the local variables view.
        /// </summary>
        public RelayCommand ShowAtLocalVar {
            get {
                return _showAtLocalVar ?? (_showAtLocalVar = new RelayCommand(() => {
                    ViewModelLocator.Main.ShowAtLocalVar();
                }, () => true));
            }
        }

        // Show the log
        RelayCommand? _showAtFindResults;
        /// <summary>
        /// Asks the main view model to show the find-results pane.
        /// </summary>
        public RelayCommand ShowAtFindResults {
            get {
                return _showAtFindResults ?? (_showAtFindResults = new RelayCommand(() => {
                    ViewModelLocator.Main.ShowAtFindResults();
                }, () => true));
            }
        }

        // Hide the log
        RelayCommand? _hideAtFindResults;
        /// <summary>
        /// Asks the main view model to hide the find-results pane.
        /// </summary>
        public RelayCommand HideAtFindResults {
            get {
                return _hideAtFindResults ?? (_hideAtFindResults = new RelayCommand(() => {
                    ViewModelLocator.Main.HideAtFindResults();
                }, () => true));
            }
        }

        // Show find dialog
        RelayCommand? _showAtFind;
        /// <summary>
        /// Asks the main view model to open the find dialog.
        /// </summary>
        public RelayCommand ShowAtFind {
            get {
                return _showAtFind ?? (_showAtFind = new RelayCommand(() => {
                    ViewModelLocator.Main.ShowAtFind();
                }, () => true));
            }
        }

        // Message Popup Remove all breakpoints
        RelayCommand? _RemoveAllBreakpointsCommand;
        /// <summary>
        /// Clears the whole breakpoint map in Config and the BpEnabled flag on every step of every
        /// open tab.
        /// </summary>
        public RelayCommand RemoveAllBreakpointsCommand {
            get {
                return _RemoveAllBreakpointsCommand ?? (_RemoveAllBreakpointsCommand = new RelayCommand(() => {
                    Telemetry.GenericEvent("Remove all AT breakpoints");
                    Config.Config.Instance.BreakpointMap.Clear();
                    foreach (var tab in ScriptTabs) {
                        foreach (ATStep step in tab.TestSteps) {
                            step.BpEnabled = false;
                        }
                    }
                }, () => true));
            }
        }

        // AT Options
        RelayCommand? _atOptionsCommand;
        /// <summary>
        /// Opens the options dialog preset with the current prompt settings. On OK it turns the
        /// file-save and script-end prompts back on for each option selected; options left
        /// unselected do not change Config.
        /// </summary>
        public RelayCommand ATOptionsCommand {
            get {
                return _atOptionsCommand ?? (_atOptionsCommand = new RelayCommand(() => {
                    var vm = ViewModelLocator.DlgATOptions;
                    vm.Init(Config.Config.Instance.AskForFileSave(), Config.Config.Instance.AskForResetTestOptions());
                    DialogService.ShowDialog<Views.Dialogs.DlgATOptionsView>(this, vm);
                    if (vm.DialogResult == true) {
                        if (vm.ShowSaveOptions) {
                            Config.Config.Instance.SetPromptAtFileSave(true);
                        }
                        if (vm.ShowScriptEndOptions) {
                            Config.Config.Instance.SetPromptAtEnd(true);
                        }
                    }
                }, () => true));
            }
        }

        // File > New
        RelayCommand? _newFileCommand;
        /// <summary>
        /// Creates a new script through NewScript; disabled while the runner executes.
        /// </summary>
        public RelayCommand NewFileCommand {
            get {
                return _newFileCommand ?? (_newFileCommand = new RelayCommand(() => {
                    NewScript();
                }, () => !SRRunning));
            }
        }

        /// <summary>
        /// Opens a script file into a tab, or selects it when a tab with that name is already open.
        /// A dirty open tab can be reloaded, discarding its edits, only when the user agrees and no
        /// script is running.
        /// </summary>
        void HandleSetProjectFolder(FileInfo fi, string fileName) {
            // The tab name is the file name without its extension; for example, "Pump Test.xml"
            // gives "Pump Test".
            var tabName = fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length);
            var found = false;
            foreach (var tab in ScriptTabs) {
                if (tab.TabName == tabName) {
                    found = true;
                    if (tab.DirtyFile) {
                        MainViewModel vm = ViewModelLocator.Main;
                        if (SRRunning) {
                            vm.ShowOkDialog("AT", "AT will not re-load a script that is running", DIALOG_ICON.Warn);
                        } else {
                            // Removing the tab and clearing found sends control into the load path
                            // below, which reads the file again.
                            if (vm.ShowYesNoDialog("AT", "Re-load script and lose changes?", DIALOG_ICON.Info)) {
                                ScriptTabs.Remove(tab);
                                found = false;
                            }
                        }
                    }
                    SelectedItem = tab;
                    break;
                }
            }
            if (!found) {
                var fileChanged = false;
                var ArchaicCmdInUse = false;
                var ut = ScriptParser.FileUpdateType.FILEUPDATE_NONE;
                // OpenFile sets fileChanged when the parser altered the content while reading,
                // which becomes the tab's DirtyFile, and sets ut when the file format needs
                // updating.
                SP.OpenFile(fileName, ref fileChanged, ref ArchaicCmdInUse, ref ut);

                var atvm = new ATTabViewModel(DialogService) {
                    TabName = tabName, FullPath = fi.DirectoryName!, FullName = fi.FullName,
                    DirtyFile = fileChanged
                };
                Config.Config cfg = Config.Config.Instance;
                var cl = Config.Config.CopyCommandVec(SP.Commands);
                atvm.IsLocked = cfg.IsLockedScript(tabName);
                // The parsed commands are registered with Config under the tab name in both the
                // no-subs and the full script lists.
                cfg.UpdateScriptNoSubs(atvm.TabName, cl);
                cfg.UpdateScript(atvm.TabName, cl);
                var index = 0;
                foreach (BaseCommand cmd in cl) {
                    // The breakpoint is looked up at the current step count, which equals the
                    // index of the step about to be added.
                    var isBpSet = cfg.IsBreakPointSet(tabName, atvm.TestSteps.Count);
                    var indentsToUse = 0;
                    cfg.GetIndent(tabName, index++, ref indentsToUse);
                    var step = new ATStep {
                        Cmd = cmd, BpEnabled = isBpSet, State = cmd.CmdState + (isBpSet ? (int)CommandState.BpSet : 0),
                        Enabled = cmd.Enabled, CommandIndents = indentsToUse
                    };
                    atvm.TestSteps.Add(step);
                }

                // Adds the trailing dummy row after the file's commands, matching every other tab.
                var step2 = new ATStep {
                    Cmd = new BaseCommand(CommandId.CMD_NONE, string.Empty, "", true, "") {
                        IsDummy = true
                    }, Enabled = true
                };
                atvm.TestSteps.Add(step2);

                // A format update needs loaded project data. UPDATEONLY saves this tab; UPDATEALL
                // also rewrites every project script through CheckAllFilesFormat and reports when
                // any file had the old format.
                if (ut == ScriptParser.FileUpdateType.FILEUPDATE_UPDATEONLY || ut == ScriptParser.FileUpdateType.FILEUPDATE_UPDATEALL) {
                    MainViewModel vm = ViewModelLocator.Main;
                    if (!DataLoaded) {
                        var msg = "Project must be running to update the scripts";
                        vm?.ShowOkDialog("Search Failed", msg, DIALOG_ICON.Warn);
                    } else {
                        if (ut == ScriptParser.FileUpdateType.FILEUPDATE_UPDATEONLY) {
                            // SaveScriptHelper returns at once for a clean tab, so this writes
                            // only when the parser marked the file as changed.
                            SaveScriptHelper(atvm, false, false, FileSaveOptions.FILESAVE_YES);
                        } else if (ut == ScriptParser.FileUpdateType.FILEUPDATE_UPDATEALL) {
                            SaveScriptHelper(atvm, false, false, FileSaveOptions.FILESAVE_YES);
                            var AnyWithOldFormat = false;
                            var SwitchDescChanges = new StringPairList();
                            CheckAllFilesFormat(true, ref AnyWithOldFormat, ScriptParser.SwitchInfoUpdateType.SWITCHINFOUPDATE_TOLOC, SwitchDescChanges);
                            if (AnyWithOldFormat) {
                                vm.ShowOkDialog("AT", "Scripts updated.", DIALOG_ICON.Default);
                            }
                        }
                    }
                }

                // A lone clean "Untitled" placeholder is replaced, so opening the first script
                // does not leave an empty tab next to it.
                if (ScriptTabs.Count == 1 && !ScriptTabs[0].DirtyFile && ScriptTabs[0].TabName.Equals("Untitled")) {
                    ScriptTabs.RemoveAt(0);
                    ScriptTabs.Add(atvm);
                } else {
                    ScriptTabs.Add(atvm);
                }
                SelectedItem = atvm;
                // Always true here because the dummy step was added above, so any opened script
                // sets the status to Ready.
                if (SelectedItem.TestSteps.Count > 0) {
                    SetBtnCmdStates(CommonTypes.CommonTypes.ATStatuses.Ready);
                }
                if (atvm.TestSteps.Count > 0) {
                    // Marks the first row as the next command to run and selects this tab.
                    InvalidateListViewItem(tabName, 0, CommandState.Next, true);
                }
                atvm.CreateUndoRedoPoint();
            }
            // Every open, including reselecting an already open tab, updates the recent-files
            // list.
            UpdateMRULists(fi.FullName);
        }

        // File > Open
        RelayCommand<string>? _openFileCommand;
        /// <summary>
        /// Opens the given file, or asks for one when the argument is empty. The script's folder
        /// must be accepted by SetProjectFolder before the tab is loaded, and the command is
        /// disabled while the runner executes.
        /// </summary>
        public RelayCommand<string> OpenFileCommand {
            get {
                return _openFileCommand ?? (_openFileCommand = new RelayCommand<string>((fileName) => {
                    // Warns once that some commands need data that only exists after running a
                    // project.
                    if (!DataLoaded && !DataNotLoadedDisplayed) {
                        ViewModelLocator.Main.ShowOkDialog(
                            "Opening File Warning",
                            "It is recommended to have run an nVe project before opening a script.\n" +
                            "There is data needed for some commands which is only " +
                            "available after running.", DIALOG_ICON.Warn);
                        DataNotLoadedDisplayed = true;
                    }

                    Config.Config cfg = Config.Config.Instance;

                    if (string.IsNullOrEmpty(fileName)) {
                        BrowseOpenFiles(out OpenFileDialogSettings settings, cfg.ProjectScriptLocation);
                        // A cancelled dialog ends the command without changing tabs.
                        if (DialogService.ShowOpenFileDialog(this, settings) != true) { return; }
                        fileName = settings.FileName;
                    }

                    var fi = new FileInfo(fileName);
                    // Headless runs change the project folder without asking.
                    var askChangeFolder = !RunHeadless;

                    // With ChangeIfSubFolder false, a file under the current project folder opens
                    // without a folder change; a file elsewhere may prompt, close all scripts and
                    // switch folders first.
                    if (SetProjectFolder(fi.DirectoryName!, askChangeFolder, false)) {
                        HandleSetProjectFolder(fi, fileName);
                    }

                    var DummyError = false;
                    // QuickParseFile reports in Item1 whether the file is a subroutine. This runs
                    // on the selected tab whether or not a new tab was loaded above.
                    var Res = ScriptParser.QuickParseFile(SelectedItem!.FullName, ref DummyError);

                    SelectedItem.IsSubroutine = Res.Item1;
                    // A headless caller learns that the AT is ready to run through the node data
                    // service.
                    if (RunHeadless) {
                        NodeDataService.SetAtStatus(NveStatus.SR_READY);
                    }
                }, fileName => { return !SRRunning; }));
            }
        }

        // File > Save
        RelayCommand? _saveFileCommand;
        /// <summary>
        /// Saves the selected tab. If the saved file's subroutine status changed, it updates the
        /// tab and the first tree item with the same full path, compared ignoring case.
        /// </summary>
        public RelayCommand SaveFileCommand {
            get {
                return _saveFileCommand ?? (_saveFileCommand = new RelayCommand(() => {
                    SaveScriptHelper(SelectedItem, false, false, FileSaveOptions.FILESAVE_YES);

                    var dummyBool = false;
                    // The old subroutine flag is captured before re-parsing, so the comparison
                    // below shows whether this save changed it.
                    var oldIsSubroutine = SelectedItem?.IsSubroutine ?? false;
                    var Res = ScriptParser.QuickParseFile(SelectedItem!.FullName, ref dummyBool);

                    if (Res.Item1 != oldIsSubroutine) {
                        SelectedItem.IsSubroutine = Res.Item1;

                        foreach (Item IVM in ViewModelLocator.ATTree.TreeItemsFlat) {
                            if (String.Equals(SelectedItem.FullName, IVM.FullName, StringComparison.CurrentCultureIgnoreCase)) {
                                IVM.IsSubroutine = Res.Item1;
                                break;
                            }
                        }
                    }
                }, () => !SRRunning));
            }
        }

        // File > Save as
        RelayCommand? _saveFileAsCommand;
        /// <summary>
        /// Saves the selected tab under a new name through SaveScriptAs.
        /// </summary>
        public RelayCommand SaveFileAsCommand {
            get {
                return _saveFileAsCommand ?? (_saveFileAsCommand = new RelayCommand(() => {
                    SaveScriptAs(SelectedItem);
                }, () => !SRRunning));
            }
        }

        // File > Save all
        RelayCommand? _SaveAllFilesCommand;
        /// <summary>
        /// Saves only dirty tabs with FILESAVE_YES, so no question dialog appears; an Untitled tab
        /// still opens the Save As dialog.
        /// </summary>
        public RelayCommand SaveAllFilesCommand {
            get {
                return _SaveAllFilesCommand ?? (_SaveAllFilesCommand = new RelayCommand(() => {
                    foreach (var tab in ScriptTabs) {
                        if (tab.DirtyFile) { SaveScriptHelper(tab, false, false, FileSaveOptions.FILESAVE_YES); }
                    }
                }, () => !SRRunning));
            }
        }

        // File > Update all
        RelayCommand? _updateAllCommand;
        /// <summary>
        /// Rewrites every project script whose format is out of date and reports whether any
        /// changed; project data must be loaded first.
        /// </summary>
        public RelayCommand UpdateAllCommand {
            get {
                return _updateAllCommand ?? (_updateAllCommand = new RelayCommand(() => {
                    Telemetry.GenericEvent("Update all AT scripts called");
                    string msg;
                    if (!DataLoaded) {
                        MainViewModel vm = ViewModelLocator.Main;
                        msg = "nVe Project must running to use this utility";
                        vm?.ShowOkDialog("AT", msg, DIALOG_ICON.Error);
                    } else {
                        var AnyWithOldFormat = false;
                        var SwitchDescChanges = new StringPairList();

                        // updateFiles true makes CheckFileFormat write each file the parser marked
                        // dirty, with switch info updated in TOLOC mode.
                        CheckAllFilesFormat(true, ref AnyWithOldFormat, ScriptParser.SwitchInfoUpdateType.SWITCHINFOUPDATE_TOLOC, SwitchDescChanges);

                        MainViewModel vm = ViewModelLocator.Main;
                        if (AnyWithOldFormat) {
                            var msg1 = "Files updated to the latest format";
                            vm?.ShowOkDialog("AT", msg1, DIALOG_ICON.Info);
                        } else {
                            var msg1 = "No format update needed";
                            vm?.ShowOkDialog("AT", msg1, DIALOG_ICON.Info);
                        }
                    }
                }, () => !SRRunning));
            }
        }

        // ScriptTab popup > Close
        RelayCommand? _closeTabCommand;
        /// <summary>
        /// Closes the selected tab, offering to save it first.
        /// </summary>
        public RelayCommand CloseTabCommand {
            get {
                return _closeTabCommand ?? (_closeTabCommand = new RelayCommand(() => {
                    CloseScriptHelper(SelectedItem, FileSaveOptions.FILESAVE_YES);
                }, () => !SRRunning));
            }
        }

        // ScriptTab popup > Close All
        RelayCommand? _closeAllTabsCommand;
        /// <summary>
        /// Closes every tab; the last one is reset rather than removed.
        /// </summary>
        public RelayCommand CloseAllTabsCommand {
            get {
                return _closeAllTabsCommand ?? (_closeAllTabsCommand = new RelayCommand(() => {
                    CloseAllScriptFilesHelper();
                }, () => !SRRunning));
            }
        }

        // ScriptTab popup > Close All But This
        RelayCommand? _closeAllTabsButThisCommand;
        /// <summary>
        /// Closes every tab whose name differs, ignoring case, from the selected tab's name.
        /// </summary>
        public RelayCommand CloseAllTabsButThisCommand {
            get {
                return _closeAllTabsButThisCommand ?? (_closeAllTabsButThisCommand = new RelayCommand(() => {
                    CloseAllScriptFilesHelper(SelectedItem);
                }, () => !SRRunning));
            }
        }

        // Tools > Pause
        RelayCommand? _pauseCommand;
        /// <summary>
        /// Sets the status to Paused before asking the runner to pause. The command has no
        /// CanExecute, so its availability comes from the PauseCommandEnabled binding.
        /// </summary>
        public RelayCommand PauseCommand {
            get {
                return _pauseCommand ?? (_pauseCommand = new RelayCommand(() => {
                    SetBtnCmdStates(CommonTypes.CommonTypes.ATStatuses.Paused);
                    SR.PauseScript();
                }));
            }
        }

        // Edit Step
        RelayCommand? _EditStepCommand;
        /// <summary>
        /// Forwards to the selected tab's edit command, using that command's CanExecute for both
        /// checks.
        /// </summary>
        public RelayCommand EditStepCommand {
            get {
                return _EditStepCommand ?? (_EditStepCommand = new RelayCommand(() => {
                    if (SelectedItem != null && SelectedItem.EditStepCommand.CanExecute(null)) {
                        SelectedItem.EditStepCommand.Execute(null);
                    }
                }, () => SelectedItem?.EditStepCommand.CanExecute(null) ?? false));
            }
        }

        // Add Step command
        RelayCommand? _addStepCommand;
        /// <summary>
        /// After a step is added, the tab has at least one step, so the status becomes Ready and
        /// the run buttons are enabled.
        /// </summary>
        public RelayCommand AddStepCommand {
            get {
                return _addStepCommand ?? (_addStepCommand = new RelayCommand(() => {
                    if (SelectedItem != null) {
                        if (SelectedItem.AddStepCommand.CanExecute(null)) { SelectedItem.AddStepCommand.Execute(null); }
                        if (SelectedItem.TestSteps.Count <= 0) { return; }
                        SetBtnCmdStates(CommonTypes.CommonTypes.ATStatuses.Ready);
                    }
                }, () => SelectedItem?.AddStepCommand.CanExecute(null) ?? false));
            }
        }

        // Move up
        RelayCommand? _moveStepUpCommand;
        /// <summary>
        /// Forwards to the selected tab's move-up command when it can execute.
        /// </summary>
        public RelayCommand MoveStepUpCommand {
            get {
                return _moveStepUpCommand ?? (_moveStepUpCommand = new RelayCommand(() => {
                    if (SelectedItem != null && SelectedItem.MoveStepUpCommand.CanExecute(null)) { SelectedItem.MoveStepUpCommand.Execute(null); }

                }, () => SelectedItem?.MoveStepUpCommand.CanExecute(null) ?? false));
            }
        }

        // Move down
        RelayCommand? _moveStepDownCommand;
        /// <summary>
        /// Forwards to the selected tab's move-down command when it can execute.
        /// </summary>
        public RelayCommand MoveStepDownCommand {
            get {
                return _moveStepDownCommand ?? (_moveStepDownCommand = new RelayCommand(() => {
                    if (SelectedItem != null && SelectedItem.MoveStepDownCommand.CanExecute(null)) { SelectedItem.MoveStepDownCommand.Execute(null); }

                }, () => SelectedItem?.MoveStepDownCommand.CanExecute(null) ?? false));
            }
        }

        // Copy
        RelayCommand? _copyStepCommand;
        /// <summary>
        /// Forwards to the selected tab's copy command when it can execute.
        /// </summary>
        public RelayCommand CopyStepCommand {
            get {
                return _copyStepCommand ?? (_copyStepCommand = new RelayCommand(() => {
                    if (SelectedItem != null && SelectedItem.CopyStepCommand.CanExecute(null)) { SelectedItem.CopyStepCommand.Execute(null); }
                }, () => SelectedItem?.CopyStepCommand.CanExecute(null) ?? false));
            }
        }

        // Paste
        RelayCommand? _pasteStepCommand;
        /// <summary>
        /// As with AddStepCommand, a paste that leaves any step in the tab sets the status to
        /// Ready.
        /// </summary>
        public RelayCommand PasteStepCommand {
            get {
                return _pasteStepCommand ?? (_pasteStepCommand = new RelayCommand(() => {
                    if (SelectedItem != null) {
                        if (SelectedItem.PasteStepCommand.CanExecute(null)) { SelectedItem.PasteStepCommand.Execute(null); }
                        if (SelectedItem.TestSteps.Count <= 0) { return; }
                        SetBtnCmdStates(CommonTypes.CommonTypes.ATStatuses.Ready);
                    }
                }, () => SelectedItem?.PasteStepCommand.CanExecute(null) ?? false));
            }
        }

        // Cut
        RelayCommand? _cutStepCommand;
        /// <summary>
        /// Enabled only when no script runs and a row is selected; if cutting empties the tab, the
        /// buttons switch to Disabled.
        /// </summary>
        public RelayCommand CutStepCommand {
            get {
                return _cutStepCommand ?? (_cutStepCommand = new RelayCommand(() => {
                    if (SelectedItem != null) {
                        if (SelectedItem.CutStepCommand.CanExecute(null)) { SelectedItem.CutStepCommand.Execute(null); }
                        if (SelectedItem.TestSteps.Count <= 0) { SetBtnCmdStates(CommonTypes.CommonTypes.ATStatuses.Disabled); }
                    }
                }, () => !SRRunning && (SelectedItem?.SelectedVarItem != null)));
            }
        }

        // Delete
        RelayCommand? _deleteStepCommand;
        /// <summary>
        /// Enabled only when no script runs and a row is selected; if deleting empties the tab, the
        /// buttons switch to Disabled.
        /// </summary>
        public RelayCommand DeleteStepCommand {
            get {
                return _deleteStepCommand ?? (_deleteStepCommand = new RelayCommand(() => {
                    if (SelectedItem != null) {
                        if (SelectedItem.DeleteStepCommand.CanExecute(null)) { SelectedItem.DeleteStepCommand.Execute(null); }
                        if (SelectedItem.TestSteps.Count <= 0) { SetBtnCmdStates(CommonTypes.CommonTypes.ATStatuses.Disabled); }
                    }
                }, () => !SRRunning && (SelectedItem?.SelectedVarItem != null)));
            }
        }

        // Run
        RelayCommand? _runCommand;
        /// <summary>
        /// Starts or resumes the integrated runner from the first instruction. It refuses once a
        /// legacy AT run has started, and needs a loaded project.
        /// </summary>
        public RelayCommand RunCommand {
            get {
                return _runCommand ?? (_runCommand = new RelayCommand(() => {
                    if (ViewModelLocator.Main.GetAtRunMode() == VWF.VWF_Common.ATRunMode.AT_LEGACY) {
                        ViewModelLocator.Main.ShowOkDialog("AT Legacy Error", "Cannot run integrated AT after starting a script with AT legacy. Re-start simulation to do so",
                            DIALOG_ICON.Error);
                        return;
                    }
                    MainViewModel vm = ViewModelLocator.Main;
                    if (vm?.IsProjectLoaded == true) {
                        // Starting instruction 0 makes StartHelperFunction run from the top and
                        // allows its validate-on-run check.
                        Config.Config.Instance.StartingInstruction = 0;
                        if (!RunHeadless) { LogFile = string.Empty; }
                        RunHelper(false);
                    } else {
                        var msg = "Project must be running to run a script";
                        vm?.ShowOkDialog("Run Failed", msg, DIALOG_ICON.Error);
                    }
                }));
            }
        }

        // Run bypass
        RelayCommand? _runBypassCommand;
        /// <summary>
        /// Same as RunCommand but with message boxes bypassed; it leaves LogFile unchanged.
        /// </summary>
        public RelayCommand RunBypassCommand {
            get {
                return _runBypassCommand ?? (_runBypassCommand = new RelayCommand(() => {
                    if (ViewModelLocator.Main.GetAtRunMode() == VWF.VWF_Common.ATRunMode.AT_LEGACY) {
                        ViewModelLocator.Main.ShowOkDialog("AT Legacy Error", "Cannot run integrated AT after starting a script with AT legacy. Re-start simulation to do so",
                            DIALOG_ICON.Error);
                        return;
                    }
                    Telemetry.GenericEvent("AT run with message boxes bypassed");
                    MainViewModel vm = ViewModelLocator.Main;
                    if (vm?.IsProjectLoaded == true) {
                        Config.Config.Instance.StartingInstruction = 0;
                        RunHelper(true);
                    } else {
                        var msg = "Project must be running to run a script";
                        vm?.ShowOkDialog("Run Failed", msg, DIALOG_ICON.Error);
                    }
                }));
            }
        }

        // Stop command: Terminates Tests if SR Is Running or Closes Tab If Not
        RelayCommand? _stopCommand;
        /// <summary>
        /// Stops the test through StopTestHelper (pause, optional log save, tab reload) and then
        /// lets the runner handle the model stop.
        /// </summary>
        public RelayCommand StopCommand {
            get {
                return _stopCommand ?? (_stopCommand = new RelayCommand(() => {
                    StopTestHelper();
                    SR.HandleStopModel();
                }));
            }
        }

        /// <summary>
        /// Executes one instruction. When idle it saves the scripts with run prompts and starts a
        /// single-step run with message boxes shown; when running it reselects the runner's current
        /// script tab and steps once.
        /// </summary>
        public void SingleStepHelper() {
            Config.Config cfg = Config.Config.Instance;

            cfg.StartingInstruction = 0;

            if (!SRRunning) {
                // A cancelled save question ends the command before anything starts.
                if (!SaveAllScriptFilesHelper(false, true)) { return; }
            } else {
                foreach (var tab in ScriptTabs) {
                    if (tab.TabName.Equals(cfg.GetScriptName(), StringComparison.CurrentCultureIgnoreCase)) {
                        SelectedItem = tab;
                        break;
                    }
                }
            }

            if (!SRRunning) {
                SR.BypassMessageBox = false;
                StartHelperFunction(true);
            } else {
                SR.SingleStep();
            }

            RunState = RunStateEnum.RunStateRunning;
        }


        // Tools > Step into
        RelayCommand? _singleStepCommand;
        /// <summary>
        /// Single-step entry point; refuses after a legacy AT run, then defers to SingleStepHelper.
        /// </summary>
        public RelayCommand SingleStepCommand {
            get {
                return _singleStepCommand ?? (_singleStepCommand = new RelayCommand(() => {
                    if (ViewModelLocator.Main.GetAtRunMode() == VWF.VWF_Common.ATRunMode.AT_LEGACY) {
                        ViewModelLocator.Main.ShowOkDialog("AT Legacy Error", "Cannot run integrated AT after starting a script with AT legacy. Re-start simulation to do so",
                            DIALOG_ICON.Error);
                        return;
                    }
                    SingleStepHelper();
                }));
            }
        }

        // Validate
        RelayCommand? _validateCommand;
        /// <summary>
        /// Validates the selected script and writes any errors to the log. It needs a loaded
        /// project, and unsaved tabs must be saved first, since the validator works on files.
        /// </summary>
        public RelayCommand ValidateCommand {
            get {
                return _validateCommand ?? (_validateCommand = new RelayCommand(() => {
                    MainViewModel vm = ViewModelLocator.Main;
                    if (vm?.IsProjectLoaded == true) {
                        // The log is cleared first, so it afterwards shows only this validation's
                        // errors.
                        ClearLog();
                        if (SR != null) {
                            Config.Config cfg = Config.Config.Instance;
                            ScriptValidator validator = new ScriptValidator();
                            var SaveFilesFirst = false;
                            foreach (var tab in ScriptTabs) {
                                if (tab.DirtyFile) {
                                    SaveFilesFirst = true;
                                    break;
                                }
                            }
                            if (SaveFilesFirst) {
                                var msg = "There are unsaved scripts in your project. The files must be saved to run the validation check. Save?";
                                // Declining the save, or cancelling any save question, ends the
                                // validation without checking.
                                if (!vm.ShowYesNoDialog("Save Files?", msg, DIALOG_ICON.Info)) {
                                    return;
                                }
                                if (!SaveAllScriptFilesHelper(false, false)) { return; }
                            }
                            if (SelectedItem == null) {
                                return;
                            }
                            // The validator takes the script's file name, built as the tab name
                            // plus ".xml".
                            string fileName = SelectedItem.TabName + ".xml";
                            if (fileName.Equals("Untitled", StringComparison.CurrentCultureIgnoreCase)) {
                                return;
                            }
                            if (!validator.ValidateScript(fileName)) {
                                var errSummary = validator.GetErrorSummary();
                                Logger logger = Logger.Instance;
                                // Each error is logged with its script file and line number
                                // through the shared Logger, which feeds AddLogItem through the
                                // log event.
                                foreach (var logData in errSummary) {
                                    logger.LogTextWithLineNumber(logData.Line, LogType.LOG_ERROR, odsDebug: false, logData.ScriptLineNumber,
                                        logData.ScriptFileName);
                                }
                                const string msg_val_fail = "Script validation failed. Refer to the log window for details.";
                                vm?.ShowOkDialog("AT", msg_val_fail, DIALOG_ICON.Error);
                            }
                        }
                    } else {
                        var msg = "Project must be running to validate a script";
                        vm?.ShowOkDialog("Validation Failed", msg, DIALOG_ICON.Error);
                    }
                }, () => !SRRunning));
            }
        }

        // Save Log
        RelayCommand? _saveLogCommand;
        /// <summary>
        /// Asks for a file name and saves both log documents as RTF.
        /// </summary>
        public RelayCommand SaveLogCommand {
            get {
                return _saveLogCommand ?? (_saveLogCommand = new RelayCommand(() => {
                    SaveLog();
                }, () => true));
            }
        }

        /// <summary>
        /// Shows the modal user-entry dialog owned by the main view model and returns the typed
        /// text, or the literal "NO ENTRY" when the dialog is not confirmed.
        /// </summary>
        public string ShowUserEntry(string userPrompt) {
            DlgUserEntryViewModel vm = ViewModelLocator.DlgUserEntry;
            vm.Init();

            vm.UserPrompt = userPrompt;
            vm.UserValue = string.Empty;
            MainViewModel? mvm = ViewModelLocator.Main;
            if (DialogService.ShowDialog<Views.Dialogs.DlgUserEntryView>(mvm, vm) == true) {
                return vm.UserValue;
            } else {
                return "NO ENTRY";
            }
        }

        // GoToGAP
        RelayCommand<string>? _goToGAPCommand;
        /// <summary>
        /// Asks the main view model to show the given variable in the GAP view; always enabled.
        /// </summary>
        public RelayCommand<string> GoToGAPCommand {
            get {
                return _goToGAPCommand ?? (_goToGAPCommand = new RelayCommand<string>((varName) => {
                    ViewModelLocator.Main?.GoToGap(varName);
                }, varName => { return true; }));
            }

        }

        // Select All
        RelayCommand? _selectAllCommand;
        /// <summary>
        /// Only explains that select-all is disabled and how copying the whole log works.
        /// </summary>
        public RelayCommand SelectAllCommand {
            get {
                return _selectAllCommand ?? (_selectAllCommand = new RelayCommand(() => {
                    ViewModelLocator.Main.ShowOkDialog("Select All Disabled",
                        "Cannot select all. If nothing is selected and \"Copy to Clipboard\" is selected then the entire log will be" +
                        " copied to the clipboard", DIALOG_ICON.Info);
                }, () => { return true; }));
            }
        }

        // Show help
        RelayCommand? _showHelpCommand;
        /// <summary>
        /// Opens the AT basics help page through the main view model's help command when it can
        /// execute.
        /// </summary>
        public RelayCommand ShowHelpCommand {
            get {
                return _showHelpCommand ?? (_showHelpCommand = new RelayCommand(() => {
                    MainViewModel vm = ViewModelLocator.Main;
                    if (vm?.ShowHelpHtmlCommand.CanExecute(null) == true) { vm.ShowHelpHtmlCommand.Execute(@"AT Basics.html"); }
                }));
            }
        }
        #endregion
        #region Methods and Operations

        /// <summary>
        /// Records the status and derives the five button flags and the status text. Missing data
        /// or an unloaded project take precedence and leave every flag false; otherwise the status
        /// decides which flags are on.
        /// </summary>
        public void SetBtnCmdStates(CommonTypes.CommonTypes.ATStatuses status) {
            Status = status;

            var haveSteps = false;
            var bypassCmdEnabled = false;
            bool stepCmdEnabled = false,
                stopCmdEnabled = false, atNotRunning = false;

            // Without data the text is "No Project Data"; with data but no running project it is
            // "Run nVe Project"; a status is only shown once both hold.
            if (!DataLoaded) {
                AtStatus = "No Project Data";
            } else if (!ProjectLoaded) {
                AtStatus = "Run nVe Project";
            } else {
                switch (status) {
                    case CommonTypes.CommonTypes.ATStatuses.Disabled:
                        if (DataLoaded) {
                            AtStatus = "Data Loaded";
                        } else {
                            AtStatus = "Disabled";
                        }
                        break;
                    // Paused turns on haveSteps, stepCmdEnabled and bypassCmdEnabled, so run, stop
                    // and single step can be used.
                    case CommonTypes.CommonTypes.ATStatuses.Paused:
                        haveSteps = true;
                        stepCmdEnabled = true;
                        bypassCmdEnabled = true;
                        AtStatus = "Paused";
                        break;
                    // ErrorRetry turns on only stepCmdEnabled.
                    case CommonTypes.CommonTypes.ATStatuses.ErrorRetry:
                        stepCmdEnabled = true;
                        AtStatus = "Ready to Reset";
                        break;
                    // Ready turns on haveSteps, bypassCmdEnabled and atNotRunning, and clears the
                    // error flag for the next run.
                    case CommonTypes.CommonTypes.ATStatuses.Ready:
                        haveSteps = true;
                        bypassCmdEnabled = true;
                        atNotRunning = true;
                        AtStatus = "Ready to Run";
                        if (HasErrors) { HasErrors = false; }
                        WasInNotRunning = true;
                        break;
                    // Running turns on stepCmdEnabled and stopCmdEnabled. Statuses not listed in
                    // this switch leave every flag false and AtStatus unchanged.
                    case CommonTypes.CommonTypes.ATStatuses.Running:
                        stepCmdEnabled = true;
                        stopCmdEnabled = true;
                        AtStatus = "Running";
                        if (WasInNotRunning) { WasInNotRunning = false; }
                        break;
                }
            }

            // The arguments bind by position: haveSteps to run, stepCmdEnabled to stop,
            // stopCmdEnabled to pause, bypassCmdEnabled to single and atNotRunning to notRunning.
            // For Running this enables the stop and pause buttons.
            SetRunButtonState(haveSteps, stepCmdEnabled, stopCmdEnabled, bypassCmdEnabled, atNotRunning);
        }

        /// <summary>
        /// Pushes the five flags into the bound properties, each of which raises a change only when
        /// its value differs.
        /// </summary>
        private void SetRunButtonState(bool run, bool stop, bool pause,
            bool single, bool notRunning) {
            // If the runner is not executing and the stop flag is on, nothing is changed; for
            // example, Paused or Running set before SRRunning becomes true leaves the previous
            // button states as they were.
            if (!SRRunning && stop) { return; }

            RunCommandEnabled = run;
            NotRunning = notRunning;
            StopCommandEnabled = stop;
            PauseCommandEnabled = pause;
            SingleStepCommandEnabled = single;
        }

        /// <summary>
        /// Checks whether a script operand names something known for the given data index. Numbers,
        /// booleans, known variables and, when not strict, &lt;local&gt; names are accepted. A
        /// strict CONSTANT-typed name is rejected, and names are finally retried with spaces and
        /// non-ASCII characters removed.
        /// </summary>
        public static bool VariableExists(string passedVarName, int id, bool strictChecking) {
            var varName = string.Empty;
            string varType = string.Empty;
            // A "name:():type" operand is split only when exactly two parts result; for example,
            // "Flow:():CONSTANT" gives name "Flow" and type "CONSTANT", while other operands are
            // just trimmed.
            if (passedVarName.Contains(":():")) {
                var parts2 = passedVarName.Split(new[] { ":():" }, StringSplitOptions.None);
                if (parts2.Length == 2) {
                    passedVarName = parts2[0];
                    varName = parts2[0];
                    varType = parts2[1];
                }
            } else {
                varName = passedVarName.Trim();
            }

            var retVal = false;

            // The numeric check reads passedVarName with double.TryParse in the current culture,
            // so "3.5" is accepted before any lookup.
            if (double.TryParse(passedVarName, out var dummy)) { return true; }

            // Without strict checking, a name with both angle brackets is accepted here and left
            // for a later check.
            if (!strictChecking && varName.Contains("<") && varName.Contains(">")) { return true; } // Check Later

            LocalVariableManager LVM = LocalVariableManager.Instance;
            // T, F, True and False are accepted ignoring case.
            if (string.Equals(varName, "T", StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(varName, "F", StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(varName, "True", StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(varName, "False", StringComparison.CurrentCultureIgnoreCase)) { return true; }
            // This comes after the number and boolean checks, so only a strict CONSTANT that is
            // neither passes to a false result here.
            if (varType == "CONSTANT" & strictChecking) { return false; }

            // id indexes each ScriptData list directly, so it must be within their range. The
            // all-comms list is matched ignoring case with ordinal comparison; known local
            // variables also count.
            if (ScriptData.Instance.VariableListsGAP[id].Contains(varName) ||
                ScriptData.Instance.VariableListsOutSw[id].Contains(varName) ||
                ScriptData.Instance.VariableListsInSw[id].Contains(varName) ||
                ScriptData.Instance.VariableListsXrefOutSw[id].Contains(varName) ||
                ScriptData.Instance.VariableListsXrefInSw[id].Contains(varName) ||
                ScriptData.Instance.VariableListsAllComms[id].Any(s => s.Equals(varName, StringComparison.OrdinalIgnoreCase)) ||
                LVM.IsVariableKnown(varName)) {
                retVal = true;
            } else {
                // Fallback for names typed with different spacing; for example, "Pump 1 Start"
                // becomes "pump1start" and is looked up in the lower-case no-space switch lists.
                var varIt = varName;
                varIt = Regex.Replace(varIt, @"[^\u0000-\u007F]+", string.Empty);         // Remove all non-standard characters (engineering notation characters)
                varIt = Regex.Replace(varIt.ToLower(), @"\s+", string.Empty);   // Remove all white spaces in the current String
                if (ScriptData.Instance.VariableListsInSwNoSpaces[id].IndexOf(varIt.ToLower()) >= 0) { retVal = true; }

                if (ScriptData.Instance.VariableListsOutSwNoSpaces[id].IndexOf(varIt.ToLower()) >= 0) { retVal = true; }
            }
            return retVal;
        }

        /// <summary>
        /// Reloads the script dictionary so files added on disk are included, then checks every
        /// entry.
        /// </summary>
        public void CheckAllFilesFormat(bool updateFiles, ref bool anyWithOldFormat, ScriptParser.SwitchInfoUpdateType infoUpdateType, StringPairList SwitchDescChanges) {
            Config.Config cfg = Config.Config.Instance;
            ScriptParser.ReloadScriptDictionary();

            CheckFileFormat(cfg.ScriptDictionary.Values.ToList(), updateFiles, ref anyWithOldFormat, infoUpdateType, SwitchDescChanges);
        }

        /// <summary>
        /// Loads each script or default file with the parser. Files the parser marks dirty are
        /// rewritten when updateFiles is set and raise anyWithOldFormat, and every loaded file's
        /// switch description changes are collected.
        /// </summary>
        private void CheckFileFormat(List<ScriptFileInfo> items, bool updateFiles, ref bool anyWithOldFormat, ScriptParser.SwitchInfoUpdateType infoUpdateType, StringPairList SwitchDescChanges) {
            foreach (ScriptFileInfo sb in items) {
                if (sb.NodeType == ScriptTreeNode.SCRIPT_FILE || sb.NodeType == ScriptTreeNode.DEFAULT_FILE) {
                    bool updateFile = false;
                    // LoadFile also receives anyWithOldFormat by reference, so the parser can
                    // raise it too; files that fail to load are skipped.
                    if (SP.LoadFile(sb.FullPath, infoUpdateType, ref updateFile, ref anyWithOldFormat)) {
                        if (SP.DirtyFile) {
                            if (updateFiles) {
                                CommandList cl = SP.Commands;
                                Config.Config cfg = Config.Config.Instance;
                                // The rewrite keeps the script's locked state as recorded in
                                // Config.
                                SP.WriteFullXmlFile(sb.FullPath, cl, cfg.IsLockedScript(sb.ScriptName));
                            }
                            anyWithOldFormat = true;
                        }
                        foreach (StringPair sp in SP.SwitchDescChanges) {
                            SwitchDescChanges.Add(sp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks whether to save an unsaved script and maps the answer: UPDATEONLY gives YES,
        /// UPDATEALL gives YES_TO_ALL, SKIPALL gives NO_TO_ALL, NONE gives NO, and closing the
        /// dialog gives CANCEL.
        /// </summary>
        private FileSaveOptions AskSaveQuestion(string fileName, bool showRememberChoiceOption) {
            FileSaveOptions retVal = FileSaveOptions.FILESAVE_NO;
            DlgSaveQuestionsViewModel vm = ViewModelLocator.DlgSaveQuestions;
            vm.Init();
            vm.ShowRememberChoice = showRememberChoiceOption;
            vm.SaveText = "\"" + fileName + "\" has not been saved. Would you like to save?";
            MainViewModel mvm = ViewModelLocator.Main;
            DialogService.ShowDialog<Views.Dialogs.DlgSaveQuestionsView>(mvm, vm);
            if (vm.DialogResult != true) {
                retVal = FileSaveOptions.FILESAVE_CANCEL;
            } else {
                Config.Config cfg = Config.Config.Instance;
                switch (vm.UpdateType) {
                    case ScriptParser.FileUpdateType.FILEUPDATE_UPDATEONLY:
                        retVal = FileSaveOptions.FILESAVE_YES;
                        // With remember-choice checked, yes answers store a true last answer and
                        // no answers a false one, with false as the first argument, through
                        // SetFileQuestionSettings.
                        if (vm.RememberChoice) { cfg.SetFileQuestionSettings(false, true); }
                        break;
                    case ScriptParser.FileUpdateType.FILEUPDATE_UPDATEALL:
                        retVal = FileSaveOptions.FILESAVE_YES_TO_ALL;
                        if (vm.RememberChoice) { cfg.SetFileQuestionSettings(false, true); }
                        break;
                    case ScriptParser.FileUpdateType.FILEUPDATE_SKIPALL:
                        retVal = FileSaveOptions.FILESAVE_NO_TO_ALL;
                        if (vm.RememberChoice) { cfg.SetFileQuestionSettings(false, false); }
                        break;
                    case ScriptParser.FileUpdateType.FILEUPDATE_NONE:
                        retVal = FileSaveOptions.FILESAVE_NO;
                        if (vm.RememberChoice) { cfg.SetFileQuestionSettings(false, false); }
                        break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Lets the user pick the AT project folder, starting at the current location. With
        /// forceValidSelection, cancelling shows an error and reopens the dialog until a folder is
        /// picked.
        /// </summary>
        public bool SetProjectFolderDialog(bool askFolderChange, bool forceValidSelection) {
            Config.Config cfg = Config.Config.Instance;
            VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog {
                SelectedPath = cfg.ProjectScriptLocation, Description = "Set AT Project Folder", UseDescriptionForTitle = true
            };
            bool folderSet = false;
            while (true) {
                if (dialog.ShowDialog() == true) {
                    // The chosen path goes to SetProjectFolder with ChangeIfSubFolder true;
                    // folderSet reports that a folder was picked.
                    SetProjectFolder(dialog.SelectedPath, askFolderChange, true);
                    folderSet = true;
                    break;
                }
                if (!forceValidSelection) { break; }
                ViewModelLocator.Main.ShowOkDialog("AT - Changing Project Folder", "Project folder must be set to a valid path", DIALOG_ICON.Error);
            }
            return folderSet;
        }

        /// <summary>
        /// Switches the AT project folder. It rejects empty or missing paths, accepts subfolders of
        /// the current folder without change unless ChangeIfSubFolder is set, and otherwise closes
        /// every script and reloads configuration and tree for the new folder.
        /// </summary>
        private bool SetProjectFolder(string newProjectFolder, bool askChangeFolder, bool ChangeIfSubFolder) {
            MainViewModel vm = ViewModelLocator.Main;
            Config.Config cfg = Config.Config.Instance;
            // FileInfo.DirectoryName gives the parent of the configured location; for example,
            // C:\proj\scripts gives C:\proj.
            string currentFolder = new FileInfo(cfg.ProjectScriptLocation).DirectoryName;
            if (string.IsNullOrEmpty(newProjectFolder)) {
                vm.ShowOkDialog("AT - Changing Project Folder", "Project folder cannot be set to \"\"", DIALOG_ICON.Error);
                return false;
            }
            if (!Directory.Exists(newProjectFolder)) {
                vm.ShowOkDialog("AT - Changing Project Folder", "Project folder \"" + newProjectFolder + "\" does not exist", DIALOG_ICON.Error);
                return false;
            }
            // A path containing the current folder text, ignoring case, counts as inside the
            // project; for example, C:\proj\scripts\sub contains C:\proj and returns true with
            // nothing changed.
            if (newProjectFolder.Contains(currentFolder, StringComparison.CurrentCultureIgnoreCase) && !ChangeIfSubFolder) {
                return true;
            }
            if (!newProjectFolder.Equals(currentFolder, StringComparison.CurrentCultureIgnoreCase)) {
                // The user may decline the switch; closing every script follows, and a cancel in
                // any save question there also aborts.
                if (askChangeFolder && !vm.ShowOkCancelDialog("AT - Changing Project Folder", "Changing your Project Folder will close all open scripts. Continue?", DIALOG_ICON.Info)) {
                    return false;
                }
                // Local variables are cleared before the tabs close, since they belong to the old
                // project.
                LocalVariableManager.Instance.ClearLocalVariables();
                if (!CloseAllScriptFilesHelper()) {
                    return false;
                }
                cfg.SetProjectScriptLocation(newProjectFolder);
                cfg.LoadProjectFile();
                ATTreeViewModel atTree = ViewModelLocator.ATTree;
                atTree.ATFolder = cfg.ProjectScriptLocation;
                atTree.InitMainTreeView();
                atTree.ReLoadTreeView();
            }
            return true;
        }

        /// <summary>
        /// Creates an empty script file and opens it in a new tab. The save dialog repeats until
        /// the name is allowed, the file is new, no other project script has that name, and the
        /// folder is accepted.
        /// </summary>
        private void NewScript() {
            Config.Config cfg = Config.Config.Instance;
            BrowseSaveFiles(out SaveFileDialogSettings settings, cfg.ProjectScriptLocation, string.Empty);
            FileInfo fi;
            string tabName;
            while (true) {
                if (DialogService.ShowSaveFileDialog(this, settings) != true) { return; }
                // "Untitled" is the placeholder tab name, so a real file may not use it.
                if (settings.SafeFileName.Equals("Untitled.xml", StringComparison.CurrentCultureIgnoreCase)) {
                    ViewModelLocator.Main?.ShowOkDialog("Save Failed", "File cannot be named \"Untitled\"", DIALOG_ICON.Error);
                    continue;
                }
                fi = new FileInfo(settings.FileName);
                if (fi.Exists) {
                    ViewModelLocator.Main?.ShowOkDialog("Save Failed", "File already exists.", DIALOG_ICON.Error);
                    continue;
                }
                bool duplicateName = false;
                ScriptParser.ReloadScriptDictionary();
                Dictionary<string, ScriptFileInfo> scripts = cfg.ScriptDictionary;
                tabName = fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length);
                foreach (KeyValuePair<string, ScriptFileInfo> pair in scripts) {
                    if (pair.Value.NodeType == ScriptTreeNode.SCRIPT_FILE || pair.Value.NodeType == ScriptTreeNode.DEFAULT_FILE) {
                        // Script names match ignoring case, but the path is compared exactly, so
                        // the same file reached by the same path is not counted as a duplicate.
                        if (pair.Value.ScriptName.Equals(tabName, StringComparison.CurrentCultureIgnoreCase) && !settings.FileName.Equals(pair.Value.FullPath)) {
                            Telemetry.GenericEvent("Found multiple AT scripts in the project with the same name");
                            string msg = tabName + " already exists in a different folder of the project. Please choose a different name.";
                            ViewModelLocator.Main?.ShowOkDialog("Save Failed", msg, DIALOG_ICON.Error);
                            duplicateName = true;
                            break;
                        }
                    }
                }
                // SetProjectFolder may switch projects here and close all open scripts before the
                // new tab is added.
                if (!duplicateName && SetProjectFolder(fi.DirectoryName, true, false)) {
                    break;
                }
            }

            ATTabViewModel atvm = new ATTabViewModel(DialogService) {
                FullPath = fi.DirectoryName, FullName = fi.FullName, TabName = tabName
            };
            // An empty command list is registered and written, so the new file exists on disk and
            // appears in the reloaded tree.
            CommandList cl = new CommandList();
            cfg.UpdateScriptNoSubs(tabName, cl);
            cfg.UpdateScript(tabName, cl);
            ResetTabProperties(atvm);
            SP.WriteFullXmlFile(atvm.FullName, cl, false);
            atvm.DirtyFile = false;
            ATStep step = new ATStep {
                Cmd = new BaseCommand(CommandId.CMD_NONE, string.Empty, "", true, "") {
                    IsDummy = true
                }, Enabled = true
            };
            atvm.TestSteps.Add(step);
            ATTreeViewModel atTree = ViewModelLocator.ATTree;
            atTree.InitMainTreeView();
            atTree.ReLoadTreeView();
            // A lone clean Untitled tab is replaced by the new script.
            if (ScriptTabs.Count == 1 && ScriptTabs[0].TabName.Equals("Untitled", StringComparison.CurrentCultureIgnoreCase) && !ScriptTabs[0].DirtyFile) {
                ScriptTabs.RemoveAt(0);
            }
            ScriptTabs.Add(atvm);
            SelectedItem = atvm;
        }

        /// <summary>
        /// Saves a tab under a new file name and renames the tab. It throws when the tab is not in
        /// ScriptTabs, and repeats the dialog until the name is allowed, unique in the project and
        /// in an accepted folder.
        /// </summary>
        private void SaveScriptAs(ATTabViewModel atvm) {
            if (!ScriptTabs.Contains(atvm)) {
                throw new Exception("Can't call SaveScriptAs with a view model not in the collection");
            }
            BrowseSaveFiles(out SaveFileDialogSettings settings, atvm.FullPath, atvm.TabName);
            Config.Config cfg = Config.Config.Instance;
            string tabName;
            CommandList cl;
            while (true) {
                if (DialogService.ShowSaveFileDialog(this, settings) != true) { return; }
                if (settings.SafeFileName.Equals("Untitled.xml", StringComparison.CurrentCultureIgnoreCase)) {
                    ViewModelLocator.Main?.ShowOkDialog("Save Failed", "File cannot be named \"Untitled\"", DIALOG_ICON.Error);
                    continue;
                }
                FileInfo fi = new FileInfo(settings.FileName);
                // Choosing the tab's current file, ignoring case, just saves normally.
                if (atvm.FullName.Equals(settings.FileName, StringComparison.CurrentCultureIgnoreCase)) {
                    SaveScriptHelper(atvm, false, false, FileSaveOptions.FILESAVE_YES);
                    return;
                }
                bool duplicateName = false;
                ScriptParser.ReloadScriptDictionary();
                Dictionary<string, ScriptFileInfo> scripts = cfg.ScriptDictionary;
                tabName = fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length);
                foreach (KeyValuePair<string, ScriptFileInfo> pair in scripts) {
                    if (pair.Value.NodeType == ScriptTreeNode.SCRIPT_FILE || pair.Value.NodeType == ScriptTreeNode.DEFAULT_FILE) {
                        if (pair.Value.ScriptName.Equals(tabName, StringComparison.CurrentCultureIgnoreCase) && !settings.FileName.Equals(pair.Value.FullPath)) {
                            Telemetry.GenericEvent("Found multiple AT scripts in the project with the same name");
                            string msg = tabName + " already exists in a different folder of the project. Please choose a different name.";
                            ViewModelLocator.Main?.ShowOkDialog("Save Failed", msg, DIALOG_ICON.Error);
                            duplicateName = true;
                            break;
                        }
                    }
                }
                if (!duplicateName) {
                    // The commands are collected from the steps before the folder check, since
                    // SetProjectFolder may close tabs.
                    cl = new CommandList();
                    foreach (ATStep step in atvm.TestSteps) {
                        cl.Add(step.Cmd);
                    }
                    if (SetProjectFolder(fi.DirectoryName, true, false)) {
                        break;
                    }
                }
            }

            // Saving over a script Config reports as open is refused; otherwise the old name is
            // dropped from Config, the tab takes the new path and name, and the file is written
            // and the tree reloaded.
            if (cfg.CheckScriptOpen(tabName)) {
                string msg = "Cannot save to " + tabName + " because it is open. Please close and try again.";
                ViewModelLocator.Main?.ShowOkDialog("Save Failed", msg, DIALOG_ICON.Error);
            } else {
                cfg.RemoveUserScript(atvm.TabName);
                atvm.FullName = settings.FileName;
                atvm.FullPath = Path.GetDirectoryName(settings.FileName);
                atvm.TabName = tabName;
                cfg.UpdateScriptNoSubs(tabName, cl);
                cfg.UpdateScript(tabName, cl);
                // ResetTabProperties clears DirtyFile and IsSubroutine on the renamed tab.
                ResetTabProperties(atvm);
                SP.WriteFullXmlFile(atvm.FullName, cl, false);
                atvm.DirtyFile = false;
                ATTreeViewModel atTree = ViewModelLocator.ATTree;
                atTree.InitMainTreeView();
                atTree.ReLoadTreeView();
            }
        }

        /// <summary>
        /// For a tab already open, this only sets DirtyFile. Otherwise it adds and selects the tab
        /// and rebuilds its steps from Config's script for that name, with breakpoint states but
        /// without indents.
        /// </summary>
        void SetDirtyParameters(bool dirty, ATTabViewModel attvm) {
            if (ScriptTabs.Contains(attvm)) {
                ScriptTabs[ScriptTabs.IndexOf(attvm)].DirtyFile = dirty;
            } else {
                ScriptTabs.Add(attvm);
                SelectedItem = attvm;
                Config.Config cfg = Config.Config.Instance;
                attvm.TestSteps.Clear();
                foreach (var cmd in cfg.GetScript(attvm.TabName)) {
                    var isBpSet = cfg.IsBreakPointSet(attvm.TabName, attvm.TestSteps.Count);
                    ATStep step = new ATStep {
                        Cmd = cmd, BpEnabled = isBpSet, State = cmd.CmdState +
                                                                (isBpSet ? (int)CommandState.BpSet : 0),
                        Enabled = cmd.Enabled
                    };
                    attvm.TestSteps.Add(step);
                }
            }
        }

        /// <summary>
        /// Appends a step for each command to the tab's existing steps, with breakpoint state and
        /// the indent stored for that position, then updates the lock flag. Either branch ends with
        /// the tab in ScriptTabs, DirtyFile set to dirty and IsSubroutine set to subroutine.
        /// </summary>
        public void SetCommandVecForTab(ATTabViewModel attvm, CommandList cl, bool dirty, bool subroutine) {
            Config.Config cfg = Config.Config.Instance;
            var index = 0;
            foreach (BaseCommand cmd in cl) {
                var isBpSet = cfg.IsBreakPointSet(attvm.TabName, attvm.TestSteps.Count);

                var temp = 0;
                // The indent is read by the position within cl, counted from 0.
                cfg.GetIndent(attvm.TabName, index++, ref temp);
                ATStep step = new ATStep {
                    Cmd = cmd, BpEnabled = isBpSet, State = cmd.CmdState + (isBpSet ? (int)CommandState.BpSet : 0),
                    Enabled = cmd.Enabled, CommandIndents = temp
                };
                attvm.TestSteps.Add(step);
            }
            attvm.IsLocked = cfg.IsLockedScript(attvm.TabName);
            if (ScriptTabs.Contains(attvm)) {
                SetDirtyParameters(dirty, attvm);
                attvm.IsSubroutine = subroutine;
            } else {
                // The tab is added here before SetDirtyParameters, so that call finds it present
                // and only sets DirtyFile, not rebuilding the steps just appended.
                attvm.DirtyFile = dirty;
                attvm.IsSubroutine = subroutine;
                ScriptTabs.Add(attvm);
                SetDirtyParameters(dirty, attvm);
            }
        }

        /// <summary>
        /// Finds the tab by name, ignoring case, collects its current commands and passes both to
        /// the main overload.
        /// </summary>
        public void SetCommandVecForTab(string tabName, bool dirty, bool subroutine) {
            ATTabViewModel? attvm = null;
            CommandList cl = new CommandList();
            foreach (var tab in ScriptTabs) {
                if (tab.TabName.Equals(tabName, StringComparison.OrdinalIgnoreCase)) {
                    attvm = tab;
                    foreach (ATStep step in attvm.TestSteps) { cl.Add(step.Cmd); }
                    break;
                }
                // Each tab that does not match sets attvm to a new, unattached tab view model
                // before the next comparison.
                attvm = new ATTabViewModel(DialogService);
            }
            if (attvm != null) {
                SetCommandVecForTab(attvm, cl, dirty, subroutine);
            } else {
                // With no tabs the loop never runs, attvm stays null and this exception is thrown.
                throw new Exception($"Couldn't {nameof(SetCommandVecForTab)} for {tabName}");
            }
        }

        /// <summary>
        /// Builds save-dialog settings for an AT XML script with the file name preset to tabName
        /// plus ".xml". The start folder is the given folder, or the project script location, or
        /// empty when neither exists.
        /// </summary>
        static void BrowseSaveFiles(out SaveFileDialogSettings settings, string initialDirectory, string tabName) {
            settings = new SaveFileDialogSettings {
                DefaultExt = "XML Files (*.xml)|*.xml",
                Title = "Select the AT script file",
                CheckFileExists = false,
                CheckPathExists = true,
                Filter = "XML Files (*.xml)|*.xml",
                FileName = tabName + ".xml",
                InitialDirectory = string.Empty,
                OverwritePrompt = true
            };

            Config.Config cfg = Config.Config.Instance;
            if (Directory.Exists(initialDirectory)) {
                settings.InitialDirectory = initialDirectory;
            } else if (Directory.Exists(cfg.ProjectScriptLocation)) {
                settings.InitialDirectory = cfg.ProjectScriptLocation;
            }
        }

        /// <summary>
        /// Builds open-dialog settings that require an existing XML file, with the same
        /// start-folder fallback as BrowseSaveFiles.
        /// </summary>
        static void BrowseOpenFiles(out OpenFileDialogSettings settings, string initialDirectory) {
            settings = new OpenFileDialogSettings {
                DefaultExt = "XML Files (*.xml)|*.xml",
                Title = "Select the AT script file",
                CheckFileExists = true,
                CheckPathExists = true,
                Filter = "XML Files (*.xml)|*.xml",
                FileName = string.Empty,
                InitialDirectory = string.Empty
            };

            Config.Config cfg = Config.Config.Instance;
            if (Directory.Exists(initialDirectory)) {
                settings.InitialDirectory = initialDirectory;
            } else if (Directory.Exists(cfg.ProjectScriptLocation)) {
                settings.InitialDirectory = cfg.ProjectScriptLocation;
            }

        }

        /// <summary>
        /// Saves every unlocked tab, passing the previous answer to the next call so a yes-to-all
        /// answer skips later prompts. It returns false on cancel; a no-to-all answer stops saving
        /// the remaining tabs but still returns true.
        /// </summary>
        private bool SaveAllScriptFilesHelper(bool close, bool startRun) {
            FileSaveOptions option = FileSaveOptions.FILESAVE_YES;
            foreach (ATTabViewModel tab in ScriptTabs) {
                string tabName = tab.TabName;
                if (!Config.Config.Instance.IsLockedScript(tabName)) {
                    option = SaveScriptHelper(tab, close, startRun, option);
                    if (option == FileSaveOptions.FILESAVE_CANCEL) { return false; }
                    if (option == FileSaveOptions.FILESAVE_NO_TO_ALL) { break; }
                }
            }
            return true;
        }

        /// <summary>
        /// Saves one tab according to the incoming answer and returns the answer for the next tab.
        /// Clean tabs return the answer unchanged; CANCEL means the caller should abort.
        /// </summary>
        FileSaveOptions SaveScriptHelper(ATTabViewModel atvm, bool close, bool startRun, FileSaveOptions save) {
            if (!atvm.DirtyFile) { return save; }
            CommandList cl = new CommandList();
            foreach (ATStep step in atvm.TestSteps) {
                cl.Add(step.Cmd);
            }
            Config.Config cfg = Config.Config.Instance;

            // For close or run, unless yes-to-all is already in force, the answer starts as NO and
            // is replaced by a prompt or a remembered choice.
            if (save != FileSaveOptions.FILESAVE_YES_TO_ALL && (close | startRun)) {
                save = FileSaveOptions.FILESAVE_NO;
                if (atvm.DirtyFile) {
                    if (startRun) {
                        // Before a run, the save question is asked only when Config says to ask;
                        // otherwise the last stored answer is used, true giving YES and false
                        // giving NO_TO_ALL.
                        if (cfg.AskForFileSave()) {
                            save = AskSaveQuestion(atvm.TabName, true);
                        } else {
                            save = cfg.LastFileSaveAnswer() ? FileSaveOptions.FILESAVE_YES : FileSaveOptions.FILESAVE_NO_TO_ALL;
                        }
                    } else {
                        // On close the question has no remember option and is skipped when
                        // headless, leaving NO, so headless closes do not save.
                        if (close && !RunHeadless) {
                            save = AskSaveQuestion(atvm.TabName, false);
                        }
                    }
                }

            } else if (save != FileSaveOptions.FILESAVE_YES_TO_ALL) {
                save = FileSaveOptions.FILESAVE_YES;
            }

            if (save == FileSaveOptions.FILESAVE_CANCEL) { return FileSaveOptions.FILESAVE_CANCEL; }
            if (save == FileSaveOptions.FILESAVE_YES || save == FileSaveOptions.FILESAVE_YES_TO_ALL) {
                var tempSave = false;
                if (save == FileSaveOptions.FILESAVE_YES_TO_ALL) {
                    tempSave = true;
                }
                // A tab without a real name goes through Save As, and the returned answer keeps
                // the yes-to-all chain when it was in force.
                if (string.IsNullOrEmpty(atvm.TabName) || atvm.TabName.Equals("Untitled", StringComparison.CurrentCultureIgnoreCase)) {
                    SaveScriptAs(atvm);
                    if (!tempSave) return FileSaveOptions.FILESAVE_YES;
                    else return FileSaveOptions.FILESAVE_YES_TO_ALL;
                } else {
                    // Config receives the steps in both script lists before the XML file is
                    // written with the tab's locked state; then the tab is marked clean.
                    cfg.UpdateScript(atvm.TabName, cl);
                    cfg.UpdateScriptNoSubs(atvm.TabName, cl);
                    SP.WriteFullXmlFile(atvm.FullName, cl, cfg.IsLockedScript(atvm.TabName));
                    atvm.DirtyFile = false;
                    atvm.OnSave();
                }
            }
            return save;
        }

        /// <summary>
        /// Closes the first tab whose name matches, ignoring case; with no match it returns the
        /// incoming answer unchanged.
        /// </summary>
        FileSaveOptions CloseScriptHelper(string tabName, FileSaveOptions option) {
            foreach (var tab in ScriptTabs) {
                if (tab.TabName.Equals(tabName, StringComparison.CurrentCultureIgnoreCase)) {
                    option = CloseScriptHelper(tab, option);
                    break;
                }
            }
            return option;
        }
        /// <summary>
        /// Closes one tab after offering to save it, unless no-to-all is in force. A cancel returns
        /// before anything is removed.
        /// </summary>
        FileSaveOptions CloseScriptHelper(ATTabViewModel atvm, FileSaveOptions option) {
            FileSaveOptions retVal = option;
            if (option != FileSaveOptions.FILESAVE_NO_TO_ALL) {
                retVal = SaveScriptHelper(atvm, close: true,
                    startRun: false, option);
                if (retVal == FileSaveOptions.FILESAVE_CANCEL) { return retVal; }
            }

            // The script is dropped from Config and the tab's content cleared before it leaves the
            // collection.
            Config.Config.Instance.RemoveUserScript(atvm.TabName);
            atvm.ClearTab();

            // The last remaining tab is kept and reset to a single dummy row with clean,
            // non-subroutine properties, so ScriptTabs never becomes empty through this path.
            if (ScriptTabs.Count > 1) {
                ScriptTabs.Remove(atvm);
            } else {
                CommandList cl = new CommandList();
                var step = new ATStep {
                    Cmd = new BaseCommand(CommandId.CMD_NONE, string.Empty, "", true, "") {
                        IsDummy = true
                    }, Enabled = true
                };
                ScriptTabs[0].TestSteps.Add(step);
                // Passing an empty command list adds no steps; the call only refreshes the lock
                // flag and sets the tab's dirty and subroutine flags to false.
                SetCommandVecForTab(ScriptTabs[0], cl, false, false);
                ResetTabProperties(ScriptTabs[0]);
            }

            // ScriptTabs[0] always exists here because the last tab is never removed above.
            if (ScriptTabs[0].TestSteps.Count == 0)
                SetBtnCmdStates(CommonTypes.CommonTypes.ATStatuses.Disabled);
            return retVal;
        }

        // Passing notThisAtvm as null will close all tabs
        bool CloseAllScriptFilesHelper(ATTabViewModel? notThisAtvm = null) {
            // The answer is passed from one close to the next, so a no-to-all answer closes the
            // remaining tabs without asking or saving.
            var option = FileSaveOptions.FILESAVE_YES;

            // Names are copied first because closing removes tabs from ScriptTabs, and changing
            // the collection during its own enumeration would throw.
            List<string> tabNames = new List<string>();
            foreach (var tab in ScriptTabs) {
                tabNames.Add(tab.TabName);
            }
            foreach (var tab in tabNames) {
                if (notThisAtvm == null ||
                    !(tab.Equals(notThisAtvm.TabName, StringComparison.CurrentCultureIgnoreCase))) {
                    // Tabs are looked up again by name, so tabs with the same name as the kept
                    // tab, ignoring case, also stay open.
                    option = CloseScriptHelper(tab, option);
                    if (option == FileSaveOptions.FILESAVE_CANCEL) { return false; }
                }
            }
            return true;
        }

        /// <summary>
        /// Signals the runner's terminate event without needing an instance.
        /// </summary>
        public static void CloseAT() {
            SR.TerminateRunThread.Set();
        }

        /// <summary>
        /// Reapplies a row's own command state. The loop has no break, so when several tabs share
        /// the name, ignoring case, the last one is used.
        /// </summary>
        public void InvalidateListViewItem(string tabName, int index, bool setAsSelected = false) {
            if (index < 0) { return; }

            ATTabViewModel? atvm = null;
            CommandState state;
            foreach (var tab in ScriptTabs) {
                if (tab.TabName.Equals(tabName, StringComparison.CurrentCultureIgnoreCase)) {
                    atvm = tab;
                }
            }
            if (atvm == null) { return; }
            state = atvm.TestSteps[index].Cmd.CmdState;
            InvalidateListViewItem(tabName, index, state, setAsSelected);
        }

        /// <summary>
        /// Sets a row's displayed state and, for Next or ErrorPause rows, makes that row the tab's
        /// selected step. Negative or out-of-range indexes, unknown tabs and dummy rows are
        /// ignored.
        /// </summary>
        public void InvalidateListViewItem(string tabName, int index, CommandState state, bool setAsSelected) {
            if (index < 0) { return; }

            ATTabViewModel? atvm = null;
            foreach (var tab in ScriptTabs) {
                if (tab.TabName.Equals(tabName, StringComparison.CurrentCultureIgnoreCase)) {
                    atvm = tab;
                    break;
                }
            }
            if (atvm == null) { return; }

            if (setAsSelected) {
                SelectedItem = atvm;
            }
            if (index < atvm.TestSteps.Count && !atvm.TestSteps[index].Cmd.IsDummy) {
                // CommandState.Unchanged keeps the current state, so a caller can only select or
                // re-highlight the row.
                if (state != CommandState.Unchanged) {
                    atvm.TestSteps[index].State = state;
                }
                if (atvm.TestSteps[index].State == CommandState.Next ||
                    atvm.TestSteps[index].State == CommandState.ErrorPause) {
                    atvm.SelectedVarItem = atvm.TestSteps[index];
                }
            }
        }

        /// <summary>
        /// Writes the whole FlowDocument to the path as RTF; FileMode.Create replaces an existing
        /// file.
        /// </summary>
        static void SaveFile(string logFile, FlowDocument fd) {
            using (FileStream stream = new FileStream(logFile, FileMode.Create)) {
                TextRange range = new TextRange(fd.ContentStart, fd.ContentEnd);
                range.Save(stream, System.Windows.DataFormats.Rtf);
            }
        }

        /// <summary>
        /// Writes the full log to the given path and the summary next to it; for example,
        /// C:\logs\run.rtf also produces C:\logs\run_summary.rtf. Any exception shows an error and
        /// reports done as false.
        /// </summary>
        void SaveLog(string logFile, out bool done) {
            try {
                SaveFile(logFile, ATFlow);
                FileInfo fi = new FileInfo(logFile);
                SaveFile(Path.Combine(fi.DirectoryName!,
                    fi.Name.Replace(fi.Extension, "") + "_summary" + fi.Extension), ATFlowSummary);
                done = true;
            } catch (Exception) {
                ViewModelLocator.Main.ShowOkDialog("Log file save error",
                    "Could not write the log file.\nVerify the log file is not open in an editor or write to a different file.",
                    DIALOG_ICON.Error);
                done = false;
            }
        }

        /// <summary>
        /// Asks for an RTF path, starting at the project script location, until both logs are
        /// written or the user cancels; a failed write opens the dialog again.
        /// </summary>
        void SaveLog() {
            Config.Config cfg = Config.Config.Instance;
            Telemetry.GenericEvent("User saved AT log files");
            SaveFileDialogSettings settings = new SaveFileDialogSettings {
                DefaultExt = "rtf", Title = "Select the Log file", CheckFileExists = false, CheckPathExists = true,
                Filter = "RTF Files (*.rtf)|*.rtf", InitialDirectory = cfg.ProjectScriptLocation, FileName = "log.rtf",
                OverwritePrompt = true
            };

            var done = false;
            while (!done) {
                MainViewModel mainViewModel = ViewModelLocator.Main;
                if (DialogService.ShowSaveFileDialog(mainViewModel, settings) == true) {
                    SaveLog(settings.FileName, out done);
                } else { done = true; }
            }
        }

        /// <summary>
        /// True as soon as one open tab has unsaved changes.
        /// </summary>
        bool HasDirtyTabs() {
            bool hasDirtyTab = false;
            foreach (ATTabViewModel tab in ScriptTabs) {
                if (tab.DirtyFile) { hasDirtyTab = true; break; }
            }
            return hasDirtyTab;
        }

        /// <summary>
        /// Ends a test run. It pauses the runner, resets logging and snapshot flags, reselects the
        /// running script's tab, optionally saves the log, reloads every tab's steps from Config
        /// and returns the buttons to Ready once the runner is idle.
        /// </summary>
        public void StopTestHelper(bool showDialog = true) {
            RunHeadless = false;
            SR.PauseScript();
            SaveSnapshotOnError = false;
            Logger logger = Logger.Instance;
            Config.Config cfg = Config.Config.Instance;
            logger.LogRemoveAllIndents();
            foreach (var tab in ScriptTabs) {
                // The tab matching the runner's current script name, ignoring case, becomes
                // selected, so the reload and status apply to it.
                if (tab.TabName.Equals(cfg.GetScriptName(), StringComparison.CurrentCultureIgnoreCase)) {
                    SelectedItem = tab;
                    break;
                }
            }

            if (SelectedItem != null) {
                cfg.SetScript(SelectedItem.TabName, SelectedItem.FullName);
            }
            // A stop from ErrorRetry or Ready counts as a restart, and ReloadAllScriptFiles then
            // moves every tab's selection back to the first row.
            var restartedTest = Status == CommonTypes.CommonTypes.ATStatuses.ErrorRetry || Status == CommonTypes.CommonTypes.ATStatuses.Ready;
            SetBtnCmdStates(CommonTypes.CommonTypes.ATStatuses.Disabled);

            if (showDialog) {
                // With the end-options prompt on, the dialog decides whether to save the log and
                // clear switches, and the answers are stored; otherwise the last stored log-save
                // answer is used.
                if (cfg.AskForResetTestOptions()) {
                    DlgScriptEndOptionsViewModel vm = ViewModelLocator.DlgScriptEndOptions;
                    vm.Init();
                    MainViewModel mvm = ViewModelLocator.Main;
                    if (DialogService.ShowDialog<Views.Dialogs.DlgScriptEndOptionsView>(mvm, vm) == true) {
                        // The stored first value is the inverse of the remember checkbox.
                        var doNotAskAgain = !vm.RememberChoice;
                        var saveLog = vm.SaveLogFile;
                        var clearSwitches = vm.ClearSwitches;
                        cfg.SetResetTestQuestionSettings(doNotAskAgain, saveLog, clearSwitches);
                        if (saveLog) {
                            SaveLog();
                        }
                    }
                } else {
                    if (cfg.LastLogSaveAnswer()) {
                        SaveLog();
                    }
                }
            } else {
                // Without a dialog, the log is saved only when LogFile holds a path, and a write
                // error is reported but not retried.
                if (!string.IsNullOrEmpty(LogFile)) { SaveLog(LogFile, out var _); }
            }

            ReloadAllScriptFiles(restartedTest);
            // Buttons go to Ready only once SRRunning is false; otherwise they stay Disabled from
            // the call above.
            if (!SRRunning) {
                SetBtnCmdStates(CommonTypes.CommonTypes.ATStatuses.Ready);
            }

            Telemetry.GenericEvent("Stopped AT Test");
        }

        /// <summary>
        /// Clears the dirty and subroutine flags.
        /// </summary>
        static void ResetTabProperties(ATTabViewModel atvm) {
            atvm.DirtyFile = false;
            atvm.IsSubroutine = false;
        }

        /// <summary>
        /// Rebuilds every tab's steps from Config's no-subs script, with states reset to BpSet or
        /// None so run marks are removed and indents re-read. It adds the trailing dummy row when
        /// missing and keeps each tab's selected row unless scrollToFirstCommand asks for row 0.
        /// </summary>
        void ReloadAllScriptFiles(bool scrollToFirstCommand) {
            foreach (ATTabViewModel tab in ScriptTabs) {
                ObservableCollection<ATStep> TestSteps = new ObservableCollection<ATStep>();

                var index2 = tab.SelectedVarIndex;
                if (scrollToFirstCommand) { index2 = 0; }
                Config.Config cfg = Config.Config.Instance;
                // The list without subroutines is also what UpdateScript receives below, so
                // Config's full script for each tab is refreshed from it.
                var cl = cfg.GetScriptNoSubs(tab.TabName);
                var index = 0;
                var indentsToUse = 0;

                foreach (BaseCommand cmd in cl) {
                    var isBpSet = cfg.IsBreakPointSet(tab.TabName, TestSteps.Count);
                    cfg.GetIndent(tab.TabName, index++, ref indentsToUse);
                    ATStep step = new ATStep {
                        Cmd = cmd, BpEnabled = isBpSet, State = isBpSet ? CommandState.BpSet : CommandState.None,
                        Enabled = cmd.Enabled, CommandIndents = indentsToUse
                    };
                    TestSteps.Add(step);
                }

                // A dummy row is added only when the list is empty or its last command is not
                // already a dummy.
                if (TestSteps.Count == 0 || !TestSteps[TestSteps.Count - 1].Cmd.IsDummy) {
                    var step = new ATStep {
                        Cmd = new BaseCommand(CommandId.CMD_NONE, string.Empty, "", true, "") {
                            IsDummy = true
                        }, Enabled = true
                    };
                    TestSteps.Add(step);
                }
                tab.IsLocked = cfg.IsLockedScript(tab.TabName);
                cfg.UpdateScript(tab.TabName, cl);
                cfg.SetScript(tab.TabName, tab.FullName);
                if (TestSteps.Count > 0) {
                    InvalidateListViewItem(tab.TabName, 0, CommandState.Next, setAsSelected: false);
                }
                // The whole collection is swapped, so the view rebinds to the new steps at once.
                tab.TestSteps = TestSteps;
                // Setting -1 first makes the second assignment a change even when index2 equals
                // the previous index.
                tab.SelectedVarIndex = -1;
                tab.SelectedVarIndex = index2;
            }
        }


        /// <summary>
        /// Takes title color, alignment and size from the log line's text properties. Only the
        /// exact strings "CENTER", "LEFT" and "RIGHT" change the alignment; anything else keeps the
        /// caller's Left.
        /// </summary>
        static void HandleLogTitle(ATLogItem atli, ref LogEventArgs logEventArgs, out System.Drawing.Color selectionColor) {
            selectionColor = System.Drawing.Color.FromArgb(atli.Ld.TextProperties.Color);
            if (atli.Ld.TextProperties.Justification.Equals("CENTER")) {
                logEventArgs.Alignment = TextAlignment.Center;
            } else if (atli.Ld.TextProperties.Justification.Equals("LEFT")) {
                logEventArgs.Alignment = TextAlignment.Left;
            } else if (atli.Ld.TextProperties.Justification.Equals("RIGHT")) {
                logEventArgs.Alignment = TextAlignment.Right;
            }
            logEventArgs.FontMultiplier = atli.Ld.TextProperties.FontSizeMultiplier;
        }

        /// <summary>
        /// Starts a new paragraph in the full log after more than 1000 writes. For example, writes
        /// 1 to 1000 go into the same paragraph while alignment is unchanged, and write 1001 starts
        /// a new one and resets the counter.
        /// </summary>
        void AddToFlowDoc(LogEventArgs e) {
            var newParagraphRequest = ++FlowWritesToParagraph > 1000;
            WriteToDocument(ATFlow, e, ref newParagraphRequest, ref NumLogWrites);
            // WriteToDocument also sets the request when it starts a paragraph on its own (empty
            // document or alignment change), so the counter restarts from any new paragraph.
            if (newParagraphRequest) {
                FlowWritesToParagraph = 0;
            }
        }

        /// <summary>
        /// Same paragraph limit as AddToFlowDoc, counted separately for the summary document.
        /// </summary>
        void AddToFlowSummaryDoc(LogEventArgs e) {
            var newParagraphRequest = ++FlowSummaryWritesToParagraph > 1000;
            WriteToDocument(ATFlowSummary, e, ref newParagraphRequest, ref NumLogSummaryWrites);
            if (newParagraphRequest) {
                FlowSummaryWritesToParagraph = 0;
            }
        }

        /// <summary>
        /// Splits the message into lines after converting CRLF to LF. Once the paragraph request is
        /// true, each remaining line of the same message also starts its own paragraph.
        /// </summary>
        static void WriteToDocument(FlowDocument doc, LogEventArgs e, ref bool newParagraphRequest, ref int numWrites) {
            List<string> lines = e.Message.Replace(Environment.NewLine, "\n").Split('\n').ToList<string>();
            foreach (var message in lines)
                WriteToDocument(doc, e, message, ref newParagraphRequest, ref numWrites);
        }

        /// <summary>
        /// Writes one line as a styled Run. It opens a new paragraph when the document is empty, a
        /// new paragraph is requested or the alignment differs from the last block; otherwise it
        /// adds a line break and the run to the last paragraph.
        /// </summary>
        static void WriteToDocument(FlowDocument doc, LogEventArgs e, string message, ref bool newParagraphRequest, ref int numWrites) {
            numWrites++;
            // Font size is the document font size times the line's multiplier times 1.4; for
            // example, 12 × 1.0 × 1.4 gives 16.8.
            Run run = new Run(message) {
                FontSize = doc.FontSize * e.FontMultiplier * 1.4,
                TextDecorations = e.Underline ? TextDecorations.Underline : null,
                FontWeight = e.Bold ? FontWeights.Bold : FontWeights.Normal,
                FontStyle = e.Italics ? FontStyles.Italic : FontStyles.Normal
            };
            // Black lines keep the document's default foreground; other colors get their RGB
            // values as a brush, without alpha.
            if (e.Color != System.Drawing.Color.Black) {
                run.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(e.Color.R, e.Color.G, e.Color.B));
            }

            if (doc.Blocks.Count == 0 || newParagraphRequest || e.Alignment != doc.Blocks.Last().TextAlignment) {
                Paragraph para = new Paragraph(run) { TextAlignment = e.Alignment };
                doc.Blocks.Add(para);
                newParagraphRequest = true;
            } else {
                Paragraph para = doc.Blocks.OfType<Paragraph>().Last();
                para.Inlines.Add(new LineBreak());
                para.Inlines.Add(run);
            }
        }

        /// <summary>
        /// Routes one log item into the documents. Lines without script data go to the full log
        /// unstyled. Others are styled and colored by log type, added to the full log, added to the
        /// summary for snapshot imports, integration-time changes and errors, and errors also go to
        /// the error summary unless headless.
        /// </summary>
        public void AddLogItem(ATLogItem atli) {
            var logData = atli.Ld;

            // Without a script line, only the raw buffer goes to the full log, with default
            // styling and no summary.
            if (logData.Line == null) {
                LogEventArgs logEventArgs0 = new LogEventArgs(atli.Buffer);
                AddToFlowDoc(logEventArgs0);
                return;
            }

            LogEventArgs logEventArgs = new LogEventArgs(atli.Buffer) {
                Bold = atli.Ld.TextProperties.Bold,
                Italics = atli.Ld.TextProperties.Italics,
                Underline = atli.Ld.TextProperties.Underline,
                Alignment = TextAlignment.Left,
                FontMultiplier = atli.Ld.TextProperties.FontSizeMultiplier
            };

            System.Drawing.Color selectionColor;

            switch (atli.Ld.LineType) {
                // Debug and pass lines show in green; errors in red and warnings in light salmon,
                // both also setting HasErrors; pause and start/end lines in orange; titles take
                // their own color.
                case LogType.LOG_DEBUG:
                case LogType.LOG_PASS:
                    selectionColor = System.Drawing.Color.Green;
                    break;
                case LogType.LOG_ERROR:
                case LogType.LOG_COMMAND_ERROR:
                    selectionColor = System.Drawing.Color.Red;
                    HasErrors = true;
                    break;
                case LogType.LOG_WARNING:
                    selectionColor = System.Drawing.Color.LightSalmon;
                    HasErrors = true;
                    break;
                case LogType.LOG_PAUSE:
                case LogType.LOG_START_END:
                    selectionColor = System.Drawing.Color.Orange;
                    break;
                case LogType.LOG_TITLE:
                    HandleLogTitle(atli, ref logEventArgs, out selectionColor);
                    break;
                case LogType.LOG_TIMEDLOG:
                    selectionColor = System.Drawing.Color.Black;
                    break;
                case LogType.LOG_NORMAL:
                default:
                    selectionColor = System.Drawing.Color.Black;
                    break;
            }
            logEventArgs.Color = selectionColor;

            AddToFlowDoc(logEventArgs);

            var haveErrorString = !string.IsNullOrEmpty(atli.ErrorString);

            // The summary document gets an entry only when the item has summary text and is a
            // snapshot import, an integration-time change or an error.
            if (atli.BufferSummary.Length > 0) {
                if (atli.Ld.CmdId == CommandId.CMD_IMPORT_SNAPSHOT ||
                    atli.Ld.CmdId == CommandId.CMD_SET_INTEGRATION_TIME_LATTICE ||
                    haveErrorString) {
                    // The copy constructor keeps the styling of the full-log entry, with only the
                    // message replaced.
                    LogEventArgs logEventArgs2 = new LogEventArgs(logEventArgs) {
                        Message = atli.BufferSummary
                    };
                    if (haveErrorString && !string.IsNullOrEmpty(atli.Ld.ScriptFileName)) {
                        // Line numbers are stored from 0 and shown from 1; for example,
                        // ScriptLineNumber 9 prints "line number 10".
                        logEventArgs2.Message += Environment.NewLine + "Occurred in file \"" + atli.Ld.ScriptFileName + "\"" +
                                                 $" on line number {atli.Ld.ScriptLineNumber + 1}";
                    }
                    AddToFlowSummaryDoc(logEventArgs2);
                }
            }

            // Errors open the error summary pane and add a row with file, 1-based line, source
            // line and color, except in headless runs.
            if (haveErrorString && !RunHeadless) {
                ViewModelLocator.Main.ShowAtErrorSummary();
                ViewModelLocator.DlgErrorSummary.Errors.Add
                    (new ErrorSummaryData(atli.ErrorString, atli.Ld.ScriptFileName, atli.Ld.ScriptLineNumber + 1, atli.Ld.Line, selectionColor));
            }
        }

        /// <summary>
        /// Clears both log documents and the error summary list; the write counters are not reset.
        /// </summary>
        public void ClearLog() {
            ATFlow.Blocks.Clear();
            ATFlowSummary.Blocks.Clear();
            ViewModelLocator.DlgErrorSummary.Errors.Clear();
        }

        /// <summary>
        /// Adds a tab with the given name, paths and dirty flag but no steps, and returns it for
        /// the caller to fill.
        /// </summary>
        public ATTabViewModel AddNewTabView(string tabName, string directoryName, string fullName, bool isDirty) {
            ATTabViewModel atvm = new ATTabViewModel(DialogService) {
                TabName = tabName, FullPath = directoryName, FullName = fullName, DirtyFile = isDirty
            };
            ScriptTabs.Add(atvm);
            return atvm;
        }

        #region Helper Functions
        /// <summary>
        /// Starts a run of the selected tab's script from Config's starting instruction. When
        /// starting at instruction 0 with no dirty tabs and auto-validate on, the script is
        /// validated first and a failure logs the errors and returns without starting.
        /// </summary>
        void StartHelperFunction(bool singleStep) {
            if (SelectedItem == null) { return; }

            Telemetry.GenericEvent("Started AT Test");

            if (ViewModelLocator.Main.GetAtRunMode() == VWF.VWF_Common.ATRunMode.AT_LEGACY) {
                // Reaching here after a legacy AT run is an error, raised as an exception rather
                // than a dialog.
                throw new NveException("Cannot run integrated AT after starting a script with AT legacy. Re-start simulation to do so");
            }
            Config.Config cfg = Config.Config.Instance;
            // The Untitled placeholder tab is never run.
            if (SelectedItem.TabName.Equals("Untitled", StringComparison.CurrentCultureIgnoreCase)) {
                return;
            }

            ATTabViewModel atvm = SelectedItem;

            // The selected tab becomes Config's current script before the first entry of
            // cfg.Scripts is read and the starting instruction applied.
            cfg.SetScript(atvm.TabName, atvm.FullName);

            var si = cfg.Scripts.First();
            var instruction = cfg.StartingInstruction;
            cfg.UpdateScriptInstruction(instruction);
            ClearLog();
            // Dirty tabs or a non-zero starting instruction skip validation, since the validator
            // checks the files on disk from the top.
            if (instruction == 0 && !HasDirtyTabs() && cfg.AutoRunValidate) {
                ScriptValidator validator1 = new ScriptValidator();
                if (!validator1.ValidateScript(si.ScriptName)) {
                    // The failure notice goes through the same event as runtime log items, so it
                    // appears in the full log.
                    ViewModelEvents.UpdateLog(new ATLogItem { Buffer = "Script validation failed" });
                    foreach (var logData in validator1.GetErrorSummary()) {
                        Logger.Instance.LogTextWithLineNumber(logData.Line, LogType.LOG_ERROR, odsDebug: false, logData.ScriptLineNumber,
                            logData.ScriptFileName);
                    }
                    MainViewModel vm = ViewModelLocator.Main;
                    if (!RunHeadless) {
                        vm.ShowOkDialog("AT", "Script validation failed. You can disable this check in the Run menu.", DIALOG_ICON.Error);
                    }
                    return;
                }
                // A successful validation clears the log again so the run starts with an empty
                // log.
                ClearLog();
                SR.StartRunning(singleStep, HasDirtyTabs(), RunHeadless);
                SetBtnCmdStates(CommonTypes.CommonTypes.ATStatuses.Running);
            } else {
                ClearLog();
                SR.StartRunning(singleStep, HasDirtyTabs(), RunHeadless);
                SetBtnCmdStates(CommonTypes.CommonTypes.ATStatuses.Running);
            }
        }

        /// <summary>
        /// Starts a run, or resumes the one in progress. When idle it first saves the scripts with
        /// run prompts and sets message-box bypass; when running it reselects the current script's
        /// tab.
        /// </summary>
        public void RunHelper(bool bypassMessageBox = false) {
            Config.Config cfg = Config.Config.Instance;
            if (!SRRunning) {
                // Cancelling any save question stops the run before anything starts.
                if (!SaveAllScriptFilesHelper(false, true)) {
                    return;
                }
                SR.BypassMessageBox = bypassMessageBox;
            } else {
                string? tabName = cfg.GetScriptName();
                // A running runner with no current script name leaves everything as is.
                if (string.IsNullOrEmpty(tabName)) {
                    return;
                }
                foreach (var tab in ScriptTabs) {
                    if (tab.TabName.Equals(tabName, StringComparison.CurrentCultureIgnoreCase)) {
                        SelectedItem = tab;
                        break;
                    }
                }
            }
            // For each dirty tab, Config's stored script is written back into both its lists
            // before starting.
            foreach (var tab in ScriptTabs) {
                var tabName = tab.TabName;
                if (tab.DirtyFile) {
                    cfg.UpdateScriptNoSubs(tabName, cfg.GetScript(tabName));
                    cfg.UpdateScript(tabName, cfg.GetScript(tabName));
                }
            }

            if (!SRRunning) {
                StartHelperFunction(false);
            } else {
                // A resumed run only updates the buttons and asks the runner to continue; no new
                // start, validation or log clearing happens.
                SetBtnCmdStates(CommonTypes.CommonTypes.ATStatuses.Running);
                SR.RunScript();
            }
        }

        /// <summary>
        /// Copies each step's indent from Config by position, so nesting shows correctly after
        /// steps are inserted or moved.
        /// </summary>
        public static void UpdateDisplayedIndents(ATTabViewModel attvm) {
            Config.Config cfg = Config.Config.Instance;
            var index = 0;
            foreach (ATStep step in attvm.TestSteps) {
                int indents = 0;
                cfg.GetIndent(attvm.TabName, index++, ref indents);
                step.CommandIndents = indents;
            }
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Like the other dialog handlers here, this throws unless called on the UI thread, since
        /// dialogs and view-model state must be changed there.
        /// </summary>
        void ShowOkErrorDialogHandler(string title, string message) {
            if (!Application.Current.Dispatcher.CheckAccess())
                throw new NveException("Programmer's error!!! This must be called from the UI thread");
            ViewModelLocator.Main.ShowOkDialog(title, message, DIALOG_ICON.Error);
        }

        /// <summary>
        /// Shows an information dialog for the runner or Config.
        /// </summary>
        void ShowOkDialogHandler(string title, string message) {
            if (!Application.Current.Dispatcher.CheckAccess())
                throw new NveException("Programmer's error!!! This must be called from the UI thread");
            ViewModelLocator.Main.ShowOkDialog(title, message, DIALOG_ICON.Info);
        }

        /// <summary>
        /// Passes the message to the shared error log of the base view model.
        /// </summary>
        void ELogHandler(string message) {
            if (!Application.Current.Dispatcher.CheckAccess())
                throw new NveException("Programmer's error!!! This must be called from the UI thread");
            NveVMBase.ELog(message);
        }

        /// <summary>
        /// Returns the user's yes or no answer to the event raiser.
        /// </summary>
        bool ShowYesNoDialogHandler(string title, string message) {
            if (!Application.Current.Dispatcher.CheckAccess())
                throw new NveException("Programmer's error!!! This must be called from the UI thread");
            return ViewModelLocator.Main.ShowYesNoDialog(title, message, DIALOG_ICON.Info);
        }

        /// <summary>
        /// Opens a tab for a script supplied by Config: the locator's AT view model adds the tab,
        /// this instance fills in its steps and flags, and the trailing dummy row is appended last.
        /// </summary>
        void SetCommandVecForTabHandler(string tabName, string directoryName, string fullName, CommandList cl, bool dirty, bool subroutine) {
            if (!Application.Current.Dispatcher.CheckAccess())
                throw new NveException("Programmer's error!!! SetCommandVecForTabHandler must be called from the UI thread");
            ATTabViewModel attvm = ViewModelLocator.AT.AddNewTabView(tabName, directoryName, fullName, dirty);
            SetCommandVecForTab(attvm, cl, dirty, subroutine);

            var step = new ATStep {
                Cmd = new BaseCommand(CommandId.CMD_NONE, string.Empty, "", true, "") {
                    IsDummy = true
                }, Enabled = true
            };
            attvm.TestSteps.Add(step);
        }

        /// <summary>
        /// Shows the script-complete dialog and returns true to keep running when it is not
        /// confirmed. Headless runs skip the dialog and always keep running.
        /// </summary>
        bool ShowScriptDoneBoxHandler(string message) {
            if (!Application.Current.Dispatcher.CheckAccess())
                throw new NveException("Programmer's error!!! ShowScriptDoneBoxHandler must be called from the UI thread");
            bool keepRunning;
            if (RunHeadless) {
                keepRunning = true;
            } else {
                DlgScriptDoneViewModel vm = ViewModelLocator.DlgScriptDone;
                vm.Init(message);
                MainViewModel mvm = ViewModelLocator.Main;
                DialogService.ShowDialog<Views.Dialogs.DlgScriptDoneView>(mvm, vm);
                keepRunning = vm.DialogResult != true;
            }
            Telemetry.GenericEvent("Showing AT Script Complete Dialog");
            return keepRunning;
        }

        /// <summary>
        /// Resets every row of the named tab to BpSet or None, then selects the tab and reapplies
        /// the first row's own state.
        /// </summary>
        void ResetStatusForTabHandler(string tabName) {
            if (!Application.Current.Dispatcher.CheckAccess())
                throw new NveException("Programmer's error!!! ResetStatusForTabHandler must be called from the UI thread");

            ATTabViewModel? atvm = null;
            foreach (var tab in ScriptTabs) {
                if (tab.TabName.Equals(tabName, StringComparison.OrdinalIgnoreCase)) {
                    atvm = tab;
                    break;
                }
            }
            if (atvm == null) { return; }

            foreach (var step in atvm.TestSteps) {
                step.State = step.BpEnabled ? CommandState.BpSet : CommandState.None;
            }
            if (atvm.TestSteps.Count > 0) { InvalidateListViewItem(tabName, 0, setAsSelected: true); }
        }

        /// <summary>
        /// Asks whether to replace one variable name with another and returns true only when
        /// confirmed.
        /// </summary>
        bool ShowReplaceStringDialogHandler(string originalVariable, string newVariable) {
            if (!Application.Current.Dispatcher.CheckAccess())
                throw new NveException("Programmer's error!!! This must be called from the UI thread");
            DlgReplacementStringViewModel vm = ViewModelLocator.DlgReplacementString;
            vm.Init(originalVariable, newVariable);
            MainViewModel mvm = ViewModelLocator.Main;
            DialogService.ShowDialog<Views.Dialogs.DlgReplacementStringView>(mvm, vm);
            return vm.DialogResult == true;
        }

        /// <summary>
        /// Returns the update type chosen in the file-format dialog, whatever its dialog result.
        /// </summary>
        ScriptParser.FileUpdateType UpdateFileFormatHandler() {
            if (!Application.Current.Dispatcher.CheckAccess())
                throw new NveException("Programmer's error!!! This must be called from the UI thread");
            DlgUpdateFileFormatViewModel vm = ViewModelLocator.DlgUpdateFileFormat;
            vm.Init();
            MainViewModel mvm = ViewModelLocator.Main;
            DialogService.ShowDialog<Views.Dialogs.DlgUpdateFileFormatView>(mvm, vm);
            return vm.UpdateType;
        }

        /// <summary>
        /// Runs ShowUserEntry on the UI thread for the runner's prompt command.
        /// </summary>
        string ShowUserEntryHandler(string userPrompt) {
            if (!Application.Current.Dispatcher.CheckAccess())
                throw new NveException("Programmer's error!!! This must be called from the UI thread");
            return ShowUserEntry(userPrompt);
        }

        // Config event handlers on ui thread
        public void UpdateViewRowDetails(Config.ViewRowDetails details) {
            // Applies a row-state change requested by Config to the named tab, possibly selecting
            // it.
            InvalidateListViewItem(details.TabName, details.Index, details.State, details.SetAsSelected);
        }

        /// <summary>
        /// Updates the buttons for the reported status; an empty stop text leaves the current
        /// caption.
        /// </summary>
        public void SetScriptStatus(Config.ScriptStatus status) {
            SetBtnCmdStates(status.Status);
            if (!string.IsNullOrEmpty(status.StopButtonText)) {
                StopText = status.StopButtonText;
            }
        }

        /// <summary>
        /// Log events from the logger end up in AddLogItem.
        /// </summary>
        public void UpdateLog(ATLogItem logItem) {
            AddLogItem(logItem);
        }

        /// <summary>
        /// Mirrors the runner's running state into SRRunning, which also ends headless mode when it
        /// goes false.
        /// </summary>
        public void SetSRRunning(bool running) {
            SRRunning = running;
        }

        /// <summary>
        /// Removes the first tab with that name, ignoring case, without any save question, and
        /// drops the script from Config even when no tab matched. Unlike CloseScriptHelper, it also
        /// removes the last remaining tab.
        /// </summary>
        public void CloseTab(string tabName) {
            foreach (var tab in ScriptTabs) {
                if (tab.TabName.Equals(tabName, StringComparison.OrdinalIgnoreCase)) {
                    ScriptTabs.Remove(tab);
                    break;
                }
            }
            Config.Config.Instance.RemoveUserScript(tabName);
        }
        #endregion
        #endregion
    }
}
