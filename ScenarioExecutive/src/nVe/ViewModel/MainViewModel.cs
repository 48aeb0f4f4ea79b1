/*
 * Runs the main window of a launcher that starts an external "nve" process with command-line
 * arguments and shows its status. On construction it reloads or repairs user settings and makes
 * sure the AT script folder, the Control 1 folder and an .xlsx configuration file are set,
 * prompting for any that is empty. It then builds the action list from the configuration sheet,
 * picks a background image and starts a one-second DispatcherTimer. While a process named "nve"
 * runs, ticks read status integers from a named shared-memory int array and set ATReadyToRun,
 * which enables or disables the launch commands. Each launch command clears ATReadyToRun and sets
 * StartedScript to 5, so polling pauses for a few ticks before the status is read again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using zenvoLin.Telemetry;
using zenvoLin.Utility.Spreadsheet;
using zenvoLin.Utils;
using zenvoLin.ViewModel.Dialogs;
using zenvoLin.Views.Dialogs;
using Ookii.Dialogs.Wpf;
using SharedMemory;
using VWF;

namespace zenvoLin.ViewModel
{
    /// <summary>
    /// Exposes the paths, the status values and the action list as bindable properties that raise
    /// OnPropertyChanged only when a value really changes. Exposes the window actions as lazily
    /// created RelayCommands.
    /// </summary>
    public class MainViewModel : WorkspaceViewModel
    {
        private readonly IDialogService DialogService;
        private readonly ITelemetry Telemetry;
        /// <summary>
        /// Name of the shared-memory int array opened on every poll. Its cells are read at the
        /// positions given by DBINDEX values.
        /// </summary>
        public static readonly string NveSharedMemoryName = "NveSharedArray";

        /// <summary>
        /// Created on first start and reused afterwards; StopModelTimer sets it to null, so a later
        /// start builds a new timer and attaches the Tick handler again.
        /// </summary>
        private DispatcherTimer modelUpdateTimer;

        public MainViewModel(IDialogService dialogService, ITelemetry telemetry)
        {
            this.DialogService = dialogService;
            this.Telemetry = telemetry;

            // Must run before any setting is read, because it reloads or upgrades the settings and
            // may delete a corrupt settings file and end the process.
            InitMain();
            // Telemetry may be null; the call is then skipped.
            this.Telemetry?.ProgramOpened(this.WindowTitle, Properties.Settings.Default.ColorTheme);

            // The backing field is read rather than ATPath, whose getter would itself open the
            // prompt. The prompt ends the process with code -1 if the user cancels while no path
            // is stored.
            _atPath = Properties.Settings.Default.ATPath;
            if (string.IsNullOrEmpty(_atPath))
            {
                SetATPathCommand.Execute(null);
            }
            _control1Path = Properties.Settings.Default.Control1Path;
            if (string.IsNullOrEmpty(_control1Path))
            {
                SetControl1PathCommand.Execute(null);
            }
            _configFile = Properties.Settings.Default.ConfigFile;
            if (string.IsNullOrEmpty(_configFile))
            {
                SetConfigFileCommand.Execute(null);
            }

            // Runs after ConfigFile is known, because it reads the action list from that file.
            UpdateActionInfo();
            SetBackgroundImage();
            StartModelTimer(1000);
        }

        /// <summary>
        /// msec becomes the timer interval in milliseconds, so 1000 gives one tick per second.
        /// Calling this again only changes the interval and restarts the existing timer; it does
        /// not attach a second handler.
        /// </summary>
        private void StartModelTimer(int msec)
        {
            if (modelUpdateTimer == null)
            {
                modelUpdateTimer = new DispatcherTimer();
                modelUpdateTimer.Tick += new EventHandler(ModelUpdateTimer_Tick);
            }
            modelUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, msec);
            modelUpdateTimer.Start();
        }

        public void StopModelTimer()
        {
            modelUpdateTimer?.Stop();
            modelUpdateTimer = null;
        }

        /// <summary>
        /// Polls the external process for its status, on the UI thread because this is a
        /// DispatcherTimer.
        /// </summary>
        private void ModelUpdateTimer_Tick(object sender, EventArgs e)
        {
            // With no "nve" process running, the status properties keep their last values and
            // StartedScript is not counted down.
            if (Process.GetProcessesByName("nve").Length == 0)
            {
                return;
            }
            // Counts down the pause set by a launch command. With StartedScript = 5, the next four
            // polling ticks leave at this point (4, 3, 2, 1) and the fifth reaches 0 and reads the
            // shared memory. After that the value keeps going below zero, so every later tick
            // polls.
            if (--StartedScript > 0)
            {
                return;
            }
            try
            {
                // Opens the shared array by name on every tick and disposes it at the end of the
                // block. A FileNotFoundException here means the array does not exist.
                using (SharedArray<int> sa = new SharedArray<int>(NveSharedMemoryName))
                {
                    // The raw int in the status cell is cast directly to the NveStatus enum.
                    NveStatus = (NveStatus)sa[(int)DBINDEX.NVESTATUS];
                    bool atReadyToRunPattern = (NveStatus == NveStatus.Paused);

                    NveStatusString = GetProjectStatusString(NveStatus);

                    AtStatus = (NveStatus)sa[(int)DBINDEX.ATSTATUS];
                    bool actionRunningPattern = AtStatus == NveStatus.Running;

                    AtStatusString = GetProjectStatusString(AtStatus);

                    // Ready only when nve is Paused and the AT status is not Running. For example,
                    // nve Paused with AT Running gives false, and nve Paused with AT AtIdle gives
                    // true.
                    ATReadyToRun = atReadyToRunPattern && !actionRunningPattern;
                }
            }
            catch (FileNotFoundException)
            {
                // Without the shared array, the launch commands are disabled, but the status
                // properties keep their previous values.
                ATReadyToRun = false;
            }
        }

        /// <summary>
        /// Loads the user settings and calls Upgrade when UpgradeRequired is set, then clears the
        /// flag so the upgrade is not repeated.
        /// </summary>
        private static void InitMain()
        {
            string fileName = string.Empty;
            try
            {
                Properties.Settings.Default.Reload();
                if (Properties.Settings.Default.UpgradeRequired)
                {
                    Properties.Settings.Default.Upgrade();
                    Properties.Settings.Default.UpgradeRequired = false;
                }
            }
            catch (System.Configuration.ConfigurationErrorsException ex)
            {
                // The corrupt file's name comes from the exception itself or, failing that, from
                // its inner exception.
                if (ex.Filename != null)
                {
                    fileName = ex.Filename;
                }
                else if (ex.InnerException != null)
                {
                    fileName = ((System.Configuration.ConfigurationErrorsException)ex.InnerException).Filename;
                }
                // The file is deleted only if it exists. Otherwise the exception is swallowed and
                // startup continues.
                if (File.Exists(fileName))
                {
                    FileInfo config = new FileInfo(fileName);
                    // The watcher is created before the delete so that a delete still in progress
                    // can be waited for.
                    using (FileSystemWatcher watcher = new FileSystemWatcher(config.Directory.FullName, config.Name))
                    {
                        File.Delete(fileName);
                        // Blocks until the watcher reports the deletion, so the message below is
                        // shown only once the file is gone.
                        if (File.Exists(fileName))
                            watcher.WaitForChanged(WatcherChangeTypes.Deleted);
                        MessageBox.Show("User configuration file " + fileName + " is corrupt and has been deleted. Please restart Scenario Executive to recover.", "Starting nVe Scenario Executive", MessageBoxButton.OK, MessageBoxImage.Error);
                        // Ends the process with code 0 right after the message. The user must
                        // start the program again so that default settings are created.
                        Environment.Exit(0);
                    }
                }
            }
        }

        /// <summary>
        /// Number of polling ticks still to skip after a launch; see ModelUpdateTimer_Tick.
        /// </summary>
        public int StartedScript { get; set; }

        /// <summary>
        /// Backing field for ATReadyToRun. It decides whether the restore, load, reset and run
        /// commands can execute.
        /// </summary>
        private bool _ATReadyToRun;

        public bool ATReadyToRun
        {
            get => _ATReadyToRun;
            set
            {
                if (_ATReadyToRun == value)
                {
                    return;
                }

                _ATReadyToRun = value;
                OnPropertyChanged(nameof(ATReadyToRun));
                // These RelayCommands re-ask CanExecute only when told, so the buttons gated on this
                // value are told here.
                RestoreSnapshotCommand.NotifyCanExecuteChanged();
                SetLoadCommand.NotifyCanExecuteChanged();
                ResetSimCommand.NotifyCanExecuteChanged();
                RunActionCommand.NotifyCanExecuteChanged();
            }
        }

        private ObservableCollection<string> _ScenarioText = new ObservableCollection<string>();

        public ObservableCollection<string> ScenarioText
        {
            get => _ScenarioText;
            set
            {
                if (_ScenarioText == value)
                {
                    return;
                }

                _ScenarioText = value;
                OnPropertyChanged(nameof(ScenarioText));
            }
        }

        /// <summary>
        /// Kept index-aligned with ActionsList: entry n here is the tooltip for entry n there.
        /// </summary>
        private ObservableCollection<string> _actionToolTips = new ObservableCollection<string>();

        // The sheet row number (1-based) of each ActionsList entry, which names its Scenario_n.xml.
        private readonly List<int> _actionRows = new List<int>();

        public ObservableCollection<string> ActionToolTips
        {
            get => _actionToolTips;
            set
            {
                if (_actionToolTips == value)
                {
                    return;
                }

                _actionToolTips = value;
                OnPropertyChanged(nameof(ActionToolTips));
            }
        }

        private bool _isInstructorChecked = false;
        /// <summary>
        /// Turning the option on requires a password dialog; turning it off needs none. A changed
        /// value rebuilds the action list so that instructor rows show their real titles.
        /// </summary>
        public bool IsInstructorChecked
        {
            get => _isInstructorChecked;
            set
            {
                if (_isInstructorChecked == value)
                {
                    return;
                }
                if (value == true)
                {
                    // The dialog view model comes from the locator and is reset with Init before
                    // each showing.
                    var dialogViewModel = ViewModelLocator.DlgPassword;
                    dialogViewModel.Init();
                    DialogService.ShowDialog<DlgPasswordView>(this, dialogViewModel);
                    var s = dialogViewModel.EnteredPassword;
                    // The entered text is compared with a fixed string. On a mismatch the setter
                    // returns before storing anything, so no change notification is raised and the
                    // value stays false.
                    if (s != "Instructor")
                    {
                        var dlgOkCancelViewModel = ViewModelLocator.DlgOkCancel;
                        dlgOkCancelViewModel.IsCancelVisible = false;
                        dlgOkCancelViewModel.Init();
                        dlgOkCancelViewModel.WindowTitle = "Validation Failed";
                        dlgOkCancelViewModel.Message = "Invalid password entered";
                        DialogService.ShowDialog<DlgOkCancelView>(this, dlgOkCancelViewModel);

                        return;
                    }
                }
                _isInstructorChecked = value;
                OnPropertyChanged(nameof(IsInstructorChecked));
                UpdateActionInfo();
            }
        }

        private string _windowTitle = "Obtanix nVe Scenario Executive";
        public string WindowTitle
        {
            get => _windowTitle;
            set
            {
                if (_windowTitle == value)
                {
                    return;
                }
                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        /// <summary>
        /// Backing field for ATPath. It is read directly wherever an empty value must not trigger
        /// the folder prompt.
        /// </summary>
        private string _atPath = string.Empty;

        public string ATPath
        {
            get
            {
                // Reading the property while it is empty opens the folder prompt. Cancelling that
                // prompt with nothing stored ends the process.
                if (string.IsNullOrEmpty(_atPath))
                {
                    SetATPathCommand.Execute(null);
                }
                return _atPath;
            }
            set
            {
                if (_atPath == value)
                {
                    return;
                }
                _atPath = value;
                OnPropertyChanged(nameof(ATPath));
                // Every change is saved to the user settings at once, so it survives a restart.
                Properties.Settings.Default.ATPath = value;
                Properties.Settings.Default.Save();
            }
        }

        private string _control1Path = string.Empty;

        public string Control1Path
        {
            get
            {
                if (string.IsNullOrEmpty(_control1Path))
                {
                    SetControl1PathCommand.Execute(null);
                }
                return _control1Path;
            }
            set
            {
                if (_control1Path == value)
                {
                    return;
                }
                _control1Path = value;
                OnPropertyChanged(nameof(Control1Path));
                Properties.Settings.Default.Control1Path = value;
                Properties.Settings.Default.Save();
            }
        }

        private string _configFile = string.Empty;

        /// <summary>
        /// Same prompt-on-empty getter and save-on-set pattern as ATPath, but for the .xlsx file
        /// chosen with SetConfigFileCommand.
        /// </summary>
        public string ConfigFile
        {
            get
            {
                if (string.IsNullOrEmpty(_configFile))
                {
                    SetConfigFileCommand.Execute(null);
                }
                return _configFile;
            }
            set
            {
                if (_configFile == value)
                {
                    return;
                }
                _configFile = value;
                OnPropertyChanged(nameof(ConfigFile));
                Properties.Settings.Default.ConfigFile = value;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Copied into Environment.ExitCode by ExitCommand when the window is closed.
        /// </summary>
        public int ExitCode { get; set; }

        private ImageSource _backgroundImage;

        public ImageSource BackgroundImage
        {
            get => _backgroundImage;
            set
            {
                if (_backgroundImage == value)
                {
                    return;
                }

                _backgroundImage = value;
                OnPropertyChanged(nameof(BackgroundImage));
            }
        }

        /// <summary>
        /// Starts as the display text for Unknown. GetProjectStatusString returns null for a status
        /// that has no dictionary entry.
        /// </summary>
        private string _NveStatusString = GetProjectStatusString(NveStatus.Unknown);
        public string NveStatusString
        {
            get => _NveStatusString;
            set
            {
                if (_NveStatusString == value)
                {
                    return;
                }

                _NveStatusString = value;
                OnPropertyChanged(nameof(NveStatusString));
            }
        }
        private NveStatus _NveStatus;
        public NveStatus NveStatus
        {
            get => _NveStatus;
            set
            {
                if (_NveStatus == value)
                {
                    return;
                }

                _NveStatus = value;
                OnPropertyChanged(nameof(NveStatus));
            }
        }
        /// <summary>
        /// Starts at AtIdle before the first poll.
        /// </summary>
        private NveStatus _AtStatus = NveStatus.AtIdle;
        public NveStatus AtStatus
        {
            get => _AtStatus;
            set
            {
                if (_AtStatus == value)
                {
                    return;
                }

                _AtStatus = value;
                OnPropertyChanged(nameof(AtStatus));
                // StopActionCommand's CanExecute depends on AtStatus, so the command is told to
                // check again on every change.
                StopActionCommand.NotifyCanExecuteChanged();
            }
        }

        private string _atStatusString = GetProjectStatusString(NveStatus.AtIdle);
        public string AtStatusString
        {
            get => _atStatusString;
            set
            {
                if (_atStatusString == value)
                {
                    return;
                }

                _atStatusString = value;
                OnPropertyChanged(nameof(AtStatusString));
            }
        }

        /// <summary>
        /// Main Window commands
        /// </summary>
        private RelayCommand _exitCommand;
        /// <summary>
        /// Every command uses the same lazy pattern: one instance is created on first access and
        /// then returned each time, so NotifyCanExecuteChanged reaches the buttons bound to it.
        /// </summary>
        public RelayCommand ExitCommand =>
            _exitCommand ?? (_exitCommand = new RelayCommand(
                () =>
                {
                    Environment.ExitCode = ExitCode;
                    // Closing the main window is how the program ends. The exit code is set first,
                    // so the process returns the value held in ExitCode.
                    Application.Current.MainWindow.Close();
                },
                () => true));

        private RelayCommand _setATPathCommand;
        public RelayCommand SetATPathCommand
        {
            get
            {
                return _setATPathCommand ?? (_setATPathCommand = new RelayCommand(
                    () =>
                    {
                        string selectedPath;
                        // Adds a trailing separator to the starting folder unless the path is
                        // empty or already ends with either separator. For example, C:\AT becomes
                        // C:\AT\.
                        if (!string.IsNullOrEmpty(_atPath) && !_atPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) && !_atPath.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
                        {
                            selectedPath = _atPath + System.IO.Path.DirectorySeparatorChar.ToString();
                        }
                        else
                        {
                            selectedPath = _atPath;
                        }
                        bool? result = null;

                        VistaFolderBrowserDialog folderBrowserDialog = new VistaFolderBrowserDialog()
                        {
                            Description = "AT Script Location",
                            UseDescriptionForTitle = true,
                            SelectedPath = selectedPath
                        };
                        result = folderBrowserDialog.ShowDialog();
                        // On OK the chosen folder goes through the ATPath setter, so it is saved.
                        // On cancel an existing path is kept; with no path at all the process
                        // exits with code -1.
                        if (result == true)
                        {
                            ATPath = folderBrowserDialog.SelectedPath;
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(_atPath))
                            {
                                result = true;
                            }
                            else
                            {
                                Environment.Exit(-1);
                            }
                        }
                    }));
            }
        }

        private RelayCommand _setControl1PathCommand;
        public RelayCommand SetControl1PathCommand
        {
            get
            {
                return _setControl1PathCommand ?? (_setControl1PathCommand = new RelayCommand(
                    () =>
                    {
                        string selectedPath;
                        // Same trailing-separator handling as the AT path, applied to the Control
                        // 1 folder.
                        if (!string.IsNullOrEmpty(_control1Path) && !_control1Path.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) && !_control1Path.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
                        {
                            selectedPath = _control1Path + System.IO.Path.DirectorySeparatorChar.ToString();
                        }
                        else
                        {
                            selectedPath = _control1Path;
                        }
                        bool? result = null;

                        VistaFolderBrowserDialog folderBrowserDialog = new VistaFolderBrowserDialog()
                        {
                            Description = "Control 1 debug Location",
                            UseDescriptionForTitle = true,
                            SelectedPath = selectedPath
                        };
                        result = folderBrowserDialog.ShowDialog();
                        // Same rules as the AT path: on OK the folder is saved, on cancel the old
                        // value is kept, and with nothing stored the process exits with code -1.
                        if (result == true)
                        {
                            Control1Path = folderBrowserDialog.SelectedPath;
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(_control1Path))
                            {
                                result = true;
                            }
                            else
                            {
                                Environment.Exit(-1);
                            }
                        }
                    }));
            }
        }

        private RelayCommand _setConfigFileCommand;
        public RelayCommand SetConfigFileCommand
        {
            get
            {
                return _setConfigFileCommand ?? (_setConfigFileCommand = new RelayCommand(
                    () =>
                    {
                        bool? result = null;

                        // Only existing .xlsx files can be picked. The dialog starts from the file
                        // stored now, if any.
                        VistaOpenFileDialog openFileDialog = new VistaOpenFileDialog()
                        {
                            Title = "Select Configuration File",
                            FileName = _configFile,
                            Filter = "Excel Files|*.xlsx",
                            CheckFileExists = true
                        };
                        result = openFileDialog.ShowDialog();
                        if (result == true)
                        {
                            ConfigFile = openFileDialog.FileName;
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(_configFile))
                            {
                                result = true;
                            }
                            else
                            {
                                Environment.Exit(-1);
                            }
                        }
                        // Rebuilds the action list whether or not a new file was picked. When the
                        // constructor prompts for the file, the list is therefore built here and
                        // again at the end of the constructor.
                        UpdateActionInfo();
                    }));
            }
        }

        private RelayCommand _setBackgroundImageCommand;
        public RelayCommand SetBackgroundImageCommand
        {
            get
            {
                return _setBackgroundImageCommand ?? (_setBackgroundImageCommand = new RelayCommand(
                    () =>
                    {
                        // Starts in the application folder unless a background image is already
                        // stored. In that case the stored full file path is used as the initial
                        // directory.
                        string startPath = ZenvolinAppAttributes.AppPath;

                        string bgImage = Properties.Settings.Default.BackgroundImage;
                        if (bgImage.Length > 0)
                        {
                            startPath = bgImage;
                        }

                        var settings = new OpenFileDialogSettings
                        {
                            Title = "Select Image",
                            InitialDirectory = startPath,
                            Filter = "Image Files|*.jpg;*.png;*.bmp|All Files (*.*)|*.*",
                            CheckFileExists = false,
                        };
                        if (DialogService.ShowOpenFileDialog(this, settings) == true)
                        {
                            // A chosen name that does not exist as a file is stored as empty.
                            // Cancelling also stores empty. Either way SetBackgroundImage then
                            // falls back to the default image.
                            Properties.Settings.Default.BackgroundImage = File.Exists(settings.FileName) ? settings.FileName : string.Empty;
                            Properties.Settings.Default.Save();
                        }
                        else
                        {
                            Properties.Settings.Default.BackgroundImage = string.Empty;
                            Properties.Settings.Default.Save();
                        }
                        SetBackgroundImage();
                    },
                    () => true));
            }
        }

        private RelayCommand _showAboutCommand;
        public RelayCommand ShowAboutCommand
        {
            get
            {
                return _showAboutCommand ?? (_showAboutCommand = new RelayCommand(
                    () =>
                    {
                        var dialogViewModel = new DlgAboutViewModel();
                        dialogViewModel.Init();
                        DialogService.ShowDialog<DlgAboutView>(this, dialogViewModel);
                    }));
            }
        }

        private RelayCommand _restoreSnapshotCommand;
        public RelayCommand RestoreSnapshotCommand
        {
            get
            {
                // Lists snapshots from the Control 1 folder; reading Control1Path may first prompt
                // for that folder. Only an OK result starts nve with -loadq and the chosen
                // snapshot.
                return _restoreSnapshotCommand ?? (_restoreSnapshotCommand = new RelayCommand(
                    () =>
                    {
                        var dialogSnapshotViewModel = ViewModelLocator.DlgRestoreSS;
                        dialogSnapshotViewModel.Init(Control1Path);

                        bool? showDialogResult = DialogService.ShowDialog<DlgRestoreSSView>(this, dialogSnapshotViewModel);

                        if (showDialogResult == true)
                        {
                            Process.Start("nve.exe", " -loadq " + dialogSnapshotViewModel.SnapshotSelected);
                        }
                    },
                    () => ATReadyToRun));
            }
        }

        private RelayCommand _setLoadCommand;
        public RelayCommand SetLoadCommand
        {
            get
            {
                return _setLoadCommand ?? (_setLoadCommand = new RelayCommand(
                    () =>
                    {
                        // Disables the launch commands and starts the polling pause before
                        // anything else, so the buttons cannot be used again while nve picks up
                        // the script.
                        ATReadyToRun = false;
                        StartedScript = 5;
                        // Builds <ATPath><separator>Load.xml. For example, C:\AT gives
                        // C:\AT\Load.xml.
                        string loadPath = string.Format("{0}{1}Load.xml", ATPath, Path.DirectorySeparatorChar);
                        // Asks again until the file exists or the user cancels. After a cancel,
                        // ATReadyToRun stays false until a poll sets it again.
                        while (!File.Exists(loadPath))
                        {
                            if (ShowOkCancelDialog("Bad Path", $"Cannot find file {loadPath}. Press OK to browse for AT scripts folder", DIALOG_ICON.Error))
                            {
                                SetATPathCommand.Execute(null);
                                loadPath = string.Format("{0}{1}Load.xml", ATPath, Path.DirectorySeparatorChar);
                            }
                            else
                            {
                                return;
                            }
                        }
                        // The path is wrapped in quotes so that folders containing spaces reach
                        // nve as one argument.
                        Process.Start("nve.exe", " -at \"" + loadPath + "\"");
                    },
                    () => ATReadyToRun));
            }
        }

        private RelayCommand _resetSimCommand;
        public RelayCommand ResetSimCommand
        {
            get
            {
                return _resetSimCommand ?? (_resetSimCommand = new RelayCommand(
                () =>
                {
                    // Sends nve the same -loadq switch as a snapshot restore, with a fixed
                    // snapshot name.
                    Process.Start("nve.exe", " -loadq __NCE_Boot");
                },
                () => ATReadyToRun));
            }
        }

        private ObservableCollection<string> _actionsList = new ObservableCollection<string>();
        /// <summary>
        /// Exposed without a setter. UpdateActionInfo clears and refills the same collection, so
        /// bindings keep the same instance.
        /// </summary>
        public ObservableCollection<string> ActionsList => _actionsList;
        private string _selectedAction = string.Empty;
        public string SelectedAction
        {
            get => _selectedAction;
            set
            {
                if (_selectedAction == value)
                {
                    return;
                }

                _selectedAction = value;
                OnPropertyChanged(nameof(SelectedAction));
            }
        }

        private int _selectedActionIndex = -1;

        /// <summary>
        /// Also copies the matching entry from ActionToolTips, which relies on the two lists being
        /// index-aligned.
        /// </summary>
        public int SelectedActionIndex
        {
            get => _selectedActionIndex;
            set
            {
                if (_selectedActionIndex == value)
                {
                    return;
                }

                _selectedActionIndex = value;
                OnPropertyChanged(nameof(SelectedActionIndex));
                SelectedActionToolTip = ActionToolTips[value];
            }
        }

        private string _selectedActionToolTip = string.Empty;
        public string SelectedActionToolTip
        {
            get => _selectedActionToolTip;
            set
            {
                if (_selectedActionToolTip == value)
                {
                    return;
                }

                _selectedActionToolTip = value;
                OnPropertyChanged(nameof(SelectedActionToolTip));
            }
        }

        private RelayCommand _runActionCommand;
        public RelayCommand RunActionCommand
        {
            get
            {
                return _runActionCommand ?? (_runActionCommand = new RelayCommand(
                    () =>
                    {
                        ATReadyToRun = false;
                        StartedScript = 5;
                        // The file name uses the sheet row of the selected entry; row 1 gives
                        // "Scenario_1.xml".
                        string actionPath = string.Format("{0}{1}Scenario_{2}.xml", ATPath, Path.DirectorySeparatorChar, _actionRows.ElementAtOrDefault(SelectedActionIndex));
                        // Same re-prompt loop as SetLoadCommand, rebuilding the path after each
                        // new folder choice.
                        while (!File.Exists(actionPath))
                        {
                            if (ShowOkCancelDialog("Bad Path", $"Cannot find file {actionPath}. Press OK to browse for AT scripts folder", DIALOG_ICON.Error))
                            {
                                SetATPathCommand.Execute(null);
                                actionPath = string.Format("{0}{1}Scenario_{2}.xml", ATPath, Path.DirectorySeparatorChar, _actionRows.ElementAtOrDefault(SelectedActionIndex));
                            }
                            else
                            {
                                return;
                            }
                        }
                        Process.Start("nve.exe", " -at \"" + actionPath + "\"");
                    },
                    () => ATReadyToRun));
            }
        }

        private RelayCommand _StopActionCommand;
        public RelayCommand StopActionCommand
        {
            get
            {
                return _StopActionCommand ?? (_StopActionCommand = new RelayCommand(
                    () =>
                    {
                        // Enabled only while the AT status is Running or AtPaused; re-checked
                        // whenever AtStatus changes.
                        Process.Start("nve.exe", " -ats");
                    },
                    () => AtStatus == NveStatus.Running || AtStatus == NveStatus.AtPaused));
            }
        }

        /// <summary>
        /// Applies one scale factor to both TransformScale and TransformScaleContext.
        /// </summary>
        public void SetScale(double scaling)
        {
            TransformScale = scaling;
            TransformScaleContext = scaling;
        }

        public void ShowOkDialog(string title, string message, DIALOG_ICON level)
        {
            var dlgOkCancelViewModel = ViewModelLocator.DlgOkCancel;
            dlgOkCancelViewModel.Init();
            dlgOkCancelViewModel.WindowTitle = title;
            dlgOkCancelViewModel.Message = message;
            dlgOkCancelViewModel.AlertType = level;
            dlgOkCancelViewModel.IsCancelVisible = false;
            DialogService.ShowDialog<DlgOkCancelView>(this, dlgOkCancelViewModel);
        }
        public bool ShowOkCancelDialog(string title, string message, DIALOG_ICON level)
        {
            var dlgOkCancelViewModel = ViewModelLocator.DlgOkCancel;
            dlgOkCancelViewModel.Init();
            dlgOkCancelViewModel.WindowTitle = title;
            dlgOkCancelViewModel.Message = message;
            dlgOkCancelViewModel.AlertType = level;
            dlgOkCancelViewModel.IsCancelVisible = true;
            var result = DialogService.ShowDialog<DlgOkCancelView>(this, dlgOkCancelViewModel);
            // A dialog closed without a result (null) counts as cancel.
            return result == true ? true : false;
        }

        /// <summary>
        /// Returns null when the status has no entry in ProjectStatus.StatusDictionary.
        /// </summary>
        private static string GetProjectStatusString(VWF.NveStatus status)
        {
            ProjectStatus.StatusDictionary.TryGetValue(status, out string statusString);
            return statusString;
        }

        [SuppressMessage("Correctness", "SEC0115:Possible exposure of private information", Justification = "Reads internal file")]
        private void UpdateActionInfo()
        {
            // read the action list from the configuration file
            List<string> sheetname = new List<string> { "" };
            // ReadExcel takes parallel lists with one entry per sheet. Here a single sheet is read
            // into dtActionList.
            DataTable dtActionList = new DataTable();
            List<DataTable> dtactionlist = new List<DataTable>() { dtActionList };
            List<bool> fnl = new List<bool> { true };

            try
            {
                XlsxReadWrite.ReadExcel(ConfigFile, sheetname, dtactionlist, fnl, 200);

                int i = 0;
                // All three lists are cleared together so they stay index-aligned while they are
                // refilled.
                ActionsList.Clear();
                ActionToolTips.Clear();
                _actionRows.Clear();

                // i counts every data row, including those skipped for an empty Title, so numbers
                // follow the sheet position. For example, with rows "A", "", and instructor row
                // "B" while instructor mode is off, the entries are "A" (row 1) and "Scenario 3"
                // (row 3).
                foreach (DataRow row in dtActionList.Rows)
                {
                    string mname = row.ItemArray[(int)ScenarioExecutiveConfigColumns.Title].ToString();
                    bool njtemp = (!String.IsNullOrEmpty(row.ItemArray[(int)ScenarioExecutiveConfigColumns.Title].ToString()));
                    var tooltip = row.ItemArray[(int)ScenarioExecutiveConfigColumns.Description].ToString();
                    //handle same names for multiple scenarios.
                    bool isInstructor = !String.IsNullOrEmpty(row.ItemArray[(int)ScenarioExecutiveConfigColumns.Instructor].ToString());
                    // Rows with an empty Title add nothing to any of the three lists.
                    if (njtemp)
                    {
                        if (!isInstructor)
                        {
                            ActionToolTips.Add(tooltip);
                            ActionsList.Add(mname);
                        }
                        else if (IsInstructorChecked)
                        {
                            ActionToolTips.Add(tooltip);
                            // In instructor mode, instructor rows show their row number before the
                            // title, for example "3-B", so rows with the same title can be told
                            // apart.
                            ActionsList.Add(String.Format("{0}-{1}", i + 1, mname));
                        }
                        else
                        {
                            // Outside instructor mode, an instructor row's title and description
                            // are hidden behind a generic "Scenario n" label.
                            ActionToolTips.Add(String.Format("Scenario {0}", i + 1));
                            ActionsList.Add(String.Format("Scenario {0}", i + 1));
                        }
                        _actionRows.Add(i + 1);
                    }
                    i++;
                }

                // Sets only SelectedAction. SelectedActionIndex and its tooltip are not changed
                // here.
                if (ActionsList.Count > 0)
                {
                    SelectedAction = ActionsList[0];
                }
            }
            catch (Exception e)
            {
                // Any read failure is shown in a message box. The lists may then be empty or only
                // partly filled.
                MessageBox.Show(e.Message, "Error Reading File", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// With OnLoad caching the whole image is read during EndInit, so the file is not kept open
        /// afterwards.
        /// </summary>
        private static BitmapImage BitmapFromUri(System.Uri source)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = source;
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();

            return bitmap;
        }

        /// <summary>
        /// Loads SEBackground.png from the application folder and stores its path. If loading
        /// fails, the image and the stored path are cleared.
        /// </summary>
        private void DisplayDefaultBackground()
        {
            try
            {
                string bgpath = Path.Combine(ZenvolinAppAttributes.AppPath, "SEBackground.png");
                BackgroundImage = BitmapFromUri(new System.Uri(bgpath));
                Properties.Settings.Default.BackgroundImage = bgpath; // This allows displayed image to be model-independent in the next startup
                Properties.Settings.Default.Save();
            }
            catch (Exception)
            {
                BackgroundImage = null;
                Properties.Settings.Default.BackgroundImage = string.Empty;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Uses the stored image file when it exists. An empty or missing path, or a file that
        /// cannot be loaded, falls back to the default image.
        /// </summary>
        private void SetBackgroundImage()
        {
            var filename = Properties.Settings.Default.BackgroundImage;
            if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
            {
                DisplayDefaultBackground();
                return;
            }

            try
            {
                BackgroundImage = BitmapFromUri(new System.Uri(filename));
            }
            catch (Exception e)
            {
                MessageBox.Show("Can't load the specified file. Reverting to the default", "Background Image Load", MessageBoxButton.OK, MessageBoxImage.Error);
                DisplayDefaultBackground();
            }
        }
    }
}
