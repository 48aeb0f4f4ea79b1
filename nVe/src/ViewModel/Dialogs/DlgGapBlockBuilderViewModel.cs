/*
 * Backs the dialog that turns a chosen CSV file into a GAP block file through the node data
 * service. Init reads which GAP SDKs are installed, enables the matching version options and
 * preselects GAP4 when it is available. Choosing a CSV enables building only when the file exists.
 * BuildCommand derives the output name, asks before overwriting and closes any open copy through
 * the native layer; CallBlockBuilder then runs the build on a worker task behind a status window
 * and reports the outcome on the UI thread. The setters keep IsSim/IsName and UseGap3/UseGap4 as
 * exclusive pairs.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using nVe.DataServices;
using nVe.Utils;

namespace nVe.ViewModel.Dialogs
{
    public class DlgGapBlockBuilderViewModel : NveVMBase, IModalDialogViewModel, INotifyPropertyChanged
    {
        #region - Private Variables -
        readonly IDialogService DialogService;
        private readonly INodeDataService NodeDataService;
        private string _windowTitle = "GAP Block Builder";
		private string _csvFile = String.Empty;
        /// <summary>
        /// Together with _useGap4 starting true, the state before Init is simulation mode with GAP4
        /// selected.
        /// </summary>
        private bool _isSim = true;
        private bool _isBuildEnabled;
        private bool _createChassis;
        private bool _isName;
        private bool _useGap3;
        private bool _gap3Enabled = true;
        private bool _useGap4 = true;
        private bool _gap4Enabled = true;
        private readonly string MessageBoxTitle = "Gap Block Builder";

        #endregion
        #region - CTor -
        public DlgGapBlockBuilderViewModel(INodeDataService nodeData,IDialogService dlgService)
        {
            DialogService = dlgService;
            NodeDataService = nodeData;
        }

		#endregion

		#region functions

		public void Init()
		{
			var vmMain = ViewModelLocator.Main;

			TransformScale = vmMain.TransformScale;
			DialogResult = null;

            // GetInstalledGaps reports the installed SDKs. For example, GapBoth enables both
            // options and selects GAP4, while Gap3 alone disables GAP4 and selects GAP3.
            VWF.InstalledGaps gaps;
            VWF.NativeMethodAccessors.GetInstalledGaps(out gaps);

            // User can override, but sim VWF's have both GAP3 and GAP4 Sdks installed
            // In that custom case we prefer GAP4, 
            Gap3Enabled = gaps == VWF.InstalledGaps.Gap3 || gaps == VWF.InstalledGaps.GapBoth;
            Gap4Enabled = gaps == VWF.InstalledGaps.Gap4 || gaps == VWF.InstalledGaps.GapBoth;

            // Selecting GAP3 through its setter also clears _useGap4, which starts true, so one
            // version ends up selected.
            if (Gap4Enabled)
                UseGap4 = true;
            else
                UseGap3 = true;
        }
        #endregion

        private RelayCommand _buildCommand;
        public RelayCommand BuildCommand
        {
            get
            {
                return _buildCommand
                  ?? (_buildCommand = new RelayCommand(() =>
                  {
                      var blockBuilderFile = "BlockBuilder";

                      // The output goes next to the CSV as BlockBuilder.102 plus a version suffix,
                      // and the CSV's own name is not used. For example, C:\data\in.csv with GAP4
                      // selected gives C:\data\BlockBuilder.102.GAP4.
                      FileInfo fInfo = new FileInfo(CsvFile);
                      string gapFile = fInfo.DirectoryName + "\\" + blockBuilderFile;
                      var vmMain = ViewModelLocator.Main;

                      // Write output to a new 102 file in the same folder as source .csv
                      gapFile += ".102";
                      if (UseGap3)
                          gapFile += ".GAP3";
                      else
                          gapFile += ".GAP4";

                      if (File.Exists(gapFile))
                      {
                          // Any answer but Yes cancels the build, including a null result when no
                          // main view model exists.
                          var dlgResult = vmMain?.ShowYesNoDialog(MessageBoxTitle, gapFile + " already exists. Overwrite?", DIALOG_ICON.Warn);
                          if (dlgResult != true)
                              return;
                      }

                      // Need to close the file if it is currently open in the 102/GapFilesTree
                      string gapFullPath;
                      // When CloseGap returns false, the string it returns through gapFullPath
                      // becomes the error dialog text and nothing is built.
                      if (!VWF.NativeMethodAccessors.CloseGap(gapFile, out gapFullPath))
                      {
                          vmMain?.ShowOkDialog("Build Failure", gapFullPath, DIALOG_ICON.Error);
                          return; // Gap file in use and cannot be closed so build will fail
                      }

                       // Run in another thread while reporting progress as "Please Wait ..."
                       CallBlockBuilder(CsvFile, gapFile, IsSim, CreateChassis, gapFile);

                  }));
            }
        }

        /// <summary>
        /// Shows the status window, runs GapBlockBuilder on a thread-pool task, then closes the
        /// window and reports through the synchronization context captured at the call. It must
        /// therefore be called from a thread that has one, such as the UI thread.
        /// </summary>
        private void CallBlockBuilder(string CsvFile, string gapFile, bool IsSim, bool CreateChassis, string fullGapFile)
        {

            var mvm = ViewModelLocator.Main;
            var cvm = mvm.CustomStatusViewModel;
            cvm.StatusMessage = "GAP Block Builder is running";
            cvm.WindowTitle = "Please Wait ...";
            mvm.RaiseCustomStatusShowEvent();

            // Remains the reported error text if GapBlockBuilder never assigns its out parameter,
            // for example when it throws, because the continuation runs whether or not the task
            // faulted.
            string errorMessage = "await failed";
            // Set by the error callback. A reported error has already been shown as a warning, so
            // the continuation then skips its own dialog.
            bool failed = false;
            System.Threading.Tasks.Task.Factory.StartNew(() => NodeDataService.GapBlockBuilder(CsvFile, gapFile, IsSim, CreateChassis, out errorMessage,
                    (error) =>
                    {
                        if (error!=null)
                        {
                            failed = true;
                            NveException.HandleWarningException(error);
                        }
                    }
                )
                )
                .ContinueWith(t =>
                {

                    // Close status window
                    mvm.RaiseCustomStatusCloseEvent(true);
                    // Past this point, an empty errorMessage from the builder means success and
                    // any other text is shown as the error.
                    if(failed)
                        return;

                    // Display success/failure message if no exception
                    if (!string.IsNullOrEmpty(errorMessage))
                        mvm.ShowOkDialog(MessageBoxTitle, errorMessage,DIALOG_ICON.Error);
                    else
                        mvm.ShowOkDialog(MessageBoxTitle, "Blocks built successfully in " + fullGapFile + " which is now open.", DIALOG_ICON.Info);

                    return;

                }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());

         
        }

        private RelayCommand _selectCsvFileCommand;
        public RelayCommand SelectCsvFileCommand
        {
            get
            {
                return _selectCsvFileCommand
                  ?? (_selectCsvFileCommand = new RelayCommand(() =>
                    {
                        // CheckFileExists limits the picker to existing files; InitialFolder is
                        // whatever the caller set, or null if it was never set.
                        var settings = new OpenFileDialogSettings
                        {
                            Title = "Select csv File",
                            InitialDirectory = InitialFolder,
                            Filter = "csv files (*.csv)|*.csv",
                            CheckFileExists = true
                        };


                        var result = DialogService.ShowOpenFileDialog(this, settings);
                        if (result == true)
                        { CsvFile = settings.FileName; }
                    }));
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
                      if (vmMain?.ShowHelpHtmlCommand.CanExecute(null) == true)
                      {
                          vmMain.ShowHelpHtmlCommand.Execute("GAP Block Builder.html");
                      }
                  }));
            }
        }

        /// <summary>
        /// Sets and gets the WindowTitle property.
        /// </summary>
        public string WindowTitle
        {
            get => _windowTitle;
            set { if (_windowTitle == value) return; _windowTitle = value; OnPropertyChanged("WindowTitle"); }
        }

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
        public string CsvFile
        {
            get => _csvFile;
            set
            {
                if (_csvFile == value) return;
                _csvFile = value;
                OnPropertyChanged("CsvFile");

                // Build is enabled only for a non-empty path to an existing file; an exception
                // during the check also disables it.
                if (string.IsNullOrEmpty(_csvFile))
                {
                    IsBuildEnabled = false;
                    return;
                }

                try
                {
                    if (File.Exists(_csvFile))
                    {
                        IsBuildEnabled = true;
                        return;
                    }
                }
                catch (Exception)
                {
                    IsBuildEnabled = false;
                    return;
                }
                IsBuildEnabled = false;
            }
        }

        public bool IsSim
        {
            get => _isSim;
            set
            {
                if (_isSim == value) return;
                _isSim = value;
                OnPropertyChanged("IsSim");
                // Keeps IsSim and IsName exclusive by clearing the other's backing field directly.
                // Setting either one to false leaves the other unchanged, so both can be false.
                if (_isSim)
                { _isName = false; }
            }
        }

        public bool CreateChassis
        {
            get => _createChassis;
            set
            {
                if (_createChassis == value) return;
                _createChassis = value;
                OnPropertyChanged("CreateChassis");
            }
        }

        public bool IsName
        {
            get => _isName;
            set
            {
                if (_isName == value) return;
                _isName = value;
                OnPropertyChanged("IsName");
                if (_isName)
                { _isSim = false; }
            }
        }

        /// <summary>
        /// Starting folder for the CSV picker; it is not assigned inside this class.
        /// </summary>
        public string InitialFolder { get; set; }

        public bool UseGap3
        {
            get => _useGap3;
            set
            {
                if (_useGap3 == value) return;

                _useGap3 = value;
                OnPropertyChanged("UseGap3");
                // Uses the same exclusive pattern as IsSim/IsName for the GAP version choice;
                // clearing UseGap3 does not select GAP4.
                if (_useGap3) _useGap4 = false;
            }
        }
        public bool Gap3Enabled
        {
            get => _gap3Enabled;
            set
            {
                if (_gap3Enabled == value) return;
                _gap3Enabled = value;
                OnPropertyChanged("Gap3Enabled");
            }
        }
        public bool UseGap4
        {
            get => _useGap4;
            set
            {
                if (_useGap4 == value) return;

                _useGap4 = value;
                OnPropertyChanged("UseGap4");
                // Mirror of UseGap3: selecting GAP4 clears GAP3's backing field, and setting it to
                // false leaves GAP3 unchanged.
                if (_useGap4) _useGap3 = false;
            }
        }
        public bool Gap4Enabled
        {
            get => _gap4Enabled;
            set
            {
                if (_gap4Enabled == value) return;
                _gap4Enabled = value;
                OnPropertyChanged("Gap4Enabled");
            }
        }


        #region - IModalDialogViewModel -
        private bool? dialogResult = null;
        public bool? DialogResult { get => dialogResult; private set => SetProperty(ref dialogResult, value); }

        #endregion

    }//End of class
}//End of namespace
