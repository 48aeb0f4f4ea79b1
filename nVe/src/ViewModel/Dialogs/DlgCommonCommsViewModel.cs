/*
 * Lets the user pick communication settings once and copy them onto several ports at a time.
 * SetCommsList flattens a nested collection into the list of ports that can be picked.
 * SelectedCommsCommand records which of them the user picked and recomputes the IsMaster, IsUdp,
 * IsSerial and IsSerialAndSlave flags from their port types and the chosen medium. Each editable
 * value starts in an unset state (NotSet, an empty string or null). ApplyCommand copies to every
 * selected port only the values that were set and whose flag allows them, then runs the registered
 * callback and resets every value. An edit to most values raises SettingsChanged, which is what
 * enables OKCommand and ApplyCommand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using log4net;
using MvvmDialogs;
using nVe.DataServices;
using nVe.ViewModel;
using CommunityToolkit.Mvvm.Input;
using VWF;

namespace nVe.ViewModel.Dialogs
{
    /// <summary>
    /// Implements IModalDialogViewModel through DialogResult, which is cleared by Init and becomes
    /// true only through OKCommand.
    /// </summary>
    public class DlgCommonCommsViewModel : NveVMBase, IModalDialogViewModel
    {
        /// <summary>
        /// Shown as the first choice of every combo list and used as the "leave unchanged" value;
        /// the apply helpers compare against it ignoring case and skip the field when it matches.
        /// </summary>
        private const string NotSet = "<Not Setting>";

        private System.Nullable<bool> dialogResult;

        // This is the call back function using to return selected information
        private System.Action Callback;

        /// <summary>
        /// Fixed choice lists for the combo boxes, filled once in the constructor; each starts with
        /// NotSet, and picking that entry leaves the field untouched on apply.
        /// </summary>
        public Collection<string> MediumSettings { get; } = new Collection<string>();
        public Collection<string> SerialPortSettings { get; } = new Collection<string>();
        public Collection<string> SerialBaudSettings { get; } = new Collection<string>();
        public Collection<string> SerialParitySettings { get; } = new Collection<string>();
        public Collection<string> SerialDataBitsSettings { get; } = new Collection<string>();
        public Collection<string> SerialStopBitsSettings { get; } = new Collection<string>();
        public Collection<string> SerialModeSettings { get; } = new Collection<string>();

        /// <summary>
        /// Unset states: combo values start at NotSet and text values at empty; the apply helpers
        /// skip a field while it is in that state, so a blank text box never overwrites a port
        /// value.
        /// </summary>
        private string _portMedium = NotSet;
        private string _portUDP = string.Empty;
        private string _portRate = string.Empty;
        private string _portSlaveAddr = string.Empty;
        private string _portIPAddr = string.Empty;
        /// <summary>
        /// Flags that gate which fields ApplyCommand copies; UpdateEnables derives them from the
        /// selection and medium, and ResetToDefaults clears them.
        /// </summary>
        private bool _isUdp = false;
        private bool _isAnySelected = false;
        private bool _isMaster = false;
        private bool _isSerial = false;

        private bool _isSerialAndSlave = false;
        /// <summary>
        /// Tri-state: null means leave the ports' value as it is, while true or false is copied to
        /// every selected port.
        /// </summary>
        private bool? _portEnabled;
        private bool? _useDefaultCodes;

        private string _serialPort = NotSet;
        private string _serialBaud = NotSet;
        private string _serialParity = NotSet;
        private string _serialDataBits = NotSet;
        private string _serialStopBits = NotSet;
        private string _serialMode = NotSet;
        private bool _settingsChanged;

        /// <summary>
        /// Ports the next apply writes to, replaced as a whole by SelectedCommsCommand;
        /// ApplyCommand writes straight into these objects.
        /// </summary>
        public List<PortSettingViewModel> SelectedComms { get; } = new List<PortSettingViewModel>();
        /// <summary>
        /// Flat list of leaf ports built by SetCommsList.
        /// </summary>
        public List<PortSettingViewModel> CommsList { get; } = new List<PortSettingViewModel>();

        /// <summary>
        /// Fills the choice lists; the final ResetToDefaults leaves SettingsChanged false, so OK
        /// and Apply start disabled.
        /// </summary>
        public DlgCommonCommsViewModel()
        {
            MediumSettings.Add(NotSet);
            MediumSettings.Add("Serial");
            MediumSettings.Add("UDP");
            MediumSettings.Add("TCP");

            SerialPortSettings.Add(NotSet);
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

            SerialBaudSettings.Add(NotSet);
            SerialBaudSettings.Add("9600");
            SerialBaudSettings.Add("19.2 K");
            SerialBaudSettings.Add("38.4 K");
            SerialBaudSettings.Add("57.6 K");

            SerialParitySettings.Add(NotSet);
            SerialParitySettings.Add("None");
            SerialParitySettings.Add("Even");
            SerialParitySettings.Add("Odd");

            SerialDataBitsSettings.Add(NotSet);
            SerialDataBitsSettings.Add("5");
            SerialDataBitsSettings.Add("6");
            SerialDataBitsSettings.Add("7");
            SerialDataBitsSettings.Add("8");

            SerialStopBitsSettings.Add(NotSet);
            SerialStopBitsSettings.Add("1");
            SerialStopBitsSettings.Add("1.5");
            SerialStopBitsSettings.Add("2");

            SerialModeSettings.Add(NotSet);
            SerialModeSettings.Add("ASCII");
            SerialModeSettings.Add("Binary");

            ResetToDefaults();

        }

        /// <summary>
        /// Prepares the instance for another showing: copies the main window's scale and clears
        /// DialogResult, which OK leaves at true.
        /// </summary>
        public void Init()
        {
            MainViewModel mainVm = ViewModelLocator.Main;
            this.TransformScale = mainVm.TransformScale;
            this.DialogResult = null;
        }

///////////////////////////////////////////////////////////
        #region DIALOG
        public System.Nullable<bool> DialogResult
        {
            get
            {
                return dialogResult;
            }
            private set
            {
                SetProperty(ref dialogResult, value, nameof(DialogResult));
            }
        }

        private string _windowTitle = "Common Communications Configuration";
        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                if (_windowTitle == value)
                    return;

                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        /// <summary>
        /// Changing the medium recomputes the flags before notifying, so the serial and UDP fields
        /// take effect on apply as soon as the medium is picked; for example choosing "TCP" clears
        /// both IsSerial and IsUdp.
        /// </summary>
        public string PortMedium
        {
            get { return _portMedium; }
            set
            {
                if (_portMedium != value)
                {
                    _portMedium = value;
                    UpdateEnables();
                    SettingsChanged = true;
                    OnPropertyChanged(nameof(PortMedium));
                }
            }
        }

        /// <summary>
        /// Besides UpdateEnables, any write that changes this flag marks the settings as changed,
        /// as IsAnySelected below also does; IsMaster, IsSerial and IsSerialAndSlave do not.
        /// </summary>
        public bool IsUdp
        {
            get { return _isUdp; }
            set
            {
                if (_isUdp == value)
                    return;

                _isUdp = value;
                SettingsChanged = true;
                OnPropertyChanged(nameof(IsUdp));
            }
        }

        /// <summary>
        /// Goes from false to true when the first port is picked, which sets SettingsChanged and so
        /// enables OK and Apply even before a value is edited.
        /// </summary>
        public bool IsAnySelected
        {
            get { return _isAnySelected; }
            set
            {
                if (_isAnySelected == value)
                    return;

                _isAnySelected = value;
                SettingsChanged = true;
                OnPropertyChanged(nameof(IsAnySelected));
            }
        }

        public bool IsMaster
        {
            get { return _isMaster; }
            set
            {
                if (_isMaster == value)
                    return;

                _isMaster = value;
                OnPropertyChanged(nameof(IsMaster));
            }
        }

        public bool IsSerial
        {
            get { return _isSerial; }
            set
            {
                if (_isSerial == value)
                    return;

                _isSerial = value;
                OnPropertyChanged(nameof(IsSerial));
            }
        }

        public bool IsSerialAndSlave
        {
            get { return _isSerialAndSlave; }
            set
            {
                if (_isSerialAndSlave == value)
                    return;

                _isSerialAndSlave = value;
                OnPropertyChanged(nameof(IsSerialAndSlave));
            }
        }

        public bool? PortEnabled
        {
            get
            {
                return _portEnabled;
            }
            set
            {
                if (_portEnabled != value)
                {
                    _portEnabled = value;
                    OnPropertyChanged(nameof(PortEnabled));
                    SettingsChanged = true;
                }
            }
        }

        public string PortUDP
        {
            get { return _portUDP; }
            set
            {
                if (_portUDP == value)
                    return;

                _portUDP = value;
                SettingsChanged = true;
                OnPropertyChanged(nameof(PortUDP));
            }
        }

        public string PortRate
        {
            get { return _portRate; }
            set
            {
                if (_portRate != value)
                {
                    _portRate = value;
                    SettingsChanged = true;
                    OnPropertyChanged(nameof(PortRate));
                }
            }
        }

        public string PortSlaveAddr
        {
            get { return _portSlaveAddr; }
            set
            {
                if (_portSlaveAddr == value)
                    return;

                _portSlaveAddr = value;
                OnPropertyChanged(nameof(PortSlaveAddr));
                SettingsChanged = true;
            }
        }

        public string PortIPAddr
        {
            get { return _portIPAddr; }
            set
            {
                if (_portIPAddr == value)
                    return;

                _portIPAddr = value;
                OnPropertyChanged(nameof(PortIPAddr));
                SettingsChanged = true;
            }
        }

        public string SerialPort
        {
            get
            {
                return _serialPort;
            }
            set
            {
                if (_serialPort == value)
                    return;

                _serialPort = value;
                OnPropertyChanged(nameof(SerialPort));
                SettingsChanged = true;
            }
        }

        public string SerialBaud
        {
            get
            {
                return _serialBaud;
            }
            set
            {
                if (_serialBaud == value)
                    return;

                _serialBaud = value;
                OnPropertyChanged(nameof(SerialBaud));
                SettingsChanged = true;
            }
        }

        public string SerialParity
        {
            get
            {
                return _serialParity;
            }
            set
            {
                if (_serialParity == value)
                    return;

                _serialParity = value;
                OnPropertyChanged(nameof(SerialParity));
                SettingsChanged = true;
            }
        }

        public string SerialDataBits
        {
            get
            {
                return _serialDataBits;
            }
            set
            {
                if (_serialDataBits == value)
                    return;

                _serialDataBits = value;
                OnPropertyChanged(nameof(SerialDataBits));
                SettingsChanged = true;
            }
        }

        public string SerialStopBits
        {
            get
            {
                return _serialStopBits;
            }
            set
            {
                if (_serialStopBits == value)
                    return;

                _serialStopBits = value;
                OnPropertyChanged(nameof(SerialStopBits));
                SettingsChanged = true;
            }
        }

        public bool? UseDefaultCodes
        {
            get
            {
                return _useDefaultCodes;
            }
            set
            {
                if (_useDefaultCodes == value)
                    return;

                _useDefaultCodes = value;
                OnPropertyChanged(nameof(UseDefaultCodes));
                SettingsChanged = true;
            }
        }

        public string SerialMode
        {
            get
            {
                return _serialMode;
            }
            set
            {
                if (_serialMode == value)
                    return;

                _serialMode = value;
                OnPropertyChanged(nameof(SerialMode));
                SettingsChanged = true;
            }
        }

        /// <summary>
        /// Drives the CanExecute of OK and Apply; the commands are created lazily on first get,
        /// hence the null checks, and they must be told to re-query whenever this flips.
        /// </summary>
        public bool SettingsChanged
        {
            get { return _settingsChanged; }
            set
            {
                if (_settingsChanged == value)
                    return;

                _settingsChanged = value;
                OnPropertyChanged(nameof(SettingsChanged));
                _okCommand?.NotifyCanExecuteChanged();
                _applyCommand?.NotifyCanExecuteChanged();
            }
        }


        private RelayCommand<object> _selectedCommsCommand;
        /// <summary>
        /// The parameter must be an IList, since a non-list throws on the cast; its items replace
        /// SelectedComms and the flags are recomputed, which may toggle IsAnySelected and IsUdp and
        /// so mark the settings as changed.
        /// </summary>
        public RelayCommand<object> SelectedCommsCommand
        {
            get
            {
                return _selectedCommsCommand
                        ?? (_selectedCommsCommand = new RelayCommand<object>(p =>
                        {
                            System.Collections.IList myList = (System.Collections.IList)p;
                            this.SelectedComms.Clear();
                            foreach (System.Object item in myList)
                                this.SelectedComms.Add(item as PortSettingViewModel);

                            UpdateEnables();
                        }));
            }
        }

        /// <summary>
        /// Flattens a three-level tree into CommsList: the top-level entries are never added, each
        /// child with no children of its own is added, and otherwise that child's children are
        /// added instead. For example, a top entry with children B (no children) and C (children D
        /// and E) yields B, D, E; anything below D or E is not examined.
        /// </summary>
        public void SetCommsList(ObservableCollection<PortSettingViewModel> commsViewModel)
        {
            this.CommsList.Clear();

            foreach (PortSettingViewModel portSettings in commsViewModel)
            {
                foreach (PortSettingViewModel port in portSettings.PortSettings)
                {
                    if (port.PortSettings.Count == 0)
                    {
                        this.CommsList.Add(port);
                    }
                    else
                    {
                        foreach (PortSettingViewModel portSetting in port.PortSettings)
                        {
                            this.CommsList.Add(portSetting);
                        }
                    }
                }
            }

        }


        private RelayCommand _okCommand;
        /// <summary>
        /// Applies pending values through ApplyCommand when its guard allows, then closes with
        /// DialogResult true. Both commands share the SettingsChanged guard, so Apply normally
        /// runs; afterwards ResetToDefaults has set SettingsChanged false and OK disables itself.
        /// </summary>
        public RelayCommand OKCommand
        {
            get
            {
                return _okCommand
                        ?? (_okCommand = new RelayCommand(() =>
                        {
                            if (this.ApplyCommand.CanExecute(null))
                                this.ApplyCommand.Execute(null);

                            this.DialogResult = true;
                            OnPropertyChanged(nameof(DialogResult));
                        },
                        () => this.SettingsChanged));
            }
        }

        /// <summary>
        /// Each HandleApply helper copies one dialog value onto one port, and only when that value
        /// is not in its unset state; enabled and medium are copied whatever the port type.
        /// </summary>
        private void HandleApplyEnabled(PortSettingViewModel ps)
        {
            if (PortEnabled != null)
                ps.PortEnabled = PortEnabled.Value;
        }

        private void HandleApplyMedium(PortSettingViewModel ps)
        {
            if (!PortMedium.Equals(DlgCommonCommsViewModel.NotSet, StringComparison.OrdinalIgnoreCase))
                ps.PortMedium = PortMedium;
        }

        /// <summary>
        /// Rate, slave address, IP address and default codes are copied only when IsMaster holds,
        /// that is when every selected port is PORT_MBMSTER.
        /// </summary>
        private void HandleApplyRate(PortSettingViewModel ps)
        {
            if (IsMaster)
            {
                if (!string.IsNullOrEmpty(PortRate))
                    ps.PortRate = PortRate;
            }
        }

        private void HandleApplySlaveAddress(PortSettingViewModel ps)
        {
            if (IsMaster)
            {
                if (!string.IsNullOrEmpty(PortSlaveAddr))
                    ps.PortSlaveAddr = PortSlaveAddr;
            }
        }

        private void HandleApplyIPAddress(PortSettingViewModel ps)
        {
            if (IsMaster)
            {
                if (!string.IsNullOrEmpty(PortIPAddr))
                    ps.PortIPAddr = PortIPAddr;
            }
        }

        private void HandleApplyUseDefaultCode(PortSettingViewModel ps)
        {
            if (IsMaster)
            {
                if (UseDefaultCodes != null)
                    ps.UseDefaultCodes = UseDefaultCodes.Value;
            }
        }

        /// <summary>
        /// The UDP port is copied only while the chosen medium is exactly "UDP".
        /// </summary>
        private void HandleApplyPortUDP(PortSettingViewModel ps)
        {
            if (IsUdp)
            {
                if (!string.IsNullOrEmpty(PortUDP))
                    ps.PortUDP = PortUDP;
            }
        }

        /// <summary>
        /// Serial settings require IsSerial, which holds only for the medium "Serial"; the sentinel
        /// check ignores case.
        /// </summary>
        private void HandleApplySerialPort(PortSettingViewModel ps)
        {
            if (IsSerial)
            {
                if (!SerialPort.Equals(DlgCommonCommsViewModel.NotSet, StringComparison.OrdinalIgnoreCase))
                    ps.SerialPort = SerialPort;
            }
        }

        private void HandleApplySerialBaud(PortSettingViewModel ps)
        {
            if (IsSerial)
            {
                if (!SerialBaud.Equals(DlgCommonCommsViewModel.NotSet, StringComparison.OrdinalIgnoreCase))
                    ps.SerialBaud = SerialBaud;
            }
        }

        private void HandleApplySerialParity(PortSettingViewModel ps)
        {
            if (IsSerial)
            {
                if (!SerialParity.Equals(DlgCommonCommsViewModel.NotSet, StringComparison.OrdinalIgnoreCase))
                    ps.SerialParity = SerialParity;
            }
        }

        private void HandleApplySerialDataBits(PortSettingViewModel ps)
        {
            if (IsSerial)
            {
                if (!SerialDataBits.Equals(DlgCommonCommsViewModel.NotSet, StringComparison.OrdinalIgnoreCase))
                    ps.SerialDataBits = SerialDataBits;
            }
        }

        private void HandleApplySerialStopBits(PortSettingViewModel ps)
        {
            if (IsSerial)
            {
                if (!SerialStopBits.Equals(DlgCommonCommsViewModel.NotSet, StringComparison.OrdinalIgnoreCase))
                    ps.SerialStopBits = SerialStopBits;
            }
        }

        /// <summary>
        /// Mode additionally requires every selected port to be PORT_UNK, the condition folded into
        /// IsSerialAndSlave.
        /// </summary>
        private void HandleApplySerialMode(PortSettingViewModel ps)
        {
            if (IsSerialAndSlave)
            {
                if (!SerialMode.Equals(DlgCommonCommsViewModel.NotSet, StringComparison.OrdinalIgnoreCase))
                    ps.SerialMode = SerialMode;
            }
        }

        private RelayCommand _applyCommand;
        /// <summary>
        /// Writes the set values into each selected port in a fixed helper order, then calls the
        /// callback if one was registered, then clears every field. An empty selection still runs
        /// the callback and the reset.
        /// </summary>
        public RelayCommand ApplyCommand
        {
            get
            {
                return _applyCommand
                    ?? (_applyCommand = new RelayCommand(() =>
                    {
                        foreach (PortSettingViewModel ps in SelectedComms)
                        {
                            HandleApplyEnabled(ps);
                            HandleApplyMedium(ps);
                            HandleApplyRate(ps);
                            HandleApplySlaveAddress(ps);
                            HandleApplyIPAddress(ps);
                            HandleApplyUseDefaultCode(ps);
                            HandleApplyPortUDP(ps);

                            HandleApplySerialPort(ps);
                            HandleApplySerialBaud(ps);
                            HandleApplySerialParity(ps);
                            HandleApplySerialDataBits(ps);
                            HandleApplySerialStopBits(ps);
                            HandleApplySerialMode(ps);

                        }

                        // Runs before ResetToDefaults, so during the callback the dialog still
                        // holds the values just applied.
                        if (Callback != null)
                            Callback.Invoke();

                        // Clears values and flags; the flags are not recomputed from the
                        // still-held selection until the selection or medium changes again.
                        ResetToDefaults();
                    }, () => (this.SettingsChanged)));
            }
        }

        /// <summary>
        /// Holds a single callback; a later call replaces it and null disables it.
        /// </summary>
        public void SetCallback(System.Action _callback)
        {
            Callback = _callback;
        }

        /// <summary>
        /// SettingsChanged must be cleared last, because putting back PortMedium, IsUdp and the
        /// text and tri-state fields can each set it to true. Setting PortMedium calls
        /// UpdateEnables when it changes, and the explicit flag writes after it then override what
        /// that computed.
        /// </summary>
        private void ResetToDefaults()
        {
            PortMedium = NotSet;

            SerialPort = NotSet;
            SerialBaud = NotSet;
            SerialParity = NotSet;
            SerialDataBits = NotSet;
            SerialStopBits = NotSet;
            SerialMode = NotSet;

            IsUdp = false;
            IsMaster = false;
            IsSerial = false;
            IsSerialAndSlave = false;

            PortEnabled = null;
            PortUDP = string.Empty;
            PortRate = string.Empty;
            PortSlaveAddr = string.Empty;
            PortIPAddr = string.Empty;
            UseDefaultCodes = null;
            SettingsChanged = false;
        }

        /// <summary>
        /// IsMaster holds only when at least one port is selected and every selected port is
        /// PORT_MBMSTER; IsSerialAndSlave needs at least one selected port, every one PORT_UNK, and
        /// the medium "Serial". IsUdp and IsSerial depend only on the medium, compared
        /// case-sensitively. Example: two PORT_MBMSTER ports with medium "UDP" give IsMaster and
        /// IsUdp true, IsSerial and IsSerialAndSlave false.
        /// </summary>
        private void UpdateEnables()
        {
            bool master = true;
            bool udpPort = true;
            bool serialPort = true;
            bool serialAndSlave = true;

            if (SelectedComms.Count > 0)
            {
                IsAnySelected = true;

                foreach (PortSettingViewModel port in SelectedComms)
                {
                    if (port.PortType != EnPortType.PORT_MBMSTER)
                        master = false;

                    if (port.PortType != EnPortType.PORT_UNK)
                        serialAndSlave = false;
                }
            }
            else
            {
                IsAnySelected = false;
                master = false;
                serialAndSlave = false;
            }

            if (PortMedium.Equals("<Not Setting>", StringComparison.OrdinalIgnoreCase) || PortMedium != "Serial")
            {
                serialPort = false;
                serialAndSlave = false;
            }

            if (PortMedium.Equals("<Not Setting>", StringComparison.OrdinalIgnoreCase) || PortMedium != "UDP")
                udpPort = false;

            // Assigned through the setters so bound views are notified; a change to IsUdp also
            // sets SettingsChanged.
            IsMaster = master;
            IsUdp = udpPort;
            IsSerial = serialPort;
            IsSerialAndSlave = serialAndSlave;
        }

        private RelayCommand _showHelpCommand;
        /// <summary>
        /// Opens the help page through the main view model's command; nothing happens when there is
        /// no main view model or its command cannot run.
        /// </summary>
        public RelayCommand ShowHelpCommand
        {
            get
            {
                return _showHelpCommand
                    ?? (_showHelpCommand = new RelayCommand(() =>
                    {
                        MainViewModel main = ViewModelLocator.Main;
                        if (main?.ShowHelpHtmlCommand.CanExecute(null) == true)
                        {
                            main.ShowHelpHtmlCommand.Execute("GAP Node Communications Settings.html");
                        }
                    }));
            }
        }
        #endregion
///////////////////////////////////////////////////////////
    }
}
