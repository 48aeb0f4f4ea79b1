/*
 * Backs a modal dialog that lists local variables taken from the shared LocalVariableManager
 * instance. The constructor subscribes to the manager's update event and adopts its collection, so
 * each update refreshes the list's view. Init copies the main view model's scale and clears
 * DialogResult, so it belongs before each showing; Close raises RequestClose for the dialog host.
 */
using System;
using System.Windows.Data;
using VWF.AT;
using MvvmDialogs;
using nVe.ViewModel;

namespace zenvoLin.ViewModel
{
    public class AtLocalVarViewModel : ZenvolinVMBase, IModalDialogViewModel
    {
        private LocalVarSortedCollection _localVars = new LocalVarSortedCollection();
        private string _windowTitle = "AT Local Variables";
        private bool? dialogResult;

        public AtLocalVarViewModel()
        {
            LocalVariableManager localVarMan = LocalVariableManager.Instance;
            localVarMan.CollectionUpdatedEvent += CollectionUpdated;
            LocalVars = localVarMan.LocalVariables;  
        }

        private void CollectionUpdated(object sender, EventArgs e)
        {
            // Rebuilds the default view that bindings use for this collection, so its sorting and
            // filtering are reapplied after the manager reports an update.
            CollectionViewSource.GetDefaultView(LocalVars).Refresh();
        }

        public void Init()
        {
            MainViewModel mViewModel = ViewModelLocator.Main;
            TransformScale = mViewModel.TransformScale;

            // Clears any result left from an earlier showing of the dialog.
            DialogResult = null;
        }

        public event Action RequestClose;
        public virtual void Close() => RequestClose?.Invoke();

        public LocalVarSortedCollection LocalVars
        {
            get
            {
                return _localVars;
            }
            set
            {
                // A null assignment is ignored and the previous collection is kept, so the getter
                // never returns null.
                if (value is not null)
                {
                    _localVars = value;
                }
            }
        }

        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                if (_windowTitle == value) return;
                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        public bool? DialogResult
        {
            get { return dialogResult; }
            private set { SetProperty(ref dialogResult, value); }
        }

    }
}
