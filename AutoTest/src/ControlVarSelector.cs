/*
 * Shows a variable picker for one control node: tab pages hold grids filled from per-node lists,
 * and the chosen name ends up in the value text box. FillList sets m_CENumber and loads each grid.
 * DisplayChoices reads m_CENumber to pick tab captions, so it should run after FillList. It then
 * rebuilds which tabs are shown. SetSelectedString preselects a tab, a row and the text, and
 * GetSelectedString reads the text back once the dialog closes. The filter buttons and the filter
 * box act only on the grid named "GridView" on the selected tab.
 */
#region Using directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Common.TextBoxAscii;
#endregion

namespace AutoTest
{
	public partial class ControlVarSelector : System.Windows.Forms.Form
	{
		/// <summary>
		/// Tab pages are kept in fields so DisplayChoices can detach them and add them back.
		/// SetSelectedString looks them up by their Name values.
		/// </summary>
		private System.Windows.Forms.TabPage InSw;
		private System.Windows.Forms.Label controlNumberText;
		private System.Windows.Forms.TabPage OutSw;
		/// <summary>
		/// Holds the chosen value. GetSelectedString returns its text, and OKbutton_Click refuses
		/// it when it is empty.
		/// </summary>
		private Common.TextBoxAscii.TextBoxAscii textBoxValue;
		private System.Windows.Forms.TabPage GAPTune;
		private System.Windows.Forms.TabPage LocalVariable;
		private System.Windows.Forms.TabPage tabPageConstant;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
        /// <summary>
        /// Its text is passed unchanged to the grid's FilterOn when Filter is clicked or Enter is
        /// pressed in it.
        /// </summary>
        private Common.TextBoxAscii.TextBoxAscii textBoxFilter;
        private System.Windows.Forms.Button ClearFilterbutton;
		private System.Windows.Forms.Button Filterbutton;
        private System.Windows.Forms.Button Cancelbutton2;
		private System.Windows.Forms.TabControl tabControlGetVar;
		private System.Windows.Forms.Button OKbutton;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TabPage XrefIn;
		private System.Windows.Forms.TabPage XrefOut;
		private System.Windows.Forms.TabPage GAP;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// One grid per tab. FillList gives each grid the list that matches its tab.
		/// </summary>
		ControlVarSelectorDataGrid m_AllGapDataGrid;
		ControlVarSelectorDataGrid m_TuneGapDataGrid;
		ControlVarSelectorDataGrid m_InSwDataGrid;
		ControlVarSelectorDataGrid m_OutSwDataGrid;
		ControlVarSelectorDataGrid m_XrefinSwDataGrid;
		ControlVarSelectorDataGrid m_XrefoutSwDataGrid;
		ControlVarSelectorDataGrid m_LocalVarDataGrid;

		/// <summary>
		/// Each array holds one list per control node at index node-1. The length of m_AllGapList
		/// also sets the highest node number FillList accepts.
		/// </summary>
		System.Collections.IList[] m_AllGapList;
		System.Collections.IList[] m_TuneGapList;
		System.Collections.IList[] m_InSwList;
		System.Collections.IList[] m_OutSwList;
		System.Collections.IList[] m_XrefinSwList;
		System.Collections.IList[] m_XrefoutSwList;
		/// <summary>
		/// A single list used for every node, unlike the per-node arrays above.
		/// </summary>
		System.Collections.Generic.List<string> m_LocalVarList;
		/// <summary>
		/// Node number counted from one and set by FillList. Zero or below means the node comes
		/// from a variable. DisplayChoices reads it to choose captions.
		/// </summary>
		int m_CENumber;
        /// <summary>
        /// One type code per node at index node-1, compared with CE_NODE_TYPE_GAP.
        /// </summary>
        int[] m_NodeType;

		public System.Windows.Forms.AutoCompleteStringCollection m_filteredSelection;

