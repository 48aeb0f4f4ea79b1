/*
 * View model for the GAP-GAP builder dialog, which collects one or more tab folders (each holding
 * tmp_itab.txt and tmp_otab.txt) paired with GAP files, then builds a new model GAP or updates a
 * copy of an existing one. Four parallel lists (GapToGapControls, TabFolders, GapFiles,
 * AreTabFoldersGood) share one index per control row, where control number n maps to index n-1;
 * Init, AddCommand and RemoveCommand keep them the same length. Folder choices are validated by
 * ValidateTabLocation, and ValidateEnables turns those results into the Build and Update enable
 * flags. BuildCommand and UpdateCommand run their checks on the UI thread, then hand off to async
 * methods that open the GAPs and call NodeDataService.BuildGapToGap on a background task. Init
 * must run before the dialog is used, because it seeds every list with its first entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using nVe.DataServices;
using nVe.UserControls;
using nVe.Utils;
using Ookii.Dialogs.Wpf;
using VWF;

namespace nVe.ViewModel.Dialogs
{
    public class DlgGapToGapViewModel : NveVMBase, IModalDialogViewModel
    {
        #region ObservableCollections
        /// <summary>
        /// One UI control per row. It is replaced, not cleared, in Init, and its Count drives the
        /// numbering used by AddCommand and the RemoveCommand CanExecute check.
        /// </summary>
        public ObservableCollection<GapToGapControl> GapToGapControls { get; set; } = new ObservableCollection<GapToGapControl>();
        #endregion // #region ObservableCollections

        #region Local vars

        private readonly IDialogService DialogService;
        private readonly INodeDataService NodeDataService;
        private readonly string MessageBoxTitle = "Gap-Gap Builder";
        /// <summary>
        /// Starts true, so a new dialog builds a model GAP by default; BuildModelIntfc flips it.
        /// </summary>
        private bool _buildGap = true;
        private bool _buildModelIntfc;

        private bool _UseCForTempUnits;
        private bool _noDefaults ;
        private string _modelName = "Model_rev0";
        private string _newModelName = "Model_rev0";
        private Collection<string> _tabFolders = new Collection<string>();
        /// <summary>
        /// Parallel to TabFolders. Entry i is true when folder i passed ValidateTabLocation with
        /// result 0 or -2.
        /// </summary>
        private readonly List<bool> _areTabFoldersGood = new List<bool>();
        private Collection<string> _gapFiles = new Collection<string>();
        private bool _isUseDescriptionChecked = true;
        private bool _isUseGroupChecked ;
        private bool _isUseUnitsChecked = true;
        private bool _isUseUsageChecked ;
        private bool _isUseChannelNumberChecked = true;
        private bool _gap3Enabled = true;
        private bool _useGap3;
        private bool _useGap4 = true;
        private bool _gap4Enabled = true;
        private bool _isBuildEnabled;
        private bool _isUpdateEnabled;
        #endregion // #region Local vars

        #region Commands Data
        private RelayCommand _buildCommand;
        private RelayCommand _updateCommand;
        private RelayCommand _addCommand;
        private RelayCommand _removeCommand;
        private RelayCommand<int> _selectGapFileCommand;
        private RelayCommand<int> _selectTabFolderCommand;
        private RelayCommand _showHelpCommand;

  
        #endregion // #region Commands Data

        #region Constructors

        public DlgGapToGapViewModel(INodeDataService nodeData, IDialogService dlgService)
        {
            DialogService = dlgService;
            NodeDataService = nodeData;
        }

        #endregion // #region Constructors

        #region Methods
        /// <summary>
        /// Resets the dialog to a single control row whose tab folder is the project path. That
        /// folder is marked not good, so Build and Update stay off until a folder is picked.
        /// </summary>
        public void Init()
        {
            AreTabFoldersGood.Clear();
            AreTabFoldersGood.Add(false);
            GapToGapControls = new ObservableCollection<GapToGapControl> {new GapToGapControl(1)};
            TabFolders.Clear();
            // The collection is changed in place rather than through the TabFolders setter, so
            // this entry is not validated here.
            TabFolders.Add(NveAppAttributes.ProjectPath);

            GapFiles.Clear();
            GapFiles.Add("");
            IsBuildEnabled = false;
            IsUpdateEnabled = false;

            var mainVM = ViewModelLocator.Main;
            // Copies the main window's scale so this dialog can match it.
            TransformScale = mainVM.TransformScale; // for using screen utilizations other than 1

            InstalledGaps gapInstalled;
            NativeMethodAccessors.GetInstalledGaps(out gapInstalled);
            // When no GAP is installed, the method returns before DialogResult and the GAP version
            // choice are set, leaving the earlier values in place.
            if (gapInstalled == InstalledGaps.None)
            {
                mainVM?.ShowOkDialog(MessageBoxTitle, "GAP not installed. This utility cannot run.", DIALOG_ICON.Error);
                return;
            }

            DialogResult = null;
            Gap3Enabled = gapInstalled == InstalledGaps.Gap3 || gapInstalled == InstalledGaps.All;
            Gap4Enabled = gapInstalled == InstalledGaps.Gap4 || gapInstalled == InstalledGaps.All;

            // GAP4 wins when both versions are installed. Only one of UseGap3 and UseGap4 is set,
            // because each setter clears the other's field.
            if (Gap4Enabled)
            {
                UseGap4 = true;
            }
            else
            {
                UseGap3 = true;
            }
        }

        /// <summary>
        /// Exposes the first control's tab folder. It needs at least one entry, which Init ensures.
        /// The setter writes the element directly and skips validation and ValidateEnables.
        /// </summary>
        public string InitialFolder
        {
            get { return TabFolders[0]; }
            set { TabFolders[0] = value; }
        }

        /// <summary>
        /// Shows an open-file dialog that starts in the control's tab folder. If the user cancels,
        /// the path passed in is kept, and isFileGood reports whether that path exists.
        /// </summary>
        private string SelectGapFile(string tabFolder, string gapFile, ref bool isFileGood)
        {
            var settings = new OpenFileDialogSettings
            {
                Title = "Select GAP",
                InitialDirectory = tabFolder,
                Filter = "GAP Files|*.GAP3;*.GAP4|All Files (*.*)|*.*",
                CheckFileExists = true
            };
            if (DialogService.ShowOpenFileDialog(this, settings) == true)
            {
                gapFile = settings.FileName;
            }

            try
            {
                // A blank path that was kept after a cancel gives false here, so the caller leaves
                // GapFiles unchanged.
                isFileGood = File.Exists(gapFile);
            }
            catch (Exception)
            {
                isFileGood = false;
                ViewModelLocator.Main?.ShowOKMessage(MessageBoxTitle, "GAP file is not valid.", EnLogLevel.ERROR);
            }

            return gapFile;
        }

        /// <summary>
        /// Lets the user browse for a tab folder. On cancel, both the folder passed in and
        /// isFolderGood are returned unchanged.
        /// </summary>
        private string SelectTabFolder(string tabFolder, ref bool isFolderGood)
        {
            var dialog = new VistaFolderBrowserDialog
            {
                Description = "tmp_itab/tmp_otab Location",
                UseDescriptionForTitle = true,
                SelectedPath = tabFolder + @"\"
            };
            if (dialog.ShowDialog() == true)
            {
                var valid = ValidateTabLocation(dialog.SelectedPath);
                // A result of -2 still counts as good: the folder holds both tab files, but one
                // could not be opened for reading, so the user is only warned.
                if ((valid == 0) || (valid == -2))
                {
                    isFolderGood = true;
                    if (valid == -2)
                    {
                        ViewModelLocator.Main?.ShowOKMessage(MessageBoxTitle, "Location is valid, but either tmp_itab.txt or tmp_otab.txt is locked by another program.", EnLogLevel.ERROR);
                    }
                }
                else
                {
                    isFolderGood = false;
                }
                tabFolder = dialog.SelectedPath;
            }
            return tabFolder;
        }

        /// <summary>
        /// Returns false and shows an error when another row, other than the one at index, already
        /// uses newLocation. The comparison ignores case, so two paths that differ only in letter
        /// case count as the same.
        /// </summary>
        private bool UniqueLocation(string newLocation, int index)
        {
            var ind = 0;
            foreach (var location in TabFolders)
            {
                if (index != ind && string.Equals(location, newLocation, StringComparison.CurrentCultureIgnoreCase))
                {
                    ViewModelLocator.Main?.ShowOKMessage(MessageBoxTitle, "Tab location must be unique.", EnLogLevel.ERROR);
                    return false;
                }
                ind++;
            }
            return true;
        }

        #endregion // #region Methods

        #region Public methods
        private string _windowTitle = "Gap-Gap Builder";

        /// <summary>
        /// Sets the title of the window to name/title passed in.
        /// </summary>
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

        /// <summary>
        /// Switching this on sets BuildGap to false, which clears ModelName; switching it off
        /// restores BuildGap and the default model name.
        /// </summary>
        public bool BuildModelIntfc
        {
            get { return _buildModelIntfc; }
            set
            {
                if (_buildModelIntfc == value)
                    return;

                _buildModelIntfc = value;

                BuildGap = !_buildModelIntfc;

                OnPropertyChanged("BuildModelIntfc");
            }
        }

        public bool UseCForTempUnits
        {
            get { return _UseCForTempUnits; }
            set
            {
                if (_UseCForTempUnits == value)
                    return;

                _UseCForTempUnits = value;

                OnPropertyChanged("UseCForTempUnits");
            }
        }

        public bool BuildGap
        {
            get { return _buildGap; }
            set
            {
                if (_buildGap == value)
                    return;

                // Changing ModelName here runs ValidateEnables, so the Update flag is recomputed
                // against the new model path.
                _buildGap = value;
                if (_buildGap)
                {
                    ModelName = "Model_rev0";
                }
                else
                {
                    ModelName = string.Empty;
                }
                OnPropertyChanged("BuildGap");
            }
        }

        /// <summary>
        /// ModelName feeds ModelFullPathWExt, so every change re-runs ValidateEnables to decide
        /// whether Update can be offered.
        /// </summary>
        public string ModelName
        {
            get { return _modelName; }
            set
            {
                if (_modelName == value)
                    return;

                _modelName = value;
                ValidateEnables();
                OnPropertyChanged("ModelName");
            }
        }

        /// <summary>
        /// Builds the model path two folders above the first tab folder. For example, with a first
        /// tab folder of &lt;tab&gt; and ModelName Model_rev0 under GAP4, the path is
        /// &lt;tab&gt;\..\..\model\cntrl\Model_rev0.102.GAP4. It returns empty when BuildGap is
        /// off.
        /// </summary>
        public string ModelFullPathWExt
        {
            get
            {
                if (BuildGap)
                {
                    return UseGap3
                        ? $"{TabFolders[0]}\\..\\..\\model\\cntrl\\{ModelName}.102.GAP3"
                        : $"{TabFolders[0]}\\..\\..\\model\\cntrl\\{ModelName}.102.GAP4";
                }

                return string.Empty;
            }
        }

        public string NewModelName
        {
            get { return _newModelName; }
            set
            {
                if (_newModelName == value)
                    return;

                _newModelName = value;
                OnPropertyChanged("NewModelName");
            }
        }
    

        /// <summary>
        /// Same layout as ModelFullPathWExt but uses NewModelName, and is not gated on BuildGap.
        /// UpdateCommand copies the model file here.
        /// </summary>
        public string NewModelFullPathWExt
        {
            get { return UseGap3 
                ? $"{TabFolders[0]}\\..\\..\\model\\cntrl\\{NewModelName}.102.GAP3"
                : $"{TabFolders[0]}\\..\\..\\model\\cntrl\\{NewModelName}.102.GAP4"; }
        }


        public bool NoDefaults
        {
            get { return _noDefaults; }
            set
            {
                if (_noDefaults == value)
                    return;

                _noDefaults = value;
                OnPropertyChanged("NoDefaults");
            }
        }

        public bool IsBuildEnabled
        {
            get { return _isBuildEnabled; }
            set
            {
                if (_isBuildEnabled == value)
                    return;

                _isBuildEnabled = value;
                OnPropertyChanged("IsBuildEnabled");
            }
        }

        public bool IsUpdateEnabled
        {
            get { return _isUpdateEnabled; }
            set
            {
                if (_isUpdateEnabled == value)
                    return;

                _isUpdateEnabled = value;
                OnPropertyChanged("IsUpdateEnabled");
                // Makes UpdateCommand re-query its CanExecute, which reads this flag.
                _updateCommand?.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Replacing the whole collection checks each index where the new value differs from the
        /// current one, ignoring case. A changed entry must be unique, or the assignment is dropped
        /// entirely. It is then validated, and AreTabFoldersGood is updated. Indexes beyond the
        /// shorter list are not checked.
        /// </summary>
        public Collection<string> TabFolders
        {
            get { return _tabFolders; }
            set
            {
                if ((value == null) || ReferenceEquals(_tabFolders, value))
                {
                    return;
                }

                for (var i = 0; (i < value.Count) && (i < TabFolders.Count); i++)
                {
                    if (!value[i].Equals(TabFolders[i], StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Check to see if it already exists 
                        if (!UniqueLocation(value[i], i))
                        {
                            // A duplicate stops the setter here, so _tabFolders keeps its old
                            // reference, although good flags for earlier indexes may already have
                            // changed.
                            return;
                        }

                        var isTabGood = false;
                        var valid = ValidateTabLocation(value[i]);
                        if ((valid == 0) || (valid == -2))
                        {
                            isTabGood = true;
                            if (valid == -2)
                            {
                                ViewModelLocator.Main?.ShowOKMessage(MessageBoxTitle, 
                                                                        $"Location for control {i+1} is valid, but either tmp_itab.txt or tmp_otab.txt is locked by another program.", EnLogLevel.ERROR);
                            }
                        }
                        if (AreTabFoldersGood[i] != isTabGood)
                        {
                            AreTabFoldersGood[i] = isTabGood;
                            OnPropertyChanged("AreTabFoldersGood");
                        }
                    }
                }
                // The new collection is stored only after every changed index has passed the
                // uniqueness check.
                _tabFolders = value;
                OnPropertyChanged("TabFolders");
                ValidateEnables();
            }
        }

        public List<bool> AreTabFoldersGood
        {
            get { return _areTabFoldersGood; }
        }

        public Collection<string> GapFiles
        {
            get { return _gapFiles; }
            set
            {
                if (ReferenceEquals(_gapFiles, value))
                {
                    return;
                }

                _gapFiles = value;
                OnPropertyChanged("GapFiles");
            }
        }

        public bool IsUseDescriptionChecked
        {
            get { return _isUseDescriptionChecked; }
            set
            {
                if (_isUseDescriptionChecked == value)
                    return;

                _isUseDescriptionChecked = value;

                OnPropertyChanged("IsUseDescriptionChecked");
            }
        }

        public bool IsUseGroupChecked
        {
            get { return _isUseGroupChecked; }
            set
            {
                if (_isUseGroupChecked == value)
                    return;

                _isUseGroupChecked = value;

                OnPropertyChanged("IsUseGroupChecked");
            }
        }

        public bool IsUseUnitsChecked
        {
            get { return _isUseUnitsChecked; }
            set
            {
                if (_isUseUnitsChecked == value)
                    return;

                _isUseUnitsChecked = value;

                OnPropertyChanged("IsUseUnitsChecked");
            }
        }

        public bool IsUseUsageChecked
        {
            get { return _isUseUsageChecked; }
            set
            {
                if (_isUseUsageChecked == value)
                    return;

                _isUseUsageChecked = value;

                OnPropertyChanged("IsUseUsageChecked");
            }
        }
        public bool IsUseChannelNumberChecked
        {
            get { return _isUseChannelNumberChecked; }
            set
            {
                if (_isUseChannelNumberChecked == value)
                    return;

                _isUseChannelNumberChecked = value;

                OnPropertyChanged("IsUseChannelNumberChecked");
            }
        }
        public bool UseGap3
        {
            get { return _useGap3; }
            set
            {
                // ValidateEnables runs before the field changes, so the model path it checks still
                // uses the previous GAP3/GAP4 choice.
                ValidateEnables();
                if (_useGap3 == value)
                    return;

                _useGap3 = value;
                OnPropertyChanged("UseGap3");

                // Turning GAP3 on clears the GAP4 field directly, without a change notification
                // for UseGap4.
                if (_useGap3)
                {
                    _useGap4 = false;
                }
            }
        }

        public bool Gap3Enabled
        {
            get { return _gap3Enabled; }
            set
            {
                if (_gap3Enabled == value)
                    return;
                _gap3Enabled = value;
                OnPropertyChanged("Gap3Enabled");
            }
        }

        public bool UseGap4
        {
            get { return _useGap4; }
            set
            {
                // As with UseGap3, the enable check runs before the new value is stored.
                ValidateEnables();
                if (_useGap4 == value)
                    return;

                _useGap4 = value;
                OnPropertyChanged("UseGap4");

                if (_useGap4)
                {
                    _useGap3 = false;
                }
            }
        }

        public bool Gap4Enabled
        {
            get { return _gap4Enabled; }
            set
            {
                if (_gap4Enabled == value)
                    return;
                _gap4Enabled = value;
                OnPropertyChanged("Gap4Enabled");
            }
        }

        #endregion // #region Public params

        #region Commands

        /// <summary>
        /// Build checks that every named GAP file exists, deletes any old cross-reference workbook,
        /// and offers to overwrite and close an existing model GAP. It then starts
        /// CallGapToGapBuilder, which returns at its first await, so this command finishes before
        /// the build is done.
        /// </summary>
        public RelayCommand BuildCommand
        {
            get
            {
                return _buildCommand ?? (_buildCommand = new RelayCommand(() =>
                {
                    const string xRefName = "XREFIN_XREFOUT.xlsx";

                    var mainVM = ViewModelLocator.Main;
                    NativeMethodAccessors.GetInstalledGaps(out _);

                    var gapFileBad = false;
                    // Blank entries are skipped; only named files that are missing block the
                    // build. Every missing file is reported before the command returns.
                    foreach (var gapFile in GapFiles)
                    {
                        if ((!string.IsNullOrEmpty(gapFile)) && (!File.Exists(gapFile)))
                        {
                            mainVM?.ShowOkDialog(MessageBoxTitle, 
                                                $"Cannot find {gapFile}", DIALOG_ICON.Error);
                            gapFileBad = true;
                        }
                    }

                    if (gapFileBad)
                    {
                        mainVM?.ShowOkDialog(MessageBoxTitle, "Press \"Build\" again after the GAP is found",
                                            DIALOG_ICON.Default);
                        return;
                    }

                    // Now check it we can delete the file
                    string xRefFileName;
                    // The workbook sits two levels above the first tab folder when there is more
                    // than one row or a model name is set. Otherwise it sits one level above. For
                    // example, with one row and no model name, it is <tab>\..\XREFIN_XREFOUT.xlsx.
                    if ((TabFolders.Count > 1)|| (!string.IsNullOrEmpty(ModelName)))
                    {
                        xRefFileName = TabFolders[0] + @"\..\..\" + xRefName;
                    }
                    else
                    {
                        xRefFileName = TabFolders[0] + @"\..\" + xRefName;
                    }
                    try
                    {
                        var tmpFile = new FileInfo(xRefFileName);
                        // Deleting a file that does not exist does not throw. An exception here is
                        // taken to mean the workbook is held open, and the build stops.
                        tmpFile.Delete();
                    }
                    catch (Exception)
                    {
                        mainVM?.ShowOkDialog(MessageBoxTitle, 
                                                $"{new FileInfo(xRefFileName).FullName} is open. Please close and try again.",
                                        DIALOG_ICON.Error);
                        return;
                    }

                    // OK, it's clear. Now check to see if model GAP is already open
                    if (!string.IsNullOrEmpty(ModelName))
                    {
                        try
                        {
                            if (File.Exists(ModelFullPathWExt))
                            {
                                var file = new FileInfo(ModelFullPathWExt);

                                if ((mainVM != null) && (mainVM.ShowYesNoDialog(MessageBoxTitle, 
                                                                                $"Model GAP ({file.FullName}) exists. Overwrite?", 
                                                                            DIALOG_ICON.Warn) == false))
                                {
                                    return;
                                }

                                // If the GAP cannot be closed, the user is asked to close it by
                                // hand. The build only continues once IsGapOpen reports it closed.
                                if (!NativeMethodAccessors.CloseGap(file.FullName, out string errMessage))
                                {
                                    if (!string.IsNullOrEmpty(errMessage))
                                    {
                                        mainVM?.ShowOkDialog(MessageBoxTitle, errMessage, DIALOG_ICON.Error);
                                    }

                                    if (mainVM?.ShowYesNoDialog(MessageBoxTitle,
                                            $"You must close {file.FullName} before continuing. Try again?", DIALOG_ICON.Error) == false)
                                    {
                                        return;
                                    }

                                    // Check if it is closed, if not, return
                                    if (NativeMethodAccessors.IsGapOpen(file.FullName, out string message))
                                    {
                                        return;
                                    }

                                    if (!string.IsNullOrEmpty(message))
                                    {
                                        mainVM?.ShowOkDialog(MessageBoxTitle, message, DIALOG_ICON.Error);
                                    }
                                }

                            }
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    }

                    CallGapToGapBuilder(xRefName);
                }));
            }
        }

        /// <summary>
        /// Async void, so callers cannot await it; errors are shown in dialogs instead. The status
        /// window is shown first and closed on every exit path below.
        /// </summary>
        private async void CallGapToGapBuilder(string interfaceName)
        {
            var errorMessage = string.Empty;
            var warningMessage = string.Empty;
            var mainVM = ViewModelLocator.Main;
            var statusViewModel = mainVM?.CustomStatusViewModel;
            statusViewModel.StatusMessage = "GAP-GAP Builder is running";
            statusViewModel.WindowTitle = "Please Wait ...";
            mainVM?.RaiseCustomStatusShowEvent();

            errorMessage = "";
            warningMessage = "";

            foreach (var gapFile in GapFiles)
            {
                // Each named GAP file is opened on a worker thread, in list order. The first open
                // error, or the first missing file, ends the run.
                if (gapFile.Length > 0)
                {
                    if (File.Exists(gapFile))
                    {
                        var file = new FileInfo(gapFile);
                        statusViewModel.StatusMessage = $"Opening {file.Name}";

                        await Task.Run(() => NativeMethodAccessors.OpenGap(gapFile, out errorMessage));
                        
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            mainVM?.ShowOkDialog(MessageBoxTitle, errorMessage, DIALOG_ICON.Error);
                            mainVM?.RaiseCustomStatusCloseEvent(true);
                            return;
                        }
                    }
                    else
                    {
                        mainVM?.ShowOkDialog(MessageBoxTitle, 
                                                $"GAP ({gapFile}) does not exist!",
                                             DIALOG_ICON.Error);
                        mainVM?.RaiseCustomStatusCloseEvent(true);
                        return;
                    }
                }
            }

            statusViewModel.StatusMessage = "GAP-GAP Builder is running";
            var cdrName = ModelName;
            // Collects the trailing digits of ModelName. The digits are reversed, taken while they
            // are numbers, then reversed back.
            var tstr =
                string.Concat(ModelName.Reverse().TakeWhile(char.IsNumber).ToArray().Reverse());
            if ((tstr != null) && (tstr.Length > 0))
            {
                int.TryParse(tstr, NumberStyles.Integer, CultureInfo.CurrentCulture, out var iVal);
                var modIdx1 = ModelName.ToLower(CultureInfo.CurrentCulture).LastIndexOf($"_rev{tstr}", StringComparison.CurrentCulture);
                var modIdx2 = ModelName.ToLower(CultureInfo.CurrentCulture).LastIndexOf($"rev{tstr}", StringComparison.CurrentCulture);
                // Strips a trailing revision suffix to get the name passed to the builder. For
                // example, Model_rev0 gives the digits 0 and ends with _rev0, so cdrName is Model;
                // Pumprev12 becomes Pump; Pump12 has no rev suffix and stays Pump12. The _rev form
                // is tested first so its underscore is removed too.
                if (ModelName.EndsWith($"_rev{tstr}", StringComparison.CurrentCultureIgnoreCase))
                {
                    cdrName = ModelName.Remove(modIdx1);
                }
                else if (ModelName.EndsWith($"rev{tstr}", StringComparison.CurrentCultureIgnoreCase))
                {
                    cdrName = ModelName.Remove(modIdx2);
                }
            }

            
            // Passes false for the third argument, where the updater passes true. It also passes
            // the model path and cdrName computed above. The error and warning text come back
            // through the out parameters.
            await Task.Run(() => NodeDataService.BuildGapToGap(TabFolders, GapFiles, false, ModelFullPathWExt, cdrName,
                NoDefaults,
                "io_control.xlsx",
                interfaceName,
                IsUseDescriptionChecked,
                IsUseUnitsChecked,
                IsUseGroupChecked,
                IsUseUsageChecked,
                IsUseChannelNumberChecked,
                UseCForTempUnits,
                out errorMessage,
                out warningMessage));
            
            // The status window closes before any result dialog, so the result is not hidden
            // behind it.
            mainVM?.RaiseCustomStatusCloseEvent(true);

            // An error suppresses both the warning and the success message; a warning is shown
            // before the success message.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                mainVM?.ShowOkDialog(MessageBoxTitle, errorMessage, DIALOG_ICON.Error);
            }
            else
            {
                if (!string.IsNullOrEmpty(warningMessage))
                {
                    mainVM?.ShowOkDialog(MessageBoxTitle, warningMessage, DIALOG_ICON.Warn);
                }

                mainVM?.ShowOkDialog(MessageBoxTitle, "Success!", DIALOG_ICON.Info);
            }
        }

        /// <summary>
        /// Update works on a new revision of an existing model GAP. It works out NewModelName,
        /// confirms with the user, clears the way for the new file, copies the current model GAP to
        /// it, and then runs CallGapToGapUpdater. It can only run while IsUpdateEnabled is true,
        /// which ValidateEnables sets only when ModelFullPathWExt exists.
        /// </summary>
        public RelayCommand UpdateCommand
        {
            get
            {
                return _updateCommand ?? (_updateCommand = new RelayCommand(() =>
                {
                    const string xRefName = "XREFIN_XREFOUT.xlsx";
                    var mainVM = ViewModelLocator.Main;
                    var gapFileBad = false;
                    foreach (var gapFile in GapFiles)
                    {
                        if ((!string.IsNullOrEmpty(gapFile)) && (!File.Exists(gapFile)))
                        {
                            mainVM?.ShowOkDialog(MessageBoxTitle, 
                                                $"Cannot find {gapFile}",DIALOG_ICON.Error);
                            gapFileBad = true;
                        }
                    }

                    if (gapFileBad)
                    {
                        mainVM?.ShowOkDialog(MessageBoxTitle, "Press \"Update\" again after the GAP is found", DIALOG_ICON.Default);
                        return;
                    }

                    // Now check it we can delete the file
                    var xRefFileName = TabFolders[0] + @"\..\..\" + xRefName;
                    try
                    {
                        var tmpFile = new FileInfo(xRefFileName);
                        tmpFile.Delete();
                    }
                    catch (Exception)
                    {
                        mainVM?.ShowOkDialog(MessageBoxTitle, 
                                                $"{new FileInfo(xRefFileName).FullName} is open. Please close and try again.", 
                                          DIALOG_ICON.Error);
                        return;
                    }

                    // Since we are doing updates, make a copy of the input model GAP with $Rev?" incremented...

                    try
                    {
                        var tstr =
                            string.Concat(ModelName.Reverse().TakeWhile(char.IsNumber).ToArray().Reverse());
                        // Increments a trailing rev number. For example, Model_rev0 has the digits
                        // 0, so the 0 at index 9 is removed and 1 is appended, giving Model_rev1;
                        // Model_rev9 gives Model_rev10. A name with no digits, or with digits not
                        // preceded by rev, such as Pump12, gets _rev1 appended, giving
                        // Pump12_rev1.
                        if ((tstr != null) && (tstr.Length > 0))
                        {
                            if (ModelName.EndsWith($"rev{tstr}", StringComparison.CurrentCultureIgnoreCase))
                            {
                                var iVal = Convert.ToInt32(tstr, CultureInfo.InvariantCulture);
                                // LastIndexOf finds the trailing digits because the name is known
                                // to end with them.
                                var modIdx = ModelName.LastIndexOf($"{tstr}", StringComparison.InvariantCulture);
                                NewModelName = ModelName.Remove(modIdx) + $"{++iVal}";
                            }
                            else
                            {
                                NewModelName = ModelName + "_rev1";
                            }
                        }
                        else
                        {
                            NewModelName = ModelName + "_rev1";
                        }

                        if ((mainVM != null) && (mainVM.ShowYesNoDialog(MessageBoxTitle,
                                                        $"Model GAP \"{NewModelName}\" will be created with \"{ModelName}\" as the starting point. OK?",
                                                      DIALOG_ICON.Info) == false))
                        {
                            return;
                        }

                        // OK, it's clear. Now check to see if model GAP is already open
                        if (File.Exists(NewModelFullPathWExt))
                        {
                            var file = new FileInfo(NewModelFullPathWExt);

                            if ((mainVM != null) && (mainVM.ShowYesNoDialog(MessageBoxTitle, 
                                                                                $"Model GAP ({file.FullName}) exists. Overwrite?",
                                                                             DIALOG_ICON.Warn) == false))
                            {
                                return;
                            }

                            if (!NativeMethodAccessors.CloseGap(file.FullName, out string errMessage))
                            {
                                if (!string.IsNullOrEmpty(errMessage))
                                {
                                    mainVM?.ShowOkDialog(MessageBoxTitle, errMessage, DIALOG_ICON.Error);
                                }

                                if (mainVM?.ShowYesNoDialog(MessageBoxTitle,
                                        $"You must close {file.FullName} before continuing. Try again?",
                                        DIALOG_ICON.Error) == false)
                                {
                                    return;
                                }

                                // Check if it is closed, if not, return
                                if (NativeMethodAccessors.IsGapOpen(file.FullName, out string message))
                                {
                                    return;
                                }

                                if (!string.IsNullOrEmpty(message))
                                {
                                    mainVM?.ShowOkDialog(MessageBoxTitle, message, DIALOG_ICON.Error);
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        mainVM?.ShowOkDialog(MessageBoxTitle, exception.Message, DIALOG_ICON.Error);
                        return;
                    }


                    try
                    { 
                        // Ensures the target folder exists, then copies the current model GAP over
                        // any existing new-revision file.
                        Directory.CreateDirectory(Path.Combine(TabFolders[0], "..", "..", "model", "cntrl"));
                        File.Copy(ModelFullPathWExt, NewModelFullPathWExt, true);
                    }
                    catch (Exception exception)
                    {
                        mainVM?.ShowOkDialog(MessageBoxTitle, exception.Message, DIALOG_ICON.Error);
                        return;
                    }

                    CallGapToGapUpdater(xRefName);
                }, () => IsUpdateEnabled));
            }
        }

        /// <summary>
        /// Like CallGapToGapBuilder, but it does not check File.Exists before opening the named GAP
        /// files, since UpdateCommand already did. It also opens the newly copied model GAP before
        /// running BuildGapToGap in update mode, with no cdrName.
        /// </summary>
        private async void CallGapToGapUpdater(string interfaceName)
        {
            // This placeholder is always replaced through the out parameter of the first OpenGap
            // or BuildGapToGap call that runs.
            var errorMessage = "await failed";
            var warningMessage = "";
            var mainVM = ViewModelLocator.Main;
            var statusViewModel = mainVM?.CustomStatusViewModel;
            statusViewModel.StatusMessage = "GAP-GAP Updater is running";
            statusViewModel.WindowTitle = "Please Wait ...";
            mainVM?.RaiseCustomStatusShowEvent();

            foreach (var gapFile in GapFiles)
            {
                if (gapFile.Length > 0)
                {
                    var file = new FileInfo(gapFile);
                    statusViewModel.StatusMessage = $"Opening {file.Name}";

                    await Task.Run(() => NativeMethodAccessors.OpenGap(gapFile, out errorMessage));
                    
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        mainVM?.ShowOkDialog(MessageBoxTitle, errorMessage, DIALOG_ICON.Error);
                        mainVM?.RaiseCustomStatusCloseEvent(true);
                        return;
                    }
                }

            }

            var file2 = new FileInfo(NewModelFullPathWExt);
            statusViewModel.StatusMessage = $"Opening {file2.Name}";

            // The copied model must open without error before the update runs; a failure closes
            // the status window and stops.
            await Task.Run(() => NativeMethodAccessors.OpenGap(NewModelFullPathWExt, out errorMessage));
            if (!string.IsNullOrEmpty(errorMessage))
            {
                mainVM?.ShowOkDialog(MessageBoxTitle, errorMessage, DIALOG_ICON.Error);
                mainVM?.RaiseCustomStatusCloseEvent(true);
                return;
            }

            statusViewModel.StatusMessage = "GAP-GAP Updater is running";
            warningMessage = "";
            
            await Task.Run(() => NodeDataService.BuildGapToGap( TabFolders, GapFiles,
                    true,NewModelFullPathWExt, string.Empty,
                    NoDefaults,
                    "io_control.xlsx",
                    interfaceName,
                    IsUseDescriptionChecked,
                    IsUseUnitsChecked,
                    IsUseGroupChecked,
                    IsUseUsageChecked,
                    IsUseChannelNumberChecked,
                    UseCForTempUnits,
                    out errorMessage,
                    out warningMessage));

            mainVM?.RaiseCustomStatusCloseEvent(true);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                mainVM?.ShowOkDialog(MessageBoxTitle, errorMessage, DIALOG_ICON.Error);
            }
            else
            {
                if (!string.IsNullOrEmpty(warningMessage))
                {
                    mainVM?.ShowOkDialog(MessageBoxTitle, warningMessage, DIALOG_ICON.Warn);
                }

                mainVM?.ShowOkDialog(MessageBoxTitle, "Success!", DIALOG_ICON.Info);
            }
        }

        /// <summary>
        /// Adds a row to all four parallel lists at once. The new row has a blank folder and file
        /// and is not good, so Build and Update are switched off until its folder is chosen.
        /// </summary>
        public RelayCommand AddCommand
        {
            get
            {
                return _addCommand ?? (_addCommand = new RelayCommand(() =>
                {
                    GapToGapControls.Add(new GapToGapControl(GapToGapControls.Count + 1));
                    // The row count just rose above one, so Remove may become available.
                    _removeCommand?.NotifyCanExecuteChanged();
                    TabFolders.Add("");
                    GapFiles.Add("");
                    AreTabFoldersGood.Add(false);
                    IsBuildEnabled = false;
                    IsUpdateEnabled = false;
                    OnPropertyChanged("TabFolders");
                    OnPropertyChanged("GapFiles");
                }));
            }
        }

        public RelayCommand RemoveCommand
        {
            get
            {
                // Removes the last row from all four parallel lists. CanExecute keeps at least one
                // row, and ValidateEnables re-checks the rows that remain, so removing the one bad
                // row can re-enable Build.
                return _removeCommand ?? (_removeCommand = new RelayCommand(() =>
                {
                    GapToGapControls.RemoveAt(GapToGapControls.Count - 1);
                    _removeCommand?.NotifyCanExecuteChanged();
                    TabFolders.RemoveAt(TabFolders.Count - 1);
                    GapFiles.RemoveAt(GapFiles.Count - 1);
                    AreTabFoldersGood.RemoveAt(AreTabFoldersGood.Count - 1);
                    OnPropertyChanged("TabFolders");
                    OnPropertyChanged("GapFiles");
                    ValidateEnables();
                }, () => GapToGapControls.Count > 1));
            }
        }

        public RelayCommand<int> SelectGapFileCommand
        {
            get
            {
                // The parameter is the 1-based control number. The command is only executable
                // while that row's tab folder is good, through IsMyTabFolderGood.
                return _selectGapFileCommand ?? (_selectGapFileCommand = new RelayCommand<int>(controlNumber =>
                {
                    var index = controlNumber - 1;
                    var isFileGood = false;

                    var gapFile = SelectGapFile(TabFolders[index], GapFiles[index], ref isFileGood);
                    if (!isFileGood)
                    {
                        return;
                    }

                    // Picking the same file again, ignoring case, changes nothing and raises no
                    // notification.
                    if (GapFiles[index].Equals(gapFile, StringComparison.CurrentCultureIgnoreCase)) return;

                    GapFiles[index] = gapFile;
                    OnPropertyChanged("GapFiles");
                }, IsMyTabFolderGood));
            }
        }

        public RelayCommand<int> SelectTabFolderCommand
        {
            get
            {
                // The parameter is the 1-based control number. The folder is written straight into
                // the list element, not through the TabFolders setter, so SelectTabFolder's
                // validation result is what sets the row's good flag.
                return _selectTabFolderCommand ?? (_selectTabFolderCommand = new RelayCommand<int>(controlNumber =>
                {
                    var index = controlNumber - 1;
                    var isFolderGood = AreTabFoldersGood[index];
                    var tabFolder = TabFolders[index];
                    // A new row's blank folder starts the browser at the parent of the first row's
                    // folder, when that folder exists.
                    if (string.IsNullOrEmpty(tabFolder) && Directory.Exists(TabFolders[0]))
                    {
                        var tabDir= new DirectoryInfo(TabFolders[0]);
                        tabFolder = tabDir.Parent.FullName;
                    }

                    var newTabFolder = SelectTabFolder(tabFolder, ref isFolderGood);

                    // A duplicate folder is rejected with a message, and the row keeps its old
                    // folder and good flag.
                    if (!UniqueLocation(newTabFolder, index))
                    {
                        return;
                    }

                    if (TabFolders[index].Equals(newTabFolder, StringComparison.CurrentCultureIgnoreCase)) return;

                    TabFolders[index] = newTabFolder;
                    OnPropertyChanged("TabFolders");

                    AreTabFoldersGood[index] = isFolderGood;
                    // The row's good flag changed, so its Select GAP command must re-check
                    // CanExecute.
                    _selectGapFileCommand?.NotifyCanExecuteChanged();
                    OnPropertyChanged("AreTabFoldersGood");
                    ValidateEnables();
                }));
            }
        }

        public RelayCommand ShowHelpCommand
        {
            get
            {
                return _showHelpCommand ?? (_showHelpCommand = new RelayCommand(() =>
                {
                    var rootVM = ViewModelLocator.Main;
                    if ((rootVM != null) && (rootVM.ShowHelpHtmlCommand.CanExecute(null)))
                    {
                        rootVM.ShowHelpHtmlCommand.Execute("GAP-GAP Builder.html");
                    }
                }));
            }
        }
        #endregion // #region Commands

        #region private/static methods

        /// <summary>
        /// Returns -1 if the folder or either tab file is missing, 0 if both files can be opened
        /// for reading, and -2 if opening either one throws. Callers treat 0 and -2 as a usable
        /// location.
        /// </summary>
        private static int ValidateTabLocation(string location)
        {
            if (!Directory.Exists(location))
            {
                return -1;
            }

            var itabFile = string.Format(CultureInfo.CurrentCulture, @"{0}\tmp_itab.txt", location);
            var otabFile = string.Format(CultureInfo.CurrentCulture, @"{0}\tmp_otab.txt", location);

            if ((!File.Exists(itabFile)) || (!File.Exists(otabFile)))
            {
                return -1;
            }

            try
            {
                // Opening and immediately disposing each reader is only a readability probe;
                // nothing is read.
                using (var file = new StreamReader(itabFile))
                {
                }

                using (var file = new StreamReader(otabFile))
                {
                    return 0;
                }
            }
            catch
            {
                return -2;
            }
        }

        private bool IsMyTabFolderGood(int controlNumber)
        {
            // Numbers outside 1..Count, including 0 and negative values, give false instead of
            // throwing.
            if ((controlNumber <= 0) || (AreTabFoldersGood.Count < controlNumber))
            {
                return false;
            }

            return AreTabFoldersGood[controlNumber - 1];
        }

        /// <summary>
        /// Clears Update first, then enables Build only when every row's folder is good, returning
        /// at the first bad one. Update is enabled only after Build, and only when the model GAP
        /// file already exists.
        /// </summary>
        private void ValidateEnables()
        {
            IsUpdateEnabled = false;

            for (var i = 0; i < TabFolders.Count; i++)
            {
                if (!AreTabFoldersGood[i])
                {
                    IsBuildEnabled = false;
                    return;
                }
            }

            IsBuildEnabled = true;

            // Check the file

            try
            {
                // When BuildGap is off, ModelFullPathWExt is empty and File.Exists returns false,
                // so Update stays off.
                if (File.Exists(ModelFullPathWExt))
                {
                    IsUpdateEnabled = true;
                }
            }
            catch (Exception)
            {
                // ignored
            }

        }

        #endregion // #region Private/Static methods

        #region IModalDialogViewModel Members

        /// <summary>
        /// Gets the result of the dialog.
        /// </summary>
        private bool? dialogResult;

        /// <summary>
        /// Init resets this to null; the setter is private, so only this class sets the dialog
        /// result.
        /// </summary>
        public bool? DialogResult
        {
            get { return dialogResult; }
            private set { SetProperty(ref dialogResult, value); }
        }

        #endregion
    }
}
