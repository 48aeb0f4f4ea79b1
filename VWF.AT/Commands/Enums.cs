namespace VWF.AT.Commands
{
    public enum CommandId
    {
        CMD_NONE, CMD_COMMENT, CMD_TITLE, CMD_SETVAR, CMD_VERIFY,
        CMD_IF, CMD_ELSEIF, CMD_ELSE, CMD_ENDIF, CMD_LOOP, CMD_ENDLOOP, CMD_BREAKLOOP, CMD_CALL, CMD_SUBROUTINE,
        CMD_LOCALVARIABLE, CMD_SETVAR_FILE, CMD_SAVE_VALUE, CMD_TABLE, CMD_VERIFY_BAND, CMD_CHECK_TIME,
        CMD_CHECKEVENT, CMD_TOGGLE, CMD_LOCKSTEP, CMD_LOG, CMD_MSGBOX,
        CMD_RUN, CMD_LOAD, CMD_SAVE, CMD_CLEAR_SW, CMD_DELETE_DLOGS, CMD_REMOVETASK, CMD_MODBUS_FORCE, CMD_NETSIM,
        CMD_IMPORT_SNAPSHOT, CMD_SET_INTEGRATION_TIME_LATTICE
    }

    /// <summary>
    /// State of a step in the step list. BpSet is added to a state when the step has a breakpoint.
    /// </summary>
    public enum CommandState { None = 0, Next = 1, Running = 2, Passed = 3, Failed = 4, ErrorPause = 5, Breakpoint = 6, Unchanged = 7, BpSet = 16 }

    /// <summary>
    /// Kind of a value in a step. The variable selector names the same kinds GAPBASE, GAPTUNE,
    /// INTERNALSW, OUTPUTSW, XREFIN, XREFOUT and LOCALVAR.
    /// </summary>
    public enum VarTypes
    {
        CONSTANT, GAPBLOCK, GAPTUNABLE, INPUTSWITCH, OUTPUTSWITCH, XREFINSWITCH, XREFOUTSWITCH, LOCALSTRING,
        GAPBASE = GAPBLOCK, GAPTUNE = GAPTUNABLE, INTERNALSW = INPUTSWITCH, OUTPUTSW = OUTPUTSWITCH, XREFIN = XREFINSWITCH,
        XREFOUT = XREFOUTSWITCH, LOCALVAR = LOCALSTRING
    }

    /// <summary>
    /// What a failing step does: continue, warn and continue, stop this script, stop the whole run.
    /// </summary>
    public enum ErrorAction { CONT, WARN, STOP, STOPALL }

    public enum OvrdTypes { OVERRIDE, BIAS }

    public enum MsgBoxType { YESNO, OK }

    /// <summary>
    /// Outcome of executing one step.
    /// </summary>
    public enum ExecResult { Pass, Fail, Stop }
}
