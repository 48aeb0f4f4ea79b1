/*
 * Holds three message-box view models that show Message under WindowTitle with an icon picked from
 * AlertType. Each Init copies the main window's scale and clears DialogResult, but keeps the text
 * and icon. DlgYesNoViewModel offers only OkCommand, so it can report true or leave the result
 * null. DlgYesNoCancelViewModel and DlgYesNoYesToAllViewModel also offer NoCommand for false, and
 * as shown the two have the same members. No command here sets the result back to null.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using nVe.Utils;

namespace nVe.ViewModel.Dialogs
{
    public class DlgYesNoViewModel : NveVMBase, IModalDialogViewModel
    {
        public DlgYesNoViewModel()
        {
        }

        public void Init()
        {
            MainViewModel main = ViewModelLocator.Main;
            TransformScale = main.TransformScale;
            // Only the result is reset; Message, WindowTitle and AlertType keep their values from
            // an earlier use.
            DialogResult = null;
        }

        private RelayCommand _okCommand = null!;
        public RelayCommand OkCommand => _okCommand ?? (_okCommand =
        new RelayCommand(
            () =>
            {
                DialogResult = true;
                // Raised again after SetProperty, so listeners hear it even when the result was
                // already true.
                OnPropertyChanged("DialogResult");
            }));

        /// <summary>
        /// Relative image path handed to the view. This default stays until AlertType is assigned a
        /// value other than its current one.
        /// </summary>
        private string _alertImgStr = "../../Media/nVe_48.png";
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

        private DIALOG_ICON _alertType;
        public DIALOG_ICON AlertType
        {
            get { return _alertType; }
            set
            {
                // Because of this early return, assigning the enum's default value to a new
                // instance leaves the default image in place, whatever that value maps to.
                if (_alertType == value)
                    return;
                _alertType = value;
                // Info, Warn and Error each map to their own image; any other value falls back to
                // the nVe icon.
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
                // AlertImgStr is updated before AlertType is announced, so a listener reacting to
                // AlertType reads the matching image.
                OnPropertyChanged("AlertType");
            }
        }


        private string _windowTitle = "nVe Message";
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

        private string _message = string.Empty;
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
            get { return this.dialogResult; }
            private set { SetProperty(ref this.dialogResult, value); }
        }
    }


    /// <summary>
    /// Adds NoCommand to the Yes/No model, so a caller can tell an explicit false from the null
    /// that Init leaves when neither command runs.
    /// </summary>
    public class DlgYesNoCancelViewModel : NveVMBase, IModalDialogViewModel
    {
        public DlgYesNoCancelViewModel()
        {
        }
        
        public void Init()
        {
            MainViewModel main = ViewModelLocator.Main;
            TransformScale = main.TransformScale;
            // The same reset as the plain Yes/No dialog; the caller sets Message and AlertType
            // afterwards.
            DialogResult = null;
        }

        private RelayCommand _okCommand = null!;
        public RelayCommand OkCommand => _okCommand ?? (_okCommand =
        new RelayCommand(
            () =>
            {
                DialogResult = true;
                OnPropertyChanged("DialogResult");
            }));
        
        private RelayCommand _noCommand = null!;
        public RelayCommand NoCommand => _noCommand ?? (_noCommand =
        new RelayCommand(
            () =>
            {
                // Reports false, the only non-true result any command in this class produces.
                DialogResult = false;
                OnPropertyChanged("DialogResult");
            }));

        private string _alertImgStr = "../../Media/nVe_48.png";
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

        private DIALOG_ICON _alertType;
        public DIALOG_ICON AlertType
        {
            get { return _alertType; }
            set
            {
                if (_alertType == value)
                    return;
                _alertType = value;
                // The same icon mapping as in DlgYesNoViewModel. A change to the images must be
                // repeated in all three classes to keep them in step.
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
                OnPropertyChanged("AlertType");
            }
        }


        private string _windowTitle = "nVe Message";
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

        private string _message = string.Empty;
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
            get { return this.dialogResult; }
            private set { SetProperty(ref this.dialogResult, value); }
        }
    }

    /// <summary>
    /// Exposes the same OkCommand and NoCommand as DlgYesNoCancelViewModel, so it reports only
    /// true, false or the null left by Init.
    /// </summary>
    public class DlgYesNoYesToAllViewModel : NveVMBase, IModalDialogViewModel
    {
        public DlgYesNoYesToAllViewModel()
        {
        }
        
        public void Init()
        {
            MainViewModel main = ViewModelLocator.Main;
            TransformScale = main.TransformScale;
            DialogResult = null;
        }

        private RelayCommand _okCommand = null!;
        public RelayCommand OkCommand => _okCommand ?? (_okCommand =
        new RelayCommand(
            () =>
            {
                DialogResult = true;
                OnPropertyChanged("DialogResult");
            }));
        
        private RelayCommand _noCommand = null!;
        public RelayCommand NoCommand => _noCommand ?? (_noCommand =
        new RelayCommand(
            () =>
            {
                // Sets false; SetProperty raises the change, and the explicit call raises it
                // again.
                DialogResult = false;
                OnPropertyChanged("DialogResult");
            }));

        private string _alertImgStr = "../../Media/nVe_48.png";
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

        private DIALOG_ICON _alertType;
        public DIALOG_ICON AlertType
        {
            get { return _alertType; }
            set
            {
                if (_alertType == value)
                    return;
                _alertType = value;
                // The switch runs only when the value changes. AlertImgStr raises its own
                // notification before AlertType's.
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
                OnPropertyChanged("AlertType");
            }
        }


        private string _windowTitle = "nVe Message";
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

        private string _message = string.Empty;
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
            get { return this.dialogResult; }
            // The setter is private, so only this class's commands and Init can change the result.
            private set { SetProperty(ref this.dialogResult, value); }
        }
    }
}
