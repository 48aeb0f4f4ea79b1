/*
 * Lets the user view and change the I/O spreadsheet assigned to one project node, then save, load,
 * edit, validate or update it. Init clears the node, and the caller then sets Node. Setting Node
 * derives the config path, the stored relative spreadsheet name, its absolute path and a GAP
 * folder. The browse command replaces the absolute path and raises NewSpreadsheet. Save converts
 * the absolute path back to a name relative to the config file's folder, writes it into the node
 * and persists the node through the config data service. The other commands act on the absolute
 * path and report problems through dialogs on the main view model.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using nVe.DataServices;
using nVe.Utility;
using nVe.Utils;

using static VWF.NativeMethodAccessors;
using VWF;
using nVe.Views.Dialogs;

namespace nVe.ViewModel.Dialogs
{
    public class DlgSpreadsheetViewModel : NveVMBase, IModalDialogViewModel
    {
        /// <summary>
        /// Injected through the constructor. These services are used for file dialogs, for
        /// persisting and validating configuration, and for loading dynamic I/O data.
        /// </summary>
        private readonly IDialogService DialogService;

        private readonly IConfigDataService ConfigDataService;
        private readonly INodeDataService NodeDataService;

        RelayCommand _saveCommand;
        RelayCommand _startLoadCommand;
        RelayCommand _editCommand;
        RelayCommand _browseIOCommand;
        RelayCommand _utilityCommand;
        RelayCommand _validateCommand;
        RelayCommand _showHelpCommand;
        string _windowTitle = "I/O Spreadsheet";
        string _nodeConfigFile = string.Empty;
        string _nodeIOXls = string.Empty;
        string _nodeIOXlsFullPath = string.Empty;
        string _nodeGapFolder = string.Empty;
        bool? dialogResult;
        /// <summary>
        /// Init sets this to null, so the next Node assignment always runs the derivation, even
        /// when the same node object is given again.
        /// </summary>
        DataServices.NodeItem _node;
        /// <summary>
        /// True once browsing has picked a file other than the current one. Save clears it.
        /// </summary>
        bool _newSpreadsheet;
        string _statusMessage = string.Empty;

        #region Constructors

        public DlgSpreadsheetViewModel(IConfigDataService cfgDataService, INodeDataService nodeData, IDialogService dlgService)
        {
            DialogService = dlgService;
            NodeDataService = nodeData;
            ConfigDataService = cfgDataService;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Must run before Node is set for a new showing. It resets the node and the result and
        /// copies the main view model's scale.
        /// </summary>
        public void Init()
        {
            _node = null;
            MainViewModel vm = ViewModelLocator.Main;
            TransformScale = vm.TransformScale;
            DialogResult = null;
        }

        public bool? DialogResult
        {
            get { return dialogResult; }
            private set { SetProperty(ref dialogResult, value, nameof(DialogResult)); }
        }

        #endregion Methods

        #region Properties

        public string WindowTitle
        {
            get
            {
                return _windowTitle;
            }
            set
            {
                if (_windowTitle == value)
                    return;

                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        /// <summary>
        /// Null and the current node are ignored. A missing config file is reported but not fatal,
        /// because the paths are still derived from the config path string. For example, with XCfg
        /// "C:\P\N\cfg\n.cfg" and a stored name "..\io.xlsx", the absolute path becomes
        /// "C:\P\N\io.xlsx". FileInfo normalises the "..", and Path.Combine returns the stored name
        /// unchanged if it is already absolute.
        /// </summary>
        public DataServices.NodeItem Node
        {
            get
            {
                return _node;
            }
            set
            {
                if (value == null || _node == value)
                    return;

                _node = value;
                NodeConfigFile = _node.XCfg;
                FileInfo nodecfg = new FileInfo(NodeConfigFile);
                if (!nodecfg.Exists)
                {
                    ViewModelLocator.Main?.ShowOkDialog("Project Error", "Project is corrupted. \"" + NodeConfigFile + "\" does not exist. Rebuild the project", DIALOG_ICON.Error);
                }
                NodeIOXls = _node.GetNodeIOXls();
                if (string.IsNullOrEmpty(NodeIOXls))
                {
                    NodeIOXlsFullPath = "";
                }
                else
                {
                    FileInfo info = new FileInfo(Path.Combine(nodecfg.DirectoryName, NodeIOXls));
                    NodeIOXlsFullPath = info.FullName;
                }
                // The default GAP folder is the parent of the config file's folder, "C:\P\N" in
                // the example above, or null at a drive root. It is replaced only when NodeGAP
                // names a file that exists.
                NodeGapFolder = nodecfg.Directory.Parent?.FullName;
                if (_node.NodeGAP.Length > 0)
                {
                    var dll = new FileInfo(_node.NodeGAP);
                    if (dll.Exists)
                    {
                        NodeGapFolder = dll.DirectoryName;
                    }
                }

                // Raised last so that listeners of Node see all the derived paths already updated.
                OnPropertyChanged(nameof(Node));
            }
        }

        public string NodeConfigFile
        {
            get
            {
                return _nodeConfigFile;
            }
            set
            {
                if (_nodeConfigFile == value)
                    return;

                _nodeConfigFile = value;
                OnPropertyChanged(nameof(NodeConfigFile));
            }
        }

        public string NodeIOXls
        {
            get
            {
                return _nodeIOXls;
            }
            set
            {
                if (_nodeIOXls == value)
                    return;

                _nodeIOXls = value;
                OnPropertyChanged(nameof(NodeIOXls));
            }
        }

        public string NodeIOXlsFullPath
        {
            get
            {
                return _nodeIOXlsFullPath;
            }
            set
            {
                if (_nodeIOXlsFullPath == value)
                    return;

                _nodeIOXlsFullPath = value;
                OnPropertyChanged(nameof(NodeIOXlsFullPath));
            }
        }

        public string NodeGapFolder
        {
            get
            {
                return _nodeGapFolder;
            }
            set
            {
                if (_nodeGapFolder == value)
                    return;

                _nodeGapFolder = value;
                OnPropertyChanged(nameof(NodeGapFolder));
            }
        }

        public bool NewSpreadsheet
        {
            get
            {
                return _newSpreadsheet;
            }
            set
            {
                if (_newSpreadsheet == value)
                    return;

                _newSpreadsheet = value;
                OnPropertyChanged(nameof(NewSpreadsheet));
            }
        }

        public string StatusMessage
        {
            get
            {
                return _statusMessage;
            }
            set
            {
                if (_statusMessage == value)
                    return;

                _statusMessage = value;
                OnPropertyChanged(nameof(StatusMessage));
            }
        }
        #endregion Properties

        #region ICommands

        /// <summary>
        /// An empty absolute path clears the stored name. A missing file asks for confirmation, and
        /// answering No leaves everything unchanged. Otherwise the path is made relative to the
        /// config file's folder, with a trailing separator. A conversion failure or a missing
        /// config file blanks the name and raises a warning instead of aborting.
        /// </summary>
        public RelayCommand SaveCommand => _saveCommand ?? (_saveCommand = new RelayCommand(
            () =>
            {
                if (string.IsNullOrEmpty(NodeIOXlsFullPath))
                {
                    NodeIOXls = "";
                }
                else
                {
                    if (!File.Exists(NodeIOXlsFullPath))
                    {
                        if (!ViewModelLocator.Main.ShowYesNoDialog("File Error?", NodeIOXlsFullPath + " does not exist. Save anyway?", DIALOG_ICON.Default))
                        {
                            return;
                        }
                    }
                    FileInfo info = new FileInfo(NodeConfigFile);
                    if (info.Exists)
                    {
                        try
                        {
                            NodeIOXls = NetSimUtils.ConvertFullToRelative(NodeIOXlsFullPath, info.DirectoryName + "\\");
                        }
                        catch (Exception)
                        {
                            NodeIOXls = "";
                            NveException.HandleWarningException<NveException>(new NveException("\"" + NodeIOXlsFullPath + "\" is not in a path above the GAP dll. " +
                                    "Spreadsheet will be set to blank"), true);
                        }
                    }
                    else
                    {
                        NodeIOXls = "";
                        NveException.HandleWarningException<NveException>(new NveException("\"" + NodeConfigFile + "\" is not a valid GAP node configuration file. " +
                                "You should never get here!"), true);
                    }
                }
                // Writes directly to _node, so Node must have been set, or this line throws.
                _node.SetNodeIOXls(NodeIOXls);
                // Persistence errors arrive through the callback and are handled there, not thrown
                // here.
                ConfigDataService.UpdateNode(Node, (NveException error) =>
                {
                    if (error != null)
                    {
                        NveException.HandleCfgDataException(error, true);
                    }
                });
                // Cleared once the update has been requested, whatever the callback reports.
                NewSpreadsheet = false;
            }));
        /// <summary>
        /// Shows the loading status before handing off to the main view model's load command,
        /// passing this dialog as the parameter. The command is enabled only while a project is
        /// loaded.
        /// </summary>
        public RelayCommand StartLoadCommand => _startLoadCommand ?? (_startLoadCommand = new RelayCommand(
            () =>
            {
                StatusMessage = "Spreadsheet is loading";
                MainViewModel mainVM = ViewModelLocator.Main;
                if (mainVM.LoadDynIOCommand.CanExecute(this))
                {
                    mainVM.LoadDynIOCommand.Execute(this);
                }
            },
            () =>
            {
                if (!ViewModelLocator.Main.IsProjectLoaded)
                {
                    return false;
                }
                return true;
            }));

        /// <summary>
        /// A false from CanSpreadsheetLoad stops the load with an error. A null main view model
        /// makes the comparison false, so the load proceeds. The returned value turns false only if
        /// LoadDIO invokes its callback with an error before it returns, because the lambda writes
        /// the captured local.
        /// </summary>
        public bool LoadCommand()
        {
            bool returnValue = true;
            if (ViewModelLocator.Main?.CanSpreadsheetLoad(this.NodeIOXlsFullPath, this.Node.NodeName) == false)
            {
                NveException.HandleNodeDataException<NveException>(new NveException("Couldn't open the spreadsheet"), true);
                return false;
            }
            NodeDataService.LoadDIO(Node.NodeID, NodeIOXlsFullPath, (NveException error) =>
            {
                if (error != null)
                {
                    NveException.HandleNodeDataException<NveException>(error, true);
                    returnValue = false;
                }
            });

            return returnValue;
        }

        /// <summary>
        /// Opens the file through Process.Start only when it exists. Any exception from starting it
        /// is turned into an error dialog instead of escaping the command.
        /// </summary>
        public RelayCommand EditCommand => _editCommand ?? (_editCommand = new RelayCommand(
            () =>
            {
                MainViewModel mvm = ViewModelLocator.Main;
                if (File.Exists(NodeIOXlsFullPath))
                {
                    try
                    {
                        Process.Start(NodeIOXlsFullPath);
                    }
                    catch
                    {
                        mvm?.ShowOkDialog("Error editing file", NodeIOXlsFullPath + " could not be opened. Verfiy Microsoft Excel is installed?", DIALOG_ICON.Error);
                    }
                }
                else
                {
                    mvm?.ShowOkDialog("Error editing file", NodeIOXlsFullPath + " does not exists", DIALOG_ICON.Error);
                }
            }));
        /// <summary>
        /// The dialog starts in the current spreadsheet's folder when that file exists. Otherwise
        /// it walks up from the config file path, so "C:\P\N\cfg\n.cfg" gives "C:\P". If a parent
        /// is missing, the exception is swallowed and the start location stays the raw path.
        /// </summary>
        public RelayCommand BrowseIOCommand => _browseIOCommand ?? (_browseIOCommand = new RelayCommand(
            () =>
            {
                // attempt to guess location of xls file if not currently set in cfg
                string defaultLocation = NodeIOXlsFullPath;
                if (File.Exists(NodeIOXlsFullPath))
                {
                    defaultLocation = Path.GetDirectoryName(NodeIOXlsFullPath);
                }
                else
                {
                    try
                    {
                        DirectoryInfo info = new DirectoryInfo(NodeConfigFile);
                        defaultLocation = info.Parent.Parent.Parent.FullName;
                    }
                    catch { }
                }

                // Offers only .xlsx files, and CheckFileExists has the dialog reject typed names
                // of files that do not exist.
                OpenFileDialogSettings openFileDialogSettings = new OpenFileDialogSettings
                {
                    Title = "Select IO Spreadsheet",
                    InitialDirectory = defaultLocation,
                    Filter = "IO Spreadsheet (*.xlsx)|*.xlsx",
                    CheckFileExists = true
                };
                bool? result = DialogService.ShowOpenFileDialog(this, openFileDialogSettings);

                // NewSpreadsheet is raised only when a different file is chosen. Choosing the same
                // file still reassigns the path, which makes no change.
                if (result == true)
                {
                    if (NodeIOXlsFullPath != openFileDialogSettings.FileName)
                    {
                        NewSpreadsheet = true;
                    }
                    NodeIOXlsFullPath = openFileDialogSettings.FileName;
                }
            }));

        /// <summary>
        /// Refuses to run when no GAP installation is detected. Otherwise it prepares the shared
        /// I/O update view model and shows it as a child dialog of this one.
        /// </summary>
        public RelayCommand UtilityCommand => _utilityCommand ?? (_utilityCommand = new RelayCommand(
            () =>
            {
                InstalledGaps installedGaps;
                GetInstalledGaps(out installedGaps);
                if (installedGaps == InstalledGaps.None)
                {
                    ViewModelLocator.Main?.ShowOkDialog("Spreadsheet Update", "GAP not installed. This utility cannot run.", DIALOG_ICON.Error);
                }
                else
                {
                    DlgIOUpdateViewModel vm = ViewModelLocator.DlgIOUpdate;
                    vm.Init();

                    // FileInfo throws on an empty or invalid path. That skips the TabFolder and
                    // template assignments, but the exception is swallowed so the update dialog
                    // still opens.
                    try
                    {
                        FileInfo finfo = new FileInfo(this.NodeIOXlsFullPath);
                        vm.TabFolder = this.NodeGapFolder;
                        if (finfo.Exists)
                        {
                            vm.TmplSpreadFile = this.NodeIOXlsFullPath;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    DialogService.ShowDialog<DlgIOUpdateView>(this, vm);
                }
            }));

        /// <summary>
        /// Requires the spreadsheet to exist. The log file is written beside it as
        /// dynamicIoLog.txt. On success the user is offered the log, and on failure the error
        /// callback decides the dialog.
        /// </summary>
        public RelayCommand ValidateCommand => _validateCommand ?? (_validateCommand = new RelayCommand(
            () =>
            {
                MainViewModel mvm = ViewModelLocator.Main;
                if (!File.Exists(this.NodeIOXlsFullPath))
                {
                    mvm?.ShowOkDialog("Validation Error", this.NodeIOXlsFullPath + " does not exist", DIALOG_ICON.Error);
                }
                else
                {
                    FileInfo finfo = new FileInfo(this.NodeIOXlsFullPath);

                    string logfile = finfo.DirectoryName + "\\dynamicIoLog.txt";
                    bool showLogFileMessage = false;
                    bool isWarning = false;

                    string title = "Spreadsheet Validation";
                    // The out flags are captured locals, so the callback reads whatever values the
                    // service has assigned to them by the time it runs.
                    if (ConfigDataService.ValidateIoSpreadsheet(logfile, this.NodeIOXlsFullPath, out showLogFileMessage, out isWarning,
                        (NveException error) =>
                        {
                            if (error != null)
                            {
                                DIALOG_ICON icon = DIALOG_ICON.Error;
                                if (isWarning)
                                {
                                    icon = DIALOG_ICON.Warn;
                                }

                                // Only when the service says the log is relevant is the user
                                // offered the log. The icon is Warn when isWarning is set and
                                // Error otherwise.
                                if (showLogFileMessage)
                                {
                                    if (mvm.ShowYesNoDialog(title, error.Message + ". Refer to " + logfile + " for details. Would you like to open it?", icon))
                                    {
                                        Process.Start(logfile);
                                    }
                                }
                                else
                                {
                                    // This branch shows the Error icon whatever isWarning holds.
                                    mvm.ShowOkDialog(title, error.Message + ".", DIALOG_ICON.Error);
                                }
                            }
                        }
                        ))
                    {
                        if (mvm.ShowYesNoDialog(title, "Spreadsheets validated. Refer to " + logfile + " for details. Would you like to open it?", DIALOG_ICON.Info))
                        {
                            Process.Start(logfile);
                        }
                    }
                }
            }));

        /// <summary>
        /// Opens the spreadsheet help page through the main view model's help command, only when
        /// the main view model exists and the command can execute.
        /// </summary>
        public RelayCommand ShowHelpCommand => _showHelpCommand ?? (_showHelpCommand = new RelayCommand(
            () =>
            {
                MainViewModel mvm = ViewModelLocator.Main;
                if (mvm?.ShowHelpHtmlCommand.CanExecute(null) == true)
                {
                    mvm.ShowHelpHtmlCommand.Execute("GAP Node IO Spreadsheet.html");
                }
            }));
        #endregion

    }
}
