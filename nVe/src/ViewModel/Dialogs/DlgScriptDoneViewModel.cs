/*
 * View model for a modal dialog that shows a completion message after a script run. The caller
 * runs Init with the message before showing the dialog. Init copies the main window's
 * TransformScale, clears DialogResult and fills Message. OkCommand then sets DialogResult to true,
 * and Close raises RequestClose for whatever handler is attached.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using System;

namespace nVe.ViewModel.Dialogs
{
    public class DlgScriptDoneViewModel : NveVMBase, IModalDialogViewModel
    {
        string _windowTitle = "AT Script Complete";

        public void Init(string message)
        {
            MainViewModel mainViewModel = ViewModelLocator.Main;
            TransformScale = mainViewModel.TransformScale;
            // Clearing to null matters when the same instance is shown again, so a true left over
            // from an earlier showing does not carry over.
            DialogResult = null;
            Message = message;
        }

        public event Action RequestClose;
        public virtual void Close()
        {
            // With no subscriber attached, the null-conditional call does nothing.
            RequestClose?.Invoke();
        }

        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                if (_windowTitle != value)
                {
                    _windowTitle = value;
                    OnPropertyChanged(nameof(WindowTitle));
                }
            }
        }

        private string _message = string.Empty;
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged(nameof(Message));
                }
            }
        }

        RelayCommand _OkCommand;
        public RelayCommand OkCommand
        {
            get
            {
                // The command is created on first read and cached, so every binding gets the same
                // RelayCommand instance.
                return _OkCommand ?? (_OkCommand = new RelayCommand(() =>
                {
                    DialogResult = true;
                    OnPropertyChanged(nameof(DialogResult));
                }));
            }
        }

        // Backing values for public properties
        private bool? dialogResult;

        /// <summary>
        /// Gets or sets whether the dialog was confirmed (OK) or canceled (Cancel)
        /// </summary>        
        public bool? DialogResult
        {
            get { return dialogResult; }
            private set { SetProperty(ref dialogResult, value, nameof(DialogResult)); }
        }
    }
}
