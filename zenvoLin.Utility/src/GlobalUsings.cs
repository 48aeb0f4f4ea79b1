// CellData.CellStyle holds an EPPlus ExcelStyle; XlsxUtils names that type CellStyle.
global using CellStyle = OfficeOpenXml.Style.ExcelStyle;
