/*
 * Backs a shared message dialog that shows a title, a message and an icon chosen by severity, with
 * an optional Cancel button. Callers run Init, then set WindowTitle, Message, AlertType and
 * IsCancelVisible before showing it. OK sets DialogResult to true. The same instance is reused, so
 * each property set for one message stays until the next caller changes it.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;

namespace nVe.ViewModel.Dialogs
{
    public class DlgOkCancelViewModel : NveVMBase, IModalDialogViewModel
    {
        public DlgOkCancelViewModel()
        {
        }

        public void Init()
        {
            MainViewModel locatorVm = ViewModelLocator.Main;
            TransformScale = locatorVm.TransformScale;
            // Clears the previous result so a new showing starts undecided.
            DialogResult = null;
        }

        #region Commands

        private RelayCommand _okCommand;
        public RelayCommand OkCommand => _okCommand ??= new RelayCommand(Ok);

        #endregion

        private void Ok()
        {
            DialogResult = true;
            // SetProperty raises only on a change; this explicit call notifies even when
            // DialogResult was already true.
            OnPropertyChanged(nameof(DialogResult));
        }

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
        /// <summary>
        /// Relative path of the image used until AlertType selects another.
        /// </summary>
        string _alertImgStr = "../../Media/nVe_48.png";

        public DIALOG_ICON AlertType
        {
            get => _alertType;
            set
            {
                if (_alertType == value) return;
                _alertType = value;
                // Setting AlertType also sets AlertImgStr, so the image follows the severity.
                // Info, Warn and Error each have their own file, and any other value falls back to
                // the application image. Because the setter returns early on an equal value,
                // assigning the same type again does not reapply its image if AlertImgStr was
                // changed directly.
                switch (_alertType)
                {
                    case DIALOG_ICON.Info:
                        AlertImgStr = "../../Media/info.png";
                        break;
                    case DIALOG_ICON.Warn:
                        AlertImgStr = "../../Media/warning.png";
                        break;
                    case DIALOG_ICON.Error:
                        AlertImgStr = "../../Media/error.png";
                        break;

                    default:
                        AlertImgStr = "../../Media/nVe_48.png";
                        break;
                }

                OnPropertyChanged(nameof(AlertType));
            }
        }
        DIALOG_ICON _alertType;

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
        string _windowTitle = "nVe Message";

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
        string _message = string.Empty;

        public bool IsCancelVisible
        {
            get => _isCancelVisible;
            set
            {
                if (_isCancelVisible == value) return;
                _isCancelVisible = value;
                OnPropertyChanged(nameof(IsCancelVisible));
            }
        }
        /// <summary>
        /// Visible by default; a caller that hides it leaves it hidden for later users of this
        /// shared instance unless they set it back.
        /// </summary>
        bool _isCancelVisible = true;

        #region IModalDialogViewModel
        public bool? DialogResult
        {
            get => dialogResult;
            private set => SetProperty(ref dialogResult, value);
        }
        private bool? dialogResult;
        #endregion
    }
}
