/*
 * Backs a modal dialog that sets up a forced value on a Modbus channel of a node. Assigning
 * ModbusBlockList fills the channel names and selects the first one. Each new SelectedModbus runs
 * UpdateTypeList, which resets the inputs and offers read types (AR/BR) for a master channel or
 * write types (AW/BW) otherwise. The chosen type decides whether the value is boolean or analog,
 * while InputValue, Multiplier and BoolValueString feed SetRepeatValue and RepeatNumber is parsed
 * into an Address. AreChoicesValid is the can-execute test of OK and Apply and also posts the
 * warning text, and both commands run the callback given to SetCallback.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using nVe.DataServices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace nVe.ViewModel.Dialogs
{
    public class DlgModbusForceViewModel : NveVMBase, IModalDialogViewModel, IDataErrorInfo
    {
        private readonly INodeDataService NodeDataService;

        private RelayCommand _okCommand;
        private RelayCommand _applyCommand;
        private RelayCommand _goToGAPCommand;
        private RelayCommand _showHelpCommand;
        /// <summary>
        /// Supplied by SetCallback; OK and Apply invoke it and skip it when it was never set.
        /// </summary>
        private Action Callback;
        private bool _isEnabled = true;
        private string _setButtonText = "Apply";
        private string _comment;
        /// <summary>
        /// -1 in both repeat limits means no channel is selected; UpdateTypeList puts them back to
        /// -1 when the selection is empty or not in ModbusNameList.
        /// </summary>
        private int _maxAnalogRepeats = -1;
        private int _maxBooleanRepeats = -1;
        /// <summary>
        /// Kept as text because it may hold a plain repeat number such as "5" or a block-qualified
        /// form such as "2_5", which IsRepeatNumberValid parses.
        /// </summary>
        private string _repeatNumber = "1";
        /// <summary>
        /// The integer value actually forced, derived by SetRepeatValue from InputValue and, for
        /// analog types, Multiplier.
        /// </summary>
        private int _repeatValue;
        private double _inputValue;
        private int _address = 1;
        private double _multiplier = 1;
        private string _boolValueString = "FALSE";
        private int _modbusConfigIndex;
        private readonly ObservableCollection<string> _modbusNameList = new ObservableCollection<string>();
        private readonly ObservableCollection<string> _typeList = new ObservableCollection<string>();
        private NodeItem _node;
        private string _selectedType = string.Empty;
        /// <summary>
        /// Null means the master/slave role is unknown, which makes the next UpdateTypeList rebuild
        /// TypeList even if the role matches.
        /// </summary>
        private bool? _isSelectedMaster;
        private bool _isBoolean;
        private bool _isAnalog = true;
        private List<ModbusBlock> _modbusBlockList = new List<ModbusBlock>();
        private string _selectedModbus = string.Empty;
        private string _windowTitle = "Modbus Force Variable";
        private string _warningMessage = string.Empty;
        private bool _isWarningMessageShown;
        /// <summary>
        /// 1 for a blocking validation error, 0 otherwise; warnings alone leave it at 0.
        /// </summary>
        private int _isErrorConition;
        private bool? dialogResult;

        public DlgModbusForceViewModel(INodeDataService nodeData) => NodeDataService = nodeData;

        public void Init(NodeItem ni)
        {
            // Stored in the field directly, so no change notification is raised for Node here.
            _node = ni;

            var mainViewModel = ViewModelLocator.Main;
            TransformScale = mainViewModel.TransformScale;


            // Resets every input so a reused dialog does not show the previous variable. Setting
            // SelectedModbus to empty runs UpdateTypeList, which clears TypeList; IsSelectedMaster
            // = null then makes the next channel selection rebuild it, and an empty SelectedType
            // turns IsBoolean off and the button text back to Apply.
            DialogResult = null;
            SelectedModbus = string.Empty;
            Comment = string.Empty;
            IsEnabled = true;
            IsSelectedMaster = null;
            SelectedType = string.Empty;
            RepeatNumber = "1";
            RepeatValue = 0;
            Multiplier = 1;
            InputValue = 0.0;
            ModbusConfigIndex = 0;
        }

        /// <summary>
        /// The callback runs while DialogResult is still unset; setting DialogResult to true
        /// afterwards is what MvvmDialogs uses to close the modal dialog with a positive result.
        /// </summary>
        public RelayCommand OKCommand => _okCommand ??= new RelayCommand(() =>
        {
            Callback?.Invoke();
            DialogResult = true;
            OnPropertyChanged(nameof(DialogResult));
        }, () => AreChoicesValid());

        public RelayCommand ApplyCommand => _applyCommand ??= new RelayCommand(() =>
        {
            // For boolean types the button reads Toggle: zero becomes 1.0 and any non-zero value
            // becomes 0.0, and InputValue's setter updates RepeatValue and BoolValueString before
            // the callback runs.
            if (IsBoolean)
            {
                InputValue = InputValue == 0.0 ? 1.0 : 0.0;
            }

            Callback?.Invoke();
        }, AreChoicesValid);

        /// <summary>
        /// Hands the current node and channel name to the main view model; does nothing when Main
        /// is null.
        /// </summary>
        public RelayCommand GoToGAPCommand => _goToGAPCommand ??= new RelayCommand(() => ViewModelLocator.Main?.GoToGap(Node, SelectedModbus));


        public void SetCallback(Action _callback) => Callback = _callback;

        /// <summary>
        /// SelectedModbus must be assigned first: its setter runs UpdateTypeList, which resets
        /// Comment, the repeat fields, the multiplier and the input value and may replace
        /// SelectedType and IsSelectedMaster, so the stored values written after it win.
        /// </summary>
        public void Initialize(ModbusVar mv)
        {
            SelectedModbus = mv.ModbusChannel;
            Comment = mv.Comment;
            IsEnabled = mv.ForceEnabled;
            IsSelectedMaster = mv.IsMaster;
            SelectedType = mv.RepeatType;
            RepeatNumber = mv.RepeatNumber;
            RepeatValue = mv.RepeatValue;
            Multiplier = mv.RepeatMultiplier;
            InputValue = mv.RepeatInput;
            ModbusConfigIndex = mv.ModbusIndex;
        }

        /// <summary>
        /// Runs on every change of SelectedModbus: the editable values go back to defaults (repeat
        /// "1", value 0, multiplier 1, enabled, no comment) before the name is looked up.
        /// </summary>
        private void UpdateTypeList()
        {
            IsEnabled = true;
            RepeatNumber = "1";
            RepeatValue = 0;
            InputValue = 0.0;
            Multiplier = 1.0;
            Comment = string.Empty;

            // An empty or unknown name clears the type choices and the repeat limits and leaves
            // ModbusConfigIndex unchanged.
            if (string.IsNullOrEmpty(SelectedModbus) || !ModbusNameList.Contains(SelectedModbus))
            {
                TypeList.Clear();
                MaxAnalogRepeats = -1;
                MaxBooleanRepeats = -1;
                return;
            }

            // ModbusNameList is built from ModbusBlockList in the same order, so the name's
            // position also indexes the block; with duplicate names IndexOf picks the first block.
            var Index = ModbusNameList.IndexOf(SelectedModbus);
            ModbusConfigIndex = ModbusBlockList[Index].Index;
            var isMaster = ModbusBlockList[Index].IsMaster;
            // TypeList is rebuilt only when the master flag changes or is unknown, so moving
            // between two channels of the same role keeps the current type. Example: selecting a
            // master channel after a slave one gives AR and BR and selects AR.
            if (!IsSelectedMaster.HasValue || isMaster != IsSelectedMaster.GetValueOrDefault())
            {
                IsSelectedMaster = isMaster;
                TypeList.Clear();
                if (isMaster)
                {
                    TypeList.Add("AR");
                    TypeList.Add("BR");
                }
                else
                {
                    TypeList.Add("AW");
                    TypeList.Add("BW");
                }

                SelectedType = TypeList[0];
            }
        }

        public RelayCommand ShowHelpCommand => _showHelpCommand ??= new RelayCommand(() =>
        {
            var vm = ViewModelLocator.Main;
            // Opens the help page only when the main view model exists and its help command can
            // run.
            if (vm?.ShowHelpHtmlCommand.CanExecute(null) == true)
            {
                vm.ShowHelpHtmlCommand.Execute("Gap Node Modbus Force.html");
            }
        });

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled == value)
                {
                    return;
                }

                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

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

        public int MaxAnalogRepeats
        {
            get => _maxAnalogRepeats;
            set
            {
                if (_maxAnalogRepeats == value)
                {
                    return;
                }

                _maxAnalogRepeats = value;
                OnPropertyChanged(nameof(MaxAnalogRepeats));
            }
        }

        public int MaxBooleanRepeats
        {
            get => _maxBooleanRepeats;
            set
            {
                if (_maxBooleanRepeats == value)
                {
                    return;
                }

                _maxBooleanRepeats = value;
                OnPropertyChanged(nameof(MaxBooleanRepeats));
            }
        }

        public string RepeatNumber
        {
            get => _repeatNumber;
            set
            {
                if (_repeatNumber == value)
                {
                    return;
                }

                _repeatNumber = value;
                OnPropertyChanged(nameof(RepeatNumber));

                // Called to recompute Address from the new text; the validity result is discarded
                // here and checked again in AreChoicesValid.
                IsRepeatNumberValid();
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

        public int Address
        {
            get => _address;
            set
            {
                if (_address == value)
                {
                    return;
                }

                _address = value;
                OnPropertyChanged(nameof(Address));
            }
        }

        public int RepeatValue
        {
            get => _repeatValue;
            set
            {
                if (_repeatValue == value)
                {
                    return;
                }

                _repeatValue = value;
                OnPropertyChanged(nameof(RepeatValue));
            }
        }

        public double Multiplier
        {
            get => _multiplier;
            set
            {
                if (_multiplier == value)
                {
                    return;
                }

                _multiplier = value;
                OnPropertyChanged(nameof(Multiplier));

                // Changing the multiplier rescales RepeatValue at once.
                SetRepeatValue();
            }
        }

        public double InputValue
        {
            get => _inputValue;
            set
            {
                if (_inputValue == value)
                {
                    return;
                }

                _inputValue = value;
                OnPropertyChanged(nameof(InputValue));

                SetRepeatValue();

                // Reads TRUE for any non-zero input and FALSE only for exactly 0.0.
                BoolValueString = _inputValue == 0.0 ? "FALSE" : "TRUE";
            }
        }

        public string BoolValueString
        {
            get => _boolValueString;
            set
            {
                if (_boolValueString == value)
                {
                    return;
                }

                _boolValueString = value;
                OnPropertyChanged(nameof(BoolValueString));

                // Setting the text directly does not change InputValue; it only reruns
                // SetRepeatValue with the current input.
                SetRepeatValue();
            }
        }

        public int ModbusConfigIndex
        {
            get => _modbusConfigIndex;
            set
            {
                // -1 stands for the configuration index of the block whose name is currently
                // selected.
                if (-1 == value)
                {
                    var Index = ModbusNameList.IndexOf(SelectedModbus);
                    value = ModbusBlockList[Index].Index;
                }

                if (_modbusConfigIndex == value)
                {
                    return;
                }

                _modbusConfigIndex = value;
                OnPropertyChanged(nameof(ModbusConfigIndex));
            }
        }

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

        public ObservableCollection<string> ModbusNameList => _modbusNameList;

        public ObservableCollection<string> TypeList => _typeList;

        public NodeItem Node
        {
            get => _node;
            set
            {
                // Null is ignored, so once set the node can be replaced but not cleared.
                if (value == null || _node == value)
                {
                    return;
                }

                _node = value;
                OnPropertyChanged(nameof(Node));
            }
        }

        public string SelectedType
        {
            get => _selectedType;
            set
            {
                if (value == null || _selectedType == value)
                {
                    return;
                }

                _selectedType = value;
                OnPropertyChanged(nameof(SelectedType));
                // Types beginning with B, in any case, are boolean and the rest analog. A non-zero
                // input is then normalised to 1, e.g. 37.5 becomes 1, so the switched-in boolean
                // value is 0 or 1.
                IsBoolean = _selectedType.StartsWith("B", StringComparison.CurrentCultureIgnoreCase);
                if (IsBoolean && InputValue != 0.0)
                {
                    InputValue = 1;
                }

                SetButtonText = IsBoolean ? "Toggle" : "Apply";
            }
        }

        public bool? IsSelectedMaster
        {
            get => _isSelectedMaster;
            set
            {
                if (_isSelectedMaster == value)
                {
                    return;
                }

                _isSelectedMaster = value;
                OnPropertyChanged(nameof(IsSelectedMaster));
            }
        }

        public bool IsBoolean
        {
            get => _isBoolean;
            set
            {
                // Updated before the equality check so IsAnalog stays the inverse of IsBoolean
                // even when the value is unchanged.
                IsAnalog = !value;
                if (_isBoolean == value)
                {
                    return;
                }

                _isBoolean = value;
                OnPropertyChanged(nameof(IsBoolean));
            }
        }

        public bool IsAnalog
        {
            get => _isAnalog;
            set
            {
                if (_isAnalog == value)
                {
                    return;
                }

                _isAnalog = value;
                OnPropertyChanged(nameof(IsAnalog));
            }
        }

        public List<ModbusBlock> ModbusBlockList
        {
            get => _modbusBlockList;
            set
            {
                // Only a different list instance triggers the refresh; reassigning the same list
                // keeps the old names.
                if (_modbusBlockList == value)
                {
                    return;
                }

                _modbusBlockList = value;
                ModbusNameList.Clear();
                foreach (var modbusBlock in _modbusBlockList)
                {
                    ModbusNameList.Add(modbusBlock.Name);
                }

                // Selecting the first name runs UpdateTypeList through SelectedModbus, unless that
                // name equals the current selection, in which case nothing is reset. An empty list
                // leaves SelectedModbus as it was.
                if (ModbusNameList.Count > 0)
                {
                    SelectedModbus = ModbusNameList[0];
                }
            }
        }

        public string SelectedModbus
        {
            get => _selectedModbus;
            set
            {
                if (_selectedModbus == value)
                {
                    return;
                }

                _selectedModbus = value;
                // UpdateTypeList runs before the change is announced, so listeners see the new
                // TypeList and reset values.
                UpdateTypeList();
                OnPropertyChanged(nameof(SelectedModbus));
            }
        }

        public string WarningMessage
        {
            get => _warningMessage;
            set
            {
                if (value == null || _warningMessage == value)
                {
                    return;
                }

                _warningMessage = value;
                // An empty string hides the warning and any text shows it; IsWarningMessageShown
                // is updated before WarningMessage is announced.
                if (_warningMessage.Length == 0)
                {
                    IsWarningMessageShown = false;
                }
                else
                {
                    IsWarningMessageShown = true;
                }

                OnPropertyChanged(nameof(WarningMessage));
            }
        }
        public bool IsWarningMessageShown
        {
            get => _isWarningMessageShown;
            set
            {
                if (_isWarningMessageShown == value)
                {
                    return;
                }

                _isWarningMessageShown = value;
                OnPropertyChanged(nameof(IsWarningMessageShown));
            }
        }

        public int IsErrorConition
        {
            get => _isErrorConition;
            set
            {
                if (_isErrorConition == value)
                {
                    return;
                }

                _isErrorConition = value;
                OnPropertyChanged(nameof(IsErrorConition));
            }
        }

        /// <summary>
        /// Boolean types force the input cast to int; analog types force input times multiplier,
        /// truncated toward zero. Example: input 2.5 and multiplier 3 give 7.5 and RepeatValue 7;
        /// input -2.5 gives -7.
        /// </summary>
        private void SetRepeatValue()
        {
            if (IsBoolean)
            {
                RepeatValue = (int)InputValue;
            }
            else
            {
                RepeatValue = (int)(InputValue * Multiplier);
            }

        }

        private static bool IsProjectLoaded()
        {
            var m = ViewModelLocator.Main;
            // True only when the main view model exists and reports a loaded project.
            return m != null && m.IsProjectLoaded == true;

        }
        /// <summary>
        /// Checks run in order and the first hit sets the message. Bad repeat text, an empty
        /// channel name or an out-of-range value are errors that disable OK and Apply; a missing
        /// project or an active channel only warn and keep them enabled. As the can-execute test,
        /// each query rewrites WarningMessage and IsErrorConition.
        /// </summary>
        private bool AreChoicesValid()
        {
            if (!IsRepeatNumberValid())
            {
                IsErrorConition = 1;
                WarningMessage = "Invalid Repeat";
            }
            else if (string.IsNullOrEmpty(SelectedModbus))
            {
                IsErrorConition = 1;
                WarningMessage = "Invalid Modbus Name";
            }
            else if (!IsValueValid())
            {
                IsErrorConition = 1;
                WarningMessage = "Invalid Value";
            }
            else if (!IsProjectLoaded())
            {
                IsErrorConition = 0;
                WarningMessage = "Project must be loaded to validate the repeat number";
            }
            else if (IsModbusActive())
            {
                IsErrorConition = 0;
                WarningMessage = "Modbus channel is active. Force might not work";
            }
            else
            {
                IsErrorConition = 0;
                WarningMessage = string.Empty;
            }

            return IsErrorConition == 0;
        }

        private bool IsValueValid()
        {
            var boolResult = true;
            // Accepts RepeatValue from -32768 to 65537 inclusive, so for analog types the scaled
            // value is what gets checked.
            if (RepeatValue < -32768 || RepeatValue > 65537)
            {
                boolResult = false;
            }

            return boolResult;
        }

        private bool IsModbusActive()
        {
            var boolResult = false;
            // Without a loaded project the channel counts as inactive; otherwise any non-zero
            // status for this node and configuration index means active.
            if (IsProjectLoaded())
            {
                boolResult = NodeDataService.GetModbusStatus(Node.NodeID, ModbusConfigIndex) != 0;
            }
            return boolResult;
        }
        /// <summary>
        /// Parses RepeatNumber either as a plain number or as block_offset, where the block is
        /// 1-based and relative to ModbusConfigIndex; any parse failure sets Address to 0 and
        /// returns false.
        /// </summary>
        private bool IsRepeatNumberValid()
        {
            int mblockIndex = 0;
            int repeat_val;
            // Splits at the first underscore; the rest must parse whole, so "2_5_1" fails, and so
            // does an empty part such as "_5".
            int pos = RepeatNumber.IndexOf("_");
            if (pos != -1)
            {
                var blockstring = RepeatNumber.Substring(0, pos);
                var blockoffset = RepeatNumber.Substring(pos + 1, RepeatNumber.Length - pos - 1);
                if (!int.TryParse(blockstring, out mblockIndex))
                {
                    Address = 0;
                    return false;
                }

                // Block 1 means the selected configuration itself, block 2 the next one, and so
                // on.
                mblockIndex--;

                if (!int.TryParse(blockoffset, out repeat_val))
                {
                    Address = 0;
                    return false;
                }
            }
            else
            {
                if (!int.TryParse(RepeatNumber, out repeat_val))
                {
                    Address = 0;
                    return false;
                }
            }

            // Without a loaded project the limit is 65535 and the offset 0, so "7" gives Address
            // 7.
            var max_val = 65535;
            var offset = 0;
            if (IsProjectLoaded())
            {
                // With a project, the limit and base offset come from the data service for the
                // node, block and boolean or analog kind. Example: "2_5" with ModbusConfigIndex 3
                // queries block 4, and an offset of 100 yields Address 105.
                max_val = IsBoolean ? NodeDataService.GetNumForcableBooleans(Node.NodeID, ModbusConfigIndex + mblockIndex) : NodeDataService.GetNumForcableAnalogs(Node.NodeID, ModbusConfigIndex + mblockIndex);
                offset = IsBoolean ? NodeDataService.GetForcableBooleansOffset(Node.NodeID, ModbusConfigIndex + mblockIndex) : NodeDataService.GetForcableAnalogsOffset(Node.NodeID, ModbusConfigIndex + mblockIndex);
            }

            // Address is written even when the number then proves out of range.
            Address = offset + repeat_val;

            // Valid repeat numbers run from 1 to the forcible count inclusive.
            if (repeat_val > max_val || repeat_val < 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// IDataErrorInfo reports no per-property errors; validation feedback goes through
        /// WarningMessage instead.
        /// </summary>
        public string this[string propname] => string.Empty;
        public string Error => null;
        /// <summary>
        /// Only OK sets it to true and Init clears it to null.
        /// </summary>
        public bool? DialogResult { get => dialogResult; private set => SetProperty(ref dialogResult, value); }
    }
}
