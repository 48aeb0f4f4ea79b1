/*
 * Edits the properties of one project node in a modal dialog. A NodeItem given to the Node setter
 * is copied into bindable properties, the user changes them through the view, and save() writes
 * them back onto that same NodeItem. Init must run before each showing: it clears the held node so
 * that assigning even the same node again reloads every field, and it resets DialogResult to null.
 * The browse commands pick files through the injected dialog service and store their paths
 * relative to the folder of the node's config file. The two validate commands pass the EGD
 * spreadsheet to the config data service and report through the main view model's OK dialogs,
 * while Save and Cancel end the dialog by setting DialogResult to true or false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using nVe.DataServices; 
using nVe.Utility;
using VWF.VWF_Common;

namespace nVe.ViewModel.Dialogs
{
    /// <summary>
    /// Modal dialog view model. DialogResult stays null while the dialog is open and becomes true
    /// through save() or false through Cancel; MvvmDialogs hands that value back to whoever opened
    /// the dialog.
    /// </summary>
    public class DlgNodePropertiesViewModel : NveVMBase, IModalDialogViewModel
    {
        //injected services 
        private readonly IDialogService DialogService;
        /// <summary>
        /// Used by both validate commands and, in the constructor, to fill IPAddresses.
        /// </summary>
        private readonly IConfigDataService ConfigDataService;

        //returned variables/properties
        private bool? dialogResult;

        //commands
        private RelayCommand _saveCommand;
        /// <summary>
        /// Each command field is created the first time its property is read and is reused
        /// afterwards, so the view binds to one instance per command.
        /// </summary>
        private RelayCommand _cancelCommand;
        private RelayCommand _browseDllCommand;
        private RelayCommand _browseEgdDefinitionCommand;
        private RelayCommand _validateEgdMDefinitionCommand;
        private RelayCommand _validateEgdCDefinitionCommand;
        private RelayCommand _browseIOXlsCommand;
        private RelayCommand _browseModelExeCommand;
        private RelayCommand _showHelpCommand;

        /// <summary>
        /// Both services are stored before the null check, so a null config service still leaves
        /// the dialog service usable and only the IP list is skipped.
        /// </summary>
        public DlgNodePropertiesViewModel(IConfigDataService cfgDataService, IDialogService dlgService)
        {
            this.DialogService = dlgService;
            this.ConfigDataService = cfgDataService;

            // Clearing first keeps the list limited to what the service reports below.
            this.IPAddresses.Clear();

            IConfigDataService cfgService = cfgDataService;
            if (cfgService == null)
            {
                return;
            }

            // The addresses are appended in the order the service returns them. The list is not
            // refreshed later, so it shows the addresses that were available when this view model
            // was built.
            List<string> ipAddrs = cfgService.GetAvailableIPs().ToList();
            ipAddrs.ForEach(this.IPAddresses.Add);
        }

        /// <summary>
        /// Prepares the view model for another showing and must run before Node is assigned. The
        /// Node setter ignores a reference equal to the held one and also rejects null, so _node is
        /// cleared here directly. The next assignment, even of the same node, then reloads every
        /// field and drops edits left over from a cancelled showing.
        /// </summary>
        public void Init()
        {
            this._node = null;
            // Display settings are copied from the main view model at this moment and are not
            // tracked afterwards, so a later change in the main window needs another Init.
            var viewmodel = ViewModelLocator.Main;
            this.IsAdvancedMenuChecked = viewmodel.AdvancedMenuChecked;
            this.IsLoaded = viewmodel.IsProjectLoadedOrLoading();
            this.TransformScale = viewmodel.TransformScale;
            // Null means the dialog is open with no answer yet. This clears a true or false left
            // behind by an earlier Save or Cancel.
            this.DialogResult = null;
        }

        /// <summary>
        /// Only this class sets the result: save() sets true after a complete write-back, and
        /// Cancel sets false.
        /// </summary>
        public bool? DialogResult
        {
            get => this.dialogResult;
            private set => base.SetProperty(ref this.dialogResult, value, "DialogResult");
        }

        #region Commands
        /// <summary>
        /// save() can return without setting DialogResult, for example after a No answer or a
        /// duplicate name. In that case the dialog stays open.
        /// </summary>
        public RelayCommand SaveCommand => _saveCommand ?? (_saveCommand = new RelayCommand(save));
        
        
        /// <summary>
        /// Cancel writes nothing back to the node, so the edited values are simply dropped. The
        /// explicit notification after the assignment is raised even when DialogResult was already
        /// false.
        /// </summary>
        public RelayCommand CancelCommand => this._cancelCommand ?? (this._cancelCommand = new RelayCommand(() =>
                                                 {
                                                     this.DialogResult = false;
                                                     base.OnPropertyChanged("DialogResult");
                                                 }));
        
        /// <summary>
        /// Lets the user pick a DLL but keeps only its file name. The file must sit directly in the
        /// folder that holds the node config file. For example, with NodeConfigFile
        /// C:\p\n1\node.xcfg, choosing C:\p\n1\sim.dll gives NodeDll "sim.dll", while
        /// C:\p\lib\sim.dll is rejected with an error.
        /// </summary>
        public RelayCommand BrowseDllCommand => this._browseDllCommand ?? (this._browseDllCommand = new RelayCommand(() =>
                                                    {
                                                        // A DirectoryInfo over the config file path is used
                                                        // only for its Parent, which is the folder
                                                        // containing that file.
                                                        var dirInfo = new DirectoryInfo(this.NodeConfigFile);

                                                        // The filter can be switched to all files, but the
                                                        // folder rule below still applies to whatever is
                                                        // chosen.
                                                        var ofdNodeDll = new OpenFileDialogSettings
                                                            {
                                                                Title = "Select DLL",
                                                                InitialDirectory = dirInfo.Parent.FullName,
                                                                Filter = "DLL Files|*.dll|All Files (*.*)|*.*",
                                                                CheckFileExists = true
                                                            };

                                                        // A cancelled or closed dialog returns false or
                                                        // null. Both end the command without touching
                                                        // NodeDll.
                                                        if (!this.DialogService.ShowOpenFileDialog(this, ofdNodeDll)
                                                                .GetValueOrDefault())
                                                        {
                                                            return;
                                                        }

                                                        var newDlg = new DirectoryInfo(ofdNodeDll.FileName);

                                                        // The folder names are compared ignoring case under
                                                        // the current culture. A chosen file with no parent
                                                        // gives a null name, which compares as different and
                                                        // also shows the error.
                                                        if (string.Compare(dirInfo.Parent.FullName, newDlg.Parent?.FullName,
                                                                           StringComparison.CurrentCultureIgnoreCase) != 0)
                                                        {
                                                            ViewModelLocator.Main?.ShowOkDialog("Error",
                                                                                                "New dll must be in the same folder as the existing dll",
                                                                                                DIALOG_ICON.Error);
                                                            return;
                                                        }
                                                        var newdll = new FileInfo(ofdNodeDll.FileName);

                                                        // Only the bare file name is stored; its folder is
                                                        // implied by the check above.
                                                        this.NodeDll = newdll.Name;
                                                    }));
        
        /// <summary>
        /// Picks the EGD definition spreadsheet and keeps it both as a full path and as a path
        /// relative to the config folder.
        /// </summary>
        public RelayCommand BrowseEgdDefinitionCommand => this._browseEgdDefinitionCommand ?? (this._browseEgdDefinitionCommand = new RelayCommand(() =>
                                                               {
                                                                   var initialPath = this.NodeEgdDefinitionFullPath;
                                                                   // The dialog starts in the folder of the current
                                                                   // spreadsheet when that file exists. Otherwise it
                                                                   // starts three levels above the config file, so
                                                                   // C:\a\b\c\node.xcfg gives C:\a.
                                                                   if (File.Exists(this.NodeEgdDefinitionFullPath))
                                                                   {
                                                                       initialPath = Path.GetDirectoryName(this.NodeEgdDefinitionFullPath);
                                                                   }
                                                                   else
                                                                   {
                                                                       try
                                                                       {
                                                                           DirectoryInfo dirinfo =
                                                                               new DirectoryInfo(this.NodeConfigFile);
                                                                           initialPath = dirinfo.Parent.Parent.Parent.FullName;
                                                                       }
                                                                       catch { }
                                                                   }

                                                                   // Only .xlsx files are listed, and CheckFileExists
                                                                   // makes the dialog refuse a typed name that does not
                                                                   // exist.
                                                                   var ofdSpreadsheet = new OpenFileDialogSettings
                                                                       {
                                                                           Title = "Select EGD Definition Spreadsheet",
                                                                           InitialDirectory = initialPath,
                                                                           Filter = "Spreadsheet (*.xlsx)|*.xlsx",
                                                                           CheckFileExists = true
                                                                       };

                                                                   var result = this.DialogService.ShowOpenFileDialog(
                                                                       this, ofdSpreadsheet);

                                                                   // Only a true result changes anything; false or null
                                                                   // leaves both paths as they were.
                                                                   if (result.GetValueOrDefault())
                                                                   {
                                                                      // Assigning the full path already derives
                                                                      // NodeEgdDefinition in its setter. However, the
                                                                      // setter returns early when the same file is chosen
                                                                      // again, so the relative path is computed once more
                                                                      // here in every case.
                                                                      this.NodeEgdDefinitionFullPath = ofdSpreadsheet.FileName;
                                                                      var cfgFileInfo = new FileInfo(this.NodeConfigFile);
                                                                      // The base passed for the conversion is the config
                                                                      // file's folder with a trailing backslash.
                                                                      this.NodeEgdDefinition = NetSimUtils.ConvertFullToRelative(NodeEgdDefinitionFullPath, cfgFileInfo.DirectoryName + "\\");
                                                                   }

                                                               }));

        /// <summary>
        /// Validates the stored relative NodeEgdDefinition against NodeConfigFolder and
        /// NodeModelNumber. The relative value is the one save() writes, so the check covers what
        /// would be saved. The result arrives through the callback: a non-null error shows its
        /// Message in an error box, and null shows a success box.
        /// </summary>
        public RelayCommand ValidateEgdMDefinitionCommand => this._validateEgdMDefinitionCommand ?? (this._validateEgdMDefinitionCommand = new RelayCommand(() => {
                                                        int modelNumber = this.NodeModelNumber;
                                                        ConfigDataService.ValidateEgdMSpreadsheet(this.NodeEgdDefinition, this.NodeConfigFolder, this.NodeModelNumber, error =>
                                                        {
                                                            // The main view model is fetched inside the
                                                            // callback. If it is null, no message appears at
                                                            // all.
                                                            MainViewModel viewmodel = ViewModelLocator.Main;
                                                            if (error != null)
                                                            {
                                                                viewmodel?.ShowOkDialog("EGD Definition File Validation",$"Validation failed. Details: {error.Message}.", DIALOG_ICON.Error);

                                                            }
                                                            else
                                                            {
                                                                viewmodel?.ShowOkDialog("EGD Definition File Validation","Validated!", DIALOG_ICON.Info);
                                                            }
                                                        });
                                                    }));

        /// <summary>
        /// Works like the model variant but passes no model number, and calls
        /// ValidateEgdCSpreadsheet instead.
        /// </summary>
        public RelayCommand ValidateEgdCDefinitionCommand => this._validateEgdCDefinitionCommand ?? (this._validateEgdCDefinitionCommand = new RelayCommand(() => {
                                                                     int modelNumber = this.NodeModelNumber;
                                                                     ConfigDataService.ValidateEgdCSpreadsheet(this.NodeEgdDefinition, this.NodeConfigFolder,  error =>
                                                                 {
                                                                     MainViewModel viewmodel = ViewModelLocator.Main;
                                                                     if (error != null)
                                                                     {
                                                                         viewmodel?.ShowOkDialog("EGD Definition File Validation",
                                                                                                 $"Validation failed. Details: {error.Message}.",
                                                                                                 DIALOG_ICON.Error);
                                                                     }
                                                                     else
                                                                     {
                                                                         viewmodel?.ShowOkDialog("EGD Definition File Validation",  "Validated!", DIALOG_ICON.Info);
                                                                     }
                                                                 });
                                                             }));

        /// <summary>
        /// Mirrors BrowseEgdDefinitionCommand for the IO spreadsheet. It uses the same
        /// starting-folder rule, the same .xlsx filter and the same double derivation, here of
        /// NodeIOXls.
        /// </summary>
        public RelayCommand BrowseIOXlsCommand => this._browseIOXlsCommand ?? (this._browseIOXlsCommand = new RelayCommand(() =>
                                                                                              {
                                                                                                  var initialPath = this.NodeIOXlsFullPath;
                                                                                                  if (File.Exists(this.NodeIOXlsFullPath))
                                                                                                  {
                                                                                                      initialPath = Path.GetDirectoryName(this.NodeIOXlsFullPath);
                                                                                                  }
                                                                                                  else
                                                                                                  {
                                                                                                      try
                                                                                                      {
                                                                                                          DirectoryInfo dirinfo =
                                                                                                              new DirectoryInfo(this.NodeConfigFile);
                                                                                                          // The folder three levels above the config file is
                                                                                                          // used. Any exception is swallowed, and the stored
                                                                                                          // full path stays as the initial directory.
                                                                                                          initialPath = dirinfo.Parent.Parent.Parent.FullName;
                                                                                                      }
                                                                                                      catch { }
                                                                                                  }

                                                                                                  var ofdSpreadsheet = new OpenFileDialogSettings
                                                                                                      {
                                                                                                          Title = "Select IO Spreadsheet",
                                                                                                          InitialDirectory = initialPath,
                                                                                                          Filter = "IO Spreadsheet (*.xlsx)|*.xlsx",
                                                                                                          CheckFileExists = true
                                                                                                      };

                                                                                                  var result = this.DialogService.ShowOpenFileDialog(
                                                                                                      this, ofdSpreadsheet);

                                                                                                  if (result.GetValueOrDefault())
                                                                                                   {
                                                                                                       // The setter derives NodeIOXls, but it skips that
                                                                                                       // step when the same file is picked again; the next
                                                                                                       // two lines cover that case.
                                                                                                       this.NodeIOXlsFullPath = ofdSpreadsheet.FileName;
                                                                                                       var cfgFileInfo = new FileInfo(this.NodeConfigFile);
                                                                                                       this.NodeIOXls = NetSimUtils.ConvertFullToRelative(NodeIOXlsFullPath, cfgFileInfo.DirectoryName + "\\");
                                                                                                   }
                                                                                              }));

        /// <summary>
        /// Follows the same rule as the DLL browse: the executable must lie in the config file's
        /// folder, and only its file name is stored in NodeModelExe. This command does not tick
        /// IsSpecifyProgramChecked, so NodeManualStart is left as it was.
        /// </summary>
        public RelayCommand BrowseModelExeCommand => this._browseModelExeCommand ?? (this._browseModelExeCommand = new RelayCommand(() =>
                                                                                         {
                                                                                             var dirInfo = new DirectoryInfo(this.NodeConfigFile);

                                                                                             var ofdModelExe = new OpenFileDialogSettings
                                                                                                 {
                                                                                                     Title = "Select Model .exe",
                                                                                                     InitialDirectory = dirInfo.Parent.FullName,
                                                                                                     Filter =
                                                                                                         "EXE Files|*.exe|All Files (*.*)|*.*",
                                                                                                     CheckFileExists = true
                                                                                                 };

                                                                                             if (!this.DialogService.ShowOpenFileDialog(this, ofdModelExe)
                                                                                                      .GetValueOrDefault())
                                                                                             {
                                                                                                 return;
                                                                                             }

                                                                                             var newExe =
                                                                                                 new DirectoryInfo(ofdModelExe.FileName);

                                                                                             // String.Equals against a null parent name returns
                                                                                             // false, so a file without a parent is rejected.
                                                                                             if (!dirInfo.Parent.FullName.Equals(newExe.Parent?.FullName,
                                                                                                                                 StringComparison.CurrentCultureIgnoreCase))
                                                                                             {
                                                                                                 ViewModelLocator.Main?.ShowOkDialog("Error",
                                                                                                                                     "New exe must be in the same folder as the existing exe",
                                                                                                                                     DIALOG_ICON.Error);
                                                                                                 return;
                                                                                             }
                                                                                             var newdll = new FileInfo(ofdModelExe.FileName);

                                                                                             this.NodeModelExe = newdll.Name;
                                                                                         }));
        
        /// <summary>
        /// Opens the help page that matches the node type through the main view model. Each listed
        /// type passes its own HTML page name to ShowHelpHtmlCommand, and any other type opens the
        /// general help. Node must be set, because its NodeType is read first.
        /// </summary>
        public RelayCommand ShowHelpCommand => this._showHelpCommand ?? (this._showHelpCommand = new RelayCommand(() =>
                                                                                {
                                                                                    var viewModel = ViewModelLocator.Main;

                                                                                    
                                                                                    switch (this.Node.NodeType)
                                                                                    {
                                                                                        case EvwNodeType.evnEGDCONTROL:

                                                                                            // CanExecute is asked with null while Execute
                                                                                            // receives the page name. A missing main view model
                                                                                            // skips the help without any message.
                                                                                            if (viewModel?.ShowHelpHtmlCommand.CanExecute(null) == true)
                                                                                            {
                                                                                                viewModel.ShowHelpHtmlCommand.Execute("EGD Control Node Properties.html");
                                                                                            }
                                                                                            break;

                                                                                        case EvwNodeType.evnEGDMODEL:
                                                                                            if (viewModel?.ShowHelpHtmlCommand.CanExecute(null) == true)
                                                                                            {
                                                                                                viewModel.ShowHelpHtmlCommand.Execute("EGD Model Node Properties.html");
                                                                                            }
                                                                                            break;
                                                                                              
                                                                                        case EvwNodeType.evnMODELEDITOR:
                                                                                             if (viewModel?.ShowHelpHtmlCommand.CanExecute(null) == true)
                                                                                             {
                                                                                                 viewModel.ShowHelpHtmlCommand.Execute("GAP Node Properties.html");
                                                                                             }
                                                                                             break;

                                                                                        case EvwNodeType.evnOBTANIX:
                                                                                             if (viewModel?.ShowHelpHtmlCommand.CanExecute(null) == true)
                                                                                             {
                                                                                                 viewModel.ShowHelpHtmlCommand.Execute("Obtanix Model Node Properties.html");
                                                                                             }
                                                                                             break;

                                                                                        case EvwNodeType.evnEXTERNAL_MODEL:
                                                                                             if (viewModel?.ShowHelpHtmlCommand.CanExecute(null) == true)
                                                                                             {
                                                                                                 viewModel.ShowHelpHtmlCommand.Execute("External Model Node Properties.html");
                                                                                             }
                                                                                             break;

                                                                                        case EvwNodeType.evnUSERDEFINED:
                                                                                             if (viewModel?.ShowHelpHtmlCommand.CanExecute(null) == true)
                                                                                             {
                                                                                                 viewModel.ShowHelpHtmlCommand.Execute("User Control Node Properties.html");
                                                                                             }
                                                                                             break;

                                                                                        // Types without a page of their own fall back to the
                                                                                        // general help command, which is called with no
                                                                                        // argument.
                                                                                        default:
                                                                                            if (viewModel?.ShowHelpCommand.CanExecute(null) == true)
                                                                                            {
                                                                                                viewModel.ShowHelpCommand.Execute(null);
                                                                                            }
                                                                                            break;
                                                                                    }
                                                                                }));
        #endregion

        #region Properties
        /// <summary>
        /// The title shown by the view. The caller may replace it, and the setter notifies only on
        /// a real change.
        /// </summary>
        private string _windowTitle = "Node Properties";
        public string WindowTitle
        {
            get => this._windowTitle;

            set
            {
                if (this._windowTitle == value)
                {
                    return;
                }

                this._windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        /// <summary>
        /// The node being edited. Edits go to the separate properties below and reach this object
        /// only in save(), so a cancelled dialog leaves it untouched.
        /// </summary>
        private NodeItem _node;
        /// <summary>
        /// Loads every editable value from the node. Null and the same reference are ignored, which
        /// is why Init clears _node first.
        /// </summary>
        public NodeItem Node
        {
            get => this._node;

            set
            {
                if (value == null)
                {
                    return;
                }

                if (this._node == value)
                {
                    return;
                }

                this._node = value;

                //initially want to set to whatever is in the node itself. if changes are not saved then revert back
                this.NodeName = this._node.NodeName;
                this.Description = this._node.Description;
                // NodeConfigFile must be set before the full paths below, because the full-path
                // setters derive relative names from it.
                this.NodeConfigFile = this._node.XCfg;

                this.NodeID = this._node.NodeID;
                // NodeIPs is set before NodeSpecifyIP. Turning NodeSpecifyIP off would clear
                // NodeIPs, but here it is off only when NodeIPs is already empty, so nothing is
                // lost.
                this.NodeIPs = this._node.GetNodeIPs();
                this.NodeSpecifyIP = !string.IsNullOrEmpty(this._nodeIPs);
                this.NodeStartupArgs = this._node.StartupArgs;
                // The settings are replaced, not merged. The shared collection is cleared and
                // refilled with the node's entries, so bound views keep the same instance.
                this.NodeStartupSettings.Clear();
                this._node.GetStartupSettings().ToList().ForEach(NodeStartupSettings.Add);
                this.NodeDll = this._node.GetNodeDll();
                this.NodeIOXls = this._node.GetNodeIOXls();
                this.NodeEgdDefinition = this._node.GetNodeEgdDefinition();
                this.NodeStartComs = this._node.GetNodeStartComs();
                this.NodeDisableGapVars = this._node.GetNodeDisableGapVars();
                this.NodeIP = this._node.GetNodeIP();
                this.NodeRate = this._node.GetNodeRate();
                this.NodeModelNumber = this._node.GetNodeModelNumber();
                this.NodeConsTimeout = this._node.GetNodeConsTimeout();
                this.NodeProdID = this._node.GetNodeProdID();
                this.NodeConsID = this._node.GetNodeConsID();
                this.NodeModelIP = this._node.GetNodeModelIP();
                this.NodeControlIP = this._node.GetNodeControlIP();
                this.NodeTimeSync = this._node.GetNodeTimeSync();

                // NodeConfigFolder is the config file's directory. It is the base for the full
                // paths below and for both validate commands.
                FileInfo fileInfo = new FileInfo(NodeConfigFile);
                NodeConfigFolder = fileInfo.DirectoryName;

                if (string.IsNullOrEmpty(NodeIOXls))
                {
                    NodeIOXlsFullPath = string.Empty;
                }
                else
                {
                    // Path.Combine followed by FileInfo.FullName resolves the stored relative
                    // name. For example, folder C:\p\n1 with "..\io.xlsx" gives C:\p\io.xlsx, and
                    // a rooted stored name is kept as given. Assigning the full path then
                    // recomputes NodeIOXls through its setter.
                    FileInfo iofilenodeInfo = new FileInfo(System.IO.Path.Combine(NodeConfigFolder, NodeIOXls));
                    NodeIOXlsFullPath = iofilenodeInfo.FullName;
                }

                // An empty stored name gives an empty full path, which the setter turns back into
                // an empty relative name.
                if (string.IsNullOrEmpty(NodeEgdDefinition))
                {
                    NodeEgdDefinitionFullPath = string.Empty;
                }
                else
                {
                    FileInfo egdfilenodeInfo = new FileInfo(System.IO.Path.Combine(NodeConfigFolder, NodeEgdDefinition));
                    NodeEgdDefinitionFullPath = egdfilenodeInfo.FullName;
                }
                
                this.NodeModelExe = this._node.GetNodeModelExe();
                this.NodeModelExeArguments = this._node.GetNodeModelExeArguments();
                // The program box is ticked when an executable is stored. Its setter flips
                // NodeManualStart, so the node's own manual-start value is read on the next line
                // to override that side effect.
                this.IsSpecifyProgramChecked = !string.IsNullOrEmpty(this.NodeModelExe);
                this.NodeManualStart = this._node.GetNodeManualStart();
                // The stored EGD name is read again so that the raw value from the node replaces
                // the one the full-path setter derived above. NodeIOXls keeps its derived form.
                this.NodeEgdDefinition = this._node.GetNodeEgdDefinition();
                

                // Raised last, after every field has been loaded.
                OnPropertyChanged(nameof(Node));
            }
        }

        /// <summary>
        /// One instance lasts for the dialog's lifetime; the Node setter clears and refills it.
        /// </summary>
        public ObservableCollection<NodeSetting> NodeStartupSettings { get; } =
            new ObservableCollection<NodeSetting>();

        private string _nodeName = string.Empty;
        /// <summary>
        /// save() compares this name against the other project nodes, ignoring case, before writing
        /// anything back.
        /// </summary>
        public string NodeName
        {
            get => this._nodeName;
            set
            {
                if (this._nodeName == value)
                {
                    return;
                }

                this._nodeName = value;
                OnPropertyChanged(nameof(NodeName));
            }
        }

        private string _description = string.Empty;
        public string Description
        {
            get => this._description;

            set
            {
                if (this._description == value)
                {
                    return;
                }

                this._description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        private string _nodeConfigFile = string.Empty;
        /// <summary>
        /// The config file path taken from the node's XCfg. Both browse commands and both full-path
        /// setters derive folders from it, so it must be set before any of them run.
        /// </summary>
        public string NodeConfigFile
        {
            get => this._nodeConfigFile;

            set
            {
                if (this._nodeConfigFile == value)
                {
                    return;
                }

                this._nodeConfigFile = value;
                OnPropertyChanged(nameof(NodeConfigFile));
            }
        }

        private string _nodeConfigFolder = string.Empty;
        /// <summary>
        /// The config file's directory, set only by the Node setter and passed to both validate
        /// commands.
        /// </summary>
        public string NodeConfigFolder
        {
            get => this._nodeConfigFolder;

            set
            {
                if (this._nodeConfigFolder == value)
                {
                    return;
                }

                this._nodeConfigFolder = value;
                OnPropertyChanged(nameof(NodeConfigFolder));
            }
        }

        private uint _nodeID;
        public uint NodeID
        {
            get => this._nodeID;

            set
            {
                if (this._nodeID == value)
                {
                    return;
                }

                this._nodeID = value;
                OnPropertyChanged(nameof(NodeID));
            }
        }

        private bool _nodeStartComs;
        public bool NodeStartComs
        {
            get => this._nodeStartComs;
            set
            {
                if (this._nodeStartComs == value)
                {
                    return;
                }

                this._nodeStartComs = value;
                OnPropertyChanged(nameof(NodeStartComs));
            }
        }

        private bool _nodeDisableGapVars;
        public bool NodeDisableGapVars
        {
            get => this._nodeDisableGapVars;
            set
            {
                if (this._nodeDisableGapVars == value)
                {
                    return;
                }

                this._nodeDisableGapVars = value;
                OnPropertyChanged(nameof(NodeDisableGapVars));
            }
        }

        private string _nodeDll = string.Empty;
        /// <summary>
        /// Holds a bare file name, filled from the node or by BrowseDllCommand.
        /// </summary>
        public string NodeDll
        {
            get => this._nodeDll;
            set
            {
                if (this._nodeDll == value)
                {
                    return;
                }

                this._nodeDll = value;
                OnPropertyChanged(nameof(NodeDll));
            }
        }

        private string _nodeIOXls = string.Empty;
        /// <summary>
        /// Relative form of the IO spreadsheet path. NodeIOXlsFullPath rewrites it whenever the
        /// full path changes, and this relative value is the one save() stores.
        /// </summary>
        public string NodeIOXls
        {
            get => this._nodeIOXls;
            set
            {
                if (this._nodeIOXls == value)
                {
                    return;
                }

                this._nodeIOXls = value;
                OnPropertyChanged(nameof(NodeIOXls));
            }
        }

        private string _nodeIOXlsFullPath = string.Empty;
        /// <summary>
        /// Full path of the IO spreadsheet, kept in step with NodeIOXls. Null is ignored, an empty
        /// string clears NodeIOXls, and any other value is converted relative to the config file's
        /// folder, so NodeConfigFile must already be set.
        /// </summary>
        public string NodeIOXlsFullPath
        {
            get => this._nodeIOXlsFullPath;
            set
            {
                if (value == null)
                {
                    return;
                }

                if (this._nodeIOXlsFullPath == value)
                {
                    return;
                }

                this._nodeIOXlsFullPath = value;
                // NodeIOXls changes and raises its own notification before this property's
                // notification.
                if (this._nodeIOXlsFullPath.Length == 0)
                {
                    this.NodeIOXls = "";
                }
                else
                {
                    FileInfo fileInfo = new FileInfo(NodeConfigFile);
                    this.NodeIOXls = NetSimUtils.ConvertFullToRelative(this._nodeIOXlsFullPath, fileInfo.DirectoryName + "\\");
                }

                OnPropertyChanged(nameof(NodeIOXlsFullPath));
            }
        }

        private string _nodeEgdDefinitionFullPath = string.Empty;
        /// <summary>
        /// Behaves the same as NodeIOXlsFullPath but keeps NodeEgdDefinition relative to the config
        /// folder.
        /// </summary>
        public string NodeEgdDefinitionFullPath
        {
            get => this._nodeEgdDefinitionFullPath;
            set
            {
                if (value == null)
                {
                    return;
                }

                if (this._nodeEgdDefinitionFullPath == value)
                {
                    return;
                }

                this._nodeEgdDefinitionFullPath = value;
                if (this._nodeEgdDefinitionFullPath.Length == 0)
                {
                    this.NodeEgdDefinition = "";
                }
                else
                {
                    FileInfo fileInfo = new FileInfo(NodeConfigFile);
                    this.NodeEgdDefinition = NetSimUtils.ConvertFullToRelative(this._nodeEgdDefinitionFullPath,
                                                                               fileInfo.DirectoryName + "\\");
                }

                OnPropertyChanged(nameof(NodeEgdDefinitionFullPath));
            }
        }

        private string _nodeIPs = string.Empty;
        /// <summary>
        /// Cleared whenever NodeSpecifyIP is turned off, and written back by save() as it stands.
        /// </summary>
        public string NodeIPs
        {
            get => this._nodeIPs;
            set
            {
                if (this._nodeIPs == value)
                {
                    return;
                }

                this._nodeIPs = value;
                OnPropertyChanged(nameof(NodeIPs));
            }
        }

        private string _nodeModelExe = string.Empty;
        /// <summary>
        /// A bare file name, filled from the node or by BrowseModelExeCommand. With manual start
        /// on, save() stores it empty except on Obtanix nodes.
        /// </summary>
        public string NodeModelExe
        {
            get => this._nodeModelExe;
            set
            {
                if (this._nodeModelExe == value)
                {
                    return;
                }

                this._nodeModelExe = value;
                OnPropertyChanged(nameof(NodeModelExe));
            }
        }

        private string _nodeModelExeArguments = string.Empty;
        public string NodeModelExeArguments
        {
            get => this._nodeModelExeArguments;
            set
            {
                if (this._nodeModelExeArguments == value)
                {
                    return;
                }

                this._nodeModelExeArguments = value;
                OnPropertyChanged(nameof(NodeModelExeArguments));
            }
        }

        private bool _isSpecifyProgramChecked;
        /// <summary>
        /// Ticking the program option turns manual start off, and unticking turns it on.
        /// NodeManualStart is changed only when this flag actually changes.
        /// </summary>
        public bool IsSpecifyProgramChecked
        {
            get => this._isSpecifyProgramChecked;
            set
            {
                if (this._isSpecifyProgramChecked == value)
                {
                    return;
                }

                this._isSpecifyProgramChecked = value;
                OnPropertyChanged(nameof(IsSpecifyProgramChecked));

                // This flag is notified first; NodeManualStart is set afterwards and raises its
                // own notification.
                this.NodeManualStart = !this._isSpecifyProgramChecked;
            }
        }

        private string _nodeEgdDefinition = string.Empty;
        /// <summary>
        /// The relative EGD path. Both validate commands read this value, not the full path.
        /// </summary>
        public string NodeEgdDefinition
        {
            get => this._nodeEgdDefinition;
            set
            {
                if (this._nodeEgdDefinition == value)
                {
                    return;
                }

                this._nodeEgdDefinition = value;
                OnPropertyChanged(nameof(NodeEgdDefinition));
            }
        }

        private bool _nodeManualStart;
        public bool NodeManualStart
        {
            get => this._nodeManualStart;
            set
            {
                if (this._nodeManualStart == value)
                {
                    return;
                }

                this._nodeManualStart = value;
                OnPropertyChanged(nameof(NodeManualStart));
            }
        }

        private bool _nodeSpecifyIP;
        /// <summary>
        /// Turning this off empties NodeIPs before the flag changes, so the entered addresses are
        /// lost and save() writes an empty list. Turning it back on does not restore them.
        /// </summary>
        public bool NodeSpecifyIP
        {
            get => this._nodeSpecifyIP;
            set
            {
                if (this._nodeSpecifyIP == value)
                {
                    return;
                }

                if (!value)
                {
                    this.NodeIPs = string.Empty;
                }

                this._nodeSpecifyIP = value;
                OnPropertyChanged(nameof(NodeSpecifyIP));
            }
        }

        private string _nodeStartupArgs = string.Empty;
        public string NodeStartupArgs
        {
            get => this._nodeStartupArgs;
            set
            {
                if (this._nodeStartupArgs == value)
                {
                    return;
                }

                this._nodeStartupArgs = value;
                OnPropertyChanged(nameof(NodeStartupArgs));
            }
        }

        /// <summary>
        /// Filled only in the constructor with the addresses reported by the config data service.
        /// </summary>
        private readonly ObservableCollection<string> _ipAddresses = new ObservableCollection<string>();

        public ObservableCollection<string> IPAddresses => this._ipAddresses;

        private string _nodeIP = string.Empty;
        public string NodeIP
        {
            get => this._nodeIP;
            set
            {
                if (this._nodeIP == value)
                {
                    return;
                }

                this._nodeIP = value;
                OnPropertyChanged(nameof(NodeIP));
            }
        }

        private int _nodeRate;
        public int NodeRate
        {
            get => this._nodeRate;
            set
            {
                if (this._nodeRate == value)
                {
                    return;
                }

                this._nodeRate = value;
                OnPropertyChanged(nameof(NodeRate));
            }
        }

        private int _nodeModelNumber;
        /// <summary>
        /// Passed to ValidateEgdMSpreadsheet along with the EGD path, and written back by save().
        /// </summary>
        public int NodeModelNumber
        {
            get => this._nodeModelNumber;
            set
            {
                if (this._nodeModelNumber == value)
                {
                    return;
                }

                this._nodeModelNumber = value;
                OnPropertyChanged(nameof(NodeModelNumber));
            }
        }

        private int _nodeConsTimeout;
        public int NodeConsTimeout
        {
            get => this._nodeConsTimeout;
            set
            {
                if (this._nodeConsTimeout == value)
                {
                    return;
                }

                this._nodeConsTimeout = value;
                OnPropertyChanged(nameof(NodeConsTimeout));
            }
        }

        private string _nodeProdID = "";
        public string NodeProdID
        {
            get => this._nodeProdID;
            set
            {
                if (this._nodeProdID == value)
                {
                    return;
                }

                this._nodeProdID = value;
                OnPropertyChanged(nameof(NodeProdID));
            }
        }

        private string _nodeConsID = "";
        public string NodeConsID
        {
            get => this._nodeConsID;
            set
            {
                if (this._nodeConsID == value)
                {
                    return;
                }

                this._nodeConsID = value;
                OnPropertyChanged(nameof(NodeConsID));
            }
        }

        private string _nodeProdIP = string.Empty;
        /// <summary>
        /// NodeModelIP keeps its value in _nodeProdIP. NodeProdID uses the separate _nodeProdID.
        /// </summary>
        public string NodeModelIP
        {
            get => this._nodeProdIP;
            set
            {
                if (this._nodeProdIP == value)
                {
                    return;
                }

                this._nodeProdIP = value;
                OnPropertyChanged(nameof(NodeModelIP));
            }
        }

        private string _nodeControlIP = string.Empty;
        public string NodeControlIP
        {
            get => this._nodeControlIP;
            set
            {
                if (this._nodeControlIP == value)
                {
                    return;
                }

                this._nodeControlIP = value;
                OnPropertyChanged(nameof(NodeControlIP));
            }
        }

        private bool _nodeTimeSync;
        public bool NodeTimeSync
        {
            get => this._nodeTimeSync;
            set
            {
                if (this._nodeTimeSync == value)
                {
                    return;
                }

                this._nodeTimeSync = value;
                OnPropertyChanged(nameof(NodeTimeSync));
            }
        }

        /// <summary>
        /// Starts true until Init copies AdvancedMenuChecked from the main view model.
        /// </summary>
        private bool _isAdvancedMenuChecked = true;
        public bool IsAdvancedMenuChecked
        {
            get => this._isAdvancedMenuChecked;
            set
            {
                if (this._isAdvancedMenuChecked == value)
                {
                    return;
                }

                this._isAdvancedMenuChecked = value;
                OnPropertyChanged(nameof(IsAdvancedMenuChecked));
            }
        }

        /// <summary>
        /// Starts true until Init copies IsProjectLoadedOrLoading from the main view model.
        /// </summary>
        private bool _isLoaded = true;
        public bool IsLoaded
        {
            get => this._isLoaded;
            set
            {
                if (this._isLoaded == value)
                {
                    return;
                }

                this._isLoaded = value;
                OnPropertyChanged(nameof(IsLoaded));
            }
        }
        #endregion
        
        #region Helper Methods
        /// <summary>
        /// First checks, then writes back. A missing spreadsheet file only warns: Yes saves anyway,
        /// and No returns with the dialog still open. Next the name must be unique among the
        /// project's nodes; a clash shows an error and returns. Only after both checks are the
        /// edited values copied onto _node and DialogResult set to true.
        /// </summary>
        private void save()
        {
            // An empty path skips this check, so an unset spreadsheet never prompts. The yes/no
            // question appears only when a path is set and the file is absent.
            if (!string.IsNullOrEmpty(this.NodeIOXlsFullPath) &&
                !System.IO.File.Exists(this.NodeIOXlsFullPath) &&
                !ViewModelLocator.Main.ShowYesNoDialog("File Error?", $"Spreadsheet {NodeIOXlsFullPath} does not exist. Save anyway?", DIALOG_ICON.Default))
            {

                return;
            }

            // The same rule applies to the EGD definition, checked after the IO spreadsheet, so
            // the user may be asked twice.
            if (!string.IsNullOrEmpty(this.NodeEgdDefinitionFullPath) &&
                !System.IO.File.Exists(this.NodeEgdDefinitionFullPath) &&
                !ViewModelLocator.Main.ShowYesNoDialog("File Error?", $"EGD configuration file {NodeEgdDefinitionFullPath} does not exist. Save anyway?", DIALOG_ICON.Default))
            {

                return;
            }

            // Only direct children of the project that are NodeItemViewModel instances are
            // compared. The edited node is skipped by reference, so keeping its own name is
            // allowed.
            var projectNodes = ViewModelLocator.MainTree.Project.Children.OfType<NodeItemViewModel>();

            foreach (var node in projectNodes)
            {
                if (node.Node == this.Node)
                {
                    continue;
                }

                // The comparison ignores case under the current culture, so renaming a node to
                // "Pump1" clashes with an existing "PUMP1".
                if (!node.Node.NodeName.Equals(this.NodeName, StringComparison.CurrentCultureIgnoreCase))
                {
                    continue;
                }

                var vm = ViewModelLocator.Main;
                vm?.ShowOkDialog("Error Renaming Node",
                                 $"A node named {this.NodeName} already exists in the project. Duplicate names are not allowed",
                                 DIALOG_ICON.Error);
                return;
            }

            // Writing back starts only here, so any return above leaves the node exactly as it
            // was.
            this._node.NodeName = this.NodeName;
            this._node.Description = this.Description;
            this._node.SetNodeDll(this.NodeDll);
            this._node.SetNodeIOXls(this.NodeIOXls);
            this._node.SetNodeIPs(this.NodeIPs);
            this._node.StartupArgs = this.NodeStartupArgs;
            this._node.SetNodeManualStart(this.NodeManualStart);
            // With manual start, the model program and its arguments are stored empty. Obtanix
            // nodes are the exception and keep both.
            if (this.NodeManualStart && this._node.NodeType != EvwNodeType.evnOBTANIX)
            {
                this._node.SetNodeModelExe(string.Empty);
                this._node.SetNodeModelExeArguments(string.Empty);
            }
            else
            {
                this._node.SetNodeModelExe(this.NodeModelExe);
                this._node.SetNodeModelExeArguments(this.NodeModelExeArguments);
            }

            // The remaining values are written for every node type, whatever the manual-start
            // choice.
            this._node.SetNodeEgdDefinition(this.NodeEgdDefinition);
            this._node.SetNodeStartComs(this.NodeStartComs);
            this._node.SetNodeDisableGapVars(this.NodeDisableGapVars);
            this._node.SetNodeIP(this.NodeIP);
            this._node.SetNodeRate(this.NodeRate);
            this._node.SetNodeModelNumber(this.NodeModelNumber);
            this._node.SetNodeConsTimeout(this.NodeConsTimeout);
            this._node.SetNodeProdID(this.NodeProdID);
            this._node.SetNodeConsID(this.NodeConsID);
            this._node.SetNodeModelIP(this.NodeModelIP);
            this._node.SetNodeControlIP(this.NodeControlIP);
            this._node.SetNodeTimeSync(this.NodeTimeSync);

            // Set to true last, after all writes. The explicit notification is raised even if the
            // value was already true.
            DialogResult = true;
            OnPropertyChanged("DialogResult");
        }
        #endregion
    }
}
