// Stands in for the native engine wrapper vwfLib/VWF: its enums, constants and small types.
// Where the parts name one value differently, the names share one enum member value.
using System;
using System.Collections.Generic;
using System.IO;

namespace VWF
{
    public enum RET_CODE
    {
        NOT_CONNECTED = -1,
        Ok = 0, RC_OK = 0, SUCCESS = 0, OK = 0,
        NotOnLoadOrRunOrExitMode = 1, RC_NOT_VALID_WHEN_RUNNING = 1,
        NotOnLoadMode = 2, RC_NOT_VALID_WHEN_LOADING = 2,
        NotOnExitMode = 3, RC_NOT_VALID_WHEN_STOPPING = 3,
        NotOnRunMode = 4, RC_NOT_VALID_WHEN_INITIALIZED = 4,
        StatusNotInit = 5, RC_CMD_NOT_VALID_BEFORE_INITIALIZE = 5,
        StatusNotClosed = 6, RC_NOT_VALID_WHEN_ALREADY_INITIALIZED = 6,
        MissingArgument = 7, RC_PARM_MISSING = 7,
        InvalidValue = 8, RC_PARM_INVALID = 8,
        NotInitailized = 9, RC_NOT_VALID_WHEN_NOT_LOADED = 9, PROJECT_NOT_LOADED = 9,
        NotOpen = 10, RC_NOT_VALID_WHEN_NO_PROJECT_IS_OPEN = 10,
        Fail = 11, RC_NOT_SUCCESSFUL = 11,
        ErrOldNetsimExists = 12, RC_NETSIM_EXE_RUNNING = 12,
        ErrCeHung = 13, RC_SIMULATION_HUNG = 13,
        ErrOldCeExists = 14, RC_CONFIGEDITOR_EXE_RUNNING = 14,
        NotRunning = 15, RC_PROJECT_NOT_STARTED = 15,
        InvalidProjectIndex = 16, RC_PROJECT_INDEX_INVALID = 16,
    }

    /// <summary>
    /// Engine status; Running covers both run and freeze (pause) mode, see GetRunState.
    /// The AT_* / At* names are the AutoTest status kept in the same enum.
    /// </summary>
    public enum NveStatus
    {
        NOT_CONNECTED = -2,
        CANNOT_CONNECT = -1,
        None = 0, PROJ_DISCONNECTED = 0, NOT_INITIALIZED = 0, Unknown = 0,
        Closed = 1, PROJ_INITIALIZED = 1, INITIALIZING = 1, Initialized = 1,
        Off = 2, PROJ_HUSHED = 2, LOADED = 2, NVS_STOPPED = 2,
        Loading = 3,
        Running = 4, PROJ_RUNNING = 4, RUNNING = 4, AT_STATUS_RUNNING = 4,
        Paused = 5, PROJ_PAUSED = 5, AtPaused = 5,
        AtIdle = 6, AT_NOT_RUNNING = 6, AT_STATUS_NOT_RUNNING = 6, SR_READY = 6,
        Finished = 7, AT_STATUS_FINISHED = 7,
        nveftLoadingFailed = 8,
    }

    /// <summary>
    /// Log levels, numbered as the log file writes them; the parts' names for one level share its value.
    /// </summary>
    public enum EnLogLevel
    {
        NONE = 0, EN_LOG_INVALID = 0,
        ALWAYS_LOG = 1, edbglvlFATAL = 1, EN_LOG_FATAL = 1, Fatal = 1,
        FATAL = 2, edbglvlCRITICAL = 2, EN_LOG_CRITICAL = 2, Critical = 2,
        ERROR = 3, LLEVEL_ERROR = 3, edbglvlERROR = 3, EN_LOG_ERROR = 3, Error = 3, error = 3,
        WARNING = 4, LLEVEL_WARNING = 4, edbglvlWARN = 4, EN_LOG_WARN = 4, WARN = 4, Warn = 4, Warning = 4,
        NOTICE = 5, LLEVEL_NOTICE = 5, edbglvlNOTICE = 5, EN_LOG_NOTICE = 5, NORMAL = 5,
        INFO = 6, LLEVEL_INFO = 6, edbglvlINFO = 6, EN_LOG_INFO = 6, Info = 6, Information = 6,
        VERBOSE = 7, LLEVEL_VERBOSE = 7, edbglvlVERBOSE = 7, EN_LOG_TRACE = 7, nLOG_VERBOSE = 7,
        EN_LOG_DEBUG = 8, Debug = 8, edbglvlSEVERE = 8,
        Debug1 = 9, Debug2 = 10, Debug3 = 11, Assert = 12, Exception = 13,
    }

