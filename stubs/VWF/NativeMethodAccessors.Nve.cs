// Stands in for the native engine wrapper vwfLib/VWF: the calls the nVe program's views make
// (node log points, breakpoints, Modbus forces, IP map, spreadsheet creation, expression check, window switch).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using VWF.VWF_Common;
using zenvoLin.Utility.Spreadsheet;

namespace VWF
{
    public static partial class NativeMethodAccessors
    {
        #region Records kept in node file sections (index=field|field|...)
        private static string[] Record(uint nid, string section, int index) =>
            IniFile.Get(Engine.Node(nid)?.Cfg.Section(section, false), index.ToString(CultureInfo.InvariantCulture))?.Split('|');

        private static bool SetRecord(uint nid, string section, int index, params string[] fields)
        {
            var n = Engine.Node(nid);
            if (n == null) return false;
            IniFile.Set(n.Cfg.Section(section, true), index.ToString(CultureInfo.InvariantCulture), string.Join("|", fields.Select(f => f ?? string.Empty)));
            return true;
        }

        private static void ClearSection(uint nid, string section) => Engine.Node(nid)?.Cfg.Section(section, false)?.Clear();

        public static bool GetNodeLogPoint(uint nid, int index, ref string vref, ref string log, ref string comment)
        {
            var r = Record(nid, "LogPoints", index);
            if (r == null || r.Length < 3) return false;
            vref = r[0];
            log = r[1];
            comment = r[2];
            return true;
        }

        public static bool SetNodeLogPoint(uint nid, int index, string vref, string log, string comment) =>
            SetRecord(nid, "LogPoints", index, vref, log, comment);

        public static void ResetNodeLogPoints(uint nid) => ClearSection(nid, "LogPoints");

        public static bool GetNodeLogPointSettings(uint nid, ref string format, ref bool timetag, ref bool keeponupdate, ref bool commentonly,
            ref bool nofieldname, ref uint hz)
        {
            var r = Record(nid, "LogSettings", 1);
            if (r == null || r.Length < 6) return false;
            format = r[0];
            timetag = r[1] == "1";
            keeponupdate = r[2] == "1";
            commentonly = r[3] == "1";
            nofieldname = r[4] == "1";
            if (!double.TryParse(r[5], NumberStyles.Float, CultureInfo.InvariantCulture, out var rate)) return false;
            hz = (uint)Math.Round(rate);
            return true;
        }

        /// <summary>
        /// The settings of the node's data log (DataLogCmd); keeponupdate is the no-category flag, as the
        /// Data Logging dialog passes it. hz is the records per second of model time.
        /// </summary>
        public static bool SetNodeLogPointSettings(uint nid, string format, bool timetag, bool keeponupdate, bool commentonly, bool nofieldname, uint hz) =>
            SetLogSettings(nid, format, timetag, keeponupdate, commentonly, nofieldname, hz);

        private static bool SetLogSettings(uint nid, string format, bool timetag, bool nocat, bool commentonly, bool nofieldname, double hz) =>
            SetRecord(nid, "LogSettings", 1, format, timetag ? "1" : "0", nocat ? "1" : "0", commentonly ? "1" : "0", nofieldname ? "1" : "0",
                hz.ToString("R", CultureInfo.InvariantCulture));

        public static bool GetNodeModbusForce(uint nid, int index, ref string modbus, ref string comment, ref string repType, ref string repCount,
            ref string inputValue, ref string repFactor, ref string repValue, ref string enabled)
        {
            var r = Record(nid, "ModbusForces", index);
            if (r == null || r.Length < 8) return false;
            modbus = r[0];
            comment = r[1];
            repType = r[2];
            repCount = r[3];
            inputValue = r[4];
            repFactor = r[5];
            repValue = r[6];
            enabled = r[7];
            return true;
        }

        public static bool SetNodeModbusForce(uint nid, int index, string modbus, string comment, string repType, string repCount,
            string inputValue, string repFactor, string repValue, string enabled) =>
            SetRecord(nid, "ModbusForces", index, modbus, comment, repType, repCount, inputValue, repFactor, repValue, enabled);

        public static void ResetNodeModbusForces(uint nid) => ClearSection(nid, "ModbusForces");

