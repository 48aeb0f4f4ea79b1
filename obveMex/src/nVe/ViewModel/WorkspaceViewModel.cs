using System;
using CommunityToolkit.Mvvm.Input;

namespace nVe.ViewModel
{
    /// <summary>
    /// base class for ViewModels representing document workspace
    /// </summary>
    public class WorkspaceViewModel : NveVMBase
    {
        public virtual string WorkspaceName { get; protected set; } = "nVe Workspace";
        public WorkspaceViewModel() : base() { }

        private bool _requestFocus = false;
        // Flag used to request change the focus on to/off of the workspace
        public bool RequestFocus
        {
            get => _requestFocus;
            set
            {
                if (_requestFocus == value)
                    return;
                _requestFocus = value;
                OnPropertyChanged(nameof(RequestFocus));
            }
        }
        // Property used to flag something in this workspace has been modified
        private bool _modifiedFlag = false;
        public virtual bool ModifiedFlag
        {
            get => _modifiedFlag;
            set
            {
                if (_modifiedFlag == value)
                    return;
                _modifiedFlag = value;
                OnPropertyChanged(nameof(ModifiedFlag));
            }
        }

        #region Close Workspace Command
        private RelayCommand _closeCommand = null;
        /// <summary>
        /// The command is created on first read and can always execute. It only raises
        /// RequestClose. It does not consult IsWorkspaceOkToClose or set IsClosed, so subscribers
        /// decide whether and how the workspace goes.
        /// </summary>
        public RelayCommand CloseCommand => _closeCommand ?? (_closeCommand = new RelayCommand(() => OnRequestClose(), () => true));
        #endregion Close Workspace Command

        #region RequestClose [event]
        /// <summary>
        /// Raised when this workspace should be removed from the UI.
        /// </summary>
        public event EventHandler RequestClose;

        private void OnRequestClose()
        {
            // With no subscribers, the close request is dropped.
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
        #endregion RequestClose [event]
        
        /// <summary>
        /// called when workspace attached to view
        /// </summary>
        public virtual void InitWorkspace() { }

        /// <summary>
        /// Generally overriden to send the user a dialog box for confirmation
        /// that it is OK to close the workspace
        /// </summary>
        public virtual bool IsWorkspaceOkToClose()
        {
            // The base workspace never blocks closing.
            return true;
        }

        /// <summary>
        /// Clear the ModifiedFlag
        /// </summary>
        public virtual void ClearModifiedFlag()
        {
            ModifiedFlag = false;
        }
 
        private string _displayName = string.Empty;
        public virtual string DisplayName
        {
            get => _displayName;
            set
            {
                if (_displayName == value)
                    return;
                // Names shorter than six characters are padded with spaces, so "Log" is stored as
                // "Log   ". The early return compares against the padded value, so setting "Log"
                // again still raises PropertyChanged. A null value throws here.
                _displayName = value.PadRight(6);
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        private string _displayNameUnMod = string.Empty;
        public string DisplayNameUnMod
        {
            get => _displayNameUnMod;
            set
            {
                if (_displayNameUnMod == value)
                    return;
                _displayNameUnMod = value;
                OnPropertyChanged(nameof(DisplayNameUnMod));
            }
        }
        /// <summary>
        /// While DisplayNameUnMod is empty, this falls back to DisplayName, padding included. No
        /// change notification is raised for this property itself.
        /// </summary>
        public string UnmodDisplayName { get => DisplayNameUnMod.Length == 0 ? DisplayName : DisplayNameUnMod; }

        private bool _canClose = true;
        public bool CanClose
        {
            get => _canClose;
            set
            {
                if (_canClose == value)
                    return;
                _canClose = value;
                OnPropertyChanged(nameof(CanClose));
            }
        }


        private bool _isClosed = false;
        public bool IsClosed
        {
            get => _isClosed;
            set
            {
                if (_isClosed == value)
                    return;
                _isClosed = value;
                OnPropertyChanged(nameof(IsClosed));
            }
        }
        #region Dispose
        // Derived classes can override this method to execute any clean-up logic
        protected virtual void OnDispose() { }

        public void Dispose()
        {
            // This only forwards to OnDispose, so calling it twice runs OnDispose twice.
            OnDispose();
        }

        #endregion // Dispose
    }
}
