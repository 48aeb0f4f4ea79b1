/*
 * Drives the project tree pane. It holds the current ProjectViewModel as the only item in a bound
 * collection, tracks the selected tree node and exposes the commands behind the tree's context
 * menus. Most commands forward to the same-named command on ViewModelLocator.Main, and run it only
 * if that command's CanExecute agrees. The others call INodeDataService directly and pass failures
 * from its error callbacks to NveException. Enablement depends on live state read on demand: the
 * selected node's type, whether Main reports its DLL loaded, the license, and the project's open,
 * loading or loaded state. The constructor subscribes to server-status messages and then builds
 * the tree from IConfigDataService.GetProject; ChangeNodeOrder rewrites the node order and
 * rebuilds the tree the same way.
 */
using System.IO;
using System.Diagnostics;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Input;
using nVe.DataServices;
using nVe.Utils;
using nVe.Notifications;
using VWF.VWF_Common;

namespace nVe.ViewModel
{
    /// <summary>
    /// Derives from NveVMBase. Every setter here calls its OnPropertyChanged with the property name
    /// as a string literal, so renaming a property means changing the matching literal too.
    /// </summary>
    public class MainTreeViewModel : NveVMBase
    {
        #region Private Variables

        /// <summary>
        /// Used only for project structure: fetching the project, reordering nodes and resetting
        /// project nodes after a reorder.
        /// </summary>
        private readonly nVe.DataServices.IConfigDataService ConfigDataService;
        /// <summary>
        /// Used for per-node runtime work and queries. Calls are keyed by NodeID or NodeItem.
        /// Actions report failure through an error callback, and queries return an int in which 1
        /// is read as the true state.
        /// </summary>
        private readonly nVe.DataServices.INodeDataService NodeDataService;
        /// <summary>
        /// Read only by CloseProjectCommand, which records an event before forwarding the close.
        /// </summary>
        private readonly nVe.Telemetry.ITelemetry Telemetry;

        // context menu
        private RelayCommand _showNotesCommand;
        /// <summary>
        /// Backing fields for lazily built commands. Each getter creates its command on first read
        /// and returns that same instance afterwards, so any CanExecuteChanged subscription stays
        /// attached to one object.
        /// </summary>
        private RelayCommand _projectSummaryCommand;
        private RelayCommand _validateSpreadsheetsCommand;
        private RelayCommand _addNodeCommand;
        private RelayCommand _removeNodeCommand;
        private RelayCommand _loadTuneCommand;
        private RelayCommand _clearSwitchOverridesCommand;
        private RelayCommand _clearModbusOverridesCommand;
        private RelayCommand _deleteDlogsCommand;
        private RelayCommand _unloadDllCommand;
        private RelayCommand _reloadDllCommand;
        private RelayCommand _saveEECommand;
        private RelayCommand _deleteEECommand;
        
        // children project
        private RelayCommand<NodeItem> _editConfigFilesCommand;
        /// <summary>
        /// Generic commands receive the NodeItem the menu was opened on. Forwarding commands hand
        /// it unchanged to both CanExecute and Execute of Main's command.
        /// </summary>
        private RelayCommand<NodeItem> _restartModelCommand;
        private RelayCommand<NodeItem> _viewModelInterfaceFilesCommand;
        private RelayCommand<NodeItem> _editDefinitionFileCommand;
        private RelayCommand<NodeItem> _IpMapCommand;
        private RelayCommand<NodeItem> _modelFolderCommand;
        private RelayCommand<NodeItem> _viewLogCommand;

        // children nodes
        private RelayCommand<NodeItem> _showNodeDetailsCommand;
        private RelayCommand<NodeItem> _nodeUserFeedbackCommand;
        private RelayCommand<NodeItem> _newControlVarsCommand;
        private RelayCommand<NodeItem> _newIOVarsCommand;
        private RelayCommand<NodeItem> _portSetConfigCommand;
        private RelayCommand<NodeItem> _showBreakpointsCommand;
        private RelayCommand<NodeItem> _showDiagnosticsCommand;
        private RelayCommand<NodeItem> _showModbusForceCommand;
        private RelayCommand<NodeItem> _showEgdModelCommand;
        private RelayCommand<NodeItem> _showEgdControlCommand;
        /// <summary>
        /// Non-generic like the project-wide commands further down: it ignores any parameter and
        /// forwards null.
        /// </summary>
        private RelayCommand _projectOverviewCommand;

        private RelayCommand _startCommsAllNodesCommand;
        private RelayCommand _stopCommsAllNodesCommand;
        private RelayCommand _clearSwitchesAllNodesCommand;
        private RelayCommand _deleteAllDlogsCommand;
        private RelayCommand _loadAllNodesCommand;
        
        private RelayCommand _unloadProjectCommand;
        private RelayCommand _closeProjectCommand;
        
        private RelayCommand _createRuntimeArchiveCommand;
        private RelayCommand _projectFolderCommand;
        private RelayCommand _zipLogsCommand;
        private RelayCommand<NodeItem> _ioSpreadSheetCommand;
        private RelayCommand<NodeItem> _ipSettingsCommand;
        private RelayCommand<NodeItem> _goToGAPSelectionCommand;
        private RelayCommand<NodeItem> _showServerCommand;
        private RelayCommand<NodeItem> _hideServerCommand;
        private RelayCommand<NodeItem> _resetLongestPidCommand;
        private RelayCommand _overrideRangesModeCommand;
        private RelayCommand<NodeItem> _loadSpreadsheetCommand;
        private RelayCommand<NodeItem> _dataLogConfigCommand;
        private RelayCommand<NodeItem> _dataLogStartCommand;
        private RelayCommand<NodeItem> _dataLogStopCommand;
        private RelayCommand<NodeItem> _dataLogFolderCommand;
        private RelayCommand<NodeItem> _commsConfigCommand;
        private RelayCommand<NodeItem> _startAllCommand;
        private RelayCommand<NodeItem> _stopAllCommand;
        private RelayCommand _serialAnalyzerModeCommand;

        //private members
        private NodeItem _selectedNodeItem;
        /// <summary>
        /// Starts as MODEL and changes only through the NodeType setter; no logic in this class
        /// reads it.
        /// </summary>
        private EvwNodeType _nodeType = EvwNodeType.MODEL;
        /// <summary>
        /// Backs Projects for the tree binding. The Project setter keeps it at exactly one entry
        /// once a project has been assigned.
        /// </summary>
        private readonly ObservableCollection<ProjectViewModel> _projects;
        private ProjectViewModel _project;
        /// <summary>
        /// Initialised to empty strings rather than null so bindings show nothing before the first
        /// project loads.
        /// </summary>
        private string _projectTitle = "";
        private string _projectDescription = "";
        private bool _isAllModbusStartEnabled;
        private bool _isAllModbusStopEnabled;
        /// <summary>
        /// Mirrors the node's serial analyzer state. It is set from the service by
        /// UpdateSerialAnalyzerStateCommand and read by SerialAnalyzerModeCommand to choose between
        /// enter and exit.
        /// </summary>
        private bool _serialAnalyzerModeOn = false;
        /// <summary>
        /// Same role for override ranges mode, synced by UpdateOverrideRangesCommand and read by
        /// OverrideRangesModeCommand.
        /// </summary>
        private bool _overrideRangesModeOn = false;

