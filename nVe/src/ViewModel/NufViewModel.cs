using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using nVe.DataServices;
using nVe.Notifications;
using nVe.Utils;
using System;
using System.Collections.ObjectModel;
namespace nVe.ViewModel;

/// <summary>
/// Shows one node's feedback messages, taken from the shared all-messages view model and filtered
/// by node name.
/// </summary>
public class NufViewModel : WorkspaceViewModel
{
	RelayCommand _showHelpCommand;
	bool _showComputerTime;
	NodeItem _node;
	bool _noWrapNufViews = true;
	readonly ObservableCollection<VWF.LogItem> _nufMessages = new();
	public NufViewModel()
	{
		// Hook up to the logger events
		NufMessagesViewModel vm = ViewModelLocator.AllNufMsg;
		// The shared view model holds these handlers, which keeps this instance alive until
		// OnDispose removes them.
		vm.EventNewNufMessage += OnNewNufMessage;
		vm.EventClearNufViews += OnClearNufViews;
		// Hook into the command event to change the text wrapping
		MainViewModel mvm = ViewModelLocator.Main;
		if (!WeakReferenceMessenger.Default.IsRegistered<NotificationMessage<NufWrapNotify>>(this))
		{
			WeakReferenceMessenger.Default.Register<NotificationMessage<NufWrapNotify>>(this, (r, nm) =>
			{
				if (mvm != null)
				{
					NoWrapNufViews = !mvm.WrapNufViews;
				}
			});
		}
	} // end constructor

	public void InitNufView()
	{
		// Node must be set before this runs because its name selects the messages.
		NufMessagesViewModel vm = ViewModelLocator.AllNufMsg;
		NufMessages.Clear();
		vm.GetNufMessagesByName(Node.NodeName, true).ForEach(NufMessages.Add);
	} // End init view
	
	#region Button commands
	/// <summary>
	/// Open this window's help file
	/// </summary>
	public RelayCommand ShowHelpCommand
	{
		get
		{
			return _showHelpCommand ?? (_showHelpCommand = new RelayCommand(
					() =>
					{
						MainViewModel vm = ViewModelLocator.Main;
						if (vm?.ShowHelpHtmlCommand.CanExecute(null) == true)
						{
							vm.ShowHelpHtmlCommand.Execute("GAP Node Feedback.html");
						}
					}));
		}
	}
	#endregion
	#region public event handlers
	/// <summary>
	/// Event handler when a new NUF message arrives
	/// </summary>
	void OnNewNufMessage(object sender, EventArgs e)
	{
		NufMessageEventArgs args = (NufMessageEventArgs)e;
		// Messages without a node name go to every node's view.
		if (string.Equals(args.LogItem.NodeName, Node.NodeName) || string.IsNullOrEmpty(args.LogItem.NodeName))
		{
			NufMessages.Add(args.LogItem);
		}
	}
	#endregion

	#region Utility Methods
	/// <summary>
	/// All Nuf messages gets a clear all event - we clear just this node's messages
	/// </summary>
	void OnClearNufViews(object sender, EventArgs e)
	{
		// Rebuilds from the shared store instead of emptying the list, so whatever the store still
		// holds for this node stays visible.
		InitNufView();
	}
	#endregion

	#region Exposed Properties
	/// <summary>
	/// For the check mark in the menu
	/// </summary>
	public bool NoWrapNufViews
	{
		get
		{
			MainViewModel vm = ViewModelLocator.Main;
			if (vm != null)
			{
				// The global wrap flag wins on every read. The field matters only when no main
				// view model exists.
				_noWrapNufViews = !vm.WrapNufViews;
			}
			return _noWrapNufViews;
		}
		set
		{
			// Compares against the cached field, so it may differ from the global flag if Main
			// changed since the last read.
			if (_noWrapNufViews == value)
			{
				return;
			}
			// Update global flag
			MainViewModel vm = ViewModelLocator.Main;
			if (vm != null)
			{
				vm.WrapNufViews = !value;
			}
			// Update this
			_noWrapNufViews = value;
			OnPropertyChanged("NoWrapNufViews");
		}
	}
	public bool ShowComputerTime
	{
		get
		{
			return _showComputerTime;
		}
		set
		{
			if (_showComputerTime == value)
			{
				return;
			}
			_showComputerTime = value;
			OnPropertyChanged("ShowComputerTime");
		}
	}
	public NodeItem Node
	{
		get => _node;
		set
		{
			if (value == null || _node == value)
			{
				return;
			}
			_node = value;
			NodeID = _node.NodeID;
			OnPropertyChanged();
		}
	}
	public ObservableCollection<VWF.LogItem> NufMessages => _nufMessages;
	#endregion
	/// <summary>
	/// Init and Dispose
	/// </summary>
	public override void InitWorkspace()
	{
		base.InitWorkspace();
		DisplayName = Node.NodeName + NveAppAttributes.NufViewBaseName;
	}
	protected override void OnDispose()
	{
		NufMessagesViewModel vm = ViewModelLocator.AllNufMsg;
		vm.EventNewNufMessage -= OnNewNufMessage;
		vm.EventClearNufViews -= OnClearNufViews;
		base.OnDispose();
	}
} // End class
