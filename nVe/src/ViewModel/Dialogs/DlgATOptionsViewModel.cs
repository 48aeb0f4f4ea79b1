/*
 * Backs the AT options dialog, where two caller-chosen flags decide which groups of options the
 * view shows and acceptance comes back through DialogResult. Callers run Init before showing the
 * dialog. Init copies the main view model's TransformScale, clears any earlier result and sets
 * both flags, and the OK command then sets DialogResult to true.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace nVe.ViewModel.Dialogs
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.mvvmlight.net
    /// </para>
    /// </summary>
    /// 
    public class DlgATOptionsViewModel : NveVMBase, IModalDialogViewModel, INotifyPropertyChanged
    {
        private string _windowTitle = "AT Options";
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
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        /// <summary>
        /// Set only through Init in this class. False keeps the save options hidden until a caller
        /// asks for them.
        /// </summary>
        private bool _showSaveOptions = false;
        public bool ShowSaveOptions
        {
            get { return _showSaveOptions; }
            set
            {
                if (_showSaveOptions == value)
                {
                    return;
                }

                _showSaveOptions = value;
                OnPropertyChanged(nameof(ShowSaveOptions));
            }
        }

        /// <summary>
        /// Like ShowSaveOptions, this is changed only by Init and stays false until a caller passes
        /// true.
        /// </summary>
        private bool _showScriptEndOptions = false;
        public bool ShowScriptEndOptions
        {
            get { return _showScriptEndOptions; }
            set
            {
                if (_showScriptEndOptions == value)
                {
                    return;
                }

                _showScriptEndOptions = value;
                OnPropertyChanged(nameof(ShowScriptEndOptions));
            }
        }

        #region Constructor

        public DlgATOptionsViewModel()
        {
        }
        #endregion    // Constructor

        #region IModalDialogViewModel Members

        /// <summary>
        /// Initializes the dialog data.
        /// </summary>
        public void Init(bool showSaveOptions, bool showScriptEndOptions)
        {
            // Takes TransformScale from the main view model so the dialog uses the same value as
            // the main window.
            MainViewModel mainView = ViewModelLocator.Main;
            TransformScale = mainView.TransformScale;
            // Resetting to null means a reused instance does not start with the previous true
            // result.
            DialogResult = null;

            ShowSaveOptions = showSaveOptions;
            ShowScriptEndOptions = showScriptEndOptions;
        }

        #endregion

        #region IModalDialogViewModel Data Members

        private bool? dialogResult;

        public bool? DialogResult
        {
            get { return dialogResult; }
            // The setter is private, so only Init and the OK command change the result.
            // SetProperty raises the change only when the value differs.
            private set { SetProperty(ref dialogResult, value); }
        }
        #endregion

        #region Commands
        private RelayCommand _OkCommand;
        /// <summary>
        /// Handle pressing of the OK button.
        /// </summary>
        public RelayCommand OkCommand
        {
            get
            {
                // The command is built on first read and cached in the field, so every binding
                // gets the same instance.
                return _OkCommand ?? (_OkCommand = new RelayCommand(
                           () =>
                           {
                               DialogResult = true;
                               // Raises the notification a second time, which also fires when
                               // DialogResult was already true and SetProperty alone would stay
                               // silent.
                               OnPropertyChanged(nameof(DialogResult));
                           }));
            }
        }

        #endregion    // Commands
    }

}
