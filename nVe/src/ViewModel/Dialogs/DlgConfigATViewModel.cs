/*
 * Edits the port number and IP address held by the configuration data service. Init reads them
 * through GetATInfo and splits the address into four octet properties. The IDataErrorInfo indexer
 * checks each octet and the port as the view asks, recording per-field validity flags that gate
 * OKCommand. OKCommand rebuilds the dotted address from the octets and writes it back with
 * SetATInfo. It records 0 or 2 in IsErrorConition for success or failure and closes the dialog
 * with DialogResult true either way.
 */
using System;
using System.ComponentModel;
using log4net;
using MvvmDialogs;
using nVe.DataServices;
using nVe.Utils;
using nVe.ViewModel;
using CommunityToolkit.Mvvm.Input;

namespace nVe.ViewModel.Dialogs
{
    public class DlgConfigATViewModel : NveVMBase, IModalDialogViewModel, IDataErrorInfo
    {
        private readonly IConfigDataService ConfigDataService;

        private System.Nullable<bool> dialogResult;

        /// <summary>
        /// Validity flags start false and are set only by the indexer, so IsDataOK and OK stay
        /// false until the view has asked about every one of IP1 to IP4 and PortNum at least once.
        /// </summary>
        private bool _isIPNum1OK;
        private bool _isIPNum2OK;
        private bool _isIPNum3OK;
        private bool _isIPNum4OK;
        private bool _isPortNumOK;

        public DlgConfigATViewModel(IConfigDataService configData)
        {
            this.ConfigDataService = configData;
        }

        /// <summary>
        /// ConvertIPNum only rebuilds IPnumber when all validity flags are already true; otherwise
        /// IPnumber keeps its previous value.
        /// </summary>
        public void Init()
        {
            ReadConfigData();
            MainViewModel mainVm = ViewModelLocator.Main;

            this.TransformScale = mainVm.TransformScale;
            ConvertIPNum();
            this.DialogResult = null;
        }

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

        /// <summary>
        /// Returns an error text for an out-of-range value, or empty, and updates that field's
        /// flag. The properties are uint, so only the upper bound can fail; for example IP1 = 300
        /// returns the octet message and disables OK, while 255 passes. Each path tells OK to
        /// re-query its CanExecute.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "IP1":
                        if (IP1 < 0 || IP1 > 255)
                        {
                            _isIPNum1OK = false;
                            _okCommand?.NotifyCanExecuteChanged();
                            return "IP octet must be 0-255";
                        }
                        _isIPNum1OK = true;
                        break;

                    case "IP2":
                        if (IP2 < 0 || IP2 > 255)
                        {
                            _isIPNum2OK = false;
                            _okCommand?.NotifyCanExecuteChanged();
                            return "IP octet must be 0-255";
                        }
                        _isIPNum2OK = true;
                        break;

                    case "IP3":
                        if (IP3 < 0 || IP3 > 255)
                        {
                            _isIPNum3OK = false;
                            _okCommand?.NotifyCanExecuteChanged();
                            return "IP octet must be 0-255";
                        }
                        _isIPNum3OK = true;
                        break;

                    case "IP4":
                        if (IP4 < 0 || IP4 > 255)
                        {
                            _isIPNum4OK = false;
                            _okCommand?.NotifyCanExecuteChanged();
                            return "IP octet must be 0-255";
                        }
                        _isIPNum4OK = true;
                        break;

                    case "PortNum":
                        if (PortNum < 0 || PortNum > 65535)
                        {
                            _isPortNumOK = false;
                            _okCommand?.NotifyCanExecuteChanged();
                            return "Port range is 0 - 65535";
                        }
                        _isPortNumOK = true;
                        break;
                }

