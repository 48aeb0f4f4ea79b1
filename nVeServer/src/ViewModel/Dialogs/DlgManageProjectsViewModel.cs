/*
 * Backs the modal dialog that edits a working copy of the server's project list. Init copies the
 * caller's projects into the observable Projects collection and selects the first one. Add opens
 * the add-project dialog nested in this one and appends its result, and Remove deletes the
 * selected entry. OK sets DialogResult so the caller can take Projects as the new list. The
 * instance is shared, so Init must run before each showing.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using nVe.Views.Dialogs;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace nVe.ViewModel.Dialogs
{
    public class DlgManageProjectsViewModel : NveVMBase, IModalDialogViewModel
    {
        private readonly IDialogService DialogService;

        public DlgManageProjectsViewModel(IDialogService dialogService)
        {
            DialogService = dialogService;
        }
        public void Init(List<Project> projects)
        {
            MainViewModel? locator = ViewModelLocator.Main;
            TransformScale = locator.TransformScale;
            DialogResult = null;

            // Cleared and refilled rather than replaced, so the view stays bound to the same
            // collection and edits here never touch the caller's list.
            Projects.Clear();
            foreach (Project project in projects)
            {
                Projects.Add(project);
            }

            //Select First Item
            if (projects.Count > 0)
            {
                // With an empty list nothing is selected here, and SelectedIndex keeps whatever
                // value it held from an earlier showing.
                SelectedIndex = 0;
            }
        }


        #region Commands

        private RelayCommand _okCommand;
        public RelayCommand OkCommand => _okCommand ??= new RelayCommand(Ok);

        private RelayCommand _addCommand;
        public RelayCommand AddCommand => _addCommand ??= new RelayCommand(Add);

        private RelayCommand _RemoveCommand;
        /// <summary>
        /// Enabled only while an item is selected; the SelectedIndex setter asks the command to
        /// re-query this.
        /// </summary>
        public RelayCommand RemoveCommand => _RemoveCommand ??= new RelayCommand(Remove, () => SelectedIndex >= 0);

        #endregion

        private void Ok()
        {
            DialogResult = true;
            OnPropertyChanged(nameof(DialogResult));
        }

        private void Add()
        {
            DlgAddProjectViewModel vm = ViewModelLocator.DlgAddProject;
            vm.Init();
            // Shown with this dialog as owner; the add dialog is also a shared instance, which is
            // why Init resets it first.
            bool? result = DialogService.ShowDialog<DlgAddProjectView>(this, vm);

            if (result.GetValueOrDefault())
            {
                Project project = new Project { Path = vm.ProjectPath, Title = vm.ProjectTitle };
                Projects.Add(project);
            }
        }

        private void Remove()
        {
            // The index is captured before removal because the selection may move when the item
            // leaves the bound list. Removing index 1 of 3 leaves 2 items and reselects index 1,
            // the item that followed. Removing index 2 of 3 gives 2, which is not less than the
            // new count, so no index is reassigned here.
            int index = SelectedIndex;
            Projects.RemoveAt(SelectedIndex);

            if (index < Projects.Count)
            {
                SelectedIndex = index;
            }
        }

        public string WindowTitle
        {
            get => _windowTitle;
            set
            {
                if (_windowTitle == value) return;
                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }
        string _windowTitle = "Manage Projects";

        public bool IsCancelVisible
        {
            get => _isCancelVisible;
            set
            {
                if (_isCancelVisible == value) return;
                _isCancelVisible = value;
                OnPropertyChanged(nameof(IsCancelVisible));
            }
        }
        bool _isCancelVisible = true;

        public ObservableCollection<Project> Projects
        {
            get => _projects;
            set
            {
                if (_projects == value) return;
                _projects = value;
                OnPropertyChanged(nameof(Projects));
            }
        }
        ObservableCollection<Project> _projects = [];
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (_selectedIndex == value) return;
                _selectedIndex = value;
                OnPropertyChanged(nameof(SelectedIndex));
                // Null-conditional because the command is created lazily and may not exist yet.
                _RemoveCommand?.NotifyCanExecuteChanged();
            }
        }
        int _selectedIndex = -1;

        #region IModalDialogViewModel
        public bool? DialogResult
        {
            get => dialogResult;
            private set => SetProperty(ref dialogResult, value);
        }
        private bool? dialogResult;
        #endregion
    }
}
