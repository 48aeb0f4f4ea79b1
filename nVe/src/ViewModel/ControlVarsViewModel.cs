/*
 * Workspace view model for one GAP node's control variables. Each fetch from the node data service
 * fills ControlVars and a name list. The name list feeds a tree grouped by the text before the
 * first period, which can be filtered. Users copy variables from the tree into SelectedVars, which
 * is saved to and read from a view file in the node's config path. A DispatcherTimer polls the
 * values of the selected rows. Messenger notifications about server status and reloads trigger
 * refetches, and any change to SelectedVars marks the tab as modified unless
 * _dontUpdateModifiedFlag is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MvvmDialogs;
using nVe.DataServices;
using nVe.Notifications;
using nVe.Utility;
using nVe.Utils;
using nVe.ViewModel.Dialogs;
using nVe.Views.Dialogs;
using VWF;
using VWF.VWF_Common;
using FrameworkMessenger = CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger;

namespace nVe.ViewModel
{
    public class ControlVarsViewModel : WorkspaceViewModel
    {
        private readonly IConfigDataService ConfigDataService;
        private readonly INodeDataService NodeDataService;
        private readonly IDialogService DialogService;
        /// <summary>
        /// Shared tune dialog view model taken from the locator. Its close event is subscribed in
        /// the constructor and removed in OnDispose, so TuneVarClosed must check Owner to act only
        /// on dialogs this instance filled.
        /// </summary>
        private readonly DlgTuneViewModel DlgTune;
        /// <summary>
        /// State for ToggleUpdatesCommand. It flips on every execution, so it has to stay in step
        /// with whether modelUpdateTimer is running; GetControlVars and TurnOffGAPVariableUpdates
        /// toggle only when the timer exists.
        /// </summary>
        private bool _startUpdatesChecked;

        /// <summary>
        /// While true, changes to SelectedVars leave ModifiedFlag alone. Bulk reloads set it so
        /// that reading a view file or refreshing indexes does not mark the view as edited.
        /// </summary>
        private bool _dontUpdateModifiedFlag;
        // Update Timer
        private DispatcherTimer modelUpdateTimer;

        #region Commands and Toggles

        private RelayCommand<IList> _selectItemsCommand;
        private RelayCommand _filterCommand;
        private RelayCommand _ovrdFilterCommand; 
        private RelayCommand _clearFilterCommand;
        private RelayCommand _toggleUpdatesCommand;
        private RelayCommand _showTuneCommand;
        private RelayCommand _setUpdateRateCommand;
        private RelayCommand _setCurrentValuesCommand;
        private RelayCommand _saveViewCommand;
        private RelayCommand _deleteViewCommand;
        private RelayCommand _refreshTreeCommand;
        private RelayCommand _insertBlankLineCommand;
        private RelayCommand<ControlVarTreeItemViewModel> _addTreeVarsCommand;
        private RelayCommand _goToGAPCommand;
        private RelayCommand _deleteSelectedCommand;
        private RelayCommand _showHelpCommand;

        private bool _isVarSelected;
        private bool _isSingleVarSelected;
        private bool _progressBarOn;
        /// <summary>
        /// Button caption that alternates between "Start Updates" and "End Updates" with the toggle
        /// state.
        /// </summary>
        private string _startEndToggleText = "Start Updates";

        #endregion

        /// <summary>
        /// Poll interval in milliseconds. The UpdateFreq setter also stores it in the node config,
        /// so it persists with the project.
        /// </summary>
        private int _updateFreq = 250;
        private string _varFilter = string.Empty;
        private string _statusMessage = string.Empty;
        /// <summary>
        /// "None" is shown while no filter is applied; FilterCommand replaces it with the quoted
        /// filter text.
        /// </summary>
        private string _filterMessage = "None";
        private int _totalVarCount = 0;
        private ControlVar _selectedVarItem = null;

        private bool _canGoToGap = false;
        private bool _canAddToView = false;
        private bool _showContextMenu= false;

        private NodeItem _node;
        private EvwNodeType _nodeType = EvwNodeType.NONE;

        /// <summary>
        /// Rows of this view, in the order they are shown and saved. Entries are the same objects
        /// held in ControlVars, plus blank ControlVar instances used as separator lines.
        /// </summary>
        private readonly ObservableCollection<ControlVar> _selectedVars = new ObservableCollection<ControlVar>();
        /// <summary>
        /// Every variable the node reported on the last fetch. SelectedVars and the tune dialog
        /// work on these objects, looked up by name.
        /// </summary>
        private readonly ObservableCollection<ControlVar> _controlVars = new ObservableCollection<ControlVar>();

        /// <summary>
        /// Collection the tree binds to. It holds either the cached groups from _fullVarList or
        /// freshly built filtered groups.
        /// </summary>
        private readonly ObservableCollection<ControlVarTreeItemViewModel> _varnameTreeItems = new ObservableCollection<ControlVarTreeItemViewModel>();
        public ObservableCollection<ControlVarTreeItemViewModel> VarnameTreeItems
        {
            get { return _varnameTreeItems; }
        }

        private string _searchText = string.Empty;

        public string SearchText
        {
            get => _searchText;

            set
            {
                if (value == _searchText)
                {
                    return;
                }

                _searchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        /// <summary>
        /// Names of all node variables, rebuilt on each fetch; both the full and the filtered tree
        /// are grouped from this list.
        /// </summary>
        private readonly List<string> _varnameslist = new List<string>();
        /// <summary>
        /// Cache of the unfiltered tree groups. LoadTreeItems fills it only while it is empty, so
        /// RefreshTreeCommand and ClearVarLists clear it to force a rebuild from new names.
        /// </summary>
        private readonly ObservableCollection<ControlVarTreeItemViewModel> _fullVarList = new ObservableCollection<ControlVarTreeItemViewModel>();


        /// <summary>
        /// Receives the grid's current selection. A null list fails both property patterns, so both
        /// flags become false; a list of 3 items gives IsVarSelected true and IsSingleVarSelected
        /// false.
        /// </summary>
        public RelayCommand<IList> SelectItemsCommand =>
            _selectItemsCommand ??= new RelayCommand<IList>( selectedItems =>
                {
                    IsSingleVarSelected = ( selectedItems is { Count: 1 } );
                    IsVarSelected = (selectedItems is { Count: > 0 });
                },
                selectedItems =>
                {
                    return true;
                });

        /// <summary>
        /// Rebuilds the tree from names containing VarFilter. It can run only while VarFilter is
        /// non-empty, and the VarFilter setter re-evaluates that after each change.
        /// </summary>
        public RelayCommand FilterCommand =>
            _filterCommand ?? (_filterCommand = new RelayCommand(() =>
            {
                    GetFilteredTree();
                    // For example, a filter of pump shows "pump" with the quotes in the status
                    // text.
                    FilterMessage = "\"" + VarFilter + "\"";
            },
                () =>
                {
                    return IsFilterOK();
                }));

        public RelayCommand OvrdFilterCommand =>
            _ovrdFilterCommand ?? (_ovrdFilterCommand = new RelayCommand(() =>
            {
            }));

        public RelayCommand ClearFilterCommand =>
            _clearFilterCommand ?? (_clearFilterCommand = new RelayCommand(() =>
            {
                // Emptying the filter and loading with "" returns the tree to the cached
                // unfiltered groups instead of regrouping all names.
                VarFilter = string.Empty;
                LoadTreeItems("");
                FilterMessage = "None";
            }));

        /// <summary>
        /// Starts or stops polling. Before starting, it reads the rate stored on the node so that a
        /// rate set elsewhere takes effect; a non-numeric stored rate leaves UpdateFreq as it was.
        /// </summary>
        public RelayCommand ToggleUpdatesCommand =>
            _toggleUpdatesCommand ?? (_toggleUpdatesCommand = new RelayCommand(() =>
            {
                _startUpdatesChecked = !_startUpdatesChecked;
                if (_startUpdatesChecked)
                {
                    if (int.TryParse(_node.GetNodeVarUpdateRate(), out var ival))
                    {
                        UpdateFreq = ival;
                    }

                    // Each start creates a new timer with the current interval. A rate changed
                    // while polling only applies at the next start.
                    StartModelTimer(UpdateFreq);
                    StartEndToggleText = "End Updates";
                    ProgressBarOn = true;
                }
                else
                {
                    StopModelTimer();
                    StartEndToggleText = "Start Updates";
                    ProgressBarOn = false;
                }
            }));

        /// <summary>
        /// Opens the tune dialog through the main view model, then fills the shared DlgTune with
        /// the selected row, config path, node and this instance as Owner. The result comes back
        /// through EventTuneVarClosed into TuneVarClosed. The command is enabled only while the
        /// node's DLL is loaded.
        /// </summary>
        public RelayCommand ShowTuneCommand =>
            _showTuneCommand ?? (_showTuneCommand = new RelayCommand(() =>
            {
                if (SelectedVarItem == null)
                {
                    return;
                }
                ViewModelLocator.Main.ShowGapTune();

                DlgTune.Init();
                DlgTune.ControlVariable = SelectedVarItem;
                DlgTune.DllPath = _node.GetConfigPath();
                DlgTune.Owner = this;
                DlgTune.Node = _node;
            },
                () => IsNodeDllLoaded
            ));

        /// <summary>
        /// Every instance subscribed to the shared DlgTune receives every close event, so the
        /// nested checks keep only closes whose Owner is this instance. The update runs on the
        /// application dispatcher because SelectedVars is bound to the view.
        /// </summary>
        private void TuneVarClosed(object sender, EventArgs ae)
        {
            if (sender is DlgTuneViewModel dlgVm)
            {
                if (dlgVm.Owner is ControlVarsViewModel myself)
                {
                    if (myself.Equals(this))
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            var dlg = ViewModelLocator.DlgTune;
                            if (ae is TuneCloseEventArgs {OkPressed: true} ce)
                            {
                                // On OK, the row is refreshed only when the dialog's comment or
                                // new setting differs from the variable; the value written into
                                // the row is dlg.CurrentSetting.
                                if ( (dlg.Comment != dlg.ControlVariable.Comment) || (dlg.NewSetting != dlg.ControlVariable.VarValue) )
                                {
                                    UpdateSelectedVar(dlg.ControlVariable.VarName, dlg.Comment, dlg.CurrentSetting);
                                }
                            }
                            else
                            {
                                // A close without OK still writes the dialog's comment and current
                                // setting back into the row.
                                UpdateSelectedVar(dlg.ControlVariable.VarName, dlg.Comment, dlg.CurrentSetting);
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Fills the rate dialog from the node's stored rate. On OK, a valid integer goes through
        /// UpdateFreq, which persists it; other input is logged and the rate is unchanged. The
        /// command is enabled only while a project is loaded.
        /// </summary>
        public RelayCommand SetUpdateRateCommand =>
            _setUpdateRateCommand ?? (_setUpdateRateCommand = new RelayCommand(() =>
            {
                var dlg = ViewModelLocator.DlgSetUpdateRate;
                dlg.Init();

                if (int.TryParse(_node.GetNodeVarUpdateRate(), out var ival))
                {
                    UpdateFreq = ival;
                }

                dlg.UpdateRate = UpdateFreq.ToString(CultureInfo.InvariantCulture);
                bool? result = DialogService.ShowDialog<DlgSetUpdateRateView>(this, dlg);

                if (result.GetValueOrDefault())
                {
                    if (int.TryParse(dlg.UpdateRate, out ival))
                    {
                        UpdateFreq = ival;
                    }
                    else
                    {
                        WLog("Could not convert " + dlg.UpdateRate +
                             " to valid integer (ms)");
                    }
                }

            }, () => IsProjectLoaded));

        /// <summary>
        /// Writes the VarValue of each tunable selected row to the node by index. A failed write is
        /// reported for that variable and the loop moves on to the next row. Rows that are not
        /// tunable are skipped.
        /// </summary>
        public RelayCommand SetCurrentValuesCommand =>
            _setCurrentValuesCommand ?? (_setCurrentValuesCommand = new RelayCommand(() =>
            {
                Cursor.Current = Cursors.WaitCursor;

                foreach (var cv in SelectedVars)
                {
                    if (cv.IsTunable)
                    {
                        if (!NodeDataService.SetGapValueByIndex(cv.NodeID, cv.Index, cv.VarValue))
                        {
                            NveException.HandleNodeDataException
                                (new NveException("Could not set " + cv.VarName + " to value: " + cv.VarValue));
                        }

                        // A short sleep and a message pump between writes let the window keep
                        // handling events while a long list is written.
                        System.Threading.Thread.Sleep(1);
                        NativeMethodAccessors.DoMessagePump();
                    }
                }

                Cursor.Current = Cursors.Default;
            }, () => IsNodeDllLoaded));

        /// <summary>
        /// Saves the rows to &lt;config path&gt;/&lt;DisplayNameUnMod&gt;.&lt;GAP extension&gt;,
        /// replacing the file. Each row becomes one "name,value,comment" line; for example,
        /// Pump1.Speed with value 5 and comment max gives "Pump1.Speed,5,max".
        /// </summary>
        public RelayCommand SaveViewCommand =>
            _saveViewCommand ?? (_saveViewCommand = new RelayCommand(() =>
            {
                // Write to file overwriting what already exist
                string pathName = NetSimUtils.CombinePathClean
                    (_node.GetConfigPath(), DisplayNameUnMod + "." + NveAppAttributes.ConfigFileExtGap);
                var cnt = SelectedVars.Count;

                // All lines are built before the file is opened, so a failure while building a
                // string leaves the old file untouched.
                string[] lines = new string[cnt];
                for (int i = 0; i < cnt; ++i)
                {
                    string vName = SelectedVars[i].VarName;
                    if (vName.Contains(","))
                    {
                        // A name containing a comma would split into extra fields when read back,
                        // so it is wrapped in a marker pair that ReadVarsFromFile looks for before
                        // splitting. Comments are written unwrapped; the reader keeps everything
                        // after the value as the comment.
                        vName = "!UnI^qUe!" + vName + "!UnI^qUe!";
                    }
                    lines[i] = vName + "," + SelectedVars[i].VarValue + "," + SelectedVars[i].Comment;
                }

                try
                {
                    using (StreamWriter outputFile = new StreamWriter(pathName, false))
                    {
                        for (int i = 0; i < cnt; ++i)
                        {
                            outputFile.WriteLine(lines[i]);
                        }
                    }

                    // The modified flag is cleared only after a complete write; on an exception a
                    // warning is shown and the tab stays marked as modified.
                    ClearModifiedFlag();
                }
                catch (Exception ex)
                {
                    NveException.HandleWarningException(new NveException(ex.Message));
                }
            }));

        /// <summary>
        /// When the view file exists, asks for confirmation, deletes the file, clears the modified
        /// flag and closes the tab. When there is no file, it only clears the modified flag.
        /// </summary>
        public RelayCommand DeleteViewCommand => _deleteViewCommand
            ?? (_deleteViewCommand = new RelayCommand(() =>
            {
                string pathName = NetSimUtils.CombinePathClean
                    (_node.GetConfigPath(), DisplayNameUnMod + "." + NveAppAttributes.ConfigFileExtGap);

                if ( File.Exists(pathName) )
                {
                    // If Main is null the result is null, GetValueOrDefault yields false, and
                    // nothing is deleted.
                    var result = ViewModelLocator.Main?.ShowYesNoDialog
                        ("Delete Existing View", "Do you want to delete this view?", DIALOG_ICON.Warn);
                    if (result.GetValueOrDefault())
                    {
                        try
                        {
                            File.Delete(pathName);
                            ClearModifiedFlag();
                        }
                        catch (Exception ex)
                        {
                            NveException.HandleWarningException(new NveException(ex.Message));
                        }

                        if (CloseCommand.CanExecute(null))
                        {
                            CloseCommand.Execute(null);
                        }
                        
                    }
                }
                else
                {
                    ClearModifiedFlag();
                }
            }));

        public RelayCommand RefreshTreeCommand =>
            _refreshTreeCommand ?? (_refreshTreeCommand = new RelayCommand(() =>
            {
                // reload variables for refresh
                _fullVarList.Clear();
                // Clearing _fullVarList first makes LoadTreeItems regroup from the reloaded names;
                // passing true clears ControlVars and asks the service to reload.
                GetGapControlVars(true);
            }));

        /// <summary>
        /// Inserts an empty ControlVar above the selected row. When no row matches the selection,
        /// the loop ends with i equal to Count, and Insert at Count appends the blank line at the
        /// end.
        /// </summary>
        public RelayCommand InsertBlankLineCommand =>
            _insertBlankLineCommand ?? (_insertBlankLineCommand = new RelayCommand(() =>
            {
                ControlVar gcv = new ControlVar();

                int varCnt = SelectedVars.Count;
                int i = 0;
                for (i = 0; i < varCnt; ++i)
                {
                    if (SelectedVars[i] == _selectedVarItem)
                    {
                        break;
                    }
                }

                if (i < (varCnt + 1))
                {
                    SelectedVars.Insert(i, gcv);
                }
            }));

        /// <summary>
        /// Takes the variable names covered by a tree item and appends the matching ControlVar
        /// objects to the view. Names that are no longer in ControlVars are skipped.
        /// </summary>
        public RelayCommand<ControlVarTreeItemViewModel> AddTreeVarsCommand =>
            _addTreeVarsCommand ?? (_addTreeVarsCommand = new RelayCommand<ControlVarTreeItemViewModel>((p) =>
           {
               List<string> varlist = p.GetVarList();

               // A null list makes the lifted comparison false, so nothing is added.
               if (varlist?.Count > 0)
               {
                   foreach (var varname in varlist)
                   {
                       ControlVar gv = GetVarFromListByName(varname);
                       if (gv != null)
                       {
                           SelectedVars.Add(gv);
                       }
                   }
               }

           }));

        public RelayCommand GoToGAPCommand =>
            _goToGAPCommand ?? (_goToGAPCommand = new RelayCommand(() =>
            {
                // Asks the main view model to navigate to the selected variable on this node;
                // without a selection nothing happens.
                var mainVm = ViewModelLocator.Main;
                if (SelectedVarItem != null)
                {
                    mainVm?.GoToGap(Node, SelectedVarItem.VarName);
                }
            },
                () => true));

        /// <summary>
        /// Removes the selected row and selects the row that now sits at the same index. For
        /// example, with 3 rows, deleting index 2 clamps the index to 1; deleting the only row
        /// gives -1 and clears the selection.
        /// </summary>
        public RelayCommand DeleteSelectedCommand =>
            _deleteSelectedCommand ?? (_deleteSelectedCommand = new RelayCommand(() =>
            {
                if (SelectedVarItem != null)
                {
                    int delIndex = SelectedVars.IndexOf(SelectedVarItem);
                    SelectedVars.Remove(SelectedVarItem);
                    if (delIndex > SelectedVars.Count - 1)
                    {
                        delIndex = SelectedVars.Count - 1;
                    }

                    SelectedVarItem = delIndex >= 0 ? SelectedVars[delIndex] : null;
                }
            },
                () => true));

        /// <summary>
        /// Opens the fixed help page through the main view model's help command, but only if that
        /// command can run.
        /// </summary>
        public RelayCommand ShowHelpCommand =>
            _showHelpCommand ?? (_showHelpCommand = new RelayCommand(() =>
            {
                var mainVm = ViewModelLocator.Main;
                if (mainVm?.ShowHelpHtmlCommand.CanExecute(null) == true)
                {
                    const string pathName = "GAP Node GAP Variables.html";
                    mainVm.ShowHelpHtmlCommand.Execute(pathName);
                }
            }));

        #region Properties
        /// <summary>
        /// Static because it reads only the main view model; it is false when no main view model
        /// exists.
        /// </summary>
        static public bool IsProjectLoaded
        {
            get
            {
                MainViewModel mainVm = ViewModelLocator.Main;
                return mainVm != null && mainVm.IsProjectLoaded;
            }
        }

        /// <summary>
        /// Uses NodeID, which the Node setter copies from the node, so it is false until Node has
        /// been assigned.
        /// </summary>
        public bool IsNodeDllLoaded
        {
            get
            {
                MainViewModel mainVm = ViewModelLocator.Main;
                return mainVm != null && mainVm.IsNodeDllLoaded(NodeID);
            }
        }

        public bool IsVarSelected
        {
            get { return _isVarSelected; }
            set
            {
                if (_isVarSelected == value)
                {
                    return;
                }

                _isVarSelected = value;
                OnPropertyChanged("IsVarSelected");
            }

        }

        public bool IsSingleVarSelected
        {
            get { return _isSingleVarSelected; }
            set
            {
                if (_isSingleVarSelected == value)
                {
                    return;
                }

                _isSingleVarSelected = value;
                OnPropertyChanged("IsSingleVarSelected");
            }

        }

        public bool ProgressBarOn
        {
            get { return _progressBarOn; }
            set
            {
                if (_progressBarOn == value)
                {
                    return;
                }

                _progressBarOn = value;
                OnPropertyChanged("ProgressBarOn");
            }

        }
        public string StartEndToggleText
        {
            get { return _startEndToggleText; }
            set
            {
                if (_startEndToggleText == value)
                {
                    return;
                }

                _startEndToggleText = value;
                OnPropertyChanged("StartEndToggleText");
            }

        }

        /// <summary>
        /// Assigning a new value requires _node to be set, because the setter writes the rate into
        /// the node as invariant-culture text and saves the node through ConfigDataService. Config
        /// errors are reported through the callback.
        /// </summary>
        public int UpdateFreq
        {
            get { return _updateFreq; }
            set
            {
                if (_updateFreq == value)
                {
                    return;
                }

                _updateFreq = value;
                _node.SetNodeVarUpdateRate(_updateFreq.ToString(CultureInfo.InvariantCulture));
                ConfigDataService.UpdateNode(_node, delegate(NveException error)
                {
                    if (error != null)
                    {
                        NveException.HandleCfgDataException(error);
                    }
                });
                OnPropertyChanged("UpdateFreq");
            }

        }

        /// <summary>
        /// After changing the text, the setter notifies FilterCommand so its enabled state follows
        /// whether the filter is empty.
        /// </summary>
        public string VarFilter
        {
            get { return _varFilter; }
            set
            {
                if (_varFilter == value)
                {
                    return;
                }

                _varFilter = value;
                OnPropertyChanged("VarFilter");
                FilterCommand.NotifyCanExecuteChanged();

            }

        }

        public int TotalVarCount
        {
            get { return _totalVarCount; }
            set
            {
                if (_totalVarCount == value)
                {
                    return;
                }

                _totalVarCount = value;
                OnPropertyChanged("TotalVarCount");
            }

        }

        public string StatusMessage
        {
            get { return _statusMessage; }
            set
            {
                if (_statusMessage == value)
                {
                    return;
                }

                _statusMessage = value;
                OnPropertyChanged("StatusMessage");
            }

        }

        public string FilterMessage
        {
            get { return _filterMessage; }
            set
            {
                if (_filterMessage == value)
                {
                    return;
                }

                _filterMessage = value;
                OnPropertyChanged("FilterMessage");
            }

        }

        /// <summary>
        /// Current grid row. The tune, go-to, delete and insert-blank commands all act on it.
        /// </summary>
        public ControlVar SelectedVarItem
        {
            get { return _selectedVarItem; }
            set
            {
                if (_selectedVarItem == value)
                {
                    return;
                }

                _selectedVarItem = value;
                OnPropertyChanged("SelectedVarItem");
            }

        }

        public bool CanGoToGap
        {
            get { return _canGoToGap; }
            set
            {
                if (_canGoToGap == value)
                {
                    return;
                }

                _canGoToGap = value;
                OnPropertyChanged("CanGoToGap");
            }

        }

        public bool CanAddToView
        {
            get { return _canAddToView; }
            set
            {
                if (_canAddToView == value)
                {
                    return;
                }

                _canAddToView = value;
                OnPropertyChanged("CanAddToView");
            }

        }

        public bool ShowContextMenu
        {
            get { return _showContextMenu; }
            set
            {
                if (_showContextMenu == value)
                {
                    return;
                }

                _showContextMenu = value;
                OnPropertyChanged("ShowContextMenu");
            }

        }

        public ObservableCollection<ControlVar> SelectedVars => _selectedVars;

        public ObservableCollection<ControlVar> ControlVars => _controlVars;

        /// <summary>
        /// Ignores null and the node already set. Otherwise it copies the node type and ID into
        /// _nodeType and NodeID, which GetControlVars and IsNodeDllLoaded read. Variables are not
        /// fetched here; InitWorkspace does that.
        /// </summary>
        public NodeItem Node
        {
            get
            {
                return _node;
            }

            set
            {
                if (value == null || _node != null && _node == value)
                {
                    return;
                }

                _node = value;
                _nodeType = _node.NodeType;
                NodeID = _node.NodeID;
                OnPropertyChanged("Node");
            }

        }
        /// <summary>
        /// Always false for this view.
        /// </summary>
        public static bool IsIoSwitch
        {
            get
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Node is not known yet at construction; InitWorkspace loads data once Node is set. Both
        /// event subscriptions made here are removed in OnDispose.
        /// </summary>
        public ControlVarsViewModel(IConfigDataService cfgDataService, IDialogService dlgService, INodeDataService nodeData)

        {
            DialogService = dlgService;
            NodeDataService = nodeData;
            ConfigDataService = cfgDataService;

            _startUpdatesChecked = false;
            SelectedVars.CollectionChanged += SelectedVars_CollectionChanged;

            DlgTune = ViewModelLocator.DlgTune;
            // DlgTune comes from the locator and is shared, so this subscription keeps the
            // instance referenced until OnDispose removes it.
            DlgTune.EventTuneVarClosed += TuneVarClosed;

        }

        /// <summary>
        /// Any add, remove or replace in SelectedVars marks the view as modified and puts the
        /// modified marker in front of the tab name. The StartsWith check keeps the marker from
        /// being added twice.
        /// </summary>
        private void SelectedVars_CollectionChanged
            (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!_dontUpdateModifiedFlag)
            {
                ModifiedFlag = true;
                // Update the display name to show the modified flag
                if (!DisplayName.StartsWith(NveAppAttributes.ModifiedFlagTabDisplay, StringComparison.CurrentCultureIgnoreCase))
                {
                    DisplayName = NveAppAttributes.ModifiedFlagTabDisplay + DisplayName;
                }
            }
        }

        #region GAP Updates
        /// <summary>
        /// This is used to start the periodic updates of the selected variables from the GAP node.
        /// </summary>
        /// <param name="msec">Interval in milli-seconds</param>
        private void StartModelTimer(int msec)
        {
            // Creates a fresh timer on each start, since StopModelTimer drops the old one.
            NveVMBase.VLog("START Control Vars udpate timer ");
            // Create a new Timer
            modelUpdateTimer = new DispatcherTimer();
            modelUpdateTimer.Tick += ModelUpdateTimer_Tick;
            // The interval is taken as milliseconds; for example, 250 gives a tick four times a
            // second.
            modelUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, msec);
            modelUpdateTimer.Start();
            // The timer starts even when the node is not connected. Ticks then skip reads until
            // the status becomes CONNECTED or HEARTBEAT.
            if (Node.NodeServerStatus == NdMsg.EStatus.NOT_CONNECTED ||
                Node.NodeServerStatus == NdMsg.EStatus.FAILED_TO_CONNECT)
            {
                NveVMBase.VLog("Control Vars Node is not connected");
            }
        }

        /// <summary>
        /// This is used to stop the updates from the GAP node.
        /// </summary>
        public void StopModelTimer()
        {
            NveVMBase.VLog("STOP Control Vars udpate timer ");
            // Does nothing when no timer exists. Setting the field to null is how GetControlVars
            // and TurnOffGAPVariableUpdates tell that polling has stopped.
            modelUpdateTimer?.Stop();
            modelUpdateTimer = null;
        }

        /// <summary>
        /// The timer tick call back function that refreshes the values of the selected variables.
        /// </summary>
        /// <param name="sender">Ignored</param>
        /// <param name="e">Ignored</param>
        private void ModelUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Once the project is unloaded, the node is marked as disconnected so that the reads
            // below are skipped during shutdown.
            if (Node.NodeServerStatus != NdMsg.EStatus.NOT_CONNECTED && !IsProjectLoaded)
            {
                // Override when exiting
                Node.NodeServerStatus = NdMsg.EStatus.NOT_CONNECTED;
            }

            if (SelectedVars.Count > 0)
            {
                if (Node.NodeServerStatus == NdMsg.EStatus.CONNECTED || Node.NodeServerStatus == NdMsg.EStatus.HEARTBEAT)
                {
                    foreach (ControlVar var in SelectedVars)
                    {
                        // Stamps the current node ID on each row, so SetCurrentValuesCommand
                        // writes to this node.
                        var.NodeID = Node.NodeID;
                        if (var.Index == -1) // Blank line in User view
                        {
                            var.VarValue = "";
                        }
                        else
                        {
                            // Each tick overwrites VarValue with the node's value, so a value
                            // typed into a row is replaced on the next tick while polling runs.
                            var.VarValue = NodeDataService.GetGapValueByIndex(Node.NodeID, var.Index);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Stops polling first through the toggle, so the flag and the button text go back to their
        /// stopped state. Then it clears ControlVars and fetches again, but only for a connected
        /// GAP node. A node of type NONE only gets a status message, and other node types are left
        /// with an empty list.
        /// </summary>
        private void GetControlVars()
        {
            //if Stop need to revert button/flags
            if (modelUpdateTimer != null)
            {
                if (ToggleUpdatesCommand.CanExecute(null))
                {
                    ToggleUpdatesCommand.Execute(null);
                }
            }
            ControlVars.Clear();

            switch (_nodeType)
            {
                case EvwNodeType.GAP:
                    if (Node.NodeServerStatus == NdMsg.EStatus.CONNECTED || Node.NodeServerStatus == NdMsg.EStatus.HEARTBEAT)
                    {
                        GetGapControlVars();
                    }
                    break;

                case EvwNodeType.NONE:
                    StatusMessage =
                        "Project Node Type is not set. Node Status: " + NdMsg.GetStat(Node.NodeServerStatus);
                    NveVMBase.ILog(StatusMessage);
                    break;
            }
        }

        #region Filter command methods

        /// <summary>
        /// Rebuilds the tree for the current VarFilter text.
        /// </summary>
        private void GetFilteredTree()
        {
            LoadTreeItems(VarFilter);
        }

        /// <summary>
        /// Backs FilterCommand's CanExecute: the filter is allowed only when the text is non-empty.
        /// </summary>
        private bool IsFilterOK()
        {
            if (VarFilter.Length == 0)
            {
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Requests the node's variable list from the service. The callback copies each GapVar into
        /// ControlVars, rebuilds the name list, the total count and the tree, and, when the view
        /// has no rows yet, loads the view file named after DisplayNameUnMod. An error is reported
        /// and the callback returns before touching any list.
        /// </summary>
        private void GetGapControlVars(bool reload = false)
        {
            if (reload)
            {
                ControlVars.Clear();
            }

            NodeDataService.GetGapVarsList(Node, reload, delegate(Collection<GapVar> item, NveException error)
            {
                if (error != null)
                {
                    NveException.HandleNodeDataException(error);
                    return;
                }

                // Clear this list to remove items from the previous node
                _varnameslist.Clear();
                foreach (GapVar var in item)
                {
                    // Each entry is a new GapVar built from the service's item, so edits to rows
                    // act on this view model's objects.
                    ControlVars.Add(new GapVar(var));
                    _varnameslist.Add(var.VarName);
                }

                TotalVarCount = ControlVars.Count;
                
                // With no filter this reuses _fullVarList when it is already filled, so callers
                // that need the tree built from new names clear that cache first.
                LoadTreeItems();

                // Get the project config path. this path should already be validated.
                string pathName = _node.GetConfigPath();
                // With no config path the tree is still built, but no view file is looked for.
                if (pathName.Length == 0)
                {
                    WLog("GAP var file configuration path cannot be empty");
                    return;
                }

                // Try to load view file if selected vars is empty
                if (_selectedVars.Count == 0)
                {
                    // Combine that path with the model name
                    string modelpath = NetSimUtils.CombinePathClean(pathName, DisplayNameUnMod);
                    // For example, DisplayNameUnMod "MyView" becomes <config path>/MyView.<GAP
                    // extension>, the same path SaveViewCommand writes.
                    modelpath = modelpath + "." + NveAppAttributes.ConfigFileExtGap;
                    // Check if the file exist first
                    if (File.Exists(modelpath))
                    {
                        ReadVarsFromFile(modelpath);
                    }
                }

            });
        }

        /// <summary>
        /// Linear search with an exact, case-sensitive comparison. It returns the first match, or
        /// null when no variable has that name.
        /// </summary>
        private ControlVar GetVarFromListByName(string varName)
        {
            ControlVar cv = null;

            foreach (ControlVar controlVar in ControlVars)
            {
                if (controlVar.VarName == varName)
                {
                    return controlVar;
                }
            }

            return cv;
        }

        /// <summary>
        /// Toggles only while a timer exists, so calling it when polling is stopped cannot start
        /// polling.
        /// </summary>
        public void TurnOffGAPVariableUpdates()
        {
            if (modelUpdateTimer != null)
            {
                if (ToggleUpdatesCommand.CanExecute(null))
                {
                    ToggleUpdatesCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// When App initializes, indexes are unknown. Just after, we need to update those indexes
        /// in case anything is saved, we want to insure that saved values matches.
        /// </summary>
        public void UpdateVariableIndexes()
        {
            // Refetches the node's variables, then swaps each row for the matching fresh object,
            // carrying over value and comment. Rows whose name is no longer found are dropped,
            // except empty-named rows, which are replaced by new blank lines. The modified flag is
            // suppressed throughout.
            _dontUpdateModifiedFlag = true;
            GetControlVars();
            // A copy is needed because SelectedVars is cleared before the old rows are walked.
            ObservableCollection<ControlVar> clonedOldList = new ObservableCollection<ControlVar>(SelectedVars);
            SelectedVars.Clear();
            foreach (ControlVar oldVar in clonedOldList)
            {
                ControlVar newVarInfo = GetVarFromListByName(oldVar.VarName);
                if (newVarInfo != null)
                {
                    newVarInfo.VarValue = oldVar.VarValue;
                    newVarInfo.Comment = oldVar.Comment;
                    SelectedVars.Add(newVarInfo);
                }
                else if (oldVar.VarName.Length == 0)
                {
                    // Insert a blank line to replace whatever was here before
                    ControlVar gcv = new ControlVar();
                    SelectedVars.Add(gcv);
                }

            }

            _dontUpdateModifiedFlag = false;
        }

        /// <summary>
        /// Read a view file and update the SelectedVars collection.
        /// </summary>
        /// <param name="pathName">file name to read from</param>
        private void ReadVarsFromFile(string pathName)
        {
            // Replaces SelectedVars with the rows listed in the file, looking up each name in
            // ControlVars, so the variable list should already be loaded.
            if (File.Exists(pathName) == false)
            {
                NLog("Cannot read variables from: " + pathName + ". The file does not exist");
                return;
            }

            // Empty lines and lines starting with '#' are skipped, so the file can hold comment
            // lines.
            List<string> readLines = File.ReadAllLines(pathName)
                .Where(line => !string.IsNullOrEmpty(line))
                .Where(line => !line.StartsWith("#", StringComparison.InvariantCultureIgnoreCase))
                .ToList();

            int numberOfMonitorVars = readLines.Count;

            // Clear the list of the current monitored vars
            _dontUpdateModifiedFlag = true;
            // Clearing and refilling happen with the modified flag suppressed, so loading a saved
            // view leaves it unmodified.
            SelectedVars.Clear();
            for (int i = 0; i < numberOfMonitorVars; ++i)
            {
                string varName = "";
                string varValue = "";
                string comment = "";
                bool blank = false;

                // Check if the string contain a comma
                if (readLines[i].Contains("!UnI^qUe!"))
                {
                    // A wrapped name sits between the first marker and the next marker found after
                    // it. Lines missing the second marker are skipped.
                    int first = readLines[i].IndexOf("!UnI^qUe!", StringComparison.InvariantCultureIgnoreCase);
                    int last = readLines[i].IndexOf("!UnI^qUe!", first + "!UnI^qUe!".Length, StringComparison.InvariantCultureIgnoreCase);

                    if (first == -1 || last == -1)
                    {
                        continue;
                    }

                    if (last <= first)
                    {
                        continue;
                    }

                    int start = first + "!UnI^qUe!".Length;
                    // Worked example: for marker + "a,b" + marker + ",5,note", first is 0, start
                    // is 9, last is 12, and length is 12-0-9, which gives 3, so the name is "a,b".
                    int length = last - first - "!UnI^qUe!".Length;
                    varName = readLines[i].Substring(start, length);

                    // Skips the closing marker and the comma after it, then splits into at most
                    // two parts. In the example, Substring(22) is "5,note", giving value "5" and
                    // comment "note".
                    string[] terms = readLines[i].Substring(last + "!UnI^qUe!".Length + 1).Split(new[] { ',' }, 2);
                    if (terms.Length > 0)
                    {
                        varValue = terms[0];
                    }

                    if (terms.Length > 1)
                    {
                        comment = terms[1];
                        // A wrapped line with an empty value and an empty comment is treated as a
                        // blank line.
                        if (comment.Length == 0 && varValue.Length == 0)
                        {
                            // It THIS condition then it is a blank line
                            blank = true;
                        }
                    }
                }
                else
                {
                    // Plain line layout is name,value,comment. Everything after the second comma
                    // belongs to the comment.
                    string[] terms = readLines[i].Split(new[] { ',' }, 3);
                    if (terms.Length > 0) { varName = terms[0]; }
                    if (terms.Length > 1)
                    {
                        varValue = terms[1];
                        // A line such as ",,Section A" has an empty name and value, so it becomes
                        // a blank row that keeps "Section A" as its comment.
                        if (varName.Length == 0 && varValue.Length == 0)
                        {
                            // It THIS condition then it is a blank line
                            blank = true;
                        }
                    }
                    if (terms.Length > 2) { comment = terms[2]; }
                }

                // A name not found in ControlVars is dropped unless the line was a blank line; for
                // example, a variable the node no longer reports disappears from the view.
                ControlVar gcv = GetVarFromListByName(varName);
                if (gcv != null)
                {
                    // This sets the value and comment on the shared object in ControlVars, not on
                    // a copy.
                    gcv.VarValue = varValue;
                    gcv.Comment = comment;
                    SelectedVars.Add(gcv);
                }
                else
                {
                    // Could be a blank line
                    if (blank)
                    {
                        gcv = new ControlVar
                        {
                            Comment = comment
                        };
                        SelectedVars.Add(gcv);
                    }
                }
            }

            _dontUpdateModifiedFlag = false;
        }

        /// <summary>
        /// Finds the first row with the given name and puts the refreshed ControlVar back at the
        /// same index. RemoveAt plus Insert raises change events so the grid redraws the row, which
        /// also marks the view as modified. If the name is missing from the view or from
        /// ControlVars, nothing changes.
        /// </summary>
        private void UpdateSelectedVar(string varname, string commentField, string varvalue)
        {
            // Just update the selected vars
            int tvi = -1;
            for (int i = 0; i < SelectedVars.Count; i++)
            {
                if (SelectedVars[i].VarName == varname)
                {
                    tvi = i;
                    break;
                }
            }

            if (tvi != -1)
            {
                ControlVar gcv = GetVarFromListByName(varname);
                if (gcv != null)
                {
                    gcv.Comment = commentField;
                    gcv.VarValue = varvalue;
                    SelectedVars.RemoveAt(tvi);
                    SelectedVars.Insert(tvi, gcv);
                }
            }

        }

        /// <summary>
        /// With an empty filter, it shows the cached full groups and builds them only when the
        /// cache is empty. Otherwise it regroups only the names that contain the filter, ignoring
        /// case, and expands every group when fewer than 100 names match in total.
        /// </summary>
        private void LoadTreeItems(string filter="")
        {
            if (filter.Length == 0)
            {
                if (!_fullVarList.Any())
                {
                    // First, load "All" in the collection
                    // group by the first part of the all letters up until the first period
                    var letterGroupOrdered = _varnameslist.GroupBy(name => GetNodeName(name)).ToList();

                    for (var i = 0; i < letterGroupOrdered.Count(); i++)
                    {
                        _fullVarList.Add(new ControlVarTreeItemViewModel(letterGroupOrdered[i].Key, letterGroupOrdered[i].ToList()));
                    }
                }

                VarnameTreeItems.Clear();
                foreach (var letterVM in _fullVarList)
                {
                    VarnameTreeItems.Add(letterVM);
                }
            }
            else
            {
                VarnameTreeItems.Clear();

                // Names that do not match, and empty names, map to "" and are removed by the
                // Where.
                var varList = _varnameslist.Select(x => GetFilteredName(x, filter))
                    .Where(y => y.Length > 0)
                    .ToList();

                // group by the first part of the all letters up until the first period
                var filteredLetterGroupOrdered = varList.GroupBy(name => GetNodeName(name)).ToList();

                for (var i = 0; i < filteredLetterGroupOrdered.Count; i++)
                {
                    var newLetterVM = new ControlVarTreeItemViewModel(filteredLetterGroupOrdered[i].Key, filteredLetterGroupOrdered[i].ToList());
                    // The threshold counts matches across all groups: 40 matching names are shown
                    // expanded, while 150 are left collapsed.
                    if (varList.Count < 100)
                    {
                        newLetterVM.ExpandAllNodes(true);
                    }
                    VarnameTreeItems.Add(newLetterVM);
                }
            }
        }
        
        /// <summary>
        /// This ensures that the node portion of each variable name is grouped together
        /// </summary>
        /// <param name="varName">The variables name whoes node name needs to be placed into the groupby list </param>
        /// <returns>The nodename to be placed into the group by list</returns>
        private static string GetNodeName(string varName)
        {
            // Captures everything before the first period: "Pump1.Speed" gives "Pump1" and "Flow"
            // gives "Flow". A name starting with a period, such as ".x", does not match and falls
            // into the "" group.
            var regexqueryToTakeOutNodeNames = @"^([^.]+)(\..*)?";
            if (string.IsNullOrEmpty(varName))
            {
                // empty names get placed in the "" group.
                return "";
            }

            var nodeName = "";
            try
            {
                if (Regex.IsMatch(varName, regexqueryToTakeOutNodeNames))
                {
                    nodeName = Regex.Match(varName, regexqueryToTakeOutNodeNames).Result("$1");

                    return nodeName;
                }
            }
            catch (NotSupportedException)
            {
                return "";
            }
            catch (ArgumentException)
            {
                return "";
            }
            
            return nodeName;
        }

        /// <summary>
        /// This is the private helper function that determines if there is a variable name match to the filter. It looks for the 
        /// filter within the variable name string.
        /// </summary>
        /// <param name="varname">The variable name string that needs to be compared against the filter.</param>
        /// <param name="filter">The string that contains the filter for the variable names</param>
        /// <returns>empty string if no variable name match the filter or the variable name.</returns>
        private static string GetFilteredName(string varname, string filter)
        {
            if (string.IsNullOrEmpty(varname))
            {
                // empty names get placed in the "" group.
                return "";
            }

            string filteredName = "";
            // Substring match ignoring case under the current culture; for example, filter "spe"
            // matches "Pump1.Speed".
            if (varname.Contains(filter, StringComparison.CurrentCultureIgnoreCase))
            {
                // found a match, so set the filtered name equal to the varname.
                filteredName = varname;
            }
            return filteredName;
        }

        #region Model Overrides

        public override void InitWorkspace()
        {
            base.InitWorkspace();

            // The tab name starts as the base GAP config name and is replaced by the node's own
            // file name when one is set.
            DisplayName = NveAppAttributes.ConfigFileGapBaseName;
            if (Node != null)
            {
                StatusMessage = NdMsg.GetStat(Node.NodeServerStatus);
                if (Node.GapVarsCfgFile.Length > 0)
                {
                    DisplayName = Node.GapVarsCfgFile;
                }
                else
                {
                    WLog("Gap config file name is empty... using default file");
                }

                // DisplayNameUnMod holds the name without the modified marker; the save, delete
                // and load paths are built from it.
                DisplayNameUnMod = DisplayName;
                GetControlVars();
            }

            // The IsRegistered checks keep repeated InitWorkspace calls from adding a second
            // handler. Both registrations are removed in OnDispose.
            if (!FrameworkMessenger.Default.IsRegistered<NotificationMessage<ConnectionNotification>>(this))
            {
                FrameworkMessenger.Default.Register<ControlVarsViewModel, NotificationMessage<ConnectionNotification>>(
                    this, (r, nm) =>
                    {
                        // Handles only "serverstatus" notifications for this node that are either
                        // broadcast (no target) or aimed at this instance.
                        if (nm.Notification != "serverstatus") return;
                        if (nm.Target != null && nm.Target != this) return;
                        if (Node == null) return;
                        if (Node.NodeID != nm.Content.NodeID) return;

                        Node.NodeServerStatus = nm.Content.NodeStatus;
                        StatusMessage = NdMsg.GetStat(Node.NodeServerStatus);
                        // CONNECTED triggers a full reload. HEARTBEAT fetches only when the list
                        // is empty. Any other status clears the node lists but keeps SelectedVars,
                        // so the user's rows survive a disconnect.
                        if (Node.NodeServerStatus == NdMsg.EStatus.CONNECTED)
                        {
                            ClearVarLists();
                            GetControlVars();
                        }
                        else if (Node.NodeServerStatus == NdMsg.EStatus.HEARTBEAT)
                        {
                            if (ControlVars.Count == 0) GetControlVars();
                        }
                        else
                        {
                            ClearVarLists();
                        }
                    });
            }

            if (!FrameworkMessenger.Default.IsRegistered<NotificationMessage<VWFNotification>>(this))
            {
                FrameworkMessenger.Default.Register<ControlVarsViewModel, NotificationMessage<VWFNotification>>(
                    this, (r, vwfm) =>
                    {
                        if (vwfm.Notification != "vwfnodemessage") return;
                        if (vwfm.Target != null && vwfm.Target != this) return;
                        if (Node == null) return;
                        if (Node.NodeID != vwfm.Content.NodeID) return;
                        // A reload of the node's model refetches the variables, and an unload
                        // clears them; each happens only while the node is connected or sending
                        // heartbeats.
                        if (vwfm.Content.VWFMessage == VwfMsg.EStatus.CE_RELOADED)
                        {
                            if (Node.NodeServerStatus == NdMsg.EStatus.CONNECTED || Node.NodeServerStatus == NdMsg.EStatus.HEARTBEAT)
                            {
                                GetControlVars();
                            }
                        }
                        if (vwfm.Content.VWFMessage == VwfMsg.EStatus.CE_UNLOADED)
                        {
                            if (Node.NodeServerStatus == NdMsg.EStatus.CONNECTED || Node.NodeServerStatus == NdMsg.EStatus.HEARTBEAT)
                            {
                                ClearVarLists();
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// Empties the node variable list, the tree and its cache, which forces the next
        /// LoadTreeItems to regroup. SelectedVars is left as it is.
        /// </summary>
        private void ClearVarLists()
        {
            ControlVars.Clear();
            _fullVarList.Clear();
            VarnameTreeItems.Clear();

            _dontUpdateModifiedFlag = true;
            _dontUpdateModifiedFlag = false;
        }

        /// <summary>
        /// Asks before closing a modified view unless close-all-without-saving is already set. Only
        /// an explicit false keeps the tab open. A null answer sets CloseAllWithoutSaving, so the
        /// tabs closed after this one no longer ask, and this one closes.
        /// </summary>
        public override bool IsWorkspaceOkToClose(bool closingAll)
        {
            bool okToClose = true;

            var mainVm = ViewModelLocator.Main;
            if (ModifiedFlag)
            {
                if (!mainVm.CloseAllWithoutSaving)
                {
                    bool? retVal;
                    if (closingAll)
                    {
                        retVal = mainVm?.ShowYesNoYesToAllDialog
                            ("WARNING: " + DisplayNameUnMod + " view is modified", "Do you want to close without saving?",
                                DIALOG_ICON.Warn);
                    }
                    else
                    {
                        retVal = mainVm?.ShowYesNoDialog
                            ("WARNING: " + DisplayNameUnMod + " view is modified", "Do you want to close without saving?",
                                DIALOG_ICON.Warn);
                    }
                    
                    if (retVal == null)
                    {
                        mainVm.CloseAllWithoutSaving = true;
                    }
                    else if (retVal == false)
                    {
                        okToClose = false;
                    }
                }
            }

            return okToClose;

        }

        /// <summary>
        /// Stops polling and removes the messenger registrations and both event handlers, so the
        /// shared DlgTune and the messenger stop calling into this instance.
        /// </summary>
        protected override void OnDispose()
        {
            StopModelTimer();
            FrameworkMessenger.Default.UnregisterAll(this);
            SelectedVars.CollectionChanged -= SelectedVars_CollectionChanged;
            DlgTune.EventTuneVarClosed -= TuneVarClosed;

            base.OnDispose();
        }

        /// <summary>
        /// Clears the flag and removes one leading modified marker from the tab name, which
        /// reverses what SelectedVars_CollectionChanged added.
        /// </summary>
        public override void ClearModifiedFlag()
        {
            ModifiedFlag = false;
            // Update the display name by removing the modified flag
            if (DisplayName.StartsWith(NveAppAttributes.ModifiedFlagTabDisplay, StringComparison.CurrentCultureIgnoreCase))
            {
                DisplayName = DisplayName.Remove(0, NveAppAttributes.ModifiedFlagTabDisplay.Length);
            }
        }

        #endregion

    }
}
