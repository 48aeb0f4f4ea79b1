using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using nVe.Utility;
using zenvoLin.Utility.Spreadsheet;

namespace zenvoLin.Utility.EgdTools
{
    /// <summary>
    /// Checks an EGD definition workbook: its "Producer" and "Consumer" sheets list, under a header
    /// row, "Index" (1, 2, ... in order: the exchange slot), "Model Variable" and "Data Type" (A or
    /// B). Each variable must be in the interface file: what the control produces (and the model
    /// consumes) in XREFOUT, what the control consumes (and the model produces) in XREFIN. Paths
    /// are relative to cfgPath.
    /// </summary>
    public static class EgdConfiguration
    {
        public static bool ValidateControlConfig(string ioFile, string cfgPath, string interfaceFileRelative, ref string errorMessage)
        {
            return Validate(ioFile, cfgPath, interfaceFileRelative, "XREFOUT", "XREFIN", ref errorMessage);
        }

        public static bool ValidateModelConfig(string ioFile, string cfgPath, string interfaceFileRelative, int modelNumber, ref string errorMessage)
        {
            if (modelNumber < 1)
            {
                errorMessage = string.Format("Model number {0} is not 1 or more", modelNumber);
                return false;
            }
            return Validate(ioFile, cfgPath, interfaceFileRelative, "XREFIN", "XREFOUT", ref errorMessage);
        }

        private static bool Validate(string ioFile, string cfgPath, string interfaceFileRelative, string producerTab, string consumerTab, ref string errorMessage)
        {
            string definitionFile = NetSimUtils.CombinePathClean(cfgPath, ioFile);
            string interfaceFile = NetSimUtils.CombinePathClean(cfgPath, interfaceFileRelative);
            var errors = new List<string>();
            using (DataTable producer = new DataTable())
            using (DataTable consumer = new DataTable())
            using (DataTable xrefin = new DataTable())
            using (DataTable xrefout = new DataTable())
            {
                try
                {
                    XlsxReadWrite.ReadExcel(definitionFile, new List<string> { "Producer", "Consumer" }, new List<DataTable> { producer, consumer }, new List<bool> { true, true });
                    XlsxReadWrite.ReadExcel(interfaceFile, new List<string> { "XREFIN", "XREFOUT" }, new List<DataTable> { xrefin, xrefout }, new List<bool> { false, false });
                    var xrefVars = new Dictionary<string, HashSet<string>> { { "XREFIN", GetXrefVars(xrefin) }, { "XREFOUT", GetXrefVars(xrefout) } };
                    CheckSheet("Producer", producer, xrefVars[producerTab], producerTab, errors);
                    CheckSheet("Consumer", consumer, xrefVars[consumerTab], consumerTab, errors);
                }
                catch (Exception e)
                {
                    errors.Add(e.Message);
                }
            }

            if (errors.Count > 0)
            {
                errorMessage = string.Join("; ", errors);
                return false;
            }
            return true;
        }

        private static HashSet<string> GetXrefVars(DataTable dt)
        {
            // Same list rules as the IO spreadsheet check: header rows skipped, END_OF_VARS ends it.
            var vars = new HashSet<string>();
            foreach (DataRow r in dt.Rows)
            {
                string name = r[0].ToString().Trim();
                if (name == "END_OF_VARS")
                {
                    break;
                }
                if (name != "Model Variable")
                {
                    vars.Add(name.ToUpper(CultureInfo.InvariantCulture));
                }
            }
            return vars;
        }

        private static void CheckSheet(string sheet, DataTable dt, HashSet<string> xrefVars, string xrefTab, List<string> errors)
        {
            var names = new HashSet<string>();
            int index = 0;
            foreach (DataRow r in dt.Rows)
            {
                string name = r["Model Variable"].ToString().Trim().ToUpper(CultureInfo.InvariantCulture);
                // Rows left blank below the list end it.
                if (name.Length == 0 && r["Index"].ToString().Trim().Length == 0)
                {
                    continue;
                }
                index++;
                string where = string.Format("{0} tab, index {1}: ", sheet, index);
                if (r["Index"].ToString().Trim() != index.ToString(CultureInfo.InvariantCulture))
                {
                    errors.Add(where + "Index is " + r["Index"] + ", not " + index);
                }
                string type = r["Data Type"].ToString().Trim();
                if (type != "A" && type != "B")
                {
                    errors.Add(where + "Data Type \"" + type + "\" is not A or B");
                }
                if (name.Length == 0)
                {
                    errors.Add(where + "Model Variable is blank");
                }
                else if (!names.Add(name))
                {
                    errors.Add(where + name + " is listed more than once");
                }
                else if (!xrefVars.Contains(name))
                {
                    errors.Add(where + name + " is not in " + xrefTab + " of the interface file");
                }
            }
        }
    }
}
