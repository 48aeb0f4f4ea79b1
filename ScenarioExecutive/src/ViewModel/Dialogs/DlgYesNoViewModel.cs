/*
 * Backs a Yes/No message dialog with a title, a message and an icon chosen from AlertType.
 * ViewModelLocator shares one instance, so Init runs before each showing to copy the main view
 * model's TransformScale and clear DialogResult. Only OkCommand sets a result, true; any other way
 * of closing leaves DialogResult null.
 */
using CommunityToolkit.Mvvm.Input;

using MvvmDialogs;


namespace zenvoLin.ViewModel.Dialogs
{
    public class DlgYesNoViewModel : ZenvolinVMBase, IModalDialogViewModel
    {
        /// <summary>
        /// Application icon shown until AlertType picks another image.
        /// </summary>
        private string _alertImgStr = "../../Media/zenvoLin_48.png";
        private RelayCommand _okCommand;
        private string _windowTitle = "zenvoLin Message";
        private string _message = string.Empty;
        private DIALOG_ICON _alertType;

        public DlgYesNoViewModel()
        {
        }

        public void Init()
        {
            MainViewModel mainViewModel = ViewModelLocator.Main;
            this.TransformScale = mainViewModel.TransformScale;

            // Without this reset, a second showing would start with the previous true.
            this.DialogResult = null;
        }

        public RelayCommand OkCommand
        {
            get
            {
                // Built once on first read, so later reads return the same command.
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
                // Reassigning the same type is ignored, so a directly set AlertImgStr survives.
                if (_alertType == value)
                    return;
                _alertType = value;
                string iconPath;
                // Example: Info resolves to ../../Media/info.png, while an unlisted value falls to
                // the default branch and the application icon.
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
                // Routing through the AlertImgStr setter raises its notification before
                // AlertType's.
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

        private bool? dialogResult;
        public bool? DialogResult
        {
            get => dialogResult;
            // The private setter keeps the result under the control of Init and OkCommand.
            private set => SetProperty(ref dialogResult, value);
        }
    }
}
