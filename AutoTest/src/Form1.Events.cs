/*
 * Handles the main form's menu, toolbar, timer and tree events, and gives worker threads UI-thread
 * entry points for logging, button and label state, step redraws and shutdown. Each cross-thread
 * entry point checks InvokeRequired and re-posts itself through its delegate, with BeginInvoke
 * (caller continues) or Invoke (caller waits). startComm_Click sets a wait cursor and starts both
 * comm links; one of the two comms callbacks restores the cursor, and on success a run recorded in
 * m_runState is resumed before that state is reset to NOT_RUNNING. UpdateTime writes the shared
 * static staticTime, and modelTime_Paint shows it on each repaint, which the timer tick requests.
 * Each script tab holds one step list view found by the control key "testSteps", which CreateTab
 * gives every list it builds.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;

using Ookii.Dialogs.WinForms;

using Common.RichTextPrint;

namespace AutoTest
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public partial class Form1 : Form
	{
		private void editOptions_Click(object sender, System.EventArgs e)
		{

			// Determine where the main form is, and create it at
			// the same location.
			Int32 top = this.Top;
			Int32 left = this.Left;
			Options optionsDlg = new Options();
			optionsDlg.SetDesktopLocation(left, top);

			// Modal: blocks until the Options dialog closes, and nothing is read back from it
			// here.
			optionsDlg.ShowDialog();
			GC.KeepAlive(this);
		}

		public static unsafe void UpdateTime(sbyte* t)
		{
			// The string constructor reads bytes up to the first zero byte. The method is static
			// so it can be called without a form reference; the Invalidate below makes
			// modelTime_Paint copy the new value onto the label.
			staticTime = new string(t);
			staticModelTime.Invalidate();
		}

		public void CommsHaveStartedCallback()
		{
			if (this.InvokeRequired)
			{
				// Call back to main UI thread.
				CommsHaveStartedDelegate commsStartedCallBack = new CommsHaveStartedDelegate(CommsHaveStartedCallback);
				// BeginInvoke returns at once, so the UI branch runs later, after the caller has
				// moved on.
				this.BeginInvoke(commsStartedCallBack);
			}
			else
			{
				this.Cursor = Cursors.WaitCursor;
				// Run buttons are enabled only when the front tab has at least one step.
				if (this.GetTabView().Items.Count > 0)
				{
					SetFormsRunAndEditBtnStates(FormRunButtonsStatus.FIRST_BUTTON_ENA);
				}
				/// Do this after the settings are read, and the comm has been started.
				// We need this to fill up all the drop down boxes.
				LoadVariableArraysForCombos();
				SetCommStatus(true);

				// m_runState holds a run requested before comms were up: INIT_RUN_LINE starts with
				// false, RUN_TO_BREAKPOINT with true. Any other value starts nothing.
				switch (m_runState)
				{
					case RunStateEnum.INIT_RUN_LINE:
						StartHelperFunction(false);
						break;
					case RunStateEnum.RUN_TO_BREAKPOINT:
						StartHelperFunction(true);
						break;
				}
				// Reset whatever the case, so a pending run starts at most once per comms start.
				m_runState = RunStateEnum.NOT_RUNNING;
				this.Cursor = Cursors.Default;
			}
			GC.KeepAlive(this);
		}

		public void CommsFailedToStartCallBack()
		{
			if (this.InvokeRequired)
			{
				// Call back to main UI thread.
				CommsHaveNotStartedDelegate commsStartedCallBack = new CommsHaveNotStartedDelegate(CommsFailedToStartCallBack);
				this.BeginInvoke(commsStartedCallBack);
			}
			else
			{
				// Restores the cursor that startComm_Click set, since the success callback that
				// would restore it does not run.
				this.Cursor = Cursors.Default;
				if (m_runState != RunStateEnum.NOT_RUNNING)
				{
					// A pending run is dropped, and RunNotStarted is told so the UI reflects it;
					// with no pending run only the cursor changes.
					m_runState = RunStateEnum.NOT_RUNNING;
					RunNotStarted();
				}
			}
			GC.KeepAlive(this);
		}
		private unsafe void startComm_Click(object sender, System.EventArgs e)
		{
			// Start communication and associated thread. 
			this.Cursor = Cursors.WaitCursor;

			// Support 2 TM's.
			Module1.STARTUP_startADSCOMM(m_scriptRunner);
			// Both links get the same m_scriptRunner. The wait cursor set above stays until one of
			// the comms callbacks resets it.
			Module1.STARTUP_startTMCOMM(m_scriptRunner);
			GC.KeepAlive(this);
		}
		private void modelTime_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Reads the static value written by UpdateTime, so the label shows whatever time was
			// last received before this repaint.
			this.modelTime.Text = staticTime;
			GC.KeepAlive(this);
		}

		private int AddTab(string tabName)
		{
			// The name serves as both key and caption. IndexOfKey matches keys without regard to
			// case and returns the first match, so with duplicate names the index of the earlier
			// tab comes back.
			tabs.TabPages.Add(tabName, tabName);
			int index = tabs.TabPages.IndexOfKey(tabName);
			GC.KeepAlive(this);
			return index;
		}
		private void deleteStep_Click(object sender, System.EventArgs e)
		{
			// We have a selected item, so we can work with it.
			DeleteStepHelper();
		}
		private unsafe void runTest_Click(object sender, System.EventArgs e)
		{
			// Zeroes the violation count first so it reflects only the run about to start.
			Module1.SCRIPT_setLineViolationCount(m_config, 0);
			RunHelper(false);
		}

		//
		// PauseTestHelper - 
		//
		public unsafe void PauseTestHelper()
		{
			if (this.InvokeRequired)
			{
				// Call back to main UI thread.
				PauseTestHelperDelegate TestAbortHelper = new PauseTestHelperDelegate(PauseTestHelper);
				// Invoke, not BeginInvoke: the calling thread waits until the buttons show PAUSED
				// and the stop request has been made.
				this.Invoke(TestAbortHelper);
			}
			else
			{
				SetFormsRunAndEditBtnStates(FormRunButtonsStatus.PAUSED);
				// Kill the script runner thread.
				Module1.SCRIPT_stopScript(m_scriptRunner);
			}
			GC.KeepAlive(this);
		}

		//
		// ClearLog - 
		//
		public void ClearLog()
		{

			if (this.InvokeRequired)
			{
				// Call back to main UI thread.
				ClearLogDelegate ClearLogCallback = new ClearLogDelegate(ClearLog);
				// Asynchronous, so an off-thread caller may continue before the boxes are cleared.
				this.BeginInvoke(ClearLogCallback);
			}
			else
			{
				// Clears the log and summary text and the error-summary list, then hides that
				// dialog, so no earlier errors stay on screen.
				richTextBoxLog.Clear();
				richTextBoxSummary.Clear();
				m_errorSummaryDlg.ClearList();
				m_errorSummaryDlg.Hide();
			}
			GC.KeepAlive(this);
		}


		private void testSteps_DrawColumnHeader(object sender, System.Windows.Forms.DrawListViewColumnHeaderEventArgs e)
		{
			// The lists are owner-drawn (OwnerDraw copied from the template), but headers are left
			// to the system; rows go through testSteps_DrawItem.
			e.DrawDefault = true;
			GC.KeepAlive(this);
		}

		//
		// CreateTab - 
		//
		private TabPage CreateTab(string name)
		{
			// Builds a tab whose list view copies its settings, property by property, from the
			// designer's template page testTabs and list testSteps, so every script tab looks and
			// behaves alike.
			TabPage myTabPage = new TabPage();

			ListView myListView = new System.Windows.Forms.ListView();
			ColumnHeader columnHeader1 = new System.Windows.Forms.ColumnHeader();
			ColumnHeader columnHeader2 = new System.Windows.Forms.ColumnHeader();
			ColumnHeader columnHeader3 = new System.Windows.Forms.ColumnHeader();
			ColumnHeader columnHeader4 = new System.Windows.Forms.ColumnHeader();
			ColumnHeader columnHeader5 = new System.Windows.Forms.ColumnHeader();
			ColumnHeader columnHeader6 = new System.Windows.Forms.ColumnHeader();
			ColumnHeader columnHeader7 = new System.Windows.Forms.ColumnHeader();
			ColumnHeader columnHeader8 = new System.Windows.Forms.ColumnHeader();
			ColumnHeader columnHeader9 = new System.Windows.Forms.ColumnHeader();
			ColumnHeader columnHeader10 = new System.Windows.Forms.ColumnHeader();
			ColumnHeader columnHeader11 = new System.Windows.Forms.ColumnHeader();
			ColumnHeader columnHeader12 = new System.Windows.Forms.ColumnHeader();
			ColumnHeader columnHeader13 = new System.Windows.Forms.ColumnHeader();
			ColumnHeader columnHeader14 = new System.Windows.Forms.ColumnHeader();
			myTabPage.Controls.Add(myListView);
			myTabPage.Location = testTabs.Location;
			myTabPage.Padding = testTabs.Padding;
			myTabPage.Size = testTabs.Size;
			myTabPage.TabIndex = testTabs.TabIndex;
			myTabPage.ToolTipText = testTabs.ToolTipText;
			myTabPage.UseVisualStyleBackColor = testTabs.UseVisualStyleBackColor;
			myTabPage.Name = name;
			myTabPage.Text = name;
			// 
			// testSteps
			// 
			myListView.AllowDrop = true;
			// Name is copied from testSteps below; that name is the key GetTabView and
			// InvalidateListViewItem look up, so it must not change.
			myListView.AutoArrange = testSteps.AutoArrange;
			myListView.CausesValidation = testSteps.CausesValidation;
			// Clones give each new list its own header objects instead of sharing the template's.
			myListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
						(ColumnHeader)status.Clone(),
						(ColumnHeader)stepCommand.Clone(),
						(ColumnHeader)controlNumber.Clone(),
						(ColumnHeader)Summary.Clone()});

			myListView.Font = testSteps.Font;
			myListView.Dock = testSteps.Dock;
			myListView.FullRowSelect = testSteps.FullRowSelect;
			myListView.GridLines = testSteps.GridLines;
			myListView.HeaderStyle = testSteps.HeaderStyle;
			// The context menu and state image list are shared by every tab; state image indexes
			// mark row status, such as BREAKPOINT_ITEM.
			myListView.ContextMenuStrip = breakpointMenu;
			myListView.HideSelection = testSteps.HideSelection;
			myListView.LabelWrap = testSteps.LabelWrap;
			myListView.Location = testSteps.Location;
			myListView.Name = testSteps.Name;
			myListView.ShowGroups = testSteps.ShowGroups;
			myListView.ShowItemToolTips = testSteps.ShowItemToolTips;
			myListView.Size = testSteps.Size;
			myListView.StateImageList = allTabsStatusImages;
			myListView.TabIndex = testSteps.TabIndex;
			myListView.Tag = testSteps.Tag;
			myListView.OwnerDraw = testSteps.OwnerDraw;
			myListView.UseCompatibleStateImageBehavior = testSteps.UseCompatibleStateImageBehavior;
			myListView.View = testSteps.View;
			// VirtualMode is copied too; when it is on, rows come from
			// testSteps_RetrieveVirtualItem, hooked below.
			myListView.VirtualMode = testSteps.VirtualMode;
			toolTip1.SetToolTip(myListView, "Active test script");
			helpProvider1.SetHelpKeyword(myListView, "Editing_a_Script.html");
			helpProvider1.SetHelpNavigator(myListView, System.Windows.Forms.HelpNavigator.Topic);
			helpProvider1.SetHelpString(myListView, string.Empty);
			// The same handler methods serve the template list and every list built here.
			myListView.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(testSteps_DrawColumnHeader);
			myListView.DragDrop += new DragEventHandler(testSteps_DragDrop);
			myListView.DragEnter += new DragEventHandler(testSteps_DragEnter);
			myListView.DoubleClick += new EventHandler(testSteps_DoubleClick);
			myListView.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(testSteps_RetrieveVirtualItem);
			myListView.KeyPress += new KeyPressEventHandler(testSteps_KeyPress);
			myListView.KeyDown += new KeyEventHandler(testSteps_KeyDown);
			myListView.DrawItem += new DrawListViewItemEventHandler(testSteps_DrawItem);

			GC.KeepAlive(this);
			return myTabPage;
		}

		//
		// InvalidateListViewItem - 
		//
		public void InvalidateListViewItem(string tabName, Int32 index, Boolean useBeginInvoke, Boolean setAsSelected)
		{
			// A negative index does nothing at all, not even marshaling.
			if (index >= 0)
			{
				if (this.InvokeRequired)
				{
					// Call back to main UI thread.
					InvalidateListViewItemDelegate InvalidateListViewItemCallback = new InvalidateListViewItemDelegate(InvalidateListViewItem);
					Object[] arg = { tabName.ToLower(), index, useBeginInvoke, setAsSelected };
					// The caller picks whether to wait: BeginInvoke queues the redraw, Invoke
					// blocks until it is done.
					if (useBeginInvoke)
					{
						this.BeginInvoke(InvalidateListViewItemCallback, arg);
					}
					else
					{
						this.Invoke(InvalidateListViewItemCallback, arg);
					}
				}
				else
				{
					// The tab where it lives.
					TabPage aTabPage = tabs.TabPages[tabName.ToLower()];
					// An unknown tab name is ignored.
					if (aTabPage != null)
					{
						if (setAsSelected == true)
						{
							tabs.SelectedTab = aTabPage;
						}
						// And set up our programs.
						int tabPageIndex;
						String tabPageControl = "testSteps";
						tabPageIndex = aTabPage.Controls.IndexOfKey(tabPageControl);
						ListView currentTestSteps = (ListView)aTabPage.Controls[tabPageIndex];

						// In range: only that row's bounds are redrawn, and breakpoint rows are
						// scrolled into view first. Past the end: the list scrolls to row 0 and is
						// redrawn whole, e.g. index 5 on a 3-row list.
						if (index < currentTestSteps.Items.Count)
						{
							if (currentTestSteps.Items[index].StateImageIndex == (int)ListViewStatus.BREAKPOINT_ITEM)
							{
								// The user chose a breakpoint item.
								// Need to ensure lister view shows the item 
								currentTestSteps.Items[index].EnsureVisible();
							}
							Rectangle myRectangle = currentTestSteps.Items[index].Bounds;
							currentTestSteps.Invalidate(myRectangle);
						}
						else
						{
							if (currentTestSteps.Items.Count > 0)
							{
								currentTestSteps.Items[0].EnsureVisible();
							}
							currentTestSteps.Invalidate();
						}
					}
				}
			}
			GC.KeepAlive(this);
		}
		private unsafe void testSteps_DoubleClick(object sender, System.EventArgs e)
		{
			// Editing by double click is allowed only while m_runTestButtonIsStopClear is zero.
			if (m_scriptRunner->m_runTestButtonIsStopClear == 0)
			{
				this.Cursor = Cursors.WaitCursor;
				editStep_Click(sender, e);
				this.Cursor = Cursors.Default;
			}
			GC.KeepAlive(this);
		}
		public unsafe void SetEditButtonsState([MarshalAs(UnmanagedType.I1)] Boolean frontScriptIsLocked)
		{
			// Editing is allowed only when m_runTestButtonIsStopClear is zero and the front script
			// is not locked. Each action has a button, menu item and toolbar copy, all set to this
			// one value.
			Boolean editButtonsEnabled = (m_scriptRunner->m_runTestButtonIsStopClear == 0 && !frontScriptIsLocked);
			// Save Button
			saveScript.Enabled = editButtonsEnabled;
			tsbSaveFile.Enabled = editButtonsEnabled;
			saveToolStripMenuItem.Enabled = editButtonsEnabled;

			// Add Button
			addStep.Enabled = editButtonsEnabled;
			mnuAddStep.Enabled = editButtonsEnabled;
			tsbAddStep.Enabled = editButtonsEnabled;
			addToolStripMenuItem.Enabled = editButtonsEnabled;

			// Edit/View Button
			if (frontScriptIsLocked)
			{
				// A locked script can still be opened, so the edit controls are relabeled for
				// viewing rather than disabled.
				editStep.Text = "View Step";
				mnueditStep.Text = "View Step (double click)";
				tsbEditStep.Text = "View Step";
			}
			else
			{
				editStep.Text = "Edit Step";
				mnueditStep.Text = "Edit Step (double click)";
				tsbEditStep.Text = "Edit Step";
			}

			// Move Up?
			moveStepUp.Enabled = editButtonsEnabled;
			moveUpToolStripMenuItem.Enabled = editButtonsEnabled;
			moveUp.Enabled = editButtonsEnabled;
			tsbMoveUp.Enabled = editButtonsEnabled;

			// Move Down?
			moveStepDown.Enabled = editButtonsEnabled;
			moveDownToolStripMenuItem.Enabled = editButtonsEnabled;
			moveDown.Enabled = editButtonsEnabled;
			tsbMoveDown.Enabled = editButtonsEnabled;

			// Copy Button
			copyRow.Enabled = editButtonsEnabled;
			copyStep.Enabled = editButtonsEnabled;
			copyToolStripMenuItem1.Enabled = editButtonsEnabled;
			tsbCopyStep.Enabled = editButtonsEnabled;

			// Paste Button
			pasteStep.Enabled = editButtonsEnabled;
			pasteRow.Enabled = editButtonsEnabled;
			pasteToolStripMenuItem.Enabled = editButtonsEnabled;
			tsbPasteStep.Enabled = editButtonsEnabled;

			// Delete Button
			deleteStep.Enabled = editButtonsEnabled;
			delRow.Enabled = editButtonsEnabled;
			deleteToolStripMenuItem1.Enabled = editButtonsEnabled;
			tsbDeleteStep.Enabled = editButtonsEnabled;

			// Cut Button
			cutStep.Enabled = editButtonsEnabled;
			cutRow.Enabled = editButtonsEnabled;
			tsbDeleteStep.Enabled = editButtonsEnabled;
			cutToolStripMenuItem.Enabled = editButtonsEnabled;
			tsbCutStep.Enabled = editButtonsEnabled;

			// Enable/Disable button
			toggleCommandState.Enabled = editButtonsEnabled;

			/// Set the options for this Script.
			editOptions.Enabled = editButtonsEnabled;
			GC.KeepAlive(this);
		}

		//
		// SetButtonText
		//
		public void SetButtonText(String btnName, String txt)
		{
			if (this.InvokeRequired)
			{
				// Call back to main UI thread.
				SetButtonTextDelegate b = new SetButtonTextDelegate(SetButtonText);
				object[] pList = { btnName, txt };
				this.BeginInvoke(b, pList);
			}
			else
			{
				// Only "stopTest" is recognized; any other name is ignored. The button and its
				// menu item are kept in step.
				if (btnName == "stopTest")
				{
					stopTest.Text = txt;
					stopToolStripMenuItem.Text = txt;
					stopTest.Invalidate();
				}
			}
			GC.KeepAlive(this);
		}

		//
		// SetLabelTextAndState -
		//
		public void SetLabelTextAndState(String labelName, String txt, Int32 cs)
		{
			if (this.InvokeRequired)
			{
				// Call back to main UI thread.
				SetLabelTextAndStateDelegate commsStartedCallBack = new SetLabelTextAndStateDelegate(SetLabelTextAndState);
				object[] pList = { labelName, txt, cs };
				this.BeginInvoke(commsStartedCallBack, pList);
			}
			else
			{
				// Only "comState" is handled; other label names and unlisted codes leave the label
				// unchanged.
				if (labelName == "comState")
				{
					// 2: communications error.
					if (cs == 2)
					{
						comState.Text = txt;
						comState.BackColor = Color.Red;
						comState.Invalidate();
						EventArgs evt = new EventArgs();
						// Besides turning the label red, an error code shuts comms down through
						// the same handler as the Stop button.
						this.stopComm_Click(this.stopComm, evt);

					}
					// 3: waiting; 1 and 4: connected or connecting.
					else if (cs == 1 ||
							 cs == 3 ||
							 cs == 4)
					{
						comState.Text = txt;
						// e.g. cs 3 gives yellow, while cs 1 or 4 gives LawnGreen.
						comState.BackColor = (cs == 3) ? Color.Yellow : Color.LawnGreen;
						comState.Invalidate();
					}
				}
			}
			GC.KeepAlive(this);
		}


		//
		// fileExit_Click - 
		//
		private void fileExit_Click(object sender, System.EventArgs e)
		{
			CloseAT();
		}


		//
		// SetCommStatus - Sets lots of Buttons and stuff to start or stop AT 
		//    communications with the config.
		//
		private void SetCommStatus([MarshalAs(UnmanagedType.I1)] Boolean on)
		{
			// Only the actions valid for the current state are enabled: connect and comm setup
			// while off; disconnect and validate while on.
			if (on)
			{
				// Need to allow for connect
				startComm.Enabled = false;
				stopComm.Enabled = true;
				validateToolStripMenuItem.Enabled = true;
				tsbValidateScript.Enabled = true;
				communicationSetupToolStripMenuItem.Enabled = false;
			}
			else
			{
				// Need to allow for listen.
				startComm.Enabled = true;
				stopComm.Enabled = false;
				validateToolStripMenuItem.Enabled = false;
				tsbValidateScript.Enabled = false;
				communicationSetupToolStripMenuItem.Enabled = true;
				// Only the off branch sets the label; when on, its text and colour come from
				// SetLabelTextAndState.
				comState.Text = "Not Connected";
				comState.BackColor = Color.Red;

			}
			GC.KeepAlive(this);
		}
		//
		// CloseAT
		//
		public void CloseAT()
		{
			if (this.InvokeRequired)
			{
				// Call back to main UI thread.
				CloseATDelegate closeATCallback = new CloseATDelegate(CloseAT);
				// Blocking, so the calling thread waits until exit has been requested on the UI
				// thread.
				this.Invoke(closeATCallback);
			}
			else
			{
				Application.Exit();
			}
			GC.KeepAlive(this);
		}
		private unsafe void timerUpdateCommStat_Tick(object sender, System.EventArgs e)
		{
			// Receive
			if (m_scriptRunner->m_totalRec != Module1.oldTotalRec)
			{
				if (radioButtonRec.Checked)
				{
					radioButtonRec.Checked = false;
				}
				else
				{
					radioButtonRec.Checked = true;
				}
				Module1.oldTotalRec = m_scriptRunner->m_totalRec;
			}
			else
			{
				radioButtonRec.Checked = false;
			}


			// Transmit
			if (m_scriptRunner->m_totalSent != Module1.oldTotalSent)
			{
				if (radioButtonSend.Checked)
				{
					radioButtonSend.Checked = false;
				}
				else
				{
					radioButtonSend.Checked = true;
				}
				Module1.oldTotalSent = m_scriptRunner->m_totalSent;
			}
			else
			{
				radioButtonSend.Checked = false;
			}

			// Repaints the time label each tick, so modelTime_Paint picks up the latest
			// staticTime.
			modelTime.Invalidate();
			GC.KeepAlive(this);
		}

		//
		// WriteToLog
		//
		public void WriteToLog(String message)
		{
			if (this.InvokeRequired)
			{
				// Call back to main UI thread.
				WriteToLogDelegate WriteToLogDel = new WriteToLogDelegate(WriteToLog);
				object[] parameters = new object[] { message };
				// Blocking Invoke: the calling thread waits until the text is appended and
				// painted.
				this.Invoke(WriteToLogDel, parameters);
			}
			else
			{
				richTextBoxLog.AppendText(message);
				// Invalidate, Update and Refresh force the new text to paint at once rather than
				// on a later message.
				richTextBoxLog.Invalidate();
				richTextBoxLog.Update();
				richTextBoxLog.Refresh();
			}
			GC.KeepAlive(this);
		}


		/// <summary>
		/// Yes maps to SAVE_OPTION, Ignore to DONT_SAVE_OPTION, Cancel to CANCEL_OPTION and Abort
		/// to SAVE_AS_OPTION. Any other result leaves NO_OPTION. run is passed to the dialog's
		/// display mode.
		/// </summary>
		private FileSaveOptions AskSaveQuestion([MarshalAs(UnmanagedType.I1)] Boolean run, String fileName)
		{
			FileSaveOptions saveOp = FileSaveOptions.NO_OPTION;

			// Determine where the main form is, and create it at
			// the same location.
			Int32 top = this.Top;
			Int32 left = this.Left;
			AskFileSave saveFile = new AskFileSave();
			saveFile.SetDesktopLocation(left, top);
			saveFile.SetDisplayMode(run, string.Format("\"{0}\" has not been saved.\n Would you like to save?", fileName));

			DialogResult res = saveFile.ShowDialog();
			if (res == DialogResult.Yes)
			{
				saveOp = FileSaveOptions.SAVE_OPTION;
			}
			else if (res == DialogResult.Ignore)
			{
				saveOp = FileSaveOptions.DONT_SAVE_OPTION;
			}
			else if (res == DialogResult.Cancel)
			{
				saveOp = FileSaveOptions.CANCEL_OPTION;
			}
			else if (res == DialogResult.Abort)
			{
				saveOp = FileSaveOptions.SAVE_AS_OPTION;
			}
			GC.KeepAlive(this);
			return saveOp;
		}
		private void InitEditDialogValues()
		{
			#region Initialization
			string[] nullArr = { "Not Connected" };
			string[][] nullArr2 = { nullArr };

			// Every list field refers to the same one-element array holding "Not Connected", so
			// the edit dialog's drop-downs show just that until LoadVariableArraysForCombos fills
			// them after comms start.
			m_allOutputs = nullArr2;
			m_allTunables = nullArr2;
			m_allVars = nullArr2;
			m_InSwitches = nullArr2;
			m_OutSwitches = nullArr2;
			m_XREFINSwitches = nullArr2;
			m_XREFOUTSwitches = nullArr2;
			m_Comms = nullArr2;
			m_CommsType = nullArr2;

			m_ControlType = new int[0];
			#endregion
			// Initialize the Edit dialog with sensible values. We'll update these when we have
			// Connected to the TM. 
			m_editDlg = new EditDlgCommand(m_InSwitches,
										   m_OutSwitches,
										   m_allTunables,
										   m_allVars,
										   m_XREFINSwitches,
										   m_XREFOUTSwitches,
										   m_Comms,
										   m_CommsType,
										   m_ControlType);
		}
		private ListView GetTabView()
		{
			// Get the tab.
			TabPage aTabPage = tabs.SelectedTab;

			// And set up our programs.
			Int32 tabPageIndex;
			String tabPageControl = "testSteps";
			// Needs a selected tab: with none, SelectedTab is null and this line throws.
			tabPageIndex = aTabPage.Controls.IndexOfKey(tabPageControl);
			ListView theview = (ListView)aTabPage.Controls[tabPageIndex];
			GC.KeepAlive(this);
			return (theview);
		}
		private void helpAbout_Click(object sender, System.EventArgs e)
		{
			// The box shows the executing assembly's name and its Major.Minor version.
			AssemblyName a = Assembly.GetExecutingAssembly().GetName();
			var ver = a.Version;
			MessageBox.Show(string.Format(
								@"{0} Version: {1}.{2} Release. Built {5}.",
								a.Name, ver.Major, ver.Minor, ver.Build.ToString(), ver.Revision.ToString(), "Feb 12 2026"), "About AT",
								MessageBoxButtons.OK, MessageBoxIcon.Information);
			GC.KeepAlive(this);
		}
		private void testSteps_KeyPress(object sender, KeyPressEventArgs e)
		{
		}

		private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Acts on the node remembered by the last tree click; an empty path means there is
			// nothing to delete.
			if (m_rightClickSelectedNodeTag.fullPath.Length != 0)
			{
				string warningStr = "Warning";
				if (MessageBox.Show(
						string.Format("Are you sure you want to delete {0}?", m_rightClickSelectedNodeTag.fullPath),
						warningStr,
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Warning) ==
					DialogResult.Yes)
				{
					try
					{
						// Get rid of it
						TagInfo myTag = m_rightClickSelectedNodeTag;
						// Directory.Delete without the recursive flag removes only an empty
						// directory and throws otherwise; that error, like any other, is shown and
						// the tree is left unrefreshed.
						if (myTag.treeNode == ScriptTreeNode.DIRECTORY)
						{
							// If it's a directory.
							Directory.Delete(myTag.fullPath);
						}
						else
						{
							File.Delete(myTag.fullPath);
						}
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						GC.KeepAlive(this);
						return;
					}
					// Refreshes the tree only after a successful delete.
					UpdateScriptTree();
				}
			}
		}
		private void scriptTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			// Allow right mouse button click to select a file to work with.
			if (e.Node.Tag != null)
			{
				// Remembers the clicked node for the context menu items. Nodes with a null Tag are
				// skipped, so the earlier selection stays.
				scriptTree.SelectedNode = e.Node;
				mySelectedNode = e.Node;
				m_rightClickSelectedNodeTag = new TagInfo((TagInfo)e.Node.Tag);
			}
			GC.KeepAlive(this);
		}

		private void scriptTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (scriptTree.SelectedNode.Tag == null)
			{
				return;
			}
			TagInfo currentTag = new TagInfo((TagInfo)scriptTree.SelectedNode.Tag);

			ScriptTreeNode type = currentTag.treeNode;
			// Only TEST and FILE nodes with a non-empty name and an existing file are opened;
			// directories and other node types are ignored.
			if (type == ScriptTreeNode.TEST || type == ScriptTreeNode.FILE)
			{
				if (currentTag.nodeName != string.Empty)
				{
					FileInfo theFile = new FileInfo(currentTag.fullPath);
					// If file exists, open it.
					if (theFile.Exists)
					{
						PerformFileOpen(currentTag.fullPath, false, true);
					}
				}
			}
		}

		private void refreshAllScriptsToolStripMenu_Click(object sender, EventArgs e)
		{
			UpdateScriptTree();
		}

		private void editToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Open up the script.
			FileInfo theFile = new FileInfo(m_rightClickSelectedNodeTag.fullPath);
			// If file exists, open it.
			if (theFile.Exists)
			{
				PerformFileOpen(m_rightClickSelectedNodeTag.fullPath, false, true);
			}
		}

		private void setProjectFolderToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SetProjectFolderDialog(true, false);
		}

		private void communicationSetupToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Determine where the main form is, and create it at
			// the same location.
			Int32 top = this.Top;
			Int32 left = this.Left;
			ComSetup optionsDlg = new ComSetup();
			optionsDlg.SetDesktopLocation(left, top);

			optionsDlg.ShowDialog();
			GC.KeepAlive(this);
		}

		// closeAllScriptFilesHelper() - Helper to close up all files.
		private Boolean closeAllScriptFilesHelper()
		{
			// Starts with SAVE_OPTION and passes each tab's answer on to the next
			// CloseScriptHelper call.
			FileSaveOptions saveOp = FileSaveOptions.SAVE_OPTION;
			uint scriptsClosed = 0;
			foreach (TabPage page in tabs.TabPages)
			{
				TabControl.TabPageCollection sfTabs = tabs.TabPages;
				saveOp = CloseScriptHelper(sfTabs.IndexOf(page), saveOp);
				// Returns false at the first cancel; tabs not yet reached stay open.
				if (saveOp == FileSaveOptions.CANCEL_OPTION)
				{
					// User pressed cancel. 
					GC.KeepAlive(this);
					return false;
				}
			}

			// Runs only when no tab cancelled, and passes scriptsClosed, which is zero, to
			// SetListViewSize.
			ListView aListView = GetTabView();
			//  Hide the list view.....
			SetListViewSize(scriptsClosed, aListView);
			tabs.Refresh();
			GC.KeepAlive(this);
			return true;
		}
		private void closeAllScriptFiles_Click(object sender, EventArgs e)
		{
			// Close all tabs.
			this.closeAllScriptFilesHelper();
			tabs.Refresh();
			GC.KeepAlive(this);
		}

		private void saveAllScripts_Click(object sender, EventArgs e)
		{
			SaveAllScriptFilesHelper(false, false);
		}

		private void contextMenuStripTabs_Opening(object sender, CancelEventArgs e)
		{
			// The menu check mirrors whether tooltips are currently active.
			TabMenuItemToolTips.Checked = (toolTip1.Active != false) ? true : false;
			GC.KeepAlive(this);
		}

		private void printToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Determine which Sender it had. Different types of RichTextCtrls.

			m_activeRichTextBox = (RichTextBoxPrintCtrl)((ContextMenuStrip)((ToolStripMenuItem)sender).Owner).SourceControl;
			if (printDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				printDocument1.PrinterSettings = printDialog1.PrinterSettings;
				printDocument1.Print();
			}
			GC.KeepAlive(this);
		}
		private void printDocument1_BeginPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
		{
			// Start at the beginning for each print. 
			checkPrint = 0;
		}
		private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
		{
			// Print each page.
			RichTextBoxPrintCtrl rtbCtrl = m_activeRichTextBox;

			// Print each page.
			checkPrint = rtbCtrl.Print(checkPrint, rtbCtrl.TextLength, e);

			// More on another page?
			if (checkPrint < m_activeRichTextBox.TextLength)
				e.HasMorePages = true;
			else
				e.HasMorePages = false;
			GC.KeepAlive(this);
		}

		private TabPage GetTabPageFromXY(int x, int y)
		{
			// The loop ends with index equal to Count when no tab header contains the point.
			Int32 index = 0;

			// Result tab page.
			TabPage resultTabPage = new TabPage();

			if (0 < tabs.TabPages.Count)
			{
				for (index = 0; index < tabs.TabPages.Count; index++)
				{
					tabs.GetTabRect(index);
					// GetTabRect gives header bounds in the tab control's own coordinates, so x
					// and y must be in the same coordinates.
					Rectangle aRect = tabs.GetTabRect(index);
					if (aRect.Contains(x, y) == true)
						break;
				}

				if (index < tabs.TabPages.Count)
				{
					resultTabPage = tabs.TabPages[index];
					// OK, let go.
				}
			}
			GC.KeepAlive(this);
			return resultTabPage;
		}

		private void renameToolStripMenuItem_Click(object sender, EventArgs e)
		{
			renameToolStripHelper();
		}
	}
}