		public System.Windows.Forms.AutoCompleteStringCollection[] m_AllVarsACS;
		public System.Windows.Forms.AutoCompleteStringCollection[] m_NCEVarsACS;
		public System.Windows.Forms.AutoCompleteStringCollection[] m_NCESwitchesVarsACS;
		public System.Windows.Forms.AutoCompleteStringCollection[] m_NCEWritablesACS;
		public System.Windows.Forms.AutoCompleteStringCollection[] m_NCEWritablesAndLocalsACS;
		

		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		private void clsw()
		{
			// The designer container may be null when no components were added to it.
			if ( null != components ) components.Dispose();
			// This keeps the form reachable until the components are disposed.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// When disposing, base.Dispose still runs even if clsw throws. The finalizer path skips
		/// the managed components.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					clsw();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlVarSelector));
            this.InSw = new System.Windows.Forms.TabPage();
            this.controlNumberText = new System.Windows.Forms.Label();
            this.OutSw = new System.Windows.Forms.TabPage();
            this.GAPTune = new System.Windows.Forms.TabPage();
            this.LocalVariable = new System.Windows.Forms.TabPage();
            this.tabPageConstant = new System.Windows.Forms.TabPage();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.ClearFilterbutton = new System.Windows.Forms.Button();
            this.Filterbutton = new System.Windows.Forms.Button();
            this.Cancelbutton2 = new System.Windows.Forms.Button();
            this.tabControlGetVar = new System.Windows.Forms.TabControl();
            this.GAP = new System.Windows.Forms.TabPage();
            this.XrefIn = new System.Windows.Forms.TabPage();
            this.XrefOut = new System.Windows.Forms.TabPage();
            this.OKbutton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.textBoxValue = new Common.TextBoxAscii.TextBoxAscii();
            this.textBoxFilter = new Common.TextBoxAscii.TextBoxAscii();
            this.tabControlGetVar.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // InSw
            // 
            this.InSw.Location = new System.Drawing.Point(4, 22);
            this.InSw.Name = "InSw";
            this.InSw.Padding = new System.Windows.Forms.Padding(3);
            this.InSw.Size = new System.Drawing.Size(653, 246);
            this.InSw.TabIndex = 3;
            this.InSw.Tag = "InSw";
            this.InSw.Text = "Input Switches";
            this.InSw.UseVisualStyleBackColor = true;
            // 
            // controlNumberText
            // 
            this.controlNumberText.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.controlNumberText.Location = new System.Drawing.Point(26, 9);
            this.controlNumberText.Name = "controlNumberText";
            this.controlNumberText.Size = new System.Drawing.Size(655, 17);
            this.controlNumberText.TabIndex = 0;
            this.controlNumberText.Text = "Values are for control 1";
            this.controlNumberText.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // OutSw
            // 
            this.OutSw.Location = new System.Drawing.Point(4, 22);
            this.OutSw.Name = "OutSw";
            this.OutSw.Padding = new System.Windows.Forms.Padding(3);
            this.OutSw.Size = new System.Drawing.Size(653, 246);
            this.OutSw.TabIndex = 2;
            this.OutSw.Tag = "OutSw";
            this.OutSw.Text = "Output Switches";
            this.OutSw.UseVisualStyleBackColor = true;
            // 
            // GAPTune
            // 
            this.GAPTune.Location = new System.Drawing.Point(4, 22);
            this.GAPTune.Name = "GAPTune";
            this.GAPTune.Padding = new System.Windows.Forms.Padding(3);
            this.GAPTune.Size = new System.Drawing.Size(653, 246);
            this.GAPTune.TabIndex = 4;
            this.GAPTune.Tag = "GAPTune";
            this.GAPTune.Text = "Gap Tune";
            this.GAPTune.UseVisualStyleBackColor = true;
            // 
            // LocalVariable
            // 
            this.LocalVariable.Location = new System.Drawing.Point(4, 22);
            this.LocalVariable.Name = "LocalVariable";
            this.LocalVariable.Size = new System.Drawing.Size(653, 246);
            this.LocalVariable.TabIndex = 5;
            this.LocalVariable.Tag = "LocalVariable";
            this.LocalVariable.Text = "Local Variable";
            this.LocalVariable.UseVisualStyleBackColor = true;
            // 
            // tabPageConstant
            // 
            this.tabPageConstant.Location = new System.Drawing.Point(4, 22);
            this.tabPageConstant.Name = "tabPageConstant";
            this.tabPageConstant.Size = new System.Drawing.Size(653, 246);
            this.tabPageConstant.TabIndex = 6;
            this.tabPageConstant.Tag = "Constant";
            this.tabPageConstant.Text = "Constant";
            this.tabPageConstant.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(26, 317);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(73, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Chosen Value";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(26, 392);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(166, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Filter (Wild card of \'*\' is supported)";
            // 
            // ClearFilterbutton
            // 
            this.ClearFilterbutton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ClearFilterbutton.Location = new System.Drawing.Point(296, 364);
            this.ClearFilterbutton.Name = "ClearFilterbutton";
            this.ClearFilterbutton.Size = new System.Drawing.Size(75, 23);
            this.ClearFilterbutton.TabIndex = 6;
            this.ClearFilterbutton.Text = "Clear Filter";
            this.ClearFilterbutton.UseVisualStyleBackColor = true;
            this.ClearFilterbutton.Click += new System.EventHandler(this.ClearFilterbutton_Click);
            // 
            // Filterbutton
            // 
            this.Filterbutton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Filterbutton.Location = new System.Drawing.Point(204, 364);
            this.Filterbutton.Name = "Filterbutton";
            this.Filterbutton.Size = new System.Drawing.Size(75, 23);
            this.Filterbutton.TabIndex = 5;
            this.Filterbutton.Text = "Filter";
            this.Filterbutton.UseVisualStyleBackColor = true;
            this.Filterbutton.Click += new System.EventHandler(this.Filterbutton_Click);
            // 
            // Cancelbutton2
            // 
            this.Cancelbutton2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Cancelbutton2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancelbutton2.Location = new System.Drawing.Point(610, 364);
            this.Cancelbutton2.Name = "Cancelbutton2";
            this.Cancelbutton2.Size = new System.Drawing.Size(75, 23);
            this.Cancelbutton2.TabIndex = 8;
            this.Cancelbutton2.Text = "Cancel";
            this.Cancelbutton2.UseVisualStyleBackColor = true;
            // 
            // tabControlGetVar
            // 
            this.tabControlGetVar.Controls.Add(this.GAP);
            this.tabControlGetVar.Controls.Add(this.GAPTune);
            this.tabControlGetVar.Controls.Add(this.InSw);
            this.tabControlGetVar.Controls.Add(this.OutSw);
            this.tabControlGetVar.Controls.Add(this.XrefIn);
            this.tabControlGetVar.Controls.Add(this.XrefOut);
            this.tabControlGetVar.Controls.Add(this.LocalVariable);
            this.tabControlGetVar.Controls.Add(this.tabPageConstant);
            this.tabControlGetVar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlGetVar.Location = new System.Drawing.Point(0, 0);
            this.tabControlGetVar.Name = "tabControlGetVar";
            this.tabControlGetVar.SelectedIndex = 0;
            this.tabControlGetVar.Size = new System.Drawing.Size(661, 272);
            this.tabControlGetVar.TabIndex = 0;
            // 
            // GAP
            // 
            this.GAP.AutoScroll = true;
            this.GAP.Location = new System.Drawing.Point(4, 22);
            this.GAP.Name = "GAP";
            this.GAP.Padding = new System.Windows.Forms.Padding(3);
            this.GAP.Size = new System.Drawing.Size(653, 246);
            this.GAP.TabIndex = 0;
            this.GAP.Tag = "GAP";
            this.GAP.Text = "GAP";
            this.GAP.UseVisualStyleBackColor = true;
            // 
            // XrefIn
            // 
            this.XrefIn.Location = new System.Drawing.Point(4, 22);
            this.XrefIn.Name = "XrefIn";
            this.XrefIn.Size = new System.Drawing.Size(653, 246);
            this.XrefIn.TabIndex = 7;
            this.XrefIn.Tag = "XrefIn";
            this.XrefIn.Text = "XREFIN";
            this.XrefIn.UseVisualStyleBackColor = true;
            // 
            // XrefOut
            // 
            this.XrefOut.Location = new System.Drawing.Point(4, 22);
            this.XrefOut.Name = "XrefOut";
            this.XrefOut.Size = new System.Drawing.Size(653, 246);
            this.XrefOut.TabIndex = 8;
            this.XrefOut.Tag = "XrefOut";
            this.XrefOut.Text = "XREFOUT";
            this.XrefOut.UseVisualStyleBackColor = true;
            // 
            // OKbutton
            // 
            this.OKbutton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OKbutton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKbutton.Location = new System.Drawing.Point(519, 364);
            this.OKbutton.Name = "OKbutton";
            this.OKbutton.Size = new System.Drawing.Size(75, 23);
            this.OKbutton.TabIndex = 7;
            this.OKbutton.Text = "OK";
            this.OKbutton.UseVisualStyleBackColor = true;
            this.OKbutton.Click += new System.EventHandler(this.OKbutton_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.AutoSize = true;
            this.panel1.Controls.Add(this.tabControlGetVar);
            this.panel1.Location = new System.Drawing.Point(24, 29);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(661, 272);
            this.panel1.TabIndex = 14;
            // 
            // textBoxValue
            // 
            this.textBoxValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxValue.Location = new System.Drawing.Point(105, 314);
            this.textBoxValue.Name = "textBoxValue";
            this.textBoxValue.Size = new System.Drawing.Size(576, 20);
            this.textBoxValue.TabIndex = 2;
            this.textBoxValue.Text = "CAT.BLK.FLD";
            this.textBoxValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxValue_KeyPress);
            // 
            // textBoxFilter
            // 
            this.textBoxFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxFilter.Location = new System.Drawing.Point(28, 364);
            this.textBoxFilter.Name = "textBoxFilter";
            this.textBoxFilter.Size = new System.Drawing.Size(152, 20);
            this.textBoxFilter.TabIndex = 3;
            this.textBoxFilter.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxFilter_KeyPress);
            // 
            // ControlVarSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancelbutton2;
            this.ClientSize = new System.Drawing.Size(708, 414);
            this.Controls.Add(this.controlNumberText);
            this.Controls.Add(this.textBoxValue);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxFilter);
            this.Controls.Add(this.ClearFilterbutton);
            this.Controls.Add(this.Filterbutton);
            this.Controls.Add(this.Cancelbutton2);
            this.Controls.Add(this.OKbutton);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(292, 9);
            this.MinimumSize = new System.Drawing.Size(724, 252);
            this.Name = "ControlVarSelector";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Variable Selector";
            this.tabControlGetVar.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public void FillList(int CENumber)
		{
			// Node numbers above the number of per-node lists fall back to node 1. Zero or a
			// negative number passes through unchanged and leads to the branch that disables
			// filtering.
			if (CENumber <= m_AllGapList.Length)
			{
				m_CENumber = CENumber;
			}
			else
			{
				// For example, with three per-node lists a request for node 5 becomes node 1,
				// while a request for node 2 stays 2.
				m_CENumber = 1;
			}

			// The filter text is cleared for every call, whether or not the node has data.
			textBoxFilter.Text = "";
			if (m_CENumber > 0) 
			{
				controlNumberText.Text = "Data is from Control node " + CENumber; 

				Filterbutton.Enabled = true;
				ClearFilterbutton.Enabled = true;
				textBoxFilter.Enabled = true;

				// The lists are indexed from zero and node numbers from one, so node 1 reads index
				// 0.
				m_AllGapDataGrid.SetDataList(m_AllGapList[m_CENumber-1]);
				m_TuneGapDataGrid.SetDataList(m_TuneGapList[m_CENumber-1]);
				m_InSwDataGrid.SetDataList(m_InSwList[m_CENumber-1]);
				m_OutSwDataGrid.SetDataList(m_OutSwList[m_CENumber-1]);
				m_XrefinSwDataGrid.SetDataList(m_XrefinSwList[m_CENumber-1]);
				m_XrefoutSwDataGrid.SetDataList(m_XrefoutSwList[m_CENumber - 1]);
				// Local variables come from one list shared by every node, not from a per-node
				// array.
				m_LocalVarDataGrid.SetDataList(m_LocalVarList);
			}
			else
			{
				// With no node number there are no lists to filter, so the filter controls are
				// disabled and the grids keep whatever data they had.
				Filterbutton.Enabled = false;
				ClearFilterbutton.Enabled = false;
				textBoxFilter.Enabled = false;
				controlNumberText.Text =  "No data is shown because Control Number is from a variable. Data must be manually entered";
			}   
			// This keeps the form reachable until the updates to its controls are done.
			GC.KeepAlive(this);
		}

