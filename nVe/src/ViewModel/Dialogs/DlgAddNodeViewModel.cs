/*
 * Backs the modal Add Node dialog. The user picks a node type from NodeTypeList, fills in files,
 * names and network settings through the browse commands and bound properties, and AddCommand
 * writes the result into the project. Init must run first: it builds the type list, selects the
 * GAP node and reads the project folder and name, and most setters write straight into
 * SelectedNode, so they fail while it is null. Selecting a type clears the shared fields and swaps
 * ControlView to that type's panel. Adding runs AddOrCreateNodeAsync on a worker task, and a
 * UI-thread continuation then reloads the project and resets the fields.
 */
using CommunityToolkit.Mvvm.Input;
using log4net;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using Ookii.Dialogs.Wpf;
using nVe;
using nVe.DataServices;
using nVe.Telemetry;
using nVe.UserControls;
using nVe.Utility;
using nVe.Utils;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using VWF;
using VWF.VWF_Common;
using VLicense = VWF.VWF_Common;
using Path = System.IO.Path;

namespace nVe.ViewModel.Dialogs
{
  /// <summary>
  /// Implementing IModalDialogViewModel lets MvvmDialogs show this view model as a modal window and
  /// read its DialogResult.
  /// </summary>
  public class DlgAddNodeViewModel : NveVMBase, IModalDialogViewModel         // this interface makes the dialogs MVVM compliant
  {

    private readonly IDialogService DialogService;
    private readonly IConfigDataService ConfigDataService;
    private readonly ITelemetry Telemetry;

    /// <summary>
    /// ProjectPath and InitialPath both get the folder of the project file when Init finds a
    /// project, and stay empty otherwise. ProjectPath is the root that browsed files must lie
    /// under; InitialPath is where the browse dialogs start when NodePath is not an existing
    /// folder.
    /// </summary>
    private string ProjectPath = "";
    private string ProjectName = "";
    private string InitialPath = "";

    /// <summary>
    /// Assigned only inside the config service callbacks of AddExistingXcfNode and CreateNewNode.
    /// After the worker task ends, a non-null value tells the continuation in AddOrCreateNode to
    /// reload the project and reset the fields.
    /// </summary>
    public NodeItem NewNodeItem { get; set; }

    private bool? dialogResult;
    /// <summary>
    ///     The result of the dialog after it has been closed, either accepted or cancelled. Null is
    ///     no result has been set.
    /// </summary>
    public bool? DialogResult
    {
      get
      {
        return this.dialogResult;
      }

      // Only Init writes this in the code shown, and it resets it to null for each new showing of
      // the dialog.
      private set
      {
        base.SetProperty(ref this.dialogResult, value, "DialogResult");
      }
    }

    #region Commands

    private RelayCommand _addCommand;
    /// <summary>
    ///     Add the selected node to the project if all data entered is valid
    /// </summary>
    public RelayCommand AddCommand
    {
      get
      {
        // Each command is built on first access and cached in its backing field, so every binding
        // gets the same instance and the same CanExecute delegate.
        return this._addCommand ?? (this._addCommand = new RelayCommand(() =>
        {

          MainViewModel mvm = ViewModelLocator.Main;

          // The if on the next line is the whole body of this one, so only non-GAP types check the
          // license. IsNodeDataValid already rejects levels below Basic, so at exactly Basic the
          // command is enabled but a GAP node is the only type that gets past this point.
          if (SelectedNode.NodeType != EvwNodeType.vwnmGAP)

            if ((int)mvm.NveLicenseLevel <= (int)VLicense.LicenseLevel.Basic)
            {
              mvm?.ShowOkDialog("Error Adding Node", "License level must be at least Full to add this type of node", DIALOG_ICON.Error);
              return;
            }

          //check for duplicate directories and node names
          try
          {
            // The new node's folder is the directory of SelectedNode.XCfg. An empty or malformed
            // XCfg makes FileInfo throw, and the catch below turns that into the error dialog.
            FileInfo file = new FileInfo(SelectedNode.XCfg);
            DirectoryInfo newDirInfo = new DirectoryInfo(file.Directory.FullName);

            foreach (NveTreeItemViewModel projChild in ViewModelLocator.MainTree.Project.Children)
            {
              if (projChild is NodeItemViewModel currentChild)
              {
                // Two nodes may not share a configuration folder. The comparison uses full path
                // text and ignores case, so C:\Proj\A and c:\proj\a count as the same location.
                DirectoryInfo curDirInfo = new DirectoryInfo(currentChild.Node.GetConfigPath());

                if (newDirInfo.FullName.Equals(curDirInfo.FullName, StringComparison.CurrentCultureIgnoreCase))
                {
                  mvm?.ShowOkDialog("Error Adding Node", "Node location must be unique", DIALOG_ICON.Error);
                  return;
                }

                // The name check is also case-insensitive, so "Boiler" and "boiler" clash.
                if (currentChild.Node.NodeName.Equals(NodeName, StringComparison.CurrentCultureIgnoreCase))
                {
                  mvm?.ShowOkDialog("Error Adding Node", "A node named " + NodeName + " already exists in the project. Duplicate names are not allowed", DIALOG_ICON.Error);
                  return;
                }
              }
            }
          }
          catch
          {
            // Any failure while building the paths or walking the project tree stops the add,
            // because uniqueness could not be confirmed.
            mvm.ShowOkDialog("Error Adding Node", "Could not verify that the node location is unique", DIALOG_ICON.Error);
            return;
          }

          // AddOrCreateNode repeats the name check, shows the wait dialog and starts the
          // background work. It returns before that work finishes.
          AddOrCreateNode();

          // The telemetry call runs once AddOrCreateNode returns, which is before the background
          // add has completed.
          Telemetry.ProjectNodeAdded(NodeName);

        }, () =>
        {
          // CanExecute calls the full validator, so each query also refreshes WarningMessage and
          // IsErrorConition for the dialog.
          return IsNodeDataValid();
        }));
      }
    }

    /// <summary>
    /// select node xcf file from the hard drive
    /// </summary>
    private RelayCommand _browseXcfCommand;
    public RelayCommand BrowseXcfCommand
    {
      get
      {
        return this._browseXcfCommand ?? (this._browseXcfCommand = new RelayCommand(() =>
        {
          // The second filter entry lets the user pick a configuration file with any extension.
          var settings = new OpenFileDialogSettings
          {
            Title = "Select Node Configuration File",
            InitialDirectory = NveAppAttributes.ProjectPath,
            Filter = "Configuration Files (.xcf)|*.xcf" +
                               "| All Files (*.*)|*.*",
            CheckFileExists = true,
          };
          // ShowOpenFileDialog returns bool?, and both null and false mean the user cancelled.
          // NodeXcf gets the full file name, and its setter works out SelectedNode.XCfg from it.
          if (this.DialogService.ShowOpenFileDialog(this, settings) == true)
            NodeXcf = settings.FileName;

        }));

      }
    }

