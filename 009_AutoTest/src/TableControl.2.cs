using System;
using System.Drawing;
using System.Windows.Forms;

namespace AutoTest
{
    public partial class TableControl
    {
        /// <summary>
        /// Hosts the file name editor when the table is read from a file, else the editor of the
        /// table's rows; what the old editor held is kept.
        /// </summary>
        private unsafe void SetControlType()
        {
            if (this.m_Control != null)
            {
                if (this.m_Control is TableFileReadControl)
                {
                    this.m_FileNameString = ((TableFileReadControl)this.m_Control).GetFileNameString();
                    this.m_TableNameString = ((TableFileReadControl)this.m_Control).GetTableNameString();
                }
                else
                {
                    // The rows typed so far become the table data the editor starts from next time.
                    std.bi* rows = ((TableDataControl)this.m_Control).GetTableData();
                    if (this.m_TableData != null && this.m_TableData != rows)
                    {
                        Module1.ataa(this.m_TableData);
                        Module1.delete(this.m_TableData, 12U);
                    }
                    this.m_TableData = rows;
                    ((TableDataControl)this.m_Control).ReleaseTableData();
                }
                this.splitContainer1.Panel2.Controls.Remove(this.m_Control);
                this.m_Control.Dispose();
            }
            if (this.readTableFromFileCheckBox.Checked)
            {
                this.m_Control = new TableFileReadControl(this.m_ProjectScriptLocation, this.m_FileNameString, this.m_TableNameString);
            }
            else
            {
                this.m_Control = new TableDataControl(this.m_TableData);
            }
            this.splitContainer1.Panel2.Controls.Add(this.m_Control);
            if (this.m_splitterDistance > 0)
            {
                this.splitContainer1.SplitterDistance = this.m_splitterDistance;
            }
            this.m_Control.Size = new Size(this.Size.Width, this.m_Control.Size.Height);
        }

        private void xValueSourceTextBox_TextChanged(object sender, EventArgs e)
        {
            Module1.VarNameTextBox_TextChanged(sender, this.xValueSourceType, this.nceNumberCombo);
        }

        private void yValueDestTextBox_TextChanged(object sender, EventArgs e)
        {
            Module1.VarNameTextBox_TextChanged(sender, this.yValueDestType, this.nceNumberCombo);
        }
    }
}
