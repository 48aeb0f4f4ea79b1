namespace AutoTest
{
  public partial class Form1 : System.Windows.Forms.Form
  {
    private void InitializeComponent()
    {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Scripts");
            this.contextMenuStripAllScripts = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ScriptItemHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.ScriptItemToolTips = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.setProjectFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshAllScriptsToolStripMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator28 = new System.Windows.Forms.ToolStripSeparator();
            this.insertAllAsCALLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator29 = new System.Windows.Forms.ToolStripSeparator();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertAsCALLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findAllReferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator24 = new System.Windows.Forms.ToolStripSeparator();
            this.alwaysRunToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lockScriptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator25 = new System.Windows.Forms.ToolStripSeparator();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator22 = new System.Windows.Forms.ToolStripSeparator();
            this.expandAllNodesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.collapseAllNodesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.comState = new System.Windows.Forms.Label();
            this.contextMenuStripForHelp = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiShowToolTip = new System.Windows.Forms.ToolStripMenuItem();
            this.splitter = new System.Windows.Forms.SplitContainer();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.scriptTree = new System.Windows.Forms.TreeView();
            this.treeviewImageList = new System.Windows.Forms.ImageList(this.components);
            this.tabs = new System.Windows.Forms.TabControl();
            this.contextMenuStripTabs = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.TabMenuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.TabMenuItemToolTips = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeAllButThisMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.testTabs = new System.Windows.Forms.TabPage();
            this.testSteps = new System.Windows.Forms.ListView();
            this.status = new System.Windows.Forms.ColumnHeader();
            this.stepCommand = new System.Windows.Forms.ColumnHeader();
            this.controlNumber = new System.Windows.Forms.ColumnHeader();
            this.Summary = new System.Windows.Forms.ColumnHeader();
            this.breakpointMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toggleBreakpoint = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
            this.toggleCommandState = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator26 = new System.Windows.Forms.ToolStripSeparator();
            this.runFromHereStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.moveUpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.moveDownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator27 = new System.Windows.Forms.ToolStripSeparator();
            this.changeControlNumberToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator30 = new System.Windows.Forms.ToolStripSeparator();
            this.findToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusImages = new System.Windows.Forms.ImageList(this.components);
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.richTextBoxLog = new Common.RichTextPrint.RichTextBoxPrintCtrl();
            this.contextMenuStripLog = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.LogMenuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.LogMenuToolTips = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fontToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.gAPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.richTextBoxSummary = new Common.RichTextPrint.RichTextBoxPrintCtrl();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.commandBox = new System.Windows.Forms.GroupBox();
            this.singleStep = new System.Windows.Forms.Button();
            this.pauseTest = new System.Windows.Forms.Button();
            this.stopTest = new System.Windows.Forms.Button();
            this.runTest = new System.Windows.Forms.Button();
            this.sequenceControlBox = new System.Windows.Forms.GroupBox();
            this.cutStep = new System.Windows.Forms.Button();
            this.pasteStep = new System.Windows.Forms.Button();
            this.deleteStep = new System.Windows.Forms.Button();
            this.editStep = new System.Windows.Forms.Button();
            this.addStep = new System.Windows.Forms.Button();
            this.copyStep = new System.Windows.Forms.Button();
            this.moveDown = new System.Windows.Forms.Button();
            this.moveUp = new System.Windows.Forms.Button();
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            this.mainMenuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.newTestScript = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.openScript = new System.Windows.Forms.ToolStripMenuItem();
            this.saveScript = new System.Windows.Forms.ToolStripMenuItem();
            this.saveTestScriptAs = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAllScripts = new System.Windows.Forms.ToolStripMenuItem();
            this.updateAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkSwitchesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.RefreshProjectFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setProjectFolderToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator23 = new System.Windows.Forms.ToolStripSeparator();
            this.closeScript = new System.Windows.Forms.ToolStripMenuItem();
            this.closeAllScriptFiles = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuRecentFiles = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.fileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenuEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAddStep = new System.Windows.Forms.ToolStripMenuItem();
            this.mnueditStep = new System.Windows.Forms.ToolStripMenuItem();
            this.cutRow = new System.Windows.Forms.ToolStripMenuItem();
            this.delRow = new System.Windows.Forms.ToolStripMenuItem();
            this.copyRow = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteRow = new System.Windows.Forms.ToolStripMenuItem();
            this.moveStepUp = new System.Windows.Forms.ToolStripMenuItem();
            this.moveStepDown = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.editOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator17 = new System.Windows.Forms.ToolStripSeparator();
            this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenuCommunications = new System.Windows.Forms.ToolStripMenuItem();
            this.startComm = new System.Windows.Forms.ToolStripMenuItem();
            this.stopComm = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.communicationSetupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.runToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.runToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.runAndBypassMessageboxesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pauseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.singleStepToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.autoValidateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
            this.validateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gAPToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.selectGAPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.debugToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewLocalVariablesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.removeAllBreakpointsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findAllBreakpointsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectGAPToolStripMenuItemggggg = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.searchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.indexToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.enableToolTipsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.helpAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.modelTime = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.radioButtonSend = new System.Windows.Forms.RadioButton();
            this.radioButtonRec = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.timerUpdateCommStat = new System.Windows.Forms.Timer(this.components);
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            this.printDocument1 = new System.Drawing.Printing.PrintDocument();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tsbOpenFile = new System.Windows.Forms.ToolStripButton();
            this.tsbCloseFile = new System.Windows.Forms.ToolStripButton();
            this.tsbSaveFile = new System.Windows.Forms.ToolStripButton();
            this.tsbSaveAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator18 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbRunScript = new System.Windows.Forms.ToolStripButton();
            this.tsbSingleStep = new System.Windows.Forms.ToolStripButton();
            this.tsbStop = new System.Windows.Forms.ToolStripButton();
            this.tsbPauseScript = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator19 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbAddStep = new System.Windows.Forms.ToolStripButton();
            this.tsbEditStep = new System.Windows.Forms.ToolStripButton();
            this.tsbMoveUp = new System.Windows.Forms.ToolStripButton();
            this.tsbMoveDown = new System.Windows.Forms.ToolStripButton();
            this.tsbCopyStep = new System.Windows.Forms.ToolStripButton();
            this.tsbPasteStep = new System.Windows.Forms.ToolStripButton();
            this.tsbDeleteStep = new System.Windows.Forms.ToolStripButton();
            this.tsbCutStep = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator20 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbUndoChange = new System.Windows.Forms.ToolStripButton();
            this.tsbRedoChange = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator21 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbValidateScript = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.contextMenuStripAllScripts.SuspendLayout();
            this.contextMenuStripForHelp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitter)).BeginInit();
            this.splitter.Panel1.SuspendLayout();
            this.splitter.Panel2.SuspendLayout();
            this.splitter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tabs.SuspendLayout();
            this.contextMenuStripTabs.SuspendLayout();
            this.testTabs.SuspendLayout();
            this.breakpointMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.contextMenuStripLog.SuspendLayout();
            this.commandBox.SuspendLayout();
            this.sequenceControlBox.SuspendLayout();
            this.mainMenu.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // helpProvider1
            // 
            this.helpProvider1.SetHelpKeyword(this.contextMenuStripAllScripts, "Script_Tree.html");
            this.helpProvider1.SetHelpNavigator(this.contextMenuStripAllScripts, System.Windows.Forms.HelpNavigator.Topic);
            // 
            // contextMenuStripAllScripts
            // 
            this.contextMenuStripAllScripts.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ScriptItemHelp,
            this.ScriptItemToolTips,
            this.toolStripSeparator11,
            this.setProjectFolderToolStripMenuItem,
            this.createFolderToolStripMenuItem,
            this.refreshAllScriptsToolStripMenu,
            this.toolStripSeparator28,
            this.insertAllAsCALLToolStripMenuItem,
            this.toolStripSeparator29,
            this.editToolStripMenuItem,
            this.insertAsCALLToolStripMenuItem,
            this.findAllReferencesToolStripMenuItem,
            this.toolStripSeparator24,
            this.alwaysRunToolStripMenuItem,
            this.lockScriptToolStripMenuItem,
            this.toolStripSeparator25,
            this.copyToolStripMenuItem,
            this.renameToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.toolStripSeparator22,
            this.expandAllNodesToolStripMenuItem,
            this.collapseAllNodesToolStripMenuItem});
            this.contextMenuStripAllScripts.Name = "contextMenuStripAllScripts";
            this.helpProvider1.SetShowHelp(this.contextMenuStripAllScripts, true);
            this.contextMenuStripAllScripts.Size = new System.Drawing.Size(238, 392);
            this.contextMenuStripAllScripts.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripAllScripts_Opening);
            // 
            // ScriptItemHelp
            // 
            this.ScriptItemHelp.Image = ((System.Drawing.Image)(resources.GetObject("ScriptItemHelp.Image")));
            this.ScriptItemHelp.Name = "ScriptItemHelp";
            this.ScriptItemHelp.Size = new System.Drawing.Size(237, 22);
            this.ScriptItemHelp.Text = "Help";
            this.ScriptItemHelp.Click += new System.EventHandler(this.toolStripMenuItemHelp_Click);
            // 
            // ScriptItemToolTips
            // 
            this.ScriptItemToolTips.CheckOnClick = true;
            this.ScriptItemToolTips.Name = "ScriptItemToolTips";
            this.ScriptItemToolTips.Size = new System.Drawing.Size(237, 22);
            this.ScriptItemToolTips.Text = "Show Tool Tips";
            this.ScriptItemToolTips.CheckedChanged += new System.EventHandler(this.enableToolTipsToolStripMenuItem_CheckedChanged);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            this.toolStripSeparator11.Size = new System.Drawing.Size(234, 6);
            // 
            // setProjectFolderToolStripMenuItem
            // 
            this.setProjectFolderToolStripMenuItem.Name = "setProjectFolderToolStripMenuItem";
            this.setProjectFolderToolStripMenuItem.Size = new System.Drawing.Size(237, 22);
            this.setProjectFolderToolStripMenuItem.Text = "Set Project Folder";
            this.setProjectFolderToolStripMenuItem.ToolTipText = "Change the current project folder.\r\nOnly scripts in the current project folder\r\n" +
    "may be run or edited.\r\n";
            this.setProjectFolderToolStripMenuItem.Click += new System.EventHandler(this.setProjectFolderToolStripMenuItem_Click);
            // 
            // createFolderToolStripMenuItem
            // 
            this.createFolderToolStripMenuItem.Name = "createFolderToolStripMenuItem";
            this.createFolderToolStripMenuItem.Size = new System.Drawing.Size(237, 22);
            this.createFolderToolStripMenuItem.Text = "Create Folder";
            this.createFolderToolStripMenuItem.Click += new System.EventHandler(this.createFolderToolStripMenuItem_Click);
            // 
            // refreshAllScriptsToolStripMenu
            // 
            this.refreshAllScriptsToolStripMenu.Name = "refreshAllScriptsToolStripMenu";
            this.refreshAllScriptsToolStripMenu.Size = new System.Drawing.Size(237, 22);
            this.refreshAllScriptsToolStripMenu.Text = "Refresh Project Folder";
            this.refreshAllScriptsToolStripMenu.ToolTipText = "Refresh the tree for all script locations.";
            this.refreshAllScriptsToolStripMenu.Click += new System.EventHandler(this.refreshAllScriptsToolStripMenu_Click);
            // 
            // toolStripSeparator28
            // 
            this.toolStripSeparator28.Name = "toolStripSeparator28";
            this.toolStripSeparator28.Size = new System.Drawing.Size(234, 6);
            // 
            // insertAllAsCALLToolStripMenuItem
            // 
            this.insertAllAsCALLToolStripMenuItem.Name = "insertAllAsCALLToolStripMenuItem";
            this.insertAllAsCALLToolStripMenuItem.Size = new System.Drawing.Size(237, 22);
            this.insertAllAsCALLToolStripMenuItem.Text = "Insert All As CALL";
            this.insertAllAsCALLToolStripMenuItem.Click += new System.EventHandler(this.insertAllAsCALLToolStripMenuItem_Click);
            // 
            // toolStripSeparator29
            // 
            this.toolStripSeparator29.Name = "toolStripSeparator29";
            this.toolStripSeparator29.Size = new System.Drawing.Size(234, 6);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt) 
            | System.Windows.Forms.Keys.O)));
            this.editToolStripMenuItem.Size = new System.Drawing.Size(237, 22);
            this.editToolStripMenuItem.Text = "Edit";
            this.editToolStripMenuItem.ToolTipText = "Open this file in the script editor.";
            this.editToolStripMenuItem.Click += new System.EventHandler(this.editToolStripMenuItem_Click);
            // 
            // insertAsCALLToolStripMenuItem
            // 
            this.insertAsCALLToolStripMenuItem.Name = "insertAsCALLToolStripMenuItem";
            this.insertAsCALLToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt) 
            | System.Windows.Forms.Keys.C)));
            this.insertAsCALLToolStripMenuItem.Size = new System.Drawing.Size(237, 22);
            this.insertAsCALLToolStripMenuItem.Text = "Insert as CALL";
            this.insertAsCALLToolStripMenuItem.Click += new System.EventHandler(this.insertAsCALLToolStripMenuItem_Click);
            // 
            // findAllReferencesToolStripMenuItem
            // 
            this.findAllReferencesToolStripMenuItem.Name = "findAllReferencesToolStripMenuItem";
            this.findAllReferencesToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt) 
            | System.Windows.Forms.Keys.F)));
            this.findAllReferencesToolStripMenuItem.Size = new System.Drawing.Size(237, 22);
            this.findAllReferencesToolStripMenuItem.Text = "Find All References";
            this.findAllReferencesToolStripMenuItem.Click += new System.EventHandler(this.findAllReferencesToolStripMenuItem_Click);
            // 
            // toolStripSeparator24
            // 
            this.toolStripSeparator24.Name = "toolStripSeparator24";
            this.toolStripSeparator24.Size = new System.Drawing.Size(234, 6);
            // 
            // alwaysRunToolStripMenuItem
            // 
            this.alwaysRunToolStripMenuItem.Name = "alwaysRunToolStripMenuItem";
            this.alwaysRunToolStripMenuItem.Size = new System.Drawing.Size(237, 22);
            this.alwaysRunToolStripMenuItem.Text = "Always Run Script";
            this.alwaysRunToolStripMenuItem.Click += new System.EventHandler(this.alwaysRunToolStripMenuItem_Click);
            // 
            // lockScriptToolStripMenuItem
            // 
            this.lockScriptToolStripMenuItem.Name = "lockScriptToolStripMenuItem";
            this.lockScriptToolStripMenuItem.Size = new System.Drawing.Size(237, 22);
            this.lockScriptToolStripMenuItem.Text = "Lock Script";
            this.lockScriptToolStripMenuItem.Click += new System.EventHandler(this.lockScriptToolStripMenuItem_Click);
            // 
            // toolStripSeparator25
            // 
            this.toolStripSeparator25.Name = "toolStripSeparator25";
            this.toolStripSeparator25.Size = new System.Drawing.Size(234, 6);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(237, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.ToolTipText = "Copy this file to another file.";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // renameToolStripMenuItem
            // 
            this.renameToolStripMenuItem.Name = "renameToolStripMenuItem";
            this.renameToolStripMenuItem.Size = new System.Drawing.Size(237, 22);
            this.renameToolStripMenuItem.Text = "Rename";
            this.renameToolStripMenuItem.ToolTipText = "Rename this file";
            this.renameToolStripMenuItem.Click += new System.EventHandler(this.renameToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(237, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.ToolTipText = "Delete this file.";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // toolStripSeparator22
            // 
            this.toolStripSeparator22.Name = "toolStripSeparator22";
            this.toolStripSeparator22.Size = new System.Drawing.Size(234, 6);
            // 
            // expandAllNodesToolStripMenuItem
            // 
            this.expandAllNodesToolStripMenuItem.Name = "expandAllNodesToolStripMenuItem";
            this.expandAllNodesToolStripMenuItem.Size = new System.Drawing.Size(237, 22);
            this.expandAllNodesToolStripMenuItem.Text = "Expand All Nodes";
            this.expandAllNodesToolStripMenuItem.Click += new System.EventHandler(this.expandAllNodesToolStripMenuItem_Click);
            // 
            // collapseAllNodesToolStripMenuItem
            // 
            this.collapseAllNodesToolStripMenuItem.Name = "collapseAllNodesToolStripMenuItem";
            this.collapseAllNodesToolStripMenuItem.Size = new System.Drawing.Size(237, 22);
            this.collapseAllNodesToolStripMenuItem.Text = "Collapse All Nodes";
            this.collapseAllNodesToolStripMenuItem.Click += new System.EventHandler(this.collapseAllNodesToolStripMenuItem_Click);
            // 
            // comState
            // 
            this.comState.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comState.BackColor = System.Drawing.Color.Red;
            this.comState.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.comState.ContextMenuStrip = this.contextMenuStripForHelp;
            this.helpProvider1.SetHelpKeyword(this.comState, "Communications.html");
            this.helpProvider1.SetHelpNavigator(this.comState, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.comState, "");
            this.comState.Location = new System.Drawing.Point(667, 49);
            this.comState.Name = "comState";
            this.helpProvider1.SetShowHelp(this.comState, true);
            this.comState.Size = new System.Drawing.Size(95, 23);
            this.comState.TabIndex = 2;
            this.comState.Tag = "Communications";
            this.comState.Text = "Not Connected";
            this.comState.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.comState, "Connected to GAP node?");
            // 
            // contextMenuStripForHelp
            // 
            this.contextMenuStripForHelp.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemHelp,
            this.tsmiShowToolTip});
            this.contextMenuStripForHelp.Name = "contextMenuStripForHelp";
            this.contextMenuStripForHelp.Size = new System.Drawing.Size(155, 48);
            this.contextMenuStripForHelp.Tag = "";
            this.contextMenuStripForHelp.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripCommands_Opening);
            // 
            // toolStripMenuItemHelp
            // 
            this.toolStripMenuItemHelp.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemHelp.Image")));
            this.toolStripMenuItemHelp.Name = "toolStripMenuItemHelp";
            this.toolStripMenuItemHelp.Size = new System.Drawing.Size(154, 22);
            this.toolStripMenuItemHelp.Text = "Help";
            this.toolStripMenuItemHelp.Click += new System.EventHandler(this.toolStripMenuItemHelp_Click);
            // 
            // tsmiShowToolTip
            // 
            this.tsmiShowToolTip.CheckOnClick = true;
            this.tsmiShowToolTip.Name = "tsmiShowToolTip";
            this.tsmiShowToolTip.Size = new System.Drawing.Size(154, 22);
            this.tsmiShowToolTip.Text = "Show Tool Tips";
            this.tsmiShowToolTip.CheckedChanged += new System.EventHandler(this.enableToolTipsToolStripMenuItem_CheckedChanged);
            // 
            // splitter
            // 
            this.splitter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitter.Location = new System.Drawing.Point(1, 52);
            this.splitter.Name = "splitter";
            this.splitter.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitter.Panel1
            // 
            this.splitter.Panel1.Controls.Add(this.splitContainer1);
            this.splitter.Panel1.Margin = new System.Windows.Forms.Padding(1);
            // 
            // splitter.Panel2
            // 
            this.splitter.Panel2.Controls.Add(this.splitContainer2);
            this.splitter.Panel2.Controls.Add(this.splitter2);
            this.splitter.Panel2.Controls.Add(this.splitter1);
            this.splitter.Panel2.Margin = new System.Windows.Forms.Padding(1);
            this.splitter.Size = new System.Drawing.Size(656, 605);
            this.splitter.SplitterDistance = 369;
            this.splitter.TabIndex = 0;
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.ContextMenuStrip = this.contextMenuStripForHelp;
            this.splitContainer1.Panel1.Controls.Add(this.scriptTree);
            this.helpProvider1.SetHelpKeyword(this.splitContainer1.Panel1, "Script_Tree.html");
            this.helpProvider1.SetHelpNavigator(this.splitContainer1.Panel1, System.Windows.Forms.HelpNavigator.Topic);
            this.splitContainer1.Panel1.Margin = new System.Windows.Forms.Padding(1);
            this.helpProvider1.SetShowHelp(this.splitContainer1.Panel1, true);
            this.splitContainer1.Panel1.Tag = "Script Tree";
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tabs);
            this.splitContainer1.Panel2.Margin = new System.Windows.Forms.Padding(1);
            this.splitContainer1.Size = new System.Drawing.Size(656, 369);
            this.splitContainer1.SplitterDistance = 162;
            this.splitContainer1.TabIndex = 0;
            // 
            // scriptTree
            // 
            this.scriptTree.ContextMenuStrip = this.contextMenuStripAllScripts;
            this.scriptTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpProvider1.SetHelpKeyword(this.scriptTree, "Script_Tree.html");
            this.helpProvider1.SetHelpNavigator(this.scriptTree, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.scriptTree, "");
            this.scriptTree.HideSelection = false;
            this.scriptTree.HotTracking = true;
            this.scriptTree.ImageIndex = 0;
            this.scriptTree.ImageList = this.treeviewImageList;
            this.scriptTree.LabelEdit = true;
            this.scriptTree.Location = new System.Drawing.Point(0, 0);
            this.scriptTree.Name = "scriptTree";
            treeNode1.ContextMenuStrip = this.contextMenuStripAllScripts;
            treeNode1.Name = "root";
            treeNode1.Text = "Scripts";
            this.scriptTree.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1});
            this.scriptTree.SelectedImageIndex = 0;
            this.helpProvider1.SetShowHelp(this.scriptTree, true);
            this.scriptTree.ShowNodeToolTips = true;
            this.scriptTree.Size = new System.Drawing.Size(158, 365);
            this.scriptTree.TabIndex = 0;
            this.scriptTree.Tag = "Script Tree";
            this.toolTip1.SetToolTip(this.scriptTree, "This view shows the scripts available.");
            this.scriptTree.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.scriptTree_BeforeLabelEdit);
            this.scriptTree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.scriptTree_AfterLabelEdit);
            this.scriptTree.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.scriptTree_ItemDrag);
            this.scriptTree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.scriptTree_NodeMouseClick);
            this.scriptTree.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.scriptTree_NodeMouseDoubleClick);
            // 
            // treeviewImageList
            // 
            this.treeviewImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeviewImageList.ImageStream")));
            this.treeviewImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.treeviewImageList.Images.SetKeyName(0, "normalfile.bmp");
            this.treeviewImageList.Images.SetKeyName(1, "subroutine.bmp");
            this.treeviewImageList.Images.SetKeyName(2, "Folder_closed.bmp");
            this.treeviewImageList.Images.SetKeyName(3, "GoToNextRecord.png");
            // 
            // tabs
            // 
            this.tabs.ContextMenuStrip = this.contextMenuStripTabs;
            this.tabs.Controls.Add(this.testTabs);
            this.tabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpProvider1.SetHelpKeyword(this.tabs, "Tabs.html");
            this.helpProvider1.SetHelpNavigator(this.tabs, System.Windows.Forms.HelpNavigator.Topic);
            this.tabs.Location = new System.Drawing.Point(0, 0);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.helpProvider1.SetShowHelp(this.tabs, true);
            this.tabs.Size = new System.Drawing.Size(486, 365);
            this.tabs.TabIndex = 0;
            this.tabs.Tag = "Tabs";
            this.toolTip1.SetToolTip(this.tabs, "Tabs for editing running scripts");
            this.tabs.SelectedIndexChanged += new System.EventHandler(this.tabs_SelectedIndexChanged);
            this.tabs.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tabs_MouseDown);
            // 
            // contextMenuStripTabs
            // 
            this.contextMenuStripTabs.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TabMenuHelp,
            this.TabMenuItemToolTips,
            this.toolStripSeparator13,
            this.saveToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.closeToolStripMenuItem,
            this.closeAllMenuItem,
            this.closeAllButThisMenuItem,
            this.toolStripSeparator3});
            this.contextMenuStripTabs.Name = "contextMenuStripTabs";
            this.contextMenuStripTabs.Size = new System.Drawing.Size(167, 170);
            this.contextMenuStripTabs.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripTabs_Opening);
            // 
            // TabMenuHelp
            // 
            this.TabMenuHelp.Image = ((System.Drawing.Image)(resources.GetObject("TabMenuHelp.Image")));
            this.TabMenuHelp.Name = "TabMenuHelp";
            this.TabMenuHelp.Size = new System.Drawing.Size(166, 22);
            this.TabMenuHelp.Text = "Help";
            this.TabMenuHelp.Click += new System.EventHandler(this.toolStripMenuItemHelp_Click);
            // 
            // TabMenuItemToolTips
            // 
            this.TabMenuItemToolTips.CheckOnClick = true;
            this.TabMenuItemToolTips.Name = "TabMenuItemToolTips";
            this.TabMenuItemToolTips.Size = new System.Drawing.Size(166, 22);
            this.TabMenuItemToolTips.Text = "Show Tool tips";
            this.TabMenuItemToolTips.CheckedChanged += new System.EventHandler(this.enableToolTipsToolStripMenuItem_CheckedChanged);
            // 
            // toolStripSeparator13
            // 
            this.toolStripSeparator13.Name = "toolStripSeparator13";
            this.toolStripSeparator13.Size = new System.Drawing.Size(163, 6);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
            this.saveToolStripMenuItem.Text = "Save";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.SaveScript_Click);
            // 
            // saveAsToolStripMenuItem
            // 
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
            this.saveAsToolStripMenuItem.Text = "Save as...";
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.SaveScriptAs_Click);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
            this.closeToolStripMenuItem.Text = "Close";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeScript_Click);
            // 
            // closeAllMenuItem
            // 
            this.closeAllMenuItem.Name = "closeAllMenuItem";
            this.closeAllMenuItem.Size = new System.Drawing.Size(166, 22);
            this.closeAllMenuItem.Text = "Close All";
            this.closeAllMenuItem.Click += new System.EventHandler(this.closeAllScriptFiles_Click);
            // 
            // closeAllButThisMenuItem
            // 
            this.closeAllButThisMenuItem.Name = "closeAllButThisMenuItem";
            this.closeAllButThisMenuItem.Size = new System.Drawing.Size(166, 22);
            this.closeAllButThisMenuItem.Text = "Close All But This";
            this.closeAllButThisMenuItem.Click += new System.EventHandler(this.closeAllButThisMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(163, 6);
            // 
            // testTabs
            // 
            this.testTabs.Controls.Add(this.testSteps);
            this.testTabs.Location = new System.Drawing.Point(4, 22);
            this.testTabs.Name = "testTabs";
            this.testTabs.Padding = new System.Windows.Forms.Padding(3);
            this.testTabs.Size = new System.Drawing.Size(478, 339);
            this.testTabs.TabIndex = 0;
            this.testTabs.Text = "Untitled";
            this.testTabs.ToolTipText = "Each tab contains a test sequence";
            this.testTabs.UseVisualStyleBackColor = true;
            // 
            // testSteps
            // 
            this.testSteps.AllowDrop = true;
            this.testSteps.AutoArrange = false;
            this.testSteps.CausesValidation = false;
            this.testSteps.CheckBoxes = true;
            this.testSteps.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.status,
            this.stepCommand,
            this.controlNumber,
            this.Summary});
            this.testSteps.ContextMenuStrip = this.breakpointMenu;
            this.testSteps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.testSteps.FullRowSelect = true;
            this.testSteps.GridLines = true;
            this.testSteps.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.helpProvider1.SetHelpKeyword(this.testSteps, "Editing_a_Script.html");
            this.helpProvider1.SetHelpNavigator(this.testSteps, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.testSteps, "");
            this.testSteps.HideSelection = false;
            this.testSteps.LabelWrap = false;
            this.testSteps.Location = new System.Drawing.Point(3, 3);
            this.testSteps.Name = "testSteps";
            this.testSteps.OwnerDraw = true;
            this.testSteps.ShowGroups = false;
            this.helpProvider1.SetShowHelp(this.testSteps, true);
            this.testSteps.ShowItemToolTips = true;
            this.testSteps.Size = new System.Drawing.Size(472, 333);
            this.testSteps.StateImageList = this.statusImages;
            this.testSteps.TabIndex = 0;
            this.testSteps.Tag = "Edit";
            this.toolTip1.SetToolTip(this.testSteps, "Active test script");
            this.testSteps.UseCompatibleStateImageBehavior = false;
            this.testSteps.View = System.Windows.Forms.View.Details;
            this.testSteps.VirtualMode = true;
            this.testSteps.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.testSteps_DrawColumnHeader);
            this.testSteps.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.testSteps_DrawItem);
            this.testSteps.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.testSteps_RetrieveVirtualItem);
            this.testSteps.DragDrop += new System.Windows.Forms.DragEventHandler(this.testSteps_DragDrop);
            this.testSteps.DragEnter += new System.Windows.Forms.DragEventHandler(this.testSteps_DragEnter);
            this.testSteps.DoubleClick += new System.EventHandler(this.testSteps_DoubleClick);
            this.testSteps.KeyDown += new System.Windows.Forms.KeyEventHandler(this.testSteps_KeyDown);
            this.testSteps.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.testSteps_KeyPress);
            // 
            // status
            // 
            this.status.Text = "Status";
            this.status.Width = 70;
            // 
            // stepCommand
            // 
            this.stepCommand.Text = "Command";
            this.stepCommand.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.stepCommand.Width = 116;
            // 
            // controlNumber
            // 
            this.controlNumber.Text = "Control";
            this.controlNumber.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // Summary
            // 
            this.Summary.Text = "Test Step Summary";
            this.Summary.Width = 1000;
            // 
            // breakpointMenu
            // 
            this.breakpointMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toggleBreakpoint,
            this.toolStripSeparator15,
            this.toggleCommandState,
            this.toolStripSeparator26,
            this.runFromHereStripMenuItem,
            this.toolStripSeparator16,
            this.addToolStripMenuItem,
            this.copyToolStripMenuItem1,
            this.pasteToolStripMenuItem,
            this.deleteToolStripMenuItem1,
            this.cutToolStripMenuItem,
            this.moveUpToolStripMenuItem,
            this.moveDownToolStripMenuItem,
            this.toolStripSeparator27,
            this.changeControlNumberToolStripMenuItem,
            this.toolStripSeparator30,
            this.findToolStripMenuItem});
            this.breakpointMenu.Name = "breakpointMenu";
            this.breakpointMenu.Size = new System.Drawing.Size(213, 298);
            this.breakpointMenu.Text = "Breakpoint Menu";
            // 
            // toggleBreakpoint
            // 
            this.toggleBreakpoint.Name = "toggleBreakpoint";
            this.toggleBreakpoint.ShortcutKeys = System.Windows.Forms.Keys.F9;
            this.toggleBreakpoint.Size = new System.Drawing.Size(212, 22);
            this.toggleBreakpoint.Text = "Toggle Breakpoint";
            this.toggleBreakpoint.Click += new System.EventHandler(this.toggleBreakpoint_Click);
            // 
            // toolStripSeparator15
            // 
            this.toolStripSeparator15.Name = "toolStripSeparator15";
            this.toolStripSeparator15.Size = new System.Drawing.Size(209, 6);
            // 
            // toggleCommandState
            // 
            this.toggleCommandState.Name = "toggleCommandState";
            this.toggleCommandState.Size = new System.Drawing.Size(212, 22);
            this.toggleCommandState.Text = "Enable/Disable Command";
            this.toggleCommandState.Click += new System.EventHandler(this.toggleCommandState_Click);
            // 
            // toolStripSeparator26
            // 
            this.toolStripSeparator26.Name = "toolStripSeparator26";
            this.toolStripSeparator26.Size = new System.Drawing.Size(209, 6);
            // 
            // runFromHereStripMenuItem
            // 
            this.runFromHereStripMenuItem.Name = "runFromHereStripMenuItem";
            this.runFromHereStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.runFromHereStripMenuItem.Text = "Run Script From Here";
            this.runFromHereStripMenuItem.Click += new System.EventHandler(this.runFromHereStripMenuItem_Click);
            // 
            // toolStripSeparator16
            // 
            this.toolStripSeparator16.Name = "toolStripSeparator16";
            this.toolStripSeparator16.Size = new System.Drawing.Size(209, 6);
            // 
            // addToolStripMenuItem
            // 
            this.addToolStripMenuItem.Name = "addToolStripMenuItem";
            this.addToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.addToolStripMenuItem.Text = "Add";
            this.addToolStripMenuItem.Click += new System.EventHandler(this.addStep_Click);
            // 
            // copyToolStripMenuItem1
            // 
            this.copyToolStripMenuItem1.Name = "copyToolStripMenuItem1";
            this.copyToolStripMenuItem1.Size = new System.Drawing.Size(212, 22);
            this.copyToolStripMenuItem1.Text = "Copy";
            this.copyToolStripMenuItem1.Click += new System.EventHandler(this.copyStep_Click);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.pasteToolStripMenuItem.Text = "Paste";
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteStep_Click);
            // 
            // deleteToolStripMenuItem1
            // 
            this.deleteToolStripMenuItem1.Name = "deleteToolStripMenuItem1";
            this.deleteToolStripMenuItem1.Size = new System.Drawing.Size(212, 22);
            this.deleteToolStripMenuItem1.Text = "Delete";
            this.deleteToolStripMenuItem1.Click += new System.EventHandler(this.deleteStep_Click);
            // 
            // cutToolStripMenuItem
            // 
            this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            this.cutToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.cutToolStripMenuItem.Text = "Cut";
            this.cutToolStripMenuItem.Click += new System.EventHandler(this.cutStep_Click);
            // 
            // moveUpToolStripMenuItem
            // 
            this.moveUpToolStripMenuItem.Name = "moveUpToolStripMenuItem";
            this.moveUpToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.moveUpToolStripMenuItem.Text = "Move Up";
            this.moveUpToolStripMenuItem.Click += new System.EventHandler(this.moveUp_Click);
            // 
            // moveDownToolStripMenuItem
            // 
            this.moveDownToolStripMenuItem.Name = "moveDownToolStripMenuItem";
            this.moveDownToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.moveDownToolStripMenuItem.Text = "Move Down";
            this.moveDownToolStripMenuItem.Click += new System.EventHandler(this.moveDown_Click);
            // 
            // toolStripSeparator27
            // 
            this.toolStripSeparator27.Name = "toolStripSeparator27";
            this.toolStripSeparator27.Size = new System.Drawing.Size(209, 6);
            // 
            // changeControlNumberToolStripMenuItem
            // 
            this.changeControlNumberToolStripMenuItem.Name = "changeControlNumberToolStripMenuItem";
            this.changeControlNumberToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.changeControlNumberToolStripMenuItem.Text = "Change Control Number";
            this.changeControlNumberToolStripMenuItem.Click += new System.EventHandler(this.changeControlNumberToolStripMenuItem_Click);
            // 
            // toolStripSeparator30
            // 
            this.toolStripSeparator30.Name = "toolStripSeparator30";
            this.toolStripSeparator30.Size = new System.Drawing.Size(209, 6);
            // 
            // findToolStripMenuItem
            // 
            this.findToolStripMenuItem.Name = "findToolStripMenuItem";
            this.findToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
            this.findToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.findToolStripMenuItem.Text = "Find...";
            this.findToolStripMenuItem.Click += new System.EventHandler(this.findToolStripMenuItem_Click);
            // 
            // statusImages
            // 
            this.statusImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("statusImages.ImageStream")));
            this.statusImages.Tag = "";
            this.statusImages.TransparentColor = System.Drawing.Color.Transparent;
            this.statusImages.Images.SetKeyName(0, "normal.bmp");
            this.statusImages.Images.SetKeyName(1, "Success.bmp");
            this.statusImages.Images.SetKeyName(2, "Error.bmp");
            this.statusImages.Images.SetKeyName(3, "ErrorCont.bmp");
            this.statusImages.Images.SetKeyName(4, "warning.bmp");
            this.statusImages.Images.SetKeyName(5, "inprogress.bmp");
            this.statusImages.Images.SetKeyName(6, "curline.bmp");
            this.statusImages.Images.SetKeyName(7, "Error.bmp");
            this.statusImages.Images.SetKeyName(8, "BP.bmp");
            this.statusImages.Images.SetKeyName(9, "BPSuccess.bmp");
            this.statusImages.Images.SetKeyName(10, "BPError.bmp");
            this.statusImages.Images.SetKeyName(11, "BPErrorCont.bmp");
            this.statusImages.Images.SetKeyName(12, "BPWarning.bmp");
            this.statusImages.Images.SetKeyName(13, "BPInProgress.bmp");
            this.statusImages.Images.SetKeyName(14, "BPCurLine.bmp");
            // 
            // splitContainer2
            // 
            this.splitContainer2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(6, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.richTextBoxLog);
            this.splitContainer2.Panel1.Margin = new System.Windows.Forms.Padding(1);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.richTextBoxSummary);
            this.splitContainer2.Panel2.Margin = new System.Windows.Forms.Padding(1);
            this.splitContainer2.Size = new System.Drawing.Size(650, 232);
            this.splitContainer2.SplitterDistance = 111;
            this.splitContainer2.TabIndex = 17;
            // 
            // richTextBoxLog
            // 
            this.richTextBoxLog.ContextMenuStrip = this.contextMenuStripLog;
            this.richTextBoxLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpProvider1.SetHelpKeyword(this.richTextBoxLog, "Logging_results.html");
            this.helpProvider1.SetHelpNavigator(this.richTextBoxLog, System.Windows.Forms.HelpNavigator.Topic);
            this.richTextBoxLog.HideSelection = false;
            this.richTextBoxLog.Location = new System.Drawing.Point(0, 0);
            this.richTextBoxLog.Name = "richTextBoxLog";
            this.richTextBoxLog.ReadOnly = true;
            this.helpProvider1.SetShowHelp(this.richTextBoxLog, true);
            this.richTextBoxLog.Size = new System.Drawing.Size(646, 107);
            this.richTextBoxLog.TabIndex = 0;
            this.richTextBoxLog.Tag = "Log";
            this.richTextBoxLog.Text = "";
            this.toolTip1.SetToolTip(this.richTextBoxLog, "Script command log");
            this.richTextBoxLog.WordWrap = false;
            // 
            // contextMenuStripLog
            // 
            this.contextMenuStripLog.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.LogMenuHelp,
            this.LogMenuToolTips,
            this.toolStripSeparator12,
            this.printToolStripMenuItem,
            this.fontToolStripMenuItem,
            this.copyToolStripMenuItem2,
            this.gAPToolStripMenuItem});
            this.contextMenuStripLog.Name = "contextMenuStripLog";
            this.contextMenuStripLog.Size = new System.Drawing.Size(155, 142);
            this.contextMenuStripLog.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripLog_Opening);
            // 
            // LogMenuHelp
            // 
            this.LogMenuHelp.Image = ((System.Drawing.Image)(resources.GetObject("LogMenuHelp.Image")));
            this.LogMenuHelp.Name = "LogMenuHelp";
            this.LogMenuHelp.Size = new System.Drawing.Size(154, 22);
            this.LogMenuHelp.Text = "Help";
            this.LogMenuHelp.Click += new System.EventHandler(this.toolStripMenuItemHelp_Click);
            // 
            // LogMenuToolTips
            // 
            this.LogMenuToolTips.CheckOnClick = true;
            this.LogMenuToolTips.Name = "LogMenuToolTips";
            this.LogMenuToolTips.Size = new System.Drawing.Size(154, 22);
            this.LogMenuToolTips.Text = "Show Tool Tips";
            this.LogMenuToolTips.CheckStateChanged += new System.EventHandler(this.enableToolTipsToolStripMenuItem_CheckedChanged);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            this.toolStripSeparator12.Size = new System.Drawing.Size(151, 6);
            // 
            // printToolStripMenuItem
            // 
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            this.printToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.printToolStripMenuItem.Text = "Print";
            this.printToolStripMenuItem.Click += new System.EventHandler(this.printToolStripMenuItem_Click);
            // 
            // fontToolStripMenuItem
            // 
            this.fontToolStripMenuItem.Name = "fontToolStripMenuItem";
            this.fontToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.fontToolStripMenuItem.Text = "Font";
            this.fontToolStripMenuItem.Click += new System.EventHandler(this.fontToolStripMenuItem_Click);
            // 
            // copyToolStripMenuItem2
            // 
            this.copyToolStripMenuItem2.Name = "copyToolStripMenuItem2";
            this.copyToolStripMenuItem2.Size = new System.Drawing.Size(154, 22);
            this.copyToolStripMenuItem2.Text = "Copy";
            this.copyToolStripMenuItem2.Click += new System.EventHandler(this.copyToolStripMenuItem2_Click);
            // 
            // gAPToolStripMenuItem
            // 
            this.gAPToolStripMenuItem.Name = "gAPToolStripMenuItem";
            this.gAPToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.gAPToolStripMenuItem.Text = "--> GAP";
            this.gAPToolStripMenuItem.Click += new System.EventHandler(this.gAPToolStripMenuItem_Click);
            // 
            // richTextBoxSummary
            // 
            this.richTextBoxSummary.ContextMenuStrip = this.contextMenuStripLog;
            this.richTextBoxSummary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpProvider1.SetHelpKeyword(this.richTextBoxSummary, "Logging_results.html");
            this.helpProvider1.SetHelpNavigator(this.richTextBoxSummary, System.Windows.Forms.HelpNavigator.Topic);
            this.richTextBoxSummary.HideSelection = false;
            this.richTextBoxSummary.Location = new System.Drawing.Point(0, 0);
            this.richTextBoxSummary.Name = "richTextBoxSummary";
            this.richTextBoxSummary.ReadOnly = true;
            this.helpProvider1.SetShowHelp(this.richTextBoxSummary, true);
            this.richTextBoxSummary.Size = new System.Drawing.Size(646, 113);
            this.richTextBoxSummary.TabIndex = 0;
            this.richTextBoxSummary.Tag = "Log";
            this.richTextBoxSummary.Text = "";
            this.toolTip1.SetToolTip(this.richTextBoxSummary, "Script command log summary");
            this.richTextBoxSummary.WordWrap = false;
            // 
            // splitter2
            // 
            this.splitter2.Location = new System.Drawing.Point(3, 0);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(3, 232);
            this.splitter2.TabIndex = 16;
            this.splitter2.TabStop = false;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(0, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 232);
            this.splitter1.TabIndex = 15;
            this.splitter1.TabStop = false;
            // 
            // commandBox
            // 
            this.commandBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.commandBox.Controls.Add(this.singleStep);
            this.commandBox.Controls.Add(this.pauseTest);
            this.commandBox.Controls.Add(this.stopTest);
            this.commandBox.Controls.Add(this.runTest);
            this.helpProvider1.SetHelpKeyword(this.commandBox, "Running_a_Script.html");
            this.helpProvider1.SetHelpNavigator(this.commandBox, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.commandBox, "");
            this.commandBox.Location = new System.Drawing.Point(663, 468);
            this.commandBox.Name = "commandBox";
            this.helpProvider1.SetShowHelp(this.commandBox, true);
            this.commandBox.Size = new System.Drawing.Size(99, 140);
            this.commandBox.TabIndex = 9;
            this.commandBox.TabStop = false;
            this.commandBox.Tag = "Run";
            this.commandBox.Text = "Run Script";
            // 
            // singleStep
            // 
            this.singleStep.ContextMenuStrip = this.contextMenuStripForHelp;
            this.singleStep.Enabled = false;
            this.helpProvider1.SetHelpKeyword(this.singleStep, "Running_a_Script.html");
            this.helpProvider1.SetHelpNavigator(this.singleStep, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.singleStep, "");
            this.singleStep.Location = new System.Drawing.Point(11, 112);
            this.singleStep.Name = "singleStep";
            this.helpProvider1.SetShowHelp(this.singleStep, true);
            this.singleStep.Size = new System.Drawing.Size(75, 23);
            this.singleStep.TabIndex = 3;
            this.singleStep.Tag = "Run";
            this.singleStep.Text = "Single Step";
            this.toolTip1.SetToolTip(this.singleStep, "Step into the next step in the script");
            this.singleStep.UseVisualStyleBackColor = true;
            this.singleStep.Click += new System.EventHandler(this.singleStepTest_Click);
            // 
            // pauseTest
            // 
            this.pauseTest.ContextMenuStrip = this.contextMenuStripForHelp;
            this.pauseTest.Enabled = false;
            this.helpProvider1.SetHelpKeyword(this.pauseTest, "Running_a_Script.html");
            this.helpProvider1.SetHelpNavigator(this.pauseTest, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.pauseTest, "");
            this.pauseTest.Location = new System.Drawing.Point(11, 82);
            this.pauseTest.Name = "pauseTest";
            this.helpProvider1.SetShowHelp(this.pauseTest, true);
            this.pauseTest.Size = new System.Drawing.Size(75, 23);
            this.pauseTest.TabIndex = 2;
            this.pauseTest.Tag = "Run";
            this.pauseTest.Text = "Pause";
            this.toolTip1.SetToolTip(this.pauseTest, "Pause the running script");
            this.pauseTest.UseVisualStyleBackColor = true;
            this.pauseTest.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pauseTest_MouseDown);
            // 
            // stopTest
            // 
            this.stopTest.ContextMenuStrip = this.contextMenuStripForHelp;
            this.stopTest.Enabled = false;
            this.helpProvider1.SetHelpKeyword(this.stopTest, "Running_a_Script.html");
            this.helpProvider1.SetHelpNavigator(this.stopTest, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.stopTest, "");
            this.stopTest.Location = new System.Drawing.Point(11, 52);
            this.stopTest.Name = "stopTest";
            this.helpProvider1.SetShowHelp(this.stopTest, true);
            this.stopTest.Size = new System.Drawing.Size(75, 23);
            this.stopTest.TabIndex = 1;
            this.stopTest.Tag = "Run";
            this.stopTest.Text = "Stop";
            this.toolTip1.SetToolTip(this.stopTest, "Stop the running script");
            this.stopTest.UseVisualStyleBackColor = true;
            this.stopTest.MouseDown += new System.Windows.Forms.MouseEventHandler(this.stopTest_MouseDown);
            // 
            // runTest
            // 
            this.runTest.ContextMenuStrip = this.contextMenuStripForHelp;
            this.runTest.Enabled = false;
            this.helpProvider1.SetHelpKeyword(this.runTest, "Running_a_Script.html");
            this.helpProvider1.SetHelpNavigator(this.runTest, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.runTest, "");
            this.runTest.Location = new System.Drawing.Point(11, 22);
            this.runTest.Name = "runTest";
            this.helpProvider1.SetShowHelp(this.runTest, true);
            this.runTest.Size = new System.Drawing.Size(75, 23);
            this.runTest.TabIndex = 0;
            this.runTest.Tag = "Run";
            this.runTest.Text = "Run";
            this.toolTip1.SetToolTip(this.runTest, "Press to begin running the script");
            this.runTest.UseVisualStyleBackColor = true;
            this.runTest.Click += new System.EventHandler(this.runTest_Click);
            // 
            // sequenceControlBox
            // 
            this.sequenceControlBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.sequenceControlBox.ContextMenuStrip = this.contextMenuStripForHelp;
            this.sequenceControlBox.Controls.Add(this.cutStep);
            this.sequenceControlBox.Controls.Add(this.pasteStep);
            this.sequenceControlBox.Controls.Add(this.deleteStep);
            this.sequenceControlBox.Controls.Add(this.editStep);
            this.sequenceControlBox.Controls.Add(this.addStep);
            this.sequenceControlBox.Controls.Add(this.copyStep);
            this.sequenceControlBox.Controls.Add(this.moveDown);
            this.sequenceControlBox.Controls.Add(this.moveUp);
            this.helpProvider1.SetHelpKeyword(this.sequenceControlBox, "Editing_a_Script.html");
            this.helpProvider1.SetHelpNavigator(this.sequenceControlBox, System.Windows.Forms.HelpNavigator.Topic);
            this.sequenceControlBox.Location = new System.Drawing.Point(663, 198);
            this.sequenceControlBox.Name = "sequenceControlBox";
            this.helpProvider1.SetShowHelp(this.sequenceControlBox, true);
            this.sequenceControlBox.Size = new System.Drawing.Size(99, 253);
            this.sequenceControlBox.TabIndex = 8;
            this.sequenceControlBox.TabStop = false;
            this.sequenceControlBox.Tag = "Edit";
            this.sequenceControlBox.Text = "Edit Script";
            // 
            // cutStep
            // 
            this.cutStep.ContextMenuStrip = this.contextMenuStripForHelp;
            this.helpProvider1.SetHelpKeyword(this.cutStep, "Editing_a_Script.html");
            this.helpProvider1.SetHelpNavigator(this.cutStep, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.cutStep, "");
            this.cutStep.Location = new System.Drawing.Point(11, 224);
            this.cutStep.Name = "cutStep";
            this.helpProvider1.SetShowHelp(this.cutStep, true);
            this.cutStep.Size = new System.Drawing.Size(75, 23);
            this.cutStep.TabIndex = 7;
            this.cutStep.Tag = "Edit";
            this.cutStep.Text = "Cut";
            this.toolTip1.SetToolTip(this.cutStep, "Delete the selected Step or \r\nmultiple selected steps.");
            this.cutStep.UseVisualStyleBackColor = true;
            this.cutStep.Click += new System.EventHandler(this.cutStep_Click);
            // 
            // pasteStep
            // 
            this.pasteStep.ContextMenuStrip = this.contextMenuStripForHelp;
            this.helpProvider1.SetHelpKeyword(this.pasteStep, "Editing_a_Script.html");
            this.helpProvider1.SetHelpNavigator(this.pasteStep, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.pasteStep, "");
            this.pasteStep.Location = new System.Drawing.Point(11, 166);
            this.pasteStep.Name = "pasteStep";
            this.helpProvider1.SetShowHelp(this.pasteStep, true);
            this.pasteStep.Size = new System.Drawing.Size(75, 23);
            this.pasteStep.TabIndex = 5;
            this.pasteStep.Tag = "Edit";
            this.pasteStep.Text = "Paste";
            this.toolTip1.SetToolTip(this.pasteStep, "Paste the Steps from the paste buffer.\r\nPasting multiple steps is allowed.");
            this.pasteStep.UseVisualStyleBackColor = true;
            this.pasteStep.Click += new System.EventHandler(this.pasteStep_Click);
            // 
            // deleteStep
            // 
            this.deleteStep.ContextMenuStrip = this.contextMenuStripForHelp;
            this.helpProvider1.SetHelpKeyword(this.deleteStep, "Editing_a_Script.html");
            this.helpProvider1.SetHelpNavigator(this.deleteStep, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.deleteStep, "");
            this.deleteStep.Location = new System.Drawing.Point(11, 195);
            this.deleteStep.Name = "deleteStep";
            this.helpProvider1.SetShowHelp(this.deleteStep, true);
            this.deleteStep.Size = new System.Drawing.Size(75, 23);
            this.deleteStep.TabIndex = 6;
            this.deleteStep.Tag = "Edit";
            this.deleteStep.Text = "Delete";
            this.toolTip1.SetToolTip(this.deleteStep, "Delete the selected Step or \r\nmultiple selected steps.");
            this.deleteStep.UseVisualStyleBackColor = true;
            this.deleteStep.Click += new System.EventHandler(this.deleteStep_Click);
            // 
            // editStep
            // 
            this.editStep.ContextMenuStrip = this.contextMenuStripForHelp;
            this.helpProvider1.SetHelpKeyword(this.editStep, "Editing_a_Script.html");
            this.helpProvider1.SetHelpNavigator(this.editStep, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.editStep, "");
            this.editStep.Location = new System.Drawing.Point(11, 50);
            this.editStep.Name = "editStep";
            this.helpProvider1.SetShowHelp(this.editStep, true);
            this.editStep.Size = new System.Drawing.Size(75, 23);
            this.editStep.TabIndex = 1;
            this.editStep.Tag = "Edit";
            this.editStep.Text = "Edit Step";
            this.toolTip1.SetToolTip(this.editStep, "Edit the selected step");
            this.editStep.UseVisualStyleBackColor = true;
            this.editStep.Click += new System.EventHandler(this.editStep_Click);
            // 
            // addStep
            // 
            this.addStep.ContextMenuStrip = this.contextMenuStripForHelp;
            this.helpProvider1.SetHelpKeyword(this.addStep, "Editing_a_Script.html");
            this.helpProvider1.SetHelpNavigator(this.addStep, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.addStep, "");
            this.addStep.Location = new System.Drawing.Point(11, 21);
            this.addStep.Name = "addStep";
            this.helpProvider1.SetShowHelp(this.addStep, true);
            this.addStep.Size = new System.Drawing.Size(75, 23);
            this.addStep.TabIndex = 0;
            this.addStep.Tag = "Edit";
            this.addStep.Text = "Add Step";
            this.toolTip1.SetToolTip(this.addStep, "Add a step to the current script below the currently selected step.\r\nIf no step i" +
        "s selected it will be added to the bottom.");
            this.addStep.UseVisualStyleBackColor = true;
            this.addStep.Click += new System.EventHandler(this.addStep_Click);
            // 
            // copyStep
            // 
            this.copyStep.ContextMenuStrip = this.contextMenuStripForHelp;
            this.helpProvider1.SetHelpKeyword(this.copyStep, "Editing_a_Script.html");
            this.helpProvider1.SetHelpNavigator(this.copyStep, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.copyStep, "");
            this.copyStep.Location = new System.Drawing.Point(11, 137);
            this.copyStep.Name = "copyStep";
            this.helpProvider1.SetShowHelp(this.copyStep, true);
            this.copyStep.Size = new System.Drawing.Size(75, 23);
            this.copyStep.TabIndex = 4;
            this.copyStep.Tag = "Edit";
            this.copyStep.Text = "Copy";
            this.toolTip1.SetToolTip(this.copyStep, "Copy the selected step or steps\r\n into the paste buffer");
            this.copyStep.UseVisualStyleBackColor = true;
            this.copyStep.Click += new System.EventHandler(this.copyStep_Click);
            // 
            // moveDown
            // 
            this.moveDown.ContextMenuStrip = this.contextMenuStripForHelp;
            this.helpProvider1.SetHelpKeyword(this.moveDown, "Editing_a_Script.html");
            this.helpProvider1.SetHelpNavigator(this.moveDown, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.moveDown, "");
            this.moveDown.Location = new System.Drawing.Point(11, 108);
            this.moveDown.Name = "moveDown";
            this.helpProvider1.SetShowHelp(this.moveDown, true);
            this.moveDown.Size = new System.Drawing.Size(75, 23);
            this.moveDown.TabIndex = 3;
            this.moveDown.Tag = "Edit";
            this.moveDown.Text = "Move Down";
            this.toolTip1.SetToolTip(this.moveDown, "Move the selected steps down one line.\r\nMoving multiple steps is supported.");
            this.moveDown.UseVisualStyleBackColor = true;
            this.moveDown.Click += new System.EventHandler(this.moveDown_Click);
            // 
            // moveUp
            // 
            this.moveUp.ContextMenuStrip = this.contextMenuStripForHelp;
            this.helpProvider1.SetHelpKeyword(this.moveUp, "Editing_a_Script.html");
            this.helpProvider1.SetHelpNavigator(this.moveUp, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.moveUp, "");
            this.moveUp.Location = new System.Drawing.Point(11, 79);
            this.moveUp.Name = "moveUp";
            this.helpProvider1.SetShowHelp(this.moveUp, true);
            this.moveUp.Size = new System.Drawing.Size(75, 23);
            this.moveUp.TabIndex = 2;
            this.moveUp.Tag = "Edit";
            this.moveUp.Text = "Move Up";
            this.toolTip1.SetToolTip(this.moveUp, "Move the selected steps up one line.\r\nMoving multiple steps is supported.");
            this.moveUp.UseVisualStyleBackColor = true;
            this.moveUp.Click += new System.EventHandler(this.moveUp_Click);
            // 
            // mainMenu
            // 
            this.mainMenu.ContextMenuStrip = this.contextMenuStripForHelp;
            this.helpProvider1.SetHelpKeyword(this.mainMenu, "Menu.html");
            this.helpProvider1.SetHelpNavigator(this.mainMenu, System.Windows.Forms.HelpNavigator.Topic);
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mainMenuFile,
            this.mainMenuEdit,
            this.mainMenuCommunications,
            this.runToolStripMenuItem,
            this.gAPToolStripMenuItem1,
            this.debugToolStripMenuItem,
            this.mainMenuHelp});
            this.mainMenu.Location = new System.Drawing.Point(0, 0);
            this.mainMenu.Name = "mainMenu";
            this.helpProvider1.SetShowHelp(this.mainMenu, true);
            this.mainMenu.Size = new System.Drawing.Size(774, 24);
            this.mainMenu.TabIndex = 0;
            this.mainMenu.Tag = "MainMenu";
            this.mainMenu.Text = "mainMenu";
            // 
            // mainMenuFile
            // 
            this.mainMenuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newTestScript,
            this.toolStripSeparator4,
            this.openScript,
            this.saveScript,
            this.saveTestScriptAs,
            this.saveAllScripts,
            this.updateAllToolStripMenuItem,
            this.checkSwitchesToolStripMenuItem,
            this.toolStripSeparator8,
            this.RefreshProjectFolderToolStripMenuItem,
            this.setProjectFolderToolStripMenuItem1,
            this.toolStripSeparator23,
            this.closeScript,
            this.closeAllScriptFiles,
            this.toolStripSeparator5,
            this.mnuRecentFiles,
            this.toolStripSeparator6,
            this.fileExit});
            this.mainMenuFile.Name = "mainMenuFile";
            this.mainMenuFile.Size = new System.Drawing.Size(37, 20);
            this.mainMenuFile.Text = "File";
            // 
            // newTestScript
            // 
            this.newTestScript.Name = "newTestScript";
            this.newTestScript.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.newTestScript.Size = new System.Drawing.Size(249, 22);
            this.newTestScript.Text = "New";
            this.newTestScript.Click += new System.EventHandler(this.newScript_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(246, 6);
            // 
            // openScript
            // 
            this.openScript.Name = "openScript";
            this.openScript.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.openScript.Size = new System.Drawing.Size(249, 22);
            this.openScript.Text = "Open...";
            this.openScript.Click += new System.EventHandler(this.openScript_Click);
            // 
            // saveScript
            // 
            this.saveScript.Name = "saveScript";
            this.saveScript.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.saveScript.Size = new System.Drawing.Size(249, 22);
            this.saveScript.Text = "Save...";
            this.saveScript.Click += new System.EventHandler(this.SaveScript_Click);
            // 
            // saveTestScriptAs
            // 
            this.saveTestScriptAs.Name = "saveTestScriptAs";
            this.saveTestScriptAs.Size = new System.Drawing.Size(249, 22);
            this.saveTestScriptAs.Text = "Save As...";
            this.saveTestScriptAs.Click += new System.EventHandler(this.SaveScriptAs_Click);
            // 
            // saveAllScripts
            // 
            this.saveAllScripts.Name = "saveAllScripts";
            this.saveAllScripts.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.S)));
            this.saveAllScripts.Size = new System.Drawing.Size(249, 22);
            this.saveAllScripts.Text = "Save All";
            this.saveAllScripts.Click += new System.EventHandler(this.saveAllScripts_Click);
            // 
            // updateAllToolStripMenuItem
            // 
            this.updateAllToolStripMenuItem.Name = "updateAllToolStripMenuItem";
            this.updateAllToolStripMenuItem.ShowShortcutKeys = false;
            this.updateAllToolStripMenuItem.Size = new System.Drawing.Size(249, 22);
            this.updateAllToolStripMenuItem.Text = "Update all to the latest format";
            this.updateAllToolStripMenuItem.ToolTipText = "Update all scripts in the project to the latest format";
            this.updateAllToolStripMenuItem.Click += new System.EventHandler(this.updateAllToolStripMenuItem_Click);
            // 
            // checkSwitchesToolStripMenuItem
            // 
            this.checkSwitchesToolStripMenuItem.Name = "checkSwitchesToolStripMenuItem";
            this.checkSwitchesToolStripMenuItem.Size = new System.Drawing.Size(249, 22);
            this.checkSwitchesToolStripMenuItem.Text = "Check Input/Output Descriptions";
            this.checkSwitchesToolStripMenuItem.Click += new System.EventHandler(this.checkSwitchesToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(246, 6);
            // 
            // RefreshProjectFolderToolStripMenuItem
            // 
            this.RefreshProjectFolderToolStripMenuItem.Name = "RefreshProjectFolderToolStripMenuItem";
            this.RefreshProjectFolderToolStripMenuItem.Size = new System.Drawing.Size(249, 22);
            this.RefreshProjectFolderToolStripMenuItem.Text = "Refresh Project Folder";
            this.RefreshProjectFolderToolStripMenuItem.Click += new System.EventHandler(this.RefreshProjectFolderToolStripMenuItem_Click);
            // 
            // setProjectFolderToolStripMenuItem1
            // 
            this.setProjectFolderToolStripMenuItem1.Name = "setProjectFolderToolStripMenuItem1";
            this.setProjectFolderToolStripMenuItem1.Size = new System.Drawing.Size(249, 22);
            this.setProjectFolderToolStripMenuItem1.Text = "Set Project Folder";
            this.setProjectFolderToolStripMenuItem1.Click += new System.EventHandler(this.setProjectFolderToolStripMenuItem_Click);
            // 
            // toolStripSeparator23
            // 
            this.toolStripSeparator23.Name = "toolStripSeparator23";
            this.toolStripSeparator23.Size = new System.Drawing.Size(246, 6);
            // 
            // closeScript
            // 
            this.closeScript.Name = "closeScript";
            this.closeScript.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W)));
            this.closeScript.Size = new System.Drawing.Size(249, 22);
            this.closeScript.Text = "Close";
            this.closeScript.ToolTipText = "Close current script";
            this.closeScript.Click += new System.EventHandler(this.closeScript_Click);
            // 
            // closeAllScriptFiles
            // 
            this.closeAllScriptFiles.Name = "closeAllScriptFiles";
            this.closeAllScriptFiles.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.W)));
            this.closeAllScriptFiles.Size = new System.Drawing.Size(249, 22);
            this.closeAllScriptFiles.Text = "Close All";
            this.closeAllScriptFiles.Click += new System.EventHandler(this.closeAllScriptFiles_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(246, 6);
            // 
            // mnuRecentFiles
            // 
            this.mnuRecentFiles.Enabled = false;
            this.mnuRecentFiles.Name = "mnuRecentFiles";
            this.mnuRecentFiles.Size = new System.Drawing.Size(249, 22);
            this.mnuRecentFiles.Text = "Recent Files";
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(246, 6);
            // 
            // fileExit
            // 
            this.fileExit.Name = "fileExit";
            this.fileExit.Size = new System.Drawing.Size(249, 22);
            this.fileExit.Text = "Exit";
            this.fileExit.Click += new System.EventHandler(this.fileExit_Click);
            // 
            // mainMenuEdit
            // 
            this.mainMenuEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuAddStep,
            this.mnueditStep,
            this.cutRow,
            this.delRow,
            this.copyRow,
            this.pasteRow,
            this.moveStepUp,
            this.moveStepDown,
            this.toolStripSeparator2,
            this.editOptions,
            this.toolStripSeparator17,
            this.undoToolStripMenuItem,
            this.redoToolStripMenuItem});
            this.mainMenuEdit.Name = "mainMenuEdit";
            this.mainMenuEdit.Size = new System.Drawing.Size(39, 20);
            this.mainMenuEdit.Text = "Edit";
            // 
            // mnuAddStep
            // 
            this.mnuAddStep.Name = "mnuAddStep";
            this.mnuAddStep.Size = new System.Drawing.Size(222, 22);
            this.mnuAddStep.Text = "Add Step (Ins)";
            this.mnuAddStep.Click += new System.EventHandler(this.addStep_Click);
            // 
            // mnueditStep
            // 
            this.mnueditStep.Name = "mnueditStep";
            this.mnueditStep.Size = new System.Drawing.Size(222, 22);
            this.mnueditStep.Text = "Edit Step (double click)";
            this.mnueditStep.Click += new System.EventHandler(this.editStep_Click);
            // 
            // cutRow
            // 
            this.cutRow.Name = "cutRow";
            this.cutRow.Size = new System.Drawing.Size(222, 22);
            this.cutRow.Text = "Cut Steps (Ctrl+X)";
            this.cutRow.Click += new System.EventHandler(this.cutStep_Click);
            // 
            // delRow
            // 
            this.delRow.Name = "delRow";
            this.delRow.Size = new System.Drawing.Size(222, 22);
            this.delRow.Text = "Delete Steps (Del)";
            this.delRow.Click += new System.EventHandler(this.deleteStep_Click);
            // 
            // copyRow
            // 
            this.copyRow.Name = "copyRow";
            this.copyRow.Size = new System.Drawing.Size(222, 22);
            this.copyRow.Text = "Copy Steps (Ctrl+C))";
            this.copyRow.Click += new System.EventHandler(this.copyStep_Click);
            // 
            // pasteRow
            // 
            this.pasteRow.Name = "pasteRow";
            this.pasteRow.Size = new System.Drawing.Size(222, 22);
            this.pasteRow.Text = "Paste Steps (Ctrl+V)";
            this.pasteRow.Click += new System.EventHandler(this.pasteStep_Click);
            // 
            // moveStepUp
            // 
            this.moveStepUp.Name = "moveStepUp";
            this.moveStepUp.Size = new System.Drawing.Size(222, 22);
            this.moveStepUp.Text = "Move Steps Up (Ctrl+Up)";
            this.moveStepUp.Click += new System.EventHandler(this.moveUp_Click);
            // 
            // moveStepDown
            // 
            this.moveStepDown.Name = "moveStepDown";
            this.moveStepDown.Size = new System.Drawing.Size(222, 22);
            this.moveStepDown.Text = "Move Steps Down (Ctrl+Dn)";
            this.moveStepDown.Click += new System.EventHandler(this.moveDown_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(219, 6);
            // 
            // editOptions
            // 
            this.editOptions.Name = "editOptions";
            this.editOptions.Size = new System.Drawing.Size(222, 22);
            this.editOptions.Text = "Options";
            this.editOptions.Click += new System.EventHandler(this.editOptions_Click);
            // 
            // toolStripSeparator17
            // 
            this.toolStripSeparator17.Name = "toolStripSeparator17";
            this.toolStripSeparator17.Size = new System.Drawing.Size(219, 6);
            // 
            // undoToolStripMenuItem
            // 
            this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
            this.undoToolStripMenuItem.ShortcutKeyDisplayString = "";
            this.undoToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.undoToolStripMenuItem.Text = "Undo (Ctrl+Z)";
            this.undoToolStripMenuItem.ToolTipText = "Undo last command edit";
            this.undoToolStripMenuItem.Click += new System.EventHandler(this.undoToolStripMenuItem_Click);
            // 
            // redoToolStripMenuItem
            // 
            this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
            this.redoToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.redoToolStripMenuItem.Text = "Redo (Ctrl+Y)";
            this.redoToolStripMenuItem.ToolTipText = "Redo Last Undo";
            this.redoToolStripMenuItem.Click += new System.EventHandler(this.redoToolStripMenuItem_Click);
            // 
            // mainMenuCommunications
            // 
            this.mainMenuCommunications.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.startComm,
            this.stopComm,
            this.toolStripSeparator7,
            this.communicationSetupToolStripMenuItem});
            this.mainMenuCommunications.Name = "mainMenuCommunications";
            this.mainMenuCommunications.Size = new System.Drawing.Size(111, 20);
            this.mainMenuCommunications.Text = "Communications";
            // 
            // startComm
            // 
            this.startComm.Name = "startComm";
            this.startComm.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F5 | System.Windows.Forms.Keys.Alt)));
            this.startComm.Size = new System.Drawing.Size(169, 22);
            this.startComm.Text = "Start";
            this.startComm.Click += new System.EventHandler(this.startComm_Click);
            // 
            // stopComm
            // 
            this.stopComm.Enabled = false;
            this.stopComm.Name = "stopComm";
            this.stopComm.Size = new System.Drawing.Size(169, 22);
            this.stopComm.Text = "Stop";
            this.stopComm.Click += new System.EventHandler(this.stopComm_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(166, 6);
            // 
            // communicationSetupToolStripMenuItem
            // 
            this.communicationSetupToolStripMenuItem.Name = "communicationSetupToolStripMenuItem";
            this.communicationSetupToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F7 | System.Windows.Forms.Keys.Alt)));
            this.communicationSetupToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.communicationSetupToolStripMenuItem.Text = "Configure";
            this.communicationSetupToolStripMenuItem.Click += new System.EventHandler(this.communicationSetupToolStripMenuItem_Click);
            // 
            // runToolStripMenuItem
            // 
            this.runToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.runToolStripMenuItem1,
            this.runAndBypassMessageboxesToolStripMenuItem,
            this.stopToolStripMenuItem,
            this.pauseToolStripMenuItem,
            this.singleStepToolStripMenuItem,
            this.autoValidateToolStripMenuItem,
            this.toolStripSeparator14,
            this.validateToolStripMenuItem});
            this.runToolStripMenuItem.Name = "runToolStripMenuItem";
            this.runToolStripMenuItem.Size = new System.Drawing.Size(40, 20);
            this.runToolStripMenuItem.Text = "Run";
            // 
            // runToolStripMenuItem1
            // 
            this.runToolStripMenuItem1.Enabled = false;
            this.runToolStripMenuItem1.Name = "runToolStripMenuItem1";
            this.runToolStripMenuItem1.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.runToolStripMenuItem1.Size = new System.Drawing.Size(273, 22);
            this.runToolStripMenuItem1.Text = "Run";
            this.runToolStripMenuItem1.Click += new System.EventHandler(this.runTest_Click);
            // 
            // runAndBypassMessageboxesToolStripMenuItem
            // 
            this.runAndBypassMessageboxesToolStripMenuItem.Name = "runAndBypassMessageboxesToolStripMenuItem";
            this.runAndBypassMessageboxesToolStripMenuItem.Size = new System.Drawing.Size(273, 22);
            this.runAndBypassMessageboxesToolStripMenuItem.Text = "Run and Bypass MSGBOX Commands";
            this.runAndBypassMessageboxesToolStripMenuItem.Click += new System.EventHandler(this.runAndBypassMessageboxes_Click);
            // 
            // stopToolStripMenuItem
            // 
            this.stopToolStripMenuItem.Enabled = false;
            this.stopToolStripMenuItem.Name = "stopToolStripMenuItem";
            this.stopToolStripMenuItem.Size = new System.Drawing.Size(273, 22);
            this.stopToolStripMenuItem.Text = "Stop";
            this.stopToolStripMenuItem.Click += new System.EventHandler(this.stopTest_Click);
            // 
            // pauseToolStripMenuItem
            // 
            this.pauseToolStripMenuItem.Enabled = false;
            this.pauseToolStripMenuItem.Name = "pauseToolStripMenuItem";
            this.pauseToolStripMenuItem.Size = new System.Drawing.Size(273, 22);
            this.pauseToolStripMenuItem.Text = "Pause";
            this.pauseToolStripMenuItem.Click += new System.EventHandler(this.pauseTest_Click);
            // 
            // singleStepToolStripMenuItem
            // 
            this.singleStepToolStripMenuItem.Enabled = false;
            this.singleStepToolStripMenuItem.Name = "singleStepToolStripMenuItem";
            this.singleStepToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F10;
            this.singleStepToolStripMenuItem.Size = new System.Drawing.Size(273, 22);
            this.singleStepToolStripMenuItem.Text = "Single Step";
            this.singleStepToolStripMenuItem.ToolTipText = "Step across (execute command) F10";
            this.singleStepToolStripMenuItem.Click += new System.EventHandler(this.singleStepTest_Click);
            // 
            // autoValidateToolStripMenuItem
            // 
            this.autoValidateToolStripMenuItem.CheckOnClick = true;
            this.autoValidateToolStripMenuItem.Name = "autoValidateToolStripMenuItem";
            this.autoValidateToolStripMenuItem.Size = new System.Drawing.Size(273, 22);
            this.autoValidateToolStripMenuItem.Text = "Validate Script on Run";
            this.autoValidateToolStripMenuItem.Click += new System.EventHandler(this.autoValidateToolStripMenuItem_Click);
            // 
            // toolStripSeparator14
            // 
            this.toolStripSeparator14.Name = "toolStripSeparator14";
            this.toolStripSeparator14.Size = new System.Drawing.Size(270, 6);
            // 
            // validateToolStripMenuItem
            // 
            this.validateToolStripMenuItem.Enabled = false;
            this.validateToolStripMenuItem.Name = "validateToolStripMenuItem";
            this.validateToolStripMenuItem.Size = new System.Drawing.Size(273, 22);
            this.validateToolStripMenuItem.Text = "Validate";
            this.validateToolStripMenuItem.Click += new System.EventHandler(this.validateTest_Click);
            // 
            // gAPToolStripMenuItem1
            // 
            this.gAPToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectGAPToolStripMenuItem});
            this.gAPToolStripMenuItem1.Name = "gAPToolStripMenuItem1";
            this.gAPToolStripMenuItem1.Size = new System.Drawing.Size(63, 20);
            this.gAPToolStripMenuItem1.Text = "--> GAP";
            // 
            // selectGAPToolStripMenuItem
            // 
            this.selectGAPToolStripMenuItem.Name = "selectGAPToolStripMenuItem";
            this.selectGAPToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.selectGAPToolStripMenuItem.Text = "Reselect GAP";
            this.selectGAPToolStripMenuItem.Click += new System.EventHandler(this.selectGAPToolStripMenuItem_Click);
            // 
            // debugToolStripMenuItem
            // 
            this.debugToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewLocalVariablesToolStripMenuItem,
            this.toolStripSeparator1,
            this.removeAllBreakpointsToolStripMenuItem,
            this.findAllBreakpointsToolStripMenuItem,
            this.selectGAPToolStripMenuItemggggg});
            this.debugToolStripMenuItem.Name = "debugToolStripMenuItem";
            this.debugToolStripMenuItem.Size = new System.Drawing.Size(54, 20);
            this.debugToolStripMenuItem.Text = "Debug";
            // 
            // viewLocalVariablesToolStripMenuItem
            // 
            this.viewLocalVariablesToolStripMenuItem.Name = "viewLocalVariablesToolStripMenuItem";
            this.viewLocalVariablesToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.viewLocalVariablesToolStripMenuItem.Text = "View Local Variables";
            this.viewLocalVariablesToolStripMenuItem.Click += new System.EventHandler(this.viewLocalVariablesToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(272, 6);
            // 
            // removeAllBreakpointsToolStripMenuItem
            // 
            this.removeAllBreakpointsToolStripMenuItem.Name = "removeAllBreakpointsToolStripMenuItem";
            this.removeAllBreakpointsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.F9)));
            this.removeAllBreakpointsToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.removeAllBreakpointsToolStripMenuItem.Text = "Remove all breakpoints";
            this.removeAllBreakpointsToolStripMenuItem.Click += new System.EventHandler(this.removeAllBreakpointsToolStripMenuItem_Click);
            // 
            // findAllBreakpointsToolStripMenuItem
            // 
            this.findAllBreakpointsToolStripMenuItem.Name = "findAllBreakpointsToolStripMenuItem";
            this.findAllBreakpointsToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.findAllBreakpointsToolStripMenuItem.Text = "Find all breakpoints";
            this.findAllBreakpointsToolStripMenuItem.Click += new System.EventHandler(this.findAllBreakpointsToolStripMenuItem_Click);
            // 
            // selectGAPToolStripMenuItemggggg
            // 
            this.selectGAPToolStripMenuItemggggg.Name = "selectGAPToolStripMenuItemggggg";
            this.selectGAPToolStripMenuItemggggg.Size = new System.Drawing.Size(275, 22);
            this.selectGAPToolStripMenuItemggggg.Text = "Select  --> GAP";
            this.selectGAPToolStripMenuItemggggg.Click += new System.EventHandler(this.selectGAPToolStripMenuItem_Click);
            // 
            // mainMenuHelp
            // 
            this.mainMenuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.searchToolStripMenuItem,
            this.contentsToolStripMenuItem,
            this.indexToolStripMenuItem,
            this.toolStripSeparator9,
            this.enableToolTipsToolStripMenuItem,
            this.toolStripSeparator10,
            this.helpAbout});
            this.mainMenuHelp.Name = "mainMenuHelp";
            this.mainMenuHelp.Size = new System.Drawing.Size(44, 20);
            this.mainMenuHelp.Text = "Help";
            this.mainMenuHelp.DropDownOpening += new System.EventHandler(this.mainMenuHelp_DropDownOpening);
            // 
            // searchToolStripMenuItem
            // 
            this.searchToolStripMenuItem.Name = "searchToolStripMenuItem";
            this.searchToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.searchToolStripMenuItem.Text = "Search";
            this.searchToolStripMenuItem.Click += new System.EventHandler(this.searchToolStripMenuItem_Click);
            // 
            // contentsToolStripMenuItem
            // 
            this.contentsToolStripMenuItem.Name = "contentsToolStripMenuItem";
            this.contentsToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.contentsToolStripMenuItem.Text = "Contents";
            this.contentsToolStripMenuItem.Click += new System.EventHandler(this.contentsToolStripMenuItem_Click);
            // 
            // indexToolStripMenuItem
            // 
            this.indexToolStripMenuItem.Name = "indexToolStripMenuItem";
            this.indexToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.indexToolStripMenuItem.Text = "Index";
            this.indexToolStripMenuItem.Click += new System.EventHandler(this.indexToolStripMenuItem_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(151, 6);
            // 
            // enableToolTipsToolStripMenuItem
            // 
            this.enableToolTipsToolStripMenuItem.CheckOnClick = true;
            this.enableToolTipsToolStripMenuItem.Name = "enableToolTipsToolStripMenuItem";
            this.enableToolTipsToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.enableToolTipsToolStripMenuItem.Text = "Show Tool Tips";
            this.enableToolTipsToolStripMenuItem.CheckedChanged += new System.EventHandler(this.enableToolTipsToolStripMenuItem_CheckedChanged);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(151, 6);
            // 
            // helpAbout
            // 
            this.helpAbout.Name = "helpAbout";
            this.helpAbout.Size = new System.Drawing.Size(154, 22);
            this.helpAbout.Text = "About AT";
            this.helpAbout.Click += new System.EventHandler(this.helpAbout_Click);
            // 
            // modelTime
            // 
            this.modelTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.modelTime.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.modelTime.Location = new System.Drawing.Point(668, 164);
            this.modelTime.Name = "modelTime";
            this.modelTime.Size = new System.Drawing.Size(94, 15);
            this.modelTime.TabIndex = 7;
            this.modelTime.Text = "00:00:00:000";
            this.modelTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.modelTime, "Model time from GAP node");
            this.modelTime.Paint += new System.Windows.Forms.PaintEventHandler(this.modelTime_Paint);
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(681, 149);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Model Time";
            // 
            // radioButtonSend
            // 
            this.radioButtonSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.radioButtonSend.ContextMenuStrip = this.contextMenuStripForHelp;
            this.helpProvider1.SetHelpKeyword(this.radioButtonSend, "Communications.html");
            this.helpProvider1.SetHelpNavigator(this.radioButtonSend, System.Windows.Forms.HelpNavigator.Topic);
            this.radioButtonSend.ImageAlign = System.Drawing.ContentAlignment.TopRight;
            this.radioButtonSend.Location = new System.Drawing.Point(9, 19);
            this.radioButtonSend.Name = "radioButtonSend";
            this.helpProvider1.SetShowHelp(this.radioButtonSend, true);
            this.radioButtonSend.Size = new System.Drawing.Size(64, 17);
            this.radioButtonSend.TabIndex = 4;
            this.radioButtonSend.TabStop = true;
            this.radioButtonSend.Tag = "Communications";
            this.radioButtonSend.Text = "Sending";
            this.toolTip1.SetToolTip(this.radioButtonSend, "Blinks when data is sent from AT");
            this.radioButtonSend.UseVisualStyleBackColor = true;
            // 
            // radioButtonRec
            // 
            this.radioButtonRec.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.radioButtonRec.ContextMenuStrip = this.contextMenuStripForHelp;
            this.helpProvider1.SetHelpKeyword(this.radioButtonRec, "Communications.html");
            this.helpProvider1.SetHelpNavigator(this.radioButtonRec, System.Windows.Forms.HelpNavigator.Topic);
            this.radioButtonRec.ImageAlign = System.Drawing.ContentAlignment.TopRight;
            this.radioButtonRec.Location = new System.Drawing.Point(9, 38);
            this.radioButtonRec.Name = "radioButtonRec";
            this.helpProvider1.SetShowHelp(this.radioButtonRec, true);
            this.radioButtonRec.Size = new System.Drawing.Size(73, 17);
            this.radioButtonRec.TabIndex = 5;
            this.radioButtonRec.TabStop = true;
            this.radioButtonRec.Tag = "Communications";
            this.radioButtonRec.Text = "Receiving";
            this.toolTip1.SetToolTip(this.radioButtonRec, "Blinks when data is received by AT");
            this.radioButtonRec.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.ContextMenuStrip = this.contextMenuStripForHelp;
            this.groupBox1.Controls.Add(this.radioButtonSend);
            this.groupBox1.Controls.Add(this.radioButtonRec);
            this.helpProvider1.SetHelpKeyword(this.groupBox1, "Communications.html");
            this.helpProvider1.SetHelpNavigator(this.groupBox1, System.Windows.Forms.HelpNavigator.Topic);
            this.groupBox1.Location = new System.Drawing.Point(667, 85);
            this.groupBox1.Name = "groupBox1";
            this.helpProvider1.SetShowHelp(this.groupBox1, true);
            this.groupBox1.Size = new System.Drawing.Size(95, 61);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Tag = "Communications";
            this.groupBox1.Text = "Comm Status";
            this.toolTip1.SetToolTip(this.groupBox1, "Flashes when data is sent or received from an CE");
            // 
            // timerUpdateCommStat
            // 
            this.timerUpdateCommStat.Enabled = true;
            this.timerUpdateCommStat.Interval = 250;
            this.timerUpdateCommStat.Tick += new System.EventHandler(this.timerUpdateCommStat_Tick);
            // 
            // printDialog1
            // 
            this.printDialog1.UseEXDialog = true;
            // 
            // printDocument1
            // 
            this.printDocument1.BeginPrint += new System.Drawing.Printing.PrintEventHandler(this.printDocument1_BeginPrint);
            this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
            // 
            // helpProvider1
            // 
            this.helpProvider1.HelpNamespace = "AT Help.chm";
            // 
            // toolTip1
            // 
            this.toolTip1.IsBalloon = true;
            this.toolTip1.ShowAlways = true;
            // 
            // tsbOpenFile
            // 
            this.tsbOpenFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbOpenFile.Image = ((System.Drawing.Image)(resources.GetObject("tsbOpenFile.Image")));
            this.tsbOpenFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbOpenFile.Name = "tsbOpenFile";
            this.tsbOpenFile.Size = new System.Drawing.Size(23, 22);
            this.tsbOpenFile.Text = "Open File";
            this.tsbOpenFile.ToolTipText = "Open File";
            this.tsbOpenFile.Click += new System.EventHandler(this.openScript_Click);
            // 
            // tsbCloseFile
            // 
            this.tsbCloseFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbCloseFile.Image = ((System.Drawing.Image)(resources.GetObject("tsbCloseFile.Image")));
            this.tsbCloseFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbCloseFile.Name = "tsbCloseFile";
            this.tsbCloseFile.Size = new System.Drawing.Size(23, 22);
            this.tsbCloseFile.Text = "Close File";
            this.tsbCloseFile.ToolTipText = "Close File";
            this.tsbCloseFile.Click += new System.EventHandler(this.closeScript_Click);
            // 
            // tsbSaveFile
            // 
            this.tsbSaveFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSaveFile.Image = ((System.Drawing.Image)(resources.GetObject("tsbSaveFile.Image")));
            this.tsbSaveFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSaveFile.Name = "tsbSaveFile";
            this.tsbSaveFile.Size = new System.Drawing.Size(23, 22);
            this.tsbSaveFile.Text = "Save File";
            this.tsbSaveFile.ToolTipText = "Save File";
            this.tsbSaveFile.Click += new System.EventHandler(this.SaveScript_Click);
            // 
            // tsbSaveAll
            // 
            this.tsbSaveAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSaveAll.Image = ((System.Drawing.Image)(resources.GetObject("tsbSaveAll.Image")));
            this.tsbSaveAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSaveAll.Name = "tsbSaveAll";
            this.tsbSaveAll.Size = new System.Drawing.Size(23, 22);
            this.tsbSaveAll.Text = "Save All";
            this.tsbSaveAll.Click += new System.EventHandler(this.saveAllScripts_Click);
            // 
            // toolStripSeparator18
            // 
            this.toolStripSeparator18.Name = "toolStripSeparator18";
            this.toolStripSeparator18.Size = new System.Drawing.Size(6, 25);
            // 
            // tsbRunScript
            // 
            this.tsbRunScript.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRunScript.Image = ((System.Drawing.Image)(resources.GetObject("tsbRunScript.Image")));
            this.tsbRunScript.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbRunScript.Name = "tsbRunScript";
            this.tsbRunScript.Size = new System.Drawing.Size(23, 22);
            this.tsbRunScript.Text = "Run Script";
            this.tsbRunScript.Click += new System.EventHandler(this.runTest_Click);
            // 
            // tsbSingleStep
            // 
            this.tsbSingleStep.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSingleStep.Image = ((System.Drawing.Image)(resources.GetObject("tsbSingleStep.Image")));
            this.tsbSingleStep.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSingleStep.Name = "tsbSingleStep";
            this.tsbSingleStep.Size = new System.Drawing.Size(23, 22);
            this.tsbSingleStep.Text = "Single Step";
            this.tsbSingleStep.Click += new System.EventHandler(this.singleStepTest_Click);
            // 
            // tsbStop
            // 
            this.tsbStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbStop.Image = ((System.Drawing.Image)(resources.GetObject("tsbStop.Image")));
            this.tsbStop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbStop.Name = "tsbStop";
            this.tsbStop.Size = new System.Drawing.Size(23, 22);
            this.tsbStop.Text = "Stop";
            this.tsbStop.Click += new System.EventHandler(this.stopTest_Click);
            // 
            // tsbPauseScript
            // 
            this.tsbPauseScript.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbPauseScript.Image = ((System.Drawing.Image)(resources.GetObject("tsbPauseScript.Image")));
            this.tsbPauseScript.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbPauseScript.Name = "tsbPauseScript";
            this.tsbPauseScript.Size = new System.Drawing.Size(23, 22);
            this.tsbPauseScript.Text = "Pause Script";
            this.tsbPauseScript.Click += new System.EventHandler(this.pauseTest_Click);
            // 
            // toolStripSeparator19
            // 
            this.toolStripSeparator19.Name = "toolStripSeparator19";
            this.toolStripSeparator19.Size = new System.Drawing.Size(6, 25);
            // 
            // tsbAddStep
            // 
            this.tsbAddStep.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAddStep.Image = ((System.Drawing.Image)(resources.GetObject("tsbAddStep.Image")));
            this.tsbAddStep.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbAddStep.Name = "tsbAddStep";
            this.tsbAddStep.Size = new System.Drawing.Size(23, 22);
            this.tsbAddStep.Text = "Add Step";
            this.tsbAddStep.Click += new System.EventHandler(this.addStep_Click);
            // 
            // tsbEditStep
            // 
            this.tsbEditStep.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbEditStep.Image = ((System.Drawing.Image)(resources.GetObject("tsbEditStep.Image")));
            this.tsbEditStep.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbEditStep.Name = "tsbEditStep";
            this.tsbEditStep.Size = new System.Drawing.Size(23, 22);
            this.tsbEditStep.Text = "Edit Step";
            this.tsbEditStep.Click += new System.EventHandler(this.editStep_Click);
            // 
            // tsbMoveUp
            // 
            this.tsbMoveUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbMoveUp.Image = ((System.Drawing.Image)(resources.GetObject("tsbMoveUp.Image")));
            this.tsbMoveUp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbMoveUp.Name = "tsbMoveUp";
            this.tsbMoveUp.Size = new System.Drawing.Size(23, 22);
            this.tsbMoveUp.Text = "Move Up";
            this.tsbMoveUp.Click += new System.EventHandler(this.moveUp_Click);
            // 
            // tsbMoveDown
            // 
            this.tsbMoveDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbMoveDown.Image = ((System.Drawing.Image)(resources.GetObject("tsbMoveDown.Image")));
            this.tsbMoveDown.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbMoveDown.Name = "tsbMoveDown";
            this.tsbMoveDown.Size = new System.Drawing.Size(23, 22);
            this.tsbMoveDown.Text = "Move Down";
            this.tsbMoveDown.Click += new System.EventHandler(this.moveDown_Click);
            // 
            // tsbCopyStep
            // 
            this.tsbCopyStep.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbCopyStep.Image = ((System.Drawing.Image)(resources.GetObject("tsbCopyStep.Image")));
            this.tsbCopyStep.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbCopyStep.Name = "tsbCopyStep";
            this.tsbCopyStep.Size = new System.Drawing.Size(23, 22);
            this.tsbCopyStep.Text = "Copy Step";
            this.tsbCopyStep.Click += new System.EventHandler(this.copyStep_Click);
            // 
            // tsbPasteStep
            // 
            this.tsbPasteStep.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbPasteStep.Image = ((System.Drawing.Image)(resources.GetObject("tsbPasteStep.Image")));
            this.tsbPasteStep.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbPasteStep.Name = "tsbPasteStep";
            this.tsbPasteStep.Size = new System.Drawing.Size(23, 22);
            this.tsbPasteStep.Text = "Paste Step";
            this.tsbPasteStep.Click += new System.EventHandler(this.pasteStep_Click);
            // 
            // tsbDeleteStep
            // 
            this.tsbDeleteStep.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbDeleteStep.Image = ((System.Drawing.Image)(resources.GetObject("tsbDeleteStep.Image")));
            this.tsbDeleteStep.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDeleteStep.Name = "tsbDeleteStep";
            this.tsbDeleteStep.Size = new System.Drawing.Size(23, 22);
            this.tsbDeleteStep.Text = "Delete Step";
            this.tsbDeleteStep.Click += new System.EventHandler(this.deleteStep_Click);
            // 
            // tsbCutStep
            // 
            this.tsbCutStep.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbCutStep.Image = ((System.Drawing.Image)(resources.GetObject("tsbCutStep.Image")));
            this.tsbCutStep.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbCutStep.Name = "tsbCutStep";
            this.tsbCutStep.Size = new System.Drawing.Size(23, 22);
            this.tsbCutStep.Text = "Cut Step";
            this.tsbCutStep.Click += new System.EventHandler(this.cutStep_Click);
            // 
            // toolStripSeparator20
            // 
            this.toolStripSeparator20.Name = "toolStripSeparator20";
            this.toolStripSeparator20.Size = new System.Drawing.Size(6, 25);
            // 
            // tsbUndoChange
            // 
            this.tsbUndoChange.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbUndoChange.Image = ((System.Drawing.Image)(resources.GetObject("tsbUndoChange.Image")));
            this.tsbUndoChange.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbUndoChange.Name = "tsbUndoChange";
            this.tsbUndoChange.Size = new System.Drawing.Size(23, 22);
            this.tsbUndoChange.Text = "Undo Change";
            this.tsbUndoChange.Click += new System.EventHandler(this.undoToolStripMenuItem_Click);
            // 
            // tsbRedoChange
            // 
            this.tsbRedoChange.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRedoChange.Image = ((System.Drawing.Image)(resources.GetObject("tsbRedoChange.Image")));
            this.tsbRedoChange.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbRedoChange.Name = "tsbRedoChange";
            this.tsbRedoChange.Size = new System.Drawing.Size(23, 22);
            this.tsbRedoChange.Text = "Redo Change";
            this.tsbRedoChange.Click += new System.EventHandler(this.redoToolStripMenuItem_Click);
            // 
            // toolStripSeparator21
            // 
            this.toolStripSeparator21.Name = "toolStripSeparator21";
            this.toolStripSeparator21.Size = new System.Drawing.Size(6, 25);
            // 
            // tsbValidateScript
            // 
            this.tsbValidateScript.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbValidateScript.Enabled = false;
            this.tsbValidateScript.Image = ((System.Drawing.Image)(resources.GetObject("tsbValidateScript.Image")));
            this.tsbValidateScript.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbValidateScript.Name = "tsbValidateScript";
            this.tsbValidateScript.Size = new System.Drawing.Size(23, 22);
            this.tsbValidateScript.Text = "Validate Script";
            this.tsbValidateScript.Click += new System.EventHandler(this.validateTest_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbOpenFile,
            this.tsbCloseFile,
            this.tsbSaveFile,
            this.tsbSaveAll,
            this.toolStripSeparator18,
            this.tsbRunScript,
            this.tsbSingleStep,
            this.tsbStop,
            this.tsbPauseScript,
            this.toolStripSeparator19,
            this.tsbAddStep,
            this.tsbEditStep,
            this.tsbMoveUp,
            this.tsbMoveDown,
            this.tsbCopyStep,
            this.tsbPasteStep,
            this.tsbCutStep,
            this.tsbDeleteStep,
            this.toolStripSeparator20,
            this.tsbUndoChange,
            this.tsbRedoChange,
            this.toolStripSeparator21,
            this.tsbValidateScript});
            this.toolStrip1.Location = new System.Drawing.Point(0, 24);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(774, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.Tag = "";
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "normal.bmp");
            this.imageList1.Images.SetKeyName(1, "Success.bmp");
            this.imageList1.Images.SetKeyName(2, "Error.bmp");
            this.imageList1.Images.SetKeyName(3, "ErrorCont.bmp");
            this.imageList1.Images.SetKeyName(4, "warning.bmp");
            this.imageList1.Images.SetKeyName(5, "inprogress.bmp");
            this.imageList1.Images.SetKeyName(6, "curline.bmp");
            this.imageList1.Images.SetKeyName(7, "Error.bmp");
            this.imageList1.Images.SetKeyName(8, "BP.bmp");
            this.imageList1.Images.SetKeyName(9, "BPSuccess.bmp");
            this.imageList1.Images.SetKeyName(10, "BPError.bmp");
            this.imageList1.Images.SetKeyName(11, "BPErrorCont.bmp");
            this.imageList1.Images.SetKeyName(12, "BPWarning.bmp");
            this.imageList1.Images.SetKeyName(13, "BPInProgress.bmp");
            this.imageList1.Images.SetKeyName(14, "BPCurLine.bmp");
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(774, 658);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.modelTime);
            this.Controls.Add(this.sequenceControlBox);
            this.Controls.Add(this.comState);
            this.Controls.Add(this.commandBox);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.mainMenu);
            this.Controls.Add(this.groupBox1);
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.mainMenu;
            this.MinimumSize = new System.Drawing.Size(700, 450);
            this.Name = "Form1";
            this.Text = "zenvoLin AT";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.contextMenuStripAllScripts.ResumeLayout(false);
            this.contextMenuStripForHelp.ResumeLayout(false);
            this.splitter.Panel1.ResumeLayout(false);
            this.splitter.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitter)).EndInit();
            this.splitter.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tabs.ResumeLayout(false);
            this.contextMenuStripTabs.ResumeLayout(false);
            this.testTabs.ResumeLayout(false);
            this.breakpointMenu.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.contextMenuStripLog.ResumeLayout(false);
            this.commandBox.ResumeLayout(false);
            this.sequenceControlBox.ResumeLayout(false);
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
    }
  }
}
