// Stands in for the native engine wrapper vwfLib/VWF: the static calls into the engine, served by
// the in-memory Engine (project and nodes from the project's files, run state, model time, log).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using VWF.VWF_Common;

namespace VWF
{
    public static partial class NativeMethodAccessors
    {
        public enum GetProjectSettingType { GPS_ValueReturned, GPS_DefaultCreated, GPS_GenerateError }

        private static readonly Dictionary<string, int> _nodeFlags = new Dictionary<string, int>();

        private static int Flag(uint nid, string name) => _nodeFlags.TryGetValue(nid + "." + name, out var v) ? v : 0;

        private static bool SetFlag(uint nid, string name, int value)
        {
            if (nid != 0 && Engine.Node(nid) == null) return false;
            _nodeFlags[nid + "." + name] = value;
            return true;
        }

        private static bool Loaded => Engine.Project != null;

        #region Log
        public static void NLogE(string msg) => Engine.Log(3, msg);
        public static void NLogW(string msg) => Engine.Log(4, msg);
        public static void NLogN(string msg) => Engine.Log(5, msg);
        public static void NLogI(string msg) => Engine.Log(6, msg);
        public static void NLogV(string msg) => Engine.Log(7, msg);

        public static string GetLogFileName() => Engine.LogFile;

        public static bool NVWFLoadDLL(string logFile, string title, string version, string product, int logLevel)
        {
            Engine.LogFile = logFile;
            if (Engine.Status == NveStatus.None) Engine.Status = NveStatus.Closed;
            Engine.Log(6, $"{product} {title} {version} started");
            return true;
        }