        #endregion

        #region Ctor

        /// <summary>
        /// The services are stored first because ReLoadTreeView, called at the end, uses
        /// ConfigDataService straight away.
        /// </summary>
        public MainTreeViewModel(nVe.DataServices.IConfigDataService cfgData, nVe.DataServices.INodeDataService nodeData, nVe.Telemetry.ITelemetry telemetry)
        {
            NodeDataService = nodeData;
            ConfigDataService = cfgData;
            Telemetry = telemetry;

            // create collection
            _projects = new ObservableCollection<ProjectViewModel>();

            // Load main tree view control
            InitMainTreeView();
            // Called after InitMainTreeView, so the status message handler is registered before
            // the tree is populated. It also leaves SelectedNodeItem null.
            ReLoadTreeView();
        }

        /// <summary>
        /// look to see if all nodes of model type in project are able to be started, if so enable the start all button
        /// </summary>
        public void CanStartAll()
        {
            // Without a selected node, or when the selected node is not a MODEL/CONTROL node with
            // its DLL loaded (see IsNodeDllLoaded), Start All is disabled and no service query is
            // made.
            if ((SelectedNodeItem == null) || !IsNodeDllLoaded)
            {
                IsAllModbusStartEnabled = false;
                return;
            }
            // Both queries use the selected node's NodeID, and only the value 1 counts as true.
            int valid = NodeDataService.AllEnabledModbusOn(SelectedNodeItem.NodeID);

            bool moff = (valid == 1);
            bool serv = (NodeDataService.EnabledServlinkOn(SelectedNodeItem.NodeID) == 1);

            // Enabled unless both queries return 1. For example, Modbus 1 and Servlink 0 gives
            // true, while Modbus 1 and Servlink 1 gives false.
            IsAllModbusStartEnabled = (!moff || !serv);
            return;
        }

        /// <summary>
        /// look to see if all nodes of model type in project are able to be stopped, if so enable the stop all button
        /// </summary>
        public void CanStopAll()
        {
            // Same early exit as CanStartAll: no selection or no loaded DLL disables Stop All.
            if ((SelectedNodeItem == null) || !IsNodeDllLoaded)
            {          
                IsAllModbusStopEnabled = false;
                return;
            }
            int valid = NodeDataService.AllEnabledModbusOff(SelectedNodeItem.NodeID);

            bool mon = (valid == 1);
            bool serv = (NodeDataService.EnabledServlinkOn(SelectedNodeItem.NodeID) == 1);

            // Enabled when the Modbus-off query is not 1, or when the Servlink query is 1. For
            // example, Modbus-off 1 with Servlink 0 disables it, and Modbus-off 1 with Servlink 1
            // enables it. Both operands are already computed bools, so the non-short-circuit |
            // changes nothing.
            IsAllModbusStopEnabled = (!mon | serv);
            return;
        }

        #endregion

        #region Context Menu

        /// <summary>
        /// Main is read at execute time, so a null Main makes the command do nothing. The predicate
        /// reads IsProjectOpen and the license live each time it is evaluated; nothing in this
        /// class raises NotifyCanExecuteChanged.
        /// </summary>
        public RelayCommand ShowNotesCommand=> _showNotesCommand ?? (_showNotesCommand = new RelayCommand(() =>
        {
            var mvm = ViewModelLocator.Main;
            if ((mvm?.ShowNotesCommand.CanExecute(null) == true))
            {
                mvm?.ShowNotesCommand.Execute(null);
            }
        }, () => IsProjectOpen() && ViewModelLocator.Main.Licensed));


        public RelayCommand ProjectSummaryCommand => _projectSummaryCommand ?? (_projectSummaryCommand = new RelayCommand(() =>
        {
            var mvm = ViewModelLocator.Main;
            if ((mvm?.ProjectSummaryCommand.CanExecute(null) == true))
            {
                mvm?.ProjectSummaryCommand.Execute(null);
            }
        }, () => IsProjectOpen() && ViewModelLocator.Main.Licensed));



        public RelayCommand ValidateSpreadsheetsCommand => _validateSpreadsheetsCommand ?? (_validateSpreadsheetsCommand = new RelayCommand(() =>
        {
            var mvm = ViewModelLocator.Main;
            if ((mvm?.ValidateSpreadsheetsCommand.CanExecute(null) == true))
            {
                mvm?.ValidateSpreadsheetsCommand.Execute(null);
            }
        }, () => IsProjectOpen() && ViewModelLocator.Main.Licensed));


        /// <summary>
        /// Adding a node requires a project that is neither loaded nor loading, a non-null Project,
        /// and a license.
        /// </summary>
        public RelayCommand AddNodeCommand => _addNodeCommand ?? (_addNodeCommand = new RelayCommand(() =>
        {
            var mvm = ViewModelLocator.Main;
            if ((mvm?.AddNodeCommand.CanExecute(null) == true))
            {
                mvm?.AddNodeCommand.Execute(null);
            }
        }, () => (!IsPrjLoadedOrLoading() && (Project != null) && ViewModelLocator.Main.Licensed)));

        /// <summary>
        /// Unlike AddNodeCommand, this predicate does not require Project to be non-null; it checks
        /// only the load state and the license.
        /// </summary>
        public RelayCommand RemoveNodeCommand => _removeNodeCommand ?? (_removeNodeCommand = new RelayCommand(() =>
        {
            var mvm = ViewModelLocator.Main;
            if ((mvm?.RemoveNodeCommand.CanExecute(null) == true))
            {
                mvm?.RemoveNodeCommand.Execute(null); 
            }
        }, () => ( !IsPrjLoadedOrLoading() && ViewModelLocator.Main.Licensed)));

        /// <summary>
        /// IsNodeDllLoaded already covers a missing selection and non-MODEL/CONTROL nodes, so this
        /// and the following node commands are disabled for other node types.
        /// </summary>
        public RelayCommand LoadTuneCommand => _loadTuneCommand ?? (_loadTuneCommand = new RelayCommand(() =>
        {
            var mvm = ViewModelLocator.Main;
            if ((mvm?.LoadTuneCommand.CanExecute(null) == true))
            {
                mvm?.LoadTuneCommand.Execute(null);
            }
        }, () => ( IsNodeDllLoaded && ViewModelLocator.Main.Licensed)));

        public RelayCommand ClearSwitchOverridesCommand => _clearSwitchOverridesCommand ?? (_clearSwitchOverridesCommand = new RelayCommand(() =>
        {
            var mvm = ViewModelLocator.Main;
            if ((mvm?.ClearSwitchOverridesCommand.CanExecute(null) == true))
            {
                mvm?.ClearSwitchOverridesCommand.Execute(null);
            }
        }, () => (IsNodeDllLoaded && ViewModelLocator.Main.Licensed) ));

