/*
 * Backs a modal three-way message dialog. OkCommand sets DialogResult to true, and NoCommand sets
 * it to false. Init sets it to null before each show, and no command here writes any other value,
 * so the only values this class produces are true, false and null. WindowTitle and Message hold
 * the caller's text. Setting AlertType swaps AlertImgStr to a matching icon path. The locator
 * keeps one shared instance, so Init is what clears the last answer.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;

namespace nVe.ViewModel.Dialogs
{
    public class DlgYesNoCancelViewModel : NveVMBase, IModalDialogViewModel
    {
        /// <summary>
        /// Both commands are created lazily on first read and then reused.
        /// </summary>
        private RelayCommand _okCommand;
        private RelayCommand _noCommand;

        /// <summary>
        /// Logo path shown until an AlertType with its own image is set.
        /// </summary>
        private string _alertImgStr = "../../Media/nVe_48.png";
        private string _windowTitle = "nVe Message";
        private string _message = string.Empty;
        /// <summary>
        /// Starts at the enum default. Assigning that default returns early and leaves the logo in
        /// place.
        /// </summary>
        private DIALOG_ICON _alertType;
        /// <summary>
        /// null means no button chosen yet.
        /// </summary>
        private bool? _dialogResult;

        public DlgYesNoCancelViewModel() : base() { }

        public void Init()
        {
            // Main comes from the shared container, so the scale matches the main window's current
            // value.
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
                  // Explicit notification alongside SetProperty, so listeners hear about a
                  // repeated true as well.
                  OnPropertyChanged(nameof(DialogResult));
              }));
        public RelayCommand NoCommand => _noCommand ??
        (_noCommand = new RelayCommand(() =>
        {
            DialogResult = false;
            // Same pattern as OkCommand but with false, which is how No is told apart from the
            // null left by Init.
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
                // An equal AlertType returns before the switch, so a manually set AlertImgStr is
                // kept.
                if (_alertType == value)
                    return;

                _alertType = value;
                string imgFile;
                // Example: Error gives error.png. Any unlisted value uses the logo.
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
                // Uses the property setter so AlertImgStr raises its own change notification
                // first.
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
            // Private setter: callers read the result and cannot set it.
            private set => SetProperty(ref _dialogResult, value, nameof(DialogResult));
        }
    }
}
