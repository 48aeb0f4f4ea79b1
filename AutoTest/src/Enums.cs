namespace AutoTest
{
    /// <summary>
    /// Kind of node in the script tree. DIRECTORY, TEST and FILE are the older names of
    /// subFolder, script and protectedScript.
    /// </summary>
    public enum ScriptTreeNode
    {
        dummyRoot, parentFolder, subFolder, script, protectedScript,
        DIRECTORY = subFolder, TEST = script, FILE = protectedScript
    }

    /// <summary>
    /// The NETSIM (CE) operations of a NetsimControl; the last four take no parameters.
    /// </summary>
    public enum NETSIM_TYPE
    {
        COMMS_NETSIM, DATALOG_NETSIM, SAVETUNABLES, RESTORETUNABLES, READTC, OVERRIDERANGE,
        CHANGESPEED, SET_IP, XCP_TO_CSV, UIF_TO_CSV, INBACK_TO_THE_FUTURE, DELETE_EE, DELETE_SNAPSHOTS, PAUSE, RUN
    }

    /// <summary>
    /// What the window does when a command-line run finishes: nothing (None, the normal window),
    /// close the window (-rc) or exit (-re).
    /// </summary>
    public enum CloseWhenFinishedType { None = 0, CLOSE_WINDOW_NORMAL = None, Close = 1, Exit = 2 }

    /// <summary>
    /// A run asked for before communications were up.
    /// </summary>
    public enum RunStateEnum { NOT_RUNNING, INIT_RUN_LINE, RUN_TO_BREAKPOINT }

    public enum FileSaveOptions { NO_OPTION, SAVE_OPTION, DONT_SAVE_OPTION, CANCEL_OPTION, SAVE_AS_OPTION }

    public enum LoopType { Integer, Collection }

    /// <summary>
    /// State image indexes of a step row; they follow the key names of Form1's statusImages.
    /// </summary>
    public enum ListViewStatus
    {
        NORMAL_ITEM, SUCCESS_ITEM, ERROR_ITEM, ERROR_CONT_ITEM, WARNING_ITEM, IN_PROGRESS_ITEM, CURRENT_LINE_ITEM,
        DISABLED_ITEM, BREAKPOINT_ITEM, BP_SUCCESS_ITEM, BP_ERROR_ITEM, BP_ERROR_CONT_ITEM, BP_WARNING_ITEM,
        BP_IN_PROGRESS_ITEM, BP_CURRENT_LINE_ITEM
    }

    /// <summary>
    /// Which names ControlVarSelector.UpdateAutoCompleteString offers; the AC_ flags combine.
    /// </summary>
    [System.Flags]
    public enum AutoComplete
    {
        AC_VAR = 1, AC_STATE = 2, AC_REGISTER = 4, AC_SWITCH = 8, AC_LOCAL = 16,
        VAR_ACTUAL = AC_VAR, VARIABLE_NAMES = AC_VAR | AC_STATE | AC_REGISTER, GridValue = VARIABLE_NAMES | AC_LOCAL,
        StructVar = AC_VAR | AC_STATE, BITS = AC_SWITCH, ClsSw = AC_SWITCH,
        All = AC_VAR | AC_STATE | AC_REGISTER | AC_SWITCH | AC_LOCAL
    }

    /// <summary>
    /// Node types of the control engines; only GAP nodes are picked from the GAP tab.
    /// </summary>
    public enum CE_NODE_TYPE_ANY { CE_NODE_TYPE_NONE, CE_NODE_TYPE_GAP, CE_NODE_TYPE_PLC }

    public static class ControlData
    {
        /// <summary>
        /// Control types of a node's variables; the numbers fill Form1.m_ControlType's gaps.
        /// </summary>
        public enum CONTROL_TYPE
        {
            EMIT = 0, TUNABLE = 1, INPUT = 2, GENERAL = 3, ALARM = 4, LATCH = 5, SWITCH = 6, MESSAGE = 7, NAV = 8,
            ROUTE_ERROR = 9, CONNECT_NODE = 10, CARBUR_SETUP = 11, CARBSCHED = 12, VDT = 15, DRAG_UPDATE_DELAY = 16,
            PCF = 19, RUNdIR = 20, MCF = 21, XREFOUT = 22, XREFIN = 23, DRAG_TUNABLE = 26, GENERIC_COMM = 27,
            HASP_TOTE = 29, HASP_OP_DATA = 30, RUN_STATUS = 31
        }
    }

    public partial class Form1
    {
        /// <summary>
        /// Which run and edit buttons SetFormsRunAndEditBtnStates enables.
        /// </summary>
        public enum FormRunButtonsStatus { emptyScript, editAllowed, FIRST_BUTTON_ENA, RUNNING, PAUSED }
    }
}
