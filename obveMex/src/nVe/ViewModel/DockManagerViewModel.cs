/*
 * Holds the docked workspace view models and tracks which one is active. Workspaces given to the
 * constructor go into an observable collection whose change handler hooks each item's close
 * request when it is added and unhooks it when it is removed. A close request disposes and removes
 * the workspace if it agrees to close, and otherwise raises a flag that callers can read. Scaling
 * changes are pushed from here to each workspace in the collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using MvvmDialogs;

namespace nVe.ViewModel
{
    public class DockManagerViewModel : NveVMBase
    {
        private readonly IDialogService DialogService;

        /// <summary>
        /// Initializes a new instance of the DockManagerViewModel class.
        /// </summary>
        public DockManagerViewModel(IEnumerable<WorkspaceViewModel> workspaceViewModels, IDialogService dlgService)
        {
            DialogService = dlgService;

            Workspaces = new ObservableCollection<WorkspaceViewModel>();
            // The handler is attached before the initial workspaces are added so those adds also
            // subscribe their close requests; with the order reversed they could never close
            // themselves.
            Workspaces.CollectionChanged += OnWorkspacesChanged;

            if (workspaceViewModels != null)
            {
                foreach (var wvm in workspaceViewModels)
                {
                    wvm.PropertyChanged += DockWindowViewModel_PropertyChanged;
                    Workspaces.Add(wvm);
                }
            }
        }

        void DockWindowViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Handles workspaces being added and removed.
        /// </summary>
        void OnWorkspacesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count != 0)
            {
                foreach (var w in e.NewItems.OfType<WorkspaceViewModel>())
                {
                    w.RequestClose += OnWorkspaceRequestClose;
                }
            }
            // Removals come through here as well, so a workspace removed by
            // OnWorkspaceRequestClose is unsubscribed after it has been disposed.
            if (e.OldItems != null && e.OldItems.Count != 0)
            {
                foreach (var w in e.OldItems.OfType<WorkspaceViewModel>())
                {
                    w.RequestClose -= OnWorkspaceRequestClose;
                }
            }
        }

        /// <summary>
        /// Handle workspace asking to be closed.
        /// </summary>
        void OnWorkspaceRequestClose(object sender, EventArgs e)
        {
            WorkspaceViewModel workspace = sender as WorkspaceViewModel;

            if (workspace.IsWorkspaceOkToClose())
            {
                workspace.Dispose();
                this.Workspaces.Remove(workspace);
            }
            else
            {
                // This handler only ever sets the flag to true; resetting it is left to users of
                // the public setter, so a check after a batch of closes shows whether any
                // workspace refused.
                this.CloseWorkspacesAborted = true;
            }
        }

        WorkspaceViewModel _activeWorkspace;
        public WorkspaceViewModel ActiveWorkspace
        {
            get { return _activeWorkspace; }
            set
            {

                // The focus request is pulsed before the equality check, so selecting the already
                // active workspace still toggles RequestFocus true and then false.
                if (value != null)
                {
                    value.RequestFocus = true;
                    value.RequestFocus = false;
                }

                if (_activeWorkspace == value)
                    return;

                _activeWorkspace = value;
                OnPropertyChanged("ActiveWorkspace");
            }
        }

        public ObservableCollection<WorkspaceViewModel> Workspaces { get; }

        bool _closeWorkspacesAborted;
        public bool CloseWorkspacesAborted
        {
            get { return _closeWorkspacesAborted; }
            set
            {
                if (_closeWorkspacesAborted == value)
                    return;

                _closeWorkspacesAborted = value;
                OnPropertyChanged("CloseWorkspacesAborted");
            }
        }

        /// <summary>
        /// Only workspaces already in the collection are updated; any added later keep their own
        /// scale until this is called again.
        /// </summary>
        public void SetViewScaling(double scaling)
        {
            this.TransformScale = scaling;
            foreach (WorkspaceViewModel wvm in Workspaces)
            {
                wvm.TransformScale = scaling;
                wvm.TransformScaleContext = scaling;
            }
        }
    }
}
