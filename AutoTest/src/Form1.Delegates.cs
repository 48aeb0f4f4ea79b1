/*
 * Code behind the main test form. It holds a tree-node comparer, the delegate types used to pass
 * UI work from worker threads to the form, and the menu, tab, tree, drag and help event handlers.
 * Form1_Load reads the command line, opens any script it names and can start a run at once. Many
 * handlers hand work to Module1 calls that take m_config or m_scriptRunner. The script-tree
 * handlers share m_rightClickSelectedNodeTag and mySelectedNode. Command-line handling sets
 * m_closeWhenFinished, m_saveSnapshotOnError and m_processingCommandLine for the run that follows.
 */
using System;
using System.Collections.Generic;
using System.Collections; // for IList
using System.Drawing.Printing;
using System.ComponentModel;
using System.Windows.Forms;
using Ookii.Dialogs.WinForms;
using System.IO;
using Microsoft.Win32; // for Registry keys

using System.Runtime.ExceptionServices;
using System.Linq;

namespace AutoTest
{
   public partial class Form1 : Form
   {
      /// <summary>
      /// Orders script-tree nodes so subfolders come before every other node kind, with
      /// String.Compare on the node text inside each group. For example, folder "Zeta" sorts before
      /// script "Alpha" because the folder rule wins, while scripts "b" and "a" fall through to the
      /// text compare, which puts "a" first. Each node's Tag must be a TagInfo, or the cast throws.
      /// </summary>
      private class NodeSorter : System.Collections.IComparer
      {
         public virtual int Compare(Object x, Object y)
         {
            TreeNode tx = (TreeNode)x;
            TreeNode ty = (TreeNode)y;

            TagInfo ftx = new TagInfo((TagInfo)(tx).Tag);
            TagInfo fty = new TagInfo((TagInfo)(ty).Tag);

            // Only a mismatch in subfolder status decides the order here; two subfolders, or two
            // non-folders, go on to the text comparison.
            if (ftx.treeNode == ScriptTreeNode.subFolder && fty.treeNode != ScriptTreeNode.subFolder)
            {
               return -1;
            }
            else if (ftx.treeNode != ScriptTreeNode.subFolder && fty.treeNode == ScriptTreeNode.subFolder)
            {
               return 1;
            }
            else
            {
               string txtx = ty.Text;
               return String.Compare(tx.Text, txtx);
            }
         }
      }

      /// <summary>
      /// invalidates an item in a ListView from a thread.
      /// </summary>
      private delegate void InvalidateListViewItemDelegate(string tabName, int index, bool useBeginInvoke, bool setAsSelected);

      /// <summary>
      /// sets the size of the ListView from a thread.
      /// </summary>
      private delegate void SetListViewSizeDelegate(uint s, ListView lv);

      /// <summary>
      /// adds a message to the Log from a thread.
      /// </summary>
      private delegate void AddLogItemDelegate(int description, string buffer, string bufferSummary, string errorString, string fileName, int lineNumber, string ErrorDescrip, bool underline, string justification, int color, float fontSizeMultiplier, bool bold, bool italics, uint cmdId, bool notInSummary);


      /// <summary>
      /// sets the Run button state from a thread
      /// </summary>
      private delegate void SetRunButtonStateDelegate(bool r, bool s, bool p, bool so, bool si);

      /// <summary>
      /// sets a button's text from a thread
      /// </summary>
      private delegate void SetButtonTextDelegate(string btnName, string txt);

      /// <summary>
      /// sets a label's text and state from a thread
      /// </summary>
      private delegate void SetLabelTextAndStateDelegate(string labelName, string txt, int cs);

      /// <summary>
      /// clears the Log from a thread.
      /// </summary>
      private delegate void ClearLogDelegate();

      /// <summary>
      /// pauses the test.
      /// </summary>
      private delegate void PauseTestHelperDelegate();

      /// <summary>
      /// writes a message to the Log from a thread.
      /// </summary>
      private delegate void WriteToLogDelegate(string message);

