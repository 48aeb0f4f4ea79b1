/*
 * Lists the files of one directory for the user to pick from, optionally filtered by extension,
 * inside a modal dialog. Callers set CurrentDirectory and FileExt, call LoadFileList to fill
 * FileList, then the view sets OpenFileName as the user picks. The OK command is enabled only when
 * the list holds real entries and a name has been picked. Confirming sets DialogResult to true,
 * which is the result that IModalDialogViewModel reports. Init must run before each showing so
 * that an earlier result does not carry over.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;

namespace nVe.ViewModel.Dialogs
{
    public class DlgOpenFileViewModel : NveVMBase, IModalDialogViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Sentinel entry that LoadFileList adds when no directory is set. IsFileListValid compares
        /// the first list entry against it to tell an unusable list from a real one.
        /// </summary>
        const string _NoFilesFound = "<No Files Found>";
        RelayCommand _okCommand;
        readonly List<string> _fileList = new List<string>();
        string _windowTitle = "Create New View";
        string _fileExt = string.Empty;
        string _currentDirectory = string.Empty;
        string _openFileName = string.Empty;
        /// <summary>
        /// Null while the dialog is undecided. The OK command sets it to true, and Init resets it
        /// to null.
        /// </summary>
        bool? dialogResult;

        #region Constructors

        public DlgOpenFileViewModel()
        { }
        #endregion

        #region Methods

        /// <summary>
        /// Copies the main view model's scale so the dialog matches the main window, then clears
        /// any earlier DialogResult.
        /// </summary>
        public void Init()
        {
            MainViewModel vm = ViewModelLocator.Main;
            TransformScale = vm.TransformScale;
            DialogResult = null;
        }

        #endregion

        #region ICommands

        /// <summary>
        /// Created on first access. Its can-execute delegate calls IsFileListValid, so WPF
        /// re-queries it only when NotifyCanExecuteChanged is raised.
        /// </summary>
        public RelayCommand OKCommand => _okCommand ?? (_okCommand = new RelayCommand(
            () =>
            {
                DialogResult = true;
                // SetProperty raises nothing when the value is unchanged. This explicit raise
                // still notifies the view when DialogResult was already true.
                OnPropertyChanged(nameof(DialogResult));
            },
            () =>
            {
                return IsFileListValid();
            }));

        #endregion ICommands

        #region Properties

        /// <summary>
        /// A plain List with no change notifications. Refilling it through LoadFileList does not by
        /// itself update the view or re-evaluate the OK command.
        /// </summary>
        public List<string> FileList
        {
            get { return _fileList; }
        }

        public string WindowTitle
        {
            get
            {
                return _windowTitle;
            }
            set
            {
                if (_windowTitle == value)
                    return;

                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        public string FileExt
        {
            get
            {
                return _fileExt;
            }
            set
            {
                if (_fileExt == value)
                    return;

                _fileExt = value;
                OnPropertyChanged(nameof(FileExt));
            }
        }

        public string CurrentDirectory
        {
            get
            {
                return _currentDirectory;
            }
            set
            {
                if (_currentDirectory == value)
                    return;

                _currentDirectory = value;
                OnPropertyChanged(nameof(CurrentDirectory));
            }
        }

        public string OpenFileName
        {
            get
            {
                return _openFileName;
            }
            set
            {
                if (_openFileName == value)
                    return;

                _openFileName = value;
                OnPropertyChanged(nameof(OpenFileName));
                // OK's enabled state depends on OpenFileName, so the command must be re-queried
                // whenever the name changes.
                _okCommand?.NotifyCanExecuteChanged();
            }
        }
    
        #endregion Properties

        #region Validation

        /// <summary>
        /// With FileExt "cfg" the filter becomes "*.cfg", and a file "a.cfg" is listed as "a". An
        /// empty FileExt keeps "*.*". An empty CurrentDirectory yields only the placeholder. A
        /// directory with no matches yields an empty list, not the placeholder. GetFiles throws if
        /// the directory does not exist.
        /// </summary>
        public void LoadFileList()
        {
            string filter = "*.*";

            FileList.Clear();

            if (CurrentDirectory.Length == 0)
            {
                FileList.Add(_NoFilesFound);
                return;
            }

            if (FileExt.Length > 0)
            {
                filter = "*." +  FileExt;
            }

            DirectoryInfo di = new DirectoryInfo(CurrentDirectory);
            foreach (FileInfo fi in di.GetFiles(filter))
            {
                FileList.Add(Path.GetFileNameWithoutExtension(fi.Name));
            }
        }

        /// <summary>
        /// Returns true only when the list is non-empty, its first entry is not the placeholder,
        /// and OpenFileName is non-empty. It does not check that OpenFileName appears in the list.
        /// </summary>
        bool IsFileListValid()
        {
            bool returnValue = false;

            if (FileList.Count > 0)
            {
                if (FileList[0] == _NoFilesFound)
                {
                    returnValue = false;
                }
                else if (OpenFileName.Length > 0)
                {
                    returnValue = true;
                }
            }

            return returnValue;
        }
        #endregion

        #region Error Handling

        /// <summary>
        /// Reports an empty message for every property name, so the view shows no validation errors
        /// for this dialog.
        /// </summary>
        public string this[string propname]
        {
            get
            {
                string error = string.Empty;
                return error;
            }
        }

        public string Error => null;

        #endregion Error Handling

        #region IModalDialogViewModel Members

        /// <summary>DialogResult property.</summary>
        public bool? DialogResult
        {
            get { return dialogResult; }
            private set { SetProperty(ref dialogResult, value, nameof(DialogResult)); }
        }
        #endregion
    }
}
