/*
 * Main window view model for a WPF client that drives a remote project server through the static
 * APICalls class. The constructor loads user settings, builds the dock manager, points the client
 * at the saved server address and subscribes to the server-not-found event. ConnectCommand starts
 * a 500 ms DispatcherTimer whose tick pulls pending log items, server time, run speed, project
 * status, AT status and project name into bindable properties, and those status values feed the
 * CanExecute predicates of the relay commands. Commands that call the server pass their RET_CODE
 * to DisplayReturnValue, which appends a result line to CommandLogFlow. ServerNotFoundHandler
 * stops the timer and sets the shared AbortUpdate flag so that a tick already in progress skips
 * its remaining server calls.
 */
using CommunityToolkit.Mvvm.Input;
using log4net;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using VWF;
using VWF.VWF_Common;
using Ookii.Dialogs.Wpf;
using ObveMex;
using nVe;
using nVe.ViewModel.Dialogs;
using nVe.Views.Dialogs;
using nVe.ViewModel.UserControls;
using nVe.ViewModel;
using log4net.Repository.Hierarchy;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using nVe.Properties;
using System.Windows.Documents;
using System.Linq;
using nVe.Telemetry;

namespace nVe.ViewModel
{
    /// <summary>
    /// TransformScale, TransformScaleContext and OnPropertyChanged, used below, are not declared
    /// here and come from the WorkspaceViewModel base.
    /// </summary>
    public class MainViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Created once in the constructor with an empty workspace list and the shared dialog
        /// service; SetScale forwards scaling changes to it.
        /// </summary>
        public DockManagerViewModel DockManagerViewModel { get; }

        private readonly IDialogService DialogService;
        private readonly ITelemetry Telemetry;

        /// <summary>
        /// Defaults to true, then InitMain replaces it with the value stored in user settings.
        /// </summary>
        private bool _showDateTime = true;

        /// <summary>
        /// Both documents exist from construction so the views can bind to them immediately;
        /// DisplayReturnValue appends every command result line to CommandLogFlow.
        /// </summary>
        private FlowDocument _projectLogFlow = new FlowDocument();
        private FlowDocument _commandLogFlow = new FlowDocument();

        /// <summary>
        /// InitMain fills these from user settings by writing the backing fields directly, so the
        /// property setters, which write back into Settings, are not triggered at startup.
        /// </summary>
        private string _ServerIp;
        private string _ClientIp;

        /// <summary>
        /// Field initializers run before the constructor body, so this status text is fetched from
        /// APICalls before InitializeClient is called and shows a disconnected state until the
        /// first timer tick.
        /// </summary>
        private string _nveStatusString = APICalls.GetProjectStatusString(VWF.NveStatus.PROJ_DISCONNECTED);
        private NveStatus _nveStatus = NveStatus.PROJ_DISCONNECTED;

        private string _atStatusString = APICalls.GetProjectStatusString(NveStatus.AT_STATUS_NOT_RUNNING);
        private NveStatus _atStatus = NveStatus.AT_STATUS_NOT_RUNNING;

        /// <summary>
        /// ServerTimeStale starts true and becomes false only when a timer tick reads a time
        /// different from the previous one.
        /// </summary>
        private double _ServerTime;
        private bool _ServerTimeStale = true;

        private string _windowTitle = "Obtanix obveMex";

        private string _snapshotName = String.Empty;
        private string _ProjectName = String.Empty;

        /// <summary>
        /// The NveStatus setter switches ConnectionStatus between these two strings.
        /// </summary>
        private string _connectionStatus = NotConnectedString;
        private static readonly string NotConnectedString = "Not Connected";
        private static readonly string ConnectedString = "Connected!";

        /// <summary>
        /// Static, so the flag is shared by every instance; ServerNotFoundHandler sets it and
        /// ConnectCommand clears it, and the timer tick checks it between server calls.
        /// </summary>
        private static bool AbortUpdate { get; set; } = false;

        /// <summary>
        /// Null until the first ConnectCommand; each connect replaces it with a new timer.
        /// </summary>
        private DispatcherTimer FormUpdateTimer { get; set; }

        /// <summary>
        /// Order matters here: InitMain must load the saved ServerIp before InitializeClient uses
        /// it. Telemetry may be null, hence the null-conditional call. Polling does not start here;
        /// only ConnectCommand starts the timer.
        /// </summary>
        public MainViewModel(IDialogService dialogService, ITelemetry telemetry)
        {
            DialogService = dialogService;
            Telemetry = telemetry;

            WindowTitle = "Obtanix obveMex";

            DockManagerViewModel = new DockManagerViewModel(new List<WorkspaceViewModel>(), DialogService);

            InitMain();

            Telemetry?.ObveMexOpened(Settings.Default.ColorTheme);

            APICalls.InitializeClient(ServerIp);

            APICalls.Initialize();

            APICalls.ServerNotFoundEvent += ServerNotFoundHandler;
        }

