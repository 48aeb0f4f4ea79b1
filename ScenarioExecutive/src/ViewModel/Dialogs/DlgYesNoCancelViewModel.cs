/*
 * Backs a Yes/No/Cancel message dialog whose three answers map onto the three states of
 * DialogResult: OkCommand sets true, NoCommand sets false, and closing without either leaves the
 * null that Init set. Because ViewModelLocator hands out a single shared instance, Init must run
 * before each showing to clear the previous answer and copy the main view model's TransformScale.
 * Callers then set WindowTitle, Message and AlertType, and AlertType picks the icon path.
 */
using CommunityToolkit.Mvvm.Input;

using MvvmDialogs;


namespace zenvoLin.ViewModel.Dialogs
{
    public class DlgYesNoCancelViewModel : ZenvolinVMBase, IModalDialogViewModel
    {
        private string _alertImgStr = "../../Media/zenvoLin_48.png";
        /// <summary>
        /// Both commands are created lazily on first read and reused afterwards.
        /// </summary>
        private RelayCommand _okCommand;
        private RelayCommand _noCommand;
        private string _windowTitle = "zenvoLin Message";
        private string _message = string.Empty;
        private DIALOG_ICON _alertType;

        public DlgYesNoCancelViewModel()
        {
        }

        public void Init()
        {
            MainViewModel mainViewModel = ViewModelLocator.Main;
            this.TransformScale = mainViewModel.TransformScale;

            // Null is the Cancel answer until a command changes it.
            this.DialogResult = null;
        }

        public RelayCommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    _okCommand = new RelayCommand(() =>
                    {
                        this.DialogResult = true;
                        OnPropertyChanged("DialogResult");
                    });
                }
                return _okCommand;
            }
        }

        public RelayCommand NoCommand
        {
            get
            {
                if (_noCommand == null)
                {
                    _noCommand = new RelayCommand(() =>
                    {
                        // False is the No answer, distinct from the null that means Cancel.
                        this.DialogResult = false;
                        OnPropertyChanged("DialogResult");
                    });
                }
                return _noCommand;
            }
        }

        public string AlertImgStr
        {
            get { return _alertImgStr; }
            set
            {
                if (_alertImgStr == value)
                    return;
                _alertImgStr = value;
                OnPropertyChanged("AlertImgStr");
            }
        }

        public DIALOG_ICON AlertType
        {
            get { return _alertType; }
            set
            {
                // An unchanged value returns at once, leaving the icon and both notifications
                // untouched.
                if (_alertType == value)
                    return;
                _alertType = value;
                string iconPath;
                // Info, Warn and Error pick their own images under ../../Media, and every other
                // value uses the application icon; for example, Error gives error.png.
                switch (_alertType)
                {
                    case DIALOG_ICON.Info:
                        iconPath = "../../Media/info.png";
                        break;

                    case DIALOG_ICON.Warn:
                        iconPath = "../../Media/warning.png";
                        break;

                    case DIALOG_ICON.Error:
                        iconPath = "../../Media/error.png";
                        break;

                    default:
                        iconPath = "../../Media/zenvoLin_48.png";
                        break;
                }
                // Set through the property so that bound views also receive AlertImgStr's change
                // notification.
                AlertImgStr = iconPath;
                OnPropertyChanged("AlertType");
            }
        }

        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                if (_windowTitle == value)
                    return;
                _windowTitle = value;
                OnPropertyChanged("WindowTitle");
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                // Assigning an equal message returns early without a notification.
                if (_message == value)
                    return;
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        private bool? dialogResult;
        public bool? DialogResult
        {
            get => dialogResult;
            private set => SetProperty(ref dialogResult, value);
        }
    }
}