    private RelayCommand _browseLocationCommand;
    public RelayCommand BrowseLocationCommand
    {
      get
      {
        return this._browseLocationCommand ?? (this._browseLocationCommand = new RelayCommand(() =>
        {
          // The picker starts in the project folder. The trailing separator is added to that
          // folder path before it is handed to the dialog.
          VistaFolderBrowserDialog fileDialog = new VistaFolderBrowserDialog
          {
            Description = "Location for node configuration file",
            UseDescriptionForTitle = true,
            SelectedPath = InitialPath + Path.DirectorySeparatorChar
          };

          bool? whereClicked = fileDialog.ShowDialog();

          if (whereClicked == true)
          {
            // NodePath must be set before NodeXcf, because the NodeXcf setter combines the two
            // when it builds SelectedNode.XCfg.
            NodePath = fileDialog.SelectedPath;
            NodeXcf = ProjectName + "." + VWF.NetsimDataConst.NVENODEEXT;

            //generic node name and description
            DirectoryInfo di = new DirectoryInfo(NodePath);
            // The folder name seeds both name and description. For example, picking
            // C:\Proj\Nodes\Boiler in project "Plant" gives NodeName "Boiler", NodeDescription
            // "Boiler" and NodeXcf "Plant." plus the node extension constant.
            NodeName = di.Name;
            NodeDescription = di.Name;

          }

        }));
      }
    }

    private RelayCommand _browseIOXlsCommand;
    public RelayCommand BrowseIOXlsCommand
    {
      get
      {
        return this._browseIOXlsCommand ?? (this._browseIOXlsCommand = new RelayCommand(() =>
        {

          // Configure open file dialog box
          string initlocation = NveAppAttributes.ProjectPath;

          // The spreadsheet dialog starts two folders above the node folder. For example, NodePath
          // C:\Proj\Nodes\Boiler starts it at C:\Proj. An empty NodePath or a missing parent
          // throws, and the project path is kept instead.
          try
          {
            DirectoryInfo di = new DirectoryInfo(NodePath);
            initlocation = di.Parent.Parent.FullName;
          }
          catch //don't do anything if it doesn't work
          { }

          var settings = new OpenFileDialogSettings
          {
            Title = "Select IO Spreadsheet",
            InitialDirectory = initlocation,
            Filter = "IO Spreadsheet (*.xlsx)|*.xlsx",
            CheckFileExists = true

          };

          // This check runs after the dialog settings are built but before the dialog opens. An
          // empty NodePath means no DLL has been chosen yet, so there is no folder to make the
          // spreadsheet path relative to.
          if (NodePath.Length == 0)
          {
            ViewModelLocator.Main?.ShowOkDialog("Add Node", ".dll must be selected before selecting the spreadsheet.", DIALOG_ICON.Error);
            return;
          }

          if (this.DialogService.ShowOpenFileDialog(this, settings) == true)
          {
            string path = Path.GetDirectoryName(settings.FileName);

            // The test is a case-insensitive prefix match on the directory text. While ProjectPath
            // is still empty, StartsWith accepts every path.
            if (!path.StartsWith(ProjectPath, StringComparison.CurrentCultureIgnoreCase))
            {
              ViewModelLocator.Main?.ShowOkDialog("Error Adding Node", "spreadsheet must be selected under the nVe Project location.\n" +
               " Project path is " + ProjectPath + " and spreadsheet path is " + path, DIALOG_ICON.Error);
              return;
            }
            // The spreadsheet is stored relative to the node folder. The backslash is appended so
            // that the folder is treated as a directory base.
            NodeIOXls = NetSimUtils.ConvertFullToRelative(settings.FileName, NodePath + "\\");
          }

        }));
      }
    }

    private RelayCommand _browseEgdDefinitionCommand;
    public RelayCommand BrowseEgdDefinitionCommand
    {
      get
      {
        return this._browseEgdDefinitionCommand ?? (this._browseEgdDefinitionCommand = new RelayCommand(() =>
        {

          // The EGD dialog opens in the node folder when it exists, and otherwise in the project
          // folder.
          var initlocation = InitialPath;
          if (Directory.Exists(NodePath))
          {
            initlocation = NodePath;
          }

          // Configure open file dialog box
          var settings = new OpenFileDialogSettings
          {
            Title = "Select EGD Definition Spreadsheet",
            InitialDirectory = initlocation,
            Filter = "Spreadsheet (*.xlsx)|*.xlsx",
            CheckFileExists = true

          };

          if (this.DialogService.ShowOpenFileDialog(this, settings) == true)
          {
            try
            {
              // Path errors from the chosen name are caught below and reported through the
              // config-data exception handler.
              string path = Path.GetDirectoryName(settings.FileName);

              if (!path.StartsWith(ProjectPath, StringComparison.CurrentCultureIgnoreCase))
              {
                ViewModelLocator.Main?.ShowOkDialog("Error Adding Node",
                                                    "Egd Definition must be selected under the nVe Project location.\n" +
                                                    " Project path is " + ProjectPath + " and selected path is " + path,
                                                    DIALOG_ICON.Error);
                return;

              }

              // Picking the definition also fixes the node folder, so the definition's own folder
              // becomes NodePath. The name, description and configuration file name follow from
              // that folder, in the same order as in the location browse.
              NodePath = path;
              NodeEgdDefinition = NetSimUtils.ConvertFullToRelative(settings.FileName, NodePath + "\\");
              NodeName = Path.GetFileName(path);
              NodeDescription = NodeName;
              NodeXcf = ProjectName + "." + VWF.NetsimDataConst.NVENODEEXT;

            }
            catch (Exception ex)
            {
              NveException.HandleCfgDataException(new NveException(ex.Message), true);
            }
          }

        }));
      }
    }

    private RelayCommand _createEgdDefinitionCommand;
    public RelayCommand CreateEgdDefinitionCommand
    {
      get
      {
        return this._createEgdDefinitionCommand ?? (this._createEgdDefinitionCommand = new RelayCommand(() =>
        {

          var initlocation = InitialPath;
          string defaultFile;

          // The template name depends on the node type: control nodes get the control template,
          // and every other type gets the model template. This name is both the default file name
          // offered and the file copied from the program folder.
          if (NodeType == EvwNodeType.vwnmEgdControlNode)
          {
            defaultFile = "Egd_Control_IO_Definition.xlsx";
          }
          else
          {
            defaultFile = "Egd_Model_IO_Definition.xlsx";
          }

          if (Directory.Exists(NodePath))
          {
            initlocation = NodePath;
          }

          // Configure open file dialog box
          var settings = new OpenFileDialogSettings
          {
            Title = "Select EGD Definition Spreadsheet",
            InitialDirectory = initlocation,
            Filter = "Spreadsheet (*.xlsx)|*.xlsx",
            CheckFileExists = false,
            FileName = defaultFile
          };

          // CheckFileExists is false here, so the user may type the name of a file that does not
          // exist yet. The template copy below creates it.
          if (this.DialogService.ShowOpenFileDialog(this, settings) == true)
          {
            var mainVm = ViewModelLocator.Main;

            try
            {
              string path = Path.GetDirectoryName(settings.FileName);

              if (!path.StartsWith(ProjectPath, StringComparison.CurrentCultureIgnoreCase))
              {
                mainVm?.ShowOkDialog("Error Adding Node",
                                     "Egd Definition must be selected under the nVe Project location.\n" +
                                     " Project path is " + ProjectPath + " and selected path is " + path,
                                     DIALOG_ICON.Error);
                return;
              }

              //place a copy of the file in the node directory
              var srcFile = NetSimUtils.CombinePathClean(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), defaultFile);

              try
              {
                // The copy overwrites any file at the chosen location. If it fails, the method
                // returns before NodePath or any other field has changed.
                File.Copy(srcFile, settings.FileName, true);
              }
              catch (Exception ex)
              {
                mainVm?.ShowOkDialog("Error Adding Node",
                                     "Egd Definition file could not be created. " + ex.Message,
                                     DIALOG_ICON.Error);

                return;
              }

              // These assignments run only after the template copy has succeeded, so
              // NodeEgdDefinition points at a file that now exists.
              NodePath = path;
              NodeEgdDefinition = NetSimUtils.ConvertFullToRelative(settings.FileName, NodePath + "\\");
              NodeName = Path.GetFileName(path);
              NodeDescription = NodeName;
              NodeXcf = ProjectName + "." + VWF.NetsimDataConst.NVENODEEXT;

            }
            catch (Exception ex)
            {
              NveException.HandleCfgDataException(new NveException(ex.Message), true);
            }
          }

        }));
      }
    }


