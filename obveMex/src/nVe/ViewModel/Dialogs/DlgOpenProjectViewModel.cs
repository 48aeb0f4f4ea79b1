/*
 * Backs a modal dialog for choosing a project from a dictionary of names to numbers. The caller
 * fills ProjectList, and the view binds SelectedProject. OpenCommand sets DialogResult to true.
 * Init must run before each show because the locator keeps one shared instance. Init resets
 * DialogResult to null and copies the main window's scale, but it leaves SelectedProject and
 * ProjectList as the last show left them.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using System.Collections.Generic;

namespace nVe.ViewModel.Dialogs
{
    public class DlgOpenProjectViewModel : NveVMBase, IModalDialogViewModel
    {
        private RelayCommand _openCommand;

        private string _windowTitle = "Create New View";

        /// <summary>
        /// Starts as an empty dictionary, not null, so a view can bind to it before any list is
        /// supplied.
        /// </summary>
        private Dictionary<string, int> _projectList = new Dictionary<string, int>();

        private bool? _dialogResult;

        public DlgOpenProjectViewModel() : base() { }

        public void Init()
        {
            // Initialize DialogResult
            DialogResult = null;

            var mainVM = ViewModelLocator.Main;
            TransformScale = mainVM.TransformScale;
        }

        /// <summary>
        /// The CanExecute predicate always returns true, so Open stays enabled even while
        /// SelectedProject is still -1.
        /// </summary>
        public RelayCommand OpenCommand => 
                            _openCommand ?? (_openCommand = new RelayCommand(() =>
              {
                  DialogResult = true;
                  OnPropertyChanged(nameof(DialogResult));
              }, () => 
                        true
                        ));

        public string WindowTitle
        {
            get => _windowTitle;
            set
            {
                if (_windowTitle == value)
                    return;

                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        public Dictionary<string, int> ProjectList
        {
            get => _projectList;
            set 
            {
                // Compares references. Assigning a new dictionary notifies, but adding to or
                // removing from the current one does not.
                if (ReferenceEquals(_projectList, value))
                    return;

                _projectList = value;
                OnPropertyChanged(nameof(ProjectList));
            }
        }

        /// <summary>
        /// -1 stands for no selection yet. Init does not put it back.
        /// </summary>
        private int _selectedProject = -1;

        public int SelectedProject
        {
            get => _selectedProject;
            set
            {
                if (_selectedProject == value)
                    return;

                _selectedProject = value;
                OnPropertyChanged(nameof(SelectedProject));
            }
        }

        public bool? DialogResult
        {
            get => _dialogResult;
            // Private setter: only Init and OpenCommand change the result.
            private set => SetProperty(ref _dialogResult, value, nameof(DialogResult));
        }

    }
}
