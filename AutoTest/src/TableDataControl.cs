using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AutoTest
{
    /// <summary>
    /// Editor of a TABLE step's rows: pairs of X and Y values, kept in a native table block
    /// (std.bi) whose rows are string pairs.
    /// </summary>
    public class TableDataControl : UserControl
    {
        private DataGridView tableDataGridView;
        private DataGridViewTextBoxColumn xColumn;
        private DataGridViewTextBoxColumn yColumn;
        /// <summary>
        /// The block last handed out by GetTableData; freed with the control unless the caller
        /// took it over through ReleaseTableData.
        /// </summary>
        private unsafe std.bi* m_TableData;

        public unsafe TableDataControl(std.bi* tableData)
        {
            InitializeComponent();
            if (tableData != null)
            {
                foreach (string[] row in Module1.TableRows(tableData))
                {
                    tableDataGridView.Rows.Add(row[0], row.Length > 1 ? row[1] : "");
                }
            }
        }

        private void InitializeComponent()
        {
            this.tableDataGridView = new DataGridView();
            this.xColumn = new DataGridViewTextBoxColumn();
            this.yColumn = new DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.tableDataGridView)).BeginInit();
            this.SuspendLayout();
            this.xColumn.HeaderText = "X";
            this.xColumn.Name = "xColumn";
            this.xColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.yColumn.HeaderText = "Y";
            this.yColumn.Name = "yColumn";
            this.yColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.tableDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.tableDataGridView.Columns.AddRange(new DataGridViewColumn[] { this.xColumn, this.yColumn });
            this.tableDataGridView.Dock = DockStyle.Fill;
            this.tableDataGridView.Name = "tableDataGridView";
            this.tableDataGridView.RowHeadersVisible = false;
            this.tableDataGridView.TabIndex = 0;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableDataGridView);
            this.Name = "TableDataControl";
            this.Size = new System.Drawing.Size(510, 250);
            this.Load += new EventHandler(this.TableDataControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.tableDataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The rows shown, in a new native block; rows with an empty X are left out.
        /// </summary>
        public unsafe std.bi* GetTableData()
        {
            List<string[]> rows = new List<string[]>();
            foreach (DataGridViewRow row in tableDataGridView.Rows)
            {
                if (!row.IsNewRow && row.Cells[0].Value != null && row.Cells[0].Value.ToString().Length > 0)
                {
                    rows.Add(new string[] { row.Cells[0].Value.ToString(), Convert.ToString(row.Cells[1].Value) });
                }
            }
            ReleaseOwnData();
            m_TableData = Module1.NewTable(rows);
            return m_TableData;
        }

        /// <summary>
        /// The caller keeps the block last returned by GetTableData.
        /// </summary>
        public unsafe void ReleaseTableData()
        {
            m_TableData = null;
        }

        private unsafe void ReleaseOwnData()
        {
            if (m_TableData != null)
            {
                Module1.ataa(m_TableData);
                Module1.delete(m_TableData, 12U);
                m_TableData = null;
            }
        }

        private void TableDataControl_Load(object sender, EventArgs e)
        {
            this.Dock = DockStyle.Fill;
        }

        protected override void Dispose(bool disposing)
        {
            ReleaseOwnData();
            base.Dispose(disposing);
        }
    }
}