    private RelayCommand _browseDllCommand;
    public RelayCommand BrowseDllCommand
    {
      get
      {
        return this._browseDllCommand ?? (this._browseDllCommand = new RelayCommand(() =>
        {

          // Same starting-folder rule as the EGD browse: the node folder if it exists, otherwise
          // the project folder.
          var initlocation = InitialPath;
          if (Directory.Exists(NodePath))
          {
            initlocation = NodePath;
          }

          // Configure open file dialog box
          var settings = new OpenFileDialogSettings
          {
            Title = "Select DLL",
            InitialDirectory = initlocation,
            Filter = "DLL Files|*.dll" +
                                    "|All Files (*.*)|*.*",
            CheckFileExists = true,
          };

          if (this.DialogService.ShowOpenFileDialog(this, settings) == true)
          {
            try
            {
              string path = Path.GetDirectoryName(settings.FileName);

              // A DLL outside the project folder is rejected before any field changes.
              if (!path.StartsWith(ProjectPath, StringComparison.CurrentCultureIgnoreCase))
              {
                ViewModelLocator.Main?.ShowOkDialog("Error Adding Node", ".dll must be selected under the nVe Project location.\n" +
                 " Project path is " + ProjectPath + " and dll path is " + path, DIALOG_ICON.Error);
                return;

              }

              // NodePath is set first so that the NodeXcf assignment below is combined with the
              // DLL's folder. NodeDll keeps only the file name, not the full path.
              NodePath = path;
              NodeDll = Path.GetFileName(settings.FileName);
              // For example, Boiler.dll gives NodeName and NodeDescription "Boiler", and the user
              // can edit both afterwards.
              NodeName = Path.GetFileNameWithoutExtension(NodeDll);  //generic name, user can change
              NodeDescription = NodeName;   //generic description, user can change
              NodeXcf = ProjectName + "." + VWF.NetsimDataConst.NVENODEEXT;
            }
            catch (Exception ex)
            {
              NveException.HandleCfgDataException(new NveException(ex.Message), true);
            }
          }

        }));
      }
    }

    private RelayCommand _browseModelExeCommand;
    public RelayCommand BrowseModelExeCommand
    {
      get
      {
        return this._browseModelExeCommand ?? (this._browseModelExeCommand = new RelayCommand(() =>
        {

          var initlocation = InitialPath;
          if (Directory.Exists(NodePath))
          {
            initlocation = NodePath;
          }

          var settings = new OpenFileDialogSettings
          {
            Title = "Select Model .exe",
            InitialDirectory = initlocation,
            Filter = "EXE Files|*.exe" +
                                    "|All Files (*.*)|*.*",
            CheckFileExists = true,
          };

          if (this.DialogService.ShowOpenFileDialog(this, settings) == true)
          {
            try
            {

              string path = Path.GetDirectoryName(settings.FileName);

              if (!path.StartsWith(ProjectPath, StringComparison.CurrentCultureIgnoreCase))
              {
                ViewModelLocator.Main?.ShowOkDialog("Error Adding Node", "Model must be selected under the nVe Project location.\n" +
                 " Project path is " + ProjectPath + " and model path is " + path, DIALOG_ICON.Error);
                return;

              }

              // As with the DLL, the executable's folder becomes NodePath, and the name comes from
              // the file name without its extension. Any exception in this block is swallowed by
              // the empty catch, which leaves the fields as they were.
              NodePath = path;
              NodeModelExe = Path.GetFileName(settings.FileName);
              NodeName = Path.GetFileNameWithoutExtension(NodeModelExe);  //generic name, user can change
              NodeDescription = NodeName;   //generic description, user can change
              NodeXcf = ProjectName + "." + VWF.NetsimDataConst.NVENODEEXT;
            }
            catch
            { }

          }

        }));
      }
    }

    private RelayCommand _showHelpCommand;
    /// <summary>
    /// Show the online Help documentation
    /// </summary>
    public RelayCommand ShowHelpCommand =>
            this._showHelpCommand ?? (this._showHelpCommand = new RelayCommand(() =>
            {
              // Help is delegated to the main view model's command with the page name, and only
              // when that command reports it can run.
              MainViewModel mvm = ViewModelLocator.Main;
              if (mvm?.ShowHelpHtmlCommand.CanExecute(null) == true)
              {
                mvm.ShowHelpHtmlCommand.Execute("Creating.html");
              }

            }));



    #endregion

    #region Data

    private string _windowTitle = "Add New Node";
    public string WindowTitle
    {
      get => _windowTitle;
      set
      {
        // Each setter in this region returns early on an unchanged value, so bindings get no
        // redundant change notices. NodeXcf is the one exception.
        if (_windowTitle == value) return;

        _windowTitle = value;
        OnPropertyChanged(nameof(WindowTitle));
      }
    }


    private double _dialogHeight = 400;
    public double DialogHeight
    {
      get => _dialogHeight;
      set
      {
        if (_dialogHeight == value)
          return;

        _dialogHeight = value;

        OnPropertyChanged(nameof(DialogHeight));
      }
    }

    /// <summary>
    /// Besides storing the text, the setter rewrites SelectedNode.XCfg, using the same NodePath
    /// rule as NodeXcf.
    /// </summary>
    private string _nodeRelativePath = string.Empty;
    public string NodeRelativePath
    {
      get => _nodeRelativePath;
      set
      {
        if (_nodeRelativePath == value)
          return;

        _nodeRelativePath = value;

        if (NodePath.Length > 0)
          SelectedNode.XCfg = NetSimUtils.CombinePathClean(NodePath, value);
        else
          SelectedNode.XCfg = value;

        OnPropertyChanged(nameof(NodeRelativePath));

      }
    }


    /// <summary>
    /// Filled by Init with one prototype NodeItem per offered type. Choosing one assigns
    /// SelectedNode, and that object becomes the node that is created.
    /// </summary>
    public ObservableCollection<NodeItem> NodeTypeList { get; } = new ObservableCollection<NodeItem>();

    private NodeItem _selectedNode;
    public NodeItem SelectedNode
    {
      get => _selectedNode;
      set
      {
        // Null is ignored, so clearing the selection in the view keeps the current node and its
        // fields.
        if (value == null || _selectedNode == value)
          return;

        // The new node is stored before the resets below, because the NodeName, NodeDescription,
        // NodeDll and similar setters write into SelectedNode. This way they clear the newly
        // chosen item and not the previous one.
        _selectedNode = value;

        NodeType = value.NodeType;

        // NodeXcf and the EGD and network fields are not part of this reset.
        NodeDescription = "";
        NodeDll = "";
        NodeModelExe = "";
        NodeName = "";
        NodeIOXls = "";
        NodePath = "";
        NodeDisableGapVars = false;

        // Swaps the type-specific panel for the new NodeType.
        SetControlView();

        OnPropertyChanged(nameof(SelectedNode));
      }
    }

