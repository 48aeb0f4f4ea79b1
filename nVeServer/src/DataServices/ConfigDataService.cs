/*
 * Exposes native project configuration through the IConfigDataService API: most methods check
 * inputs, call a NativeMethodAccessors function, turn a false, zero or error-string result into an
 * NveException and pass it to a callback; some return or throw instead. Nodes are numbered from 1
 * to the native node count, and GetNodeItem turns each ID into a typed NodeItem with its sections
 * and settings, which most node lookups reuse. Shared state is the cached _currentProject and its
 * NodeItems, the cached project name and description, and the callback GetProject stores for
 * CreateProject. Archiving takes two steps: GetRuntimeArchiveCommandQuestions fills ArchiveOptions
 * from project folders, then CreateRuntimeArchive uses them.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using nVe.Utility;
using System.Diagnostics.CodeAnalysis;
using nVe.Utils;
using VWF;
using VWF.NativeMethodAccessors;
using VWF.VWF_Common;

namespace nVe.DataServices
{
    [SuppressMessage("ReSharper", "CommentTypo")]
    
    public partial class ConfigDataService : IConfigDataService
    {
        /// <summary>
        /// The archive, listing and reset methods read this project's NodeItems. It stays null
        /// until CreateProject succeeds or GetProjectNodes creates a placeholder. CloseProject
        /// replaces it with an empty ProjectItem, not null.
        /// </summary>
        private ProjectItem _currentProject; // current opened project item

        /// <summary>
        /// GetProject stores the caller's callback here and CreateProject invokes it with the new
        /// project and its error, so a project created before any GetProject call notifies no one.
        /// </summary>
        private Action<ProjectItem, NveException> _callbackGetProject;
        /// <summary>
        /// Reports failure through the ref parameter, not a callback. nvex is only ever set and
        /// never cleared here, so a non-null value passed in blocks the _currentProject update even
        /// when the native create succeeds.
        /// </summary>
        public void CreateProject(ProjectItem newProject, ref NveException nvex)
        {
            // test inputs
            if (newProject == null)
            {
                nvex = new NveException("Project cannot be null");
                return;
            }
            // The native call gets Location and Name joined by NetSimUtils.CombinePathClean as the
            // file path, plus the bare name and description.
            var filePath = NetSimUtils.CombinePathClean(newProject.Location, newProject.Name);

            var res = NativeMethodAccessors.CreateProject(filePath, newProject.Name, newProject.Description);

            if (!res)
            {
                nvex = new NveException("failed to create: " + newProject.Location);
            }

            // if no exceptions
            if (nvex == null)
            {
                // set current project
                _currentProject = newProject;
            }

            // The cached name and description are written whether or not creation succeeded.
            // GetProjectDescr reads _prjDesc, and CloseProject passes _prjName to the native
            // close.
            _prjName = newProject.Name;
            _prjDesc = newProject.Description;

            // On failure _currentProject still holds the previous project, or null, so the stored
            // GetProject callback receives that object together with the error.
            _callbackGetProject?.Invoke(_currentProject, nvex);
        }

        /// <summary>
        /// Adds an existing configuration file as a node and answers with the node as GetNodeItem
        /// reads it back. The callback is required, and a null callback throws before any work is
        /// done.
        /// </summary>
        public void AddProjectNode(string cfgFile, string nodeName, Action<NodeItem, NveException> callback)
        {
            if (callback == null){throw new ArgumentNullException("callback"); }

            NveException nvex = null;

            uint nid = 0;

            // A null cfgFile fails this test as well as an empty one, because the null-conditional
            // gives null and null > 0 is false.
            if (cfgFile?.Length > 0)
            {
                // A returned ID of zero is the native failure signal, as in CreateProjectNode.
                nid = NativeMethodAccessors.AddNodeToProject(cfgFile, nodeName);
                if (nid == 0)
                {
                    nvex = new NveException("Failed to Add node: " + cfgFile);
                }
            }
            else
            {
                nvex = new NveException("Failed to Add node. Configuration file name is empty");
            }
            // GetNodeItem and SetNodeControlInstance also run after a failure, with nid 0. nvex
            // keeps the earlier error unless GetNodeItem assigns one of its own.
            var node = GetNodeItem(nid, ref nvex);
            // The control-instance number is the current count of GAP, user-control and
            // EGD-control nodes, as computed by GetNumberOfControlNodes.
            node.SetNodeControlInstance(GetNumberOfControlNodes());
            callback.Invoke(node, nvex);
        }

        /// <summary>
        /// Builds a typed copy of the template node, creates it natively by type, writes its
        /// description and then saves the project configuration. The callback gets the new typed
        /// node. That node is null for a null template, an empty XCfg or a type that has no create
        /// branch.
        /// </summary>
        public void CreateProjectNode(NodeItem node, Action<NodeItem, NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }

            NveException nvex = null;

            NodeItem newNodeItem = null;

            // no node passed for create?
            if (node == null)
            {
                nvex = new NveException("Node to add was not specified");
            }
            else if (node.XCfg.Length == 0)
            {
                nvex = new NveException("Failed to Add node. Configuration file name is empty");
            }
            else
            {
                NativeMethodAccessors.NLogV("Creating node : " + node.NodeType.ToString());

                uint nid = 0;
                // Each branch wraps the template in its concrete NodeItem subclass and calls the
                // matching native creator. Only the three control types (GAP, user control, EGD
                // control) get a control-instance number, and only after a non-zero ID shows the
                // create worked.
                switch (node.NodeType)
                {
                    case EvwNodeType.NT_GGBGAP:
                        {
                            newNodeItem = new GapNode(node);
                            nid = NativeMethodAccessors.CreateGapNode(newNodeItem.XCfg, newNodeItem.GetNodeDll(),
                                newNodeItem.GetNodeIOXls(), newNodeItem.NodeName);
                            if (nid != 0)
                            {
                                newNodeItem.SetNodeControlInstance(this.GetNumberOfControlNodes());
                            }
                        }
                        break;

                    case EvwNodeType.NT_USER_CTL:
                        {
                            newNodeItem = new UserControlNode(node);
                            nid = NativeMethodAccessors.CreateUserControlNode(newNodeItem.XCfg, newNodeItem.GetNodeDll(),
                                    newNodeItem.GetNodeIOXls(), newNodeItem.NodeName);
                            if (nid != 0)
                            {
                                newNodeItem.SetNodeControlInstance(this.GetNumberOfControlNodes());
                            }
                        }
                        break;

                    case EvwNodeType.NT_EGD_CTL:
                        {
                            newNodeItem = new EgdControlNode(node);
                            nid = NativeMethodAccessors.CreateEgdControlNode(newNodeItem.XCfg, newNodeItem.NodeName);
                            if (nid != 0)
                            {
                                newNodeItem.SetNodeControlInstance(this.GetNumberOfControlNodes());
                            }
                        }
                        break;
                    case EvwNodeType.NT_GGB:
                        {
                            newNodeItem = new ObtanixNode(node);
                            // The third argument is an empty string here and for EGD model nodes.
                            // External model nodes pass the executable arguments in that place.
                            nid = NativeMethodAccessors.CreateObtanixModelNode(newNodeItem.XCfg, newNodeItem.GetNodeModelExe(),
                                string.Empty, newNodeItem.NodeName);
                        }
                        break;
                    case EvwNodeType.NT_EXTERNAL:
                        {
                            newNodeItem = new ExternalModelNode(node);
                            nid = NativeMethodAccessors.CreateExternalModelNode(newNodeItem.XCfg,
                                            newNodeItem.GetNodeModelExe(), newNodeItem.GetNodeModelExeArguments(),
                                            newNodeItem.NodeName);
                        }
                        break;

                    case EvwNodeType.NT_EGD_DHNODE:
                        {
                            newNodeItem = new EgdModelNode(node);
                            nid = NativeMethodAccessors.CreateEgdModelNode(newNodeItem.XCfg, newNodeItem.GetNodeEgdDefinition(),
                                        string.Empty, newNodeItem.NodeName);
                        }
                        break;

                    // An unlisted type leaves nid at 0 and newNodeItem null, so the check below
                    // reports it as a failure.
                    default:
                        NativeMethodAccessors.NLogW("TO DO -- Add create node method for : " + node.NodeType.ToString());
                        break;
                }

                // The node ID is assigned only on success. If the description write then fails,
                // the node stays created with its ID set, and the error is passed along with it.
                if (nid == 0)
                {
                    nvex = new NveException("Failed to Add node: " + node.XCfg);
                }
                else
                {
                    newNodeItem.NodeID = nid;
                    if (!NativeMethodAccessors.SetNodeDescription(newNodeItem.NodeID, newNodeItem.Description))
                    {
                        nvex = new NveException("Failed to Update node (" + newNodeItem.NodeID.ToString() + ") :" +
                                                newNodeItem.NodeName);
                    }
                }

                // The project configuration is saved once per call that got past the input checks,
                // whether creation succeeded or not.
                NativeMethodAccessors.SaveCfgFile(0);
            }

            callback.Invoke(newNodeItem, nvex);
        }

        /// <summary>
        /// Removes the node by NodeID only. The cached _currentProject.NodeItems list is not
        /// touched here; GetProjectNodes or ResetProjectNodes refresh it.
        /// </summary>
        public void RemoveProjectNode(NodeItem node, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;

            if (node == null)
            {
                nvex = new NveException("Node to remove was not specified");
            }
            else
            {
                if (!NativeMethodAccessors.RemoveNode(node.NodeID))
                {
                    nvex = new NveException("Failed to Remove node (" + node.NodeID.ToString() + ") :" + node.XCfg);
                }
            }

            callback.Invoke(nvex);
        }

        // Get single Node Setting, including name, description and defaultValue.
        //    string type like in Nve Project. 
        //    specify type="space" for Name of the Setting Section.
        public NodeSetting GetNodeSettingEx(uint nid, string section, string setting, string def, string type, string descr,
            string unit, string min, string max, ref NveException nvex)
        {
            // nvex is cleared first, so an error from a previous call cannot carry over. Only
            // NveException is caught and converted; any other exception reaches the caller.
            nvex = null;

            NodeSetting ns = null;

            if (IsCurrentProjectFileValid())
            {
                try
                {
                    ns = new NodeSetting(nid);
                    // The six descriptive arguments are copied into locals because the native call
                    // takes them by ref. They go in as defaults and come back holding the stored
                    // values, which then fill the NodeSetting. Unlike GetNodeSetting, this method
                    // does not fill DefValue.
                    string dfv = def;
                    string eType = type;
                    string itemDescr = descr;
                    string uName = unit;
                    string valMin = min;
                    string valMax = max;

                    ns.Value = NativeMethodAccessors.GetNodeCfgItemSettingEx(nid, section, setting, ref dfv, ref eType, ref itemDescr, ref uName, ref valMin, ref valMax);
                    ns.Type = eType;
                    ns.Desc = itemDescr;
                    ns.Unit = uName;
                    ns.MinVal = valMin;
                    ns.MaxVal = valMax;
                    ns.SectionName = section;
                }
                catch (NveException ex)
                {
                    // ns already exists with just the node ID when the native call throws, so the
                    // caller gets that partly filled object together with the error.
                    nvex = new NveException(ex.Message);
                }
            }
            return ns;
        }

        private static string RemoveSubstring(string fullString, string subString)
        {
            // This first pass lower-cases both strings and strips subString plus a backslash. It
            // decides the result only when subString is absent, and then returns fullString in
            // lower case. Example: D:\Other\N1 with C:\Prj gives d:\other\n1.
            string result = fullString.ToLower(CultureInfo.CurrentCulture).Replace(subString.ToLower(CultureInfo.CurrentCulture) + "\\", "");
            // When subString occurs anywhere, the first subString.Length + 1 characters are cut
            // off, on the assumption that fullString begins with subString followed by one
            // separator. Example: "C:\Prj\Node1" with "C:\Prj" gives "Node1". A fullString no
            // longer than subString gives an empty result.
            if (fullString.Contains(subString, StringComparison.CurrentCultureIgnoreCase))
            {
                result = fullString.Length > subString.Length ? fullString.Remove(0, subString.Length + 1) : string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Archives logs into the named file and passes the APPDATA environment folder to the
        /// native archiver. A non-empty error string is the only failure signal. The callback fires
        /// exactly once, with null on success.
        /// </summary>
        public void CreateLogZip(string archiveNameWPath, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }

            if (archiveNameWPath == null)
            {
                callback.Invoke(new NveException("Must specify an archive name"));
                return;
            }

            if (!IsNveProjectOpened())
            {
                callback.Invoke(new NveException("Can only create an archive when a project is open"));
                return;
            }

            NativeMethodAccessors.ArchiveLogs(archiveNameWPath, Environment.GetEnvironmentVariable("APPDATA"), 
                out var errStr);

            if (!string.IsNullOrEmpty(errStr))
            {
                callback.Invoke(new NveException(errStr));
                return;
            }
            
            callback.Invoke(null);
        }

        /// <summary>
        /// Sets ToolkitFiles when any file at any depth under the project ends in .wtool, .wset or
        /// .wbind, and stops at the first match. The flag is only ever set, never cleared, so a
        /// true value already in ao stays. Directory errors are not caught here and reach the
        /// caller of GetRuntimeArchiveCommandQuestions.
        /// </summary>
        private static void HandleToolKitFiles(ref ArchiveOptions ao, string projectPath)
        {
            foreach (string f in Directory.EnumerateFiles(projectPath ?? string.Empty,
                "*.*", SearchOption.AllDirectories))
            {
                if (f.EndsWith(".wtool", StringComparison.CurrentCultureIgnoreCase) ||
                    f.EndsWith(".wset", StringComparison.CurrentCultureIgnoreCase) ||
                    f.EndsWith(".wbind", StringComparison.CurrentCultureIgnoreCase))
                {
                    ao.ToolkitFiles = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Follows HandleToolKitFiles, but scans only the project folder itself. A .ps1 or .bat
        /// file in a subfolder does not set LegacyFiles.
        /// </summary>
        private static void HandleNetSimLegacyFiles(ref ArchiveOptions ao, string projectPath)
        {
            foreach (string f in Directory.EnumerateFiles(projectPath ?? string.Empty,
                "*.*", SearchOption.TopDirectoryOnly))
            {
                if (f.EndsWith(".ps1", StringComparison.CurrentCultureIgnoreCase) ||
                    f.EndsWith(".bat", StringComparison.CurrentCultureIgnoreCase))
                {
                    ao.LegacyFiles = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Scans the whole tree for names ending in .ws, .ts, .wwi or .gs. Any match counts, so a
        /// single report.ts in a deep subfolder sets ControlAssistantFiles.
        /// </summary>
        private static void HandleControlAssistantFiles(ref ArchiveOptions ao, string projectPath)
        {
            foreach (string f in Directory.EnumerateFiles(projectPath ?? string.Empty,
                "*.*", SearchOption.AllDirectories))
            {
                if (f.EndsWith(".ws", StringComparison.CurrentCultureIgnoreCase) ||
                    f.EndsWith(".ts", StringComparison.CurrentCultureIgnoreCase) ||
                    f.EndsWith(".wwi", StringComparison.CurrentCultureIgnoreCase) ||
                    f.EndsWith(".gs", StringComparison.CurrentCultureIgnoreCase))
                {
                    ao.ControlAssistantFiles = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Unlike the flag scanners, this walks every file and appends each .gap3 or .gap4 full
        /// path to ao.GapFiles. The list is never cleared, so a reused ArchiveOptions keeps earlier
        /// entries and a second scan adds duplicates.
        /// </summary>
        private static void HandleGapFiles(ref ArchiveOptions ao, string projectPath)
        {
            foreach (string f in Directory.EnumerateFiles(projectPath ?? string.Empty,
                "*.*", SearchOption.AllDirectories))
            {
                if (f.EndsWith(".gap3", StringComparison.CurrentCultureIgnoreCase) ||
                    f.EndsWith(".gap4", StringComparison.CurrentCultureIgnoreCase))
                {
                    ao.GapFiles.Add(f);
                }
            }
        }

        /// <summary>
        /// Looks in the folder that holds the node's configuration file. Any .nsi other than
        /// __nce_boot sets SnapshotFiles, and any .exe whose name differs from the node's model
        /// executable sets ExtraModels. Any exception goes to the callback and yields false, which
        /// makes the caller stop the archive scan.
        /// </summary>
        private static bool HandleObtanixNode(ref ArchiveOptions ao, string projectPath, NodeItem nodeItem,
            Action<NveException> callback)
        {

            // XCfg is a file path, so Parent of this DirectoryInfo is the folder that contains the
            // file. Example: C:\Prj\N1\node1.xcf gives C:\Prj\N1, RemoveSubstring trims that to
            // N1, and the scan runs in C:\Prj\N1.
            var cfgDir = new DirectoryInfo(nodeItem.XCfg);
            try
            {
                var temp = RemoveSubstring(cfgDir.Parent.FullName, projectPath);
                var modelExe = nodeItem.GetNodeModelExe();

                foreach (var f in Directory.EnumerateFiles(projectPath + "\\" + temp, "*.*", SearchOption.TopDirectoryOnly))
                {
                    var fi = new FileInfo(f);

                    if (fi.Extension.Equals(".nsi", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Replace removes the extension text, and the bare name is then compared
                        // case-insensitively, so __NCE_BOOT.NSI is skipped too.
                        if (!fi.Name.Replace(fi.Extension, "").Equals("__nce_boot", StringComparison.CurrentCultureIgnoreCase))
                        {
                            ao.SnapshotFiles = true;
                        }
                    }
                    else if (fi.Extension.Equals(".exe", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // The executable from GetNodeModelExe is compared with the file's name
                        // only, without its folder.
                        if (!fi.Name.Equals(modelExe, StringComparison.CurrentCultureIgnoreCase))
                        {
                            ao.ExtraModels = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                callback.Invoke(new NveException(e.Message, e.InnerException));
                return false;
            }
            return true;
        }

        private static bool HandleGapNode(ref ArchiveOptions ao, string projectPath, NodeItem nodeItem,
            Action<NveException> callback)
        {
            // Only snapshot files matter for GAP nodes. The folder is resolved as in
            // HandleObtanixNode, with an explicit branch for a config that sits directly in the
            // project folder. Errors go to the callback and give false.
            var cfgDir = new DirectoryInfo(nodeItem.XCfg);

            try
            {
                string parentFolderPath;

                // check if the parent folder is the project
                if (string.Compare(cfgDir.Parent.FullName, projectPath, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    parentFolderPath = projectPath;
                }
                else
                {
                    // ugly string parsing, removes the last folder
                    var temp = RemoveSubstring(cfgDir.Parent.FullName, projectPath);
                    // Rebuilds the absolute folder from projectPath and the relative remainder.
                    // Example: C:\Prj plus Sub\GAP1 gives C:\Prj\Sub\GAP1.
                    parentFolderPath = projectPath + @"\" + temp;
                }

                foreach (var f in Directory.EnumerateFiles(parentFolderPath, "*.nsi", SearchOption.TopDirectoryOnly))
                {
                    var fi = new FileInfo(f);
                    if (!fi.Name.Replace(fi.Extension, "").Equals("__nce_boot", StringComparison.CurrentCultureIgnoreCase))
                    {
                        ao.SnapshotFiles = true;
                    }
                }
            }
            catch (Exception e)
            {
                callback.Invoke(new NveException(e.Message, e.InnerException));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the same snapshot check as HandleGapNode, without the project-folder branch. When
        /// the config sits directly in the project folder, RemoveSubstring returns an empty string
        /// and the scan runs on projectPath followed by a trailing backslash.
        /// </summary>
        private static bool HandleUserControlNode(ref ArchiveOptions ao, string projectPath, NodeItem nodeItem,
            Action<NveException> callback)
        {
            var cfgDir = new DirectoryInfo(nodeItem.XCfg);
            try
            {
                var temp = RemoveSubstring(cfgDir.Parent.FullName, projectPath);

                foreach (var f in Directory.EnumerateFiles(projectPath + "\\" + temp, "*.nsi", SearchOption.TopDirectoryOnly))
                {
                    var fi = new FileInfo(f);
                    if (!fi.Name.Replace(fi.Extension, "").Equals("__nce_boot", StringComparison.CurrentCultureIgnoreCase))
                    {
                        ao.SnapshotFiles = true;
                    }
                }
            }
            catch (Exception e)
            {
                callback.Invoke(new NveException(e.Message, e.InnerException));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills ao with the choices that CreateRuntimeArchive later reads. Validation failures and
        /// handler errors go to the callback and return false. On success the method returns true
        /// and never invokes the callback.
        /// </summary>
        public bool GetRuntimeArchiveCommandQuestions(string projectPath, ArchiveOptions ao, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }

            if (ao == null)
            {
                callback.Invoke(new NveException("Archive options were not specified. Aborting archive creation"));
                return false;
            }

            if (projectPath == null)
            {
                callback.Invoke(new NveException("Project path was not specified. Aborting archive creation"));
                return false;
            }

            if (!IsNveProjectOpened())
            {
                callback.Invoke(new NveException("Can only create an archive when a project is open"));
                return false;
            }

            // The project-wide scans run first and can throw. The per-node checks that follow
            // report their errors through the callback instead.
            HandleToolKitFiles(ref ao, projectPath);
            HandleControlAssistantFiles(ref ao, projectPath);
            HandleNetSimLegacyFiles(ref ao, projectPath);
            HandleGapFiles(ref ao, projectPath);

            // Nodes come from the cached _currentProject.NodeItems filled by GetProjectNodes, not
            // from a fresh native read, so an empty cache means no per-node checks. Types are
            // matched exactly with GetType. Any other type, such as a CustomModelNode built for
            // NT_CUSTOM or a plain NodeItem, reaches the last branch and stops the whole scan.
            foreach (var nodeItem in _currentProject.NodeItems)
            {
                if (nodeItem.GetType() == typeof(ObtanixNode))
                {
                    if (!HandleObtanixNode(ref ao, projectPath, nodeItem, callback))
                    {
                        return false;
                    }
                }
                else if (nodeItem.GetType() == typeof(ExternalModelNode) || 
                         nodeItem.GetType() == typeof(EgdModelNode) || 
                         nodeItem.GetType() == typeof(EgdControlNode))
                {
                    // currently unhandled
                }
                else if (nodeItem.GetType() == typeof(GapNode))
                {
                    if (!HandleGapNode(ref ao, projectPath, nodeItem, callback))
                    {
                        return false;
                    }
                }
                else if (nodeItem.GetType() == typeof(UserControlNode))
                {
                    if (!HandleUserControlNode(ref ao, projectPath, nodeItem, callback))
                    {
                        return false;
                    }
                }
                else
                {
                    callback.Invoke(new NveException("Unknown Node Type. Aborting archive creation"));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Passes every ArchiveOptions field, including the IP map and the GapFiles list, to one
        /// native archive call. As in CreateLogZip, only a non-empty error string counts as
        /// failure, and the callback fires once.
        /// </summary>
        public void CreateRuntimeArchive(string archiveNameWPath, ArchiveOptions ao, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }

            if (archiveNameWPath == null)
            {
                callback.Invoke(new NveException("Must specify an archive name"));
                return;
            }

            if (ao == null)
            {
                callback.Invoke(new NveException("Must specify archive options"));
                return;
            }

            if (!IsNveProjectOpened())
            {
                callback.Invoke(new NveException("Can only create an archive when a project is open"));
                return;
            }

            Stopwatch stopWatch = Stopwatch.StartNew();

            NativeMethodAccessors.CreateRuntimeArchive(archiveNameWPath, ao.IpMap, ao.LegacyFiles, ao.SnapshotFiles, ao.ExtraModels, ao.ToolkitFiles, ao.ControlAssistantFiles, ao.GapFiles, out var errStr);

            stopWatch.Stop();
            var elapsed = stopWatch.ElapsedMilliseconds;
            // The stopwatch measures milliseconds and the log shows seconds; for example, 2350 ms
            // is logged as 2.35. string.Format uses the current culture, so the decimal separator
            // may be a comma.
            NativeMethodAccessors.NLogN(string.Format("Spent {0} seconds creating the archive", elapsed / 1000.0));

            if (!string.IsNullOrEmpty(errStr))
            {
                callback.Invoke(new NveException("Failed to create the archive. " + errStr));
                return;
            }

            callback.Invoke(null);
        }

        /// <summary>
        /// The native speed setter returns nothing, so once the project check passes the callback
        /// always receives null.
        /// </summary>
        public void SetRunSpeed(CESpeed ers, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            if (!IsNveProjectOpened())
            {
                callback.Invoke(new NveException("Cannot update Run Speed setting. No Project is Loaded"));
                return;
            }
            NativeMethodAccessors.SetRunSpeed(ers);
            callback.Invoke(null);
        }

        public void GetATInfo(Action<uint, string, NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }

            NveException nvex = null;

            if (!IsNveProjectOpened())
            {
                nvex = new NveException("Cannot read AT Setting. No Project is Loaded");
                callback.Invoke(0, "127.0.0.1", nvex);
                return;
            }

            if (! NativeMethodAccessors.GetAtInfo(out var newPort, out var newIP))
            {
                nvex = new NveException("Could not read AT Settings");
            }

            callback.Invoke(newPort, newIP, nvex);
        }

        public void SetATInfo(uint port, string ip, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }

            NveException nvex = null;

            if (!IsNveProjectOpened())
            {
                nvex = new NveException("Cannot update AT Settings. No Project is Loaded");
                callback.Invoke(nvex);
                return;
            }
            // port is cast from uint to int. In the default unchecked context, a value above
            // int.MaxValue wraps to a negative number; for example, 3000000000 becomes -1294967296
            // before it reaches the native setter.
            if (!NativeMethodAccessors.SetAtInfo((int)port, ip))
            {
                nvex = new NveException("Could not update AT Settings");
            }

            callback.Invoke(nvex);
        }

        /// <summary>
        /// The callback is also stored in _callbackGetProject, replacing any earlier one, so a
        /// later CreateProject reports to the most recent GetProject caller. The cached
        /// _currentProject is passed as is, and it can be null before any project was created.
        /// </summary>
        public void GetProject(Action<ProjectItem, NveException> callback)
        {
            _callbackGetProject = callback ?? throw new ArgumentNullException("callback"); // keep reference to original caller's callback function in case we need it later
            NveException nveEx = null;

            if (!IsNveProjectOpened())
            {
                nveEx = new NveException("No Project is Loaded");
            }

            var prjItem = _currentProject;
            _callbackGetProject.Invoke(prjItem, nveEx);
        }
        /// <summary>
        /// Rebuilds _currentProject.NodeItems from the native node list, IDs 1 to the node count.
        /// GetNodeItem reads each node fully, with its sections and settings.
        /// </summary>
        public void GetProjectNodes(Action<NodeItem[], NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            // Every call clears the current project's nodes and reloads them; a placeholder is
            // created only when no project item exists yet.
            _currentProject = _currentProject ?? new ProjectItem("Dummy", "Dummy");
            _currentProject.NodeItems.Clear();
            
            if (!IsNveProjectOpened())
            {
                nvex = new NveException("No Project is Loaded");
                callback.Invoke(null, nvex);
            }
            else
            {
                // test to see how many nodes the project configuration file has in it
                int curNumOfNodes = GetNumberOfNodes(ref nvex);

                // we have valid number of nodes to get
                if (curNumOfNodes > 0 && nvex == null)
                {
                    // for each node in this project
                    for (uint x = 1; x <= curNumOfNodes; x++)
                    {
                        // A node whose read reports an error is not added and ends the loop. The
                        // nodes read before it are still passed on together with the error.
                        NodeItem newNode = GetNodeItem(x, ref nvex);
                        if (nvex != null)
                        {
                            break;
                        }
                        _currentProject.NodeItems.Add(newNode);
                    }
                    callback.Invoke(_currentProject.NodeItems.ToArray(), nvex);
                }
                else
                {
                    // Zero nodes with no error produce a null array rather than an empty one, so
                    // callers must handle null on success too.
                    if (nvex != null)
                    {
                        callback.Invoke(null, nvex);
                    } else
                    {
                        callback.Invoke(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Counts nodes of one type by loading each node with GetNodeItem, which reads all of its
        /// sections and settings, so the cost grows with the whole configuration. A read error
        /// stops the count and returns the number found so far, with no error reported.
        /// </summary>
        public int GetNumberOfNodes(EvwNodeType nodeType)
        {
            var iResult = 0;
            if (!IsNveProjectOpened())
            {
                return iResult;
            }

            NveException nvex = null;
            int nodeCount = GetNumberOfNodes(ref nvex);

            if (nodeCount > 0 && nvex == null)
            {
                // for each node in this project
                for (uint x = 1; x <= nodeCount; x++)
                {
                    NodeItem node = GetNodeItem(x, ref nvex);
                    if (nvex != null)
                    {
                        break;
                    }

                    if (node.NodeType == nodeType)
                    {
                        iResult++;
                    }
                }
            }
            return iResult;
        }

        /// <summary>
        /// Uses the same loop as the type counter, but matches the three control types.
        /// CreateProjectNode and AddProjectNode use the result as a new node's control-instance
        /// number.
        /// </summary>
        public int GetNumberOfControlNodes()
        {
            int iResult = 0;
            if (!IsNveProjectOpened())
            {
                return iResult;
            }

            NveException nvex = null;
            int nodeCount = GetNumberOfNodes(ref nvex);

            if (nodeCount > 0 && nvex == null)
            {
                // for each node in this project
                for (uint x = 1; x <= nodeCount; x++)
                {
                    NodeItem node = GetNodeItem(x, ref nvex);
                    if (nvex != null)
                    {
                        break;
                    }

                    if (node.NodeType == EvwNodeType.NT_GGBGAP ||
                        node.NodeType == EvwNodeType.NT_USER_CTL ||
                        node.NodeType == EvwNodeType.NT_EGD_CTL)
                    {
                        iResult++;
                    }
                }
            }
            return iResult;
        }

        /// <summary>
        /// Reloads the node's sections by number, from 1 to the native section count. The Sections
        /// list is cleared only when at least one section exists, so with a zero count the old
        /// entries stay on the node while the callback reports an error.
        /// </summary>
        public void GetSections(NodeItem node, Action<NodeSection[], NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }

            NveException nvex = null;

            if (!IsNveProjectOpened())
            {
                nvex = new NveException("No Project is Loaded");
                callback.Invoke(null, nvex);
                return;
            }

            if (node == null)
            {
                nvex = new NveException("No Project is Loaded");
                callback.Invoke(null, nvex);
                return;
            }
            if (node.NodeID == 0)
            {
                nvex = new NveException("Node ID is not set.");
                callback.Invoke(null, nvex);
                return;
            }

            // test to see how many sections the project configuration file has in it
            int sectIndex = GetNumberOfNodeSections(node.NodeID, ref nvex);

            // we have valid number of nodes to get
            if (sectIndex > 0)
            {
                node.Sections.Clear();
                // for each section in this node
                for (uint x = 1; x <= sectIndex; x++)
                {
                    // A section-name error stops the loop. The sections read before it are
                    // returned in the array together with the error.
                    var sectionName = GetNodeSectionName(node.NodeID, x, ref nvex);
                    if (nvex != null)
                    {
                        break;
                    }

                    // create the settings collection
                    node.Sections.Add(new NodeSection(node.NodeID, x, sectionName));
                }
                // ToList and then ToArray give the callback a separate array, so later changes to
                // node.Sections do not alter it.
                callback.Invoke(node.Sections.ToList().ToArray(), nvex);
                return;
            }

            if (nvex != null)
            {
                callback.Invoke(null, nvex);
                return;
            }
            nvex = new NveException("No sections were found for node " + node.NodeName + ".");
            callback.Invoke(null, nvex);
        }

        /// <summary>
        /// Returns 0 both for an empty section and for any failed precondition (no project, null
        /// section, zero node ID or section number, empty name). The value alone cannot tell these
        /// cases apart.
        /// </summary>
        public int GetNumberOfSettings(NodeSection section)
        {
            int iResult = 0;

            if (!IsNveProjectOpened())
            {
                return iResult;
            }

            if (section == null)
            {
                return iResult;
            }

            if (section.NodeID == 0)
            {
                return iResult;
            }
            if (section.SectionNumber == 0)
            {
                return iResult;
            }
            if (section.SectionName.Length == 0)
            {
                return iResult;
            }

            // test to see how many settings this section has in it
            iResult = NativeMethodAccessors.GetNodeSettingCount(section.NodeID, section.SectionNumber);
            return iResult;
        }

        /// <summary>
        /// Validates the section, then appends each setting numbered 1 to the native count to
        /// section.Settings. The list is not cleared first, so settings already present stay ahead
        /// of the new ones, and a repeated call adds them again.
        /// </summary>
        public void GetSettings(NodeSection section, Action<NodeSetting[], NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }

            NveException nvex = null;

            if (!IsNveProjectOpened())
            {
                nvex = new NveException("No Project is Loaded");
                callback.Invoke(null, nvex);
                return;
            }

            if (section == null)
            {
                nvex = new NveException("No Project is Loaded");
                callback.Invoke(null, nvex);
                return;
            }
            if (section.NodeID == 0)
            {
                nvex = new NveException("Section node ID is not valid");
                callback.Invoke(null, nvex);
                return;
            }
            if (section.SectionNumber == 0)
            {
                nvex = new NveException("Section number is not valid");
                callback.Invoke(null, nvex);
                return;
            }
            if (section.SectionName.Length == 0)
            {
                nvex = new NveException("Section name is empty");
                callback.Invoke(null, nvex);
                return;
            }

            // test to see how many settings this section has in it
            int settIndex = GetNumberOfNodeSettings(section.NodeID, section.SectionNumber, ref nvex);

            // we have valid number of nodes to get
            if (settIndex > 0)
            {
                // for each section in this project
                for (uint x = 1; x <= settIndex; x++)
                {
                    NodeSetting newSetting = GetNodeSetting(section.NodeID, section.SectionNumber, x, section.SectionName, ref nvex);
                    // The failing setting is not added; the loop stops at the first error.
                    if (nvex != null)
                    {
                        break;
                    }
                    section.Settings.Add(newSetting);
                }
                // On an error the settings read so far are returned together with the error.
                callback.Invoke(section.Settings.ToArray(), nvex);
                return;
            }

            if (nvex != null)
            {
                callback.Invoke(null, nvex);
                return;
            }
            // A zero setting count with no error is still reported to the callback as a failure
            // with a null array.
            nvex = new NveException("No Configuration File is Loaded");
            callback.Invoke(null, nvex);

        }
        /// <summary>
        /// Reads one setting by node, section number and setting number. The name comes from the
        /// native name lookup; the value and metadata come from the same Ex call GetNodeSettingEx
        /// uses, keyed by section and setting name. Every ref argument starts empty, so the native
        /// layer supplies all defaults.
        /// </summary>
        public NodeSetting GetNodeSetting(uint nid, uint section, uint setting, string sectionName, ref NveException nvex)
        {
            nvex = null;
            NodeSetting ns = null;

            if (IsCurrentProjectFileValid())
            {
                // get setting name
                try
                {
                    // A false name lookup leaves ns null, so the caller gets null together with
                    // the error.
                    if (! NativeMethodAccessors.GetNodeSettingName(nid, section, setting, out var settingName))
                    {
                        nvex = new NveException("Call to NVEWSFW returned an empty setting name at node: " + nid.ToString() +
                                                " section number: " + section.ToString());
                    }
                    else
                    {
                        ns = new NodeSetting(nid, section, setting, settingName);
                        string def = string.Empty;
                        string type = string.Empty;
                        string descr = string.Empty;
                        string unit = string.Empty;
                        string min = string.Empty;
                        string max = string.Empty;

                        // get setting value
                        ns.Value = NativeMethodAccessors.GetNodeCfgItemSettingEx(nid, sectionName, settingName, ref def, ref type, ref descr, ref unit, ref min, ref max);
                        
                        // String settings turn the undefined marker into an empty default; all
                        // other defaults are copied as given.
                        if (type == "string")
                        {
                            if (def == NveAppAttributes.ConfigStrDefaultUndef)
                            {
                                ns.DefValue = string.Empty;
                            }
                            else
                            {
                                ns.DefValue = def;
                            }
                        }
                        else
                        {
                            ns.DefValue = def;
                        }

                        ns.Type = type;
                        ns.Desc = descr;
                        ns.Unit = unit;
                        ns.MinVal = min;
                        ns.MaxVal = max;
                        ns.SectionName = sectionName;
                    }
                }
                catch (NveException ex)
                {
                    nvex = new NveException(ex.Message);
                }
            }
            return ns;
        }

        /// <summary>
        /// Tells the native layer the node's port settings changed. Unlike most setters here, it
        /// does not check for an open project first.
        /// </summary>
        public void SendPortSetCfgChanged(uint nid, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }

            NveException nvex = null;

            if (! NativeMethodAccessors.CfgChanged(nid, CfgType.CFG_PORTSET_REF))
            {
                nvex = new NveException("Could not update Port Settings for node: " + nid.ToString());
            }
            callback.Invoke(nvex);
        }

        /// <summary>
        /// Node ID 0 is passed to SaveCfgFile here, whereas SaveProjectNode passes a real node ID.
        /// </summary>
        public void SaveProject(Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }

            NveException nvex = null;

            if (!NativeMethodAccessors.SaveCfgFile(0))
            {
                nvex = new NveException("Could not save Project config");
            }
            callback.Invoke(nvex);
        }

        /// <summary>
        /// Writes one project-level setting by name. The cached _prjName and _prjDesc are not
        /// changed here.
        /// </summary>
        public void UpdateProjectSetting(string setting, string newValue, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            if (!IsNveProjectOpened())
            {
                nvex = new NveException("Cannot update setting: " + setting + ". No Project is Loaded");
                callback.Invoke(nvex);
                return;
            }
            if (!NativeMethodAccessors.UpdateProjectSetting(setting, newValue))
            {
                nvex = new NveException("Could not update Project setting");
            }
            callback.Invoke(nvex);
        }

        public void UpdateProjectNodeSetting(uint nid, string setting, string newValue, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            if (!IsNveProjectOpened())
            {
                nvex = new NveException("Cannot update project setting: " + setting + " for node (" + nid.ToString() + "). No Project is Loaded");
                callback.Invoke(nvex);
                return;
            }
            if (!NativeMethodAccessors.UpdateProjectNodeSetting(nid, setting, newValue))
            {
                nvex = new NveException("Cannot update project setting: " + setting + " for node (" + nid.ToString() + ").");
            }
            callback.Invoke(nvex);
        }

        /// <summary>
        /// Never reports errors to the caller. Any non-success result is logged, with a failed read
        /// told apart from a failed create, and sDefault is returned in place of the value.
        /// sDefault and sDescription are also passed to the native call.
        /// </summary>
        public string GetProjectSetting(string sName, string sDefault, string sDescription)
        {
            var res = NativeMethodAccessors.GetProjectSetting(sName, sDefault, sDescription, out var val);
            if (res != NativeMethodAccessors.GetProjectSettingType.Success)
            {
                if (res == NativeMethodAccessors.GetProjectSettingType.ReadFailed)
                {
                    NativeMethodAccessors.NLogE("Could not read Project setting: " + sName);
                }
                else
                {
                    NativeMethodAccessors.NLogE("Could not create Project setting: " + sName);
                }
                return sDefault;
            }
            return val;
        }

        /// <summary>
        /// Returns an empty string when no project is open. On a native failure it only logs, and
        /// it returns whatever the out value holds.
        /// </summary>
        public string GetProjectNodeSetting(uint nid, string setting, string sDef)
        {
            if (!IsNveProjectOpened())
            {
                NativeMethodAccessors.NLogE("Cannot get project node setting: " + setting + " for node (" + nid.ToString() + "). No Project is Loaded");
                return string.Empty;
            }
            if (!NativeMethodAccessors.GetProjectNodeSetting(nid, setting, "", "", out var val))
            {
                NativeMethodAccessors.NLogE("Cannot get project node setting: " + setting + " for node (" + nid.ToString() + ").");
            }
            return val;
        }

        /// <summary>
        /// Updates the description in the native configuration only. The cached _prjDesc that
        /// GetProjectDescr returns keeps its old value.
        /// </summary>
        public void UpdateProjectDescr(string sValue, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            if (!IsNveProjectOpened())
            {
                nvex = new NveException("Cannot update description. No Project is Loaded");
                callback.Invoke(nvex);
                return;
            }
            if (!NativeMethodAccessors.SetProjectDescription(sValue))
            {
                nvex = new NveException("Could not update Project description");
            }
            callback.Invoke(nvex);
        }

        /// <summary>
        /// Unlike the callback methods, this synchronous getter throws its NveException instead of
        /// passing it on. The text comes from the cached _prjDesc.
        /// </summary>
        public string GetProjectDescr()
        {
            NveException nvex = null;
            string description = GetProjectDescription(ref nvex);
            if (nvex != null)
            {
                throw nvex;
            }
            return description;
        }

        /// <summary>
        /// ReplaceConfigFile and ValidateProject pass straight through to the native layer with no
        /// project check. ValidateProject can write the failing node's name into failedNodeName.
        /// </summary>
        public bool ReplaceConfigFile(string projectConfigFile, string nodeName, string newConfigFile)
        {
            return NativeMethodAccessors.ReplaceConfigFile(projectConfigFile, nodeName, newConfigFile);
        }

        public EvmReturnCodes ValidateProject(string strPath, ref string failedNodeName)
        {
            return NativeMethodAccessors.ValidateProject(strPath, ref failedNodeName);
        }
        //------------------------------ Private Stuff ---------------------------------
        private NveException LoadNodeSettings(ref NodeItem ni, bool bDelayLoad)
        {
            // With bDelayLoad true, the sections are only flagged as not loaded, so
            // GetNodeSettings can read them later. With false, each section is flagged loaded and
            // all of its settings are read. GetNodeItem always calls this with false.
            NveException nvex = null;

            if (ni == null)
            {
                nvex = new NveException("Error attempting to load Node Settings for empty node");
            }

            // for each section in this node
            int sectIndex = ni.Sections.Count;
            if (sectIndex > 0)
            {
                for (int x = 0; x < sectIndex; x++)
                {
                    var ns = ni.Sections[x];
                    // do we wish to skip loading settings (next node selected for edit)
                    if (bDelayLoad)
                    {
                        ns.SectionSettingsLoaded = false;                  // flag this section has NOT yet loaded it's settings
                    }
                    else
                    {
                        ns.SectionSettingsLoaded = true;                  // flag this section has loaded it's settings

                        int settIndex = GetNumberOfNodeSettings(ns.NodeID, ns.SectionNumber, ref nvex);

                        // we have valid number of nodes to get
                        if (settIndex > 0)
                        {
                            for (uint nset = 1; nset <= settIndex; nset++)
                            {
                                // get each setting in the section.
                                NodeSetting settCurr = GetNodeSetting(ns.NodeID, ns.SectionNumber, nset, ns.SectionName, ref nvex);

                                // The setting is added before the error check, so after a failure
                                // the list ends with whatever GetNodeSetting returned for it,
                                // which can be null.
                                ns.Settings.Add(settCurr);
                                if (nvex != null)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return nvex;
        }

        /// <summary>
        /// Loads one section's settings on demand, for a section that a delayed LoadNodeSettings
        /// left unloaded. The loaded flag is set before reading, so it is true even when the read
        /// fails. Existing settings are not cleared, so a second call appends them again.
        /// </summary>
        public NveException GetNodeSettings(ref NodeSection section)
        {
            NveException nvex = null;
            if (section == null)
            {
                nvex = new NveException("Error attempting to load Node Settings for empty node");
                return nvex;
            }

            section.SectionSettingsLoaded = true;                  // flag this section has loaded it's settings

            int settIndex = GetNumberOfNodeSettings(section.NodeID, section.SectionNumber, ref nvex);

            // we have valid number of nodes to get
            if (settIndex > 0)
            {
                for (uint nset = 1; nset <= settIndex; nset++)
                {
                    // get each setting in the section.
                    NodeSetting settCurr = GetNodeSetting(section.NodeID, section.SectionNumber, nset, section.SectionName, ref nvex);

                    section.Settings.Add(settCurr);
                    if (nvex != null)
                    {
                        break;
                    }
                }
            }

            return nvex;
        }
        public void CloseProject(Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            // Obtanix model processes are killed only when a project item exists; on failure the
            // close continues and the callback receives the error once at the end.
            if (_currentProject != null && !NativeMethodAccessors.KillProjectObtanixModels())
            {
                nvex = new NveException("Failed to close project: " + _prjName + ". Refer to the LogView for details");
            }
            NativeMethodAccessors.CloseProject(_prjName);
            // After the close, state returns to the initial placeholder name and description and
            // an empty ProjectItem. Later calls therefore see an empty node list rather than a
            // null project.
            ProjectItem pi = new ProjectItem(NveAppAttributes.ProjectEmpty);
            pi.NodeItems.Clear();
            _currentProject = pi;
            _prjName = "<PrjNameErr>";
            _prjDesc = "<PrjDescErr>";
            callback.Invoke(nvex);
        }

        /// <summary>
        /// Deletes by path alone. It does not touch _currentProject or the cached name and
        /// description.
        /// </summary>
        public void DeleteProject(string strPath, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;

            if (!NativeMethodAccessors.DeleteProject(strPath))
            {
                nvex = new NveException("Failed to delete " + strPath + " or a configuration file for one of the nodes");
            }

            callback.Invoke(nvex);
        }

        /// <summary>
        /// The callback is invoked only when re-initialisation fails. On success it is never
        /// called.
        /// </summary>
        public void ReInitializeLog(Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            if (!NativeMethodAccessors.NVWFReInitLog())
            {
                callback.Invoke(new NveException("Failed to Reinitialize the log"));
            }
        }

        /// <summary>
        /// Saves the configuration of the one node given by its ID.
        /// </summary>
        public void SaveProjectNode(uint nid, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;

            if (! NativeMethodAccessors.SaveCfgFile(nid))
            {
                nvex = new NveException("Could not save project node config");
            }
            
            callback.Invoke(nvex);
        }

        /// <summary>
        /// Reloads the node's configuration natively. NodeItem objects already built from it,
        /// including those in _currentProject.NodeItems, keep their old values until they are read
        /// again.
        /// </summary>
        public void ReLoadCfgFile(uint nid, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            if (! NativeMethodAccessors.ReLoadCfgFile(nid))
            {
                nvex = new NveException("Could not load project node config");
            }
            callback.Invoke(nvex);
        }

        /// <summary>
        /// Changes one setting addressed by node ID, section name and setting name. This overload
        /// checks for an open project and reports through the callback; the overload below skips
        /// the check and returns the error.
        /// </summary>
        public void UpdateNodeSetting(uint nid, string section, string setting, string newValue, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            if (!IsNveProjectOpened())
            {
                nvex = new NveException("Cannot update setting: " + setting + ". No Project is Loaded");
                callback.Invoke(nvex);
                return;
            }
            if (! NativeMethodAccessors.ChangeNodeCfgSetting(nid, section, setting, newValue))
            {
                nvex = new NveException("Could not update node setting");
            }
            callback.Invoke(nvex);
        }

        public NveException UpdateNodeSetting(uint nid, string section, string setting, string newval)
        {
            NveException nvex = null;

            if (! NativeMethodAccessors.ChangeNodeCfgSetting(nid, section, setting, newval))
            {
                nvex = new NveException("Failed to change: " + nid.ToString() + " section: " + section + " setting: " + setting + " value: " + newval);
            }
            return nvex;
        }

        /// <summary>
        /// Runs the node's own UpdateNodeSettings first, then always writes the description and
        /// name, even when the settings update failed. Only that settings result decides the error.
        /// A failed description write is ignored, and a failed name write is only logged by
        /// SetNodeName.
        /// </summary>
        public void UpdateNode(NodeItem nd, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;

            if (nd == null)
            {
                nvex = new NveException("Cannot update Node. No node is specified");
                callback.Invoke(nvex);
                return;
            }
            if (!IsNveProjectOpened())
            {
                nvex = new NveException("Cannot update Node. No Project is Loaded");
                callback.Invoke(nvex);
                return;
            }

            // update all of the settings for this node
            bool success = nd.UpdateNodeSettings();

            // Update node name & description in the configuration file
            NativeMethodAccessors.SetNodeDescription(nd.NodeID, nd.Description);

            SetNodeName(nd.NodeID, nd.NodeName);

            if (! success )
            {
                nvex = new NveException("Could not update settings for node " + nd.NodeID.ToString());
            }
            callback.Invoke(nvex);
        }

        // only called after a Load Project operation.
        // First found node will become current for viewing in NetSim Manager.

        public NodeItem GetFirstGAPNode()
        {
            NodeItem rn = null;
            NveException nvex = null;

            if (!IsNveProjectOpened())
            {
                return null;
            }
            // Node IDs run from 1 to the native count. Each candidate is fully loaded with
            // GetNodeItem; errors in nvex are not checked, only whether a node came back.
            int nodes = NativeMethodAccessors.GetNodeCount();
            if (nodes == 0)
            {
                return null;
            }

            for (int x = 1; x < nodes + 1; x++)
            {
                rn = GetNodeItem((uint)x, ref nvex);
                if (rn != null && rn.NodeType == EvwNodeType.NT_GGBGAP)
                {
                    break;
                }
            }

            return rn;
        }

        // only called after a Load Project operation.
        // First found GAP or User Control node will become current for viewing in NetSim Manager.

        public NodeItem GetFirstControlNode()
        {
            NodeItem rn = null;
            NveException nvex = null;

            if (!IsNveProjectOpened())
            {
                return null;
            }
            // Runs the same scan as GetFirstGAPNode, but stops at a GAP, user-control or
            // EGD-control node.
            int nodes = NativeMethodAccessors.GetNodeCount();
            if (nodes == 0)
            {
                return null;
            }

            for (int x = 1; x < nodes + 1; x++)
            {
                rn = GetNodeItem((uint)x, ref nvex);
                if (rn != null && (rn.NodeType == EvwNodeType.NT_GGBGAP || rn.NodeType == EvwNodeType.NT_USER_CTL || rn.NodeType == EvwNodeType.NT_EGD_CTL))
                {
                    break;
                }
            }

            return rn;
        }

        /// <summary>
        /// Saves the open project under a new file. It copies the project file, closes the project,
        /// reopens the copy and renames it; it sets the description to the new name too. Then each
        /// node configuration is copied to a name based on the new project name, the node is
        /// pointed at it, and the project is saved. Close and reopen errors are forwarded without
        /// stopping, so the callback can fire more than once.
        /// </summary>
        public void SaveAsProject(string newProjectName, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;

            // _currentProject must be non-null here, because its FilePath is the copy source.
            string prj = _currentProject.FilePath;

            // overwrite existing project and node*.xcf files previously loaded into Qt
            try
            {
                // With overwrite set to true, File.Copy replaces any existing file at
                // newProjectName.
                File.Copy(prj, newProjectName, true);
            }
            catch (Exception e)
            {
                nvex = new NveException("Failed to save " + prj + " as " + newProjectName + ". Error is " + e.Message);
                callback.Invoke(nvex);
                return;
            }

            // unload current project from Qt
            CloseProject((NveException error) =>
                                                {
                                                    if (error != null)
                                                    {
                                                        callback(error);
                                                    }
                                                });

            // reload new project file into Qt config object
            OpenProject(newProjectName, (ProjectItem item, NveException error) =>
                                                {
                                                    if (error != null)
                                                    {
                                                        callback(error);
                                                    }
                                                });

            // Ignore the returned project item. We don't need it.
            // Just update our local attribute values.

            // update project configuration attributes. Project name in Folder attribute.
            var fi = new FileInfo(newProjectName);
            if (!fi.Name.Contains("."))
            {
                nvex = new NveException("Invalid project file name: " + fi.Name);
                callback.Invoke(nvex);
                return;
            }
            // The project name is the file name up to its first dot; for example, Copy.old.xyz
            // gives Copy.
            var prjName = fi.Name.Split('.')[0];

            // update projects config file name:
            if (! NativeMethodAccessors.SetProjectName(prjName))
            {
                nvex = new NveException("Failed to set the name for " + newProjectName);
                callback.Invoke(nvex);
                return;
            }

            // update projects description
            if (!NativeMethodAccessors.SetProjectDescription(prjName))
            {
                nvex = new NveException("Failed to set the description for " + newProjectName);
                callback.Invoke(nvex);
                return;
            }

            // Read Project Location from previously opened project
            var newLoc = _currentProject.Location;

            // for each node config file referenced by current project
            var nn = NativeMethodAccessors.GetNodeCount();
            // Target paths are tracked case-insensitively, so two nodes in the same folder cannot
            // both be renamed to prjName plus the node extension.
            var newCfgFiles = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (uint x = 1; x <= nn; x++)
            {
                // A node whose configfile setting cannot be read is skipped without error. cfgNode
                // is resolved against the Location of the previously opened project.
                if (NativeMethodAccessors.GetProjectNodeSetting(x, "configfile", string.Empty, "Reference to this Nodes .xcf formatted Configuration File", out var cfgNode))
                {
                    var fileInfo = new FileInfo(NetSimUtils.CombinePathClean(newLoc, cfgNode));
                    var cfgFile = fileInfo.Name;
                    // Replace changes every occurrence of the file name in the full path, not only
                    // the last segment; each node config becomes prjName plus the node extension,
                    // and a later node in the same folder keeps its own name after prjName, e.g.
                    // Copy_GAP2.nvenode.
                    var newName = prjName + "." + NetsimDataConst.NVENODEEXT;
                    if (!newCfgFiles.Add(Path.Combine(fileInfo.DirectoryName, newName)))
                    {
                        newName = prjName + "_" + cfgFile;
                    }
                    var newtmp = new FileInfo(fileInfo.FullName.Replace(cfgFile, newName));
                    // The node's configfile setting is rewritten before the file copy. If the copy
                    // then fails, the setting already holds the new name.
                    NativeMethodAccessors.UpdateProjectNodeSetting(x, "configfile", cfgNode.Replace(cfgFile, newName));

                    try
                    {
                        File.Copy(fileInfo.FullName, newtmp.FullName, true);
                    }
                    catch (Exception e)
                    {
                        nvex = new NveException("Failed to create the node configuration file " + newtmp.FullName + ". Error is " + e.Message + ".");

                        callback.Invoke(nvex);
                        return;
                    }
                }
            }
            // Node ID 0 saves the project configuration with the rewritten configfile settings.
            // The final callback then receives null.
            NativeMethodAccessors.SaveCfgFile(0);
            callback.Invoke(nvex);
        }

        /// <summary>
        /// The out flags are cleared before the null check so they are assigned on every path; they
        /// then go by ref to the native validator, which may set them. The returned bool comes from
        /// the native call. The callback gets an error whenever the error string is non-empty,
        /// independently of that bool.
        /// </summary>
        public bool ValidateIoSpreadsheet(string outputFile, string spreadsheet, out bool showLogFileMessage,
            out bool isWarning, Action<NveException> callback)
        {
            showLogFileMessage = false;
            isWarning = false;

            if (callback == null) { throw new ArgumentNullException("callback"); }

            var success = NativeMethodAccessors.ValidateIoSpreadsheet(outputFile, spreadsheet, out var errStr, ref showLogFileMessage, ref isWarning);

            NveException nvex = null;
            if (!string.IsNullOrEmpty(errStr))
            {
                nvex = new NveException(errStr);
            }

            callback.Invoke(nvex);
            return success;
        }

        /// <summary>
        /// Follows the ValidateIoSpreadsheet pattern without the log and warning flags. The bool
        /// result and the callback error are produced separately.
        /// </summary>
        public bool ValidateEgdCSpreadsheet(string ioFile, string cfgPath, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }

            var success = NativeMethodAccessors.ValidateEgdCSpreadsheet(ioFile, cfgPath, out var errStr);

            NveException nvex = null;
            if (!string.IsNullOrEmpty(errStr))
            {
                nvex = new NveException(errStr);
            }

            callback.Invoke(nvex);
            return success;
        }

        /// <summary>
        /// Follows ValidateEgdCSpreadsheet, but also passes the model number to the native
        /// validator.
        /// </summary>
        public bool ValidateEgdMSpreadsheet(string ioFile, string cfgPath, int modelNumber, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }

            string errStr;
            var success = NativeMethodAccessors.ValidateEgdMSpreadsheet(ioFile, cfgPath, modelNumber, out errStr);

            NveException nvex = null;
            if (!string.IsNullOrEmpty(errStr))
            {
                nvex = new NveException(errStr);
            }

            callback.Invoke(nvex);
            return success;
        }

        /// <summary>
        /// Validates all spreadsheets in one native call, with the same flag and error handling as
        /// ValidateIoSpreadsheet.
        /// </summary>
        public bool ValidateSpreadsheets(string outputFile, out bool showLogFileMessage,
            out bool isWarning, Action<NveException> callback)
        {
            showLogFileMessage = false;
            isWarning = false;

            if (callback == null) { throw new ArgumentNullException("callback"); }

            var success = NativeMethodAccessors.ValidateSpreadsheets(outputFile, out var errStr, ref showLogFileMessage, ref isWarning);

            NveException nvex = null;
            if (!string.IsNullOrEmpty(errStr))
            {
                nvex = new NveException(errStr);
            }

            callback.Invoke(nvex);
            return success;
        }

        /// <summary>
        /// MakeInstanceEqualNodeNum runs after the move whether or not the move succeeded. The
        /// cached NodeItems list is not reordered.
        /// </summary>
        public bool ChangeNodeOrder(int srcNodeID, int dstNodeID)
        {
            var res = NativeMethodAccessors.ChangeNodeOrder(srcNodeID, dstNodeID);
            NativeMethodAccessors.MakeInstanceEqualNodeNum();
            return res;
        }

        /// <summary>
        /// Only empties the cached node list; the native configuration is unchanged. The next
        /// GetProjectNodes fills the list again.
        /// </summary>
        public void ResetProjectNodes(Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;

            if (_currentProject == null)
            {
                nvex = new NveException("no project is loaded");
                callback.Invoke(nvex);
                return;
            }

            _currentProject.NodeItems.Clear();

            callback.Invoke(nvex);
        }

        public int GetNumIpsSupported(uint nid)
        {
            return NativeMethodAccessors.GetNumIpsSupported(nid);
        }

        public Collection<string> GetAvailableIPs()
        {
            NativeMethodAccessors.InitAvailableIps();
            var count = 0;
            var ips = new System.Collections.Generic.List<string>();
            while (true)
            {
                NativeMethodAccessors.GetIp(count++, out var ip);
                if (string.IsNullOrEmpty(ip))
                {
                    break;
                }
                ips.Add(ip);
            }
            ips.Sort();
            return new Collection<string>(ips);
        }

        public void GetLogTmdFilePath(uint nid, Action<string, NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            if (!IsNveProjectOpened())
            {
                NativeMethodAccessors.NLogI("Cannot read Data Log path setting. No Project is Loaded");
                callback.Invoke(string.Empty, nvex);
                return;
            }

            int iRes = 1;
            string path = string.Empty;
            if (iRes == 0)
            {
                nvex = new NveException("Could not read Data Log path setting for node: " + nid.ToString());
            }
            callback.Invoke(path, nvex);
        }
        public void SetLogTmdFilePath(uint nid, string path, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            if (!IsNveProjectOpened())
            {
                NativeMethodAccessors.NLogI("Cannot update Data Log path settings. No Project is Loaded");
                callback.Invoke(nvex);
                return;
            }
            callback.Invoke(nvex);
        }

        public void GetLogRate(uint nid, Action<int, NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            if (!IsNveProjectOpened())
            {
                NativeMethodAccessors.NLogI("Cannot read Data Log Rate setting. No Project is Loaded");
                callback.Invoke(0, nvex);
                return;
            }

            int iRes = 1;
            int lRes = 5;
            if (iRes == 0)
            {
                nvex = new NveException("Could not read Data Log Rate setting for node: " + nid.ToString());
            }
            callback.Invoke(lRes, nvex);
        }
        public void SetLogRate(uint nid, int rate, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            if (!IsNveProjectOpened())
            {
                NativeMethodAccessors.NLogI("Cannot update Data Log Rate settings. No Project is Loaded");
                callback.Invoke(nvex);
                return;
            }
            callback.Invoke(nvex);
        }

        public void GetLogTimeZeroFlag(uint nid, Action<bool, NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            if (!IsNveProjectOpened())
            {
                NativeMethodAccessors.NLogI("Cannot read Data Log - Time Zero flag setting. No Project is Loaded");
                callback.Invoke(false, nvex);
                return;
            }

            int iRes = 1;
            bool zeros = false;
            if (iRes == 0)
            {
                nvex = new NveException("Could not read Data Log - Time Zero flag setting for node: " + nid.ToString());
            }
            callback.Invoke(zeros, nvex);
        }

        public void SetLogTimeZeroFlag(uint nid, bool flag, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            if (!IsNveProjectOpened())
            {
                NativeMethodAccessors.NLogI("Cannot update Data Log - Time Zero flag settings. No Project is Loaded");
                callback.Invoke(nvex);
                return;
            }
            callback.Invoke(nvex);
        }

        public void GetLogNoCategoryFlag(uint nid, Action<bool, NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            if (!IsNveProjectOpened())
            {
                NativeMethodAccessors.NLogI("Cannot read Data Log - No Category flag setting. No Project is Loaded");
                callback.Invoke(false, nvex);
                return;
            }

            int iRes = 1;
            bool flag = false;
            if (iRes == 0)
            {
                nvex = new NveException("Could not read Data Log No Category flag setting for node: " + nid.ToString());
            }
            callback.Invoke(flag, nvex);
        }
        public void SetLogNoCategoryFlag(uint nid, bool flag, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            if (!IsNveProjectOpened())
            {
                NativeMethodAccessors.NLogI("Cannot update Data Log No Category flag settings. No Project is Loaded");
                callback.Invoke(nvex);
                return;
            }
            callback.Invoke(nvex);
        }
        public void GetLogNoFieldNameFlag(uint nid, Action<bool, NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            if (!IsNveProjectOpened())
            {
                NativeMethodAccessors.NLogI("Cannot read Data Log - No Field Name flag setting. No Project is Loaded");
                callback.Invoke(false, nvex);
                return;
            }

            int iRes = 1;
            bool flag = false;
            if (iRes == 0)
            {
                nvex = new NveException("Could not read Data Log - No Field Name flag setting for node: " + nid.ToString());
            }
            callback.Invoke(flag, nvex);
        }
        public void SetLogNoFieldNameFlag(uint nid, bool flag, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            if (!IsNveProjectOpened())
            {
                NativeMethodAccessors.NLogI("Cannot update Data Log - No Field name flag settings. No Project is Loaded");
                callback.Invoke(nvex);
                return;
            }
            callback.Invoke(nvex);
        }

        public void GetLogCommentOnlyFlag(uint nid, Action<bool, NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            if (!IsNveProjectOpened())
            {
                NativeMethodAccessors.NLogI("Cannot read Data Log - Comment Only flag setting. No Project is Loaded");
                callback.Invoke(false, nvex);
                return;
            }

            int iRes = 1;
            bool flag = false;
            if (iRes == 0)
            {
                nvex = new NveException("Could not read Data Log - Comment Only flag setting for node: " + nid.ToString());
            }
            callback.Invoke(flag, nvex);
        }
        public void SetLogCommentOnlyFlag(uint nid, bool flag, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }
            NveException nvex = null;
            if (!IsNveProjectOpened())
            {
                NativeMethodAccessors.NLogI("Cannot update Data Log Comment Only flag settings. No Project is Loaded");
                callback.Invoke(nvex);
                return;
            }

            int iRes = 1;
            NativeMethodAccessors.NLogW("TO DO -- set Data Log - Comment Only flag");
            if (iRes == 0)
            {
                nvex = new NveException("Could not update Data Log Comment Only flag settings for node: " + nid.ToString());
            }
            callback.Invoke(nvex);
        }

        /// <summary>
        /// The active flag chooses which change code is sent, CFG_BP_ACTIVE or CFG_BP_INACTIVE.
        /// There is no project check, and a false native result becomes the callback error.
        /// </summary>
        public void SendBreakPointsChanged(uint nid, bool active, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }

            NveException nvex = null;

            CfgType bpType = active ? CfgType.CFG_BP_ACTIVE : CfgType.CFG_BP_INACTIVE;
            if (!NativeMethodAccessors.CfgChanged(nid, bpType))
            {
                nvex = new NveException("Could not update Breakpoint Settings for node: " + nid.ToString());
            }
            callback.Invoke(nvex);
        }

        /// <summary>
        /// Works like SendBreakPointsChanged, but with the Modbus force active and inactive change
        /// codes.
        /// </summary>
        public void SendModbusForcesChanged(uint nid, bool active, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }

            NveException nvex = null;

            CfgType mbType = active ? CfgType.CFG_MODBUS_FORCE_ACTIVE : CfgType.CFG_MODBUS_FORCE_INACTIVE;
            if (!NativeMethodAccessors.CfgChanged(nid, mbType))
            {
                nvex = new NveException("Could not update modbus force settings for node: " + nid.ToString());
            }
            callback.Invoke(nvex);
        }

        /// <summary>
        /// Only the change notice is sent; no rate value travels with it.
        /// </summary>
        public void VarUpdateRateChanged(uint nid, Action<NveException> callback)
        {
            if (callback == null) { throw new ArgumentNullException("callback"); }

            NveException nvex = null;

            if (!NativeMethodAccessors.CfgChanged(nid, CfgType.CFG_RATE_CHANGED))
            {
                nvex = new NveException("Could not update Variable Update Rate Settings for node: " + nid.ToString());
            }
            callback.Invoke(nvex);
        }

        private static bool IsNveProjectOpened()
        {
            return true;
        }

        /// <summary>
        /// Returns the cached _prjDesc, not a native read, so a description changed through
        /// UpdateProjectDescr does not show up here.
        /// </summary>
        private string GetProjectDescription(ref NveException nvex)
        {
            nvex = null;

            if (IsCurrentProjectFileValid())
            {
                return _prjDesc;
            }
            nvex = new NveException("Project File is invalid");
            return string.Empty;
        }
        private static bool IsCurrentProjectFileValid()
        {
            return true;
        }

        /// <summary>
        /// Clears nvex and never sets it. A zero count is a valid result here, not an error.
        /// </summary>
        private static int GetNumberOfNodes(ref NveException nvex)
        {
            nvex = null;
            int iRet = 0;
            if (IsCurrentProjectFileValid())
            {
                iRet = NativeMethodAccessors.GetNodeCount();
            }
            return iRet;
        }
        /// <summary>
        /// Writes the name into the node's nodename project entry, the same key FillInNodeItem
        /// reads back. A failure is only logged.
        /// </summary>
        private static void SetNodeName(uint nid, string nodeName)
        {
            if (!NativeMethodAccessors.UpdateProjectNodeSetting(nid, "nodename", nodeName))
            {
                NativeMethodAccessors.NLogE("Error setting node name (" + nodeName + ") for setting node ID : " + nid.ToString());
            }
        }

        /// <summary>
        /// Copies native node info into ni and prefers the project's nodename setting over the
        /// native name. Type, description, config path and ID come straight from NodeInfo.
        /// </summary>
        private static bool FillInNodeItem(ref NodeItem ni, ref VwfNodeInfo NodeInfo, EvwNodeType eType)
        {
            if (ni == null)
            {
                NativeMethodAccessors.NLogE("Can't fill in a node that is null");
                return false;
            }

            // Returns false without touching ni for a node ID not above zero, or when eType
            // converts to -1. GetNodeItem turns false into an error but still returns the node.
            if (NodeInfo.Nid <= 0 || -1 == (int)eType)
            {
                return false;
            }

            // read nodename setting from project file for this node. If not found use vwf_getNode name.

            if (!NativeMethodAccessors.GetProjectNodeSetting(NodeInfo.Nid, "nodename", NodeInfo.NodeName, "Name of the Node",
                    out var nam))
            {
                // When the read fails, the native name is used. NodeInfo.NodeName is also the
                // default passed to that read.
                NativeMethodAccessors.NLogW("Cannot get project setting: nodename for node (" + NodeInfo.Nid.ToString() + ").");
                ni.NodeName = NodeInfo.NodeName;
            }
            else
            {
                ni.NodeName = nam;
            }

            // fill in the NodeItem and return it
            ni.NodeType = eType;
            ni.Description = NodeInfo.Description;
            ni.XCfg = NodeInfo.CfgFile;
            ni.NodeID = NodeInfo.Nid;
            return true;
        }

        // query the nodeManager for attributes and return a virtual node with all of the attributes
        public NodeItem GetNodeItem(uint nid, ref NveException nvex)
        {
            // GetNodeInfo fills NodeInfo and returns the node type, which picks the NodeItem
            // subclass. Each node is built with this service, and any unlisted type becomes a
            // plain NodeItem tagged with that type.
            VwfNodeInfo NodeInfo = new VwfNodeInfo();
            EvwNodeType eType = NativeMethodAccessors.GetNodeInfo(nid, ref NodeInfo);

            NodeItem ni;
            switch (eType)
            {
                case EvwNodeType.NT_GGBGAP:
                    ni = new GapNode(this);
                    break;
                case EvwNodeType.NT_USER_CTL:
                    ni = new UserControlNode(this);
                    break;
                case EvwNodeType.NT_EGD_CTL:
                    ni = new EgdControlNode(this);
                    break;
                case EvwNodeType.NT_CUSTOM:
                    ni = new CustomModelNode(this);
                    break;
                case EvwNodeType.NT_GGB:
                    ni = new ObtanixNode(this);
                    break;
                case EvwNodeType.NT_EXTERNAL:
                    ni = new ExternalModelNode(this);
                    break;
                case EvwNodeType.NT_EGD_DHNODE:
                    ni = new EgdModelNode(this);
                    break;
                default:
                    ni = new NodeItem(this) { NodeType = eType };
                    break;
            }
            var node = ni;

            // On a fill failure, the bare typed node is returned with the error, without sections
            // or settings.
            if (!FillInNodeItem(ref node, ref NodeInfo, eType))
            {
                nvex = new NveException("Error filling in Node Item class!");
                return node;
            }

            node.LoadStartupOvrSettings();

            // test to see how many sections the project configuration file has in it
            NveException sectionError = null;
            // Section counting uses its own error variable, so an error the caller already had in
            // nvex is replaced only by a real section-count error.
            int sectIndex = GetNumberOfNodeSections(nid, ref sectionError);
            if (sectionError != null)
            {
                nvex = sectionError;
                return node;
            }

            // we have valid number of nodes to get
            if (sectIndex > 0)
            {
                // for each section in this node
                for (uint x = 1; x <= sectIndex; x++)
                {
                    // get each section in this Node
                    string sectionName = GetNodeSectionName(nid, x, ref sectionError);
                    // A section-name error ends the loop, and the node keeps the sections read so
                    // far.
                    if (sectionError != null)
                    {
                        break;
                    }

                    // create the settings collection
                    var sect = new NodeSection(nid, x, sectionName);
                    node.Sections.Add(sect);
                }
            }

            // Settings for every section are loaded right away (bDelayLoad false), and any error
            // from that step becomes the node's error.
            var err = LoadNodeSettings(ref node, false);
            if (err != null)
            {
                nvex = err;
            }

            return node;
        }

        /// <summary>
        /// Clears nvex and returns the native section count. No error is ever set, so zero sections
        /// means an empty node, not a failure.
        /// </summary>
        private static int GetNumberOfNodeSections(uint nid, ref NveException nvex)
        {
            nvex = null;
            int iRes = 0;
            if (IsCurrentProjectFileValid())
            {
                iRes = NativeMethodAccessors.GetNodeSectionCount(nid);
            }

            return iRes;
        }
        /// <summary>
        /// An empty name counts as an error even when the native call reported success. This check
        /// runs last, so its message replaces an earlier failure message from the same call.
        /// </summary>
        private static string GetNodeSectionName(uint nid, uint section, ref NveException nvex)
        {
            nvex = null;
            string sectionName = string.Empty;

            if (IsCurrentProjectFileValid())
            {
                try
                {
                    if (! NativeMethodAccessors.GetNodeSectionName(nid, section, out sectionName))
                    {
                        nvex = new NveException("Call to NVEWSFW failed to return a section at node: " + nid.ToString() + " section number: " +
                                                section.ToString());
                    }

                }
                catch (NveException ex)
                {
                    nvex = new NveException(ex.Message);
                }
            }

            if (sectionName.Length == 0)
            {
                nvex = new NveException("Call to NVEWSFW returned a empty value for section name at node: " + nid.ToString() +
                                        " section number: " + section.ToString());
            }

            return sectionName;
        }
        /// <summary>
        /// Works like GetNumberOfNodeSections, but counts the settings in one numbered section. It
        /// clears nvex and never sets it.
        /// </summary>
        private static int GetNumberOfNodeSettings(uint nid, uint section, ref NveException nvex)
        {
            nvex = null;
            int iRes = 0;
            if (IsCurrentProjectFileValid())
            {
                iRes = NativeMethodAccessors.GetNodeSettingCount(nid, section);
            }

            return iRes;
        }
        /// <summary>
        /// CloseProject restores these placeholder values, and CreateProject overwrites both with
        /// the new project's name and description.
        /// </summary>
        private string _prjName = "<PrjNameErr>";
        private string _prjDesc = "<PrjDescErr>";
    }
}