        public static bool NVWFReInitLog()
        {
            try
            {
                File.WriteAllText(Engine.LogFile, string.Empty);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
        #endregion

        #region Status and run control
        public static NveStatus GetNveStatus() => Engine.Status;
        public static void SetNveStatus(NveStatus status) => Engine.Status = status;
        public static NveStatus GetAtStatus() => Engine.AtStatus;
        public static void SetAtStatus(NveStatus status) => Engine.AtStatus = status;

        /// <summary>
        /// A hung simulation is a model or CE process left over that no longer answers.
        /// </summary>
        public static bool SimulationHung() => Process.GetProcessesByName("CE").Any(p => !p.Responding);

        /// <summary>
        /// nid 0 starts the whole project: every node starts and the project runs.
        /// </summary>
        public static bool StartNode(uint nid)
        {
            if (!Loaded || Engine.Status == NveStatus.Loading) return false;
            var nodes = nid == 0 ? Engine.Nodes.ToList() : Engine.Nodes.Where(n => n.Nid == nid).ToList();
            if (nodes.Count == 0) return false;
            if (nid == 0)
            {
                Engine.Status = NveStatus.Loading;
                Engine.ModelTime = 0;
            }
            foreach (var n in nodes)
            {
                n.Running = true;
                Engine.Raise(CtrlMssg.MsgKeyNodeConnected, n.Nid);
            }
            Engine.Status = NveStatus.Running;
            if (nid == 0)
            {
                Engine.SetRunMode(true);
                NLogN("Project \"" + IniFile.Get(Engine.ProjectSection, "name") + "\" started");
                Engine.Raise(CtrlMssg.MsgKeyLoadComplete, 0);
            }
            return true;
        }

        public static bool RestartNode(uint nid)
        {
            var n = Engine.Node(nid);
            if (n == null || Engine.Status != NveStatus.Running) return false;
            n.LoadCfg(Engine.ProjectDir);
            n.Running = true;
            Engine.Raise(CtrlMssg.MsgCeReloadComplete, nid);
            return true;
        }

        /// <summary>
        /// nid 0 stops the project: every node shuts down and the project is loaded but off.
        /// </summary>
        public static bool SendShutdownReq(uint nid)
        {
            if (Engine.Status != NveStatus.Running) return false;
            var nodes = nid == 0 ? Engine.Nodes.ToList() : Engine.Nodes.Where(n => n.Nid == nid).ToList();
            if (nodes.Count == 0 && nid != 0) return false;
            foreach (var n in nodes)
            {
                Engine.Raise(CtrlMssg.MsgKeyNodeGracefulShutdown, n.Nid);
                n.Running = false;
                Engine.Raise(CtrlMssg.MsgKeyNodeShutdown, n.Nid);
            }
            if (nid == 0 || Engine.Nodes.All(n => !n.Running))
            {
                Engine.SetRunMode(false);
                Engine.Status = NveStatus.Off;
                NLogN("Project stopped at " + Engine.ModelTime.ToString("F3", CultureInfo.InvariantCulture) + " s");
            }
            return true;
        }

        public static bool GoToRun(uint nid)
        {
            if (Engine.Status != NveStatus.Running) return false;
            Engine.SetRunMode(true);
            foreach (var n in Engine.Nodes.ToList()) CheckBreakpoints(n);
            return true;
        }

        public static bool GoToFreeze(uint nid)
        {
            if (Engine.Status != NveStatus.Running) return false;
            Engine.SetRunMode(false);
            return true;
        }

        /// <summary>
        /// Freezes and advances model time by mSeconds.
        /// </summary>
        public static bool SingleStep(int mSeconds)
        {
            if (Engine.Status != NveStatus.Running || mSeconds <= 0) return false;
            Engine.SetRunMode(false);
            Engine.ModelTime = Engine.ModelTime + mSeconds / 1000.0;
            return true;
        }

        /// <summary>
        /// 1 while in run mode, 0 when frozen or stopped.
        /// </summary>
        public static int GetRunState() => Engine.Status == NveStatus.Running && Engine.RunMode ? 1 : 0;

        public static bool SetRunSpeed(CESpeed speed)
        {
            if (!Enum.IsDefined(typeof(CESpeed), speed)) return false;
            Engine.SetSpeed(speed);
            return true;
        }

        public static uint GetRunSpeedEnum() => (uint)Engine.Speed;

        /// <summary>
        /// Model seconds per wall second in percent while running; 0 when frozen.
        /// </summary>
        public static uint GetRealTimePct() => GetRunState() == 1 ? (uint)Math.Round(Engine.SpeedFactor(Engine.Speed) * 100) : 0;

        public static bool GetStartNodesThreadsRunning() => Engine.Status == NveStatus.Loading;

        /// <summary>
        /// The running nodes of the kinds AT scripts drive, as ATNumControlNodes counts them.
        /// </summary>
        public static int GetNumControlNodesRunning() => AtControlNodes().Count(n => n.Running);

        private static bool IsControl(EvwNodeType t) =>
            t == EvwNodeType.VWF_GAP_NODE || t == EvwNodeType.VWF_USERCONTROL_NODE || t == EvwNodeType.VWF_EGD_NODE;

        public static bool UnloadModel(uint nid)
        {
            var n = Engine.Node(nid);
            if (n == null || !n.Running) return false;
            n.Running = false;
            Engine.Raise(CtrlMssg.MsgCeUnloadComplete, nid);
            return true;
        }

        public static bool SetAutoKill(int autoKill)
        {
            Engine.AutoKill = autoKill;
            return true;
        }

        /// <summary>
        /// Obtanix models are processes named by the model setting of their node file's startup section.
        /// </summary>
        public static bool KillProjectObtanixModels()
        {
            foreach (var n in Engine.Nodes.Where(n => n.Type == EvwNodeType.VWF_OBTANIXMODEL_NODE))
            {
                var exe = Path.GetFileNameWithoutExtension(StartupSetting(n, "model"));
                if (exe.Length == 0) continue;
                foreach (var p in Process.GetProcessesByName(exe))
                {
                    try { p.Kill(); }
                    catch (Exception) { return false; }
                }
            }
            return true;
        }

        public static bool KillConflictingPrograms()
        {
            foreach (var name in new[] { "NetSimCE", "CE" })
                foreach (var p in Process.GetProcessesByName(name))
                {
                    try { p.Kill(); }
                    catch (Exception) { return false; }
                }
            return true;
        }
        #endregion

        #region Project
        /// <summary>
        /// Creates and opens an empty project; filePath without extension gets the project extension.
        /// </summary>
        public static bool CreateProject(string filePath, string name, string description)
        {
            if (!Path.HasExtension(filePath)) filePath += "." + NetsimDataConst.NVEPRJEXT;
            if (File.Exists(filePath) || Engine.Status > NveStatus.Off) return false;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            var ini = new IniFile();
            var sec = ini.Section("Project", true);
            IniFile.Set(sec, "name", name);
            IniFile.Set(sec, "description", description);
            ini.Save(filePath);
            if (!Engine.Open(filePath, out _)) return false;
            Engine.Status = NveStatus.Off;
            return true;
        }

        public static bool OpenProject(string path, ref string name, ref string description)
        {
            if (Engine.Status > NveStatus.Off) return false;
            if (!Engine.Open(path, out var error))
            {
                NLogE(error);
                return false;
            }
            _nodeFlags.Clear();
            name = IniFile.Get(Engine.ProjectSection, "name") ?? Path.GetFileNameWithoutExtension(path);
            description = IniFile.Get(Engine.ProjectSection, "description") ?? string.Empty;
            Engine.Status = NveStatus.Off;
            return true;
        }

        public static bool CloseProject(string name)
        {
            if (!Loaded) return false;
            if (Engine.Status == NveStatus.Running) SendShutdownReq(0);
            Engine.Raise(CtrlMssg.MsgKeyPrjClosing, 0, 0, name);
            Engine.Project = null;
            Engine.ProjectFile = null;
            Engine.Nodes.Clear();
            _nodeFlags.Clear();
            Engine.Status = NveStatus.Closed;
            Engine.Raise(CtrlMssg.MsgKeyPrjClosed, 0, 0, name);
            return true;
        }

        public static bool DeleteProject(string path)
        {
            if (Engine.ProjectFile != null && string.Equals(Path.GetFullPath(path), Engine.ProjectFile, StringComparison.OrdinalIgnoreCase)) return false;
            if (!File.Exists(path)) return false;
            var ini = IniFile.Load(path);
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            foreach (var s in ini.Sections.Where(s => s.Key.StartsWith("Node", StringComparison.OrdinalIgnoreCase)))
            {
                var cfg = IniFile.Get(s.Value, "configfile");
                if (!string.IsNullOrEmpty(cfg) && File.Exists(Path.Combine(dir, cfg))) File.Delete(Path.Combine(dir, cfg));
            }
            File.Delete(path);
            return true;
        }

        public static bool SaveCfgFile(uint nid)
        {
            if (!Loaded) return false;
            if (nid == 0)
            {
                foreach (var n in Engine.Nodes) Engine.SaveNode(n);
                return Engine.SaveProject();
            }
            var node = Engine.Node(nid);
            return node != null && Engine.SaveNode(node);
        }

        public static bool ReLoadCfgFile(uint nid)
        {
            var n = Engine.Node(nid);
            if (n == null) return false;
            n.LoadCfg(Engine.ProjectDir);
            return true;
        }

        public static bool SetProjectName(string name)
        {
            if (!Loaded) return false;
            IniFile.Set(Engine.ProjectSection, "name", name);
            return true;
        }

        public static bool SetProjectDescription(string description)
        {
            if (!Loaded) return false;
            IniFile.Set(Engine.ProjectSection, "description", description);
            return true;
        }

        public static GetProjectSettingType GetProjectSetting(string name, string def, string description, out string value)
        {
            value = def;
            if (!Loaded) return GetProjectSettingType.GPS_GenerateError;
            var v = IniFile.Get(Engine.ProjectSection, name);
            if (v == null)
            {
                IniFile.Set(Engine.ProjectSection, name, def);
                return GetProjectSettingType.GPS_DefaultCreated;
            }
            value = v;
            return GetProjectSettingType.GPS_ValueReturned;
        }

        public static bool UpdateProjectSetting(string name, string value)
        {
            if (!Loaded) return false;
            IniFile.Set(Engine.ProjectSection, name, value);
            return true;
        }

        /// <summary>
        /// A missing setting is created with the default, as GetProjectSetting does; false for no such node.
        /// </summary>
        public static bool GetProjectNodeSetting(uint nid, string name, string def, string description, out string value)
        {
            value = def;
            var n = Engine.Node(nid);
            if (n == null) return false;
            var v = IniFile.Get(n.PrjSettings, name);
            if (v == null) IniFile.Set(n.PrjSettings, name, def);
            else value = v;
            return true;
        }

        public static bool UpdateProjectNodeSetting(uint nid, string name, string value)
        {
            var n = Engine.Node(nid);
            if (n == null) return false;
            IniFile.Set(n.PrjSettings, name, value);
            if (string.Equals(name, "configfile", StringComparison.OrdinalIgnoreCase)) n.CfgPath = Path.Combine(Engine.ProjectDir, value);
            return true;
        }

        public static bool SetNodeDescription(uint nid, string description) => UpdateProjectNodeSetting(nid, "description", description);

        public static int GetNodeCount() => Engine.Nodes.Count;

        public static EvwNodeType GetNodeInfo(uint nid, ref VwfNodeInfo info)
        {
            var n = Engine.Node(nid);
            if (n == null) return EvwNodeType.VWF_UNKNOWN_NODE;
            info.Nid = n.Nid;
            info.NodeName = n.Name;
            info.Description = IniFile.Get(n.PrjSettings, "description") ?? string.Empty;
            info.CfgFile = n.CfgPath;
            return n.Type;
        }

        /// <summary>
        /// Adds a node to the project; startup settings go to the [startup] section of its node file.
        /// </summary>
        private static uint AddNode(EvwNodeType type, string cfgFile, string name, params string[] startup)
        {
            if (!Loaded || Engine.Nodes.Any(n => string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase))) return 0;
            var nid = (uint)Engine.Nodes.Count + 1;
            var sec = new List<KeyValuePair<string, string>>();
            IniFile.Set(sec, "nodename", name);
            IniFile.Set(sec, "nodetype", type.ToString());
            IniFile.Set(sec, "configfile", MakeRelative(Engine.ProjectDir, cfgFile ?? string.Empty));
            var node = Engine.AddNode(nid, sec);
            if (node.CfgPath.Length > 0)
            {
                // the node file records its type, so AddNodeToProject can add it to a project again
                IniFile.Set(node.Cfg.Section("Node", true), "nodetype", type.ToString());
                var s = node.Cfg.Section(NodeStartup, true);
                for (var i = 0; i + 1 < startup.Length; i += 2) IniFile.Set(s, startup[i], startup[i + 1] ?? string.Empty);
                Engine.SaveNode(node);
            }
            return nid;
        }

        private const string NodeStartup = "startup";

        private static string StartupSetting(EngineNode n, string name) => IniFile.Get(n?.Cfg.Section(NodeStartup, false), name) ?? string.Empty;

        public static uint CreateGapNode(string cfgFile, string dll, string ioXls, string name) =>
            AddNode(EvwNodeType.VWF_GAP_NODE, cfgFile, name, "control_dll", dll, "dynamic_io_file", ioXls);

        public static uint CreateUserControlNode(string cfgFile, string dll, string ioXls, string name) =>
            AddNode(EvwNodeType.VWF_USERCONTROL_NODE, cfgFile, name, "control_dll", dll, "dynamic_io_file", ioXls);

        public static uint CreateEgdControlNode(string cfgFile, string name) =>
            AddNode(EvwNodeType.VWF_EGD_NODE, cfgFile, name);

        public static uint CreateObtanixModelNode(string cfgFile, string exe, string args, string name) =>
            AddNode(EvwNodeType.VWF_OBTANIXMODEL_NODE, cfgFile, name, "model", exe, "model_args", args);

        public static uint CreateExternalModelNode(string cfgFile, string exe, string args, string name) =>
            AddNode(EvwNodeType.VWF_EXTERNALMODEL_NODE, cfgFile, name, "model", exe, "model_args", args);

        public static uint CreateEgdModelNode(string cfgFile, string egdDefinition, string args, string name) =>
            AddNode(EvwNodeType.VWF_MOKU_EGD_MODEL_NODE, cfgFile, name, "egd_definition", egdDefinition, "model_args", args);

        /// <summary>
        /// Adds a node whose type and settings come from an existing node file's [Node] section.
        /// </summary>
        public static uint AddNodeToProject(string cfgFile, string name)
        {
            if (!File.Exists(cfgFile)) return 0;
            var node = IniFile.Load(cfgFile).Section("Node", false);
            var type = IniFile.Get(node, "nodetype");
            if (!Enum.TryParse(type, true, out EvwNodeType t)) return 0;
            return AddNode(t, cfgFile, name);
        }

        public static bool RemoveNode(uint nid)
        {
            var n = Engine.Node(nid);
            if (n == null || n.Running) return false;
            Engine.Nodes.Remove(n);
            Renumber();
            return true;
        }

        private static void Renumber()
        {
            for (var i = 0; i < Engine.Nodes.Count; i++) Engine.Nodes[i].Nid = (uint)i + 1;
        }

        public static bool ChangeNodeOrder(int srcNodeID, int dstNodeID)
        {
            var src = Engine.Node((uint)srcNodeID);
            if (src == null || dstNodeID < 1 || dstNodeID > Engine.Nodes.Count) return false;
            Engine.Nodes.Remove(src);
            Engine.Nodes.Insert(dstNodeID - 1, src);
            Renumber();
            return true;
        }

        /// <summary>
        /// Each node's "instance" setting is set to its node number.
        /// </summary>
        public static bool MakeInstanceEqualNodeNum()
        {
            foreach (var n in Engine.Nodes) IniFile.Set(n.PrjSettings, "instance", n.Nid.ToString(CultureInfo.InvariantCulture));
            return true;
        }

        public static bool ReplaceConfigFile(string projectConfigFile, string nodeName, string newConfigFile)
        {
            if (!File.Exists(projectConfigFile) || !File.Exists(newConfigFile)) return false;
            var ini = IniFile.Load(projectConfigFile);
            foreach (var s in ini.Sections)
                if (string.Equals(IniFile.Get(s.Value, "nodename"), nodeName, StringComparison.OrdinalIgnoreCase))
                {
                    IniFile.Set(s.Value, "configfile", MakeRelative(Path.GetDirectoryName(Path.GetFullPath(projectConfigFile)), newConfigFile));
                    ini.Save(projectConfigFile);
                    return true;
                }
            return false;
        }

        /// <summary>
        /// Every node of the project file must have its node file.
        /// </summary>
        public static EvmReturnCodes ValidateProject(string path, ref string failedNodeName)
        {
            if (!File.Exists(path)) return EvmReturnCodes.ERRVMFAIL;
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            foreach (var s in IniFile.Load(path).Sections.Where(s => s.Key.StartsWith("Node", StringComparison.OrdinalIgnoreCase)))
            {
                var cfg = IniFile.Get(s.Value, "configfile") ?? "";
                if (!File.Exists(Path.Combine(dir, cfg)))
                {
                    failedNodeName = IniFile.Get(s.Value, "nodename");
                    return EvmReturnCodes.ERRVMCFGISMISSING;
                }
            }
            // snapshot files with the old extension ask for UpdateNsiExt
            var snaps = Path.Combine(dir, "Snapshots");
            return Directory.Exists(snaps) && Directory.GetFiles(snaps, "*.snp").Length > 0 ? EvmReturnCodes.ERRDLLREQNEWEXT : EvmReturnCodes.EVMSUCCESS;
        }

        /// <summary>
        /// Snapshot files with an old extension get the engine's .nsi one.
        /// </summary>
        public static EvmReturnCodes UpdateNsiExt(string projectConfigFile)
        {
            var dir = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(projectConfigFile)), "Snapshots");
            if (!Directory.Exists(dir)) return EvmReturnCodes.EVMSUCCESS;
            foreach (var f in Directory.GetFiles(dir, "*.snp"))
                File.Move(f, Path.ChangeExtension(f, "nsi"));
            return EvmReturnCodes.EVMSUCCESS;
        }

