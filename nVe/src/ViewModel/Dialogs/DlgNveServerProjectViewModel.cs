/*
 * Backs the dialog that adds a project file to the nVe server under a chosen name. Path is checked
 * with File.Exists and Name must be non-empty, and either check refreshes IsProjectGood, the
 * combined flag. BrowseProjectCommand picks a .xnve file through the MvvmDialogs open-file dialog
 * and fills both fields, and AddCommand passes them to the server dialog's view model, closing
 * with a true DialogResult unless the add is refused.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using nVe.Utils;
using System.IO;

namespace nVe.ViewModel.Dialogs
{
    public class DlgNveServerProjectViewModel : NveVMBase, IModalDialogViewModel
    {
        private readonly IDialogService DialogService;
        private string _path;
        private string _windowTitle = "Add project to nVe server";
        private bool _isPathGood;
        private bool _isNameGood;
        private bool _isProjectGood;
        private RelayCommand _addCommand;
        private RelayCommand _browseProjectCommand;
        private RelayCommand _showHelpCommand;
        private bool? dialogResult;
        private string _name = string.Empty;

        public DlgNveServerProjectViewModel(IDialogService dlgService) => DialogService = dlgService;

        public void Init()
        {
            // Starts from the template path and clears any earlier result; Name keeps whatever it
            // held before.
            Path = NveAppAttributes.TemplatePath;
            var mainViewModel = ViewModelLocator.Main;
            TransformScale = mainViewModel.TransformScale;

            DialogResult = null;
        }

        public string WindowTitle
        {
            get => _windowTitle;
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

        public string Path
        {
            get => _path;
            set
            {
                if (_path == value)
                {
                    return;
                }

                _path = value;
                OnPropertyChanged(nameof(Path));

                // Re-evaluated on each change; a path to a missing file or to a directory counts
                // as bad.
                IsPathGood = File.Exists(_path);
            }
        }

        public bool IsPathGood
        {
            get => _isPathGood;
            set
            {
                if (_isPathGood == value)
                {
                    return;
                }

                _isPathGood = value;
                // Computed after the field is stored, so the combined flag uses the new path state
                // together with the current name state.
                IsProjectGood = IsPathGood & IsNameGood ? true : false;
                OnPropertyChanged(nameof(IsPathGood));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                // Null is ignored, so the name can be emptied only with an empty string, which
                // marks it bad.
                if (value == null || _name == value)
                {
                    return;
                }

                _name = value;
                IsNameGood = _name.Length > 0;
                OnPropertyChanged(nameof(Name));
            }
        }

        public bool IsNameGood
        {
            get => _isNameGood;
            set
            {
                if (_isNameGood == value)
                {
                    return;
                }

                _isNameGood = value;
                IsProjectGood = IsPathGood & IsNameGood ? true : false;
                OnPropertyChanged(nameof(IsNameGood));
            }
        }

        public bool IsProjectGood
        {
            get => _isProjectGood;
            set
            {
                if (_isProjectGood == value)
                {
                    return;
                }

                _isProjectGood = value;
                OnPropertyChanged(nameof(IsProjectGood));
            }
        }

        public RelayCommand AddCommand => _addCommand ??= new RelayCommand(() =>
        {
            var result = ViewModelLocator.DlgNveServer.AddProject(Name, Path);
            // A result of -1 is reported as a duplicate name and this dialog stays open for
            // another try; any other result sets DialogResult and closes it.
            if (result == -1)
            {
                ViewModelLocator.Main.ShowOkDialog("Adding Project Failed", "A project with that name already exists, please choose another name.", DIALOG_ICON.Error);
            }
            else
            {
                DialogResult = true;
            }
        });

        public RelayCommand BrowseProjectCommand => _browseProjectCommand ??= new RelayCommand(() =>
        {
            // The browser opens in the folder of the current path, or in the project folder when
            // no path is set.
            string initDir = NveAppAttributes.ProjectPath;
            if (!string.IsNullOrEmpty(Path))
            {
                FileInfo fi = new FileInfo(Path);
                initDir = fi.DirectoryName;
            }

            var settings = new OpenFileDialogSettings
            {
                Title = "Select Project",
                InitialDirectory = initDir,
                Filter = "nVe project files (*.xnve)|*.xnve",
                CheckFileExists = true
            };

            var result = DialogService.ShowOpenFileDialog(this, settings);
            if (result == true)
            {
                Path = settings.FileName;
                FileInfo fi = new FileInfo(Path);
                // The name becomes the file name without its extension, e.g. Plant.xnve gives
                // Plant, replacing any name typed earlier.
                Name = fi.Name.Remove((fi.Name.Length - fi.Extension.Length));
            }
        });

        public RelayCommand ShowHelpCommand => _showHelpCommand ??= new RelayCommand(() =>
        {
            var vm = ViewModelLocator.Main;
            if (vm?.ShowHelpHtmlCommand.CanExecute(null) == true)
            {
                vm.ShowHelpHtmlCommand.Execute("nVe Server.html");
            }
        });

        /// <summary>
        /// AddCommand sets it to true on success and Init resets it to null.
        /// </summary>
        public bool? DialogResult { get => dialogResult; private set => SetProperty(ref dialogResult, value); }
    }
}
