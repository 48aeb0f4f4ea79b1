/*
 * Backs a dialog for picking a control number, offered as plain numbers followed by local variable
 * names in angle brackets. Init rebuilds the choices from the current script data and the local
 * variable manager each time it runs, resets DialogResult and copies TransformScale. The OK
 * command sets DialogResult to true, after which the caller can read SelectedControlNumber.
 */
using AT;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using VWF.AT;

namespace nVe.ViewModel.Dialogs
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.mvvmlight.net
    /// </para>
    /// </summary>
    /// 
    public class DlgChangeNumberViewModel : NveVMBase, IModalDialogViewModel, INotifyPropertyChanged
    {
        private string _windowTitle = "Select Control Number";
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
        /// The setter raises no change notification, so bindings see only in-place changes such as
        /// Init's Clear and Add.
        /// </summary>
        private ObservableCollection<string> _controlNumbers = new ObservableCollection<string>();        
        public ObservableCollection<string> ControlNumbers
        {
            get { return _controlNumbers; }
            set
            {
                _controlNumbers = value;
            }
        }

        /// <summary>
        /// Defaults to "1", which Init always places first in the list.
        /// </summary>
        private string _selectedControlNumber = "1";
        public string SelectedControlNumber
        {
            get { return _selectedControlNumber; }
            set
            {
                if (_selectedControlNumber == value)
                {
                    return;
                }

                _selectedControlNumber = value;
                OnPropertyChanged(nameof(SelectedControlNumber));
            }
        }
        #region Constructor

        public DlgChangeNumberViewModel()
        {
        }
        #endregion    // Constructor

        #region IModalDialogViewModel Members

        /// <summary>
        /// Initializes the dialog data.
        /// </summary>
        public void Init()
        {
            MainViewModel mainView = ViewModelLocator.Main;
            TransformScale = mainView.TransformScale;
            DialogResult = null;

            // At least one number is offered even when VariableListsGAP is empty. Example: three
            // entries give "1", "2" and "3", while none gives just "1".
            int count = Math.Max(1, ScriptData.Instance.VariableListsGAP.Count);
            // Clearing first keeps repeated Init calls from adding the numbers twice.
            ControlNumbers.Clear();
            for (int i = 0; i < count; i++)
            {
                int num = i + 1;
                ControlNumbers.Add(num.ToString());
            }
            foreach (LocalVariableData lvd in LocalVariableManager.Instance.LocalVariables)
            {
                // Local variables come after the numbers, wrapped in angle brackets, so a variable
                // x appears as "<x>".
                ControlNumbers.Add("<" + lvd.VarName + ">");
            }
        }

        #endregion

        #region IModalDialogViewModel Data Members

        private bool? dialogResult;

        public bool? DialogResult
        {
            get { return dialogResult; }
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
                // Created on first read and reused. Raising DialogResult again also fires when it
                // was already true.
                return _OkCommand ?? (_OkCommand = new RelayCommand(
                           () =>
                           {
                               DialogResult = true;
                               OnPropertyChanged(nameof(DialogResult));
                           }));
            }
        }

        #endregion    // Commands
    }

}