    public enum EnLogType
    {
        LTYPE_APPLICATION = 0,
        LTYPE_CONTROLLER = 1,
        msg = 2,
        AppLog = 3,
        TestLog = 4,
        RecLog = 5,
        LOGTYPE_USER = 6,
    }

    public enum EnControlVar { NOT_SET = 0, GAP, SWIN, SWOUT, XREFIN, XREFOUT }

    public enum EnPortType { PORT_UNK = 0, PORT_MODBUS, PORT_MBMSTER, PORT_MBSLAVE, PORT_SERVLNK, PORT_OPCUA, PORT_EGD, PORT_LL, PORT_USER, PORT_ERR }

    public enum EnSnapICType { Save, Restore }

    public enum DBINDEX { NVESTATUS, ATSTATUS }

    public static class VwfMsg
    {
        /// <summary>
        /// Node states the engine reports besides the node server's own (NdMsg.EStatus).
        /// </summary>
        public enum EStatus { CE_UNLOADED, CE_RELOADED, DYN_IO_LOADED }
    }

    /// <summary>
    /// One line of the log as the log views list it.
    /// </summary>
    public class LogItem
    {
        public LogItem(string time, EnLogType type, EnLogLevel level, string message)
        {
            Time = time;
            Type = type;
            Level = level;
            Message = message;
        }

        public LogItem(string time, EnLogType type, EnLogLevel level, string message, string nodeName) : this(time, type, level, message)
        {
            NodeName = nodeName;
        }

        /// <summary>
        /// The level of a log line given as the engine's number.
        /// </summary>
        public static EnLogLevel GetLevel(int level) => (EnLogLevel)level;

        public string NodeName { get; set; }
        public string Time { get; set; }
        public EnLogType Type { get; set; }
        public EnLogLevel Level { get; set; }
        public string Message { get; set; }
    }

    public struct VwfNodeInfo
    {
        public uint Nid;
        public string NodeName;
        public string Description;
        public string CfgFile;
    }

    public static class NetsimDataConst
    {
        public const string NVEPRJEXT = "nveprj";
        public const string NVENODEEXT = "nvenode";
        public const string GAPDLLEXT = "dll";
        public const string CONFIGEXT = "xcfg";
        public const string AUTOPROJECTFOLDER = "AutoProject";
        public const string IOAUTOGENERATED = "IO_AutoGenerated";
        public const string XREFAUTOGENERATED = "XREF_AutoGenerated";
        public const EnLogLevel NVELOGLEVEL = EnLogLevel.INFO;
    }

    public static class NveDataConst
    {
        /// <summary>
        /// The engine's data folder (log, settings); the nveAppData environment variable moves it.
        /// </summary>
        public static readonly string NveAppDataLocation = Environment.GetEnvironmentVariable("nveAppData")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "nVe");
    }

    public static class ProjectStatus
    {
        public static readonly Dictionary<NveStatus, string> StatusDictionary = new Dictionary<NveStatus, string>
        {
            { NveStatus.NOT_CONNECTED, "Not connected" },
            { NveStatus.CANNOT_CONNECT, "Cannot connect" },
            { NveStatus.None, "Not initialized" },
            { NveStatus.Closed, "No project open" },
            { NveStatus.Off, "Project loaded" },
            { NveStatus.Loading, "Project loading" },
            { NveStatus.Running, "Project running" },
            { NveStatus.Paused, "Paused" },
            { NveStatus.AtIdle, "AT not running" },
            { NveStatus.Finished, "AT finished" },
            { NveStatus.nveftLoadingFailed, "Loading failed" },
        };
    }

    /// <summary>
    /// Engine-wide settings.
    /// </summary>
    public static class VWF
    {
        /// <summary>
        /// Milliseconds between the engine's status updates.
        /// </summary>
        public static int UpdateFrequency { get; set; } = 100;
    }
}

