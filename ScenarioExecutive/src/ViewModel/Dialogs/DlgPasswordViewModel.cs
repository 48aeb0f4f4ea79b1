
/*
 * Holds a password dialog's title and the text the user enters. Init, called before each showing
 * of the singleton instance, copies the main view model's scaling, clears DialogResult and empties
 * EnteredPassword so a previous entry never reappears.
 */
using MvvmDialogs;


namespace zenvoLin.ViewModel.Dialogs
{
    public class DlgPasswordViewModel : ZenvolinVMBase, IModalDialogViewModel
    {
        private string _windowTitle = "Password";
        private string _enteredPassword = string.Empty;

        public DlgPasswordViewModel()
        {
        }

        public void Init()
        {
            MainViewModel mainViewModel = ViewModelLocator.Main;
            this.TransformScale = mainViewModel.TransformScale;

            this.DialogResult = null;
            this.EnteredPassword = string.Empty;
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

        public string EnteredPassword
        {
            get { return _enteredPassword; }
            set
            {
                // Same-value assignments return early without raising a notification.
                if (_enteredPassword == value)
                    return;
                _enteredPassword = value;
                OnPropertyChanged("EnteredPassword");
            }
        }

        private bool? dialogResult;
        public bool? DialogResult
        {
            get => dialogResult;
            // With a private setter, only Init writes the result within this class.
            private set => SetProperty(ref dialogResult, value);
        }
    }
}
