/*
 * Edits one AT script step in a modal dialog. Setting StepCommand spreads an existing BaseCommand
 * over flat bindable fields. SelectedTypeCommand swaps the editor view and prefills type-specific
 * fields. OK, Previous or Next rebuild a command from those fields by running
 * PopulateMathControlData, then ValidateCommand, then a create handler chosen by the same command
 * name, and leave the result in OutputCommand. CommandTypeList and the view, validation and
 * creation tables share the same 32 names, so a new step type needs an entry in all four. Init
 * must run before StepCommand is set, because it clears the held command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Input;
using nVe.DataServices;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using nVe.UserControls.AT;
using zenvoLin.UserControls.AT;
using nVe.Utility;
using VWF;
using VWF.AT;
using VWF.AT.Commands;
using VWF.AT.CommonTypes;
using VWF.AT.Config;
using VWF.VWF_Common;
using Color = System.Windows.Media.Color;

namespace nVe.ViewModel.Dialogs
{
    /// <summary>
    /// Implements IModalDialogViewModel through DialogResult. Init resets the held command and
    /// DialogResult, so one instance can be opened again for another step.
    /// </summary>
    public class DlgATEditStepViewModel : NveVMBase, IModalDialogViewModel
    {
        /// <summary>
        /// Shows the variable selector and every open-file dialog in this class, each time with
        /// this view model as the owner.
        /// </summary>
        readonly IDialogService DialogService;

        /// <summary>
        /// Fills every fixed choice list and its default selection. The defaults set here replace
        /// the field initialisers: for example, SelectedLogOperation starts as VAR in its field and
        /// becomes MSG here. Setting SelectedCEOperation here also builds the first NETSIM
        /// sub-view.
        /// </summary>
        public DlgATEditStepViewModel(IDialogService dlgService)
        {
            DialogService = dlgService;

            // These names appear in this order in the type choices. Each name must match a key in
            // the view, validation and creation tables exactly, because those tables are plain
            // string dictionaries with ordinal, case-sensitive keys.
            CommandTypeList.Add("BREAKLOOP");
            CommandTypeList.Add("CALL");
            CommandTypeList.Add("CHECKEVENT");
            CommandTypeList.Add("CHECK_TIME");
            CommandTypeList.Add("DELETE_DLOGS");
            CommandTypeList.Add("CLEAR_SW");
            CommandTypeList.Add("COMMENT");
            CommandTypeList.Add("ELSEIF");
            CommandTypeList.Add("ELSE");
            CommandTypeList.Add("ENDIF");
            CommandTypeList.Add("ENDLOOP");
            CommandTypeList.Add("IF");
            CommandTypeList.Add("LOAD");
            CommandTypeList.Add("LOCALVARIABLE");
            CommandTypeList.Add("LOCKSTEP");
            CommandTypeList.Add("LOG");
            CommandTypeList.Add("LOOP");
            CommandTypeList.Add("MODBUS_FORCE");
            CommandTypeList.Add("MSGBOX");
            CommandTypeList.Add("NETSIM");
            CommandTypeList.Add("REMOVETASK");
            CommandTypeList.Add("RUN");
            CommandTypeList.Add("SAVE");
            CommandTypeList.Add("SAVE_VALUE");
            CommandTypeList.Add("SETVAR");
            CommandTypeList.Add("SETVAR_FILE");
            CommandTypeList.Add("SUBROUTINE");
            CommandTypeList.Add("TABLE");
            CommandTypeList.Add("TITLE");
            CommandTypeList.Add("TOGGLE");
            CommandTypeList.Add("VERIFY");
            CommandTypeList.Add("VERIFY_BAND");

            // Text forms of the error action. Create handlers turn the selection back into a value
            // with BaseCommand.GetErrorActionHelper.
            ErrorActions.Add("CONT");
            ErrorActions.Add("WARN");
            ErrorActions.Add("STOP");
            ErrorActions.Add("STOPALL");
            SelectedErrorAction = "STOPALL";

            // ValidateClearSw demands a switch variable only for VAR. HandleCreateClearSw maps the
            // exact text VAR to ClearOperation.VAR and any other text to ALL.
            ClearOperations.Add("VAR");
            ClearOperations.Add("ALL");
            SelectedClearOperation = "VAR";

            // HandleSetLocalVar maps a stored UseFile of true to FILE and false to SINGLE.
            // HandleCreateLocalVar and ValidateLocalVar test only for FILE, so SINGLE is simply
            // the other case.
            LocalVarTypes.Add("SINGLE");
            LocalVarTypes.Add("FILE");
            SelectedLocalVarType = "SINGLE";

            // Converted by BaseCommand.GetMsgBoxTypeForString when a MSGBOX command is built.
            MsgBoxTypes.Add("YESNO");
            MsgBoxTypes.Add("OK");
            SelectedMsgBoxType = "YESNO";

            // VAR makes ValidateLog require a control number, a variable and its type. Any other
            // choice requires a message instead.
            LogOperations.Add("VAR");
            LogOperations.Add("MSG");
            SelectedLogOperation = "MSG";

            // HandleCreateLoop builds LoopCollectionCommand only for COLLECTION, and
            // LoopIntegerCommand for anything else.
            LoopOperations.Add("COLLECTION");
            LoopOperations.Add("INTEGER");
            SelectedLoopOperation = "INTEGER";

            // Passed into ModbusForceCommand as text. HandleSetModbusForce reads FunctionType back
            // into this selection.
            ModbusTypes.Add("AR");
            ModbusTypes.Add("AW");
            ModbusTypes.Add("BR");
            ModbusTypes.Add("BW");
            SelectedModbusType = "AR";

            // Each operation string must match, exactly, the cases in the SelectedCEOperation
            // setter, HandleCreateNetSim and the NETSIM validators. A name that has no case in
            // HandleCreateNetSim falls through to a bare BaseCommand.
            CEOperations.Add("BACK TO THE FUTURE");
            CEOperations.Add("COMMUNICATIONS");
            CEOperations.Add("DATA LOG");
            CEOperations.Add("DELETE EE");
            CEOperations.Add("DELETE SNAPSHOTS");
            CEOperations.Add("OTD TO CSV");
            CEOperations.Add("OVERRIDE RANGE");
            CEOperations.Add("PAUSE");
            CEOperations.Add("READ_TC");
            CEOperations.Add("RUN");
            CEOperations.Add("SAVE TUNABLES");
            CEOperations.Add("SET IP");
            CEOperations.Add("SPEED");
            CEOperations.Add("TMD TO OTD");
            // The backing field starts empty, so this assignment passes the equality guard and
            // builds a NetsimBTFEdit sub-view.
            SelectedCEOperation = "BACK TO THE FUTURE";

            // For COMMUNICATIONS, HandleCreateNetSim maps START to CommsOperation.START and any
            // other text to STOP.
            StartStops.Add("START");
            StartStops.Add("STOP");
            SelectedStartStop = "START";

            // HandleCreateNetSim maps CONFIGURE and START to their operations and any other text
            // to STOP. HandleSelectedDatLog checks file name rules only for the first two.
            DataLogCommands.Add("CONFIGURE");
            DataLogCommands.Add("START");
            DataLogCommands.Add("STOP");
            SelectedDataLogCommand = "CONFIGURE";

            // Log rates kept as text. HandleCreateNetSim runs int.Parse on the selection, and
            // every entry listed here parses as an integer.
            MSOptions.Add("1");
            MSOptions.Add("5");
            MSOptions.Add("10");
            MSOptions.Add("20");
            MSOptions.Add("40");
            MSOptions.Add("80");
            MSOptions.Add("160");
            MSOptions.Add("1000");
            SelectedMSOption = "5";

            // Converted by NetSimSpeedCommand.GetSpeedOP when a SPEED step is built.
            RunSpeeds.Add("<LAST_RUN_SPEED>");
            RunSpeeds.Add("QUARTER");
            RunSpeeds.Add("REAL_TIME");
            RunSpeeds.Add("2X");
            RunSpeeds.Add("3X");
            RunSpeeds.Add("4X");
            RunSpeeds.Add("6X");
            RunSpeeds.Add("8X");
            RunSpeeds.Add("FULL");
            SelectedRunSpeed = "REAL_TIME";

            // ValidateSaveValue adds checks for CONTROL VARIABLE and USER INPUT. MODEL TIME needs
            // only a local variable name.
            ValueToSaves.Add("MODEL TIME");
            ValueToSaves.Add("CONTROL VARIABLE");
            ValueToSaves.Add("USER INPUT");
            SelectedValueToSave = "MODEL TIME";

            // ValidateSetVar, ValidateTable and ValidateToggle refuse BIAS unless the target
            // variable is one of the four switch types.
            OverrideTypes.Add("OVERRIDE");
            OverrideTypes.Add("BIAS");
            SelectedOverrideType = "OVERRIDE";

            // Stored back into TitleCommand as text, together with the other title settings.
            Justifications.Add("CENTER");
            Justifications.Add("LEFT");
            Justifications.Add("RIGHT");
            SelectedJustification = "CENTER";
        }

        /// <summary>
        /// Prepares the dialog for a new opening. It returns false only when editing is disabled
        /// and the user cancels the notice. A true result means the dialog may be shown, either
        /// editable or read-only.
        /// </summary>
        public bool Init(bool isLocked)
        {
            MainViewModel mainVM = ViewModelLocator.Main;
            TransformScale = mainVM.TransformScale;

            // Writes the field rather than the StepCommand property, because the setter would call
            // InitializeForBaseCommand with null and dereference it.
            _stepCommand = null;
            // Clears any result left from a previous opening, so the dialog starts with no
            // outcome.
            DialogResult = null;
            // Editing needs an ATViewModel.SR that exists and whose Running is false, and the step
            // must not be locked. A null SR also disables editing.
            EditEnabled = ATViewModel.SR != null && ATViewModel.SR.Running == false && !isLocked;

            if (!EditEnabled)
            {
                // The user may still view the step read-only; choosing Cancel aborts the opening
                // instead.
                if (!mainVM.ShowOkCancelDialog("Editing Disabled!", "Command can be viewed, but not changed while a script is running.", DIALOG_ICON.Info))
                {
                    return false;
                }
            }

            return true;
        }

        #region Properties

        /// <summary>
        /// Filled once by the constructor and never changed afterwards.
        /// </summary>
        public ObservableCollection<string> CommandTypeList { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Picks the GAP name list for the selected control number from ScriptData, which holds one
        /// list per control with control 1 at index 0. With three lists and ControlNumber 2 it
        /// returns the second list. A null or too short outer list yields a new empty collection,
        /// so readers never get null. The backing field only caches the last answer.
        /// </summary>
        public ObservableCollection<string> VariableListsGAP
        {
            get
            {
                var lists = ScriptData.Instance.VariableListsGAP;
                if (lists?.Count >= ControlNumber)
                {
                    _variableListsGAP = lists[ControlNumber - 1]; 
                }
                else
                {
                    _variableListsGAP = new ObservableCollection<string>();
                }
                return _variableListsGAP;
            }
        }

        /// <summary>
        /// Same lookup as VariableListsGAP, over ScriptData's tunable lists. GetVariableType
        /// indexes these same lists by control number.
        /// </summary>
        public ObservableCollection<string> VariableListsGAPTune
        {
            get
            {
                var lists = ScriptData.Instance.VariableListsGAPTune;
                if (lists?.Count >= ControlNumber)
                {
                    _variableListsGAPTune = lists[ControlNumber - 1]; 
                }
                else
                {
                    _variableListsGAPTune = new ObservableCollection<string>();
                }
                return _variableListsGAPTune;
            }
        }

        /// <summary>
        /// Input switch names for the selected control, found the same way as VariableListsGAP.
        /// </summary>
        public ObservableCollection<string> VariableListsInSw
        {
            get
            {
                var lists = ScriptData.Instance.VariableListsInSw;
                if (lists?.Count >= ControlNumber)
                {
                    _variableListsInSw = lists[ControlNumber - 1]; 
                }
                else
                {
                    _variableListsInSw = new ObservableCollection<string>();
                }
                return _variableListsInSw;
            }
        }

        /// <summary>
        /// Output switch names for the selected control, found the same way as VariableListsGAP.
        /// </summary>
        public ObservableCollection<string> VariableListsOutSw
        {
            get
            {
                var lists = ScriptData.Instance.VariableListsOutSw;
                if (lists?.Count >= ControlNumber)
                {
                    _variableListsOutSw = lists[ControlNumber - 1]; 
                }
                else
                {
                    _variableListsOutSw = new ObservableCollection<string>();
                }
                return _variableListsOutSw;
            }
        }

        /// <summary>
        /// XREFIN switch names for the selected control, found the same way as VariableListsGAP.
        /// </summary>
        public ObservableCollection<string> VariableListsXrefInSw
        {
            get
            {
                var lists = ScriptData.Instance.VariableListsXrefInSw;
                if (lists?.Count >= ControlNumber)
                {
                    _variableListsXrefInSw = lists[ControlNumber - 1]; 
                }
                else
                {
                    _variableListsXrefInSw = new ObservableCollection<string>();
                }
                return _variableListsXrefInSw;
            }
        }

        /// <summary>
        /// XREFOUT switch names for the selected control, found the same way as VariableListsGAP.
        /// </summary>
        public ObservableCollection<string> VariableListsXrefOutSw
        {
            get
            {
                var lists = ScriptData.Instance.VariableListsXrefOutSw;
                if (lists?.Count >= ControlNumber)
                {
                    _variableListsXrefOutSw = lists[ControlNumber - 1]; 
                }
                else
                {
                    _variableListsXrefOutSw = new ObservableCollection<string>();
                }
                return _variableListsXrefOutSw;
            }
        }

        /// <summary>
        /// Builds a fresh collection on every read from the AT view model's per-control lists. Each
        /// item is cast with as, so an item that is not a string becomes a null entry. Because the
        /// result is a copy, edits to it never reach the source list. SelectedControlNumber
        /// announces this property, so readers fetch it again after the control changes.
        /// </summary>
        public ObservableCollection<string> AllVarsACS
        {
            get
            {
                var lists = ViewModelLocator.AT.AllVarsACS;
                if (lists?.Count >= ControlNumber)
                {
                    var retValue = new ObservableCollection<string>();
                    foreach (var obj in lists[ControlNumber-1])
                    {
                        retValue.Add(obj as string);
                    }
                    return retValue;
                }
                return new ObservableCollection<string>();
            }
        }

        /// <summary>
        /// Same copying lookup as AllVarsACS, over the AT view model's ControlVarsACS lists.
        /// </summary>
        public ObservableCollection<string> ControlVarsACS
        {
            get
            {
                var lists = ViewModelLocator.AT.ControlVarsACS;
                if (lists?.Count >= ControlNumber)
                {
                    var retValue = new ObservableCollection<string>();
                    foreach (var obj in lists[ControlNumber - 1])
                    {
                        retValue.Add(obj as string);
                    }
                    return retValue;
                }
                return new ObservableCollection<string>();
            }
        }

        /// <summary>
        /// Same copying lookup as AllVarsACS, over the switch variable lists.
        /// </summary>
        public ObservableCollection<string> ControlSwitchesVarsACS
        {
            get
            {
                var lists = ViewModelLocator.AT.ControlSwitchesVarsACS;
                if (lists?.Count >= ControlNumber)
                {
                    var retValue = new ObservableCollection<string>();
                    foreach (var obj in lists[ControlNumber - 1])
                    {
                        retValue.Add(obj as string);
                    }
                    return retValue;
                }
                return new ObservableCollection<string>();
            }
        }

        /// <summary>
        /// Same copying lookup as AllVarsACS, over the writable variable lists.
        /// </summary>
        public ObservableCollection<string> ControlWritablesACS
        {
            get
            {
                var lists = ViewModelLocator.AT.ControlWritablesACS;
                if (lists?.Count >= ControlNumber)
                {
                    var retValue = new ObservableCollection<string>();
                    foreach (var obj in lists[ControlNumber - 1])
                    {
                        retValue.Add(obj as string);
                    }
                    return retValue;
                }
                return new ObservableCollection<string>();
            }
        }

        /// <summary>
        /// Same copying lookup as AllVarsACS, over the lists of writables plus local variables.
        /// </summary>
        public ObservableCollection<string> ControlWritablesAndLocalsACS
        {
            get
            {
                var lists = ViewModelLocator.AT.ControlWritablesAndLocalsACS;
                if (lists?.Count >= ControlNumber)
                {
                    var retValue = new ObservableCollection<string>();
                    foreach (var obj in lists[ControlNumber - 1])
                    {
                        retValue.Add(obj as string);
                    }
                    return retValue;
                }
                return new ObservableCollection<string>();
            }
        }


        /// <summary>
        /// After a save this holds the command that was built. After a discard during OK, Previous
        /// or Next it holds the unchanged StepCommand, and after choosing to correct it holds null.
        /// </summary>
        public BaseCommand OutputCommand { get; private set; }

        /// <summary>
        /// Created on first read and reused after that. It can run only while a sub-script name is
        /// selected.
        /// </summary>
        public RelayCommand BranchCommand
        {
            get
            {
                return _branchCommand
                    ?? (_branchCommand = new RelayCommand(BranchCommand_Execute, BranchCommand_CanExecute));
            }
        }

        /// <summary>
        /// Setting a command spreads it over every edit field through InitializeForBaseCommand. The
        /// value therefore must not be null, and its value arrays need at least six entries. The
        /// getter returns the loaded command; edits change only the fields and, later,
        /// OutputCommand.
        /// </summary>
        public BaseCommand StepCommand
        {
            get => _stepCommand;
            set
            {
                _stepCommand = value;
                InitializeForBaseCommand(value);
            }
        }

        /// <summary>
        /// One shared list for three step types: CALL keeps name and value pairs, SUBROUTINE uses
        /// only the names, and TABLE holds the table points. Handlers clear and refill this same
        /// instance rather than replacing it.
        /// </summary>
        public ObservableCollection<StringPair> Parameters => _parameters;

        /// <summary>
        /// Subroutine names from Config, refilled each time the CALL handler runs.
        /// </summary>
        public ObservableCollection<string> SubScripts => _subScripts;

        /// <summary>
        /// Choosing a sub-script reshapes Parameters. Returning to the name that the loaded
        /// CallCommand used restores its saved values. Any other name takes the parameter names
        /// that Config lists for that subroutine.
        /// </summary>
        public string SelectedSubScript
        {
            get => _selectedSubScript;
            set
            {
                if (_selectedSubScript == value)
                {
                    return;
                }

                _selectedSubScript = value;
                OnPropertyChanged(nameof(SelectedSubScript));

                SubroutineList subs = Config.Instance.GetSubroutineNames();
                var cc = (StepCommand as CallCommand);
                // Comparison with CallName is case-sensitive, while the Config lookup below
                // ignores case.
                if (cc != null && value.Equals(cc.CallName))
                {
                    Parameters.Clear();
                    foreach (StringPair pair in cc.Parameters)
                    {
                        _parameters.Add(new StringPair(pair.Item1, pair.Item2));
                    }
                }
                else
                {
                    // The first case-insensitive match wins, and FillParamsFromVector keeps the
                    // values of names that both lists share. With no match, Parameters stays as it
                    // was.
                    foreach (SubroutinePair pair in subs)
                    {
                        if (pair.Item1.Equals(SelectedSubScript, StringComparison.CurrentCultureIgnoreCase))
                        {
                            FillParamsFromVector(pair.Item2);
                            return;
                        }
                    }
                }
            }
        }

        public ObservableCollection<string> ValueToSaves => _valueToSaves;

        /// <summary>
        /// Compared case-insensitively by ValidateSaveValue and converted by
        /// SaveValueCommand.GetSaveValueOperation when the step is built.
        /// </summary>
        public string SelectedValueToSave
        {
            get => _selectedValueToSave;
            set
            {
                if (_selectedValueToSave == value)
                {
                    return;
                }
                _selectedValueToSave = value;
                OnPropertyChanged(nameof(SelectedValueToSave));
            }
        }

        /// <summary>
        /// Required only when the value to save is USER INPUT; ValidateSaveValue refuses it empty
        /// in that case.
        /// </summary>
        public string UserPrompt
        {
            get => _userPrompt;
            set
            {
                if (_userPrompt == value)
                {
                    return;
                }
                _userPrompt = value;
                OnPropertyChanged(nameof(UserPrompt));
            }
        }

        /// <summary>
        /// Updated by the EditEnabled setter whenever the edit state changes.
        /// </summary>
        public string OkToolTip
        {
            get => _okToolTip;
            set
            {
                if (_okToolTip == value)
                {
                    return;
                }
                _okToolTip = value;
                OnPropertyChanged(nameof(OkToolTip));
            }
        }

        public string WindowTitle
        {
            get
            {
                return _windowTitle;
            }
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

        public bool IsLocked
        {
            get => _IsLocked;
            set
            {
                if (_IsLocked == value)
                {
                    return;
                }
                _IsLocked = value;
                OnPropertyChanged(nameof(IsLocked));
            }
        }

        /// <summary>
        /// Kept as text. ValidateLoop requires it to parse as an integer before LoopIntegerCommand
        /// receives it. The field starts at 0.
        /// </summary>
        public string Begin
        {
            get
            {
                return _begin;
            }
            set
            {
                if (_begin == value)
                {
                    return;
                }
                _begin = value;
                OnPropertyChanged(nameof(Begin));
            }
        }

        /// <summary>
        /// Loop end as text, starting at 10. ValidateLoop requires an integer; no check compares it
        /// with Begin.
        /// </summary>
        public string End
        {
            get
            {
                return _end;
            }
            set
            {
                if (_end == value)
                {
                    return;
                }
                _end = value;
                OnPropertyChanged(nameof(End));
            }
        }

        /// <summary>
        /// Name of the loop counter for an INTEGER loop, starting as LOOPER. ValidateLoop refuses
        /// it empty.
        /// </summary>
        public string IteratorName
        {
            get
            {
                return _iteratorName;
            }
            set
            {
                if (_iteratorName == value)
                {
                    return;
                }
                _iteratorName = value;
                OnPropertyChanged(nameof(IteratorName));
            }
        }

        /// <summary>
        /// Step size as text, starting at 1. It must parse as an integer.
        /// </summary>
        public string Increment
        {
            get
            {
                return _Increment;
            }
            set
            {
                if (_Increment == value)
                {
                    return;
                }
                _Increment = value;
                OnPropertyChanged(nameof(Increment));
            }
        }

        /// <summary>
        /// Loaded from a NetsimOverrideRangeCommand and passed straight into a new one for OVERRIDE
        /// RANGE.
        /// </summary>
        public bool InOverrideMode
        {
            get => _inOverrideMode;
            set
            {
                if (_inOverrideMode == value)
                {
                    return;
                }
                _inOverrideMode = value;
                OnPropertyChanged(nameof(InOverrideMode));
            }
        }

        public bool UpButtonEnabled
        {
            get => _upButtonEnabled;
            set
            {
                if (_upButtonEnabled == value)
                {
                    return;
                }
                _upButtonEnabled = value;
                OnPropertyChanged(nameof(UpButtonEnabled));
            }
        }

        public bool DownButtonEnabled
        {
            get => _downButtonEnabled;
            set
            {
                if (_downButtonEnabled == value)
                {
                    return;
                }
                _downButtonEnabled = value;
                OnPropertyChanged(nameof(DownButtonEnabled));
            }
        }

        /// <summary>
        /// When true, ValidateTable skips the X variable checks, and UseTimeAsXCommand puts a fixed
        /// description into VarX.
        /// </summary>
        public bool UseTimeAsX
        {
            get => _useTimeAsX;
            set
            {
                if (_useTimeAsX == value)
                {
                    return;
                }
                _useTimeAsX = value;
                OnPropertyChanged(nameof(UseTimeAsX));
            }
        }

        /// <summary>
        /// Chooses between file-backed and inline table data. ValidateTable checks FileName and
        /// TableName in the first case and the Parameters points in the second.
        /// </summary>
        public bool ReadTableFromFile
        {
            get => _readTableFromFile;
            set
            {
                if (_readTableFromFile == value)
                {
                    return;
                }
                _readTableFromFile = value;
                OnPropertyChanged(nameof(ReadTableFromFile));
            }
        }

        /// <summary>
        /// Copied from and back into TableCommand without any check.
        /// </summary>
        public bool Interpolate
        {
            get => _interpolate;
            set
            {
                if (_interpolate == value)
                {
                    return;
                }
                _interpolate = value;
                OnPropertyChanged(nameof(Interpolate));
            }
        }

        /// <summary>
        /// Italics, Bold and Underline go through TitleCommand unchanged in both directions.
        /// </summary>
        public bool Italics
        {
            get => _italics;
            set
            {
                if (_italics == value)
                {
                    return;
                }
                _italics = value;
                OnPropertyChanged(nameof(Italics));
            }
        }

        public bool Bold
        {
            get => _bold;
            set
            {
                if (_bold == value)
                {
                    return;
                }
                _bold = value;
                OnPropertyChanged(nameof(Bold));
            }
        }

        public bool Underline
        {
            get => _underline;
            set
            {
                if (_underline == value)
                {
                    return;
                }
                _underline = value;
                OnPropertyChanged(nameof(Underline));
            }
        }

        /// <summary>
        /// Loaded from cmd.Enabled in InitializeForBaseCommand.
        /// </summary>
        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                OnPropertyChanged(nameof(Enabled));
            }
        }

        /// <summary>
        /// Loaded from the command, then recomputed from SelectedLocalVarType when a LOCALVARIABLE
        /// step is built.
        /// </summary>
        public bool UseFile
        {
            get => _useFile;
            set
            {
                if (_useFile == value)
                {
                    return;
                }
                _useFile = value;
                OnPropertyChanged(nameof(UseFile));
            }
        }

        /// <summary>
        /// WPF color for a TITLE step. HandleSetTitle and HandleCreateTitle convert it from and to
        /// the packed ARGB integer that TitleCommand stores.
        /// </summary>
        public Color TitleColor
        {
            get => _titleColor;
            set
            {
                if (_titleColor == value)
                {
                    return;
                }
                _titleColor = value;
                OnPropertyChanged(nameof(TitleColor));
            }
        }

        /// <summary>
        /// When true, ValidateRemoveTask skips both the control number check and the task name
        /// check.
        /// </summary>
        public bool RemoveAll
        {
            get => _removeAll;
            set
            {
                if (_removeAll == value)
                {
                    return;
                }
                _removeAll = value;
                OnPropertyChanged(nameof(RemoveAll));
            }
        }

        /// <summary>
        /// Mapped to OVERWRITE or NO_OVERWRITE when a DATA LOG step is built, and read back the
        /// same way.
        /// </summary>
        public bool OverwriteExistingDL
        {
            get => _overwriteExistingDL;
            set
            {
                if (_overwriteExistingDL == value)
                {
                    return;
                }
                _overwriteExistingDL = value;
                OnPropertyChanged(nameof(OverwriteExistingDL));
            }
        }

        /// <summary>
        /// DLTimeZero, DLNoCat, DLNoField and DLOnlyComment pass unchanged into
        /// NetSimDataLogCommand.
        /// </summary>
        public bool DLTimeZero
        {
            get => _dLTimeZero;
            set
            {
                if (_dLTimeZero == value)
                {
                    return;
                }
                _dLTimeZero = value;
                OnPropertyChanged(nameof(DLTimeZero));
            }
        }

        public bool DLNoCat
        {
            get => _dLNoCat;
            set
            {
                if (_dLNoCat == value)
                {
                    return;
                }
                _dLNoCat = value;
                OnPropertyChanged(nameof(DLNoCat));
            }
        }

        public bool DLNoField
        {
            get => _dLNoField;
            set
            {
                if (_dLNoField == value)
                {
                    return;
                }
                _dLNoField = value;
                OnPropertyChanged(nameof(DLNoField));
            }
        }

        public bool DLOnlyComment
        {
            get => _dLOnlyComment;
            set
            {
                if (_dLOnlyComment == value)
                {
                    return;
                }
                _dLOnlyComment = value;
                OnPropertyChanged(nameof(DLOnlyComment));
            }
        }
        #endregion

        #region Dictionary typeHandlers
        
        /// <summary>
        /// The handlers below run from the SelectedTypeCommand setter before its field changes, so
        /// inside them SelectedTypeCommand still returns the previous type. Each handler ends with
        /// a new editor view. Most first copy type-specific values when StepCommand already has
        /// that type.
        /// </summary>
        private void HandleSetBreakloop() => EditView = new BreakLoopEdit();

        /// <summary>
        /// Rebuilds the sub-script choices from Config on every call, so renamed or added
        /// subroutines appear.
        /// </summary>
        private void HandleSetCall()
        {
            SubScripts.Clear();
            SubroutineList subs = Config.Instance.GetSubroutineNames();
            foreach (SubroutinePair pair in subs)
            {
                SubScripts.Add(pair.Item1);
            }
            
            // Parameters is cleared only inside this branch. Choosing CALL for a step of another
            // type therefore keeps the rows already in the list.
            if (StepCommand is CallCommand cc)
            {
                Parameters.Clear();
                foreach (StringPair pair in cc.Parameters)
                {
                    _parameters.Add(new StringPair(pair.Item1, pair.Item2));
                }
                // Writes the field, not the property. This keeps the SelectedSubScript setter from
                // running and refilling the copied parameters from Config, and it also means no
                // change notice is raised.
                _selectedSubScript = cc.CallName;
            } 
            EditView = new CallEdit();
        }

        /// <summary>
        /// MathTitle is the label text for the expression section; each expression-based handler
        /// sets its own text.
        /// </summary>
        private void HandleSetCheckevent()
        {
            MathTitle = "Monitor for this expression";
            EditView = new CheckEventEdit();
        }

        /// <summary>
        /// VariableListsLV is the same collection that SelectVar hands to the variable selector, so
        /// clearing it also empties the local variable choices there. A step that is not already
        /// CHECK_TIME starts from MODEL TIME.
        /// </summary>
        private void HandleSetCheckTime()
        {
            VariableListsLV.Clear();
            if (StepCommand is CheckTimeCommand ctc)
            {
                ValueTol = ctc.ValueTol;
                DeltaT = ctc.DeltaT;
                DeltaTTol = ctc.DeltaTTol;
            }
            else
            {
                SelectedLocalVariable = "MODEL TIME";
            }
            EditView = new CheckTimeEdit();
        }
        /// <summary>
        /// Maps the stored clear operation back to its text form for the selection.
        /// </summary>
        private void HandleSetClearSw()
        {
            if (StepCommand is ClearSwCommand csc)
            {
                SelectedClearOperation = csc.StringForClearOperation;
            }
            EditView = new ClearSwitchEdit();
        }

        private void HandleDeleteDlogs()
        {
            EditView = new DeleteDlogsEdit();
        }

        private void HandleSetComment()
        {
            if (StepCommand is CommentCommand cc)
            {
                Comment = cc.Comment;
            }

            EditView = new CommentEdit();
        }
        
        private void HandleSetElseIf()
        {
            MathTitle = "Value";
            EditView = new ElseIfEdit();
        }
        private void HandleSetIf()
        {
            MathTitle = "Value";
            EditView = new IfEdit();
        }

        private void HandleSetLoad()
        {
            if (StepCommand is LoadCommand lc)
            {
                LoadSwitches = lc.LoadSwitches;
            }
            EditView = new LoadEdit();
        }
        
        /// <summary>
        /// A stored step that uses a file selects FILE, otherwise SINGLE. Var0 and Val0 are then
        /// taken from the LocalVariableCommand view of the step.
        /// </summary>
        private void HandleSetLocalVar()
        {
            if (StepCommand is LocalVariableCommand lvc)
            {
                SelectedLocalVarType = lvc.UseFile ? "FILE" : "SINGLE";
                Var0 = lvc.Var0;
                Val0 = lvc.Val0;
            }
            EditView = new LocalVarEdit();
        }

        private void HandleSetLockStep()
        {
            if (StepCommand is LockStepCommand lsc)
            {
                InLockStepMode = lsc.InLockStepMode;
            }
            EditView = new LockStepEdit();
        }

        private void HandleSetLog()
        {
            if (StepCommand is LogCommand lc)
            {
                SelectedLogOperation = lc.StringForLogOperation;
            }
            EditView = new LogEdit();
        }

        /// <summary>
        /// A loaded LoopIntegerCommand restores its four fields. Anything else, including a step of
        /// a different type, selects COLLECTION.
        /// </summary>
        private void HandleSetLoop()
        {
            if (StepCommand is LoopIntegerCommand lic)
            {
                Begin = lic.Begin;
                End = lic.End;
                IteratorName = lic.IteratorName;
                Increment = lic.Increment;
                SelectedLoopOperation = "INTEGER";
            }
            else
            {
                SelectedLoopOperation = "COLLECTION";
            }
            EditView = new LoopEdit();
        }

        /// <summary>
        /// MathTitle labels the value to force. The Modbus fields are copied only from a loaded
        /// ModbusForceCommand.
        /// </summary>
        private void HandleSetModbusForce()
        {
            EditView = new ModbusForceEdit();
            MathTitle = "Set to this value";
            if (StepCommand is ModbusForceCommand mfc)
            {
                ExitForce = mfc.ExitForce;
                SelectedModbusName = mfc.ModbusName;
                SelectedModbusType = mfc.FunctionType;
                RepeatNumber = mfc.RepeatNumber;
            }
        }

        /// <summary>
        /// Only the box type needs restoring; Message is already set by InitializeForBaseCommand.
        /// </summary>
        private void HandleSetMsgBox()
        {
            EditView = new MsgBoxEdit();

            if (StepCommand is MsgBoxCommand mb)
            {
                SelectedMsgBoxType = mb.GetStringForMsgBoxType();
            }
        }

        /// <summary>
        /// Tests the loaded command against each NETSIM command class in turn, and the first match
        /// sets SelectedCEOperation, whose setter swaps the NETSIM sub-view. If none match, both
        /// the operation and the sub-view stay as they were.
        /// </summary>
        private void HandleSetNetSim()
        {
            if (StepCommand is NetSimBackToFutureCommand nsbtfc)
            {
                InBackToFutureMode = nsbtfc.InBackToFutureMode;
                SelectedCEOperation = "BACK TO THE FUTURE";
            }
            else if (StepCommand is NetSimCommsCommand nsbac)
            {
                // Any comms operation other than START shows as STOP. The comms name fills both
                // SelectedModbusName and SelectedAllComms, and HandleCreateNetSim reads
                // SelectedAllComms.
                SelectedStartStop = nsbac.CommsOp == CommsOperation.START ? "START" : "STOP";
                SelectedModbusName = nsbac.CommsName;
                SelectedCEOperation = "COMMUNICATIONS";
                SelectedAllComms = nsbac.CommsName;
            }
            else if (StepCommand is NetSimDataLogCommand nsdlc)
            {
                // Only OVERWRITE sets the check; every other overwrite operation shows it cleared.
                OverwriteExistingDL = nsdlc.OverwriteOp == OverwriteOperation.OVERWRITE;
                DLNoCat = nsdlc.NoCat;
                DLNoField = nsdlc.NoField;
                DLOnlyComment = nsdlc.OnlyComment;
                DLTimeZero = nsdlc.TimeZero;
                SelectedDataLogCommand = nsdlc.DataLogOperationString;
                // The stored rate is turned into text so it can match an MSOptions entry such as
                // 5.
                SelectedMSOption = nsdlc.LogRate.ToString();
                FileName = Config.Instance.ProjectScriptLocation + nsdlc.FileName;

                SelectedCEOperation = "DATA LOG";
            }
            else if (StepCommand is NetSimCommand nsc)
            {
                SelectedCEOperation = nsc.NetSimOperationString;
            }
            else if (StepCommand is NetSimFileConvertCommand nsfcc)
            {
                // Any convert operation other than TMD2OTD is shown as OTD TO CSV.
                if (nsfcc.ConvertOp == NetSimFileConvertOperation.TMD2OTD)
                {
                    SelectedCEOperation = "TMD TO OTD";
                }
                else
                {
                    SelectedCEOperation = "OTD TO CSV";
                }
                FileName = Config.Instance.ProjectScriptLocation + nsfcc.FileName;
            }
            else if (StepCommand is NetsimOverrideRangeCommand nsorc)
            {
                InOverrideMode = nsorc.InOverrideRangeMode;
                SelectedCEOperation = "OVERRIDE RANGE";
            }
            else if (StepCommand is NetSimReadTcCommand nsrtf)
            {
                FileName = Config.Instance.ProjectScriptLocation + nsrtf.FileName;
                SelectedCEOperation = "READ_TC";
            }
            else if (StepCommand is NetSimSetIpCommand nssic)
            {
                SelectedCEOperation = "SET IP";
                IP1 = nssic.Ip_1_String;
                IP2 = nssic.Ip_2_String;
                IP3 = nssic.Ip_3_String;
                IP4 = nssic.Ip_4_String;
                IP5 = nssic.Ip_5_String;
                IP6 = nssic.Ip_6_String;
            }
            else if (StepCommand is NetSimSpeedCommand nssc)
            {
                SelectedCEOperation = "SPEED";
                SelectedRunSpeed = nssc.CESpeedString;
            }

            EditView = new NetsimEdit();
        }

        private void HandleSetRemoveTask()
        {
            if (StepCommand is RemoveTaskCommand rtc)
            {
                RemoveAll = rtc.RemoveAll;
            }
            EditView = new RemoveTaskEdit();
        }

        private void HandleSetRun()
        {
            if (StepCommand is RunCommand rc)
            {
                Time = rc.Time;
            }
            EditView = new RunEdit();
        }

        private void HandleSetSaveValue()
        {
            if (StepCommand is SaveValueCommand svc)
            {
                SelectedValueToSave = svc.SaveValueOperationString;
                UserPrompt = svc.UserPrompt;
            }
            MathTitle = "Value";
            EditView = new SaveValueEdit();
        }

        private void HandleSetSetVar()
        {
            MathTitle = "Value";
            EditView = new SetVarEdit();
        }

        /// <summary>
        /// SUBROUTINE steps store names only, so each one is shown with the value 0.
        /// </summary>
        private void HandleSetSubroutine()
        {
            if (StepCommand is SubroutineCommand sc)
            {
                _parameters.Clear();
                foreach (string pair in sc.Keys)
                {
                    _parameters.Add(new StringPair(pair, "0"));
                }
            }
            EditView = new SubroutineEdit();
        }

        /// <summary>
        /// Restores table settings from a loaded TableCommand. Slot 0 of its value arrays describes
        /// X and slot 1 describes Y.
        /// </summary>
        private void HandleSetTable()
        {
            if (StepCommand is TableCommand tc)
            {
                _parameters.Clear();
                foreach (StringPair pair in tc.Parameters)
                {
                    _parameters.Add(new StringPair(pair.Item1, pair.Item2));
                }
                MathVar1 = tc.ValueArray[0];
                UseTimeAsX = tc.UseTimeAsX;
                // Calls the command body directly so that VarX is refreshed from the flag: the
                // fixed time text when true, otherwise MathVar1.
                UseTimeAsXCommand.Execute(UseTimeAsX);
                // Assigned after VarX, so the stored type replaces the type that the VarX setter
                // derived.
                VarTypeX = BaseCommand.GetStringForVarType(tc.ValueTypeArray[0]);
                VarExtraX = tc.ValueExtraArray[0];

                VarY = tc.ValueArray[1];
                // Likewise replaces the type that the VarY setter derived on the previous line.
                VarTypeY = BaseCommand.GetStringForVarType(tc.ValueTypeArray[1]);
                VarExtraY = tc.ValueExtraArray[1];
                Interpolate = tc.Interpolate;
                ReadTableFromFile = tc.ReadTableFromFile;

                TableName = tc.TableName;
            }
            EditView = new TableEdit();
        }

        private void HandleSetTitle()
        {
            if (StepCommand is TitleCommand tc)
            {
                Title = tc.Title;
                SelectedJustification = tc.JustifyTypeString;
                // TitleCommand keeps the color as one packed ARGB integer. System.Drawing unpacks
                // it so the WPF color gets the same alpha, red, green and blue bytes.
                var stepCommandColor = System.Drawing.Color.FromArgb(tc.Color);
                TitleColor = Color.FromArgb(stepCommandColor.A, stepCommandColor.R, stepCommandColor.G, stepCommandColor.B);
                FontSizeMultiplier = tc.FontSizeMultiplier;
                Bold = tc.Bold;
                Italics = tc.Italics;
                Underline = tc.Underline;
            }
            EditView = new TitleEdit();
        }

        private void HandleSetToggle()
        {
            MathTitle = "Value";
            EditView = new ToggleEdit();
        }

        /// <summary>
        /// A step loaded as VERIFY keeps its local variable name; any other step starts at MODEL
        /// TIME.
        /// </summary>
        private void HandleSetVerify()
        {
            if (!(StepCommand is VerifyCommand))
            {
                SelectedLocalVariable = "MODEL TIME";
            }

            MathTitle = "Expression to verify";
            EditView = new VerifyEdit();
        }

        /// <summary>
        /// MathTitle and the band fields change only when the loaded step is already VERIFY_BAND.
        /// </summary>
        private void HandleSetVerifyBand()
        {
            if (StepCommand is VerifyBandCommand vbc)
            {
                MathTitle = "Expression to verify within the band";
                TimeBand = vbc.TimeBand;
                Tolerance = vbc.Tolerance;
            }
            EditView = new VerifyBandEdit();
        }

        #endregion

        /// <summary>
        /// Selecting a step type runs its handler, which installs the editor view and prefills
        /// values; the setter then stores the name and raises the change. There is no equality
        /// guard, so assigning the same name again reruns the handler. An unknown name installs
        /// nothing but is still stored.
        /// </summary>
        public string SelectedTypeCommand
        {
            get => _selectedTypeCommand;
            set
            {
                // Simplest of the if-else's have replaced by dictionary lookups
                var callTable = new Dictionary<string, Action>
                {
                    ["BREAKLOOP"] = HandleSetBreakloop,
                    ["CALL"] = HandleSetCall,
                    ["CHECKEVENT"] = HandleSetCheckevent,
                    ["CHECK_TIME"] = HandleSetCheckTime,
                    ["CLEAR_SW"] = HandleSetClearSw,
                    ["DELETE_DLOGS"] = HandleDeleteDlogs,
                    ["COMMENT"] = HandleSetComment,
                    ["ELSEIF"] = HandleSetElseIf,
                    ["ELSE"] = () => EditView = new ElseEdit(),
                    ["ENDIF"] = () => EditView = new EndIfEdit(),
                    ["ENDLOOP"] = () => EditView = new EndLoopEdit(),
                    ["IF"] = HandleSetIf,
                    ["LOAD"] = HandleSetLoad,
                    ["LOCALVARIABLE"] = HandleSetLocalVar,
                    ["LOCKSTEP"] = HandleSetLockStep,
                    ["LOG"] = HandleSetLog,
                    ["LOOP"] = HandleSetLoop,
                    ["MODBUS_FORCE"] = HandleSetModbusForce,
                    ["MSGBOX"] = HandleSetMsgBox,
                    ["NETSIM"] = HandleSetNetSim,
                    ["REMOVETASK"] = HandleSetRemoveTask,
                    ["RUN"] = HandleSetRun,
                    ["SAVE"] = () => EditView = new SaveEdit(),
                    ["SAVE_VALUE"] = HandleSetSaveValue,
                    ["SETVAR"] = HandleSetSetVar,
                    ["SETVAR_FILE"] = () => EditView = new SetVarFileEdit(),
                    ["SUBROUTINE"] = HandleSetSubroutine,
                    ["TABLE"] = HandleSetTable,
                    ["TITLE"] = HandleSetTitle,
                    ["TOGGLE"] = HandleSetToggle,
                    ["VERIFY"] = HandleSetVerify,
                    ["VERIFY_BAND"] = HandleSetVerifyBand
                };

                // The handler runs before the field is written. Setters reached from a handler,
                // such as Var0, therefore switch on the old type name.
                if (callTable.TryGetValue(value, out var action)) action();

                _selectedTypeCommand = value;
                OnPropertyChanged(nameof(SelectedTypeCommand));
            }
        }

        /// <summary>
        /// Chooses the NETSIM operation and swaps EditNetsimView to match. A name with no case
        /// keeps the current sub-view but is still stored.
        /// </summary>
        public string SelectedCEOperation
        {
            get => _selectedCEOperation;
            set 
            {
                if (_selectedCEOperation == value)
                {
                    return;
                }
                switch (value)
                {
                    case "BACK TO THE FUTURE":
                        EditNetsimView = new NetsimBTFEdit();
                        break;
                    case "COMMUNICATIONS":
                        EditNetsimView = new NetsimCommsEdit();
                        break;
                    case "DATA LOG":
                        EditNetsimView = new NetsimDataLogEdit();
                        break;
                    case "DELETE EE":
                        EditNetsimView = new NetsimDeleteEEEdit();
                        break;
                    // These three operations take no extra input, so they share an empty view.
                    case "DELETE SNAPSHOTS":
                    case "PAUSE":
                    case "RUN":
                        EditNetsimView = new BlankEdit();
                        break;
                    case "OTD TO CSV":
                    case "TMD TO OTD":
                        EditNetsimView = new NetsimFileConvertEdit();
                        break;
                    case "OVERRIDE RANGE":
                        EditNetsimView = new NetsimOverrideRangeEdit();
                        break;
                    case "READ_TC":
                        EditNetsimView = new NetsimReadTcEdit();
                        break;
                    case "SAVE TUNABLES":
                        EditNetsimView = new NetsimSaveTunablesEdit();
                        break;
                    case "SET IP":
                        EditNetsimView = new NetsimSetIpEdit();
                        break;
                    case "SPEED":
                        EditNetsimView = new NetsimSetSpeedEdit();
                        break;
                }
                _selectedCEOperation = value;
                OnPropertyChanged(nameof(SelectedCEOperation));
            }
        }

        /// <summary>
        /// Holds the editor control for the current step type; a new control instance is created on
        /// each type selection.
        /// </summary>
        public FrameworkElement EditView
        {
            get => _editView;
            set
            {
                if (_editView == value)
                {
                    return;
                }
                _editView = value;
                OnPropertyChanged(nameof(EditView));
            }
        }

        /// <summary>
        /// Holds the NETSIM sub-editor inside the NETSIM view; it is replaced only by the
        /// SelectedCEOperation setter.
        /// </summary>
        public FrameworkElement EditNetsimView
        {
            get => _editNetsimView;
            set
            {
                if (_editNetsimView == value)
                {
                    return;
                }
                _editNetsimView = value;
                OnPropertyChanged(nameof(EditNetsimView));
            }
        }

        /// <summary>
        /// Shared by LOAD, SAVE, file-based local variables, SETVAR_FILE, TABLE and several NETSIM
        /// operations. The file pickers store only a bare name in it.
        /// </summary>
        public string FileName
        {
            get => _fileName;
            set
            {
                if (_fileName == value)
                {
                    return;
                }
                _fileName = value;
                OnPropertyChanged(nameof(FileName));
            }
        }

        /// <summary>
        /// Required when ReadTableFromFile is set, and also checked with AT_Utils.InvalidName.
        /// </summary>
        public string TableName
        {
            get => _tableName;
            set
            {
                if (_tableName == value)
                {
                    return;
                }
                _tableName = value;
                OnPropertyChanged(nameof(TableName));
            }
        }

        /// <summary>
        /// Run length as text. ValidateRun requires a number that is zero or more.
        /// </summary>
        public string Time
        {
            get => _time;
            set
            {
                if (_time == value)
                {
                    return;
                }
                _time = value;
                OnPropertyChanged(nameof(Time));
            }
        }

        public bool LoadSwitches
        {
            get => _loadSwitches;
            set
            {
                if (_loadSwitches == value)
                {
                    return;
                }
                _loadSwitches = value;
                OnPropertyChanged(nameof(LoadSwitches));
            }
        }

        /// <summary>
        /// Used by LOG when the operation is not VAR, and by MSGBOX; both validators refuse an
        /// empty message.
        /// </summary>
        public string Message
        {
            get => _message;
            set
            {
                if (_message == value)
                {
                    return;
                }
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                if (_title == value)
                {
                    return;
                }

                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public bool InLockStepMode
        {
            get => _inLockStepMode;
            set
            {
                if (_inLockStepMode == value)
                {
                    return;
                }
                _inLockStepMode = value;
                OnPropertyChanged(nameof(InLockStepMode));
            }
        }

        public bool InBackToFutureMode
        {
            get => _inBackToFutureMode;
            set
            {
                if (_inBackToFutureMode == value)
                {
                    return;
                }
                _inBackToFutureMode = value;
                OnPropertyChanged(nameof(InBackToFutureMode));
            }
        }

        /// <summary>
        /// When true, ValidateModbusForce skips the repeat number, ALL_COMMS and expression checks.
        /// </summary>
        public bool ExitForce
        {
            get => _exitForce;
            set
            {
                if (_exitForce == value)
                {
                    return;
                }
                _exitForce = value;
                OnPropertyChanged(nameof(ExitForce));
            }
        }

        /// <summary>
        /// Value for LOCALVARIABLE and CHECK_TIME. CHECK_TIME requires it to be a number or a
        /// boolean.
        /// </summary>
        public string Val0
        {
            get => _val0;
            set
            {
                if (_val0 == value)
                {
                    return;
                }
                _val0 = value;
                OnPropertyChanged(nameof(Val0));
            }
        }

        /// <summary>
        /// Setting the main variable also guesses its type for five step types, each with its own
        /// allowed kinds; other types leave VarType0 alone. Callers that know the real type assign
        /// VarType0 right after this, so the known type wins.
        /// </summary>
        public string Var0
        {
            get => _Var0;
            set
            {
                if (_Var0 == value)
                {
                    return;
                }
                _Var0 = value;
                OnPropertyChanged(nameof(Var0));

                // The flags after the control number allow, in order, GAP tunables, GAP outputs,
                // switches, constants and locals.
                switch (SelectedTypeCommand)
                {
                    // CLEAR_SW allows switches only.
                    case "CLEAR_SW":
                        VarType0 = GetVariableType(value, ControlNumber, false, false, true, false, false);
                        break;
                    // VERIFY_BAND allows every kind of value.
                    case "VERIFY_BAND":
                        VarType0 = GetVariableType(value, ControlNumber, true, true, true, true, true);
                        break;
                    // TOGGLE allows GAP tunables and switches.
                    case "TOGGLE":
                        VarType0 = GetVariableType(value, ControlNumber, true, false, true, false, false);
                        break;
                    // LOG allows tunables, outputs and switches, but no constants or locals.
                    case "LOG":
                        VarType0 = GetVariableType(value, ControlNumber, true, true, true, false, false);
                        break;
                    // SETVAR allows tunables, switches and locals.
                    case "SETVAR":
                        VarType0 = GetVariableType(value, ControlNumber, true, false, true, false, true);
                        break;
                }
            }
        }

        public string VarType0
        {
            get => _varType0;
            set
            {
                if (_varType0 == value)
                {
                    return;
                }
                _varType0 = value;
                OnPropertyChanged(nameof(VarType0));
            }
        }

        /// <summary>
        /// Extra data passed with Var0 into SETVAR, TOGGLE and VERIFY_BAND commands. CHECK_TIME,
        /// CLEAR_SW and LOG look their extra data up again through ScriptData instead.
        /// </summary>
        public string VarExtra0
        {
            get => _VarExtra0;
            set
            {
                if (_VarExtra0 == value)
                {
                    return;
                }
                _VarExtra0 = value;
                OnPropertyChanged(nameof(VarExtra0));
            }
        }

        /// <summary>
        /// X input for TABLE. Setting it derives VarTypeX, allowing tunables, outputs and switches
        /// but no constants or locals.
        /// </summary>
        public string VarX
        {
            get => _varX;
            set
            {
                if (_varX == value)
                {
                    return;
                }
                _varX = value;
                OnPropertyChanged(nameof(VarX));
                VarTypeX = GetVariableType(value, ControlNumber, true, true, true, false, false);
            }
        }

        public string VarTypeX
        {
            get => _varTypeX;
            set
            {
                if (_varTypeX == value)
                {
                    return;
                }
                _varTypeX = value;
                OnPropertyChanged(nameof(VarTypeX));
            }
        }

        public string VarExtraX
        {
            get => _VarExtraX;
            set
            {
                if (_VarExtraX == value)
                {
                    return;
                }
                _VarExtraX = value;
                OnPropertyChanged(nameof(VarExtraX));
            }
        }

        /// <summary>
        /// Y target for TABLE. Its derived type allows tunables and switches, and ValidateTable
        /// accepts BIAS only when this is a switch.
        /// </summary>
        public string VarY
        {
            get => _VarY;
            set
            {
                if (_VarY == value)
                {
                    return;
                }
                _VarY = value;
                OnPropertyChanged(nameof(VarY));
                VarTypeY = GetVariableType(value, ControlNumber, true, false, true, false, false);
            }
        }

        public string VarTypeY
        {
            get => _varTypeY;
            set
            {
                if (_varTypeY == value)
                {
                    return;
                }
                _varTypeY = value;
                OnPropertyChanged(nameof(VarTypeY));
            }
        }

        public string VarExtraY
        {
            get => _VarExtraY;
            set
            {
                if (_VarExtraY == value)
                {
                    return;
                }
                _VarExtraY = value;
                OnPropertyChanged(nameof(VarExtraY));
            }
        }

        /// <summary>
        /// Selects, during validation, between checking the calculation and checking only the
        /// single value in slot 0.
        /// </summary>
        public bool UseMath
        {
            get => _useMath;
            set
            {
                if (_useMath == value)
                {
                    return;
                }
                _useMath = value;
                OnPropertyChanged(nameof(UseMath));
            }
        }

        /// <summary>
        /// First expression operand. Assigning null is ignored, so a null from a command keeps the
        /// earlier text. Each change derives MathVarType1, allowing every variable kind.
        /// </summary>
        public string MathVar1
        {
            get => _mathVar1;
            set
            {
                if (value == null)
                {
                    return;
                }
                if (_mathVar1 == value)
                {
                    return;
                }
                _mathVar1 = value;
                OnPropertyChanged(nameof(MathVar1));
                MathVarType1 = GetVariableType(value, ControlNumber, true, true, true, true, true);
            }
        }

        /// <summary>
        /// Null is ignored here too, so the previous type text stays.
        /// </summary>
        public string MathVarType1
        {
            get => _mathVarType1;
            set
            {
                if (value == null)
                {
                    return;
                }
                if (_mathVarType1 == value)
                {
                    return;
                }
                _mathVarType1 = value;
                OnPropertyChanged(nameof(MathVarType1));
            }
        }

        /// <summary>
        /// Null is ignored, as for the other slot-one fields.
        /// </summary>
        public string MathVarExtra1
        {
            get => _mathVarExtra1;
            set
            {
                if (value == null)
                {
                    return;
                }
                if (_mathVarExtra1 == value)
                {
                    return;
                }
                _mathVarExtra1 = value;
                OnPropertyChanged(nameof(MathVarExtra1));
            }
        }

        /// <summary>
        /// Second operand; like the first, it ignores null and derives its type with every kind
        /// allowed.
        /// </summary>
        public string MathVar2
        {
            get => _mathVar2;
            set
            {
                if (value == null)
                {
                    return;
                }
                if (_mathVar2 == value)
                {
                    return;
                }
                _mathVar2 = value;
                OnPropertyChanged(nameof(MathVar2));
                MathVarType2 = GetVariableType(value, ControlNumber, true, true, true, true, true);
            }
        }

        public string MathVarType2
        {
            get => _mathVarType2;
            set
            {
                if (_mathVarType2 == value)
                {
                    return;
                }
                _mathVarType2 = value;
                OnPropertyChanged(nameof(MathVarType2));
            }
        }

        public string MathVarExtra2
        {
            get => _mathVarExtra2;
            set
            {
                if (_mathVarExtra2 == value)
                {
                    return;
                }
                _mathVarExtra2 = value;
                OnPropertyChanged(nameof(MathVarExtra2));
            }
        }

        /// <summary>
        /// Operands three to six accept null as given and derive their type with every kind
        /// allowed.
        /// </summary>
        public string MathVar3
        {
            get => _mathVar3;
            set
            {
                if (_mathVar3 == value)
                {
                    return;
                }
                _mathVar3 = value;
                OnPropertyChanged(nameof(MathVar3));
                MathVarType3 = GetVariableType(value, ControlNumber, true, true, true, true, true);
            }
        }

        public string MathVarType3
        {
            get => _mathVarType3;
            set
            {
                if (_mathVarType3 == value)
                {
                    return;
                }
                _mathVarType3 = value;
                OnPropertyChanged(nameof(MathVarType3));
            }
        }

        public string MathVarExtra3
        {
            get => _mathVarExtra3;
            set
            {
                if (_mathVarExtra3 == value)
                {
                    return;
                }
                _mathVarExtra3 = value;
                OnPropertyChanged(nameof(MathVarExtra3));
            }
        }

        public string MathVar4
        {
            get => _mathVar4;
            set
            {
                if (_mathVar4 == value)
                {
                    return;
                }
                _mathVar4 = value;
                OnPropertyChanged(nameof(MathVar4));
                MathVarType4 = GetVariableType(value, ControlNumber, true, true, true, true, true);
            }
        }

        public string MathVarType4
        {
            get => _mathVarType4;
            set
            {
                if (_mathVarType4 == value)
                {
                    return;
                }
                _mathVarType4 = value;
                OnPropertyChanged(nameof(MathVarType4));
            }
        }

        public string MathVarExtra4
        {
            get => _mathVarExtra4;
            set
            {
                if (_mathVarExtra4 == value)
                {
                    return;
                }
                _mathVarExtra4 = value;
                OnPropertyChanged(nameof(MathVarExtra4));
            }
        }

        public string MathVar5
        {
            get => _mathVar5;
            set
            {
                if (_mathVar5 == value)
                {
                    return;
                }
                _mathVar5 = value;
                OnPropertyChanged(nameof(MathVar5));
                MathVarType5 = GetVariableType(value, ControlNumber, true, true, true, true, true);
            }
        }

        public string MathVarType5
        {
            get => _mathVarType5;
            set
            {
                if (_mathVarType5 == value)
                {
                    return;
                }
                _mathVarType5 = value;
                OnPropertyChanged(nameof(MathVarType5));
            }
        }

        public string MathVarExtra5
        {
            get => _mathVarExtra5;
            set
            {
                if (_mathVarExtra5 == value)
                {
                    return;
                }
                _mathVarExtra5 = value;
                OnPropertyChanged(nameof(MathVarExtra5));
            }
        }

        public string MathVar6
        {
            get => _mathVar6;
            set
            {
                if (_mathVar6 == value)
                {
                    return;
                }
                _mathVar6 = value;
                OnPropertyChanged(nameof(MathVar6));
                MathVarType6 = GetVariableType(value, ControlNumber, true, true, true, true, true);
            }
        }

        public string MathVarType6
        {
            get => _mathVarType6;
            set
            {
                if (_mathVarType6 == value)
                {
                    return;
                }
                _mathVarType6 = value;
                OnPropertyChanged(nameof(MathVarType6));
            }
        }

        public string MathVarExtra6
        {
            get => _mathVarExtra6;
            set
            {
                if (_mathVarExtra6 == value)
                {
                    return;
                }
                _mathVarExtra6 = value;
                OnPropertyChanged(nameof(MathVarExtra6));
            }
        }

        /// <summary>
        /// Expression text over V1 to V6. ValidateMathControl checks it with the native validator
        /// and demands a value for each V name it contains.
        /// </summary>
        public string MathCalculation
        {
            get => _mathCalculation;
            set
            {
                if (_mathCalculation == value)
                {
                    return;
                }
                _mathCalculation = value;
                OnPropertyChanged(nameof(MathCalculation));
            }
        }

        /// <summary>
        /// Label text set by the step handlers for the expression section.
        /// </summary>
        public string MathTitle
        {
            get => _mathTitle;
            set
            {
                if (_mathTitle == value)
                {
                    return;
                }
                _mathTitle = value;
                OnPropertyChanged(nameof(MathTitle));
            }
        }

        /// <summary>
        /// Control number parsed from SelectedControlNumber. Text that is not an integer counts as
        /// 1, so 'abc' gives 1 while '3' gives 3. Every per-control list uses ControlNumber - 1 as
        /// its index.
        /// </summary>
        public int ControlNumber
        {
            get
            {
                bool isIt = int.TryParse(SelectedControlNumber, out var n);
                if (!isIt)
                {
                    n = 1;
                }
                return n;
            }
        }

        public ObservableCollection<string> ControlNumbers
        {
            get => _controlNumbers;
            set => _controlNumbers = value;
        }

        /// <summary>
        /// Commands store the text form. Changing it announces ControlNumber, the Modbus and comms
        /// lists and the five AT lists, so readers fetch the new control's choices.
        /// </summary>
        public string SelectedControlNumber
        {
            get => _selectedControlNumber;
            set
            {
                if (_selectedControlNumber == value)
                {
                    return;
                }

                _selectedControlNumber = value;
                OnPropertyChanged(nameof(SelectedControlNumber));
                OnPropertyChanged(nameof(ControlNumber));
                OnPropertyChanged(nameof(VariableListsModbus));
                OnPropertyChanged(nameof(VariableListsAllComms));
                OnPropertyChanged(nameof(AllVarsACS));
                OnPropertyChanged(nameof(ControlVarsACS));
                OnPropertyChanged(nameof(ControlSwitchesVarsACS));
                OnPropertyChanged(nameof(ControlWritablesAndLocalsACS));
                OnPropertyChanged(nameof(ControlWritablesACS));
            }
        }

        public ObservableCollection<string> Justifications => _Justifications;

        public string SelectedJustification
        {
            get => _selectedJustification;
            set
            {
                if (_selectedJustification == value)
                {
                    return;
                }
                _selectedJustification = value;
                OnPropertyChanged(nameof(SelectedJustification));
            }
        }

        public ObservableCollection<string> OverrideTypes => _overrideTypes;

        public string SelectedOverrideType
        {
            get => _selectedOverrideType;
            set
            {
                if (_selectedOverrideType == value)
                {
                    return;
                }
                _selectedOverrideType = value;
                OnPropertyChanged(nameof(SelectedOverrideType));
            }
        }

        /// <summary>
        /// Multiplier as text. ValidateTitle requires a number strictly above zero, so 0 and -1
        /// fail while 0.5 passes.
        /// </summary>
        public string FontSizeMultiplier
        {
            get => _fontSizeMultiplier;
            set
            {
                if (_fontSizeMultiplier == value)
                {
                    return;
                }
                _fontSizeMultiplier = value;
                OnPropertyChanged(nameof(FontSizeMultiplier));
            }
        }

        public ObservableCollection<string> CEOperations => _cEOperations;

        public ObservableCollection<string> DataLogCommands => _dataLogCommands;

        public string SelectedDataLogCommand
        {
            get => _selectedDataLogCommand;
            set
            {
                if (_selectedDataLogCommand == value)
                {
                    return;
                }
                _selectedDataLogCommand = value;
                OnPropertyChanged(nameof(SelectedDataLogCommand));
            }
        }

        public ObservableCollection<string> MSOptions => _mSOptions;

        /// <summary>
        /// Log rate choice. HandleSelectedDatLog requires an integer for CONFIGURE, and
        /// HandleCreateNetSim parses it for every DATA LOG step.
        /// </summary>
        public string SelectedMSOption
        {
            get => _selectedMSOption;
            set
            {
                if (_selectedMSOption == value)
                {
                    return;
                }
                _selectedMSOption = value;
                OnPropertyChanged(nameof(SelectedMSOption));
            }
        }

        /// <summary>
        /// Comms names for the selected control from ScriptData, looked up like VariableListsGAP.
        /// </summary>
        public ObservableCollection<string> VariableListsAllComms
        {
            get
            {
                var lists = ScriptData.Instance.VariableListsAllComms;
                if (lists?.Count >= ControlNumber)
                {
                    _variableListsAllComms = lists[ControlNumber - 1]; 
                }
                else
                {
                    _variableListsAllComms = new ObservableCollection<string>();
                }
                return _variableListsAllComms;
            }
        }

        /// <summary>
        /// Channel for a COMMUNICATIONS step; ValidateNetSim refuses it empty for that operation.
        /// </summary>
        public string SelectedAllComms
        {
            get => _SelectedAllComms;
            set
            {
                if (_SelectedAllComms == value)
                {
                    return;
                }
                _SelectedAllComms = value;
                OnPropertyChanged(nameof(SelectedAllComms));
            }
        }

        /// <summary>
        /// Modbus block names for the selected control, looked up like VariableListsGAP.
        /// </summary>
        public ObservableCollection<string> VariableListsModbus
        {
            get
            {
                var lists = ScriptData.Instance.VariableListsModbus;
                if (lists?.Count >= ControlNumber)
                {
                    _variableListsModbus = lists[ControlNumber - 1]; 
                }
                else
                {
                    _variableListsModbus = new ObservableCollection<string>();
                }
                return _variableListsModbus;
            }
        }

        /// <summary>
        /// Block name for MODBUS_FORCE, also filled from a COMMUNICATIONS step. ALL_COMMS is
        /// accepted only when ExitForce is set.
        /// </summary>
        public string SelectedModbusName
        {
            get => _selectedModbusName;
            set
            {
                if (_selectedModbusName == value)
                {
                    return;
                }
                _selectedModbusName = value;
                OnPropertyChanged(nameof(SelectedModbusName));
            }
        }

        public ObservableCollection<string> ModbusTypes => _modbusTypes;

        public string SelectedModbusType
        {
            get => _selectedModbusType;
            set
            {
                if (_selectedModbusType == value)
                {
                    return;
                }
                _selectedModbusType = value;
                OnPropertyChanged(nameof(SelectedModbusType));
            }
        }

        public ObservableCollection<string> StartStops => _StartStops;

        public string SelectedStartStop
        {
            get => _selectedStartStop;
            set
            {
                if (_selectedStartStop == value)
                {
                    return;
                }
                _selectedStartStop = value;
                OnPropertyChanged(nameof(SelectedStartStop));
            }
        }

        public ObservableCollection<string> LocalVariables => _localVariables;

        /// <summary>
        /// Reads back upper-cased while the stored text keeps its case. The equality guard compares
        /// against the stored text, so setting 'abc' after 'ABC' counts as a change.
        /// </summary>
        public string SelectedLocalVariable
        {
            // Calls ToUpper on the stored text, so the field has to hold a string.
            get => _selectedLocalVariable.ToUpper();
            set
            {
                if (_selectedLocalVariable == value)
                {
                    return;
                }
                _selectedLocalVariable = value;
                OnPropertyChanged(nameof(SelectedLocalVariable));
            }
        }

        /// <summary>
        /// Name for a COLLECTION loop. SelectCollectionFileCommand fills it, and ValidateLoop
        /// requires it.
        /// </summary>
        public string UniqueName
        {
            get => _uniqueName;
            set
            {
                if (_uniqueName == value)
                {
                    return;
                }
                _uniqueName = value;
                OnPropertyChanged(nameof(UniqueName));
            }
        }

        public ObservableCollection<string> TaskNames => _taskNames;

        /// <summary>
        /// Task name for CHECKEVENT, REMOVETASK and TABLE. The create handlers for the first two
        /// also register it with LocalVariableManager.
        /// </summary>
        public string SelectedTaskName
        {
            get => _selectedTaskName;
            set
            {
                if (_selectedTaskName == value)
                {
                    return;
                }
                _selectedTaskName = value;
                OnPropertyChanged(nameof(SelectedTaskName));
            }
        }

        /// <summary>
        /// Timeout for VERIFY and VERIFY_BAND, and duration for TOGGLE. Each of these validators
        /// requires a non-negative number.
        /// </summary>
        public string Timeout
        {
            get => _Timeout;
            set
            {
                if (_Timeout == value)
                {
                    return;
                }
                _Timeout = value;
                OnPropertyChanged(nameof(Timeout));
            }
        }

        /// <summary>
        /// Tolerance for VERIFY_BAND; it must be a number of zero or more.
        /// </summary>
        public string Tolerance
        {
            get => _Tolerance;
            set
            {
                if (_Tolerance == value)
                {
                    return;
                }
                _Tolerance = value;
                OnPropertyChanged(nameof(Tolerance));
            }
        }

        /// <summary>
        /// Time band for VERIFY_BAND; it must be a number of zero or more.
        /// </summary>
        public string TimeBand
        {
            get => _TimeBand;
            set
            {
                if (_TimeBand == value)
                {
                    return;
                }
                _TimeBand = value;
                OnPropertyChanged(nameof(TimeBand));
            }
        }

        /// <summary>
        /// Required as an integer for MODBUS_FORCE unless ExitForce is set.
        /// </summary>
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
            }
        }

        public ObservableCollection<string> ErrorActions => _ErrorActions;

        public string SelectedErrorAction
        {
            get => _selectedErrorAction;
            set
            {
                if (_selectedErrorAction == value)
                {
                    return;
                }
                _selectedErrorAction = value;
                OnPropertyChanged(nameof(SelectedErrorAction));
            }
        }

        public ObservableCollection<string> ClearOperations => _clearOperations;

        public string SelectedClearOperation
        {
            get => _selectedClearOperation;
            set
            {
                if (_selectedClearOperation == value)
                {
                    return;
                }
                _selectedClearOperation = value;
                OnPropertyChanged(nameof(SelectedClearOperation));
            }
        }

        public ObservableCollection<string> LogOperations => _logOperations;

        public string SelectedLogOperation
        {
            get => _selectedLogOperation;
            set
            {
                if (_selectedLogOperation == value)
                {
                    return;
                }
                _selectedLogOperation = value;
                OnPropertyChanged(nameof(SelectedLogOperation));
            }
        }

        public ObservableCollection<string> LoopOperations => _loopOperations;

        public string SelectedLoopOperation
        {
            get => _selectedLoopOperation;
            set
            {
                if (_selectedLoopOperation == value)
                {
                    return;
                }
                _selectedLoopOperation = value;
                OnPropertyChanged(nameof(SelectedLoopOperation));
            }
        }

        public ObservableCollection<string> RunSpeeds => _RunSpeeds;

        public string SelectedRunSpeed
        {
            get => _selectedRunSpeed;
            set
            {
                if (_selectedRunSpeed == value)
                {
                    return;
                }
                _selectedRunSpeed = value;
                OnPropertyChanged(nameof(SelectedRunSpeed));
            }
        }

        public ObservableCollection<string> LocalVarTypes => _localVarTypes;

        public string SelectedLocalVarType
        {
            get => _selectedLocalVarType;
            set
            {
                if (_selectedLocalVarType == value)
                {
                    return;
                }
                _selectedLocalVarType = value;
                OnPropertyChanged(nameof(SelectedLocalVarType));
            }
        }

        /// <summary>
        /// Local variable choices handed to the variable selector; HandleSetCheckTime clears it.
        /// </summary>
        public ObservableCollection<string> VariableListsLV => _variableListsLV;

        /// <summary>
        /// Value tolerance for CHECK_TIME; ValidateCheckTime rejects text that is not a number, and
        /// negative numbers.
        /// </summary>
        public string ValueTol
        {
            get => _valueTol;
            set
            {
                if (_valueTol == value)
                {
                    return;
                }
                _valueTol = value;
                OnPropertyChanged(nameof(ValueTol));
            }
        }

        /// <summary>
        /// Time interval for CHECK_TIME; it must be a non-negative number.
        /// </summary>
        public string DeltaT
        {
            get => _deltaT;
            set
            {
                if (_deltaT == value)
                {
                    return;
                }
                _deltaT = value;
                OnPropertyChanged(nameof(DeltaT));
            }
        }

        /// <summary>
        /// Tolerance on the CHECK_TIME interval; it must be a non-negative number.
        /// </summary>
        public string DeltaTTol
        {
            get => _DeltaTTol;
            set
            {
                if (_DeltaTTol == value)
                {
                    return;
                }
                _DeltaTTol = value;
                OnPropertyChanged(nameof(DeltaTTol));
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

        public string SelectedMsgBoxType
        {
            get => _selectedMsgBoxType;
            set
            {
                if (_selectedMsgBoxType == value)
                {
                    return;
                }
                _selectedMsgBoxType = value;
                OnPropertyChanged(nameof(SelectedMsgBoxType));
            }
        }

        public ObservableCollection<string> MsgBoxTypes => _MsgBoxTypes;

        /// <summary>
        /// IP1 must be a valid address for SET IP. IP2 to IP6 are checked only when filled in.
        /// </summary>
        public string IP1
        {
            get => _IP1;
            set
            {
                if (_IP1 == value)
                {
                    return;
                }
                _IP1 = value;
                OnPropertyChanged(nameof(IP1));
            }
        }

        public string IP2
        {
            get => _IP2;
            set
            {
                if (_IP2 == value)
                {
                    return;
                }
                _IP2 = value;
                OnPropertyChanged(nameof(IP2));
            }
        }

        public string IP3
        {
            get => _IP3;
            set
            {
                if (_IP3 == value)
                {
                    return;
                }
                _IP3 = value;
                OnPropertyChanged(nameof(IP3));
            }
        }

        public string IP4
        {
            get => _IP4;
            set
            {
                if (_IP4 == value)
                {
                    return;
                }
                _IP4 = value;
                OnPropertyChanged(nameof(IP4));
            }
        }

        public string IP5
        {
            get => _IP5;
            set
            {
                if (_IP5 == value)
                {
                    return;
                }
                _IP5 = value;
                OnPropertyChanged(nameof(IP5));
            }
        }

        public string IP6
        {
            get => _IP6;
            set
            {
                if (_IP6 == value)
                {
                    return;
                }
                _IP6 = value;
                OnPropertyChanged(nameof(IP6));
            }
        }

        /// <summary>
        /// IP7 and IP8 go into NetSimSetIpCommand as entered.
        /// </summary>
        public string IP7
        {
            get => _IP7;
            set
            {
                if (_IP7 == value)
                {
                    return;
                }
                _IP7 = value;
                OnPropertyChanged(nameof(IP7));
            }
        }

        public string IP8
        {
            get => _IP8;
            set
            {
                if (_IP8 == value)
                {
                    return;
                }
                _IP8 = value;
                OnPropertyChanged(nameof(IP8));
            }
        }

        /// <summary>
        /// Whether changes may be saved; Init sets it from the run state and the lock.
        /// </summary>
        public bool EditEnabled
        {
            get => _editEnabled;
            set
            {
                if (_editEnabled == value)
                {
                    return;
                }
                // The tooltip is updated before the field, so its text already matches when the
                // change is announced.
                OkToolTip = value ? "Press to save changes" : "Cannot save changes while running";
                _editEnabled = value;
                OnPropertyChanged(nameof(EditEnabled));
            }
        }

        /// <summary>
        /// Execute expects the context menu that the command came from, not a variable name.
        /// CanExecute needs an open project.
        /// </summary>
        public RelayCommand<object> GoToGAPCommand
        {
            get
            {
                return _goToGAPCommand
                    ?? (_goToGAPCommand = new RelayCommand<object>(GoToGAPCommand_Execute, GoToGAPCommand_CanExecute));
            }
        }

        /// <summary>
        /// Created on first read and reused after that, like every command property below.
        /// </summary>
        public RelayCommand OkCommand
        {
            get
            {
                return _okCommand
                    ?? (_okCommand = new RelayCommand(OkCommand_Execute));
            }
        }

        public RelayCommand ShowHelpCommand
        {
            get
            {
                return _ShowHelpCommand
                    ?? (_ShowHelpCommand = new RelayCommand(ShowHelpCommand_Execute));
            }
        }

        public RelayCommand PreviousCommand
        {
            get
            {
                return _PreviousCommand
                    ?? (_PreviousCommand = new RelayCommand(PreviousCommand_Execute));
            }
        }
        public RelayCommand NextCommand
        {
            get
            {
                return _nextCommand
                    ?? (_nextCommand = new RelayCommand(NextCommand_Execute));
            }
        }

        public RelayCommand SelectSnapshotCommand
        {
            get
            {
                return _SelectSnapshotCommand
                    ?? (_SelectSnapshotCommand = new RelayCommand(SelectSnapshotCommand_Execute));
            }
        }

        public RelayCommand SelectDLFileCommand
        {
            get
            {
                return _SelectDLFileCommand
                    ?? (_SelectDLFileCommand = new RelayCommand(SelectDLFileCommand_Execute));
            }
        }

        public RelayCommand SelectVarFileCommand
        {
            get
            {
                return _SelectVarFileCommand
                    ?? (_SelectVarFileCommand = new RelayCommand(SelectVarFileCommand_Execute));
            }
        }

        public RelayCommand SelectLocalVarFileCommand
        {
            get
            {
                return _selectLocalVarFileCommand
                    ?? (_selectLocalVarFileCommand = new RelayCommand(SelectLocalVarFileCommand_Execute));
            }
        }

        public RelayCommand SelectTCFileCommand
        {
            get
            {
                return _selectTCFileCommand
                    ?? (_selectTCFileCommand = new RelayCommand(SelectTCFileCommand_Execute));
            }
        }

        public RelayCommand SelectFileConvertCommand
        {
            get
            {
                return _selectFileConvertCommand
                    ?? (_selectFileConvertCommand = new RelayCommand(SelectFileConvertCommand_Execute));
            }
        }

        public RelayCommand SelectCollectionFileCommand
        {
            get
            {
                return _selectCollectionFileCommand
                    ?? (_selectCollectionFileCommand = new RelayCommand(SelectCollectionFileCommand_Execute));
            }
        }

        public RelayCommand SelectTableFileCommand
        {
            get
            {
                return _selectTableFileCommand
                    ?? (_selectTableFileCommand = new RelayCommand(SelectTableFileCommand_Execute));
            }
        }

        public RelayCommand SelectColorCommand
        {
            get
            {
                return _selectColorCommand
                    ?? (_selectColorCommand = new RelayCommand(SelectColorCommand_Execute));
            }
        }

        public RelayCommand SelectV0Command
        {
            get
            {
                return _selectV0Command 
                    ?? (_selectV0Command = new RelayCommand(SelectV0Command_Execute));
            }
        }

        public RelayCommand SelectV1Command
        {
            get
            {
                return _selectV1Command
                    ?? (_selectV1Command = new RelayCommand(SelectV1Command_Execute));
            }
        }

        public RelayCommand SelectV2Command
        {
            get
            {
                return _selectV2Command
                    ?? (_selectV2Command = new RelayCommand(SelectV2Command_Execute));
            }
        }

        public RelayCommand SelectV3Command
        {
            get
            {
                return _selectV3Command
                    ?? (_selectV3Command = new RelayCommand(SelectV3Command_Execute));
            }
        }

        public RelayCommand SelectV4Command
        {
            get
            {
                return _selectV4Command
                    ?? (_selectV4Command = new RelayCommand(SelectV4Command_Execute));
            }
        }

        public RelayCommand SelectV5Command
        {
            get
            {
                return _selectV5Command
                    ?? (_selectV5Command = new RelayCommand(SelectV5Command_Execute));
            }
        }

        public RelayCommand SelectV6Command
        {
            get
            {
                return _selectV6Command
                    ?? (_selectV6Command = new RelayCommand(SelectV6Command_Execute));
            }
        }

        public RelayCommand SelectXCommand
        {
            get
            {
                return _selectXCommand
                    ?? (_selectXCommand = new RelayCommand(SelectXCommand_Execute));
            }
        }

        public RelayCommand SelectYCommand
        {
            get
            {
                return _selectYCommand
                    ?? (_selectYCommand = new RelayCommand(SelectYCommand_Execute));
            }
        }

        /// <summary>
        /// Takes the new UseTimeAsX state as its argument. HandleSetTable also calls Execute
        /// directly to refresh VarX.
        /// </summary>
        public RelayCommand<bool> UseTimeAsXCommand
        {
            get
            {
                return _useTimeAsXCommand
                    ?? (_useTimeAsXCommand = new RelayCommand<bool>(UseTimeAsXCommand_Execute));
            }
        }

        public RelayCommand ValidateCalculation
        {
            get
            {
                return _validateCalculation
                    ?? (_validateCalculation = new RelayCommand(ValidateCalculation_Execute));
            }
        }

        public RelayCommand AddParameter
        {
            get
            {
                return _AddParameter
                    ?? (_AddParameter = new RelayCommand(AddParameter_Execute));
            }
        }

        public RelayCommand RemoveParameter
        {
            get
            {
                return _RemoveParameter
                    ?? (_RemoveParameter = new RelayCommand(RemoveParameter_Execute));
            }
        }

        /// <summary>
        /// null while the dialog is open. OkCommand_Execute sets true, ResetDialog sets false, and
        /// Init restores null. SetProperty raises the change that IModalDialogViewModel consumers
        /// observe.
        /// </summary>
        public bool? DialogResult
        {
            get => dialogResult;
            private set => SetProperty(ref dialogResult, value);
        }

        /// <summary>
        /// Ends the dialog with false. BranchCommand_Execute calls it after opening the sub-script.
        /// </summary>
        public void ResetDialog()
        {
            DialogResult = false;
        }

        #region private
        /// <summary>
        /// Spreads a loaded command over the edit fields, and the order matters. Setters such as
        /// Var0 and MathVar1 derive a type from the current lists, so the explicit type assignments
        /// after them restore the stored types. The control number comes before the step type, so
        /// lookups inside the handlers use the right control.
        /// </summary>
        private void InitializeForBaseCommand(BaseCommand cmd)
        {
            Val0 = cmd.Val0;
            Var0 = cmd.Var0;
            VarExtra0 = cmd.Var0Extra;
            // Replaces the type that the Var0 setter just guessed.
            VarType0 = BaseCommand.GetStringForVarType(cmd.Var0Type);

            // ValueArray must hold at least six entries; slots 0 to 5 map to V1 to V6.
            MathVar1 = cmd.ValueArray[0];
            MathVar2 = cmd.ValueArray[1];
            MathVar3 = cmd.ValueArray[2];
            MathVar4 = cmd.ValueArray[3];
            MathVar5 = cmd.ValueArray[4];
            MathVar6 = cmd.ValueArray[5];

            MathVarExtra1 = cmd.ValueExtraArray[0];
            MathVarExtra2 = cmd.ValueExtraArray[1];
            MathVarExtra3 = cmd.ValueExtraArray[2];
            MathVarExtra4 = cmd.ValueExtraArray[3];
            MathVarExtra5 = cmd.ValueExtraArray[4];
            MathVarExtra6 = cmd.ValueExtraArray[5];

            // Written after the operands, so these stored types win over the ones the operand
            // setters derived.
            MathVarType1 = BaseCommand.GetStringForVarType(cmd.ValueTypeArray[0]);
            MathVarType2 = BaseCommand.GetStringForVarType(cmd.ValueTypeArray[1]);
            MathVarType3 = BaseCommand.GetStringForVarType(cmd.ValueTypeArray[2]);
            MathVarType4 = BaseCommand.GetStringForVarType(cmd.ValueTypeArray[3]);
            MathVarType5 = BaseCommand.GetStringForVarType(cmd.ValueTypeArray[4]);
            MathVarType6 = BaseCommand.GetStringForVarType(cmd.ValueTypeArray[5]);

            Enabled = cmd.Enabled;
            UseFile = cmd.UseFile;
            MathCalculation = cmd.CalculationString;
            UseMath = cmd.UseCalculation;
            // Set before SelectedTypeCommand, so list lookups inside the handlers use this
            // control.
            SelectedControlNumber = cmd.ControlNumber;
            SelectedTaskName = cmd.UniqueName;
            UniqueName = cmd.UniqueName;
            SelectedErrorAction = cmd.ErrorActionString;

            // Set before the type handler. The handler may replace it with MODEL TIME when the
            // loaded command is not of the handler's class.
            SelectedLocalVariable = cmd.LocalVarName;
            // Runs the type handler, which installs the editor view and copies type-specific
            // fields.
            SelectedTypeCommand = cmd.CmdName;
            // These four assignments follow the handler, so the command's own Message, FileName,
            // Timeout and override type replace anything the handler wrote to them.
            Message = cmd.Message;
            FileName = cmd.FileName;
            Timeout = cmd.Timeout;
            SelectedOverrideType = BaseCommand.GetStringForOvrdType(cmd.OvrdType);
        }

        /// <summary>
        /// Opens the shared variable selector, preloaded with this control's lists, the current
        /// value and its type, and limited by the four flags. Only when the dialog returns true are
        /// value and vt replaced; cancelling leaves both untouched.
        /// </summary>
        void SelectVar(ref string value, ref string vt, bool onlyTunables, bool onlySwitches, bool allowConstants, bool allowLocalVariables)
        {
            var dlgVarSelector = ViewModelLocator.DlgVarSelector;
            dlgVarSelector.VariableListsGAP = VariableListsGAP;
            dlgVarSelector.VariableListsGAPTune = VariableListsGAPTune;
            dlgVarSelector.VariableListsInSw = VariableListsInSw;
            dlgVarSelector.VariableListsOutSw = VariableListsOutSw;
            dlgVarSelector.VariableListsXREFIN = VariableListsXrefInSw;
            dlgVarSelector.VariableListsXREFOUT = VariableListsXrefOutSw;
            dlgVarSelector.VariableListsLV = VariableListsLV;
            dlgVarSelector.Init();
            dlgVarSelector.SetChoices(onlyTunables, onlySwitches, allowConstants, allowLocalVariables);
            dlgVarSelector.ChosenValue = value;
            // The starting tab index comes from the type text. A VarTypes value without its own
            // case selects index 6, the same index as CONSTANT.
            dlgVarSelector.SelectedIndex = GetIndexForVarType(BaseCommand.GetVarTypeHelper(vt));
            dlgVarSelector.ControlNumber = ControlNumber;

            // Preselects the value in the list that matches its type; other types preselect
            // nothing.
            switch (BaseCommand.GetVarTypeHelper(vt))
            {
                case VarTypes.CONSTANT:
                    dlgVarSelector.SelectedConstant = value;
                    break;
                case VarTypes.GAPBLOCK:
                    dlgVarSelector.SelectedGAP = value;
                    break;
                case VarTypes.GAPTUNABLE:
                    dlgVarSelector.SelectedGAPTune = value;
                    break;
                case VarTypes.INPUTSWITCH:
                    dlgVarSelector.SelectedInSw = value;
                    break;
                case VarTypes.OUTPUTSWITCH:
                    dlgVarSelector.SelectedOutSw = value;
                    break;
                case VarTypes.XREFINSWITCH:
                    dlgVarSelector.SelectedXREFIN = value;
                    break;
                case VarTypes.XREFOUTSWITCH:
                    dlgVarSelector.SelectedXREFOUT = value;
                    break;
                case VarTypes.LOCALSTRING:
                    dlgVarSelector.SelectedLV = value;
                    break;
            }

            // Blocks until the selector closes, with this view model as its owner.
            var isDone = DialogService.ShowDialog<nVe.Views.Dialogs.DlgVarSelectorView>(this, dlgVarSelector);
            if (isDone == true)
            {
                value = dlgVarSelector.ChosenValue;
                // The chosen tab index is turned back into type text, so index 3 becomes the text
                // for OUTPUTSWITCH.
                vt = BaseCommand.GetStringForVarType(GetVarTypeForIndex(dlgVarSelector.SelectedIndex));
            }
        }

        /// <summary>
        /// Tab order of the variable selector, from GAP block at 0 to local string at 7.
        /// GetVarTypeForIndex is its inverse, so any listed type survives a round trip. Unlisted
        /// types fall back to index 6.
        /// </summary>
        public static int GetIndexForVarType(VarTypes op)
        {
            int n;
            switch (op)
            {
                case VarTypes.GAPBLOCK:
                    n = 0;
                    break;
                case VarTypes.GAPTUNABLE:
                    n = 1;
                    break;
                case VarTypes.INPUTSWITCH:
                    n = 2;
                    break;
                case VarTypes.OUTPUTSWITCH:
                    n = 3;
                    break;
                case VarTypes.XREFINSWITCH:
                    n = 4;
                    break;
                case VarTypes.XREFOUTSWITCH:
                    n = 5;
                    break;
                case VarTypes.CONSTANT:
                    n = 6;
                    break;
                case VarTypes.LOCALSTRING:
                    n = 7;
                    break;
                default:
                    n = 6;
                    break;
            }

            return n;
        }

        /// <summary>
        /// Inverse of GetIndexForVarType. Any index outside 0 to 7, such as -1 or 8, becomes
        /// CONSTANT.
        /// </summary>
        public static VarTypes GetVarTypeForIndex(int index)
        {
            VarTypes op;
            switch (index)
            {
                case 0:
                    op = VarTypes.GAPBLOCK;
                    break;
                case 1:
                    op = VarTypes.GAPTUNABLE;
                    break;
                case 2:
                    op = VarTypes.INPUTSWITCH;
                    break;
                case 3:
                    op = VarTypes.OUTPUTSWITCH;
                    break;
                case 4:
                    op = VarTypes.XREFINSWITCH;
                    break;
                case 5:
                    op = VarTypes.XREFOUTSWITCH;
                    break;
                case 6:
                    op = VarTypes.CONSTANT;
                    break;
                case 7:
                    op = VarTypes.LOCALSTRING;
                    break;
                default:
                    op = VarTypes.CONSTANT;
                    break;
            }

            return op;
        }

        /// <summary>
        /// Maps slots 0 to 5 onto MathVar1 to MathVar6. Any other index gives an empty string.
        /// </summary>
        private string GetMathValue(int index)
        {
            string value = string.Empty;
            switch (index)
            {
                case 0:
                    value = MathVar1;
                    break;
                case 1:
                    value = MathVar2;
                    break;
                case 2:
                    value = MathVar3;
                    break;
                case 3:
                    value = MathVar4;
                    break;
                case 4:
                    value = MathVar5;
                    break;
                case 5:
                    value = MathVar6;
                    break;
            }
            return value;
        }

        /// <summary>
        /// Same slot mapping for the operand types; any other index gives an empty string.
        /// </summary>
        private string GetMathValueType(int index)
        {
            string valueType = string.Empty;
            switch (index)
            {
                case 0:
                    valueType = MathVarType1;
                    break;
                case 1:
                    valueType = MathVarType2;
                    break;
                case 2:
                    valueType = MathVarType3;
                    break;
                case 3:
                    valueType = MathVarType4;
                    break;
                case 4:
                    valueType = MathVarType5;
                    break;
                case 5:
                    valueType = MathVarType6;
                    break;
            }
            return valueType;
        }

        // Dictionary handlers for CreateOutputCommand functions
        BaseCommand HandleCreateDeleteDlogs(MathControlData md) => new DeleteDlogsCommand(SelectedControlNumber);
        /// <summary>
        /// Copies the parameter pairs as they stand, so CALL keeps each name together with its
        /// value.
        /// </summary>
        private BaseCommand HandleCreateCall(MathControlData _)
        {
            StringPairList subroutineParams = new StringPairList();
            foreach (StringPair pair in Parameters)
            {
                subroutineParams.Add(pair);
            }
            return new CallCommand(SelectedSubScript, BaseCommand.GetErrorActionHelper(SelectedErrorAction), subroutineParams);
        }
        /// <summary>
        /// Registers the task name with LocalVariableManager as a side effect of building;
        /// validation has already passed at this point.
        /// </summary>
        private BaseCommand HandleCreateCheckEvent(MathControlData mcd)
        {
            LocalVariableManager.Instance.AddTaskName(SelectedTaskName);
            return new CheckEventCommand(SelectedTaskName, mcd, BaseCommand.GetErrorActionHelper(SelectedErrorAction), SelectedControlNumber);
        }
        /// <summary>
        /// Extra data for Var0 is looked up from ScriptData by name, control and type instead of
        /// using VarExtra0.
        /// </summary>
        private BaseCommand HandleCreateCheckTime(MathControlData _)
        {
            return new CheckTimeCommand(SelectedLocalVariable, Var0,
                ScriptData.Instance.GetSwitchExtraData(Var0, SelectedControlNumber, VarType0),
                BaseCommand.GetVarTypeHelper(VarType0), Val0, ValueTol, DeltaT, DeltaTTol,
                BaseCommand.GetErrorActionHelper(SelectedErrorAction), SelectedControlNumber);
        }
        private BaseCommand HandleCreateClearSw(MathControlData _)
        {
            ClearOperation op;
            // Uses an ordinal comparison, while ValidateClearSw compares the same text ignoring
            // case.
            if (SelectedClearOperation.Equals("VAR"))
            {
                op = ClearOperation.VAR;
            }
            else
            {
                op = ClearOperation.ALL;
            }

            return new ClearSwCommand(
                op, Var0,
                ScriptData.Instance.GetSwitchExtraData(Var0, SelectedControlNumber, VarType0),
                BaseCommand.GetVarTypeHelper(VarType0), SelectedControlNumber
                );
        }
        private BaseCommand HandleCreateComment(MathControlData _)
        {
            return new CommentCommand(Comment);
        }
        private BaseCommand HandleCreateElseIf(MathControlData mcd)
        {
            return new ElseIfCommand(mcd, SelectedControlNumber);
        }
        private BaseCommand HandleCreateIf(MathControlData mcd)
        {
            return new IfCommand(mcd, SelectedControlNumber);
        }
        private BaseCommand HandleCreateLoad(MathControlData _)
        {
            return new LoadCommand(
                FileName,
                LoadSwitches
                );
        }
        /// <summary>
        /// Registers a new, non-empty Var0 with LocalVariableManager and refreshes the AT
        /// autocomplete sources, so the name can be offered at once. UseFile is overwritten from
        /// the FILE or SINGLE choice before the command is made.
        /// </summary>
        private BaseCommand HandleCreateLocalVar(MathControlData _)
        {
            // Check if this variable is "known" to the local variable manager, which keeps track of local variables.
            // If it's not known, add it to known list.
            var lvm = LocalVariableManager.Instance;
            if (!lvm.IsVariableKnown(Var0) && !string.IsNullOrEmpty(Var0))
            {
                lvm.AddStringVariable(Var0);
                ViewModelLocator.AT.UpdateAutoCompleteSources(); //this is here so intellisense catches our newly added var names
            }
            UseFile = SelectedLocalVarType.Equals("FILE");
            return new LocalVariableCommand(Var0, Val0, UseFile, FileName);
        }
        private BaseCommand HandleCreateLockStep(MathControlData _)
        {
            return new LockStepCommand(InLockStepMode);
        }
        private BaseCommand HandleCreateLog(MathControlData _)
        {
            return new LogCommand(
                LogCommand.GetLogOperation(SelectedLogOperation),
                Message, Var0, ScriptData.Instance.GetSwitchExtraData(
                    Var0, SelectedControlNumber, VarType0), BaseCommand.GetVarTypeHelper(VarType0), SelectedControlNumber);
        }
        /// <summary>
        /// COLLECTION uses UniqueName; anything else builds an integer loop from the four text
        /// fields.
        /// </summary>
        private BaseCommand HandleCreateLoop(MathControlData _)
        {
            if (SelectedLoopOperation.Equals("COLLECTION"))
            {
                return new LoopCollectionCommand(UniqueName);
            }
            else
            {
                return new LoopIntegerCommand(Begin, End, IteratorName, Increment);
            }
        }
        private BaseCommand HandleCreateModbusForce(MathControlData mcd)
        {
            return
                new ModbusForceCommand(SelectedModbusName, SelectedModbusType, ExitForce, RepeatNumber, mcd, SelectedControlNumber);
        }
        private BaseCommand HandleCreateMsgBox(MathControlData _)
        {
            return new MsgBoxCommand(
                BaseCommand.GetMsgBoxTypeForString(SelectedMsgBoxType),
                BaseCommand.GetErrorActionHelper(SelectedErrorAction), Message);
        }
        /// <summary>
        /// Builds the NETSIM command for SelectedCEOperation. The first chain sets op only for the
        /// five operations that share NetSimCommand; every other name leaves UNKNOWN, and the
        /// switch never passes UNKNOWN on.
        /// </summary>
        private BaseCommand HandleCreateNetSim(MathControlData _)
        {
            NetSimOperation op = NetSimOperation.UNKNOWN;
            if (SelectedCEOperation.Equals("RUN"))
            {
                op = NetSimOperation.RUN;
            }
            else if (SelectedCEOperation.Equals("PAUSE"))
            {
                op = NetSimOperation.PAUSE;
            }
            else if (SelectedCEOperation.Equals("DELETE EE"))
            {
                op = NetSimOperation.DELETE_EE;
            }
            else if (SelectedCEOperation.Equals("DELETE SNAPSHOTS"))
            {
                op = NetSimOperation.DELETE_SNAPSHOTS;
            }
            else if (SelectedCEOperation.Equals("SAVE TUNABLES"))
            {
                op = NetSimOperation.SAVE_TC;
            }

            switch (SelectedCEOperation)
            {
                case "BACK TO THE FUTURE":
                    return new NetSimBackToFutureCommand(InBackToFutureMode);
                case "COMMUNICATIONS":
                    // START maps to CommsOperation.START and any other text to STOP.
                    var op2 = SelectedStartStop == "START" ? CommsOperation.START : CommsOperation.STOP;
                    return new NetSimCommsCommand(SelectedAllComms, op2, SelectedControlNumber);
                case "DATA LOG":
                    DataLogOperation dop;
                    if (SelectedDataLogCommand.Equals("CONFIGURE"))
                    {
                        dop = DataLogOperation.CONFIG;
                    }
                    else if (SelectedDataLogCommand.Equals("START"))
                    {
                        dop = DataLogOperation.START;
                    }
                    else
                    {
                        dop = DataLogOperation.STOP;
                    }

                    var oop = OverwriteExistingDL ? OverwriteOperation.OVERWRITE : OverwriteOperation.NO_OVERWRITE;

                    return new NetSimDataLogCommand(dop, oop, FileName, int.Parse(SelectedMSOption),
                        DLTimeZero, DLNoCat, DLNoField, DLOnlyComment, SelectedControlNumber);
                case "DELETE EE":
                    return new NetSimCommand(op, SelectedControlNumber);
                case "DELETE SNAPSHOTS":
                case "PAUSE":
                case "RUN":
                    // These three operations always use control '1', consistent with
                    // NeedCENumberValidated, which does not check the control number for them.
                    return new NetSimCommand(op, "1");
                case "OTD TO CSV":
                    return new NetSimFileConvertCommand(NetSimFileConvertOperation.OTD2CSV, FileName);
                case "TMD TO OTD":
                    return new NetSimFileConvertCommand(NetSimFileConvertOperation.TMD2OTD, FileName);
                case "OVERRIDE RANGE":
                    return new NetsimOverrideRangeCommand(InOverrideMode, SelectedControlNumber);
                case "READ_TC":
                    return new NetSimReadTcCommand(FileName, BaseCommand.GetErrorActionHelper(SelectedErrorAction), SelectedControlNumber);
                case "SAVE TUNABLES":
                    return new NetSimCommand(op, SelectedControlNumber);
                case "SET IP":
                    return new NetSimSetIpCommand(IP1, IP2, IP3, IP4, IP5, IP6, IP7, IP8, SelectedControlNumber);
                case "SPEED":
                    return new NetSimSpeedCommand(NetSimSpeedCommand.GetSpeedOP(SelectedRunSpeed));
            }

            // Reached only for an operation name that has no case, giving a plain BaseCommand.
            return new BaseCommand();
        }

        private BaseCommand HandleCreateRun(MathControlData _)
        {
            return new RunCommand(Time);
        }
        private BaseCommand HandleCreateSave(MathControlData _)
        {
            return new SaveCommand(FileName);
        }
        /// <summary>
        /// Registers the task name like HandleCreateCheckEvent does, even when RemoveAll is set.
        /// </summary>
        private BaseCommand HandleCreateRemoveTask(MathControlData _)
        {
            LocalVariableManager.Instance.AddTaskName(SelectedTaskName);
            return new RemoveTaskCommand(SelectedTaskName, RemoveAll, SelectedControlNumber);
        }
        /// <summary>
        /// Registers a new local variable name the same way HandleCreateLocalVar does, but from
        /// SelectedLocalVariable, which reads back upper-cased.
        /// </summary>
        private BaseCommand HandleCreateSaveValue(MathControlData mcd)
        {
            var LvM = LocalVariableManager.Instance;
            if (!LvM.IsVariableKnown(SelectedLocalVariable) && !string.IsNullOrEmpty(SelectedLocalVariable))
            {
                LvM.AddStringVariable(SelectedLocalVariable);
                ViewModelLocator.AT.UpdateAutoCompleteSources(); //this is here so intellisense catches our newly added var names
            }

            return new SaveValueCommand(
                SaveValueCommand.GetSaveValueOperation(SelectedValueToSave),
                SelectedLocalVariable,
                UserPrompt,
                mcd, SelectedControlNumber
            );
        }
        /// <summary>
        /// Passes VarExtra0 as held rather than looking it up, together with the override type.
        /// </summary>
        private BaseCommand HandleCreateSetVar(MathControlData mcd)
        {
            return new SetVarCommand(
                Var0, VarExtra0,
                BaseCommand.GetVarTypeHelper(VarType0), mcd, SelectedControlNumber, BaseCommand.GetOvrdTypeHelper(SelectedOverrideType)
                );
        }
        private BaseCommand HandleCreateSetVarFile(MathControlData _)
        {
            return new SetVarFileCommand(FileName, SelectedControlNumber);
        }
        /// <summary>
        /// SUBROUTINE keeps only the names; any values shown in the editor are dropped.
        /// </summary>
        private BaseCommand HandleCreateSubroutine(MathControlData _)
        {
            StringList keys = new StringList();
            foreach (StringPair pair in Parameters)
            {
                keys.Add(pair.Item1);
            }
            return new SubroutineCommand(keys);
        }
        /// <summary>
        /// Passes the points as StringPairs together with the X and Y sources and the file
        /// settings, whichever table mode is active.
        /// </summary>
        private BaseCommand HandleCreateTable(MathControlData _)
        {
            StringPairList outputs = new StringPairList();
            foreach (StringPair pair in Parameters)
            {
                outputs.Add(pair);
            }

            return new TableCommand(
                SelectedTaskName,
                VarX,
                VarExtraX,
                BaseCommand.GetVarTypeHelper(VarTypeX),
                VarY, VarExtraY,
                BaseCommand.GetVarTypeHelper(VarTypeY), UseTimeAsX, Interpolate,
                FileName, TableName, ReadTableFromFile, outputs, SelectedControlNumber, BaseCommand.GetOvrdTypeHelper(SelectedOverrideType)
                );
        }
        private BaseCommand HandleCreateTitle(MathControlData _)
        {
            // Packs the WPF color into the ARGB integer that TitleCommand keeps, reversing the
            // conversion in HandleSetTitle.
            var stepCommandColor = System.Drawing.Color.FromArgb(TitleColor.A, TitleColor.R, TitleColor.G, TitleColor.B);

            return new TitleCommand(Title, Underline, SelectedJustification, stepCommandColor.ToArgb(), FontSizeMultiplier, Bold, Italics);
        }
        private BaseCommand HandleCreateToggle(MathControlData mcd)
        {
            return new ToggleCommand(Var0, VarExtra0, BaseCommand.GetVarTypeHelper(VarType0), mcd, Timeout, SelectedControlNumber);
        }
        /// <summary>
        /// VERIFY takes SelectedLocalVariable rather than Var0, together with the expression data
        /// and the timeout.
        /// </summary>
        private BaseCommand HandleCreateVerify(MathControlData mcd)
        {
            return new VerifyCommand(
                SelectedLocalVariable,
                BaseCommand.GetErrorActionHelper(SelectedErrorAction), mcd, SelectedControlNumber, Timeout);
        }
        /// <summary>
        /// Passes Var0 with VarExtra0 as held, plus the three band numbers as text.
        /// </summary>
        private BaseCommand HandleCreateVerifyBand(MathControlData mcd)
        {
            return new VerifyBandCommand(
                Var0, VarExtra0,
                BaseCommand.GetVarTypeHelper(VarType0), mcd, Tolerance, Timeout, TimeBand,
                BaseCommand.GetErrorActionHelper(SelectedErrorAction), SelectedControlNumber);
        }

        /// <summary>
        /// Builds OutputCommand from the fields. On a validation error it asks whether to correct:
        /// yes sets tryAgain, no leaves it false, and either way success is false and OutputCommand
        /// is unchanged here. On success, the handler for SelectedTypeCommand sets OutputCommand.
        /// </summary>
        private void CreateOutputCommand(ref bool success, ref bool tryAgain)
        {
            // Fresh math data each time. PopulateMathControlData fills all six slots before
            // validation reads them.
            var mcd = new MathControlData(false, "");
            PopulateMathControlData(mcd);

            // Validation reads the populated math data, so population must come first.
            string VarErr = ValidateCommand(mcd);
            if (!String.IsNullOrEmpty(VarErr))
            {
                var mVm = ViewModelLocator.Main;
                // Without a main view model there is no prompt, and the changes count as
                // discarded.
                tryAgain = mVm?.ShowYesNoDialog("Command Error", VarErr + ". Press Yes to correct. Press no to discard changes.", DIALOG_ICON.Error) ?? false;
                success = false;
                return;
            }

            // Keys match CommandTypeList. BREAKLOOP, ELSE, ENDIF and ENDLOOP need no fields.
            var createCmdTable = new Dictionary<string, Func<MathControlData, BaseCommand>>
            {
                ["BREAKLOOP"] = mcd => new BreakLoopCommand(),
                ["DELETE_DLOGS"] = HandleCreateDeleteDlogs,
                ["CALL"] = HandleCreateCall,
                ["CHECKEVENT"] = HandleCreateCheckEvent,
                ["CHECK_TIME"] = HandleCreateCheckTime,
                ["CLEAR_SW"] = HandleCreateClearSw,
                ["COMMENT"] = HandleCreateComment,
                ["ELSE"] = mcd => new ElseCommand(),
                ["ELSEIF"] = HandleCreateElseIf,
                ["ENDIF"] = mcd => new EndifCommand(),
                ["ENDLOOP"] = mcd => new EndLoopCommand(),
                ["IF"] = HandleCreateIf,
                ["LOAD"] = HandleCreateLoad,
                ["LOCALVARIABLE"] = HandleCreateLocalVar,
                ["LOCKSTEP"] = HandleCreateLockStep,
                ["LOG"] = HandleCreateLog,
                ["LOOP"] = HandleCreateLoop,
                ["MODBUS_FORCE"] = HandleCreateModbusForce,
                ["MSGBOX"] = HandleCreateMsgBox,
                ["NETSIM"] = HandleCreateNetSim,
                ["REMOVETASK"] = HandleCreateRemoveTask,
                ["RUN"] = HandleCreateRun,
                ["SAVE"] = HandleCreateSave,
                ["SAVE_VALUE"] = HandleCreateSaveValue,
                ["SETVAR"] = HandleCreateSetVar,
                ["SETVAR_FILE"] = HandleCreateSetVarFile,
                ["SUBROUTINE"] = HandleCreateSubroutine,
                ["TABLE"] = HandleCreateTable,
                ["TITLE"] = HandleCreateTitle,
                ["TOGGLE"] = HandleCreateToggle,
                ["VERIFY"] = HandleCreateVerify,
                ["VERIFY_BAND"] = HandleCreateVerifyBand
            };

            // Every name in CommandTypeList has an entry, so a selection made from that list
            // always produces a command.
            if (createCmdTable.TryGetValue(SelectedTypeCommand, out var createFunction))
            {
                OutputCommand = createFunction(mcd);
            }

            success = true;
        }

        /// <summary>
        /// Copies the expression, its on/off flag and the six operands with their types into data.
        /// It trims label suffixes from GAP names and looks up each operand's extra data.
        /// </summary>
        private void PopulateMathControlData(MathControlData data)
        {
            data.CalculationString = MathCalculation;
            data.UseCalculation = UseMath;
            for (int i = 0; i < 6; i++)
            {
                data.ValueStringArray[i] = GetMathValue(i);
                data.ValueTypeStringArray[i] = GetMathValueType(i);
                // Names containing '<' are left whole.
                if (!data.ValueStringArray[i].Contains("<"))
                {
                    // For GAP names, the text from the last hyphen onward is cut together with the
                    // one character before it. 'FLOW_1 - Flow rate' has its last hyphen at index
                    // 7, so Substring(0, 6) leaves 'FLOW_1'.
                    if ((data.ValueTypeStringArray[i] == "GAP BLOCK") || (data.ValueTypeStringArray[i] == "GAP TUNABLE"))
                    {
                        if (data.ValueStringArray[i].LastIndexOf('-') > -1)
                        {
                            int n = data.ValueStringArray[i].LastIndexOf('-');
                            data.ValueStringArray[i] = data.ValueStringArray[i].Substring(0, n - 1);
                        }
                    }
                }
                // Extra data is looked up for every slot, including empty ones.
                data.ValueExtraArray[i] = ScriptData.Instance.GetSwitchExtraData(data.ValueStringArray[i], SelectedControlNumber, data.ValueTypeStringArray[i]);
            }
        }

        /// <summary>
        /// A control number must be an integer of at least 1, so empty text and '0' fail while '2'
        /// passes.
        /// </summary>
        private static bool IsNceNumberValid(string nceNumberString)
        {
            if (string.IsNullOrEmpty(nceNumberString))
            {
                return false;
            }

            int n = 1;
            if (BaseCommand.IsValidInteger(nceNumberString, ref n, false) && (n >= 1))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns empty string if all checks pass. Returns the error message if any check fails.
        /// </summary>
        string ValidateMathControl(MathControlData cntrl)
        {
            // With a calculation, the native validator's message is checked first. Then each of V1
            // to V6 named in the expression, ignoring case, needs an operand: for 'V1 + V3' with
            // MathVar3 empty, the error names V3. Without a calculation only slot 0 matters; it
            // needs text and a type other than the marker GetVariableType returns for unknown
            // names.
            if (cntrl.UseCalculation)
            {
                String CalcString = "";
                var success = VWF.NativeMethodAccessors.ValidateMathExpression(cntrl.CalculationString, ref CalcString);
                if (!String.IsNullOrEmpty(CalcString))
                {
                    return ("Error in calculation string: " + CalcString);
                }
                for (int i = 0; i < 6; i++)
                {
                    if (String.IsNullOrEmpty(GetMathValue(i)) && MathCalculation.Contains(string.Format("V{0}", i + 1), StringComparison.CurrentCultureIgnoreCase))
                    {
                        return string.Format("Value must be entered for V{0} because it is used in the equation", (i + 1));
                    }
                }
            }
            else
            {
                if (String.IsNullOrEmpty(cntrl.ValueStringArray[0]))
                {
                    return "Invalid Value entered";
                }
                if (cntrl.ValueTypeStringArray[0].Equals("???????", StringComparison.CurrentCultureIgnoreCase))
                {
                    return "Invalid Value Type entered";
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// The sub-script name must be present and pass AT_Utils.InvalidName, and every parameter
        /// needs a value; parameter names are not checked here.
        /// </summary>
        string ValidateCall()
        {
            if (String.IsNullOrEmpty(SelectedSubScript) || AT_Utils.InvalidName(SelectedSubScript))
            {
                return "Invalid Sub-Script Name";
            }


            foreach (StringPair pair in Parameters)
            {
                if (String.IsNullOrEmpty(pair.Item2))
                {
                    return "Invalid CALL parameter value";
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// CHECKEVENT needs a valid control, a task name and a valid expression, checked in that
        /// order.
        /// </summary>
        string ValidateCheckEvent(MathControlData mcd)
        {
            if (!IsNceNumberValid(SelectedControlNumber))
            {
                return "Invalid Control Node Number entered";
            }

            if (String.IsNullOrEmpty(SelectedTaskName))
            {
                return "Invalid Task Name entered";
            }

            string mathErr = ValidateMathControl(mcd);
            if (!String.IsNullOrEmpty(mathErr))
            {
                return mathErr;
            }

            return String.Empty;
        }

        /// <summary>
        /// CHECK_TIME needs a control variable that is neither a constant nor a local variable, a
        /// value that is a number or a boolean, and three non-negative numbers.
        /// </summary>
        string ValidateCheckTime()
        {
            if (!IsNceNumberValid(SelectedControlNumber))
            {
                return "Invalid Control Node Number entered";
            }

            if (String.IsNullOrEmpty(Var0))
            {
                return "Invalid Variable Name entered";
            }

            if (String.IsNullOrEmpty(VarType0))
            {
                return "Invalid Variable Name Type entered";
            }

            if (VarType0 == "CONSTANT" || VarType0 == "LOCAL VARIABLE")
            {
                return "Invalid Variable Name Type entered";
            }

            if (!BaseCommand.IsValidDoubleOrBoolean(Val0))
            {
                return "Invalid Value entered";
            }

            // d is reused by each of the three checks; each sign test looks only at the latest
            // parse.
            double d = 0.0;
            if (!BaseCommand.IsValidDouble(ValueTol, ref d))
            {
                return "Invalid Tolerance entered";
            }
            if (d < 0)
            {
                return "Invalid Tolerance entered";
            }

            if (!BaseCommand.IsValidDouble(DeltaT, ref d))
            {
                return "Invalid Delta t entered";
            }
            if (d < 0)
            {
                return "Invalid Delta t entered";
            }

            if (!BaseCommand.IsValidDouble(DeltaTTol, ref d))
            {
                return "Invalid Tolerance for Delta t entered";
            }
            if (d < 0)
            {
                return "Invalid Tolerance for Delta t entered";
            }

            return String.Empty;
        }

        /// <summary>
        /// ALL clears without a variable, so only VAR checks Var0 and its switch type. The type
        /// comparison here is case-sensitive.
        /// </summary>
        string ValidateClearSw()
        {
            if (!IsNceNumberValid(SelectedControlNumber))
            {
                return "Invalid Control Node Number entered";
            }

            if (SelectedClearOperation.Equals("VAR", StringComparison.CurrentCultureIgnoreCase))
            {
                if (String.IsNullOrEmpty(Var0))
                {
                    return "Invalid Variable Name entered";
                }

                if (!VarType0.Equals("INPUT SWITCH") &&
                    !VarType0.Equals("OUTPUT SWITCH") &&
                    !VarType0.Equals("XREFIN SWITCH") &&
                    !VarType0.Equals("XREFOUT SWITCH"))
                {
                    return "Variable Name is not a switch";
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Shared by IF and ELSEIF: a valid control number followed by the expression checks.
        /// </summary>
        string ValidateIf(MathControlData mcd)
        {
            if (!IsNceNumberValid(SelectedControlNumber))
            {
                return "Invalid Control Node Number entered";
            }

            string mathErr = ValidateMathControl(mcd);
            if (!String.IsNullOrEmpty(mathErr))
            {
                return mathErr;
            }

            return String.Empty;
        }

        /// <summary>
        /// Shared by LOAD and SAVE. The name may not contain a slash or a backslash. If it has
        /// '&lt;' followed later by '&gt;', it passes with no length check, so '&lt;RUN&gt;_snap'
        /// is accepted at any length; otherwise it may have at most 89 characters.
        /// </summary>
        string ValidateLoadSave()
        {
            if (String.IsNullOrEmpty(FileName) || FileName.Contains("/") || FileName.Contains("\\"))
            {
                return "Invalid Snapshot Name entered";
            }
            var openIndex = FileName.IndexOf("<");
            var closeIndex = FileName.LastIndexOf(">");
            if ((openIndex > -1) && (closeIndex > -1) && (closeIndex > openIndex))
            {
                return string.Empty;
            }

            if (FileName.Length > 89)
            {
                return string.Format("Name greater than {0}", 89);
            }

            return String.Empty;
        }

        /// <summary>
        /// FILE needs only a file name. SINGLE needs a variable, a value, and no angle brackets in
        /// SelectedLocalVariable.
        /// </summary>
        string ValidateLocalVar()
        {
            if (SelectedLocalVarType.Equals("FILE"))
            {
                if (String.IsNullOrEmpty(FileName))
                {
                    return "Empty File Name";
                }
            }
            else
            {
                if (String.IsNullOrEmpty(Var0))
                {
                    return "Invalid Local Variable entered";
                }

                if (SelectedLocalVariable.Contains("<") || SelectedLocalVariable.Contains(">"))
                {
                    return "The Local Variable name cannot have a '<' or '>' character.";
                }

                if (String.IsNullOrEmpty(Val0))
                {
                    return "Invalid Value entered";
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// A loop operation that is neither COLLECTION nor INTEGER passes unchecked.
        /// </summary>
        string ValidateLoop()
        {
            if (SelectedLoopOperation == "COLLECTION")
            {
                if (String.IsNullOrEmpty(UniqueName))
                {
                    return "Invalid Unique Name entered";
                }
            }
            else if (SelectedLoopOperation == "INTEGER")
            {
                if (String.IsNullOrEmpty(IteratorName))
                {
                    return "Invalid Iterator name entered";
                }
                // n is only a parse target; the three values are not compared with each other.
                int n = 0;
                if (!BaseCommand.IsValidInteger(Begin, ref n))
                {
                    return "Invalid Begin Value. Must be an integer.";
                }

                if (!BaseCommand.IsValidInteger(End, ref n))
                {
                    return "Invalid End Value. Must be an integer.";
                }

                if (!BaseCommand.IsValidInteger(Increment, ref n))
                {
                    return "Invalid Increment Value. Must be an integer.";
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// VAR requires a control number, a variable and its type; any other operation requires a
        /// message.
        /// </summary>
        string ValidateLog()
        {
            if (SelectedLogOperation.Equals("VAR", StringComparison.CurrentCultureIgnoreCase))
            {
                if (!IsNceNumberValid(SelectedControlNumber))
                {
                    return "Invalid Control Node Number entered";
                }

                if (String.IsNullOrEmpty(Var0))
                {
                    return "Invalid Variable Name entered";
                }

                if (String.IsNullOrEmpty(VarType0))
                {
                    return "Invalid Variable Name Type entered";
                }
            }
            else
            {
                if (String.IsNullOrEmpty(Message))
                {
                    return "Invalid Message entered";
                }
            }

            return String.Empty;
        }

        string ValidateMsgBox()
        {
            if (String.IsNullOrEmpty(Message))
            {
                return "Invalid Message entered";
            }

            return String.Empty;
        }

        /// <summary>
        /// With ExitForce set, only the control number and the block name are checked.
        /// </summary>
        string ValidateModbusForce(MathControlData mcd)
        {
            if (!IsNceNumberValid(SelectedControlNumber))
            {
                return "Invalid Control Node Number entered";
            }

            if (String.IsNullOrEmpty(SelectedModbusName))
            {
                return "Must enter the name of a modbus block";
            }

            if (!ExitForce)
            {
                if (SelectedModbusName.Equals("ALL_COMMS", StringComparison.CurrentCultureIgnoreCase))
                {
                    return "ALL_COMMS is not valid unless exiting force mode";
                }

                int n = 1;
                if (!BaseCommand.IsValidInteger(RepeatNumber, ref n))
                {
                    return "Must enter a valid repeat number";
                }

                string mathErr = ValidateMathControl(mcd);
                if (!String.IsNullOrEmpty(mathErr))
                {
                    return mathErr;
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Lists the NETSIM operations that require a valid control number; every other operation
        /// skips that check.
        /// </summary>
        bool NeedCENumberValidated()
        {
            return ((SelectedCEOperation.Equals("COMMUNICATIONS", StringComparison.CurrentCultureIgnoreCase)) ||
                (SelectedCEOperation.Equals("DELETE EE", StringComparison.CurrentCultureIgnoreCase)) ||
                (SelectedCEOperation.Equals("DATA LOG", StringComparison.CurrentCultureIgnoreCase)) ||
                (SelectedCEOperation.Equals("OVERRIDE RANGE", StringComparison.CurrentCultureIgnoreCase)) ||
                (SelectedCEOperation.Equals("SET IP", StringComparison.CurrentCultureIgnoreCase)) ||
                (SelectedCEOperation.Equals("SAVE TUNABLES", StringComparison.CurrentCultureIgnoreCase)));
        }

        /// <summary>
        /// IP1 is mandatory; IP2 to IP6 are optional but must be valid when present.
        /// </summary>
        string HandleSelectedSetIPs()
        {
            if (!BaseCommand.IsValidIP(IP1))
            {
                return "IP 1 is not a valid IP";
            }

            if (!String.IsNullOrEmpty(IP2) && !BaseCommand.IsValidIP(IP2))
            {
                return "IP 2 is not a valid IP";
            }

            if (!String.IsNullOrEmpty(IP3) && !BaseCommand.IsValidIP(IP3))
            {
                return "IP 3 is not a valid IP";
            }

            if (!String.IsNullOrEmpty(IP4) && !BaseCommand.IsValidIP(IP4))
            {
                return "IP 4 is not a valid IP";
            }

            if (!String.IsNullOrEmpty(IP5) && !BaseCommand.IsValidIP(IP5))
            {
                return "IP 5 is not a valid IP";
            }

            if (!String.IsNullOrEmpty(IP6) && !BaseCommand.IsValidIP(IP6))
            {
                return "IP 6 is not a valid IP";
            }

            return String.Empty;
        }

        /// <summary>
        /// CONFIGURE checks the file name and that the log rate is an integer; START checks only
        /// the file name; STOP needs neither.
        /// </summary>
        string HandleSelectedDatLog()
        {
            if (SelectedDataLogCommand.Equals("CONFIGURE", StringComparison.CurrentCultureIgnoreCase))
            {
                int n = 1;
                if (String.IsNullOrEmpty(FileName))
                {
                    return "Configuration File Name cannot be blank";
                }

                if (AT_Utils.InvalidName(FileName, false))
                {
                    return "Configuration File Name has invalid characters";
                }

                if (String.IsNullOrEmpty(SelectedMSOption))
                {
                    return "Configuration Log Rate cannot be blank";
                }

                if (!BaseCommand.IsValidInteger(SelectedMSOption, ref n))
                {
                    return "Configuration Log Rate is not valid";
                }
            }
            else if (SelectedDataLogCommand.Equals("START", StringComparison.CurrentCultureIgnoreCase))
            {
                if (String.IsNullOrEmpty(FileName))
                {
                    return "Datalog File Name cannot be blank";
                }

                if (AT_Utils.InvalidName(FileName, false))
                {
                    return "Datalog File Name has invalid characters";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Checks run in order: the control number when required, a comms channel for
        /// COMMUNICATIONS, then input specific to the operation. The first failure is returned.
        /// </summary>
        string ValidateNetSim()
        {
            if (NeedCENumberValidated() && !IsNceNumberValid(SelectedControlNumber))
            {
                return "Invalid Control Node Number entered";
            }

            if (SelectedCEOperation.Equals("COMMUNICATIONS", StringComparison.CurrentCultureIgnoreCase) &&
                String.IsNullOrEmpty(SelectedAllComms))
            {
                return "Invalid Communications Channel";
            }

            if (SelectedCEOperation.Equals("SET IP", StringComparison.CurrentCultureIgnoreCase))
            {
                string temp = HandleSelectedSetIPs();
                if (!String.IsNullOrEmpty(temp))
                {
                    return temp;
                }
            }
            else if (SelectedCEOperation.Equals("OTD TO CSV", StringComparison.CurrentCultureIgnoreCase) ||
                SelectedCEOperation.Equals("TMD TO OTD", StringComparison.CurrentCultureIgnoreCase) ||
                SelectedCEOperation.Equals("READ_TC", StringComparison.CurrentCultureIgnoreCase))
            {
                if (String.IsNullOrEmpty(FileName))
                {
                    return "Invalid File Name";
                }
            }
            else if (SelectedCEOperation.Equals("DATA LOG", StringComparison.CurrentCultureIgnoreCase))
            {
                string temp = HandleSelectedDatLog();
                if (!string.IsNullOrEmpty(temp))
                {
                    return temp;
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// With RemoveAll set, both checks are skipped and the step always passes.
        /// </summary>
        string ValidateRemoveTask()
        {
            if (!RemoveAll && !IsNceNumberValid(SelectedControlNumber))
            {
                return "Invalid Control Node Number entered";
            }

            if (!RemoveAll && String.IsNullOrEmpty(SelectedTaskName))
            {
                return "Invalid task name";
            }

            return String.Empty;
        }

        /// <summary>
        /// The time must parse as a number and be zero or more.
        /// </summary>
        string ValidateRun()
        {
            double d = 0.0;
            if (!BaseCommand.IsValidDouble(Time, ref d))
            {
                return "Invalid Time entered";
            }
            if (d < 0)
            {
                return "Invalid Time entered";
            }

            return String.Empty;
        }

        /// <summary>
        /// MODEL TIME needs only the variable name. CONTROL VARIABLE also needs the control and the
        /// expression. USER INPUT needs a prompt.
        /// </summary>
        string ValidateSaveValue(MathControlData mcd)
        {
            if (String.IsNullOrEmpty(SelectedLocalVariable))
            {
                return "Invalid Local Variable entered";
            }

            if (SelectedValueToSave.Equals("CONTROL VARIABLE", StringComparison.CurrentCultureIgnoreCase))
            {
                if (!IsNceNumberValid(SelectedControlNumber))
                {
                    return "Invalid Control Node Number entered";
                }
                string mathErr = ValidateMathControl(mcd);
                if (!String.IsNullOrEmpty(mathErr))
                {
                    return mathErr;
                }
            }
            else if (SelectedValueToSave.Equals("USER INPUT", StringComparison.CurrentCultureIgnoreCase))
            {
                if (String.IsNullOrEmpty(UserPrompt))
                {
                    return "Invalid User Prompt entered";
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// The BIAS rule is tested before the variable is known to be non-empty, so an empty
        /// VarType0 combined with BIAS fails with the BIAS message.
        /// </summary>
        string ValidateSetVar(MathControlData mcd)
        {
            if (!IsNceNumberValid(SelectedControlNumber))
            {
                return "Invalid Control Node Number entered";
            }

            if (!VarType0.Equals("INPUT SWITCH", StringComparison.CurrentCultureIgnoreCase) &&
                !VarType0.Equals("OUTPUT SWITCH", StringComparison.CurrentCultureIgnoreCase) &&
                !VarType0.Equals("XREFIN SWITCH", StringComparison.CurrentCultureIgnoreCase) &&
                !VarType0.Equals("XREFOUT SWITCH", StringComparison.CurrentCultureIgnoreCase) &&
                SelectedOverrideType.Equals("BIAS", StringComparison.CurrentCultureIgnoreCase))
            {
                return "BIAS override type only allowed with Input/Output switches";
            }

            if (String.IsNullOrEmpty(Var0))
            {
                return "Invalid Variable Name entered";
            }

            if (String.IsNullOrEmpty(VarType0))
            {
                return "Invalid Variable Name Type entered";
            }

            string mathErr = ValidateMathControl(mcd);
            if (!String.IsNullOrEmpty(mathErr))
            {
                return mathErr;
            }

            return String.Empty;
        }

        /// <summary>
        /// The file name must be present and contain only characters that AT_Utils.InvalidName
        /// accepts.
        /// </summary>
        string ValidateSetVarFile()
        {
            if (String.IsNullOrEmpty(FileName) || AT_Utils.InvalidName(FileName, false))
            {
                return "Invalid File Name entered";
            }

            return String.Empty;
        }

        /// <summary>
        /// Parameter names must be unique, compared case-sensitively, so 'A' and 'a' both pass.
        /// </summary>
        string ValidateSubroutine()
        {
            List<string> strs = new List<string>();
            foreach (StringPair pair in Parameters)
            {
                if (strs.Contains(pair.Item1))
                {
                    return "Duplicate parameter name";
                }

                strs.Add(pair.Item1);
            }

            return String.Empty;
        }

        /// <summary>
        /// Order of checks: control number, the BIAS rule on Y, task name, X unless time is used,
        /// then file or inline data, then Y.
        /// </summary>
        string ValidateTable()
        {
            if (!IsNceNumberValid(SelectedControlNumber))
            {
                return "Invalid Control Node Number entered";
            }

            if (!VarTypeY.Equals("INPUT SWITCH", StringComparison.CurrentCultureIgnoreCase) &&
                !VarTypeY.Equals("OUTPUT SWITCH", StringComparison.CurrentCultureIgnoreCase) &&
                !VarTypeY.Equals("XREFIN SWITCH", StringComparison.CurrentCultureIgnoreCase) &&
                !VarTypeY.Equals("XREFOUT SWITCH", StringComparison.CurrentCultureIgnoreCase) &&
                SelectedOverrideType.Equals("BIAS", StringComparison.CurrentCultureIgnoreCase))
            {
                return "BIAS override type only allowed with Input/Output switches";
            }

            if (String.IsNullOrEmpty(SelectedTaskName))
            {
                return "Invalid Unique Name entered";
            }

            if (!UseTimeAsX)
            {
                if (String.IsNullOrEmpty(VarX))
                {
                    return "Invalid X value";
                }

                if (String.IsNullOrEmpty(VarTypeX))
                {
                    return "Invalid X value type";
                }
            }

            if (ReadTableFromFile)
            {
                if (String.IsNullOrEmpty(FileName))
                {
                    return "Empty File Name for the table";
                }

                if (AT_Utils.InvalidName(FileName, false))
                {
                    return "File Name has invalid characters";
                }

                if (String.IsNullOrEmpty(TableName))
                {
                    return "Empty Table Name";
                }

                if (AT_Utils.InvalidName(TableName, false))
                {
                    return "Table Name has invalid characters";
                }
            }
            else
            {
                if (Parameters.Count < 1)
                {
                    return "Bad Table Data";
                }

                StringPairList dependents = new StringPairList();
                foreach (StringPair pair in Parameters)
                {
                    dependents.Add(pair);
                }

                // A nonzero result is reported as the bad point number; zero passes.
                var index = TableCommand.ValidateTableData( dependents);
                if (index != 0)
                {
                    return string.Format("Bad table data for point number {0}", index);
                }
            }

            if (String.IsNullOrEmpty(VarY))
            {
                return "Invalid Y value";
            }

            if (String.IsNullOrEmpty(VarTypeY))
            {
                return "Invalid Y value type";
            }

            return String.Empty;
        }

        /// <summary>
        /// The font multiplier must be a number above zero.
        /// </summary>
        string ValidateTitle()
        {
            double d = 0.0;
            if (!BaseCommand.IsValidDouble(FontSizeMultiplier, ref d))
            {
                return "Invalid font size multiplier entered";
            }
            if (d <= 0)
            {
                return "Invalid font size multiplier entered";
            }

            return String.Empty;
        }

        /// <summary>
        /// Checks control, the BIAS rule, variable, type, a non-negative duration and then the
        /// expression, returning the first failure.
        /// </summary>
        string ValidateToggle(MathControlData mcd)
        {
            if (!IsNceNumberValid(SelectedControlNumber))
            {
                return "Invalid Control Node Number entered";
            }

            if (!VarType0.Equals("INPUT SWITCH", StringComparison.CurrentCultureIgnoreCase) &&
                !VarType0.Equals("OUTPUT SWITCH", StringComparison.CurrentCultureIgnoreCase) &&
                !VarType0.Equals("XREFIN SWITCH", StringComparison.CurrentCultureIgnoreCase) &&
                !VarType0.Equals("XREFOUT SWITCH", StringComparison.CurrentCultureIgnoreCase) &&
                SelectedOverrideType.Equals("BIAS", StringComparison.CurrentCultureIgnoreCase))
            {
                return "BIAS override type only allowed with Input/Output switches";
            }

            if (String.IsNullOrEmpty(Var0))
            {
                return "Invalid Variable Name entered";
            }

            if (String.IsNullOrEmpty(VarType0))
            {
                return "Invalid Variable Name Type entered";
            }

            double d = 0.0;
            if (!BaseCommand.IsValidDouble(Timeout, ref d))
            {
                return "Invalid Duration entered";
            }
            if (d < 0)
            {
                return "Invalid Duration entered";
            }

            string mathErr = ValidateMathControl(mcd);
            if (!String.IsNullOrEmpty(mathErr))
            {
                return mathErr;
            }

            return String.Empty;
        }

        /// <summary>
        /// VERIFY needs a valid control, a non-negative timeout and a valid expression.
        /// </summary>
        string ValidateVerify(MathControlData mcd)
        {
            if (!IsNceNumberValid(SelectedControlNumber))
            {
                return "Invalid Control Node Number entered";
            }

            double d = 0.0;
            if (!BaseCommand.IsValidDouble(Timeout, ref d))
            {
                return "Invalid Timeout entered";
            }

            if (d < 0)
            {
                return "Invalid Timeout entered";
            }

            string mathErr = ValidateMathControl(mcd);
            if (!String.IsNullOrEmpty(mathErr))
            {
                return mathErr;
            }

            return String.Empty;
        }

        /// <summary>
        /// Tolerance, timeout and time band must each be non-negative numbers, and the expression
        /// must validate.
        /// </summary>
        string ValidateVerifyBand(MathControlData mcd)
        {
            if (!IsNceNumberValid(SelectedControlNumber))
            {
                return "Invalid Control Node Number entered";
            }

            if (String.IsNullOrEmpty(Var0))
            {
                return "Invalid Variable Name entered";
            }

            if (String.IsNullOrEmpty(VarType0))
            {
                return "Invalid Variable Name Type entered";
            }

            double d = 0.0;
            if (!BaseCommand.IsValidDouble(Tolerance, ref d))
            {
                return "Invalid Tolerance entered";
            }
            if (d < 0)
            {
                return "Invalid Tolerance entered";
            }

            if (!BaseCommand.IsValidDouble(Timeout, ref d))
            {
                return "Invalid Timeout entered";
            }
            if (d < 0)
            {
                return "Invalid Timeout entered";
            }

            if (!BaseCommand.IsValidDouble(TimeBand, ref d))
            {
                return "Invalid Timeband entered";
            }
            if (d < 0)
            {
                return "Invalid Timeband entered";
            }

            string mathErr = ValidateMathControl(mcd);
            if (!String.IsNullOrEmpty(mathErr))
            {
                return mathErr;
            }

            return String.Empty;
        }

        /// <summary>
        /// Routes to the validator for the selected type. Types that need no checks map to an empty
        /// string, and a name missing from the table also passes.
        /// </summary>
        string ValidateCommand(MathControlData mcd)
        {
            //Simplest of if-else if tests are replaced by lookup dictionary. remaining are ones that have code bigger than a single result
            if (String.IsNullOrEmpty(SelectedTypeCommand))
            {
                return "No Command selected";
            }

            string errorStr = string.Empty;

            // Dictionary to handle validation replacing if-else cascades
            var operations = new Dictionary<string, Func<MathControlData, string>>
            {
                ["BREAKLOOP"] = d => string.Empty,
                ["CALL"] = e => ValidateCall(),
                ["CHECKEVENT"] = ValidateCheckEvent,
                ["CHECK_TIME"] = g => ValidateCheckTime(),
                ["DELETE_DLOGS"] = i => string.Empty,
                ["CLEAR_SW"] = n => ValidateClearSw(),
                ["COMMENT"] = p => string.Empty,
                ["ELSE"] = r => string.Empty,
                ["ELSEIF"] = ValidateIf,
                ["ENDIF"] = s => string.Empty,
                ["ENDLOOP"] = t=> string.Empty,
                ["IF"] = ValidateIf,
                ["LOAD"] = x => ValidateLoadSave(),
                ["LOCALVARIABLE"] = y => ValidateLocalVar(),
                ["LOCKSTEP"] = ae => string.Empty,
                ["LOG"] = ao => ValidateLog(),
                ["LOOP"] = _ => ValidateLoop(),
                ["MODBUS_FORCE"] = ValidateModbusForce,
                ["MSGBOX"] = _ => ValidateMsgBox(),
                ["NETSIM"] = _ => ValidateNetSim(),
                ["REMOVETASK"] = _ => ValidateRemoveTask(),
                ["RUN"] = _ => ValidateRun(),
                ["SAVE"] = _ => ValidateLoadSave(),
                ["SAVE_VALUE"] = ValidateSaveValue,
                ["SETVAR"] = ValidateSetVar,
                ["SETVAR_FILE"] = _ => ValidateSetVarFile(),
                ["SUBROUTINE"] = _ => ValidateSubroutine(),
                ["TABLE"] = _ => ValidateTable(),
                ["TITLE"] = _ => ValidateTitle(),
                ["TOGGLE"] = ValidateToggle,
                ["VERIFY"] = ValidateVerify,
                ["VERIFY_BAND"] = ValidateVerifyBand
            };
            // Each validator returns the first error text it finds, or an empty string when the
            // step passes.
            if (operations.TryGetValue(SelectedTypeCommand, out var func)) errorStr = func(mcd);

            return errorStr;
        }

        /// <summary>
        /// Rebuilds Parameters in the order of sl, keeping the values of names already present and
        /// giving new names an empty value; names absent from sl are dropped. For {A=1, B=2} and sl
        /// [B, C] the result is {B=2, C=''}. A null sl empties the list.
        /// </summary>
        void FillParamsFromVector(StringList sl)
        {
            // Old values are gathered first, because Parameters is cleared before it is refilled.
            List<StringPair> oldPairs = new();

            if (sl != null)
            {
                foreach (string vName in sl)
                {
                    string vValue = String.Empty;
                    foreach (StringPair pair in Parameters)
                    {
                        if (pair.Item1 == vName)
                        {
                            vValue = pair.Item2;
                            break;
                        }
                    }
                    oldPairs.Add(new StringPair(vName, vValue));
                }
            }

            Parameters.Clear();
            foreach (StringPair pair in oldPairs)
            {
                _parameters.Add(new StringPair(pair.Item1, pair.Item2));
            }
        }

        /// <summary>
        /// Classifies a typed name, checking in order: local variable in angle brackets, numeric or
        /// boolean constant, GAP tunable, GAP output, then the four switch lists. The first match
        /// wins, and no match gives '???????'. Each Allow flag turns its stage off when false.
        /// </summary>
        public string GetVariableType(string varName, int controlNumber, bool AllowGAPTunables, bool AllowGAPOutputs,
            bool AllowSwitches, bool AllowConstants, bool AllowLocals)
        {
            // Returns the unknown marker when the selected control has no GAP names or the name is
            // null.
            if (VariableListsGAP.Count == 0 || varName == null)
            {
                return ("???????");
            }
            // ScriptData lists are indexed by controlNumber - 1, so control 1 reads index 0.
            int ctrlIndex = controlNumber - 1;
            // The trimmed, cleaned name is used for the local and numeric tests; the T/F text test
            // and the list searches below use varName as given.
            string vName = AT_Utils.RemoveExtraGapChars(varName.Trim());
            string testName = vName;
            var lvm = LocalVariableManager.Instance;
            if (AllowLocals)
            {
                // Removes the first '<' and then the first '>', so '<COUNT>' is looked up as
                // 'COUNT'.
                if (testName.Contains("<") && testName.Contains(">"))
                {
                    // Remove the angle brackets and check. This allows us to have all special variable names
                    // enclosed in angle brackets.
                    int index = testName.IndexOf("<");
                    testName = testName.Remove(index, 1);
                    index = testName.IndexOf(">");
                    testName = testName.Remove(index, 1);
                    if (lvm.IsVariableKnown(testName))
                    {
                        return ("LOCAL VARIABLE");
                    }
                }
            }

            if (AllowConstants)
            {
                double d;
                // '3.5' and '-2' count as constants, and so do T, F, True and False in any case.
                bool isDouble = double.TryParse(vName, out d);
                if (isDouble)
                {
                    return ("CONSTANT");
                }
                else if ((string.Equals(varName, "T", StringComparison.CurrentCultureIgnoreCase)) ||
                         (string.Equals(varName, "F", StringComparison.CurrentCultureIgnoreCase)) ||
                         (string.Equals(varName, "True", StringComparison.CurrentCultureIgnoreCase)) ||
                         (string.Equals(varName, "False", StringComparison.CurrentCultureIgnoreCase)))
                {
                    return ("CONSTANT");
                }
            }

            // A name in the tunable list is reported as GAP TUNABLE only when outputs are not
            // allowed; with outputs allowed it is reported as GAP BLOCK.
            if (AllowGAPOutputs | AllowGAPTunables)
            {
                if (ScriptData.Instance.VariableListsGAPTune[ctrlIndex].ToList().Contains(varName, StringComparer.OrdinalIgnoreCase))
                {
                    if (!AllowGAPOutputs)
                    {
                        return ("GAP TUNABLE");
                    }
                    else
                    {
                        return ("GAP BLOCK");
                    }
                }
            }

            if (AllowGAPOutputs)
            {
                if (ScriptData.Instance.VariableListsGAP[ctrlIndex].ToList().Contains(varName, StringComparer.OrdinalIgnoreCase))
                {
                    return ("GAP BLOCK");
                }
            }

            // The input, output, XREFIN and XREFOUT switch lists are searched in that order,
            // ignoring case.
            if (AllowSwitches)
            {
                if (ScriptData.Instance.VariableListsInSw[ctrlIndex].ToList().Contains(varName, StringComparer.OrdinalIgnoreCase))
                {
                    return ("INPUT SWITCH");
                }
                else if (ScriptData.Instance.VariableListsOutSw[ctrlIndex].ToList().Contains(varName, StringComparer.OrdinalIgnoreCase))
                {
                    return ("OUTPUT SWITCH");
                }
                else if (ScriptData.Instance.VariableListsXrefInSw[ctrlIndex].ToList().Contains(varName, StringComparer.OrdinalIgnoreCase))
                {
                    return ("XREFIN SWITCH");
                }
                else if (ScriptData.Instance.VariableListsXrefOutSw[ctrlIndex].ToList().Contains(varName, StringComparer.OrdinalIgnoreCase))
                {
                    return ("XREFOUT SWITCH");
                }
            }

            return ("???????");
        }

        #endregion private

        #region Events

        /// <summary>
        /// Invoked with true by Next and with false by Previous, after OutputCommand has been
        /// settled.
        /// </summary>
        public Action<bool> MoveNextPrevious { get; set; }

        /// <summary>
        /// Opens the selected sub-script's XML file from the project scripts folder through the AT
        /// view model, then closes this dialog with a false result; nothing is saved.
        /// </summary>
        void BranchCommand_Execute()
        {
            String SubScriptPath = Config.Instance.ProjectScriptLocation;
            ATViewModel AtVM = ViewModelLocator.AT;
            if (AtVM is null)
            {
                return;
            }
            // The path is built from the scripts folder and the sub-script name with .xml
            // appended.
            var OpenFileString = AT_Utils.GetFullPath(Config.Instance.ProjectScriptLocation, SelectedSubScript + ".xml");
            AtVM.OpenFileCommand.Execute(OpenFileString);
            ResetDialog();
        }

        bool BranchCommand_CanExecute()
        {
            return (!String.IsNullOrEmpty(SelectedSubScript));
        }

        /// <summary>
        /// Stores the chosen snapshot name without its folder or extension, so 'run1.nsi' becomes
        /// 'run1'.
        /// </summary>
        void SelectSnapshotCommand_Execute()
        {
            var WarnString = "Select snapshot filename from control debug folder";
            OpenFileDialogSettings settings = new()
            {
                DefaultExt = ".nsi",
                Title = WarnString,
                CheckFileExists = false,
                CheckPathExists = true,
                AddExtension = false,
                Filter = "Snapshot files (*.nsi*)|*.nsi*",
                FileName = string.Empty
            };

            bool? result = DialogService.ShowOpenFileDialog(this, settings);

            if (result == true)
            {
                // The extension is taken from the file name, and its last occurrence is cut off.
                FileInfo fi = new FileInfo(settings.SafeFileName);
                var ext = fi.Extension;
                var n = settings.SafeFileName.LastIndexOf(ext);
                if (n > -1)
                {
                    FileName = settings.SafeFileName.Remove(n);
                }
                else
                {
                    FileName = settings.SafeFileName;
                }
            }
        }

        /// <summary>
        /// CONFIGURE accepts any file, while the other data log commands filter for .tmd. Only the
        /// bare file name is kept, and there is no folder check.
        /// </summary>
        void SelectDLFileCommand_Execute()
        {
            string filter, title;
            if (SelectedDataLogCommand.Equals("CONFIGURE"))
            {
                filter = "Configuration files (*.*)|*.*";
                title = "Select configuration file";
            }
            else
            {
                filter = "Snapshot files (*.tmd*)|*.tmd*";
                title = "Select datalog file";
            }

            OpenFileDialogSettings settings = new()
            {
                Title = title,
                CheckFileExists = false,
                CheckPathExists = true,
                AddExtension = false,
                Filter = filter,
                FileName = string.Empty
            };

            bool? result = DialogService.ShowOpenFileDialog(this, settings);

            if (result == true)
            {
                FileName = settings.SafeFileName;
            }
        }

        /// <summary>
        /// When FileName names an existing file, the picker starts in that file's folder; the name
        /// is prefilled either way. Only files in the project scripts folder are accepted, and the
        /// bare name is stored.
        /// </summary>
        void SelectVarFileCommand_Execute()
        {
            var config = Config.Instance;
            OpenFileDialogSettings settings = new()
            {
                CheckFileExists = false,
                CheckPathExists = true,
                AddExtension = false,
                Title = "Select Variable File",
                Filter = "Variable files (*.GapCfg;*.txt;*.csv;*.ccc*)|*.GapCfg;*.txt;*.csv;*.ccc*|All files (*.*)|*.*",
                InitialDirectory = config.ProjectScriptLocation
            };

            if (!string.IsNullOrEmpty(FileName))
            {
                FileInfo fi = new FileInfo(FileName);
                if (fi.Exists)
                {
                    settings.InitialDirectory = fi.DirectoryName;
                }
                settings.FileName = fi.Name;
            }

            bool? result = DialogService.ShowOpenFileDialog(this, settings);

            if (result == true)
            {
                // Confirm that the user selected a file in current Project Scripts folder.
                // If the directory names do not match exactly, send an error message.
                FileInfo fi1 = new FileInfo(settings.FileName);
                FileInfo fi2 = new FileInfo(config.ProjectScriptLocation);
                // Compares FileInfo.DirectoryName of both paths, ignoring case; for the configured
                // location this is the folder part of that path.
                if (!fi1.DirectoryName.Equals(fi2.DirectoryName, StringComparison.CurrentCultureIgnoreCase))
                {
                    ViewModelLocator.Main?.ShowOkDialog("Error", "File must be in the current Project Scripts folder. \nFile not selected.", DIALOG_ICON.Error);
                }
                else
                {
                    FileName = settings.SafeFileName;
                }
            }
        }

        /// <summary>
        /// Strips the extension, then applies the same scripts-folder test, so 'vars.csv' is stored
        /// as 'vars'.
        /// </summary>
        void SelectLocalVarFileCommand_Execute()
        {
            var config = Config.Instance;
            OpenFileDialogSettings settings = new()
            {
                Title = "Select Local Variable File from current Project Scripts folder",
                InitialDirectory = config.ProjectScriptLocation,
                CheckFileExists = false,
                CheckPathExists = true,
                AddExtension = false,
                Filter = "Variable Files (*.csv;*.int;*.scd)|*.csv;*.int;*.scd",
                FileName = FileName
            };

            bool? result = DialogService.ShowOpenFileDialog(this, settings);

            if (result == true)
            {
                // The result may have the string followed by the ext (no decimal), so remove possible extension
                string tempName = string.Empty;
                FileInfo fi = new FileInfo(settings.SafeFileName);
                var ext = fi.Extension;
                var n = settings.SafeFileName.LastIndexOf(ext);
                if (n > -1)
                {
                    tempName = settings.SafeFileName.Remove(n);
                }
                else
                {
                    tempName = settings.SafeFileName;
                }
                // The folder test uses the full chosen path, while the stored value is the
                // stripped name.
                FileInfo fi1 = new FileInfo(settings.FileName);
                FileInfo fi2 = new FileInfo(config.ProjectScriptLocation);
                if (!fi1.DirectoryName.Equals(fi2.DirectoryName, StringComparison.CurrentCultureIgnoreCase))
                {
                    ViewModelLocator.Main?.ShowOkDialog("Error", "File must be in the current Project Scripts folder. \nFile not selected.", DIALOG_ICON.Error);
                }
                else
                {
                    FileName = tempName;
                }
            }
        }

        /// <summary>
        /// Unlike the other pickers, this one requires the tunable file to exist.
        /// </summary>
        void SelectTCFileCommand_Execute()
        {
            var config = Config.Instance;
            OpenFileDialogSettings settings = new()
            {
                Title = "Select Tunable File",
                InitialDirectory = config.ProjectScriptLocation,
                CheckFileExists = true,
                CheckPathExists = true,
                AddExtension = false,
                Filter = "Tunable files (*.tc*)|*.tc*",
                FileName = FileName,
            };

            bool? result = DialogService.ShowOpenFileDialog(this, settings);

            if (result == true)
            {
                // Confirm that the user selected a file in current Project Scripts folder.
                // If the directory names do not match exactly, send an error message.
                FileInfo fi1 = new FileInfo(settings.FileName);
                FileInfo fi2 = new FileInfo(config.ProjectScriptLocation);
                if (!fi1.DirectoryName.Equals(fi2.DirectoryName, StringComparison.CurrentCultureIgnoreCase))
                {
                    ViewModelLocator.Main?.ShowOkDialog("Error", "File must be in the current Project Scripts folder. \nFile not selected.", DIALOG_ICON.Error);
                }
                else
                {
                    FileName = settings.SafeFileName;
                }
            }
        }

        /// <summary>
        /// The filter follows the operation: .otd for OTD TO CSV and .tmd otherwise.
        /// </summary>
        void SelectFileConvertCommand_Execute()
        {
            var config = Config.Instance;
            OpenFileDialogSettings settings = new()
            {
                Title = "Select File To Convert",
                InitialDirectory = config.ProjectScriptLocation,
                CheckFileExists = false,
                CheckPathExists = true,
                AddExtension = false,
                Filter = ".tmd files (*.tmd)|*.tmd",
                FileName = FileName
            };

            if (SelectedCEOperation.Equals("OTD TO CSV"))
            {
                settings.Filter = ".otd files (*.otd)|*.otd";
            }

            bool? result = DialogService.ShowOpenFileDialog(this, settings);

            if (result == true)
            {
                // Confirm that the user selected a file in current Project Scripts folder.
                // If the directory names do not match exactly, send an error message.
                FileInfo fi1 = new FileInfo(settings.FileName);
                FileInfo fi2 = new FileInfo(config.ProjectScriptLocation);
                if (!fi1.DirectoryName.Equals(fi2.DirectoryName, StringComparison.CurrentCultureIgnoreCase))
                {
                    ViewModelLocator.Main?.ShowOkDialog("Error", "File must be in the current Project Scripts folder. \nFile not selected.", DIALOG_ICON.Error);
                }
                else
                {
                    FileName = settings.SafeFileName;
                }
            }
        }

        /// <summary>
        /// Fills UniqueName rather than FileName, for a COLLECTION loop.
        /// </summary>
        void SelectCollectionFileCommand_Execute()
        {
            var config = Config.Instance;
            OpenFileDialogSettings settings = new()
            {
                Title = "Select Collections File from current Project Scripts folder",
                InitialDirectory = config.ProjectScriptLocation,
                CheckFileExists = false,
                CheckPathExists = true,
                AddExtension = false,
                Filter = "Variable File (*.csv;*.tc)|*.csv;*.tc",
                FileName = UniqueName
            };

            bool? result = DialogService.ShowOpenFileDialog(this, settings);

            if (result == true)
            {
                // Confirm that the user selected a file in current Project Scripts folder.
                // If the directory names do not match exactly, send an error message.
                FileInfo fi1 = new FileInfo(settings.FileName);
                FileInfo fi2 = new FileInfo(config.ProjectScriptLocation);
                if (!fi1.DirectoryName.Equals(fi2.DirectoryName, StringComparison.CurrentCultureIgnoreCase))
                {
                    ViewModelLocator.Main?.ShowOkDialog("Error", "File must be in the current Project Scripts folder. \nFile not selected.", DIALOG_ICON.Error);
                }
                else
                {
                    UniqueName = settings.SafeFileName;
                }
            }
        }

        void SelectTableFileCommand_Execute()
        {
            var config = Config.Instance;
            var title = "Select Table File from current Project Scripts folder";
            OpenFileDialogSettings settings = new()
            {
                Title = title,
                InitialDirectory = config.ProjectScriptLocation,
                CheckFileExists = false,
                CheckPathExists = true,
                AddExtension = false,
                Filter = "Table files (*.txt;*.def)|*.txt;*.def|All files (*.*)|*.*",
                FileName = FileName
            };

            bool? result = DialogService.ShowOpenFileDialog(this, settings);

            if (result == true)
            {
                // Confirm that the user selected a file in current Project Scripts folder.
                // If the directory names do not match exactly, send an error message.
                FileInfo fi1 = new FileInfo(settings.FileName);
                FileInfo fi2 = new FileInfo(config.ProjectScriptLocation);
                if (!fi1.DirectoryName.Equals(fi2.DirectoryName, StringComparison.CurrentCultureIgnoreCase))
                {
                    ViewModelLocator.Main?.ShowOkDialog("Error", "File must be in the current Project Scripts folder. \nFile not selected.", DIALOG_ICON.Error);
                }
                else
                {
                    FileName = settings.SafeFileName;
                }
            }
        }

        /// <summary>
        /// Uses the Windows Forms color dialog and copies its four channels into a WPF color.
        /// </summary>
        void SelectColorCommand_Execute()
        {
            System.Windows.Forms.ColorDialog dlg = new System.Windows.Forms.ColorDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                TitleColor = Color.FromArgb(dlg.Color.A, dlg.Color.R, dlg.Color.G, dlg.Color.B);
            }
        }

        /// <summary>
        /// Sets the selector limits for the main variable according to the step type, then writes
        /// the result back.
        /// </summary>
        void SelectV0Command_Execute()
        {
            Boolean onlyTunables = false;
            Boolean onlySwitches = false;
            Boolean allowConstants = false;
            Boolean allowLocalVariables = false;

            // CLEAR_SW passes onlySwitches, TOGGLE passes onlyTunables, SETVAR adds local
            // variables to that, and VERIFY_BAND opens constants and locals. Every other type uses
            // the defaults.
            switch (SelectedTypeCommand)
            {
                case "CLEAR_SW":
                    onlySwitches = true;
                    break;
                case "VERIFY_BAND":
                    allowConstants = true;
                    allowLocalVariables = true;
                    break;
                case "TOGGLE":
                    onlyTunables = true;
                    break;
                case "SETVAR":
                    onlyTunables = true;
                    allowLocalVariables = true;
                    break;
            }

            string varname = Var0;
            string tType = VarType0;
            SelectVar(ref varname, ref tType, onlyTunables, onlySwitches, allowConstants, allowLocalVariables);
            // Var0 is set first, and its setter guesses a type; VarType0 is set next so the
            // selector's type wins.
            Var0 = varname;
            VarType0 = tType;
        }

        /// <summary>
        /// V1 to V6 allow constants and local variables; the same pattern repeats for each slot
        /// below.
        /// </summary>
        void SelectV1Command_Execute()
        {
            string varname1 = MathVar1;
            string tType1 = MathVarType1;
            SelectVar(ref varname1, ref tType1, false, false, true, true);
            MathVar1 = varname1;
            MathVarType1 = tType1;
        }

        void SelectV2Command_Execute()
        {
            string varname1 = MathVar2;
            string tType1 = MathVarType2;
            SelectVar(ref varname1, ref tType1, false, false, true, true);
            MathVar2 = varname1;
            MathVarType2 = tType1;
        }

        void SelectV3Command_Execute()
        {
            string varname1 = MathVar3;
            string tType1 = MathVarType3;
            SelectVar(ref varname1, ref tType1, false, false, true, true);
            MathVar3 = varname1;
            MathVarType3 = tType1;
        }

        void SelectV4Command_Execute()
        {
            string varname1 = MathVar4;
            string tType1 = MathVarType4;
            SelectVar(ref varname1, ref tType1, false, false, true, true);
            MathVar4 = varname1;
            MathVarType4 = tType1;
        }

        void SelectV5Command_Execute()
        {
            string varname1 = MathVar5;
            string tType1 = MathVarType5;
            SelectVar(ref varname1, ref tType1, false, false, true, true);
            MathVar5 = varname1;
            MathVarType5 = tType1;
        }

        void SelectV6Command_Execute()
        {
            string varname1 = MathVar6;
            string tType1 = MathVarType6;
            SelectVar(ref varname1, ref tType1, false, false, true, true);
            MathVar6 = varname1;
            MathVarType6 = tType1;
        }

        /// <summary>
        /// X allows neither constants nor locals.
        /// </summary>
        void SelectXCommand_Execute()
        {
            string varname1 = VarX;
            string tType1 = VarTypeX;
            SelectVar(ref varname1, ref tType1, false, false, false, false);
            VarX = varname1;
            VarTypeX = tType1;
        }

        /// <summary>
        /// Y is limited by onlyTunables.
        /// </summary>
        void SelectYCommand_Execute()
        {
            string varname1 = VarY;
            string tType1 = VarTypeY;
            SelectVar(ref varname1, ref tType1, true, false, false, false);
            VarY = varname1;
            VarTypeY = tType1;
        }

        /// <summary>
        /// True replaces VarX with a fixed description text; false copies MathVar1. When
        /// HandleSetTable calls this, MathVar1 has just been set from the table's first value slot.
        /// </summary>
        void UseTimeAsXCommand_Execute(bool isChecked)
        {
            if (isChecked)
            {
                VarX = "Delta time from when this command starts";
            }
            else
            {
                VarX = MathVar1;
            }
        }

        /// <summary>
        /// Runs the native check on MathCalculation alone and reports its message or 'Passed!'; no
        /// operand checks happen here.
        /// </summary>
        void ValidateCalculation_Execute()
        {
            string calcError = string.Empty;
            VWF.NativeMethodAccessors.ValidateMathExpression(MathCalculation, ref calcError);
            MainViewModel mainVM = ViewModelLocator.Main;
            if (!string.IsNullOrEmpty(calcError))
            {
                mainVM?.ShowOkDialog("Validation Status", calcError, DIALOG_ICON.Error);
            }
            else
            {
                mainVM?.ShowOkDialog("Validation Status", "Passed!", DIALOG_ICON.Info);
            }
        }

        /// <summary>
        /// New rows start as NEW_VAR with the value 0; ValidateSubroutine catches duplicate names
        /// for SUBROUTINE.
        /// </summary>
        void AddParameter_Execute()
        {
            Parameters.Add(new StringPair("NEW_VAR", "0"));
        }

        /// <summary>
        /// Removes the last row; an empty list is left alone.
        /// </summary>
        void RemoveParameter_Execute()
        {
            if (Parameters.Count > 0)
            {
                Parameters.RemoveAt(Parameters.Count - 1);
            }
        }

        /// <summary>
        /// Closes with true when the command was built, or when the user chose to discard, in which
        /// case OutputCommand is the unchanged StepCommand. Choosing to correct keeps the dialog
        /// open.
        /// </summary>
        void OkCommand_Execute()
        {
            bool success = false;
            bool tryAgain = false;

            CreateOutputCommand(ref success, ref tryAgain);
            if (success || !tryAgain)
            {
                if (!success)
                {
                    OutputCommand = StepCommand;
                }
                DialogResult = true;
            }


        }

        /// <summary>
        /// Finds the control node for ControlNumber and asks the main view model to jump to the GAP
        /// named in the TextBox that the context menu was opened on.
        /// </summary>
        void GoToGAPCommand_Execute(object contextMenu)
        {
            // If there is no node for the control, there is nothing to show.
            NodeItem nItem = MainViewModel.GetNode((uint)ControlNumber);
            if (nItem is null)
            {
                return;
            }
            if (contextMenu != null)
            {
                if (contextMenu is ContextMenu conMenu)
                {
                    if (conMenu.PlacementTarget is TextBox conbox)
                    {
                        ViewModelLocator.Main?.GoToGap(nItem, conbox.Text);
                    }
                }
            }
        }

        bool GoToGAPCommand_CanExecute(object gapVar)
        {
            return ViewModelLocator.MainTree.Project is not null;
        }

        void ShowHelpCommand_Execute()
        {
            MainViewModel mainVM = ViewModelLocator.Main;
            if (mainVM?.ShowHelpHtmlCommand.CanExecute("AT Script Editing.html") == true)
            {
                mainVM.ShowHelpHtmlCommand.Execute("AT Script Editing.html");
            }
        }

        /// <summary>
        /// Has the same three outcomes as OK but moves to the previous step. Choosing to correct
        /// sets OutputCommand to null and stays on this step.
        /// </summary>
        void PreviousCommand_Execute()
        {
            var success = false;
            var tryAgain = false;

            CreateOutputCommand(ref success, ref tryAgain);
            if (success)
            {
                MoveNextPrevious?.Invoke(false);
            }
            else
            {
                if (!tryAgain)
                {
                    OutputCommand = StepCommand;
                    MoveNextPrevious?.Invoke(false);
                }
                else
                {
                    OutputCommand = null;
                }
            }
        }

        /// <summary>
        /// Mirrors PreviousCommand_Execute but moves forward, passing true.
        /// </summary>
        void NextCommand_Execute()
        {
            var success = false;
            var tryAgain = false;

            CreateOutputCommand(ref success, ref tryAgain);
            if (success)
            {
                MoveNextPrevious?.Invoke(true);
            }
            else
            {
                if (!tryAgain)
                {
                    OutputCommand = StepCommand;
                    MoveNextPrevious?.Invoke(true);
                }
                else
                {
                    OutputCommand = null;
                }
            }
        }

        RelayCommand _branchCommand;
        BaseCommand _stepCommand;
        /// <summary>
        /// Caches written by the list getters; each read replaces the cached value.
        /// </summary>
        ObservableCollection<string> _variableListsGAP = new ObservableCollection<string>();
        ObservableCollection<string> _variableListsGAPTune = new ObservableCollection<string>();
        ObservableCollection<string> _variableListsInSw = new ObservableCollection<string>();
        ObservableCollection<string> _variableListsOutSw = new ObservableCollection<string>();
        ObservableCollection<string> _variableListsXrefInSw = new ObservableCollection<string>();
        ObservableCollection<string> _variableListsXrefOutSw = new ObservableCollection<string>();
        /// <summary>
        /// Readonly, so every handler refills the same instance.
        /// </summary>
        readonly ObservableCollection<StringPair> _parameters = new ObservableCollection<StringPair>();
        readonly ObservableCollection<string> _subScripts = new ObservableCollection<string>();
        /// <summary>
        /// Starts empty, so BranchCommand cannot run until a sub-script is chosen.
        /// </summary>
        string _selectedSubScript = String.Empty;
        readonly ObservableCollection<string> _valueToSaves = new ObservableCollection<string>();
        string _selectedValueToSave = String.Empty;
        string _userPrompt = String.Empty;
        string _okToolTip = "Press to save changes";
        string _windowTitle = "Edit AT Command";
        bool _IsLocked;
        string _begin = "0";
        string _end = "10";
        string _iteratorName = "LOOPER";
        string _Increment = "1";
        bool _inOverrideMode;
        bool _upButtonEnabled;
        bool _downButtonEnabled;
        bool _useTimeAsX;
        bool _readTableFromFile;
        bool _interpolate;
        bool _italics;
        bool _bold;
        bool _underline;
        bool _enabled;
        bool _useFile;
        Color _titleColor;
        bool _removeAll;
        bool _overwriteExistingDL;
        bool _dLTimeZero;
        bool _dLNoCat;
        bool _dLNoField;
        bool _dLOnlyComment;
        bool _loadSwitches;
        bool _inLockStepMode;
        bool _inBackToFutureMode;
        bool _exitForce;
        bool _useMath;
        bool _editEnabled;

        /// <summary>
        /// Starts on SETVAR with a matching SetVarEdit view, without running the SETVAR handler.
        /// </summary>
        string _selectedTypeCommand = "SETVAR";

        string _selectedCEOperation = String.Empty;

        FrameworkElement _editView = new SetVarEdit();
        /// <summary>
        /// Matches the BACK TO THE FUTURE default that the constructor selects.
        /// </summary>
        FrameworkElement _editNetsimView = new NetsimBTFEdit();

        string _fileName = String.Empty;
        string _tableName = String.Empty;
        string _time = String.Empty;
        string _message = String.Empty;
        string _title = String.Empty;
        string _val0 = String.Empty;
        string _Var0 = String.Empty;
        string _varType0 = String.Empty;
        string _VarExtra0 = String.Empty;
        string _varX = String.Empty;
        string _varTypeX = String.Empty;
        string _VarExtraX = String.Empty;
        string _VarY = String.Empty;
        string _varTypeY = String.Empty;
        string _VarExtraY = String.Empty;
        string _mathVar1 = String.Empty;
        string _mathVarType1 = String.Empty;
        string _mathVarExtra1 = String.Empty;
        string _mathVar2 = String.Empty;
        string _mathVarType2 = String.Empty;
        string _mathVarExtra2 = String.Empty;
        string _mathVar3 = String.Empty;
        string _mathVarType3 = String.Empty;
        string _mathVarExtra3 = String.Empty;
        string _mathVar4 = String.Empty;
        string _mathVarType4 = String.Empty;
        string _mathVarExtra4 = String.Empty;
        string _mathVar5 = String.Empty;
        string _mathVarType5 = String.Empty;
        string _mathVarExtra5 = String.Empty;
        string _mathVar6 = String.Empty;
        string _mathVarType6 = String.Empty;
        string _mathVarExtra6 = String.Empty;
        string _mathCalculation = String.Empty;
        string _mathTitle = String.Empty;
        ObservableCollection<string> _controlNumbers = new ObservableCollection<string>();
        /// <summary>
        /// Parses to control 1.
        /// </summary>
        string _selectedControlNumber = "1";
        readonly ObservableCollection<string> _Justifications = new ObservableCollection<string>();
        /// <summary>
        /// Replaced by CENTER in the constructor; SelectedOverrideType is likewise replaced by
        /// OVERRIDE.
        /// </summary>
        string _selectedJustification = "1";
        readonly ObservableCollection<string> _overrideTypes = new ObservableCollection<string>();
        string _selectedOverrideType = "1";
        string _fontSizeMultiplier = "1.0";
        readonly ObservableCollection<string> _cEOperations = new ObservableCollection<string>();
        readonly ObservableCollection<string> _dataLogCommands = new ObservableCollection<string>();
        string _selectedDataLogCommand = String.Empty;
        readonly ObservableCollection<string> _mSOptions = new ObservableCollection<string>();
        string _selectedMSOption = String.Empty;
        ObservableCollection<string> _variableListsAllComms = new ObservableCollection<string>();
        string _SelectedAllComms = String.Empty;
        ObservableCollection<string> _variableListsModbus = new ObservableCollection<string>();
        string _selectedModbusName = String.Empty;
        readonly ObservableCollection<string> _modbusTypes = new ObservableCollection<string>();
        string _selectedModbusType = String.Empty;
        readonly ObservableCollection<string> _StartStops = new ObservableCollection<string>();
        string _selectedStartStop = String.Empty;
        readonly ObservableCollection<string> _localVariables = new ObservableCollection<string>();
        string _selectedLocalVariable = String.Empty;
        string _uniqueName = String.Empty;
        readonly ObservableCollection<string> _taskNames = new ObservableCollection<string>();
        string _selectedTaskName = String.Empty;
        string _Timeout = String.Empty;
        string _Tolerance = String.Empty;
        string _TimeBand = String.Empty;
        string _repeatNumber = String.Empty;
        readonly ObservableCollection<string> _ErrorActions = new ObservableCollection<string>();
        string _selectedErrorAction = "STOPALL";
        readonly ObservableCollection<string> _clearOperations = new ObservableCollection<string>();
        string _selectedClearOperation = "VAR";
        readonly ObservableCollection<string> _logOperations = new ObservableCollection<string>();
        /// <summary>
        /// This initial value and the loop, run speed and local variable type values below are
        /// overwritten in the constructor.
        /// </summary>
        string _selectedLogOperation = "VAR";
        readonly ObservableCollection<string> _loopOperations = new ObservableCollection<string>();
        string _selectedLoopOperation = "VAR";
        readonly ObservableCollection<string> _RunSpeeds = new ObservableCollection<string>();
        string _selectedRunSpeed = "VAR";
        readonly ObservableCollection<string> _localVarTypes = new ObservableCollection<string>();
        string _selectedLocalVarType = "VAR";
        readonly ObservableCollection<string> _variableListsLV = new ObservableCollection<string>();
        string _valueTol = String.Empty;
        string _deltaT = String.Empty;
        string _DeltaTTol = String.Empty;
        string _comment = String.Empty;
        string _selectedMsgBoxType = "YESNO";
        readonly ObservableCollection<string> _MsgBoxTypes = new ObservableCollection<string>();
        string _IP1 = String.Empty;
        string _IP2 = String.Empty;
        string _IP3 = String.Empty;
        string _IP4 = String.Empty;
        string _IP5 = String.Empty;
        string _IP6 = String.Empty;
        string _IP7 = String.Empty;
        string _IP8 = String.Empty;
        #endregion

        #region command declarations

        RelayCommand<object> _goToGAPCommand;
        RelayCommand _okCommand;
        RelayCommand _ShowHelpCommand;
        RelayCommand _PreviousCommand;
        RelayCommand _nextCommand;
        RelayCommand _SelectSnapshotCommand;
        RelayCommand _SelectDLFileCommand;
        RelayCommand _SelectVarFileCommand;
        RelayCommand _selectLocalVarFileCommand;
        RelayCommand _selectTCFileCommand;
        RelayCommand _selectFileConvertCommand;
        RelayCommand _selectCollectionFileCommand;
        RelayCommand _selectTableFileCommand;
        RelayCommand _selectColorCommand;
        RelayCommand _selectV0Command;
        RelayCommand _selectV1Command;
        RelayCommand _selectV2Command;
        RelayCommand _selectV3Command;
        RelayCommand _selectV4Command;
        RelayCommand _selectV5Command;
        RelayCommand _selectV6Command;
        RelayCommand _selectXCommand;
        RelayCommand _selectYCommand;
        RelayCommand<bool> _useTimeAsXCommand;
        RelayCommand _validateCalculation;
        RelayCommand _AddParameter;
        RelayCommand _RemoveParameter;
        /// <summary>
        /// new Nullable&lt;bool&gt;() is null, the same state that Init restores.
        /// </summary>
        bool? dialogResult = new Nullable<bool>();

        #endregion command declarations
    }
}
