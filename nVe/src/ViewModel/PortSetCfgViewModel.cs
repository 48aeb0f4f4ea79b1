/*
 * Backs a workspace tab that edits a node's communication port settings and shows one settings
 * control for whichever tree item is selected. Loading runs as a chain: InitDataFromNode, or a
 * matching server-status notification, calls ResetView; the config service hands sections to
 * CallbackSections; loading continues through the main view model's LoadPortSettingsCommand; and
 * settings returned to LoadSettingsFromConfig are parsed into PortSetting objects that ReloadTree
 * turns into CommSettings. The selected item drives PortMedium and SetControlView, which builds a
 * user control bound to that item. ApplyCommand writes edits back and RefreshView clears the
 * change flags, while a dispatcher timer started from InitWorkspace polls the selected item's
 * state.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MvvmDialogs;
using nVe.DataServices;
using nVe.Notifications;
using nVe.Utils;
using nVe.ViewModel.Dialogs;
using nVe.Views.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using VWF;

namespace nVe.ViewModel
{
    /// <summary>
    /// Holds one node's port tree; InitDataFromNode must set Node before InitWorkspace, because
    /// InitWorkspace, NumIpsSupported and the Can* checks read Node.NodeID or Node.NodeName.
    /// </summary>
    public class PortSetCfgViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Set once a NodeID 0 status message arrives while this node is CONNECTED, so that case
        /// reloads the view only once per InitWorkspace call, which clears it again.
        /// </summary>
        private bool _bConnectLoad;
        /// <summary>
        /// Location key for config sections named exactly "portset.cfg" with no ":" suffix; it is
        /// the only key LoadSettingsFromConfig reads.
        /// </summary>
        private const string _defaultLocation = "_default";
        private readonly IConfigDataService ConfigDataService;
        private readonly INodeDataService NodeDataService;
        private readonly IDialogService DialogService;

        /// <summary>
        /// These four ports are rebuilt by ParseCfgSettings from the same settings array and read
        /// by ReloadTree, so ReloadTree must not run before a successful parse.
        /// </summary>
        private PortSetting _servLinkPort;
        private PortSetting _ladderLogicPort;
        private PortSetting _egdPort;
        private PortSetting _opcUaPort;

        public PortSetCfgViewModel(IConfigDataService cfgData, INodeDataService nodeData, IDialogService dlgService)
        {
            ConfigDataService = cfgData;
            NodeDataService = nodeData;
            DialogService = dlgService;
            // Runs with no selection, so the tree starts out showing the generic parent control.
            SetControlView();
            // Lets WPF bind to _commSettings while it changes off the UI thread, with bindings
            // taking _lock around each access.
            BindingOperations.EnableCollectionSynchronization(_commSettings, _lock);
        }

        #region Model update timer

        /// <summary>
        /// Creates a new DispatcherTimer whose Tick runs on the dispatcher thread; msec is used as
        /// a millisecond interval, so InitWorkspace's 500 gives two ticks a second.
        /// </summary>
        private void StartModelTimer(int msec)
        {
            NveVMBase.VLog("START portsettings view udpate timer ");
            modelUpdateTimer = new DispatcherTimer();
            modelUpdateTimer.Tick += ModelUpdateTimer_Tick;
            modelUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, msec);
            modelUpdateTimer.Start();
            // A disconnected or failed node only produces a log line here; the timer runs either
            // way.
            if (Node.NodeServerStatus == NdMsg.EStatus.NOT_CONNECTED || Node.NodeServerStatus == NdMsg.EStatus.FAILED_TO_CONNECT)
            {
                NveVMBase.VLog("portsettings view is not connected");
            }
        }

        /// <summary>
        /// Safe to call when no timer exists; clearing the field lets InitWorkspace start a fresh
        /// timer later.
        /// </summary>
        public void StopModelTimer()
        {
            NveVMBase.VLog("STOP portsettings view udpate timer ");
            modelUpdateTimer?.Stop();
            modelUpdateTimer = null;
        }


        private DispatcherTimer modelUpdateTimer;


        /// <summary>
        /// When no project is loaded but the node still reports any status other than
        /// NOT_CONNECTED, the status is forced to NOT_CONNECTED and broadcast, and that tick skips
        /// polling the selection.
        /// </summary>
        private void ModelUpdateTimer_Tick(object? sender, EventArgs e)
        {
            if (Node.NodeServerStatus != NdMsg.EStatus.NOT_CONNECTED && !IsProjectLoaded)
            {
                Node.NodeServerStatus = NdMsg.EStatus.NOT_CONNECTED;
                MainViewModel.SendStatusNotification(Node);
                return;
            }
            // Only the selected item is polled each tick; the other items are left as they are
            // until they are selected.
            if (SelectedPortSetting != null)
            {
                SelectedPortSetting.IsModbusReadyToStart();
                SelectedPortSetting.IsServlinkReadyToStart();
                SelectedPortSetting.IsOpcUaReadyToStart();
                SelectedPortSetting.UpdateLinkStatus();
                SelectedPortSetting.UpdateAvailableIps();
            }
        }
        #endregion

        #region External Intface

        /// <summary>
        /// Entry point for showing a node: stores it, then starts the asynchronous section and
        /// settings load through ResetView.
        /// </summary>
        public void InitDataFromNode(NodeItem nd)
        {
            Node = nd;
            ResetView();
        }

        #endregion

        #region Commands

        private RelayCommand? _goToGAPCommand;
        /// <summary>
        /// ServLink items always navigate to the fixed "_MASTER._SYS_INFO" target; any other item
        /// navigates to its own setting name.
        /// </summary>
        public RelayCommand GoToGAPCommand => _goToGAPCommand ??= new RelayCommand(() =>
        {
            _ = SelectedPortSetting;
            MainViewModel? viewModel = ViewModelLocator.Main;
            if (SelectedPortSetting.PortType == EnPortType.PORT_SERVLNK)
            {
                viewModel?.GoToGap(Node, "_MASTER._SYS_INFO");
                return;
            }
            viewModel?.GoToGap(Node, SelectedPortSetting.PortSettingName);
        }, () => (SelectedPortSetting?.PortSettingName.Contains(".") ?? false) || SelectedPortSetting?.PortType == EnPortType.PORT_SERVLNK);

        private RelayCommand? _setCommonCommand;
        /// <summary>
        /// Opens the common comms dialog over the current CommSettings; when the dialog invokes its
        /// callback, pending edits are applied through ApplyCommand only if it can execute.
        /// </summary>
        public RelayCommand SetCommonCommand => _setCommonCommand ??= new RelayCommand(() =>
        {
            DlgCommonCommsViewModel? commVM = ViewModelLocator.DlgCommonComms;
            commVM.Init();
            commVM.SetCommsList(CommSettings);
            commVM.SetCallback(() =>
            {
                if (ApplyCommand.CanExecute(null))
                {
                    ApplyCommand.Execute(null);
                }
            });
            DialogService.ShowDialog<DlgCommonCommsView>(this, commVM);
        },
            () => true
            );

        /// <summary>
        /// Assigning each Modbus master child its own PortRate, PortMedium and PortEnabled values
        /// re-enters those setters with the current values; ReloadTree calls this right after
        /// adding the masters item.
        /// </summary>
        public void FixMasterRepeats()
        {
            foreach (var setting in CommSettings)
            {
                if (setting.PortType == EnPortType.PORT_MBMSTER)
                {
                    foreach (var master in setting.PortSettings)
                    {
                        master.PortRate = master.PortRate;
                        master.PortMedium = master.PortMedium;
                        master.PortEnabled = master.PortEnabled;
                    }
                }
            }
        }

        /// <summary>
        /// Stops at the first item whose IsPortSettingChanged is true, so with three items where
        /// the second changed only two are checked, and it returns true.
        /// </summary>
        private bool CommsSettingsChanged()
        {
            var changed = false;
            lock (CommSettings)
            {
                foreach (var setting in CommSettings)
                {
                    changed = setting.IsPortSettingChanged;
                    if (changed)
                    {
                        break;
                    }
                }
            }
            // Besides returning the result, this has a side effect: ModifiedFlag and the tab title
            // with its modified prefix follow the result, so every CanExecute query of
            // ApplyCommand or StartAllCommand refreshes the tab title.
            if (changed)
            {
                ModifiedFlag = true;
                DisplayName = NveAppAttributes.ModifiedFlagTabDisplay + UnmodDisplayName;
            }
            else
            {
                ModifiedFlag = false;
                DisplayName = UnmodDisplayName;
            }
            return changed;
        }

        private RelayCommand? _applyCommand;
        /// <summary>
        /// A write error on one item is reported and the loop moves on, so later items are still
        /// written; RefreshView then clears every change flag, which disables this command until
        /// the next edit.
        /// </summary>
        public RelayCommand ApplyCommand => _applyCommand ??= new RelayCommand(() =>
        {
            NveException? error;

            foreach (var setting in CommSettings)
            {
                error = setting.WriteSettingsToCfg();
                if (error != null)
                {
                    NveException.HandleCfgDataException(error);
                }
            }
            RefreshView();
        }, () => CommsSettingsChanged());

        private RelayCommand? _startAllCommand;
        /// <summary>
        /// Does nothing without a node; otherwise pending edits are applied first when ApplyCommand
        /// allows, then the node service is asked to start every comm link and reports failures
        /// through the callback.
        /// </summary>
        public RelayCommand StartAllCommand => _startAllCommand ??= new RelayCommand(() =>
        {
            if (Node == null)
            {
                return;
            }
            if (ApplyCommand.CanExecute(null))
            {
                ApplyCommand.Execute(null);
            }
            NodeDataService.StartAllComs(Node.NodeID, (NveException? error) =>
            {
                if (error != null)
                {
                    NveException.HandleNodeDataException(error);
                }
            });
        },
        () => CanStartAll()
        );

        private RelayCommand? _stopAllCommand;
        /// <summary>
        /// Does nothing without a node; errors from the node service arrive through the callback
        /// and are reported there.
        /// </summary>
        public RelayCommand StopAllCommand => _stopAllCommand ??= new RelayCommand(() =>
        {
            if (Node == null)
            {
                return;
            }
            NodeDataService.StopAllComs(Node.NodeID, (NveException error) =>
            {
                if (error != null)
                {
                    NveException.HandleNodeDataException(error);
                }
            });
        },
        () => CanStopAll()
        );

        private RelayCommand? _showHelpCommand;

        /// <summary>
        /// Opens the help page only when the main view model exists and its help command can
        /// execute.
        /// </summary>
        public RelayCommand ShowHelpCommand => _showHelpCommand ??= new RelayCommand(() =>
        {
            var mainVM = ViewModelLocator.Main;
            if (mainVM?.ShowHelpHtmlCommand.CanExecute(null) == true)
            {
                mainVM.ShowHelpHtmlCommand.Execute("GAP Node Communications Settings.html");
            }
        }
                );
        #endregion commands


        /// <summary>
        /// Number of IPs supported for the node type (ethernet only)
        /// </summary>
        public int NumIpsSupported => ConfigDataService.GetNumIpsSupported(Node.NodeID);

        /// <summary>
        /// Is the project loaded
        /// </summary>
        public static bool IsProjectLoaded => ViewModelLocator.Main is { IsProjectLoaded: true };

        /// <summary>
        /// Is the node DLL loaded
        /// </summary>
        public bool IsNodeDllLoaded => ViewModelLocator.Main is { } && ViewModelLocator.Main.IsNodeDllLoaded(Node.NodeID);

        /// <summary>
        /// NODE data associated with this object
        /// </summary>
        public NodeItem Node
        {
            // Null and the current node are ignored; a new node also copies its NodeID into the
            // inherited NodeID before change notification.
            get { return _node; }
            set
            {
                if (value == null || _node == value)
                {
                    return;
                }
                _node = value;
                NodeID = _node.NodeID;
                OnPropertyChanged(nameof(Node));
            }
        }
        private NodeItem _node;

        /// <summary>
        /// Current server connection status of the node
        /// </summary>
        public string StatusMessage
        {
            get { return _statusMessage; }
            set
            {
                if (_statusMessage == value)
                {
                    return;
                }
                _statusMessage = value;
                OnPropertyChanged(nameof(StatusMessage));
            }
        }
        private string _statusMessage = String.Empty;

        private readonly ObservableCollection<PortSettingViewModel> _commSettings = new();
        /// <summary>
        /// The same instance is kept for the object's life; ReloadTree and ErrorLoadingTree clear
        /// and refill it rather than replacing it, so bindings and the collection synchronization
        /// stay attached.
        /// </summary>
        public ObservableCollection<PortSettingViewModel> CommSettings
        {
            get
            {
                return _commSettings;
            }
        }

        /// <summary>
        /// settings currently selected in nav bar.
        /// </summary>
        public PortSettingViewModel SelectedPortSetting
        {
            // Null is ignored, so the selection can never be cleared once set.
            get { return _selectedPortSetting; }
            set
            {
                if (value == null || _selectedPortSetting == value)
                {
                    return;
                }
                _selectedPortSetting = value;
                // PortMedium must take the new item's medium before SetControlView runs, because
                // SetControlView writes PortMedium back into the selected item and would otherwise
                // copy the previous item's medium onto it; when the medium differs, the PortMedium
                // setter also builds a control view, so one may be built twice.
                PortMedium = _selectedPortSetting.PortMedium;
                SetControlView();
                OnPropertyChanged(nameof(SelectedPortSetting));
            }
        }
        private PortSettingViewModel _selectedPortSetting;

        /// <summary>
        /// flag used to tell if the enable flag shows
        /// </summary>
        public bool ShowEnabledFlag
        {
            // While an item is selected the getter returns that item's flag and overwrites the
            // backing field with it; the field is only returned as set when nothing is selected.
            get
            {
                if (_selectedPortSetting != null)
                {
                    _showEnabledFlag = SelectedPortSetting.ShowEnabledFlag;
                }
                return _showEnabledFlag;
            }
            set
            {
                if (_showEnabledFlag == value)
                {
                    return;
                }
                _showEnabledFlag = value;
                OnPropertyChanged(nameof(ShowEnabledFlag));
            }
        }
        private bool _showEnabledFlag;

        /// <summary>
        /// flag used to tell if the medium flag shows
        /// </summary>
        public bool ShowMediumFlag
        {
            // Same pattern as ShowEnabledFlag: the selected item's value wins, and the field is
            // the fallback with no selection.
            get
            {
                if (_selectedPortSetting != null)
                {
                    _showMediumFlag = SelectedPortSetting.ShowMediumFlag;
                }
                return _showMediumFlag;
            }
            set
            {
                if (_showMediumFlag == value)
                {
                    return;
                }
                _showMediumFlag = value;
                OnPropertyChanged(nameof(ShowMediumFlag));
            }
        }
        private bool _showMediumFlag;

        /// <summary>
        /// Medium for the selected port strings are UDP, TCP or Serial
        /// </summary>
        public string PortMedium
        {
            get => _portMedium;
            // A changed medium rebuilds the control view, which also pushes the new medium into
            // the selected item; the handlers below compare against "UDP", "Serial", "TCP" and
            // "TLS".
            set
            {
                if (_portMedium == value)
                {
                    return;
                }
                _portMedium = value;
                SetControlView();
                OnPropertyChanged(nameof(PortMedium));
            }
        }
        private string _portMedium = string.Empty;

        /// <summary>
        /// User control that gets shown for the currently selected port
        /// </summary>
        public FrameworkElement ControlView
        {
            get { return _controlView; }
            // Compared by reference, and SetControlView always creates a new control, so each
            // SetControlView call raises the change notification.
            set
            {
                if (_controlView == value)
                {
                    return;
                }

                _controlView = value;
                OnPropertyChanged(nameof(ControlView));
            }
        }
        private FrameworkElement _controlView = new();
        /// <summary>
        /// Maps a location taken from "portset.cfg:location" section names to its section; filled
        /// only by CallbackSections.
        /// </summary>
        private readonly Dictionary<string, NodeSection> _portSetCfgDict = new();

        /// <summary>
        /// check if the startall command is valid
        /// </summary>
        /// <returns></returns>
        public bool CanStartAll()
        {
            // Start is offered only while the node DLL is loaded, the enabled Modbus links are not
            // all on or ServLink is not on, and no edits are pending; with both service checks
            // returning 1 the result is false.
            bool canStart;
            if (!IsNodeDllLoaded)
            {
                return false;
            }
            var allModbusOn = NodeDataService.AllEnabledModbusOn(Node.NodeID) == 1;
            var servLinkOn = NodeDataService.EnabledServlinkOn(Node.NodeID) == 1;
            canStart = !allModbusOn || !servLinkOn;
            // CommsSettingsChanged also refreshes ModifiedFlag and the tab title as part of this
            // check.
            canStart &= !CommsSettingsChanged(); // if any settings changed, disable
            return canStart;
        }


        /// <summary>
        /// check if the stop all is valid
        /// </summary>
        /// <returns></returns>
        public bool CanStopAll()
        {
            // Stop is offered while the node DLL is loaded and either some enabled Modbus link is
            // not off or ServLink is on; all Modbus off (1) and ServLink off (0) gives false.
            bool canStop;
            if (!IsNodeDllLoaded)
            {
                return false;
            }
            var allModbusOff = NodeDataService.AllEnabledModbusOff(Node.NodeID) == 1;
            var servLinkOn = NodeDataService.EnabledServlinkOn(Node.NodeID) == 1;
            // Both operands are already computed booleans, so the non-short-circuit | yields the
            // same value as ||.
            canStop = !allModbusOff | servLinkOn;
            return canStop;
        }

        /// <summary>
        /// settings for modbus slaves
        /// </summary>
        public PortSetting ModbusSlaves { get; set; }

        /// <summary>
        /// settings for modbus masters
        /// </summary>
        public PortSetting ModbusMasters { get; set; }


        /// <summary>
        /// Replaced by new view models on every ReloadTree, so references held elsewhere go stale
        /// after a reload.
        /// </summary>
        public PortSettingViewModel PortsetModBusSlaves { get; set; }

        public PortSettingViewModel PortsetModBusMasters { get; set; }



        /// <summary>
        /// reload the tree view from settings sections
        /// </summary>
        private void ReloadTree()
        {
            // Expansion state is collected from the current items before they are cleared, then
            // reapplied to the new items by section name so a reload keeps the tree open where it
            // was.
            List<string> expSections = new();
            foreach (var setting in CommSettings)
            {
                setting.GetExpandedNodes(ref expSections);
            }

            PortsetModBusSlaves = new PortSettingViewModel(this, ModbusSlaves, ConfigDataService, NodeDataService);
            PortsetModBusMasters = new PortSettingViewModel(this, ModbusMasters, ConfigDataService, NodeDataService);
            var portsetServLink = new PortSettingViewModel(this, _servLinkPort, ConfigDataService, NodeDataService);
            var portsetLL = new PortSettingViewModel(this, _ladderLogicPort, ConfigDataService, NodeDataService);
            var portsetEgd = new PortSettingViewModel(this, _egdPort, ConfigDataService, NodeDataService);
            var portsetOpcUa = new PortSettingViewModel(this, _opcUaPort, ConfigDataService, NodeDataService);

            var needsLL = true;
            var needsEgd = true;
            var needsOpcUa = true;
            var needsMasters = true;
            var needsSlaves = true;
            var needsServlink = true;

            // checks for not adding items to the tree if they are not applicable to the node
            if (ModbusMasters.PortSetSectionName == null && ModbusMasters.ListSettings.Count == 0)
            {
                needsMasters = false;
            }
            if (ModbusSlaves.PortSetSectionName == null && ModbusSlaves.ListSettings.Count == 0)
            {
                needsSlaves = false;
            }
            // Ladder logic is dropped when its section is missing or PortLL is "0".
            if (_ladderLogicPort.PortSetSectionName == null || _ladderLogicPort.PortLL == "0")
            {
                needsLL = false;
            }
            // EGD is dropped only when the section is missing or WhichIpNum is "65534", and it
            // also has no list settings; with list settings present it stays.
            if (_egdPort.PortSetSectionName == null || _egdPort.WhichIpNum == 65534.ToString())
            {
                if (_egdPort.ListSettings.Count == 0)
                {
                    needsEgd = false;
                }
            }
            // OPC UA is dropped when its section is missing or WhichIpNum is "-1".
            if (_opcUaPort.PortSetSectionName == null || _opcUaPort.WhichIpNum == "-1")
            {
                needsOpcUa = false;
            }

            if (_servLinkPort.PortSetSectionName == null)
            {
                needsServlink = false;
            }

            // Items are added in a fixed order: slaves, masters, ServLink, ladder logic, EGD, OPC
            // UA; every one except ServLink also requires the main view model to report Licensed.
            CommSettings.Clear();
            if (needsSlaves && ViewModelLocator.Main.Licensed)
            {
                CommSettings.Add(PortsetModBusSlaves);
            }
            if (needsMasters && ViewModelLocator.Main.Licensed)
            {
                CommSettings.Add(PortsetModBusMasters);
                FixMasterRepeats();
            }
            if (needsServlink)
            {
                CommSettings.Add(portsetServLink);
            }
            if (needsLL && ViewModelLocator.Main.Licensed)
            {
                CommSettings.Add(portsetLL);
            }
            if (needsEgd && ViewModelLocator.Main.Licensed)
            {
                CommSettings.Add(portsetEgd);
            }
            if (needsOpcUa && ViewModelLocator.Main.Licensed)
            {
                CommSettings.Add(portsetOpcUa);
            }

            if (expSections.Count > 0)
            {
                foreach (var portSetVm in CommSettings)
                {
                    portSetVm.SetExpandedNodes(expSections);
                }
            }
            OnPropertyChanged(nameof(CommSettings));
        }

        /// <summary>
        /// Replaces the whole tree with a single PORT_ERR item carrying the message, with the
        /// enabled and medium flags hidden; SetControlView maps that type to the error control.
        /// </summary>
        private void ErrorLoadingTree(string msg)
        {
            PortSetting setting = new(_defaultLocation, "Error Loading Settings", "", 0, EnPortType.PORT_ERR,
                NumIpsSupported);
            PortSettingViewModel portsetErr = new(this, setting, ConfigDataService, NodeDataService)
            {
                PortSettingError = msg,
                ShowEnabledFlag = false,
                ShowMediumFlag = false
            };
            CommSettings.Clear();
            CommSettings.Add(portsetErr);
        }

        /// <summary>
        /// refresh the tree view.  currently sets enabled flag to the node state.
        /// </summary>
        public void RefreshView()
        {
            // Called after ApplyCommand, so once the changed flags are reset CommsSettingsChanged
            // returns false until the next edit.
            foreach (var comm in CommSettings)
            {
                comm.UpdateEnabledFlag();
                comm.ResetPortSettingChangedFlag();
            }
        }

        /// <summary>
        /// reset the view for a new node network load
        /// </summary>
        private void ResetView()
        {
            // Clearing the node's sections comes before the request; the rest of the load
            // continues in CallbackSections when the config service calls back.
            Node.Sections.Clear();
            ConfigDataService.GetSections(Node, CallbackSections);
        }

        /// <summary>
        /// callback after reading the node and network sections file
        /// </summary>
        /// <param name="sections"></param>
        /// <param name="nvex"></param>
        void CallbackSections(NodeSection[] sections, NveException nvex)
        {
            // On a service error the method returns quietly, leaving the previous dictionary and
            // tree in place.
            if (nvex != null)
            {
                return;
            }
            if (sections == null)
            {
                throw new ArgumentNullException(nameof(sections));
            }
            _portSetCfgDict.Clear();
            foreach (var sec in sections)
            {
                List<string> names = new();
                // "portset.cfg:abc" gives location "abc", "portset.cfg" gives "_default",
                // "portset.cfg:a:b" gives "a", and a name whose first part is not "portset.cfg" is
                // skipped.
                var split = sec.SectionName.Split(':');
                foreach (var str in split)
                {
                    names.Add(str);
                }

                if (names.Count <= 0 || names[0] != "portset.cfg")
                {
                    continue;
                }
                var loc = _defaultLocation;
                if (names.Count > 1)
                {
                    loc = names[1];
                }
                // A repeated location is reported and the first section with it is kept.
                if (_portSetCfgDict.ContainsKey(loc))
                {
                    NveException.HandleCfgDataException(new NveException("Attempting to add multiple port setting config id: " + loc));
                }
                else
                {
                    _portSetCfgDict.Add(loc, sec);
                }
            }

            StartLoadSettingsFromConfig();
        }

        /// <summary>
        /// start loading settings via the config service
        /// </summary>
        void StartLoadSettingsFromConfig()
        {
            // Shown until the load path finishes; loading goes on through the main view model's
            // LoadPortSettingsCommand with this view model as its parameter.
            StatusMessage = "Settings are loading";

            var main = ViewModelLocator.Main;
            if (main.LoadPortSettingsCommand.CanExecute(this))
            {
                main.LoadPortSettingsCommand.Execute(this);
            }
        }

        /// <summary>
        /// Load settings for the node from the node cfg file
        /// </summary>
        /// <param name="bDelayStatusMessage"></param>
        public void LoadSettingsFromConfig(bool bDelayStatusMessage)
        {
            
            // Without a default section only empty Modbus slave and master settings are created;
            // ReloadTree is not called, so the tree keeps whatever it showed before.
            if (!_portSetCfgDict.TryGetValue(_defaultLocation, out var section))
            {
                ParseCfgSettings(null);
                return;
            }

            NodeSection sec = section;
            try
            {
                sec = section;
                // Blocks the calling thread for 500 ms only when a delay is requested and the
                // section has fewer than 500 settings; with 120 settings and true it sleeps, with
                // 800 it does not.
                if (ConfigDataService.GetNumberOfSettings(sec) < 500)
                {
                    if (bDelayStatusMessage)
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                }
                ConfigDataService.GetSettings(sec, (NodeSetting[] settings, NveException error) =>
                {
                    // A service error is logged and reported, and the tree is replaced by the
                    // single error item.
                    if (error != null)
                    {
                        NveVMBase.VLog(error.Message + " calling GetSettings");
                        NveException.HandleCfgDataException(error);
                        ErrorLoadingTree(error.Message);
                        return;
                    }
                    ParseCfgSettings(settings);

                });
            }
            catch (NveException ex)
            {
                NveException.HandleCfgDataException(ex);
                ErrorLoadingTree(ex.Message);
            }
            catch (Exception ex)
            {
                NveException.HandleCfgDataException(new NveException(ex.Message));
                ErrorLoadingTree(ex.Message);
            }
            // Runs as soon as GetSettings returns, clearing the change flags of whatever items
            // CommSettings holds at that moment.
            foreach (var setting in CommSettings)
            {
#pragma warning disable S2589 // Boolean expressions should not be gratuitous
                setting.ResetPortSettingChangedFlag();
#pragma warning restore S2589
            }
        }

        /// <summary>
        /// Each value selects one user control in SetControlView; PORTSET_PARENT is the starting
        /// value and stays when no handler picks another.
        /// </summary>
        private enum EnPortSetXaml
        {
            PORTSET_PARENT,
            PORTSET_PARENT_NO_BOLD,
            PORTSET_TCP_MASTER,
            PORTSET_TCP_SLAVE,
            PORTSET_TCP_SRVLINK,
            PORTSET_UDP_SLAVE,
            PORTSET_SER_SLAVE,
            PORTSET_MASTER,
            PORTSET_UDP_MASTER,
            PORTSET_SER_MASTER,
            PORTSET_SER_SRVLINK,
            PORTSET_LL,
            PORTSET_EGD,
            PORTSET_OPCUA,
            PORTSET_LOAD_ERR,
        }

        /// <summary>
        /// handles getting the port set type for modbus slave ports
        /// </summary>
        /// <param name="pstype"></param>
        private void HandleSetViewModbusSlave(ref EnPortSetXaml pstype)
        {
            // Any medium other than UDP, Serial, TCP or TLS leaves pstype unchanged, so the parent
            // control is shown.
            if (_selectedPortSetting.PortMedium == "UDP")
            {
                pstype = EnPortSetXaml.PORTSET_UDP_SLAVE;
            }
            else if (_selectedPortSetting.PortMedium == "Serial")
            {
                pstype = EnPortSetXaml.PORTSET_SER_SLAVE;
            }
            else if (_selectedPortSetting.PortMedium == "TCP" || _selectedPortSetting.PortMedium == "TLS")
            {
                pstype = EnPortSetXaml.PORTSET_TCP_SLAVE;
            }
        }

        /// <summary>
        /// handles getting the port set type for modbus master ports
        /// </summary>
        /// <param name="pstype"></param>
        private void HandleSetViewModbusMaster(ref EnPortSetXaml pstype)
        {
            // An empty medium shows the parent control; a master that has child settings shows the
            // master list control whatever its medium; only a childless master is chosen by
            // medium.
            if (string.IsNullOrEmpty(_selectedPortSetting.PortMedium))
            {
                pstype = EnPortSetXaml.PORTSET_PARENT;
            }
            else if (_selectedPortSetting.PortSettings.Count > 0)
            {
                pstype = EnPortSetXaml.PORTSET_MASTER;
            }
            else if (_selectedPortSetting.PortMedium == "UDP")
            {
                pstype = EnPortSetXaml.PORTSET_UDP_MASTER;
            }
            else if (_selectedPortSetting.PortMedium == "Serial")
            {
                pstype = EnPortSetXaml.PORTSET_SER_MASTER;
            }
            else if (_selectedPortSetting.PortMedium == "TCP" || _selectedPortSetting.PortMedium == "TLS")
            {
                pstype = EnPortSetXaml.PORTSET_TCP_MASTER;
            }
        }

        /// <summary>
        /// handles getting the port set type for serlink ports
        /// </summary>
        /// <param name="pstype"></param>
        private void HandleSetViewServlink(ref EnPortSetXaml pstype)
        {
            // Only "TCP" gives the TCP ServLink control; any other value, including "TLS" or an
            // empty string, gives the serial ServLink control.
            if (_selectedPortSetting.PortMedium == "TCP")
            {
                pstype = EnPortSetXaml.PORTSET_TCP_SRVLINK;
            }
            else
            {
                pstype = EnPortSetXaml.PORTSET_SER_SRVLINK;
            }
        }

        /// <summary>
        /// set the view xaml for the currently selected port
        /// </summary>
        private void SetControlView()
        {
            // Starts as the parent control, which is what shows when nothing is selected or the
            // port type matches no branch.
            var pstype = EnPortSetXaml.PORTSET_PARENT;
            if (_selectedPortSetting != null)
            {
                ShowEnabledFlag = _selectedPortSetting.ShowEnabledFlag;
                ShowMediumFlag = _selectedPortSetting.ShowMediumFlag;
                // Pushes this view model's PortMedium into the selection, which is why the
                // SelectedPortSetting setter updates PortMedium first.
                SelectedPortSetting.PortMedium = PortMedium;
                if (_selectedPortSetting.PortType == EnPortType.PORT_MBSLAVE)
                {
                    HandleSetViewModbusSlave(ref pstype);
                }
                else if (_selectedPortSetting.PortType == EnPortType.PORT_MBMSTER)
                {
                    HandleSetViewModbusMaster(ref pstype);
                }
                else if (_selectedPortSetting.PortType == EnPortType.PORT_SERVLNK)
                {
                    HandleSetViewServlink(ref pstype);
                }
                else if (_selectedPortSetting.PortType == EnPortType.PORT_LL)
                {
                    pstype = EnPortSetXaml.PORTSET_LL;
                }
                else if (_selectedPortSetting.PortType == EnPortType.PORT_EGD)
                {
                    // An EGD item with child settings gets the non-bold parent control; an EGD
                    // item without children gets the EGD editor.
                    if (_selectedPortSetting.PortSettings.Count > 0)
                    {
                        pstype = EnPortSetXaml.PORTSET_PARENT_NO_BOLD;
                    }
                    else
                    {
                        pstype = EnPortSetXaml.PORTSET_EGD;
                    }
                }
                else if (_selectedPortSetting.PortType == EnPortType.PORT_OPCUA)
                {
                    pstype = EnPortSetXaml.PORTSET_OPCUA;
                }
                else if (_selectedPortSetting.PortType == EnPortType.PORT_ERR)
                {
                    pstype = EnPortSetXaml.PORTSET_LOAD_ERR;
                }
            }

            // Every enum value has a case, so a new control instance is created on each call and
            // the old one is dropped.
            switch (pstype)
            {
                case EnPortSetXaml.PORTSET_PARENT:
                    ControlView = new nVe.UserControls.PortSetCfgParent();
                    break;
                case EnPortSetXaml.PORTSET_PARENT_NO_BOLD:
                    ControlView = new nVe.UserControls.PortSetCfgParentNoBold();
                    break;
                case EnPortSetXaml.PORTSET_UDP_SLAVE:
                    ControlView = new nVe.UserControls.PortSetCfgUdpSlave();
                    break;
                case EnPortSetXaml.PORTSET_UDP_MASTER:
                    ControlView = new nVe.UserControls.PortSetCfgUdpMaster();
                    break;
                case EnPortSetXaml.PORTSET_MASTER:
                    ControlView = new nVe.UserControls.PortSetCfgMaster();
                    break;
                case EnPortSetXaml.PORTSET_TCP_MASTER:
                    ControlView = new nVe.UserControls.PortSetCfgTCPMaster();
                    break;
                case EnPortSetXaml.PORTSET_TCP_SLAVE:
                    ControlView = new nVe.UserControls.PortSetCfgTCPSlave();
                    break;
                case EnPortSetXaml.PORTSET_TCP_SRVLINK:
                    ControlView = new nVe.UserControls.PortSetCfgTCPServLink();
                    break;
                case EnPortSetXaml.PORTSET_SER_SRVLINK:
                    ControlView = new nVe.UserControls.PortSetCfgSerServLink();
                    break;
                case EnPortSetXaml.PORTSET_SER_SLAVE:
                    ControlView = new nVe.UserControls.PortSetCfgSerSlave();
                    break;
                case EnPortSetXaml.PORTSET_SER_MASTER:
                    ControlView = new nVe.UserControls.PortSetCfgSerMaster();
                    break;
                case EnPortSetXaml.PORTSET_LL:
                    ControlView = new nVe.UserControls.PortSetCfgLadderLogic();
                    break;
                case EnPortSetXaml.PORTSET_EGD:
                    ControlView = new nVe.UserControls.PortSetCfgEgd();
                    break;
                case EnPortSetXaml.PORTSET_OPCUA:
                    ControlView = new nVe.UserControls.PortSetCfgOpcUa();
                    break;
                case EnPortSetXaml.PORTSET_LOAD_ERR:
                    ControlView = new nVe.UserControls.PortSetCfgErr();
                    break;
                default: break;

            }
            if (ControlView == null)
            {
                return;
            }
            // The new control binds to the selected item; at construction time nothing is
            // selected, so the DataContext is null.
            ControlView.DataContext = SelectedPortSetting;
        }

        /// <summary>
        /// Parses the config settings into port setting objects for the view
        /// </summary>
        /// <param name="sets">list of config serttings</param>
        /// <exception cref="NveException">error parsing values to port settings</exception>
        private void ParseCfgSettings(NodeSetting[] sets)
        {
            // With no settings only the two Modbus containers are created, empty, and the method
            // returns before the other ports or ReloadTree are touched.
            if (sets == null)
            {
                ModbusSlaves = new PortSetting(_defaultLocation, "Modbus Slaves", "", 0, EnPortType.PORT_MBSLAVE, NumIpsSupported);
                ModbusMasters = new PortSetting(_defaultLocation, "Modbus Masters", "", 0, EnPortType.PORT_MBMSTER, NumIpsSupported);
                return;
            }
            // Every port is loaded from the same settings array; Modbus masters pass 1000 as the
            // first LoadSettings argument where all other ports pass 0.
            ModbusSlaves = new PortSetting(_defaultLocation, "Modbus Slaves", "", 0, EnPortType.PORT_MBSLAVE, NumIpsSupported);
            var nvEx = ModbusSlaves.LoadSettings(0, sets);
            // The first load error is thrown, which stops parsing the remaining ports and skips
            // ReloadTree.
            if (nvEx != null)
            {
                throw nvEx;
            }

            ModbusMasters = new PortSetting(_defaultLocation, "Modbus Masters", "", 0, EnPortType.PORT_MBMSTER, NumIpsSupported);
            nvEx = ModbusMasters.LoadSettings(1000, sets);
            if (nvEx != null)
            {
                throw nvEx;
            }

            _servLinkPort = new PortSetting(_defaultLocation, "ServLink Port", "", 0, EnPortType.PORT_SERVLNK, NumIpsSupported);
            nvEx = _servLinkPort.LoadSettings(0, sets);
            if (nvEx != null)
            {
                throw nvEx;
            }

            _ladderLogicPort = new PortSetting(_defaultLocation, "Ladder Logic Port", "", 0, EnPortType.PORT_LL, NumIpsSupported);
            nvEx = _ladderLogicPort.LoadSettings(0, sets);
            if (nvEx != null)
            {
                throw nvEx;
            }

            _egdPort = new PortSetting(_defaultLocation, "EGD", "", 0, EnPortType.PORT_EGD, NumIpsSupported);
            nvEx = _egdPort.LoadSettings(0, sets);
            if (nvEx != null)
            {
                throw nvEx;
            }

            _opcUaPort = new PortSetting(_defaultLocation, "OPC-UA Port", "", 0, EnPortType.PORT_OPCUA, NumIpsSupported);
            nvEx = _opcUaPort.LoadSettings(0, sets);
            if (nvEx != null)
            {
                throw nvEx;
            }
            ReloadTree();
        }

        #region Overrides and Abstracts

        /// <summary>
        /// Starts the 500 ms poll timer only if none is running, clears the connect-load flag, and
        /// registers the status handler once per instance; the handler is weakly referenced and
        /// removed in OnDispose.
        /// </summary>
        public override void InitWorkspace()
        {
            base.InitWorkspace();
            if (modelUpdateTimer == null)
            {
                StartModelTimer(500);
            }
            _bConnectLoad = false;
            if (!WeakReferenceMessenger.Default.IsRegistered<NotificationMessage<ConnectionNotification>>(this))
            {
                WeakReferenceMessenger.Default.Register<NotificationMessage<ConnectionNotification>>(this, (r, nm) =>
                {
                    if (nm.Notification == "serverstatus")
                    {
                        // A message aimed at another recipient is ignored; an untargeted message
                        // is handled by every registered instance.
                        if (nm.Target != null)
                        {
                            if (nm.Target != this)
                            {
                                return;
                            }
                        }
                        if (Node == null)
                        {
                            return;
                        }

                        // A NodeID 0 message while this node is CONNECTED reloads the view once:
                        // with the flag false ResetView runs, and later such messages only keep
                        // the flag true.
                        if (nm.Content.NodeID == 0 && Node.NodeServerStatus == NdMsg.EStatus.CONNECTED)
                        {
                            if (!_bConnectLoad)
                            {
                                ResetView();
                            }
                            _bConnectLoad = true;
                        }
                        // The status itself is copied only from messages about this node's own
                        // NodeID.
                        if (Node.NodeID != nm.Content.NodeID)
                        {
                            return;
                        }
                        Node.NodeServerStatus = nm.Content.NodeStatus;
                    }
                });
            }

            // Needs Node already set; the unmodified name is stored separately so the modified
            // prefix can be added and removed later.
            DisplayName = Node.NodeName + " Comms Setup";
            DisplayNameUnMod = (string)DisplayName;
        }

        /// <summary>
        /// Static, so every instance shares this lock for its collection synchronization.
        /// </summary>
        private static readonly object _lock = new();

        public override bool IsWorkspaceOkToClose(bool closingAll)
        {
            var ok = true;
            var main = ViewModelLocator.Main;
            // Prompts only when the view is modified, NoSaveOnClose is off and no earlier answer
            // set CloseAllWithoutSaving; closingAll picks the three-way dialog instead of yes/no.
            if (!NoSaveOnClose && ModifiedFlag && !main.CloseAllWithoutSaving)
            {
                var res = closingAll ?
                    main?.ShowYesNoYesToAllDialog("WARNING: " + DisplayNameUnMod + " view is modified", "Do you want to close without saving?", DIALOG_ICON.Warn) :
                    main?.ShowYesNoDialog("WARNING: " + DisplayNameUnMod + " view is modified", "Do you want to close without saving?", DIALOG_ICON.Warn);

                // A null answer sets CloseAllWithoutSaving so later checks close without asking
                // and this view closes; false keeps it open; true closes it.
                if (!res.HasValue)
                {
                    main.CloseAllWithoutSaving = true;
                }
                else if (res == false)
                {
                    ok = false;
                }
            }

            return ok;
        }

        /// <summary>
        /// Stops the timer and drops every messenger registration before base disposal, so neither
        /// the timer nor the status handler calls back into a disposed view model.
        /// </summary>
        protected override void OnDispose()
        {
            StopModelTimer();
            WeakReferenceMessenger.Default.UnregisterAll(this);
            base.OnDispose();
        }

        public override void ClearModifiedFlag()
        {
            ModifiedFlag = false;
            // The prefix test ignores case and, when it matches, exactly the prefix's length is
            // cut from the front, leaving the unmodified name.
            if (DisplayName.StartsWith(NveAppAttributes.ModifiedFlagTabDisplay, StringComparison.CurrentCultureIgnoreCase))
            {
                DisplayName = DisplayName.Remove(0, NveAppAttributes.ModifiedFlagTabDisplay.Length);
            }
        }
        #endregion Overrides and Abstracts
    }
}
