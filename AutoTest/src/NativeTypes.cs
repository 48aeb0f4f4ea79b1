using System;

// The native objects the form holds by pointer. Each is a small block of unmanaged memory
// (Module1.New, freed by Module1.delete) whose first field is a handle onto the one VWF.AT
// engine object it stands for; the other fields are the ones the form reads or writes directly.

namespace AutoTest
{
    /// <summary>
    /// Execution control of the running scripts: VWF.AT's ScriptRunner. m_totalRec and
    /// m_totalSent count AT messages received and sent, for the form's activity lights.
    /// </summary>
    public struct ScriptRunner
    {
        public IntPtr handle;
        public uint m_totalRec;
        public uint m_totalSent;
        public int m_runTestButtonIsStopClear;  // non-zero while the run button acts as Stop/Clear
        public int inTestMode;                  // non-zero while a script runs
        public int showStepToPrinter;
    }

    /// <summary>
    /// Configuration parameters: VWF.AT's Config.
    /// </summary>
    public struct ATConfig
    {
        public IntPtr handle;
        public int toolTips;
        public int lineViolationCount;
    }

    /// <summary>
    /// The run log: VWF.AT's Logger.
    /// </summary>
    public struct ATLogger
    {
        public IntPtr handle;
    }

    /// <summary>
    /// The scripts' local variables and task names: VWF.AT's LocalVariableManager.
    /// </summary>
    public struct LocalVariableManager
    {
        public IntPtr handle;
    }

    /// <summary>
    /// The list of changes that can be undone: a VWF.AT AtUndoRedoList.
    /// </summary>
    public struct UndoRedo
    {
        public IntPtr handle;
    }

    /// <summary>
    /// Most recently used script files: a list of full paths, newest first.
    /// </summary>
    public struct MRUList
    {
        public IntPtr handle;
        public int maxFiles;
    }

    /// <summary>
    /// The project folder's tree: a VWF.AT FolderItem.
    /// </summary>
    public struct FolderItem
    {
        public IntPtr handle;
    }

    /// <summary>
    /// A lock shared between the form and the run thread.
    /// </summary>
    public struct CriticalSection
    {
        public IntPtr handle;
    }

    public struct LockStepCommand
    {
        public IntPtr handle;
        public bool inLockStep;
    }
}

namespace std
{
    /// <summary>
    /// A table of string rows (TABLE step data, CALL parameters).
    /// </summary>
    public struct bi
    {
        public IntPtr handle;
    }

    /// <summary>
    /// Copied steps: a VWF.AT CommandList.
    /// </summary>
    public struct bk
    {
        public IntPtr handle;
    }

    /// <summary>
    /// Open scripts by tab name: tab name to VWF.AT CommandList.
    /// </summary>
    public struct gz
    {
        public IntPtr handle;
    }
}
