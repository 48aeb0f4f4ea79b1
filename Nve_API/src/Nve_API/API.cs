/*
 * Wraps a native simulation runtime behind methods that return RET_CODE values. Most commands read
 * the runtime status from NativeMethodAccessors first; when the status is wrong they log an error
 * line and return a code, and otherwise they forward to the native call. Initialize creates the
 * node and config data services and starts a 250 ms dispatcher timer. Each tick re-reads the
 * native log file and queues new lines in LogMessages, which GetLogValue drains one parsed line at
 * a time under messageLogLock. OpenProject stores the project path that GetATFiles and RunATFile
 * later read. Node callbacks are registered once the node data service starts without error; they
 * track connected node ids and pass AT script data and responses to the script runner.
 */
using nVe.DataServices;
using nVe.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Windows.Threading;
using VWF;
using VWF.AT;
using VWF.AT.Config;
using static VWF.VWF;
using VWF.VWF_Common;
using VWF_Common = VWF.VWF_Common;

namespace Nve_API
{
    using VWF.VWF_Model;

    /// <summary>
    /// Instance members hold the log queue, timer, data services, project path and name, and
    /// connected node ids. Most commands are static and act only on native state. PublicAPI keeps
    /// one shared instance, so this state is shared by every caller of PublicAPI.
    /// </summary>
    internal class API
    {
        #region Members
        /// <summary>
        /// Set only by a successful OpenProject and stays empty until then. CloseProject passes
        /// this name to the native close.
        /// </summary>
        public string ProjectName { get; private set; } = string.Empty;

        /// <summary>
        /// Log levels valued 0 to 7, from none through verbose, plus 999 as undefined.
        /// ParseLogString starts every line at nLOG_VERBOSE (7) and keeps that value when a line
        /// carries no level digit.
        /// </summary>
        private enum EnLogLevel
        {
            nLOG_NONE,
            nLOG_ALERT,
            nLOG_CRITICAL,
            nLOG_ERROR,
            nLOG_WARNING,
            nLOG_NOTICE,
            nLOG_INFO,
            nLOG_VERBOSE,
            nLOG_UNDEF = 999
        }

        /// <summary>
        /// Guards LogMessages while UpdateLogItemsFromFile appends to it and GetLogValue removes
        /// from it.
        /// </summary>
        private readonly object messageLogLock = new object();
        /// <summary>
        /// Node ids reported by the connected callback, each stored once. A repeated id only
        /// produces a notice log line.
        /// </summary>
        private readonly List<uint> _connectedNodes = new List<uint>();
        /// <summary>
        /// Queue cap. Appends stop once more than 1000 lines are held, so the list reaches at most
        /// 1001 entries, which is exactly what makes GetLogValue return its warning line.
        /// </summary>
        private const int MAX_MESSAGES = 1000;
        private List<string> LogMessages { get; set; }
        private DispatcherTimer FormUpdateTimer { get; set; }
        private string LogFile { get; set; }
        /// <summary>
        /// Number of lines the log file had at the last refresh. UpdateLogItemsFromFile queues only
        /// lines numbered above this value.
        /// </summary>
        private int LogLineCount { get; set; }
        /// <summary>
        /// Full project path from the last OpenProject. GetATFiles uses its directory as the base
        /// for AT script paths.
        /// </summary>
        private string ProjectNameWithPath { get; set; }

        private NodeDataService NDS { get; set; }
        private ConfigDataService CDS { get; set; }
        #endregion
        /// <summary>
        /// Looks the status up in ProjectStatus.StatusDictionary and returns whatever string the
        /// lookup produced.
        /// </summary>
        internal static string GetProjectStatusString(VWF.NveStatus status)
        {
            string stringValue = "";
            ProjectStatus.StatusDictionary.TryGetValue(status, out stringValue);
            return stringValue;
        }