      /// <summary>
      /// shows a message box from a thread.
      /// </summary>
      private delegate void ShowMessageBoxDelegate(string msg, string title, MessageBoxButtons mbType, MessageBoxIcon iconType, Enum dlgResult);

      /// <summary>
      /// shows a ScriptDone message box from the main thread.
      /// </summary>
      private delegate void ShowScriptDoneBoxDelegate(string msg, Enum dlgResult);

      /// <summary>
      /// prints the test. 
      /// </summary>
      private delegate void PrintLogDelegate(string fileName);

      /// <summary>
      /// sets the dirty parameters flag for a particular command tab
      /// </summary>
      private delegate void SetDirtyParametersDelegate(bool dirty, string tabName);

      /// <summary>
      /// closes AT from a thread.
      /// </summary>
      private delegate void CloseATDelegate();

      /// <summary>
      /// closes tab with tabName (from thread)
      /// </summary>
      private delegate void CloseTabByNameDelegate(string tabName);

      /// <summary>
      /// executes one command from a thread
      /// </summary>
      private delegate void SingleStepHelperDelegate();

      /// <summary>
      /// stops the test.
      /// </summary>
      private delegate void StopTestHelperDelegate();

      /// <summary>
      /// handles the shutdown of communications
      /// </summary>
      private delegate void CommsShutdownDelegate();

      /// <summary>
      /// handles communications that have not started
      /// </summary>
      private delegate void CommsHaveNotStartedDelegate();
      /// <summary>
      /// handles communications that have started
      /// </summary>
      private delegate void CommsHaveStartedDelegate();