        /// <summary>
        /// Reloads user settings, migrates values from an earlier settings file when
        /// UpgradeRequired is set, and copies the values into this view model. The Show* setters
        /// call RefreshLogs, which at this point runs over an empty UnfilteredLogs and leaves Logs
        /// empty.
        /// </summary>
        private void InitMain()
        {
            string filename = string.Empty;
            try
            {
                Settings.Default.Reload();
                if (Settings.Default.UpgradeRequired)
                {
                    Settings.Default.Upgrade();
                    Settings.Default.UpgradeRequired = false;
                }
                _ServerIp = Settings.Default.ServerIp;
                _ClientIp = Settings.Default.ClientIp;
                ShowDateTime = Settings.Default.ShowDateTimeLogView;
                ShowErrors = Settings.Default.ShowErrors;
                ShowWarnings = Settings.Default.ShowWarnings;
                ShowNotices = Settings.Default.ShowNotices;
                ShowInfo = Settings.Default.ShowInfo;
                ShowVerbose = Settings.Default.ShowVerbose;
            }
            catch (ConfigurationErrorsException e)
            {
                // The corrupt file's path comes from the exception itself or, failing that, from
                // its inner exception. If neither yields a path that exists, File.Exists returns
                // false, the error is swallowed and construction continues with the field
                // defaults.
                if (e.Filename != null)
                    filename = e.Filename;
                else if (e.InnerException != null)
                    filename = ((ConfigurationErrorsException)e.InnerException).Filename;
                if (File.Exists(filename))
                {
                    FileInfo info = new FileInfo(filename);
                    // The watcher is created before the delete so that, if the file is still
                    // present right after File.Delete, WaitForChanged can block until the Deleted
                    // event arrives.
                    using (FileSystemWatcher fwatcher = new FileSystemWatcher(info.Directory.FullName, info.Name))
                    {
                        File.Delete(filename);
                        if (File.Exists(filename))
                        {
                            fwatcher.WaitForChanged(WatcherChangeTypes.Deleted);
                        }
                        MessageBox.Show($"User configuration file {filename} is corrupt and has been deleted. Please restart obveMex to recover.",
                            "Starting obveMex", MessageBoxButton.OK, MessageBoxImage.Error);
                        // Ends the process with exit code 0 after the user acknowledges the
                        // message, so the constructor never returns in this case.
                        Environment.Exit(0);
                    }
                }
            }
        }

        // The pointer to this UI element must remain constant through 
        //   program execution. The Deactivated/Activated callbacks hang onto
        //   these elements through the duration of the program.
        public FlowDocument ProjectLogFlow
        {
            get
            {
                return _projectLogFlow;
            }
            set
            {
                // Reference comparison: assigning the same FlowDocument instance raises no change
                // notification.
                if (_projectLogFlow == value)
                    return;
                _projectLogFlow = value;
                OnPropertyChanged("ProjectLogFlow");
            }
        }

        public FlowDocument CommandLogFlow
        {
            get
            {
                return _commandLogFlow;
            }
            set
            {
                if (_commandLogFlow == value)
                    return;
                _commandLogFlow = value;
                OnPropertyChanged("CommandLogFlow");
            }
        }

        /// <summary>
        /// The setter mirrors the new address into Settings.Default.ServerIp. ConnectCommand reads
        /// ServerIp when it reinitializes the client, so a change takes effect on the next connect.
        /// </summary>
        public string ServerIp
        {
            get { return _ServerIp; }
            set
            {
                if (_ServerIp == value)
                    return;
                _ServerIp = value;
                Settings.Default.ServerIp = ServerIp;
                OnPropertyChanged("ServerIp");
            }
        }

        public string ClientIp
        {
            get { return _ClientIp; }
            set
            {
                if (_ClientIp == value)
                    return;
                _ClientIp = value;
                Settings.Default.ClientIp = ClientIp;
                OnPropertyChanged("ClientIp");
            }
        }

        public string NveStatusString
        {
            get { return _nveStatusString; }
            set
            {
                if (_nveStatusString == value)
                    return;
                _nveStatusString = value;
                OnPropertyChanged("NveStatusString");
            }
        }

        /// <summary>
        /// Setting a new status also refreshes NveStatusString and ConnectionStatus. Statuses
        /// ordered below PROJ_INITIALIZED count as not connected, which is the same threshold
        /// IsServerReadyToConnect uses.
        /// </summary>
        public NveStatus NveStatus
        {
            get { return _nveStatus; }
            set
            {
                if (_nveStatus == value)
                    return;
                _nveStatus = value;
                OnPropertyChanged("NveStatus");

                NveStatusString = APICalls.GetProjectStatusString(_nveStatus);
                if (_nveStatus < VWF.NveStatus.PROJ_INITIALIZED)
                {
                    ConnectionStatus = NotConnectedString;
                }
                else
                {
                    ConnectionStatus = ConnectedString;
                }
            }
        }

        public string AtStatusString
        {
            get { return _atStatusString; }
            set
            {
                if (_atStatusString == value)
                    return;
                _atStatusString = value;
                OnPropertyChanged("AtStatusString");
            }
        }

        /// <summary>
        /// The AT status has its own display string, recomputed with the same APICalls lookup the
        /// project status uses.
        /// </summary>
        public NveStatus AtStatus
        {
            get { return _atStatus; }
            set
            {
                if (_atStatus == value)
                    return;
                _atStatus = value;
                OnPropertyChanged("AtStatus");

                AtStatusString = APICalls.GetProjectStatusString(_atStatus);
            }
        }

        public double ServerTime
        {
            get { return _ServerTime; }
            set
            {
                if (_ServerTime == value)
                    return;
                _ServerTime = value;
                OnPropertyChanged("ServerTime");
            }
        }

