/*
 * Holds the application-wide state of the main window: injected services, the dock manager,
 * project lifecycle flags, licensing flags, log counters that drive the status-bar log button, and
 * the command fields the menus bind to. Most setters compare the new value, store it and raise a
 * change notification. Several also push the value elsewhere: to the welcome and auto-test view
 * models through ViewModelLocator, or to listeners through the weak-reference messenger. The
 * constructor stores the services, builds the dock manager, runs InitMain and only then reports
 * the opening to telemetry, so the reported license values are whatever InitMain leaves behind.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MvvmDialogs;
using nVe.DataServices;
using nVe.Notifications;
using nVe.Telemetry;
using nVe.Utils;
using nVe.ViewModel.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using Timer = System.Windows.Threading.DispatcherTimer;
using VWF;
using VWF.VWF_Common;

namespace nVe.ViewModel
{
    public partial class MainViewModel : WorkspaceViewModel
    {
        #region ProjectScope declarations

        /// <summary>
        /// Get-only, so it is assigned once in the constructor, where it receives the same dialog,
        /// config and node services as this view model.
        /// </summary>
        public DockManagerViewModel DockManagerViewModel { get; }

        #region Services
        /// <summary>
        /// The four services are assigned only in the constructor. The constructor calls Telemetry
        /// with ?., so a null telemetry service is tolerated there.
        /// </summary>
        private readonly IDialogService DialogService;
        private readonly IConfigDataService ConfigDataService;
        private readonly INodeDataService NodeDataService;
        private readonly ITelemetry Telemetry;
        #endregion

        #region properties

        #region NVE window properties
        private ImageSource _welcomeBackground;
        public ImageSource WelcomeBackground
        {
            get => _welcomeBackground;
            set
            {
                if (_welcomeBackground == value) return;
                _welcomeBackground = value;
                // The value is copied to the welcome view model before the change notification is
                // raised, so both views show the same background.
                ViewModelLocator.Welcome.WelcomeBackground = value;
                OnPropertyChanged(nameof(WelcomeBackground));
            }
        }

        private bool _advancedMenuChecked;
        public bool AdvancedMenuChecked
        {
            get => _advancedMenuChecked;
            set
            {
                if (_advancedMenuChecked == value) return;
                _advancedMenuChecked = value;
                OnPropertyChanged(nameof(AdvancedMenuChecked));
            }
        }

        private string _lastProjectFolder = NveAppAttributes.ProjectPath;
        public string LastProjectFolder
        {
            get => _lastProjectFolder;
            set
            {
                if (_lastProjectFolder == value) return;
                // The equality check runs on the raw value, before any fallback. A path that does
                // not exist is replaced by NveAppAttributes.ProjectPath. Directory.Exists returns
                // false for null or empty strings, so those fall back as well. Example: "C:\\gone"
                // with no such folder stores ProjectPath.
                _lastProjectFolder = (Directory.Exists(value)) ? value : NveAppAttributes.ProjectPath; 
                OnPropertyChanged(nameof(LastProjectFolder));
            }
        }

        private bool _wrapNufViews;
        public bool WrapNufViews
        {
            get => _wrapNufViews; 
            set
            {
                if (_wrapNufViews == value) return;
                _wrapNufViews = value;
                OnPropertyChanged(nameof(WrapNufViews));
                // Recipients registered with WeakReferenceMessenger.Default for
                // NotificationMessage<NufWrapNotify> receive the new wrap state together with the
                // "wrapnufview" text. The message is sent only after the local field and binding
                // are updated.
                NufWrapNotify msg = new(value);
                WeakReferenceMessenger.Default.Send(new NotificationMessage<NufWrapNotify>(msg, "wrapnufview"));

            }
        }

        private bool _showNodeNameLogView;
        private bool _showDateTimeLogView;
        public bool ShowNodeNameLogView
        {
            get => _showNodeNameLogView;
            set
            {
                if (_showNodeNameLogView == value) return;
                _showNodeNameLogView = value;
                OnPropertyChanged(nameof(ShowNodeNameLogView));
            }
        }

        public bool ShowDateTimeLogView 
        {
            get => _showDateTimeLogView; 
            set 
            {
                if (_showDateTimeLogView == value) return;
                _showDateTimeLogView = value;
                OnPropertyChanged(nameof(ShowDateTimeLogView));
            }
        }
        #endregion NVE window properties

        /// <summary>
        /// These are plain EventHandler events raised by the Raise methods below. Each Raise method
        /// invokes its event with ?., so nothing happens when no handler is attached.
        /// </summary>
        public event EventHandler EventCustomStatusShow;
        public event EventHandler EventCustomStatusClose;
        public event EventHandler EventShowNuf;
        public event EventHandler EventShowAtErrorSummary;
        public event EventHandler EventShowAtFindResults;
        public event EventHandler EventHideAtFindResults;

        public event EventHandler EventShowAtFind;
        public event EventHandler EventShowAtLocalVar;
        public event EventHandler EventShowGapTune;
        public event EventHandler EventShowIOVarOvrd;

        internal void RaiseShowNufEvent(string title, string msg, EnLogLevel logLevel, double timeout)
        {
            // The event is declared as EventHandler, so handlers receive this NufMessageEventArgs
            // typed as EventArgs and must cast it to read the title, message, level and timeout.
            NufMessageEventArgs args = new(title, msg, logLevel, timeout);
            EventShowNuf?.Invoke(this, args);
        }

        internal void RaiseAtErrorSummaryShowEvent()
        {
            EventShowAtErrorSummary?.Invoke(this, new EventArgs());
        }

        internal void RaiseAtLocalVarShowEvent()
        {
            EventShowAtLocalVar?.Invoke(this, new EventArgs());
        }

        internal void RaiseAtFindResultsEvent()
        {
            EventShowAtFindResults?.Invoke(this, new EventArgs());
        }

        internal void RaiseAtFindResultsCloseEvent()
        {
            EventHideAtFindResults?.Invoke(this, new EventArgs());
        }

        internal void RaiseShowGapTuneEvent()
        {
            EventShowGapTune?.Invoke(this, new EventArgs());
        }

        internal void RaiseShowIOVarOvrdEvent()
        {
            EventShowIOVarOvrd?.Invoke(this, new EventArgs());
        }

        internal void RaiseAtFindEvent()
        {
            EventShowAtFind?.Invoke(this, new EventArgs());
        }

        internal void RaiseCustomStatusShowEvent()
        {
            if (EventCustomStatusShow == null) return;
            EventCustomStatusShow?.Invoke(this, new EventArgs());
        }

        internal void RaiseCustomStatusCloseEvent(bool bringNveToFront=true)
        {
            // The early return also skips the bring-to-front block below. With no subscriber
            // attached, the main window is not restored or activated even when bringNveToFront is
            // true.
            if (EventCustomStatusClose == null) return;
            EventCustomStatusClose?.Invoke(this, new EventArgs());
            if(bringNveToFront)
            {
                if (Application.Current.MainWindow is not null)
                {
                    // A minimized window is restored to Normal first. Activate does not
                    // un-minimize a window.
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                        Application.Current.MainWindow.WindowState = WindowState.Normal;

                    Application.Current.MainWindow.Activate();
                    // Setting Topmost to true and straight back to false lifts the window above
                    // other top-level windows without leaving it pinned on top. Focus then gives
                    // it keyboard focus.
                    Application.Current.MainWindow.Topmost = true;
                    Application.Current.MainWindow.Topmost = false;
                    Application.Current.MainWindow.Focus();
                }
                
            }
        }

        public CustomStatusViewModel CustomStatusViewModel 
        {
            get;
            set;
        }


        /// <summary>
        /// The constructor appends the file version, tab-separated, to this default, with a Beta
        /// label when NveAppAttributes.IsBeta is set.
        /// </summary>
        private string _windowTitle = "Obtanix nVe (NetSim Virtual Environment)";
        public string WindowTitle
        {
            get => _windowTitle;
            set
            {
                if (_windowTitle == value) return;
                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        public int ExitCode { get; set; }

        private string _projectNotes = string.Empty;
        public string ProjectNotes
        {
            get => _projectNotes;
            // Uses SetProperty, which does the compare, store and notify in one call, unlike the
            // hand-written setters around it.
            set => SetProperty(ref _projectNotes, value);
        }


        #region Project Properties

        /// <summary>
        /// Starts at NveAppAttributes.ProjectEmpty, not null, so bindings have text before any
        /// project is opened.
        /// </summary>
        private string _projectTitle = NveAppAttributes.ProjectEmpty;
        public string ProjectTitle
        {
            get => _projectTitle;
            set => SetProperty(ref _projectTitle, value);
        }
        private uint _selectedNID;
        public uint SelectedNID
        {
            get => _selectedNID;
            set
            {
                if (_selectedNID == value) return;
                _selectedNID = value;
                OnPropertyChanged(nameof(SelectedNID));
            }
        }

        private bool _projectOKtoLoad;
        public bool ProjectOKtoLoad
        {
            get => _projectOKtoLoad;
            set
            {
                if (_projectOKtoLoad == value) return;
                _projectOKtoLoad = value;
                OnPropertyChanged(nameof(ProjectOKtoLoad));
            }
        }

        /// <summary>
        /// Starts at -1 so the first time value from the server can be recognised by its negative
        /// predecessor.
        /// </summary>
        private double _serverTime = -1;
        public double ServerTime
        {
            get => _serverTime;
            set
            {
                if (_serverTime == value) return;
                // The custom status window is closed, and the main window is brought forward, only
                // when the old value is negative, the new value is positive, and the project info
                // says the project waits for the model. Example: -1 to 2.5 with a waiting project
                // closes it; -1 to 0 stores 0 without closing.
                if (_serverTime < 0)
                {
                    if (value > 0 && GetProjectInfo().ProjectWaitsForModel())
                    {
                        RaiseCustomStatusCloseEvent(true);
                    }
                }
                _serverTime = value;
                OnPropertyChanged(nameof(ServerTime));
            }
        }


        /// <summary>
        /// Starts at 100. It is stored and notified without any range check.
        /// </summary>
        private uint _runSpeed = 100u;
        public uint RunSpeed
        {
            get => _runSpeed;
            set
            {
                if (_runSpeed == value) return;
                _runSpeed = value;
                OnPropertyChanged(nameof(RunSpeed));
            }
        }


        /// <summary>
        /// The error image starts at NONE and the warning image at INFO. This pair is the "no
        /// errors or warnings" state that the count setters restore when both counts reach zero,
        /// and it matches the initial tooltip text.
        /// </summary>
        private EnLogLevel _logErrorsImg = EnLogLevel.NONE;
        public EnLogLevel LogErrorsImg
        {
            get => _logErrorsImg;
            set
            {
                if (_logErrorsImg == value) return;
                _logErrorsImg = value;
                OnPropertyChanged(nameof(LogErrorsImg));
            }
        }

        private EnLogLevel _logWarnsImg = EnLogLevel.INFO;
        public EnLogLevel LogWarnsImg
        {
            get => _logWarnsImg;
            set
            {
                if (_logWarnsImg == value) return;
                _logWarnsImg = value;
                OnPropertyChanged(nameof(LogWarnsImg));
            }
        }

        private string _statusInfo = string.Empty;
        private string _statusBarInfo = string.Empty;
        public string StatusInfo
        {
            get => _statusInfo;
            set
            {
                // StatusBarInfo is assigned before the equality check, so the status bar is
                // refreshed even when StatusInfo itself has not changed.
                StatusBarInfo = value;
                if (_statusInfo == value) return;
                _statusInfo = value;
                OnPropertyChanged(nameof(StatusInfo));
            }
        }

        public string StatusBarInfo
        {
            get => _statusBarInfo;
            set
            {
                if (_statusBarInfo == value) return;
                // The pattern matches "\r\n", a lone "\r" or a lone "\n" and removes them, so the
                // bar shows one line. Example: "Load\r\nDone" becomes "LoadDone". A null value
                // passes the equality check when a string is stored and then reaches
                // Regex.Replace, which throws ArgumentNullException.
                _statusBarInfo = Regex.Replace(value, @"\r\n?|\n", "");
                OnPropertyChanged(nameof(StatusBarInfo));
            }
        }

        private int _errorCount;
        public int ErrorCount
        {
            get => _errorCount;
            set
            {
                if (_errorCount == value) return;
                _errorCount = value;
                // With errors present, the error image becomes ERROR and the tooltip is rebuilt,
                // with warnings appended when any exist. Example: 3 errors and 2 warnings give
                // "Log View: 3 Errors  2 Warnings", with two spaces, because both pieces carry a
                // space. With errors and no warnings, the warning image is set to NONE.
                if (_errorCount > 0)
                {
                    LogErrorsImg = EnLogLevel.ERROR;
                    StatusLogButtonToolTip = "Log View: ";
                    StatusLogButtonToolTip += _errorCount + " Errors ";
                    if (_warningCount > 0)
                    {
                        StatusLogButtonToolTip += " " + _warningCount + " Warnings";
                    } 
                    else
                    {
                        LogWarnsImg = EnLogLevel.NONE;
                    }
                }
                else
                {
                    LogErrorsImg = EnLogLevel.NONE;
                }
                // This check runs after either branch. When both counts are zero, it overrides the
                // images and tooltip with the all-clear INFO state, whatever the branch above set.
                if (_errorCount == 0 && _warningCount == 0)
                {
                    LogWarnsImg = EnLogLevel.INFO;
                    StatusLogButtonToolTip = "Log View: No errors or warnings";
                }
                OnPropertyChanged(nameof(ErrorCount));
            }
        }

        private int _noticeCount;
        public int NoticeCount
        {
            get => _noticeCount;
            set
            {
                if (_noticeCount == value) return;
                _noticeCount = value;
                OnPropertyChanged(nameof(NoticeCount));
            }
        }

        private int _warningCount;
        public int WarningCount
        {
            get => _warningCount;
            set
            {
                if (_warningCount == value) return;
                _warningCount = value;
                // Mirrors the ErrorCount setter from the warning side. The error part of the
                // tooltip is added only when errors exist. Example: 0 errors and 4 warnings give
                // "Log View:  4 Warnings".
                if (_warningCount > 0)
                {
                    LogWarnsImg = EnLogLevel.WARN;
                    StatusLogButtonToolTip = "Log View: ";
                    if(_errorCount > 0)
                        StatusLogButtonToolTip += _errorCount + " Errors ";
                    StatusLogButtonToolTip += " " + _warningCount + " Warnings";
                } 
                else
                {
                    LogWarnsImg = EnLogLevel.NONE;
                }
                // Same all-clear rule as in ErrorCount. Both setters read the other count's field
                // directly, so the tooltip reflects whichever count was set last.
                if (_errorCount == 0 && _warningCount == 0)
                {
                    LogWarnsImg = EnLogLevel.INFO;
                    StatusLogButtonToolTip = "Log View: No errors or warnings";
                }
                OnPropertyChanged(nameof(WarningCount));
            }
        }

        private int _infoCount;
        public int InfoCount
        {
            get => _infoCount;
            set
            {
                if (_infoCount == value) return;
                _infoCount = value;
                OnPropertyChanged(nameof(InfoCount));
            }
        }

        private bool _isSpeedPopupOpen;
        public bool IsSpeedPopupOpen
        {
            get => _isSpeedPopupOpen;
            set
            {
                if (_isSpeedPopupOpen == value) return;
                _isSpeedPopupOpen = value;
                OnPropertyChanged(nameof(IsSpeedPopupOpen));
            }
        }

        private bool _closeAllWithoutSaving;
        public bool CloseAllWithoutSaving
        {
            get => _closeAllWithoutSaving;
            set
            {
                if (_closeAllWithoutSaving == value) return;
                _closeAllWithoutSaving = value;
                OnPropertyChanged(nameof(CloseAllWithoutSaving));
            }
        }

        private string _statusLogButtonToolTip = "Log View: No errors or warnings";
        public string StatusLogButtonToolTip
        {
            get => _statusLogButtonToolTip;
            set
            {
                if (_statusLogButtonToolTip == value) return;
                _statusLogButtonToolTip = value;
                OnPropertyChanged(nameof(StatusLogButtonToolTip));
            }
        }

        private EnLogLevel _lastNufMessageLevelPropertyName = EnLogLevel.NONE;
        public EnLogLevel LastNufMessageLevel
        {
            get => _lastNufMessageLevelPropertyName;
            set
            {
                if (_lastNufMessageLevelPropertyName == value) return;
                _lastNufMessageLevelPropertyName = value;
                OnPropertyChanged(nameof(LastNufMessageLevel));
            }
        }

        /// <summary>
        /// Readonly reference created here. The list is never replaced, only its contents can
        /// change.
        /// </summary>
        private readonly List<StatusMessage> statusMessages = new();

        private StatusMessage _lastNufStatusMessage;
        public StatusMessage LastNufStatusMessage
        {
            get => _lastNufStatusMessage;
            set
            {
                if (_lastNufStatusMessage == value) return;
                _lastNufStatusMessage = value;
                OnPropertyChanged(nameof(LastNufStatusMessage));
            }
        }

        private VWF.VWF_Common.CESpeed _runSpeedEnumValue;
        public VWF.VWF_Common.CESpeed RunSpeedEnumValue
        {
            get => _runSpeedEnumValue;
            set
            {
                if (_runSpeedEnumValue == value) return;
                _runSpeedEnumValue = value;
                // The new speed is applied to the running model through SetRunSpeed only while a
                // project is loaded. Otherwise it is just stored. The speed popup is closed in
                // both cases.
                if (IsProjectLoaded)
                    SetRunSpeed();
                IsSpeedPopupOpen = false;
                OnPropertyChanged(nameof(RunSpeedEnumValue));
            }
        }


        private bool _backToTheFutureOn = false;
        public bool BackToTheFutureOn
        {
            get => _backToTheFutureOn;
            set
            {
                if (_backToTheFutureOn == value) return;
                _backToTheFutureOn = value;
                OnPropertyChanged(nameof(BackToTheFutureOn));
            }
        }

        private string _serverConfigurationFile = string.Empty;
        public string ServerConfigurationFile
        {
            get => _serverConfigurationFile;
            set
            {
                if (_serverConfigurationFile == value) return;
                _serverConfigurationFile = value;
                OnPropertyChanged(nameof(ServerConfigurationFile));
            }
        }


        /// <summary>
        /// Created empty at construction.
        /// </summary>
        private Collection<uint> _connectedNodes = new();


        private bool _isProjectLoaded = false;
        public bool IsProjectLoaded
        {
            get => _isProjectLoaded;
            set
            {
                if (_isProjectLoaded == value) return;
                // The auto-test view model's ProjectLoaded flag is updated before this field, so
                // it changes on every real transition of this property.
                ViewModelLocator.AT.ProjectLoaded = value;
                _isProjectLoaded = value;
                OnPropertyChanged(nameof(IsProjectLoaded));
            }
        }

        private bool _isProjectClosing = false;
        public bool IsProjectClosing
        {
            get => _isProjectClosing;
            set
            {
                if (_isProjectClosing == value) return;
                _isProjectClosing = value;
                OnPropertyChanged(nameof(IsProjectClosing));
            }
        }

        private bool _isProjectRunning;
        public bool IsProjectRunning
        {
            get => _isProjectRunning;
            set
            {
                if (_isProjectRunning == value) return;
                _isProjectRunning = value;
                OnPropertyChanged(nameof(IsProjectRunning));
            }
        }

        private bool _closeNveRequest = false;
        public bool CloseNveRequest
        {
            get => _closeNveRequest;
            set
            {
                if (_closeNveRequest == value) return;
                _closeNveRequest = value;
                OnPropertyChanged(nameof(CloseNveRequest));
            }
        }

        private bool _closeProjectAborted = false;
        public bool CloseProjectAborted
        {
            get => _closeProjectAborted;
            set
            {
                if (_closeProjectAborted == value) return;
                _closeProjectAborted = value;
                OnPropertyChanged(nameof(CloseProjectAborted));
            }
        }

        private bool _isProjectLoadRequested;
        public bool IsProjectLoadRequested
        {
            get => _isProjectLoadRequested;
            set
            {
                if (_isProjectLoadRequested == value) return;
                // On every change, to true or to false, the welcome view model's current
                // recent-project height is saved and the panel is collapsed to zero pixels.
                WelcomeViewModel welcome = ViewModelLocator.Welcome;
                welcome.SavedRecentProjectHeight = welcome.RecentProjectHeight;
                welcome.RecentProjectHeight = new GridLength(0,GridUnitType.Pixel);
                _isProjectLoadRequested = value;
                OnPropertyChanged(nameof(IsProjectLoadRequested));
            }
        }

        private bool _isRunButtonEnabled;
        public bool IsRunButtonEnabled
        {
            get => _isRunButtonEnabled;
            set
            {
                if (_isRunButtonEnabled == value) return;
                _isRunButtonEnabled = value;
                OnPropertyChanged(nameof(IsRunButtonEnabled));
            }
        }


        private string _ipMapFileWPath;
        public string IpMapFileWPath
        {
            get => _ipMapFileWPath;
            set
            {
                if (_ipMapFileWPath == value) return;
                _ipMapFileWPath = value;
                OnPropertyChanged(nameof(IpMapFileWPath));
            }
        }

        private bool IsProjectDirty;

        /// <summary>
        /// DispatcherTimer, aliased as Timer, raises its Tick on the dispatcher thread that created
        /// it, so tick handlers can touch bound properties directly.
        /// </summary>
        private Timer modelUpdateTimer;
        private Timer licenseVerifyTimer;
        private Timer ProjectRunTimer;
        private Timer prjShutdownTimer;

        #endregion Project Properties

        #region Project Startup Abort

        private bool _abortedStart;
        public bool AbortedStart
        {
            get => _abortedStart;
            set
            {
                if (_abortedStart == value) return;
                _abortedStart = value;
                OnPropertyChanged(nameof(AbortedStart));
            }
        }

        #endregion StartUp Abort

        #region Licensing

        private LicenseLevel _nveLicenseLevel = default;
        public LicenseLevel NveLicenseLevel
        {
            get => _nveLicenseLevel;
            set
            {
                if (_nveLicenseLevel == value) return;
                _nveLicenseLevel = value;
                OnPropertyChanged(nameof(NveLicenseLevel));
                // NotLicensed is derived from the level, and Licensed is then set from the freshly
                // stored _notLicensed. The order matters: reversing the two lines would make
                // Licensed read the old flag. Example: a level at or below
                // LicenseLevel.NotLicensed gives NotLicensed true and Licensed false.
                NotLicensed = _nveLicenseLevel <= LicenseLevel.NotLicensed;
                Licensed = !_notLicensed;
            }
        }

        private string _nveLicenseExpiration = string.Empty;
        public string NveLicenseExpiration
        {
            get => _nveLicenseExpiration;
            set
            {
                if (_nveLicenseExpiration == value) return;
                _nveLicenseExpiration = value; 
                OnPropertyChanged(nameof(NveLicenseExpiration));
            }
        }
        private bool _notLicensed = false;
        public bool NotLicensed
        {
            get => _notLicensed;
            set 
            {
                if (_notLicensed == value) return;
                _notLicensed = value;
                OnPropertyChanged(nameof(NotLicensed));
            }
        }

        /// <summary>
        /// Starts true while _notLicensed starts false, so the two flags agree before any license
        /// level is set.
        /// </summary>
        private bool _licensed = true;
        public bool Licensed
        {
            get => _licensed;
            set
            {
                if (_licensed == value) return;
                _licensed = value;
                OnPropertyChanged(nameof(Licensed));
            }
        }

        #endregion Licensing

        #region Menu Commands
        #region nVe File Commands

        /// <summary>
        /// Command fields for the menus. The non-generic RelayCommand takes no parameter. The
        /// RelayCommand&lt;T&gt; fields below receive a command parameter of type T, such as a
        /// NodeItem for per-node actions or a string for the project and help commands.
        /// </summary>
        private RelayCommand _newCommand;

        private RelayCommand _openCommand;

        private RelayCommand _closeProjectCommand;

        private RelayCommand _createRuntimeArchiveCommand;

        private RelayCommand _createIpMapFileCommand;

        private RelayCommand _zipLogsCommand;

        private RelayCommand _projectFolderCommand;

        #region Spreadsheet Command region

        private RelayCommand _projectSummaryCommand;

        private RelayCommand _validateSpreadsheetsCommand;

        #endregion Spreadsheet Command region

        #region nVe Edit Commands region

        private RelayCommand _addNodeCommand;

        private RelayCommand _removeNodeCommand;

        #region Server Tune commands

        private RelayCommand _loadTuneCommand;

        #endregion Server Tune commands

        private RelayCommand _DeleteDlogsCommand;

        private RelayCommand _clearSwitchOverridesCommand;

        private RelayCommand _clearModbusOverridesCommand;

        #endregion nVe Edit Commands region

        #region ProjectScope plug-ins commands region

        private RelayCommand _unloadDllCommand;

        private RelayCommand _reloadDllCommand;

        private RelayCommand _saveEECommand;

        private RelayCommand _deleteEECommand;

        #endregion ProjectScope plug-ins commands region
        #region nVe application commands region
        private RelayCommand _saveCommand;

        private RelayCommand _saveAsCommand;

        private RelayCommand _deleteCommand;

        private RelayCommand _ClearRecentFilesCommand;
        #endregion nVe application commands region

        private RelayCommand _exitCommand;

        #endregion nVe File Commands

        #region Snap Shot Commands

        private RelayCommand _saveSnapCommand;

        private RelayCommand _restoreSnapCommand;

        private RelayCommand _quickSnapCommand;

        private RelayCommand _restoreSnapSwCommand;

        private RelayCommand _backToTheFutureCommand;

        private RelayCommand _deleteAllSnapCommand;

        #endregion Snap Shot Commands

        #region Window Toggle commands region

        private RelayCommand _openStartupViewsCommand;

        private RelayCommand _licenseCheckCommand;

        private RelayCommand _showWelcomeCommand;

        private RelayCommand _showNotesCommand;

        private RelayCommand _showLogsCommand;

        private RelayCommand _showATCommand;

        #region Auto Test nVe based commands

        private RelayCommand _aTStartCommand;

        private RelayCommand _aTStopCommand;

        private RelayCommand _aTConfigCommand;

        private RelayCommand _aTOpenCommand;
        #endregion Auto Test nVe based commands

        #endregion Window Toggle commands region

        #region model run commands region

        private RelayCommand _runCommand;

        private RelayCommand _pauseCommand;

        /// <summary>
        /// Typed as RelayCommand&lt;int&gt;, so the binding must supply an int command parameter.
        /// </summary>
        private RelayCommand<int> _singleStepCommand;

        #endregion Model run commands region

        private RelayCommand _setDefaultWelcomeImageCommand;

        private RelayCommand _updateSpreadsheetCommand;

        private RelayCommand _ipMapCommand;

        #region tool box commands region

        private RelayCommand _nve_IPMaintenanceCommand;

        private RelayCommand _controlAssistantCommand;

        private RelayCommand _ToolKitCommand;

        private RelayCommand _gapToGapCommand;

        private RelayCommand _gapBlockBuilderCommand;
        private RelayCommand<NodeItem> _dataLogConvTmdOtdCommand;
        private RelayCommand<NodeItem> _dataLogConvOtdCsvCommand;
        private RelayCommand<NodeItem> _iPCSProjectBuilderCommand;

        #endregion tool box commands region

        private RelayCommand _nveServerConfigCommand;

        private RelayCommand _licenseAuthorizeCommand;

        private RelayCommand _licenseGetLevelCommand;

        private RelayCommand _killLicenseCommand;

        private RelayCommand _transferLicenseCommand;

        private RelayCommand _testCommand;

        private RelayCommand _showHelpCommand;

        private RelayCommand<string> _showHelpHtmlCommand;

        private RelayCommand _showDiagnosticLogCommand;

        private RelayCommand _showAboutCommand;

        #endregion Menu Commands

        #region Project based commands

        /// <summary>
        /// The parameter here is a whole view model, PortSetCfgViewModel, not a plain value.
        /// </summary>
        private RelayCommand<PortSetCfgViewModel> _loadPortSettingsCommand;

        #region spreadsheet commands

        private RelayCommand<DlgSpreadsheetViewModel> _loadDynIOCommand;

        #endregion spreadsheet commands

        #region File Menu commands

        private RelayCommand<string> _openProjectCommand;

        private RelayCommand<string> _createProjectCommand;

        private RelayCommand<string> _iPCSProjectBuildCommand;

        private RelayCommand<string> _unzipProjectCommand;

        #endregion File Menu commands

        private RelayCommand<NodeItem> _nodeUserFeedbackCommand;

        private RelayCommand<NodeItem> _showDiagnosticsCommand;

        private RelayCommand<NodeItem> _showModbusForceCommand;

        private RelayCommand<NodeItem> _showEgdModelCommand;

        private RelayCommand<NodeItem> _showEgdControlCommand;

        private RelayCommand<NodeItem> _showEgdModelViewCommand;

        #region Vars Commands

        private RelayCommand<NodeItem> _newControlVarsCommand;

        private RelayCommand<NodeItem> _newIOVarsCommand;

        #endregion Vars Commands

        private RelayCommand<NodeItem> _portSetConfigCommand;

        private RelayCommand<NodeItem> _showBreakpointsCommand;

        private RelayCommand<NodeItem> _editConfigFilesCommand;

        private RelayCommand<NodeItem> _viewModelInterfaceFilesCommand;

        private RelayCommand<NodeItem> _editDefinitionFileCommand;

        private RelayCommand<NodeItem> _modelFolderCommand;

        private RelayCommand<NodeItem> _showNodeCommand;

        private RelayCommand<NodeItem> _spreadsheetCommand;

        private RelayCommand<NodeItem> _ipSettingsCommand;

        private RelayCommand<NodeItem> _goToGAPSelectionCommand;

        private RelayCommand<NodeItem> _dataLogConfigCommand;

        private RelayCommand<NodeItem> _dataLogFolderCommand;
        #region Other Project Commands

        private RelayCommand _projectOverviewCommand;

        private RelayCommand _startCommsAllNodesCommand;

        private RelayCommand _stopCommsAllNodesCommand;

        private RelayCommand _deleteAllDlogsCommand;

        private RelayCommand _clearSwitchesAllNodesCommand;

        private RelayCommand _loadAllNodesCommand;

        private RelayCommand _saveNotesCommand;

        private RelayCommand _unloadProjectCommand;

        #endregion Other Project Commands
        
        #endregion Project based commands

        #endregion properties

        #region methods

        /// <summary>
        /// Same DispatcherTimer type as the project timers, so its ticks also run on the dispatcher
        /// thread.
        /// </summary>
        private Timer statusUpdateTimer;

        public MainViewModel(IDialogService dialogService, IConfigDataService cfgDataService, INodeDataService nodeData, ITelemetry telemetry)
        {
            // The services are stored before anything else, because DockManagerViewModel and
            // InitMain run next and this view model's state must be ready by then.
            DialogService = dialogService;
            ConfigDataService = cfgDataService;
            NodeDataService = nodeData;
            Telemetry = telemetry;
            // The version is appended with tab characters to the default title, plus a Beta label
            // when IsBeta is true.
            if (NveAppAttributes.IsBeta)
                WindowTitle += $"\t\t Beta {NveAppAttributes.FileVersion}";
            else
                WindowTitle += $"\t\t {NveAppAttributes.FileVersion}";
           

            #region Advanced Docking initialization
            // The dock manager starts with an empty workspace list.
            List<WorkspaceViewModel> workspaces = new();

            DockManagerViewModel = new DockManagerViewModel(workspaces, DialogService, ConfigDataService, NodeDataService); 
            #endregion

            // InitMain runs after the dock manager exists and before telemetry is sent. The
            // license level and expiration read on the next line are therefore the values present
            // once InitMain returns.
            InitMain();
            // ?. skips the report when no telemetry service was injected. The color theme from the
            // user settings and the software-rendering flag are sent together with the license
            // values.
            Telemetry?.NVeOpened(Properties.Settings.Default.ColorTheme, GetLicenseLevelString(NveLicenseLevel),NveLicenseExpiration, App.ForceSoftwareRendering);
            string appData = VWF.NveDataConst.NveAppDataLocation;
            // The server configuration path is fixed to ServerConfig.xml inside the application
            // data location. It is set last, so InitMain runs while ServerConfigurationFile still
            // holds its initial empty string.
            ServerConfigurationFile = Path.Combine(appData, "ServerConfig.xml");
        }

        #endregion methods
        #endregion ProjectScope declarations
    }
}
