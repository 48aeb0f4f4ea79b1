/*
 * Backs a modal dialog that chooses which node variables are logged, at what rate and with which
 * output options, and writes that choice to the node through NativeMethodAccessors. InitDlg sets
 * the node, fetches its variable list from INodeDataService, reads the current log points and
 * settings back from the native layer, and subscribes to server-status messages so the list is
 * fetched again once the node connects. Fetched variables fill ControlVars and a plain name list,
 * which LoadTreeItems groups by the text before the first '.' into the tree the user picks from.
 * Commands add tree branches to SelectedLogVars, load a selection from a text file and choose the
 * output file. On OK, every log point on the node is reset and rewritten. Init clears the cached
 * full tree, so it belongs before InitDlg each time the dialog is shown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using MvvmDialogs.FrameworkDialogs.SaveFile;
using nVe.DataServices;
using nVe.Notifications;
using nVe.Utility;
using nVe.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using VWF;
using VWF.VWF_Common;

namespace nVe.ViewModel.Dialogs
{
	public class DlgDataLoggingViewModel(IDialogService dialogService, INodeDataService clientData) : NveVMBase, IModalDialogViewModel
	{
		/// <summary>
		/// Display text for LogTmdFilePath when no output file is chosen; it is only shown and is
		/// never copied into the node's LogDataPath.
		/// </summary>
		private const string OUTPUT_NOT_SET = "<No Output File Specified>";
		private readonly INodeDataService NodeDataService = clientData;
		private readonly IDialogService DialogService = dialogService;

		private bool? dialogResult;
		public bool? DialogResult
		{
			get => dialogResult;
			private set => SetProperty(ref dialogResult, value);
		}

		#region Commands
		private RelayCommand _okCommand;
		public RelayCommand OkCommand
		{
			get
			{
				// Writes the selection to the node and then closes the dialog by setting
				// DialogResult to true. A blank configuration path produces a log message but does
				// not stop the save.
				return _okCommand ?? (_okCommand = new RelayCommand(() =>
				  {
					  if (GetLogCfgPath().Length == 0)
					  {
						  WLog("datalog configuration path cannot be blank");
					  }
					  SaveLogCfg();
					  DialogResult = true;
					  OnPropertyChanged("DialogResult");
				  }));
			}
		}

		private RelayCommand _ovrdFilterCommand;
		public RelayCommand OvrdFilterCommand
		{
			get
			{
				return _ovrdFilterCommand ?? (_ovrdFilterCommand = new RelayCommand(()=> { },() => true));
			}
		}

		private RelayCommand _filterCommand;
		public RelayCommand FilterCommand
		{
			get
			{
				// Enabled only while VarFilter is non-empty; the VarFilter setter calls
				// NotifyCanExecuteChanged, so the button follows typing.
				return _filterCommand ?? (_filterCommand = new RelayCommand(() =>
				{
					GetFilteredTree();
				}, () => IsFilterOK()));
			}
		}

		private RelayCommand _clearFilterCommand;
		public RelayCommand ClearFilterCommand
		{
			get
			{
				return _clearFilterCommand ?? (_clearFilterCommand = new RelayCommand(() =>
				{
					VarFilter = string.Empty;
					// An empty filter makes LoadTreeItems reuse the cached _fullVarList instead of
					// regrouping every name.
					LoadTreeItems("");
				}, () => true));
			}
		}

		private RelayCommand<ControlVarTreeItemViewModel> _addTreeVarsCommand;
		public RelayCommand<ControlVarTreeItemViewModel> AddTreeVarsCommand
		{
			get
			{
				return _addTreeVarsCommand ?? (_addTreeVarsCommand = new RelayCommand<ControlVarTreeItemViewModel>((p) =>
				{
					// Each name under the chosen tree node is looked up in ControlVars by exact
					// name, and names with no match are skipped. No check is made against
					// SelectedLogVars, so adding the same branch twice lists its variables twice,
					// and SaveLogCfg then writes them twice.
					List<string> varlist = p.GetVarList();
					if (varlist?.Count > 0)
					{
						varlist.ForEach((name) =>
						{
							ControlVar var = GetVarFromListByName(name);
							if (var != null)
							{
								var.IsLogging = true;
								SelectedLogVars.Add(var);
							}
						});
					}

				}));
			}
		}

		private RelayCommand _selectLogFileCommand;
		public RelayCommand SelectLogFileCommand
		{
			get
			{
				return _selectLogFileCommand ?? (_selectLogFileCommand = new RelayCommand(() =>
				{
					// The initial folder and name come from the node's current log path. For
					// example, "C:\logs\run1.tmd" gives folder "C:\logs" and name "run1.tmd".
					// Otherwise they come from the configuration folder and finally from
					// ProjectPath, with "log.tmd" as the name.
					string initialDir = string.Empty;
					string initFileName = "log.tmd";
					if (!string.IsNullOrEmpty(_node.LogDataPath))
					{
						try
						{
							// The FileInfo constructor throws on a malformed path; the catch drops
							// to the fallback folders below.
							FileInfo logfileInfo = new(_node.LogDataPath);
							initialDir = logfileInfo.DirectoryName;
							initFileName = logfileInfo.Name;
						}
						catch (Exception)
						{
							initialDir = string.Empty;
						}
					}

					if (string.IsNullOrEmpty(initialDir))
					{
						initialDir = GetLogCfgPath();
						if (initialDir.Length == 0)
						{
							initialDir = NveAppAttributes.ProjectPath;
						}
					}
					var settings = new SaveFileDialogSettings
					{
						DefaultExt = "tmd",
						Title = "Select the Log file",
						CheckFileExists = false,
						CheckPathExists = true,
						Filter = "Obtanix TMD File (*.tmd)|*.tmd|All Files (*.*)|*.*",
						InitialDirectory = initialDir,
						FileName = initFileName,
						OverwritePrompt = true
					};

					bool? success = DialogService.ShowSaveFileDialog(this, settings);
					// Only a confirmed choice updates both the displayed path and the node's
					// LogDataPath and clears the error flag.
					if (success == true)
					{
						LogTmdFilePath = settings.FileName;
						_node.LogDataPath = settings.FileName;
						IsErrorConition = 0;
						StatusMessage = "Log File Set: " + LogTmdFilePath;
					}
					else if (string.IsNullOrEmpty(_node.LogDataPath))
					{
						// Cancelling with no log file set shows it as not set; a set path stays.
						LogTmdFilePath = OUTPUT_NOT_SET;
						_node.LogDataPath = string.Empty;
					}
				}
				));
			}
		}


		private RelayCommand _readLogCfgFileCommand;
		public RelayCommand ReadLogCfgFileCommand
		{
			get
			{
				return _readLogCfgFileCommand ?? (_readLogCfgFileCommand = new RelayCommand(() =>
				{
					// Empty unless the node is GAP type with a non-empty XCfg, so reading a saved
					// selection needs that configuration path.
					string cfgPath = GetLogCfgPath();
					if (cfgPath.Length == 0)
					{
						NLog($"Can not determine the Data Log Configuration file path, node must be connected to configure logging");
						return;
					}
					var settings = new OpenFileDialogSettings
					{
						InitialDirectory = cfgPath,
						Title = "Load settings",
						Filter = $"LogVarFile (.txt)|*.txt|Log Config File (.{NveAppAttributes.ConfigFileExtLog})|*.{NveAppAttributes.ConfigFileExtLog}",
						CheckFileExists = true
					};

					bool? success = DialogService.ShowOpenFileDialog(this, settings);
					if (success == true)
					{
						// The file replaces the current selection, but only names already present
						// in ControlVars are taken over.
						ReadLogCfgFromTextFile(settings.FileName);
					}
				}
				));
			}
		}

		/// <summary>
		/// Clears the node's log points first, so points left over from a longer earlier list are
		/// removed. Each selected variable is then written in list order with a 1-based index; for
		/// example, three selected variables become points 1, 2 and 3. The reset call sits outside
		/// the try, while exceptions from the per-point and settings calls are reported as
		/// critical.
		/// </summary>
		private void SaveLogCfg()
		{
			NativeMethodAccessors.ResetNodeLogPoints(NodeID);
			int nPoints = SelectedLogVars.Count;
			try
			{
				for (int i = 0; i < nPoints; i++)
				{
					NativeMethodAccessors.SetNodeLogPoint(NodeID, i + 1, SelectedLogVars[i].VarName, SelectedLogVars[i].IsLogging ? "TRUE" : "FALSE", SelectedLogVars[i].Comment);
				}
				// The flags go in the same order ReadLogCfg reads them back: TimeZero pairs with
				// timetag, NoCategory with keeponupdate, then CommentOnly and NoFieldName, and
				// LogRate with hz.
				NativeMethodAccessors.SetNodeLogPointSettings(NodeID, "ASCII_FORMAT", TimeZero, NoCategory, CommentOnly, NoFieldName, (uint)LogRate);
			}
			catch (Exception e)
			{
				NveException.HandleCriticalException(new NveException(e.Message));
			}
		}

		private RelayCommand _showHelpCommand;
		public RelayCommand ShowHelpCommand
		{
			get
			{
				return _showHelpCommand ?? (_showHelpCommand = new RelayCommand(() =>
				  {
					  MainViewModel mvm = ViewModelLocator.Main;
					  // Help is delegated to the main view model, and only when its command can
					  // currently execute.
					  if (mvm?.ShowHelpHtmlCommand.CanExecute(null) == true)
					  {
						  mvm.ShowHelpHtmlCommand.Execute("GAP Node Data Logging.html");
					  }
				  }));
			}
		}
		#endregion

		#region Fields and Properties

		private bool _isVarSelected = false;
		public bool IsVarSelected
		{
			get => _isVarSelected;
			set
			{
				if (_isVarSelected == value) { return; }
				_isVarSelected = value;
				OnPropertyChanged("IsVarSelected");
			}
		}

		private string _windowTitle = "Data Logging Configuration";
		public string WindowTitle
		{
			get => _windowTitle;
			set
			{
				if (_windowTitle == value) { return; }
				_windowTitle = value;
				OnPropertyChanged("WindowTitle");
			}
		}

		private int _logRate = 5;
		public int LogRate
		{
			get => _logRate;
			set
			{
				if (_logRate == value) { return; }
				_logRate = value;
				OnPropertyChanged("LogRate");
			}
		}

		private string _logTmdFilePath = OUTPUT_NOT_SET;
		public string LogTmdFilePath
		{
			get => _logTmdFilePath;
			set
			{
				if (_logTmdFilePath == value) { return; }
				_logTmdFilePath = value;
				OnPropertyChanged("LogTmdFilePath");
			}
		}

		private bool _timeZero = false;
		public bool TimeZero
		{
			get => _timeZero;
			set
			{
				if (_timeZero == value) { return; }
				_timeZero = value;
				OnPropertyChanged("TimeZero");
			}
		}

		private bool _noCategory = false;
		public bool NoCategory
		{
			get => _noCategory;
			set
			{
				if (_noCategory == value) { return; }
				_noCategory = value;
				OnPropertyChanged("NoCategory");
			}
		}

		private bool _noFieldName = false;
		public bool NoFieldName
		{
			get => _noFieldName;
			set
			{
				if (_noFieldName == value) { return; }
				_noFieldName = value;
				OnPropertyChanged("NoFieldName");
			}
		}

		private bool _commentOnly = false;
		public bool CommentOnly
		{
			get { return _commentOnly; }
			set
			{
				if (_commentOnly == value) { return; }
				_commentOnly = value;
				OnPropertyChanged("CommentOnly");
			}
		}

		private string _varFilter = string.Empty;
		public string VarFilter
		{
			get => _varFilter;
			set
			{
				if (_varFilter == value) { return; }
				_varFilter = value;
				OnPropertyChanged(nameof(VarFilter));
				FilterCommand.NotifyCanExecuteChanged();
			}
		}

		/// <summary>
		/// Set to 1 by GetLogSettings when the node has no log path, and set back to 0 when a path
		/// exists or one is chosen.
		/// </summary>
		private int _isErrorConition = 0;
		public int IsErrorConition
		{
			get => _isErrorConition;
			set
			{
				if (_isErrorConition == value) { return; }
				_isErrorConition = value;
				OnPropertyChanged(nameof(IsErrorConition));
			}
		}

		private string _statusMessage = string.Empty;
		public string StatusMessage
		{
			get => _statusMessage;
			set
			{
				if (_statusMessage == value) { return; }
				_statusMessage = value;
				OnPropertyChanged(nameof(StatusMessage));
			}
		}

		private ControlVar _selectedLogVar;
		public ControlVar SelectedLogVar
		{
			get => _selectedLogVar;
			set
			{
				if (_selectedLogVar == value) { return; }
				_selectedLogVar = value;
				OnPropertyChanged(nameof(SelectedLogVar));
				// Keeps IsVarSelected in step with whether a log variable is selected.
				IsVarSelected = (value is not null);
			}
		}


		private readonly ObservableCollection<ControlVar> _selectedLogVars = [];
		public ObservableCollection<ControlVar> SelectedLogVars => _selectedLogVars;

		private readonly ObservableCollection<ControlVar> _controlVars = [];
		public ObservableCollection<ControlVar> ControlVars => _controlVars;

		private NodeItem _node = null;
		/// <summary>
		/// Cached from the node in the Node setter; GetControlVars and GetLogCfgPath branch on this
		/// cached value.
		/// </summary>
		private EvwNodeType _nodeType = EvwNodeType.NONE;
		public NodeItem Node
		{
			get => _node;
			set
			{
				// Null is ignored, so once set Node never returns to null. Assigning the same node
				// again skips the refresh of NodeID and LogTmdFilePath.
				if (value is null || _node == value)
				{ return; }
				_node = value;
				_nodeType = _node.NodeType;
				NodeID = _node.NodeID;
				// Takes the raw path, which may be empty; GetLogSettings swaps an empty path for
				// OUTPUT_NOT_SET.
				LogTmdFilePath = _node.LogDataPath;
				OnPropertyChanged(nameof(Node));
			}
		}

		private uint _nodeID = 0;
		public uint NodeID
		{
			get => _nodeID;
			set
			{
				if (_nodeID == value) { return; }
				_nodeID = value;
				OnPropertyChanged("NodeID");
			}
		}

		private string _nodeStatus = string.Empty;
		public string NodeStatus
		{
			get => _nodeStatus;
			private set
			{
				if (_nodeStatus == value) { return; }
				_nodeStatus = value;
				OnPropertyChanged("NodeStatus");
			}
		}


		private uint _cid = 0;
		public uint CID
		{
			get => _cid;
			set
			{
				if (_cid == value) { return; }
				_cid = value;
				OnPropertyChanged("CID");
			}
		}


		private readonly ObservableCollection<ControlVarTreeItemViewModel> _varnameTreeItems = [];
		public ObservableCollection<ControlVarTreeItemViewModel> VarnameTreeItems => _varnameTreeItems;


		private string _searchText = string.Empty;
		public string SearchText
		{
			get => _searchText;
			set
			{
				if (_searchText == value) { return; }
				_searchText = value;
				OnPropertyChanged("SearchText");
			}
		}

		/// <summary>
		/// _varnameslist holds every fetched name in fetch order and is the source for grouping.
		/// _fullVarList caches the unfiltered tree, built once until Init clears it.
		/// </summary>
		private readonly List<string> _varnameslist = [];
		private readonly ObservableCollection<ControlVarTreeItemViewModel> _fullVarList = [];

		public static bool IsIoSwitch => false;


		private bool _canGoToGap = false;
		public bool CanGoToGap
		{
			get => _canGoToGap;
			set
			{
				if (_canGoToGap == value) { return; }
				_canGoToGap = value;
				OnPropertyChanged("CanGoToGap");
			}
		}

		private RelayCommand _goToGAPCommand;
		public RelayCommand GoToGAPCommand
		{
			get
			{
				return _goToGAPCommand ?? (_goToGAPCommand = new RelayCommand(() =>
				{
					ViewModelLocator.Main?.GoToGap(Node, SelectedLogVar.VarName);
				},
				() => SelectedLogVar != null));
			}
		}

		private bool _canAddToView = false;
		public bool CanAddToView
		{
			get => _canAddToView;
			set
			{
				if (_canAddToView == value) { return; }
				_canAddToView = value;
				OnPropertyChanged("CanAddToView");
			}
		}

		private bool _showContextMenu = false;
		public bool ShowContextMenu
		{
			get => _showContextMenu;
			set
			{
				if (_showContextMenu == value) { return; }
				_showContextMenu = value;
				OnPropertyChanged("ShowContextMenu");
			}
		}

		private void GetLogSettings()
		{
			if (NodeID == 0)
			{
				NLog("Node ID is not set");
			}
			LogTmdFilePath = _node.LogDataPath;
			// An empty node path shows the placeholder and raises the error flag; any other path
			// is shown as set.
			if (LogTmdFilePath.Length == 0)
			{
				LogTmdFilePath = OUTPUT_NOT_SET;
				IsErrorConition = 1;
				StatusMessage = "Log file path is not set. The default log.tmd file in the debug folder will be used.";
			}
			else
			{
				StatusMessage = "Log File Set: " + LogTmdFilePath;
				IsErrorConition = 0;
			}
		}

		private void GetControlVars()
		{
			ControlVars.Clear();
			// Only GAP nodes that are CONNECTED or HEARTBEAT fetch variables. Every other case
			// leaves ControlVars empty after the Clear above.
			switch (_nodeType)
			{
				case EvwNodeType.NONE:
					StatusMessage = $"Project Node Type is not set. Node Status: {NdMsg.GetStat(Node.NodeServerStatus)}";
					ILog(StatusMessage);
					break;
				case EvwNodeType.GAP:
					if (Node.NodeServerStatus == NdMsg.EStatus.CONNECTED || Node.NodeServerStatus == NdMsg.EStatus.HEARTBEAT)
					{
						GetGapControlVars();
					}
					break;
				default:
					break;
			}
		}

		private void GetFilteredTree()
		{
			LoadTreeItems(VarFilter);
		}


		private bool IsFilterOK()
		{
			if (VarFilter.Length == 0)
			{
				return false;
			}
			return true;
		}


		private void GetGapControlVars()
		{
			// ControlVars was cleared by GetControlVars, so this callback only appends to it. On
			// error the exception is handled and both lists are left as they were; otherwise the
			// name list is rebuilt and the tree reloaded.
			NodeDataService.GetGapVarsList(Node, false,
				(varsList, error) =>
				{
					if (error != null)
					{
						NveException.HandleNodeDataException(error, true);
						return;
					}

					_varnameslist.Clear();

					foreach (var var in varsList)
					{
						ControlVars.Add(new GapVar(var));
						_varnameslist.Add(var.VarName);
					}
					LoadTreeItems(string.Empty);
				});
		}

		/// <summary>
		/// Linear, case-sensitive search returning the first variable whose name matches exactly,
		/// or null when none does.
		/// </summary>
		private ControlVar GetVarFromListByName(string varName)
		{
			ControlVar var = null;
			foreach (ControlVar item in ControlVars)
			{
				if (item.VarName == varName)
				{
					return item;
				}
			}
			return var;
		}

		private string GetLogCfgPath()
		{
			string dir = string.Empty;
			// The folder of the node's configuration file is used, for example
			// "D:\proj\cfg\node.cfg" gives "D:\proj\cfg".
			if (_nodeType == EvwNodeType.GAP && Node.XCfg.Length > 0)
			{
				dir = Path.GetDirectoryName(Node.XCfg);
			}
			return dir;
		}


		private void ReadLogCfgFromTextFile(string pathName)
		{
			if (!File.Exists(pathName))
			{
				//this is normal when logging for the first time so we do not raise an exception
				return;
			}
			// Each line is read as a name, optionally followed by a comma and a comment; text
			// after a second comma is dropped. For example, "Tank.Level,main level" selects
			// Tank.Level with comment "main level". The four output flags are reset to false,
			// while LogRate keeps its current value.
			var contents = File.ReadAllLines(pathName);
			int pointCount = contents.Length;
			SelectedLogVars.Clear();
			TimeZero = false;
			NoCategory = false;
			CommentOnly = false;
			NoFieldName = false;

			for (int i = 0; i < pointCount; i++)
			{
				string[] terms = contents[i].Split(new char[] { ',' });
				if (terms.Length == 0)
				{
					continue;
				}
				ControlVar var = GetVarFromListByName(terms[0]);
				if (var != null)
				{
					var.IsLogging = true;
					if (terms.Length > 1)
					{
						var.Comment = terms[1];
					}
					SelectedLogVars.Add(var);
				}
			}
		}


		/// <summary>
		/// Reads points from index 1 upward until the native call returns false, so the first
		/// missing index ends the list. Points whose name is not in ControlVars are skipped, but
		/// the index still advances.
		/// </summary>
		private void ReadLogCfg()
		{
			SelectedLogVars.Clear();
			int pointIndex = 1;
			string vref = "";
			string log = "";
			string comment = "";

			while (NativeMethodAccessors.GetNodeLogPoint(NodeID, pointIndex, ref vref, ref log, ref comment))
			{
				ControlVar var = GetVarFromListByName(vref);
				if (var != null)
				{
					// A case-sensitive substring test, matching the "TRUE"/"FALSE" strings
					// SaveLogCfg writes.
					var.IsLogging = log.Contains("TRUE");
					var.Comment = comment;
					SelectedLogVars.Add(var);
				}
				pointIndex++;
			}
			string format = "";
			bool timetag = false;
			bool keeponupdate = false;
			bool commentonly = false;
			bool nofieldname = false;
			UInt32 hz = 5;

			// If the settings cannot be read, the flags return to false and the rate to its
			// default of 5.
			if (!NativeMethodAccessors.GetNodeLogPointSettings(NodeID, ref format, ref timetag, ref keeponupdate, ref commentonly, ref nofieldname, ref hz))
			{
				TimeZero = false;
				NoCategory = false;
				CommentOnly = false;
				NoFieldName = false;
				LogRate = 5;
				return;
			}
			TimeZero = timetag;
			NoCategory = keeponupdate;
			CommentOnly = commentonly;
			NoFieldName = nofieldname;
			LogRate = (int)hz;
		}

		/// <summary>
		/// Names are grouped by the text before their first '.'. For example, "Pump.Speed",
		/// "Pump.On" and "Tank.Level" give groups Pump (2 names) and Tank (1 name). Only the
		/// unfiltered tree is cached; a filtered tree is rebuilt on every call.
		/// </summary>
		private void LoadTreeItems(string filter = "")
		{
			if (filter.Length == 0)
			{
				if (!_fullVarList.Any())
				{
					List<IGrouping<string, string>> groupedvarlist = [.. _varnameslist.GroupBy((string name) => GetNodeName(name))];
					for (int i = 0; i < groupedvarlist.Count; i++)
					{
						_fullVarList.Add(new(groupedvarlist[i].Key, [.. groupedvarlist[i]]));
					}
				}
				VarnameTreeItems.Clear();
				foreach (var item in _fullVarList)
				{
					VarnameTreeItems.Add(item);
				}
			}
			else
			{
				VarnameTreeItems.Clear();

                // Names not containing the filter map to an empty string and are dropped by the
                // length test before grouping. For example, filter "speed" keeps only Pump.Speed
                // under Pump, since the match ignores case.
                List<IGrouping<string, string>> groupedvarlist = [.. _varnameslist.Select((x) => GetFilteredName(x, filter)).ToList().Where((y) => y.Length > 0).ToList().GroupBy((string name) => GetNodeName(name))];
				for (int i = 0; i < groupedvarlist.Count; i++)
				{
					ControlVarTreeItemViewModel item = new(groupedvarlist[i].Key, [.. groupedvarlist[i]]);
					// With fewer than 20 groups the filtered tree opens fully, so matches are
					// visible without expanding by hand.
					if (groupedvarlist.Count < 20)
					{
						item.ExpandAllNodes(true);
					}
					VarnameTreeItems.Add(item);
				}
			}
		}

		/// <summary>
		/// Get the Node portion of a specified varname in a project (GAP only)
		/// Only anything up to teh first '.' is returned
		/// </summary>
		/// <param name="varname"></param>
		/// <returns></returns>
		private static string GetNodeName(string varname)
		{
			// Captures everything before the first '.'. "Pump.Speed" and "Pump" both give "Pump",
			// while a name beginning with '.' does not match and gives an empty string.
			string pattern = @"^([^.]+)(\..*)?";
			if (string.IsNullOrEmpty(varname))
			{
				return string.Empty;
			}
			string strReturn = string.Empty;
			try
			{
				if (Regex.IsMatch(varname, pattern))
				{
					strReturn = Regex.Match(varname, pattern).Result("$1");
				}
			}
			catch (NotSupportedException)
			{
				return string.Empty;
			}
			catch (ArgumentException)
			{
				return string.Empty;
			}
			return strReturn;
		}

		private static string GetFilteredName(string varname, string filter)
		{
			if (string.IsNullOrEmpty(varname))
			{
				return string.Empty;
			}
			string strReturn = string.Empty;
			// Case-insensitive match under the current culture; LoadTreeItems calls this only with
			// a non-empty filter.
			if (varname.Contains(filter, StringComparison.CurrentCultureIgnoreCase))
			{
				strReturn = varname;
			}

			return strReturn;
		}
		#endregion

		public void Init()
		{
			MainViewModel mvm = ViewModelLocator.Main;
			TransformScale = mvm.TransformScale;

			DialogResult = null;
			// Clearing the cache makes the next unfiltered LoadTreeItems regroup from the current
			// name list rather than reuse a previous node's tree.
			_fullVarList.Clear();
		}

		public void InitDlg(NodeItem nd)
		{
			// A null node throws, so the steps below always run with a node set.
			Node = nd ?? throw new ArgumentNullException(nameof(nd));
			WindowTitle = $"Data Logging Configuration -- {Node.NodeName}";

			if (Node is not null)
			{
				GetControlVars();
				GetLogSettings();
			}
			ReadLogCfg();

			// Registration happens once per instance, so calling InitDlg again does not add a
			// second handler.
			if (!WeakReferenceMessenger.Default.IsRegistered<NotificationMessage<ConnectionNotification>>(this))
			{
				WeakReferenceMessenger.Default.Register<NotificationMessage<ConnectionNotification>>(this, (r, nm) =>
					{
						// Only "serverstatus" notifications for this node's ID are handled, and
						// only when they are untargeted or aimed at this instance. On CONNECTED or
						// HEARTBEAT with an empty ControlVars, the variables and log settings are
						// fetched again. Any other status clears ControlVars, while the tree and
						// SelectedLogVars are left as they are.
						if (nm.Notification == "serverstatus")
						{
							if (nm.Target is not null && nm.Target != this)
							{ return; }
							if (Node is null)
							{ return; }
							if (Node.NodeID != nm.Content.NodeID)
							{
								return;
							}
							Node.NodeServerStatus = nm.Content.NodeStatus;
							if (Node.NodeServerStatus == NdMsg.EStatus.CONNECTED || Node.NodeServerStatus == NdMsg.EStatus.HEARTBEAT)
							{
								if (ControlVars.Count == 0)
								{
									GetControlVars();
									GetLogSettings();
								}
							}
							else
							{
								ControlVars.Clear();
							}
						}
					});
			}
		}

	}
}
