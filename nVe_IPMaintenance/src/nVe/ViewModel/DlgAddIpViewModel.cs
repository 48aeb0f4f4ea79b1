/*
 * View model for the dialog that asks for an IP address and mask. The add command closes it with a
 * true result, and the caller then reads IpAddress and IpMask. The instance is a shared singleton
 * and Init resets only the result and the scale, so the last address and mask entered show again
 * on the next showing.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;

namespace nVe.ViewModel {
    public class DlgAddIpViewModel : NveVMBase, IModalDialogViewModel {
        private RelayCommand? _okCommand;

        private bool? dialogResult;

        private string _IpAddress = string.Empty;

        /// <summary>
        /// Offered until the user changes it; the caller parses it with IPAddress.TryParse.
        /// </summary>
        private string _IpMask = "255.255.0.0";

        private string _windowTitle = "Add IP Address";
        public DlgAddIpViewModel() {
        }

        public void Init() {
            MainViewModel mvm = ViewModelLocator.Main;

            TransformScale = mvm.TransformScale;
            DialogResult = null;
        }

        public RelayCommand AddIpCommand =>
            _okCommand
            ?? (_okCommand = new RelayCommand(() => {
                // Only the true path is set here; the caller treats any other result as cancelled.
                DialogResult = true;
                OnPropertyChanged(nameof(DialogResult));
            }));

        public string IpAddress {
            get => _IpAddress;
            set {
                if (_IpAddress == value) {
                    return;
                }

                _IpAddress = value;
                OnPropertyChanged(nameof(IpAddress));
            }
        }
        public string IpMask {
            get => _IpMask;
            set {
                if (_IpMask == value) {
                    return;
                }

                _IpMask = value;
                OnPropertyChanged(nameof(IpMask));
            }
        }
        public string WindowTitle {
            get {
                return _windowTitle;
            }
            set {
                if (_windowTitle == value) {
                    return;
                }

                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        public bool? DialogResult {
            get => dialogResult;
            private set => SetProperty(ref dialogResult, value);
        }
    }
}