                // Also reached for names not listed above, which return no error and leave the
                // flags as they are.
                _okCommand?.NotifyCanExecuteChanged();
                return string.Empty;
            }
        }
        /// <summary>
        /// No object-wide error; only per-field errors are reported.
        /// </summary>
        public string Error
        {
            get
            {
                return null;
            }
        }

        private bool IsDataOK()
        {
            return (_isIPNum1OK && _isIPNum2OK && _isIPNum3OK && _isIPNum4OK && _isPortNumOK);
        }

        private string _windowTitle = "Port Configuration";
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
        /// Dotted address written by OK; ConvertIPNum builds it from the octets, and nothing here
        /// parses it back.
        /// </summary>
        private string _ipnumber = "127.0.0.1";
        public string IPnumber
        {
            get { return _ipnumber; }
            set
            {
                if (_ipnumber == value)
                    return;

                _ipnumber = value;
                OnPropertyChanged(nameof(IPnumber));
            }
        }
        private uint _ip1 = 127;
        /// <summary>
        /// Each octet change tries to rebuild IPnumber at once; the rebuild is skipped while any
        /// field is still marked invalid.
        /// </summary>
        public uint IP1
        {
            get { return _ip1; }
            set
            {
                if (_ip1 == value)
                {
                    return;
                }

                _ip1 = value;
                ConvertIPNum();
                OnPropertyChanged(nameof(IP1));
            }
        }
        private uint _ip2 = 0;
        public uint IP2
        {
            get { return _ip2; }
            set
            {
                if (_ip2 == value)
                {
                    return;
                }

                _ip2 = value;
                ConvertIPNum();
                OnPropertyChanged(nameof(IP2));
            }
        }
        private uint _ip3 = 0;
        public uint IP3
        {
            get { return _ip3; }
            set
            {
                if (_ip3 == value)
                {
                    return;
                }

                _ip3 = value;
                ConvertIPNum();
                OnPropertyChanged(nameof(IP3));
            }
        }
        private uint _ip4 = 1;
        public uint IP4
        {
            get { return _ip4; }
            set
            {
                if (_ip4 == value)
                {
                    return;
                }

                _ip4 = value;
                ConvertIPNum();
                OnPropertyChanged(nameof(IP4));
            }
        }
        /// <summary>
        /// Not checked on set; the 0-65535 range is enforced only through the indexer and OK's
        /// guard.
        /// </summary>
        private uint _portNum = 0;
        public uint PortNum
        {
            get { return _portNum; }
            set
            {
                if (_portNum == value)
                    return;

                _portNum = value;
                OnPropertyChanged(nameof(PortNum));
            }
        }

        private bool _isErrorMessageShown;
        public bool IsErrorMessageShown
        {
            get { return _isErrorMessageShown; }
            set
            {
                if (_isErrorMessageShown == value)
                    return;

                _isErrorMessageShown = value;
                OnPropertyChanged(nameof(IsErrorMessageShown));
            }
        }

        /// <summary>
        /// 0 after a successful read or write, 2 after a failed one.
        /// </summary>
        private int _isErrorConition;
        public int IsErrorConition
        {
            get { return _isErrorConition; }
            set
            {
                if (_isErrorConition == value)
                    return;

                _isErrorConition = value;
                OnPropertyChanged(nameof(IsErrorConition));
            }
        }

        private string _errorString = string.Empty;
        /// <summary>
        /// Null is ignored; an empty string hides the message and any other text shows it, by way
        /// of IsErrorMessageShown.
        /// </summary>
        public string ErrorString
        {
            get { return _errorString; }
            set
            {
                if (value == null || _errorString == value)
                    return;

                _errorString = value;
                if (_errorString.Length == 0)
                    IsErrorMessageShown = false;
                else
                    IsErrorMessageShown = true;
                OnPropertyChanged(nameof(ErrorString));
            }
        }

        private RelayCommand _okCommand;
        /// <summary>
        /// Guarded by IsDataOK. ConvertIPNum runs first so the written address matches the octets
        /// even if the last rebuild was skipped. The dialog closes with DialogResult true even when
        /// the write fails, so callers must check IsErrorConition.
        /// </summary>
        public RelayCommand OKCommand
        {
            get
            {
                return _okCommand
                        ?? (_okCommand = new RelayCommand(() =>
                        {
                            ConvertIPNum();
                            if (UpdateConfigData())
                                IsErrorConition = 0;
                            else
                                IsErrorConition = 2;

                            this.DialogResult = true;
                            OnPropertyChanged(nameof(DialogResult));
                        },
                        () => (IsDataOK())));
            }
        }

        private bool ConvertIPNum()
        {
            bool isOK = IsDataOK();
            if (isOK)
                IPnumber = IP1.ToString() + "." + IP2.ToString() + "." + IP3.ToString() + "." + IP4.ToString();
            return isOK;
        }

        /// <summary>
        /// Needs at least four dot-separated parts; parts after the fourth are ignored, so
        /// "10.0.0.1.5" is accepted as 10.0.0.1. A part that is not an integer leaves its octet
        /// unchanged and makes the result false, but the other octets are still assigned.
        /// </summary>
        private bool ParseIPNum(string ipnum)
        {
            bool isOK = true;

            string[] scheds = ipnum.Split('.');

            if (scheds.Length < 4)
            {
                isOK = false;
            }
            else
            {
                int tmp;
                if (Int32.TryParse(scheds[0], out tmp))
                    IP1 = (uint)tmp;
                else
                    isOK = false;

                if (Int32.TryParse(scheds[1], out tmp))
                    IP2 = (uint)tmp;
                else
                    isOK = false;

                if (Int32.TryParse(scheds[2], out tmp))
                    IP3 = (uint)tmp;
                else
                    isOK = false;

                if (Int32.TryParse(scheds[3], out tmp))
                    IP4 = (uint)tmp;
                else
                    isOK = false;
            }
            return isOK;
        }

        private void ReadConfigData()
        {
            // PortNum is stored before the address is parsed, so a bad address still updates the
            // port number.
            ConfigDataService.GetATInfo((port, ipnum, error) =>
            {
                if (error != null)
                {
                    NveException.HandleCfgDataException(error, true);
                    ErrorString = "Failed to read AT info. " + error.Message;
                    IsErrorConition = 2;
                    return;
                }

                // Successful read
                PortNum = port;
                if (!ParseIPNum(ipnum))
                {
                    ErrorString = "Failed to convert IP Address: " + ipnum;
                    IsErrorConition = 2;
                    return;
                }
                IsErrorConition = 0;
                ErrorString = string.Empty;
            });
        }

        private bool UpdateConfigData()
        {
            bool bOK = false;

            // bOK is set inside the callback, so the returned value reflects the write only if
            // SetATInfo invokes the callback before it returns; otherwise false is returned.
            ConfigDataService.SetATInfo(PortNum, IPnumber, (error) =>
            {
                if (error != null) {
                    NveException.HandleCfgDataException(error, true);
                    ErrorString = "Failed to write AT info. " + error.Message;
                    IsErrorConition = 2;
                    return;
                }

                // Successful write
                bOK = true;
            });

            return bOK;
        }
    }
}
