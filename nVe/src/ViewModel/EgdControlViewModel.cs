/*
 * Backs one node's EGD control page. Setting Node copies that node's EGD settings into bindable
 * properties and works out the spreadsheet's full and relative paths, both based on the node's
 * XCfg folder. InitWorkspace needs Node to be set first. It fetches configuration info and starts
 * a one-second DispatcherTimer whose ticks pull producer and consumer status into the status
 * properties. SaveCommand writes the edited values back into the node, passes the node to
 * ConfigDataService, asks NodeDataService to re-read the definition, and then refreshes the
 * configuration info. OnDispose stops the timer.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using nVe.DataServices;
using nVe.Notifications;
using nVe.Utility;
using nVe.Utils;
using nVe.ViewModel.Dialogs;

namespace nVe.ViewModel
{
    public class EgdControlViewModel : WorkspaceViewModel
    {
        private readonly INodeDataService NodeDataService;
        private readonly IConfigDataService ConfigDataService;
        private readonly IDialogService DialogService;
        /// <summary>
        /// Created by StartModelTimer and set back to null by StopModelTimer; InitWorkspace treats
        /// null as "no polling running" so it never starts a second timer.
        /// </summary>
        private DispatcherTimer modelUpdateTimer;

        // Commands
        private RelayCommand _browseEgdDefinitionCommand;
        private RelayCommand _saveCommand;
        private RelayCommand _showHelpCommand;

        // Properties
        //
        private NodeItem _node;
        private bool _nodeStartComs;
        private string _nodeConfigFile = string.Empty;
        private string _nodeConfigFolder = string.Empty;
        private string _nodeEgdDefinition = string.Empty;
        /// <summary>
        /// Filled once in the constructor and exposed read-only, so views bind to one collection
        /// instance for the page's lifetime.
        /// </summary>
        private readonly ObservableCollection<string> _ipAddresses = new ObservableCollection<string>();
        private string _nodeIP = string.Empty;
        private int _nodeRate;
        private int _nodeConsTimeout;
        private string _nodeProdID = "";
        private string _nodeConsID = "";
        private string _nodeProdIP = string.Empty;
        private int _nodeConsExecNum;
        private int _nodeProdExecNum;

        // EGD view data
        private string _nodeEgdDefinitionFullPath = string.Empty;
        /// <summary>
        /// The status fields start with placeholder values such as "OFF", "FALSE" and an OK flag of
        /// true, which the view shows until the first tick or the first control-info callback
        /// replaces them.
        /// </summary>
        private string _nodeProducerStatus = "OFF";
        private bool _nodeProducerStatusOK = true;
        private string _nodeConsumerStatus = "OFF";
        private bool _nodeConsumerStatusOK = true;
        private string _nodeConfigStatus = "FALSE";
        private bool _nodeTimeSync;
        private int _nodeProducerRate;
        private string _nodeProducerTime;
        private string _nodeConsumerTime;
        private int _nodeConsumerRate;

        public EgdControlViewModel(IConfigDataService cfgDataService, INodeDataService nodeDataService, IDialogService dlgService)
        {
            NodeDataService = nodeDataService;
            ConfigDataService = cfgDataService;
            DialogService = dlgService;

            // The list is cleared before filling. If ConfigDataService is null or GetAvailableIPs
            // returns null, the null-conditional calls leave it empty rather than throwing.
            IPAddresses.Clear();
            var ips = ConfigDataService?.GetAvailableIPs();
            // ToList makes a List so its ForEach can add each address to the observable
            // collection, raising one change notification per entry.
            ips?.ToList().ForEach(IPAddresses.Add);
        }

        private void StartModelTimer(int msec)
        {
            VLog($"START egd control diagnostics view udpate timer ");
            // A new timer and Tick subscription are made on each start. Pairing every start with
            // StopModelTimer avoids two timers polling at once.
            modelUpdateTimer = new DispatcherTimer();
            modelUpdateTimer.Tick += ModelUpdateTimer_Tick;
            // TimeSpan takes days, hours, minutes, seconds and milliseconds, so InitWorkspace's
            // value of 1000 gives one tick per second.
            modelUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, msec);
            modelUpdateTimer.Start();
            // Node must already be set here. A server status of NOT_CONNECTED or FAILED_TO_CONNECT
            // is only logged; the timer still runs and its ticks report failures through the error
            // path.
            if ((Node.NodeServerStatus == NdMsg.EStatus.NOT_CONNECTED) || (Node.NodeServerStatus == NdMsg.EStatus.FAILED_TO_CONNECT))
            {
                VLog($"Egd control diagnostics view is not connected");
            }
        }

        public void StopModelTimer()
        {
            VLog($"STOP egd control diagnostics view udpate timer ");
            // Can be called when no timer exists, because the null-conditional skips Stop.
            // Clearing the field lets a later InitWorkspace start polling again.
            modelUpdateTimer?.Stop();
            modelUpdateTimer = null;
        }

        /// <summary> Diagnostics model ie VM_* variables timer tick event </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModelUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Each tick asks for the current node's status, so _node must be non-null. The
            // callback copies the results into properties whose setters raise change notifications
            // only when a value actually differs.
            NodeDataService?.GetEgdStatus(_node.NodeID,
                (producerStatus, producerStatusError, consumerStatus, consumerStatusError, producerTime, consumerTime, consumerRateMs, error) =>
                {
                    // On error, every status field gets a fixed failure state: "FAILED", a zero
                    // time, false OK flags and a consumer rate of -1. Repeated failing ticks then
                    // cause no further notifications.
                    if (error != null)
                    {
                        NveException.HandleNodeDataException(error);

                        NodeProducerStatus = "FAILED";
                        NodeConsumerStatus = "FAILED";

                        NodeProducerTime = "00:00:00";
                        NodeConsumerTime = "00:00:00";

                        NodeProducerStatusOK = false;
                        NodeConsumerStatusOK = false;

                        NodeConsumerRate = -1;
                        return;
                    }

                    NodeProducerStatus = producerStatus;
                    NodeConsumerStatus = consumerStatus;

                    NodeProducerTime = producerTime;
                    NodeConsumerTime = consumerTime;

                    // The service reports error flags, while the view binds OK flags, so each flag
                    // is inverted; producerStatusError true gives NodeProducerStatusOK false.
                    NodeProducerStatusOK = !producerStatusError;
                    NodeConsumerStatusOK = !consumerStatusError;

                    NodeConsumerRate = consumerRateMs;
                });
        }

        // EGD Page Button Commands
        public RelayCommand BrowseEgdDefinitionCommand
        {
            get
            {
                return _browseEgdDefinitionCommand ?? (_browseEgdDefinitionCommand = new RelayCommand(() =>
                {
                    // The dialog's starting folder is picked in order: first the folder of an
                    // existing chosen spreadsheet, otherwise a folder derived from the XCfg path,
                    // otherwise the full path text as it stands.
                    string dirName = NodeEgdDefinitionFullPath;
                    if (File.Exists(NodeEgdDefinitionFullPath))
                    {
                        dirName = Path.GetDirectoryName(NodeEgdDefinitionFullPath);
                    }
                    else
                    {
                        try
                        {
                            // DirectoryInfo treats the XCfg file name as one more directory level.
                            // For "C:\P\a\b\c\node.xcfg", the three Parent calls give "C:\P\a",
                            // which is two folders above the file's own folder.
                            DirectoryInfo dir = new DirectoryInfo(NodeConfigFile);
                            dirName = dir.Parent.Parent.Parent.FullName;
                        }
                        catch { }
                    }

                    OpenFileDialogSettings dialogSettings = new OpenFileDialogSettings
                    {
                        Title = "Select EGD Definition Spreadsheet",
                        InitialDirectory = dirName,
                        Filter = "Spreadsheet (*.xlsx)|*.xlsx",
                        CheckFileExists = true,

                    };
                    // Only an explicit true result means a file was picked. A cancelled or null
                    // result leaves both path properties unchanged.
                    bool? success = DialogService.ShowOpenFileDialog(this, dialogSettings);

                    if (success == true)
                    {
                        // Assigning through the property raises its change notification, and its
                        // setter also derives NodeEgdDefinition from the XCfg folder.
                        NodeEgdDefinitionFullPath = dialogSettings.FileName;

                        // Path in this app is always relative, so convert
                        FileInfo dir = new FileInfo(NodeConfigFile);
                        // The base passed to ConvertFullToRelative is the XCfg file's folder with
                        // a directory separator appended, so the stored definition is relative to
                        // where the XCfg file lives.
                        NodeEgdDefinition =
                            NetSimUtils.ConvertFullToRelative(NodeEgdDefinitionFullPath, dir.DirectoryName + Path.DirectorySeparatorChar);
                    }

                }));
            }
        }

        public RelayCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new RelayCommand(() =>
                {
                    // First check if the file exists and perhaps just a warning
                    MainViewModel app = ViewModelLocator.Main;
                    // The missing-file prompt appears only when a full path has been entered. An
                    // empty path saves without asking, and a null main view model counts as "yes"
                    // through the ?? true fallback.
                    if (!String.IsNullOrEmpty(NodeEgdDefinitionFullPath) && !File.Exists(NodeEgdDefinitionFullPath))
                    {
                        bool doIt = app?.ShowYesNoDialog("File Error?",
                            $"EGD configuration file {NodeEgdDefinitionFullPath} does not exist. Save anyway?",
                            DIALOG_ICON.Default) ?? true;
                        if (!doIt) return;
                    }

                    // The check uses the edited definition path, because the edited values are
                    // copied into the node only further down.
                    if (app?.IsProjectLoaded == true || app?.IsProjectLoadedOrLoading() == true)
                    {
                        // Only an explicit false from CanIoDefinitionLoad blocks the save. The
                        // path checked is the edited relative definition joined to the node's
                        // config path.
                        if (app?.CanIoDefinitionLoad(Node.GetConfigPath().CombinePathClean(NodeEgdDefinition), Node.NodeName) == false)
                        {
                            // Cannot update as errors in a running project
                            app?.ShowOkDialog("Save EGD Model Node Properties", $"Cannot save these settings while running due to an error", DIALOG_ICON.Error);
                            return;
                        }
                    }

                    // The edited values are written into the node before UpdateNode so the service
                    // receives the new settings. NodeStartComs and NodeTimeSync are not copied
                    // back here.
                    _node.SetNodeEgdDefinition(NodeEgdDefinition);
                    _node.SetNodeIP(NodeIP);
                    _node.SetNodeRate(NodeRate);
                    _node.SetNodeConsTimeout(NodeConsTimeout);
                    _node.SetNodeProdID(NodeProdID);
                    _node.SetNodeConsID(NodeConsID);
                    _node.SetNodeControlIP(NodeControlIP);
                    // Errors come back through the callback and go to HandleCfgDataException. The
                    // steps below still run whether or not an error was reported.
                    ConfigDataService.UpdateNode(Node, (error) =>
                    {
                        if (error != null)
                        {
                            NveException.HandleCfgDataException(error);
                        }
                    });

                    // Update model XCfg file, and reload the definition spreadsheet for this node
                    NodeDataService.ReadEgdDefinition(Node.NodeID);

                    // After the definition is re-read, the config status, exchange IDs and
                    // producer rate are fetched again so the page reflects the saved settings. On
                    // error, only NodeConfigStatus changes, to "FAILED".
                    NodeDataService?.GetEgdControlInfo(_node.NodeID,
                        (configStatus, producerExchangeID, consumerExchangeID, producerRateMs, configUpdated, error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error);
                                NodeConfigStatus = "FAILED";
                                return;
                            }

                            NodeConfigStatus = configStatus;

                            NodeProdExecNum = producerExchangeID;
                            NodeConsExecNum = consumerExchangeID;
                            NodeProducerRate = producerRateMs;
                        });

                }));
            }
        }

        public RelayCommand ShowHelpCommand
        {
            get
            {
                return _showHelpCommand ?? (_showHelpCommand = new RelayCommand(() =>
                {
                    MainViewModel mainVM = ViewModelLocator.Main;
                    // The help page is opened only when the main view model exists and its help
                    // command reports that it can execute; otherwise the command does nothing.
                    if (mainVM?.ShowHelpHtmlCommand.CanExecute(null) == true)
                       mainVM.ShowHelpHtmlCommand.Execute("EGD Control Node.html");
                }));
            }
        }
        // Properties for page
        public NodeItem Node
        {
            get => _node;
            set
            {
                // A null node or the node already held is ignored, so assigning the same node
                // again does not reload its values into the properties.
                if (value == null || _node == value)
                {
                    return;
                }

                _node = value;

                // NodeConfigFile has to be set before the full path is derived below, because the
                // NodeEgdDefinitionFullPath setter reads it to build the relative path.
                NodeConfigFile = _node.XCfg;
                NodeID = _node.NodeID;
                NodeEgdDefinition = _node.GetNodeEgdDefinition();
                NodeStartComs = _node.GetNodeStartComs();
                NodeIP = _node.GetNodeIP();
                NodeRate = _node.GetNodeRate();
                NodeConsTimeout = _node.GetNodeConsTimeout();
                NodeProdID = _node.GetNodeProdID();
                NodeConsID = _node.GetNodeConsID();
                NodeControlIP = _node.GetNodeControlIP();
                NodeTimeSync = _node.GetNodeTimeSync();

                // Set the folder
                FileInfo dir = new FileInfo(NodeConfigFile);
                // NodeConfigFolder is the XCfg file's directory and is the base used to resolve
                // the relative definition path.
                NodeConfigFolder = dir.DirectoryName;


                // Set full path for spreadsheet from the relative path used
                if (String.IsNullOrEmpty(NodeEgdDefinition))
                {
                    NodeEgdDefinitionFullPath = String.Empty;
                } 
                else
                {
                    // Combine full path to XCfg directory folder, ensures path uses backslash
                    FileInfo def = new FileInfo(Path.Combine(NodeConfigFolder, NodeEgdDefinition));
                    NodeEgdDefinitionFullPath = def.FullName;
                }
          
                // Update view with possibly modified path name
                NodeEgdDefinition = _node.GetNodeEgdDefinition();

                // Raised only after all the derived properties have been updated, so bindings on
                // Node see a consistent page.
                OnPropertyChanged("Node");
            }
        }

        public string NodeEgdDefinitionFullPath
        {
            get => _nodeEgdDefinitionFullPath;
            set
            {
                // Null is ignored but an empty string is accepted; it clears the relative
                // definition to "" without touching the file system.
                if (value == null || _nodeEgdDefinitionFullPath == value)
                {
                    return;
                }

                _nodeEgdDefinitionFullPath = value;

                // Convert full path to a relative path under XCfg directory folder
                if (_nodeEgdDefinitionFullPath.Length == 0)
                {
                    NodeEgdDefinition = "";
                } 
                else
                {
                    // The relative path is calculated against the directory of NodeConfigFile, so
                    // that property must already hold the node's XCfg path.
                    FileInfo dir = new FileInfo(NodeConfigFile);
                    NodeEgdDefinition =
                        NetSimUtils.ConvertFullToRelative(_nodeEgdDefinitionFullPath, dir.DirectoryName + Path.DirectorySeparatorChar);
                }
        

                // Change notification for the full path is raised after NodeEgdDefinition has been
                // updated, so both values agree when listeners react.
                OnPropertyChanged("NodeEgdDefinitionFullPath");
            }
        }

        public bool NodeStartComs
        {
            get => _nodeStartComs;
            set
            {
                // Like every property setter below, this returns early on an equal value, so
                // bindings are notified only on a real change.
                if (_nodeStartComs == value)
                {
                    return;
                }

                _nodeStartComs = value;

                OnPropertyChanged("NodeStartComs");
            }
        }

        public string NodeConfigFile
        {
            get => _nodeConfigFile;
            set
            {
                if (_nodeConfigFile == value)
                {
                    return;
                }

                _nodeConfigFile = value;

                OnPropertyChanged("NodeConfigFile");
            }
        }

       
        public string NodeConfigFolder
        {
            get => _nodeConfigFolder;
            set
            {
                if (_nodeConfigFolder == value)
                {
                    return;
                }

                _nodeConfigFolder = value;

                OnPropertyChanged("NodeConfigFolder");
            }
        }

        public string NodeEgdDefinition
        {
            get => _nodeEgdDefinition;
            set
            {
                if (_nodeEgdDefinition == value)
                {
                    return;
                }

                _nodeEgdDefinition = value;

                OnPropertyChanged("NodeEgdDefinition");
            }
        }

        /// <summary>
        /// Expression-bodied getter over the readonly field; callers change the contents, never the
        /// instance.
        /// </summary>
        public ObservableCollection<string> IPAddresses => _ipAddresses;

        public string NodeIP
        {
            get => _nodeIP;
            set
            {
                if (_nodeIP == value)
                {
                    return;
                }

                _nodeIP = value;

                OnPropertyChanged("NodeIP");
            }
        }

        public int NodeRate
        {
            get => _nodeRate;
            set
            {
                if (_nodeRate == value)
                {
                    return;
                }

                _nodeRate = value;

                OnPropertyChanged("NodeRate");
            }
        }

        public int NodeConsTimeout
        {
            get => _nodeConsTimeout;
            set
            {
                if (_nodeConsTimeout == value)
                {
                    return;
                }

                _nodeConsTimeout = value;

                OnPropertyChanged("NodeConsTimeout");
            }
        }

        public string NodeProdID
        {
            get => _nodeProdID;
            set
            {
                if (_nodeProdID == value)
                {
                    return;
                }

                _nodeProdID = value;

                OnPropertyChanged("NodeProdID");
            }
        }
        public string NodeConsID
        {
            get => _nodeConsID;
            set
            {
                if (_nodeConsID == value)
                {
                    return;
                }

                _nodeConsID = value;

                OnPropertyChanged("NodeConsID");
            }
        }

        /// <summary>
        /// Backed by _nodeProdIP, while its notification uses the name NodeControlIP, which is what
        /// bindings must use.
        /// </summary>
        public string NodeControlIP
        {
            get => _nodeProdIP;
            set
            {
                if (_nodeProdIP == value)
                {
                    return;
                }

                _nodeProdIP = value;

                OnPropertyChanged("NodeControlIP");
            }
        }

        public int NodeConsExecNum
        {
            get => _nodeConsExecNum;
            set
            {
                if (_nodeConsExecNum == value)
                {
                    return;
                }

                _nodeConsExecNum = value;

                OnPropertyChanged("NodeConsExecNum");
            }
        }

        public int NodeProdExecNum
        {
            get => _nodeProdExecNum;
            set
            {
                if (_nodeProdExecNum == value)
                {
                    return;
                }

                _nodeProdExecNum = value;

                OnPropertyChanged("NodeProdExecNum");
            }
        }
        
        public bool NodeTimeSync
        {
            get => _nodeTimeSync;
            set
            {
                if (_nodeTimeSync == value)
                {
                    return;
                }

                _nodeTimeSync = value;

                OnPropertyChanged("NodeTimeSync");
            }
        }
        public int NodeProducerRate
        {
            get => _nodeProducerRate;
            set
            {
                if (_nodeProducerRate == value)
                {
                    return;
                }

                _nodeProducerRate = value;

                OnPropertyChanged("NodeProducerRate");
            }
        }

        public string NodeProducerStatus
        {
            get => _nodeProducerStatus;
            set
            {
                if (_nodeProducerStatus == value)
                {
                    return;
                }

                _nodeProducerStatus = value;

                OnPropertyChanged("NodeProducerStatus");
            }
        }

        public bool NodeProducerStatusOK
        {
            get => _nodeProducerStatusOK;
            set
            {
                if (_nodeProducerStatusOK == value)
                {
                    return;
                }

                _nodeProducerStatusOK = value;

                OnPropertyChanged("NodeProducerStatusOK");
            }
        }

        public string NodeProducerTime
        {
            get => _nodeProducerTime;
            set
            {
                if (_nodeProducerTime == value)
                {
                    return;
                }

                _nodeProducerTime = value;

                OnPropertyChanged("NodeProducerTime");
            }
        }

        public string NodeConsumerStatus
        {
            get => _nodeConsumerStatus;
            set
            {
                if (_nodeConsumerStatus == value)
                {
                    return;
                }

                _nodeConsumerStatus = value;

                OnPropertyChanged("NodeConsumerStatus");
            }
        }
        public bool NodeConsumerStatusOK
        {
            get => _nodeConsumerStatusOK;
            set
            {
                if (_nodeConsumerStatusOK == value)
                {
                    return;
                }

                _nodeConsumerStatusOK = value;

                OnPropertyChanged("NodeConsumerStatusOK");
            }
        }

        public string NodeConsumerTime
        {
            get => _nodeConsumerTime;
            set
            {
                if (_nodeConsumerTime == value)
                {
                    return;
                }

                _nodeConsumerTime = value;

                OnPropertyChanged("NodeConsumerTime");
            }
        }

        public string NodeConfigStatus
        {
            get => _nodeConfigStatus;
            set
            {
                if (_nodeConfigStatus == value)
                {
                    return;
                }

                _nodeConfigStatus = value;

                OnPropertyChanged("NodeConfigStatus");
            }
        }

        /// <summary>
        /// The consumer rate is in milliseconds as delivered by the status callback, with -1 set
        /// when the status request failed.
        /// </summary>
        public int NodeConsumerRate
        {
            get => _nodeConsumerRate;
            set
            {
                if (_nodeConsumerRate == value)
                {
                    return;
                }

                _nodeConsumerRate = value;

                OnPropertyChanged("NodeConsumerRate");
            }
        }

        public override void InitWorkspace()
        {
            base.InitWorkspace();
            // The tab title is the node name followed by the shared EGD control suffix, so Node
            // must be set before this runs.
            DisplayName = Node.NodeName + NveAppAttributes.EgdControlViewBaseName;

            // This fetch of control info matches the one in SaveCommand: on error only
            // NodeConfigStatus becomes "FAILED", otherwise status, both exchange IDs and the
            // producer rate are updated.
            NodeDataService?.GetEgdControlInfo(_node.NodeID,
                (configStatus, producerExchangeID, consumerExchangeID, producerRateMs, configUpdated, error) =>
                {
                    if (error != null)
                    {
                        NveException.HandleNodeDataException(error);
                        NodeConfigStatus = "FAILED";
                        return;
                    }

                    NodeConfigStatus = configStatus;

                    NodeProdExecNum = producerExchangeID;
                    NodeConsExecNum = consumerExchangeID;
                    NodeProducerRate = producerRateMs;
                });

            // The guard keeps repeated InitWorkspace calls from starting a second polling timer.
            if (modelUpdateTimer == null)
            {
                StartModelTimer(1000);
            }
        }

        protected override void OnDispose()
        {
            // Stopping the timer first ends the status requests before the rest of disposal runs.
            StopModelTimer();
            // Removes every handler this instance registered with the default weak-reference
            // messenger.
            WeakReferenceMessenger.Default.UnregisterAll(this);
            base.OnDispose();
        }

    }
}
