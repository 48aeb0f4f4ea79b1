/*
 * Backs a generic modal message box with a title, a message, an icon picked from AlertType and a
 * Cancel button that can be hidden. OkCommand sets DialogResult to true, and Init copies the main
 * window's scale and clears the result for reuse.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using nVe.Utils;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace nVe.ViewModel.Dialogs
{
    public class DlgOkCancelViewModel : NveVMBase, IModalDialogViewModel
    {
        #region Fields
        private bool? dialogResult;
        #endregion Fields

        public DlgOkCancelViewModel() : base()
        {
        }

        public void Init()
        {

            MainViewModel mvm = ViewModelLocator.Main;

            this.TransformScale = mvm.TransformScale;

            this.DialogResult = null;
        }


        #region Public Properties
        public bool? DialogResult
        {
            get => dialogResult;
            private set => SetProperty(ref dialogResult, value);
        }

        /// <summary>
        /// Relative image path; the default icon, also used for any AlertType the switch does not
        /// name.
        /// </summary>
        private string _alertImgStr = "../../Media/nVe_48.png";

        private string _windowTitle = "nVe Message";
        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                if (_windowTitle == value) return;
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
                if (_message == value) return;
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        /// <summary>
        /// Cancel is shown by default; this class defines no Cancel command.
        /// </summary>
        private bool _isCancelVisible = true;

        public bool IsCancelVisible
        {
            get { return _isCancelVisible; }
            set
            {
                if (_isCancelVisible == value) return;
                _isCancelVisible = value;
                OnPropertyChanged("IsCancelVisible");
            }
        }

        private RelayCommand _okCommand;

        /// <summary>
        /// OK command
        /// </summary>
        public RelayCommand OkCommand
        {
            get
            {
                return _okCommand ?? (_okCommand = new RelayCommand(() =>
                {
                    // SetProperty already raises a change when the value differs; the explicit
                    // call raises it even when DialogResult was already true.
                    DialogResult = true;
                    OnPropertyChanged("DialogResult");
                }));
            }
        }

        public string AlertImgStr
        {
            get => _alertImgStr;
            set
            {
                if (_alertImgStr == value) { return; }
                _alertImgStr = value;
                OnPropertyChanged("AlertImgStr");
            }
        }

        private DIALOG_ICON _alertType;
        /// <summary>
        /// Picks the image for Info, Warn or Error and the default icon for any other value,
        /// assigning it through AlertImgStr, which raises its own change. Setting the value already
        /// held changes nothing, AlertImgStr included.
        /// </summary>
        public DIALOG_ICON AlertType
        {
            get => _alertType;
            set
            {
                if (_alertType == value) { return; }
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
                AlertImgStr = str;
                OnPropertyChanged("AlertType");
            }
        }
        #endregion Public Properties
    }
}
