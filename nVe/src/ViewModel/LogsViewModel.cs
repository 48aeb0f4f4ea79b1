/*
 * Backs a log view. It loads log entries from the log data service into one observable list, and
 * filters that list's default collection view with five severity toggles. It also keeps
 * per-severity counts that arrive as messenger notifications. Count messages set TotalCount,
 * ErrorCount, WarningCount and InfoCount. A change in TotalCount reloads the list, and so do the
 * severity toggles and the refresh and clear commands. The error and warning counts drive the
 * three-state IsErrorConition value. The node-name and date-time display flags are kept on the
 * main view model when one exists.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using nVe.DataServices;
using nVe.Notifications;
using nVe.Utils;
using VWF;

namespace nVe.ViewModel
{
    public class LogsViewModel : WorkspaceViewModel
    {
        readonly ILogDataService LogDataService;
        readonly IConfigDataService ConfigDataService;

        public LogsViewModel(IConfigDataService cfgData, ILogDataService logDataService)
        {
            LogDataService = logDataService;
            ConfigDataService = cfgData;
            // The check prevents a second registration of the same recipient for this message
            // type, which the messenger does not accept. The handler is held weakly, and OnDispose
            // removes it.
            if (!WeakReferenceMessenger.Default.IsRegistered<NotificationMessage<LogCounterNotification>>(this))
            {
                WeakReferenceMessenger.Default.Register<NotificationMessage<LogCounterNotification>>(this,
                    (r, nm) =>
                    {
                        // Each notification string picks one counter, and the message's Content
                        // count replaces that counter's value. Any other string is ignored. A
                        // logcounterall message also reloads the list, through the TotalCount
                        // setter.
                        if (nm.Notification == "logcounterall")
                        {
                            TotalCount = nm.Content.Count;
                            return;
                        }
                        if (nm.Notification == "logcountererr")
                        {
                            ErrorCount = nm.Content.Count;
                            return;
                        }
                        if (nm.Notification == "logcounterinf")
                        {
                            InfoCount = nm.Content.Count;
                            return;
                        }
                        if (nm.Notification == "logcounterwrn")
                        {
                            WarningCount = nm.Content.Count;
                            return;
                        }
                    });
            }

            // Loads the first list and installs the filter before any count message arrives.
            RefreshLogs();
        }

        #region Fields

        /// <summary>
        /// Fallback copies of the two display flags. When a main view model exists, the getters
        /// overwrite them from it.
        /// </summary>
        bool _showNodeName = true;
        bool _showDateTime = true;
        int _totalCount;
        int _infoCount;
        int _noticeCount;
        int _warningCount;  // Warnings only
        int _errorCount;
        /// <summary>
        /// Values used are 0 for nothing flagged, 1 for warnings and 2 for errors. Only the
        /// WarningCount and ErrorCount setters assign it.
        /// </summary>
        int _isErrorCondition;

        /// <summary>
        /// Level passed to GetNewLogList on every reload.
        /// </summary>
        EnLogLevel _currentLevel = NetsimDataConst.NVELOGLEVEL;


        /// <summary>
        /// The single list instance the view binds to. Reloads clear and refill it instead of
        /// replacing it, so bindings keep the same collection.
        /// </summary>
        readonly ObservableCollection<LogItem> _logs = new();
        RelayCommand? _refreshLogsCommand;

        RelayCommand? _clearViewCommand;
        RelayCommand? _showHelpCommand;
        bool _showErrors = true;
        bool _showWarnings = true;
        bool _showNotices = true;
        bool _showInfo = true;
        bool _showVerbose = true;

        #endregion Fields

        #region Properties
        public bool ShowNodeName
        {
            get
            {
                // Reads through to the main view model, so the setting lives there; the field is
                // used only when Main is null.
                if (ViewModelLocator.Main is { } pvm)
                {
                    _showNodeName = pvm.ShowNodeNameLogView;
                }
                return _showNodeName;
            }
            set
            {

                // Compared against the cached field, which the getter keeps in step with the main
                // view model.
                if (_showNodeName == value) return;
                if (ViewModelLocator.Main is { } pvm)
                {
                    pvm.ShowNodeNameLogView = value;
                }
                _showNodeName = value;
                OnPropertyChanged("ShowNodeName");
            }
        }

        public bool ShowDateTime
        {
            get
            {
                if (ViewModelLocator.Main is { } pvm)
                {
                    _showDateTime = pvm.ShowDateTimeLogView;
                }
                return _showDateTime;
            }
            set
            {

                if (_showDateTime == value) return;
                if (ViewModelLocator.Main is { } pvm)
                {
                    pvm.ShowDateTimeLogView = value;
                }
                _showDateTime = value;
                OnPropertyChanged("ShowDateTime");
            }
        }

        public EnLogLevel CurrentLevel
        {
            get => _currentLevel;
            set
            {
                // Only stores the level; the list is not reloaded here, and the next RefreshLogs
                // call uses the new value.
                if (_currentLevel == value) return;
                _currentLevel = value;
                OnPropertyChanged("CurrentLevel");
            }
        }

        public ObservableCollection<LogItem> Logs => _logs;

        public int TotalCount
        {
            get => _totalCount;
            set
            {
                if (_totalCount == value) return;
                _totalCount = value;
                OnPropertyChanged("TotalCount");
                // Any change in the total, such as one from a logcounterall message, reloads and
                // refilters the list.
                RefreshLogs();
            }
        }

        public int InfoCount
        {
            get => _infoCount;
            set
            {
                if (_infoCount == value) return;
                _infoCount = value;
                OnPropertyChanged("InfoCount");
            }
        }

        public int NoticeCount
        {
            get => _noticeCount;
            set
            {
                if (_noticeCount == value) return;
                _noticeCount = value;
                OnPropertyChanged("NoticeCount");
            }
        }
        public int WarningCount
        {
            get => _warningCount;
            set
            {
                if (_warningCount == value) return;
                _warningCount = value;
                // Warnings raise the state from 0 to 1 but never lower an error state of 2. While
                // the state is 2, it drops to 0 once warnings reach 0. For example, state 0 with
                // WarningCount 3 gives 1, and state 2 with WarningCount 0 gives 0. A state of 1
                // stays 1 when warnings return to 0.
                if (IsErrorConition < 2)
                {
                    if (_warningCount > 0) IsErrorConition = 1;
                }
                else if (_warningCount == 0) IsErrorConition = 0;
                OnPropertyChanged("WarningCount");
            }
        }

        public int ErrorCount
        {
            get => _errorCount;
            set
            {
                if (_errorCount == value) return;
                _errorCount = value;
                // Errors take priority: any positive count sets 2, and a zero count sets 0 even
                // while warnings remain.
                if (_errorCount > 0) IsErrorConition = 2;
                else IsErrorConition = 0;
                OnPropertyChanged("ErrorCount");
            }
        }

        public int IsErrorConition
        {
            get => _isErrorCondition;
            set
            {
                if (_isErrorCondition == value) return;
                _isErrorCondition = value;
                OnPropertyChanged("IsErrorConition");
            }
        }

        public bool ShowErrors
        {
            get => _showErrors;
            set
            {
                if (_showErrors == value) return;
                _showErrors = value;
                // The reload reapplies the filter with the new flag before bound controls are told
                // of the change; the other four toggles follow the same order.
                RefreshLogs();
                OnPropertyChanged("ShowErrors");
            }
        }
        public bool ShowWarnings
        {
            get => _showWarnings;
            set
            {
                if (_showWarnings == value) return;
                _showWarnings = value;
                RefreshLogs();
                OnPropertyChanged("ShowWarnings");
            }
        }
        public bool ShowNotices
        {
            get => _showNotices;
            set
            {
                if (_showNotices == value) return;
                _showNotices = value;
                RefreshLogs();
                OnPropertyChanged("ShowNotices");
            }
        }
        public bool ShowInfo
        {
            get => _showInfo;
            set
            {
                if (_showInfo == value) return;
                _showInfo = value;
                RefreshLogs();
                OnPropertyChanged("ShowInfo");
            }
        }
        public bool ShowVerbose
        {
            get => _showVerbose;
            set
            {
                if (_showVerbose == value) return;
                _showVerbose = value;
                RefreshLogs();
                OnPropertyChanged("ShowVerbose");
            }
        }


        /// <summary>
        /// Each command is created on first access and the same instance is returned afterwards.
        /// </summary>
        public RelayCommand RefreshLogsCommand => _refreshLogsCommand ??= new RelayCommand(() => { RefreshLogs(); });

        public RelayCommand ClearViewCommand => _clearViewCommand ??= new RelayCommand(() =>
        {
            // The log is reinitialised first and the list is reloaded afterwards. A failure
            // reported through the callback goes to the config-data exception handler.
            ConfigDataService.ReInitializeLog((err) =>
            {
                if (err != null)
                {
                    NveException.HandleCfgDataException(err, true);
                }
            });
            RefreshLogs();
        });
        public RelayCommand ShowHelpCommand => _showHelpCommand ??= new RelayCommand(() =>
        {
            // Does nothing when there is no main view model or when its help command cannot run;
            // otherwise it opens the log help page by file name.
            if (ViewModelLocator.Main is { } pvm)
            {
                if (pvm.ShowHelpHtmlCommand.CanExecute(null))
                {
                    pvm.ShowHelpHtmlCommand.Execute("nVe Log.html");
                }
            }
        });
        #endregion Properties

        #region Methods

        /// <summary>
        /// Requests entries at CurrentLevel. On success the shared list is emptied and refilled; on
        /// error the list is left as it was and the error is reported. The filter is then set on
        /// the collection's default view, and setting it makes the view reapply it.
        /// </summary>
        void RefreshLogs()
        {
            LogDataService.GetNewLogList(CurrentLevel, (item, error) =>
            {
                if (error != null)
                {
                    NveException.HandleLogDataException(error, true);
                    return;
                }
                Logs.Clear();
                item.ForEach(Logs.Add);
            });

            ICollectionView view = CollectionViewSource.GetDefaultView(Logs);
            view.Filter = FilteredLogs_Filter;

        }

        bool FilteredLogs_Filter(object item)
        {
            // The bands run from most to least severe, and an item belongs to the first band whose
            // bound its level does not exceed. It is shown only if that band's toggle is on. For
            // example, a warning-level item fails the error test, passes the warning test, and
            // shows only when ShowWarnings is true. Any level above info falls to ShowVerbose.
            var li = item as LogItem;
            if (li.Level <= EnLogLevel.LLEVEL_ERROR)
            {
                if (ShowErrors) return true;
            }
            else if (li.Level <= EnLogLevel.LLEVEL_WARNING)
            {
                if (ShowWarnings) return true;
            }
            else if (li.Level <= EnLogLevel.LLEVEL_NOTICE)
            {
                if (ShowNotices) return true;
            }
            else if (li.Level <= EnLogLevel.LLEVEL_INFO)
            {
                if (ShowInfo) return true;
            }
            else
            {
                if (ShowVerbose) return true;
            }
            return false;
        }
        public override void InitWorkspace()
        {
            base.InitWorkspace();
            DisplayName = "Log View"; 
        }
        #endregion Methods

        #region Logging methods

        /// <summary>
        /// Dispose this class and all resoucres
        /// </summary>
        protected override void OnDispose()
        {
            // Removes the count-message handler registered in the constructor before base disposal
            // runs.
            WeakReferenceMessenger.Default.UnregisterAll(this);
            base.OnDispose();
        }


        #endregion Logging methods
    }
}