        public static bool GetNodeBreakpoint(uint nid, int index, ref string varName, ref string rule, ref string value, ref string varType,
            ref string enabled, ref string autoDisable)
        {
            var r = Record(nid, "Breakpoints", index);
            if (r == null || r.Length < 6) return false;
            varName = r[0];
            rule = r[1];
            value = r[2];
            varType = r[3];
            enabled = r[4];
            autoDisable = r[5];
            return true;
        }

        public static bool SetNodeBreakpoint(uint nid, int index, string varName, string rule, string value, string varType, string enabled,
            string autoDisable) =>
            SetRecord(nid, "Breakpoints", index, varName, rule, value, varType, enabled, autoDisable);

        public static void ResetNodeBreakpoints(uint nid) => ClearSection(nid, "Breakpoints");

        public static bool GetNodeBreakpointConjunction(uint nid, ref string conjunction)
        {
            var r = Record(nid, "BreakpointConjunction", 1);
            if (r == null) return false;
            conjunction = r[0];
            return true;
        }

        public static bool SetNodeBreakpointConjunction(uint nid, string conjunction) => SetRecord(nid, "BreakpointConjunction", 1, conjunction);

        /// <summary>
        /// In run mode the node's enabled breakpoints (GAP variable, rule, value) are checked: when they hit
        /// (all of them for AND, any for OR) the project freezes and the node reports MsgDynIOBreakpointHit
        /// with the 0-based position of the first hit; hit auto-disable breakpoints are then switched off
        /// and MsgDynIOBreakpointDisabled reported.
        /// </summary>
        private static void CheckBreakpoints(EngineNode n)
        {
            var bps = n?.Cfg.Section("Breakpoints", false);
            if (bps == null || GetRunState() != 1) return;
            var records = bps.Select(kv => kv.Value.Split('|')).ToList();
            var enabled = records.Select(r => r.Length >= 6 && IsOn(r[4])).ToList();
            var hits = records.Select((r, i) => enabled[i] && BreakpointHit(n, r)).ToList();
            var all = Record(n.Nid, "BreakpointConjunction", 1)?[0] == "AND";
            if (!hits.Contains(true) || (all && enabled.Where((e, i) => e && !hits[i]).Any())) return;
            Engine.SetRunMode(false);
            Engine.Raise(CtrlMssg.MsgDynIOBreakpointHit, n.Nid, hits.IndexOf(true));
            var disabled = false;
            for (var i = 0; i < records.Count; i++)
            {
                if (!hits[i] || !IsOn(records[i][5])) continue;
                records[i][4] = "FALSE";
                bps[i] = new KeyValuePair<string, string>(bps[i].Key, string.Join("|", records[i]));
                disabled = true;
            }
            if (disabled) Engine.Raise(CtrlMssg.MsgDynIOBreakpointDisabled, n.Nid);
        }

        /// <summary>
        /// A number other than 0, or text starting with T (TRUE, True).
        /// </summary>
        private static bool IsOn(string s) =>
            double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d != 0 : s.StartsWith("T", StringComparison.OrdinalIgnoreCase);