        public RelayCommand ClearModbusOverridesCommand => _clearModbusOverridesCommand ?? (_clearModbusOverridesCommand = new RelayCommand(() =>
        {
            var mvm = ViewModelLocator.Main;
            if ((mvm?.ClearModbusOverridesCommand.CanExecute(null) == true))
            {
                mvm?.ClearModbusOverridesCommand.Execute(null);
            }
        }, () =>(IsNodeDllLoaded && ViewModelLocator.Main.Licensed) ));

        public RelayCommand DeleteDlogsCommand => _deleteDlogsCommand ?? (_deleteDlogsCommand = new RelayCommand(() =>
        {
            var mvm = ViewModelLocator.Main;
            if ((mvm?.DeleteDlogsCommand.CanExecute(null) == true))
            {
                mvm?.DeleteDlogsCommand.Execute(null);
            }
        }, () => (IsNodeDllLoaded && ViewModelLocator.Main.Licensed)));

        /// <summary>
        /// ICanUnload adds project-wide conditions: the selection must be a MODEL node and every
        /// other MODEL node must stay loaded.
        /// </summary>
        public RelayCommand UnloadDllCommand => _unloadDllCommand ?? (_unloadDllCommand = new RelayCommand(() =>
        {
            var mvm = ViewModelLocator.Main;
            if ((mvm?.UnloadDllCommand.CanExecute(null) == true))
            {
                mvm?.UnloadDllCommand.Execute(null);
            }
        }, () => (ICanUnload && ViewModelLocator.Main.Licensed)));

        /// <summary>
        /// Uses Main's own unloaded check rather than the negation of IsNodeDllLoaded, so reload
        /// can be disabled even when the node is not loaded.
        /// </summary>
        public RelayCommand ReloadDllCommand => _reloadDllCommand ?? (_reloadDllCommand = new RelayCommand(() =>
        {
            var mvm = ViewModelLocator.Main;
            if ((mvm?.ReloadDllCommand.CanExecute(null) == true))
            {
                mvm?.ReloadDllCommand.Execute(null);
            }
        }, () => (IsNodeDllUnloaded && ViewModelLocator.Main.Licensed)));

        public RelayCommand SaveEECommand => _saveEECommand ?? (_saveEECommand = new RelayCommand(() =>
        {
            var mvm = ViewModelLocator.Main;
            if ((mvm?.SaveEECommand.CanExecute(null) == true))
            {
                mvm?.SaveEECommand.Execute(null);
            }
        }, () => (IsNodeDllLoaded && ViewModelLocator.Main.Licensed)));

        public RelayCommand DeleteEECommand => _deleteEECommand ?? (_deleteEECommand = new RelayCommand(() =>
        {
            var mvm = ViewModelLocator.Main;
            if ((mvm?.DeleteEECommand.CanExecute(null) == true))
            {
                mvm?.DeleteEECommand.Execute(null);
            }
        }, () => (IsNodeDllLoaded && ViewModelLocator.Main.Licensed)));

        #endregion

        #region Children Project

