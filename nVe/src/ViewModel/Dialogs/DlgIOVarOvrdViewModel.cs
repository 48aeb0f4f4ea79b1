/*
 * Drives a dialog for manually overriding or biasing the value of one node IO variable. Assigning
 * ControlVariable copies the variable's name, value and kind into the dialog state. It also picks
 * override or bias mode from the variable's Override number. The user edits NewSetting and chooses
 * a mode; Set or OK then writes the mode and value back onto the variable and passes it to the
 * node data service call for its kind, and OK also raises EventIOVarOvrdClosed with OkPressed
 * true. Init should run before each reuse, because it clears the current variable so that even the
 * same variable loads afresh.
 */
using System;
using VWF;
using System.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using nVe.DataServices;
using nVe.Utils;
using MessageBox = System.Windows.MessageBox;
using System.Windows;

namespace nVe.ViewModel.Dialogs
{
    /// <summary>
    /// Carries whether the dialog was closed through OK; the private parameterless constructor
    /// leaves only the flag-taking one usable from outside.
    /// </summary>
    public class IOVarOvrdCloseEventArgs : EventArgs
    {
        private IOVarOvrdCloseEventArgs()
        {

        }

        public IOVarOvrdCloseEventArgs(bool okPressed)
        {
            OkPressed = okPressed;
        }

        public bool OkPressed { get; private set; }
    }

    public class DlgIOVarOvrdViewModel : NveVMBase, IDataErrorInfo
    {
        private readonly IDialogService DialogService;
        private readonly INodeDataService NodeDataService;

        public event EventHandler EventIOVarOvrdClosed;
        public object Owner { get; set; }

        private RelayCommand<string> _selectOvrdCommand;   
        private RelayCommand _setCommand;
        private RelayCommand _okCommand;   
        private RelayCommand _goToGAPCommand;
        private RelayCommand _copyToClipboardCommand;
        private RelayCommand _showHelpCommand;
        /// <summary>
        /// Kind of the current variable, copied from its EVarType, which decides GAP navigation
        /// support and which service setter SetOverrideValue calls; it stays NOT_SET until a
        /// variable is assigned.
        /// </summary>
        private EnControlVar CvType = EnControlVar.NOT_SET;
        private string _windowTitle = "Manual Value Override";
        /// <summary>
        /// Mode text that IOVar.GetOverrideInt later turns into the numeric Override value;
        /// IsOverride and IsBias write this field directly when switched on.
        /// </summary>
        private string _ovrdType = "OVRD";
        private string _variableName = "";
        private string _newSetting = string.Empty;
        private string _dllPath = string.Empty;
        
        private NodeItem _node;
        private IOVar _controlVariable;
        private bool _isGoToGapSupported;
        private bool _isOverride;
        private bool _isBias;

        public DlgIOVarOvrdViewModel(INodeDataService nodeData, IDialogService dialogService)
        {
            this.DialogService = dialogService;
            this.NodeDataService = nodeData;
        }

        public void Init()
        {
            _controlVariable = null;
            MainViewModel mvm = ViewModelLocator.Main;
            TransformScale = mvm.TransformScale;
        }

        public event Action RequestClose;

        public virtual void Close()
        {
            RequestClose?.Invoke();
        }


        #region Commands

        /// <summary>
        /// Sets OvrdType from the command parameter through its setter, which leaves IsOverride and
        /// IsBias unchanged.
        /// </summary>
        public RelayCommand<string> SelectOvrdCommand => _selectOvrdCommand ?? (_selectOvrdCommand = new RelayCommand<string>(p => { OvrdType = p; }));
        
        public RelayCommand SetCommand => _setCommand ?? (_setCommand = new RelayCommand(() => { SetOverrideValue(); }));

        /// <summary>
        /// Commits the same way SetCommand does, then notifies listeners with OkPressed true; this
        /// command itself does not call Close.
        /// </summary>
        public RelayCommand OKCommand => _okCommand ?? (_okCommand = new RelayCommand(() =>
        {
            SetOverrideValue();
            var iova = new IOVarOvrdCloseEventArgs(true);
            EventIOVarOvrdClosed?.Invoke(this, iova);
        }));

        public RelayCommand GoToGAPCommand => _goToGAPCommand ?? (_goToGAPCommand = new RelayCommand(() =>
        {
            MainViewModel mainvm = ViewModelLocator.Main;
            // Passes the node and the variable's Description to the main view model, so
            // ControlVariable must already be set.
            mainvm?.GoToGap(Node, ControlVariable.Description);
        }));

        public RelayCommand CopyToClipboardCommand => _copyToClipboardCommand ?? (_copyToClipboardCommand = new RelayCommand(() =>
        {
            // Any exception raised while building or setting the upper-cased name is reported to
            // the user instead of propagating.
            try
            {
                // Put the text onto the clipboard
                Clipboard.SetText(ControlVariable.VarName.ToUpper(System.Globalization.CultureInfo.CurrentCulture));
            }
            catch (Exception e)
            {
                DialogService.ShowMessageBox(this, "Failed to copy data to the clipboard. Error is " + e.Message + ".");
            }
        }));

