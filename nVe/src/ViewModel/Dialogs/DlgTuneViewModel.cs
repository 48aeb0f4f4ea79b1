/*
 * Tunes one control variable of a node. Assigning ControlVariable loads its name, comment, value,
 * tunable flag and type, and for type "B" builds a two-entry toggle pair. SetCommand and OKCommand
 * write through NodeDataService.SetGapValueByIndex, keyed by the variable's NodeID and Index, and
 * CurrentSetting follows only writes the service reports as successful. Call Init before assigning
 * a variable so that the same variable can be loaded again. OK raises EventTuneVarClosed and does
 * not close the window itself; Close raises RequestClose for whoever hosts the view.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using nVe.DataServices;
using nVe.Utils;

namespace nVe.ViewModel.Dialogs
{
    /// <summary>
    /// Tune dialog close arguments; OkPressed must be given at construction.
    /// </summary>
    public class TuneCloseEventArgs : EventArgs
    {
        private TuneCloseEventArgs()
        {

        }

        public TuneCloseEventArgs(bool okPressed)
        {
            OkPressed = okPressed;
        }

        public bool OkPressed { get; private set; }
    }


    /// <summary>
    /// View model for tuning one control variable of a node. Boolean variables are toggled; other
    /// types are applied as typed.
    /// </summary>
    public class DlgTuneViewModel : NveVMBase, IDataErrorInfo
    {
        /// <summary>
        /// Used only to report clipboard failures from CopyToClipboardCommand.
        /// </summary>
        private readonly IDialogService DialogService;
        /// <summary>
        /// Receives every value write from both SetCommand and OKCommand.
        /// </summary>
        private readonly INodeDataService NodeDataService;

        /// <summary>
        /// Only OKCommand raises this, after its optional write. Nothing here raises it with
        /// OkPressed false.
        /// </summary>
        public event EventHandler EventTuneVarClosed;
        /// <summary>
        /// Toggle pair for boolean variables: [0] holds the loaded value and [1] its opposite.
        /// </summary>
        private readonly string[] _lastSetting = {"", ""};
        public object Owner { get; set; }

        private RelayCommand _setCommand;
        private RelayCommand _okCommand;
        private RelayCommand _goToGAPCommand;
        private RelayCommand _copyToClipboardCommand;
        /// <summary>
        /// Raw type code copied from the variable. Only the exact, case-sensitive "B" is treated as
        /// boolean.
        /// </summary>
        private string _varType = "";
        private string _windowTitle = "Tune Variable";
        private string _setButtonText = "Apply";
        private string _comment = string.Empty;
        private string _variableName = "";
        private string _newSetting = string.Empty;
        private string _currentSetting = string.Empty;
        private string _dllPath = string.Empty;
        private NodeItem _node;
        private bool _isTypeBool;
        private bool _isTunable;
        /// <summary>
        /// Null until a variable is assigned. The commands read it without a null check, so one
        /// must be loaded before any command runs.
        /// </summary>
        ControlVar _controlVariable;
        /// <summary>
        /// Position in _lastSetting of the value last returned by GetLastSetting. It stays at 0 or
        /// 1.
        /// </summary>
        private int _lastSettingIndex;

        public DlgTuneViewModel(INodeDataService nodeData, IDialogService dialogService)
        {
            this.DialogService = dialogService;
            this.NodeDataService = nodeData;
        }

        /// <summary>
        /// The field is cleared directly, so no change is raised. The displayed name, comment and
        /// settings keep their old values until the next variable is assigned.
        /// ViewModelLocator.Main must be available here, because its scale is read without a null
        /// check.
        /// </summary>
        public void Init()
        {
            MainViewModel mvm = ViewModelLocator.Main;
            TransformScale = mvm.TransformScale;
            _controlVariable = null;
        }

        public event Action RequestClose;

        /// <summary>
        /// Has no effect when nothing subscribes to RequestClose.
        /// </summary>
        public virtual void Close()
        {
            RequestClose?.Invoke();
        }


        #region Commands
        /// <summary>
        /// The second delegate ties the command's enabled state to IsTunable.
        /// </summary>
        public RelayCommand SetCommand => _setCommand ?? (_setCommand = new RelayCommand(() =>
        {
            // For booleans the typed text is replaced by the next toggle value. Starting from
            // "True", presses give "False", "True", "False".
            if(IsTypeBool)
            {
                NewSetting = GetLastSetting();
            }
            // CurrentSetting is updated only when the service reports success.
            if (NodeDataService.SetGapValueByIndex(ControlVariable.NodeID, ControlVariable.Index, NewSetting))
            {
                CurrentSetting = NewSetting;
            }
        }, () => IsTunable));

        public RelayCommand OKCommand => _okCommand ?? (_okCommand = new RelayCommand(() =>
        {
            // OK writes only non-boolean tunable values; booleans change only through the toggle.
            // CurrentSetting is updated only when the service reports success.
            if (IsTunable && !IsTypeBool)
            {
                if (NodeDataService.SetGapValueByIndex(ControlVariable.NodeID, ControlVariable.Index, NewSetting))
                {
                    CurrentSetting = NewSetting;
                }
            }
            // Handlers receive IOVarOvrdCloseEventArgs, not TuneCloseEventArgs.
            var iova = new IOVarOvrdCloseEventArgs(true);
            EventTuneVarClosed?.Invoke(this, iova);
        }));

        public RelayCommand GoToGAPCommand => _goToGAPCommand ?? (_goToGAPCommand = new RelayCommand(() =>
        {
            MainViewModel mainvm = ViewModelLocator.Main;
            // The variable's VarName is passed as the target, together with the current Node.
            mainvm?.GoToGap(Node, ControlVariable.VarName);
        }));

        public RelayCommand CopyToClipboardCommand => _copyToClipboardCommand ?? (_copyToClipboardCommand = new RelayCommand(() =>
        {
            // A clipboard error is turned into a message box and does not propagate out of the
            // command.
            try
            {
                // Put the text onto the clipboard
                Clipboard.SetText(ControlVariable.VarName.ToUpper(CultureInfo.CurrentCulture));
            }
            catch (Exception e)
            {
                DialogService.ShowMessageBox(this, "Failed to copy data to the clipboard. Error is " + e.Message + ".");
            }
        }));
        #endregion // commands

        #region GUI Properties
        public string WindowTitle
        {
            get => _windowTitle;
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

        public NodeItem Node
        {
            get => _node;

            set
            {
                if (_node == value)
                {
                    return;
                }

                _node = value;
                OnPropertyChanged(nameof(Node));
            }
        }

        /// <summary>
        /// The ControlVariable setter switches this between "Toggle" for booleans and "Apply" for
        /// all other types.
        /// </summary>
        public string SetButtonText
        {
            get => _setButtonText;

            set
            {
                if (_setButtonText == value)
                {
                    return;
                }

                _setButtonText = value;
                OnPropertyChanged(nameof(SetButtonText));
            }
        }

        /// <summary>
        /// Chooses the command paths. When true, SetCommand sends toggle values and OKCommand skips
        /// its write.
        /// </summary>
        public bool IsTypeBool
        {
            get => _isTypeBool;

            set
            {
                if (_isTypeBool == value)
                {
                    return;
                }

                _isTypeBool = value;
                OnPropertyChanged(nameof(IsTypeBool));
            }
        }

        /// <summary>
        /// Copied from GetTunableFlag when a variable loads. When false, SetCommand is disabled and
        /// OKCommand writes nothing.
        /// </summary>
        public bool IsTunable
        {
            get => _isTunable;

            set
            {
                if (_isTunable == value)
                {
                    return;
                }

                _isTunable = value;
                OnPropertyChanged(nameof(IsTunable));
            }
        }

        public string Comment
        {
            get => _comment;

            set
            {
                if (_comment == value)
                {
                    return;
                }
                _comment = value;
                OnPropertyChanged(nameof(Comment));
            }
        }

        public string VariableName
        {
            get => _variableName;

            set
            {
                if (_variableName == value)
                {
                    return;
                }
                _variableName = value;
                OnPropertyChanged(nameof(VariableName));
            }
        }

        public string NewSetting
        {
            get => _newSetting;

            set
            {
                if (_newSetting == value)
                {
                    return;
                }
                _newSetting = value;
                OnPropertyChanged(nameof(NewSetting));
            }
        }

        /// <summary>
        /// The value last known on the node. It starts equal to the loaded value and is then
        /// changed only after a successful write.
        /// </summary>
        public string CurrentSetting
        {
            get => _currentSetting;

            set
            {
                if (_currentSetting == value)
                {
                    return;
                }
                _currentSetting = value;
                OnPropertyChanged(nameof(CurrentSetting));
            }
        }

        public string DllPath
        {
            get => _dllPath;

            set
            {
                if (_dllPath == value)
                {
                    return;
                }
                _dllPath = value;
                OnPropertyChanged(nameof(DllPath));
            }
        }

        /// <summary>
        /// Loading runs in a fixed order: plain text fields first, then the toggle pair and its
        /// index, then the type-dependent flags. The ControlVariable notification comes last, after
        /// all derived properties are set.
        /// </summary>
        public ControlVar ControlVariable
        {
            get => _controlVariable;
            set
            {
                // Null is ignored. Init clears the field directly so the same variable can be
                // loaded again.
                if (value == null || _controlVariable == value)
                {
                    return;
                }
                _controlVariable = value;
                Comment = _controlVariable.Comment;
                VariableName = _controlVariable.VarName;
                // NewSetting and CurrentSetting both start at the loaded value, so nothing looks
                // pending until the user edits.
                NewSetting = _controlVariable.VarValue;
                CurrentSetting = NewSetting;
                IsTunable = _controlVariable.GetTunableFlag();
                // Both entries start as the loaded value. For non-boolean types they stay that
                // way, and the pair is never used.
                _lastSetting[0] = _controlVariable.VarValue;
                _lastSetting[1] = _lastSetting[0];
                // Index 0 means the first toggle returns [1], the opposite of the loaded value.
                _lastSettingIndex = 0;
                _varType = _controlVariable.VarType;

                // The toggle pair is set up only for this type code. For example, a loaded "TRUE"
                // gives the pair ["TRUE", "False"].
                if (_varType == "B")
                {
                    SetButtonText = "Toggle";
                    IsTypeBool = true;
                    // Case-insensitive match on "true". Any other value, including empty text,
                    // makes the toggle target "True".
                    if (string.Compare(_lastSetting[1], "true", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        _lastSetting[1] = "False";
                    }
                    else
                    {
                        _lastSetting[1] = "True";
                    }

                }
                else
                {
                    // Resets both flags, so a boolean variable loaded earlier does not leave the
                    // dialog in toggle mode.
                    IsTypeBool = false;
                    SetButtonText = "Apply";
                }

                OnPropertyChanged(nameof(ControlVariable));
            }
        }
        #endregion

        /// <summary>
        /// Alternates the index 0, 1, 0, … and returns that entry of the toggle pair.
        /// </summary>
        private string GetLastSetting()
        {
            // Advances before reading, so the first call after a load returns [1]. With the pair
            // ["True", "False"], the index goes 1 then 0 and returns "False" then "True".
            _lastSettingIndex++;

            // The wrap keeps the index inside the two-entry array.
            if (_lastSettingIndex > 1)
            {
                _lastSettingIndex = 0;
            }
            return _lastSetting[_lastSettingIndex];
        }

        /// <summary>
        /// Validation always reports no error for any property.
        /// </summary>
        public string this[string propname]
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Null means no error is reported for the object as a whole.
        /// </summary>
        public string Error => null;
    }
}
