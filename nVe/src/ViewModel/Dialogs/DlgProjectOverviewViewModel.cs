/*
 * Backs a modal dialog that either creates a new project or edits an existing one, chosen by
 * InitProjectViewSettings: a null item selects new-project mode, and an item loads its values and
 * stored project settings. Field checks go through the IDataErrorInfo indexer, which also records
 * per-field flags that SaveCommand's can-execute reads. A new project passes ConfirmNewSettings
 * and CreateNewProject, which fill _fullPath and create the project through IConfigDataService.
 * SaveProjectSettings then writes only those settings that differ from their stored values and
 * saves the project. Setting Location overwrites Name and Description with the folder name, so the
 * order of assignments matters throughout.
 */
using System;
using System.ComponentModel;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using nVe.DataServices;
using nVe.Telemetry;
using nVe.Utility;
using nVe.Utils;
using Ookii.Dialogs.Wpf;

namespace nVe.ViewModel.Dialogs
{
    public class DlgProjectOverviewViewModel : NveVMBase, MvvmDialogs.IModalDialogViewModel, IDataErrorInfo
    {
        private readonly MvvmDialogs.IDialogService DialogService;
        private readonly IConfigDataService ConfigDataService;
        private readonly ITelemetry Telemetry;

        /// <summary>
        /// The services are injected and kept for the life of the dialog; DialogService parents the
        /// file picker, and ConfigDataService reads and writes project settings.
        /// </summary>
        public DlgProjectOverviewViewModel(IConfigDataService configData, MvvmDialogs.IDialogService dlgService, ITelemetry telemetry)
        {
            DialogService = dlgService;
            ConfigDataService = configData;
            Telemetry = telemetry;
        }

        /// <summary>
        /// Resets DialogResult so a reused instance does not carry the previous close result. It
        /// passes null, so it always starts in new-project mode; editing an existing project needs
        /// a later InitProjectViewSettings call with that item.
        /// </summary>
        public void Init()
        {
            DialogResult = null;
            MainViewModel VMMain = ViewModelLocator.Main;

            TransformScale = VMMain.TransformScale;

            InitProjectViewSettings(null);
        }

        bool? dialogResult = null;
        public bool? DialogResult
        {
            get { return dialogResult; }
            private set { SetProperty(ref dialogResult, value, nameof(DialogResult)); }
        }

        /// <summary>
        /// Null means there is no object-level error; only per-property errors from the indexer are
        /// reported.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// These start false, so Save stays disabled until the binding has queried the indexer for
        /// all three properties and each has passed.
        /// </summary>
        private bool _isNameDataOK = false;
        private bool _isLocationDataOK = false;
        private bool _isDescriptionDataOK = false;

