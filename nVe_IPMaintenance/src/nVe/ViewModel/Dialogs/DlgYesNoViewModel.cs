/*
 * View model for a modal message dialog that shows a title, message and icon, and reports the
 * answer through DialogResult. Init copies the main view model's scale and clears the result, so
 * it belongs before each display; OkCommand then sets the result to true. Setting AlertType
 * chooses an icon path, which updates AlertImgStr and raises a notification for both properties.
 */
using nVe.ViewModel.Dialogs;
using MvvmDialogs;
using CommunityToolkit.Mvvm.Input;

namespace nVe.ViewModel.Dialogs
{
    public class DlgYesNoViewModel : NveVMBase, IModalDialogViewModel
    {
        public DlgYesNoViewModel() { }

        public void Init()
        {
            MainViewModel mainVM = ViewModelLocator.Main;
            TransformScale = mainVM.TransformScale;
            // Clearing the result to null lets the same instance be shown again without carrying
            // over the previous true result.
            DialogResult = null;
        }

        #region Commands

        private RelayCommand _okCommand;

        /// <summary>
        /// The command is created lazily on first access and reused afterwards. The explicit
        /// notification fires even when DialogResult is already true, because SetProperty raises
        /// nothing when the value does not change.
        /// </summary>
        public RelayCommand OkCommand =>
            _okCommand ?? (_okCommand = new RelayCommand(() => { DialogResult = true; OnPropertyChanged(nameof(DialogResult)); }));

        #endregion

        #region Data items

        private string _alertImgStr = "../../Media/nVe_48.png";
        public string AlertImgStr
        {
            get => _alertImgStr;
            set
            {
                if (_alertImgStr == value) return;
                _alertImgStr = value;
                OnPropertyChanged(nameof(AlertImgStr));
            }
        }

        private DIALOG_ICON _alertType;
        public DIALOG_ICON AlertType
        {
            get => _alertType;
            set
            {
                if (_alertType == value) return;
                _alertType = value;
                string str;
                switch (_alertType)
                {
                    case DIALOG_ICON.Info:
                        str = "../../Media/info.png";
                        break;
                    case DIALOG_ICON.Warn:
                        str = "../../Media/warning.png";
                        break;
                    case DIALOG_ICON.Error:
                        str = "../../Media/error.png";
                        break;
                    default:
                        str = "../../Media/nVe_48.png";
                        break;
                }
                // For example, Warn gives ../../Media/warning.png, while Default and any unlisted
                // value fall back to nVe_48.png.
                AlertImgStr = str;
                OnPropertyChanged(nameof(AlertType));
            }
        }

        private string _windowTitle = "nVe Message";
        public string WindowTitle
        {
            get => _windowTitle;
            set
            {
                if (_windowTitle == value) return;
                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        private string _message = string.Empty;
        public string Message
        {
            get => _message;
            set
            {
                if (_message == value) return;
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        private bool? dialogResult;
        public bool? DialogResult { get => dialogResult; private set => SetProperty(ref dialogResult, value); }
        #endregion
    }
}
