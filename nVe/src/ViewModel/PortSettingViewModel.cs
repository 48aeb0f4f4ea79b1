/*
 * Presents one node of a port-setting tree for editing, and starts or stops that port's
 * communication link. Each instance wraps a PortSetting model and builds one child view model for
 * each entry of the model's ListSettings, so the tree mirrors the model; every child keeps a
 * Parent reference that carries the changed flag and expansion upward. Setters fill private fields
 * and mark the node changed. SavePortSettings copies those fields back to the model, and
 * WriteSettingsToCfg then sends node updates through the config service, recursing through the
 * subtree. IP choices come from the config service and are recorded either as per-address SLUseIP
 * flags for ServLink or as a single zero-based WhichIpNum for other port types.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using System.ComponentModel;
using nVe.DataServices;
using nVe.Utils;
using nVe.ViewModel.Dialogs;
using System;
using System.Collections.Generic;
using System.Globalization;
using VWF;

namespace nVe.ViewModel
{
    public class PortSettingViewModel : NveVMBase
    {
        #region Fields
        /// <summary>
        /// The model this node edits. Property setters only read from it (PortEnabled calls
        /// IsChildEnabled); values are written back to it only in SavePortSettings.
        /// </summary>
        private readonly PortSetting _portSet;
        /// <summary>
        /// Config service used to fetch IP lists, read the node's supported IP count and apply node
        /// setting updates on save.
        /// </summary>
        private readonly IConfigDataService ConfigDataService;
        private readonly INodeDataService NodeDataService;
        /// <summary>
        /// The owning configuration view model, shared by every node of the tree. It supplies
        /// NodeID and Node, receives the selected node, and is asked to refresh after a save from
        /// StartComsCommand.
        /// </summary>
        private readonly PortSetCfgViewModel _psvm;
        /// <summary>
        /// A parent clears this on its children while it spreads its UDP port to them, so only the
        /// parent's own setter can show the below-5000 warning.
        /// </summary>
        public bool ValidateUdpPort { get; set; } = true;
        /// <summary>
        /// Backing fields hold the edited values in display form. SavePortSettings reads these
        /// fields rather than the aggregating getters, so the '&lt;different&gt;' text a parent can
        /// show is never stored.
        /// </summary>
        private string _portUDP = string.Empty;
        private string _portRate = string.Empty;
        private string _portSlaveAddr = string.Empty;
        private string _portIPAddr = string.Empty;
        private string _portIPAddrRes = string.Empty;
        private string _serialPort = string.Empty;
        private string _serialBaud = string.Empty;
        private string _serialParity = string.Empty;
        private string _serialDataBits = string.Empty;
        private string _serialStopBits = string.Empty;
        private string _serialMode = string.Empty;
        /// <summary>
        /// Fixed choice lists for the view's drop-downs, filled once in the constructor; the serial
        /// port list runs from COM1 to COM20.
        /// </summary>
        public List<string> MediumSettings { get; } = new List<string>();
        public List<string> SerialPortSettings { get; } = new List<string>();
        public List<string> SerialBaudSettings { get; } = new List<string>();
        public List<string> SerialParitySettings { get; } = new List<string>();
        public List<string> SerialDataBitsSettings { get; } = new List<string>();
        public List<string> SerialStopBitsSettings { get; } = new List<string>();
        public List<string> SerialModeSettings { get; } = new List<string>();
        /// <summary>
        /// IP address entries offered for selection. ReadConfigData fills the list and
        /// UpdateAvailableIps keeps it in step with the config service.
        /// </summary>
        private readonly ObservableCollection<IPSetting> _ipNumbers = new ObservableCollection<IPSetting>();
        private string _portMedium = "";
        public string PortSettingError { get; set; } = "";
        private string _portLL = "";
        /// <summary>
        /// Eight '0'/'1' flags indexed by IP Number - 1 that mark which addresses a ServLink port
        /// uses; when enables are applied, any value other than '0' counts as in use.
        /// </summary>
        public List<string> SLUseIP { get; }
        /// <summary>
        /// Zero-based index of the single selected IP for non-ServLink ports, held as a string;
        /// '65535' marks an EGD producer with no address chosen.
        /// </summary>
        public string WhichIpNum { get; set; }
        private string _linkStatus = "Not Running";
        /// <summary>
        /// Sets each IpNumbers entry's Enabled from the stored selection and wraps each change in
        /// the entry's IsInitializing flag. For ServLink an entry is enabled when SLUseIP at Number
        /// - 1 is not '0'. For other types only the entry whose Number equals WhichIpNum + 1 is
        /// enabled, so '2' enables Number 3 and '65535' enables none. An empty list leaves nothing
        /// to do.
        /// </summary>
        private void UpdateIPEnables()
        {
            if (_portSet.PortType == EnPortType.PORT_SERVLNK)
            {
                foreach (var ipset in IpNumbers)
                {
                    ipset.IsInitializing = true;
                    ipset.Enabled = SLUseIP[(ipset.Number - 1)] != "0";
                    // A lone address is forced on and locked, so a ServLink port always has one
                    // address in use.
                    if (IpNumbers.Count == 1)
                    {
                        IpNumbers[0].CanBeUnChecked = false;
                        IpNumbers[0].Enabled = true;
                    }
                    ipset.IsInitializing = false;
                }
            }
            else if (_portSet.PortType == EnPortType.PORT_EGD)
            {
                int n = 0;
                // An unparsable WhichIpNum falls back to 0, which enables the entry with Number 1.
                if (!int.TryParse(WhichIpNum, out n))
                {
                    n = 0;
                }
                foreach (var ipset in IpNumbers)
                {
                    ipset.IsInitializing = true;
                    if (ipset.Number == n + 1)
                    {
                        ipset.Enabled = true;
                    }
                    else
                    {
                        ipset.Enabled = false;
                    }
                    ipset.IsInitializing = false;
                }
            }
            else
            {
                int n = 0;
                if (!int.TryParse(WhichIpNum, out n))
                {
                    n = 0;
                }
                foreach (var ipset in IpNumbers)
                {
                    ipset.IsInitializing = true;
                    if (ipset.Number == n + 1)
                    {
                        ipset.Enabled = true;
                    }
                    else
                    {
                        ipset.Enabled = false;
                    }
                    ipset.IsInitializing = false;
                }
            }
        }
        #endregion Fields
        #region Constructors
        /// <summary>
        /// Entry point for a top-level node. It chains to the private constructor with no parent,
        /// then replaces SLUseIP with a copy of the list filled there and pads the copy to at least
        /// eight entries.
        /// </summary>
        public PortSettingViewModel(PortSetCfgViewModel psvm, PortSetting portSet, IConfigDataService cfgData, INodeDataService nodeData) : this(psvm, portSet, null, cfgData, nodeData)
        {
            SLUseIP = new List<string>(SLUseIP);
            for (int i = SLUseIP.Count; i < 8; i++)
            {
                SLUseIP.Add("0");
            }
        }

        /// <summary>
        /// Builds this node and, through the PortSettings projection, the whole subtree below it.
        /// InitPortSettings runs before PortSettings is assigned, so while values load the setters
        /// see no children and fan nothing out; each child loads its own values in its own
        /// constructor.
        /// </summary>
        private PortSettingViewModel(PortSetCfgViewModel psvm, PortSetting portSet, PortSettingViewModel parent, IConfigDataService cfgData, INodeDataService nodeData)
        {
            // SLUseIP must hold eight entries before InitPortSettings copies the model's eight
            // flags into it by index.
            SLUseIP = new List<string>();
            for (int i = 0; i < 8; i++)
            {
                SLUseIP.Add("0");
            }
            ConfigDataService = cfgData;
            NodeDataService = nodeData;
            _portSet = portSet;
            _psvm = psvm;
            Parent = parent;
            InitPortSettings();
            // Child names carry the whole parent chain: a parent displayed as 'A' with a child
            // named 'B' gives 'A : B'.
            if (parent != null)
            {
                PortSettingDisplayName = parent.PortSettingDisplayName + " : " + PortSettingName;
            }
            else
            {
                PortSettingDisplayName = PortSettingName;
            }
            // Tested on the display name, so a period anywhere in the parent chain also counts.
            NameContainsPeriod = (PortSettingDisplayName.Contains("."));
            // Each child receives this instance as Parent and the same services, and builds its
            // own children in turn.
            PortSettings = new ReadOnlyCollection<PortSettingViewModel>(_portSet.ListSettings.Select(ps => new PortSettingViewModel(_psvm, ps, this, cfgData, nodeData)).ToList());
            UpdateEnabledFlag();
            // ServLink offers only Serial and TCP. Other types also offer UDP, and TLS is added
            // when the node reports Modbus TLS support.
            if (_portSet.PortType == EnPortType.PORT_SERVLNK)
            {
                MediumSettings.Add("Serial");
                MediumSettings.Add("TCP");
            }
            else
            {
                MediumSettings.Add("Serial");
                MediumSettings.Add("UDP");
                MediumSettings.Add("TCP");
                if (NativeMethodAccessors.SupportsModbusTLS(psvm.Node.NodeID))
                {
                    MediumSettings.Add("TLS");
                }
            }

            SerialPortSettings.Add("COM1");
            SerialPortSettings.Add("COM2");
            SerialPortSettings.Add("COM3");
            SerialPortSettings.Add("COM4");
            SerialPortSettings.Add("COM5");
            SerialPortSettings.Add("COM6");
            SerialPortSettings.Add("COM7");
            SerialPortSettings.Add("COM8");
            SerialPortSettings.Add("COM9");
            SerialPortSettings.Add("COM10");
            SerialPortSettings.Add("COM11");
            SerialPortSettings.Add("COM12");
            SerialPortSettings.Add("COM13");
            SerialPortSettings.Add("COM14");
            SerialPortSettings.Add("COM15");
            SerialPortSettings.Add("COM16");
            SerialPortSettings.Add("COM17");
            SerialPortSettings.Add("COM18");
            SerialPortSettings.Add("COM19");
            SerialPortSettings.Add("COM20");

            // These are display forms; GetSerialBaudSettingString turns the 'K' forms back into
            // plain numbers before saving.
            SerialBaudSettings.Add("9600");
            SerialBaudSettings.Add("19.2 K");
            SerialBaudSettings.Add("38.4 K");
            SerialBaudSettings.Add("57.6 K");

            SerialParitySettings.Add("None");
            SerialParitySettings.Add("Even");
            SerialParitySettings.Add("Odd");

            SerialDataBitsSettings.Add("5");
            SerialDataBitsSettings.Add("6");
            SerialDataBitsSettings.Add("7");
            SerialDataBitsSettings.Add("8");

            SerialStopBitsSettings.Add("1");
            SerialStopBitsSettings.Add("1.5");
            SerialStopBitsSettings.Add("2");

            // 'Binary' is stored as 'RTU' by GetSerialModeSettingString.
            SerialModeSettings.Add("ASCII");
            SerialModeSettings.Add("Binary");

            // Decides which rows show the enabled and medium controls. A user port shows them only
            // on a child whose medium is set. Modbus master children show them only when the
            // parent's PortSetIndex is 0, and a top-level master keeps both at their false
            // default. OPC UA shows only the enabled control, and types not listed here keep both
            // hidden.
            if (_portSet.PortType == EnPortType.PORT_USER)
            {
                if (parent != null)
                {
                    if (String.IsNullOrEmpty(PortMedium))
                    {
                        ShowMediumFlag = false;
                        ShowEnabledFlag = false;
                    }
                    else
                    {
                        ShowMediumFlag = true;
                        ShowEnabledFlag = true;
                    }
                }
                else
                {
                    ShowMediumFlag = false;
                    ShowEnabledFlag = false;
                }
            }
            else if (_portSet.PortType == EnPortType.PORT_MBMSTER)
            {
                if (parent != null)
                {
                    if (parent._portSet.PortSetIndex != 0)
                    {
                        ShowEnabledFlag = false;
                        ShowMediumFlag = false;
                    }
                    else
                    {
                        ShowEnabledFlag = true;
                        ShowMediumFlag = true;
                    }
                }
            }
            else if (_portSet.PortType == EnPortType.PORT_SERVLNK)
            {
                ShowEnabledFlag = true;
                ShowMediumFlag = true;
            }
            else if (_portSet.PortType == EnPortType.PORT_LL)
            {
                ShowEnabledFlag = false;
                ShowMediumFlag = false;
            }
            else if (_portSet.PortType == EnPortType.PORT_EGD)
            {
                ShowEnabledFlag = false;
                ShowMediumFlag = false;
            }
            else if (_portSet.PortType == EnPortType.PORT_OPCUA)
            {
                ShowEnabledFlag = true;
                ShowMediumFlag = false;
            }
            // Requests the IP list last, once the port type, the loaded selection and the child
            // nodes are in place.
            ReadConfigData();
        }
        #endregion Constructors

        #region Commands
        /// <summary>
        /// Saves any pending edits in this subtree, then asks the node service to restart the EGD
        /// port by node ID and configuration name; a failure reported in the callback is shown to
        /// the user.
        /// </summary>
        public RelayCommand RestartEgdPort
        {
            get
            {
                return (_restartEgdPort ?? (_restartEgdPort = new RelayCommand(()=>
                {
                    WriteSettingsToCfg();
                    NodeDataService.RestartEgdPort(_portSet.PortSetNodeID, _portSet.PortSetCfgName, (error) =>
                    {
                        if (error != null)
                        {
                            NveException.HandleNodeDataException(error, ShowOnUser: true);
                        }
                    });
                })));
            }
        }
        /// <summary>
        /// Starts the link that matches this port's type. Unsaved edits bring up a Yes/No dialog:
        /// No cancels the start, and Yes saves the subtree, shows any save error, refreshes the
        /// owning view and then goes on to start.
        /// </summary>
        public RelayCommand StartComsCommand
        {
            get
            {
                return (_startComsCommand ?? (_startComsCommand = new RelayCommand(()=>
                {
                    if (IsPortSettingChanged)
                    {
                        var ViewModel = ViewModelLocator.Main;
                        var msg = "The " + PortSettingName + " setting was modified and not saved. Do you want to save and start?";
                        if (ViewModel?.ShowYesNoDialog("Save Setting and Start?", msg) == true)
                        {
                            var save_results = WriteSettingsToCfg();
                            if (save_results != null)
                            {
                                NveException.HandleCfgDataException(save_results, ShowOnUser: true);
                            }
                            _psvm?.RefreshView();
                        }
                        else
                        {
                            return;
                        }
                    }
                    // Modbus master and user ports need a non-empty configuration name. The master
                    // is then started by its setting name and a user port by its configuration
                    // name.
                    if (PortType == EnPortType.PORT_MBMSTER || PortType == EnPortType.PORT_USER)
                    {
                        string? name = _portSet.PortSetCfgName;
                        if (_portSet.PortSetCfgName.Length == 0)
                        {
                            VLog("Cannot start empty port name");
                            return;
                        }
                        if (_portSet.PortType == EnPortType.PORT_MBMSTER)
                        {
                            name = _portSet.PortSetName;
                        }
                        NodeDataService.StartModBusComs(_portSet.PortSetNodeID, name!, (error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, ShowOnUser: true);
                            }
                        });
                    }
                    else if (PortType == EnPortType.PORT_SERVLNK)
                    {
                        // ServLink and OPC UA are started for the whole node, so only the node ID
                        // is passed.
                        NodeDataService.StartServLinkComs(_portSet.PortSetNodeID, (error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, ShowOnUser: true);
                            }
                        });
                    }
                    else if (PortType == EnPortType.PORT_OPCUA)
                    {
                        NodeDataService.StartOpcUaComs(_portSet.PortSetNodeID, (error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, ShowOnUser: true);
                            }
                        });
                    }
                })));
            }
        }
        /// <summary>
        /// Uses the same name rules as StartComsCommand for the stop calls, but does not check for
        /// unsaved edits before stopping.
        /// </summary>
        public RelayCommand StopComsCommand
        {
            get
            {
                return (_stopComsCommand ?? (_stopComsCommand = new RelayCommand(()=>
                {
                    if (PortType == EnPortType.PORT_MBMSTER || PortType == EnPortType.PORT_USER)
                    {
                        string name = _portSet.PortSetCfgName;
                        if (_portSet.PortSetCfgName.Length == 0)
                        {
                            VLog("Cannot start empty port name");
                            return;
                        }
                        if (_portSet.PortType == EnPortType.PORT_MBMSTER)
                        {
                            name = _portSet.PortSetName;
                        }
                        NodeDataService.StopModBusComs(_portSet.PortSetNodeID, name, (error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, ShowOnUser: true);
                            }
                        });
                    }
                    else if (PortType == EnPortType.PORT_SERVLNK)
                    {
                        NodeDataService.StopSrvLinkComs(_portSet.PortSetNodeID, (error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, ShowOnUser: true);
                            }
                        });
                    }
                    else if (PortType == EnPortType.PORT_OPCUA)
                    {
                        NodeDataService.StopOpcUaComs(_portSet.PortSetNodeID, (error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, ShowOnUser: true);
                            }
                        });
                    }
                })));
            }
        }

        /// <summary>
        /// Sends the main view to a GAP path. ServLink ports, and any node whose display name has
        /// no period, open '_MASTER._SYS_INFO'; other nodes open their display name.
        /// </summary>
        public RelayCommand GoToGAPCommand
        {
            get
            {
                return (_goToGAPCommand ?? (_goToGAPCommand = new RelayCommand(()=>
                {
                    var ViewModel = ViewModelLocator.Main;
                    if (_portSet.PortType == EnPortType.PORT_SERVLNK || PortSettingDisplayName.Contains(".") == false)
                    {
                        ViewModel?.GoToGap(_psvm.Node, "_MASTER._SYS_INFO");
                    }
                    else
                    {
                        ViewModel?.GoToGap(_psvm.Node, PortSettingDisplayName);
                    }
                })));
            }
        }
        #endregion Commands

        /// <summary>
        /// Each command is created on first access and the same instance is reused afterwards.
        /// </summary>
        private RelayCommand? _restartEgdPort;
        private RelayCommand? _startComsCommand;
        private RelayCommand? _stopComsCommand;
        private RelayCommand? _goToGAPCommand;
        #region Properties
        /// <summary>
        /// Child nodes built from the model's ListSettings; null only while the constructor is
        /// still running InitPortSettings.
        /// </summary>
        public ReadOnlyCollection<PortSettingViewModel> PortSettings { get; }
        public string PortSettingName => _portSet.PortSetName;
        public EnPortType PortType => _portSet.PortType;
        public string PortSettingDisplayName { get; }
        public bool NameContainsPeriod { get; }

        private bool _isPortSettingChanged;
        /// <summary>
        /// Dirty flag for this node. Both true and false are copied up the Parent chain, so an edit
        /// in any child marks every ancestor, and WriteSettingsToCfg on the root reaches it.
        /// </summary>
        public bool IsPortSettingChanged
        {
            get { return _isPortSettingChanged; }
            set
            {
                if (_isPortSettingChanged == value) return;
                _isPortSettingChanged = value;
                if (Parent != null)
                {
                    Parent.IsPortSettingChanged = value;
                }
                OnPropertyChanged("IsPortSettingChanged");
            }
        }
        public ObservableCollection<IPSetting> IpNumbers
        {
            get { return _ipNumbers; }
        }
        /// <summary>
        /// Keeps PropertyChanged subscriptions in step with IpNumbers: added entries are hooked and
        /// removed ones unhooked, so entries dropped by UpdateAvailableIps stop reporting to this
        /// node.
        /// </summary>
        private void IpNumbers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if ((e.NewItems != null))
            {
                foreach (IPSetting item in e.NewItems)
                {
                    item.PropertyChanged += this.IPSetting_PropertyChanged;
                }
            }

            if ((e.OldItems != null))
            {
                foreach (IPSetting item in e.OldItems)
                {
                    item.PropertyChanged -= this.IPSetting_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Only changes to Enabled count as edits. They mark the node changed and record the new
        /// selection through UpdateIpNumberSettings.
        /// </summary>
        private void IPSetting_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Enabled")
            {
                IsPortSettingChanged = true;
                var ipSet = (IPSetting)sender!;
                if (ipSet != null)
                {
                    UpdateIpNumberSettings(ipSet.Number, ipSet.Enabled);
                }
            }
        }

        /// <summary>
        /// For a Modbus master, setting the current value again is not a no-op when any child
        /// differs, so the value still reaches every child. IsUdp is refreshed before the equality
        /// test and therefore follows the value even when nothing else changes.
        /// </summary>
        public string PortMedium
        {
            get { return _portMedium; }
            set
            {
                var same = true;
                if (_portMedium != value)
                {
                    same = false;
                }
                else if (PortType == EnPortType.PORT_MBMSTER && !String.IsNullOrEmpty(value))
                {
                    if (PortSettings?.Count > 0)
                    {
                        foreach (var port in PortSettings)
                        {
                            if (port.PortMedium != value)
                            {
                                same = false;
                                break;
                            }
                        }
                    }
                }

                IsUdp = value == "UDP";

                if (same) return;
                _portMedium = value;
                IsPortSettingChanged = true;
                // Each child's own setter runs, so every child is marked changed and raises its
                // own notification.
                if (PortType == EnPortType.PORT_MBMSTER && !String.IsNullOrEmpty(value))
                {
                    if (PortSettings?.Count > 0)
                    {
                        foreach (var port in PortSettings)
                        {
                            port.PortMedium = value;
                        }
                    }
                }
                OnPropertyChanged("PortMedium");
            }
        }
        private bool _isUdp;
        public bool IsUdp
        {
            get { return _isUdp; }
            set
            {
                if (_isUdp == value) return;
                _isUdp = value;
                OnPropertyChanged("IsUdp");
            }
        }

        private bool _portEnabled;
        /// <summary>
        /// Uses the same fan-out rule as PortMedium for Modbus masters.
        /// </summary>
        public bool PortEnabled
        {
            get { return _portEnabled; }
            set
            {
                var same = true;
                if (_portEnabled != value)
                {
                    same = false;
                }
                else if (PortType == EnPortType.PORT_MBMSTER)
                {
                    if (PortSettings?.Count > 0)
                    {
                        foreach (var port in PortSettings)
                        {
                            if (port.PortEnabled != value)
                            {
                                same = false;
                                break;
                            }
                        }
                    }
                }

                if (same) return;
                _portEnabled = value;
                IsPortSettingChanged = true;
                // Read from the model object through IsChildEnabled, not from the value just set
                // here.
                IsThisOrAnyChildEnabled = _portSet.IsChildEnabled();
                if (PortType == EnPortType.PORT_MBMSTER)
                {
                    if (PortSettings?.Count > 0)
                    {
                        foreach (var port in PortSettings)
                        {
                            port.PortEnabled = value;
                        }
                    }
                }
                OnPropertyChanged("PortEnabled");
            }
        }
        public string PortLL
        {
            get { return _portLL; }
            set
            {
                if (_portLL == value) return;
                _portLL = value;
                IsPortSettingChanged = true;
                OnPropertyChanged("PortLL");
            }
        }
        /// <summary>
        /// With children, the node's own value is returned only when every child's port parses as a
        /// number and the ports rise by exactly one from the first. For example, 5000, 5001, 5002
        /// shows the parent's value, while 5000, 5002 or any non-numeric child gives
        /// '&lt;different&gt;'.
        /// </summary>
        public string PortUDP
        {
            get
            {
                var retVal = _portUDP;
                if (PortSettings != null && PortSettings.Count > 0)
                {
                    if (!int.TryParse(PortSettings[0].PortUDP, out int startingVal))
                    {
                        retVal = "<different>";
                    }
                    else
                    {
                        var num = 0;
                        foreach (var port in PortSettings)
                        {
                            // The first child is the baseline, so the loop skips it and compares
                            // each later child with startingVal plus the child's position.
                            if (num == 0)
                            {
                                num++;
                                continue;
                            }
                            if (!int.TryParse(port.PortUDP, out int thisVal))
                            {
                                retVal = "<different>";
                                break;
                            }
                            if (thisVal != (startingVal + num))
                            {
                                retVal = "<different>";
                                break;
                            }
                            num++;
                        }
                    }
                }
                return retVal;
            }
            set
            {
                if (_portUDP == value) return;
                // Non-numeric input, including '<different>' typed back in, is ignored with no
                // message.
                if (!int.TryParse(value, out int val)) return;
                _portUDP = value;
                // Warns only when the medium is UDP. InitPortSettings sets PortMedium before
                // PortUDP, so a loaded UDP port below 5000 can show this dialog while the view
                // model is being built.
                if (IsUdp && (val < 5000) && ValidateUdpPort)
                {
                    ViewModelLocator.Main.ShowOkDialog("WARNING", String.Format("Port number ({0}) specified will work in simulation only.", val) + " Must be >= 5000 to work on Obtanix hardware", DIALOG_ICON.Warn);
                }
                // Children get consecutive ports counted up from val: setting '5000' with three
                // children gives them 5000, 5001 and 5002.
                if (PortSettings != null)
                {
                    int num = 0;
                    foreach (var port in PortSettings)
                    {
                        port.ValidateUdpPort = false;
                        port.PortUDP = (val + (num++)).ToString();
                        port.ValidateUdpPort = true;
                    }
                }
                IsPortSettingChanged = true;
                OnPropertyChanged("PortUDP");
            }
        }
        /// <summary>
        /// For Modbus masters the scan rate fans out to children under the same sameness rule as
        /// PortMedium.
        /// </summary>
        public string PortRate
        {
            get { return _portRate; }
            set
            {
                var same = true;
                if (_portRate != value)
                {
                    same = false;
                }
                else if (PortType == EnPortType.PORT_MBMSTER)
                {
                    if (PortSettings?.Count > 0)
                    {
                        foreach (var port in PortSettings)
                        {
                            if (port.PortRate != value)
                            {
                                same = false;
                                break;
                            }
                        }
                    }
                }

                if (same) return;
                _portRate = value;
                if (PortType == EnPortType.PORT_MBMSTER)
                {
                    if (PortSettings?.Count > 0)
                    {
                        foreach (var port in PortSettings)
                        {
                            port.PortRate = value;
                        }
                    }
                }
                IsPortSettingChanged = true;
                OnPropertyChanged("PortRate");
            }
        }
        /// <summary>
        /// With children, the node's own value is shown when every child matches the first child's
        /// address; otherwise the getter returns '&lt;different&gt;'.
        /// </summary>
        public string PortSlaveAddr
        {
            get
            {
                string retVal = _portSlaveAddr;
                if (PortSettings != null && PortSettings.Count > 0)
                {
                    var startingVal = PortSettings[0].PortSlaveAddr;
                    foreach (var port in PortSettings)
                    {
                        if (!port.PortSlaveAddr.Equals(startingVal))
                        {
                            retVal = "<different>";
                            break;
                        }
                    }
                }
                return retVal;
            }
            set
            {
                if (_portSlaveAddr == value) return;
                // Unlike PortUDP, the same value goes to every child, and this applies to any port
                // type that has children.
                if (PortSettings != null)
                {
                    foreach (var port in PortSettings)
                    {
                        port.PortSlaveAddr = value;
                    }
                }
                _portSlaveAddr = value;
                IsPortSettingChanged = true;
                OnPropertyChanged("PortSlaveAddr");
            }
        }
        /// <summary>
        /// Aggregates and fans out in the same way as PortSlaveAddr.
        /// </summary>
        public string PortIPAddr
        {
            get
            {
                string retVal = _portIPAddr;
                if (PortSettings != null && PortSettings.Count > 0)
                {
                    var startingVal = PortSettings[0].PortIPAddr;
                    foreach (var port in PortSettings)
                    {
                        if (!port.PortIPAddr.Equals(startingVal))
                        {
                            retVal = "<different>";
                            break;
                        }
                    }
                }
                return retVal;
            }
            set
            {
                if (_portIPAddr == value) return;
                if (PortSettings != null)
                {
                    foreach (var port in PortSettings)
                    {
                        port.PortIPAddr = value;
                    }
                }
                _portIPAddr = value;
                IsPortSettingChanged = true;
                OnPropertyChanged("PortIPAddr");
                // Recomputed on every edit so the resolved address appears only while it differs
                // from the entered one.
                ShowResolved = _portIPAddr != PortIPAddrRes;
            }
        }
        public static string IPToolTip
        {
            get
            {
                return "Destination IP address can be entered in any of these formats:\n   1) IP dot notation - xxx.xxx.xxx.xxx\n   2) By CE number - NCE<node number>_<port#> or CE<node number>_<port#>\n   3) By Node Name - <node name>_<port#>\nExamples: 192.168.244.1, NCE1_3 and XGAP_1";
            }
        }
        /// <summary>
        /// Filled from the node service by UpdateLinkStatus. It is not an edit, so it does not mark
        /// the node changed.
        /// </summary>
        public string PortIPAddrRes
        {
            get { return _portIPAddrRes; }
            set
            {
                if (_portIPAddrRes == value) return;
                _portIPAddrRes = value;
                OnPropertyChanged("PortIPAddrRes");
                ShowResolved = PortIPAddr != _portIPAddrRes;
            }
        }
        public static string IPResToolTip
        {
            get
            {
                return "Resolved IP Address:\nThis is updated when a project runs or\nthis modbus master is started.";
            }
        }
        /// <summary>
        /// Serial values are kept in display form, such as 'COM3', '19.2 K' or 'Binary'; conversion
        /// to the stored form happens only in SavePortSettings.
        /// </summary>
        public string SerialPort
        {
            get { return _serialPort; }
            set
            {
                if (_serialPort == value) return;
                _serialPort = value;
                IsPortSettingChanged = true;
                OnPropertyChanged("SerialPort");
            }
        }
        public string SerialBaud
        {
            get { return _serialBaud; }
            set
            {
                if (_serialBaud == value) return;
                _serialBaud = value;
                IsPortSettingChanged = true;
                OnPropertyChanged("SerialBaud");
            }
        }
        public string SerialParity
        {
            get { return _serialParity; }
            set
            {
                if (_serialParity == value) return;
                _serialParity = value;
                IsPortSettingChanged = true;
                OnPropertyChanged("SerialParity");
            }
        }
        public string SerialDataBits
        {
            get { return _serialDataBits; }
            set
            {
                if (_serialDataBits == value) return;
                _serialDataBits = value;
                IsPortSettingChanged = true;
                OnPropertyChanged("SerialDataBits");
            }
        }
        public string SerialStopBits
        {
            get { return _serialStopBits; }
            set
            {
                if (_serialStopBits == value) return;
                _serialStopBits = value;
                IsPortSettingChanged = true;
                OnPropertyChanged("SerialStopBits");
            }
        }
        private bool _useDefaultCodes = false;
        public bool UseDefaultCodes
        {
            get { return _useDefaultCodes; }
            set
            {
                if (_useDefaultCodes == value) return;
                _useDefaultCodes = value;
                IsPortSettingChanged = true;
                OnPropertyChanged("UseDefaultCodes");
            }
        }
        private bool _hasNonDefaultCode = false;
        public bool HasNonDefaultCode
        {
            get { return _hasNonDefaultCode; }
            set
            {
                if (_hasNonDefaultCode == value) return;
                _hasNonDefaultCode = value;
                IsPortSettingChanged = true;
                OnPropertyChanged("HasNonDefaultCode");
            }
        }
        public string SerialMode
        {
            get { return _serialMode; }
            set
            {
                if (_serialMode == value) return;
                _serialMode = value;
                IsPortSettingChanged = true;
                OnPropertyChanged("SerialMode");
            }
        }
        /// <summary>
        /// Turns the node's Modbus status code for this PortSetIndex into text: 0 is not running, 1
        /// is a link error, 2 means all four transfers are disabled, and 3 or more is running with
        /// status - 3 packets, so status 10 reads 'Received 7 Packets'. It also refreshes the
        /// resolved IP, which updates ShowResolved.
        /// </summary>
        public void UpdateLinkStatus()
        {
            if (IsNodeDllLoaded)
            {
                var status = NodeDataService.GetModbusStatus(_psvm.NodeID, _portSet.PortSetIndex);
                string linkStatus;
                switch (status)
                {
                    case 0:
                        linkStatus = "Not Running";
                        break;
                    case 1:
                        linkStatus = "Running - Link Error";
                        break;
                    case 2:
                        linkStatus = "Running - BR, BW, AR and AW all disabled";
                        break;
                    default:
                        linkStatus = String.Format("Running - Received {0} Packets", status - 3);
                        break;
                }
                LinkStatus = linkStatus;
                PortIPAddrRes = NodeDataService.GetResolvedIP(_psvm.NodeID, _portSet.PortSetIndex);
            }
            else
            {
                LinkStatus = "Not Running";
            }
        }
        /// <summary>
        /// Refreshes IpNumbers from the config service in place rather than rebuilding it, so
        /// existing entries keep their Enabled state. The new list is walked alongside the current
        /// one by position: a changed address is copied in, an emptied address is removed, and
        /// positions past the end of the current list are appended. Nothing happens until
        /// ReadConfigData has filled the list.
        /// </summary>
        public void UpdateAvailableIps()
        {
            ConfigDataService.GetIpNumbers(_psvm.NodeID, (ipnums, error) =>
            {
                if (error != null)
                {
                    NveException.HandleCfgDataException(error, ShowOnUser: true);
                }
                else
                {
                    int ncur = 0;
                    if (IpNumbers.Count == 0) { return; }
                    foreach (var ip in ipnums)
                    {
                        if (ncur < IpNumbers.Count)
                        {
                            if (ip.IP != IpNumbers[ncur].IP)
                            {
                                // An emptied address removes its entry. If that entry was selected
                                // and is not the first, the entry before it takes over the
                                // selection. Stepping ncur back makes the increment below leave it
                                // on the entry that moved into the removed slot.
                                if (ip.IP.Length == 0)
                                {
                                    if (IpNumbers[ncur].Enabled && (ncur > 0))
                                    {
                                        IpNumbers[ncur - 1].Enabled = true;
                                    } 
                                    IpNumbers.Remove(IpNumbers[ncur]);
                                    ncur--;
                                }
                                else
                                {
                                    IpNumbers[ncur].IP = ip.IP; 
                                }
                            }
                        }
                        else
                        {
                            // Positions past the current list are new addresses. They are added
                            // only if their Number is within the node's supported count and the
                            // address is not empty. Their checked state comes from SLUseIP at
                            // Number - 1, so Number must be 8 or below.
                            if ((ip.Number <= ConfigDataService.GetNumIpsSupported(_portSet.PortSetNodeID)) && (ip.IP.Length > 0))
                            {
                                // two objects are being used so that
                                // the drop down in port settings and the drop
                                // down for diags.do not interfere with each other
                                // exampel the Node Ip1 flag and the Loopback Ip1 flag
                                ip.Enabled = SLUseIP[ip.Number - 1].Equals("1", StringComparison.InvariantCultureIgnoreCase);
                                IpNumbers.Add(ip);
                            }
                        }
                        ncur++;
                    }
                    // One remaining address is forced on and locked, except for an EGD producer,
                    // which may run with no address; with several entries the first becomes
                    // uncheckable again.
                    if ((IpNumbers.Count == 1) && !_portSet.IsEgdProducer)
                    {
                        IpNumbers[0].CanBeUnChecked = false;
                        IpNumbers[0].Enabled = true;
                    }
                    else if (IpNumbers.Count > 0)
                    {
                        IpNumbers[0].CanBeUnChecked = true;
                    }
                }
            });
        }
        public string LinkStatus
        {
            get { return _linkStatus; }
            set
            {
                if (value != _linkStatus)
                {
                    _linkStatus = value;
                    OnPropertyChanged("LinkStatus");
                }
            }
        }
        /// <summary>
        /// Status 0 means not running, so Start is enabled and Stop disabled; any other status
        /// reverses both. Without the node DLL loaded, both are off.
        /// </summary>
        public void IsModbusReadyToStart()
        {
            if (IsNodeDllLoaded)
            {
                var status = NodeDataService.GetModbusStatus(_psvm.NodeID, _portSet.PortSetIndex);
                var ready = status == 0;
                IsModbusStartEnabled = ready;
                IsModbusStopEnabled = !ready;
            }
            else
            {
                IsModbusStartEnabled = false;
                IsModbusStopEnabled = false;
            }
        }
        /// <summary>
        /// Same rule as IsModbusReadyToStart, applied to the node-wide OPC UA state.
        /// </summary>
        public void IsOpcUaReadyToStart()
        {
            if (IsNodeDllLoaded)
            {
                var status = NodeDataService.OpcUaOn(_psvm.NodeID);
                var ready = status == 0;
                IsOpcUaStartEnabled = ready;
                IsOpcUaStopEnabled = !ready;
            }
            else
            {
                IsOpcUaStartEnabled = false;
                IsOpcUaStopEnabled = false;
            }
        }
        /// <summary>
        /// Same rule as IsModbusReadyToStart, applied to the node-wide ServLink state.
        /// </summary>
        public void IsServlinkReadyToStart()
        {
            if (IsNodeDllLoaded)
            {
                var status = NodeDataService.ServlinkOn(_psvm.NodeID);
                var ready = status == 0;
                IsServlinkStartEnabled = ready;
                IsServlinkStopEnabled = !ready;
            }
            else
            {
                IsServlinkStartEnabled = false;
                IsServlinkStopEnabled = false;
            }
        }
        private bool _showEnabledFlag;
        public bool ShowEnabledFlag
        {
            get { return _showEnabledFlag; }
            set
            {
                if (_showEnabledFlag == value) return;
                _showEnabledFlag = value;
                OnPropertyChanged("ShowEnabledFlag");
            }
        }
        private bool _showMediumFlag;
        public bool ShowMediumFlag
        {
            get { return _showMediumFlag; }
            set
            {
                if (_showMediumFlag == value) return;
                _showMediumFlag = value;
                OnPropertyChanged("ShowMediumFlag");
            }
        }
        private bool _isExpanded;
        /// <summary>
        /// Expanding a node also expands every ancestor, even when this node was already expanded,
        /// so a restored child is never hidden under a collapsed parent.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
                if (_isExpanded && Parent != null)
                {
                    Parent.IsExpanded = true;
                }
            }
        }
        private bool _isModbusStartEnabled;
        public bool IsModbusStartEnabled
        {
            get { return _isModbusStartEnabled; }
            set
            {
                if (value != _isModbusStartEnabled)
                {
                    _isModbusStartEnabled = value;
                    OnPropertyChanged("IsModbusStartEnabled");
                }
            }
        }
        private bool _isModbusStopEnabled;
        public bool IsModbusStopEnabled
        {
            get { return _isModbusStopEnabled; }
            set
            {
                if (value != _isModbusStopEnabled)
                {
                    _isModbusStopEnabled = value;
                    OnPropertyChanged("IsModbusStopEnabled");
                    // ShowResolved depends on this value, so its change is raised as well.
                    OnPropertyChanged("ShowResolved");
                }
            }
        }
        private bool _isServlinkStartEnabled;
        public bool IsServlinkStartEnabled
        {
            get { return _isServlinkStartEnabled; }
            set
            {
                if (value != _isServlinkStartEnabled)
                {
                    _isServlinkStartEnabled = value;
                    OnPropertyChanged("IsServlinkStartEnabled");
                }
            }
        }
        private bool _isServlinkStopEnabled;
        public bool IsServlinkStopEnabled
        {
            get { return _isServlinkStopEnabled; }
            set
            {
                if (value != _isServlinkStopEnabled)
                {
                    _isServlinkStopEnabled = value;
                    OnPropertyChanged("IsServlinkStopEnabled");
                }
            }
        }
        private bool _isOpcUaStartEnabled;
        public bool IsOpcUaStartEnabled
        {
            get { return _isOpcUaStartEnabled; }
            set
            {
                if (value != _isOpcUaStartEnabled)
                {
                    _isOpcUaStartEnabled = value;
                    OnPropertyChanged("IsOpcUaStartEnabled");
                }
            }
        }
        private bool _isOpcUaStopEnabled;
        public bool IsOpcUaStopEnabled
        {
            get { return _isOpcUaStopEnabled; }
            set
            {
                if (value != _isOpcUaStopEnabled)
                {
                    _isOpcUaStopEnabled = value;
                    OnPropertyChanged("IsOpcUaStopEnabled");
                }
            }
        }
        private bool _isSelected;
        /// <summary>
        /// On any change, including deselection, the owning view model's SelectedPortSetting is
        /// pointed at this node.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    if (_psvm != null)
                    {
                        _psvm.SelectedPortSetting = this;
                    }
                    OnPropertyChanged("IsSelected");
                }
            }
        }
        /// <summary>
        /// False when no main view model is available.
        /// </summary>
        public static bool IsProjectLoaded
        {
            get
            {
                var model = ViewModelLocator.Main;
                return model?.IsProjectLoaded == true;
            }
        }
        public bool IsNodeDllLoaded
        {
            get
            {
                var model = ViewModelLocator.Main;
                return model?.IsNodeDllLoaded(_psvm.NodeID) == true;
            }
        }
        private bool _isThisOrAnyChildEnabled;
        public bool IsThisOrAnyChildEnabled
        {
            get { return _isThisOrAnyChildEnabled; }
            set
            {
                if (_isThisOrAnyChildEnabled == value) return;
                _isThisOrAnyChildEnabled = value;
                OnPropertyChanged("IsThisOrAnyChildEnabled");
            }
        }
        private bool _showResolved;
        /// <summary>
        /// The resolved address is shown only when it differs from the entered one and the link
        /// counts as running, that is, when Stop is enabled.
        /// </summary>
        public bool ShowResolved
        {
            get
            {
                return _showResolved && IsModbusStopEnabled;
            }
            set
            {
                if (value != _showResolved)
                {
                    _showResolved = value;
                    OnPropertyChanged("ShowResolved");
                }
            }
        }
        public PortSettingViewModel? Parent { get; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Clears the dirty flag on this node and on every descendant; because the setter copies
        /// false upward, ancestors are cleared too.
        /// </summary>
        public void ResetPortSettingChangedFlag()
        {
            IsPortSettingChanged = false;
            if (PortSettings == null) return;
            foreach (var psvm in PortSettings)
            {
                psvm.ResetPortSettingChangedFlag();
            }
        }

        /// <summary>
        /// Collects the names of expanded nodes depth-first, each node before its descendants. It
        /// uses PortSettingName, not the display name, so nodes with the same name in different
        /// branches share one entry.
        /// </summary>
        public void GetExpandedNodes(ref List<String> expNodes)
        {
            if (expNodes == null)
            {
                throw new ArgumentNullException(nameof(expNodes));
            }
            if (IsExpanded)
            {
                expNodes.Add(PortSettingName);
            }
            if (PortSettings == null) return;
            List<String> subNodes = new();
            foreach (var psvm in PortSettings)
            {
                psvm.GetExpandedNodes(ref subNodes);
            }
            expNodes.AddRange(subNodes);
        }

        /// <summary>
        /// Restores expansion from a list of names; a match also expands ancestors through the
        /// IsExpanded setter. Nodes not in the list are left as they are, not collapsed.
        /// </summary>
        public void SetExpandedNodes(List<String> expNodes)
        {
            if (expNodes == null)
            {
                throw new ArgumentNullException(nameof(expNodes));
            }
            if (expNodes.Contains(PortSettingName))
            {
                IsExpanded= true;
            }
            if (PortSettings == null) return;
            foreach (var psvm in PortSettings)
            {
                psvm.SetExpandedNodes(expNodes);
            }
        }
        /// <summary>
        /// Recomputes IsThisOrAnyChildEnabled from the model for the whole subtree.
        /// </summary>
        public void UpdateEnabledFlag()
        {
            IsThisOrAnyChildEnabled = _portSet.IsChildEnabled();
            if (PortSettings == null) return;
            foreach (var psvm in PortSettings)
            {
                psvm.UpdateEnabledFlag();
            }
        }
        /// <summary>
        /// Loads every editable value from the model, applies the IP enables, clears the flag the
        /// setters raised, then reloads children. The order matters: PortMedium sets IsUdp, which
        /// the PortUDP setter checks. Any exception, such as int.Parse failing on a non-numeric
        /// serial port, is reported as a warning, and the assignments after it are skipped.
        /// </summary>
        public void InitPortSettings()
        {
            try
            {
                UseDefaultCodes = _portSet.UseDefaultCodesFlag;
                HasNonDefaultCode = _portSet.HasNonDefaultCodeFlag;
                PortMedium = _portSet.Medium;
                PortEnabled = _portSet.EnabledFlag;
                PortLL = _portSet.PortLL;
                PortUDP = _portSet.UDPPort;
                PortRate = _portSet.ScanRate;
                PortSlaveAddr = _portSet.SlaveAdd;
                PortIPAddr = _portSet.IPAddress;
                SerialPort = GetSerialPortDisplayString();
                SerialBaud = GetSerialBaudDisplayString();
                SerialParity = _portSet.Parity;
                SerialDataBits = _portSet.DataBits;
                SerialStopBits = _portSet.StopBits;
                SerialMode = GetSerialModeDisplayString();
                // Copies all eight flags by index, so both lists must hold at least eight entries.
                for (int i = 0; i < 8; i++)
                {
                    SLUseIP[i] = _portSet.SLUseIP[i];
                }
                WhichIpNum = _portSet.WhichIpNum;
                UpdateIPEnables();
                // The setters above mark the node changed; clearing the flag here leaves a freshly
                // loaded node clean.
                IsPortSettingChanged = false;
                if (PortSettings == null) return;

                if (PortSettings.Count > 0)
                {
                    foreach (var portSetting in PortSettings)
                    {
                        portSetting.InitPortSettings();
                    }
                }
            }
            catch (Exception ex)
            {
                NveException.HandleWarningException(ex);
            }
        }

        /// <summary>
        /// Saves an edited subtree: it copies values into the model, clears the flag, applies the
        /// model's node updates through the config service, then recurses. An unchanged node
        /// returns null at once and skips its children, which is why child edits must mark their
        /// ancestors. Each failure is already shown, and the value returned is whatever the last
        /// write assigned to error.
        /// </summary>
        public NveException? WriteSettingsToCfg()
        {
            NveException? error = null;
            if (!IsPortSettingChanged) return null;

            SavePortSettings();
            IsPortSettingChanged = false;

            foreach (var force in _portSet.GetNodeUpdates())
            {
                // Only complete updates are sent: the section number and node ID must be nonzero,
                // and the section name, setting name and value must be non-empty.
                if (force.SectionNumber != 0 && force.NodeID != 0
                    && force.SectionName.Length > 0
                    && force.SettingName.Length > 0
                    && force.Value.Length > 0)
                {
                    VLog($"Update setting: for node:{ force.NodeID } section: { force.SectionName }" +
                    $" setting: { force.SettingName } value: { force.Value}");
                    error = ConfigDataService.UpdateNodeSetting(force.NodeID, force.SectionName, force.SettingName, force.Value);
                    if (error != null)
                    {
                        NveException.HandleCfgDataException(error, ShowOnUser: true);
                    }
                }
            }

            if (PortSettings == null) return error;
            foreach (var psvm in PortSettings)
            {
                // Each child's result replaces error, so the return value is the last child's
                // result.
                error = psvm.WriteSettingsToCfg();
            }
            return error;
        }

        /// <summary>
        /// Case-insensitive substring match on the setting name; empty text or an empty name never
        /// matches.
        /// </summary>
        public bool NameContainsText(string text)
        {
            if (String.IsNullOrEmpty(text) || String.IsNullOrEmpty(PortSettingName))
            {
                return false;
            }

            return PortSettingName.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) > -1;
        }
        #endregion Methods

        #region Private Methods
        /// <summary>
        /// Fills IpNumbers once a project is loaded and the port belongs to a node (ID not 0), then
        /// applies the stored selection. Entries are kept only when their Number is within the
        /// node's supported count and their address is not empty.
        /// </summary>
        private void ReadConfigData()
        {
            if (_portSet == null) return;
            if (_portSet.PortSetNodeID == 0) return;
            if (IsProjectLoaded == false) return;

            ConfigDataService.GetIpNumbers(_portSet.PortSetNodeID, (ipnums, error) =>
            {
                if (error != null)
                {
                    NveException.HandleCfgDataException(error, ShowOnUser: true);
                }
                else
                {
                    IpNumbers.Clear();
                    // Hooking the handler after Clear means it sees only the entries added below,
                    // and each of them gets its PropertyChanged subscription.
                    IpNumbers.CollectionChanged += this.IpNumbers_CollectionChanged;
                    foreach (var ip in ipnums)
                    {                        
                        if ((ip.Number <= ConfigDataService.GetNumIpsSupported(_portSet.PortSetNodeID)) && (ip.IP.Length > 0))
                        {
                            IpNumbers.Add(ip);
                        }
                    }

                    // A lone address is forced on and locked unless the port is an EGD producer or
                    // consumer.
                    if (IpNumbers.Count == 1 && !_portSet.IsEgdProducer && !_portSet.IsEgdConsumer)
                    {
                        IpNumbers[0].CanBeUnChecked = false;
                        IpNumbers[0].Enabled = true;
                    }
                }
            });
            // Applies SLUseIP or WhichIpNum to whatever IpNumbers holds when GetIpNumbers returns.
            UpdateIPEnables();
        }

        /// <summary>
        /// Records an IP checkbox change in WhichIpNum or SLUseIP. Non-ServLink ports allow one
        /// address: checking Number 3 stores WhichIpNum '2' and unchecks every other entry.
        /// ServLink ports allow several addresses and copy each entry's state into SLUseIP.
        /// </summary>
        private void UpdateIpNumberSettings(int num, bool en)
        {
            if (_portSet.PortType != EnPortType.PORT_SERVLNK) // all other ports
            {
                var anyEn = false;
                foreach (var ips in IpNumbers)
                {
                    if (en)
                    {
                        var idx = num - 1;
                        if (ips.Number == num)
                        {
                            WhichIpNum = idx.ToString(CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            ips.Enabled = false;
                        }

                        anyEn |= ips.Enabled;
                    }
                    else
                    {
                        anyEn |= ips.Enabled;
                    }
                }

                // With nothing selected, an EGD producer keeps no address and the user is told how
                // one will be chosen; other ports fall back to the first entry with WhichIpNum
                // '0'.
                if (!anyEn)
                {
                    if (_portSet.IsEgdProducer)
                    {
                        // WhichIpNum should be 65535 when no IP selected and producer
                        WhichIpNum = "65535";
                        var ViewModel = ViewModelLocator.Main;
                        var msg = "When no IP address is selected, the network stack will determine the IP address to use";
                        ViewModel.ShowOkDialog("Egd Port Selection", msg, DIALOG_ICON.Info);
                    }
                    else
                    {
                        if (IpNumbers.Count > 0)
                        {
                            IpNumbers[0].Enabled = true;
                        }
                        WhichIpNum = "0";
                    }
                }
            }
            else // servlink
            {
                var anyEn = false;
                foreach (var ips in IpNumbers)
                {
                    // SLUseIP has eight slots, so the walk stops at the first entry numbered above
                    // 8.
                    if (ips.Number > 8)
                    {
                        break;
                    }
                    SLUseIP[(ips.Number - 1)] = ips.Enabled ? "1" : "0";
                    anyEn |= ips.Enabled;
                }

                // ServLink must use at least one address, so the first entry and SLUseIP[0] are
                // turned back on.
                if (!anyEn)
                {
                    if (IpNumbers.Count > 0)
                    {
                        IpNumbers[0].Enabled = true;
                    }
                    SLUseIP[0] = "1";
                }
            }
        }

        /// <summary>
        /// Copies display-form values back to the model in stored form, then recurses into
        /// children. The UDP port, slave address and IP address are read from the fields, so a
        /// parent's '&lt;different&gt;' summary never reaches the model.
        /// </summary>
        private void SavePortSettings()
        {
            _portSet.Medium = PortMedium;
            _portSet.SetEnabledFlag(PortEnabled);
            _portSet.PortLL = PortLL;
            _portSet.UDPPort = _portUDP;
            _portSet.ScanRate = PortRate;
            _portSet.SlaveAdd = _portSlaveAddr;
            _portSet.IPAddress = _portIPAddr;
            _portSet.Port = GetSerialPortSettingString();
            _portSet.Baud = GetSerialBaudSettingString();
            _portSet.Parity = SerialParity;
            _portSet.DataBits = SerialDataBits;
            _portSet.StopBits = SerialStopBits;
            _portSet.Mode = GetSerialModeSettingString();
            _portSet.SetUseDefaultCodesFlag(UseDefaultCodes);
            // SLUseIP slots at or beyond the node's supported IP count are stored as '0'; with 2
            // supported, slots 2 to 7 are cleared whatever the view holds.
            _portSet.NumIpsSupported = ConfigDataService.GetNumIpsSupported(_portSet.PortSetNodeID);
            for (int i = 0; i < 8; i++)
            {
                if (i < _portSet.NumIpsSupported)
                {
                    _portSet.SLUseIP[i] = SLUseIP[i];
                }
                else
                {
                    _portSet.SLUseIP[i] = "0";
                }
            }
            _portSet.WhichIpNum = WhichIpNum;
            if (PortSettings == null) return;
            if (PortSettings.Count > 0)
            {
                foreach (var portSetting in PortSettings)
                {
                    portSetting.SavePortSettings();
                }
            }
        }

        /// <summary>
        /// Maps stored baud numbers to the drop-down text, so '19200' becomes '19.2 K'; any other
        /// value, such as '9600', passes through unchanged.
        /// </summary>
        private string GetSerialBaudDisplayString()
        {
            if (String.IsNullOrEmpty(_portSet.Baud)) return "";
            var retVal = _portSet.Baud;
            switch(_portSet.Baud)
            {
                case "19200":
                    retVal = "19.2 K";
                    break;
                case "38400":
                    retVal = "38.4 K";
                    break;
                case "57600":
                    retVal = "57.6 K";
                    break;
                default:
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// Reverse of GetSerialBaudDisplayString, so a loaded value is saved back in the same form.
        /// </summary>
        private string GetSerialBaudSettingString()
        {
            var retVal = _serialBaud;
            switch (_serialBaud)
            {
                case "19.2 K":
                    retVal = "19200";
                    break;
                case "38.4 K":
                    retVal = "38400";
                    break;
                case "57.6 K":
                    retVal = "57600";
                    break;
                default:
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// A stored port may be a bare zero-based number or already a COM name. '0' becomes 'COM1'
        /// and 'COM3' stays as it is. A negative number is not shifted, so '-1' becomes 'COM-1'.
        /// int.Parse throws on any other text.
        /// </summary>
        private string GetSerialPortDisplayString()
        {
            if (String.IsNullOrEmpty(_portSet.Port)) return "";
            var retVal = _portSet.Port;
            if (!retVal.StartsWith("COM", StringComparison.InvariantCultureIgnoreCase))
            {
                int numVal = int.Parse(retVal, CultureInfo.InvariantCulture);
                if (numVal >= 0)
                {
                    numVal++;
                }
                retVal = "COM" + numVal.ToString();
            }
            return retVal;
        }

        /// <summary>
        /// Only ServLink stores a zero-based number: 'COM3' is saved as '2', and 'COM0' stays '0'.
        /// Other port types save the COM name as shown.
        /// </summary>
        private string GetSerialPortSettingString()
        {
            if (String.IsNullOrEmpty(_serialPort)) return "";
            var retVal = _serialPort;
            if (_portSet.PortType == EnPortType.PORT_SERVLNK)
            {
                if (_serialPort.StartsWith("COM", StringComparison.InvariantCultureIgnoreCase))
                {
                    retVal = retVal.Remove(0, 3);
                    int numVal = int.Parse(retVal, CultureInfo.InvariantCulture);
                    if (numVal > 0)
                    {
                        numVal--;
                    }
                    retVal = numVal.ToString(CultureInfo.InvariantCulture);
                }
            }
            return retVal;
        }
        /// <summary>
        /// The stored mode is upper-cased for display, and any value starting with RTU shows as
        /// 'Binary'; for example, 'ascii' shows as 'ASCII'.
        /// </summary>
        private string GetSerialModeDisplayString()
        {
            if (String.IsNullOrEmpty(_portSet.Mode)) return "";
            var retVal = _portSet.Mode.ToUpper(CultureInfo.InvariantCulture);
            if (retVal.StartsWith("RTU", StringComparison.InvariantCultureIgnoreCase))
            {
                retVal = "Binary";
            }
            return retVal;
        }
        /// <summary>
        /// Removes spaces, upper-cases, and maps 'Binary' back to 'RTU'; 'ASCII' is saved as
        /// 'ASCII'.
        /// </summary>
        private string GetSerialModeSettingString()
        {
            if (String.IsNullOrEmpty(_serialMode)) return "";
            var retVal = _serialMode.Replace(" ", "").ToUpper(CultureInfo.InvariantCulture);
            if (retVal.StartsWith("BINARY", StringComparison.InvariantCultureIgnoreCase))
            {
                retVal = "RTU";
            }
            return retVal;
        }
        #endregion Private Methods
    }
}
