using System;
using System.Collections.Generic;
using System.IO;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;

namespace nVe.ViewModel.Dialogs
{
    /// <summary>
    /// Backs the test script picker. The caller maps SelectedFileIndex back to the list it passed
    /// to Init.
    /// </summary>
    public class DlgSelectAtFileViewModel : NveVMBase, IModalDialogViewModel
    {
        #region -- Private Members --

        private RelayCommand _RunCommand;
        private string _windowTitle = "Select AT File";

        private List<string> _FilesList = new List<string>();
        private int _selectedFileIndex = -1;
        private bool? _dialogResult;

        #endregion

        #region -- Constructors --

        public DlgSelectAtFileViewModel()
        {
        }

        #endregion

        #region -- Public Methods --

        public void Init(List<string> filesList)
        {
            // Load the list of files into the UI
            FilesList.Clear();
            foreach (String filename in filesList)
            {
                // Throws ArgumentException for an empty path or one with invalid characters.
                FileInfo fileinfo = new FileInfo(filename);
                // One entry per input in the same order, so indexes line up with the caller's
                // list. For example, a path ending in "run1.txt" shows as "run1". Duplicate names
                // appear more than once.
                FilesList.Add(Path.GetFileNameWithoutExtension(fileinfo.Name));
            }

            // With no files the index stays as it was, -1 on a new instance, which keeps Run
            // disabled.
            if (FilesList.Count > 0)
            {
                SelectedFileIndex = 0;
            }

            // We will use the main window's library to determine fonts, colors, and styles for the window controls
            var vm = ViewModelLocator.Main;
            TransformScale = vm.TransformScale;

            // clear dialog result
            DialogResult = null;
        }

        #endregion

        #region -- Public Properties --

        /// <summary>
        /// The run button click command
        /// </summary>
        public RelayCommand RunCommand
        {
            get
            {
                return _RunCommand ?? (_RunCommand = new RelayCommand(
                    () =>
                    {
                        DialogResult = true;
                        OnPropertyChanged("DialogResult");
                    },
                    () =>
                    {
                        // Run is enabled only while an entry is selected.
                        return SelectedFileIndex >= 0;
                    }));
            }
        }

        /// <summary>
        ///  This dialog window title
        /// </summary>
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
                OnPropertyChanged("WindowTitle");
            }
        }

        /// <summary>
        /// List of files from which user can select
        /// </summary>
        public List<string> FilesList
        {
            get => _FilesList;
            set
            {
                if (_FilesList == value)
                {
                    return;
                }

                _FilesList = value;
                OnPropertyChanged("FilesList");
            }
        }

        /// <summary>
        /// Index of the item selected in the list
        /// </summary>
        public int SelectedFileIndex
        {
            get => _selectedFileIndex;
            set
            {
                if (_selectedFileIndex == value)
                {
                    return;
                }

                _selectedFileIndex = value;
                OnPropertyChanged("SelectedFileIndex");
                _RunCommand?.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// The result of the modal dialog that is assigned when the user
        /// clicks the send or cancel button
        /// </summary>
        public bool? DialogResult
        {
            get => _dialogResult;
            private set => SetProperty(ref _dialogResult, value, "DialogResult");
        }

        #endregion
    }
}
