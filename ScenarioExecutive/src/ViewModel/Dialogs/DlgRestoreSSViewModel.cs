/*
 * Lets the user pick a snapshot to restore from the .nsi files in one folder. Init fills
 * SnapshotsList with those file names minus their extension and preselects the first.
 * RestoreCommand then sets DialogResult to true, and the caller reads SnapshotSelected.
 */
using CommunityToolkit.Mvvm.Input;

using MvvmDialogs;

using System.Collections.ObjectModel;
using System.IO;

namespace zenvoLin.ViewModel.Dialogs
{
    public class DlgRestoreSSViewModel : ZenvolinVMBase, IModalDialogViewModel
    {
        private RelayCommand _restoreCommand;
        /// <summary>
        /// Placeholder text that stays selected when Init finds no snapshot files.
        /// </summary>
        private string _SnapshotSelected = "Restore Snapshot";
        private string _windowTitle = "Restore Snapshot";
        private ObservableCollection<string> _snapshotsList = new ObservableCollection<string>();

        public DlgRestoreSSViewModel()
        {
        }

        /// <summary>
        /// controlPath must name an existing folder, or EnumerateFiles throws before the list is
        /// filled.
        /// </summary>
        public void Init(string? controlPath)
        {
            MainViewModel mainViewModel = ViewModelLocator.Main;
            this.TransformScale = mainViewModel.TransformScale;

            this.DialogResult = null;

            // The list is cleared first because the singleton instance keeps the previous call's
            // entries.
            SnapshotsList.Clear();
            foreach (var path in Directory.EnumerateFiles(controlPath??"", "*.nsi", SearchOption.TopDirectoryOnly))
            {
                FileInfo fi = new FileInfo(path);
                // Drops the last four characters, the .nsi extension: Run 12.nsi becomes Run 12.
                string name = fi.Name.Remove(fi.Name.Length - 4);
                SnapshotsList.Add(name);
            }
            // The first entry follows the order EnumerateFiles returns, which this code does not
            // sort; with no files, the previous selection stays.
            if (SnapshotsList.Count > 0)
                SnapshotSelected = SnapshotsList[0];
        }

        public RelayCommand RestoreCommand
        {
            get
            {
                if (_restoreCommand == null)
                {
                    _restoreCommand = new RelayCommand(() =>
                    {
                        // Only true is ever set here, so closing another way leaves the null from
                        // Init.
                        this.DialogResult = true;
                        OnPropertyChanged("DialogResult");
                    });
                }
                return _restoreCommand;
            }
        }

        public string SnapshotSelected
        {
            get { return _SnapshotSelected; }
            set
            {
                if (_SnapshotSelected == value)
                    return;
                _SnapshotSelected = value;
                OnPropertyChanged("SnapshotSelected");
            }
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

        public ObservableCollection<string> SnapshotsList
        {
            get { return _snapshotsList; }
            set
            {
                if (_snapshotsList == value)
                    return;
                _snapshotsList = value;
                OnPropertyChanged("SnapshotsList");
            }
        }

        private bool? dialogResult;
        public bool? DialogResult
        {
            get => dialogResult;
            private set => SetProperty(ref dialogResult, value);
        }
    }
}
