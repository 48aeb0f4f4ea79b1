/*
 * Backs the dialog that packages the open project into a zip run-time archive. Init must run each
 * time the dialog opens: it decides whether the project may be archived and resets the result and
 * target path. The caller fills GapFiles and then calls GapFilesChanged, which rebuilds
 * GapCheckBoxes and clears every include option. The IDataErrorInfo indexer validates ArchiveFile
 * and sets IsArchiveValid, which enables BuildCommand. A successful build sets IsArchiveBuilt,
 * which enables OpenCommand, and changing the path or any include option clears it again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using nVe.DataServices;
using nVe.UserControls;
using nVe.Utils;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using nVe.Telemetry;
using System.Collections.ObjectModel;

namespace nVe.ViewModel.Dialogs
{
	public class DlgCreateRTArchiveViewModel : NveVMBase, IModalDialogViewModel, INotifyPropertyChanged, IDataErrorInfo
    {
        #region - Private Variables -
        private readonly IDialogService DialogService;
        private readonly IConfigDataService ConfigDataService;
        private readonly ITelemetry Telemetry;

        private string _windowTitle = "Create RunTime Archive";
        private string _archiveFile = String.Empty;
        private string _projectLocation = String.Empty;
        private bool _selectAll;
        private bool _includeIpMap;
		private bool _includeLegacyFiles;
        private bool _includeSnapshotFiles;
        private bool _includeExtraModels;
        private bool _includeToolkit;
        private bool _includeControlAssistant;
        private bool _foundLegacyFiles;
        private bool _foundSnapshotFiles;
        private bool _foundExtraModels;
        private bool _foundToolkit;
        private bool _foundControlAssistant;
        /// <summary>
        /// Within this class it is written only by the IDataErrorInfo indexer, so it reflects the
        /// last validation the view asked for.
        /// </summary>
        private bool _isArchiveValid;
        /// <summary>
        /// True from a successful BuildCommand until a failed build or a change to ArchiveFile or
        /// any Include option.
        /// </summary>
        private bool _isArchiveBuilt;
        private bool _isProjectArchivable;
        #endregion

        #region - Public Properties -
        /// <summary>
        /// File names supplied by the caller; GapFilesChanged turns each one into a GapCheckbox
        /// resolved against the project path.
        /// </summary>
        public ObservableCollection<string> GapFiles { get; } = new ObservableCollection<string>();
		public List<GapCheckbox> GapCheckBoxes { get; set; } = new List<GapCheckbox>();
        #endregion

        #region - Constructor -
        public DlgCreateRTArchiveViewModel(IConfigDataService configData, IDialogService dlgService, ITelemetry telemetry)
        {
            DialogService = dlgService;
            ConfigDataService = configData;
            Telemetry = telemetry;
        }

        #endregion

		#region functions

		public void Init()
		{
			// Starts archivable on every Init so that a refusal from an earlier opening does not
			// carry over; only the single-child check below can clear it.
			IsProjectArchivable = true;

			var vmMain = ViewModelLocator.Main;
            var treeVm = ViewModelLocator.MainTree;
            // Cannot archive Auto-generated projects with one block
            int childCount = treeVm.Project.Children.Count;
            // Only a project tree with exactly one child is checked. The folder containing node
            // 1's XCfg path is compared with the project path by an ordinal, case-sensitive match.
            // For example, XCfg C:\proj\node.xcfg has parent C:\proj, and a project path of
            // C:\proj then refuses archiving.
            if (childCount == 1)
            {
                var renderChild = treeVm.Project.GetNodeItemByNodeID(1);
                DirectoryInfo di = new DirectoryInfo(renderChild.XCfg);
                // Is this the old version of Auto-generated file?
                if(string.Equals(vmMain.GetProjectPath(),di.Parent.FullName))
                {
                    vmMain.ShowOkDialog("Project Archive","Cannot create a project archive with this auto-generated type of nVe project", DIALOG_ICON.Error);
                    IsProjectArchivable = false;
                }
            }
                       
            TransformScale = vmMain.TransformScale;
			// Clears the previous result and path; clearing ArchiveFile also resets
			// IsArchiveBuilt, so OpenCommand stays disabled until a new build.
			DialogResult = null;
			ArchiveFile = string.Empty;
		}
		#endregion

		public string WindowTitle
        {
            get => _windowTitle;
            set => SetProperty(ref _windowTitle, value);
        }
        public string ArchiveFile
        {
            get => _archiveFile;
            set
            {
                // Writing the same path returns early, so a finished build stays openable; any
                // real change clears IsArchiveBuilt because the built zip no longer matches the
                // path.
                if (_archiveFile == value) return;
                _archiveFile = value;
                OnPropertyChanged("ArchiveFile");
                IsArchiveBuilt = false;
            }
        }
        public string ProjectLocation
        {
            get => _projectLocation;
            set
            {
                if (_projectLocation == value) return;
                _projectLocation = value;
                OnPropertyChanged("ProjectLocation");
            }
        }
        public bool SelectAll
        {
            get => _selectAll;
            set
            {
                // Pushes the value into each Include flag and each gap checkbox, and each Include
                // setter that changes also clears IsArchiveBuilt. The early return means a repeat
                // of the current value does nothing. For example, with SelectAll true, the user
                // clears IncludeToolkit, and setting SelectAll true again leaves the toolkit
                // unchecked.
                if (_selectAll == value) return;
                IncludeIpMap = value;
                IncludeLegacyFiles = value;
                IncludeSnapshotFiles = value;
                IncludeExtraModels = value;
                IncludeToolkit = value;
                IncludeControlAssistant = value;
                foreach (GapCheckbox gapCB in GapCheckBoxes) {
                    gapCB.IsBoxChecked = value;
                }
                _selectAll = value;
                OnPropertyChanged("SelectAll");
            }
        }
        public bool IncludeIpMap
        {
            get => _includeIpMap;
            set
            {
                // Each Include setter follows this pattern: it ignores no-op writes, notifies, and
                // invalidates the last build because the archive contents would differ.
                if (_includeIpMap == value) return;
                _includeIpMap = value;
                OnPropertyChanged("IncludeIpMap");
                IsArchiveBuilt = false;
            }
        }
		public bool IncludeLegacyFiles
		{
			get => _includeLegacyFiles;
			set
            {
                if (_includeLegacyFiles == value) return;
                _includeLegacyFiles = value;
				OnPropertyChanged("IncludeLegacyFiles");
                IsArchiveBuilt = false;
            }
		}
        public bool IncludeSnapshotFiles
		{
			get => _includeSnapshotFiles;
			set
            {
                if (_includeSnapshotFiles == value) return;
                _includeSnapshotFiles = value;
				OnPropertyChanged("IncludeSnapshotFiles");
                IsArchiveBuilt = false;
            }
		}
        public bool IncludeExtraModels
        {
            get => _includeExtraModels;
            set
            {
                if (_includeExtraModels == value) return;
                _includeExtraModels = value;
                OnPropertyChanged("IncludeExtraModels");
                IsArchiveBuilt = false;
            }
        }
        public bool IncludeToolkit
        {
            get => _includeToolkit;
            set
            {
                if (_includeToolkit == value) return;
                _includeToolkit = value;
                OnPropertyChanged("IncludeToolkit");
                IsArchiveBuilt = false;
            }
        }
        public bool IncludeControlAssistant
        {
            get => _includeControlAssistant;
            set
            {
                if (_includeControlAssistant == value) return;
                _includeControlAssistant = value;
                OnPropertyChanged("IncludeControlAssistant");
                IsArchiveBuilt = false;
            }
        }
		public bool FoundLegacyFiles
		{
			get => _foundLegacyFiles;
			set
            {
                // The Found flags only store and notify; unlike the Include flags, changing them
                // leaves IsArchiveBuilt alone.
                if (_foundLegacyFiles == value) return;
                _foundLegacyFiles = value;
                OnPropertyChanged("FoundLegacyFiles");
            }
		}
        public bool FoundSnapshotFiles
		{
			get => _foundSnapshotFiles;
			set
            {
                if (_foundSnapshotFiles == value) return;
                _foundSnapshotFiles = value;
                OnPropertyChanged("FoundSnapshotFiles");
            }
		}
        public bool FoundExtraModels
        {
            get => _foundExtraModels;
            set
            {
                if (_foundExtraModels == value) return;
                _foundExtraModels = value;
                OnPropertyChanged("FoundExtraModels");
            }
        }
        public bool FoundToolkit
        {
            get => _foundToolkit;
            set
            {
                if (_foundToolkit == value) return;
                _foundToolkit = value;
                OnPropertyChanged("FoundToolkit");
            }
        }
        public bool FoundControlAssistant
        {
            get => _foundControlAssistant;
            set
            {
                if (_foundControlAssistant == value) return;
                _foundControlAssistant = value;
                OnPropertyChanged("FoundControlAssistant");
            }
        }
        public bool IsArchiveValid
        {
            get => _isArchiveValid;
            set
            {
                if (_isArchiveValid == value) return;
                _isArchiveValid = value;
                OnPropertyChanged("IsArchiveValid");
                // Re-queries BuildCommand's CanExecute so the Build button follows validation. The
                // null-conditional covers validation that runs before the lazily created command
                // was first read.
                _buildCommand?.NotifyCanExecuteChanged();
            }
        }
        public bool IsArchiveBuilt
        {
            get => _isArchiveBuilt;
            set
            {
                if (_isArchiveBuilt == value) return;
                _isArchiveBuilt = value;
                OnPropertyChanged("IsArchiveBuilt");
                // Re-queries OpenCommand's CanExecute; it is null-conditional for the same
                // lazy-creation reason as BuildCommand.
                _openCommand?.NotifyCanExecuteChanged();
            }
        }
        public bool IsProjectArchivable
        {
            get => _isProjectArchivable;
            set 
            {
                if (_isProjectArchivable == value) return;
                _isProjectArchivable = value;
                OnPropertyChanged("IsProjectArchivable");
            }
        }

		private RelayCommand _browseCommand;
        public RelayCommand BrowseCommand 
        {
            get
            {
                // Created once on first read and cached, so every binding gets the same command
                // instance.
                return _browseCommand 
                  ?? (_browseCommand = new RelayCommand(() =>
                    {
                        string initialFolder;
                        // Starts in the folder of the current ArchiveFile when that folder exists.
                        // An empty or malformed path makes DirectoryInfo throw, and a root path
                        // has a null Parent; both land in the catch. For example, an empty
                        // ArchiveFile on the first browse opens in ProjectLocation.
                        try
                        {
                            // If archive file already exists then that folder is the initial folder
                            var finfo = new DirectoryInfo(ArchiveFile);
                            if (Directory.Exists(finfo.Parent.FullName))
                            {
                                initialFolder = finfo.Parent.FullName;
                            } else // otherwise start in project folder
                            {
                                initialFolder = ProjectLocation;
                            }

                        }
                        catch (Exception)
                        {
                            initialFolder = ProjectLocation;
                        }

                        // CheckFileExists is off so that a new archive name can be typed into an
                        // open-file dialog.
                        var settings = new OpenFileDialogSettings
                        {
                            Title = "Select Archive Name",
                            InitialDirectory = initialFolder,
                            Filter = "Zip Files|*.zip|All Files (*.*)|*.*",
                            CheckFileExists = false
                        };

                        // User may pick a non-existant folder, if at least the parent folder exists, dialog returns user's filename
                        var owner = this;
                        var result = DialogService.ShowOpenFileDialog(owner, settings);
                        // Only an explicit OK (true) is accepted; a cancel or a null result leaves
                        // ArchiveFile unchanged.
                        if (result == true)
                        {
                            //Overwrite File?
                            if (File.Exists(settings.FileName))
                            {
                                // Declining the overwrite prompt, or having no main view model
                                // (null result), keeps the previous ArchiveFile.
                                var dlgResult = ViewModelLocator.Main?.ShowOkCancelDialog("File Exists", "Archive already exists. Are you sure you want to overwrite?", DIALOG_ICON.Warn);
                                if (dlgResult != true)
                                    return;
                            }
                            ArchiveFile = settings.FileName;
                        }
                    }));
            }
        }

		private RelayCommand _buildCommand;
        public RelayCommand BuildCommand
        {
            get
            {
                return _buildCommand
                  ?? (_buildCommand = new RelayCommand( () =>
                  {
                     
                      // Gathers TextActual from each checked gap checkbox, in list order; the
                      // collection becomes the last ArchiveOptions argument.
                      Collection<string> gaps= new Collection<string>();
                      foreach (var gCB in GapCheckBoxes)
                          if (gCB.IsBoxChecked)
                              gaps.Add(gCB.TextActual);

                      // show warning
                      if (IncludeIpMap && !ViewModelLocator.Main.IsProjectRunning)
                      {
                          // When the project is not running, OK drops the IP map and continues the
                          // build, while Cancel or a missing main view model aborts before
                          // anything is written.
                          var dlgResult = ViewModelLocator.Main?.ShowOkCancelDialog("Include IP Map", "Including the IP Map requires the project to be running. Continue?", DIALOG_ICON.Warn);
                          if (dlgResult != true)
                              return;
                          IncludeIpMap = false;


                      }
                      // Built after the IP map check, so the cleared flag is what both the archive
                      // service and telemetry receive.
                      ArchiveOptions ao = new ArchiveOptions(IncludeIpMap, IncludeLegacyFiles,IncludeSnapshotFiles,IncludeExtraModels,IncludeToolkit,IncludeControlAssistant, gaps);
                      // The callback gets a non-null error on failure. Only success shows the
                      // message, records telemetry and sets IsArchiveBuilt, which enables
                      // OpenCommand.
                      ConfigDataService.CreateRuntimeArchive(ArchiveFile,ao, (error) =>
						{
							if (error != null)
							{
								NveException.HandleErrorException(error, "Archiving Error");
                                IsArchiveBuilt = false;
                            }
							else
							{
                                ViewModelLocator.Main.ShowOKMessage("Create Archive Command", ArchiveFile + " created", VWF.EnLogLevel.error);
                                Telemetry.CreateRunTimeArchive(ao);
                                IsArchiveBuilt = true;
                            }
						}
					);
                  },
                  () => { return IsArchiveValid; }
                  )); // Should never allow creating an archive when invalid
            }
        }
        private RelayCommand _openCommand;
        public RelayCommand OpenCommand
        {
            get
            {
                    return _openCommand
                      ?? (_openCommand = new RelayCommand(() =>
                        {
                            try
                            {
                                // Hands the archive path to Process.Start; any exception from it
                                // is reported in a warning dialog instead of propagating.
                                System.Diagnostics.Process.Start(ArchiveFile);
                            }
                            catch (Exception exception)
                            {
                                ViewModelLocator.Main?.ShowOkDialog("Opening Zip File Error", "Error: " + exception.Message, DIALOG_ICON.Warn);
                            }
                        },
                        () => { return IsArchiveBuilt; }
                        ));
            }
		}

        private RelayCommand _showHelpCommand;
        public RelayCommand ShowHelpCommand
        {
            get
            {
                return _showHelpCommand
                  ?? (_showHelpCommand = new RelayCommand(() =>
                  {
                      var vmMain = ViewModelLocator.Main;
                      // Runs the main help command only if the main view model exists and the
                      // command can execute, passing this dialog's help page name.
                      if (vmMain?.ShowHelpHtmlCommand.CanExecute(null) == true)
                      {
                          vmMain.ShowHelpHtmlCommand.Execute("Create Runtime Archive.html");
                      }
                  }));
            }
        }


		public void GapFilesChanged()
		{
            // Rebuilds the checkbox list from GapFiles as they are now, so GapFiles must be filled
            // before this call.
            GapCheckBoxes.Clear();
            // Setting SelectAll to false does nothing when it is already false, so each Include
            // flag is also cleared explicitly below.
            SelectAll = false;
            // IncludeIpMap is checked when dialog opens before GAP files are valid, need to update
            IncludeControlAssistant = false;
            IncludeExtraModels = false;
            IncludeIpMap = false;
            IncludeLegacyFiles = false;
            IncludeSnapshotFiles = false;
            IncludeToolkit = false;

            var mv = ViewModelLocator.Main;
            // Each checkbox gets the project path, read from the main view model once per file.
            foreach (string file in GapFiles)
                GapCheckBoxes.Add(new GapCheckbox(file, mv.GetProjectPath()));
		}


        #region ========== IDataErrorInfo ==========

        /// <summary>
        /// Always null: problems are reported only through the per-property indexer.
        /// </summary>
        public string Error => null;
        //Validate Form and set IsArchiveValid
        public string this[string propname]
        {
            // The property name is ignored, so every queried property gets the ArchiveFile result,
            // and each query also updates IsArchiveValid. Checks run in order and stop at the
            // first failure; for example, C:\out\a.txt fails the extension check before the path
            // is examined.
            get
            {
                if (string.IsNullOrEmpty(ArchiveFile))
                {
                    IsArchiveValid = false;
                    return "Archive file must be specified";
                }
                if (!ArchiveFile.EndsWith(".zip", StringComparison.CurrentCultureIgnoreCase))
                {
                    IsArchiveValid = false;
                    return "Archive file must have a .zip extension";
                }

                FileInfo fi;
                try
                {
                    // The FileInfo constructor throws for a path with invalid characters or an
                    // unsupported format, and the catch turns that into a message.
                    fi = new FileInfo(ArchiveFile);
                }
                catch
                {
                    IsArchiveValid = false;
                    return "Archive file cannot use illegal characters";
                }

                // The containing folder must already exist; the archive file itself need not.
                if (!Directory.Exists(fi.Directory.FullName))
                {
                    IsArchiveValid = false;
                    return "Archive file must specify a full path";
                }
                // The case-insensitive compare means only a structural difference, not letter
                // case, rewrites the path. The rewrite goes through the ArchiveFile setter, which
                // raises a change and clears IsArchiveBuilt.
                if (!string.Equals(ArchiveFile, fi.FullName, StringComparison.CurrentCultureIgnoreCase))
                {
                    // Shows relative paths like 'c:\project\your.zip' is the same as 'c:\project\temp/../your.zip'
                    ArchiveFile = fi.FullName;
                }

                IsArchiveValid = true;
                return String.Empty;
            }
        }
        #endregion

        #region - IModalDialogViewModel -

        private bool? dialogResult = null;
        public bool? DialogResult {
            get => dialogResult;
            private set => SetProperty(ref dialogResult, value);
        }

        #endregion

    }//End of class
}//End of namespace
