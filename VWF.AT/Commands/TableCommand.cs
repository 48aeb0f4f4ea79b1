using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace VWF.AT.Commands
{
    /// <summary>
    /// A table task named UniqueName: from now on, until REMOVETASK or the end of the run, the Y
    /// variable (ValueArray[1]) follows the table at the X value (ValueArray[0], or the model time
    /// since the step when UseTimeAsX; such a task ends after the last point). Between points
    /// the Y value is interpolated, or held at the last point passed. The points are the step's
    /// Parameters (X, Y), or with ReadTableFromFile the table TableName of the file FileName in
    /// the script folder, read when the step runs: a line [NAME] starts a table, each further line
    /// holds X and Y separated by a comma, tab or spaces.
    /// </summary>
    public class TableCommand : BaseCommand
    {
        public TableCommand(string uniqueName, string varX, string varExtraX, VarTypes varTypeX, string varY, string varExtraY, VarTypes varTypeY,
            bool useTimeAsX, bool interpolate, string fileName, string tableName, bool readTableFromFile, StringPairList outputs,
            string controlNumber, OvrdTypes ovrdType)
            : base(CommandId.CMD_TABLE, "TABLE", controlNumber, true, string.Empty)
        {
            UniqueName = uniqueName;
            ValueArray[0] = varX ?? string.Empty;
            ValueExtraArray[0] = varExtraX ?? string.Empty;
            ValueTypeArray[0] = varTypeX;
            ValueArray[1] = varY ?? string.Empty;
            ValueExtraArray[1] = varExtraY ?? string.Empty;
            ValueTypeArray[1] = varTypeY;
            UseTimeAsX = useTimeAsX;
            Interpolate = interpolate;
            FileName = fileName;
            TableName = tableName;
            ReadTableFromFile = readTableFromFile;
            OvrdType = ovrdType;
            if (outputs != null) { Parameters.AddRange(outputs); }
        }

        public bool UseTimeAsX { get; set; }
        public bool Interpolate { get; set; }
        public bool ReadTableFromFile { get; set; }
        public string TableName { get; set; }

        public override string Description =>
            $"TABLE {UniqueName}: {ValueArray[1]} = TABLE({(UseTimeAsX ? "TIME" : ValueArray[0])})" + (ReadTableFromFile ? $" from {FileName} [{TableName}]" : string.Empty);

        static bool Number(string text, out double value) =>
            double.TryParse((text ?? string.Empty).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);

        /// <summary>
        /// 0 when every point is a pair of numbers with X rising from point to point; else the
        /// number (from 1) of the first bad point.
        /// </summary>
        public static int ValidateTableData(StringPairList points)
        {
            var last = double.NegativeInfinity;
            for (var i = 0; i < points.Count; i++)
            {
                if (!Number(points[i].Item1, out var x) || !Number(points[i].Item2, out _) || x <= last) { return i + 1; }
                last = x;
            }
            return 0;
        }

        StringPairList ReadTable()
        {
            var points = new StringPairList();
            var inTable = false;
            foreach (var line in File.ReadAllLines(AT_Utils.GetFullPath(Config.Config.Instance.ProjectScriptLocation, FileName)).Select(l => l.Trim()))
            {
                if (line.StartsWith("["))
                {
                    if (inTable) { break; }
                    inTable = line.Trim('[', ']').Trim().Equals(TableName, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                var parts = line.Split(new[] { ',', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (inTable && parts.Length >= 2) { points.Add(new StringPair(parts[0], parts[1])); }
            }
            return points;
        }

        static double Lookup(double[] xs, double[] ys, double x, bool interpolate)
        {
            if (x <= xs[0]) { return ys[0]; }
            var i = Array.FindLastIndex(xs, v => v <= x);
            if (i == xs.Length - 1 || !interpolate) { return ys[i]; }
            return ys[i] + (ys[i + 1] - ys[i]) * (x - xs[i]) / (xs[i + 1] - xs[i]);
        }

        public override ExecResult Execute(ScriptRunner runner)
        {
            StringPairList points = Parameters;
            if (ReadTableFromFile)
            {
                try
                {
                    points = ReadTable();
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    return runner.StepFailed(this, $"TABLE: cannot read \"{FileName}\": {e.Message}");
                }
            }
            var bad = ValidateTableData(points);
            if (points.Count == 0 || bad != 0) { return runner.StepFailed(this, $"TABLE {UniqueName}: bad table data for point number {Math.Max(bad, 1)}"); }
            var xs = points.Select(p => double.Parse(p.Item1, CultureInfo.InvariantCulture)).ToArray();
            var ys = points.Select(p => double.Parse(p.Item2, CultureInfo.InvariantCulture)).ToArray();
            var start = runner.ModelTime;
            Func<ScriptRunner, bool> tick = r =>
            {
                var x = UseTimeAsX ? r.ModelTime - start : r.GetValue(ValueArray[0], ValueTypeArray[0], ControlNumber);
                r.SetValue(ValueArray[1], ValueTypeArray[1], ControlNumber, Lookup(xs, ys, x, Interpolate), OvrdType);
                return !UseTimeAsX || x < xs[xs.Length - 1];
            };
            tick(runner);
            ATTasks.Add(UniqueName, this, tick);
            Logger.Instance.LogText(Description, LogType.LOG_NORMAL, Id);
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            if (!validator.ControlNumberValid(ControlNumber)) { return "Invalid Control Node Number"; }
            if (string.IsNullOrEmpty(UniqueName)) { return "Invalid Unique Name"; }
            if (!UseTimeAsX && (string.IsNullOrEmpty(ValueArray[0]) || !validator.VariableKnown(ValueArray[0], ValueTypeArray[0], ControlNumber))) { return "Invalid X value"; }
            if (ReadTableFromFile)
            {
                if (string.IsNullOrEmpty(FileName) || AT_Utils.InvalidName(FileName, false)) { return "Invalid File Name for the table"; }
                if (string.IsNullOrEmpty(TableName)) { return "Empty Table Name"; }
            }
            else
            {
                var bad = ValidateTableData(Parameters);
                if (Parameters.Count == 0 || bad != 0) { return $"Bad table data for point number {Math.Max(bad, 1)}"; }
            }
            if (string.IsNullOrEmpty(ValueArray[1]) || ValueTypeArray[1] == VarTypes.CONSTANT || !validator.VariableKnown(ValueArray[1], ValueTypeArray[1], ControlNumber))
            {
                return "Invalid Y value";
            }
            return string.Empty;
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            if (!string.IsNullOrEmpty(TableName)) { e.SetAttribute("TableName", TableName); }
            e.SetAttribute("UseTimeAsX", UseTimeAsX ? "true" : "false");
            e.SetAttribute("Interpolate", Interpolate ? "true" : "false");
            e.SetAttribute("ReadFromFile", ReadTableFromFile ? "true" : "false");
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            TableName = e.GetAttribute("TableName");
            UseTimeAsX = e.GetAttribute("UseTimeAsX") == "true";
            Interpolate = e.GetAttribute("Interpolate") == "true";
            ReadTableFromFile = e.GetAttribute("ReadFromFile") == "true";
        }
    }
}