    /// <summary>
    /// -1 is a sentinel for "no type chosen yet". IsNodeDataValid tests for it before dispatching
    /// to a per-type validator.
    /// </summary>
    private EvwNodeType nodeTypes = (EvwNodeType)(-1);
    public EvwNodeType NodeType
    {
      get => nodeTypes;
      set
      {
        if (nodeTypes == value)
          return;

        nodeTypes = value;

        OnPropertyChanged(nameof(NodeType));

      }
    }

    private string _nodeName = string.Empty;
    public string NodeName
    {
      get => _nodeName;
      set
      {
        if (_nodeName == value)
          return;

        _nodeName = value;

        // Requires SelectedNode to be set, so this setter throws before Init has selected a node.
        SelectedNode.NodeName = value;

        OnPropertyChanged(nameof(NodeName));
      }
    }


    private string _nodeXcf = string.Empty;
    public string NodeXcf
    {
      get => _nodeXcf;
      set
      {
        // Unlike the other setters, this one has no equality check. Re-assigning the same name
        // still rebuilds XCfg from the current NodePath and raises the change notice.
        _nodeXcf = value;

        // With a node folder, the file name is joined to it through CombinePathClean. Without one,
        // the value is used as it stands, which covers the full path from the configuration file
        // browse.
        if (NodePath.Length > 0)
          SelectedNode.XCfg = NetSimUtils.CombinePathClean(NodePath, value);
        else
          SelectedNode.XCfg = value;

        OnPropertyChanged(nameof(NodeXcf));
      }
    }

    private string _nodeDescription = string.Empty;
    public string NodeDescription
    {
      get => _nodeDescription;
      set
      {
        if (_nodeDescription == value)
          return;

        _nodeDescription = value;

        // The description is pushed into SelectedNode, so the node being built keeps the text.
        SelectedNode.Description = value;

        OnPropertyChanged(nameof(NodeDescription));
      }
    }


    /// <summary>
    /// The list of local addresses offered for the IP fields, refilled by Init from the config
    /// service.
    /// </summary>
    readonly ObservableCollection<string> _ipAddresses = new ObservableCollection<string>();
    public ObservableCollection<string> IPAddresses => _ipAddresses;

    private string _nodeIP = string.Empty;
    public string NodeIP
    {
      get => _nodeIP;
      set
      {
        if (_nodeIP == value)
          return;

        _nodeIP = value;

        OnPropertyChanged(nameof(NodeIP));
      }
    }

    /// <summary>
    /// The initial 10 matches NodeRateDefault, and the reset after a successful add uses that
    /// constant.
    /// </summary>
    private int _nodeRate = 10;
    public int NodeRate
    {
      get => _nodeRate;
      set
      {
        if (_nodeRate == value)
          return;

        _nodeRate = value;

        OnPropertyChanged(nameof(NodeRate));
      }
    }

    private int _nodeModelNumber;
    public int NodeModelNumber
    {
      get => _nodeModelNumber;
      set
      {
        if (_nodeModelNumber == value)
          return;

        _nodeModelNumber = value;

        OnPropertyChanged(nameof(NodeModelNumber));
      }
    }

    // Consumer timeout 
    private int _nodeConsTimeout = 100;
    public int NodeConsTimeout
    {
      get => _nodeConsTimeout;
      set
      {
        if (_nodeConsTimeout == value)
          return;

        _nodeConsTimeout = value;

        OnPropertyChanged(nameof(NodeConsTimeout));
      }
    }

    // Producer ID
    private string _nodeProdID = "127.0.0.1";
    public string NodeProdID
    {
      get => _nodeProdID;
      set
      {
        if (_nodeProdID == value)
          return;

        _nodeProdID = value;

        OnPropertyChanged(nameof(NodeProdID));
      }
    }

    // Consumer ID
    private string _nodeConsID = "127.0.0.2";
    public string NodeConsID
    {
      get => _nodeConsID;
      set
      {
        if (_nodeConsID == value)
          return;

        _nodeConsID = value;

        OnPropertyChanged(nameof(NodeConsID));
      }
    }

    // Model IP
    private string _nodeModelIP = string.Empty;
    public string NodeModelIP
    {
      get => _nodeModelIP;
      set
      {
        if (_nodeModelIP == value)
          return;

        _nodeModelIP = value;

        OnPropertyChanged(nameof(NodeModelIP));
      }
    }

    // Control IP
    private string _nodeControlIP = string.Empty;
    public string NodeControlIP
    {
      get => _nodeControlIP;
      set
      {
        if (_nodeControlIP == value)
          return;

        _nodeControlIP = value;

        OnPropertyChanged(nameof(NodeControlIP));
      }
    }

    private bool _nodeStartComs = true;
    public bool NodeStartComs
    {
      get => _nodeStartComs;
      set
      {
        if (_nodeStartComs == value)
          return;

        _nodeStartComs = value;

        OnPropertyChanged(nameof(NodeStartComs));
      }
    }

    /// <summary>
    /// These defaults are what AddOrCreateNode restores after a successful add.
    /// </summary>
    private const int NodeRateDefault = 10;
    private const String NodeProdIDDefault = "127.0.0.1";
    private const bool NodeTimeSyncDefault = false;
    private const bool NodeStartComsDefault = true;

    private const String NodeConsIDDefault = "127.0.0.2";
    private const int NodeConsTimeoutDefault = 100;

    private bool _nodeTimeSync = false;
    public bool NodeTimeSync
    {
      get => _nodeTimeSync;
      set
      {
        if (_nodeTimeSync == value)
          return;

        _nodeTimeSync = value;

        OnPropertyChanged(nameof(NodeTimeSync));
      }
    }

    private string _nodeIOXls = string.Empty;
    public string NodeIOXls
    {
      get => _nodeIOXls;
      set
      {
        if (_nodeIOXls == value)
          return;

        _nodeIOXls = value;
        // Like the other node-file setters, this writes the value into SelectedNode as well as the
        // backing field.
        SelectedNode.SetNodeIOXls(value);

        OnPropertyChanged(nameof(NodeIOXls));
      }
    }

    private string _nodeDll = string.Empty;
    public string NodeDll
    {
      get => _nodeDll;
      set
      {
        if (_nodeDll == value)
          return;


        // If the value names an existing directory, NodePath becomes its full path. This happens
        // before the field and the node are updated.
        if (Directory.Exists(value))
          NodePath = new DirectoryInfo(value).FullName;

        _nodeDll = value;
        SelectedNode.SetNodeDll(value);

        OnPropertyChanged(nameof(NodeDll));
      }
    }

    private string _nodePath = string.Empty;
    public string NodePath
    {
      get => _nodePath;
      set
      {
        // NodePath does not write into SelectedNode itself. It takes effect through the NodeXcf
        // and NodeRelativePath setters, which combine it into XCfg.
        if (_nodePath == value) return;

        _nodePath = value;

        OnPropertyChanged(nameof(NodePath));

      }
    }

    private string _nodeEgdDefinition = string.Empty;
    public string NodeEgdDefinition
    {
      get => _nodeEgdDefinition;
      set
      {
        if (_nodeEgdDefinition == value)
          return;

        _nodeEgdDefinition = value;

        OnPropertyChanged(nameof(NodeEgdDefinition));
      }
    }

    private bool _nodeManualStart;

    public bool NodeManualStart
    {
      get => _nodeManualStart;
      set
      {
        if (_nodeManualStart == value)
          return;

        _nodeManualStart = value;

        OnPropertyChanged(nameof(NodeManualStart));
      }
    }


