/*
 * Base class for the app's workspace view models, holding the per-tab state that views bind to:
 * node ID, focus request, modified and close flags and a padded display name. Closing goes through
 * CloseCommand, which raises RequestClose for the view to act on. Setup, close checks and disposal
 * are virtual hooks whose defaults do nothing or allow the close.
 */
using System;
using Microsoft.ApplicationInsights.DataContracts;
using MessagingToolkit = CommunityToolkit.Mvvm.Messaging;
using InputToolkit = CommunityToolkit.Mvvm.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace nVe.ViewModel
{
  public class WorkspaceViewModel : NveVMBase
  {
    /// <summary>
    /// Subclasses may override or set this; the default is a fixed name.
    /// </summary>
    public virtual string   WorkspaceName { get; protected set; } = "nVe Workspace";

    private uint _nodeid = 0;   
    private bool _requestFocus = false;
    private bool _modifiedFlag = false;

    private string _displayName = string.Empty;
    private string _displayNameUnMod = string.Empty;

    private bool   _canClose = true;
    private bool   _isClosed = false;
    private bool   _noSaveOnClose = false;

    public WorkspaceViewModel()
    {
    }

    public uint NodeID
    {
      get { return _nodeid; }
      set
      {
        if (_nodeid == value)
        {
          return;
        }
        _nodeid = value;
        OnPropertyChanged("NodeID");
      }
    }

    public bool RequestFocus
    {
      get { return _requestFocus; }
      set
      {
        if (_requestFocus == value)
        {
          return;
        }
        _requestFocus = value;
        OnPropertyChanged("RequestFocus");
      }
    }

    public bool ModifiedFlag
    {
      get { return _modifiedFlag; }
      set
      {
        if (_modifiedFlag == value)
        {
          return;
        }
        _modifiedFlag = value;
        OnPropertyChanged("ModifiedFlag");
      }
    }

    // CloseCommand, which determines if the view model is asked to close.
    // The WorkspaceView should be watching for the RequestedClose event
    // and will close itself, when that event is raised.
    private InputToolkit.RelayCommand   _closeCommand;
    /// <summary>
    /// CanExecute always returns true, so the command itself never blocks a close.
    /// </summary>
    public InputToolkit.RelayCommand    CloseCommand => _closeCommand
      ?? (_closeCommand = new InputToolkit.RelayCommand(() => OnRequestClose(),
          () => true ));

    // Use this event to raise the close request event in this WorkspaceViewModel
    public event EventHandler RequestClose;

    // Method to raise the RequestClose event
    void OnRequestClose()
    {
      // With no subscribers the null-conditional call does nothing.
      RequestClose?.Invoke(this, EventArgs.Empty);
    }

    // Frequently called before displaying, gives the VM an opportunity to 
    // read the values from their backing store
    public virtual void InitWorkspace()
    {

    }

    public virtual bool IsWorkspaceOkToClose(bool closingAll) {
      // The default allows closing; the closingAll argument is not used here.
      return true;
    }

    public virtual void ClearModifiedFlag()
    {
      ModifiedFlag = false;
    }

    #region Public Properties

    public virtual string DisplayName
    {
      get { return _displayName; }
      set
      {
        if (_displayName == value)
        {
          return;
        }

        // Names shorter than six characters are padded to six, so "Log" becomes "Log   "; longer
        // names are stored unchanged. Because the stored value is padded, setting "Log" again does
        // not match it and raises the change a second time.
        _displayName = value.PadRight(6);   // pad the string for the icon display 

        OnPropertyChanged("DisplayName");
      }
    }

    public string DisplayNameUnMod
    {
      get { return _displayNameUnMod; }
      set
      {
        if (_displayNameUnMod == value)
        {
          return;
        }
        _displayNameUnMod = value;
        OnPropertyChanged("DisplayNameUnMod");
      }
    }

    public string UnmodDisplayName
    {
      get
      {
        // Falls back to the padded DisplayName when no unmodified name has been set. The value is
        // computed on each read and raises no change notice of its own.
        if (DisplayNameUnMod.Length == 0)
        {
          return DisplayName;
        }

        return DisplayNameUnMod;
      }
    }
    public bool CanClose
    {
      get { return _canClose; }
      set
      {
        if (_canClose == value)
        {
          return;
        }
        _canClose = value;
        OnPropertyChanged("CanClose");
      }
    }

    public bool IsClosed
    {
      get { return _isClosed; }
      set
      {
        if (_isClosed == value)
        {
          return;
        }
        _isClosed = value;
        OnPropertyChanged("IsClosed");
      }
    }

    public bool NoSaveOnClose
    {
      get { return _noSaveOnClose; }
      set
      {
        if (_noSaveOnClose == value)
        {
          return;
        }
        _noSaveOnClose = value;
        OnPropertyChanged("NoSaveOnClose");
      }
    }
    #endregion Public Properties

    #region Protected Methods
    public void Dispose()
    {
      // Only forwards to OnDispose, which subclasses override; the base version does nothing.
      OnDispose();
    }

    protected virtual void OnDispose()
    {

    }
    #endregion Protected Methods
  }
}
