/*
 * View model for a modal dialog that shows UserPrompt and collects a typed string into UserValue.
 * The caller sets the prompt and calls Init, which copies the main window's TransformScale and
 * clears DialogResult. After OkCommand sets DialogResult to true, the caller reads UserValue.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;

namespace nVe.ViewModel.Dialogs
{
    public class DlgUserEntryViewModel : NveVMBase, IModalDialogViewModel
    {
        string _windowTitle = "Input Data";
        /// <summary>
        /// Both fields start empty rather than null. Init does not reset them, so a reused instance
        /// keeps the last prompt and value until they are assigned again.
        /// </summary>
        string _userValue = string.Empty;
        string _userPrompt = string.Empty;

        public void Init()
        {
            MainViewModel mainViewModel = ViewModelLocator.Main;
            TransformScale = mainViewModel.TransformScale;
            // Resetting to null lets a reused instance start undecided rather than already
            // confirmed.
            DialogResult = null;
        }

        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                if (_windowTitle != value)
                {
                    _windowTitle = value;
                    OnPropertyChanged(nameof(WindowTitle));
                }
            }
        }

        public string UserValue
        {
            get { return _userValue; }
            set
            {
                if (_userValue != value)
                {
                    _userValue = value;
                    OnPropertyChanged(nameof(UserValue));
                }
            }
        }

        public string UserPrompt
        {
            get { return _userPrompt; }
            set
            {
                if (_userPrompt != value)
                {
                    _userPrompt = value;
                    OnPropertyChanged(nameof(UserPrompt));
                }
            }
        }

        RelayCommand _okCommand;
        public RelayCommand OkCommand
        {
            get
            {
                return _okCommand ?? (_okCommand = new RelayCommand(() =>
                {
                    // Here the change notification comes only from SetProperty in the private
                    // setter.
                    DialogResult = true;
                }));
            }
        }

        // Backing values for public properties
        private bool? dialogResult;

        /// <summary>
        /// Gets or sets whether the dialog was confirmed (OK) or canceled (Cancel)
        /// </summary>        
        public bool? DialogResult
        {
            get { return dialogResult; }
            private set { SetProperty(ref dialogResult, value, nameof(DialogResult)); }
        }
    }
}
