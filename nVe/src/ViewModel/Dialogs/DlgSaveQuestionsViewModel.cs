/*
 * Asks whether unsaved script data should be saved before continuing, with single and apply-to-all
 * forms of both yes and no. Each of the four commands records its choice in UpdateType and then
 * sets DialogResult to true, so the caller reads the answer from UpdateType rather than from the
 * result. Init copies TransformScale and clears the result. SaveText and ShowRememberChoice let
 * the caller change the question and whether the remember option is visible.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using VWF.AT;

namespace nVe.ViewModel.Dialogs
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.mvvmlight.net
    /// </para>
    /// </summary>
    /// 
    public class DlgSaveQuestionsViewModel : NveVMBase, IModalDialogViewModel, INotifyPropertyChanged
    {
        private string _windowTitle = "Save Data?";
        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                if (_windowTitle == value)
                {
                    return;
                }

                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        private string _saveText = "The current script has not been saved. Save before continuing?";
        public string SaveText
        {
            get { return _saveText; }
            set
            {
                if (_saveText == value)
                {
                    return;
                }

                _saveText = value;
                OnPropertyChanged(nameof(SaveText));
            }
        }

        private bool _rememberChoice = false;
        /// <summary>
        /// Only stored here for the caller to read; no command in this class looks at it.
        /// </summary>
        public bool RememberChoice
        {
            get { return _rememberChoice; }
            set
            {
                if (_rememberChoice == value)
                {
                    return;
                }

                _rememberChoice = value;
                OnPropertyChanged(nameof(RememberChoice));
            }
        }

        private bool _showRememberChoice= false;
        public bool ShowRememberChoice
        {
            get { return _showRememberChoice; }
            set
            {
                if (_showRememberChoice == value)
                {
                    return;
                }

                _showRememberChoice = value;
                OnPropertyChanged(nameof(ShowRememberChoice));
            }
        }

        /// <summary>
        /// Holds the answer. Init does not reset it, so it keeps the last choice until a command
        /// writes a new one.
        /// </summary>
        public ScriptParser.FileUpdateType UpdateType { get; set; }

        #region Constructor

        public DlgSaveQuestionsViewModel()
        {
        }
        #endregion    // Constructor

        #region IModalDialogViewModel Members

        public void Init()
        {
            MainViewModel mainView = ViewModelLocator.Main;
            TransformScale = mainView.TransformScale;
            // Only DialogResult is cleared, and UpdateType keeps its previous value.
            DialogResult = null;
        }

        #endregion

        #region Commands
        private RelayCommand _yesCommand;
        /// <summary>
        /// Save the file and exit/open
        /// </summary>
        public RelayCommand YesCommand
        {
            get
            {
                return _yesCommand ?? (_yesCommand = new RelayCommand(
                           () =>
                           {
                               // UpdateType is written before DialogResult, so the choice is
                               // already in place when the result change is raised.
                               UpdateType = ScriptParser.FileUpdateType.SAVE_FILE;
                               DialogResult = true;
                               OnPropertyChanged(nameof(DialogResult));
                           }));
            }
        }

        /// <summary>
        /// Save the files and exit/open
        /// </summary>
        private RelayCommand _yesAllCommand;
        public RelayCommand YesAllCommand
        {
            get
            {
                return _yesAllCommand ?? (_yesAllCommand = new RelayCommand(
                           () =>
                           {
                               // SAVE_FILE_ALWAYS marks the apply-to-all form of yes. DialogResult
                               // is still true, as for the single yes.
                               UpdateType = ScriptParser.FileUpdateType.SAVE_FILE_ALWAYS;
                               DialogResult = true;
                               OnPropertyChanged(nameof(DialogResult));
                           }));
            }
        }

        /// <summary>
        /// Don't Save the file and exit/open
        /// </summary>
        private RelayCommand _noCommand;
        public RelayCommand NoCommand
        {
            get
            {
                return _noCommand ?? (_noCommand = new RelayCommand(
                           () =>
                           {
                               // No still gives DialogResult true. It is NONE in UpdateType that
                               // says not to save.
                               UpdateType = ScriptParser.FileUpdateType.NONE;
                               DialogResult = true;
                               OnPropertyChanged(nameof(DialogResult));
                           }));
            }
        }

        /// <summary>
        /// Don't save the files and exit/open
        /// </summary>
        private RelayCommand _noAllCommand;
        public RelayCommand NoAllCommand
        {
            get
            {
                return _noAllCommand ?? (_noAllCommand = new RelayCommand(
                           () =>
                           {
                               // NONE_ALWAYS is the apply-to-all form of no, again with
                               // DialogResult true.
                               UpdateType = ScriptParser.FileUpdateType.NONE_ALWAYS;
                               DialogResult = true;
                               OnPropertyChanged(nameof(DialogResult));
                           }));
            }
        }
        #endregion    // Commands

        #region IModalDialogViewModel Data Members

        private bool? dialogResult;

        public bool? DialogResult
        {
            get { return dialogResult; }
            // No code in this class sets the result to false. Each button sets true, and only Init
            // sets null.
            private set { SetProperty(ref dialogResult, value); }
        }
        #endregion
    }

}
