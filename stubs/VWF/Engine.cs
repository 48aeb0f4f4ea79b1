// Stands in for the native engine wrapper vwfLib/VWF: the in-memory engine state behind
// NativeMethodAccessors (loaded project and nodes, run state, model time, log).
//
// Project file (*.nveprj), an ini file:
//   [Project]  name=, description=, any other project settings
//   [Node1] .. [NodeN]  nodename=, nodetype= (an EvwNodeType name), description=, configfile= (node file,
//               relative to the project folder), any other project node settings
// Node file (configfile, *.nvenode), an ini file whose sections are the node's settings; [Node] nodetype=
// (written when the engine creates the node) lets AddNodeToProject add the file; the sections
// GapVars, InSw, OutSw, XrefIn, XrefOut list the node's variables as name=value[,type[,access]].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Text;
using VWF.VWF_Common;

namespace VWF
{
    /// <summary>
    /// Ordered ini file: sections of ordered name=value pairs.
    /// </summary>
    internal class IniFile
    {
        public readonly List<KeyValuePair<string, List<KeyValuePair<string, string>>>> Sections =
            new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();

        public static IniFile Load(string path)
        {
            var ini = new IniFile();
            List<KeyValuePair<string, string>> current = null;
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = ini.Section(line.Substring(1, line.Length - 2).Trim(), true);
                    continue;
                }
                var eq = line.IndexOf('=');
                if (current == null || eq < 0) continue;
                current.Add(new KeyValuePair<string, string>(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim()));
            }
            return ini;
        }

        public void Save(string path)
        {
            var sb = new StringBuilder();
            foreach (var s in Sections)
            {
                sb.AppendLine("[" + s.Key + "]");
                foreach (var kv in s.Value) sb.AppendLine(kv.Key + "=" + kv.Value);
            }
            File.WriteAllText(path, sb.ToString());
        }

        public List<KeyValuePair<string, string>> Section(string name, bool create)
        {
            var found = Sections.FirstOrDefault(s => string.Equals(s.Key, name, StringComparison.OrdinalIgnoreCase));
            if (found.Value == null && create)
            {
                found = new KeyValuePair<string, List<KeyValuePair<string, string>>>(name, new List<KeyValuePair<string, string>>());
                Sections.Add(found);
            }
            return found.Value;
        }

        public static string Get(List<KeyValuePair<string, string>> section, string name)
        {
            if (section == null) return null;
            var i = section.FindIndex(kv => string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase));
            return i < 0 ? null : section[i].Value;
        }

        public static void Set(List<KeyValuePair<string, string>> section, string name, string value)
        {
            var i = section.FindIndex(kv => string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0) section.Add(new KeyValuePair<string, string>(name, value));
            else section[i] = new KeyValuePair<string, string>(section[i].Key, value);
        }
    }

    internal class EngineVar
    {
        private string _value;
        public string Name;

        /// <summary>
        /// The running data logs are written up to now before a value changes.
        /// </summary>
        public string Value { get => _value; set { Engine.WriteDataLogs(); _value = value; } }
        public string Type = "REAL";
        public string Access = "";
        public int Override;
        public string Extra = "";
    }

    internal class EngineNode
    {
        public uint Nid;
        public EvwNodeType Type;
        public List<KeyValuePair<string, string>> PrjSettings;
        public string CfgPath;
        public IniFile Cfg = new IniFile();
        public readonly Dictionary<EnControlVar, List<EngineVar>> Vars = new Dictionary<EnControlVar, List<EngineVar>>();
        public bool Running;
        public DataLog DataLog;

        public static readonly Dictionary<EnControlVar, string> VarSections = new Dictionary<EnControlVar, string>
        {
            { EnControlVar.GAP, "GapVars" }, { EnControlVar.SWIN, "InSw" }, { EnControlVar.SWOUT, "OutSw" },
            { EnControlVar.XREFIN, "XrefIn" }, { EnControlVar.XREFOUT, "XrefOut" },
        };

        public string Name => IniFile.Get(PrjSettings, "nodename") ?? "";

        public void LoadCfg(string projectDir)
        {
            var file = IniFile.Get(PrjSettings, "configfile") ?? "";
            CfgPath = file.Length == 0 ? "" : Path.Combine(projectDir, file);
            Cfg = File.Exists(CfgPath) ? IniFile.Load(CfgPath) : new IniFile();
            Vars.Clear();
            foreach (var vs in VarSections)
            {
                var list = new List<EngineVar>();
                foreach (var kv in Cfg.Section(vs.Value, false) ?? new List<KeyValuePair<string, string>>())
                {
                    var parts = kv.Value.Split(',');
                    var v = new EngineVar { Name = kv.Key, Value = parts[0].Trim() };
                    if (parts.Length > 1) v.Type = parts[1].Trim();
                    if (parts.Length > 2) v.Access = parts[2].Trim();
                    list.Add(v);
                }
                Vars[vs.Key] = list;
            }
        }

        public EngineVar Var(EnControlVar kind, int index)
        {
            var list = Vars.TryGetValue(kind, out var l) ? l : null;
            return list != null && index >= 0 && index < list.Count ? list[index] : null;
        }
    }

    /// <summary>
    /// A node's data log while it runs: a record of its enabled log points each period of model time
    /// from the start, written as model time passes (before a value or the model time changes, and
    /// at stop).
    /// </summary>
    internal class DataLog
    {
        public string File;
        public EngineNode Node;
        public List<string[]> Points;
        public double Zero, Start, Period;
        public int Records;
        public bool TimeZero, NoField;

        public void Write(double now)
        {
            var sb = new StringBuilder();
            for (double t; (t = Start + Records * Period) <= now + 1e-9; Records++)
            {
                sb.AppendLine("time=" + (TimeZero ? t - Zero : t).ToString("F3", CultureInfo.InvariantCulture));
                foreach (var p in Points)
                {
                    var value = Node.Vars.Values.SelectMany(l => l).FirstOrDefault(v => v.Name == p[0])?.Value ?? string.Empty;
                    sb.AppendLine(NoField ? value : p[1] + "=" + value);
                }
            }
            try
            {
                System.IO.File.AppendAllText(File, sb.ToString());
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Model time set back (a snapshot loaded): the records go on from there.
        /// </summary>
        public void Rewind(double now)
        {
            if (now + 1e-9 >= Start + (Records - 1) * Period) return;
            Start = now;
            Records = 0;
        }
    }

    /// <summary>
    /// The one engine of the process.
    /// </summary>
    internal static class Engine
    {
        public static readonly object Lock = new object();
        static NveStatus _status = NveStatus.None, _atStatus = NveStatus.AtIdle;
        static MemoryMappedFile _sharedFile;
        static MemoryMappedViewAccessor _shared;

        /// <summary>
        /// nVe's status and the AutoTest status, also published at their DBINDEX in the shared array
        /// "NveSharedArray" that other programs (the Scenario Executive) read.
        /// </summary>
        public static NveStatus Status { get => _status; set { _status = value; Publish(); } }
        public static NveStatus AtStatus { get => _atStatus; set { _atStatus = value; Publish(); } }

        /// <summary>
        /// Both statuses; a running project out of run mode (GetRunState 0) is Paused.
        /// </summary>
        static void Publish()
        {
            _sharedFile ??= MemoryMappedFile.CreateOrOpen("NveSharedArray", 2 * sizeof(int));
            _shared ??= _sharedFile.CreateViewAccessor();
            _shared.Write((int)DBINDEX.NVESTATUS * sizeof(int), (int)(_status == NveStatus.Running && !RunMode ? NveStatus.Paused : _status));
            _shared.Write((int)DBINDEX.ATSTATUS * sizeof(int), (int)_atStatus);
        }
        public static string ProjectFile;
        public static IniFile Project;
        public static readonly List<EngineNode> Nodes = new List<EngineNode>();
        public static CESpeed Speed = CESpeed.CES_REAL_TIME;
        public static bool RunMode;
        private static double _modelTime;
        private static DateTime _runStart;
        private static double _timeAtRunStart;
        public static int AutoKill;
        public static string LogFile = Path.Combine(NveDataConst.NveAppDataLocation, "nVe.log");
        public static readonly Dictionary<uint, Dictionary<int, string>> NodeIps = new Dictionary<uint, Dictionary<int, string>>();

        public static string ProjectDir => Path.GetDirectoryName(ProjectFile) ?? "";

        public static List<KeyValuePair<string, string>> ProjectSection => Project?.Section("Project", true);

        public static double SpeedFactor(CESpeed speed)
        {
            switch (speed)
            {
                case CESpeed.CES_QUARTER: return 0.25;
                case CESpeed.CES_2X: return 2;
                case CESpeed.CES_3X: return 3;
                case CESpeed.CES_4X: return 4;
                case CESpeed.CES_6X: return 6;
                case CESpeed.CES_8X: return 8;
                case CESpeed.CES_FULL_SPEED: return 16;
                default: return 1;
            }
        }

        /// <summary>
        /// Model time in seconds: advances with wall time times the run speed while in run mode.
        /// </summary>
        public static double ModelTime
        {
            get
            {
                lock (Lock)
                {
                    return RunMode ? _timeAtRunStart + (DateTime.UtcNow - _runStart).TotalSeconds * SpeedFactor(Speed) : _modelTime;
                }
            }
            set
            {
                lock (Lock)
                {
                    WriteDataLogs();
                    _modelTime = value;
                    _timeAtRunStart = value;
                    _runStart = DateTime.UtcNow;
                    foreach (var n in Nodes) n.DataLog?.Rewind(value);
                }
            }
        }

        public static void WriteDataLogs()
        {
            lock (Lock)
            {
                var now = ModelTime;
                foreach (var n in Nodes) n.DataLog?.Write(now);
            }
        }

        public static void SetRunMode(bool run)
        {
            lock (Lock)
            {
                var now = ModelTime;
                RunMode = run;
                ModelTime = now;
                Publish();
            }
        }

        public static void SetSpeed(CESpeed speed)
        {
            lock (Lock)
            {
                var now = ModelTime;
                Speed = speed;
                ModelTime = now;
            }
        }

        public static EngineNode Node(uint nid) => Nodes.FirstOrDefault(n => n.Nid == nid);

        public static void Log(int level, string msg)
        {
            lock (Lock)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                    // date (8) space time (10) |level| message, as the log readers parse it
                    var now = DateTime.Now;
                    File.AppendAllText(LogFile, now.ToString("MM/dd/yy HH:mm:ss.f", CultureInfo.InvariantCulture) +
                        "| " + level + "|" + msg + Environment.NewLine, Encoding.GetEncoding(1252));
                }
                catch (IOException)
                {
                }
            }
        }

        public static bool Open(string path, out string error)
        {
            error = null;
            if (!File.Exists(path))
            {
                error = "Project file not found: " + path;
                return false;
            }
            var ini = IniFile.Load(path);
            if (ini.Section("Project", false) == null)
            {
                error = "Not a project file (no [Project] section): " + path;
                return false;
            }
            Project = ini;
            ProjectFile = Path.GetFullPath(path);
            Nodes.Clear();
            NodeIps.Clear();
            foreach (var s in ini.Sections.Where(s => s.Key.StartsWith("Node", StringComparison.OrdinalIgnoreCase)))
            {
                if (!uint.TryParse(s.Key.Substring(4), out var nid)) continue;
                AddNode(nid, s.Value);
            }
            // a loaded project starts frozen at time 0 and real-time speed
            RunMode = false;
            Speed = CESpeed.CES_REAL_TIME;
            ModelTime = 0;
            return true;
        }

        public static EngineNode AddNode(uint nid, List<KeyValuePair<string, string>> settings)
        {
            var type = IniFile.Get(settings, "nodetype");
            var node = new EngineNode
            {
                Nid = nid,
                PrjSettings = settings,
                Type = Enum.TryParse(type, true, out EvwNodeType t) ? t : EvwNodeType.VWF_UNKNOWN_NODE
            };
            node.LoadCfg(ProjectDir);
            Nodes.Add(node);
            return node;
        }

        /// <summary>
        /// Writes the project file back, nodes renumbered 1..N in their order.
        /// </summary>
        public static bool SaveProject()
        {
            if (Project == null) return false;
            var ini = new IniFile();
            ini.Sections.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>("Project", ProjectSection));
            foreach (var n in Nodes)
                ini.Sections.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>("Node" + n.Nid, n.PrjSettings));
            ini.Save(ProjectFile);
            Project = ini;
            return true;
        }

        public static bool SaveNode(EngineNode node)
        {
            if (string.IsNullOrEmpty(node.CfgPath)) return false;
            foreach (var vs in EngineNode.VarSections)
            {
                if (!node.Vars.TryGetValue(vs.Key, out var list) || list.Count == 0) continue;
                var sec = node.Cfg.Section(vs.Value, true);
                sec.Clear();
                foreach (var v in list)
                    sec.Add(new KeyValuePair<string, string>(v.Name, v.Value + "," + v.Type + (v.Access.Length > 0 ? "," + v.Access : "")));
            }
            node.Cfg.Save(node.CfgPath);
            return true;
        }

        public static string SnapshotPath(string name)
        {
            if (Path.IsPathRooted(name)) return name;
            var file = Path.HasExtension(name) ? name : name + ".nsi";
            return Path.Combine(ProjectDir, "Snapshots", file);
        }

        public static bool SaveSnapshot(string name, bool t0)
        {
            if (Project == null || string.IsNullOrEmpty(name)) return false;
            var path = SnapshotPath(name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var ini = new IniFile();
            var head = ini.Section("Snapshot", true);
            head.Add(new KeyValuePair<string, string>("time", (t0 ? 0 : ModelTime).ToString("R", CultureInfo.InvariantCulture)));
            foreach (var n in Nodes)
                foreach (var vs in n.Vars)
                {
                    var sec = ini.Section("Node" + n.Nid + "." + vs.Key, true);
                    foreach (var v in vs.Value) sec.Add(new KeyValuePair<string, string>(v.Name, v.Value));
                }
            ini.Save(path);
            return true;
        }

        public static bool LoadSnapshot(string name, bool includeSwitches, double time)
        {
            if (Project == null || string.IsNullOrEmpty(name)) return false;
            var path = SnapshotPath(name);
            if (!File.Exists(path)) return false;
            var ini = IniFile.Load(path);
            var head = ini.Section("Snapshot", false);
            if (head == null) return false;
            foreach (var n in Nodes)
                foreach (var vs in n.Vars)
                {
                    if (!includeSwitches && vs.Key != EnControlVar.GAP) continue;
                    var sec = ini.Section("Node" + n.Nid + "." + vs.Key, false);
                    foreach (var v in vs.Value)
                    {
                        var saved = IniFile.Get(sec, v.Name);
                        if (saved != null) v.Value = saved;
                    }
                }
            double.TryParse(IniFile.Get(head, "time"), NumberStyles.Float, CultureInfo.InvariantCulture, out var savedTime);
            ModelTime = time >= 0 ? time : savedTime;
            return true;
        }

        public static void Raise(VWF_Common.CtrlMssg key, uint nid, int value = 0, string text = "")
        {
            VWF_Model.vwfLibInterface.Raise(new NodeMessageEventArgs { NodeId = nid, MsgKey = (uint)key, MessageInt = value, MessageString = text });
        }
    }
}
