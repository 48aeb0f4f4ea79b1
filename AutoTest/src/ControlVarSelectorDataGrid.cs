/*
 * Shows a list of names in a one-column, read-only, virtual-mode grid and lets the user filter it
 * and pick one into a parent's text box. The grid stores no values itself: CellValueNeeded reads
 * each row from m_ActiveList, which is either the full data list or the filtered copy that
 * FilterOn builds. A single click copies a row's text into the text box, and a double-click or
 * Enter does the same and also sets the parent form's DialogResult to OK. Each change of the
 * active list is followed by resetting RowCount so the grid asks for its cells again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace AutoTest
{
    public class ControlVarSelectorDataGrid : UserControl
    {
        private System.Windows.Forms.DataGridView m_dataGridView;
        /// <summary>
        /// Refers to either m_DataList or m_FilteredDataList, and every row index the grid reports
        /// is an index into it.
        /// </summary>
        private IList m_ActiveList;
        private IList m_DataList;
        private List<String> m_FilteredDataList;
        private bool m_IsFiltering;
        private TextBox m_ParentsTextBox;
        private Form m_ParentForm;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// FilterOn enumerates dataList items as String, so the list must hold strings even though
        /// display only uses ToString.
        /// </summary>
        public ControlVarSelectorDataGrid(TextBox parentsTextBox, Form parentForm, IList dataList)
        {
            m_ParentsTextBox = parentsTextBox;
            m_ParentForm = parentForm;

            InitializeComponent();
            // The one column of names; .NET adds it itself when rows are set, Mono does not.
            m_dataGridView.ColumnCount = 1;
            this.Name = "GridView";
            m_IsFiltering = false;
            m_DataList = dataList;
            m_FilteredDataList = new List<String>();
            m_ActiveList = dataList;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_dataGridView = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // m_dataGridView
            // 
            this.m_dataGridView.AllowUserToAddRows = false;
            this.m_dataGridView.AllowUserToDeleteRows = false;
            this.m_dataGridView.AllowUserToResizeColumns = false;
            this.m_dataGridView.AllowUserToResizeRows = false;
            this.m_dataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.m_dataGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.m_dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_dataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.Sunken;
            this.m_dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.m_dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_dataGridView.ColumnHeadersVisible = false;
            this.m_dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.m_dataGridView.EnableHeadersVisualStyles = false;
            this.m_dataGridView.GridColor = System.Drawing.SystemColors.Control;
            this.m_dataGridView.Location = new System.Drawing.Point(0, 0);
            this.m_dataGridView.MultiSelect = false;
            this.m_dataGridView.Name = "m_dataGridView";
            this.m_dataGridView.ReadOnly = true;
            this.m_dataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.m_dataGridView.RowHeadersVisible = false;
            this.m_dataGridView.RowTemplate.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
            this.m_dataGridView.RowTemplate.DefaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_dataGridView.RowTemplate.DefaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.m_dataGridView.RowTemplate.Height = 18;
            this.m_dataGridView.RowTemplate.ReadOnly = true;
            this.m_dataGridView.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.m_dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.m_dataGridView.ShowCellErrors = false;
            this.m_dataGridView.ShowCellToolTips = false;
            this.m_dataGridView.ShowEditingIcon = false;
            this.m_dataGridView.ShowRowErrors = false;
            this.m_dataGridView.Size = new System.Drawing.Size(150, 150);
            this.m_dataGridView.TabIndex = 0;
            this.m_dataGridView.VirtualMode = true;
            this.m_dataGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.m_dataGridView_CellMouseClick);
            this.m_dataGridView.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.dataGridView1_CellValueNeeded);
            this.m_dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            this.m_dataGridView.DoubleClick += new System.EventHandler(this.m_dataGridView_DoubleClick);
            this.m_dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_dataGridView_KeyDown);
            // 
            // ControlVarSelectorDataGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_dataGridView);
            this.Name = "ControlVarSelectorDataGrid";
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        // manually take care of the * by searching for strings on either side of the wildcard
        public void FilterOn(String filterString)
        {
            m_IsFiltering = true;
            m_FilteredDataList.Clear();
            String lname;
            int indexOf;
            int indexOfA;
            String[] fStrings;

            // Matching ignores case. With exactly one '*', the text before it must occur and the
            // text after it must occur after the end of that match: "AB*Z" matches "xabyz" (AB at
            // 1, Z searched from 3 is found at 4) but not "zab". Any other number of '*' is a
            // plain substring test, so "A*B*C" looks for those literal characters.
            String fsUpCase = filterString.ToUpper();
            fStrings = fsUpCase.Split('*');

            foreach (String name in m_DataList)
            {
                if (fStrings.Length == 2)
                {
                    lname = name.ToUpper();
                    indexOfA = lname.IndexOf(fStrings[0]);
                    if (indexOfA==-1)
                        continue;
                    indexOf = fStrings[0].Length+indexOfA;
                    if (name.ToUpper().IndexOf(fStrings[1], indexOf) != -1)
                        m_FilteredDataList.Add(name);
                }
                else if (name.ToString().ToUpper().Contains(fsUpCase))
                {
                    m_FilteredDataList.Add(name);
                }
            }

            m_ActiveList = m_FilteredDataList;
            // Dropping to zero first makes the virtual grid discard its rows even when the new
            // count equals the old one.
            m_dataGridView.RowCount = 0;
            m_dataGridView.RowCount = m_FilteredDataList.Count;
            m_dataGridView.Refresh();
        }

        public void FilterOff()
        {
            m_ActiveList = m_DataList;
            m_IsFiltering = false;
            m_dataGridView.RowCount = 0;
            m_dataGridView.RowCount = m_ActiveList.Count;
        }

        /// <summary>
        /// Makes the first row whose text contains selectedString current, matching case; if no row
        /// matches, nothing changes.
        /// </summary>
        public void SetSelected(string selectedString)
        {
            for(int i =0;i<m_ActiveList.Count;i++)
            {
                if (m_ActiveList[i].ToString().Contains(selectedString))
                {
                    if ( i < m_dataGridView.RowCount )
                        m_dataGridView.CurrentCell = m_dataGridView[0,i];
                    break;
                }
            }
        }

        /// <summary>
        /// A new list also clears any filter, so all of its items are shown.
        /// </summary>
        public void SetDataList(IList DataList)
        {
            m_DataList = DataList;
            FilterOff();
        }

        private void dataGridView1_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            // Rows past the end of the active list are left empty.
            if (e.RowIndex < m_ActiveList.Count )
            {
                e.Value = m_ActiveList[e.RowIndex].ToString();
            }
        }

        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
        }

        private void m_dataGridView_DoubleClick(object sender, EventArgs e)
        {
            if (m_dataGridView.SelectedRows.Count > 0 && m_dataGridView.SelectedRows[0].Cells.Count > 0)
            {
                // The row index equals the list index because the grid only mirrors the active
                // list.
                m_ParentsTextBox.Text = m_ActiveList[m_dataGridView.SelectedRows[0].Index].ToString();
            }
            // Setting DialogResult closes a modal parent form, and this happens even when no row
            // is selected.
            m_ParentForm.DialogResult = DialogResult.OK;
        }

        private void m_dataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyData & Keys.KeyCode) == Keys.Return)
            {
                // Stops the grid from also handling Enter, for example by moving to the next row.
                e.SuppressKeyPress = true;
                if (m_dataGridView.SelectedRows.Count > 0 && m_dataGridView.SelectedRows[0].Cells.Count > 0)
                {
                    m_ParentsTextBox.Text = m_ActiveList[m_dataGridView.SelectedRows[0].Index].ToString();
                }
                m_ParentForm.DialogResult = DialogResult.OK;
            }
            else
            {
                // Other keys go to this control's own OnKeyDown, which raises its KeyDown event.
                base.OnKeyDown(e);
            }
        }

        private void m_dataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A single click only fills the text box; it does not close the form.
            if (e.RowIndex < m_ActiveList.Count)
            {
                m_ParentsTextBox.Text = m_ActiveList[e.RowIndex].ToString();
            }
        }
    }
}