namespace VWF.VWF_Common
{
    /// <summary>
    /// Node types; the parts' names for one kind of node share its value.
    /// </summary>
    public enum EvwNodeType
    {
        VWF_UNKNOWN_NODE = -1, NONE = -1,
        VWF_GAP_NODE = 1, GAPCUSTOM = 1, GAP_NODE = 1, vwNT_Gap = 1, vwnmGAP = 1, vwfGap = 1, EN_GAP_TYPE = 1, NODE_GAP = 1,
        GAP = 1, Gap = 1, EvwNTObtanixGap = 1,
        VWF_USERCONTROL_NODE = 2, evwUserControlNode = 2, vwNT_Control = 2, vwnmUserCtrNode = 2, vwfUc = 2, EN_USER_CONTROL = 2,
        EvwNTUserControlNode = 2, evnUSERDEFINED = 2, NODE_USER = 2, CONTROL = 2,
        VWF_EGD_NODE = 3, eEGDCONTROL = 3, vwNT_Control_EGD = 3, vwnmEgdControlNode = 3, vwfEgd = 3, EN_EGD_CONTROL = 3,
        EvwNTEgdControlNode = 3, evnEGDCONTROL = 3,
        AT_NODE = 4,
        GAP_NODE_ONLY = 5,
        VWF_FULL_MODEL_NODE = 10, vwnmFullModelNode = 10, MODEL = 10,
        VWF_CUSTOMMODEL_NODE = 11, CUSTOM = 11, evnMODELEDITOR = 11,
        VWF_OBTANIXMODEL_NODE = 12, evwObtanixNode = 12, vwNT_Model_Embedded = 12, vwnmObtanixModel = 12, EvwNTObtanixModel = 12,
        evnOBTANIX = 12,
        VWF_EXTERNALMODEL_NODE = 13, EXCUSTOM = 13, vwNT_Model_OS = 13, vwnmExternalModelNode = 13, vwfExecutable = 13,
        EvwNTExternalNode = 13, evnEXTERNAL_MODEL = 13,
        VWF_MOKU_EGD_MODEL_NODE = 14, VE_TYPE_EVWB = 14, vwNT_Model_EGD = 14, vwnmEgdModelNode = 14, vwfEgdModel = 14,
        EN_EGD_MODEL_TYPE = 14, EvwNTEgdModel = 14, evnEGDMODEL = 14,
        VWF_MODEL_CLIENT_NODE = 20,
        vwnmMmsCtrlNode = 21, vwfWoodHAL = 22, EN_WW_TYPE = 23, EN_CONSTRAINT_TYPE = 24, NODE_XREF = 25,
        NT_UCN_VED = 30, NT_UCN_VEDFBD, NT_UCN_COM, NT_UCN_VEDENG, NT_UCN_VEDTNG, NT_UCN_VEDCNG,
        BaremetalNode = 40, DockerNode, ENTClient, ENTUnknown, EvwFonts, Io, MasterNuf, NETSIM, NETWORK_REAL, NONSIM, Node, RtlabApp,
    }

    /// <summary>
    /// Run speed; the engine scales model time by the factor of each step. The values are those
    /// obveMex's run-speed list sends (Quarter 1 to Full Speed 8).
    /// </summary>
    public enum CESpeed
    {
        CES_QUARTER = 1,
        CES_REAL_TIME = 2, CE_REAL_TIME = 2, ceRealTimeHi = 2,
        CES_2X = 3,
        CES_3X = 4,
        CES_4X = 5,
        CES_6X = 6,
        CES_8X = 7,
        CES_FULL_SPEED = 8, MaxFull = 8,
        CE_160MSEC = 160,
    }

    public enum LicenseLevel
    {
        None = 0, NotLicensed = 0,
        Basic = 1, CE_LIC_LIMITED = 1,
        Nve = 2, CE_LIC_GAPONLY = 2,
        Pro = 3, CE_LIC_FULL = 3,
        CE_LIC_SF = 4,
    }

    public enum EvmReturnCodes
    {
        EVMSUCCESS = 0,
        ERRVMCFGISMISSING = 1,
        ERRDLLREQNEWEXT = 2,
        ERRVMFAIL = 3,
    }

    public enum ATRunMode { AT_DISABLED = 0, AT_LEGACY = 1, Legacy = 1, AT_TARGET_NET = 2, AT_ModeAT = 2 }

    public enum CfgType { PortSettingsChg = 1, ChkBrkPntActive, ChkBrkPntDisAct, ModbusForcesActive, ModbusForcesDisable, VarUpdateRateChg }

    /// <summary>
    /// Keys of the node messages raised through vwfLibInterface.NodeMessageEvent.
    /// </summary>
    public enum CtrlMssg : uint
    {
        MsgKeyNodeConnected = 1,
        MsgKeyNodeShutdown,
        MsgStateChange,
        MsgKeyNewUpdateFrame,
        MsgKeyLoadComplete,
        MsgKeyPrjClosing,
        MsgKeyNodeGracefulShutdown,
        MsgKeyPrjClosed,
        MsgDynIOLoadComplete,
        MsgCeUnloadComplete,
        MsgCeReloadComplete,
        MsgDynIOBreakpointDisabled,
        MsgDynIOBreakpointHit,
    }
}