        private static bool BreakpointHit(EngineNode n, string[] r)
        {
            var v = n.Vars[EnControlVar.GAP].FirstOrDefault(x => x.Name == r[0]);
            if (v == null) return false;
            var value = double.TryParse(v.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : IsOn(v.Value) ? 1 : 0;
            double.TryParse(r[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var limit);
            switch (r[1])
            {
                case "=": return value == limit;
                case "!=": return value != limit;
                case ">": return value > limit;
                case ">=": return value >= limit;
                case "<": return value < limit;
                case "<=": return value <= limit;
                default: return false;
            }
        }

        public static bool SupportsModbusTLS(uint nid) => StartupSetting(Engine.Node(nid), "modbus_tls") == "1";
        #endregion

        /// <summary>
        /// One line per control node: its IP addresses (slots 1 to 8) separated by commas.
        /// </summary>
        public static bool CreateIpMapFile(string path, out string error)
        {
            error = string.Empty;
            if (Engine.Project == null)
            {
                error = "No project is open";
                return false;
            }
            try
            {
                File.WriteAllLines(path, Engine.Nodes.Where(n => IsControl(n.Type))
                    .Select(n => string.Join(",", Enumerable.Range(1, 8).Select(i => IniFile.Get(n.PrjSettings, "ip" + i) ?? string.Empty))));
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }

        public static void DoMessagePump() => System.Windows.Forms.Application.DoEvents();

        [DllImport("user32.dll")]
        private static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        /// <summary>
        /// Windows only (user32).
        /// </summary>
        public static void SafeSwitchToThisWindow(IntPtr hWnd, bool altTab)
        {
            if (hWnd != IntPtr.Zero) SwitchToThisWindow(hWnd, altTab);
        }

        #region Spreadsheets
        private static string TemplatePath(string name) =>
            Path.Combine(Environment.GetEnvironmentVariable("nveTemplates") ?? @"C:\nVe\Templates", name);

        private static IEnumerable<EngineNode> NodesWithoutSpreadsheet() =>
            Engine.Nodes.Where(n => (n.Type == EvwNodeType.VWF_GAP_NODE || n.Type == EvwNodeType.VWF_USERCONTROL_NODE) && NodeSpreadsheet(n).Length == 0);

        public static bool NeedAutoCreateSpreadsheet(string ioName, string xrefName, string folder) => NodesWithoutSpreadsheet().Any();

        /// <summary>
        /// Builds the I/O spreadsheet of each control node that has none, from the IO starter template and
        /// the .tab files beside its node file (and its GAP file, startup setting gap_file), into folder
        /// of the project; the node file then names it.
        /// </summary>
        public static bool AutoCreateSpreadsheet(string ioName, string xrefName, string folder)
        {
            foreach (var n in NodesWithoutSpreadsheet().ToList())
            {
                var dir = Path.Combine(Engine.ProjectDir, folder);
                Directory.CreateDirectory(dir);
                var file = Path.Combine(dir, ioName + "_" + n.Name + ".xlsx");
                uint missing = 0;
                var gap = StartupSetting(n, "gap_file");
                if (!SpreadsheetUtility.RunSpreadsheetUtility(gap, Path.GetDirectoryName(n.CfgPath), TemplatePath("IO_Starter.xlsx"), file,
                        true, true, true, true, true, false, true, false, false, false, false, true, ref missing, out var error))
                {
                    NLogE(error);
                    return false;
                }
                ChangeNodeCfgSetting(n.Nid, NodeStartup, "dynamic_io_file", MakeRelative(Path.GetDirectoryName(n.CfgPath), file));
                Engine.SaveNode(n);
            }
            return true;
        }

        private static string MakeRelative(string dir, string path) =>
            path.StartsWith(dir + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) ? path.Substring(dir.Length + 1) : path;

        /// <summary>
        /// The I/O spreadsheet of an EGD control node, from its EGD definition workbook: the control's
        /// producer variables become its XREFOUT sheet, its consumer variables its XREFIN sheet.
        /// </summary>
        public static void BuildEgdControlSpreadsheet(uint nid, string cfgPath, string egdDefinition, string ioName, out string message)
        {
            message = string.Empty;
            var n = Engine.Node(nid);
            if (n == null)
            {
                message = "No such node " + nid;
                return;
            }
            try
            {
                var file = Path.Combine(cfgPath, ioName + "_" + n.Name + ".xlsx");
                File.Copy(TemplatePath("XREFIN_XREFOUT.xlsx"), file, true);
                foreach (var sheet in new[] { ("Producer", "XREFOUT"), ("Consumer", "XREFIN") })
                {
                    var dt = new DataTable();
                    XlsxReadWrite.ReadExcel(Path.Combine(cfgPath, egdDefinition), sheet.Item1, true, dt);
                    if (!XlsxReadWrite.WriteExcelTab(file, sheet.Item2, dt, true, out message)) return;
                }
                ChangeNodeCfgSetting(nid, NodeStartup, "dynamic_io_file", Path.GetFileName(file));
                Engine.SaveNode(n);
            }
            catch (Exception e)
            {
                message = e.Message;
            }
        }

        /// <summary>
        /// The node's dynamic I/O from its I/O spreadsheet: each row of the Gap Inputs tab becomes an
        /// input switch, each row of Gap Outputs an output switch, named "Description - Rules" with the
        /// GAP block name as its extra; the node then reports MsgDynIOLoadComplete.
        /// </summary>
        private static bool LoadDynamicIo(uint nid, string file)
        {
            var n = Engine.Node(nid);
            if (n == null || !File.Exists(file)) return false;
            try
            {
                foreach (var tab in new[] { ("Gap Inputs", EnControlVar.SWIN), ("Gap Outputs", EnControlVar.SWOUT) })
                {
                    var dt = new DataTable();
                    XlsxReadWrite.ReadExcel(file, tab.Item1, true, dt);
                    n.Vars[tab.Item2] = dt.Rows.Cast<DataRow>().Where(r => r["Description"].ToString().Trim().Length > 0)
                        .Select(r => new EngineVar
                        {
                            Name = r["Description"].ToString().Trim() + " - " + r["Rules"].ToString().Trim(),
                            Value = "0",
                            Extra = r["GAP Block Name"].ToString().Trim()
                        }).ToList();
                }
            }
            catch (Exception e)
            {
                NLogE("Couldn't load the dynamic I/O of node " + nid + ": " + e.Message);
                return false;
            }
            Engine.Raise(CtrlMssg.MsgDynIOLoadComplete, nid, 0, file);
            return true;
        }
        #endregion

        #region Math expressions
        /// <summary>
        /// Checks an AT calculation: numbers, variable names, name(arguments) calls, + - * / % ^,
        /// unary minus and parentheses. error gets the first fault found.
        /// </summary>
        public static bool ValidateMathExpression(string expression, ref string error)
        {
            var p = 0;
            error = string.Empty;
            var s = expression ?? string.Empty;
            if (!Expr(s, ref p, ref error)) return false;
            Skip(s, ref p);
            if (p < s.Length)
            {
                error = $"Unexpected '{s[p]}' at position {p + 1}";
                return false;
            }
            return true;
        }

        private static void Skip(string s, ref int p)
        {
            while (p < s.Length && char.IsWhiteSpace(s[p])) p++;
        }

        private static bool Expr(string s, ref int p, ref string error)
        {
            if (!Operand(s, ref p, ref error)) return false;
            Skip(s, ref p);
            while (p < s.Length && "+-*/%^".IndexOf(s[p]) >= 0)
            {
                p++;
                if (!Operand(s, ref p, ref error)) return false;
                Skip(s, ref p);
            }
            return true;
        }

        private static bool Operand(string s, ref int p, ref string error)
        {
            Skip(s, ref p);
            if (p >= s.Length)
            {
                error = "Expression ends where a value is expected";
                return false;
            }
            var c = s[p];
            if (c == '-' || c == '+')
            {
                p++;
                return Operand(s, ref p, ref error);
            }
            if (c == '(')
            {
                p++;
                if (!Expr(s, ref p, ref error)) return false;
                Skip(s, ref p);
                if (p >= s.Length || s[p] != ')')
                {
                    error = "Missing ')'";
                    return false;
                }
                p++;
                return true;
            }
            if (char.IsDigit(c) || c == '.')
            {
                var start = p;
                while (p < s.Length && (char.IsLetterOrDigit(s[p]) || s[p] == '.' ||
                       ((s[p] == '-' || s[p] == '+') && (s[p - 1] == 'e' || s[p - 1] == 'E')))) p++;
                if (!double.TryParse(s.Substring(start, p - start), NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                {
                    error = $"Invalid number '{s.Substring(start, p - start)}'";
                    return false;
                }
                return true;
            }
            if (char.IsLetter(c) || c == '_')
            {
                while (p < s.Length && (char.IsLetterOrDigit(s[p]) || s[p] == '_' || s[p] == '.')) p++;
                Skip(s, ref p);
                if (p < s.Length && s[p] == '(')
                {
                    p++;
                    Skip(s, ref p);
                    if (p < s.Length && s[p] == ')')
                    {
                        p++;
                        return true;
                    }
                    while (true)
                    {
                        if (!Expr(s, ref p, ref error)) return false;
                        Skip(s, ref p);
                        if (p < s.Length && s[p] == ',') { p++; continue; }
                        if (p < s.Length && s[p] == ')') { p++; return true; }
                        error = "Missing ')' after function arguments";
                        return false;
                    }
                }
                return true;
            }
            error = $"Unexpected '{c}' at position {p + 1}";
            return false;
        }
        #endregion
    }
}