        public static bool CfgChanged(uint nid, CfgType type) => ReLoadCfgFile(nid);

        /// <summary>
        /// Writes a new node file for node index (its node id) and reloads it.
        /// </summary>
        public static RET_CODE UpdateNodeFile(byte[] fileInBytes, int index)
        {
            var n = Engine.Node((uint)index);
            if (n == null || fileInBytes == null || string.IsNullOrEmpty(n.CfgPath)) return RET_CODE.InvalidValue;
            File.WriteAllBytes(n.CfgPath, fileInBytes);
            n.LoadCfg(Engine.ProjectDir);
            return RET_CODE.Ok;
        }
        #endregion

        #region Node settings (node file sections)
        private static List<KeyValuePair<string, List<KeyValuePair<string, string>>>> Sections(uint nid) => Engine.Node(nid)?.Cfg.Sections;

        public static int GetNodeSectionCount(uint nid) => Sections(nid)?.Count ?? -1;

        public static bool GetNodeSectionName(uint nid, uint section, out string name)
        {
            var s = Sections(nid);
            name = s != null && section >= 1 && section <= s.Count ? s[(int)section - 1].Key : string.Empty;
            return name.Length > 0;
        }

        public static int GetNodeSettingCount(uint nid, uint section)
        {
            var s = Sections(nid);
            return s != null && section >= 1 && section <= s.Count ? s[(int)section - 1].Value.Count : -1;
        }