        /// <summary>
        /// Returns an empty string for valid input and a message otherwise. As a side effect it
        /// sets the matching flag that IsDataOK reads, so validation state exists only for the
        /// columns the view actually asks about.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Location":
                        {
                            char[] invalidChars = Path.GetInvalidPathChars();
                            // Only characters that are never allowed in a path are rejected;
                            // whether the folder exists is not checked here.
                            if (Location.IndexOfAny(invalidChars) >= 0)
                            {
                                _isLocationDataOK = false;
                                return "Invalid Location";
                            }
                            _isLocationDataOK = true;
                            break;
                        }
                    case "Name":
                        {
                            // The invalid-character check runs before the empty check. For
                            // example, "Demo:1" fails on ':' and gets the characters message,
                            // while "" passes the first test and gets "Enter a valid name".
                            char[] invalidChars = Path.GetInvalidFileNameChars();
                            if (Name.IndexOfAny(invalidChars) >= 0)
                            {
                                _isNameDataOK = false;
                                return "Invalid name - use only valid file name characters";
                            }

                            if (Name.Length == 0)
                            {
                                _isNameDataOK = false;
                                return "Enter a valid name";
                            }
                            _isNameDataOK = true;
                            break;
                        }
                    case "Description":
                        {
                            // Description has no rule; its flag only records that it was queried.
                            _isDescriptionDataOK = true;
                            break;
                        }

                }
                return "";
            }
        }

        private bool IsDataOK()
        {
            // All three columns must have been validated and passed.
            return _isNameDataOK && _isLocationDataOK && _isDescriptionDataOK;
        }

        private RelayCommand _saveCommand;
        public RelayCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new RelayCommand(
                  () =>
                  {
                      // Editing an existing project only writes settings and closes the dialog;
                      // nothing new is created.
                      if (IsExistingProjectWindow)
                      {
                          SaveProjectSettings();
                          this.DialogResult = true;
                          // Raised explicitly as well, so listeners are notified even when
                          // DialogResult already held true and SetProperty stayed silent.
                          OnPropertyChanged(nameof(DialogResult));
                          return;
                      }
                      // Returns null when the user declines or creation fails; the dialog then
                      // stays open with DialogResult unchanged.
                      var newPrj = CreateNewProject();
                      if (newPrj != null)
                      {
                          // Must come before SaveProjectSettings, whose success callbacks write
                          // into ProjectInfo. The setter also copies Location, Description and
                          // Name back from the new item.
                          ProjectInfo = newPrj;
                          SaveProjectSettings();
                          Telemetry.NewProjectCreated(Name);
                          this.DialogResult = true;
                          OnPropertyChanged(nameof(DialogResult));
                      }
                  },
                  () =>
                  {
                      // Re-evaluated by RelayCommand whenever can-execute is queried, using the
                      // flags the indexer last set.
                      return IsDataOK();
                  }));
            }
        }

        private RelayCommand _browseCommand;
        public RelayCommand BrowseCommand
        {
            get
            {
                return _browseCommand ?? (_browseCommand = new RelayCommand(() =>
                {
                    // Opens at the current Location.
                    VistaFolderBrowserDialog folderDlg = new VistaFolderBrowserDialog()
                    {
                        SelectedPath = _location + Path.DirectorySeparatorChar,
                        Description = "Select the nVe Project folder",
                        UseDescriptionForTitle = true
                    };
                    bool? ret = folderDlg.ShowDialog();
                    if (ret == true)
                    {
                        // The Location setter has already set Name and Description to the folder
                        // name. The lines below then strip dots from Name only: folder "My.Proj"
                        // gives Name "MyProj" and Description "My.Proj". Any DirectoryInfo failure
                        // is swallowed, and Location keeps the chosen path.
                        Location = folderDlg.SelectedPath;
                        try
                        {
                            var info = new DirectoryInfo(Location);
                            Name = info.Name;
                            Name = Name.Replace(".", "");
                            Description = info.Name;
                        }
                        catch { }
                    }
                }
                ));
            }
        }

        private RelayCommand _browseImageCommand;
        public RelayCommand BrowseImageCommand
        {
            get
            {
                return _browseImageCommand ?? (_browseImageCommand = new RelayCommand(() =>
                {
                    OpenFileDialogSettings settings = new OpenFileDialogSettings
                    {
                        Title = "Select Image",
                        InitialDirectory = Location,
                        Filter = "Image Files|*.jpg;*.png;*.bmp|All Files (*.*)|*.*",
                        CheckFileExists = true
                    };

                    // The image must sit directly in the project folder. The parent folder is
                    // compared with Location without regard to case: with Location "C:\P",
                    // "C:\P\a.png" is accepted and "C:\P\img\a.png" is rejected.
                    if (DialogService.ShowOpenFileDialog(this, settings) == true)
                    {
                        DirectoryInfo info = new DirectoryInfo(settings.FileName);
                        if (!Location.Equals(info.Parent.FullName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            ViewModelLocator.Main?.ShowOkDialog("Error", "Image must be in the project folder", DIALOG_ICON.Error);
                            return;
                        }

                        FileInfo finfo = new FileInfo(settings.FileName);
                        // Only the file name is stored, so the image is resolved relative to the
                        // project folder.
                        WelcomeImage = finfo.Name;
                    }

                }));
            }
        }

        private RelayCommand _browseATPathCommand;
        public RelayCommand BrowseATPathCommand
        {
            get
            {
                return _browseATPathCommand ?? (_browseATPathCommand = new RelayCommand(() =>
                {
                    string pth = ATPath;
                    // With no AT folder yet, the browser starts at the project folder.
                    if (ATPath.Length == 0) pth = Location;

                    VistaFolderBrowserDialog folderDlg = new VistaFolderBrowserDialog()
                    {
                        SelectedPath = pth + Path.DirectorySeparatorChar,
                        Description = "Select the AT folder",
                        UseDescriptionForTitle = true
                    };
                    bool? ret = folderDlg.ShowDialog();
                    if (ret == true)
                    {
                        // This is a case-insensitive prefix test on the full path. The full path
                        // is kept in ATPath, and SaveProjectSettings strips Location from it
                        // before storing.
                        if (!folderDlg.SelectedPath.StartsWith(Location, StringComparison.CurrentCultureIgnoreCase))
                        {
                            ViewModelLocator.Main?.ShowOkDialog("Project", "AT folder must be below the project folder", DIALOG_ICON.Error);
                            return;
                        }
                        ATPath = folderDlg.SelectedPath;
                    }
                }));
            }
        }

        private RelayCommand _showHelpCommand;
        public RelayCommand ShowHelpCommand
        {
            get
            {
                return _showHelpCommand ?? (_showHelpCommand = new RelayCommand(
                    () =>
                    {
                        var mainVM = ViewModelLocator.Main;
                        if (mainVM?.ShowHelpHtmlCommand.CanExecute(null) == true)
                        {
                            // The help page name is passed as the command parameter.
                            mainVM.ShowHelpHtmlCommand.Execute("Project Properties.html");
                        }
                    }));
            }
        }

        private string _windowTitle = "Project Overview";
        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                if (_windowTitle == value)
                    return;

                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        private string _saveButtonText = "Save";
        public string SaveButtonText
        {
            get { return _saveButtonText; }
            set
            {
                if (_saveButtonText == value)
                    return;

                _saveButtonText = value;
                OnPropertyChanged(nameof(SaveButtonText));
            }
        }

        private bool _isExistingProjectWindow = false;
        public bool IsExistingProjectWindow
        {
            get { return _isExistingProjectWindow; }
            set
            {
                if (_isExistingProjectWindow == value)
                    return;

                _isExistingProjectWindow = value;
                OnPropertyChanged(nameof(IsExistingProjectWindow));
            }
        }

        private bool _isNewProject = false;
        public bool IsNewProject
        {
            get { return _isNewProject; }
            set
            {
                if (_isNewProject == value)
                    return;

                _isNewProject = value;
                OnPropertyChanged(nameof(IsNewProject));
            }
        }

        private ProjectItem _projectInfo = null;
        public ProjectItem ProjectInfo
        {
            get { return _projectInfo; }
            set
            {
                // A null item is ignored, and so is re-assigning the same instance, in which case
                // nothing is recopied.
                if (value == null || _projectInfo == value)
                {
                    return;
                }
                _projectInfo = value;

                // Location has to be assigned first: its setter overwrites Name and Description
                // with the folder name, and the next two lines then restore the item's own values.
                Location = _projectInfo.Location;
                Description = _projectInfo.Description;
                Name = _projectInfo.Name;

                OnPropertyChanged(nameof(ProjectInfo));
            }
        }

        private string _name = string.Empty;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                    return;

                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        private string _location = string.Empty;
        public string Location
        {
            get { return _location; }
            set
            {
                // The equality check stops the Name and Description overwrite when the same path
                // is set again. A null or malformed value throws from the DirectoryInfo
                // constructor after _location has already changed and before the notification is
                // raised.
                if (_location == value)
                    return;

                _location = value;
                DirectoryInfo info = new DirectoryInfo(value);
                // Both come from the last path segment; for example, "C:\Work\Demo" gives Name
                // "Demo" and Description "Demo".
                Name = info.Name;
                Description = info.Name;

                OnPropertyChanged(nameof(Location));
            }
        }

        private string _welcomeImage = string.Empty;
        public string WelcomeImage
        {
            get { return _welcomeImage; }
            set
            {
                if (_welcomeImage == value)
                    return;

                _welcomeImage = value;

                OnPropertyChanged(nameof(WelcomeImage));
            }
        }


        private string _description = string.Empty;
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description == value)
                    return;

                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// Held as a full path while the dialog is open, but stored in the project settings
        /// relative to Location.
        /// </summary>
        private string _aTPath = string.Empty;
        public string ATPath
        {
            get { return _aTPath; }
            set
            {
                if (_aTPath == value)
                    return;

                _aTPath = value;
                OnPropertyChanged(nameof(ATPath));
            }
        }

        private bool _validateSpreadsheets;
        public bool ValidateSpreadsheets
        {
            get { return _validateSpreadsheets; }
            set
            {
                if (_validateSpreadsheets == value)
                    return;

                _validateSpreadsheets = value;
                OnPropertyChanged(nameof(ValidateSpreadsheets));
            }
        }

        private bool _runAtFullSpeed;
        public bool RunAtFullSpeed
        {
            get { return _runAtFullSpeed; }
            set
            {
                if (_runAtFullSpeed == value)
                    return;

                _runAtFullSpeed = value;
                OnPropertyChanged(nameof(RunAtFullSpeed));
            }
        }

        private bool _startPaused;
        public bool StartPaused
        {
            get { return _startPaused; }
            set
            {
                if (_startPaused == value)
                    return;

                _startPaused = value;
                OnPropertyChanged(nameof(StartPaused));
            }
        }

        private bool _startATComms;
        public bool StartATComms
        {
            get { return _startATComms; }
            set
            {
                if (_startATComms == value)
                    return;

                _startATComms = value;
                OnPropertyChanged(nameof(StartATComms));
            }
        }

        private bool _openPrjNotes;
        public bool OpenPrjNotes
        {
            get { return _openPrjNotes; }
            set
            {
                if (_openPrjNotes == value)
                    return;

                _openPrjNotes = value;
                OnPropertyChanged(nameof(OpenPrjNotes));
            }
        }

        /// <summary>
        /// Overwritten from the main view model on every InitProjectViewSettings call.
        /// </summary>
        private bool _isAdvancedMenuChecked = true;
        public bool IsAdvancedMenuChecked
        {
            get { return _isAdvancedMenuChecked; }
            set
            {
                if (_isAdvancedMenuChecked == value)
                    return;

                _isAdvancedMenuChecked = value;
                OnPropertyChanged(nameof(IsAdvancedMenuChecked));
            }
        }

        public void InitProjectViewSettings(ProjectItem prjItem)
        {
            // Main is used without a null check in both branches and at the end.
            var VMMain = ViewModelLocator.Main;
            
            // Both mode flags are cleared first, so switching from an existing project to a new
            // one leaves no stale mode.
            IsNewProject = false;
            IsExistingProjectWindow = false;
            if (prjItem != null)
            {
                // Fills Location, Description and Name from the item before the title is built
                // from Name.
                ProjectInfo = prjItem;
                IsExistingProjectWindow = true;
                WindowTitle = Name + " - Project Overview";
                SaveButtonText = "Save";
                // Runs after ProjectInfo has set Location, because the stored AT path is combined
                // with Location.
                GetProjectSettings();
                // Usually a no-op, since ProjectInfo already set the same Location. It only
                // changes Name and Description if the same item instance was passed again and the
                // setter skipped the copy.
                Location = prjItem.Location;
                // Replaces the welcome image just loaded from settings with the item's own value.
                WelcomeImage = prjItem.WelcomeImage;
            }
            else
            {
                IsNewProject = true;
                WindowTitle = "Create New nVe Project";
                SaveButtonText = "Create New Project";
                // Also sets Name and Description to the folder's name through the Location setter.
                Location = VMMain.LastProjectFolder;
                ValidateSpreadsheets = true;
            }

            IsAdvancedMenuChecked = VMMain.AdvancedMenuChecked;
        }

        private ProjectItem CreateNewProject()
        {
            // ConfirmNewSettings also fills _fullPath, which is read on the next line, so the
            // order of these steps is required.
            if (!ConfirmNewSettings())
                return null;

            ProjectItem newPrj = new ProjectItem(Name, Location, Description) { FilePath = _fullPath };

            NveException exError = null;
            // Errors come back through the ref parameter, not as a thrown exception; any error is
            // reported and no project is returned.
            ConfigDataService.CreateProject(newPrj, ref exError);
            if (exError != null)
            {
                NveException.HandleCfgDataException(exError, true);
                return null;
            }

            // Remembered so the next new-project dialog starts in the same folder.
            ViewModelLocator.Main.LastProjectFolder = newPrj.Location;

            return newPrj;
        }

        /// <summary>
        /// Written only by ConfirmNewSettings and read by CreateNewProject right afterwards.
        /// </summary>
        private string _fullPath = string.Empty;

        private bool ConfirmNewSettings()
        {
            bool ok = true;
            // GetExtension returns text only when a dot is followed by more characters: "Demo.v2"
            // yields ".v2" and is rejected, while "Demo." yields an empty extension and passes.
            if (Path.GetExtension(Name).Length > 0)
            {
                NveException.HandleWarningException(new NveException($"The project name cannot include a '.' ({Name})"), true);
                return false;
            }

            try
            {
                _fullPath = NetSimUtils.CombinePathClean(Location, Name);
                // The project file path is the combined location and name followed by '.' and the
                // project extension constant.
                _fullPath = _fullPath + "." + VWF.NetsimDataConst.NVEPRJEXT;
            }
            catch (Exception e)
            {
                NveException.HandleWarningException(new NveException($"{_fullPath} is not a vaild path for the Project: {e.Message}"), true);
                return false;
            }

            // An existing file is deleted only after the user confirms. Declining, a missing main
            // view model, or a failed delete all return false, so no project is created.
            if (File.Exists(_fullPath))
            {
                string _msg = $"The file: {_fullPath} already exists. The existing file will be erased. Select YES to confirm.";
                MainViewModel main = ViewModelLocator.Main;
                if (main?.ShowYesNoDialog("WARNING -- Existing file will be replaced", _msg, DIALOG_ICON.Default) == true)
                {
                    try
                    {
                        File.Delete(_fullPath);
                    }
                    catch (Exception e)
                    {
                        main?.ShowOkDialog("Cannot create Project", $"File: {_fullPath} could not be deleted. {e.Message}", DIALOG_ICON.Error);
                        ok = false;
                    }
                }
                else ok = false;
            }
            return ok;
        }


        /// <summary>
        /// Each setting is read with its default and stored as a flag, true only when the value
        /// equals VWFS_TRUE. An error is reported, and the remaining settings then keep their
        /// earlier values.
        /// </summary>
        private void GetProjectSettings()
        {
            try
            {
                string val = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_PRJ_RUN_FSP, "yes", "Project Overview Setting Run At Full Speed. Default yes");
                RunAtFullSpeed = val == NveConst.ConstVals.VWFS_TRUE;
                val = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_PRJ_VALIDATE_SS, "yes", "Project Overview Setting Validate Spreadsheet when run. Default yes");
                ValidateSpreadsheets = val == NveConst.ConstVals.VWFS_TRUE;
                val = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_PRJ_START_PAUSED, "no", "Project Overview Setting Start Paused. Default no");
                StartPaused = val == NveConst.ConstVals.VWFS_TRUE;
                val = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_PRJ_START_AT_COMMS, "no", "Project Overview Setting Start AT Comms. Default no");
                StartATComms = val == NveConst.ConstVals.VWFS_TRUE;
                val = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_OPEN_PRJ_NOTES, "no", "Open Project Notes When Project is Loaded. Default no");
                OpenPrjNotes = val == NveConst.ConstVals.VWFS_TRUE;
                val = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_PRJ_WELCOME_IMAGE, "", "Project Overview Welcome Image. Default blank");
                WelcomeImage = val;
                val = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_PRJ_AT_PATH, "", "Project AT Path. Default blank");
                // An empty stored value keeps ATPath empty. Otherwise leading separators are
                // trimmed so Path.Combine does not treat the value as rooted: a stored "\AT" with
                // Location "C:\P" gives "C:\P\AT", whereas untrimmed it would give just "\AT".
                if (val.Length == 0) ATPath = "";
                else ATPath = Path.Combine(Location, val.TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            }
            catch (NveException nvex)
            {
                NveException.HandleCfgDataException(nvex, true);
            }
        }


        /// <summary>
        /// For each setting, the stored value is read with the same default GetProjectSettings
        /// uses, and an update is sent only when the dialog value differs. Each success callback
        /// then copies the value into ProjectInfo, so ProjectInfo must be set before this runs.
        /// Failures are reported per setting and do not stop the others.
        /// </summary>
        private void SaveProjectSettings()
        {
            try
            {
                string val = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_PRJ_START_PAUSED, "no", "Project Overview Setting Start Paused. Default no");
                bool retVal = val == NveConst.ConstVals.VWFS_TRUE;
                if (StartPaused != retVal)
                {
                    // Booleans are written back as the VWFS_TRUE or VWFS_FALSE constants, matching
                    // how they are read.
                    string setVal = NveConst.ConstVals.VWFS_FALSE;
                    if (StartPaused) setVal = NveConst.ConstVals.VWFS_TRUE;
                    ConfigDataService.UpdateProjectSetting(NveConst.ConstVals.VWFS_PRJ_START_PAUSED, setVal,
                        (setErr) =>
                        {
                            if (setErr != null)
                            {
                                NveException.HandleCfgDataException(setErr, true);
                                return;
                            }
                            ProjectInfo.StartPaused = StartPaused;
                        });
                }

                val = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_PRJ_START_AT_COMMS, "no", "Project Overview Setting Start AT Comms. Default no");
                retVal = val == NveConst.ConstVals.VWFS_TRUE;
                if (StartATComms != retVal)
                {
                    string setVal = NveConst.ConstVals.VWFS_FALSE;
                    if (StartATComms) setVal = NveConst.ConstVals.VWFS_TRUE;
                    ConfigDataService.UpdateProjectSetting(NveConst.ConstVals.VWFS_PRJ_START_AT_COMMS, setVal,
                        (setErr) =>
                        {
                            if (setErr != null)
                            {
                                NveException.HandleCfgDataException(setErr, true);
                                return;
                            }
                            ProjectInfo.StartATComms = StartATComms;
                        });
                }

                val = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_OPEN_PRJ_NOTES, "no", "Open Project Notes When Project is Loaded. Default no");
                retVal = val == NveConst.ConstVals.VWFS_TRUE;
                if (OpenPrjNotes != retVal)
                {
                    string setVal = NveConst.ConstVals.VWFS_FALSE;
                    if (OpenPrjNotes) setVal = NveConst.ConstVals.VWFS_TRUE;
                    ConfigDataService.UpdateProjectSetting(NveConst.ConstVals.VWFS_OPEN_PRJ_NOTES, setVal,
                        (setErr) =>
                        {
                            if (setErr != null)
                            {
                                NveException.HandleCfgDataException(setErr, true);
                                return;
                            }
                            ProjectInfo.OpenPrjNotes = OpenPrjNotes;
                        });
                }

                val = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_PRJ_RUN_FSP, "yes", "Project Overview Setting Start At Full Speed. Default yes");
                retVal = val == NveConst.ConstVals.VWFS_TRUE;
                if (RunAtFullSpeed != retVal)
                {
                    string setVal = NveConst.ConstVals.VWFS_FALSE;
                    if (RunAtFullSpeed) setVal = NveConst.ConstVals.VWFS_TRUE;
                    ConfigDataService.UpdateProjectSetting(NveConst.ConstVals.VWFS_PRJ_RUN_FSP, setVal,
                        (setErr) =>
                        {
                            if (setErr != null)
                            {
                                NveException.HandleCfgDataException(setErr, true);
                                return;
                            }
                            ProjectInfo.RunAtFullSpeed = RunAtFullSpeed;
                        });
                }

                val = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_PRJ_VALIDATE_SS, "yes", "Project Overview Setting Validate Spreadsheet when run. Default yes");
                retVal = val == NveConst.ConstVals.VWFS_TRUE;
                if (ValidateSpreadsheets != retVal)
                {
                    string setVal = NveConst.ConstVals.VWFS_FALSE;
                    if (ValidateSpreadsheets) setVal = NveConst.ConstVals.VWFS_TRUE;
                    ConfigDataService.UpdateProjectSetting(NveConst.ConstVals.VWFS_PRJ_VALIDATE_SS, setVal,
                        (setErr) =>
                        {
                            if (setErr != null)
                            {
                                NveException.HandleCfgDataException(setErr, true);
                                return;
                            }
                            ProjectInfo.ValidateSpreadsheets = ValidateSpreadsheets;
                        });
                }

                val = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_PRJ_WELCOME_IMAGE, "", "Project Overview Welcome Image. Default blank");
                // Compared as text, so changing to or from an empty image name also counts as a
                // change.
                if (WelcomeImage != val)
                {
                    ConfigDataService.UpdateProjectSetting(NveConst.ConstVals.VWFS_PRJ_WELCOME_IMAGE, WelcomeImage,
                        (setErr) =>
                        {
                            if (setErr != null)
                            {
                                NveException.HandleCfgDataException(setErr, true);
                                return;
                            }
                            ProjectInfo.WelcomeImage = WelcomeImage;
                        });
                }

                val = ConfigDataService.GetProjectSetting(NveConst.ConstVals.VWFS_PRJ_AT_PATH, "", "Project AT Path. Default blank");
                // Removes the project folder from the full path, turning "C:\P\AT" into "\AT";
                // GetProjectSettings trims the separator again when it reads the value. An empty
                // ATPath stays empty.
                string save = ATPath.Replace(Location, "");
                if (save != val)
                {
                    ConfigDataService.UpdateProjectSetting(NveConst.ConstVals.VWFS_PRJ_AT_PATH, save,
                        (setErr) =>
                        {
                            if (setErr != null)
                            {
                                NveException.HandleCfgDataException(setErr, true);
                                return;
                            }
                            // ProjectInfo receives the relative value, not the full path shown in
                            // the dialog.
                            ProjectInfo.ATPath = save;
                        });
                }

                // The description is kept through its own accessor pair rather than a named
                // setting.
                val = ConfigDataService.GetProjectDescr();
                if (Description != val)
                {
                    ConfigDataService.UpdateProjectDescr(Description,
                        (setErr) =>
                        {
                            if (setErr != null)
                            {
                                NveException.HandleCfgDataException(setErr, true);
                                return;
                            }
                            ProjectInfo.Description = Description;
                        });
                }

                // Called after all the update calls have been issued; its callback only reports an
                // error.
                ConfigDataService.SaveProject(
                    (err) =>
                    {
                        if (err != null)
                        {
                            NveException.HandleCfgDataException(err, true);
                        }
                    });
            }
            catch (NveException nvex)
            {
                NveException.HandleCfgDataException(nvex, true);
            }
        }
    }
}
