using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ookii.Dialogs.WinForms;
using VWF.AT.Commands;

namespace AutoTest
{
   public partial class Form1
   {
      // Full path of the script in each tab, by tab name; a name missing here is a new script
      // that has not been saved yet.
      private Dictionary<string, string> m_scriptPaths = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      // Tabs whose script has changes not yet saved.
      private HashSet<string> m_dirtyTabs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      private int m_newScriptCount;

      /// <summary>
      /// Builds the window, the engine objects it holds (each a native block with a handle onto
      /// the one VWF.AT engine object) and the dialogs it keeps.
      /// </summary>
      public unsafe Form1()
      {
         InitializeComponent();
         staticForm1 = this;
         staticModelTime = modelTime;
         allTabsStatusImages = statusImages;

         m_config = Module1.New<ATConfig>(VWF.AT.Config.Config.Instance);
         m_config->toolTips = 1;
         m_scriptRunner = Module1.New<ScriptRunner>(VWF.AT.ScriptRunner.Instance);
         m_logger = Module1.New<ATLogger>(VWF.AT.Logger.Instance);
         m_localVariableManager = Module1.New<LocalVariableManager>(VWF.AT.LocalVariableManager.Instance);
         m_undoRedo = Module1.New<UndoRedo>(new VWF.AT.AtUndoRedoList());
         m_mruManager = Module1.New<MRUList>(global::AT.ATUtil.MRU);
         m_mruManager->maxFiles = global::AT.MruList.MaxFiles;
         m_projectFolder = Module1.New<FolderItem>(new VWF.AT.FolderItem());
         m_projectFolderLock = Module1.New<CriticalSection>(new object());
         m_commandLock = Module1.New<CriticalSection>(new object());
         m_commandMap = Module1.New<std.gz>(new Dictionary<string, CommandList>(StringComparer.OrdinalIgnoreCase));
         m_copyItems = Module1.New<std.bk>(new CommandList());
         Module1.scriptRunner = m_scriptRunner;
         Module1.config = m_config;
         Module1.localVariableManager = m_localVariableManager;

         m_errorSummaryDlg = new ErrorSummary();
         m_VariableViewerDlg = new VariableViewer();
         m_findAllBreakpointsResultsDlg = new FindResults();
         m_find = new Find();
         InitEditDialogValues();

         VWF.AT.ViewModelEvents.RequestUpdateLog += ViewModelEvents_RequestUpdateLog;
         VWF.AT.ViewModelEvents.RequestViewRowDetails += ViewModelEvents_RequestViewRowDetails;
         VWF.AT.ViewModelEvents.RequestSetSRRunning += ViewModelEvents_RequestSetSRRunning;
         VWF.AT.ViewModelEvents.ShowOkDialogEvent += ViewModelEvents_ShowOkDialog;
         VWF.AT.ViewModelEvents.ShowOkErrorDialogEvent += ViewModelEvents_ShowOkErrorDialog;
         VWF.AT.ViewModelEvents.ShowYesNoDialogEvent += ViewModelEvents_ShowYesNoDialog;
         VWF.AT.ViewModelEvents.UpdateFileFormatEvent += ViewModelEvents_UpdateFileFormat;
         VWF.AT.ViewModelEvents.ShowScriptDoneBoxEvent += ViewModelEvents_ShowScriptDoneBox;
         VWF.AT.ViewModelEvents.ShowUserEntryEvent += ViewModelEvents_ShowUserEntry;
         VWF.AT.ViewModelEvents.SetCommandVecForNewTabEvent += ViewModelEvents_SetCommandVecForNewTab;
         VWF.AT.ViewModelEvents.RequestSetScriptStatus += ViewModelEvents_RequestSetScriptStatus;
         VWF.AT.ViewModelEvents.ShowReplaceStringDialogEvent += ViewModelEvents_ShowReplaceStringDialog;
         VWF.AT.ViewModelEvents.RequestCloseTab += CloseTabByName;
         VWF.AT.ViewModelEvents.ResetStatusForTabEvent += ResetStatusForTab;
         VWF.AT.ViewModelEvents.RequestStopHelper += StopTestHelper;

         // The comm timer also keeps the model time clock going.
         timerUpdateCommStat.Tick += delegate { Module1.UpdateModelTime(); };
         autoValidateToolStripMenuItem.Checked = VWF.AT.Config.Config.Instance.AutoRunValidate;
         SetCommStatus(false);
         UpdateRecentFiles();
         UpdateScriptTree();
         SetFormsRunAndEditBtnStates(FormRunButtonsStatus.emptyScript);
      }

      #region Engine objects
      private unsafe Dictionary<string, CommandList> CommandMap
      {
         get { return (Dictionary<string, CommandList>)Module1.Target(m_commandMap); }
      }

      private unsafe VWF.AT.Config.Config Config
      {
         get { return Module1.Config(m_config); }
      }

      private unsafe VWF.AT.ScriptRunner Runner
      {
         get { return Module1.Runner(m_scriptRunner); }
      }

      private unsafe VWF.AT.AtUndoRedoList UndoList
      {
         get { return (VWF.AT.AtUndoRedoList)Module1.Target(m_undoRedo); }
      }

      /// <summary>
      /// The name of the front tab's script; empty when no script is open.
      /// </summary>
      private string FrontTabName
      {
         get { return (tabs.SelectedTab == null || tabs.SelectedTab == testTabs) ? string.Empty : tabs.SelectedTab.Name; }
      }

      private CommandList FrontScript
      {
         get
         {
            CommandList cl;
            return CommandMap.TryGetValue(FrontTabName, out cl) ? cl : null;
         }
      }

      /// <summary>
      /// Releases the engine objects and the dialogs (called from Dispose).
      /// </summary>
      private unsafe void clth()
      {
         VWF.AT.ViewModelEvents.RequestUpdateLog -= ViewModelEvents_RequestUpdateLog;
         VWF.AT.ViewModelEvents.RequestViewRowDetails -= ViewModelEvents_RequestViewRowDetails;
         VWF.AT.ViewModelEvents.RequestSetSRRunning -= ViewModelEvents_RequestSetSRRunning;
         VWF.AT.ViewModelEvents.ShowOkDialogEvent -= ViewModelEvents_ShowOkDialog;
         VWF.AT.ViewModelEvents.ShowOkErrorDialogEvent -= ViewModelEvents_ShowOkErrorDialog;
         VWF.AT.ViewModelEvents.ShowYesNoDialogEvent -= ViewModelEvents_ShowYesNoDialog;
         VWF.AT.ViewModelEvents.UpdateFileFormatEvent -= ViewModelEvents_UpdateFileFormat;
         VWF.AT.ViewModelEvents.ShowScriptDoneBoxEvent -= ViewModelEvents_ShowScriptDoneBox;
         VWF.AT.ViewModelEvents.ShowUserEntryEvent -= ViewModelEvents_ShowUserEntry;
         VWF.AT.ViewModelEvents.SetCommandVecForNewTabEvent -= ViewModelEvents_SetCommandVecForNewTab;
         VWF.AT.ViewModelEvents.RequestSetScriptStatus -= ViewModelEvents_RequestSetScriptStatus;
         VWF.AT.ViewModelEvents.ShowReplaceStringDialogEvent -= ViewModelEvents_ShowReplaceStringDialog;
         VWF.AT.ViewModelEvents.RequestCloseTab -= CloseTabByName;
         VWF.AT.ViewModelEvents.ResetStatusForTabEvent -= ResetStatusForTab;
         VWF.AT.ViewModelEvents.RequestStopHelper -= StopTestHelper;
         if (components != null)
         {
            components.Dispose();
         }
         m_errorSummaryDlg.Dispose();
         m_VariableViewerDlg.Dispose();
         m_findAllBreakpointsResultsDlg.Dispose();
         m_find.Dispose();
         m_editDlg.Dispose();
         if (staticForm1 == this)
         {
            Module1.scriptRunner = null;
            Module1.config = null;
            Module1.localVariableManager = null;
         }
         // Dispose can run more than once; each block is freed once and its pointer cleared.
         if (m_scriptRunner == null)
         {
            return;
         }
         Module1.delete(m_scriptRunner, (uint)sizeof(ScriptRunner));
         Module1.delete(m_config, (uint)sizeof(ATConfig));
         Module1.delete(m_logger, (uint)sizeof(ATLogger));
         Module1.delete(m_localVariableManager, (uint)sizeof(LocalVariableManager));
         Module1.delete(m_undoRedo, (uint)sizeof(UndoRedo));
         Module1.delete(m_mruManager, (uint)sizeof(MRUList));
         Module1.delete(m_projectFolder, (uint)sizeof(FolderItem));
         Module1.delete(m_projectFolderLock, (uint)sizeof(CriticalSection));
         Module1.delete(m_commandLock, (uint)sizeof(CriticalSection));
         Module1.delete(m_commandMap, (uint)sizeof(std.gz));
         Module1.delete(m_copyItems, (uint)sizeof(std.bk));
         m_scriptRunner = null;
         m_config = null;
         m_logger = null;
         m_localVariableManager = null;
         m_undoRedo = null;
         m_mruManager = null;
         m_projectFolder = null;
         m_projectFolderLock = null;
         m_commandLock = null;
         m_commandMap = null;
         m_copyItems = null;
      }
      #endregion

