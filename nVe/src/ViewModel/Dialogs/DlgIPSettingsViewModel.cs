/*
 * Backs a dialog for editing the IP addresses of a node's numbered settings, held in eight slots.
 * Init clears the state and loads the list of available addresses. Assigning NodeData then reads
 * the node's current settings into both IPSettings and the slot array IPNumber, and fetches how
 * many addresses the node supports. OK compares every slot with the loaded settings, sends only
 * the changed ones to the config data service and sets DialogResult to true. Init should run
 * first, since it resets the node so that the same node can be loaded again.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using nVe.DataServices;
using nVe.Utils;

namespace nVe.ViewModel.Dialogs
{
    public class DlgIPSettingsViewModel : NveVMBase, IModalDialogViewModel, INotifyPropertyChanged
    {
        private readonly IConfigDataService ConfigDataService;

        private RelayCommand _okCommand;
        private RelayCommand _showHelpCommand;
        private string _windowTitle = "Node IP Addresses";
        private NodeItem _nodeData;
        /// <summary>
        /// List of address choices; the same instance is cleared and refilled, so bindings to
        /// IPAddresses stay attached.
        /// </summary>
        private readonly ObservableCollection<string> _ipAddresses = new ObservableCollection<string>();
        private int _numIpsSupported = 8;
        /// <summary>
        /// Settings as last read from the config service, used as the baseline when deciding which
        /// slots changed.
        /// </summary>
        private readonly ObservableCollection<IPSetting> _ipSettings = new ObservableCollection<IPSetting>();
        /// <summary>
        /// Editable values by zero-based slot, so slot n holds setting number n+1.
        /// </summary>
        private IndexableStringArray _ipNumber = new IndexableStringArray();
        bool? dialogResult;

        public DlgIPSettingsViewModel(IConfigDataService cfgData)
        {
            this.ConfigDataService = cfgData;
        }

        public void Init()
        {
            _nodeData = null;
            IPAddresses.Clear();
            // With no service the choice list simply stays empty.
            ConfigDataService?.GetAvailableIPs().ToList().ForEach(IPAddresses.Add);
            MainViewModel mvm = ViewModelLocator.Main;
            TransformScale = mvm.TransformScale;
            DialogResult = null;
        }

        public NodeItem NodeData
        {
            get => _nodeData;
            set
            {
                if (_nodeData == value)
                {
                    return;
                }
                _nodeData = value;
                ReadConfigData();
                OnPropertyChanged(nameof(NodeData));
                // Reads NodeID, so the assigned node must not be null.
                NumIpsSupported = ConfigDataService.GetNumIpsSupported(_nodeData.NodeID);
            }
        }

        public bool? DialogResult
        {
            get => dialogResult;
            set => SetProperty(ref dialogResult, value);
        }

        public RelayCommand OKCommand => _okCommand ?? (_okCommand = new RelayCommand(() =>
                                              {
                                                  UpdateConfigData();
                                                  DialogResult = true;
                                                  // Raised unconditionally, so the notification fires
                                                  // even when DialogResult already held true.
                                                  OnPropertyChanged(nameof(DialogResult));
                                              }));

        public RelayCommand ShowHelpCommand => _showHelpCommand ?? (_showHelpCommand = new RelayCommand(() =>
                                             {
                                                 MainViewModel mainvm = ViewModelLocator.Main;
                                                 if (mainvm != null && mainvm.ShowHelpHtmlCommand.CanExecute(null))
                                                 {
                                                     mainvm.ShowHelpHtmlCommand.Execute("GAP Node IP Settings.html");
                                                 }
                                             }));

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

        public ObservableCollection<string> IPAddresses => _ipAddresses;


        public int NumIpsSupported
        {
            get => _numIpsSupported;

            set
            {
                if (_numIpsSupported == value)
                {
                    return;
                }
                _numIpsSupported = value;
                OnPropertyChanged(nameof(NumIpsSupported));
            }
        }

        public ObservableCollection<IPSetting> IPSettings => _ipSettings;

        public IndexableStringArray IPNumber
        {
            get => _ipNumber;

            set
            {
                if (_ipNumber == value)
                {
                    return;
                }

                _ipNumber = value;
                OnPropertyChanged(nameof(IPNumber));
            }
        }

        private void ReadConfigData()
        {
            if (NodeData == null)
            {
                return;    // Shouldn't get here....
            }

            ConfigDataService.GetIpNumbers(NodeData.NodeID, (ipnums, error) =>
            {
                // On error the exception handler reports it, and the previous settings and slots
                // are left as they were.
                if (error != null)
                {
                    NveException.HandleCfgDataException(error, true);
                    return;
                }

                IPSettings.Clear();
                // All eight slots are emptied first, so no value from an earlier node survives
                // where the new node has no setting.
                for (int slot = 0; slot < 8; slot++)
                {
                    IPNumber[slot] = null;
                }
                foreach (IPSetting ipNum in ipnums)
                {
                    IPSettings.Add(ipNum);
                    // Setting numbers are 1-based and IPNumber is 0-based: Number 1 goes to slot
                    // 0, Number 8 to slot 7. Only returned slots are written; the others are
                    // left empty.
                    IPNumber[ipNum.Number - 1] = ipNum.IP;
                }
            });
        }

        private void UpdateConfigData()
        {
            if (NodeData == null)
            {
                return;
            }

            var ipNums = new System.Collections.ObjectModel.Collection<IPSetting>();
            // Each slot is compared with the loaded setting of the same number. Example: setting 3
            // was loaded with an address and slot 2 is now empty, so IPSetting { IP = null, Number
            // = 3 } is sent. A slot with no loaded setting that is still null compares null with
            // null and is skipped. All eight slots are checked regardless of NumIpsSupported.
            for (int ipNum = 1; ipNum <= 8; ipNum++)
            {
                string ip = IPNumber[ipNum - 1];
                var ipRes = GetIPSetting(ipNum);
                if (ipRes?.IP != ip)        // If they differ, then save the result
                {
                    ipNums.Add(new IPSetting { IP = ip, Number = ipNum });
                }
            }

            // Called even when no slot changed, in which case the list is empty; errors come back
            // through the callback.
            ConfigDataService.SetIpNumbers(NodeData.NodeID, ipNums, error =>
            {
                if (error != null)
                {
                    NveException.HandleCfgDataException(error, true);
                }
            });
        }

        /// <summary>
        /// Linear search of the loaded settings that returns the first one with the given number,
        /// or null if none was loaded.
        /// </summary>
        private IPSetting GetIPSetting(int num)
        {
            IPSetting ipnum = null;
            foreach (IPSetting ipSetting in IPSettings)
            {
                if (ipSetting.Number == num)
                {
                    ipnum = ipSetting;
                    break;
                }
            }
            return ipnum;
        }
    }
}
