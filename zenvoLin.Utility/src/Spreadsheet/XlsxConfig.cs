/*
 * Defines a fixed column layout for a DataTable whose cells are all CellData. Because
 * WriteExcelTab writes table column j to sheet column j+1, the order of the Add calls decides
 * which sheet column each field lands in.
 */
using System;
using System.Data;

namespace zenvoLin.Utility.Spreadsheet
{
    public static class XlsxConfig
    {
        #region static setups for xlsx datatable read/write
        /// <summary>
        /// Must run once on a table with none of these names, since DataColumnCollection.Add throws
        /// DuplicateNameException on a repeated column name; a null table gets
        /// ArgumentNullException before any column is added.
        /// </summary>
        public static void SetupGapSheetDataTable(DataTable dt)
        {

            if(dt == null) { throw new ArgumentNullException(nameof(dt)); }

            dt.Columns.Add(new DataColumn("Index", typeof(CellData)));

            dt.Columns.Add(new DataColumn("GAP Block Name", typeof(CellData)));

            dt.Columns.Add(new DataColumn("Description", typeof(CellData)));

            dt.Columns.Add(new DataColumn("Model Variable", typeof(CellData)));

            dt.Columns.Add(new DataColumn("Rules", typeof(CellData)));

            dt.Columns.Add(new DataColumn("Extra Rules", typeof(CellData)));

            dt.Columns.Add(new DataColumn("Comment", typeof(CellData)));

            // For example "K0" is the eighth column added, so it is written to sheet column 8 (H).
            dt.Columns.Add(new DataColumn("K0", typeof(CellData)));
            dt.Columns.Add(new DataColumn("K1", typeof(CellData)));
            dt.Columns.Add(new DataColumn("K2", typeof(CellData)));

            dt.Columns.Add(new DataColumn("A4", typeof(CellData)));
            dt.Columns.Add(new DataColumn("A20", typeof(CellData)));

            dt.Columns.Add(new DataColumn("C0", typeof(CellData)));
            dt.Columns.Add(new DataColumn("C1", typeof(CellData)));
            dt.Columns.Add(new DataColumn("C2", typeof(CellData)));

            dt.Columns.Add(new DataColumn("Usage", typeof(CellData)));

            dt.Columns.Add(new DataColumn("Group", typeof(CellData)));

            dt.Columns.Add(new DataColumn("Units", typeof(CellData)));

            dt.Columns.Add(new DataColumn("Desc", typeof(CellData)));

            dt.Columns.Add(new DataColumn("GAP Block Type", typeof(CellData)));

            dt.Columns.Add(new DataColumn("Data Type", typeof(CellData)));

            dt.Columns.Add(new DataColumn("WX", typeof(CellData)));

            dt.Columns.Add(new DataColumn("Legacy Description", typeof(CellData)));
        } 
        #endregion    
    }
}