        public static bool GetNodeSettingName(uint nid, uint section, uint setting, out string name)
        {
            name = string.Empty;
            var s = Sections(nid);
            if (s == null || section < 1 || section > s.Count) return false;
            var list = s[(int)section - 1].Value;
            if (setting < 1 || setting > list.Count) return false;
            name = list[(int)setting - 1].Key;
            return true;
        }

        /// <summary>
        /// The setting's value; a missing setting is created with the default.
        /// </summary>
        public static string GetNodeCfgItemSettingEx(uint nid, string section, string setting, ref string def, ref string type,
            ref string descr, ref string unit, ref string min, ref string max)
        {
            var n = Engine.Node(nid);
            if (n == null) return def;
            var sec = n.Cfg.Section(section, true);
            var v = IniFile.Get(sec, setting);
            if (v != null) return v;
            IniFile.Set(sec, setting, def ?? string.Empty);
            return def;
        }

        public static bool ChangeNodeCfgSetting(uint nid, string section, string setting, string value)
        {
            var n = Engine.Node(nid);
            if (n == null) return false;
            IniFile.Set(n.Cfg.Section(section, true), setting, value);
            return true;
        }
        #endregion

        #region Variables
        private static int Count(uint nid, EnControlVar kind) =>
            Engine.Node(nid) is EngineNode n ? (n.Vars.TryGetValue(kind, out var l) ? l.Count : 0) : -1;

        private static string Value(uint nid, EnControlVar kind, int index, out int ovrd)
        {
            var v = Engine.Node(nid)?.Var(kind, index);
            ovrd = v?.Override ?? 0;
            return v?.Value ?? string.Empty;
        }

        private static bool SetValue(uint nid, EnControlVar kind, int index, string value, int ovrd)
        {
            var v = Engine.Node(nid)?.Var(kind, index);
            if (v == null) return false;
            v.Value = value;
            v.Override = ovrd;
            return true;
        }

        private static bool GetVar(uint nid, EnControlVar kind, int index, out string entry, out string value, out int ovrd)
        {
            var v = Engine.Node(nid)?.Var(kind, index);
            entry = v?.Name ?? string.Empty;
            value = v?.Value ?? string.Empty;
            ovrd = v?.Override ?? 0;
            return v != null;
        }

        public static int GetNumGapVars(uint nid) => Count(nid, EnControlVar.GAP);
        public static int GetNumIOVarsInSw(uint nid) => Count(nid, EnControlVar.SWIN);
        public static int GetNumIOVarsOutSw(uint nid) => Count(nid, EnControlVar.SWOUT);
        public static int GetNumIOVarsXrefIn(uint nid) => Count(nid, EnControlVar.XREFIN);
        public static int GetNumIOVarsXrefOut(uint nid) => Count(nid, EnControlVar.XREFOUT);

        public static bool GetGapVar(uint nid, int index, out string entry, out string value, out string type, out string access)
        {
            var v = Engine.Node(nid)?.Var(EnControlVar.GAP, index);
            entry = v?.Name ?? string.Empty;
            value = v?.Value ?? string.Empty;
            type = v?.Type ?? string.Empty;
            access = v?.Access ?? string.Empty;
            return v != null;
        }

        public static string GetGapValue(uint nid, int index) => Value(nid, EnControlVar.GAP, index, out _);

        /// <summary>
        /// Only tunable ("*" access) GAP variables take a new value.
        /// </summary>
        public static bool SetGapVarByIndex(uint nid, int index, string value)
        {
            var v = Engine.Node(nid)?.Var(EnControlVar.GAP, index);
            if (v == null || v.Access != "*") return false;
            v.Value = value;
            CheckBreakpoints(Engine.Node(nid));
            return true;
        }

        public static bool GetGapInSw(uint nid, int index, out string entry, out string value, out int ovrd, out string extra)
        {
            extra = Engine.Node(nid)?.Var(EnControlVar.SWIN, index)?.Extra ?? string.Empty;
            return GetVar(nid, EnControlVar.SWIN, index, out entry, out value, out ovrd);
        }

        public static bool GetGapOutSw(uint nid, int index, out string entry, out string value, out int ovrd, out string extra)
        {
            extra = Engine.Node(nid)?.Var(EnControlVar.SWOUT, index)?.Extra ?? string.Empty;
            return GetVar(nid, EnControlVar.SWOUT, index, out entry, out value, out ovrd);
        }

        public static bool GetGapXrefIn(uint nid, int index, out string entry, out string value, out int ovrd) =>
            GetVar(nid, EnControlVar.XREFIN, index, out entry, out value, out ovrd);