      /// <summary>
      /// version of the OpenFile function that lets someone from another thread
      /// do the open
      /// </summary>
      /// <param name="fullName">the full path name</param>
      /// <param name="b">bool.  false for "normal operation", true from C# (for VariableViewer) </param>
      /// <param name="b1">bool.  false always</param>
      private delegate void DelegateOpenFile(string fullName, bool b, bool b1);

   
      /// <summary>
      /// Picks a help topic from the Tag of the control that opened the context menu, which is
      /// found through the clicked item's owning ContextMenuStrip. For example, a Tag of "Log"
      /// opens Logging_results.html. A null Tag, or a string matching none of the known names,
      /// opens the table of contents instead. A Tag that is not a string would throw at the cast.
      /// </summary>
      private void toolStripMenuItemHelp_Click(object sender, EventArgs e)
      {
         ContextMenuStrip parent = (ContextMenuStrip)(((ToolStripMenuItem)sender).Owner);
         if (parent.SourceControl.Tag == null)
         {
            Help.ShowHelp(this, helpProvider1.HelpNamespace, HelpNavigator.TableOfContents, null);
         }
         else
         {
            String tag = "Edit";
            if ((string)parent.SourceControl.Tag == tag)
            {
               string s = "Editing_a_Script.html";
               string f = helpProvider1.HelpNamespace;
               Help.ShowHelp(this, f, HelpNavigator.Topic, s);
            }
            else
            {
               tag = ("Run");
               if ((string)parent.SourceControl.Tag == tag)
               {
                  string s = "Running_a_Script.html";
                  string f = helpProvider1.HelpNamespace;
                  Help.ShowHelp(this, f, HelpNavigator.Topic, s);
               }
               else
               {
                  tag = "Communications";
                  if ((string)parent.SourceControl.Tag == tag)
                  {
                     string s = "Communications.html";
                     string f = helpProvider1.HelpNamespace;
                     Help.ShowHelp(this, f, HelpNavigator.Topic, s);
                  }
                  else
                  {
                     tag = "MainMenu";
                     if ((string)parent.SourceControl.Tag == tag)
                     {
                        string s = "Menu.html";
                        string f = helpProvider1.HelpNamespace;
                        Help.ShowHelp(this, f, HelpNavigator.Topic, s);
                     }
                     else
                     {
                        tag = "Script Tree";
                        if ((string)parent.SourceControl.Tag == tag)
                        {
                           string s = "Script_Tree.html";
                           string f = helpProvider1.HelpNamespace;
                           Help.ShowHelp(this, f, HelpNavigator.Topic, s);
                        }
                        else
                        {
                           tag = "Log";
                           if ((string)parent.SourceControl.Tag == tag)
                           {
                              string s = "Logging_results.html";
                              string f = helpProvider1.HelpNamespace;
                              Help.ShowHelp(this, f, HelpNavigator.Topic, s);
                           }
                           else
                           {
                              tag = "Tabs";
                              if ((string)parent.SourceControl.Tag == tag)
                              {
                                 string s = "Tabs.html";
                                 string f = helpProvider1.HelpNamespace;
                                 Help.ShowHelp(this, f, HelpNavigator.Topic, s);
                              }
                              else
                              {
                                 tag = "Commands";
                                 if ((string)parent.SourceControl.Tag == tag)
                                 {
                                    string s = "Commands.html";
                                    string f = helpProvider1.HelpNamespace;
                                    Help.ShowHelp(this, f, HelpNavigator.Topic, s);
                                 }
                                 else
                                 {
                                    // Fallback for a Tag string that matches none of the names
                                    // checked above.
                                    Help.ShowHelp(this, helpProvider1.HelpNamespace, HelpNavigator.TableOfContents, null);
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Applies the tooltip setting in two places: the form's toolTip1 and, through Module1.avpv,
      /// the m_config object, which receives 1 for on and 0 for off.
      /// </summary>
      unsafe void enableToolTips(bool enable)
      {
         this.toolTip1.Active = enable;
         if (enable)
         {
            Module1.avpv(m_config, 1);
         }
         else
         {
            Module1.avpv(m_config, 0);
         }
      }

      /// <summary>
      /// Runs after the check mark has toggled, so the item's new Checked value is the setting to
      /// apply.
      /// </summary>
      void enableToolTipsToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
      {
         ToolStripMenuItem cms = (ToolStripMenuItem)sender;
         enableToolTips(cms.Checked);
      }

      /// <summary>
      /// Refreshes the check mark from toolTip1.Active each time the menu opens, because tooltips
      /// can also be switched from the Log and Help menus.
      /// </summary>
      private void contextMenuStripCommands_Opening(object sender, CancelEventArgs e)
      {
         tsmiShowToolTip.Checked = this.toolTip1.Active ? true : false;
      }

      private void contextMenuStripLog_Opening(object sender, CancelEventArgs e)
      {
         LogMenuToolTips.Checked = this.toolTip1.Active ? true : false;
      }

      /// <summary>
      /// Opens the help file's search page with an empty keyword.
      /// </summary>
      private void searchToolStripMenuItem_Click(object sender, EventArgs e)
      {
         string keyWord = "";
         string f = helpProvider1.HelpNamespace;
         Help.ShowHelp(this, f, HelpNavigator.Find, keyWord);
      }

      private void contentsToolStripMenuItem_Click(object sender, EventArgs e)
      {
         Help.ShowHelp(this, helpProvider1.HelpNamespace, HelpNavigator.TableOfContents, null);
      }

      private void indexToolStripMenuItem_Click(object sender, EventArgs e)
      {
         Help.ShowHelpIndex(this, helpProvider1.HelpNamespace);
      }
      /// <summary>
      /// When m_scriptRunner-&gt;inTestMode is 0, the Run and Edit buttons follow the newly
      /// selected tab. A tab with no rows gets emptyScript and any other gets editAllowed. While a
      /// test is running, the buttons are left as they are.
      /// </summary>
      unsafe void tabs_SelectedIndexChanged(object sender, EventArgs e)
      {
         if (m_scriptRunner->inTestMode == 0)
         {
            if (this.GetTabView().VirtualListSize == 0)
            {
               this.SetFormsRunAndEditBtnStates(FormRunButtonsStatus.emptyScript);
            }
            else
            {
               this.SetFormsRunAndEditBtnStates(FormRunButtonsStatus.editAllowed);
            }
         }
      }

      /// <summary>
      /// Saves the position in tabs.Controls of the tab page under the mouse in rightClickTab, for
      /// commands that later act on the right-clicked tab. If no page lies under the point, IndexOf
      /// returns -1.
      /// </summary>
      private void tabs_MouseDown(object sender, MouseEventArgs e)
      {

         Control.ControlCollection c = this.tabs.Controls;
         TabPage tp = GetTabPageFromXY(e.X, e.Y);

         this.rightClickTab = c.IndexOf(tp);
      }

      /// <summary>
      /// Copies before deleting, because once the step is deleted it can no longer be copied.
      /// </summary>
      private void cutStep_Click(object sender, EventArgs e)
      {
         CopyStepHelper();
         DeleteStepHelper();

      }

      /// <summary>
      /// A negative index falls back to row 0, so -1 selects the first row. The row is then
      /// selected, focused and scrolled into view. An empty list would throw when Items is indexed.
      /// </summary>
      private void UpdateListViewSelectedItem(ListView lv, int index)
      {
         int selectedIndex;
         if (index >= 0)
         {
            selectedIndex = index;
         }
         else
         {
            selectedIndex = 0;
         }
         lv.Items[selectedIndex].Selected = true;
         lv.Items[selectedIndex].Focused = true;
         lv.Items[selectedIndex].EnsureVisible();
      }

      /// <summary>
      /// Starts renaming the selected tree node unless its kind is dummyRoot or parentFolder. The
      /// kind comes from m_rightClickSelectedNodeTag, but the edit begins on mySelectedNode, so
      /// both must refer to the same node; createFolderToolStripMenuItem_Click sets both before it
      /// calls this.
      /// </summary>
      void renameToolStripHelper()
      {
         ScriptTreeNode type = m_rightClickSelectedNodeTag.treeNode;

         if ((type != ScriptTreeNode.dummyRoot) && (type != ScriptTreeNode.parentFolder))
         {
            this.scriptTree.LabelEdit = true;
            if (!this.mySelectedNode.IsEditing)
            {
               this.mySelectedNode.BeginEdit();
            }
         }

      }

      /// <summary>
      /// Reads the command line in one pass. -lf, -folder and -sf each set a flag, so the next
      /// argument becomes its value. Any other argument containing ".XML" (any case) is opened as a
      /// script. -r runs the script, and -rc and -re also run it and set Close or Exit. For
      /// example, "test.xml -rc -lf out.txt" opens test.xml, runs with Close and logs to out.txt. A
      /// run starts only when both a script and a run option were given.
      /// </summary>
      private unsafe void Form1_Load(object sender, EventArgs e)
      {
         // Stores PerformFileOpen in m_DelegateOpenFile, so that code on another thread can ask
         // the form to open a file.
         m_DelegateOpenFile = PerformFileOpen;
         string arg;
         string[] args = System.Environment.GetCommandLineArgs();
         bool gotSnapshotFileName, gotScriptFolder, gotLogFileName;
         bool foundScript = false, shouldRun = false;

         gotLogFileName = gotScriptFolder = gotSnapshotFileName = false;
         // Stays true while arguments are read and any run they start, and is cleared once that is
         // done.
         m_processingCommandLine = true;
         for (int i = 0; i < args.Length;i++)
         {
            arg = args[i];
            // The test compares text, so any argument equal to args[0] is skipped, not only the
            // first one.
            if (String.Compare(arg, args[0]) != 0) //ignore first argument which is path to AT.exe
            {
               // Pending option values are checked first, so a value such as "x.xml" after -lf
               // becomes the log file name and is not opened as a script.
               if (gotLogFileName) 
               {
                  m_logFileName = arg;
                  gotLogFileName = false;
               }
               else if (gotScriptFolder)
               {
                  //VariableViewer uses the ScriptFolder when it uses substitution style #ScriptFolder#
                  m_VariableViewerDlg.ScriptFolder = arg;
                  gotScriptFolder = false;
               }
               else if (gotSnapshotFileName)
               {
                  m_snapshotFileName = arg;
                  gotSnapshotFileName = false;
               }
               else if (arg.ToUpper().Contains(".XML"))
               {
                  PerformFileOpen(arg, false, false);
                  foundScript = true;
               }
               else if (arg.Equals("-r"))
               {
                  shouldRun = true;
               }
               else if (arg.Equals("-lf"))
               {
                  gotLogFileName = true;
               }
               else if (arg.Equals("-folder"))
               {
                  gotScriptFolder = true;
               }
               else if (arg.Equals("-sf"))
               {
                  gotSnapshotFileName = true;
                  // -sf also turns on saving a snapshot when an error occurs.
                  m_saveSnapshotOnError = true;
               }
               //possible options after running a script:
               else if (arg.Equals("-rc"))
               {
                  shouldRun = true;
                  m_closeWhenFinished = CloseWhenFinishedType.Close;
               }
               else if (arg.Equals("-re"))
               {
                  shouldRun = true;
                  m_closeWhenFinished = CloseWhenFinishedType.Exit;
               }
            }      
         }//end for-loop that looks at argument list

         if ( shouldRun && foundScript )
         {
            // Passes a starting index of 0, the same call runFromHereStripMenuItem_Click makes
            // with the selected row.
            Module1.avrc(m_config, 0);

            // Runs started with -rc or -re pass true to RunHelper, the same value
            // runAndBypassMessageboxes_Click passes.
            if (m_closeWhenFinished != CloseWhenFinishedType.None)
            {
               RunHelper(true);
            }
            else
            {
               RunHelper(false);
            }
         }
         m_processingCommandLine = false;
         
         // With no script opened, flags set by -rc, -re or -sf are cleared, so they do not carry
         // over to later runs the user starts.
         if ( !foundScript ) //if no script, turn these flags off
         {
            m_closeWhenFinished = CloseWhenFinishedType.None;
            m_saveSnapshotOnError = false;
         }

         //this may get set by running a script, but we don't want it
         m_scriptRunner->showStepToPrinter = 0;
         // Runs last in the load sequence, after showStepToPrinter has been cleared.
         Module1.cgxi(m_scriptRunner);
      }

      void mainMenuHelp_DropDownOpening(object sender, EventArgs e)
      {
         this.enableToolTipsToolStripMenuItem.Checked = this.toolTip1.Active ? true : false;
      }

      /// <summary>
      /// Creates "New Folder" under the right-clicked node's full and relative paths. If that name
      /// is taken, it appends 1, 2 and so on until a free name is found; with "New Folder" and "New
      /// Folder1" both present, it creates "New Folder2". The new node is added under
      /// mySelectedNode with image index 2 and becomes both mySelectedNode and the right-click tag,
      /// and the rename step then starts editing it.
      /// </summary>
      private void createFolderToolStripMenuItem_Click(object sender, EventArgs e)
      {
         TagInfo folderName = m_rightClickSelectedNodeTag;
         string myName = "New Folder",    myPathName = folderName.fullPath, myRelName = folderName.relativeName;

         string name = myName, fullPathDir = myPathName, relPathDir = myRelName;
         string secondary;
         fullPathDir = string.Format("{0}\\{1}", myPathName, myName);
         relPathDir = string.Format("{0}\\{1}", myRelName, myName);


         DirectoryInfo tester = new DirectoryInfo(fullPathDir);

         int count = 0;

         if (tester.Exists)
         {
            do
            {
               count++;
               secondary = count.ToString();
               name = string.Format("{0}{1}", myName, secondary);
               relPathDir = string.Format("{0}\\{1}", myRelName, name);
               fullPathDir = string.Format("{0}\\{1}", myPathName, name);
               tester = new DirectoryInfo(fullPathDir);
            } while (tester.Exists);
         }

         // At this point tester points at the first name that did not exist, so Create makes that
         // directory.
         tester.Create();

         TreeNode newNode = new TreeNode(name);
         
         TagInfo nodeInfo = new TagInfo(fullPathDir,relPathDir, name, ScriptTreeNode.subFolder);
         newNode.Tag = nodeInfo;
         newNode.ImageIndex = 2;
         newNode.SelectedImageIndex = 2;
         mySelectedNode.Nodes.Add(newNode);
         mySelectedNode = newNode;
         this.m_rightClickSelectedNodeTag = (TagInfo)newNode.Tag;
         renameToolStripHelper();

      }

      private void scriptTree_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
      {
         string lbl = e.Label;
      }

      /// <summary>
      /// Copies from the rich-text control that opened this context menu, and only when some text
      /// is selected.
      /// </summary>
      private void copyToolStripMenuItem2_Click(object sender, EventArgs e)
      {
         ToolStripMenuItem t = sender as ToolStripMenuItem;
         ContextMenuStrip c = t.Owner as ContextMenuStrip;
         Common.RichTextPrint.RichTextBoxPrintCtrl p = c.SourceControl as Common.RichTextPrint.RichTextBoxPrintCtrl;
         if ( p.SelectionLength > 0)
         {
            p.Copy();
         }

      }

      /// <summary>
      /// Sets a starting index of 0 through Module1.avrc and then calls RunHelper(true), the same
      /// path Form1_Load takes for -rc and -re.
      /// </summary>
      unsafe void runAndBypassMessageboxes_Click(object sender, EventArgs e)
      {

         Module1.avrc(m_config, 0);
         RunHelper(true);
      }

      /// <summary>
      /// Sends the click to the MouseDown handler with null mouse arguments.
      /// </summary>
      private void stopTest_Click(object sender, EventArgs e)
      {
         MouseEventArgs a = null;
         this.stopTest_MouseDown(sender, a);
      }

      /// <summary>
      /// Sets the buttons to emptyScript before calling Module1.cgzk with m_scriptRunner.
      /// </summary>
      unsafe private void pauseTest_Click(object sender, EventArgs e)
      {
         SetFormsRunAndEditBtnStates(Form1.FormRunButtonsStatus.emptyScript);
         Module1.cgzk(m_scriptRunner);//scriptRunner.pause() 
      }

      private void expandAllNodesToolStripMenuItem_Click(object sender, EventArgs e)
      {
         scriptTree.ExpandAll();
      }
      /// <summary>
      /// Collapses the whole tree, then expands the first root node again so its children stay in
      /// view. An empty tree would throw at Nodes[0].
      /// </summary>
      private void collapseAllNodesToolStripMenuItem_Click(object sender, EventArgs e)
      {
         scriptTree.CollapseAll();
         scriptTree.Nodes[0].Expand();
      }

      private void RefreshProjectFolderToolStripMenuItem_Click(object sender, EventArgs e)
      {
         this.UpdateScriptTree();
      }

      /// <summary>
      /// Accepts files dragged from outside and TreeNodes dragged from the script tree, both as a
      /// copy; any other data is refused.
      /// </summary>
      private void testSteps_DragEnter(object sender, DragEventArgs e)
      {
         if (e.Data.GetDataPresent(DataFormats.FileDrop))
         {
            e.Effect = DragDropEffects.Copy;
         }
         else if (e.Data.GetData(typeof(TreeNode)) != null)
         {
            e.Effect = DragDropEffects.Copy; // drag a script from the script tree
         }
         else
         {
            e.Effect = DragDropEffects.None;
         }
      }

      /// <summary>
      /// Only script and protectedScript nodes can start a drag, so folders and root nodes cannot
      /// be dropped onto the steps list.
      /// </summary>
      private void scriptTree_ItemDrag(object sender, ItemDragEventArgs e)
      {
         TagInfo t = new TagInfo((TagInfo)((TreeNode)(e.Item)).Tag);
         ScriptTreeNode s = t.treeNode;

         if (s == ScriptTreeNode.script || s == ScriptTreeNode.protectedScript)
         {
            this.DoDragDrop(e.Item, DragDropEffects.Copy);
         }
      }

      /// <summary>
      /// Inserts a CALL for the tree's currently selected node.
      /// </summary>
      private void insertAsCALLToolStripMenuItem_Click(object sender, EventArgs e)
      {
         TagInfo tInfo = new TagInfo((TagInfo)(scriptTree.SelectedNode.Tag));
         insertAsCALL(tInfo);

      }

      /// <summary>
      /// Finds the ListView named "testSteps" on the selected tab and starts the run from its first
      /// selected row. Module1.avrc gets that row both before and after RunHelper(false). If no row
      /// is selected, SelectedIndices[0] throws.
      /// </summary>
      unsafe private void runFromHereStripMenuItem_Click(object sender, EventArgs e)
      {
         //find the selected row
         Control.ControlCollection tabs_controls = this.tabs.Controls;
         uint rowIndex;
         int index = this.tabs.SelectedIndex;
         TabPage tabPage = (TabPage)tabs_controls[index];
         TabPage.ControlCollection tabPageControls = tabPage.Controls;
         string subStr = "testSteps";
         int controlIndex = tabPageControls.IndexOfKey(subStr);
         ListView lv = (ListView)tabPage.Controls[controlIndex];
         rowIndex = (uint)lv.SelectedIndices[0];
         Module1.avrc(m_config, rowIndex);//tell scriptcontroller the initial index
         RunHelper(false);
         Module1.avrc(m_config, rowIndex);//tell scriptcontroller the initial index
      }

      /// <summary>
      /// Shows the viewer if it is hidden. Otherwise it brings the viewer forward and restores it
      /// from a minimized state.
      /// </summary>
      private void viewLocalVariablesToolStripMenuItem_Click(object sender, EventArgs e)
      {
         if (m_VariableViewerDlg.Visible == false)
         {
            m_VariableViewerDlg.Show();
         }
         else
         {
            m_VariableViewerDlg.Focus(); // bring to foreground
            m_VariableViewerDlg.WindowState = FormWindowState.Normal; // un-minimize
         }
      }

      /// <summary>
      /// Passes the menu item's current check state to Module1.avpt.
      /// </summary>
      unsafe void autoValidateToolStripMenuItem_Click(object sender, EventArgs e)
      {
         Module1.avpt(m_config, this.autoValidateToolStripMenuItem.Checked);
      }

      /// <summary>
      /// Calls Module1.avrk and then redraws the current tab, so the steps list is repainted.
      /// </summary>
      unsafe private void removeAllBreakpointsToolStripMenuItem_Click(object sender, EventArgs e)
      {
         Module1.avrk(m_config);
         tabs.SelectedTab.Refresh();
      }

      /// <summary>
      /// For a dummyRoot or subFolder node, adds a CALL for each direct child whose kind is script;
      /// GetNodeCount(false) leaves out deeper levels. Subfolders and protectedScript children are
      /// skipped. The kind check uses m_rightClickSelectedNodeTag, but the children come from
      /// scriptTree.SelectedNode.
      /// </summary>
      private void insertAllAsCALLToolStripMenuItem_Click(object sender, EventArgs e)
      {
         TagInfo info = m_rightClickSelectedNodeTag;

         if (info.treeNode == ScriptTreeNode.dummyRoot || info.treeNode == ScriptTreeNode.subFolder)
         {
            int i=0;
            for (; i < scriptTree.SelectedNode.GetNodeCount(false); i++)
            {
               TagInfo subInfo = new TagInfo((TagInfo)(scriptTree.SelectedNode.Nodes[i].Tag));
               if (subInfo.treeNode == ScriptTreeNode.script)
               {
                  insertAsCALL(subInfo);
               }
            }
         }
      }

      private void findToolStripMenuItem_Click(object sender, EventArgs e)
      {
         m_find.MakeVisible(true);
      }

      /// <summary>
      /// Passes the clicked menu item on to Module1.GAPToolStripMenuItem_Click.
      /// </summary>
      private void gAPToolStripMenuItem_Click(object sender, EventArgs e)
      {
         Module1.GAPToolStripMenuItem_Click(sender);
      }

      /// <summary>
      /// When disposing is true, clth runs first. The finally block makes sure base.Dispose still
      /// runs even if clth throws. The attribute lets the .NET Framework pass corrupted-state
      /// exceptions into this method's handlers. When disposing is false, clth is not called.
      /// </summary>
      [HandleProcessCorruptedStateExceptions()]
      protected unsafe override void Dispose( bool disposing )
      {
         if( disposing )
         {
            try
            {
               this.clth();
            }
            finally
            {
               base.Dispose(disposing);
            }
         }
         else
         {
            base.Dispose(disposing);
         }
      }
   }
}