    private bool _isSpecifyProgramChecked;
    public bool IsSpecifyProgramChecked
    {

      get => _isSpecifyProgramChecked;
      set
      {
        // NodeManualStart is updated before the equality check, so even re-setting the same value
        // forces it to the opposite of the checkbox.
        NodeManualStart = !value;

        if (_isSpecifyProgramChecked == value) return;

        _isSpecifyProgramChecked = value;

        OnPropertyChanged(nameof(IsSpecifyProgramChecked));
      }
    }

    private string _nodeModelExe = string.Empty;
    public string NodeModelExe
    {
      get => _nodeModelExe;
      set
      {
        if (_nodeModelExe == value)
          return;

        _nodeModelExe = value;
        SelectedNode.SetNodeModelExe(value);

        OnPropertyChanged(nameof(NodeModelExe));
      }
    }

    private string _nodeModelExeArguments = string.Empty;
    public string NodeModelExeArguments
    {
      get => _nodeModelExeArguments;
      set
      {
        if (_nodeModelExeArguments == value)
          return;

        _nodeModelExeArguments = value;
        SelectedNode.SetNodeModelExeArguments(value);

        OnPropertyChanged(nameof(NodeModelExeArguments));
      }
    }

    private bool _nodeDisableGapVars = false;
    public bool NodeDisableGapVars
    {
      get => _nodeDisableGapVars;
      set
      {
        if (_nodeDisableGapVars == value)
          return;

        _nodeDisableGapVars = value;
        SelectedNode.SetNodeDisableGapVars(value);

        OnPropertyChanged(nameof(NodeDisableGapVars));
      }
    }


    private string _statusMessage = string.Empty;
    public string StatusMessage
    {
      get => _statusMessage;
      set
      {
        if (_statusMessage == value)
          return;

        _statusMessage = value;

        OnPropertyChanged(nameof(StatusMessage));
      }
    }

    private string _warningMessage = string.Empty;
    public string WarningMessage
    {
      get => _warningMessage;
      set
      {
        // Null is ignored. Any other new text decides whether the warning area is shown: empty
        // text hides it, and non-empty text shows it.
        if (value == null || _warningMessage == value)
          return;

        _warningMessage = value;

        if (_warningMessage.Length == 0)
        {
          IsWarningMessageShown = false;
        }
        else
        {
          IsWarningMessageShown = true;
        }

        OnPropertyChanged(nameof(WarningMessage));
      }
    }

    private bool _isWarningMessageShown = false;
    public bool IsWarningMessageShown
    {
      get => _isWarningMessageShown;
      set
      {
        if (_isWarningMessageShown == value)
          return;

        _isWarningMessageShown = value;

        OnPropertyChanged(nameof(IsWarningMessageShown));
      }
    }

    /// <summary>
    /// Holds a DialogError value cast to int. The validators and the add callbacks set it to
    /// Warning, Error or NoError.
    /// </summary>
    private int _isErrorConition = 0;
    public int IsErrorConition
    {
      get => _isErrorConition;
      set
      {
        if (_isErrorConition == value)
          return;

        _isErrorConition = value;

        OnPropertyChanged(nameof(IsErrorConition));
      }
    }

    /// <summary>
    /// The type-specific input panel hosted by the dialog, chosen by SetControlView. It starts as
    /// an empty FrameworkElement until Init picks the GAP panel.
    /// </summary>
    FrameworkElement _controlView = new FrameworkElement();
    public FrameworkElement ControlView
    {
      get => _controlView;
      set
      {
        if (_controlView == value)
          return;

        _controlView = value;

        OnPropertyChanged(nameof(ControlView));
      }
    }

    bool _isAdvancedMenuChecked = true;
    public bool IsAdvancedMenuChecked
    {
      get => _isAdvancedMenuChecked;
      set
      {
        if (_isAdvancedMenuChecked == value)
          return;

        _isAdvancedMenuChecked = value;

        OnPropertyChanged(nameof(IsAdvancedMenuChecked));
      }
    }

    bool _selectFileName = false;   //used to know if we need to pop up a filename dialog
    public bool SelectFileName
    {
      get => _selectFileName;
      set
      {
        if (_selectFileName == value)
          return;

        _selectFileName = value;

        OnPropertyChanged(nameof(SelectFileName));
      }
    }
    #endregion

    /// <summary>
    /// The constructor only stores the services. Init must still run before the dialog is used.
    /// </summary>
    public DlgAddNodeViewModel(IConfigDataService cfgDataService, IDialogService dialogService, ITelemetry telemetry)
    {
      this.DialogService = dialogService;
      ConfigDataService = cfgDataService;
      this.Telemetry = telemetry;
    }

    /// <summary>
    /// Prepares the dialog for one showing. It may be called again, because both lists are cleared
    /// before they are refilled.
    /// </summary>
    public void Init()
    {

      // A null service, or a null result from it, leaves the address list empty.
      IPAddresses.Clear();
      var localIPs = ConfigDataService?.GetAvailableIPs();
      localIPs?.ToList().ForEach(_ipAddresses.Add);

      var mainVm = ViewModelLocator.Main;

      // The main view model's advanced-menu setting decides which node types are offered.
      IsAdvancedMenuChecked = mainVm.AdvancedMenuChecked;

      NodeTypeList.Clear();

      GapNode gapItem = new GapNode(ConfigDataService);
      NodeTypeList.Add(gapItem);

      // The EGD control and user control types appear only with the advanced menu. The list
      // therefore holds six types in that case and four otherwise.
      if (IsAdvancedMenuChecked)
      {
        EgdControlNode egdControlItem = new EgdControlNode(ConfigDataService);
        NodeTypeList.Add(egdControlItem);

        UserControlNode userControl = new UserControlNode(ConfigDataService);
        NodeTypeList.Add(userControl);
      }

      ObtanixNode obtanixNode = new ObtanixNode(ConfigDataService);
      NodeTypeList.Add(obtanixNode);

      ExternalModelNode extModelItem = new ExternalModelNode(ConfigDataService);
      NodeTypeList.Add(extModelItem);

      EgdModelNode egdModelItem = new EgdModelNode(ConfigDataService);
      NodeTypeList.Add(egdModelItem);

      // Selecting the GAP prototype clears the fields and sets NodeType and the panel. It must
      // come before the validation below, which dispatches on NodeType.
      SelectedNode = gapItem;

      // Runs validation once for its side effect, which sets the first WarningMessage.
      IsNodeDataValid();
      SetControlView();

      var nodetreeVm = ViewModelLocator.MainTree;

      if (nodetreeVm != null)
      {
        var project = nodetreeVm.Project;

        if (project != null)
        {
          // Both paths come from the project file's folder. A missing tree or project leaves them
          // empty.
          ProjectPath = Path.GetDirectoryName(project.ProjectInfo.FilePath);
          InitialPath = Path.GetDirectoryName(project.ProjectInfo.FilePath);
          ProjectName = project.ProjectName;
        }
      }

      // Update the scale
      TransformScale = mainVm.TransformScale;

      // Clears any result left from a previous showing, so the dialog service sees a fresh modal
      // session.
      DialogResult = null;
    }

    /// <summary>
    /// Maps NodeType to its input panel. A full model node keeps whatever panel is already shown,
    /// and any type not listed gets the default panel.
    /// </summary>
    private void SetControlView()
    {

      switch (NodeType)
      {
        case EvwNodeType.vwnmGAP:
          ControlView = new AddNodeGapControl();
          break;

        case EvwNodeType.vwnmUserCtrNode:
          ControlView = new AddNodeUserControl();
          break;

        case EvwNodeType.vwnmEgdControlNode:
          ControlView = new AddNodeEgdControl();
          break;

        case EvwNodeType.vwnmObtanixModel:
          ControlView = new AddNodeObtanixModel();
          break;

        case EvwNodeType.vwnmExternalModelNode:
          ControlView = new AddNodeExternalModel();
          break;

        case EvwNodeType.vwnmEgdModelNode:
          ControlView = new AddNodeEgdModel();
          break;

        case EvwNodeType.vwnmMmsCtrlNode:
          ControlView = new AddNodeMMSControl();
          break;

        case EvwNodeType.vwnmFullModelNode:
          break;

        default:
          ControlView = new AddNodeDefaultControl();
          break;

      }

    }