        public RelayCommand<NodeItem> EditConfigFilesCommand
        {
            get
            {
                // The clicked node p is passed to both CanExecute and Execute of Main's command,
                // and only the license gates this side.
                return _editConfigFilesCommand ?? (_editConfigFilesCommand = new RelayCommand<NodeItem>(p =>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.EditConfigFilesCommand.CanExecute(p) == true))
                    {
                        mvm?.EditConfigFilesCommand.Execute(p);
                    }

                }, p => ViewModelLocator.Main.Licensed));
            }
        }

        public RelayCommand<NodeItem> RestartModelCommand
        {
            get
            {
                // Calls the node service directly instead of forwarding. Errors arrive in the
                // callback and are passed to HandleNodeDataException with true.
                return _restartModelCommand ?? (_restartModelCommand = new RelayCommand<NodeItem>(p =>
                       {
                           NodeDataService.RestartNode(p,
                                   error =>
                                   {
                                       if (error != null)
                                       {
                                           NveException.HandleNodeDataException(error,true);
                                       }
                           });
                       }, p => IsProjectLoaded()));
            }
        }

        public RelayCommand<NodeItem> ViewModelInterfaceFilesCommand
        {
            get
            {
                // No CanExecute predicate is supplied, so this command reports itself always
                // executable and leaves the real gating to Main's command.
                return _viewModelInterfaceFilesCommand ?? (_viewModelInterfaceFilesCommand = new RelayCommand<NodeItem>(p =>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.ViewModelInterfaceFilesCommand.CanExecute(p) == true))
                    {
                        mvm?.ViewModelInterfaceFilesCommand.Execute(p);
                    }

                }));
            }
        }

        public RelayCommand<NodeItem> EditDefinitionFileCommand
        {
            get{return _editDefinitionFileCommand ?? (_editDefinitionFileCommand = new RelayCommand<NodeItem>(p =>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.EditDefinitionFileCommand.CanExecute(p) == true))
                    {
                        mvm?.EditDefinitionFileCommand.Execute(p);
                    }
                }));
            }
        }

        public RelayCommand<NodeItem> IpMapCommand
        {
            get
            {
                return _IpMapCommand ?? (_IpMapCommand = new RelayCommand<NodeItem>(p =>
                    {
                        var mvm = ViewModelLocator.Main;
                        if ((mvm?.IpMapCommand.CanExecute(p) == true))
                        {
                            mvm?.IpMapCommand.Execute(p);
                        }
                    }, p => ViewModelLocator.Main.Licensed));
            }
        }

        public RelayCommand<NodeItem> ModelFolderCommand
        {
            get{ return _modelFolderCommand ?? (_modelFolderCommand = new RelayCommand<NodeItem>(p =>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.ModelFolderCommand.CanExecute(p) == true))
                    {
                        mvm?.ModelFolderCommand.Execute(p);
                    }
                }));
            }
        }

        public RelayCommand<NodeItem> ViewLogCommand
        {
            get
            {
               // The log file is looked for next to the node's XCfg file. For example, a config at
               // folder\node.cfg gives folder\CE.log. If either file is missing, nothing happens
               // and no message is shown.
               return _viewLogCommand ?? (_viewLogCommand = new RelayCommand<NodeItem>(p =>
                   {
                       var cfgPath = p.XCfg;
                       if (File.Exists(cfgPath))
                       {
                           var info = new FileInfo(cfgPath);
                           var logFile = Path.Combine(info.DirectoryName, "CE.log");
                           if (File.Exists(logFile))
                           {
                               // The path is handed to Process.Start as is.
                               Process.Start(logFile);
                           }
                       }
                   }, p => ViewModelLocator.Main.Licensed));
            }
        }

        #endregion

        #region Children Nodes

        public RelayCommand<NodeItem> ShowNodeDetailsCommand
        {
            // Forwards to Main's ShowNodeCommand; the names differ here.
            get{ return _showNodeDetailsCommand ?? (_showNodeDetailsCommand = new RelayCommand<NodeItem>(p =>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.ShowNodeCommand.CanExecute(p) == true))
                    {
                        mvm?.ShowNodeCommand.Execute(p);
                    }
                }));
            }
        }

        public RelayCommand<NodeItem> NodeUserFeedbackCommand
        {
            get
            {
                // Its predicate returns true for any node, so it stays enabled without a license.
                return _nodeUserFeedbackCommand ?? (_nodeUserFeedbackCommand = new RelayCommand<NodeItem>(p =>
                    {
                        var mvm = ViewModelLocator.Main;
                        if ((mvm?.NodeUserFeedbackCommand.CanExecute(p) == true))
                        {
                            mvm?.NodeUserFeedbackCommand.Execute(p);
                        }
                    }, p => true));
            }
        }

        public RelayCommand<NodeItem> NewControlVarsCommand
        {
            get{return _newControlVarsCommand ?? (_newControlVarsCommand = new RelayCommand<NodeItem>(p =>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.NewControlVarsCommand.CanExecute(p) == true))
                    {
                        mvm?.NewControlVarsCommand.Execute(p);
                    }
                }));
            }
        }

        public RelayCommand<NodeItem> NewIOVarsCommand
        {
            get{return _newIOVarsCommand ?? (_newIOVarsCommand = new RelayCommand<NodeItem>(p =>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.NewIOVarsCommand.CanExecute(p) == true))
                    {
                        mvm?.NewIOVarsCommand.Execute(p);
                    }
                }));
            }
        }

        public RelayCommand<NodeItem> PortSetConfigCommand
        {
            get
            {
                // PortSetConfigCommand and CommsConfigCommand further down forward to the same
                // command on Main.
                return _portSetConfigCommand ?? (_portSetConfigCommand = new RelayCommand<NodeItem>(p =>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.PortSetConfigCommand.CanExecute(p) == true))
                    {
                        mvm?.PortSetConfigCommand.Execute(p);
                    }
                }));
            }
        }

        public RelayCommand<NodeItem> ShowBreakpointsCommand
        {
            get
            {
                return _showBreakpointsCommand ?? (_showBreakpointsCommand = new RelayCommand<NodeItem>(p =>
                    {
                        var mvm = ViewModelLocator.Main;
                        if ((mvm?.ShowBreakpointsCommand.CanExecute(p) == true))
                        {
                            mvm?.ShowBreakpointsCommand.Execute(p);
                        }
                    }, p => true));
            }
        }

        public RelayCommand<NodeItem> ShowDiagnosticsCommand
        {
            get
            {
                return _showDiagnosticsCommand ?? (_showDiagnosticsCommand = new RelayCommand<NodeItem>(p =>
                    {
                        var mvm = ViewModelLocator.Main;
                        if ((mvm?.ShowDiagnosticsCommand.CanExecute(p) == true))
                        {
                            mvm?.ShowDiagnosticsCommand.Execute(p);
                        }
                    }, p => ViewModelLocator.Main.Licensed));
            }
        }

        public RelayCommand<NodeItem> ShowModbusForceCommand
        {
            get
            {
                return _showModbusForceCommand ?? (_showModbusForceCommand = new RelayCommand<NodeItem>(p =>
                    {
                        var mvm = ViewModelLocator.Main;
                        if ((mvm?.ShowModbusForceCommand.CanExecute(p) == true))
                        {
                            mvm?.ShowModbusForceCommand.Execute(p);
                        }
                    }, p => ViewModelLocator.Main.Licensed));
            }
        }

        public RelayCommand<NodeItem> ShowEgdModelCommand
        {
            get
            {
                return _showEgdModelCommand ?? (_showEgdModelCommand = new RelayCommand<NodeItem>(p =>
                    {
                        var mvm = ViewModelLocator.Main;
                        if ((mvm?.ShowEgdModelCommand.CanExecute(p) == true))
                        {
                            mvm?.ShowEgdModelCommand.Execute(p);
                        }
                    }, p => true));
            }
        }

        public RelayCommand<NodeItem> ShowEgdControlCommand
        {
            get
            {
                return _showEgdControlCommand ?? (_showEgdControlCommand = new RelayCommand<NodeItem>(p =>
                    {
                        var mvm = ViewModelLocator.Main;
                        if ((mvm?.ShowEgdControlCommand.CanExecute(p) == true))
                        {
                            mvm?.ShowEgdControlCommand.Execute(p);
                        }
                    }, p => true));
            }
        }

        public RelayCommand ProjectOverviewCommand
        {
            get
            {return _projectOverviewCommand ?? (_projectOverviewCommand = new RelayCommand(() =>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.ProjectOverviewCommand.CanExecute(null) == true))
                    {
                        mvm?.ProjectOverviewCommand.Execute(null);
                    }
                }));
            }
        }

        public RelayCommand StartCommsAllNodesCommand
        {
            get
            {return _startCommsAllNodesCommand ?? (_startCommsAllNodesCommand = new RelayCommand(() =>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.StartCommsAllNodesCommand.CanExecute(null) == true))
                    {
                        mvm?.StartCommsAllNodesCommand.Execute(null);
                    }
                }, () => IsProjectLoaded() && ViewModelLocator.Main.Licensed ));
            }
        }

        public RelayCommand StopCommsAllNodesCommand
        {
            get{return _stopCommsAllNodesCommand ?? (_stopCommsAllNodesCommand = new RelayCommand(() =>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.StopCommsAllNodesCommand.CanExecute(null) == true))
                    {
                        mvm?.StopCommsAllNodesCommand.Execute(null);
                    }
                }, () => IsProjectLoaded() && ViewModelLocator.Main.Licensed));
            }
        }

        public RelayCommand ClearSwitchesAllNodesCommand
        {get{ return _clearSwitchesAllNodesCommand ?? (_clearSwitchesAllNodesCommand = new RelayCommand(() =>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.ClearSwitchesAllNodesCommand.CanExecute(null) == true))
                    {
                        mvm?.ClearSwitchesAllNodesCommand.Execute(null);
                    }
                }, () => IsProjectLoaded() && ViewModelLocator.Main.Licensed));
            }
        }

        public RelayCommand DeleteAllDlogsCommand
        {
            get
            {return _deleteAllDlogsCommand ?? (_deleteAllDlogsCommand = new RelayCommand(() =>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.DeleteAllDlogsCommand.CanExecute(null) == true))
                    {
                        mvm?.DeleteAllDlogsCommand.Execute(null);
                    }
                }, () => IsProjectLoaded() && ViewModelLocator.Main.Licensed));
            }
        }

        public RelayCommand LoadAllNodesCommand
        {
            // Enablement comes entirely from Main's CanProjectLoad and is false when Main is null;
            // there is no license check here.
            get { return _loadAllNodesCommand ?? (_loadAllNodesCommand = new RelayCommand(() =>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.LoadAllNodesCommand.CanExecute(null) == true))
                    {
                        mvm?.LoadAllNodesCommand.Execute(null);
                    }
                }, () => CanProjectLoad())); }
        }

        public RelayCommand UnloadProjectCommand
        {
            // Unloading is allowed while the project is loaded or still loading, but not while
            // Main reports node start threads running.
            get { return _unloadProjectCommand ?? (_unloadProjectCommand = new RelayCommand(() =>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.UnloadProjectCommand.CanExecute(null) == true))
                    {
                        mvm?.UnloadProjectCommand.Execute(null);
                    }
                }, () => IsPrjLoadedOrLoading() && (!IsStartNodesThreadsRunning()) )); } 
        }

        /// <summary>
        /// Sets up the close project command to close the selected project.  The command is disabled when no project is open
        /// or either current task is going on in nVe (starting / stopping nodes) or there aren't any projects.
        /// </summary>
        public RelayCommand CloseProjectCommand
        {
            get
            {
                // Closing needs an open project and no running node start threads. The license is
                // not part of this check.
                return _closeProjectCommand ?? (_closeProjectCommand = new RelayCommand(() =>
                {
                    // The telemetry event is recorded before Main's CanExecute is consulted, so it
                    // is logged even when Main declines the close.
                    Telemetry.GenericEvent("Close project from the project tree");
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.CloseProjectCommand.CanExecute(null) == true))
                    {
                        mvm?.CloseProjectCommand.Execute(null);
                    }
                }, 
                () => IsProjectOpen() && !IsStartNodesThreadsRunning()));
            }
        }

        public RelayCommand CreateRuntimeArchiveCommand => _createRuntimeArchiveCommand ?? (_createRuntimeArchiveCommand = new RelayCommand(() =>
        {
            var mvm = ViewModelLocator.Main;
            if ((mvm?.CreateRuntimeArchiveCommand.CanExecute(null) == true))
            {
                mvm?.CreateRuntimeArchiveCommand.Execute(null);
            }
        }, () => IsProjectOpen() && ViewModelLocator.Main.Licensed));

        /// <summary>
        /// Gated on the license alone; unlike CreateRuntimeArchiveCommand it does not require an
        /// open project.
        /// </summary>
        public RelayCommand ProjectFolderCommand => _projectFolderCommand ?? (_projectFolderCommand = new RelayCommand(() =>
        {
            var mvm = ViewModelLocator.Main;
            if ((mvm?.ProjectFolderCommand.CanExecute(null) == true))
            {
                mvm?.ProjectFolderCommand.Execute(null);
            }
        }, () => ViewModelLocator.Main.Licensed));

        public RelayCommand ZipLogsCommand => _zipLogsCommand ?? (_zipLogsCommand = new RelayCommand(() =>
        {
            var mvm = ViewModelLocator.Main;
            if ((mvm?.ZipLogsCommand.CanExecute(null) == true))
            {
                mvm?.ZipLogsCommand.Execute(null);
            }
        }, () => ViewModelLocator.Main.Licensed));


        public RelayCommand<NodeItem> IOSpreadSheetCommand
        {
            get { return _ioSpreadSheetCommand ?? (_ioSpreadSheetCommand = new RelayCommand<NodeItem>(p =>
                {
                    var mvm = ViewModelLocator.Main;
                    // Forwards to Main's SpreadsheetCommand; the names differ here.
                    if ((mvm?.SpreadsheetCommand.CanExecute(p) == true))
                    {
                        mvm?.SpreadsheetCommand.Execute(p);
                    }
                }, p => true)); }
        }

        public RelayCommand<NodeItem> IPSettingsCommand
        {
            get { return _ipSettingsCommand ?? (_ipSettingsCommand = new RelayCommand<NodeItem>(p =>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.IPSettingsCommand.CanExecute(p) == true))
                    {
                        mvm?.IPSettingsCommand.Execute(p);
                    }
                }, p => true)); }
        }
        public RelayCommand<NodeItem> GoToGAPSelectionCommand
        {
            get { return _goToGAPSelectionCommand ?? (_goToGAPSelectionCommand = new RelayCommand<NodeItem>(p =>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.GoToGAPSelectionCommand.CanExecute(p) == true))
                    {
                        mvm?.GoToGAPSelectionCommand.Execute(p);
                    }
                }, p => true)); }
        }

        public RelayCommand<NodeItem> ShowServerCommand
        {
            get
            {
                // Show, hide and reset-longest-PID all act on the passed node through the service
                // and share the same error handling. Each is enabled only while the project is
                // loaded.
                return _showServerCommand ?? (_showServerCommand = new RelayCommand<NodeItem>(p =>
                {
                    NodeDataService.ShowNodeProc(p,
                        error =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, true);
                            }
                        });
                }, p =>IsProjectLoaded()));
            }
        }

        public RelayCommand<NodeItem> HideServerCommand
        {
            get
            {
                return _hideServerCommand ?? (_hideServerCommand = new RelayCommand<NodeItem>(p =>
                {
                    NodeDataService.HideNodeProc(p,
                        error =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, true);
                            }
                        });
                }, p => IsProjectLoaded()));
            }
        }

        public RelayCommand<NodeItem> ResetLongestPidCommand
        {
            get
            {
                return _resetLongestPidCommand ?? (_resetLongestPidCommand = new RelayCommand<NodeItem>(p =>
                {
                    NodeDataService.ResetLongestPid(p,
                        error =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, true);
                            }
                        });
                }, p => IsProjectLoaded()));
            }
        }

        /// <summary>
        /// This command does not toggle the flag. It enters the mode when OverrideRangesModeOn is
        /// already true and exits when it is false, so whatever changes the flag must do so before
        /// executing. With no selection it does nothing.
        /// </summary>
        public RelayCommand OverrideRangesModeCommand => _overrideRangesModeCommand ?? (_overrideRangesModeCommand = new RelayCommand(() =>
         {
             if (SelectedNodeItem != null)
             {
                 if (OverrideRangesModeOn)
                 {
                     NodeDataService.EnterOverrideRangesMode(SelectedNodeItem.NodeID,
                         error =>
                         {
                             if (error != null)
                             {
                                 NveException.HandleNodeDataException(error, true);
                             }
                         });
                 }
                 else
                 {
                     NodeDataService.ExitOverrideRangesMode(SelectedNodeItem.NodeID,
                         error =>
                         {
                             if (error != null)
                             {
                                 NveException.HandleNodeDataException(error, true);
                             }
                         });
                 }
             }
         }, () => IsNodeDllLoaded && ViewModelLocator.Main.Licensed));

        /// <summary>
        /// Pulls the mode from the service: a result of 1 sets the flag on and any other value sets
        /// it off. With no selection, or no loaded DLL, the flag keeps its previous value.
        /// </summary>
        public void UpdateOverrideRangesCommand()
        {
            if (SelectedNodeItem != null && IsNodeDllLoaded)
            {
                OverrideRangesModeOn = NodeDataService.GetOverrideRangesMode(SelectedNodeItem.NodeID) == 1;
            }
        }

        public RelayCommand<NodeItem> LoadSpreadsheetCommand
        {
            get
            {
                return _loadSpreadsheetCommand ?? (_loadSpreadsheetCommand = new RelayCommand<NodeItem>(p =>
                {
                    // The spreadsheet name is resolved against the folder of the node's XCfg file.
                    // Path.Combine returns the second part unchanged if GetNodeIOXls gives a
                    // rooted path.
                    var ioXls = p.GetNodeIOXls();
                    var info = new FileInfo(p.XCfg);
                    var iofile = new FileInfo(Path.Combine(info.DirectoryName, ioXls));

                    var mvm = ViewModelLocator.Main;
                    // The loadability check comes before any status window is shown, so a refusal
                    // only shows the error and returns.
                    var flag = NodeDataService.CanXlsxLoad(p.NodeID);
                    if(flag == false)
                    {
                        NveException.HandleNodeDataException(new NveException("Couldn't open the spreadsheet. Refer to the LogView for details"), true);
                        return;
                    }
                    
                    // The status window is set up and raised before LoadDIO starts, so it is
                    // visible while the service loads.
                    var csvm = mvm?.CustomStatusViewModel;
                    csvm.StatusMessage = "Spreadsheet is loading";
                    csvm.WindowTitle = "Please Wait ...";
                    mvm?.RaiseCustomStatusShowEvent();
                    NodeDataService.LoadDIO(p.NodeID, iofile.FullName,
                        error =>
                        {
                            if (error != null)
                            {
                                // On error the status window is closed before the error is
                                // handled. The success path does not close it in this class.
                                mvm?.RaiseCustomStatusCloseEvent(true);
                                NveException.HandleNodeDataException(error, true);
                            }
                        });
                }, p => IsProjectLoaded()));
            }
        }

        public RelayCommand<NodeItem> DataLogConfigCommand
        {
            get
            {
                return _dataLogConfigCommand ?? (_dataLogConfigCommand = new RelayCommand<NodeItem>(p =>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.DataLogConfigCommand.CanExecute(p) == true))
                    {
                        mvm?.DataLogConfigCommand.Execute(p);
                    }
                }, p => true));
            }
        }

        public RelayCommand<NodeItem> DataLogStartCommand
        {
            get
            {
                return _dataLogStartCommand ?? (_dataLogStartCommand = new RelayCommand<NodeItem>(p =>
                {

                    // The node's LogDataPath is used as the log destination. Enablement is checked
                    // against the selected node, not against p.
                    NodeDataService.StartDataLog(p.NodeID, p.LogDataPath,
                        error =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, true);
                            }
                        });
                }, p => IsNodeReadyToStartDataLog()));
            }
        }

        public RelayCommand<NodeItem> DataLogStopCommand
        {
            get
            {
                return _dataLogStopCommand ?? (_dataLogStopCommand = new RelayCommand<NodeItem>(p =>
                {
                    // Enabled only while the selected node's data log state is exactly 1.
                    NodeDataService.StopDataLog(p.NodeID,
                        error =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, true);
                            }
                        });
                }, p => IsNodeReadyToStopDataLog()));
            }
        }

        public RelayCommand<NodeItem> DataLogFolderCommand
        {
            get
            {
                // Has no predicate, so it is always enabled on this side.
                return _dataLogFolderCommand ?? (_dataLogFolderCommand = new RelayCommand<NodeItem>(p=>
                {
                    var mvm = ViewModelLocator.Main;
                    if ((mvm?.DataLogFolderCommand.CanExecute(p) == true))
                    {
                        mvm?.DataLogFolderCommand.Execute(p);
                    }
                }));
            }
        }

        public RelayCommand<NodeItem> CommsConfigCommand
        {
            get
            {
                return _commsConfigCommand ?? (_commsConfigCommand = new RelayCommand<NodeItem>(p =>
                {
                    var mvm = ViewModelLocator.Main;
                    // Forwards to Main's PortSetConfigCommand, the same target as
                    // PortSetConfigCommand above.
                    if ((mvm?.PortSetConfigCommand.CanExecute(p) == true))
                    {
                        mvm?.PortSetConfigCommand.Execute(p);
                    }
                }, p => true));
            }
        }

        /// <summary>
        /// Call the method to run Start All on modbus and Servlink,only for Model nodes
        /// </summary>
        public RelayCommand<NodeItem> StartAllCommand
        {
            get
            {
                // The command has no predicate. IsAllModbusStartEnabled, computed by CanStartAll,
                // is a separate property and does not gate this command.
                return _startAllCommand ?? (_startAllCommand = new RelayCommand<NodeItem>(p =>
                {
                    // A null node returns silently instead of calling the service.
                    if (p == null)
                    {
                        return;
                    }
                    NodeDataService.StartAllComs(p.NodeID,
                        error =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, true);
                            }
                        });
                }));

            }
        }

        /// <summary>
        /// Call the method to run Stop All on modbus and Servlink,only for Model nodes
        /// </summary>
        public RelayCommand<NodeItem> StopAllCommand
        {
            get
            {
                // Likewise has no predicate and is independent of IsAllModbusStopEnabled.
                return _stopAllCommand ?? (_stopAllCommand = new RelayCommand<NodeItem>(p =>
                {
                    if (p == null)
                    {
                        return;
                    }
                    NodeDataService.StopAllComs(p.NodeID,
                        error =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, true);
                            }
                       });
                }));
            }
        }

        public RelayCommand SerialAnalyzerModeCommand
        {

            get
            {

                // Works like OverrideRangesModeCommand: the current SerialAnalyzerModeOn value
                // decides enter or exit. Its predicate checks only IsNodeDllLoaded, with no
                // license condition.
                return _serialAnalyzerModeCommand ?? (_serialAnalyzerModeCommand = new RelayCommand(() =>
                 {
                     if (SelectedNodeItem != null)
                     {
                         if (SerialAnalyzerModeOn)
                         {
                             NodeDataService.EnterSerialAnalyzerMode(SelectedNodeItem.NodeID,
                                 error =>
                                 {
                                     if (error != null)
                                     {
                                         NveException.HandleNodeDataException(error, true);
                                     }
                                 });
                         }
                         else
                         {
                             NodeDataService.ExitSerialAnalyzerMode(SelectedNodeItem.NodeID,
                                 error =>
                                 {
                                     if (error != null)
                                     {
                                         NveException.HandleNodeDataException(error, true);
                                     }
                                 });
                         }
                     }
                 }, () => IsNodeDllLoaded));
            }

        }

        /// <summary>
        /// Sets the flag on only when the service returns 1. Without a selection or a loaded DLL,
        /// the flag is left as it was.
        /// </summary>
        public void UpdateSerialAnalyzerStateCommand()
        {
            if (SelectedNodeItem != null && IsNodeDllLoaded)
            {
                SerialAnalyzerModeOn = NodeDataService.GetSerialAnalyzerState(SelectedNodeItem.NodeID) == 1;
            }
        }

        #endregion

        #region public members

        public NodeItem SelectedNodeItem
        {
            get { return _selectedNodeItem; }
            set
            {
                // Reference equality means reassigning the same NodeItem does nothing at all,
                // including no flag refresh.
                if(ReferenceEquals(_selectedNodeItem,value))
                {
                    return;
                }
                _selectedNodeItem = value;
                if(_selectedNodeItem != null)
                {
                    var mvm = ViewModelLocator.Main;
                    if(mvm != null)
                    {
                        // Main's SelectedNID follows the tree only for nodes whose server status
                        // is CONNECTED or HEARTBEAT. Selecting any other node leaves Main's
                        // previous SelectedNID in place.
                        if(SelectedNodeItem.NodeServerStatus == NdMsg.EStatus.CONNECTED || SelectedNodeItem.NodeServerStatus == NdMsg.EStatus.HEARTBEAT)
                        {
                            mvm.SelectedNID = SelectedNodeItem.NodeID;
                        }
                    }

                    // The Start/Stop All flags are recomputed only for MODEL nodes. Selecting
                    // another node type, or null, leaves them at their last values.
                    if((SelectedNodeItem.NodeType == EvwNodeType.MODEL))
                    {
                        CanStartAll();
                        CanStopAll();
                    }
                }

                // Raised after the flag updates, so listeners see the new selection with flags
                // already computed for MODEL nodes.
                OnPropertyChanged("SelectedNodeItem"); 
            }
        
        }

        public EvwNodeType NodeType
        {
            get { return _nodeType; }
            set
            {
                // Skips the change notification when the value is unchanged.
                if (_nodeType == value)
                    return;
                _nodeType = value;
                    OnPropertyChanged("NodeType");
            }
        }

        /// <summary>
        /// Read-only reference to the backing collection. Callers see the Project setter's changes
        /// through the collection's own notifications.
        /// </summary>
        public ObservableCollection<ProjectViewModel> Projects
        {
            get
            {
                return _projects;
            }
        }

        public ProjectViewModel Project
        {
            get
            {
                return _project;
            }
            set
            {
                // Raises no PropertyChanged for Project itself; the tree observes Projects
                // instead.
                if(ReferenceEquals(_project, value))
                {
                    return;
                }
                _project = value;
                // The collection is cleared and refilled with the new project, so it never holds
                // more than one item. Assigning null leaves a single null entry rather than an
                // empty collection.
                _projects.Clear();
                _projects.Add(_project);
            }
        
        }

        public string ProjectTitle
        {
            get { return _projectTitle; }
            set
            {
                // String == compares values, so setting identical text raises nothing.
                if (_projectTitle == value) return;
                _projectTitle = value; 
                OnPropertyChanged("ProjectTitle");
            }
          
        }

        public string ProjectDescription
        {
            get { return _projectDescription; }
            set
            {
                // Also overwritten by UpdateAllNodeDescriptions whenever a project is present.
                if (_projectDescription == value) return;
                _projectDescription = value; 
                OnPropertyChanged("ProjectDescription");
            }

        }

        //Signal when "Start All" is enabled
        public bool IsAllModbusStartEnabled
        {
            get { return _isAllModbusStartEnabled; }
            set
            {
                // Notifies only on an actual change, so repeated calls to CanStartAll do not flood
                // the view.
                if (value != _isAllModbusStartEnabled)
                {
                    _isAllModbusStartEnabled = value;
                    OnPropertyChanged("IsAllModbusStartEnabled");
                }
            }
        }

        // Signal when "Stop All" is enabled
        public bool IsAllModbusStopEnabled
        {
            get
            {
                return _isAllModbusStopEnabled;
            }
            set
            {
                // Same change-only notification, driven by CanStopAll.
                if(value != _isAllModbusStopEnabled)
                {
                    _isAllModbusStopEnabled = value;
                    OnPropertyChanged("IsAllModbusStopEnabled");
                }
            }
        }

        public bool SerialAnalyzerModeOn
        {
            get { return _serialAnalyzerModeOn; }
            set
            {
                // Set both by UpdateSerialAnalyzerStateCommand and by anything bound to it;
                // SerialAnalyzerModeCommand reads it at execute time.
                if (_serialAnalyzerModeOn == value) return;
                _serialAnalyzerModeOn = value; 
                OnPropertyChanged("SerialAnalyzerModeOn");
            }
        }

        public bool OverrideRangesModeOn
        {
            get { return _overrideRangesModeOn; }
            set
            {
                if (_overrideRangesModeOn == value) return;
                _overrideRangesModeOn = value;
                OnPropertyChanged("OverrideRangesModeOn");
            }
        }

        #endregion

        #region public calls


        ///<summary>
        /// Change Node Order of nodes to support drag and drop
        /// new updated configuration file will be created and reloaded the Project
        /// </summary>

        public void ChangeNodeOrder(NodeItemViewModel nvmDragged, NodeItemViewModel nvmDropped)
        {
            // if any of parameters is null then return
            if ((null == nvmDragged) || (null == nvmDropped) || (null == nvmDragged.Node) || (null == nvmDropped.Node))
                return;

            // Only after all four references are non-null are the node models taken out of the
            // view models.
            var nmDragged = nvmDragged.Node;
            var nmDropped = nvmDropped.Node;

            // if dragged over the same node return
            uint dragged = nmDragged.NodeID;
            uint dropped = nmDropped.NodeID;

            // Dropping a node onto itself leaves the configuration untouched.
            if (dropped == dragged)
                return;

            // change the configuration
            if (ConfigDataService.ChangeNodeOrder((int)nmDragged.NodeID, (int)nmDropped.NodeID))
            {
                
                // Runs only when ChangeNodeOrder reports success; a false result changes nothing
                // and reloads nothing. Node IDs are cast from uint to int for the config service.
                ConfigDataService.ResetProjectNodes(
                    error =>
                    {
                        if (error != null)
                        {
                            // The clear and reload below still run after an error is reported, so
                            // the tree is rebuilt either way.
                            NveException.HandleCfgDataException(error, true);
                        }
                        // clear the treeview
                        ClearTreeView();
                        // Clearing first leaves Project null, so a failed or empty GetProject in
                        // the reload leaves it null.
                        ReLoadTreeView();
                        // Project is expanded straight after the reload, but only when
                        // ReLoadTreeView's GetProject callback has assigned a project before
                        // this line runs.
                        if (Project != null)
                        {
                            Project.IsExpanded = true;
                        }
                    });
            }
        }

        /// <summary>
        /// Reload the TreeView base on project information
        /// </summary>
        public void ReLoadTreeView()
        {
            // A callback error or a null item leaves the current Project, title and description
            // unchanged, with no message. The selection is cleared once GetProject returns,
            // whether or not the callback has run by then.
            ConfigDataService.GetProject(
              (item, error) =>
              {
                  if (error != null)
                  {
                      return;
                  }

                  // A new ProjectViewModel is built from the returned item and the config service,
                  // and assigning it replaces the single entry in Projects.
                  if (item != null)
                  {
                      // create the project
                      Project = new ProjectViewModel(item, ConfigDataService);

                      // setup the project title and description
                      ProjectTitle = item.Name;
                      // This value is replaced straight away by UpdateAllNodeDescriptions with
                      // Project.NodeDescription, since Project was just set.
                      ProjectDescription = item.Description;

                      // update child elements
                      UpdateAllNodeDescriptions();
                  }
              });

            // set the selection to null
            SelectedNodeItem = null;
        }

        public void ClearTreeView()
        {
            // Goes through the Project setter, so Projects ends up holding one null entry.
            Project = null;
        }

        public void UpdateAllNodeDescriptions()
        {
            // Without a project, nothing is updated and ProjectDescription keeps its value.
            if (Project != null)
            {
                Project.UpdateNodeDescription();
                ProjectDescription = Project.NodeDescription;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// The IsRegistered check keeps a second call from registering the same recipient and
        /// message type again, which WeakReferenceMessenger does not allow. The messenger holds
        /// this instance only weakly.
        /// </summary>
        private void InitMainTreeView()
        {
            // Monitor changes to connection status
            if(!WeakReferenceMessenger.Default.IsRegistered<NotificationMessage<ConnectionNotification>>(this))
            {
                WeakReferenceMessenger.Default.Register<NotificationMessage<ConnectionNotification>>(this,(r, nm) =>
                {
                    // Only notifications named serverstatus are handled; others are ignored.
                    if(nm.Notification=="serverstatus")
                    {
                        // A null Target means the message applies to every recipient. A non-null
                        // Target other than this instance is skipped.
                        if ((nm.Target != null) && (!ReferenceEquals(nm.Target, this)))
                        {
                            // not the target of any actions
                            return;
                        }
                        //search for node that is in the message
                        NodeItem node = GetNodeItemByID(nm.Content.NodeID);
                        // Status for a node ID that is not in the current project, or arriving
                        // when there is no project, is dropped.
                        if(node == null)
                            return;

                        // update the node status with the one from the message
                        node.NodeServerStatus = (NdMsg.EStatus)nm.Content.NodeStatus;
                    }
                });
            }
        }
        
        public NodeItem GetNodeItemByID(uint nid)
        {
            // Returns null when there is no project; otherwise the lookup is delegated to
            // ProjectViewModel.
            return Project?.GetNodeItemByNodeID(nid);
        }

        private bool IsNodeReadyToStartDataLog()
        {
            if (SelectedNodeItem == null) return false;
            // Any data log state other than 1 counts as not logging. For example, 0 allows a start
            // and 1 blocks it.
            return IsNodeDllLoaded && (NodeDataService.GetDataLogState(_selectedNodeItem.NodeID) != 1 );
        }

        private bool IsNodeReadyToStopDataLog()
        {
            if (SelectedNodeItem == null) return false;
            // The exact complement of the start check for the same node: stop is allowed only when
            // the state is 1 and the DLL is loaded.
            return IsNodeDllLoaded && (NodeDataService.GetDataLogState(_selectedNodeItem.NodeID) == 1);
        }
        #endregion

        #region View Model Locator helper methods
        /// <summary>
        /// These helpers return false when Main is null, which disables every command that uses
        /// them.
        /// </summary>
        private static bool IsStartNodesThreadsRunning() => ViewModelLocator.Main?.IsStartNodesThreadsRunning() ?? false;
        private static bool IsPrjLoadedOrLoading() => ViewModelLocator.Main?.IsProjectLoadedOrLoading() ?? false;
        private static bool CanProjectLoad() => ViewModelLocator.Main?.CanProjectLoad() ?? false;
        private static bool IsProjectLoaded() => ViewModelLocator.Main?.IsProjectLoaded ?? false;

        public bool IsNodeDllLoaded
        {
            get
            {
                if (SelectedNodeItem == null) return false;
                // Only MODEL and CONTROL nodes have a DLL state; any other node type is reported
                // as not loaded.
                if ((SelectedNodeItem.NodeType != EvwNodeType.MODEL) && (SelectedNodeItem.NodeType != EvwNodeType.CONTROL)) return false;
                return ViewModelLocator.Main?.IsNodeDllLoaded(SelectedNodeItem.NodeID) ?? false;
            }
        }
            
        public bool IsNodeDllUnloaded
        {
            get
            {
                if (Projects.Count == 0 || SelectedNodeItem == null) return false;  // nothing to select yet
                // Main's unloaded query is asked directly, not inferred from the loaded query.
                // Both properties can therefore be false at once, as they are for other node
                // types.
                if ((SelectedNodeItem.NodeType != EvwNodeType.MODEL) && (SelectedNodeItem.NodeType != EvwNodeType.CONTROL)) return false; //node is presumably loaded
                return ViewModelLocator.Main?.IsNodeDllUnloaded(SelectedNodeItem.NodeID) ?? false;
            }
        }

        /// <summary>
        /// All nodes in project are loaded so command can execute
        /// but I have to be a "normal" model node
        /// </summary>
        public bool ICanUnload
        {
            get
            {
                // Unloading is refused without a project or selection, for non-MODEL nodes, and
                // when Main does not report the selected node's DLL loaded.
                if (Projects.Count == 0 || SelectedNodeItem == null) return false;
                if (SelectedNodeItem.NodeType != EvwNodeType.MODEL) return false;
                if (ViewModelLocator.Main?.IsNodeDllLoaded(SelectedNodeItem.NodeID) != true) return false;
                var pvm = Projects[0];
                // The project is read from the single entry in Projects rather than from the
                // Project property.
                var prj = pvm.ProjectInfo;

                // Don't unload if there is only one node
                if (prj.NodeItems.Count == 1) return false;
                // CONTROL and other non-MODEL nodes are skipped. For example, with MODEL nodes A
                // (selected) and B plus one CONTROL node, the result is true if B's load status is
                // 1 and false if it is anything else.
                foreach (var node in prj.NodeItems)
                {
                    if(SelectedNodeItem.NodeID == node.NodeID) continue; // on to the next

                    // If another MODEL isn't loaded, we can't unload
                    if (node.NodeType == EvwNodeType.MODEL)
                        if (NodeDataService.GetDllLoadStatus(node.NodeID) != 1)
                            return false;
                }
                return true;
            }

        }
        /// <summary>
        /// Checks every MODEL and CONTROL node in the project for a load status of exactly 1 and
        /// ignores other types. A project with no nodes returns true; nothing in this class reads
        /// the property.
        /// </summary>
        public bool AreAllNodesLoaded
        {
            get
            {
                if (Projects.Count == 0)return false; //nothing to select yet
                var pvm = Projects[0];
                var prj = pvm.ProjectInfo;

                foreach (var node in prj.NodeItems)
                {
                    if ((node.NodeType == EvwNodeType.MODEL) || (node.NodeType == EvwNodeType.CONTROL))
                    {
                        if (NodeDataService.GetDllLoadStatus(node.NodeID) != 1) return false;
                    }
                }
                return true;
            }

        }

        /// <summary>
        /// Unlike the helpers above, this asks MainViewModel statically rather than going through
        /// ViewModelLocator.Main.
        /// </summary>
        private static bool IsProjectOpen() => MainViewModel.IsProjectOpen();
        #endregion
    }
}
