/*
 * View model for a modal dialog that asks whether script files should be updated, with yes or no
 * for either the current file or all files. Init copies the main window's TransformScale and
 * clears DialogResult. Each of the four commands stores its choice in UpdateType and then sets
 * DialogResult to true. Because every button ends in true, the caller tells the answers apart by
 * UpdateType, not by DialogResult.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using static VWF.AT.ScriptParser;

namespace nVe.ViewModel.Dialogs
{
    public class DlgUpdateFileFormatViewModel : NveVMBase, IModalDialogViewModel
    {
        string _windowTitle = "Update Files";

        public void Init()
        {
            MainViewModel mainViewModel = ViewModelLocator.Main;
            TransformScale = mainViewModel.TransformScale;
            DialogResult = null;
        }

        /// <summary>
        /// Plain auto-property with no change notification. Init does not reset it, so before any
        /// command runs it holds the previous choice, or the enum's default on a fresh instance.
        /// </summary>
        public FileUpdateType UpdateType { get; set; }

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

        RelayCommand _yesCommand;
        public RelayCommand YesCommand
        {
            get
            {
                return _yesCommand ?? (_yesCommand = new RelayCommand(() =>
                {
                    // UpdateType is written before DialogResult, so anything reacting to the
                    // DialogResult change already sees the chosen option.
                    UpdateType = FileUpdateType.UpdateCurrentFile;    
                    DialogResult = true;
                    OnPropertyChanged(nameof(DialogResult));
                }));
            }
        }

        RelayCommand _yesAllCommand;
        public RelayCommand YesAllCommand
        {
            get
            {
                return _yesAllCommand ?? (_yesAllCommand = new RelayCommand(() =>
                {
                    UpdateType = FileUpdateType.UpdateAllFiles;
                    DialogResult = true;
                    OnPropertyChanged(nameof(DialogResult));
                }));
            }
        }

        RelayCommand _noCommand;
        public RelayCommand NoCommand
        {
            get
            {
                return _noCommand ?? (_noCommand = new RelayCommand(() =>
                {
                    // Declining is still reported as DialogResult true; the "no" is carried only
                    // by UpdateType.
                    UpdateType = FileUpdateType.DoNotUpdateCurrentFile;
                    DialogResult = true;
                    OnPropertyChanged(nameof(DialogResult));
                }));
            }
        }

        RelayCommand _noAllCommand;
        public RelayCommand NoAllCommand
        {
            get
            {
                return _noAllCommand ?? (_noAllCommand = new RelayCommand(() =>
                {
                    // Unlike NoCommand, this choice covers all files, letting the caller apply it
                    // without asking again for each remaining file.
                    UpdateType = FileUpdateType.DoNotUpdateAllFiles;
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