      #region Engine events
      private void ViewModelEvents_RequestUpdateLog(VWF.AT.ATLogItem item)
      {
         WriteToLog(item.Buffer + "\n");
         if (item.BufferSummary.Length > 0)
         {
            richTextBoxSummary.AppendText(item.BufferSummary + "\n");
         }
         if (item.ErrorString.Length > 0)
         {
            m_errorSummaryDlg.AddError(item.ErrorString, item.Ld.ScriptFileName, item.Ld.ScriptLineNumber + 1);
         }
      }

      /// <summary>
      /// Shows the step's state in its row; the tab of a called script holds copies of the
      /// runner's steps, so the state is taken from the details.
      /// </summary>
      private void ViewModelEvents_RequestViewRowDetails(VWF.AT.Config.ViewRowDetails details)
      {
         CommandList cl;
         if (CommandMap.TryGetValue(details.TabName, out cl) && details.Index < cl.Count)
         {
            cl[details.Index].CmdState = details.State;
         }
         InvalidateListViewItem(details.TabName, details.Index, true, details.SetAsSelected);
      }

      /// <summary>
      /// Keeps the runner's fields and the buttons in step with the run starting and ending. At
      /// the end of the run the command line's run (-lf) writes its log.
      /// </summary>
      private unsafe void ViewModelEvents_RequestSetSRRunning(bool running)
      {
         m_scriptRunner->inTestMode = running ? 1 : 0;
         m_scriptRunner->m_runTestButtonIsStopClear = running ? 1 : 0;
         if (!running)
         {
            SetFormsRunAndEditBtnStates(GetTabView().VirtualListSize == 0 ? FormRunButtonsStatus.emptyScript : FormRunButtonsStatus.editAllowed);
            SaveCommandLineLog();
         }
      }

      /// <summary>
      /// Writes the log to the file -lf named, once.
      /// </summary>
      private void SaveCommandLineLog()
      {
         if (!String.IsNullOrEmpty(m_logFileName))
         {
            SaveLog(m_logFileName);
            m_logFileName = null;
         }
      }

      /// <summary>
      /// Writes the log, as RTF for a .rtf file, else as text.
      /// </summary>
      private void SaveLog(string fileName)
      {
         try
         {
            bool rtf = String.Compare(Path.GetExtension(fileName), ".rtf", StringComparison.OrdinalIgnoreCase) == 0;
            richTextBoxLog.SaveFile(fileName, rtf ? RichTextBoxStreamType.RichText : RichTextBoxStreamType.PlainText);
         }
         catch (Exception ex)
         {
            MessageBox.Show(this, string.Format("Could not write the log file \"{0}\": {1}", fileName, ex.Message), "Log file save error",
               MessageBoxButtons.OK, MessageBoxIcon.Error);
         }
      }

      /// <summary>
      /// The end of a run: with showDialog the end options are asked (unless the last answers
      /// are to be used) and the log saved when chosen; the step states are cleared. A
      /// command-line run that is to close (-rc) or exit (-re) then does so.
      /// </summary>
      private void StopTestHelper(bool showDialog)
      {
         VWF.AT.Config.Config cfg = Config;
         if (showDialog)
         {
            bool saveLog = cfg.LastLogSaveAnswer();
            if (cfg.AskForResetTestOptions())
            {
               using (ScriptEndOptions dlg = new ScriptEndOptions(cfg.LastLogSaveAnswer(), cfg.LastClearSwitchesAnswer()))
               {
                  dlg.ShowDialog(this);
                  saveLog = dlg.GetSaveLogState();
                  cfg.SetResetTestQuestionSettings(dlg.GetAskChoicesState(), saveLog, dlg.GetClearSwitchesState());
               }
            }
            if (saveLog)
            {
               SaveFileDialog save = new SaveFileDialog();
               save.Filter = "RTF files (*.rtf)|*.rtf|Text files (*.txt)|*.txt";
               save.InitialDirectory = cfg.ProjectScriptLocation;
               save.FileName = "log.rtf";
               if (save.ShowDialog(this) == DialogResult.OK)
               {
                  SaveLog(save.FileName);
               }
            }
         }
         foreach (string tabName in new List<string>(CommandMap.Keys))
         {
            ResetStatusForTab(tabName);
         }
         if (m_closeWhenFinished != CloseWhenFinishedType.None)
         {
            // After the runner's call has returned: the window's loop then ends.
            BeginInvoke(new MethodInvoker(m_closeWhenFinished == CloseWhenFinishedType.Exit ? (MethodInvoker)CloseAT : Close));
         }
      }

      /// <summary>
      /// A command-line run that is to close (-rc) or exit (-re) but cannot start ends as a run
      /// does, its log written.
      /// </summary>
      private void RunNotStarted()
      {
         if (m_closeWhenFinished != CloseWhenFinishedType.None)
         {
            SaveCommandLineLog();
            StopTestHelper(false);
         }
      }

      private void ResetStatusForTab(string tabName)
      {
         CommandList cl;
         if (CommandMap.TryGetValue(tabName, out cl))
         {
            foreach (BaseCommand cmd in cl)
            {
               cmd.CmdState = CommandState.None;
            }
            InvalidateListViewItem(tabName, cl.Count, false, false);
         }
      }

      /// <summary>
      /// Closes the tab without asking to save it.
      /// </summary>
      private void CloseTabByName(string tabName)
      {
         int index = tabs.TabPages.IndexOfKey(tabName.ToLower());
         if (index >= 0)
         {
            CloseScriptHelper(index, FileSaveOptions.DONT_SAVE_OPTION);
         }
         Config.RemoveUserScript(tabName);
      }

      /// <summary>
      /// The run's end box; Reset Test (not OK) resets the test as Stop does.
      /// </summary>
      private bool ViewModelEvents_ShowScriptDoneBox(string message)
      {
         using (ScriptDoneDlg dlg = new ScriptDoneDlg(message))
         {
            return dlg.ShowDialog(this) != DialogResult.Ignore;
         }
      }

      /// <summary>
      /// The Pause and Run buttons follow the runner, also when it pauses at a breakpoint.
      /// </summary>
      private void ViewModelEvents_RequestSetScriptStatus(VWF.AT.Config.ScriptStatus status)
      {
         if (status.Status == VWF.AT.CommonTypes.CommonTypes.ATStatuses.Paused)
         {
            SetFormsRunAndEditBtnStates(FormRunButtonsStatus.PAUSED);
         }
         else if (status.Status == VWF.AT.CommonTypes.CommonTypes.ATStatuses.Running)
         {
            SetFormsRunAndEditBtnStates(FormRunButtonsStatus.RUNNING);
         }
         if (status.StopButtonText.Length > 0)
         {
            SetButtonText("stopTest", status.StopButtonText);
         }
      }

