/*
 * Asks the user whether one string should be replaced by another and reports yes or no through
 * DialogResult. Init fills OriginalVariable and NewVariable for display, copies TransformScale and
 * clears any earlier answer. YesCommand sets the result to true and NoCommand sets it to false, so
 * a result still null afterwards means neither button was pressed. Close raises RequestClose for
 * the view.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using System;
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
    public class DlgReplacementStringViewModel : NveVMBase, IModalDialogViewModel, INotifyPropertyChanged
    {
        private string _windowTitle = "Replace String?";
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
        /// Both variable strings start with the same text as the title until Init replaces them.
        /// </summary>
        private string _originalVariable = "Replace String?";
        public string OriginalVariable
        {
            get { return _originalVariable; }
            set
            {
                if (_originalVariable == value)
                {
                    return;
                }

                _originalVariable = value;
                OnPropertyChanged(nameof(OriginalVariable));
            }
        }

        private string _NewVariable= "Replace String?";
        public string NewVariable
        {
            get { return _NewVariable; }
            set
            {
                if (_NewVariable == value)
                {
                    return;
                }

                _NewVariable = value;
                OnPropertyChanged(nameof(NewVariable));
            }
        }

        #region Constructor

        public DlgReplacementStringViewModel()
        {
        }
        #endregion    // Constructor

        #region IModalDialogViewModel Members

        public void Init(string originalVariable, string newVariable)
        {
            MainViewModel mainView = ViewModelLocator.Main;
            TransformScale = mainView.TransformScale;
            // Cleared so a reused instance does not keep the last answer.
            DialogResult = null;
            OriginalVariable = originalVariable;
            // Set last, after the result is cleared, so the dialog shows the pair passed in for
            // this call.
            NewVariable = newVariable;
        }

        public event Action RequestClose;

        public virtual void Close()
        {
            RequestClose?.Invoke();
        }
        #endregion

        #region Commands
        private RelayCommand _yesCommand;
        /// <summary>
        /// Handle pressing of the Yes button.
        /// </summary>
        public RelayCommand YesCommand
        {
            get
            {
                return _yesCommand ?? (_yesCommand = new RelayCommand(
                           () =>
                           {
                               DialogResult = true;
                               // Raised again explicitly, which also fires when the result was
                               // already true.
                               OnPropertyChanged(nameof(DialogResult));
                           }));
            }
        }

        /// <summary>
        /// Handle pressing of the No button.
        /// </summary>
        private RelayCommand _noCommand;
        public RelayCommand NoCommand
        {
            get
            {
                return _noCommand ?? (_noCommand = new RelayCommand(
                           () =>
                           {
                               // False is a definite No, distinct from null.
                               DialogResult = false;
                               OnPropertyChanged(nameof(DialogResult));
                           }));
            }
        }
        #endregion    // Commands

        #region IModalDialogViewModel Data Members

        private bool? dialogResult;

        public bool? DialogResult
        {
            get { return dialogResult; }
            // The setter is private, so only Init and the two commands change the answer.
            private set { SetProperty(ref dialogResult, value); }
        }
        #endregion
    }

}