        /// <summary>
        /// Maps each known code to a fixed user-facing sentence. The commands below also reuse
        /// these sentences as their error log text.
        /// </summary>
        internal static string GetReturnCodeString(VWF.RET_CODE retCode)
        {
            string status;
            switch (retCode)
            {
                case VWF.RET_CODE.Ok:
                    status = "OK";
                    break;
                case VWF.RET_CODE.NotOnLoadOrRunOrExitMode:
                    status = "Not valid when the project is loading, running or stopping";
                    break;
                case VWF.RET_CODE.NotOnLoadMode:
                    status = "Not valid when the project is loading";
                    break;
                case VWF.RET_CODE.NotOnExitMode:
                    status = "Not valid when the project is stopping";
                    break;
                case VWF.RET_CODE.NotOnRunMode:
                    status = "Not valid when the project is loaded";
                    break;
                case VWF.RET_CODE.StatusNotInit:
                    status = "Not valid before Initialize() is called";
                    break;
                case VWF.RET_CODE.StatusNotClosed:
                    status = "Not valid when already initialized";
                    break;
                case VWF.RET_CODE.MissingArgument:
                    status = "Parameter for the command is missing";
                    break;
                case VWF.RET_CODE.InvalidValue:
                    status = "Invalid value for the parameter";
                    break;
                case VWF.RET_CODE.NotInitailized:
                    status = "Not valid when a project is not loaded";
                    break;
                case VWF.RET_CODE.NotOpen:
                    status = "Not valid when a project is not open";
                    break;
                case VWF.RET_CODE.ErrOldNetsimExists:
                    status = "You must close all instances of NetSim to use this API";
                    break;
                case VWF.RET_CODE.ErrOldCeExists:
                    status = "You must close all instances of ce.exe to use this API";
                    break;
                case VWF.RET_CODE.ErrCeHung:
                    status = "A simulation is hung. Go to Task Manager and kill the model and ce.exes";
                    break;
                case VWF.RET_CODE.Fail:
                    status = "Not successful";
                    break;
                case VWF.RET_CODE.NotRunning:
                    status = "Project is open but not running";
                    break;
                case VWF.RET_CODE.InvalidProjectIndex:
                    status = "Invalid Project Index";
                    break;
                // Any code not listed above, including ones added to RET_CODE later, is reported
                // as the generic "Error".
                default:
                    status = "Error";
                    break;
            }
            return status;
        }

        /// <summary>
        /// Checks run in order and the first match wins. A process with the first name gives
        /// ErrOldNetsimExists, then the second name gives ErrOldCeExists, then the native hung
        /// check gives ErrCeHung. Only when none apply is Ok returned, which lets Initialize go on.
        /// </summary>
        private static VWF.RET_CODE SimulationRunning()
        {
            if (Process.GetProcessesByName("NetSimCE").Length > 0)
            {
                return VWF.RET_CODE.ErrOldNetsimExists;
            }
            else if (Process.GetProcessesByName("CE").Length > 0)
            {
                return VWF.RET_CODE.ErrOldCeExists;
            }
            else if (SimulationHung())
                return RET_CODE.ErrCeHung;
            return VWF.RET_CODE.Ok;
        }

        internal static void ReInit()
        {

        }
        /// <summary>
        /// Allocates a fresh LogMessages list even when the process check fails. This keeps
        /// GetLogValue working after a failed start, because it then finds an empty queue.
        /// </summary>
        internal VWF.RET_CODE Initialize()
        {
            LogMessages = new List<string>();
            RET_CODE retCode = SimulationRunning();

            if (retCode == RET_CODE.Ok)
            {
                VWF.VWF.UpdateFrequency = 100;
                LogFile = NativeMethodAccessors.GetLogFileName();
                // Starts the 250 ms log refresh. The log file name must be set on the line above
                // first, because each tick opens LogFile.
                InitLogRefreshTimer(250);
                NDS = new NodeDataService();
                // The callback writes the captured retCode. The value returned below includes that
                // write only if the callback has already run by the time Initialize returns. Node
                // callbacks are registered only when no error is reported.
                NDS.InitNodeDataService(
                        (error) =>
                        {
                            if (error != null)
                            {
                                NativeMethodAccessors.NLogE(error.Message);
                                retCode = RET_CODE.Fail;
                            }
                            else
                            {
                                MonitorConnectedNodes();
                            }
                        });
                CDS = new ConfigDataService();
            }
            // Pumps pending window messages before returning to the caller; OpenProject and
            // SaveSnapshot do the same.
            Application.DoEvents();
            return retCode;
        }

        /// <summary>
        /// projectName and projectDescription are passed in by ref. They receive the opened
        /// project's name and description when the config service returns a project, and keep their
        /// input values otherwise.
        /// </summary>
        internal RET_CODE OpenProject(string projectWithPath, ref string projectName, ref string projectDescription)
        {
            // Runs Initialize first when the runtime is at or below Closed. This is what creates
            // the CDS instance used a few lines below.
            if (NativeMethodAccessors.GetNveStatus() <= VWF.NveStatus.Closed)
            {
                Initialize();
            }
            ProjectNameWithPath = projectWithPath;
            VWF.RET_CODE retCode = VWF.RET_CODE.Ok;
            // Opened through the ConfigDataService, which makes the native open: a native open alone
            // left the ConfigDataService without a project, so GetProjectNodes on load complete
            // failed with "No Project is Loaded".
            var result = false;
            string name = projectName, description = projectDescription;
            // The callback only writes captured locals. They are copied back to the ref parameters
            // right after this call, so they reflect the callback only if it has already run by
            // then.
            CDS.OpenProject(ProjectNameWithPath, (prj, error) =>
            {
                result = prj != null;
                if (prj != null) { name = prj.Name; description = prj.Description; }
            });
            projectName = name;
            projectDescription = description;
            // The status is read after the open call, and a status above Off takes precedence over
            // the open result. ProjectName is updated only on the final branch.
            if (NativeMethodAccessors.GetNveStatus() > NveStatus.Off)
            {
                NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.NotOnLoadOrRunOrExitMode));
                retCode = RET_CODE.NotOnLoadOrRunOrExitMode;
            }
            else if (!result)
            {
                NativeMethodAccessors.NLogE("Couldn't open the project");
                retCode = RET_CODE.Fail;
            }
            else
            {
                ProjectName = projectName;
            }

