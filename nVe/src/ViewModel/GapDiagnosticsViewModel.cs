/*
 * Shows live diagnostics for one node and sends the user's chosen MR indexes back to it. After
 * InitWorkspace registers for "serverstatus" notifications, a HEARTBEAT for this node starts a
 * one-second DispatcherTimer, and a NOT_CONNECTED, FAILED_TO_CONNECT or UNKNOWN status stops it.
 * Each tick reads values from the node data service for the node's NodeID and writes them into
 * bindable properties. The desired-MR setters clamp the input and send a request to the same
 * service, and the commands forward to view models from ViewModelLocator. Node must be set before
 * InitWorkspace, and OnDispose stops the timer and drops the messenger registration.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using nVe.DataServices;
using nVe.Notifications;
using nVe.Utils;
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using VWF;
using VWF.AT;

namespace nVe.ViewModel;

/// <summary>
/// View model for GAP Node Diagnostics window
/// </summary>
public class GapDiagnosticsViewModel : WorkspaceViewModel
{
	/// <summary>
	/// Every read and write in this class passes Node.NodeID to this service.
	/// </summary>
	readonly INodeDataService NodeDataService; // Interface to the Node Data Service
	/// <summary>
	/// Null means no timer is running; the heartbeat handler checks for null so it never starts a
	/// second timer, and StopModelTimer sets it back to null.
	/// </summary>
	DispatcherTimer modelUpdateTimer = null; // For updating the window
	/// <summary>
	/// Each command field is filled on the first read of its property and then reused.
	/// </summary>
	RelayCommand _showCECommand;
    RelayCommand _hideCECommand;
    RelayCommand _resetLongestPidCommand;
	RelayCommand _showHelpCommand;
	NodeItem _node = null;

	string _nodeCoderVer = string.Empty;
	string _nodePlatform = string.Empty;
	/// <summary>
	/// Read-only MR display strings stay empty until the first successful tick.
	/// </summary>
	string _nodeMr_RValue = "";
	string _nodeMr_IValue = "";
	string _nodeMr_BValue = "";
	/// <summary>
	/// Desired indexes start at "0" and are forced back to "0" whenever the node's DLL is not
	/// loaded.
	/// </summary>
	string _nodeDesiredMr_R = "0";
	string _nodeDesiredMr_I = "0";
	string _nodeDesiredMr_B = "0";
	/// <summary>
	/// Holds either a formatted wait figure or the word "Processing".
	/// </summary>
	string _thisPidWaitr = string.Empty;
	string _lastPidWait = string.Empty;
	string _longestPidWait = string.Empty;
	/// <summary>
	/// The same collection instance is kept for the lifetime of the view model, so bindings stay
	/// attached; each tick refills it in place.
	/// </summary>
	readonly ObservableCollection<TaskItem> _aTTasks = new();

	//--------------------------------------------------------------------------------
	// Constructors
	//--------------------------------------------------------------------------------
	public GapDiagnosticsViewModel (INodeDataService nodeDataService)
	{
		NodeDataService = nodeDataService;
	}
	//--------------------------------------------------------------------------------
	// Timer start
	//--------------------------------------------------------------------------------
	private void StartModelTimer (int msec)
	{
		NveVMBase.VLog("START diagnostics view udpate timer ");
		// A new timer is created on every call; callers must stop or null the old one first. Tick
		// runs on the thread of the dispatcher that is current when the timer is created.
		modelUpdateTimer = new DispatcherTimer();
		modelUpdateTimer.Tick += ModelUpdateTimer_Tick;
		// Five-argument TimeSpan is days, hours, minutes, seconds, milliseconds, so msec 1000
		// gives a one-second interval.
		modelUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, msec);
		modelUpdateTimer.Start();
		// A disconnected status only writes a log entry here; the timer still runs.
		if (Node.NodeServerStatus == NdMsg.EStatus.NOT_CONNECTED ||
			Node.NodeServerStatus == NdMsg.EStatus.FAILED_TO_CONNECT)
		{
			NveVMBase.VLog("Diagnostics view is not connected");
		}
	}
	//--------------------------------------------------------------------------------
	// Timer stop
	//--------------------------------------------------------------------------------
	public void StopModelTimer ()
	{
		NveVMBase.VLog("STOP diagnostics view udpate timer ");
		
		// The null check lets the tick handler, the status handler and OnDispose all call this in
		// any order and more than once.
		if (modelUpdateTimer != null)
		{
			modelUpdateTimer.Stop();
			modelUpdateTimer = null;
		}
	}
	//--------------------------------------------------------------------------------
	// Model data timer event handler
	//--------------------------------------------------------------------------------
	private void ModelUpdateTimer_Tick (object sender, EventArgs e)
	{
		// With no project loaded, the node is marked NOT_CONNECTED and polling ends until the next
		// HEARTBEAT notification starts a new timer.
		if (IsProjectLoaded() == false)
		{
			Node.NodeServerStatus = NdMsg.EStatus.NOT_CONNECTED;
			StopModelTimer();
			return;
		}
		// Without the node's DLL the tick does nothing, but the timer keeps running and tries
		// again on the next tick.
		if (IsNodeDllLoaded == false)
		{
			return;
		}
		NodeDataService.GetMR_R(Node.NodeID, 0, out string str);
		NodeMr_RValue = str;
		NodeDataService.GetMR_I(Node.NodeID, 0, out str);
		NodeMr_IValue = str;
		NodeDataService.GetMR_B(Node.NodeID, 0, out str);
		NodeMr_BValue = str;
		// Platform and coder version are fetched only while empty, so one non-empty result is
		// kept; an empty reply is retried on every tick.
		if (string.IsNullOrEmpty(NodePlatform))
		{
			NodeDataService.GetPlatformName(Node.NodeID, out string platfromName);
			NodePlatform = platfromName;
		}

		if (string.IsNullOrEmpty(NodeCoderVer))
		{
			NodeDataService.GetCoderVersion (Node.NodeID, out string coderVer);
			NodeCoderVer = coderVer;
		}
		// All the other items - waits, ATTasks, etc
		NodeDataService.GetLongestPIDWait(Node.NodeID, out double longestPidWait);
		// "F" uses the current culture's default decimal digits, so 12.5 becomes "12.50" under a
		// two-digit culture.
		LongestPidWait = longestPidWait.ToString("F", System.Globalization.CultureInfo.CurrentCulture);

		NodeDataService.GetLastPIDWait(Node.NodeID, out double lastPidWait);
		LastPidWait = lastPidWait.ToString("F", System.Globalization.CultureInfo.CurrentCulture);

		NodeDataService.GetThisPIDWait(Node.NodeID, out double waitFactor);
		// A negative wait factor is shown as "Processing" in place of a number.
		if (waitFactor < 0)
		{
			ThisPidWait = "Processing";
		}
		else
		{
			ThisPidWait = waitFactor.ToString("F", System.Globalization.CultureInfo.CurrentCulture);
		}

		// Clearing and re-adding makes the list show only the latest service result; bound views
		// see a reset followed by one add per task.
		ATTasks.Clear();
		var atTasks = NodeDataService.GetAtTasks(Node.NodeID);
		foreach (TaskItem at in atTasks) 
		{
			ATTasks.Add (at);
		}
	}
	//--------------------------------------------------------------------------------
	// Commands
	//--------------------------------------------------------------------------------
	/// <summary>
	/// Show console window with engine messages
	/// </summary>
	public RelayCommand ShowCECommand
	{
		get
		{
			// The action runs the main tree's show-server command on this Node only when that
			// command's CanExecute agrees; this command is enabled only while a project is loaded.
			return _showCECommand ?? (_showCECommand = new RelayCommand(
					() =>
					{
                        MainTreeViewModel mvm = ViewModelLocator.MainTree;
                        if (mvm != null && mvm.ShowServerCommand.CanExecute(Node))
                        {
							mvm.ShowServerCommand.Execute(Node);
                        }
                    },
                    () =>
					{
						return IsProjectLoaded();
					}));
		}
	}
	/// <summary>
	/// Hide console window to hide engine messages
	/// </summary>
	public RelayCommand HideCECommand
	{
		get
		{
			// Same pattern as ShowCECommand, forwarding to the main tree's hide-server command.
			return _hideCECommand ?? (_hideCECommand = new RelayCommand(
					() =>
					{
                        MainTreeViewModel mvm = ViewModelLocator.MainTree;
                        if (mvm != null && mvm.HideServerCommand.CanExecute(Node))
                        {
							mvm.HideServerCommand.Execute(Node);
                        }
                    },
                    () =>
					{
						return IsProjectLoaded();
					}));
		}
	}
    /// <summary>
	/// Reset longest PID wait time
	/// </summary>
	public RelayCommand ResetLongestPidCommand
	{
		get
		{
			// Same pattern again; the reset itself happens in the main tree's command for this
			// Node.
			return _resetLongestPidCommand ?? (_resetLongestPidCommand = new RelayCommand(
					() =>
					{
                        MainTreeViewModel mvm = ViewModelLocator.MainTree;
                        if (mvm != null && mvm.ResetLongestPidCommand.CanExecute(Node))
                        {
							mvm.ResetLongestPidCommand.Execute(Node);
                        }
                    },
                    () =>
					{
						return IsProjectLoaded();
					}));
		}
	}
    /// <summary>
    /// Open this window's help file
    /// </summary>
    public RelayCommand ShowHelpCommand
	{
		get
		{
			// No CanExecute predicate is given, so this command is always enabled; it passes the
			// help page name to the main view model.
			return _showHelpCommand ?? (_showHelpCommand = new RelayCommand(
					() =>
					{
						MainViewModel vm = ViewModelLocator.Main;
						if (vm?.ShowHelpHtmlCommand.CanExecute(null) == true)
						{
							vm.ShowHelpHtmlCommand.Execute("GAP Node Diagnostics.html");
						}
					}));
		}
	}
	//--------------------------------------------------------------------------------
	// Control data
	//--------------------------------------------------------------------------------
	public NodeItem Node
	{
		get => _node;
		set
		{
			// A null value is ignored. NodeID is copied from the node so that IsNodeDllLoaded
			// checks the node now shown.
			if (value == null || _node == value)
			{
				return;
			}
			_node = value;
			NodeID = _node.NodeID;
			OnPropertyChanged();
		}
	}
	public string NodeCoderVer
	{
		get => _nodeCoderVer;
		set
		{
			if (_nodeCoderVer == value)
			{
				return;
			}
			_nodeCoderVer = value;
			OnPropertyChanged();
		}
	}
	public string NodePlatform
	{
		get => _nodePlatform;
		set
		{
			if (_nodePlatform == value)
			{
				return;
			}
			_nodePlatform = value;
			OnPropertyChanged();
		}
	}
	public string NodeMr_RValue
	{
		get => _nodeMr_RValue;
		set
		{
			if (_nodeMr_RValue == value)
			{
				return;
			}
			_nodeMr_RValue = value;
			OnPropertyChanged();
		} // End set
	}
	public string NodeMr_IValue
	{
		get => _nodeMr_IValue;
		set
		{
			if (_nodeMr_IValue == value)
			{
				return;
			}
			_nodeMr_IValue = value;
			OnPropertyChanged();
		} // End set
	}
	public string NodeMr_BValue
	{
		get => _nodeMr_BValue;
		set
		{
			if (_nodeMr_BValue == value)
			{
				return;
			}
			_nodeMr_BValue = value;
			OnPropertyChanged();
		} // End set
	}
	public string NodeDesiredMr_R
	{
		get => _nodeDesiredMr_R;
		set
		{
			if (_nodeDesiredMr_R == value)
			{ 
				return; 
			}
			
			// While the DLL is not loaded the input is discarded and the value is reset to "0".
			// Change is raised only if it was not already "0".
			if (IsNodeDllLoaded == false)
			{
				if (_nodeDesiredMr_R != "0")
				{
					_nodeDesiredMr_R = "0";
					OnPropertyChanged();
				}
				return;
			}
			
			// Unparsable text becomes 0. For example, with numMrr 4, input "7" is clamped to 3,
			// stored as "3", and index 3 is requested.
			if (int.TryParse(value, out int ret) == false)
			{
				ret = 0;
			}
			int numMrr = NodeDataService.GetNumMrR(Node.NodeID);
			// When the node reports no MR_R entries, nothing is stored, no change is raised and no
			// request is sent, so the old value stays.
			if (numMrr > 0)
			{
				if (ret >= numMrr)
				{
					ret = numMrr - 1;
				}
				// Stored with invariant culture so the text holds plain digits with no
				// culture-specific formatting.
				_nodeDesiredMr_R = ret.ToString(System.Globalization.CultureInfo.InvariantCulture);
				OnPropertyChanged();
				NodeDataService.SetMr_RReq(Node.NodeID, ret, 0);
			}
		} // End set
	}
	public string NodeDesiredMr_I
	{
		get => _nodeDesiredMr_I;
		set
		{
			if (_nodeDesiredMr_I == value)
			{
				return;
			}
			// Not loaded yet?
			if (IsNodeDllLoaded == false)
			{
				if (_nodeDesiredMr_I != "0")
				{
					_nodeDesiredMr_I = "0";
					OnPropertyChanged();
				}
				return;
			}

			// Same rules as NodeDesiredMr_R, counted against the node's MR_I entries.
			if (int.TryParse(value, out int ret) == false) 
			{
				ret = 0;
			}
			int numMrI = NodeDataService.GetNumMrI(Node.NodeID);
			if (numMrI > 0)
			{
				if (ret >= numMrI)
				{
					ret = numMrI - 1;
				}
				_nodeDesiredMr_I = ret.ToString(System.Globalization.CultureInfo.InvariantCulture);
				OnPropertyChanged();
				NodeDataService.SetMr_IReq(Node.NodeID, ret, 0);
			}
		} // End set
	}
	public string NodeDesiredMr_B
	{
		get => _nodeDesiredMr_B;
		set
		{
			
			// No change
			if (_nodeDesiredMr_B == value)
			{
				return;
			}
			// Not loaded yet?
			if (IsNodeDllLoaded == false)
			{
				if (_nodeDesiredMr_B != "0")
				{
					_nodeDesiredMr_B = "0";
					OnPropertyChanged();
				}
				return;
			}
			
			// Same rules as NodeDesiredMr_R, counted against the node's MR_B entries.
			if (int.TryParse(value, out int ret) == false) 
			{
				ret = 0;
			}

			int numMrB = NodeDataService.GetNumMrB(Node.NodeID);
			
			if (numMrB > 0)
			{
				if (ret >= numMrB)
				{
					ret = numMrB - 1;
				}
				_nodeDesiredMr_B = ret.ToString(System.Globalization.CultureInfo.InvariantCulture);
				OnPropertyChanged();
				NodeDataService.SetMr_BReq(Node.NodeID, ret, 0);
			}
		} // End set
	}
	public string ThisPidWait
	{
		get => _thisPidWaitr;
		set
		{
			if (_thisPidWaitr == value)
			{
				return;
			}
			_thisPidWaitr = value;
			OnPropertyChanged();
		}
	}
	public string LastPidWait
	{
		get => _lastPidWait;
		set
		{
			if (_lastPidWait == value)
			{
				return;
			}
			_lastPidWait = value;
			OnPropertyChanged();
		}
	}
	public string LongestPidWait
	{
		get => _longestPidWait;
		set
		{
			if (_longestPidWait == value)
			{
				return;
			}
			_longestPidWait = value;
			OnPropertyChanged();
		}
	}
	//--------------------------------------------------------------------------------
	// Get flag to indicate a loaded project
	//--------------------------------------------------------------------------------
	static bool IsProjectLoaded ()
	{
		// Returns false when the main view model is not available, which also disables the three
		// node commands.
		MainViewModel vm = ViewModelLocator.Main;
        return vm != null && vm.IsProjectLoaded;
    }
	//--------------------------------------------------------------------------------
	// Get flag to indicate if DLLs are loaded for this node
	//--------------------------------------------------------------------------------
	public bool IsNodeDllLoaded
	{
		get 
		{
			MainViewModel vm = ViewModelLocator.Main;
			// Keyed by the NodeID copied in the Node setter; false when the main view model is not
			// available.
			return vm != null && vm.IsNodeDllLoaded(NodeID);
		}
	}
	public ObservableCollection<TaskItem> ATTasks => _aTTasks;
	//--------------------------------------------------------------------------------
	// Init and dispose
	//--------------------------------------------------------------------------------
	public override void InitWorkspace ()
	{
		base.InitWorkspace();
		// Reads Node.NodeName, so Node must be assigned before this runs.
		DisplayName = Node.NodeName + NveAppAttributes.DiagNosticsViewBaseName;
		// The check keeps a repeated InitWorkspace call from adding a second handler.
		if (!WeakReferenceMessenger.Default.IsRegistered<NotificationMessage<ConnectionNotification>>(this))
		{
			// Register a message to listen for heartbeat messages
			// from the Node server that indicate when this node server has been started
			// and stopped.
			WeakReferenceMessenger.Default.Register<NotificationMessage<ConnectionNotification>>(this, (r, nm) =>
			{
				// A null Target means a broadcast to every view. A set Target must be this
				// instance.
				if (nm.Notification == "serverstatus")
				{
					// Only notify this particular view
					if (nm.Target != null && nm.Target != this)
					{
						return;
					}
					// Make sure this is for the right node
					if (Node == null)
					{
						return;
					}
					if (Node.NodeID != nm.Content.NodeID)
					{
						return;
					}
					// Change the node status
					Node.NodeServerStatus = nm.Content.NodeStatus;
					if (Node.NodeServerStatus == NdMsg.EStatus.HEARTBEAT)
					{
						if (modelUpdateTimer == null)
						{
							// Polling starts at a one-second interval only if no timer is already
							// running.
							StartModelTimer(1000);
						}
					}
					else if (Node.NodeServerStatus == NdMsg.EStatus.NOT_CONNECTED ||
						Node.NodeServerStatus == NdMsg.EStatus.FAILED_TO_CONNECT ||
						Node.NodeServerStatus == NdMsg.EStatus.UNKNOWN)
					{
						StopModelTimer();
					}
				}
			});
		}

	} // End init

	protected override void OnDispose ()
	{
		// The timer is stopped first so no tick runs after disposal, and then all messenger
		// registrations for this instance are removed.
		StopModelTimer();
		WeakReferenceMessenger.Default.UnregisterAll(this);
		base.OnDispose();
	}
} // End overall guts
