/*
 * View model for a modal message box with an icon, a title, a message, an OK button and an
 * optional Cancel button. Callers take the shared instance, call Init, set WindowTitle, Message,
 * AlertType and IsCancelVisible, and then show it. The OK command sets DialogResult to true.
 * Because the instance is reused, every property keeps its last value until the next caller
 * overwrites it.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;

namespace nVe.ViewModel.Dialogs;

public class DlgOkCancelViewModel : NveVMBase, IModalDialogViewModel
{
    public DlgOkCancelViewModel()
    {
    }

    public void Init()
    {
        // Copies the main window's scale so the dialog draws at the same size.
        MainViewModel mvm = ViewModelLocator.Main;

        TransformScale = mvm.TransformScale;
        // Clears the answer left by the previous showing, so a new showing starts with no result.
        DialogResult = null;
    }

    public RelayCommand OkCommand =>
        _okCommand
        ?? (_okCommand = new RelayCommand(() =>
        {
            DialogResult = true;
            // SetProperty raises the change only when the value differs; this call raises it again
            // either way.
            OnPropertyChanged(nameof(DialogResult));
        }));

    public string AlertImgStr {
        get => _alertImgStr;
        set {
            if (_alertImgStr == value) {
                return;
            }

            _alertImgStr = value;
            OnPropertyChanged(nameof(AlertImgStr));
        }
    }

    public DIALOG_ICON AlertType {
        get => _alertType;
        set {
            if (_alertType == value) {
                return;
            }

            _alertType = value;

            // Maps the level to an icon path, and any value other than Info, Warn or Error falls
            // back to the default image. Setting the same level again skips this, so a path
            // assigned directly to AlertImgStr stays in place.
            AlertImgStr = _alertType switch {
                DIALOG_ICON.Info => "../../Media/info.png",
                DIALOG_ICON.Warn => "../../Media/warning.png",
                DIALOG_ICON.Error => "../../Media/error.png",
                _ => "../../Media/nVe_48.png",
            };
            OnPropertyChanged(nameof(AlertType));
        }
    }

    public string WindowTitle {
        get {
            return _windowTitle;
        }
        set {
            if (_windowTitle == value) {
                return;
            }

            _windowTitle = value;
            OnPropertyChanged(nameof(WindowTitle));
        }
    }

    public string Message {
        get {
            return _message;
        }
        set {
            if (_message == value) {
                return;
            }

            _message = value;
            OnPropertyChanged(nameof(Message));
        }
    }
    public bool IsCancelVisible {
        get {
            return _isCancelVisible;
        }
        set {
            if (_isCancelVisible == value) {
                return;
            }

            _isCancelVisible = value;
            OnPropertyChanged(nameof(IsCancelVisible));
        }
    }

    public bool? DialogResult {
        get => dialogResult;
        private set => SetProperty(ref dialogResult, value);
    }

    private RelayCommand _okCommand;
    private DIALOG_ICON _alertType;
    private bool? dialogResult;
    private string _alertImgStr = "../../Media/nVe_48.png";
    private string _windowTitle = "nVe Message";
    private string _message = string.Empty;
    private bool _isCancelVisible = true;
}
