/*
 * Backs the modal dialog for adding one project: the user picks or types a project file path, the
 * title is taken from the file name, and OK reports success through DialogResult. The instance is
 * shared, so Init must run before each showing. Init copies the main window's scale and clears the
 * previous result. After a true result the caller reads ProjectPath and ProjectTitle.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using System.IO;
using System.Windows;

namespace nVe.ViewModel.Dialogs
{
    public class DlgAddProjectViewModel : NveVMBase, IModalDialogViewModel
    {
        private readonly IDialogService DialogService;

        public DlgAddProjectViewModel(IDialogService dialogService)
        {
            DialogService = dialogService;
        }
        public void Init()
        {
            MainViewModel? locator = ViewModelLocator.Main;
            TransformScale = locator.TransformScale;
            // Cleared so the result of an earlier showing of this reused instance does not carry
            // over.
            DialogResult = null;
        }

        #region Commands

        private RelayCommand _okCommand;
        public RelayCommand OkCommand => _okCommand ??= new RelayCommand(Ok);

        private RelayCommand _selectProjectCommand;
        public RelayCommand SelectProjectCommand => _selectProjectCommand ??= new RelayCommand(SelectProject);
        #endregion

        private void Ok()
        {
            DialogResult = true;
            // SetProperty raises only on a change; this explicit call notifies even when
            // DialogResult already held true.
            OnPropertyChanged(nameof(DialogResult));
        }

        private void SelectProject()
        {
            // CheckFileExists is off so the name of a file that does not exist yet can be entered;
            // InitialDirectory is the current path, which is empty on first use.
            OpenFileDialogSettings settings = new OpenFileDialogSettings
            {
                Title = "Select nVe Project",
                Filter = "nVe Projects|*.xnve",
                InitialDirectory = ProjectPath,
                CheckFileExists = false
            };

            // A null or false result (cancelled) leaves ProjectPath unchanged.
            if (DialogService.ShowOpenFileDialog(this, settings).GetValueOrDefault())
            {
                ProjectPath = settings.FileName;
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
        string _windowTitle = "Add Project";

        public string ProjectTitle
        {
            get => _projectTitle;
            set
            {
                if (_projectTitle == value) return;
                _projectTitle = value;
                OnPropertyChanged(nameof(ProjectTitle));
            }
        }
        string _projectTitle = string.Empty;

        public string ProjectPath
        {
            get => _ProjectPath;
            set
            {
                if (_ProjectPath == value) return;
                _ProjectPath = value;

                // The field is set first because File.Exists reads it back through the property.
                // Only an existing file updates the title: for Demo.xnve, the Name Demo.xnve minus
                // the 5 characters of .xnve gives Demo. A path to a missing file keeps the
                // previous title.
                if (File.Exists(ProjectPath))
                {
                    FileInfo fInfo = new(ProjectPath);
                    ProjectTitle = fInfo.Name.Remove(fInfo.Name.Length - fInfo.Extension.Length);
                }

                OnPropertyChanged(nameof(ProjectPath));
            }
        }
        string _ProjectPath = string.Empty;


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