        public bool ServerTimeStale
        {
            get { return _ServerTimeStale; }
            set
            {
                if (_ServerTimeStale == value)
                    return;
                _ServerTimeStale = value;
                OnPropertyChanged("ServerTimeStale");
            }
        }

        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                if (_windowTitle == value)
                    return;
                _windowTitle = value;
                OnPropertyChanged("WindowTitle");
            }
        }

        public int ExitCode { get; set; }

        private CESpeed _runSpeedEnumValue;
        /// <summary>
        /// The new speed is sent to the server only while the project is running; otherwise only
        /// the local value changes. In both cases the speed popup closes, and the change
        /// notification is raised after the server call and its log line.
        /// </summary>
        public CESpeed RunSpeedEnumValue
        {
            get { return _runSpeedEnumValue; }
            set
            {
                if (_runSpeedEnumValue == value)
                    return;
                _runSpeedEnumValue = value;

                if (NveStatus == NveStatus.PROJ_RUNNING)
                {
                    // The enum value is passed to the server as its underlying integer.
                    RET_CODE return_code = APICalls.SetRunSpeed((int)RunSpeedEnumValue);
                    string lineToAdd = "Set Run Speed: ";
                    DisplayReturnValue(return_code, lineToAdd);
                }
                IsSpeedPopupOpen = false;
                OnPropertyChanged("RunSpeedEnumValue");
            }
        }

        private bool _isSpeedPopupOpen;
        public bool IsSpeedPopupOpen
        {
            get { return _isSpeedPopupOpen; }
            set
            {
                if (_isSpeedPopupOpen == value)
                    return;
                _isSpeedPopupOpen = value;
                OnPropertyChanged(nameof(IsSpeedPopupOpen));
            }
        }

        public string SnapshotName
        {
            get { return _snapshotName; }
            set
            {
                if (_snapshotName == value)
                    return;
                _snapshotName = value;
                OnPropertyChanged("SnapshotName");
            }
        }

        public string ProjectName
        {
            get { return _ProjectName; }
            set
            {
                if (_ProjectName == value)
                    return;
                _ProjectName = value;
                OnPropertyChanged("ProjectName");
            }
        }

        public string ConnectionStatus
        {
            get { return _connectionStatus; }
            set
            {
                if (_connectionStatus == value)
                    return;
                _connectionStatus = value;
                OnPropertyChanged("ConnectionStatus");
            }
        }

        /// <summary>
        /// Unlike the Show* level filters below, this flag does not rebuild Logs.
        /// </summary>
        public bool ShowDateTime
        {
            get { return _showDateTime; }
            set
            {
                if (_showDateTime == value)
                    return;
                _showDateTime = value;
                OnPropertyChanged("ShowDateTime");
            }
        }

        private bool _showErrors = true;
        /// <summary>
        /// RefreshLogs runs before the notification, so listeners already see the rebuilt Logs when
        /// ShowErrors changes. The other four level flags follow the same pattern.
        /// </summary>
        public bool ShowErrors 
        { 
            get { return _showErrors; }
            set
            {
                if (_showErrors == value)
                    return;
                _showErrors = value;
                RefreshLogs();
                OnPropertyChanged(nameof(ShowErrors));
            }
        }

        private bool _showWarnings = true;
        public bool ShowWarnings
        {
            get { return _showWarnings; }
            set
            {
                if (_showWarnings == value)
                    return;
                _showWarnings = value;
                RefreshLogs();
                OnPropertyChanged(nameof(ShowWarnings));
            }
        }

        private bool _showNotices = true;
        public bool ShowNotices
        {
            get { return _showNotices; }
            set
            {
                if (_showNotices == value)
                    return;
                _showNotices = value;
                RefreshLogs();
                OnPropertyChanged(nameof(ShowNotices));
            }
        }

        private bool _showInfo = true;
        public bool ShowInfo
        {
            get { return _showInfo; }
            set
            {
                if (_showInfo == value)
                    return;
                _showInfo = value;
                RefreshLogs();
                OnPropertyChanged(nameof(ShowInfo));
            }
        }

        private bool _showVerbose = true;
        public bool ShowVerbose
        {
            get { return _showVerbose; }
            set
            {
                if (_showVerbose == value)
                    return;
                _showVerbose = value;
                RefreshLogs();
                OnPropertyChanged(nameof(ShowVerbose));
            }
        }

        /// <summary>
        /// Logs is the filtered view for the UI. UnfilteredLogs keeps every received item in
        /// arrival order so that changing a filter can rebuild Logs from it.
        /// </summary>
        private readonly ObservableCollection<LogItem> _logs = new ObservableCollection<LogItem>();
        public ObservableCollection<LogItem> Logs { get { return _logs; } }
        private readonly ObservableCollection<LogItem> _unfilteredLogs = new ObservableCollection<LogItem>();
        public ObservableCollection<LogItem> UnfilteredLogs { get { return _unfilteredLogs; } }

        // commands 
        private RelayCommand _connectCommand;
        /// <summary>
        /// Clears AbortUpdate so ticks run in full again and reinitializes the client with the
        /// current ServerIp. APICalls.Initialize is repeated only when the last status was
        /// CANNOT_CONNECT. The command is enabled only while the status is below PROJ_INITIALIZED.
        /// </summary>
        public RelayCommand ConnectCommand => _connectCommand ??= new RelayCommand(() =>
        {
            AbortUpdate = false;
            APICalls.InitializeClient(ServerIp);
            if (NveStatus == NveStatus.CANNOT_CONNECT)
            {
                APICalls.Initialize();
            }
            // Each call stops the previous timer and starts a new one.
            InitLogRefreshTimer(500);
        }, () => IsServerReadyToConnect());

        private RelayCommand _openProjectCommand;
        /// <summary>
        /// When the server has no projects, return_code stays PROJECT_NOT_LOADED and the log line
        /// is the "No projects found" text followed by that code's string. Otherwise names map to
        /// their list positions, for example ["A","B"] becomes {A:0, B:1}, and the chosen index is
        /// sent to OpenProject. Dictionary.Add requires distinct names, and a repeated name throws
        /// ArgumentException.
        /// </summary>
        public RelayCommand OpenProjectCommand => _openProjectCommand ??= new RelayCommand(() =>
        {
            RET_CODE return_code = RET_CODE.PROJECT_NOT_LOADED;
            string returned_project = String.Empty;
            string project_log_file = String.Empty;
            List<string> project_list = APICalls.GetProjectList();
            if (project_list.Count == 0)
            {
                returned_project = "No projects found on server.";
            }
            else
            {
                Dictionary<string, int> project_dict = new Dictionary<string, int>();
                int count = 0;
                foreach (var p in project_list)
                {
                    project_dict.Add(p,count++);

                }
                int project_index = -1;
                DlgOpenProjectViewModel dialog = ViewModelLocator.DlgOpenProject;
                dialog.ProjectList = project_dict;
                if (dialog.ProjectList.Count > 0)
                {
                    // Preselects the first project so that pressing OK without a choice opens
                    // index 0.
                    dialog.SelectedProject = 0;
                }
                bool? dialog_results = DialogService.ShowDialog<DlgOpenProjectView>(this, dialog);
                if (dialog_results == true)
                {
                    project_index = dialog.SelectedProject;
                }
                else
                {
                    // Cancelling the dialog returns before anything is logged or opened.
                    return;
                }
                return_code = APICalls.OpenProject(ref project_index, ref returned_project, ref project_log_file);
                // The label is reset to the prefix after the call, so the log line reads "Open
                // Project: " followed by the result text.
                returned_project = "Open Project: ";
            }
            DisplayReturnValue(return_code, returned_project);

            if (return_code == RET_CODE.SUCCESS)
            {
                // Tell the toolbar cmds that a new prj is open
                ViewModelLocator.ToolBarRun.InitToolbar();
                // After a successful open, the toolbar is reinitialized and its speed selectors
                // are reset to real time and a 160 ms single step.
                ViewModelLocator.ToolBarRun.SelectedRunSpeed = new KeyValuePair<string, int>("Real Time", (int)CESpeed.CE_REAL_TIME);
                ViewModelLocator.ToolBarRun.SelectedSingleStep = new KeyValuePair<string, int>("160 ms", (int)CESpeed.CE_160MSEC);
            }
        }, () => CanProjectOpen());

        private RelayCommand _closeProjectCommand;
        /// <summary>
        /// Enabled only while the project is hushed or running (CanProjectClose).
        /// </summary>
        public RelayCommand CloseProjectCommand => _closeProjectCommand ??= new RelayCommand(() =>
        {
            RET_CODE return_code = APICalls.CloseProject();
            string lineToAdd = "Close Project: ";
            DisplayReturnValue(return_code, lineToAdd);
        }, () => CanProjectClose());

        private RelayCommand _shutdownProjectCommand;
        /// <summary>
        /// Enabled only while the project is running; the server-side call is StopProject.
        /// </summary>
        public RelayCommand ShutdownProjectCommand => _shutdownProjectCommand ??= new RelayCommand(() =>
        {
            RET_CODE return_code = APICalls.StopProject();
            string lineToAdd = "Shutdown Project: ";
            DisplayReturnValue(return_code, lineToAdd);
        }, () => NveStatus == NveStatus.PROJ_RUNNING);

        private RelayCommand _exitCommand;
        /// <summary>
        /// Copies the ExitCode property into the process exit code before closing the main window.
        /// </summary>
        public RelayCommand ExitCommand => _exitCommand ??= new RelayCommand(() =>
        {
            Environment.ExitCode = ExitCode;
            Application.Current.MainWindow.Close();
        }, () => true);

        private RelayCommand _saveSnapshotCommand;
        /// <summary>
        /// The dialog view model is the shared instance from ViewModelLocator, reinitialized with
        /// this title each time. The last snapshot name prefills the field, and the server is
        /// called only when the user confirms with a non-empty name, which is then remembered for
        /// the next save or restore.
        /// </summary>
        public RelayCommand SaveSnapshotCommand => _saveSnapshotCommand ??= new RelayCommand(() =>
        {
            DlgSnapshotViewModel dialogViewModel = ViewModelLocator.DlgSnapshot;
            dialogViewModel.Init("Save Snapshot");

            if (!String.IsNullOrEmpty(SnapshotName)) dialogViewModel.SnapshotName = SnapshotName;
            bool result = DialogService.ShowDialog<DlgSnapshotView>(this, dialogViewModel) == true;

            if (result && !string.IsNullOrEmpty(dialogViewModel.SnapshotName))
            {
                SnapshotName = dialogViewModel.SnapshotName;
                RET_CODE return_code = APICalls.SaveSnapshot(SnapshotName);
                string lineToAdd = $"Save Snapshot \"{SnapshotName}\": ";
                DisplayReturnValue(return_code, lineToAdd);
            }
        }, () => NveStatus == NveStatus.PROJ_RUNNING);

        private RelayCommand _restoreSnapshotCommand;
        /// <summary>
        /// Same flow as SaveSnapshotCommand, but the confirmed name is passed to LoadSnapshot; both
        /// commands share the remembered SnapshotName.
        /// </summary>
        public RelayCommand RestoreSnapshotCommand => _restoreSnapshotCommand ??= new RelayCommand(() =>
        {
            DlgSnapshotViewModel dialogViewModel = ViewModelLocator.DlgSnapshot;
            dialogViewModel.Init("Restore Snapshot");

            if (!String.IsNullOrEmpty(SnapshotName)) dialogViewModel.SnapshotName = SnapshotName;
            bool result = DialogService.ShowDialog<DlgSnapshotView>(this, dialogViewModel) == true;

            if (result && !string.IsNullOrEmpty(dialogViewModel.SnapshotName))
            {
                SnapshotName = dialogViewModel.SnapshotName;
                RET_CODE return_code = APICalls.LoadSnapshot(SnapshotName);
                string lineToAdd = $"Restore Snapshot \"{SnapshotName}\": ";
                DisplayReturnValue(return_code, lineToAdd);
            }
        }, () => NveStatus == NveStatus.PROJ_RUNNING);

        private RelayCommand _RetrieveDatalogCommand;
        /// <summary>
        /// Builds a map from node id to that node's datalog files. Nodes whose GetDataLogFiles call
        /// fails are left out of that map but are still passed to the dialog in gap_nodes. When the
        /// server reports no nodes, or null, nothing is shown.
        /// </summary>
        public RelayCommand RetrieveDatalogCommand => _RetrieveDatalogCommand ??= new RelayCommand(() =>
        {
            Dictionary<string, int> gap_nodes = APICalls.GetGAPNodes();
            if (gap_nodes != null && gap_nodes.Count > 0)
            {
                Dictionary<int, Dictionary<string, string>> gap_datalog_files = new Dictionary<int, Dictionary<string, string>>();
                foreach (var node in gap_nodes)
                {
                    Dictionary<string, string> node_files = new Dictionary<string, string>();
                    if (APICalls.GetDataLogFiles((uint)node.Value, ref node_files) == RET_CODE.SUCCESS)
                    {
                        gap_datalog_files.Add(node.Value, node_files);
                    }
                }
                // now the popup ...
                DlgRetrieveDatalogViewModel dialogViewModel = ViewModelLocator.DlgRetrieveDatalog;
                dialogViewModel.Init(gap_nodes, gap_datalog_files);
                bool? dialog_results = DialogService.ShowDialog<DlgRetrieveDatalogView>(this, dialogViewModel);
                if (dialog_results == true)
                {
                    // The zipped file is downloaded as soon as the user confirms, before the
                    // destination folder is chosen; cancelling the folder dialog discards the
                    // downloaded bytes.
                    byte[] zipped_datalog = APICalls.RetrieveDataLogFile(dialogViewModel.SelectedFileFullPath);
                    FileInfo file_info = new FileInfo(dialogViewModel.SelectedFileFullPath);
                    VistaFolderBrowserDialog saveDialog = new VistaFolderBrowserDialog
                    {
                        Description = "Destination of datalog",
                        UseDescriptionForTitle = true // This applies to the Vista dialog only, not the old dialog.
                    };
                    if (saveDialog.ShowDialog() == true)
                    {
                        // The archive is written next to its extraction target under the source
                        // file name plus ".zip"; for example a selected "run1.dat" becomes
                        // "run1.dat.zip" in the chosen folder.
                        string zip_path = Path.Combine(saveDialog.SelectedPath, file_info.Name + ".zip");
                        File.WriteAllBytes(zip_path, zipped_datalog);
                        try
                        {
                            // Extraction errors, for example a file of the same name already in
                            // the folder, are shown in a dialog, and the temporary zip is still
                            // deleted afterwards.
                            System.IO.Compression.ZipFile.ExtractToDirectory(zip_path, saveDialog.SelectedPath);
                        }
                        catch (Exception ex)
                        {
                            ShowOkDialog("Retrieve Datalog", "Error: " + ex.Message, DIALOG_ICON.Error);
                        }
                        File.Delete(zip_path);
                    }
                }
            }
        }, () => NveStatus == NveStatus.PROJ_RUNNING);

        private RelayCommand _updateGapNodeCommand;
        /// <summary>
        /// An empty node list is logged with the PROJECT_NOT_LOADED text after "No GAP nodes
        /// found." and no dialog opens. GAP nodes can be updated while hushed or running.
        /// </summary>
        public RelayCommand UpdateGapNodeCommand => _updateGapNodeCommand ??= new RelayCommand(() => 
        { 
            Dictionary<string, int> gap_nodes = APICalls.GetGAPNodes();
            string lineToAdd = "Updating GAP Node: ";
            if (gap_nodes.Count < 1)
            {
                lineToAdd += "No GAP nodes found.";
                DisplayReturnValue(RET_CODE.PROJECT_NOT_LOADED, lineToAdd);
                return;
            }
            UpdateNodeHelper(ref gap_nodes, ref lineToAdd, NodeType.TYPE_GAP);       
        }, () => NveStatus == NveStatus.PROJ_HUSHED || NveStatus == NveStatus.PROJ_RUNNING);

        private RelayCommand _updateModelNodeCommand;
        /// <summary>
        /// Same flow as UpdateGapNodeCommand, but model nodes can be updated only while the project
        /// is hushed.
        /// </summary>
        public RelayCommand UpdateModelNodeCommand => _updateModelNodeCommand ??= new RelayCommand(() =>
        {
            Dictionary<string, int> model_nodes = APICalls.GetModelNodes();
            string lineToAdd = "Updating Model Node: ";
            if (model_nodes.Count < 1)
            {
                lineToAdd += "No model nodes found.";
                DisplayReturnValue(RET_CODE.PROJECT_NOT_LOADED, lineToAdd);
                return;
            }
            UpdateNodeHelper(ref model_nodes, ref lineToAdd, NodeType.TYPE_MODEL);
        }, () => NveStatus == NveStatus.PROJ_HUSHED);

        private RelayCommand _RunAtCommand;
        /// <summary>
        /// Lists the server's AT files, lets the user pick one and starts it by index. Cancelling,
        /// or confirming with no selection (index below 0), does nothing. The log shows the file
        /// name without directory or extension, for example "tests/boot.at" is logged as "boot".
        /// </summary>
        public RelayCommand RunAtCommand => _RunAtCommand ??= new RelayCommand(() =>
        {
            var fileList = APICalls.GetATFiles();
            DlgSelectAtFileViewModel dialogViewModel = ViewModelLocator.DlgSelectAtFile;
            dialogViewModel.Init(fileList);
            var result = DialogService.ShowDialog<DlgSelectAtFileView>(this, dialogViewModel);
            
            if (result != true) return;
            int index = dialogViewModel.SelectedFileIndex;
            if (index < 0) return;
            string atName = Path.GetFileNameWithoutExtension((new FileInfo(fileList[index])).Name);
            RET_CODE return_code = APICalls.RunATFile(index);
            string lineToAdd = $"Started running nVe AT file \"{atName}\": ";
            DisplayReturnValue(return_code, lineToAdd);
            // Marks the AT as running locally without checking return_code; the next timer tick
            // overwrites AtStatus with the server's value.
            AtStatus = NveStatus.AT_STATUS_RUNNING;
        }, () => ((AtStatus == NveStatus.AT_STATUS_NOT_RUNNING ||
            AtStatus == NveStatus.AT_STATUS_FINISHED) && NveStatus == NveStatus.PROJ_RUNNING));

        private RelayCommand _StopAtCommand;
        /// <summary>
        /// Enabled only while AtStatus is AT_STATUS_RUNNING, whether that value came from the
        /// server or was set locally by RunAtCommand.
        /// </summary>
        public RelayCommand StopAtCommand => _StopAtCommand ??= new RelayCommand(() =>
        {
            string lineToAdd = $"Stopped AT: ";
            RET_CODE return_code = APICalls.StopAT();
            DisplayReturnValue(return_code, lineToAdd);
        }, () => AtStatus == NveStatus.AT_STATUS_RUNNING);

        private RelayCommand _showAboutCommand;
        /// <summary>
        /// Opens a modeless About window with a fresh view model each time; there is no CanExecute
        /// predicate, so it is always enabled.
        /// </summary>
        public RelayCommand ShowAboutCommand => _showAboutCommand ??=  new RelayCommand(() =>
        {
            AboutViewModel dialogViewModel = new AboutViewModel();
            DialogService.Show<AboutView>(this, dialogViewModel);
        });

        private RelayCommand _runCommand;
        public RelayCommand RunCommand => _runCommand ??= new RelayCommand(() =>
        {
            RET_CODE return_code = APICalls.RunProject();
            string lineToAdd = "Run: ";
            DisplayReturnValue(return_code, lineToAdd);
        }, () => IsProjectReadyToRun());

        private RelayCommand _pauseCommand;
        public RelayCommand PauseCommand => _pauseCommand ??= new RelayCommand(() =>
        {
            RET_CODE return_code = APICalls.PauseProject();
            string lineToAdd = "Pause: ";
            DisplayReturnValue(return_code, lineToAdd);
        }, () => IsProjectReadyToPause());

        private RelayCommand<int> _singleStepCommand;
        /// <summary>
        /// The integer command parameter is passed unchanged to APICalls.SingleStep.
        /// </summary>
        public RelayCommand<int> SingleStepCommand => _singleStepCommand ??= new RelayCommand<int>(n =>
        {
            RET_CODE return_code = APICalls.SingleStep(n);
            string lineToAdd = "Single Step: ";
            DisplayReturnValue(return_code, lineToAdd);
        }, n => IsProjectReadyToSingleStep());

        // ready to connect when status is less than connected
        public bool IsServerReadyToConnect()
        {
            return (NveStatus < NveStatus.PROJ_INITIALIZED);
        }

        // ready to run when STATUS is HUSHED, RUNNING, PAUSED
        public bool IsProjectReadyToRun()
        {
            return (NveStatus == NveStatus.PROJ_RUNNING
                || NveStatus == NveStatus.PROJ_HUSHED
                || NveStatus == NveStatus.PROJ_PAUSED);
        }

        // ready to pause when running and ServerTime is changing
        public bool IsProjectReadyToPause()
        {
            // ServerTimeStale is derived in FormUpdateTimer_Tick by comparing successive server
            // times, so Pause and SingleStep are never enabled at the same time.
            return (NveStatus == NveStatus.PROJ_RUNNING && !ServerTimeStale);
        }

        // ready to single step when running and ServerTime is not changing
        public bool IsProjectReadyToSingleStep()
        {
            return (NveStatus == NveStatus.PROJ_RUNNING && ServerTimeStale);
        }

        public bool CanProjectClose()
        {
            return (NveStatus == NveStatus.PROJ_HUSHED || NveStatus == NveStatus.PROJ_RUNNING);
        }

        public bool CanProjectOpen()
        {
            return (NveStatus == NveStatus.PROJ_INITIALIZED);
        }

        /// <summary>
        /// Builds the line as prefix plus outcome, for example "Run: " plus "Success!" gives "Run:
        /// Success!"; any other code appends the server's text for that code. The line goes to
        /// CommandLogFlow.
        /// </summary>
        public void DisplayReturnValue(RET_CODE returnValue, string lineToAdd)
        {
            if (returnValue != RET_CODE.SUCCESS)
            {
                lineToAdd += APICalls.GetReturnCodeString(returnValue);
            }
            else
            {
                lineToAdd += "Success!";
            }
            AddLog(lineToAdd, CommandLogFlow);
        }


        /// <summary>
        /// A null dialog result, such as the window being closed, counts as false.
        /// </summary>
        public bool BrowseFileCommand(OpenFileDialogSettings settings)
        {
            return DialogService.ShowOpenFileDialog(this, settings) == true;
        }

        /// <summary>
        /// Only an explicit true result counts as yes; false and null both return false.
        /// </summary>
        public bool ShowYesNoDialog(string title, string message, DIALOG_ICON level)
        {
            bool returnValue = false;
            DlgYesNoViewModel dialogViewModel = ViewModelLocator.DlgYesNo;
            dialogViewModel.Init();
            dialogViewModel.WindowTitle = title;
            dialogViewModel.Message = message;
            dialogViewModel.AlertType = level;

            bool result = DialogService.ShowDialog<DlgYesNoView>(this, dialogViewModel) == true;
            if (result)
                returnValue = true;

            return returnValue;
        }

        /// <summary>
        /// Returns the raw nullable result so callers can tell yes, no and cancel apart.
        /// </summary>
        public bool? ShowYesNoCancelDialog(string title, string message, DIALOG_ICON level)
        {
            DlgYesNoCancelViewModel dialogViewModel = ViewModelLocator.DlgYesNoCancel;
            dialogViewModel.Init();
            dialogViewModel.WindowTitle = title;
            dialogViewModel.Message = message;
            dialogViewModel.AlertType = level;

            return DialogService.ShowDialog<DlgYesNoCancelView>(this, dialogViewModel);
        }

        /// <summary>
        /// ShowOkDialog and ShowOkCancelDialog share the DlgOkCancel view model and differ only in
        /// IsCancelVisible, which is set after Init on every call.
        /// </summary>
        public void ShowOkDialog(string title, string message, DIALOG_ICON level)
        {
            DlgOkCancelViewModel dialogViewModel = ViewModelLocator.DlgOkCancel;
            dialogViewModel.Init();
            dialogViewModel.WindowTitle = title;
            dialogViewModel.Message = message;
            dialogViewModel.AlertType = level;
            dialogViewModel.IsCancelVisible = false;
            _ = DialogService.ShowDialog<DlgOkCancelView>(this, dialogViewModel);
        }

        public bool ShowOkCancelDialog(string title, string message, DIALOG_ICON level)
        {
            DlgOkCancelViewModel dialogViewModel = ViewModelLocator.DlgOkCancel;
            dialogViewModel.Init();
            dialogViewModel.WindowTitle = title;
            dialogViewModel.Message = message;
            dialogViewModel.AlertType = level;
            dialogViewModel.IsCancelVisible = true;
            return DialogService.ShowDialog<DlgOkCancelView>(this, dialogViewModel) == true;
        }

        /// <summary>
        /// Applies one scale factor to the main overlays, the workspace docks and the dock
        /// manager's views.
        /// </summary>
        public void SetScale(double scaling)
        {
            TransformScale = scaling; // For Main overlays
            TransformScaleContext = scaling; // For Workspace docks
            DockManagerViewModel.SetViewScaling(scaling);
        }

        /// <summary>
        /// Rebuilds Logs from scratch by filtering every stored item again, keeping arrival order;
        /// the cost grows with the size of UnfilteredLogs.
        /// </summary>
        private void RefreshLogs()
        {
            Logs.Clear();
            foreach(var log in UnfilteredLogs)
            {
                AddToFilteredList(log);
            }
        }

        /// <summary>
        /// AddLog and AddToLogDocument only pass through to WriteToDocument and touch no instance
        /// state.
        /// </summary>
        private static void AddLog(string log, FlowDocument document)
        {
            AddToLogDocument(log, document);
        }

        private static void AddToLogDocument(string message, FlowDocument document)
        {
            WriteToDocument(document, message);
        }

        /// <summary>
        /// The first message creates a paragraph. Later messages are added to the last paragraph
        /// after a LineBreak, so the log builds up as one paragraph with one line per message.
        /// </summary>
        private static void WriteToDocument(FlowDocument doc, string message)
        {
            Run logRun = new Run(message);
            if (doc.Blocks.Count == 0)
            {
                Paragraph paragraph = new Paragraph(logRun);
                doc.Blocks.Add(paragraph);
            }
            else
            {
                var lastParagraph = doc.Blocks.OfType<Paragraph>().AsEnumerable().Last();
                lastParagraph.Inlines.Add(new LineBreak());
                lastParagraph.Inlines.Add(logRun);
            }
        }

        /// <summary>
        /// Stops the previous timer before replacing it. The interval is in milliseconds, so 500
        /// gives a tick every half second. A DispatcherTimer raises Tick on its dispatcher's
        /// thread, so the handler can update bound properties directly.
        /// </summary>
        private void InitLogRefreshTimer(int msec)
        {
            FormUpdateTimer?.Stop();
            FormUpdateTimer = new DispatcherTimer();
            FormUpdateTimer.Tick += FormUpdateTimer_Tick;
            FormUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, msec);
            FormUpdateTimer.Start();
        }

        /// <summary>
        /// Logs are pulled first, then the status values. AbortUpdate is checked between the server
        /// calls so that once ServerNotFoundHandler has set it, the rest of the tick is skipped.
        /// </summary>
        private void FormUpdateTimer_Tick(object sender, EventArgs e)
        {
            UpdateLogs();
            if (AbortUpdate) return;
            double server_time = APICalls.GetTime();
            if (AbortUpdate) return;
            // Compared before ServerTime is overwritten: if the previous tick read 12.5 and this
            // one reads 12.5, the time is stale, so SingleStep becomes enabled and Pause disabled.
            ServerTimeStale = ServerTime == server_time;
            ServerTime = server_time;
            ViewModelLocator.ToolBarRun.ServerTime = ServerTime;
            // The real-time percentage is cast to uint for the toolbar's run speed display.
            ViewModelLocator.ToolBarRun.RunSpeed = (uint)APICalls.GetRealTimePct();
            NveStatus = APICalls.GetStatus();
            if (AbortUpdate) return;
            AtStatus = APICalls.GetAtStatus();
            if (AbortUpdate) return;
            ProjectName = APICalls.GetProjectName();
        }

        /// <summary>
        /// The disconnected status makes ConnectionStatus read "Not Connected" and re-enables
        /// ConnectCommand. The timer is stopped and AbortUpdate is set so polling ends until the
        /// user connects again.
        /// </summary>
        private void ServerNotFoundHandler()
        {
            NveStatus = NveStatus.PROJ_DISCONNECTED;
            NveStatusString = APICalls.GetProjectStatusString(NveStatus);
            FormUpdateTimer.Stop();
            AbortUpdate = true;
        }

        /// <summary>
        /// GetLogValue reports through moreLogs how many items are still waiting. The first call is
        /// unconditional, and the loop continues until the server reports none; a null item is
        /// skipped without ending the loop.
        /// </summary>
        private void UpdateLogs()
        {
            int moreLogs = 0;
            LogItem item = APICalls.GetLogValue(ref moreLogs);
            if (item != null)
            {
                UnfilteredLogs.Add(item);
                AddToFilteredList(item);
            }
            while (moreLogs > 0)
            {
                item = APICalls.GetLogValue(ref moreLogs);
                if (item != null)
                {
                    UnfilteredLogs.Add(item);
                    AddToFilteredList(item);
                }
            }
        }

        /// <summary>
        /// Critical, error and fatal items share ShowErrors. Trace, invalid, debug and any level
        /// not listed fall under ShowVerbose.
        /// </summary>
        private void AddToFilteredList(LogItem logItem)
        {
            switch (logItem.Level)
            {
                case EnLogLevel.EN_LOG_CRITICAL:
                case EnLogLevel.EN_LOG_ERROR:
                case EnLogLevel.EN_LOG_FATAL:
                    if (ShowErrors)
                    {
                        Logs.Add(logItem);
                    }
                    break;
                case EnLogLevel.EN_LOG_WARN:
                    if (ShowWarnings)
                    {
                        Logs.Add(logItem);
                    }
                    break;
                case EnLogLevel.EN_LOG_NOTICE:
                    if (ShowNotices)
                    {
                        Logs.Add(logItem);
                    }
                    break;
                case EnLogLevel.EN_LOG_INFO:
                    if (ShowInfo)
                    {
                        Logs.Add(logItem);
                    }
                    break;
                case EnLogLevel.EN_LOG_TRACE:
                case EnLogLevel.EN_LOG_INVALID:
                case EnLogLevel.EN_LOG_DEBUG:
                default:
                    if (ShowVerbose)
                    {
                        Logs.Add(logItem);
                    }
                    break;
            }

        }

        /// <summary>
        /// The selected file path and the node id found at SelectedNodeIndex in NodeIds are paired,
        /// zipped and uploaded, and the result is logged under the caller's prefix. Cancelling the
        /// dialog logs nothing.
        /// </summary>
        private void UpdateNodeHelper(ref Dictionary<string, int> nodesDictionary, ref string lineToAdd, NodeType nodetype)
        {
            DlgSelectNodeViewModel selectNodeViewModel = ViewModelLocator.DlgSelectNode;
            selectNodeViewModel.Init(nodetype, nodesDictionary);
            bool result = DialogService.ShowDialog<DlgSelectNodeView>(this, selectNodeViewModel) == true;
            if (result)
            {
                Tuple<string, int> node = new Tuple<string, int>(selectNodeViewModel.SelectedFile, selectNodeViewModel.NodeIds[selectNodeViewModel.SelectedNodeIndex]);
                RET_CODE return_code = ZipSelectedNode(ref node);
                DisplayReturnValue(return_code, lineToAdd);
            }
        }

        /// <summary>
        /// The local file must exist; otherwise an error dialog is shown and PROJECT_NOT_LOADED is
        /// returned, the same code used for zipping errors.
        /// </summary>
        private RET_CODE ZipSelectedNode(ref Tuple<string, int> node)
        {
            var fileInfo = new FileInfo(node.Item1);
            if (!File.Exists(fileInfo.FullName))
            {
                ShowOkDialog("Updating GAP node", "File does not exist", DIALOG_ICON.Error);
                return RET_CODE.PROJECT_NOT_LOADED;
            }
            // The temporary archive sits in the file's own directory under a fixed name. It is
            // deleted first because ZipArchiveMode.Create needs a new file, and File.Delete does
            // not throw when the file is absent.
            string zipped = Path.Combine(fileInfo.DirectoryName, "_ZipSelectedNode_.zip");
            File.Delete(zipped);
            byte[] fileData = null;
            try
            {
                using (MemoryStream compressedFileStream = new MemoryStream())
                {
                    using (var archive = System.IO.Compression.ZipFile.Open(zipped, System.IO.Compression.ZipArchiveMode.Create))
                    {
                        // The archive is disposed before its bytes are read, so the zip is
                        // complete on disk when ReadAllBytes runs.
                        archive.CreateEntryFromFile(fileInfo.FullName, fileInfo.Name);
                    }
                    fileData = File.ReadAllBytes(zipped);
                    File.Delete(zipped);
                }
            }
            catch (Exception ex)
            {
                ShowOkDialog("Zipping Data", "Error: " + ex.Message, DIALOG_ICON.Error);
                return RET_CODE.PROJECT_NOT_LOADED;
            }
            // The zipped bytes are uploaded to the selected node id, and the server's RET_CODE is
            // returned to UpdateNodeHelper for logging.
            return APICalls.UpdateNodeFile(fileData, node.Item2);
        }
    }
}
