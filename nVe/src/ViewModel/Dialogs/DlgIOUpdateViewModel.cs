/*
 * Backs a modal dialog that gathers what the IO spreadsheet build needs: a folder holding
 * tmp_itab.txt and tmp_otab.txt, an optional GAP file, an optional template spreadsheet, an output
 * path and a set of use, match and copy-format flags. Setting TabFolder derives a default output
 * path beside that folder, checks the folder, and may pick a GAP file when exactly one lies there.
 * Choosing a template whose name ends in digits derives the output name by adding one to that
 * number. Every path setter reruns ValidateBuildEnable, which rechecks the files and sets
 * IsBuildEnabled. BuildCommand asks before overwriting an existing output, then RunSpreadsheetTool
 * opens the GAP file and runs the node data service on background tasks behind a status window,
 * and reports the outcome in dialogs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using log4net;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using nVe.DataServices;
using nVe.Telemetry;
using nVe.Utils;
using nVe.Utility;
using Ookii.Dialogs.Wpf;
using VWF;

namespace nVe.ViewModel.Dialogs
{
    [SuppressMessage("Usage", "CA2213:Disposable fields should be disposed", Justification = "Handled elsewhere")]
    public class DlgIOUpdateViewModel : NveVMBase, IModalDialogViewModel
    {
        #region Fields
        /// <summary>
        /// Shows the file-open dialogs for the GAP, template and new spreadsheet choices.
        /// </summary>
        private readonly IDialogService DialogService;
        /// <summary>
        /// Performs the spreadsheet build itself, called from RunSpreadsheetTool.
        /// </summary>
        private readonly INodeDataService NodeDataService;
        /// <summary>
        /// Records one event each time the build command runs.
        /// </summary>
        private readonly ITelemetry Telemetry;
        /// <summary>
        /// Backing field for DialogResult; Init resets it to null and nothing in this class sets it
        /// to true or false.
        /// </summary>
        private bool? dialogResult;
        #endregion Fields

        public DlgIOUpdateViewModel(INodeDataService nodeData, IDialogService dlgService, ITelemetry telemetry) : base()
        {
            this.DialogService = dlgService;
            this.NodeDataService = nodeData;
            this.Telemetry = telemetry;
        }

        /// <summary>
        /// Copies the main window's TransformScale and clears the result, folder, template and
        /// build state so a reused instance starts over. The backing fields are written directly,
        /// so no path is derived and no validation runs here; GapFile, NewSpreadFile and every
        /// checkbox keep their previous values.
        /// </summary>
        public void Init()
        {

            MainViewModel mvm = ViewModelLocator.Main;

            this.TransformScale = mvm.TransformScale;
            this.DialogResult = null;
            this._tabFolder = string.Empty;
            this._tmplSpreadFile = string.Empty;
            this.IsTabFolderGood = false;
            this.IsBuildEnabled = false;

        }


        #region Public Properties
        public bool? DialogResult
        {
            get => dialogResult;
            private set => SetProperty(ref dialogResult, value);
        }

        private string _windowTitle = "IO Spreadsheet Update";
        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                if (_windowTitle == value) return;
                _windowTitle = value;
                OnPropertyChanged("WindowTitle");
            }
        }

        /// <summary>
        /// Starts as the project path, but Init replaces it with an empty string.
        /// </summary>
        private string _tabFolder = NveAppAttributes.ProjectPath;
        public string TabFolder
        {
            get => _tabFolder;
            set
            {
                if (_tabFolder == value) { return; }
                _tabFolder = value;
                try
                {
                    // FileInfo on the folder path yields the folder's parent as DirectoryName, so
                    // C:\Proj\tabs gives C:\Proj\IO_Starter.xlsx. This assignment runs
                    // ValidateBuildEnable while IsTabFolderGood still holds its old value; the
                    // calls below run it again with the new one.
                    NewSpreadFile = new FileInfo(_tabFolder).DirectoryName + "\\IO_Starter.xlsx";
                }
                catch
                {
                    // A path FileInfo rejects keeps the new text in _tabFolder but returns before
                    // the change notification, the folder check and ValidateBuildEnable.
                    IsTabFolderGood = false;
                    return;
                }

                OnPropertyChanged("TabFolder");

                // ValidateTabLocation gives 0 when both tab files open, -1 when the folder or
                // either file is missing, and -2 when opening one throws.
                int valid = ValidateTabLocation(_tabFolder);

                // A locked file still counts as a good folder; the GAP auto-pick runs only when
                // both files opened.
                if (valid == 0 || valid == -2)
                {
                    IsTabFolderGood = true;
                    if (valid == -2)
                    {
                        ViewModelLocator.Main.ShowOKMessage("IO Update Error", "Location is valid, but either tmp_itab.txt or tmp_otab.txt is locked by another program.", EnLogLevel.Error, 10.0);
                    }
                    else
                    {
                        UpdateGapFile(_tabFolder);
                    }
                    ValidateBuildEnable();
                }
                else
                {
                    IsTabFolderGood = false;
                    ValidateBuildEnable();
                }
            }
        }

        /// <summary>
        /// Empty means no GAP file, and RunSpreadsheetTool then skips opening one.
        /// </summary>
        private string _GapFile = string.Empty;
        public string GapFile
        {
            get => _GapFile;
            set
            {
                if (_GapFile == value) { return; }
                _GapFile = value;
                ValidateBuildEnable();
                OnPropertyChanged("GapFile");
            }
        }

        private string _tmplSpreadFile = string.Empty;
        public string TmplSpreadFile
        {
            get => _tmplSpreadFile;
            set
            {
                // A null value is ignored, leaving the previous template and the derived output
                // path as they were.
                if (value is null || _tmplSpreadFile == value) { return; }
                _tmplSpreadFile = value;

                FileInfo fInfo = new FileInfo(value);
                // Trailing digits of the file name without its extension, e.g. "IO_Sheet12.xlsm"
                // gives "12".
                string numSufix = new string(fInfo.Name.Replace(fInfo.Extension, "").ToArray().Reverse().TakeWhile(char.IsNumber).Reverse().ToArray());
                // A name with no trailing digits, or with a digit run beyond int range, leaves
                // NewSpreadFile unchanged.
                if (numSufix != null && numSufix.Length > 0 && int.TryParse(numSufix, NumberStyles.Integer, CultureInfo.InvariantCulture, out int num))
                {
                    // Cuts the extension and digit run off the full path, then appends the
                    // incremented number and .xlsx, so C:\x\IO_Sheet12.xlsm gives
                    // C:\x\IO_Sheet13.xlsx. Zero padding is lost: IO_07 gives IO_8.
                    NewSpreadFile = _tmplSpreadFile.Remove(_tmplSpreadFile.Length - fInfo.Extension.Length - numSufix.Length);
                    NewSpreadFile += string.Format($"{num + 1}.xlsx");
                }
                ValidateBuildEnable();
                OnPropertyChanged("TmplSpreadFile");
            }
        }

        private string _newSpreadFile = string.Empty;
        public string NewSpreadFile
        {
            get => _newSpreadFile;
            set
            {
                if (_newSpreadFile == value) { return; }
                _newSpreadFile = value;
                ValidateBuildEnable();
                OnPropertyChanged("NewSpreadFile");
            }
        }

        /// <summary>
        /// Written by Init and the TabFolder setter; ValidateBuildEnable checks it first.
        /// </summary>
        private bool _isTabFolderGood;
        public bool IsTabFolderGood
        {
            get => _isTabFolderGood;
            set
            {
                if (_isTabFolderGood == value) return;

                _isTabFolderGood = value;
                OnPropertyChanged("IsTabFolderGood");
            }
        }

        /// <summary>
        /// The IsUse, IsMatch and IsCopyFormat flags are only passed straight through to
        /// NodeDataService.RunSpreadsheetTool; none of them takes part in validation.
        /// </summary>
        private bool _isUseDescriptionChecked;
        public bool IsUseDescriptionChecked
        {
            get => _isUseDescriptionChecked;
            set
            {
                if (_isUseDescriptionChecked == value) return;

                _isUseDescriptionChecked = value;
                OnPropertyChanged("IsUseDescriptionChecked");
            }
        }

        private bool _isUseGroupChecked;
        public bool IsUseGroupChecked
        {
            get => _isUseGroupChecked;
            set
            {
                if (_isUseGroupChecked == value) return;

                _isUseGroupChecked = value;
                OnPropertyChanged("IsUseGroupChecked");
            }
        }

        private bool _isUseUnitsChecked;
        public bool IsUseUnitsChecked
        {
            get => _isUseUnitsChecked;
            set
            {
                if (_isUseUnitsChecked == value) return;

                _isUseUnitsChecked = value;
                OnPropertyChanged("IsUseUnitsChecked");
            }
        }

        private bool _isUseUsageChecked;
        public bool IsUseUsageChecked
        {
            get => _isUseUsageChecked;
            set
            {
                if (_isUseUsageChecked == value) return;

                _isUseUsageChecked = value;
                OnPropertyChanged("IsUseUsageChecked");
            }
        }

        /// <summary>
        /// The only flag that starts as true.
        /// </summary>
        private bool _isUseChannelNumberChecked = true;
        public bool IsUseChannelNumberChecked
        {
            get => _isUseChannelNumberChecked;
            set
            {
                if (_isUseChannelNumberChecked == value) return;

                _isUseChannelNumberChecked = value;
                OnPropertyChanged("IsUseChannelNumberChecked");
            }
        }

        private bool _isMatchDescriptionChecked;
        public bool IsMatchDescriptionChecked
        {
            get => _isMatchDescriptionChecked;
            set
            {
                if (_isMatchDescriptionChecked == value) return;

                _isMatchDescriptionChecked = value;
                OnPropertyChanged("IsMatchDescriptionChecked");
            }
        }

        private bool _isMatchBlockNameChecked;
        public bool IsMatchBlockNameChecked
        {
            get => _isMatchBlockNameChecked;
            set
            {
                if (_isMatchBlockNameChecked == value) return;

                _isMatchBlockNameChecked = value;
                OnPropertyChanged("IsMatchBlockNameChecked");
            }
        }

        private bool _isMatchCategoryChecked;
        public bool IsMatchCategoryChecked
        {
            get => _isMatchCategoryChecked;
            set
            {
                if (_isMatchCategoryChecked == value) return;

                _isMatchCategoryChecked = value;
                OnPropertyChanged("IsMatchCategoryChecked");
            }
        }

        private bool _isMatchGroupChecked;
        public bool IsMatchGroupChecked
        {
            get => _isMatchGroupChecked;
            set
            {
                if (_isMatchGroupChecked == value) return;

                _isMatchGroupChecked = value;
                OnPropertyChanged("IsMatchGroupChecked");
            }
        }

        private bool _isMatchUnitsChecked;
        public bool IsMatchUnitsChecked
        {
            get => _isMatchUnitsChecked;
            set
            {
                if (_isMatchUnitsChecked == value) return;

                _isMatchUnitsChecked = value;
                OnPropertyChanged("IsMatchUnitsChecked");
            }
        }

        private bool _isMatchUsageChecked;
        public bool IsMatchUsageChecked
        {
            get => _isMatchUsageChecked;
            set
            {
                if (_isMatchUsageChecked == value) return;

                _isMatchUsageChecked = value;
                OnPropertyChanged("IsMatchUsageChecked");
            }
        }

        private bool _isCopyFormatChecked;
        public bool IsCopyFormatChecked
        {
            get => _isCopyFormatChecked;
            set
            {
                if (_isCopyFormatChecked == value) return;

                _isCopyFormatChecked = value;
                OnPropertyChanged("IsCopyFormatChecked");
            }
        }

        /// <summary>
        /// Recomputed by ValidateBuildEnable. BuildCommand's own can-execute always returns true,
        /// so this flag is the only build gate kept here.
        /// </summary>
        private bool _isBuildEnabled;
        public bool IsBuildEnabled
        {
            get => _isBuildEnabled;
            set
            {
                if (_isBuildEnabled == value) return;
                _isBuildEnabled = value;
                OnPropertyChanged("IsBuildEnabled");
            }
        }


        #endregion Public Properties

        #region Commands

        RelayCommand _buildCommand;

        /// <summary>
        /// Builds the new spreadsheet
        /// </summary>
        public RelayCommand BuildCommand
        {
            get
            {
                // Created on first access and cached.
                return _buildCommand ?? (_buildCommand = new RelayCommand(() =>
                {
                    MainViewModel mvm = ViewModelLocator.Main;

                    Telemetry.GenericEvent("Run Spreadsheet Utility");
                    // An existing output needs confirmation, and the empty using block only tests
                    // that the file opens for reading, showing the exception message and stopping
                    // if it does not. A null main view model makes the comparison null rather than
                    // false, so the build goes ahead without asking.
                    if (File.Exists(NewSpreadFile) is true)
                    {
                        if (mvm?.ShowYesNoDialog("Spreadsheet Utility", "The new spreadsheet already exists. Overwrite?", DIALOG_ICON.Warn) == false)
                        {
                            return;
                        }
                        try
                        {
                            using (File.OpenRead(NewSpreadFile)) { }
                        }
                        catch (System.Exception e)
                        {
                            mvm?.ShowOkDialog("Spreadsheet Utility", e.Message, DIALOG_ICON.Error);
                            return;
                        }
                    }

                    // RunSpreadsheetTool is async void, so the command returns as soon as that
                    // method reaches its first await.
                    RunSpreadsheetTool();

                }, () => true));
            }
        }

        /// <summary>
        /// Shows the status window, opens the GAP file when one is set, then runs the build on a
        /// thread-pool task and reports the result. ConfigureAwait(true) resumes on the calling
        /// synchronization context, so the status and dialog calls after each await run where the
        /// command was invoked.
        /// </summary>
        private async void RunSpreadsheetTool()
        {

            MainViewModel mvm = ViewModelLocator.Main;
            CustomStatusViewModel cstatVM = mvm?.CustomStatusViewModel;
            cstatVM.StatusMessage = "Spreadsheet update utility is running";
            cstatVM.WindowTitle = "Please Wait ...";
            mvm?.RaiseCustomStatusShowEvent();

            string errorMsg = string.Empty;

            if (!string.IsNullOrEmpty(GapFile))
            {
                FileInfo gapInfo = new(GapFile);
                cstatVM.StatusMessage = "Opening " + gapInfo.Name;
                // The OpenGap return value is discarded; only a non-empty errorMsg is shown, and
                // the build still continues after it.
                _ = await Task.Run(() => NativeMethodAccessors.OpenGap(GapFile, out errorMsg)).ConfigureAwait(true);
                if (!string.IsNullOrEmpty(errorMsg))
                {
                    mvm?.ShowOkDialog("Spreadsheet Tool Error", errorMsg, DIALOG_ICON.Error);
                }
            }

            // Restores the general message that the GAP step replaced.
            cstatVM.StatusMessage = "Spreadsheet update utility is running";

            // numMissing is filled through ref with the count of missing variables; failed and
            // nveException are set together by the callback whenever it receives a non-null error.
            uint numMissing = 0;
            bool failed = false;
            NveException nveException = null;
            // errorMsg is passed again as the out argument, so any message from OpenGap is
            // replaced by what the build writes.
            await Task.Run(() => NodeDataService.RunSpreadsheetTool(TabFolder, GapFile, TmplSpreadFile, NewSpreadFile, IsUseDescriptionChecked, IsUseUnitsChecked, IsUseGroupChecked, IsUseUsageChecked, IsUseChannelNumberChecked, IsMatchDescriptionChecked, IsMatchBlockNameChecked, IsMatchCategoryChecked, IsMatchGroupChecked, IsMatchUnitsChecked, IsMatchUsageChecked, IsCopyFormatChecked, ref numMissing, out errorMsg, error =>
               {
                   if (error != null)
                   {
                       failed = true;
                       nveException = error;
                   }
               })).ConfigureAwait(true);

            // Closed before any outcome dialog is shown.
            mvm?.RaiseCustomStatusCloseEvent(true);

            // A reported exception goes to HandleErrorException and the method ends with no
            // further dialogs.
            if (failed)
            {
                if (nveException != null)
                {
                    NveException.HandleErrorException<NveException>(nveException, "Utility Failed", true);
                }
                return;
            }

            // A build message is shown but does not stop the success dialog that follows.
            if (!string.IsNullOrEmpty(errorMsg))
            {
                mvm?.ShowOkDialog("Update Spreadsheet", errorMsg, DIALOG_ICON.Error);
            }

            // Zero missing gives a plain success message; any other count, such as 3, adds that
            // count and points to missingData.txt.
            if (numMissing == 0)
            {
                mvm?.ShowOkDialog("Update Spreadsheet", NewSpreadFile + " built successfully.", DIALOG_ICON.Info);
            }
            else
            {
                mvm?.ShowOkDialog("Update Spreadsheet", string.Format("{0} built successfully but with {1} missing variables.", NewSpreadFile, numMissing) + " See missingData.txt in the spreadsheet folder for more information.", DIALOG_ICON.Info);
            }

        }

        private RelayCommand _selectTabFolderCommand;
        /// <summary>
        /// Opens the folder browser at the current TabFolder plus a trailing separator; accepting
        /// assigns through the TabFolder setter, which runs the whole check chain.
        /// </summary>
        public RelayCommand SelectTabFolderCommand
        {
            get
            {
                return _selectTabFolderCommand ?? (_selectTabFolderCommand = new RelayCommand(() =>
                {
                    VistaFolderBrowserDialog dlg = new()
                    {
                        Description = "tmp_itab/tmp_otab Location",
                        UseDescriptionForTitle = true, // This applies to the Vista style dialog only, not the old dialog.
                        SelectedPath = TabFolder + Path.DirectorySeparatorChar
                    };
                    if (dlg.ShowDialog() == true)
                    {
                        TabFolder = dlg.SelectedPath;
                    }
                }));
            }
        }

        /// <summary>
        /// For selecting GAP file
        /// </summary>
        private RelayCommand _selectGapCommand;
        /// <summary>
        /// Opens in TabFolder offering .GAP3 and .GAP4 or any file; the choice goes through
        /// GapFile, which reruns ValidateBuildEnable.
        /// </summary>
        public RelayCommand SelectGapCommand
        {
            get
            {
                return _selectGapCommand ?? (_selectGapCommand =
              new RelayCommand(() =>
              {
                  OpenFileDialogSettings dlgSettings = new OpenFileDialogSettings
                  {
                      Title = "Select GAP",
                      InitialDirectory = TabFolder,
                      Filter = "GAP Files|*.GAP3;*.GAP4|All Files (*.*)|*.*",
                      CheckFileExists = true
                  };

                  if (DialogService.ShowOpenFileDialog(this, dlgSettings) == true)
                  {
                      GapFile = dlgSettings.FileName;
                  }
              }));
            }
        }

        /// <summary>
        /// For selecting Tamplate Spreadsheet
        /// </summary>
        private RelayCommand _selectTmplSpreadCommand;
        public RelayCommand SelectTmplSpreadCommand
        {
            get
            {
                return _selectTmplSpreadCommand ?? (_selectTmplSpreadCommand =
              new RelayCommand(() =>
              {
                  _ = string.IsNullOrEmpty(TabFolder) ? null : new DirectoryInfo(TabFolder).Parent.Name;
                  // Opens in the parent of TabFolder, the same folder the default IO_Starter.xlsx
                  // is placed in.
                  OpenFileDialogSettings dlgSettings = new OpenFileDialogSettings
                  {
                      Title = "Select Template Spreadsheet",
                      InitialDirectory = string.IsNullOrEmpty(TabFolder) ? string.Empty : new FileInfo(TabFolder).DirectoryName,
                      Filter = "Excel files (*.xlsx;*.xlsm)|*.xlsx;*.xlsm",
                      CheckFileExists = true
                  };

                  if (DialogService.ShowOpenFileDialog(this, dlgSettings) == true)
                  {
                      // Assigning through TmplSpreadFile derives a numbered NewSpreadFile when the
                      // name ends in digits.
                      TmplSpreadFile = dlgSettings.FileName;
                  }
              }));
            }
        }

        /// <summary>
        /// For selecting New Spreadsheet path
        /// </summary>
        private RelayCommand _selectNewSpreadCommand;
        public RelayCommand SelectNewSpreadCommand
        {
            get
            {
                return _selectNewSpreadCommand ?? (_selectNewSpreadCommand =
              new RelayCommand(() =>
              {
                  // CheckFileExists is false so a name that does not exist yet can be entered;
                  // only .xlsx is offered.
                  OpenFileDialogSettings dlgSettings = new OpenFileDialogSettings
                  {
                      Title = "Select New Spreadsheet",
                      InitialDirectory = string.IsNullOrEmpty(TabFolder) ? string.Empty : new FileInfo(TabFolder).DirectoryName,
                      Filter = "Excel files (*.xlsx)|*.xlsx",
                      CheckFileExists = false
                  };

                  if (DialogService.ShowOpenFileDialog(this, dlgSettings) == true)
                  {
                      NewSpreadFile = dlgSettings.FileName;
                  }
              }));
            }
        }


        private RelayCommand _showHelpCommand;
        /// <summary>
        /// Opens the help page only when the main view model exists and its help command can run.
        /// </summary>
        public RelayCommand ShowHelpCommand
        {
            get
            {
                return _showHelpCommand ?? (_showHelpCommand =
              new RelayCommand(() =>
              {

                  MainViewModel mvm = ViewModelLocator.Main;

                  if (mvm?.ShowHelpHtmlCommand.CanExecute(null) is true)
                  {
                      mvm.ShowHelpHtmlCommand.Execute("GAP Node IO Spreadsheet Utility.html");
                  }

              }));
            }
        }

        #endregion Commands

        #region Private



        /// <summary>
        /// Sets GapFile only when the .gap3 and .gap4 searches together return exactly one path;
        /// with none or several, the current GapFile stays. Callers reach this only after the
        /// folder has been found to exist.
        /// </summary>
        private void UpdateGapFile(string gapFolder)
        {
            IEnumerable<string> gapFiles = Directory.GetFiles(gapFolder, "*.gap3")
                .Union(
                Directory.GetFiles(gapFolder, "*.gap4")
            );

            if (gapFiles is not null && gapFiles.Count() == 1)
            {
                GapFile = gapFiles.First();
            }
        }

        /// <summary>
        /// Opening and closing a StreamReader on each file is the lock test: a file another program
        /// holds so it cannot be read throws, and any exception in this block maps to -2. A missing
        /// folder and a missing file both give -1.
        /// </summary>
        private static int ValidateTabLocation(string location)
        {
            // 0 success; - 1 file missing; -2 file locked,
            if (!Directory.Exists(location) is true)
            {
                return -1;
            }

            try
            {
                string tmp_itab = string.Format(CultureInfo.CurrentCulture, Path.Combine(location, "tmp_itab.txt"));
                string tmp_otab = string.Format(CultureInfo.CurrentCulture, Path.Combine(location, "tmp_otab.txt"));
                if (!File.Exists(tmp_itab) || !File.Exists(tmp_otab))
                {
                    return -1;
                }
                StreamReader sr1 = new StreamReader(tmp_itab);
                sr1.Close();
                StreamReader sr2 = new StreamReader(tmp_otab);
                sr2.Close();
            }
            catch
            {
                return -2;
            }
            return 0;
        }

        /// <summary>
        /// Each failing check sets IsBuildEnabled false and returns, in this order: folder flag and
        /// non-empty output path, tab files present, GAP file exists if set, template exists if
        /// set. A lock (-2) only shows a message and continues, so it does not block the build.
        /// Messages appear on every call, so editing any path can show them again.
        /// </summary>
        private void ValidateBuildEnable()
        {

            if (!IsTabFolderGood || NewSpreadFile.Length == 0)
            {
                IsBuildEnabled = false;
                return;
            }

            int result = ValidateTabLocation(TabFolder);

            if (result == -2)
            {
                ViewModelLocator.Main.ShowOKMessage("IO Update Error", "Location is valid, but either tmp_itab.txt or tmp_otab.txt is locked by another program.", EnLogLevel.Error, 10.0);
                IsBuildEnabled = true;
            }
            else if (result != 0)
            {
                ViewModelLocator.Main.ShowOKMessage("IO Update Error", "Either tmp_itab.txt or tmp_otab.txt do not exist.", EnLogLevel.Error, 10.0);
                IsBuildEnabled = false;
                return;
            }

            if (!string.IsNullOrEmpty(GapFile) && !File.Exists(GapFile))
            {
                ViewModelLocator.Main.ShowOKMessage("IO Update Error", "GAP file does not exist.", EnLogLevel.Error, 10.0);
                IsBuildEnabled = false;
                return;
            }

            if (TmplSpreadFile.Length > 0 && !File.Exists(TmplSpreadFile))
            {
                ViewModelLocator.Main.ShowOKMessage("IO Update Error", "Template spreadsheet file does not exist.", EnLogLevel.Error, 10.0);
                IsBuildEnabled = false;
                return;
            }

            IsBuildEnabled = true;
        }
        #endregion
    }
}