        public static bool GetGapXrefOut(uint nid, int index, out string entry, out string value, out int ovrd) =>
            GetVar(nid, EnControlVar.XREFOUT, index, out entry, out value, out ovrd);

        public static string GetGapInSwValue(uint nid, int index, out int ovrd) => Value(nid, EnControlVar.SWIN, index, out ovrd);
        public static string GetGapOutSwValue(uint nid, int index, out int ovrd) => Value(nid, EnControlVar.SWOUT, index, out ovrd);
        public static string GetGapXrefInValue(uint nid, int index, out int ovrd) => Value(nid, EnControlVar.XREFIN, index, out ovrd);
        public static string GetGapXrefOutValue(uint nid, int index, out int ovrd) => Value(nid, EnControlVar.XREFOUT, index, out ovrd);

        public static bool SetGapInSwByIndex(uint nid, int index, string value, int ovrd) => SetValue(nid, EnControlVar.SWIN, index, value, ovrd);
        public static bool SetGapOutSwByIndex(uint nid, int index, string value, int ovrd) => SetValue(nid, EnControlVar.SWOUT, index, value, ovrd);
        public static bool SetGapXrefInByIndex(uint nid, int index, string value, int ovrd) => SetValue(nid, EnControlVar.XREFIN, index, value, ovrd);
        public static bool SetGapXrefOutByIndex(uint nid, int index, string value, int ovrd) => SetValue(nid, EnControlVar.XREFOUT, index, value, ovrd);

        private static readonly EnControlVar[] IoKinds = { EnControlVar.SWIN, EnControlVar.SWOUT, EnControlVar.XREFIN, EnControlVar.XREFOUT };

        /// <summary>
        /// The switches ioType names on node nid (0: every node): "SWIN", "SWOUT", "XREFIN", "XREFOUT",
        /// nVe's "INSW", "OUTSW", "XREFINSW", "XREFOUTSW", or "ALL"; null for an unknown node or type.
        /// </summary>
        private static List<EngineVar> IoSwitches(uint nid, string ioType)
        {
            var nodes = Engine.Nodes.Where(n => nid == 0 || n.Nid == nid).ToList();
            var type = (ioType ?? string.Empty).ToUpperInvariant();
            var kinds = type == "ALL" ? IoKinds : IoKinds.Where(k => type == k.ToString() ||
                type == (k == EnControlVar.SWIN ? "INSW" : k == EnControlVar.SWOUT ? "OUTSW" : k + "SW")).ToArray();
            if (nodes.Count == 0 || kinds.Length == 0) return null;
            return nodes.SelectMany(n => kinds.SelectMany(k => n.Vars[k])).ToList();
        }

        /// <summary>
        /// Overrides (freezes) every switch of ioType at its value.
        /// </summary>
        public static bool FreezeAllIoSwitches(uint nid, string ioType)
        {
            var list = IoSwitches(nid, ioType);
            if (list == null) return false;
            foreach (var v in list) v.Override = 1;
            return true;
        }

        public static bool ClearAllIoSwitches(uint nid, string ioType)
        {
            var list = IoSwitches(nid, ioType);
            if (list == null) return false;
            foreach (var v in list) v.Override = 0;
            return true;
        }

        public static bool ClearAllModbusOverrides(uint nid) => ClearAllIoSwitches(nid, "SWIN") & ClearAllIoSwitches(nid, "SWOUT");
        #endregion

        #region Snapshots
        public static bool SaveSnapshot(string name, bool bT0 = false) => Engine.Status == NveStatus.Running && Engine.SaveSnapshot(name, bT0);

        /// <summary>
        /// time below 0 keeps the snapshot's own model time.
        /// </summary>
        public static bool LoadSnapshot(string name, bool includeSwitches = true, double time = -1) =>
            Engine.Status == NveStatus.Running && Engine.LoadSnapshot(name, includeSwitches, time);

        private const string BtfName = "BackToTheFuture";

        /// <summary>
        /// While on, a snapshot of the current state is kept to return to.
        /// </summary>
        public static bool BackToTheFuture(bool on) => !on || SaveSnapshot(BtfName);

        public static bool QuickSnap() => SaveSnapshot("QuickSnap");

