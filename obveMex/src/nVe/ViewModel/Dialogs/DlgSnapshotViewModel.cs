using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;

namespace nVe.ViewModel.Dialogs
{
    /// <summary>
    /// main function: populate the DlgSnapshotViewModel class and raise the event through OkCommand
    /// </summary>
    public class DlgSnapshotViewModel : NveVMBase, IModalDialogViewModel
    {
        #region -- Private Members --

        private RelayCommand _okCommand;
        private string _windowTitle = "Save Snapshot";

        /// <summary>
        /// Init does not reset this, so a reused instance shows the previous name.
        /// </summary>
        private string _snapshotName = string.Empty;
        private bool? _dialogResult;

        #endregion

        #region -- Constructors --

        public DlgSnapshotViewModel()
        {
        }

        #endregion

        #region -- Public Methods --

        /// <summary>
        /// Initializes the Dialog's elements
        /// </summary>
        /// <param name="title">Window title</param>
        public void Init(string title)
        {
            // set the window title
            WindowTitle = title;

            // We will use the main window's library to determine fonts, colors, and styles for the window controls
            var vm = ViewModelLocator.Main;
            // Copies the main window's scale once, so later changes there do not reach an open
            // dialog.
            TransformScale = vm.TransformScale;

            // clear dialog result
            DialogResult = null;
        }

        #endregion

        #region -- Public Properties --

        /// <summary>
        /// The OK button click command
        /// </summary>
        public RelayCommand OkCommand
        {
            get
            {
                // No can-execute check is given, so OK is always enabled, even with an empty
                // SnapshotName.
                return _okCommand ?? (_okCommand = new RelayCommand(
                    () =>
                    {
                        DialogResult = true;
                        // Raised again because SetProperty stays silent when the value is already
                        // true.
                        OnPropertyChanged("DialogResult");
                    }));
            }
        }

        /// <summary>
        ///  This dialog window title
        /// </summary>
        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                if (_windowTitle == value)
                {
                    return;
                }

                _windowTitle = value;
                OnPropertyChanged("WindowTitle");
            }
        }

        /// <summary>
        /// Snapshot name
        /// </summary>
        public string SnapshotName
        {
            get => _snapshotName;
            set
            {
                if (_snapshotName == value)
                {
                    return;
                }

                _snapshotName = value;
                OnPropertyChanged("SnapshotName");
            }
        }

        /// <summary>
        /// The result of the modal dialog that is assigned when the user
        /// clicks the send or cancel button
        /// </summary>
        public bool? DialogResult
        {
            get => _dialogResult;
            // Only OK sets this to true, and Init resets it to null.
            private set => SetProperty(ref _dialogResult, value, "DialogResult");
        }

        #endregion
    }
}