            Application.DoEvents();

            return retCode;
        }

        internal static bool SimulationHung()
        {
            return NativeMethodAccessors.SimulationHung();
        }

        /// <summary>
        /// Requires the Running status and then sends a shutdown request with argument 0. A false
        /// result is logged and returned as Fail.
        /// </summary>
        internal static VWF.RET_CODE StopProject()
        {
            VWF.RET_CODE retCode = VWF.RET_CODE.Ok;
            if (NativeMethodAccessors.GetNveStatus() != NveStatus.Running)
            {
                NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.NotInitailized));
                retCode = RET_CODE.NotInitailized;
            }
            else
            {
                if (!NativeMethodAccessors.SendShutdownReq(0))
                {
                    NativeMethodAccessors.NLogE("Couldn't stop the project");
                    retCode = RET_CODE.Fail;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Picks the action from the current status. Off starts loading through StartNode(0).
        /// Running moves to run mode through GoToRun(0). Loading is rejected with NotOnLoadMode.
        /// Any other status is treated as no open project.
        /// </summary>
        internal static VWF.RET_CODE RunProject()
        {
            VWF.RET_CODE retCode = VWF.RET_CODE.Ok;
            if (NativeMethodAccessors.GetNveStatus() == VWF.NveStatus.Off)
            {
                if (!NativeMethodAccessors.StartNode(0))
                {
                    NativeMethodAccessors.NLogE("Couldn't load the project");
                    retCode = RET_CODE.Fail;
                }
            }
            else if (NativeMethodAccessors.GetNveStatus() == VWF.NveStatus.Running)
            {
                if (!NativeMethodAccessors.GoToRun(0))
                {
                    NativeMethodAccessors.NLogE("Couldn't put the project into run mode");
                    retCode = RET_CODE.Fail;
                }
            }
            else if (NativeMethodAccessors.GetNveStatus() == VWF.NveStatus.Loading)
            {
                NativeMethodAccessors.NLogE("Already loading");
                retCode = RET_CODE.NotOnLoadMode;
            }
            else
            {
                NativeMethodAccessors.NLogE("No project is open");
                retCode = RET_CODE.NotOpen;
            }
            return retCode;
        }

        /// <summary>
        /// Rejects only statuses below Off. The native close's outcome is not inspected, so Ok is
        /// returned whenever the close is attempted.
        /// </summary>
        internal VWF.RET_CODE CloseProject()
        {
            VWF.RET_CODE retCode = VWF.RET_CODE.Ok;
            if (NativeMethodAccessors.GetNveStatus() < NveStatus.Off)
            {
                retCode = RET_CODE.NotOpen;
                NativeMethodAccessors.NLogE("No projects are currently open.");
            }
            else
            {
                NativeMethodAccessors.CloseProject(ProjectName);
            }
            return retCode;
        }

        /// <summary>
        /// Allowed only while Running. A false result from the native save is logged and mapped to
        /// Fail, and message pumping runs on every path.
        /// </summary>
        internal static VWF.RET_CODE SaveSnapshot(string snapshotName)
        {
            VWF.RET_CODE retCode = VWF.RET_CODE.Ok;
            if (NativeMethodAccessors.GetNveStatus() != NveStatus.Running)
            {
                NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.NotInitailized));
                retCode = RET_CODE.NotInitailized;
            }
            else
            {
                if (!NativeMethodAccessors.SaveSnapshot(snapshotName))
                {
                    NativeMethodAccessors.NLogE("Save Snapshot failed");
                    retCode = RET_CODE.Fail;
                }
            }
            Application.DoEvents();
            return retCode;
        }

        /// <summary>
        /// Same status rule as SaveSnapshot: only Running is accepted, and a false native restore
        /// becomes Fail.
        /// </summary>
        internal static VWF.RET_CODE LoadSnapshot(string snapshotName)
        {
            VWF.RET_CODE retCode = VWF.RET_CODE.Ok;
            if (NativeMethodAccessors.GetNveStatus() != NveStatus.Running)
            {
                NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.NotInitailized));
                retCode = RET_CODE.NotInitailized;
            }
            else
            {
                if (!NativeMethodAccessors.LoadSnapshot(snapshotName))
                {
                    NativeMethodAccessors.NLogE("Restore Snapshot failed");
                    retCode = RET_CODE.Fail;
                }
            }
            return retCode;
        }

        internal static VWF.RET_CODE SetRunSpeed(int speedIndex)
        {
            VWF.RET_CODE retCode = VWF.RET_CODE.Ok;
            if (NativeMethodAccessors.GetNveStatus() != NveStatus.Running)
            {
                NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.NotInitailized));
                retCode = RET_CODE.NotInitailized;
            }
            else
            {
                // Any int converts to the enum without a range check, so an index outside
                // CESpeed's named values reaches the native call as it is.
                if (!NativeMethodAccessors.SetRunSpeed((VWF_Common.CESpeed)speedIndex))
                {
                    NativeMethodAccessors.NLogE("Set Run Speed failed");
                    retCode = RET_CODE.Fail;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Only the None status is rejected. In every other status speedIndex is overwritten with
        /// the native speed enum value, and it is left unchanged on the rejected path.
        /// </summary>
        internal static VWF.RET_CODE GetRunSpeed(ref uint speedIndex)
        {
            VWF.RET_CODE retCode = VWF.RET_CODE.Ok;
            if (NativeMethodAccessors.GetNveStatus() == NveStatus.None)
            {
                NativeMethodAccessors.NLogE(GetReturnCodeString(VWF.RET_CODE.StatusNotInit));
                retCode = RET_CODE.NotInitailized;
            }
            else
            {
                speedIndex = NativeMethodAccessors.GetRunSpeedEnum();
            }
            return retCode;
        }

        /// <summary>
        /// mSeconds goes straight to the native single step. The method needs Running and maps a
        /// false result to Fail.
        /// </summary>
        internal static VWF.RET_CODE SingleStep(int mSeconds)
        {
            RET_CODE retCode = VWF.RET_CODE.Ok;
            if (NativeMethodAccessors.GetNveStatus() != NveStatus.Running)
            {
                NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.NotInitailized));
                retCode = RET_CODE.NotInitailized;
            }
            else
            {
                if (!NativeMethodAccessors.SingleStep(mSeconds))
                {
                    NativeMethodAccessors.NLogE("Single Step failed");
                    retCode = RET_CODE.Fail;
                }
            }
            return retCode;
        }

        /// <summary>
        /// When Running it freezes the runtime through GoToFreeze(0) and returns Ok without
        /// checking that call's outcome.
        /// </summary>
        internal static VWF.RET_CODE PauseProject()
        {
            VWF.RET_CODE retCode = VWF.RET_CODE.Ok;
            if (NativeMethodAccessors.GetNveStatus() != NveStatus.Running)
            {
                NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.NotInitailized));
                retCode = RET_CODE.NotInitailized;
            }
            else
            {
                NativeMethodAccessors.GoToFreeze(0);
            }
            return retCode;
        }

        internal static VWF.NveStatus GetStatus()
        {
            return NativeMethodAccessors.GetNveStatus();
        }

        internal static VWF.NveStatus GetAtStatus()
        {
            return NativeMethodAccessors.GetAtStatus();
        }

        /// <summary>
        /// Reports 100.0 whenever the status is not Running, so callers always get a number even
        /// when no project is active.
        /// </summary>
        internal static double GetRealTimePct()
        {
            if (NativeMethodAccessors.GetNveStatus() == NveStatus.Running)
            {
                return NativeMethodAccessors.GetRealTimePct();
            }
            return 100.0;
        }
        /// <summary>
        /// Returns the native bytes at Off or above and null below Off, so callers must handle a
        /// null array.
        /// </summary>
        internal static byte[] RetrieveDataLog(string datalogWithPath)
        {
            if (NativeMethodAccessors.GetNveStatus() >= NveStatus.Off)
            {
                return NativeMethodAccessors.RetrieveDataLog(datalogWithPath);
            }

            return null;
        }

        /// <summary>
        /// Only the Off and Running statuses accept a node file. Any other native return code than
        /// Ok is logged and becomes Fail.
        /// </summary>
        internal static VWF.RET_CODE UpdateNodeFile(byte[] fileInBytes, int index)
        {
            VWF.RET_CODE retCode = VWF.RET_CODE.Ok;
            if (NativeMethodAccessors.GetNveStatus() == NveStatus.Off || NativeMethodAccessors.GetNveStatus() == NveStatus.Running)
            {
                if (NativeMethodAccessors.UpdateNodeFile(fileInBytes, index) != VWF.RET_CODE.Ok)
                {
                    NativeMethodAccessors.NLogE("Updating the node file failed");
                    retCode = RET_CODE.Fail;
                }
            }
            else
            {
                NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.NotInitailized));
                retCode = RET_CODE.NotInitailized;
            }
            return retCode;
        }

        /// <summary>
        /// Returns node name mapped to node id for nodes whose native type is VWF_GAP_NODE. The
        /// dictionary is empty below Off.
        /// </summary>
        internal static Dictionary<string, int> GetGAPNodes()
        {
            var gapList = new Dictionary<string, int>();
            if (NativeMethodAccessors.GetNveStatus() >= NveStatus.Off)
            {
                string nodeName;
                var nodeCount = NativeMethodAccessors.GetNodeCount();
                // Node indexes run from 1 up to and including the native node count. For example,
                // a count of 3 queries nodes 1, 2 and 3.
                for (int i = 1; i <= nodeCount; ++i)
                {
                    NativeMethodAccessors.GetProjectNodeSetting((uint)i, "nodename", string.Empty, "Name of the Node", out nodeName);
                    VwfNodeInfo nodeInfo = new VwfNodeInfo();
                    if (NativeMethodAccessors.GetNodeInfo((uint)i, ref nodeInfo) == VWF_Common.EvwNodeType.VWF_GAP_NODE)
                    {
                        // Dictionary.Add throws ArgumentException if two GAP nodes report the same
                        // name.
                        gapList.Add(nodeName, (int)nodeInfo.Nid);
                    }
                }
            }

            return gapList;
        }

        /// <summary>
        /// Same walk as GetGAPNodes, but it keeps nodes whose type falls in a numeric range of
        /// EvwNodeType.
        /// </summary>
        internal static Dictionary<string, int> GetModelNodes()        {
            var gapList = new Dictionary<string, int>();
            if (NativeMethodAccessors.GetNveStatus() >= NveStatus.Off)
            {
                string nodeName;
                var nodeCount = NativeMethodAccessors.GetNodeCount();
                for (int i = 1; i <= nodeCount; ++i)
                {
                    NativeMethodAccessors.GetProjectNodeSetting((uint)i, "nodename", string.Empty, "Name of the Node", out nodeName);
                    VwfNodeInfo nodeInfo = new VwfNodeInfo();
                    var val = NativeMethodAccessors.GetNodeInfo((uint)i, ref nodeInfo);
                    // The range depends on the enum's numeric order. VWF_FULL_MODEL_NODE is
                    // included, VWF_MODEL_CLIENT_NODE is excluded, and every value between them
                    // counts as a model node.
                    if (val >= EvwNodeType.VWF_FULL_MODEL_NODE && val < EvwNodeType.VWF_MODEL_CLIENT_NODE)
                    {
                        gapList.Add(nodeName, (int)nodeInfo.Nid);
                    }
                }
            }

            return gapList;
        }

        /// <summary>
        /// Collects binary datalogs for one node from its datalog folder and then from its RamLog
        /// subfolder. Keys are file names without extension and values are full paths; the result
        /// is empty below Off or when the folders are missing.
        /// </summary>
        internal static Dictionary<string, string> GetDataLogFiles(uint nodeId)
        {
            var fileList = new Dictionary<string, string>();
            if (NativeMethodAccessors.GetNveStatus() >= NveStatus.Off)
            {
                var path = NativeMethodAccessors.GetDataLogPath(nodeId);
                if (Directory.Exists(path))
                {
                    foreach (var filePath in Directory.GetFiles(path, "*.log"))
                    {
                        // FileShare.ReadWrite lets the header be read while another process still
                        // has the log open for writing.
                        using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            var buffer = new Byte[1024];
                            UTF8Encoding temp = new UTF8Encoding(true);
                            // The loop body always ends in break, so only the first read of at
                            // most 1024 bytes is checked. A zero-length file returns 0 at once and
                            // is skipped.
                            while (fs.Read(buffer, 0, buffer.Length) > 0)
                            {
                                // The first bytes are decoded as UTF-8, and the file counts as a
                                // datalog only if that text begins with the fixed header string.
                                if (temp.GetString(buffer).StartsWith("Obtanix Binary Datalog File"))
                                {
                                    FileInfo fileInfo = new FileInfo(filePath);
                                    // Strips the extension to form the key, so "run1.log" becomes
                                    // "run1".
                                    var keyString = fileInfo.Name.Remove(fileInfo.Name.Length - fileInfo.Extension.Length);
                                    // A RamLog file with the same base name as one in the main
                                    // folder is skipped, keeping the main folder entry.
                                    fileList.Add(keyString, fileInfo.FullName);
                                }

                                break;
                            }
                        }
                    }
                }

                // The RamLog pass mirrors the first one. Its ContainsKey check keeps the
                // main-folder entry when both folders hold the same base name.
                path = Path.Combine(NativeMethodAccessors.GetDataLogPath(nodeId), "RamLog");
                if (Directory.Exists(path))
                {
                    foreach (var filePath in Directory.GetFiles(path, "*.log"))
                    {
                        using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            var buffer = new Byte[1024];
                            UTF8Encoding temp = new UTF8Encoding(true);
                            while (fs.Read(buffer, 0, buffer.Length) > 0)
                            {
                                if (temp.GetString(buffer).StartsWith("Obtanix Binary Datalog File"))
                                {
                                    FileInfo fileInfo = new FileInfo(filePath);
                                    var keyString = fileInfo.Name.Remove(fileInfo.Name.Length - fileInfo.Extension.Length);
                                    if (!fileList.ContainsKey(keyString))
                                        fileList.Add(keyString, fileInfo.FullName);
                                }

                                break;
                            }
                        }
                    }
                }

            }
            return fileList;
        }

        /// <summary>
        /// Lists every .xml file under the project's AT folder, searching subfolders too. The list
        /// is empty below Off or when the folder does not exist.
        /// </summary>
        internal List<string> GetATFiles()
        {
            string[] files = Array.Empty<string>();
            if (NativeMethodAccessors.GetNveStatus() >= NveStatus.Off)
            {
                // Relies on OpenProject having stored ProjectNameWithPath, because the AT folder
                // is resolved relative to the project file's directory.
                FileInfo info = new FileInfo(ProjectNameWithPath);
                NativeMethodAccessors.GetProjectSetting("at_path", "", "Project AT Path. Default blank", out string atPath);

                string defaultATPath;
                // A blank at_path setting falls back to an "AT" folder next to the project.
                // Otherwise leading separators are trimmed so Path.Combine does not treat the
                // setting as rooted and discard the project directory; for example "\scripts"
                // becomes "<project dir>\scripts".
                if (string.IsNullOrEmpty(atPath))
                    defaultATPath = Path.Combine(info.DirectoryName, "AT");
                else
                    defaultATPath = Path.Combine(info.DirectoryName, atPath.TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));

                if (Directory.Exists(defaultATPath))
                    files = Directory.GetFiles(defaultATPath, "*.xml", SearchOption.AllDirectories);
            }
            return files.ToList();
        }

        /// <summary>
        /// Runs one AT script file headless, and only while the status is Running. It returns Fail
        /// without changes if the script runner is already busy.
        /// </summary>
        internal static VWF.RET_CODE RunAt(string fileWithPath)
        {
            VWF.RET_CODE retCode = VWF.RET_CODE.Ok;
            if (NativeMethodAccessors.GetNveStatus() == NveStatus.Running)
            {
                var fileInfo = new FileInfo(fileWithPath);
                ScriptParser fileParser = new ScriptParser();
                ScriptRunner runner = ScriptRunner.Instance;
                if (runner.Running) { return VWF.RET_CODE.Fail; }

                // Suppresses the runner's message boxes so a headless caller is not blocked
                // waiting on a dialog.
                runner.BypassMessageBox = true;
                bool cancelled = false, opSetCeRanChanged = false;
                ScriptParser.FileUpdateType fileType = 0;

                fileParser.OpenFile(fileWithPath, ref cancelled, ref opSetCeRanChanged, ref fileType);

                // The parsed commands are copied before being handed to the shared Config
                // instance.
                var comVec = Config.CopyCommandVec(fileParser.Commands);

                var config = Config.Instance;

                // The script is registered under its file name in the shared Config, and its
                // instruction index is reset to 0. This happens before StartRunning so the runner
                // starts from the first command.
                config.UpdateScriptNoSubs(fileInfo.Name, comVec);
                config.UpdateScript(fileInfo.Name, comVec);
                config.SetScript(fileInfo.Name, fileWithPath);
                config.UpdateScriptInstruction(0);

                runner.StartRunning(false, false, true);
            }
            else
            {
                NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.NotInitailized));
                retCode = RET_CODE.NotInitailized;
            }
            return retCode;
        }

        /// <summary>
        /// Asks a running script to stop headlessly. It returns Ok whether or not a script was
        /// running.
        /// </summary>
        internal static VWF.RET_CODE StopAt()
        {
            var sr = ScriptRunner.Instance;
            if (sr.Running)
            {
                sr.HandleStopHeadless();
            }

            return VWF.RET_CODE.Ok;
        }

        /// <summary>
        /// Same flow as RunAt, but the script is chosen by its position in the list GetATFiles
        /// returns at the time of this call.
        /// </summary>
        internal VWF.RET_CODE RunATFile(int index)
        {
            VWF.RET_CODE retCode = VWF.RET_CODE.Ok;
            if (NativeMethodAccessors.GetNveStatus() == NveStatus.Running)
            {
                var atFiles = GetATFiles();
                // An index outside the list throws ArgumentOutOfRangeException from the list
                // indexer before the existence check runs.
                if (!File.Exists(atFiles[index]))
                {
                    return RET_CODE.Fail;
                }

                var fileInfo = new FileInfo(atFiles[index]);
                ScriptParser fileParser = new ScriptParser();
                ScriptRunner runner = ScriptRunner.Instance;
                if (runner.Running) { return VWF.RET_CODE.Fail; }

                runner.BypassMessageBox = true;
                bool cancelled = false, opSetCeRanChanged = false;
                ScriptParser.FileUpdateType fileType = 0;

                fileParser.OpenFile(atFiles[index], ref cancelled, ref opSetCeRanChanged, ref fileType);

                var comVec = Config.CopyCommandVec(fileParser.Commands);

                var config = Config.Instance;

                config.UpdateScriptNoSubs(fileInfo.Name, comVec);
                config.UpdateScript(fileInfo.Name, comVec);
                config.SetScript(fileInfo.Name, atFiles[index]);
                config.UpdateScriptInstruction(0);

                runner.StartRunning(false, false, true);
            }
            else
            {
                NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.NotInitailized));
                retCode = RET_CODE.NotInitailized;
            }
            return retCode;
        }

        internal static void Uninitialize()
        {
        }

        /// <summary>
        /// Reads SystemTime from vwfLibInterface with no status check.
        /// </summary>
        internal static double GetTime()
        {
            return vwfLibInterface.SystemTime;
        }

        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher of the thread that created it, so the
        /// log refresh runs on the thread that called Initialize.
        /// </summary>
        private void InitLogRefreshTimer(int msec)
        {
            FormUpdateTimer = new DispatcherTimer();
            FormUpdateTimer.Tick += new EventHandler(FormUpdateTimer_Tick);
            FormUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, msec);
            FormUpdateTimer.Start();
        }

        /// <summary>
        /// Pumps window messages and then checks the log file for new lines without forcing a
        /// refresh.
        /// </summary>
        private void FormUpdateTimer_Tick(object sender, EventArgs e)
        {
            Application.DoEvents();
            UpdateLogs(false);
        }

        /// <summary>
        /// Counts the file's lines and refreshes the queue only when the count differs from
        /// LogLineCount or bForce is set. Any exception, such as an unreadable file, is swallowed,
        /// so the next tick simply tries again.
        /// </summary>
        private void UpdateLogs(bool bForce = false)
        {
            int logLineCount = 0;
            try
            {
                // Code page 1252 with shared read/write access lets the native side keep writing
                // while the file is read.
                using (StreamReader streamReader = new StreamReader(File.Open(LogFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite), System.Text.Encoding.GetEncoding(1252)))
                {
                    while (!streamReader.EndOfStream)
                    {
                        streamReader.ReadLine();
                        ++logLineCount;
                    }
                }
                //If new log messages, refresh log items
                if (bForce || logLineCount != LogLineCount)
                {
                    UpdateLogItemsFromFile();
                    LogLineCount = logLineCount;
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Reads the whole file under the lock and appends each line whose 1-based number exceeds
        /// LogLineCount. It returns false on any exception.
        /// </summary>
        private bool UpdateLogItemsFromFile()
        {
            int logLineCount = 0;

            try
            {
                using (StreamReader streamReader = new StreamReader(File.Open(LogFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite), System.Text.Encoding.GetEncoding(1252)))
                {
                    lock (messageLogLock)
                    {
                        while (!streamReader.EndOfStream)
                        {
                            ++logLineCount;
                            string strValue = streamReader?.ReadLine();
                            //Already have the last item from this file keep adding new items
                            if (logLineCount > LogLineCount)
                            {
                                // Lines arriving while the queue already holds more than
                                // MAX_MESSAGES entries are dropped, not queued.
                                if (LogMessages.Count <= MAX_MESSAGES)
                                {
                                    LogMessages.Add(strValue);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Splits a line into date, time, optional level digit and message. Returns false when the
        /// first space is not at index 8, or the next '|' is not exactly 10 characters later. For
        /// example "ABCDEFGH 0123456789|x3|text" gives date "ABCDEFGH", time "0123456789", level 3
        /// and message "text". An empty string fails at the first check.
        /// </summary>
        private static bool ParseLogString(string logString, out string date, out string time, out int logLevel, out string message)
        {
            date = string.Empty;
            time = string.Empty;
            logLevel = (int)EnLogLevel.nLOG_VERBOSE;
            message = string.Empty;
            int next = logString.IndexOf(" ");
            if (next != 8) { return false; }     //Invalid Date string
            date = logString.Substring(0, next);
            logString = logString.Substring(next + 1);
            next = logString.IndexOf("|");
            if (next != 10) { return false; }     //Invalid Time string
            time = logString.Substring(0, next);
            logString = logString.Substring(next + 1);
            // With no second '|', the whole remainder becomes the message and the level stays at
            // verbose.
            next = logString.IndexOf("|");
            if (next < 0)
            {
                message = logString;   //Properly formed string, but no Log Level Designation
                return true;
            }
            if (next != 2) { return false; }
            // The level digit sits between the two bars at index 1 of the remainder. A non-digit
            // there leaves the level at verbose while the line still parses.
            if (int.TryParse(logString.Substring(1, 1), out int parsedLevel))
            {
                logLevel = parsedLevel;
            }
            message = logString.Substring(next + 1);
            return true;
        }
        /// <summary>
        /// Removes and parses one queued line and reports how many remain. An empty or missing
        /// queue yields an empty string, so the method returns false with empty outputs; callers
        /// can poll until numRemaining reaches 0.
        /// </summary>
        internal bool GetLogValue(ref int numRemaining, out string date, out string time, out int logLevel, out string message)
        {
            string strValue = "";
            if (LogMessages != null)
            {
                lock (messageLogLock)
                {
                    int logLineCount = LogMessages.Count;
                    // Past the cap, a warning line is returned in place of the oldest line, which
                    // is dropped so the queue drops back under the cap.
                    if (logLineCount > MAX_MESSAGES)
                    {
                        strValue = $"More than {MAX_MESSAGES} in the queue." + " Messages will be lost";
                        LogMessages.RemoveAt(0);
                    }
                    else if (logLineCount > 0)
                    {
                        strValue = LogMessages[0];
                        LogMessages.RemoveAt(0);
                    }
                }
                numRemaining = LogMessages.Count;
            }
            else
            {
                numRemaining = 0;
            }
            // Parsing happens outside the lock on the already removed string, so a line that fails
            // to parse is still consumed.
            return ParseLogString(strValue, out date, out time, out logLevel, out message);
        }

        /// <summary>
        /// Registers all node data service callbacks. Only the connected, load complete and AT
        /// response handlers act; the rest are empty.
        /// </summary>
        private void MonitorConnectedNodes()
        {
            NDS.RegisterNodeShutdownCallback(
                        (nid) =>
                        {
                        });
            NDS.RegisterNodeConnectedCallback(
                        (nid) =>
                        {
                            // Each node id is stored once. The info line reports the running
                            // total, for example "Node Connected: 3 for a total of 2".
                            if (!_connectedNodes.Contains(nid))
                            {
                                _connectedNodes.Add(nid);
                            }
                            else
                            {
                                NativeMethodAccessors.NLogN($"Attempted to add a node ({nid})" +
                                   " that already existed");
                            }
                            NativeMethodAccessors.NLogI($"Node Connected: {nid} for a total" +
                                $" of {_connectedNodes.Count}");
                        });
            NDS.RegisterNodeHeartbeatCallback(
                        (nid) =>
                        {
                        });
            NDS.RegisterPrjClosingCallback(
                        (nid, _, msg) =>
                        {
                        });
            NDS.RegisterPrjClosedCallback(
                        (nid, _, msg) =>
                        {
                        });
            NDS.RegisterNodeClosingCallback(
                        (nid, _, msg) =>
                        {
                        });
            // On load complete a nonzero error code is logged but processing continues: the
            // project's nodes are read from the config service and then passed to
            // PopulateATScriptData.
            NDS.RegisterLoadCompleteCallback(
                        (nid, errorCode, msg) =>
                        {
                            if (errorCode != 0)
                            {
                                NativeMethodAccessors.NLogE("Load failed.");
                            }
                            var niList = new Collection<NodeItem>();
                            // Nodes are gathered through the config service's callback into
                            // niList. This relies on the project having been opened through CDS,
                            // as OpenProject does.
                            CDS.GetProjectNodes(
                                (item, error) =>
                                {
                                    if (error != null)
                                    {
                                        // A config read error is logged and shown to the user
                                        // (NveException's second argument is ShowOnUser).
                                        NveException.HandleCfgDataException(error, true);
                                    }
                                    else
                                    {
                                        if (item != null) foreach (var n in item) niList.Add(n);
                                    }
                                });
                            // niList contains whatever the config callback has added by this
                            // point; after a read error it is empty.
                            NDS.PopulateATScriptData(true, niList);
                        });
            NDS.RegisterDynIOLoadCompleteCallback(
                        (nid, msg) =>
                        {
                        });
            NDS.RegisterCeUnloadCompleteCallback(
                        (nid, msg) =>
                        {
                        });
            NDS.RegisterCeReloadCompleteCallback(
                        (nid, msg) =>
                        {
                        });
            // Each AT response is cast to MessageResponse and forwarded to the script runner. Any
            // exception, including a failed cast, is swallowed so one bad message does not escape
            // the callback.
            NDS.RegisterAtResponseRecCallback(
                        (nid, mdlTime, msg) =>
                        {
                            try
                            {
                                MessageResponse response = (MessageResponse)msg;
                                ScriptRunner.Instance?.HandleAtResponse(response);

                                // A response with message id 44 from node 1 produces the
                                // completion notice.
                                if (response.MsgId == 44)
                                {
                                    if (nid == 1)
                                    {
                                        NativeMethodAccessors.NLogN($"  AT script has completed");
                                    }
                                }

                            }
                            catch (System.Exception) { };
                        });
        }
    }
}
