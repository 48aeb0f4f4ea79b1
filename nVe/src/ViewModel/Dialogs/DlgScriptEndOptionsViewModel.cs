using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using VWF.AT.Config;

namespace nVe.ViewModel.Dialogs
{
    /// <summary>
    /// Options for resetting a script. The checkboxes start from the last answers stored in the
    /// configuration.
    /// </summary>
    public class DlgScriptEndOptionsViewModel : NveVMBase, IModalDialogViewModel
    {
        private string _windowTitle = "Reset Script Options";
        public DlgScriptEndOptionsViewModel()
        {
        }
        /// <summary>
        /// Clears the previous result before the checkboxes are reloaded from configuration. Init
        /// only reads the configuration; nothing in this class writes the choices back.
        /// </summary>
        public void Init()
        {
            MainViewModel mainViewModel = ViewModelLocator.Main;
            TransformScale = mainViewModel.TransformScale;
            DialogResult = null;

            VWF.AT.Config.Config cfg = VWF.AT.Config.Config.Instance;
            // The meaning is inverted. A configuration that still asks for reset options gives an
            // unchecked RememberChoice, and one that no longer asks gives a checked box.
            RememberChoice = !cfg.AskForResetTestOptions();
            SaveLogFile = cfg.LastLogSaveAnswer();
            ClearSwitches = cfg.LastClearSwitchesAnswer();
        }

        public string WindowTitle
        {
            get
            { return _windowTitle; }
            set
            {
                if (_windowTitle != value)
                {
                    _windowTitle = value;
                    OnPropertyChanged(nameof(WindowTitle));
                }
            }
        }


        private bool _RememberChoice;
        /// <summary>
        /// Gets or sets whether the user's choice is remembered instead of asking again when the script is reset
        /// </summary>
        public bool RememberChoice
        {
            get { return _RememberChoice; }            
            set
            {
                if (_RememberChoice != value)
                {
                    _RememberChoice = value;
                    OnPropertyChanged(nameof(RememberChoice));
                }
            }
        }

        private bool _clearSwitches;
        /// <summary>
        /// Gets or sets whether the user wants to clear the switches with the variables
        /// </summary>
        public bool ClearSwitches
        {
            get { return _clearSwitches; }
            set
            {
                if (_clearSwitches != value)
                {
                    _clearSwitches = value;
                    OnPropertyChanged(nameof(ClearSwitches));
                }
            }
        }

        private bool _saveLogFile;
        /// <summary>
        /// Gets or sets whether the user wants to save the log file
        /// </summary>
        public bool SaveLogFile
        {
            get { return _saveLogFile; }
            set
            {
                if (_saveLogFile != value)
                {
                    _saveLogFile = value;
                    OnPropertyChanged(nameof(SaveLogFile));
                }
            }
        }

        RelayCommand _OkCommand;
        public RelayCommand OkCommand
        {
            get
            {
                return _OkCommand ?? (_OkCommand = new RelayCommand(() =>
                {
                    // OK only records true. The checkbox values are read from the properties
                    // afterwards.
                    DialogResult = true;
                    OnPropertyChanged(nameof(DialogResult));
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