      /// <summary>
      /// A script of the older file format is updated in its file when the user agrees.
      /// </summary>
      private VWF.AT.ScriptParser.FileUpdateType ViewModelEvents_UpdateFileFormat()
      {
         return MessageBox.Show(this, "The script is in an older file format. Update the file to the current format?", "Update File",
            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes ?
            VWF.AT.ScriptParser.FileUpdateType.FILEUPDATE_UPDATEONLY : VWF.AT.ScriptParser.FileUpdateType.FILEUPDATE_NONE;
      }

      private bool ViewModelEvents_ShowReplaceStringDialog(string original, string replacement)
      {
         return MessageBox.Show(this, string.Format("Replace \"{0}\" with \"{1}\"?", original, replacement), "Replace",
            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
      }

      /// <summary>
      /// The value a SAVE_VALUE step asks the user for; "NO ENTRY" when cancelled.
      /// </summary>
      private string ViewModelEvents_ShowUserEntry(string prompt)
      {
         using (Form dlg = new Form())
         {
            Label label = new Label();
            label.AutoSize = true;
            label.Location = new Point(12, 9);
            label.Text = prompt;
            TextBox entry = new TextBox();
            entry.Location = new Point(12, 30);
            entry.Size = new Size(300, 20);
            Button ok = new Button();
            ok.Location = new Point(156, 60);
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            Button cancel = new Button();
            cancel.Location = new Point(237, 60);
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            dlg.Controls.AddRange(new Control[] { label, entry, ok, cancel });
            dlg.AcceptButton = ok;
            dlg.CancelButton = cancel;
            dlg.ClientSize = new Size(324, 95);
            dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
            dlg.MinimizeBox = dlg.MaximizeBox = false;
            dlg.StartPosition = FormStartPosition.CenterParent;
            dlg.Text = "User Entry";
            return dlg.ShowDialog(this) == DialogResult.OK ? entry.Text : "NO ENTRY";
         }
      }

      /// <summary>
      /// A script a CALL opened is shown in a tab of its own.
      /// </summary>
      private void ViewModelEvents_SetCommandVecForNewTab(string tabName, string directoryName, string fullName, CommandList cl, bool dirty, bool subroutine)
      {
         if (!tabs.TabPages.ContainsKey(tabName.ToLower()))
         {
            AddScriptTab(tabName.ToLower(), fullName, cl, dirty);
         }
      }

      private void ViewModelEvents_ShowOkDialog(string title, string message)
      {
         MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
      }

      private void ViewModelEvents_ShowOkErrorDialog(string title, string message)
      {
         MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }

      private bool ViewModelEvents_ShowYesNoDialog(string title, string message)
      {
         return MessageBox.Show(this, message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
      }
      #endregion

      #region Script files
      /// <summary>
      /// Opens a script file in a tab (or brings its tab to the front). Other threads are
      /// passed to the UI thread.
      /// </summary>
      private unsafe void PerformFileOpen(string fullName, bool fromVariableViewer, bool fromTree)
      {
         if (this.InvokeRequired)
         {
            this.Invoke(m_DelegateOpenFile, fullName, fromVariableViewer, fromTree);
            return;
         }
         string tabName = Path.GetFileNameWithoutExtension(fullName).ToLower();
         if (tabs.TabPages.ContainsKey(tabName))
         {
            tabs.SelectedTab = tabs.TabPages[tabName];
            return;
         }
         VWF.AT.ScriptParser parser = new VWF.AT.ScriptParser();
         bool fileChanged = false, archaic = false;
         VWF.AT.ScriptParser.FileUpdateType updateType = default(VWF.AT.ScriptParser.FileUpdateType);
         if (!parser.OpenFile(fullName, ref fileChanged, ref archaic, ref updateType))
         {
            MessageBox.Show(string.Format("Could not open \"{0}\".", fullName), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
         }
         AddScriptTab(tabName, fullName, parser.Commands, fileChanged);
         if (updateType == VWF.AT.ScriptParser.FileUpdateType.FILEUPDATE_UPDATEONLY || updateType == VWF.AT.ScriptParser.FileUpdateType.FILEUPDATE_UPDATEALL)
         {
            SaveScriptHelper(tabs.SelectedIndex, false);
         }
         ((global::AT.MruList)Module1.Target(m_mruManager)).InsertFile(Path.GetFullPath(fullName));
         UpdateRecentFiles();
      }

      /// <summary>
      /// Opens a script from a dialog or another thread.
      /// </summary>
      public void OpenScriptFile(string fullName)
      {
         PerformFileOpen(fullName, true, false);
      }

      private void AddScriptTab(string tabName, string fullName, CommandList cl, bool dirty)
      {
         TabPage page = CreateTab(tabName);
         CommandMap[tabName] = cl;
         tabs.TabPages.Add(page);
         tabs.SelectedTab = page;
         // The Untitled page stands in only while no script is open; a page is always selected.
         if (tabs.TabPages.Contains(testTabs))
         {
            tabs.TabPages.Remove(testTabs);
         }
         if (fullName != null)
         {
            m_scriptPaths[tabName] = fullName;
         }
         SetDirty(tabName, dirty);
         Config.UpdateScript(tabName, cl);
         tabs.SelectedTab = page;
         SetListViewSize((uint)cl.Count, GetTabView());
         UndoList.Clear();
         RecordUndoState();
         tabs_SelectedIndexChanged(tabs, EventArgs.Empty);
      }

      private void SetDirty(string tabName, bool dirty)
      {
         if (dirty)
         {
            m_dirtyTabs.Add(tabName);
         }
         else
         {
            m_dirtyTabs.Remove(tabName);
         }
         TabPage page = tabs.TabPages[tabName];
         if (page != null)
         {
            page.Text = dirty ? tabName + "*" : tabName;
         }
      }

      private void SetListViewSize(uint size, ListView lv)
      {
         if (this.InvokeRequired)
         {
            this.Invoke(new SetListViewSizeDelegate(SetListViewSize), size, lv);
            return;
         }
         lv.VirtualListSize = (int)size;
         lv.Invalidate();
      }

      private void newScript_Click(object sender, EventArgs e)
      {
         string tabName;
         do
         {
            m_newScriptCount++;
            tabName = "newscript" + m_newScriptCount.ToString();
         } while (tabs.TabPages.ContainsKey(tabName));
         AddScriptTab(tabName, null, new CommandList(), true);
      }

      private void openScript_Click(object sender, EventArgs e)
      {
         OpenFileDialog dlg = new OpenFileDialog();
         dlg.Filter = "Test scripts (*.xml)|*.xml|All files (*.*)|*.*";
         dlg.InitialDirectory = Config.ProjectScriptLocation;
         dlg.Multiselect = true;
         if (dlg.ShowDialog() == DialogResult.OK)
         {
            foreach (string file in dlg.FileNames)
            {
               PerformFileOpen(file, false, false);
            }
         }
      }

      private void SaveScript_Click(object sender, EventArgs e)
      {
         SaveScriptHelper(tabs.SelectedIndex, false);
      }

      private void SaveScriptAs_Click(object sender, EventArgs e)
      {
         SaveScriptHelper(tabs.SelectedIndex, true);
      }

      /// <summary>
      /// Writes the script of tab index to its file, asking for a name when it has none or
      /// saveAs is set; false when nothing was written.
      /// </summary>
      private bool SaveScriptHelper(int index, bool saveAs)
      {
         if (index < 0 || tabs.TabPages[index] == testTabs)
         {
            return false;
         }
         string tabName = tabs.TabPages[index].Name;
         string fullName;
         if (saveAs || !m_scriptPaths.TryGetValue(tabName, out fullName))
         {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Test scripts (*.xml)|*.xml";
            dlg.InitialDirectory = Config.ProjectScriptLocation;
            dlg.FileName = tabName + ".xml";
            if (dlg.ShowDialog() != DialogResult.OK)
            {
               return false;
            }
            fullName = dlg.FileName;
         }
         CommandList cl = CommandMap[tabName];
         new VWF.AT.ScriptParser().WriteFullXmlFile(fullName, cl, Config.IsLockedScript(tabName));
         string newName = Path.GetFileNameWithoutExtension(fullName).ToLower();
         if (newName != tabName)
         {
            // Saved under another name: the tab takes the new name.
            CommandMap.Remove(tabName);
            m_scriptPaths.Remove(tabName);
            m_dirtyTabs.Remove(tabName);
            Config.RemoveUserScript(tabName);
            tabs.TabPages[index].Name = newName;
            CommandMap[newName] = cl;
            Config.UpdateScript(newName, cl);
            tabName = newName;
         }
         m_scriptPaths[tabName] = fullName;
         SetDirty(tabName, false);
         UndoList.OnSave();
         UpdateScriptTree();
         return true;
      }

      /// <summary>
      /// Saves every changed script; with run set only when the user agrees.
      /// </summary>
      private bool SaveAllScriptFilesHelper(bool run, bool ask)
      {
         for (int i = 0; i < tabs.TabPages.Count; i++)
         {
            string tabName = tabs.TabPages[i].Name;
            if (m_dirtyTabs.Contains(tabName))
            {
               if (ask)
               {
                  FileSaveOptions answer = AskSaveQuestion(run, tabName);
                  if (answer == FileSaveOptions.CANCEL_OPTION)
                  {
                     return false;
                  }
                  if (answer == FileSaveOptions.DONT_SAVE_OPTION || answer == FileSaveOptions.NO_OPTION)
                  {
                     continue;
                  }
                  if (!SaveScriptHelper(i, answer == FileSaveOptions.SAVE_AS_OPTION))
                  {
                     return false;
                  }
               }
               else if (!SaveScriptHelper(i, false))
               {
                  return false;
               }
            }
         }
         return true;
      }

      /// <summary>
      /// Closes tab index, asking first about unsaved changes unless the answer given for an
      /// earlier script (saveOp) was not to save. Returns the answer, CANCEL_OPTION when the tab
      /// stays open.
      /// </summary>
      private FileSaveOptions CloseScriptHelper(int index, FileSaveOptions saveOp)
      {
         if (index < 0 || tabs.TabPages[index] == testTabs)
         {
            return saveOp;
         }
         string tabName = tabs.TabPages[index].Name;
         if (m_dirtyTabs.Contains(tabName) && saveOp != FileSaveOptions.DONT_SAVE_OPTION)
         {
            saveOp = Config.AskForFileSave() ? AskSaveQuestion(false, tabName) : FileSaveOptions.SAVE_OPTION;
            if (saveOp == FileSaveOptions.CANCEL_OPTION)
            {
               return saveOp;
            }
            if ((saveOp == FileSaveOptions.SAVE_OPTION || saveOp == FileSaveOptions.SAVE_AS_OPTION) &&
                !SaveScriptHelper(index, saveOp == FileSaveOptions.SAVE_AS_OPTION))
            {
               return FileSaveOptions.CANCEL_OPTION;
            }
            tabName = tabs.TabPages[index].Name;
         }
         CommandMap.Remove(tabName);
         m_scriptPaths.Remove(tabName);
         m_dirtyTabs.Remove(tabName);
         Config.RemoveUserScript(tabName);
         TabPage page = tabs.TabPages[index];
         if (tabs.TabPages.Count == 1)
         {
            tabs.TabPages.Add(testTabs);
            tabs.SelectedTab = testTabs;
         }
         tabs.TabPages.Remove(page);
         page.Dispose();
         return saveOp;
      }

      private void closeScript_Click(object sender, EventArgs e)
      {
         CloseScriptHelper(tabs.SelectedIndex, FileSaveOptions.SAVE_OPTION);
      }

      private void closeAllButThisMenuItem_Click(object sender, EventArgs e)
      {
         TabPage keep = (rightClickTab >= 0 && rightClickTab < tabs.TabPages.Count) ? tabs.TabPages[rightClickTab] : tabs.SelectedTab;
         FileSaveOptions saveOp = FileSaveOptions.SAVE_OPTION;
         for (int i = tabs.TabPages.Count - 1; i >= 0; i--)
         {
            if (tabs.TabPages[i] != keep)
            {
               saveOp = CloseScriptHelper(i, saveOp);
               if (saveOp == FileSaveOptions.CANCEL_OPTION)
               {
                  return;
               }
            }
         }
      }

      private void Form1_FormClosing(object sender, FormClosingEventArgs e)
      {
         if (!closeAllScriptFilesHelper())
         {
            e.Cancel = true;
            return;
         }
         Runner.TerminateRunThread.Set();
      }

      private unsafe void UpdateRecentFiles()
      {
         mnuRecentFiles.DropDownItems.Clear();
         foreach (string file in ((global::AT.MruList)Module1.Target(m_mruManager)).Files)
         {
            ToolStripMenuItem item = new ToolStripMenuItem(file);
            item.Click += delegate { PerformFileOpen(file, false, false); };
            mnuRecentFiles.DropDownItems.Add(item);
         }
         mnuRecentFiles.Enabled = mnuRecentFiles.DropDownItems.Count > 0;
      }
      #endregion

      #region Project folder tree
      /// <summary>
      /// Lets the user choose the project folder; the tree then shows it.
      /// </summary>
      private void SetProjectFolderDialog(bool showDialog, bool mustExist)
      {
         VistaFolderBrowserDialog dlg = new VistaFolderBrowserDialog();
         dlg.Description = "Project Script Folder";
         dlg.UseDescriptionForTitle = true;
         dlg.SelectedPath = Config.ProjectScriptLocation;
         if (!showDialog || dlg.ShowDialog() == DialogResult.OK)
         {
            if (mustExist && !Directory.Exists(dlg.SelectedPath))
            {
               return;
            }
            Config.SetProjectScriptLocation(dlg.SelectedPath);
            Config.LoadProjectFile();
            UpdateScriptTree();
         }
      }

      /// <summary>
      /// Rebuilds the script tree from the project folder.
      /// </summary>
      private unsafe void UpdateScriptTree()
      {
         string folder = Config.ProjectScriptLocation;
         VWF.AT.FolderItem root;
         lock (Module1.Target(m_projectFolderLock))
         {
            root = (VWF.AT.FolderItem)Module1.Target(m_projectFolder);
            root.Name = Path.GetFileName(folder);
            root.FullName = folder;
            root.Items.Clear();
            foreach (VWF.AT.Item item in new VWF.AT.PluginService.ItemProvider().GetItems(folder, root))
            {
               root.Items.Add(item);
            }
         }
         VWF.AT.ScriptParser.ReloadScriptDictionary();
         TreeNode rootNode = scriptTree.Nodes[0];
         rootNode.Tag = new TagInfo(folder, string.Empty, rootNode.Text, ScriptTreeNode.dummyRoot);
         rootNode.ToolTipText = folder;
         scriptTree.BeginUpdate();
         rootNode.Nodes.Clear();
         AddTreeNodes(rootNode, root, string.Empty);
         scriptTree.TreeViewNodeSorter = new NodeSorter();
         scriptTree.Sort();
         rootNode.Expand();
         scriptTree.EndUpdate();
      }

      private void AddTreeNodes(TreeNode parent, VWF.AT.FolderItem folder, string relativeFolder)
      {
         foreach (VWF.AT.Item item in folder.Items)
         {
            string relative = relativeFolder.Length > 0 ? relativeFolder + "\\" + item.Name : item.Name;
            TreeNode node;
            if (item is VWF.AT.FolderItem)
            {
               node = new TreeNode(item.Name, 2, 2);
               node.Tag = new TagInfo(item.FullName, relative, item.Name, ScriptTreeNode.subFolder);
               AddTreeNodes(node, (VWF.AT.FolderItem)item, relative);
            }
            else
            {
               int image = item.IsSubroutine ? 1 : (item.IsAlwaysRun ? 3 : 0);
               node = new TreeNode(Path.GetFileNameWithoutExtension(item.Name), image, image);
               node.Tag = new TagInfo(item.FullName, relative, item.Name, item.IsLocked ? ScriptTreeNode.protectedScript : ScriptTreeNode.script);
               if (item.IsLocked)
               {
                  node.ForeColor = Color.Gray;
               }
            }
            parent.Nodes.Add(node);
         }
      }

      /// <summary>
      /// Renames the file or folder after its label was edited.
      /// </summary>
      private void scriptTree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
      {
         scriptTree.LabelEdit = false;
         if (e.Label == null || e.Label.Trim().Length == 0)
         {
            e.CancelEdit = true;
            return;
         }
         TagInfo tag = (TagInfo)e.Node.Tag;
         string folder = Path.GetDirectoryName(tag.fullPath);
         try
         {
            if (tag.treeNode == ScriptTreeNode.subFolder)
            {
               Directory.Move(tag.fullPath, Path.Combine(folder, e.Label));
            }
            else
            {
               File.Move(tag.fullPath, Path.Combine(folder, e.Label + Path.GetExtension(tag.fullPath)));
            }
         }
         catch (Exception ex)
         {
            e.CancelEdit = true;
            MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
         }
         BeginInvoke(new MethodInvoker(UpdateScriptTree));
      }

      /// <summary>
      /// Offers only what suits the right-clicked node.
      /// </summary>
      private void contextMenuStripAllScripts_Opening(object sender, CancelEventArgs e)
      {
         ScriptTreeNode type = (m_rightClickSelectedNodeTag == null) ? ScriptTreeNode.dummyRoot : m_rightClickSelectedNodeTag.treeNode;
         bool isScript = (type == ScriptTreeNode.script || type == ScriptTreeNode.protectedScript);
         bool isFolder = (type == ScriptTreeNode.dummyRoot || type == ScriptTreeNode.subFolder);
         editToolStripMenuItem.Enabled = isScript;
         insertAsCALLToolStripMenuItem.Enabled = isScript;
         findAllReferencesToolStripMenuItem.Enabled = isScript;
         alwaysRunToolStripMenuItem.Enabled = isScript;
         lockScriptToolStripMenuItem.Enabled = isScript;
         copyToolStripMenuItem.Enabled = isScript;
         createFolderToolStripMenuItem.Enabled = isFolder;
         insertAllAsCALLToolStripMenuItem.Enabled = isFolder;
         renameToolStripMenuItem.Enabled = (type != ScriptTreeNode.dummyRoot);
         deleteToolStripMenuItem.Enabled = (type != ScriptTreeNode.dummyRoot);
         if (isScript)
         {
            string name = Path.GetFileNameWithoutExtension(m_rightClickSelectedNodeTag.fullPath);
            alwaysRunToolStripMenuItem.Checked = String.Compare(Config.GetAlwaysRunScript(), name, StringComparison.OrdinalIgnoreCase) == 0;
            lockScriptToolStripMenuItem.Checked = Config.IsLockedScript(name);
         }
         ScriptItemToolTips.Checked = toolTip1.Active;
      }

      private void alwaysRunToolStripMenuItem_Click(object sender, EventArgs e)
      {
         string name = Path.GetFileNameWithoutExtension(m_rightClickSelectedNodeTag.fullPath);
         Config.SetAlwaysRunScript(alwaysRunToolStripMenuItem.Checked ? string.Empty : name);
         UpdateScriptTree();
      }

      private void lockScriptToolStripMenuItem_Click(object sender, EventArgs e)
      {
         string path = m_rightClickSelectedNodeTag.fullPath;
         string name = Path.GetFileNameWithoutExtension(path);
         bool locked = !Config.IsLockedScript(name);
         // A file saved locked locks its script whenever it is read, so unlocking clears its mark.
         VWF.AT.ScriptParser parser = new VWF.AT.ScriptParser();
         bool upToDate = true, changed = false;
         if (!locked && parser.LoadFile(path, VWF.AT.ScriptParser.SwitchInfoUpdateType.SWITCHINFOUPDATE_NONE, ref upToDate, ref changed) && parser.Locked)
         {
            parser.WriteFullXmlFile(path, parser.Commands, false);
         }
         Config.SetScriptLocked(name, locked);
         UpdateScriptTree();
         tabs_SelectedIndexChanged(tabs, EventArgs.Empty);
      }

      /// <summary>
      /// Copies the right-clicked script as "Copy of name" in the same folder.
      /// </summary>
      private void copyToolStripMenuItem_Click(object sender, EventArgs e)
      {
         string source = m_rightClickSelectedNodeTag.fullPath;
         string target = Path.Combine(Path.GetDirectoryName(source), "Copy of " + Path.GetFileName(source));
         for (int i = 2; File.Exists(target); i++)
         {
            target = Path.Combine(Path.GetDirectoryName(source), string.Format("Copy ({0}) of {1}", i, Path.GetFileName(source)));
         }
         File.Copy(source, target);
         UpdateScriptTree();
      }

      /// <summary>
      /// Lists the CALL steps, in the project's scripts, of the right-clicked script.
      /// </summary>
      private void findAllReferencesToolStripMenuItem_Click(object sender, EventArgs e)
      {
         string name = Path.GetFileNameWithoutExtension(m_rightClickSelectedNodeTag.fullPath);
         m_findAllBreakpointsResultsDlg.ClearResults("References to " + name);
         foreach (VWF.AT.ScriptFileInfo info in Config.ScriptDictionary.Values)
         {
            if (info.NodeType == VWF.ScriptTreeNode.DIRECTORY)
            {
               continue;
            }
            CommandList cl = LoadCommands(info.FullPath);
            for (int i = 0; i < cl.Count; i++)
            {
               if (cl[i].Id == CommandId.CMD_CALL && cl[i].IsStringInCommand(name, false))
               {
                  m_findAllBreakpointsResultsDlg.AddResult(info.FullPath, i, cl[i].Description);
               }
            }
         }
         m_findAllBreakpointsResultsDlg.Show();
      }

      /// <summary>
      /// Lists the steps, in the project's scripts, that hold text.
      /// </summary>
      public void FindAll(string text, bool includeCommandName)
      {
         m_findAllBreakpointsResultsDlg.ClearResults("Find \"" + text + "\"");
         foreach (VWF.AT.ScriptFileInfo info in Config.ScriptDictionary.Values)
         {
            if (info.NodeType == VWF.ScriptTreeNode.DIRECTORY)
            {
               continue;
            }
            CommandList cl = LoadCommands(info.FullPath);
            for (int i = 0; i < cl.Count; i++)
            {
               if (cl[i].IsStringInCommand(text, includeCommandName))
               {
                  m_findAllBreakpointsResultsDlg.AddResult(info.FullPath, i, cl[i].Description);
               }
            }
         }
         m_findAllBreakpointsResultsDlg.Show();
      }

      /// <summary>
      /// The steps of an open script, or those read from its file.
      /// </summary>
      private CommandList LoadCommands(string fullPath)
      {
         CommandList cl;
         if (CommandMap.TryGetValue(Path.GetFileNameWithoutExtension(fullPath), out cl))
         {
            return cl;
         }
         VWF.AT.ScriptParser parser = new VWF.AT.ScriptParser();
         bool upToDate = true, changed = false;
         parser.LoadFile(fullPath, VWF.AT.ScriptParser.SwitchInfoUpdateType.SWITCHINFOUPDATE_NONE, ref upToDate, ref changed);
         return parser.Commands;
      }
      #endregion

      #region Step list
      private void testSteps_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
      {
         ListView lv = (ListView)sender;
         string tabName = lv.Parent.Name;
         CommandList cl;
         if (!CommandMap.TryGetValue(tabName, out cl) || e.ItemIndex >= cl.Count)
         {
            e.Item = new ListViewItem(new string[] { string.Empty, string.Empty, string.Empty, string.Empty });
            return;
         }
         BaseCommand cmd = cl[e.ItemIndex];
         int indents = 0;
         Config.GetIndent(tabName, e.ItemIndex, ref indents);
         ListViewItem item = new ListViewItem(new string[] { (e.ItemIndex + 1).ToString(),
            new string(' ', 4 * indents) + cmd.CmdName, cmd.ControlNumber, cmd.Description });
         item.StateImageIndex = (int)StatusOf(cmd, Config.IsBreakPointSet(tabName, e.ItemIndex));
         if (!cmd.Enabled)
         {
            item.ForeColor = Color.Gray;
         }
         e.Item = item;
      }

      /// <summary>
      /// The state image of a step: its run state, in the breakpoint variant when it has one.
      /// </summary>
      private static ListViewStatus StatusOf(BaseCommand cmd, bool breakpoint)
      {
         ListViewStatus status;
         switch (cmd.CmdState & ~CommandState.BpSet)
         {
            case CommandState.Passed: status = ListViewStatus.SUCCESS_ITEM; break;
            case CommandState.Failed: status = ListViewStatus.ERROR_ITEM; break;
            case CommandState.ErrorPause: status = ListViewStatus.ERROR_CONT_ITEM; break;
            case CommandState.Running: status = ListViewStatus.IN_PROGRESS_ITEM; break;
            case CommandState.Next:
            case CommandState.Breakpoint: status = ListViewStatus.CURRENT_LINE_ITEM; break;
            default: status = ListViewStatus.NORMAL_ITEM; break;
         }
         if (breakpoint)
         {
            status = (status == ListViewStatus.NORMAL_ITEM) ? ListViewStatus.BREAKPOINT_ITEM : status + (ListViewStatus.BP_SUCCESS_ITEM - ListViewStatus.SUCCESS_ITEM);
         }
         return status;
      }

      private void testSteps_DrawItem(object sender, DrawListViewItemEventArgs e)
      {
         e.DrawDefault = true;
      }

      private void testSteps_KeyDown(object sender, KeyEventArgs e)
      {
         if (!deleteStep.Enabled)
         {
            return;
         }
         if (e.KeyCode == Keys.Delete)
         {
            DeleteStepHelper();
         }
         else if (e.Control && e.KeyCode == Keys.C)
         {
            CopyStepHelper();
         }
         else if (e.Control && e.KeyCode == Keys.X)
         {
            cutStep_Click(sender, e);
         }
         else if (e.Control && e.KeyCode == Keys.V)
         {
            pasteStep_Click(sender, e);
         }
         else if (e.Control && e.KeyCode == Keys.Z)
         {
            undoToolStripMenuItem_Click(sender, e);
         }
         else if (e.Control && e.KeyCode == Keys.Y)
         {
            redoToolStripMenuItem_Click(sender, e);
         }
      }

      /// <summary>
      /// Dropped script files are opened; a script dragged from the tree becomes a CALL of it.
      /// </summary>
      private void testSteps_DragDrop(object sender, DragEventArgs e)
      {
         if (e.Data.GetDataPresent(DataFormats.FileDrop))
         {
            foreach (string file in (string[])e.Data.GetData(DataFormats.FileDrop))
            {
               PerformFileOpen(file, false, false);
            }
         }
         else if (e.Data.GetData(typeof(TreeNode)) != null)
         {
            insertAsCALL(new TagInfo((TagInfo)((TreeNode)e.Data.GetData(typeof(TreeNode))).Tag));
         }
      }

      private int SelectedStep()
      {
         ListView lv = GetTabView();
         return lv.SelectedIndices.Count > 0 ? lv.SelectedIndices[0] : -1;
      }

      /// <summary>
      /// Records the front script as it now is, and shows the change.
      /// </summary>
      private void ScriptChanged(int selectIndex)
      {
         string tabName = FrontTabName;
         CommandList cl = FrontScript;
         Config.UpdateScript(tabName, cl);
         SetDirty(tabName, true);
         RecordUndoState();
         ListView lv = GetTabView();
         SetListViewSize((uint)cl.Count, lv);
         lv.SelectedIndices.Clear();
         if (cl.Count > 0)
         {
            UpdateListViewSelectedItem(lv, Math.Min(selectIndex, cl.Count - 1));
         }
         tabs_SelectedIndexChanged(tabs, EventArgs.Empty);
      }

      private void RecordUndoState()
      {
         CommandList cl = FrontScript;
         if (cl == null)
         {
            return;
         }
         VWF.AT.AtUndoRedoNode node = new VWF.AT.AtUndoRedoNode();
         node.TestSteps = new System.Collections.ObjectModel.ObservableCollection<global::AT.ATStep>();
         foreach (BaseCommand cmd in cl)
         {
            global::AT.ATStep step = new global::AT.ATStep();
            step.Cmd = (BaseCommand)cmd.Clone();
            node.TestSteps.Add(step);
         }
         node.DirtyFile = m_dirtyTabs.Contains(FrontTabName);
         UndoList.Add(node);
      }

      private void RestoreUndoState(VWF.AT.AtUndoRedoNode node)
      {
         if (node == null || FrontScript == null)
         {
            return;
         }
         CommandList cl = FrontScript;
         cl.Clear();
         foreach (global::AT.ATStep step in node.TestSteps)
         {
            cl.Add((BaseCommand)step.Cmd.Clone());
         }
         Config.UpdateScript(FrontTabName, cl);
         SetDirty(FrontTabName, node.DirtyFile);
         SetListViewSize((uint)cl.Count, GetTabView());
         tabs_SelectedIndexChanged(tabs, EventArgs.Empty);
      }

      private void undoToolStripMenuItem_Click(object sender, EventArgs e)
      {
         RestoreUndoState(UndoList.Undo());
      }

      private void redoToolStripMenuItem_Click(object sender, EventArgs e)
      {
         RestoreUndoState(UndoList.Redo());
      }

      /// <summary>
      /// Adds a step, made in the edit dialog, after the selected one (at the end when none is).
      /// </summary>
      private void addStep_Click(object sender, EventArgs e)
      {
         if (FrontScript == null)
         {
            newScript_Click(sender, e);
         }
         BaseCommand cmd = m_editDlg.EditCommand(null, false);
         if (cmd != null)
         {
            int index = InsertionIndex();
            FrontScript.Insert(index, cmd);
            ScriptChanged(index);
         }
      }

      /// <summary>
      /// Edits the selected step in the edit dialog; a locked script's step is only shown.
      /// </summary>
      private void editStep_Click(object sender, EventArgs e)
      {
         int index = SelectedStep();
         if (index < 0 || FrontScript == null)
         {
            return;
         }
         bool locked = Config.IsLockedScript(FrontTabName);
         BaseCommand cmd = m_editDlg.EditCommand(FrontScript[index], locked);
         if (cmd != null && !locked)
         {
            FrontScript[index] = cmd;
            ScriptChanged(index);
         }
      }

      private void CopyStepHelper()
      {
         CommandList copied = CopiedSteps;
         copied.Clear();
         foreach (int i in GetTabView().SelectedIndices)
         {
            copied.Add((BaseCommand)FrontScript[i].Clone());
         }
      }

      private unsafe CommandList CopiedSteps
      {
         get { return (CommandList)Module1.Target(m_copyItems); }
      }

      private void copyStep_Click(object sender, EventArgs e)
      {
         CopyStepHelper();
      }

      /// <summary>
      /// Where a new step goes: after the selected step, else at the end.
      /// </summary>
      private int InsertionIndex()
      {
         int index = SelectedStep() + 1;
         return index == 0 ? FrontScript.Count : index;
      }

      /// <summary>
      /// Inserts copies of the copied steps after the selected step.
      /// </summary>
      private void pasteStep_Click(object sender, EventArgs e)
      {
         if (FrontScript == null || CopiedSteps.Count == 0)
         {
            return;
         }
         int index = InsertionIndex();
         for (int i = 0; i < CopiedSteps.Count; i++)
         {
            FrontScript.Insert(index + i, (BaseCommand)CopiedSteps[i].Clone());
         }
         ScriptChanged(index);
      }

      private void DeleteStepHelper()
      {
         ListView lv = GetTabView();
         if (FrontScript == null || lv.SelectedIndices.Count == 0)
         {
            return;
         }
         List<int> selected = new List<int>();
         foreach (int i in lv.SelectedIndices)
         {
            selected.Add(i);
         }
         selected.Sort();
         for (int i = selected.Count - 1; i >= 0; i--)
         {
            FrontScript.RemoveAt(selected[i]);
         }
         ScriptChanged(selected[0]);
      }

      private void MoveStep(int offset)
      {
         int index = SelectedStep();
         if (FrontScript == null || index < 0 || index + offset < 0 || index + offset >= FrontScript.Count)
         {
            return;
         }
         BaseCommand cmd = FrontScript[index];
         FrontScript.RemoveAt(index);
         FrontScript.Insert(index + offset, cmd);
         ScriptChanged(index + offset);
      }

      private void moveUp_Click(object sender, EventArgs e)
      {
         MoveStep(-1);
      }

      private void moveDown_Click(object sender, EventArgs e)
      {
         MoveStep(1);
      }

      private void toggleBreakpoint_Click(object sender, EventArgs e)
      {
         foreach (int i in GetTabView().SelectedIndices)
         {
            Config.ToggleBreakpoint(FrontTabName, i);
         }
         GetTabView().Invalidate();
      }

      private void toggleCommandState_Click(object sender, EventArgs e)
      {
         if (FrontScript == null || SelectedStep() < 0)
         {
            return;
         }
         foreach (int i in GetTabView().SelectedIndices)
         {
            FrontScript[i].Enabled = !FrontScript[i].Enabled;
         }
         ScriptChanged(SelectedStep());
      }

      /// <summary>
      /// Adds, after the selected step, a CALL of the script tagInfo names.
      /// </summary>
      private void insertAsCALL(TagInfo tagInfo)
      {
         if (FrontScript == null || !VWF.AT.ScriptParser.CommandFactory.ContainsKey("CALL"))
         {
            return;
         }
         BaseCommand cmd = VWF.AT.ScriptParser.CommandFactory["CALL"]();
         cmd.UniqueName = Path.GetFileNameWithoutExtension(tagInfo.fullPath);
         int index = InsertionIndex();
         FrontScript.Insert(index, cmd);
         ScriptChanged(index);
      }

      /// <summary>
      /// Gives the selected steps another control node.
      /// </summary>
      private void changeControlNumberToolStripMenuItem_Click(object sender, EventArgs e)
      {
         int index = SelectedStep();
         if (FrontScript == null || index < 0)
         {
            return;
         }
         SelectControlNumber dlg = new SelectControlNumber(FrontScript[index].ControlNumber, Module1.AvailableNceNumbers());
         if (dlg.ShowDialog() == DialogResult.OK)
         {
            foreach (int i in GetTabView().SelectedIndices)
            {
               FrontScript[i].ControlNumber = dlg.GetNceNumber();
            }
            ScriptChanged(index);
         }
      }
      #endregion

      #region Running
      /// <summary>
      /// Runs the front script. A run asked for before communications are up starts them and
      /// runs once they are (CommsHaveStartedCallback).
      /// </summary>
      private unsafe void RunHelper(bool bypassMessageBoxes)
      {
         if (FrontScript == null || FrontScript.Count == 0)
         {
            return;
         }
         Runner.BypassMessageBox = bypassMessageBoxes;
         if (startComm.Enabled)
         {
            m_runState = RunStateEnum.INIT_RUN_LINE;
            startComm_Click(this, EventArgs.Empty);
            return;
         }
         StartHelperFunction(false);
      }

      /// <summary>
      /// Starts the run thread on the front script, from the start row set in the config.
      /// </summary>
      private unsafe void StartHelperFunction(bool toBreakpoint)
      {
         string tabName = FrontTabName;
         CommandList cl = FrontScript;
         if (cl == null)
         {
            return;
         }
         VWF.AT.Config.Config config = Config;
         if (config.AutoRunValidate)
         {
            VWF.AT.ScriptValidator validator = new VWF.AT.ScriptValidator();
            if (!validator.ValidateCommands(tabName, cl))
            {
               foreach (VWF.AT.LogData ld in validator.GetErrorSummary())
               {
                  WriteToLog(ld.Line + "\n");
                  m_errorSummaryDlg.AddError(ld.Line, ld.ScriptFileName, ld.ScriptLineNumber + 1);
               }
               m_errorSummaryDlg.Show();
               RunNotStarted();
               return;
            }
         }
         int start = config.StartingInstruction;
         foreach (BaseCommand cmd in cl)
         {
            cmd.CmdState = CommandState.None;
         }
         config.UpdateScript(tabName, cl);
         string path;
         m_scriptPaths.TryGetValue(tabName, out path);
         config.SetScript(tabName, path ?? tabName);
         config.UpdateScriptInstruction(start);
         ClearLog();
         SetFormsRunAndEditBtnStates(FormRunButtonsStatus.RUNNING);
         m_scriptRunner->inTestMode = 1;
         m_scriptRunner->m_runTestButtonIsStopClear = 1;
         // A run that closes the window at its end (-rc, -re) is watched by nobody: it ends
         // without the script-done box.
         Runner.StartRunning(false, m_dirtyTabs.Count > 0, m_closeWhenFinished != CloseWhenFinishedType.None);
      }

      private void singleStepTest_Click(object sender, EventArgs e)
      {
         if (Runner.Running)
         {
            Runner.SingleStep();
         }
         else if (FrontScript != null && FrontScript.Count > 0)
         {
            Config.BreakpointMap.Clear();
            StartHelperFunction(false);
            Runner.PauseScript();
         }
      }

      private unsafe void stopTest_MouseDown(object sender, MouseEventArgs e)
      {
         if (Runner.Running)
         {
            Module1.SCRIPT_stopScript(m_scriptRunner);
         }
         else
         {
            // Stop/Clear: with no run going the step states are cleared.
            ResetStatusForTab(FrontTabName);
         }
      }

      /// <summary>
      /// Pause while running, resume while paused.
      /// </summary>
      private void pauseTest_MouseDown(object sender, MouseEventArgs e)
      {
         if (Runner.Paused)
         {
            Runner.RunScript();
            SetFormsRunAndEditBtnStates(FormRunButtonsStatus.RUNNING);
         }
         else if (Runner.Running)
         {
            pauseTest_Click(sender, e);
            SetFormsRunAndEditBtnStates(FormRunButtonsStatus.PAUSED);
         }
      }

      /// <summary>
      /// Checks the front script and lists what is wrong with it.
      /// </summary>
      private void validateTest_Click(object sender, EventArgs e)
      {
         if (FrontScript == null)
         {
            return;
         }
         VWF.AT.ScriptValidator validator = new VWF.AT.ScriptValidator();
         Config.UpdateScript(FrontTabName, FrontScript);
         bool valid = validator.ValidateCommands(FrontTabName, FrontScript);
         m_errorSummaryDlg.ClearList();
         foreach (VWF.AT.LogData ld in validator.GetErrorSummary())
         {
            m_errorSummaryDlg.AddError(ld.Line, ld.ScriptFileName, ld.ScriptLineNumber + 1);
         }
         if (valid)
         {
            MessageBox.Show(string.Format("\"{0}\" is valid.", FrontTabName), "Validate", MessageBoxButtons.OK, MessageBoxIcon.Information);
         }
         else
         {
            m_errorSummaryDlg.Show();
         }
      }

      private void stopComm_Click(object sender, EventArgs e)
      {
         if (Runner.Running)
         {
            Runner.HandleStopModel();
         }
         SetCommStatus(false);
      }

      /// <summary>
      /// Enables the run buttons for the state given and the edit buttons with them.
      /// </summary>
      private unsafe void SetFormsRunAndEditBtnStates(FormRunButtonsStatus state)
      {
         bool hasSteps = (state != FormRunButtonsStatus.emptyScript);
         bool running = (state == FormRunButtonsStatus.RUNNING);
         bool paused = (state == FormRunButtonsStatus.PAUSED);
         runTest.Enabled = hasSteps && !running && !paused;
         runToolStripMenuItem1.Enabled = runTest.Enabled;
         runAndBypassMessageboxesToolStripMenuItem.Enabled = runTest.Enabled;
         runFromHereStripMenuItem.Enabled = runTest.Enabled;
         tsbRunScript.Enabled = runTest.Enabled;
         singleStep.Enabled = hasSteps && !running;
         singleStepToolStripMenuItem.Enabled = singleStep.Enabled;
         tsbSingleStep.Enabled = singleStep.Enabled;
         pauseTest.Enabled = running || paused;
         pauseToolStripMenuItem.Enabled = pauseTest.Enabled;
         tsbPauseScript.Enabled = pauseTest.Enabled;
         pauseTest.Text = paused ? "Resume" : "Pause";
         stopTest.Enabled = hasSteps;
         stopToolStripMenuItem.Enabled = stopTest.Enabled;
         tsbStop.Enabled = stopTest.Enabled;
         m_scriptRunner->m_runTestButtonIsStopClear = (running || paused) ? 1 : 0;
         SetEditButtonsState(Config.IsLockedScript(FrontTabName));
         // A new script (no steps yet) can still be added to.
         if (FrontScript != null && !running && !paused && !Config.IsLockedScript(FrontTabName))
         {
            addStep.Enabled = mnuAddStep.Enabled = tsbAddStep.Enabled = addToolStripMenuItem.Enabled = true;
         }
         undoToolStripMenuItem.Enabled = tsbUndoChange.Enabled = !running && UndoList.CanUndo;
         redoToolStripMenuItem.Enabled = tsbRedoChange.Enabled = !running && UndoList.CanRedo;
      }

      /// <summary>
      /// Fills the edit dialog's drop-downs with the variables of the control nodes, once
      /// communications are up.
      /// </summary>
      private void LoadVariableArraysForCombos()
      {
         VWF.AT.ScriptData data = VWF.AT.ScriptData.Instance;
         m_allVars = ToArrays(data.VariableListsGAP);
         m_allTunables = ToArrays(data.VariableListsGAPTune);
         m_InSwitches = ToArrays(data.VariableListsInSw);
         m_OutSwitches = ToArrays(data.VariableListsOutSw);
         m_XREFINSwitches = ToArrays(data.VariableListsXrefInSw);
         m_XREFOUTSwitches = ToArrays(data.VariableListsXrefOutSw);
         m_Comms = ToArrays(data.VariableListsModbus);
         m_CommsType = Module1.commsTypes.ToArray();
         m_editDlg.Dispose();
         m_editDlg = new EditDlgCommand(m_InSwitches, m_OutSwitches, m_allTunables, m_allVars, m_XREFINSwitches,
            m_XREFOUTSwitches, m_Comms, m_CommsType, m_ControlType);
      }

      private static string[][] ToArrays(List<System.Collections.ObjectModel.ObservableCollection<string>> lists)
      {
         string[][] arrays = new string[lists.Count][];
         for (int i = 0; i < lists.Count; i++)
         {
            arrays[i] = new List<string>(lists[i]).ToArray();
         }
         return arrays;
      }
      #endregion

      #region Other menus
      private void fontToolStripMenuItem_Click(object sender, EventArgs e)
      {
         FontDialog dlg = new FontDialog();
         dlg.Font = richTextBoxLog.Font;
         if (dlg.ShowDialog() == DialogResult.OK)
         {
            richTextBoxLog.Font = dlg.Font;
            richTextBoxSummary.Font = dlg.Font;
            Config.LogFontSettings.FontFamily = dlg.Font.FontFamily.Name;
            Config.LogFontSettings.FontSize = dlg.Font.Size;
            Config.SaveConfigData();
         }
      }

      /// <summary>
      /// Lists the breakpoints of the open scripts.
      /// </summary>
      private void findAllBreakpointsToolStripMenuItem_Click(object sender, EventArgs e)
      {
         m_findAllBreakpointsResultsDlg.ClearResults("Breakpoints");
         foreach (KeyValuePair<string, VWF.AT.BreakpointList> bp in Config.BreakpointMap)
         {
            CommandList cl;
            CommandMap.TryGetValue(bp.Key, out cl);
            foreach (int i in bp.Value)
            {
               string path;
               m_scriptPaths.TryGetValue(bp.Key, out path);
               m_findAllBreakpointsResultsDlg.AddResult(path ?? bp.Key, i, (cl != null && i < cl.Count) ? cl[i].Description : string.Empty);
            }
         }
         m_findAllBreakpointsResultsDlg.Show();
      }

      /// <summary>
      /// Brings every script of the project folder to the current file format.
      /// </summary>
      private void updateAllToolStripMenuItem_Click(object sender, EventArgs e)
      {
         int updated = RewriteScripts(VWF.AT.ScriptParser.SwitchInfoUpdateType.SWITCHINFOUPDATE_NONE, true);
         MessageBox.Show(string.Format("{0} script(s) updated.", updated), "Update All", MessageBoxButtons.OK, MessageBoxIcon.Information);
      }

      /// <summary>
      /// Brings the switch descriptions of the project's scripts up to date with the nodes.
      /// </summary>
      private void checkSwitchesToolStripMenuItem_Click(object sender, EventArgs e)
      {
         int updated = RewriteScripts(VWF.AT.ScriptParser.SwitchInfoUpdateType.FullUpdate, false);
         MessageBox.Show(string.Format("{0} script(s) had switch descriptions updated.", updated), "Check Switches", MessageBoxButtons.OK, MessageBoxIcon.Information);
      }

      /// <summary>
      /// Writes again each script of the project folder that loading with updateType changed, or
      /// with oldFormatToo one in an old file format, and returns how many.
      /// </summary>
      private int RewriteScripts(VWF.AT.ScriptParser.SwitchInfoUpdateType updateType, bool oldFormatToo)
      {
         int updated = 0;
         foreach (VWF.AT.ScriptFileInfo info in Config.ScriptDictionary.Values)
         {
            if (info.NodeType == VWF.ScriptTreeNode.DIRECTORY)
            {
               continue;
            }
            VWF.AT.ScriptParser parser = new VWF.AT.ScriptParser();
            bool upToDate = true, changed = false;
            if (parser.LoadFile(info.FullPath, updateType, ref upToDate, ref changed) && (changed || (oldFormatToo && !upToDate)))
            {
               parser.WriteFullXmlFile(info.FullPath, parser.Commands, parser.Locked);
               updated++;
            }
         }
         return updated;
      }

      /// <summary>
      /// Chooses the GAP file the "--> GAP" menus go to.
      /// </summary>
      private void selectGAPToolStripMenuItem_Click(object sender, EventArgs e)
      {
         OpenFileDialog dlg = new OpenFileDialog();
         dlg.Filter = "GAP files (*.gap)|*.gap|All files (*.*)|*.*";
         dlg.FileName = Module1.gapFileName;
         if (dlg.ShowDialog() == DialogResult.OK)
         {
            Module1.gapFileName = dlg.FileName;
         }
      }
      #endregion
   }
}