    /// <summary>
    /// Set inside the config service callbacks once an add attempt has produced a result. After
    /// that, a validator whose fields are all filled shows StatusMessage as the warning instead of
    /// its usual prompt.
    /// </summary>
    private bool _addNodeMessage;
    /// <summary>
    /// Runs on a worker task started by AddOrCreateNode. It either adds the node from an existing
    /// configuration file, or creates a new file and node. Its outcome is left in NewNodeItem,
    /// StatusMessage and IsErrorConition.
    /// </summary>
    private void AddOrCreateNodeAsync()
    {

      // Stays false unless the existing-file branch succeeds. While false, the create path below
      // runs.
      bool foundMatchingXcf = false;

      // For the external, Obtanix and EGD model types, an existing file is deleted here, and the
      // create path below writes a new one.
      if (File.Exists(SelectedNode.XCfg) == true)
      {
        // For these three model types, an existing configuration file is always replaced. The file
        // is deleted here and then rewritten by the create path.
        if (SelectedNode.NodeType == EvwNodeType.vwnmExternalModelNode ||
            SelectedNode.NodeType == EvwNodeType.vwnmObtanixModel ||
            SelectedNode.NodeType == EvwNodeType.vwnmEgdModelNode)
        {
          File.Delete(SelectedNode.XCfg);
        }
        else
        {

          // The copy, delete, copy-back and delete sequence throws if another process holds the
          // file, or if a leftover _TEMP file already exists. Either case sends the add to the
          // create path.
          bool checkfile = true;

          //These two lines test whether a process is running on a file, if process is running already, an exception happens
          try
          {
            FileInfo fi = new FileInfo(SelectedNode.XCfg);
            var temppath = SelectedNode.XCfg + "_TEMP";
            File.Copy(SelectedNode.XCfg, temppath);
            File.Delete(SelectedNode.XCfg);
            File.Copy(temppath, SelectedNode.XCfg);
            File.Delete(temppath);

          }
          catch (Exception)
          {
            checkfile = false;
          }

          //if successful, add the model node with all the data already in the xcf
          if (checkfile == true)
          {
            // Cleared first so that a failed AddProjectNode call, which leaves it unset, can be
            // detected right after.
            NewNodeItem = null;
            AddExistingXcfNode();
            if (NewNodeItem == null)
              return;
            //If the node is already in the project the file should be in use, so this code shouldn't be reached

            int controlInstance = NewNodeItem.GetNodeControlInstance();
            // The control instance is read before LoadNodeSettings and written back after it, so
            // loading the file's settings cannot overwrite it. The dialog's fields are then
            // applied over the loaded values.
            NewNodeItem.LoadNodeSettings();

            NewNodeItem.Description = NodeDescription;
            NewNodeItem.NodeName = NodeName;
            NewNodeItem.SetNodeDll(NodeDll);
            NewNodeItem.SetNodeControlInstance(controlInstance);

            NewNodeItem.GetNodeIOXls();
            NewNodeItem.SetNodeIOXls(NodeIOXls);
            NewNodeItem.SetNodeModelExe(NodeModelExe);
            NewNodeItem.SetNodeModelExeArguments(NodeModelExeArguments);

            NewNodeItem.SetNodeManualStart(NodeManualStart);

            //EGD Control items
            NewNodeItem.GetNodeEgdDefinition();
            NewNodeItem.SetNodeEgdDefinition(NodeEgdDefinition);
            NewNodeItem.SetNodeIP(NodeIP);
            NewNodeItem.SetNodeRate(NodeRate);
            NewNodeItem.SetNodeModelNumber(NodeModelNumber);
            NewNodeItem.SetNodeTimeSync(NodeTimeSync);
            NewNodeItem.SetNodeStartComs(NodeStartComs);
            NewNodeItem.SetNodeProdID(NodeProdID);
            NewNodeItem.SetNodeConsID(NodeConsID);
            NewNodeItem.SetNodeModelIP(NodeModelIP);
            NewNodeItem.SetNodeConsTimeout(NodeConsTimeout);
            NewNodeItem.SetNodeControlIP(NodeControlIP);

            //GAP items
            NewNodeItem.GetNodeDisableGapVars();
            NewNodeItem.SetNodeDisableGapVars(NodeDisableGapVars);

            //update the configuration just in case the order in which the node items are changed
            //this doesn't include any structure section data
            ConfigDataService.UpdateNode(NewNodeItem, (error) =>
            {
              // A reported error is handled, but the node descriptions are refreshed either way.
              if (error != null)
              {
                NveException.HandleCfgDataException(error, true);
              }

              //we need to update the ports because they may have changed if the order in which
              //the nodes appear on the arrangement user control changed
              ViewModelLocator.MainTree.UpdateAllNodeDescriptions();
            });

            // Marks the existing-file add as done so that the create path is skipped.
            foundMatchingXcf = true;
          }
        }
      }
      //else this is a new file, or a different .xcf file
      if (foundMatchingXcf == false)
      {

        // Any exception in the create path is caught below and becomes an Error status on the
        // dialog.
        try
        {
          //get rid of any sections in the object when trying to add a brand new one
          SelectedNode.Sections.Clear();

          //place the selected egd path information in the node to placate the almighty Egd Control node
          SelectedNode.SetNodeEgdDefinition(NodeEgdDefinition);

          //add or create the node with the data present in the object
          CreateNewNode();

          // NewNodeItem is read right after CreateNewNode, so this relies on the creation callback
          // having already run. If it left the item null, this line throws and the catch reports
          // the failure.
          int controlInstance = NewNodeItem.GetNodeControlInstance();

          ConfigDataService.GetSections(NewNodeItem, (item, error) =>
          {
            if (error != null)
            {
              NveException.HandleCfgDataException(error, true);
            }
          });

          // Loading the startup settings from the new file can overwrite values the dialog set.
          // The control instance and every field after it are therefore written again.
          NewNodeItem.LoadStartupSettingsFromXcf();

          //after getting the startup settings, we need to set back any settings that have been changed
          //although the loaded settings are supposed to have the right control number, the control number in
          //the xcf file can be wrong if there are multiple control nodes
          NewNodeItem.SetNodeControlInstance(controlInstance);

          NewNodeItem.GetNodeDisableGapVars();
          NewNodeItem.SetNodeDisableGapVars(NodeDisableGapVars);

          //set all the gathered node settings back in the nodeitem and update the node settings
          NewNodeItem.SetNodeIP(NodeIP);
          NewNodeItem.SetNodeRate(NodeRate);
          NewNodeItem.SetNodeModelNumber(NodeModelNumber);
          NewNodeItem.SetNodeTimeSync(NodeTimeSync);
          NewNodeItem.SetNodeStartComs(NodeStartComs);
          NewNodeItem.SetNodeProdID(NodeProdID);
          NewNodeItem.SetNodeConsID(NodeConsID);
          NewNodeItem.SetNodeModelIP(NodeModelIP);
          NewNodeItem.SetNodeConsTimeout(NodeConsTimeout);
          NewNodeItem.SetNodeControlIP(NodeControlIP);

          NewNodeItem.GetNodeEgdDefinition();
          NewNodeItem.SetNodeEgdDefinition(NodeEgdDefinition);

          NewNodeItem.GetNodeManualStart();
          NewNodeItem.SetNodeManualStart(NodeManualStart);

          // Persists the settings applied above to the node's configuration.
          NewNodeItem.UpdateNodeSettings();

        }
        catch (Exception ex)
        {
          // The error is reported through the shared handler, and it is also kept as the status
          // text that the validators show.
          NveException.HandleCfgDataException(new NveException(ex.Message), true);

          IsErrorConition = (int)DialogError.Error;
          StatusMessage = NodeName + " creation process failed: " + ex.Message;
        }
      }

    }

