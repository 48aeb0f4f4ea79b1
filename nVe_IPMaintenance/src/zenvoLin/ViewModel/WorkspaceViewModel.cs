using System.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;

namespace nVe.ViewModel;

/// <summary>
/// The base model that all documents are inherited from
/// </summary>
public class WorkspaceViewModel : NveVMBase {
    #region Fields

    private uint _nodeid;
    private string _displayName = string.Empty;
    private string _displayNameUnMod = string.Empty;
    private bool _requestFocus;
    private bool _canClose = true;
    private bool _modifiedFlag;
    private RelayCommand _closeCommand;
    private bool _isClosed;
    private bool _noSaveOnClose;

    #endregion



    #region Properties

    /// <summary>
    /// Property to hold the Workspace name
    /// </summary>
    public virtual string WorkspaceName { get; protected set; } = "zenvoLin Workspace";

    #endregion
    #region Constructor

    public WorkspaceViewModel() { }

    #endregion

    #region Public Reference Property

    public uint NodeID {
        get => _nodeid;
        set {
            // Every setter in this class returns early on an unchanged value, so PropertyChanged
            // is raised only on a real change.
            if (_nodeid == value) {
                return;
            }
            _nodeid = value;
            OnPropertyChanged(nameof(NodeID));
        }
    }
    /// <summary>
    /// Property to hold whether to request the active window to switch to this files tab
    /// </summary>
    public bool RequestFocus {
        get => _requestFocus;
        set {
            if (_requestFocus == value) {
                return;
            }
            _requestFocus = value;
            OnPropertyChanged(nameof(RequestFocus));
        }
    }

    /// <summary>
    /// Property to hold whether or not the current file has been modified since the last save
    /// </summary>
    public bool ModifiedFlag {
        get => _modifiedFlag;
        set {
            if (_modifiedFlag == value) {
                return;
            }
            _modifiedFlag = value;
            OnPropertyChanged(nameof(ModifiedFlag));
        }
    }

    /// <summary>
    /// Property to access the view close command
    /// </summary>
    public RelayCommand CloseCommand =>
        _closeCommand ?? (_closeCommand = new RelayCommand(() => { OnRequestClose(); }, () => true));

    public event EventHandler? RequestClose;

    /// <summary>
    /// Only raises RequestClose. Whoever subscribes is responsible for actually closing the view.
    /// </summary>
    private void OnRequestClose() {
        RequestClose?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Empty by default. Subclasses override it to set up their own workspace state.
    /// </summary>
    public virtual void InitWorkspace() { }

    /// <summary>
    /// Virtual method to test if this file is okay to close
    /// </summary>
    /// <param name="closingAll">true if all files are closing on exit</param>
    /// <returns>true if the file is okay to close</returns>
    public virtual bool IsWorkspaceOkToClose(bool closingAll) { return true; }
    
    /// <summary>
    /// simple method to clear the modified flag
    /// </summary>
    public virtual void ClearModifiedFlag() {
        ModifiedFlag = false;
    }

    /// <summary>
    /// Property to hold the display name of the file - based on the filename
    /// </summary>
    public virtual string DisplayName {
        get => _displayName;
        set {
            if (_displayName == value) {
                return;
            }
            // Pads short names to six characters, so "ab" is stored as "ab    ". The stored value
            // then differs from the incoming one, so setting the same short name again raises
            // PropertyChanged again.
            _displayName = value.PadRight(6);
            OnPropertyChanged(nameof(DisplayName));
        }
    }

    public string DisplayNameUnMod {
        get => _displayNameUnMod;
        set {
            if (_displayNameUnMod == value) {
                return;
            }
            _displayNameUnMod = value;
            OnPropertyChanged(nameof(DisplayNameUnMod));
        }
    }

    public string UnmodDisplayName {
        get {
            // An empty unmodified name falls back to DisplayName, including any padding.
            return DisplayNameUnMod.Length == 0 ? DisplayName : DisplayNameUnMod;
        }
    }

    /// <summary>
    /// Property to hold whether the view is able to close - used to freeze the window if we are processing data or errors
    /// </summary>
    public bool CanClose {
        get => _canClose;
        set {
            if (_canClose == value) {
                return;
            }
            _canClose = value;
            OnPropertyChanged(nameof(CanClose));
        }
    }

    /// <summary>
    /// Property to hold whether the view is closed
    /// </summary>
    public bool IsClosed {
        get => _isClosed;
        set {
            if (_isClosed == value) {
                return;
            }
            _isClosed = value;
            OnPropertyChanged(nameof(IsClosed));
        }
    }

    public bool NoSaveOnClose {
        get => _noSaveOnClose;
        set {
            if (_noSaveOnClose == value) {
                return;
            }
            _noSaveOnClose = value;
            OnPropertyChanged(nameof(NoSaveOnClose));
        }
    }

    #endregion

    /// <summary>
    /// Forwards to OnDispose, which subclasses override to release their data.
    /// </summary>
    public void Dispose()
    {
        OnDispose();
    }

    /// <summary>
    /// Virtual method to free up resources for datasets and other data
    /// </summary>
    protected virtual void OnDispose()
    {
    }
}
