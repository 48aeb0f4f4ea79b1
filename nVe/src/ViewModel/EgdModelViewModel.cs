/*
 * Shows and edits one node's EGD model settings and keeps its producer and consumer variable
 * tables live while the tab is open. Setting Node copies the node's stored settings into bindable
 * properties and resolves the definition path against the configuration file's folder.
 * InitWorkspace then loads the variable lists and starts a one-second DispatcherTimer. Each tick
 * refreshes every variable value, the exchange status and, when the service reports a changed
 * configuration, the node and both lists. SaveCommand writes the edits back to the node, persists
 * them, re-reads the definition and reloads the lists; Node must be set before InitWorkspace or
 * any command runs.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using log4net;
using nVe.DataServices;
using nVe.Utility;
using nVe.Utils;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Windows.Threading;

namespace nVe.ViewModel
{
    /// <summary>
    /// Workspace tab whose polling lives from InitWorkspace until OnDispose; every bound property
    /// raises PropertyChanged only when its value really changes.
    /// </summary>
    public class EgdModelViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Source of live values, status and model info; used by the timer tick, InitWorkspace and
        /// SaveCommand.
        /// </summary>
        private readonly INodeDataService NodeDataService;
        /// <summary>
        /// Supplies the IP list in the constructor and persists the node in SaveCommand.
        /// </summary>
        private readonly IConfigDataService ConfigDataService;
        /// <summary>
        /// Used only by BrowseEgdDefinitionCommand to show the open-file dialog.
        /// </summary>
        private readonly MvvmDialogs.IDialogService DialogService;

        /// <summary>
        /// Null whenever polling is stopped; InitWorkspace starts a timer only while this is null,
        /// and StopModelTimer sets it back to null.
        /// </summary>
        private DispatcherTimer modelUpdateTimer;
        private RelayCommand _browseEgdDefinitionCommand;
        private RelayCommand _saveCommand;
        private RelayCommand _showHelpCommand;
        private NodeItem _node;
        private bool _nodeStartComs;
        private int _nodeModelNumber;
        private int _nodeRate;
        private int _nodeConsTimeout;
        private int _nodeConsExecNum;
        private int _nodeProdExecNum;
        private bool _nodeTimeSync;
        private int _nodeProducerRate;
        private string _nodeProducerTime;
        private string _nodeConsumerTime;
        private int _nodeConsumerRate;

        /// <summary>
        /// Both variable collections are readonly: their contents are cleared and refilled, so
        /// views bound to them keep the same instance.
        /// </summary>
        private readonly ObservableCollection<ControlVar> _consumerVars = new ObservableCollection<ControlVar>();
        private readonly ObservableCollection<ControlVar> _ProducerVars = new ObservableCollection<ControlVar>();

        /// <summary>
        /// Absolute form of the definition path; _nodeEgdDefinition holds the form relative to the
        /// configuration file's folder, which is what the node stores.
        /// </summary>
        private string _nodeEgdDefinitionFullPath = String.Empty;
        private string _nodeConfigFile = String.Empty;
        private string _nodeConfigFolder = String.Empty;
        private string _nodeEgdDefinition = String.Empty;
        private readonly ObservableCollection<string> _ipAddresses = new ObservableCollection<string>();
        private string _nodeIP = String.Empty;
        private string _nodeProdID = "";
        private string _nodeConsID = "";
        private string _nodeProdIP = String.Empty;

        // Status 
        private string _nodeProducerStatus = "OFF";
        /// <summary>
        /// Defaults shown before the first poll; the failure branches set these to "FAILED" and
        /// false.
        /// </summary>
        private bool _nodeProducerStatusOK = true;
        private string _nodeConsumerStatus = "OFF";
        private bool _nodeConsumerStatusOK = true;
        private string _nodeConfigStatus = "FALSE";
        /// <summary>
        /// -1 marks an offset or size that is not known, both before the first model fetch and
        /// after a failed one.
        /// </summary>
        private int _nodeXrefinOffset = -1;
        private int _nodeXrefinSize = -1;

        /// <summary>
        /// Fills IPAddresses once; if cfgDataService is null the ?. skips the fill and the list
        /// stays empty.
        /// </summary>
        public EgdModelViewModel(IConfigDataService cfgDataService, INodeDataService nodeDataService, MvvmDialogs.IDialogService dlgService)
        {
            NodeDataService = nodeDataService;
            ConfigDataService = cfgDataService;
            DialogService = dlgService;

            IPAddresses.Clear();
            ConfigDataService?.GetAvailableIPs().ToList().ForEach(IPAddresses.Add);
        }

        /// <summary>
        /// Creates a fresh timer on each call, so callers check modelUpdateTimer for null first.
        /// DispatcherTimer ticks on the dispatcher thread, which lets the tick handler change the
        /// bound collections directly. msec is the period, e.g. 1000 gives one tick per second.
        /// </summary>
        void StartModelTimer(int msec)
        {
            NveVMBase.VLog("START egd model diagnostics view udpate timer ");
            modelUpdateTimer = new DispatcherTimer();
            modelUpdateTimer.Tick += ModelUpdateTimer_Tick;

            modelUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, msec);
            modelUpdateTimer.Start();

            // A node that is not connected or failed to connect is only logged; the timer still
            // runs and each tick goes through the same calls.
            if (Node.NodeServerStatus == Notifications.NdMsg.EStatus.NOT_CONNECTED 
                || Node.NodeServerStatus == Notifications.NdMsg.EStatus.FAILED_TO_CONNECT)
            {
                NveVMBase.VLog("Egd Model Diagnostics view is not connected");
            }

        }

        /// <summary>
        /// Public so the owner can halt polling; the ?. lets it run even if the timer was never
        /// started, and the null reset lets a later InitWorkspace start a new one.
        /// </summary>
        public void StopModelTimer()
        {
            NveVMBase.VLog("STOP egd model diagnostics view udpate timer ");

            modelUpdateTimer?.Stop();
            modelUpdateTimer = null;
        }

        /// <summary>
        /// Each tick runs three steps in order: variable values, exchange status, then model
        /// configuration.
        /// </summary>
        private void ModelUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Update consumer and producer values
            foreach (var var in ProducerVars)
            {
                // ControlVar.Index counts from 1 while the service takes a 0-based slot, e.g.
                // Index 1 reads slot 0.
                var.VarValue = NodeDataService.GetEgdProducerValue(Node.NodeID, var.Index - 1);
            }

            foreach (var var in ConsumerVars)
            {
                var.VarValue = NodeDataService.GetEgdConsumerValue(Node.NodeID, var.Index - 1);
            }

            // Update status information
            NodeDataService?.GetEgdStatus(_node.NodeID,
            delegate (string producerStatus, bool producerStatusError,
                      string consumerStatus, bool consumerStatusError,
                      string producerTime, string consumerTime, int consumerRateMs, NveException error)
            {
                // On failure every status field is set to a fixed failure look so the view cannot
                // keep showing stale running values.
                if (error != null)
                {
                    NveException.HandleNodeDataException(error, true);
                    NodeProducerStatus = "FAILED";
                    NodeConsumerStatus = "FAILED";
                    NodeProducerTime = "00:00:00";
                    NodeConsumerTime = "00:00:00";
                    NodeProducerStatusOK = false;
                    NodeConsumerStatusOK = false;
                    consumerRateMs = -1;
                    NodeConsumerRate = consumerRateMs;
                    return;
                } // Returns here so the failure values above stay visible

                // These assignments run only when the status call succeeded. After a failed status
                // call, NodeConsumerRate reads -1 from the error branch.
                NodeProducerStatus = producerStatus;
                NodeConsumerStatus = consumerStatus;
                NodeProducerTime = producerTime;
                NodeConsumerTime = consumerTime;
                // The service reports error flags, while the view binds OK flags, hence the
                // negation.
                NodeProducerStatusOK = !producerStatusError;
                NodeConsumerStatusOK = !consumerStatusError;
                NodeConsumerRate = consumerRateMs;
            });

            // Update model configuration
            NodeDataService?.GetEgdModelInfo(_node.NodeID, false,
            delegate (Collection<ControlVar> producerList,
                      Collection<ControlVar> consumerList, string configStatus,
                      int xrefinOffset, int xrefinSize, int producerExchangeID,
                      int consumerExchangeID, int producerRateMs, bool configUpdated,
                      NveException error)
            {
                // Unlike the matching branches in InitWorkspace and SaveCommand, this one also
                // zeroes both exchange IDs and the producer rate.
                if (error != null)
                {
                    NveException.HandleNodeDataException(error, true);
                    NodeConfigStatus = "FAILED";
                    NodeXrefinOffset = -1;
                    NodeXrefinSize = -1;
                    NodeConsExecNum = 0;
                    NodeProdExecNum = 0;
                    NodeProducerRate = 0;
                    return;
                }

                // Only a reported configuration change rebuilds the node and lists; otherwise the
                // returned lists are ignored and the current ControlVar objects keep being polled.
                if (configUpdated)
                {
                    // Settings are reloaded first so the wrapping EgdModelNode is built from
                    // current data. Assigning a new instance passes the Node setter's identity
                    // check, so every bound setting is recopied from the reloaded node.
                    Node.LoadNodeSettings();
                    var egdNode = new EgdModelNode(Node);
                    Node = egdNode;

                    ProducerVars.Clear();
                    foreach (var var in producerList)
                    {
                        ProducerVars.Add(var);
                    }
                    ConsumerVars.Clear();
                    foreach (var var in consumerList)
                    {
                        ConsumerVars.Add(var);
                    }

                    // Set all values except state if no error thrown in GetEgdModelInfo
                    NodeConfigStatus = configStatus;
                    NodeXrefinOffset = xrefinOffset;
                    NodeXrefinSize = xrefinSize;
                    NodeConsExecNum = consumerExchangeID;
                    NodeProdExecNum = producerExchangeID;
                    NodeProducerRate = producerRateMs;
                }
            });
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public RelayCommand BrowseEgdDefinitionCommand
        {
            get
            {
                return _browseEgdDefinitionCommand ?? (_browseEgdDefinitionCommand = new RelayCommand(() =>
                {
                    // Starts from the definition's folder when the file exists; otherwise it keeps
                    // the full path and then tries a folder three levels above the configuration
                    // file.
                    var initialDirectory = NodeEgdDefinitionFullPath;
                    if (File.Exists(NodeEgdDefinitionFullPath))
                    {
                        initialDirectory = Path.GetDirectoryName(NodeEgdDefinitionFullPath);
                    }
                    else
                    {
                        // Try to guess at where the egd definition is located based on the standard egd project structure
                        // Currently the definition exists in the .parent (project_name/<version_name>) directory,
                        // and the node is located in {source || working} directory 
                        try
                        {
                            // DirectoryInfo on a file path: its first Parent is the folder holding
                            // the file. For A\B\C\node.cfg the three Parents give C, B, then A.
                            DirectoryInfo nodeConfigDirInfo = new DirectoryInfo(NodeConfigFile);

                            // This gets us to the project path
                            initialDirectory = nodeConfigDirInfo.Parent.Parent.Parent.FullName;
                        }
                        catch { }
                    }

                    var dlgSettings = new MvvmDialogs.FrameworkDialogs.OpenFile.OpenFileDialogSettings
                    {
                        Title = "Select EGD Definition Spreadsheet",
                        InitialDirectory = initialDirectory,
                        Filter = "Spreadsheet (*.xlsx)|*.xlsx",
                        CheckFileExists = true
                    };
                    // show dialog
                    var ok = DialogService.ShowOpenFileDialog(this, dlgSettings);
                    // ShowOpenFileDialog returns a nullable bool; only true is accepted, so
                    // cancelling leaves both paths unchanged.
                    if (ok == true)
                    {
                        // The NodeEgdDefinitionFullPath setter also derives NodeEgdDefinition from
                        // this path.
                        NodeEgdDefinitionFullPath = dlgSettings.FileName;
                        // Store this file as a relative path
                        FileInfo nodeConfigFileInfo = new FileInfo(NodeConfigFile);
                        NodeEgdDefinition = NetSimUtils.ConvertFullToRelative(NodeEgdDefinitionFullPath, nodeConfigFileInfo.DirectoryName + Path.DirectorySeparatorChar);
                    }
                }));
            }
        }

        /// <summary>
        /// Save order matters: confirm, check the load, write edits into the node, persist, re-read
        /// the definition, then reload the lists from it.
        /// </summary>
        public RelayCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new RelayCommand(() =>
                {
                    var vm = ViewModelLocator.Main;

                    // The prompt appears only for a non-empty path to a missing file; an empty
                    // path skips it, and answering no ends the save.
                    if (String.IsNullOrEmpty(NodeEgdDefinitionFullPath) == false &&
                        File.Exists(NodeEgdDefinitionFullPath) == false &&
                        vm.ShowYesNoDialog("File Error?", $"EGD configuration file {NodeEgdDefinitionFullPath} does not exist. Save anyway?", Dialogs.DIALOG_ICON.Default) == false)
                    {
                        return;
                    }

                    // The load check runs only while a project is loaded or loading; otherwise
                    // edits are saved without it.
                    if (vm?.IsProjectLoaded == true || vm?.IsProjectLoadedOrLoading() == true)
                    {
                        // This check uses the edited definition path. The edited values are only
                        // applied by the setters further down.
                        if (vm?.CanIoDefinitionLoad(
                          NetSimUtils.CombinePathClean(Node.GetConfigPath(), NodeEgdDefinition),
                          Node.NodeName) == false)
                        {
                            vm?.ShowOkDialog("Save EGD Model Node Properties", "Cannot save these settings while running due to an error", Dialogs.DIALOG_ICON.Error);
                            return;
                        }
                    }
                    // Edits go into the node here, before UpdateNode, because UpdateNode persists
                    // whatever the node holds.
                    _node.SetNodeEgdDefinition( NodeEgdDefinition);
                    _node.SetNodeIP( NodeIP );
                    _node.SetNodeRate( NodeRate );
                    _node.SetNodeModelNumber( NodeModelNumber );
                    _node.SetNodeConsTimeout( NodeConsTimeout );
                    _node.SetNodeProdID( NodeProdID );
                    _node.SetNodeConsID( NodeConsID );
                    _node.SetNodeModelIP( NodeModelIP );

                    // Save the data to the configuration file
                    ConfigDataService.UpdateNode( Node , delegate (NveException error)
                    {
                        if (error != null)
                        {
                            NveException.HandleCfgDataException(error, true);
                        }
                    });

                    // Read the data dictionary from the configuration file
                    if (!NodeDataService.ReadEgdDefinition(Node.NodeID))
                    {
                        NodeConfigStatus = "FAILED";
                        vm.ShowOkDialog("Save EGD Model Node Properties", "Error reading configuration file. Refer to the nVe log for details.", Dialogs.DIALOG_ICON.Error);
                        return;
                    }

                    // Get the updated producer/consumer variables
                    NodeDataService?.GetEgdModelInfo(_node.NodeID, true,
                    delegate (Collection<ControlVar> producerList,
                              Collection<ControlVar> consumerList, string configStatus,
                              int xrefinOffset, int xrefinSize, int producerExchangeID,
                              int consumerExchangeID, int producerRateMs, bool configUpdated,
                              NveException error)
                    {
                        if (error != null)
                        {
                            NveException.HandleNodeDataException(error, true);
                            NodeConfigStatus = "FAILED";
                            NodeXrefinOffset = -1;
                            NodeXrefinSize = -1;
                            return;
                        }

                        ProducerVars.Clear();
                        foreach (var var in producerList)
                        {
                            ProducerVars.Add(var);
                        }
                        ConsumerVars.Clear();
                        foreach (var var in consumerList)
                        {
                            ConsumerVars.Add(var);
                        }

                        // Set all values except state if no error thrown in GetEgdModelInfo
                        NodeConfigStatus = configStatus;
                        NodeXrefinOffset = xrefinOffset;
                        NodeXrefinSize = xrefinSize;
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
                // Hands off to the main view model's help command, and only when that command can
                // execute.
                return _showHelpCommand ?? (_showHelpCommand = new RelayCommand(() =>
                {
                    var vm = ViewModelLocator.Main;
                    if(vm?.ShowHelpHtmlCommand.CanExecute(null) == true)
                    {
                        vm?.ShowHelpHtmlCommand.Execute("EGD Model Node Diagnostics .html");
                    }
                }));
            }
        }

        public ObservableCollection<ControlVar> ConsumerVars
        {
            get { return _consumerVars; }
        }

        public ObservableCollection<ControlVar> ProducerVars
        {
            get { return _ProducerVars; }
        }

        /// <summary>
        /// Gets/sets the value for the current node.
        /// </summary>
        public NodeItem Node
        {
            get { return _node; }
            set
            {
                if (value == null || _node == value) return;

                _node = value;

                // The configurationpath must be set to make this work.
                NodeConfigFile = _node.XCfg;
                NodeID = _node.NodeID;
                NodeEgdDefinition = _node.GetNodeEgdDefinition();
                NodeStartComs = _node.GetNodeStartComs();
                NodeIP = _node.GetNodeIP();
                NodeRate = _node.GetNodeRate();
                NodeModelNumber =  _node.GetNodeModelNumber();
                NodeConsTimeout =  _node.GetNodeConsTimeout();
                NodeProdID = _node.GetNodeProdID();
                NodeConsID = _node.GetNodeConsID();
                NodeModelIP = _node.GetNodeModelIP();
                NodeTimeSync = _node.GetNodeTimeSync();

                // Gives the folder that the relative definition path is resolved against.
                FileInfo nodeConfigFileInfo = new FileInfo(NodeConfigFile);
                NodeConfigFolder = nodeConfigFileInfo.DirectoryName;
                // An empty definition yields an empty full path instead of the configuration
                // folder itself.
                if (string.IsNullOrEmpty(NodeEgdDefinition))
                {
                    NodeEgdDefinitionFullPath = string.Empty;
                }
                else
                {
                    // Output window lists "Could not find file" if the FileName is null or empty, avoid that here
                    FileInfo nodeDefinitionFileInfo = new FileInfo(Path.Combine(NodeConfigFolder, NodeEgdDefinition));
                    // This setter also rewrites NodeEgdDefinition from the full path, which is why
                    // the node's stored relative text is read back on the next step.
                    NodeEgdDefinitionFullPath = nodeDefinitionFileInfo.FullName;
                }

                NodeEgdDefinition = _node.GetNodeEgdDefinition(); // again after use this time
                OnPropertyChanged("Node");
            }
        }

        /// <summary>
        /// Any non-null change rewrites NodeEgdDefinition: cleared for an empty path, otherwise
        /// made relative to the configuration file's directory.
        /// </summary>
        public string NodeEgdDefinitionFullPath
        {
            get { return _nodeEgdDefinitionFullPath; }
            set
            {
                // Null is ignored, so the full path can be cleared only by assigning an empty
                // string.
                if (value == null || _nodeEgdDefinitionFullPath == value) return;

                _nodeEgdDefinitionFullPath = value;
                if (_nodeEgdDefinitionFullPath.Length == 0)
                {
                    NodeEgdDefinition = "";
                }
                else
                {
                    // Reads NodeConfigFile at call time, so that property must already be set for
                    // the relative result to be correct.
                    FileInfo nodeConfigFileInfo = new FileInfo(NodeConfigFile);
                    NodeEgdDefinition = NetSimUtils.ConvertFullToRelative(_nodeEgdDefinitionFullPath, nodeConfigFileInfo.DirectoryName + Path.DirectorySeparatorChar);
                }
                OnPropertyChanged("NodeEgdDefinitionFullPath");
            }
        }

        /// <summary>
        /// Gets/sets whether the node should start automatically.
        /// </summary>
        public bool NodeStartComs
        {
            get { return _nodeStartComs; }
            set
            {
                if (_nodeStartComs == value) return;

                _nodeStartComs = value;
                OnPropertyChanged("NodeStartComs");
            }
        }
      

        /// <summary>
        /// Gets/sets the node's configuration path.
        /// </summary>
        public string NodeConfigFile
        {
            get { return _nodeConfigFile; }
            set
            {
                if (_nodeConfigFile == value) return;

                _nodeConfigFile = value;
                OnPropertyChanged("NodeConfigFile");
            }
        }

        /// <summary>
        /// Gets/sets the node's configuration folder.
        /// </summary>
        public string NodeConfigFolder
        {
            get { return _nodeConfigFolder; }
            set
            {
                if (_nodeConfigFolder == value) return;

                _nodeConfigFolder = value;
                OnPropertyChanged("NodeConfigFolder");
            }
        }

        public string NodeEgdDefinition
        {
            get { return _nodeEgdDefinition; }
            set
            {
                if (_nodeEgdDefinition == value) return;

                _nodeEgdDefinition = value;
                OnPropertyChanged("NodeEgdDefinition");
            }
        }

        public ObservableCollection<string> IPAddresses
        {
            get { return _ipAddresses; }
        }

        /// <summary>
        /// Gets/sets the host node IP.
        /// </summary>
        public string NodeIP
        {
            get { return _nodeIP; }
            set
            {
                if (_nodeIP == value) return;

                _nodeIP = value;
                OnPropertyChanged("NodeIP");
            }
        }

        // Modelling Node Only
        public int NodeModelNumber
        {
            get
            {
                return _nodeModelNumber;
            }
            set
            {
                if (_nodeModelNumber == value) return;

                _nodeModelNumber = value;
                OnPropertyChanged("NodeModelNumber");
            }
        }
        public int NodeRate
        {
            get
            {
                return _nodeRate;
            }
            set
            {
                if (_nodeRate == value) return;

                _nodeRate = value;
                OnPropertyChanged("NodeRate");
            }
        }
        public int NodeConsTimeout
        {
            get
            {
                return _nodeConsTimeout;
            }
            set
            {
                if (_nodeConsTimeout == value) return;

                _nodeConsTimeout = value;
                OnPropertyChanged("NodeConsTimeout");
            }
        }
        public string NodeProdID
        {
            get
            {
                return _nodeProdID;
            }
            set
            {
                if (_nodeProdID == value) return;

                _nodeProdID = value;
                OnPropertyChanged("NodeProdID");
            }
        }
        public string NodeConsID
        {
            get
            {
                return _nodeConsID;
            }
            set
            {
                if (_nodeConsID == value) return;

                _nodeConsID = value;
                OnPropertyChanged("NodeConsID");
            }
        }
        /// <summary>
        /// Backed by _nodeProdIP; saved through SetNodeModelIP and loaded through GetNodeModelIP.
        /// </summary>
        public string NodeModelIP
        {
            get { return _nodeProdIP; }
            set
            {
                if (_nodeProdIP == value) return;

                _nodeProdIP = value;
                OnPropertyChanged("NodeModelIP");
            }
        }
        /// <summary>
        /// Filled from the consumer exchange ID reported with the model info.
        /// </summary>
        public int NodeConsExecNum
        {
            get
            {
                return _nodeConsExecNum;
            }
            set
            {
                if (_nodeConsExecNum == value) return;

                _nodeConsExecNum = value;
                OnPropertyChanged("NodeConsExecNum");
            }
        }
        /// <summary>
        /// Filled from the producer exchange ID reported with the model info.
        /// </summary>
        public int NodeProdExecNum
        {
            get
            {
                return _nodeProdExecNum;
            }
            set
            {
                if (_nodeProdExecNum == value) return;

                _nodeProdExecNum = value;
                OnPropertyChanged("NodeProdExecNum");
            }
        }
        public bool NodeTimeSync
        {
            get { return _nodeTimeSync; }
            set
            {
                if (_nodeTimeSync == value) return;

                _nodeTimeSync = value;
                OnPropertyChanged("NodeTimeSync");
            }
        }
        public int NodeProducerRate
        {
            get { return _nodeProducerRate; }
            set
            {
                if (_nodeProducerRate == value) return;

                _nodeProducerRate = value;
                OnPropertyChanged("NodeProducerRate");
            }
        }

        public string NodeProducerStatus
        {
            get { return _nodeProducerStatus; }
            set
            {
                if (_nodeProducerStatus == value) return;

                _nodeProducerStatus = value;
                OnPropertyChanged("NodeProducerStatus");
            }
        }
        public bool NodeProducerStatusOK
        {
            get { return _nodeProducerStatusOK; }
            set
            {
                if (_nodeProducerStatusOK == value) return;

                _nodeProducerStatusOK = value;
                OnPropertyChanged("NodeProducerStatusOK");
            }
        }
        public string NodeProducerTime
        {
            get { return _nodeProducerTime; }
            set
            {
                if (_nodeProducerTime == value) return;

                _nodeProducerTime = value;
                OnPropertyChanged("NodeProducerTime");
            }
        }
        public string NodeConsumerStatus
        {
            get { return _nodeConsumerStatus; }
            set
            {
                if (_nodeConsumerStatus == value) return;

                _nodeConsumerStatus = value;
                OnPropertyChanged("NodeConsumerStatus");
            }
        }
        public bool NodeConsumerStatusOK
        {
            get { return _nodeConsumerStatusOK; }
            set
            {
                if (_nodeConsumerStatusOK == value) return;

                _nodeConsumerStatusOK = value;
                OnPropertyChanged("NodeConsumerStatusOK");
            }
        }
        public string NodeConsumerTime
        {
            get { return _nodeConsumerTime; }
            set
            {
                if (_nodeConsumerTime == value) return;

                _nodeConsumerTime = value;
                OnPropertyChanged("NodeConsumerTime");
            }
        }
        public string NodeConfigStatus
        {
            get { return _nodeConfigStatus; }
            set
            {
                if (_nodeConfigStatus == value) return;

                _nodeConfigStatus = value;
                OnPropertyChanged("NodeConfigStatus");
            }
        }
        public int NodeXrefinOffset
        {
            get { return _nodeXrefinOffset; }
            set
            {
                if (_nodeXrefinOffset == value) return;

                _nodeXrefinOffset = value;
                OnPropertyChanged("NodeXrefinOffset");
            }
        }
        public int NodeXrefinSize
        {
            get { return _nodeXrefinSize; }
            set
            {
                if (_nodeXrefinSize == value) return;

                _nodeXrefinSize = value;
                OnPropertyChanged("NodeXrefinSize");
            }
        }
        /// <summary>
        /// Milliseconds as reported by the status callback; -1 after a failed status call.
        /// </summary>
        public int NodeConsumerRate
        {
            get { return _nodeConsumerRate; }
            set
            {
                if (_nodeConsumerRate == value) return;

                _nodeConsumerRate = value;
                OnPropertyChanged("NodeConsumerRate");
            }
        }

        /// <summary>
        /// Requires Node to be set, since it reads Node.NodeName and the node ID.
        /// </summary>
        public override void InitWorkspace()
        {
            base.InitWorkspace();
            DisplayName = this.Node.NodeName + NveAppAttributes.EgdModelViewBaseName;

            // Initial load of the variable lists and configuration counters before the timer
            // starts polling.
            NodeDataService?.GetEgdModelInfo(_node.NodeID, true,
            delegate (Collection<ControlVar> producerList,
                      Collection<ControlVar> consumerList, string configStatus,
                      int xrefinOffset, int xrefinSize, int producerExchangeID,
                      int consumerExchangeID, int producerRateMs, bool configUpdated,
                      NveException error)
            {
                // A failure leaves the lists empty and marks the configuration as failed; the
                // timer is still started below.
                if (error != null)
                {
                    NveException.HandleNodeDataException(error, true);
                    NodeConfigStatus = "FAILED";
                    NodeXrefinOffset = -1;
                    NodeXrefinSize = -1;
                    return;
                }

                
                ProducerVars.Clear();
                foreach (var var in producerList)
                {
                    ProducerVars.Add(var);
                }
                ConsumerVars.Clear();
                foreach (var var in consumerList)
                {
                    ConsumerVars.Add(var);
                }

                // Set all values except state if no error thrown in GetEgdModelInfo
                NodeConfigStatus = configStatus;
                NodeXrefinOffset = xrefinOffset;
                NodeXrefinSize = xrefinSize;
                NodeProdExecNum = producerExchangeID;
                NodeConsExecNum = consumerExchangeID;
                NodeProducerRate = producerRateMs;
            });

            // Update egd var tables only on opening Modelling
            if (modelUpdateTimer == null)
                StartModelTimer(1000);// "network model" data refresh rate;


        }

        /// <summary>
        /// Stops the timer before base cleanup so no further tick calls the services for a closed
        /// tab.
        /// </summary>
        protected override void OnDispose()
        {
            StopModelTimer();

            // Removes every registration this instance holds on the default messenger.
            WeakReferenceMessenger.Default.UnregisterAll(this);
            base.OnDispose();
        }
    }
}