    /// <summary>
    /// Runs on the UI thread. It repeats the duplicate-name check, shows the wait dialog, and
    /// starts AddOrCreateNodeAsync on a worker task.
    /// </summary>
    private void AddOrCreateNode()
    {

      foreach (NveTreeItemViewModel projChild in ViewModelLocator.MainTree.Project.Children)
      {
        if (projChild is NodeItemViewModel child)
        {
          if (child.Node.NodeName.Equals(NodeName, StringComparison.CurrentCultureIgnoreCase))
          {
            ViewModelLocator.Main.ShowOkDialog("Add Node Error", "A node named " + NodeName + " already exists in the project. Duplicate names not allowed",
                    DIALOG_ICON.Error);
            return;
          }
        }
      }

      var mvm = ViewModelLocator.Main;

      //custom status dialog
      var status = mvm.CustomStatusViewModel;
      status.StatusMessage = "Adding Node";
      status.WindowTitle = "Please Wait ...";

      // The wait dialog opens before the work starts, and the continuation below closes it.
      mvm.RaiseCustomStatusShowEvent();

      // FromCurrentSynchronizationContext captures the calling thread's context, so the
      // continuation runs back on the UI thread. ContinueWith without options runs it even when
      // the task faulted.
      Task.Factory.StartNew(() => AddOrCreateNodeAsync()).ContinueWith(t =>
      {
        // Reload and reset happen only when a node was produced. The reset puts the fields back to
        // their defaults for the next add.
        if (NewNodeItem != null)
        {
          mvm.ReloadProjectAfterAddingNode(NewNodeItem);

          NodeDll = String.Empty;
          NodeDescription = String.Empty;
          NodeXcf = String.Empty;
          NodeModelExe = String.Empty;
          NodeModelExeArguments = String.Empty;
          NodeName = String.Empty;
          NodeIOXls = String.Empty;
          NodePath = String.Empty;
          NodeDisableGapVars = false;

          NodeEgdDefinition = String.Empty;
          NodeIP = String.Empty;
          NodeRate = NodeRateDefault;
          // After an add, the model number is reset to 1, which the EGD model validator requires
          // as its minimum.
          NodeModelNumber = 1;
          NodeTimeSync = false;
          NodeStartComs = true;
          NodeProdID = NodeProdIDDefault;
          NodeModelIP = String.Empty;
          NodeConsID = NodeConsIDDefault;
          NodeConsTimeout = NodeConsTimeoutDefault;
        }

        // The wait dialog is closed whatever the outcome of the add.
        mvm.RaiseCustomStatusCloseEvent(true);
      }, TaskScheduler.FromCurrentSynchronizationContext());

    }

    /// <summary>
    /// Called when user selects Add from the GUI
    /// </summary>
    private void AddExistingXcfNode()
    {
      // Both the file path and the name come from the selected prototype node, which the property
      // setters have been filling in.
      string srcxcf = SelectedNode.XCfg;
      string name = _selectedNode.NodeName;

      // An empty path sets a warning and writes it to the log.
      if (string.IsNullOrEmpty(srcxcf))
      {
        IsErrorConition = (int)DialogError.Warning;
        StatusMessage = NodeName + " creation process failed: No configuration file is selected";
        WLog(StatusMessage);
      }

      // On success, the callback stores the new node in NewNodeItem. On error, it leaves
      // NewNodeItem unchanged, so the null check in AddOrCreateNodeAsync ends the add.
      ConfigDataService.AddProjectNode(srcxcf, name, (ni, error) =>
      {
        // Set on both outcomes, so the validators show this attempt's StatusMessage from now on.
        _addNodeMessage = true;

        if (error != null)
        {
          NveException.HandleCfgDataException(error, true);

          StatusMessage = error.Message;
          IsErrorConition = (int)DialogError.Error;
        }
        else
        {
          NewNodeItem = ni;
          IsErrorConition = (int)DialogError.NoError;
          StatusMessage = Path.GetFileName(NodeXcf) + " is added to the current Project";
        }

      });

    }

    /// <summary>
    /// Asks the config service to create a node from the selected prototype.
    /// </summary>
    private void CreateNewNode()
    {
      if (SelectedNode.NodeType == EvwNodeType.vwnmExternalModelNode)
      {
        // If the user has not chosen to specify a program, the executable and arguments are
        // cleared. Their setters push the empty values into SelectedNode before it is sent for
        // creation.
        if (!IsSpecifyProgramChecked)
        {
          NodeModelExe = string.Empty;
          NodeModelExeArguments = string.Empty;

        }

      }

      // The callback stores the returned item in NewNodeItem for both outcomes. An error therefore
      // still leaves the status set to Error.
      ConfigDataService.CreateProjectNode(SelectedNode, (ni, error) =>
      {
        _addNodeMessage = true;

        if (error != null)
        {
          NveException.HandleCfgDataException(error, true);

          StatusMessage = error.Message;
          IsErrorConition = (int)DialogError.Error;
          // The item is stored even on error, so the continuation reloads the project whenever the
          // service returns a non-null item.
          NewNodeItem = ni;
        }
        else
        {
          NewNodeItem = ni;
          IsErrorConition = (int)DialogError.NoError;
          StatusMessage = NodeName + " is added to the current Project";
        }
      });

    }

    #region Validation


    /// <summary>
    /// AddCommand uses this as its CanExecute. It returns whether the current type's required
    /// fields are filled, and it also sets the first unmet requirement as WarningMessage.
    /// </summary>
    private bool IsNodeDataValid()
    {
      // Below the Basic license level, nothing can be added, and no warning is set.
      if ((int)ViewModelLocator.Main.NveLicenseLevel < (int)VLicense.LicenseLevel.Basic) return false;

      bool isValid = true;

      // The -1 sentinel from the NodeType field means no type has been chosen yet.
      if ((int)NodeType == -1)
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Select a Node Type";
        return false;
      }

      switch (NodeType)
      {
        case EvwNodeType.vwnmGAP:
          isValid = IsGapNodeDataValid();
          break;

        case EvwNodeType.vwnmUserCtrNode:
          isValid = IsUserControlNodeDataValid();
          break;

        case EvwNodeType.vwnmEgdControlNode:
          isValid = IsEgdControlNodeDataValid();
          break;

        case EvwNodeType.vwnmObtanixModel:
          isValid = IsObtanixModelNodeDataValid();
          break;

        case EvwNodeType.vwnmExternalModelNode:
          isValid = IsExternalModelNodeDataValid();
          break;

        case EvwNodeType.vwnmEgdModelNode:
          isValid = IsEgdModelNodeDataValid();
          break;

        // default(EvwNodeType) is the enum's zero value, so this case matches only that member.
        // Types not listed here keep the initial true.
        case default(EvwNodeType):
          isValid = IsBaseNodeDataValid();
          break;



      }