		private void FillList()
		{
			// Reloads the grids for the node already stored. That number has already passed the
			// range check.
			FillList(m_CENumber);
		}

		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public void DisplayChoices(
			[ MarshalAs( UnmanagedType.U1) ] bool onlyTunables, 
			[ MarshalAs( UnmanagedType.U1) ] bool onlySwitches, 
			[ MarshalAs( UnmanagedType.U1) ] bool allowConstants, 
			[ MarshalAs( UnmanagedType.U1) ] bool allowLocalVariables)
		{
			// Clear only detaches the pages; the fields still hold them, so they can be added
			// again below. The order of the Add calls sets the order of the tabs.
			tabControlGetVar.Controls.Clear();
			// Zero or below uses the control captions. A number above the length of m_NodeType
			// matches neither branch and leaves the captions as they were.
			if (m_CENumber <= 0)
			{
				GAPTune.Text = "Control Tunables";
				GAP.Text = "Control Variables";
			}
			else if (m_CENumber <= m_NodeType.GetLength(0))
			{
				// For example, with m_CENumber 2, m_NodeType[1] decides the captions. Only a GAP
				// type gets the GAP wording.
				if (m_NodeType[m_CENumber-1] != (int)CE_NODE_TYPE_ANY.CE_NODE_TYPE_GAP)
				{
					GAPTune.Text = "Control Tunables";
					GAP.Text = "Control Variables";
				}
				else
				{
					GAPTune.Text = "Gap Tunables";
					GAP.Text = "GAP";
				}
			}

			// When both flags are set, onlySwitches wins and the tunables tab is not shown.
			if (onlySwitches)
            {
                // The four switch tabs are added in every branch. Only the first tab differs
                // between branches.
                tabControlGetVar.Controls.Add(InSw);
                tabControlGetVar.Controls.Add(OutSw);
                tabControlGetVar.Controls.Add(XrefIn);
                tabControlGetVar.Controls.Add(XrefOut);
            }
			else if (onlyTunables)
			{
                tabControlGetVar.Controls.Add(GAPTune);
                tabControlGetVar.Controls.Add(InSw);
                tabControlGetVar.Controls.Add(OutSw);
                tabControlGetVar.Controls.Add(XrefIn);
                tabControlGetVar.Controls.Add(XrefOut);
            }
			else
			{
                tabControlGetVar.Controls.Add(GAP);
                tabControlGetVar.Controls.Add(InSw);
                tabControlGetVar.Controls.Add(OutSw);
                tabControlGetVar.Controls.Add(XrefIn);
                tabControlGetVar.Controls.Add(XrefOut);
            }
			// Constant and local-variable pages are added last, so they always come after the
			// variable tabs.
			if (allowConstants)
			{
				tabControlGetVar.Controls.Add(tabPageConstant);
			}
			if (allowLocalVariables)
			{
				tabControlGetVar.Controls.Add(LocalVariable);
			}
			GC.KeepAlive(this);
		}

		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public string GetSelectedString()
		{
			// Called by OKbutton_Click before the dialog closes, and by the caller to read the
			// result.
			string retStr = textBoxValue.Text;
			GC.KeepAlive(this);
			return retStr;
		}

		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public void SetSelectedString(string str, string tabName)
		{
			// IndexOfKey matches the page's Name, not its Tag or Text. If no page matches, the
			// selected tab stays as it is, but the text box is still set below.
			int i = tabControlGetVar.Controls.IndexOfKey(tabName);
			// IndexOfKey returns -1 when no page has that Name, for example a page detached by
			// DisplayChoices.
			if (i > -1)
			{
				tabControlGetVar.SelectedIndex = i;
				TabPage t = (TabPage) tabControlGetVar.Controls[i];
				// The grid is found by its Name "GridView". A page without one, such as the
				// constant page, gets no row selection.
				int ii = t.Controls.IndexOfKey("GridView");
				if (ii > -1)
				{
					ControlVarSelectorDataGrid dg;
					dg = (ControlVarSelectorDataGrid) t.Controls[ii];
					// The grid is asked to select the row for the same string that is written into
					// the value box below.
					dg.SetSelected(str);
				}
			}
			textBoxValue.Text = str;
			GC.KeepAlive(this);
		}

