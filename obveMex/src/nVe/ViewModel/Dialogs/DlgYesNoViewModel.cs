/*
 * Backs a modal two-button message dialog. The caller sets WindowTitle, Message and AlertType and
 * then calls Init. Init copies the main window's scale and clears DialogResult to null, which
 * matters because the locator hands out one shared instance. OkCommand is the only command and
 * sets DialogResult to true. Nothing in this class writes false. AlertType drives AlertImgStr
 * through a fixed switch.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;

namespace nVe.ViewModel.Dialogs
{
    public class DlgYesNoViewModel : NveVMBase, IModalDialogViewModel
    {
        /// <summary>
        /// Created lazily on the first read of OkCommand.
        /// </summary>
        private RelayCommand _okCommand;

        /// <summary>
        /// Logo path used until AlertType selects another image.
        /// </summary>
        private string _alertImgStr = "../../Media/nVe_48.png";
        private string _windowTitle = "nVe Message";
        private string _message = string.Empty;
        /// <summary>
        /// Holds the enum default at first. Re-assigning that default does not touch AlertImgStr.
        /// </summary>
        private DIALOG_ICON _alertType;
        /// <summary>
        /// null until OkCommand runs. Init resets it.
        /// </summary>
        private bool? _dialogResult;

        public DlgYesNoViewModel() : base() { }

        public void Init()
        {
            // Main is the shared MainViewModel from the container.
            var mainVM = ViewModelLocator.Main;

            // Initialize Dialog's ScaleTransform
            TransformScale = mainVM.TransformScale;

            // Initialize DialogResult
            DialogResult = null;
        }
        public RelayCommand OkCommand => _okCommand ??
              (_okCommand = new RelayCommand(() =>
              {
                  DialogResult = true;
                  // Notifies explicitly so a repeated true still reaches listeners.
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
                // Equal values return before the switch runs.
                if (_alertType == value)
                    return;

                _alertType = value;
                string imgFile;
                // Example: Info gives info.png. Anything unlisted falls back to the logo.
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
                // Setting through the property raises AlertImgStr's own notification before
                // AlertType's.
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

        public bool? DialogResult
        {
            get => _dialogResult;
            // Only Init and OkCommand can change the result.
            private set => SetProperty(ref _dialogResult, value, nameof(DialogResult));
        }
    }
}
