/*
 * Holds the state of the application's main Windows Forms window, which is one part of a partial
 * class: raw pointers to structures for the project folder, command handling, logging,
 * configuration, local variables, recent files, undo/redo and script running, plus the window's
 * controls, drawing objects and cached tag tables. The pointer fields can only be read or written
 * in an unsafe context, and like every other field without an initializer they start out null. The
 * three accessors at the end hand back run options held in fields: the close-when-finished mode,
 * whether to save a snapshot on error, and the snapshot file name. They read the fields directly,
 * with no locking.
 */
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Media;
using Ookii.Dialogs.WinForms;
using Common;
using System.Diagnostics.Eventing.Reader;
using System.Security.Cryptography;

namespace AutoTest
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        //-------------------
        // Static Variables
        //-------------------
        public static int m_numATMessagesRec;   // Auto Validate Received
        
        //-------------------
        // Private Variables
        //-------------------
        unsafe private CriticalSection* m_projectFolderLock;
        /// <summary>
        /// Both the project folder and its lock are pointers. The lock is a CriticalSection
        /// pointer, not a .NET object, so a C# lock statement cannot be used with it in its place.
        /// </summary>
        unsafe private FolderItem* m_projectFolder;
        /// <summary>
        /// Has no initializer, so it stays false until something sets it.
        /// </summary>
        private bool m_processingCommandLine;
        private bool m_displayedCollisionError; // True if we've already done the pop-up error about renamed Tags and Labels.
        /// <summary>
        /// This is a separate CriticalSection from the project folder lock, so holding one says
        /// nothing about the other.
        /// </summary>
        private unsafe CriticalSection* m_commandLock;
        /// <summary>
        /// These three pointers, like every pointer field here, default to null until assigned, so
        /// dereferencing one before then fails.
        /// </summary>
        private unsafe ATLogger* m_logger;	                                    // Logger
        private unsafe ATConfig* m_config;	                                    // Configuration Parameters
        private unsafe LocalVariableManager* m_localVariableManager;            // Mainintain the list of Variables and the Chidlren Info
        /*
         * .NET Controls
         */
        private SplitContainer splitter;

        
        private unsafe MRUList* m_mruManager;             // Recent File or Most Recently Used Files
        /// <summary>
        /// The explicit false matches the default for a bool field.
        /// </summary>
        private bool fileOpenWarningDisplayed = false;

        unsafe private UndoRedo* m_undoRedo;              // List of changes we can revert.

        /// <summary>
        /// GetCloseWhenFinishedValue returns this value, so callers see CLOSE_WINDOW_NORMAL until
        /// the field is changed.
        /// </summary>
        private CloseWhenFinishedType m_closeWhenFinished = CloseWhenFinishedType.CLOSE_WINDOW_NORMAL;  // Normal

        /// <summary>
        /// These brushes and the pen are created once for each form instance and kept for its
        /// lifetime. They are GDI+ objects that implement IDisposable.
        /// </summary>
        private System.Drawing.SolidBrush m_redBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Red);
        private System.Drawing.SolidBrush m_yellowBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Yellow);
        private System.Drawing.SolidBrush m_lightSkyBlueBrush = new System.Drawing.SolidBrush(System.Drawing.Color.LightSkyBlue);
        private System.Drawing.SolidBrush m_chocolateBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Chocolate);
        private System.Drawing.Pen m_lightGrayPen = new System.Drawing.Pen(System.Drawing.Color.LightGray);
        /// <summary>
        /// Fixed at 10 elements, each of which starts as an all-zero RectangleF. Index 10 or above
        /// throws IndexOutOfRangeException.
        /// </summary>
        private System.Drawing.RectangleF[] itemImageArrayBoundsList = new System.Drawing.RectangleF[10];
        /// <summary>
        /// Built with the default StringFormat settings until changed elsewhere.
        /// </summary>
        private System.Drawing.StringFormat m_formatDrawItem = new StringFormat();
        /// <summary>
        /// Defaults to 0 until assigned.
        /// </summary>
        private int rightClickTab;

        /// <summary>
        /// Like the other dialog fields here, this stays null until an instance is assigned.
        /// </summary>
        private ErrorSummary m_errorSummaryDlg;
        private VariableViewer m_VariableViewerDlg;
        /// <summary>
        /// Static, so a single slot is shared by every Form1 instance, and the most recent
        /// assignment is the one everybody sees.
        /// </summary>
        public static Form1 staticForm1;
        public FindResults m_findAllBreakpointsResultsDlg;
        /// <summary>
        /// The delegate type is nested in Form1, which is why it is written with the Form1 prefix.
        /// </summary>
        private Form1.DelegateOpenFile m_DelegateOpenFile;
        unsafe private ScriptRunner* m_scriptRunner; // Execution control of the all the running scripts
        private string m_logFileName;  // The log file name we want to save with the Test Results
        private string m_snapshotFileName; // filename we want to write the snapshot with the Test Results
        /// <summary>
        /// Defaults to false, so SaveSnapshotOnError reports false until this is set.
        /// </summary>
        private bool   m_saveSnapshotOnError; // true if we are to save the machine table on error.
        private Find m_find;

        private EditDlgCommand m_editDlg;
        private System.Windows.Forms.ImageList allTabsStatusImages;
        private Common.RichTextPrint.RichTextBoxPrintCtrl m_activeRichTextBox;
        unsafe private std.gz* m_commandMap;

        /// <summary>
        /// An instance field rather than a const, so its starting value of 10000 can be changed for
        /// each form.
        /// </summary>
        private int maxLogTextSize = 10000;
        /// <summary>
        /// Initialized to an empty list, so it is never null, even before any tags are added.
        /// </summary>
        private List<TagInfo> m_FlatTagArray = new List<TagInfo>();
        /// <summary>
        /// In this multiple declaration the "= null" belongs only to m_CommsType. The other eight
        /// jagged arrays are null because that is the default for fields.
        /// </summary>
        private string[][] m_allTunables, m_allOutputs, m_allVars, m_InSwitches, m_OutSwitches, m_XREFINSwitches, m_XREFOUTSwitches, m_Comms, m_CommsType = null;
        
        // Below indices should be held in sync with those used in statusImages
        private enum TYPEICONS { NEW_TEST_SCRIPT_FILE_STATE, OPEN_TEST_SCRIPT_FILE_STATE, ADD_STEP_STATE,
            /// <summary>
            /// The first three members take 0, 1 and 2 implicitly, so BAD_STEP_STATE = 3 continues
            /// the sequence without a gap. Each disabled state sits exactly 4 above its enabled
            /// one: BAD 3 goes to 7, GOOD 4 to 8, BREAKPOINT 5 to 9 and CURRENT 6 to 10. That makes
            /// the full range 0 to 10.
            /// </summary>
            BAD_STEP_STATE = 3, GOOD_STEP_STATE = 4, BREAKPOINT_STEP_STATE = 5, CURRENT_TEST_STEP_STATE = 6, 
            DISABLED_BAD_STEP_STATE = 7, DISABLED_GOOD_STEP_STATE = 8, DISABLED_BREAKPOINT_STEP_STATE = 9, DISABLED_CURRENT_TEST_STEP_STATE = 10 };
        /// <summary>
        /// Public and mutable, with 32 int entries: enum members cast to int, mixed with literal
        /// numbers. The trailing numeric comments mark element positions, for example CONNECT_NODE
        /// at element 10, RUNdIR at element 20 and DRAG_TUNABLE at element 26.
        /// </summary>
        public int[] m_ControlType = { (int)ControlData.CONTROL_TYPE.EMIT, (int)ControlData.CONTROL_TYPE.TUNABLE, (int)ControlData.CONTROL_TYPE.INPUT, (int)ControlData.CONTROL_TYPE.GENERAL, (int)ControlData.CONTROL_TYPE.ALARM, 
            (int)ControlData.CONTROL_TYPE.LATCH,  (int)ControlData.CONTROL_TYPE.SWITCH, (int)ControlData.CONTROL_TYPE.MESSAGE, (int)ControlData.CONTROL_TYPE.NAV, (int)ControlData.CONTROL_TYPE.ROUTE_ERROR, (int)ControlData.CONTROL_TYPE.CONNECT_NODE,//10
            (int)ControlData.CONTROL_TYPE.CARBUR_SETUP, (int)ControlData.CONTROL_TYPE.CARBSCHED, 13, (int)ControlData.CONTROL_TYPE.VDT , 14, 
            (int)ControlData.CONTROL_TYPE.DRAG_UPDATE_DELAY, 16, 17, (int)ControlData.CONTROL_TYPE.PCF , (int)ControlData.CONTROL_TYPE.RUNdIR, //20
            (int)ControlData.CONTROL_TYPE.MCF, (int)ControlData.CONTROL_TYPE.XREFOUT, (int)ControlData.CONTROL_TYPE.XREFIN, 24, 25, //25 NEW
            (int)ControlData.CONTROL_TYPE.DRAG_TUNABLE, //26 NEW
            (int)ControlData.CONTROL_TYPE.GENERIC_COMM, 28, //29 NEW
            (int)ControlData.CONTROL_TYPE.HASP_TOTE, (int)ControlData.CONTROL_TYPE.HASP_OP_DATA, (int)ControlData.CONTROL_TYPE.RUN_STATUS }; // NEW
        /// <summary>
        /// Static, so this value is shared by all instances rather than held once per form.
        /// </summary>
        private static string staticTime;
        /// <summary>
        /// A static Label reference, separate from the instance field modelTime, and null until
        /// assigned.
        /// </summary>
        private static Label staticModelTime;
        /// <summary>
        /// Null until a tree node is chosen by right-click and stored here.
        /// </summary>
        private TagInfo m_rightClickSelectedNodeTag = null;
        /// <summary>
        /// Public, so code outside the form can read and replace this ListView reference.
        /// </summary>
        public System.Windows.Forms.ListView testSteps;
        private TabPage testTabs;
        unsafe private std.bk* m_copyItems;
        /// <summary>
        /// Defaults to whichever RunStateEnum member has the value 0 until it is assigned.
        /// </summary>
        private RunStateEnum m_runState;
        /// <summary>
        /// From here on, the control fields have no initializers and stay null until the form's
        /// controls are created and assigned to them.
        /// </summary>
        private ToolStripMenuItem alwaysRunToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator25;
        private ToolStripMenuItem runFromHereStripMenuItem;
        private ToolStripSeparator toolStripSeparator26;
        private ToolStripMenuItem autoValidateToolStripMenuItem;
        private ToolStripMenuItem lockScriptToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator27;
        private ToolStripMenuItem changeControlNumberToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator28;
        private ToolStripMenuItem insertAllAsCALLToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator29;
        private ToolStripMenuItem debugToolStripMenuItem;
        private ToolStripMenuItem viewLocalVariablesToolStripMenuItem;
        private ToolStripMenuItem removeAllBreakpointsToolStripMenuItem;
        private ToolStripMenuItem findAllBreakpointsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSeparator toolStripSeparator30;
        private ToolStripMenuItem findToolStripMenuItem;
        private ToolStripMenuItem gAPToolStripMenuItem;
        private ToolStripMenuItem gAPToolStripMenuItem1;
        private ToolStripMenuItem selectGAPToolStripMenuItem;
        private ToolStripMenuItem selectGAPToolStripMenuItemggggg;
        private GroupBox commandBox;
        private Button singleStep;
        private Button pauseTest;
        private Button stopTest;
        private Button runTest;
        private GroupBox sequenceControlBox;
        private Button copyStep;
        private Button moveDown;
        private Button moveUp;
        private ColumnHeader status;
        private ColumnHeader stepCommand;
        private MenuStrip mainMenu;
        private ToolStripMenuItem mainMenuFile;
        private ToolStripMenuItem openScript;
        private ToolStripMenuItem saveScript;
        private ToolStripMenuItem fileExit;
        private ToolStripMenuItem mainMenuEdit;
        private ToolStripMenuItem copyRow;
        private ToolStripMenuItem delRow;
        private ToolStripMenuItem pasteRow;
        private ToolStripMenuItem mainMenuHelp;
        private ToolStripMenuItem helpAbout;
        private ToolStripMenuItem editOptions;
        private ToolStripSeparator toolStripSeparator2;
        private ImageList statusImages;
        private SplitContainer splitContainer1;
        private TreeView scriptTree;
        private ToolStripMenuItem saveTestScriptAs;
        /// <summary>
        /// Typed as the IContainer interface, so any container implementation can be stored here.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private Button editStep;
        private Button addStep;
        private ToolStripSeparator toolStripSeparator5;
        private Label modelTime;
        private Label label2;
        private ToolStripMenuItem mainMenuCommunications;
        private ToolStripMenuItem startComm;
        private ToolStripMenuItem stopComm;
        private ToolStripMenuItem runToolStripMenuItem;
        private ToolStripMenuItem runToolStripMenuItem1;
        private ToolStripMenuItem pauseToolStripMenuItem;
        private ToolStripMenuItem singleStepToolStripMenuItem;
        private ToolStripMenuItem stopToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem mnuRecentFiles;
        private ToolStripMenuItem closeScript;
        private ToolStripMenuItem mnueditStep;
        private ToolStripMenuItem mnuAddStep;
        private RadioButton radioButtonSend;
        private RadioButton radioButtonRec;
        private GroupBox groupBox1;
        /// <summary>
        /// Written out in full because both System.Windows.Forms and System.Threading are imported,
        /// and each defines a Timer type, so a bare Timer would be ambiguous.
        /// </summary>
        private System.Windows.Forms.Timer timerUpdateCommStat;
        private Button pasteStep;
        private ToolStripMenuItem moveStepUp;
        private ToolStripMenuItem moveStepDown;
        private Label comState;
        private ContextMenuStrip contextMenuStripAllScripts;
        private ToolStripMenuItem refreshAllScriptsToolStripMenu;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripMenuItem setProjectFolderToolStripMenuItem;
        public TabControl tabs;
        private ToolStripMenuItem communicationSetupToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator7;
        private ColumnHeader controlNumber;
        private ToolStripMenuItem saveAllScripts;
        private ToolStripMenuItem newTestScript;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem closeAllScriptFiles;

        /// <summary>
        /// Has no access modifier, which makes it private by default, the same as the next field.
        /// </summary>
        ContextMenuStrip contextMenuStripTabs;//Have a Tab contextmenustrip that allows save and other options like a file oriented context strip
        ContextMenuStrip contextMenuStripLog;//Have a Log contextmenustrip that allows Print
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private ToolStripMenuItem closeToolStripMenuItem;
        private ToolStripMenuItem printToolStripMenuItem;
        /// <summary>
        /// Uses the print-capable rich text box type from Common.RichTextPrint, the same type as
        /// m_activeRichTextBox and richTextBoxSummary.
        /// </summary>
        private Common.RichTextPrint.RichTextBoxPrintCtrl richTextBoxLog;
        private System.Windows.Forms.PrintDialog printDialog1;
        private System.Drawing.Printing.PrintDocument printDocument1;
        /// <summary>
        /// An int that defaults to 0.
        /// </summary>
        private int checkPrint;
        /// <summary>
        /// Null until a node reference is stored here.
        /// </summary>
        private TreeNode mySelectedNode;
        private ToolStripMenuItem fontToolStripMenuItem;
        private ToolStripMenuItem renameToolStripMenuItem;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripForHelp;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemHelp;
        private System.Windows.Forms.ToolStripMenuItem enableToolTipsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tsmiShowToolTip;
        private System.Windows.Forms.ToolStripMenuItem searchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem contentsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem indexToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripMenuItem ScriptItemHelp;
        private System.Windows.Forms.ToolStripMenuItem ScriptItemToolTips;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
        private System.Windows.Forms.ToolStripMenuItem LogMenuHelp;
        private System.Windows.Forms.ToolStripMenuItem LogMenuToolTips;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
        private System.Windows.Forms.ToolStripMenuItem TabMenuHelp;
        private System.Windows.Forms.ToolStripMenuItem TabMenuItemToolTips;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator13;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator14;
        private System.Windows.Forms.ToolStripMenuItem validateToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip breakpointMenu;
        private System.Windows.Forms.ToolStripMenuItem toggleBreakpoint;
        private System.Windows.Forms.ToolStripMenuItem closeAllMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeAllButThisMenuItem;
        private System.Windows.Forms.Button cutStep;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator15;
        private System.Windows.Forms.ToolStripMenuItem toggleCommandState;
        private System.Windows.Forms.ToolStripMenuItem cutRow;
        private System.Windows.Forms.ColumnHeader Summary;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator16;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem moveUpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem moveDownToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem undoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem redoToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator17;
        private System.Windows.Forms.ToolStripMenuItem createFolderToolStripMenuItem;
        private ImageList treeviewImageList;
        private ToolStripMenuItem copyToolStripMenuItem2;
        private ToolStripMenuItem runAndBypassMessageboxesToolStripMenuItem;
        private ToolStripButton tsbOpenFile;
        private ToolStripButton tsbCloseFile;
        private ToolStripButton tsbSaveFile;
        private ToolStripButton tsbSaveAll;
        private ToolStripSeparator toolStripSeparator18;
        private ToolStripButton tsbRunScript;
        private ToolStripButton tsbSingleStep;
        private ToolStripButton tsbStop;
        private ToolStripButton tsbPauseScript;
        private ToolStripSeparator toolStripSeparator19;
        private ToolStripButton tsbAddStep;
        private ToolStripButton tsbEditStep;
        private ToolStripButton tsbMoveUp;
        private ToolStripButton tsbMoveDown;
        private ToolStripButton tsbCopyStep;
        private ToolStripButton tsbPasteStep;
        private ToolStripButton tsbDeleteStep;
        private ToolStripButton tsbCutStep;
        private ToolStripSeparator toolStripSeparator20;
        private ToolStripButton tsbUndoChange;
        private ToolStripButton tsbRedoChange;
        private ToolStripSeparator toolStripSeparator21;
        private ToolStripButton tsbValidateScript;
        private ToolStrip toolStrip1;
        private ToolStripSeparator toolStripSeparator22;
        private ToolStripMenuItem expandAllNodesToolStripMenuItem;
        private ToolStripMenuItem collapseAllNodesToolStripMenuItem;
        private ToolStripMenuItem setProjectFolderToolStripMenuItem1;
        private ToolStripSeparator toolStripSeparator23;
        private ImageList imageList1;
        private ToolStripMenuItem RefreshProjectFolderToolStripMenuItem;

        private Common.RichTextPrint.RichTextBoxPrintCtrl richTextBoxSummary;
        private SplitContainer splitContainer2;
        /// <summary>
        /// These two fields use the Splitter control, whereas the field named splitter holds a
        /// SplitContainer.
        /// </summary>
        private Splitter splitter2;
        private Splitter splitter1;
        private ToolStripMenuItem insertAsCALLToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator24;
        private ToolStripMenuItem findAllReferencesToolStripMenuItem;
        private ToolStripMenuItem updateAllToolStripMenuItem;
        private ToolStripMenuItem checkSwitchesToolStripMenuItem;
        private Button deleteStep;

        // AutoTest.Form1 addition
        public CloseWhenFinishedType GetCloseWhenFinishedValue()
        {
            // Returns the stored mode directly. It is CLOSE_WINDOW_NORMAL unless the field has
            // been reassigned.
            return m_closeWhenFinished;
        }

        // AutoTest.Form1 addition
        public bool SaveSnapshotOnError()
        {
            // Returns the flag as stored, false until assigned.
            return m_saveSnapshotOnError;
        }

        // AutoTest.Form1 addition
        public string GetSnapshotName()
        {
            // The field has no initializer, so this returns null until a name is assigned. Callers
            // that build file paths from it need to handle that case.
            return m_snapshotFileName;
        }

        // AutoTest.Form1 addition
        public void GetLineCommand(int lineNumber)
        {
        }
    }

}
