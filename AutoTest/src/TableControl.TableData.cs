using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace AutoTest
{
    public partial class TableControl
    {
        /// <summary>
        /// The editor of a TABLE step; it takes over tableData, the block of the table's rows.
        /// </summary>
        public unsafe TableControl(List<string> availableNCENumbers, ControlVarSelector valueSelector, string projectScriptLocation,
            string nceNumberString, string overrideTypeString, string uniqueNameString, string xValueSourceString, string xValueSourceTypeString,
            string yValueDestString, string yValueDestTypeString, bool useTimeForX, bool interpolate, bool readTableFromFile,
            string fileNameString, string tableNameString, std.bi* tableData)
        {
            this.InitializeComponent();
            this.m_ValueSelector = valueSelector;
            this.m_ProjectScriptLocation = projectScriptLocation;
            this.m_FileNameString = fileNameString;
            this.m_TableNameString = tableNameString;
            this.m_TableData = tableData;
            this.m_splitterDistance = this.splitContainer1.SplitterDistance;
            Module1.InitNceNumberCombo(this.nceNumberCombo, availableNCENumbers, nceNumberString);
            Module1.InitOvrdTypeCombo(this.ovrdTypeCombo, overrideTypeString);
            Module1.InitTaskNameCombo(this.comboBoxUniqueName, uniqueNameString);
            this.xValueSourceTextBox.Text = xValueSourceString;
            this.xValueSourceType.Text = xValueSourceTypeString;
            this.yValueDestTextBox.Text = yValueDestString;
            this.yValueDestType.Text = yValueDestTypeString;
            this.useTimeForXCheckBox.Checked = useTimeForX;
            this.interpolateCheckBox.Checked = interpolate;
            this.readTableFromFileCheckBox.Checked = readTableFromFile;
            // Checking the file box has hosted its editor; else the rows' editor is hosted here.
            if (this.m_Control == null)
            {
                this.SetControlType();
            }
        }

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
