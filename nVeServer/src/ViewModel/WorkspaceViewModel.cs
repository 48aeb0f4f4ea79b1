using CommunityToolkit.Mvvm.Input;
using System;

namespace nVe.ViewModel
{
	/// <summary>
	/// Base for workspaces. Subclasses override InitWorkspace, IsWorkspaceOkToClose,
	/// ClearModifiedFlag and OnDispose.
	/// </summary>
	public class WorkspaceViewModel : NveVMBase
	{
		public virtual string WorkspaceName { get; protected set; } = @"nVe Workspace";

		/// <summary>
		/// sets/returns the node id of the node object 
		/// </summary>
		private uint _nodeid;
		public uint NodeID
		{
			get { return _nodeid; }
			set
			{
				// Each setter raises a change only when the value actually differs.
				if (_nodeid == value)
					return;

				_nodeid = value;
				OnPropertyChanged(nameof(NodeID));
			}
		}

		/// <summary>
		/// sets/returns a manual setting to set the focus to a visual area
		/// </summary>
		private bool _requestFocus;
		public bool RequestFocus
		{
			get { return _requestFocus; }
			set
			{
				if (_requestFocus == value)
					return;

				_requestFocus = value;
				OnPropertyChanged(nameof(RequestFocus));
			}
		}

		/// <summary>
		/// sets/returns whether data has been modified in the workspace
		/// </summary>
		private bool _modifiedFlag;
		public bool ModifiedFlag
		{
			get { return _modifiedFlag; }
			set
			{
				if (_modifiedFlag == value)
					return;

				_modifiedFlag = value;
				OnPropertyChanged(nameof(ModifiedFlag));
			}
		}

		private string _displayName = string.Empty;
		/// <summary>
		/// sets/returns the display name of the tab
		/// </summary>
		public virtual string DisplayName
		{
			get { return _displayName; }
			set
			{
				if (_displayName == value)
					return;
				// The name is padded to at least 6 characters, e.g. "ab" is stored as "ab    ".
				_displayName = value.PadRight(6);

				OnPropertyChanged(nameof(DisplayName));
			}
		}

		private string _displayNameUnMod = string.Empty;
		/// <summary>
		/// sets/returns the display name of the tab without the Mod flag
		/// </summary>
		public string DisplayNameUnMod
		{
			get { return _displayNameUnMod; }
			set
			{
				if (_displayNameUnMod == value)
					return;
				_displayNameUnMod = value;

				OnPropertyChanged(nameof(DisplayNameUnMod));
			}
		}

		/// <summary>
		/// gets the displayname with out the Mod flag
		/// </summary>
		public string UnmodDisplayName
		{
			get
			{   // for drawing workspaces ('nVe)
				// An empty unmodified name falls back to DisplayName, including its padding.
				if (DisplayNameUnMod.Length == 0)
				{
					return DisplayName;
				}
				else
				{   // For Drawing Sets (only)
					return DisplayNameUnMod;
				}
			}
		}

		private RelayCommand? _closeCommand = null;
		public RelayCommand CloseCommand
		{
			get
			{
				// The command is created on first use and the same instance is reused.
				return _closeCommand ??
					(_closeCommand = new RelayCommand(OnCloseCommand, CanExecuteOnCloseCommand));
			}
		}

		private bool _canClose = true;
		public bool CanClose
		{
			get { return _canClose; }
			set
			{
				if (_canClose == value)
					return;

				_canClose = value;
				OnPropertyChanged(nameof(CanClose));
			}
		}

		private bool _isClosed;
		public bool IsClosed
		{
			get { return _isClosed; }
			set
			{
				if (_isClosed == value)
					return;

				_isClosed = value;
				OnPropertyChanged(nameof(IsClosed));
			}
		}

		private bool _noSaveOnClose;
		public bool NoSaveOnClose
		{
			get { return _noSaveOnClose; }
			set
			{
				if (_noSaveOnClose == value)
					return;

				_noSaveOnClose = value;
				OnPropertyChanged(nameof(NoSaveOnClose));
			}
		}

		public event EventHandler? RequestClose;

		private void OnCloseCommand()
		{
			// Listeners on RequestClose do the actual closing; with none attached nothing happens.
			OnRequestClose();
		}
		private bool CanExecuteOnCloseCommand()
		{
			return true;
		}

		private void OnRequestClose()
		{
			if (RequestClose != null)
				RequestClose(this, EventArgs.Empty);
		}

		public virtual void InitWorkspace()
		{ }

		/// <summary>
		/// By default a workspace may always close. closingAll tells overrides whether every
		/// workspace is closing.
		/// </summary>
		public virtual bool IsWorkspaceOkToClose(bool closingAll)
		{
			return true;
		}
		public virtual void ClearModifiedFlag()
		{
			ModifiedFlag = false;
		}


		/// <summary>
		/// Subclasses release their own resources in OnDispose.
		/// </summary>
		public void Dispose()
		{
			OnDispose();
		}
		protected virtual void OnDispose()
		{ }
	}
}
