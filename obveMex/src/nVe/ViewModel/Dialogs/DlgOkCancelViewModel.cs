/*
 * Backs a modal message dialog with an OK button and an optional Cancel button. The caller sets
 * WindowTitle, Message, AlertType and IsCancelVisible, then calls Init before showing it. Init
 * copies the main window's TransformScale and resets DialogResult to null. ViewModelLocator
 * registers one shared instance, so Init is what clears the previous answer between shows.
 * OkCommand is the only code here that sets a result, and it sets true. Setting AlertType also
 * replaces AlertImgStr with the matching image path.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;

namespace nVe.ViewModel.Dialogs
{
    public class DlgOkCancelViewModel : NveVMBase, IModalDialogViewModel
    {
        /// <summary>
        /// Created on the first read of OkCommand and reused after that.
        /// </summary>
        private RelayCommand _okCommand;

        /// <summary>
        /// Default logo path, kept until an AlertType value that selects another image is set.
        /// </summary>
        private string _alertImgStr = "../../Media/nVe_48.png";
        private string _windowTitle = "nVe Message";
        private string _message = string.Empty;
        /// <summary>
        /// Starts at the enum's default value. Assigning that same value returns at the equality
        /// check, so AlertImgStr is not recomputed.
        /// </summary>
        private DIALOG_ICON _alertType;
        /// <summary>
        /// The Cancel button is visible unless a caller turns it off. The shared instance keeps
        /// whatever value the last caller set.
        /// </summary>
        private bool _isCancelVisible = true;
        /// <summary>
        /// null means no answer yet. Init puts it back to null before each show.
        /// </summary>
        private bool? _dialogResult;

        public DlgOkCancelViewModel() : base() { }

        public void Init()
        {
            // Main is the container's single MainViewModel, so this dialog scales the same as the
            // main window.
            var mainVM = ViewModelLocator.Main;

            // Initialize Dialog's ScaleTransform
            TransformScale = mainVM.TransformScale;

            // Initialize DialogResult
            DialogResult = null;
        }

        /// <summary>
        /// When OK button is clicked, DialogResult will be True.
        /// </summary>
        public RelayCommand OkCommand => _okCommand ??
              (_okCommand = new RelayCommand(() =>
              {
                  DialogResult = true;
                  // Raised explicitly as well as through SetProperty. If SetProperty skips equal
                  // values, this still notifies when DialogResult was already true.
                  OnPropertyChanged(nameof(DialogResult));
              }));

        /// <summary>
        /// Image file matching the AlertType
        /// </summary>
        public string AlertImgStr
        {
            get => _alertImgStr;
            set
            {
                if (_alertImgStr == value)
                    return;

                _alertImgStr = value;
                OnPropertyChanged(nameof(AlertImgStr));
            }
        }
        public DIALOG_ICON AlertType
        {
            get => _alertType;
            set
            {
                // An equal value returns early, so an AlertImgStr set by hand survives a repeat
                // assignment of the same AlertType.
                if (_alertType == value)
                    return;

                _alertType = value;
                string imgFile;
                // Example: Warn gives warning.png. Any value without its own case, including
                // future enum members, falls to the logo.
                switch (_alertType)
                {
                    case DIALOG_ICON.Info:
                        imgFile = "../../Media/info.png";
                        break;
                    case DIALOG_ICON.Warn:
                        imgFile = "../../Media/warning.png";
                        break;
                    case DIALOG_ICON.Error:
                        imgFile = "../../Media/error.png";
                        break;
                    default:
                        imgFile = "../../Media/nVe_48.png";
                        break;
                }
                // Goes through the property setter, so the AlertImgStr notification fires before
                // the AlertType notification.
                AlertImgStr = imgFile;
                OnPropertyChanged(nameof(AlertType));
            }
        }

        public string WindowTitle
        {
            get => _windowTitle;
            set
            {
                if (_windowTitle == value)
                    return;

                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }
        public string Message
        {
            get => _message;
            set
            {
                if (_message == value)
                    return;

                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }
        public bool IsCancelVisible
        {
            get => _isCancelVisible;
            set
            {
                if (_isCancelVisible == value)
                    return;

                _isCancelVisible = value;
                OnPropertyChanged(nameof(IsCancelVisible));
            }
        }

        public bool? DialogResult
        {
            get => _dialogResult;
            // The private setter means only Init and OkCommand change the result; outside code can
            // only read it.
            private set => SetProperty(ref _dialogResult, value, nameof(DialogResult));
        }

    }
}
