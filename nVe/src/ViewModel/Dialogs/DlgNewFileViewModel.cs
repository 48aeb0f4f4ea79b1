/*
 * Backs a modal dialog that asks for the name of a new view file. CurrentDirectory and FileExt
 * give the folder and extension the name is checked against. As NewFileName changes, OKCommand's
 * can-execute is refreshed, and the IDataErrorInfo indexer validates the name and updates
 * StatusMessage and FileExists by checking whether that file already exists. An existing file does
 * not disable OK; it only sets FileExists and the message.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using nVe.Utility;
using nVe.Utils;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;

namespace nVe.ViewModel.Dialogs
{
    public class DlgNewFileViewModel : NveVMBase, IModalDialogViewModel, IDataErrorInfo
    {
        #region Fields
        private bool? dialogResult;
        #endregion Fields

        public DlgNewFileViewModel() : base()
        {
        }

        /// <summary>
        /// Clears DialogResult and copies the main window's scale; name, directory and extension
        /// keep earlier values.
        /// </summary>
        public void Init()
        {
            this.DialogResult = null;
            MainViewModel mvm = ViewModelLocator.Main;

            this.TransformScale = mvm.TransformScale;

        }


        #region Public Properties
        public bool? DialogResult
        {
            get => dialogResult;
            private set => SetProperty(ref dialogResult, value);
        }

        private string _windowTitle = "Create New View";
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

        private string _fileExt = string.Empty;
        public string FileExt
        {
            get { return _fileExt; }
            set
            {
                if (_fileExt == value) return;
                _fileExt = value;
                OnPropertyChanged("FileExt");
            }
        }

        private string _currentDirectory = string.Empty;
        public string CurrentDirectory
        {
            get { return _currentDirectory; }
            set
            {
                if (_currentDirectory == value) return;
                _currentDirectory = value;
                OnPropertyChanged("CurrentDirectory");
            }
        }

        private string _newFileName = "";
        public string NewFileName
        {
            get { return _newFileName; }
            set
            {
                if (_newFileName == value) return;
                _newFileName = value;
                OnPropertyChanged("NewFileName");
                // Re-queries OKCommand's can-execute so OK follows name validity; the null check
                // skips this before the command is first created.
                _okCommand?.NotifyCanExecuteChanged();
            }
        }

        private string _statusMessage = "Enter the name for the new view";
        public string StatusMessage
        {
            get { return _statusMessage; }
            set
            {
                if (_statusMessage == value) return;
                _statusMessage = value;
                OnPropertyChanged("StatusMessage");
            }
        }

        private RelayCommand _okCommand;

        /// <summary>
        /// OK command
        /// </summary>
        public RelayCommand OKCommand
        {
            get
            {
                return _okCommand ?? (_okCommand = new RelayCommand(() =>
                {
                    // SetProperty already raises a change when the value differs; the explicit
                    // call raises it even when DialogResult was already true.
                    DialogResult = true;
                    OnPropertyChanged("DialogResult");
                }, () => IsValidFilename()));
            }
        }

        /// <summary>
        /// Written only by the indexer and does not affect OKCommand.
        /// </summary>
        private bool _fileExists;
        public bool FileExists
        {
            get { return _fileExists; }
            set
            {
                if (_fileExists == value) return;
                _fileExists = value;
                OnPropertyChanged("FileExists");
            }
        }

        /// <summary>
        /// Rejects an empty name or one containing an invalid path character or any of : / ? * \
        /// and the double quote; Regex.Escape keeps them literal inside the character class, so
        /// "a:b" fails and "ab" passes.
        /// </summary>
        private bool IsValidFilename()
        {
            string invalidChars = new(Path.GetInvalidPathChars());
            invalidChars += ":/?*\\" + "\"";
            Regex containsABadCharacter = new Regex("[" + Regex.Escape(invalidChars) + "]");
            if (containsABadCharacter.IsMatch(NewFileName))
            {
                return false;
            }
            if (NewFileName.Length == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// IDataErrorInfo hook; only NewFileName is checked and other names return empty, meaning
        /// no error. An empty name returns an error without touching StatusMessage, an invalid one
        /// also writes it to StatusMessage, and a valid one checks whether name.FileExt exists,
        /// joined to CurrentDirectory by CombinePathClean when that is set. With no directory,
        /// File.Exists resolves the bare name against the process's current directory.
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Required by interface")]
        public string this[string propname]
        {
            get
            {
                string result = string.Empty;
                if (propname == "NewFileName")
                {
                    if (NewFileName.Length == 0)
                    {
                        result = "Name can not be empty";
                    }
                    else if (!IsValidFilename())
                    {
                        result = "The name must be a valid file name";
                        StatusMessage = result;
                    }
                    else
                    {
                        string path;
                        if (CurrentDirectory.Length == 0)
                        {
                            path = NewFileName + "." + FileExt;
                        }
                        else
                        {
                            path = NetSimUtils.CombinePathClean(CurrentDirectory, NewFileName + "." + FileExt);
                        }
                        if (File.Exists(path))
                        {
                            StatusMessage = "A file named: " + NewFileName + " already exists.";
                            FileExists = true;
                        }
                        else
                        {
                            StatusMessage = "Create new view named: " + NewFileName;
                            FileExists = false;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Null reports no error for the object as a whole.
        /// </summary>
        public string Error { get { return null; } }

        #endregion Public Properties
    }
}
