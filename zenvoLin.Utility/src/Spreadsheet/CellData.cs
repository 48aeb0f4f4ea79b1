/*
 * Pairs a cell's trimmed text with an optional EPPlus ExcelStyle so table rows can carry
 * formatting; ToString returns only the text, dropping the style.
 */
using OfficeOpenXml.Style;

namespace zenvoLin.Utility.Spreadsheet
{
    public class CellData
    {
        public string CellValue { get; set; }
        public ExcelStyle CellStyle { get; set; }

        public CellData(string value)
        {
            CellValue = value; 
        }

        public CellData(string value, ExcelStyle style)
        {
            CellValue = value;
            CellStyle = style;
        }

        public override string ToString()
        {
            return CellValue;
        }


    }
}