        public static bool DeleteAllSnapshotFiles()
        {
            if (!Loaded) return false;
            var dir = Path.Combine(Engine.ProjectDir, "Snapshots");
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir, "*.nsi")) File.Delete(f);
            return true;
        }

        /// <summary>
        /// Loads name=value lines of a file into the node's variables (tuning constants / digital IO).
        /// </summary>
        private static bool LoadValues(uint nid, string filename, params EnControlVar[] kinds)
        {
            var n = Engine.Node(nid);
            if (n == null || !File.Exists(filename)) return false;
            foreach (var line in File.ReadAllLines(filename))
            {
                var eq = line.IndexOf('=');
                if (eq < 0) continue;
                var name = line.Substring(0, eq).Trim();
                foreach (var k in kinds)
                    foreach (var v in n.Vars[k].Where(v => v.Name == name)) v.Value = line.Substring(eq + 1).Trim();
            }
            return true;
        }

        public static bool LoadTc(uint nid, string filename) => LoadValues(nid, filename, EnControlVar.GAP);
        /// <summary>
        /// An .xlsx file is the node's I/O spreadsheet (dynamic I/O), others name=value lines.
        /// </summary>
        public static bool LoadDIO(uint nid, string filename) =>
            string.Equals(Path.GetExtension(filename), ".xlsx", StringComparison.OrdinalIgnoreCase)
                ? LoadDynamicIo(nid, filename) : LoadValues(nid, filename, EnControlVar.SWIN, EnControlVar.SWOUT);

        /// <summary>
        /// The node's EE (saved tunables) file beside its node file.
        /// </summary>
        private static string EePath(EngineNode n) => Path.ChangeExtension(n.CfgPath, "ee");

        public static bool SaveEE(uint nid)
        {
            var n = Engine.Node(nid);
            if (n == null || string.IsNullOrEmpty(n.CfgPath)) return false;
            File.WriteAllLines(EePath(n), n.Vars[EnControlVar.GAP].Where(v => v.Access == "*").Select(v => v.Name + "=" + v.Value));
            return true;
        }

        public static bool DeleteEE(uint nid)
        {
            var n = Engine.Node(nid);
            if (n == null || string.IsNullOrEmpty(n.CfgPath) || !File.Exists(EePath(n))) return false;
            File.Delete(EePath(n));
            return true;
        }
        #endregion

        #region Data logs
        /// <summary>
        /// The node's datalog_path setting, else DataLogs\node name under the project folder.
        /// </summary>
        public static string GetDataLogPath(uint nid)
        {
            var n = Engine.Node(nid);
            if (n == null) return string.Empty;
            var p = IniFile.Get(n.PrjSettings, "datalog_path");
            return string.IsNullOrEmpty(p) ? Path.Combine(Engine.ProjectDir, "DataLogs", n.Name) : p;
        }

        public const string DataLogHeader = "Obtanix Binary Datalog File";

        /// <summary>
        /// Start writes the header to the log file, then a record each period (1 / the log settings'
        /// rate in Hz, 5 by default) of model time: "time=" and a line for each enabled log point,
        /// "name=value" (the name without its category with no-category, the comment with
        /// comment-only, the value alone with no-field-name; time from the start with time-zero).
        /// Stop writes the records up to now.
        /// </summary>
        public static bool DataLogCmd(uint nid, bool start, string logfile)
        {
            var n = Engine.Node(nid);
            if (n == null) return false;
            if (start)
            {
                var path = Path.IsPathRooted(logfile) ? logfile : Path.Combine(GetDataLogPath(nid), logfile);
                if (Path.GetExtension(path).Length == 0) path += ".log";
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, DataLogHeader + Environment.NewLine);
                var s = Record(nid, "LogSettings", 1) ?? new string[0];
                bool On(int i) => s.Length > i && s[i] == "1";
                var hz = s.Length > 5 && double.TryParse(s[5], NumberStyles.Float, CultureInfo.InvariantCulture, out var r) && r > 0 ? r : 5;
                var now = Engine.ModelTime;
                n.DataLog = new DataLog
                {
                    File = path, Node = n, Zero = now, Start = now, Period = 1 / hz, TimeZero = On(1), NoField = On(4),
                    Points = (n.Cfg.Section("LogPoints", false) ?? new List<KeyValuePair<string, string>>()).Select(kv => kv.Value.Split('|'))
                        .Where(p => p.Length >= 3 && p[1].Contains("TRUE"))
                        .Select(p => new[] { p[0], On(3) ? p[2] : On(2) ? p[0].Substring(p[0].IndexOf('.') + 1) : p[0] }).ToList(),
                };
                n.DataLog.Write(now);
                return true;
            }
            if (n.DataLog == null) return false;
            Engine.WriteDataLogs();
            n.DataLog = null;
            return true;
        }

        public static int GetDataLogState(uint nid) => Engine.Node(nid)?.DataLog != null ? 1 : 0;

        /// <summary>
        /// Converts a data log to comma separated text beside it (.otd from .tmd, .csv from .otd).
        /// </summary>
        public static bool DataLogConvertCmd(bool toOtd, string fileName)
        {
            if (!File.Exists(fileName)) return false;
            var lines = File.ReadAllLines(fileName).Where(l => l != DataLogHeader).Select(l => l.Replace('=', ','));
            File.WriteAllLines(Path.ChangeExtension(fileName, toOtd ? "otd" : "csv"), lines);
            return true;
        }

        public static byte[] RetrieveDataLog(string path) => File.Exists(path) ? File.ReadAllBytes(path) : null;

        public static bool DeleteDlogs(uint nid)
        {
            var dir = GetDataLogPath(nid);
            if (dir.Length == 0) return false;
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir, "*.log", SearchOption.AllDirectories)) File.Delete(f);
            return true;
        }

        public static bool DeleteAllDlogsCommand() => Engine.Nodes.Aggregate(Loaded, (ok, n) => DeleteDlogs(n.Nid) && ok);
        #endregion

        #region Communications
        public static bool StartAtComs() => SetFlag(0, "at", 1);
        public static bool StopAtComs() => SetFlag(0, "at", 0);
        public static bool AutoStartATComms(bool on) => SetFlag(0, "at", on ? 1 : 0);
        public static bool StartAllComs(uint nid) => SetFlag(nid, "modbus", 1) && SetFlag(nid, "servlink", 1) && SetFlag(nid, "opcua", 1);
        public static bool StopAllComs(uint nid) => SetFlag(nid, "modbus", 0) && SetFlag(nid, "servlink", 0) && SetFlag(nid, "opcua", 0);
        public static bool StartCommsAllNodes() => Engine.Nodes.Aggregate(Loaded, (ok, n) => StartAllComs(n.Nid) && ok);
        public static bool StopCommsAllNodes() => Engine.Nodes.Aggregate(Loaded, (ok, n) => StopAllComs(n.Nid) && ok);
        public static bool StartModBusComs(uint nid, string port) => SetFlag(nid, "modbus", 1) && SetFlag(nid, "modbus." + port, 1);
        public static bool StopModBusComs(uint nid, string port) => SetFlag(nid, "modbus." + port, 0);
        public static bool StartServLinkComs(uint nid) => SetFlag(nid, "servlink", 1);
        public static bool StopSrvLinkComs(uint nid) => SetFlag(nid, "servlink", 0);
        public static bool StartOpcUaComs(uint nid) => SetFlag(nid, "opcua", 1);
        public static bool StopOpcUaComs(uint nid) => SetFlag(nid, "opcua", 0);
        public static bool RestartEgdPort(uint nid, string port) => SetFlag(nid, "egd." + port, 1);

        public static int ATCommsRunning(uint cid) => Flag(0, "at");
        public static int ATRunMode(uint cid) => int.TryParse(StartupSetting(Engine.Node(cid), "at_run_mode"), out var m) ? m : (int)VWF_Common.ATRunMode.AT_LEGACY;
        public static int AllEnabledModbusOn(uint cid) => Flag(cid, "modbus");
        public static int AllEnabledModbusOff(uint cid) => 1 - Flag(cid, "modbus");
        public static int ServlinkOn(uint cid) => Flag(cid, "servlink");
        public static int EnabledServlinkOn(uint cid) => Flag(cid, "servlink");
        public static int OpcUaOn(uint cid) => Flag(cid, "opcua");
        public static int EnabledOpcUaOn(uint cid) => Flag(cid, "opcua");
        public static int GetModbusStatus(uint cid, int nIndex) => Flag(cid, "modbus");

        public static bool EnterOverrideRangesMode(uint nid) => SetFlag(nid, "ovrdranges", 1);
        public static bool ExitOverrideRangesMode(uint nid) => SetFlag(nid, "ovrdranges", 0);
        public static int GetOverrideRangesMode(uint cid) => Flag(cid, "ovrdranges");
        public static bool EnterSerialAnalyzerMode(uint nid) => SetFlag(nid, "serial", 1);
        public static bool ExitSerialAnalyzerMode(uint nid) => SetFlag(nid, "serial", 0);
        public static int GetSerialAnalyzerState(uint cid) => Flag(cid, "serial");
        public static bool ShowServer(uint nid) => SetFlag(nid, "shown", 1);
        public static bool HideServer(uint nid) => SetFlag(nid, "shown", 0);

        /// <summary>
        /// 1 while the node's dll is loaded: from start until UnloadDll.
        /// </summary>
        public static int GetDllLoadStatus(uint cid) => Engine.Node(cid)?.Running == true && Flag(cid, "dllunloaded") == 0 ? 1 : 0;
        public static bool UnloadDll(uint nid) => SetDllLoaded(nid, false);
        public static bool ReloadDll(uint nid) => SetDllLoaded(nid, true);

        /// <summary>
        /// A running node's dll state changes and the node reports its new state (MsgStateChange).
        /// </summary>
        private static bool SetDllLoaded(uint nid, bool loaded)
        {
            if (Engine.Node(nid)?.Running != true) return false;
            SetFlag(nid, "dllunloaded", loaded ? 0 : 1);
            Engine.Raise(CtrlMssg.MsgStateChange, nid);
            return true;
        }

        public static bool GetAtInfo(out uint port, out string ip)
        {
            uint.TryParse(IniFile.Get(Engine.ProjectSection, "at_port"), out port);
            ip = IniFile.Get(Engine.ProjectSection, "at_ip") ?? string.Empty;
            return Loaded;
        }

        public static bool SetAtInfo(int port, string ip) =>
            UpdateProjectSetting("at_port", port.ToString(CultureInfo.InvariantCulture)) && UpdateProjectSetting("at_ip", ip);

        /// <summary>
        /// Readings of a control node, kept in its node file's [Diagnostics] section.
        /// </summary>
        private static string Diag(uint cid, string name) => IniFile.Get(Engine.Node(cid)?.Cfg.Section("Diagnostics", false), name);

        private static bool DiagDouble(uint cid, string name, out double value) =>
            double.TryParse(Diag(cid, name), NumberStyles.Float, CultureInfo.InvariantCulture, out value);

        private static int DiagInt(uint cid, string name) => int.TryParse(Diag(cid, name), out var v) ? v : 0;

        public static bool GetPlatformName(uint cid, out string value) => (value = Diag(cid, "platform") ?? string.Empty).Length > 0;
        public static bool GetCoderVersion(uint cid, out string value) => (value = Diag(cid, "coder_version") ?? string.Empty).Length > 0;
        public static bool GetLongestPIDWait(uint cid, out double value) => DiagDouble(cid, "longest_pid_wait", out value);
        public static bool GetThisPIDWait(uint cid, out double value) => DiagDouble(cid, "this_pid_wait", out value);
        public static bool GetLastPIDWait(uint cid, out double value) => DiagDouble(cid, "last_pid_wait", out value);

        public static bool ResetLongestPid(uint nid) => ChangeNodeCfgSetting(nid, "Diagnostics", "longest_pid_wait", "0");

        public static Collection<TaskItem> GetAtTasks(uint cid) =>
            new Collection<TaskItem>((Engine.Node(cid)?.Cfg.Section("AtTasks", false) ?? new List<KeyValuePair<string, string>>())
                .Select(kv => new TaskItem { Name = kv.Key, Value = kv.Value }).ToList());

        private static string MrName(char kind, uint slot) => "MR_" + kind + slot;

        public static bool GetMR_R(uint cid, uint slot, out string value) => (value = Diag(cid, MrName('R', slot))) != null;
        public static bool GetMR_I(uint cid, uint slot, out string value) => (value = Diag(cid, MrName('I', slot))) != null;
        public static bool GetMR_B(uint cid, uint slot, out string value) => (value = Diag(cid, MrName('B', slot))) != null;

        /// <summary>
        /// Requests mode index (0 to num_mr_r/i/b - 1) for the slot: the slot takes it.
        /// </summary>
        public static bool SetMrReq(uint cid, int index, char kind, uint slot) =>
            index >= 0 && index < DiagInt(cid, "num_mr_" + char.ToLowerInvariant(kind)) &&
            ChangeNodeCfgSetting(cid, "Diagnostics", MrName(kind, slot), index.ToString(CultureInfo.InvariantCulture));

        public static int GetNumMrR(uint cid) => DiagInt(cid, "num_mr_r");
        public static int GetNumMrI(uint cid) => DiagInt(cid, "num_mr_i");
        public static int GetNumMrB(uint cid) => DiagInt(cid, "num_mr_b");
        public static int GetNumForcableAnalogs(uint cid, int nIndex) => DiagInt(cid, "modbus" + nIndex + "_analogs");
        public static int GetNumForcableBooleans(uint cid, int nIndex) => DiagInt(cid, "modbus" + nIndex + "_booleans");
        public static int GetForcableAnalogsOffset(uint cid, int nIndex) => DiagInt(cid, "modbus" + nIndex + "_analogs_offset");
        public static int GetForcableBooleansOffset(uint cid, int nIndex) => DiagInt(cid, "modbus" + nIndex + "_booleans_offset");

        public static string GetResolvedIP(uint cid, int nIndex) => GetIpAddr(cid, (uint)nIndex + 1, out var ip) ? ip : string.Empty;

        /// <summary>
        /// The node's communication channels: the port names of its port settings (section
        /// portset.cfg, settings portname<n>), each once.
        /// </summary>
        private static List<string> CommNames(uint nid) =>
            (Engine.Node(nid)?.Cfg.Section("portset.cfg", false) ?? new List<KeyValuePair<string, string>>())
            .Where(kv => kv.Key.StartsWith("portname", StringComparison.OrdinalIgnoreCase) && kv.Value.Length > 0)
            .Select(kv => kv.Value).Distinct().ToList();

        public static uint GetNumCommsNames(uint nid) => (uint)CommNames(nid).Count;

        public static bool GetCommName(uint nid, uint index, ref string name)
        {
            var ports = CommNames(nid);
            if (index >= ports.Count) return false;
            name = ports[(int)index];
            return true;
        }
        #endregion

        #region IP addresses
        private static readonly List<string> _availableIps = new List<string>();

        /// <summary>
        /// The IPv4 addresses of this machine.
        /// </summary>
        public static void InitAvailableIps()
        {
            _availableIps.Clear();
            foreach (var ni in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                foreach (var a in ni.GetIPProperties().UnicastAddresses)
                    if (a.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) _availableIps.Add(a.Address.ToString());
        }

        public static bool GetIp(int index, out string ip)
        {
            ip = index >= 0 && index < _availableIps.Count ? _availableIps[index] : string.Empty;
            return ip.Length > 0;
        }

        /// <summary>
        /// A node has num_ips slots, numbered from 1 (a control node 1 by default).
        /// </summary>
        public static int GetNumIpsSupported(uint nid)
        {
            var n = Engine.Node(nid);
            if (n == null) return 0;
            return int.TryParse(IniFile.Get(n.PrjSettings, "num_ips"), out var num) ? num : IsControl(n.Type) ? 1 : 0;
        }

        public static bool GetIpAddr(uint nid, uint index, out string ip)
        {
            ip = IniFile.Get(Engine.Node(nid)?.PrjSettings, "ip" + index) ?? string.Empty;
            return Engine.Node(nid) != null && index >= 1 && index <= GetNumIpsSupported(nid);
        }

        public static bool SetIpAddr(uint nid, int index, string ip) =>
            index >= 1 && index <= GetNumIpsSupported(nid) && UpdateProjectNodeSetting(nid, "ip" + index, ip);

        public static bool AreAllIpsValid()
        {
            InitAvailableIps();
            return Engine.Nodes.All(n => Enumerable.Range(1, GetNumIpsSupported(n.Nid))
                .All(i => !GetIpAddr(n.Nid, (uint)i, out var ip) || ip.Length == 0 || _availableIps.Contains(ip)));
        }
        #endregion

        #region EGD
        private static List<KeyValuePair<string, string>> Egd(uint nid, string section) =>
            Engine.Node(nid)?.Cfg.Section(section, false) ?? new List<KeyValuePair<string, string>>();

        private static string EgdSetting(uint nid, string name) => IniFile.Get(Egd(nid, "EGD"), name) ?? string.Empty;

        private static int EgdInt(uint nid, string name) => int.TryParse(EgdSetting(nid, name), out var v) ? v : 0;

        /// <summary>
        /// The node's EGD definition file must exist.
        /// </summary>
        public static bool ReadEgdDefinition(uint nid)
        {
            var def = StartupSetting(Engine.Node(nid), "egd_definition");
            return def.Length > 0 && File.Exists(Path.Combine(Engine.ProjectDir, def));
        }

        public static bool GetEgdProducer(uint nid, int index, out string desc, out string varType) => EgdVar(nid, "Producers", index, out desc, out varType);
        public static bool GetEgdConsumer(uint nid, int index, out string desc, out string varType) => EgdVar(nid, "Consumers", index, out desc, out varType);

        private static bool EgdVar(uint nid, string section, int index, out string desc, out string varType)
        {
            var list = Egd(nid, section);
            desc = index >= 0 && index < list.Count ? list[index].Key : string.Empty;
            varType = index >= 0 && index < list.Count ? list[index].Value.Split(',').Skip(1).FirstOrDefault() ?? "REAL" : string.Empty;
            return desc.Length > 0;
        }

        public static string GetEgdProducerValue(uint nid, int index, out string varType) => EgdValue(nid, "Producers", index, out varType);
        public static string GetEgdConsumerValue(uint nid, int index, out string varType) => EgdValue(nid, "Consumers", index, out varType);

        /// <summary>
        /// index counts from 0, as GetEgdProducer / GetEgdConsumer do.
        /// </summary>
        private static string EgdValue(uint nid, string section, int index, out string varType)
        {
            var list = Egd(nid, section);
            var parts = index >= 0 && index < list.Count ? list[index].Value.Split(',') : new[] { string.Empty };
            varType = parts.Length > 1 ? parts[1] : "REAL";
            return parts[0];
        }

        public static void GetEgdModelInfo(uint nid, out string modelName, out int egdPort, out int producerMulticastTTL,
            out int numProducerVars, out int numConsumerVars, out int usePIDforConsumerSequenceNumber, out int consumerTimeoutMS,
            out int egdSetting, out bool altConsumerIP)
        {
            modelName = Engine.Node(nid)?.Name ?? string.Empty;
            egdPort = EgdInt(nid, "port");
            producerMulticastTTL = EgdInt(nid, "multicast_ttl");
            numProducerVars = Egd(nid, "Producers").Count;
            numConsumerVars = Egd(nid, "Consumers").Count;
            usePIDforConsumerSequenceNumber = EgdInt(nid, "use_pid_sequence");
            consumerTimeoutMS = EgdInt(nid, "consumer_timeout_ms");
            egdSetting = EgdInt(nid, "setting");
            altConsumerIP = EgdSetting(nid, "alt_consumer_ip").Length > 0;
        }

        public static void GetEgdControlInfo(uint nid, out string modelName, out int egdPort, out int producerMulticastTTL,
            out int usePIDforConsumerSequenceNumber, out bool altConsumerIP)
        {
            GetEgdModelInfo(nid, out modelName, out egdPort, out producerMulticastTTL, out _, out _, out usePIDforConsumerSequenceNumber,
                out _, out _, out altConsumerIP);
        }

        public static bool GetEgdStatus(uint nid, out string activeDefinitionFile, out bool defBoxesPresent, out string consumerIP,
            out bool consumerReceivedPacket, out string consumerPacketTime, out string consumerPacketErrors, out int producerCounter)
        {
            var n = Engine.Node(nid);
            activeDefinitionFile = StartupSetting(n, "egd_definition");
            defBoxesPresent = ReadEgdDefinition(nid);
            consumerIP = EgdSetting(nid, "alt_consumer_ip");
            // nothing is received or produced without a network peer
            consumerReceivedPacket = false;
            consumerPacketTime = string.Empty;
            consumerPacketErrors = string.Empty;
            producerCounter = 0;
            return n != null;
        }
        #endregion

        #region Licence (the stand-in never grants one)
        private const string NoLicence = "No licence: the engine stand-in has no licence server and grants no licence.";

        /// <summary>
        /// The licence level: always LicenseLevel.None.
        /// </summary>
        public static int VWFVerifyLicense(ref bool needsRefresh, out string status, out string error)
        {
            needsRefresh = false;
            status = NoLicence;
            error = NoLicence;
            return (int)LicenseLevel.None;
        }

        /// <summary>
        /// Refuses: no licence is created, the level stays None.
        /// </summary>
        public static int VWFCreateLicense(IntPtr owner, ref bool error, out string errorString, out string typeSelected, bool trial)
        {
            error = true;
            errorString = NoLicence;
            typeSelected = string.Empty;
            return (int)LicenseLevel.None;
        }

        public static bool VWFKillLicense(out string result)
        {
            result = NoLicence;
            return false;
        }
        #endregion
    }
}