        public RelayCommand ShowHelpCommand => _showHelpCommand ?? (_showHelpCommand = new RelayCommand(() =>
        {
            MainViewModel mainvm = ViewModelLocator.Main;
            // Opens the IO switch help page only when the main view model exists and its help
            // command can run right now.
            if (mainvm != null && mainvm.ShowHelpHtmlCommand.CanExecute(null))
            {
                mainvm.ShowHelpHtmlCommand.Execute("GAP Node IO Switches.html");
            }
        }));
        #endregion

        #region GuiProperties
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

        public string OvrdType
        {
            get => _ovrdType;
            set
            {
                if (_ovrdType == value)
                {
                    return;
                }
                _ovrdType = value;
                OnPropertyChanged(nameof(OvrdType));
            }
        }

        public IOVar ControlVariable
        {
            get => _controlVariable;
            set
            {
                // Null and repeated assignments are ignored, so reassigning the variable already
                // shown keeps the user's edits; Init clears the field so the same variable can be
                // loaded again.
                if (value == null || _controlVariable == value)
                {
                    return;
                }
                _controlVariable = value;
                VariableName = _controlVariable.VarName;
                NewSetting = _controlVariable.VarValue;
                CvType = _controlVariable.EVarType;

                // The getter recomputes from CvType, so this assignment serves to raise the change
                // notification when the stored flag differs.
                if (CvType == EnControlVar.SWIN || CvType == EnControlVar.SWOUT)
                {
                    IsGoToGapSupported = true;
                }
                else
                {
                    IsGoToGapSupported = false;
                }

                // Override below 2 (for example 0 or 1) opens in override mode and 2 or above in
                // bias mode; each setter clears the other flag and sets _ovrdType.
                if (ControlVariable.Override < 2)
                {
                    IsOverride = true;
                }
                else
                {
                    IsBias = true;
                }
                OnPropertyChanged(nameof(ControlVariable));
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

        public bool IsGoToGapSupported
        {
            get
            {
                // Recomputed from CvType on every read: true only for SWIN and SWOUT, whatever
                // value was last assigned.
                _isGoToGapSupported = false;

                switch (CvType)
                {
                    case EnControlVar.SWIN:
                    case EnControlVar.SWOUT:
                        _isGoToGapSupported = true;
                        break;
                    default:
                        break;
                }
                return _isGoToGapSupported;
            }
            set
            {
                if (_isGoToGapSupported == value)
                {
                    return;
                }
                _isGoToGapSupported = value;
                OnPropertyChanged(nameof(IsGoToGapSupported));
            }
        }

        public bool IsOverride
        {
            get => _isOverride;
            set
            {
                if (_isOverride == value)
                {
                    return;
                }
                _isOverride = value;
                OnPropertyChanged(nameof(IsOverride));
                // Override and bias exclude each other: switching one on clears the other and
                // writes the mode text to the field, so no OvrdType notification is raised.
                // Switching it off changes nothing else.
                if (_isOverride)
                {
                    IsBias = false;
                    _ovrdType = "OVRD";
                }
            }
        }

        public bool IsBias
        {
            get => _isBias;
            set
            {
                if (_isBias == value)
                {
                    return;
                }
                _isBias = value;
                OnPropertyChanged(nameof(IsBias));
                // Mirrors IsOverride: switching bias on clears override and selects BIAS mode.
                if (_isBias)
                {
                    IsOverride = false;
                    _ovrdType = "BIAS";
                }
            }
        }
        #endregion

        #region ClassMethods
        /// <summary>
        /// Writes the chosen mode and NewSetting onto the variable, then pushes it through the
        /// service setter for its kind. Kinds outside the four listed, NOT_SET included, get only
        /// the in-memory update, and with no variable nothing happens.
        /// </summary>
        private void SetOverrideValue()
        {
            if (ControlVariable != null)
            {
                ControlVariable.Override = IOVar.GetOverrideInt(_ovrdType);
                ControlVariable.VarValue = NewSetting;
                switch (CvType)
                {
                    case EnControlVar.SWIN:
                        NodeDataService.SetGapInSw(ControlVariable);
                        break;
                    case EnControlVar.SWOUT:
                        NodeDataService.SetGapOutSw(ControlVariable);
                        break;
                    case EnControlVar.XREFIN:
                        NodeDataService.SetGapXrefIn(ControlVariable);
                        break;
                    case EnControlVar.XREFOUT:
                        NodeDataService.SetGapXrefOut(ControlVariable);
                        break;
                    default:
                        break;
                }
            }
        }
#endregion

        /// <summary>
        /// IDataErrorInfo support that reports no errors: every property name yields an empty
        /// string and Error is null, so this view model raises no validation failures.
        /// </summary>
        public string this[string propname]
        {
            get { return string.Empty; }
        }

        public string Error => null;
    }
}
