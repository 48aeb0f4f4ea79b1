/*
 * Backs a modal dialog that chooses an Excel definition workbook and a templates folder, then runs
 * an IPCS project build from them. Picking a workbook also points TemplatesFolder at the
 * workbook's own directory. Each path setter refreshes its existence flag and calls
 * ValidateBuildEnable, so IsBuildEnabled is true only while both paths existed when they were last
 * set. Init is meant to run before the dialog is shown: it seeds the folder, copies the main
 * window's scale and clears DialogResult. BuildCommand runs the build on the calling thread and
 * sets DialogResult to true only after the build returns.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using nVe.Utils;
using Ookii.Dialogs.Wpf;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using System.IO;
using MvvmDialogs.FrameworkDialogs;
using System.ComponentModel;

namespace nVe.ViewModel.Dialogs
{
    public class DlgProjectBuildViewModel : NveVMBase, IModalDialogViewModel
    {
        /// <summary>
        /// Used only by SelectDefinitionFileCommand, which passes this view model as the owner of
        /// the open-file dialog.
        /// </summary>
        private readonly IDialogService DialogService;

        public DlgProjectBuildViewModel(IDialogService dlgService)
        {
            DialogService = dlgService;
        }
        
        public void Init()
        {
            // Goes through the setter, so IsTemplatesFolderGood and IsBuildEnabled are recomputed.
            // If the path equals the current value, the setter returns early and the earlier flags
            // stand.
            TemplatesFolder = NveAppAttributes.TemplatePath;
            MainViewModel main = ViewModelLocator.Main;
            TransformScale = main.TransformScale;
            // Clears any true left from an earlier build, so a reused instance starts with no
            // outcome.
            DialogResult = null;
        }

        private string _windowTitle = "IPCS Project Builder";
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

        private string _TemplatesFolder = null!;
        public string TemplatesFolder
        {
            get { return _TemplatesFolder; }
            set
            {
                if (_TemplatesFolder == value)
                    return;
                _TemplatesFolder = value;
                OnPropertyChanged("TemplatesFolder");
                // Existence is checked only at assignment. Directory.Exists gives false for null,
                // empty or missing paths, and a folder deleted later is not noticed.
                IsTemplatesFolderGood = Directory.Exists(_TemplatesFolder);
                ValidateBuildEnable();
            }
        }

        private bool _isTemplatesFolderGood = false;
        public bool IsTemplatesFolderGood
        {
            get { return _isTemplatesFolderGood; }
            set 
            { 
                if(_isTemplatesFolderGood == value)
                    return;
                _isTemplatesFolderGood = value;
                OnPropertyChanged("IsTemplatesFolderGood");
            }
        }

        private string _definitionFile = string.Empty;
        public string DefinitionFile
        {
            get { return _definitionFile; }
            set
            {
                // Null is ignored, and an unchanged path skips all re-validation.
                if(value == null || _definitionFile == value)
                    return;
                _definitionFile = value;
                IsDefinitionFileGood = System.IO.File.Exists(_definitionFile);
                // Any non-empty value must be a well-formed path, because FileInfo rejects
                // malformed strings.
                FileInfo f = new FileInfo(_definitionFile);
                // For example, C:\Proj\defs.xlsx sets TemplatesFolder to C:\Proj. A root path
                // gives a null DirectoryName, which makes the folder flag false.
                TemplatesFolder = f.DirectoryName;
                // Needed when the folder did not change: the TemplatesFolder setter then returns
                // early and would not reflect the new IsDefinitionFileGood.
                ValidateBuildEnable();
                OnPropertyChanged("DefinitionFile");
            }
        }

        private bool _isDefinitionFileGood = false;
        public bool IsDefinitionFileGood
        {
            get { return _isDefinitionFileGood; }
            set
            {
                if(_isDefinitionFileGood == value)
                    return;
                _isDefinitionFileGood = value;
                OnPropertyChanged("IsDefinitionFileGood");
            }
        }

        private RelayCommand _buildCommand = null!;
        public RelayCommand BuildCommand => _buildCommand ?? (_buildCommand =
        new RelayCommand(
            () =>
            {
                // The two false arguments are passed as they stand. If BuildIPCSProject throws,
                // DialogResult is never set and stays null.
                IPCSProjectBuild xx = new IPCSProjectBuild();
                xx.BuildIPCSProject(DefinitionFile, TemplatesFolder, false, false);
                DialogResult = true;
                // SetProperty already raises the change when the value differs; this call raises
                // it once more even if the value was already true.
                OnPropertyChanged("DialogResult");
            }));

        private RelayCommand _selectTemplateFolderCommand = null!;
        public RelayCommand SelectTemplateFolderCommand => _selectTemplateFolderCommand ?? (_selectTemplateFolderCommand =
        new RelayCommand(
            () =>
            {
                VistaFolderBrowserDialog fd = new VistaFolderBrowserDialog();
                fd.Description = "Template Location";
                fd.UseDescriptionForTitle = true;
                fd.SelectedPath = TemplatesFolder + Path.DirectorySeparatorChar;
                bool? ret = fd.ShowDialog();
                if (ret == true)
                {
                    // Assigned through the setter, so the chosen folder is re-checked and the
                    // build button updated.
                    TemplatesFolder = fd.SelectedPath;
                }
            }));

        private RelayCommand _selectDefinitionFileCommand = null!;
        public RelayCommand SelectDefinitionFileCommand => _selectDefinitionFileCommand ?? (_selectDefinitionFileCommand =
        new RelayCommand(
            () =>
            {
                // Browsing starts in the project path, or in the folder of the workbook already
                // chosen.
                string start = NveAppAttributes.ProjectPath;
                if (string.IsNullOrEmpty(DefinitionFile) == false)
                {
                    FileInfo f = new FileInfo(DefinitionFile);
                    start = f.DirectoryName!;
                }
                var settings = new OpenFileDialogSettings
                {
                    Title = "Select Template Spreadsheet",
                    InitialDirectory = start,
                    Filter = "Excel files (*.xlsx;*.xlsm)|*.xlsx;*.xlsm",
                    CheckFileExists = true
                };

                bool? result = DialogService.ShowOpenFileDialog(this, settings);

                if (result == true)
                {
                    // The service fills settings.FileName only on confirmation. The assignment
                    // also re-derives the templates folder from the chosen file.
                    DefinitionFile = settings.FileName;
                }
            }));

        private RelayCommand _showHelpCommand = null!;
        public RelayCommand ShowHelpCommand => _showHelpCommand ?? (_showHelpCommand =
        new RelayCommand(
            () =>
            {
                MainViewModel mv = ViewModelLocator.Main;
                // The null-conditional compared with true treats a missing main view model like a
                // disabled command, so nothing happens.
                if (mv?.ShowHelpHtmlCommand.CanExecute(null) == true)
                {
                    mv.ShowHelpHtmlCommand.Execute("IPCS Project Builder.html");
                }
            }));

        private void ValidateBuildEnable()
        {
            // Both paths must have existed when last assigned; if either flag is false, building
            // is disabled.
            if(IsTemplatesFolderGood && IsDefinitionFileGood)
            {
                IsBuildEnabled = true;
                return;
            }
            IsBuildEnabled = false;
        }

        private bool _isBuildEnabled = false;
        public bool IsBuildEnabled
        {
            get { return _isBuildEnabled; }
            set
            {
                if(_isBuildEnabled == value)
                    return;
                _isBuildEnabled = value;
                OnPropertyChanged("IsBuildEnabled"); 
            }
        }


        private bool? dialogResult;
        public bool? DialogResult
        {
            get { return this.dialogResult; }
            private set { SetProperty(ref this.dialogResult, value); }
        }
    }

}