      return isValid;

    }

    /// <summary>
    /// Fields are checked in a fixed order, and only the first missing one is reported. For
    /// example, with a DLL but no description, the warning asks for a description even if the name
    /// is also empty.
    /// </summary>
    private bool IsGapNodeDataValid()
    {
      bool valid = true;
      if (NodeDll.Length == 0)
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a DLL for the Node";
        valid = false;
      }
      else if (NodeDescription.Length == 0)
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a Description for the Node";
        valid = false;
      }
      else if (NodeName.Length == 0)
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a Name for the Node";
        valid = false;
      }
      else if (_addNodeMessage)
      {
        // Every field is present and an add has already run. The last add's status is shown, and
        // IsErrorConition is left as that add set it.
        WarningMessage = StatusMessage;
      }
      else
      {
        IsErrorConition = (int)DialogError.NoError;
        WarningMessage = "Select the Add button to add a new GAP node";
      }

      return valid;

    }
    private bool IsUserControlNodeDataValid()
    {
      bool valid = true;
      if (NodeDll.Length == 0)
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a DLL for the Node";
        valid = false;
      }
      else if (NodeDescription.Length == 0)
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a Description for the Node";
        valid = false;
      }
      else if (NodeName.Length == 0)
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a Name for the Node";
        valid = false;
      }
      else if (_addNodeMessage)
      {
        WarningMessage = StatusMessage;
      }
      else
      {
        IsErrorConition = (int)DialogError.NoError;
        WarningMessage = "Select the Add button to add a new User Control node";
      }

      return valid;

    }

    /// <summary>
    /// EGD control nodes need the definition file, description, name, IP, a rate within range,
    /// producer ID, control IP, consumer timeout and consumer ID, checked in that order.
    /// </summary>
    private bool IsEgdControlNodeDataValid()
    {
      bool valid = true;
      if (string.IsNullOrEmpty(NodeEgdDefinition))
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add an IO definition file for the Node";
        valid = false;
      }
      else if (string.IsNullOrEmpty(NodeDescription))
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a Description for the Node";
        valid = false;
      }
      else if (string.IsNullOrEmpty(NodeName))
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a Name for the Node";
        valid = false;
      }
      else if (string.IsNullOrEmpty(NodeIP))
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add an IP for the Node";
        valid = false;
      }
      else if (NodeRate < 5 || NodeRate > 1000)
      {
        // The rate bounds are inclusive. For example, 4 and 1001 are rejected, while 5 and 1000
        // pass.
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Rate must be between 5 and 1000 mS for the Node";
        valid = false;
      }
      else if (string.IsNullOrEmpty(NodeProdID))
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a Producer ID for the Node";
        valid = false;
      }
      else if (string.IsNullOrEmpty(NodeControlIP))
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add the Producer IP for the Control";
        valid = false;
      }
      else if (NodeConsTimeout < 5)
      {
        // A timeout of 5 passes, because only values below 5 are rejected.
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Consumer timeout must be >5 mS for the Node";
        valid = false;
      }
      else if (string.IsNullOrEmpty(NodeConsID))
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a Consumer ID for the Node";
        valid = false;
      }
      else if (_addNodeMessage)
      {
        WarningMessage = StatusMessage;
      }
      else
      {
        IsErrorConition = (int)DialogError.NoError;
        WarningMessage = "Select the Add button to add a new EGD Model node";
      }

      return valid;

    }

    /// <summary>
    /// Obtanix models need an executable, a description and a name. The executable is checked
    /// first.
    /// </summary>
    private bool IsObtanixModelNodeDataValid()
    {

      bool valid = true;

      if (NodeModelExe.Length == 0)
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a Model executable for the Node";
        valid = false;
      }
      else if (NodeDescription.Length == 0)
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a Description for the Node";
        valid = false;
      }
      else if (NodeName.Length == 0)
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a Name for the Node";
        valid = false;
      }
      else if (_addNodeMessage)
      {
        WarningMessage = StatusMessage;
      }
      else
      {
        IsErrorConition = (int)DialogError.NoError;
        WarningMessage = "Select the Add button to add a new Obtanix Model node";
      }

      return valid;
    }

    /// <summary>
    /// External model nodes need only a description and a name. The executable is optional, because
    /// CreateNewNode clears it when no program is specified.
    /// </summary>
    private bool IsExternalModelNodeDataValid()
    {
      bool valid = true;

      if (NodeDescription.Length == 0)
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a Description for the Node";
        valid = false;
      }
      else if (NodeName.Length == 0)
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a Name for the Node";
        valid = false;
      }
      else if (_addNodeMessage)
      {
        WarningMessage = StatusMessage;
      }
      else
      {
        IsErrorConition = (int)DialogError.NoError;
        WarningMessage = "Select the Add button to add a new External Model node";
      }

      return valid;
    }

    /// <summary>
    /// EGD model nodes are checked like EGD control nodes, with two differences: a model number of
    /// at least 1 is also required, and the model IP takes the place of the control IP.
    /// </summary>
    private bool IsEgdModelNodeDataValid()
    {
      bool valid = true;

      if (string.IsNullOrEmpty(NodeEgdDefinition))
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add an IO definition file for the Node";
        valid = false;
      }
      else if (string.IsNullOrEmpty(NodeDescription))
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a Description for the Node";
        valid = false;
      }
      else if (string.IsNullOrEmpty(NodeName))
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a Name for the Node";
        valid = false;
      }
      else if (string.IsNullOrEmpty(NodeIP))
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add an IP for the Node";
        valid = false;
      }
      else if (NodeRate < 5 || NodeRate > 1000)
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Rate must be between 5 and 1000 mS for the Node";
        valid = false;
      }
      else if (NodeModelNumber < 1)
      {
        // Zero and negative model numbers fail this check. For example, the field's initial value
        // of 0 fails it until the user enters 1 or more.
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Model Number must be greater than 0 for the Node";
        valid = false;
      }
      else if (string.IsNullOrEmpty(NodeProdID))
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a Producer ID for the Node";
        valid = false;
      }
      else if (string.IsNullOrEmpty(NodeModelIP))
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a Producer IP for the Model";
        valid = false;
      }
      else if (NodeConsTimeout < 5)
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Consumer timeout must be >5 mS for the Node";
        valid = false;
      }
      else if (string.IsNullOrEmpty(NodeConsID))
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a Consumer ID for the Node";
        valid = false;
      }
      else if (_addNodeMessage)
      {
        WarningMessage = StatusMessage;
      }
      else
      {
        IsErrorConition = (int)DialogError.NoError;
        WarningMessage = "Select the Add button to add a new EGD Model node";
      }

      return valid;

    }

    /// <summary>
    /// The base check needs NodeXcf to name an existing file. A relative name is resolved by
    /// File.Exists against the process's current directory.
    /// </summary>
    private bool IsBaseNodeDataValid()
    {
      bool valid = true;

      if (NodeXcf.Length == 0)
      {
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "Add a valid configuration file for the node";
        valid = false;
      }
      else if (!File.Exists(NodeXcf))
      {
        // A name that does not resolve to an existing file keeps the Add button disabled.
        IsErrorConition = (int)DialogError.Warning;
        WarningMessage = "The specified configuration file does not exist";
        valid = false;
      }
      else if (_addNodeMessage)
      {
        WarningMessage = StatusMessage;
      }
      else
      {
        IsErrorConition = (int)DialogError.NoError;
        WarningMessage = "Select the Add button to add a new GAP node";
      }

      return valid;

    }

    #endregion



  }
}
