/*
 * Holds the state of an OK/Cancel message dialog: its title, message, icon and whether the Cancel
 * button shows. ViewModelLocator registers it as a singleton, so callers run Init before each
 * showing to take the main window's scaling and clear the previous DialogResult, then set the
 * texts and AlertType. The OK command sets DialogResult to true; nothing here sets false, so any
 * other way of closing leaves null.
 */
using CommunityToolkit.Mvvm.Input;

using MvvmDialogs;


namespace zenvoLin.ViewModel.Dialogs
{
    public class DlgOkCancelViewModel : ZenvolinVMBase, IModalDialogViewModel
    {
        /// <summary>
        /// Default icon, shown until AlertType selects another.
        /// </summary>
        private string _alertImgStr = "../../Media/zenvoLin_48.png";
        private RelayCommand _okCommand;
        private string _windowTitle = "zenvoLin Message";
        private string _message = string.Empty;
        private DIALOG_ICON _alertType;
        private bool _isCancelVisible = true;

        public DlgOkCancelViewModel()
        {
        }

        public void Init()
        {
            MainViewModel mainViewModel = ViewModelLocator.Main;
            this.TransformScale = mainViewModel.TransformScale;

            // Needed because the singleton instance keeps the last dialog's outcome between uses.
            this.DialogResult = null;
        }

        public RelayCommand OkCommand
        {
            get
            {
                // The command is built on first read, and the same instance is returned
                // afterwards.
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
                // Setting the same type again returns early, so the icon is not recomputed and an
                // AlertImgStr set directly stays.
                if (_alertType == value)
                    return;
                _alertType = value;
                string iconPath;
                // Example: Warn selects ../../Media/warning.png, and any value other than Info,
                // Warn or Error falls back to the application icon.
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
                // Going through the property raises AlertImgStr's notification before AlertType's
                // own.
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
                if (_message == value)
                    return;
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        public bool IsCancelVisible
        {
            // Defaults to true, so Cancel shows unless a caller turns it off.
            get { return _isCancelVisible; }
            set
            {
                if (_isCancelVisible == value)
                    return;
                _isCancelVisible = value;
                OnPropertyChanged("IsCancelVisible");
            }
        }

        private bool? dialogResult;
        public bool? DialogResult
        {
            get => dialogResult;
            // The setter is private, so only Init and OkCommand change the result.
            private set => SetProperty(ref dialogResult, value);
        }
    }
}