		private void textBoxFilter_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// 13 is Enter, which applies the filter; 27 is Escape, which cancels the dialog.
			if (e.KeyChar == 13)
			{
				// The sender and arguments are passed through unchanged. Filterbutton_Click reads
				// only the selected tab and the filter text.
				Filterbutton_Click(sender, e);
			}
			else if (e.KeyChar == 27)
			{
				this.DialogResult = DialogResult.Cancel;
				this.Close();
			}
		}

		private void Filterbutton_Click(object sender, System.EventArgs e)
		{
			// Filtering applies to whichever tab is showing, not to the tab chosen by
			// SetSelectedString.
			TabPage t = tabControlGetVar.SelectedTab;
			int ii = t.Controls.IndexOfKey("GridView");
			// A tab without a grid has nothing to filter, so the request is ignored.
			if (ii < 0)
			{
				GC.KeepAlive(this);
				return;
			}

			ControlVarSelectorDataGrid dg;
			dg = (ControlVarSelectorDataGrid) t.Controls[ii];
			dg.FilterOn(textBoxFilter.Text);

			GC.KeepAlive(this);
		}

		private void ClearFilterbutton_Click(object sender, System.EventArgs e)
		{
			TabPage t = tabControlGetVar.SelectedTab;
			int ii = t.Controls.IndexOfKey("GridView");
			if (ii < 0)
			{
				GC.KeepAlive(this);
				return;
			}

			ControlVarSelectorDataGrid dg;
			dg = (ControlVarSelectorDataGrid) t.Controls[ii];
			// Only the grid on the selected tab is changed. Filters on other tabs stay as they
			// are.
			dg.FilterOff();

			GC.KeepAlive(this);
		}

		private void OKbutton_Click(object sender, System.EventArgs e)
		{
			// A non-empty value closes the dialog through the OK button's DialogResult set in
			// InitializeComponent.
			string str = "";
			// Only the exact empty string is refused; text made of spaces is accepted.
			if (GetSelectedString() == str)
			{
				MessageBox.Show("A variable must be selected", "Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				// The OK button's DialogResult would otherwise close the form; setting None keeps
				// the dialog open after the error.
				this.DialogResult = DialogResult.None;
			}
		}

		private void textBoxValue_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// 13 is Enter. No other key is handled here.
			if (e.KeyChar == 13)
			{
				// DialogResult is set before the check so that a valid value closes the form with
				// OK. If the value is empty, OKbutton_Click resets it to None and the form stays
				// open.
				this.DialogResult = DialogResult.OK;
				OKbutton_Click(sender, e);
			}
		}
	}	// end of class ControlVarSelector
	//----------------------------------------------------------------------

}// end of namespace AutoTest
