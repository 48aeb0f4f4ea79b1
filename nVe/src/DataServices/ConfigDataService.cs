/*
 * Wraps the native project-configuration wrapper (NativeMethodAccessors) behind
 * IConfigDataService. It turns the wrapper's boolean, numeric or error-string results into
 * NveException values, which it hands to callbacks or ref parameters. Four fields hold the state
 * of one project at a time: _currentProject, _prjName, _prjDesc and _isPrjFileValid. OpenProject
 * or CreateProject sets them, CloseProject resets them, and many public methods first ask
 * IsNveProjectOpened, which needs both a project object and the valid flag. Nodes are walked by
 * number from 1 to the native count, and GetNodeItem builds each one as a typed NodeItem with its
 * sections and settings; the listing, counting, searching and opening paths all reuse it.
 * Archiving runs in two steps: GetRuntimeArchiveCommandQuestions scans the project folder and its
 * nodes to fill ArchiveOptions, and CreateRuntimeArchive hands those options to the native
 * archiver.
 */
using nVe.Utils;
using nVe.Utility;

using nVe.Notifications;

using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text;

using VWF;
using VWF_Common = VWF.VWF_Common;
using NetSimErrorType = nVe.Utils.NveException;

namespace nVe.DataServices
{
    /// <summary>
    /// This class performs the heavy lifting of calling VWF managed CSharp wrappers that encapsulate native calls to the VWF.DLL
    /// </summary>
    public class ConfigDataService : IConfigDataService
    {
        /// <summary>
        /// Project name from the last open or create; the placeholder text stands in until a name
        /// is read, and OpenProject and CloseProject put it back.
        /// </summary>
        private string _prjName = "<PrjNameErr>";
        /// <summary>
        /// The project object that node lists and the archive scan work on. A successful
        /// CreateProject or OpenProject sets it. CloseProject replaces it with an empty placeholder
        /// rather than null, so a non-null value alone does not mean a project is open.
        /// </summary>
        private ProjectItem _currentProject;
        /// <summary>
        /// Description cached at open or create time; GetProjectDescr returns it only while
        /// _isPrjFileValid is true.
        /// </summary>
        private string _prjDesc = "<PrjDescErr>";
        /// <summary>
        /// The only value IsCurrentProjectFileValid reads. While it is false, the native count and
        /// read helpers below return zero, empty or null without calling the native side.
        /// </summary>
        private bool _isPrjFileValid;
        /// <summary>
        /// Callback stored by the last GetProject call; CreateProject reports the new project
        /// through it, so a CreateProject made before any GetProject reports to no one.
        /// </summary>
        private Action<ProjectItem, NveException> _callbackGetProject;

        /// <summary>
        /// Creates the project natively and updates the shared fields. nvex is never cleared here,
        /// so it must be null on entry for a successful create to become the current project.
        /// </summary>
        public void CreateProject(ProjectItem newProject, ref NetSimErrorType nvex)
        {
            if (null == newProject)
            {
                nvex = new NetSimErrorType("Project cannot be null");
                return;
            }

            // The project path joins the Location folder and the project Name through
            // NetSimUtils.CombinePathClean, and the same Name is passed again as the project's
            // name.
            string filePath = NetSimUtils.CombinePathClean(newProject.Location, newProject.Name);
            var result = NativeMethodAccessors.CreateProject( filePath, newProject.Name, newProject.Description );

            if (!result)
            {
                // Only the folder appears in the error text; the joined path built above is not
                // part of it.
                nvex = new NetSimErrorType("failed to create: " + newProject.Location);

                // A failed create clears the valid flag, so the methods that check for an open
                // project report none afterwards, even if another project was open before.
                _isPrjFileValid = false;
            }
            else
            {
                _isPrjFileValid = true;
            }

            // Both tests are needed: result covers the native call and nvex covers an error passed
            // in by the caller.
            if (nvex == null && result)
            {
                _currentProject = newProject;
            }

            // Name and description are copied even after a failure, so they then describe the
            // attempted project, not the one in _currentProject.
            _prjName = newProject.Name;
            _prjDesc = newProject.Description;

            // When the create failed, the callback receives the previous _currentProject (possibly
            // null) together with the error.
            _callbackGetProject?.Invoke(_currentProject, nvex);
        }

        /// <summary>
        /// Adds an existing configuration file to the project as a node. It then rebuilds that node
        /// from native data through GetNodeItem, so the callback gets the same typed item
        /// GetProjectNodes would build.
        /// </summary>
        public void AddProjectNode(string cfgFile, string nodeName, Action<NodeItem, NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NetSimErrorType eAdd = null;
            // Default to no node id
            uint nid = 0;

            // A null or empty file name skips the native call and leaves nid at 0, the value that
            // also marks a native failure.
            if ((cfgFile != null) && (cfgFile.Length > 0))
            {
                // The native add returns the new node's number, or 0 when the add fails.
                nid = NativeMethodAccessors.AddNodeToProject(cfgFile, nodeName);

                if (nid == 0)
                {
                    eAdd = new NetSimErrorType("Failed to Add node: " + cfgFile);
                }
            }
            else
            {
                eAdd = new NetSimErrorType("Failed to Add node. Configuration file name is empty");
            }

            // The item is built even after a failure, so the callback always receives one. Its
            // control instance is counted after the add: with two control nodes already present, a
            // newly added control node gets 3.
            // The item's own error goes through eItem, so a failed add keeps its message instead of
            // the item error that replaced it.
            NetSimErrorType eItem = null;
            NodeItem item = GetNodeItem(nid, ref eItem);
            eAdd = eAdd ?? eItem;
            item.SetNodeControlInstance(GetNumberOfControlNodes());
            callback(item, eAdd);
        }

        /// <summary>
        /// Creates a new node of node's type by copying it into the matching subclass, then saves
        /// the project configuration. The callback gets that copy, with an error if the native
        /// create failed. It gets null when node is null, its XCfg is empty or its type has no case
        /// below.
        /// </summary>
        public void CreateProjectNode(NodeItem node, Action<NodeItem, NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NetSimErrorType eAdd = null;
            NodeItem newItem = null;
            uint nid = 0;
            // A null node or an empty XCfg returns before any native call, so neither a create nor
            // a save happens.
            if (null == node)
            {
                eAdd = new NetSimErrorType("Node to add was not specified");
            }
            else if (node.XCfg.Length == 0)
            {
                eAdd = new NetSimErrorType("Failed to Add node. Configuration file name is empty");
            }
            else
            {
                // To add a node to a project, we need:
                // 1) Path to the xcf file (how we access the project)
                // 2) The dll (model to add)
                // 3) The spreadsheet
                NativeMethodAccessors.NLogV("Creating node : " + node.NodeType.ToString());

                // Each case builds the subclass copy first, so the native call reads the dll,
                // spreadsheet, executable or definition paths through the copy rather than through
                // node.
                switch (node.NodeType)
                {
                    case VWF_Common.EvwNodeType.VWF_GAP_NODE:
                        newItem = new GapNode( node );
                        nid = NativeMethodAccessors.CreateGapNode( newItem.XCfg, newItem.GetNodeDll(),
                                                                   newItem.GetNodeIOXls(), newItem.NodeName );
                        // Only the control types (GAP, user control, EGD) get a control instance
                        // number, taken from the control-node count read after the native create.
                        if ( nid != 0 )
                        {
                            newItem.SetNodeControlInstance(GetNumberOfControlNodes());
                        }
                        break;

                    case VWF_Common.EvwNodeType.VWF_USERCONTROL_NODE:
                        newItem = new UserControlNode( node );
                        nid = NativeMethodAccessors.CreateUserControlNode( newItem.XCfg, newItem.GetNodeDll(),
                                                                           newItem.GetNodeIOXls(), newItem.NodeName );
                        if ( nid != 0 )
                        {
                            newItem.SetNodeControlInstance(GetNumberOfControlNodes());
                        }
                        break;

                    case VWF_Common.EvwNodeType.VWF_EGD_NODE:
                        newItem = new EgdControlNode( node );
                        nid = NativeMethodAccessors.CreateEgdControlNode( newItem.XCfg, newItem.NodeName );
                        if ( nid != 0 )
                        {
                            newItem.SetNodeControlInstance(GetNumberOfControlNodes());
                        }
                        break;

                    case VWF_Common.EvwNodeType.VWF_OBTANIXMODEL_NODE:
                        newItem = new ObtanixNode( node );
                        // The Obtanix and EGD model cases pass an empty string in the third slot;
                        // only the external model case passes its own arguments there.
                        nid = NativeMethodAccessors.CreateObtanixModelNode( newItem.XCfg, newItem.GetNodeModelExe(),
                                                                             string.Empty, newItem.NodeName );
                        break;

                    case VWF_Common.EvwNodeType.VWF_EXTERNALMODEL_NODE:
                        newItem = new ExternalModelNode(node);
                        nid = NativeMethodAccessors.CreateExternalModelNode(newItem.XCfg, newItem.GetNodeModelExe(),
                                                                             newItem.GetNodeModelExeArguments(), newItem.NodeName);
                        break;

                    case VWF_Common.EvwNodeType.VWF_MOKU_EGD_MODEL_NODE:
                        newItem = new EgdModelNode(node);
                        nid = NativeMethodAccessors.CreateEgdModelNode(newItem.XCfg, newItem.GetNodeEgdDefinition(),
                                                                       string.Empty, newItem.NodeName);
                        break;

                    // An unhandled type leaves newItem null and nid 0, so the failure branch below
                    // builds its message from node's XCfg.
                    default:
                        NativeMethodAccessors.NLogW(
                            "TO DO -- Add create node method for :" + $" {node.NodeType}");
                        break;
                }

                // (newItem ?? node) picks the copy's XCfg when a case ran and the original's when
                // none did.
                if ( nid == 0 )
                {
                    // Add failed
                    eAdd = new NetSimErrorType("Failed to Add node: " + (newItem ?? node).XCfg);
                }
                else
                {
                    // Record the node id in our cache
                    newItem.NodeID = nid;
                    // The id is stored before the description is set. A failed description still
                    // returns the created item, now carrying an error.
                    if ( !NativeMethodAccessors.SetNodeDescription( newItem.NodeID, newItem.Description ) )
                    {
                        // Failed to set the node description for the node
                        eAdd = new NetSimErrorType(
                            $"Failed to Update node ({newItem.NodeID})"+
                            $" :{newItem.NodeName}" );
                    }
                }
                // Configuration 0 is saved after every attempt that reached the switch, successful
                // or not; SaveProject uses the same 0 for the project configuration.
                NativeMethodAccessors.SaveCfgFile(0);
            }

            // The callback runs once on every path that passed the null-callback check.
            callback(newItem, eAdd);
        }

        /// <summary>
        /// Removes the node natively by NodeID only; XCfg just appears in the error text.
        /// _currentProject.NodeItems is not changed here, and GetProjectNodes rebuilds that list on
        /// its next call.
        /// </summary>
        public void RemoveProjectNode(NodeItem node, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NetSimErrorType nvex = null;

            if (null == node)
            {
                nvex = new NetSimErrorType("Node to remove was not specified");
            }
            else
            {
                // A node that was never created has NodeID 0, and the result then depends on how
                // the native side treats 0.
                if (!NativeMethodAccessors.RemoveNode(node.NodeID))
                {
                    nvex = new NetSimErrorType("Failed to Remove node (" + node.NodeID + ") :" + node.XCfg);
                }
            }
            callback(nvex);
        }

        /// <summary>
        /// Reads one setting by section and setting name rather than by number. def, type, descr,
        /// unit, min and max go in as starting values that the native call may overwrite. With the
        /// project flag false it returns null and leaves nvex null, so a caller must test both.
        /// </summary>
        public NodeSetting GetNodeSettingEx(uint nid, string section, string setting, string def, string type, string descr, string unit, string min,
            string max, ref NetSimErrorType nvex)
        {
            nvex = null;

            NodeSetting newnodesetting = null;

            if (IsCurrentProjectFileValid())
            {
                try
                {
                    newnodesetting = new NodeSetting(nid);

                    // Only these locals are passed by ref; the native outputs land here before
                    // they are copied onto the setting. The def output is not copied, so DefValue
                    // stays unset here, unlike in GetNodeSetting.
                    string newdef = def;
                    string newtype = type;
                    string newdescr = descr;
                    string newunit = unit;
                    string newmin = min;
                    string newmax = max;

                    newnodesetting.Value = NativeMethodAccessors.GetNodeCfgItemSettingEx(nid, section, setting, ref newdef, ref newtype, ref newdescr, ref newunit, ref newmin, ref newmax);
                    newnodesetting.Type = newtype;
                    newnodesetting.Desc = newdescr;
                    newnodesetting.Unit = newunit;
                    newnodesetting.MinVal = newmin;
                    newnodesetting.MaxVal = newmax;
                    newnodesetting.SectionName = section;
                   }
                catch (Exception e)
                {
                    // An exception from the native wrapper becomes nvex, and the setting object,
                    // already created and possibly partly filled, is still returned.
                    nvex = new NetSimErrorType(e.Message);
                }
            }

            return newnodesetting;
        }

        /// <summary>
        /// Returns fullString with subString and the separator after it removed. When subString is
        /// found ignoring case, the first subString.Length + 1 characters are cut from the original
        /// string, which keeps its casing, so subString must be a leading prefix followed by
        /// exactly one separator. Example: D:\Sims\Plant\Node1 with d:\sims\plant gives Node1,
        /// because 13 + 1 characters are removed. When subString is not found, the lowercased
        /// fullString comes back. A fullString no longer than subString gives an empty result; a
        /// null fullString throws, and every caller catches that.
        /// </summary>
        private static string RemoveSubstring(string fullString, string subString)
        {
            string nodePath = fullString.ToLower(System.Globalization.CultureInfo.CurrentCulture)
                .Replace(
                    subString.ToLower(System.Globalization.CultureInfo.CurrentCulture) + "\\",
                    "");

            if (fullString.Contains(subString, StringComparison.CurrentCultureIgnoreCase))
            {
                nodePath = fullString.Length > subString.Length ? fullString.Remove(0, subString.Length + 1) : string.Empty;
            }

            return nodePath;
        }

        /// <summary>
        /// Archives the logs from NveDataConst.NveAppDataLocation into archiveNameWPath. The native
        /// side signals failure only through a non-empty err, which becomes the callback's
        /// exception; otherwise the callback gets null.
        /// </summary>
        public void CreateLogZip(string archiveNameWPath, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            if (archiveNameWPath == null)
            {
                callback(new NveException("Must specify an archive name"));
                return;
            }

            // The open-project check comes before the native call, so nothing is archived while no
            // project is open.
            if (!IsNveProjectOpened())
            {
                callback(new NveException("Can only create an archive when a project is open"));
                return;
            }

            NativeMethodAccessors.ArchiveLogs(archiveNameWPath, NveDataConst.NveAppDataLocation, out string err);
            if (!string.IsNullOrEmpty(err))
            {
                callback(new NveException(err));
                return;
            }

            callback(null);
        }

        /// <summary>
        /// Sets ToolkitFiles when any file at any depth under projectPath ends in .wtool, .wset or
        /// .wbind. It stops at the first match and never clears the flag, so a flag already true
        /// stays true.
        /// </summary>
        private static void HandleToolKitFiles(ref ArchiveOptions ao, string projectPath)
        {
            // The extension tests run on the full path and ignore case, so a file such as A.WTOOL
            // also matches.
            foreach (var file in Directory.EnumerateFiles(projectPath ?? "", "*.*", SearchOption.AllDirectories))
            {
                if (file.EndsWith(".wtool", StringComparison.CurrentCultureIgnoreCase) ||
                    file.EndsWith(".wset", StringComparison.CurrentCultureIgnoreCase) ||
                    file.EndsWith(".wbind", StringComparison.CurrentCultureIgnoreCase))
                {
                    ao.ToolkitFiles = true;
                    return;
                }
            }
        }


        /// <summary>
        /// Unlike the other folder scans, this one looks only in the top folder, and a single .ps1
        /// or .bat file there sets LegacyFiles.
        /// </summary>
        private static void HandleNetSimLegacyFiles(ref ArchiveOptions ao, string projectPath)
        {
            foreach (var file in Directory.EnumerateFiles(projectPath ?? "", "*.*", SearchOption.TopDirectoryOnly))
            {
                if (file.EndsWith(".ps1", StringComparison.CurrentCultureIgnoreCase) ||
                    file.EndsWith(".bat", StringComparison.CurrentCultureIgnoreCase))
                {
                    ao.LegacyFiles = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Sets ControlAssistantFiles on the first file, at any depth, ending in .ws, .ts, .wwi or
        /// .gs, ignoring case.
        /// </summary>
        private static void HandleControlAssistantFiles(ref ArchiveOptions ao, string projectPath)
        {
            foreach (var file in Directory.EnumerateFiles(projectPath ?? "", "*.*", SearchOption.AllDirectories))
            {
                if (file.EndsWith(".ws", StringComparison.CurrentCultureIgnoreCase) ||
                    file.EndsWith(".ts", StringComparison.CurrentCultureIgnoreCase) ||
                    file.EndsWith(".wwi", StringComparison.CurrentCultureIgnoreCase) ||
                    file.EndsWith(".gs", StringComparison.CurrentCultureIgnoreCase)
                )
                {
                    ao.ControlAssistantFiles = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Unlike the flag scans, this one does not stop at the first match: it appends the full
        /// path of every .gap3 or .gap4 file under the project to GapFiles, which must already
        /// exist.
        /// </summary>
        private static void HandleGapFiles(ref ArchiveOptions ao, string projectPath)
        {
            foreach (var file in Directory.EnumerateFiles(projectPath ?? "", "*.*", SearchOption.AllDirectories))
            {
                if (file.EndsWith(".gap3", StringComparison.CurrentCultureIgnoreCase) ||
                    file.EndsWith(".gap4", StringComparison.CurrentCultureIgnoreCase)
                )
                {
                    ao.GapFiles.Add(file);
                }
            }
        }

        /// <summary>
        /// Scans an Obtanix node's folder. Any .nsi file other than __nce_boot sets SnapshotFiles,
        /// and any .exe whose name differs from the node's model executable sets ExtraModels. A
        /// directory or path error goes to the callback and returns false, which makes the caller
        /// stop its node loop.
        /// </summary>
        private static bool HandleObtanixNode(ref ArchiveOptions ao, string projectPath, NodeItem nodeItem,
            Action<NveException> callback)
        {
            // Only Parent is used, the folder that holds the node's configuration file; building a
            // DirectoryInfo does not touch the disk.
            var dirInfo = new DirectoryInfo(nodeItem.XCfg);

            try
            {
                // Example: XCfg D:\Sims\Plant\Node1\n.xcf with projectPath D:\Sims\Plant gives
                // Node1, so the loop scans D:\Sims\Plant\Node1. A configuration directly in the
                // project folder gives an empty part, and the project folder itself is scanned.
                var nodePath = RemoveSubstring(dirInfo.Parent?.FullName, projectPath);

                var dllExe = nodeItem.GetNodeModelExe();

                foreach (var file in Directory.EnumerateFiles(Path.Combine(projectPath, nodePath), "*.*",
                    SearchOption.TopDirectoryOnly))
                {
                    var fileInfo = new FileInfo(file);
                    // Extension includes the dot; compared with "nsi" it never matched.
                    if (fileInfo.Extension.Equals(".nsi", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Replace removes the extension text from the name, so __nce_boot.nsi
                        // becomes __nce_boot and is skipped; every other .nsi file counts as a
                        // snapshot.
                        if (fileInfo.Name.Replace(fileInfo.Extension, "").Equals("__nce_boot",
                                StringComparison.CurrentCultureIgnoreCase))
                        {
                            continue;
                        }
                        ao.SnapshotFiles = true;
                    }
                    else if (fileInfo.Extension.Equals(".exe", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Name is the file name without its folder, so it can equal dllExe only
                        // when dllExe is a bare file name with its extension, such as model.exe.
                        if (fileInfo.Name.Equals(dllExe, StringComparison.CurrentCultureIgnoreCase) is false)
                        {
                            ao.ExtraModels = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                callback(new NveException(e.Message, e.InnerException));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Scans a GAP node's folder for .nsi snapshots other than __nce_boot and sets
        /// SnapshotFiles. Unlike the Obtanix scan, it does not look at executables. Errors go to
        /// the callback and return false.
        /// </summary>
        private static bool HandleGapNode(ref ArchiveOptions ao, string projectPath, NodeItem nodeItem,
            Action<NveException> callback)
        {
            var dirInfo = new DirectoryInfo(nodeItem.XCfg);

            try
            {
                string nodePath = string.Empty;
                // A node whose configuration sits directly in the project folder is handled here.
                if (string.Compare(dirInfo.Parent?.FullName, projectPath, StringComparison.CurrentCultureIgnoreCase) ==
                    0)
                {
                    nodePath = projectPath;
                }
                else
                {
                    var tempPath = RemoveSubstring(dirInfo.Parent?.FullName, projectPath);
                    // Joined with a literal backslash rather than Path.Combine: Node1 under
                    // D:\Sims\Plant gives D:\Sims\Plant\Node1.
                    nodePath = projectPath + "\\" + tempPath;
                }

                // The *.nsi search pattern does the filtering here, so unlike the Obtanix scan the
                // loop does not compare each file's Extension.
                foreach (var file in Directory.EnumerateFiles(nodePath, "*.nsi", SearchOption.TopDirectoryOnly))
                {
                    var fileInfo = new FileInfo(file);
                    if (fileInfo.Name.Replace(fileInfo.Extension, "").Equals("__nce_boot",
                            StringComparison.CurrentCultureIgnoreCase))
                    {
                        continue;
                    }

                    ao.SnapshotFiles = true;
                }
            }
            catch (Exception e)
            {
                callback(new NveException(e.Message, e.InnerException));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same snapshot scan as for GAP nodes. The folder comes from Path.Combine with the
        /// relative part, so a configuration stored directly in the project folder makes the scan
        /// run on the project folder.
        /// </summary>
        private static bool HandleUserControlNode(ref ArchiveOptions ao, string projectPath, NodeItem nodeItem,
            Action<NveException> callback)
        {
            var dirInfo = new DirectoryInfo(nodeItem.XCfg);

            try
            {
                var nodePath = RemoveSubstring(dirInfo.Parent?.FullName, projectPath);
                foreach (var file in Directory.EnumerateFiles(Path.Combine(projectPath, nodePath), "*.nsi",
                    SearchOption.TopDirectoryOnly))
                {
                    var fileInfo = new FileInfo(file);
                    if (fileInfo.Name.Replace(fileInfo.Extension, "").Equals("__nce_boot",
                            StringComparison.CurrentCultureIgnoreCase))
                    {
                        continue;
                    }

                    ao.SnapshotFiles = true;
                }
            }
            catch (Exception e)
            {
                callback(new NveException(e.Message, e.InnerException));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills ao from four project-wide folder scans and then a per-node scan. It returns true
        /// only when every cached node type was handled. Nodes come from the cached
        /// _currentProject.NodeItems, which this method does not reload (GetProjectNodes is the
        /// method here that fills it), and an empty list skips the node checks.
        /// </summary>
        public bool GetRuntimeArchiveCommandQuestions(string projectPath, ArchiveOptions ao, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            if (ao is null)
            {
                callback(new NveException("Archive options were not specified. Aborting archive creation"));
                return false;
            }

            if (projectPath is null)
            {
                callback(new NveException("Project path was not specified. Aborting archive creation"));
                return false;
            }


            if (!IsNveProjectOpened())
            {
                callback(new NveException("Can only create an archive when a project is open"));
                return false;
            }

            // The folder scans run outside any try block, so a missing or unreadable projectPath
            // ends this method with an exception instead of a callback.
            HandleToolKitFiles(ref ao, projectPath);
            HandleControlAssistantFiles(ref ao, projectPath);
            HandleNetSimLegacyFiles(ref ao, projectPath);
            HandleGapFiles(ref ao, projectPath);

            // Types match exactly through GetType, so a subclass of a listed type does not match.
            // A CustomModelNode or a plain NodeItem from GetNodeItem reaches the unknown-type
            // branch and aborts the scan.
            foreach (var nodeItem in _currentProject.NodeItems)
            {
                // OBTANIX
                if (nodeItem.GetType() == typeof(ObtanixNode))
                {
                    if (HandleObtanixNode(ref ao, projectPath, nodeItem, callback) is false)
                    {
                        return false;
                    }

                    continue;
                }

                // External model, EGD model and EGD control nodes add nothing to the options and
                // are simply passed over.
                if (nodeItem.GetType() == typeof(ExternalModelNode))
                {
                    continue;
                }

                if (nodeItem.GetType() == typeof(EgdModelNode))
                {
                    continue;
                }

                if (nodeItem.GetType() == typeof(EgdControlNode))
                {
                    continue;
                }

                // GAP NODES
                if (nodeItem.GetType() == typeof(GapNode))
                {
                    if (HandleGapNode(ref ao, projectPath, nodeItem, callback) is false)
                    {
                        return false;
                    }

                    continue;
                }

                // USER CONTROL NODES
                if (nodeItem.GetType() == typeof(UserControlNode))
                {
                    if (HandleUserControlNode(ref ao, projectPath, nodeItem, callback) is false)
                    {
                        return false;
                    }

                    continue;
                }

                // The first unrecognised node stops the scan with false; flags already set in ao
                // by earlier steps stay set.
                callback(new NveException("Unknown Node Type. Aborting archive creation"));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Passes the flags, IpMap and GapFiles in ao straight to the native archiver and logs how
        /// long the call took. The callback gets an error only when the native err text is
        /// non-empty.
        /// </summary>
        public void CreateRuntimeArchive(string archiveNameWPath, ArchiveOptions ao, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            if (archiveNameWPath == null)
            {
                callback(new NveException("Must specify an archive name"));
                return;
            }

            if (ao is null)
            {
                callback(new NveException("Must specify archive options"));
                return;
            }

            if (!IsNveProjectOpened())
            {
                callback(new NveException("Can only create an archive when a project is open"));
                return;
            }

            Stopwatch watch = Stopwatch.StartNew();

            // IpMap goes through as the caller set it; GetRuntimeArchiveCommandQuestions fills the
            // other options but not this one.
            NativeMethodAccessors.CreateRuntimeArchive(archiveNameWPath, ao.IpMap, ao.LegacyFiles,
                ao.SnapshotFiles, ao.ExtraModels, ao.ToolkitFiles, ao.ControlAssistantFiles, ao.GapFiles, out string err);

            watch.Stop();

            var elapsedMilliseconds = watch.ElapsedMilliseconds;

            // Milliseconds are divided by 1000.0 so the log shows fractional seconds, e.g. 2500 ms
            // is logged as 2.5 seconds; the time is logged whether or not the archive succeeded.
            NativeMethodAccessors.NLogN($"Spent {elapsedMilliseconds / 1000.0} seconds creating the archive");

            if (!string.IsNullOrEmpty(err))
            {
                callback(new NveException("Failed to create the archive. " + err));
                return;
            }

            callback(null);
        }

        /// <summary>
        /// The native speed call returns no result, so once a project is open the callback always
        /// gets null.
        /// </summary>
        public void SetRunSpeed(VWF.VWF_Common.CESpeed ers, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            if (!IsNveProjectOpened())
            {
                callback(new NveException("Cannot update Run Speed setting. No Project is Loaded"));
                return;
            }

            NativeMethodAccessors.SetRunSpeed(ers);

            callback(null);
        }

        public void GetATInfo(Action<uint, string, NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eGet = null;
            uint port = 0;
            string ip = "127.0.0.1";

            if( !IsNveProjectOpened() )
            {
                eGet = new NveException( "Cannot read AT Setting. No Project is Loaded" );
                callback( port, ip, eGet );
                return;
            }

            if (!(NativeMethodAccessors.GetAtInfo(out port, out ip)))
            {
                eGet = new NveException("Could not read AT Settings");
            }
            callback(port, ip, eGet);
        }

        public void SetATInfo(uint port, string ip, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eSet = null;

            if( !IsNveProjectOpened() )
            {
                eSet = new NveException( "Cannot update AT Settings. No Project is Loaded" );
                callback( eSet );
                return;
            }

            // The port is narrowed to int for the native call; unless overflow checking is
            // enabled, a value above int.MaxValue such as 4294967295 arrives as -1.
            if (!(NativeMethodAccessors.SetAtInfo(((int)port), ip)))
            {
                eSet = new NveException("Could not update AT Settings");
            }
            callback(eSet);
        }

        /// <summary>
        /// Stores the callback so CreateProject can reuse it, then answers at once with
        /// _currentProject. After CloseProject that is the empty placeholder together with the No
        /// Project error; before any open it is null.
        /// </summary>
        public void GetProject(Action<ProjectItem, NveException> callback)
        {
            _callbackGetProject = callback ?? throw new ArgumentNullException( nameof( callback ) );

            NetSimErrorType nvex = null;

            if (!IsNveProjectOpened())
            {
                nvex = new NetSimErrorType("No Project is Loaded");
            }

            ProjectItem newItem = _currentProject;

            _callbackGetProject( newItem, nvex );
        }

        /// <summary>
        /// Rebuilds _currentProject.NodeItems from native data: it clears the list, then adds nodes
        /// 1 to the count until one fails to build. The callback receives a new array holding the
        /// same item objects as the cached list.
        /// </summary>
        public void GetProjectNodes(Action<NodeItem[], NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eGet = null;

            if (!IsNveProjectOpened())
            {
                // Project is not loaded.
                eGet = new NveException("No Project is Loaded");
                callback(null, eGet);
                return;
            }

            int ncount = GetNumberOfNodes(ref eGet);

            // The list is cleared before the count is checked, so an empty project or a failed
            // read leaves an empty cached list, which the archive scan then sees.
            _currentProject.NodeItems.Clear();
            if (ncount <= 0 || eGet != null)
            {
                if (eGet != null)
                {
                    callback(null, eGet);
                    return;
                }
                callback(null, null);
                return;
            }

            for (uint n = 1; n <= ncount; n++)
            {
                // always pass in the error
                NodeItem newItem = GetNodeItem(n, ref eGet);
                // The node that failed is not added; nodes read before it stay in the list and go
                // to the callback together with the error.
                if (eGet != null)
                    break;
                _currentProject.NodeItems.Add(newItem);
            }

            callback(_currentProject.NodeItems.ToList().ToArray(), eGet);
        }

        /// <summary>
        /// Counts the nodes of one type by building every node in full through GetNodeItem, which
        /// also reads all sections and settings. A read error stops the count and returns the
        /// partial number without reporting an error; with no project open the result is 0.
        /// </summary>
        public int GetNumberOfNodes(VWF.VWF_Common.EvwNodeType nodeType)
        {
            var num = 0;

            if (!IsNveProjectOpened())
                return num;

            NveException ee = null;
            // always pass in the error
            int ncount = GetNumberOfNodes(ref ee);
            if (ncount > 0 && ee == null)
            {
                for (uint n = 1; n <= ncount; n++)
                {

                    // always pass in the error
                    NodeItem item = GetNodeItem(n, ref ee);
                    if (ee != null)
                    {
                        break;
                    }
                    if (item.NodeType == nodeType)
                        num++;
                }

            }

            return num;
        }

        /// <summary>
        /// Counts GAP, user control and EGD control nodes in the same way, e.g. nodes GAP, Obtanix,
        /// EGD give 2. This is the same type set that OpenProject and GetFirstControlNode treat as
        /// control nodes.
        /// </summary>
        public int GetNumberOfControlNodes()
        {
            var num = 0;

            if (!IsNveProjectOpened())
                return num;

            NveException ee = null;
            // always pass in the error
            int ncount = GetNumberOfNodes(ref ee);
            if (ncount > 0 && ee == null)
            {
                for (uint n = 1; n <= ncount; n++)
                {

                    // always pass in the error
                    NodeItem item = GetNodeItem(n, ref ee);
                    if (ee != null)
                    {
                        break;
                    }
                    if (item.NodeType == VWF_Common.EvwNodeType.VWF_GAP_NODE ||
                        item.NodeType == VWF_Common.EvwNodeType.VWF_USERCONTROL_NODE ||
                        item.NodeType == VWF_Common.EvwNodeType.VWF_EGD_NODE )
                        num++;
                }

            }

            return num;
        }

        /// <summary>
        /// Appends sections 1 to the native count to node.Sections without clearing it first. The
        /// callback gets the whole list, including any sections it already held.
        /// </summary>
        public void GetSections(NodeItem node, Action<NodeSection[], NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eGet = null;
            if( !IsNveProjectOpened() )
            {
                // Project is not loaded.
                eGet = new NveException( "No Project is Loaded" );
                callback( null, eGet );
                return;
            }

            if( node == null )
            {
                eGet = new NveException( "No Project is Loaded" );
                callback( null, eGet );
                return;
            }

            if( node.NodeID == 0 )
            {
                eGet = new NveException( "Node ID is not set." );
                callback( null, eGet );
                return;
            }

            // The count helper returns 0 while the project file flag is false, which leads to the
            // no-sections message below rather than a project error.
            int stotal = GetNumberOfNodeSections( node.NodeID, ref eGet );
            if (stotal > 0)
            {
                for (uint s = 1; s <= stotal; s++)
                {
                    // always pass in the error
                    string sectionName = GetNodeSectionName(node.NodeID, s, ref eGet);
                    // A failed section name stops the loop; the sections read before it still go
                    // to the callback together with that error.
                    if (eGet != null)
                        break;

                    var section = new NodeSection(node.NodeID, s, sectionName);
                    node.Sections.Add(section);
                }

                callback(node.Sections.ToArray(), eGet);
                return;

            }
            if (eGet != null)
            {
                callback(null, eGet);
                return;
            }

            eGet = new NveException("No sections were found for node " + node.NodeName + ".");
            callback(null, eGet);
        }

        /// <summary>
        /// Returns 0, with no error, when any precondition is missing: no open project, a null
        /// section, node id 0, section number 0 or an empty section name. Only when all of them
        /// hold is the native count asked.
        /// </summary>
        public int GetNumberOfSettings(NodeSection section)
        {
            var num = 0;

            if (!IsNveProjectOpened())
                return num;

            if( section == null )
            {
                return num;
            }

            if( section.NodeID == 0 )
            {
                return num;
            }

            if( section.SectionNumber == 0 )
            {
                return num;
            }

            if( section.SectionName.Length == 0 )
            {
                return num;
            }

            num = NativeMethodAccessors.GetNodeSettingCount(section.NodeID, section.SectionNumber);

            return num;
        }

        /// <summary>
        /// Appends settings 1 to the native count to section.Settings without clearing the list
        /// first. The first failing setting is not added; it stops the loop and its error goes to
        /// the callback with the settings read so far.
        /// </summary>
        public void GetSettings(NodeSection section, Action<NodeSetting[], NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eGet = null;
            if( !IsNveProjectOpened() )
            {
                // Project is not loaded.
                eGet = new NveException( "No Project is Loaded" );
                callback( null, eGet );
                return;
            }

            if( section == null )
            {
                eGet = new NveException( "No Project is Loaded" );
                callback( null, eGet );
                return;
            }

            if( section.NodeID == 0 )
            {
                eGet = new NveException( "Section node ID is not valid" );
                callback( null, eGet );
                return;
            }

            if( section.SectionNumber == 0 )
            {
                eGet = new NveException( "Section number is not valid" );
                callback( null, eGet );
                return;
            }

            if( section.SectionName.Length == 0 )
            {
                eGet = new NveException( "Section name is empty" );
                callback( null, eGet );
                return;
            }

            // The count helper gives 0 both for an empty section and for a false project file
            // flag; with no error set, both end in the configuration-file message below.
            int settingCount = GetNumberOfNodeSettings(section.NodeID, section.SectionNumber, ref eGet);
            if (settingCount > 0)
            {

                for (uint n = 1; n <= settingCount; n++)
                {
                    // The section name is passed as well, because GetNodeSetting reads the value
                    // by section name and setting name once it has the setting's name.
                    NodeSetting newset = GetNodeSetting(section.NodeID, section.SectionNumber, n, section.SectionName, ref eGet);
                    if (eGet != null)
                        break;
                    section.Settings.Add(newset);
                }

                callback(section.Settings.ToList().ToArray(), eGet);
                return;

            }

            if (eGet != null)
            {
                callback(null, eGet);
                return;
            }

            eGet = new NveException("No Configuration File is Loaded");
            callback(null, eGet);
        }

        /// <summary>
        /// Reads setting number setting of section number section: first its name, then its value
        /// and attributes by section name and setting name. With the project flag false it returns
        /// null with nvex null, and a failed name read returns null with an error.
        /// </summary>
        public NodeSetting GetNodeSetting(uint nid, uint section, uint setting, string sectionName, ref NetSimErrorType nvex)
        {
            nvex = null;

            NodeSetting newnodesetting = null;

            if (IsCurrentProjectFileValid())
            {

                try
                {
                    string settingname;

                    // Only a true result creates the setting object, so on a failed name read
                    // nothing else is queried.
                    if (!(NativeMethodAccessors.GetNodeSettingName(nid, section, setting, out settingname)))
                    {
                        nvex = new NetSimErrorType("Call to NVEWSFW returned an empty" +
                            $" setting name at node: {nid} section number: {section}");
                    }
                    else
                    {
                        newnodesetting = new NodeSetting(nid, section, setting, settingname);

                        // The attribute strings start empty, so any the native call leaves
                        // unchanged read back as empty strings.
                        string def = string.Empty;
                        string type = string.Empty;
                        string descr = string.Empty;
                        string unit = string.Empty;
                        string min = string.Empty;
                        string max = string.Empty;

                        newnodesetting.Value = NativeMethodAccessors.GetNodeCfgItemSettingEx(nid, sectionName, settingname, ref def, ref type, ref descr, ref unit, ref min, ref max);

                        // Only string-typed settings get this mapping; other types keep the
                        // undefined marker as their DefValue.
                        if (type == "string" && def == NveAppAttributes.ConfigStrDefaultUndef)
                        {
                            //DT #18318
                            //  For an empty default of UNDEFINED
                            //  NVE GUI to have a UI widget/value of empty string
                            newnodesetting.DefValue = string.Empty;
                        }
                        else
                        {
                            newnodesetting.DefValue = def;
                        }

                        newnodesetting.Type = type;
                        newnodesetting.Desc = descr;
                        newnodesetting.Unit = unit;
                        newnodesetting.MinVal = min;
                        newnodesetting.MaxVal = max;
                        newnodesetting.SectionName = sectionName;
                    }
                }

                catch (Exception e)
                {
                    nvex = new NetSimErrorType(e.Message);
                }
            }

            return newnodesetting;
        }

        /// <summary>
        /// Tells the native side that node nid's port settings changed. There is no open-project
        /// check, so the native result alone decides whether an error is reported.
        /// </summary>
        public void SendPortSetCfgChanged(uint nid, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eSend = null;

            if (!NativeMethodAccessors.CfgChanged(nid, VWF_Common.CfgType.PortSettingsChg))
            {
                eSend = new NveException("Could not update Port Settings for node: " + nid);
            }

            callback(eSend);
        }

        /// <summary>
        /// Saves configuration 0, which the error text calls the project config; SaveProjectNode
        /// saves a single node's file by its own id.
        /// </summary>
        public void SaveProject(Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eSove = null;

            if (!NativeMethodAccessors.SaveCfgFile(0))
            {
                eSove = new NveException("Could not save Project config");
            }

            callback(eSove);
        }

        /// <summary>
        /// Changes one project-level setting through the native side and reports a false result as
        /// an error; this method itself calls no save.
        /// </summary>
        public void UpdateProjectSetting(string setting, string newValue, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eSet = null;

            if( !IsNveProjectOpened() )
            {
                eSet = new NveException( "Cannot update setting: " + setting + ". No Project is Loaded");
                callback( eSet );
                return;
            }

            //no need to get value return parameter
            if (!NativeMethodAccessors.UpdateProjectSetting(setting, newValue))
            {
                eSet = new NveException("Could not update Project setting");
            }
            callback(eSet);
        }

        public void UpdateProjectNodeSetting(uint nid, string setting, string newValue, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eSet = null;

            if( !IsNveProjectOpened() )
            {
                eSet = new NveException( "Cannot update project setting: " + setting + 
                    $" for node ({nid}). No Project is Loaded");
                callback( eSet );
                return;
            }

            //no need to get value return parameter
            if (!(NativeMethodAccessors.UpdateProjectNodeSetting(nid, setting, newValue)))
            {
                eSet = new NveException("Cannot update project setting: " + setting + $" for node ({nid}).");
            }
            callback(eSet);
        }

        /// <summary>
        /// Every result other than GPS_ValueReturned is logged and gives back sDefault, so a caller
        /// cannot tell a stored value equal to sDefault from a failure. GPS_GenerateError logs the
        /// read message and any other failing result logs the create message. There is no
        /// open-project check.
        /// </summary>
        public string GetProjectSetting(string sName, string sDefault, string sDescription)
        {
            // Get the setting
            NativeMethodAccessors.GetProjectSettingType gpsError = NativeMethodAccessors.GetProjectSetting(
                sName, sDefault, sDescription, out string sValue );
            if( gpsError != NativeMethodAccessors.GetProjectSettingType.GPS_ValueReturned )
            {
                if ( NativeMethodAccessors.GetProjectSettingType.GPS_GenerateError == gpsError )
                {
                    // Error trying to read config setting
                    NativeMethodAccessors.NLogE( "Could not read Project setting: " + sName );
                }
                else
                {
                    // Error trying to generate config setting if not there
                    NativeMethodAccessors.NLogE( "Could not create Project setting: " + sName );
                }

                return sDefault;
            }

            return sValue;
        }

        /// <summary>
        /// sDef is not passed on; the native call gets an empty default and an empty description.
        /// On a failed read, the out value the native call left is still returned and only a log
        /// line records the failure. With no project open the result is an empty string.
        /// </summary>
        public string GetProjectNodeSetting(uint nid, string setting, string sDef)
        {
            if (!IsNveProjectOpened())
            {
                NativeMethodAccessors.NLogE( "Cannot get project setting: "+setting +
                    $" for node ({nid}). No Project is Loaded");
                return "";
            }

            //no need to get value return parameter
            if (!(NativeMethodAccessors.GetProjectNodeSetting(nid, setting, "", "", out string newValue)))
            {
                NativeMethodAccessors.NLogE( "Cannot get project setting: "+setting +
                    $" for node ({nid}).");
            }
            return newValue;
        }

        /// <summary>
        /// Sets the description natively only. _prjDesc keeps the value read at open or create, so
        /// GetProjectDescr does not reflect this change until the project is opened again.
        /// </summary>
        public void UpdateProjectDescr(string sValue, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eSet = null;

            if( !IsNveProjectOpened() )
            {
                eSet = new NveException( "Cannot update description. No Project is Loaded" );
                callback( eSet );
                return;
            }

            if( !NativeMethodAccessors.SetProjectDescription( sValue ) )
            {
                eSet = new NveException( "Could not update Project description" );
            }
            callback(eSet);
        }

        /// <summary>
        /// Unlike the callback methods, this one throws the NveException when the project file flag
        /// is false and otherwise returns the cached _prjDesc.
        /// </summary>
        public string GetProjectDescr()
        {
            NetSimErrorType nvex = null;
            string projectDesription = GetProjectDescription(ref nvex);

            if (nvex != null)
            {
                throw nvex;
            }

            return projectDesription;
        }

        /// <summary>
        /// Opens the project natively, which fills _prjName and _prjDesc by ref, builds
        /// _currentProject and reports it before the start-up work. That work then sets auto-kill
        /// and kills Obtanix models, matches node instances to the node count, and logs the IPs of
        /// each control node. If killing the models fails, the callback runs a second time with an
        /// error.
        /// </summary>
        public void OpenProject(string strPath, Action<ProjectItem, NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            // Cleared first, so a failed open leaves no project counted as open even though
            // _currentProject still holds the previous object.
            _isPrjFileValid = false;

            _prjName = "<PrjNameErr>";
            _prjDesc = "<PrjDescErr>";

            // The name and description fields are passed by ref, so the native call writes
            // straight into the shared fields; on failure they may hold the placeholders or
            // partial values.
            if (!(NativeMethodAccessors.OpenProject(strPath, ref _prjName, ref _prjDesc)))
            {
                callback(null,
                    new NveException("Failed to load project: " + strPath + ". Refer to the LogView for details"));
                return;
            }
            _isPrjFileValid = true;

            // Setup the project item parameters
            var prjFilename = Path.GetFileName(strPath);
            // Example: D:\Sims\p1 gives file name p1 and folder D:\Sims; Location keeps the folder
            // and FilePath joins the two again.
            var prjPath = Path.GetDirectoryName(strPath);

            _currentProject = new ProjectItem(_prjName, _prjDesc)
                {Location = prjPath, FilePath = NetSimUtils.CombinePathClean(prjPath, prjFilename)};

            // Tell the view that it is loaded, so we can update the active project UX 
            callback(_currentProject, null);

#region SET OPEN PROJECT LAUNCHING OBTANIX MODELS

            NativeMethodAccessors.SetAutoKill( 1 );

            // A failure here sends an error after the success callback above, but the instance
            // matching and IP logging that follow still run.
            if( !NativeMethodAccessors.KillProjectObtanixModels() )
            {
                callback( null, new NveException( 
                    $"Failed to load project: {strPath}."+
                    " Refer to the LogView for details" ) );
            }

#endregion // Obtanix model start-up

            //make sure instance matches number of nodes bought in instance file when project was saved, if instance>node, error in vm....
            NativeMethodAccessors.MakeInstanceEqualNodeNum();

            // ctrlCount numbers the control nodes in node order, so nodes GAP, Obtanix, EGD log as
            // Control 1 and Control 2.
            int ctrlCount = 0;
            // GetNodeCount is read again on each loop test. Each node is built in full through
            // GetNodeItem, the errors collected in tempEx are not used, and only a null node is
            // skipped.
            for (int n = 1; n <= NativeMethodAccessors.GetNodeCount(); n++)
            {
                NveException tempEx = null;
                // always pass in the error
                NodeItem node = GetNodeItem((uint) n, ref tempEx);
                if (node != null)
                {
                    if (node.NodeType == VWF_Common.EvwNodeType.VWF_GAP_NODE ||
                        node.NodeType == VWF_Common.EvwNodeType.VWF_USERCONTROL_NODE ||
                        node.NodeType == VWF_Common.EvwNodeType.VWF_EGD_NODE )
                    {
                        ctrlCount++;

                        // Load the IP numbers for this node
                        var thisNodeIPs = node.GetNodeIPs();
                        StringBuilder logMessage = new StringBuilder();
                        // With no IPs stored on the node, GetIpNumbers reads them natively. Its
                        // callback runs before that call returns, so the message is complete when
                        // it is logged. On a read error, the error goes to HandleCfgDataException
                        // and only the header line is logged.
                        if (string.IsNullOrEmpty(thisNodeIPs))
                        {
                            logMessage.AppendFormat("Control {0} will", ctrlCount)
                                .Append(" use these IPs:");
                            GetIpNumbers(node.NodeID, (ipnums, error) =>
                            {
                                if (error != null)
                                {
                                    NveException.HandleCfgDataException(error, true);
                                    return; // Exit
                                }

                                foreach (var ips in ipnums)
                                {
                                    if (!string.IsNullOrEmpty(ips.IP))
                                    {
                                        logMessage.Append("\n\t" + ips.IP);
                                    }
                                }
                            });
                            NativeMethodAccessors.NLogN(logMessage.ToString());
                        }
                        else
                        {
                            NativeMethodAccessors.NLogN(
                                $"Control {ctrlCount} will" +
                                " use these IPs:" + "\n\t" + thisNodeIPs);
                        }
                    }
                }
            }

            NativeMethodAccessors.NLogN("Project \"" + _prjName + "\" open");
        }

        /// <summary>
        /// This method and the two after it pass straight through to the native wrapper, with no
        /// open-project check and no error conversion; callers read the returned value directly.
        /// </summary>
        public bool ReplaceConfigFile(string projectConfigFile, string nodeName, string newConfigFile)
        {
            return( NativeMethodAccessors.ReplaceConfigFile(projectConfigFile, nodeName, newConfigFile) );
        }

        public VWF.VWF_Common.EvmReturnCodes ValidateProject(string strPath, ref string failedNodeName)
        {
            return( NativeMethodAccessors.ValidateProject(strPath, ref failedNodeName) );
        }

        public VWF.VWF_Common.EvmReturnCodes UpdateNsiExt(string projectConfigFile)
        {
            return( NativeMethodAccessors.UpdateNsiExt(projectConfigFile) );
        }

        /// <summary>
        /// Fills each section already listed on ni with its settings, reading them by number from 1
        /// to the native count. With bDelayLoad set, it reads nothing and only marks every section
        /// as not loaded. The error reported back is whatever aNvex holds when the loop ends.
        /// </summary>
        private NetSimErrorType LoadNodeSettings(ref NodeItem ni, bool bDelayLoad)
        {
            // Set return to no error
            NveException aNvex = null;

            // Make sure we've got a node
            if( ni == null )
            {
                aNvex = new NveException( $"Error attempting to load Node Settings for empty node" );
            }

            // Go through  the sections - start at section 1
            int nSectCount = ni.Sections.Count;
            if( nSectCount > 0 )
            {
                // Sections are taken from the list by index from 0, while the SectionNumber each
                // one carries, which the native calls use, starts at 1.
                for( int s = 0; s < nSectCount; s++ )
                {
                    var aSection = ni.Sections[s];

                    // If it's a delay load, return without loading the settings
                    if( bDelayLoad )
                    {
                        aSection.SectionSettingsLoaded = false;
                        continue;
                    }

                    // Force reload/update of settings
                    aSection.SectionSettingsLoaded = true;

                    // Add the settings to the section
                    int settingCount = GetNumberOfNodeSettings( aSection.NodeID, aSection.SectionNumber, ref aNvex );
                    if( settingCount > 0 )
                    {

                        for( uint n = 1; n <= settingCount; n++ )
                        {
                            NodeSetting newset =
                                GetNodeSetting(
                                    aSection.NodeID,
                                    aSection.SectionNumber,
                                    n,
                                    aSection.SectionName,
                                    ref aNvex );

                            aSection.Settings.Add( newset );
                            if( aNvex != null )
                            {
                                // Failed to get the setting - stop and exit
                                break;
                            }
                        }
                    }
                }
            }
            return aNvex;
        }

        /// <summary>
        /// Loads one section's settings on demand by appending to section.Settings, using the same
        /// steps LoadNodeSettings runs for every section; the loaded flag is set before any read.
        /// </summary>
        public NetSimErrorType GetNodeSettings(ref NodeSection section )
        {
            // Set return to no error
            NveException aNvex = null;

            if( section == null )
            {
                // Failed to get the setting - stop and exit
                aNvex = new NveException("Error attempting to load Node Settings for empty node");
                return aNvex;
            }

            // Force reload/update of settings
            section.SectionSettingsLoaded = true;

            // Add the settings to the section
            int settingCount = GetNumberOfNodeSettings( section.NodeID, section.SectionNumber, ref aNvex );
            if( settingCount > 0 )
            {
                for( uint n = 1; n <= settingCount; n++ )
                {
                    NodeSetting newset =
                        GetNodeSetting(
                            section.NodeID,
                            section.SectionNumber,
                            n,
                            section.SectionName,
                            ref aNvex );

                    section.Settings.Add( newset );
                    if( aNvex != null )
                    {
                        break;
                    }
                }
            }

            return aNvex;
        }

        /// <summary>
        /// Closes the native project and puts an empty placeholder in place of null, so later
        /// checks rely on _isPrjFileValid being false. Obtanix models are stopped only when a
        /// project object exists.
        /// </summary>
        public void CloseProject(Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eClose = null;
            if (_currentProject != null)
            {
                // A failed kill sends an error at once, and the final callback below still runs
                // with null, so the caller may receive both.
                if( !NativeMethodAccessors.KillProjectObtanixModels() )
                {
                    callback( new NveException(
                        $"Failed to close project: {_prjName}."+
                        " Refer to the LogView for details" ) );
                }
            }

            // The native close uses _prjName, so it has to run before the name is reset to the
            // placeholder below.
            NativeMethodAccessors.CloseProject(_prjName);
            ProjectItem prj = new ProjectItem(NveAppAttributes.ProjectEmpty);
            prj.NodeItems.Clear();
            _currentProject = prj ;
            _prjName = "<PrjNameErr>";
            _prjDesc = "<PrjDescErr>";
            _isPrjFileValid = false;
            // Done
            callback(eClose);
        }

        /// <summary>
        /// Deletes by path, independent of the open project; a false native result covers the
        /// project file or any node configuration file, as the message says.
        /// </summary>
        public void DeleteProject(string strPath, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eDelete = null;

            if (!NativeMethodAccessors.DeleteProject(strPath))
            {
                eDelete = new NveException("Failed to delete " + strPath + " or a configuration file for one of the nodes");
            }

            callback(eDelete);
        }

        public void ReInitializeLog(Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            if (!NativeMethodAccessors.NVWFReInitLog())
            {
                callback(new NveException("Failed to Reinitialize the log"));
            }
        }

        /// <summary>
        /// Saves the configuration of node nid only; SaveProject passes 0 for the project
        /// configuration instead.
        /// </summary>
        public void SaveProjectNode(uint nid, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eSave = null;

            // Save the configuration
            if (!NativeMethodAccessors.SaveCfgFile(nid))
            {
                eSave = new NveException("Could not save project node config");
            }

            callback(eSave);
        }

        /// <summary>
        /// Reloads node nid's configuration natively; NodeItem objects already built in this
        /// service are not refreshed by this call.
        /// </summary>
        public void ReLoadCfgFile(uint nid, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eLoad = null;

            if (!NativeMethodAccessors.ReLoadCfgFile(nid))
            {
                eLoad = new NveException("Could not load project node config");
            }

            callback(eLoad);
        }

        /// <summary>
        /// Changes a node setting given by section and setting names. This overload checks for an
        /// open project first, while the overload below does not and returns its error instead of
        /// using a callback.
        /// </summary>
        public void UpdateNodeSetting(uint nid, string section, string setting, string newValue,
            Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eSet = null;

            if( !IsNveProjectOpened() )
            {
                eSet = new NveException( "Cannot update setting: " + setting + ". No Project is Loaded");
                callback( eSet );
                return;
            }

            if (!NativeMethodAccessors.ChangeNodeCfgSetting(nid, section, setting, newValue))
            {
                eSet = new NveException("Could not update node setting");
            }
            callback(eSet);
        }

        /// <summary>
        /// No open-project check here; the error message holds every argument, so a failure can be
        /// traced to its exact node, section and value.
        /// </summary>
        public NetSimErrorType UpdateNodeSetting(uint nid, string section, string setting, string newval)
        {
            NveException eSave = null;
            if (!NativeMethodAccessors.ChangeNodeCfgSetting(nid, section, setting, newval))
            {
                eSave = new NveException("Failed to change: " + nid + " section: " + section + " setting: " + setting + " value: " + newval);
            }

            return eSave;
        }

        /// <summary>
        /// Saves the node's own settings first, then pushes its description and name to the native
        /// side. The description result is ignored and a name failure is only logged, so the
        /// callback's error comes from the settings save alone.
        /// </summary>
        public void UpdateNode(NodeItem nd, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eUpdate = null;
            if (nd == null)
            {
                eUpdate = new NveException("Cannot update Node. No node is specified");
                callback(eUpdate);
                return;
            }

            if( !IsNveProjectOpened() )
            {
                eUpdate = new NveException( "Cannot update Node. No Project is Loaded" );
                callback( eUpdate );
                return;
            }

            bool savesuccess = nd.UpdateNodeSettings();

            NativeMethodAccessors.SetNodeDescription(nd.NodeID, nd.Description);
            SetNodeName(nd.NodeID, nd.NodeName);

            if (!savesuccess)
            {
                eUpdate = new NveException("Could not update settings for node " + nd.NodeID);
            }

            callback(eUpdate);
        }

        /// <summary>
        /// Walks nodes from 1 in order and stops at the first GAP node. Each node is built in full
        /// through GetNodeItem, and the errors collected in tempEx are not reported. With no
        /// project open or no nodes it returns null.
        /// </summary>
        public NodeItem GetFirstGAPNode()
        {
            NodeItem node = null;
            NveException tempEx = null;

            if (!IsNveProjectOpened())
                return null;

            if (NativeMethodAccessors.GetNodeCount() == 0)
                return null;

            // GetNodeCount is read again on each pass, and n < count + 1 covers nodes 1 to count.
            for (var n = 1; n < NativeMethodAccessors.GetNodeCount() + 1; n++)
            {
                // always pass in the error
                node = GetNodeItem((uint) n, ref tempEx);
                if ((node != null) && node.NodeType == VWF_Common.EvwNodeType.VWF_GAP_NODE)
                    break;
            }

            return node;
        }

        /// <summary>
        /// Same walk as GetFirstGAPNode, but it stops at the first GAP, user control or EGD control
        /// node.
        /// </summary>
        public NodeItem GetFirstControlNode()
        {
            NodeItem node = null;
            NveException tempEx = null;

            if (!IsNveProjectOpened())
                return null;

            if (NativeMethodAccessors.GetNodeCount() == 0)
                return null;

            for (var n = 1; n < NativeMethodAccessors.GetNodeCount() + 1; n++)
            {
                // always pass in the error
                node = GetNodeItem((uint) n, ref tempEx);
                if ((node != null) && (node.NodeType == VWF_Common.EvwNodeType.VWF_GAP_NODE ||
                                       node.NodeType == VWF_Common.EvwNodeType.VWF_USERCONTROL_NODE ||
                                       node.NodeType == VWF_Common.EvwNodeType.VWF_EGD_NODE))
                    break;
            }

            return node;
        }

        /// <summary>
        /// Copies the project file to newProjectName, then closes and reopens so the copy becomes
        /// the open project. It sets the project name and description to the new file name up to
        /// its first dot, then copies each node configuration file, points the node at the copy and
        /// saves. A failed file copy, rename, description change or node copy reports its error and
        /// returns.
        /// </summary>
        public void SaveAsProject(string newProjectName, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eSave = null;

            // _currentProject must hold the open project here; its FilePath is the file that gets
            // copied.
            string pathToProjectFile = _currentProject.FilePath;

            try
            {
                // The third argument lets the copy overwrite an existing file with the new name.
                File.Copy(pathToProjectFile, newProjectName, true);
            }
            catch (Exception ex)
            {
                eSave = new NveException("Failed to save " + pathToProjectFile + " as " + newProjectName +
                                          ". Error is " + ex.Message);
                callback(eSave);
                return;
            }


            // Closing and reopening makes the copy the open project, so the native name,
            // description and node changes below apply to it and not to the original.
            CloseProject(error =>
            {
                if (error != null)
                {
                    callback(error);
                    return;
                }
            });


            OpenProject(newProjectName, (item, error) =>
            {
                if (error != null)
                {
                    callback(error);
                    return;
                }
            });

            FileInfo fi = new FileInfo(newProjectName);

            // A name without a dot is rejected only after the copy has already been opened under
            // that name.
            if (fi.Name.Contains(".") is false)
            {
                eSave = new NveException("Invalid project file name: " + fi.Name);
                callback(eSave);
                return;
            }

            // Split keeps the part before the first dot, so Copy.v2.cfg gives Copy.
            string newProjectDescr = fi.Name.Split('.')[0];

            // Change the Project name to the name of the file (without the extension)
            if (!(NativeMethodAccessors.SetProjectName(newProjectDescr)))
            {
                eSave = new NveException("Failed to set the name for " + newProjectName);
                callback(eSave);
                return;
            }

            // and the description
            if (!(NativeMethodAccessors.SetProjectDescription(newProjectDescr)))
            {
                eSave = new NveException("Failed to set the description for " + newProjectName);
                callback(eSave);
                return;
            }

            // need to change node file names
            string projectFilePath = _currentProject.Location;

            var nodeCount = NativeMethodAccessors.GetNodeCount();
            // Holds the new file paths already used, ignoring case, so a second node in the same
            // folder is detected even if the paths differ only in case.
            var newCfgFiles = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Node numbers run from 1 to the count; a node whose configfile setting cannot be read
            // is passed over without an error.
            for (uint num = 1; ((int) num <= nodeCount); ++num)
            {
                string cfgFilePath;
                if (!(NativeMethodAccessors.GetProjectNodeSetting(num, "configfile", "",
                    "Reference to this Nodes .xcf formatted Configuration File",
                    out cfgFilePath)))
                {
                    continue;
                }

                FileInfo nodeCfgFile =
                    new FileInfo( NetSimUtils.CombinePathClean( projectFilePath, cfgFilePath ) );
                string name = nodeCfgFile.Name;

                FileInfo nodeNewCfgFile ;
                // Each node file is copied next to its original under the new project name plus
                // NVENODEEXT. The old file stays in place. A later node in the same folder keeps
                // its own name after the project's, e.g. Copy_GAP2.nvenode.
                string newName = newProjectDescr+"."+NetsimDataConst.NVENODEEXT;
                if (!newCfgFiles.Add(Path.Combine(nodeCfgFile.DirectoryName, newName)))
                {
                    newName = newProjectDescr + "_" + name;
                }
                string temp = nodeCfgFile.FullName.Replace( name, newName );
                nodeNewCfgFile = new FileInfo( temp );

                // The node's setting is changed to the new file name before the file is copied, so
                // if the copy fails the setting already names a file that may not exist.
                NativeMethodAccessors.UpdateProjectNodeSetting(num, "configfile", cfgFilePath.Replace(name, newName));

                try
                {
                    File.Copy( nodeCfgFile.FullName, nodeNewCfgFile.FullName, true );
                }
                catch (Exception ex)
                {
                    eSave = new NveException("Failed to create the node configuration file " +
                                              nodeNewCfgFile.FullName + ". Error is " + ex.Message + ".");
                    callback(eSave);
                    return;
                }
            }

            // The project configuration is saved only once every node has been copied; an earlier
            // failure returns before this save.
            NativeMethodAccessors.SaveCfgFile(0);

            callback(eSave);
        }

        /// <summary>
        /// Returns the native result, but the callback gets an error only when err is non-empty, so
        /// the result and the error are independent of each other. Both out flags are set to false
        /// first and then passed by ref for the native call to update.
        /// </summary>
        public bool ValidateIoSpreadsheet(string outputFile, string spreadsheet, out bool showLogFileMessage, out bool isWarning, Action<NveException> callback)
        {
            showLogFileMessage = false;
            isWarning = false;
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            string err;
            bool result = NativeMethodAccessors.ValidateIoSpreadsheet(outputFile, spreadsheet, out err, ref showLogFileMessage, ref isWarning);
            NveException eSame = null;
            if (!string.IsNullOrEmpty(err))
            {
                eSame = new NveException(err);
            }

            callback(eSame);
            return result;
        }

        /// <summary>
        /// Same pattern for the EGD control spreadsheet: the native result is returned, and only a
        /// non-empty err becomes the callback's error.
        /// </summary>
        public bool ValidateEgdCSpreadsheet(string ioFile, string cfgPath, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            string err;
            bool result = NativeMethodAccessors.ValidateEgdCSpreadsheet(ioFile, cfgPath, out err);
            NveException eSame = null;
            if (!string.IsNullOrEmpty(err))
            {
                eSame = new NveException(err);
            }

            callback(eSame);
            return result;
        }

        /// <summary>
        /// Same pattern for one EGD model spreadsheet; modelNumber is passed unchanged to the
        /// native call.
        /// </summary>
        public bool ValidateEgdMSpreadsheet(string ioFile, string cfgPath, int modelNumber, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            string err;
            bool result = NativeMethodAccessors.ValidateEgdMSpreadsheet(ioFile, cfgPath, modelNumber, out err);
            NveException eSame = null;
            if (!string.IsNullOrEmpty(err))
            {
                eSame = new NveException(err);
            }

            callback(eSame);
            return result;
        }

        /// <summary>
        /// Validates all spreadsheets at once, with the same return and error handling as
        /// ValidateIoSpreadsheet and the same reset of the two flags.
        /// </summary>
        public bool ValidateSpreadsheets(string outputFile, out bool showLogFileMessage, out bool isWarning, Action<NveException> callback)
        {
            showLogFileMessage = false;
            isWarning = false;
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            string err;
            bool result = NativeMethodAccessors.ValidateSpreadsheets(outputFile, out err, ref showLogFileMessage, ref isWarning);
            NveException eSame = null;
            if (!string.IsNullOrEmpty(err))
            {
                eSame = new NveException(err);
            }

            callback(eSame);
            return result;
        }

        /// <summary>
        /// Moves a node natively, then matches instances to the node count, as OpenProject does,
        /// whether or not the move succeeded.
        /// </summary>
        public bool ChangeNodeOrder( int srcNodeID, int dstNodeID )
        {
            bool bSuccess = NativeMethodAccessors.ChangeNodeOrder( srcNodeID, dstNodeID );

            NativeMethodAccessors.MakeInstanceEqualNodeNum();

            return bSuccess;
        }

        /// <summary>
        /// Checks only for a null project object, not the open flag, so after CloseProject it
        /// clears the placeholder's empty list and reports success.
        /// </summary>
        public void ResetProjectNodes( Action<NveException> callback )
        {
            if( callback == null )
                throw new ArgumentNullException( nameof( callback ) );

            NveException eBack = null;
            if( null == _currentProject )
            {
                eBack = new NveException( "no project is loaded" );
                callback( eBack );
                return;
            }

            _currentProject.NodeItems.Clear( );

            callback( eBack );
        }

        public int GetNumIpsSupported(uint nid)
        {
            return NativeMethodAccessors.GetNumIpsSupported(nid);
        }

        public Collection<string> GetAvailableIPs()
        {
            NativeMethodAccessors.InitAvailableIps();

            int i = 0;
            var returnSet = new System.Collections.Generic.List<string>();
            while (true)
            {
                NativeMethodAccessors.GetIp(i++, out string ip);

                if (string.IsNullOrEmpty(ip))
                    break;

                returnSet.Add(ip);
            }

            returnSet.Sort();

            return new Collection<string>(returnSet);
        }

        /// <summary>
        /// Gets all IP numbers that the specified node has.
        /// </summary>
        /// <param name="nid">The node id.</param>
        /// <param name="callback">The callback method. Called when this method completes.</param>
        public void GetIpNumbers(uint nid, Action<Collection<IPSetting>, NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            var collectedIps = new Collection<IPSetting>();
            int countGot = 0; // # of ip numbers got
            // Reads slots 1 to 8 and stops at the first slot the native call refuses. Slots that
            // are read but fail IsIpNumOK count as read yet are not returned, so an error appears
            // only when slot 1 itself cannot be read.
            for (uint i = 1; i < 9; i++)
            {
                if (!(NativeMethodAccessors.GetIpAddr(nid, i, out string ipAddr)))
                    break;

                countGot++;

                var newIP = new IPSetting()
                {
                    IP = ipAddr,
                    Number = ((int)i)
                };

                if (newIP.IsIpNumOK())
                {
                    collectedIps.Add(newIP);
                }
            }

            NveException e = null;
            if (countGot == 0)
            {
                e = new NveException("Could not read IP Numbers for node: " + nid);
            }

            callback(collectedIps, e);
        }

        /// <summary>
        /// Writes only the entries that pass IsIpNumOK, each at its own Number, and stops at the
        /// first native failure. An error is reported only when nothing was written: with two valid
        /// entries where the second write fails, the callback gets null.
        /// </summary>
        public void SetIpNumbers(uint nid, Collection<IPSetting> ipnums, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            if (ipnums == null)
            {
                callback(new NveException("List of IPs to set was empty"));
                return;
            }

            NveException e = null;
            int countSet = 0; // # of ip numbers set
            // count is read once before the loop, so the collection must not change while the
            // entries are written.
            for (int i = 0, count = ipnums.Count; i < count; i++)
            {
                if (ipnums[i].IsIpNumOK())
                {
                    if (!NativeMethodAccessors.SetIpAddr(nid, ipnums[i].Number, ipnums[i].IP))
                    {
                        break;
                    }

                    countSet++;
                }
            }

            if (countSet == 0)
            {
                e = new NveException("Could not update IP settings for node: " + nid);
            }

            callback(e);
        }

        /// <summary>
        /// With no project open, the callback gets an empty path and a null error; only an info log
        /// line records that no project was loaded.
        /// </summary>
        public void GetLogTmdFilePath(uint nid, Action<string, NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException e = null;
            if( !IsNveProjectOpened() )
            {
                NativeMethodAccessors.NLogI( "Cannot read Data Log path setting. No Project is Loaded" );
                callback( string.Empty, e );
                return;
            }

            string pathTmdFileDest = string.Empty;

            callback(pathTmdFileDest, e);
        }

        /// <summary>
        /// Takes the same no-project path as the getter: an info log line and a null error.
        /// </summary>
        public void SetLogTmdFilePath(uint nid, string path, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException e = null;
            if( !IsNveProjectOpened() )
            {
                NativeMethodAccessors.NLogI( "Cannot update Data Log path settings. No Project is Loaded" );
                callback( e );
                return;
            }

            callback(e);
        }

        public void GetLogRate(uint nid, Action<int, NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException e = null;
            if( !IsNveProjectOpened() )
            {
                NativeMethodAccessors.NLogI( "Cannot read Data Log Rate setting. No Project is Loaded" );
                // With no project open the callback gets rate 0 and a null error; otherwise it
                // gets 5.
                callback( 0, e );
                return;
            }

            int retRate = 5;

            callback( retRate, e );
        }

        public void SetLogRate(uint nid, int rate, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException e = null;
            if( !IsNveProjectOpened() )
            {
                NativeMethodAccessors.NLogI( "Cannot update Data Log Rate settings. No Project is Loaded" );
                callback( e );
                return;
            }

            callback(e);
        }

        /// <summary>
        /// The flag comes back false with a null error whether or not a project is open; only the
        /// log line differs.
        /// </summary>
        public void GetLogTimeZeroFlag(uint nid, Action<bool, NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eGet = null;
            if( !IsNveProjectOpened() )
            {
                NativeMethodAccessors.NLogI( "Cannot read Data Log - Time Zero flag setting. No Project is Loaded" );
                callback( false, eGet );
                return;
            }

            bool bRetFlag = false;

            callback(bRetFlag, eGet);
        }

        public void SetLogTimeZeroFlag(uint nid, bool flag, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eSet = null;
            if( !IsNveProjectOpened() )
            {
                NativeMethodAccessors.NLogI( "Cannot update Data Log - Time Zero flag settings. No Project is Loaded" );
                callback( eSet );
                return;
            }

            callback(eSet);
        }

        /// <summary>
        /// Same shape as the time-zero flag: false and a null error on both paths, with an info log
        /// line when no project is open.
        /// </summary>
        public void GetLogNoCategoryFlag(uint nid, Action<bool, NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eGet = null;
            if( !IsNveProjectOpened() )
            {
                NativeMethodAccessors.NLogI( "Cannot read Data Log - No Category flag setting. No Project is Loaded" );
                callback( false, eGet );
                return;
            }

            bool bRetFlag = false;

            callback( bRetFlag, eGet );
        }

        public void SetLogNoCategoryFlag(uint nid, bool flag, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eSet = null;
            if( !IsNveProjectOpened() )
            {
                NativeMethodAccessors.NLogI( "Cannot update Data Log No Category flag settings. No Project is Loaded" );
                callback( eSet );
                return;
            }

            callback(eSet);
        }

        /// <summary>
        /// Returns false with a null error on both paths; the no-project case is only logged.
        /// </summary>
        public void GetLogNoFieldNameFlag(uint nid, Action<bool, NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eGet = null;
            if( !IsNveProjectOpened() )
            {
                NativeMethodAccessors.NLogI( "Cannot read Data Log - No Field Name flag setting. No Project is Loaded" );
                callback( false, eGet );
                return;
            }

            bool bRetFlag = false;

            callback(bRetFlag, eGet);
        }

        public void SetLogNoFieldNameFlag(uint nid, bool flag, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eSet = null;

            if( !IsNveProjectOpened() )
            {
                NativeMethodAccessors.NLogI( "Cannot update Data Log - No Field name flag settings. No Project is Loaded" );
                callback( eSet );
                return;
            }

            callback(eSet);
        }

        /// <summary>
        /// Same as the other flag getters: false with a null error, logged when no project is open.
        /// </summary>
        public void GetLogCommentOnlyFlag(uint nid, Action<bool, NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eGet = null;
            if( !IsNveProjectOpened() )
            {
                NativeMethodAccessors.NLogI( "Cannot read Data Log - Comment Only flag setting. No Project is Loaded" );
                callback( false, eGet );
                return;
            }

            var bRetFlag = false;

            callback(bRetFlag, eGet);
        }

        public void SetLogCommentOnlyFlag(uint nid, bool flag, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eSet = null;
            if( !IsNveProjectOpened() )
            {
                NativeMethodAccessors.NLogI( "Cannot update Data Log Comment Only flag settings. No Project is Loaded" );
                callback( eSet );
                return;
            }
            NativeMethodAccessors.NLogW( "TO DO -- set Data Log - Comment Only flag" );

            callback(eSet);
        }

        /// <summary>
        /// Builds each listed node in full through GetNodeItem and counts the ones whose
        /// NodeServerStatus compares equal to CONNECTED; a null list counts as 0.
        /// </summary>
        public int GetNumberOfConnectedNodes(Collection<uint> listNodes)
        {
            if (listNodes == null)
            {
                return 0;
            }

            NveException tempEx = null;
            int n = 0;
            // always pass in the error
            
            foreach( var nid in listNodes )
            {
                NodeItem node = GetNodeItem( nid, ref tempEx );
                if( node.NodeServerStatus.CompareTo( NdMsg.EStatus.CONNECTED ) == 0 )
                    n++;
            }

            return n;
        }

#region CONFIG SETTINGS THAT UI -> INFORM MODELS

        /// <summary>
        /// Turns the flag into one of two config-change types, ChkBrkPntActive when active and
        /// ChkBrkPntDisAct otherwise, and reports an error when the native notification for that
        /// node fails.
        /// </summary>
        public void SendBreakPointsChanged(uint nid, bool active, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eSend = null;

            VWF_Common.CfgType nType = VWF_Common.CfgType.ChkBrkPntDisAct; // Designate as all off.
            if (active)
            {
                nType = VWF_Common.CfgType.ChkBrkPntActive; // Designate as active
            }

            if ( !( NativeMethodAccessors.CfgChanged( nid, nType ) ) )
            {
                eSend = new NveException("Could not update Breakpoint Settings for node: " + nid);
            }

            callback(eSend);
        }

        /// <summary>
        /// Same mapping for Modbus forces: ModbusForcesActive when active and ModbusForcesDisable
        /// otherwise; there is no open-project check.
        /// </summary>
        public void SendModbusForcesChanged(uint nid, bool active, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eSend = null;

            // Select the call type.
            VWF_Common.CfgType nType = VWF_Common.CfgType.ModbusForcesDisable;  // Designate as all off.
            if (active)
            {
                nType = VWF_Common.CfgType.ModbusForcesActive;       // Designate as active
            }

            if ( !( NativeMethodAccessors.CfgChanged( nid, nType ) ) )
            {
                eSend = new NveException("Could not update modbus force settings for node: " + nid);
            }

            callback(eSend);
        }

        /// <summary>
        /// Sends a VarUpdateRateChg notice for node nid; the changed rate itself is not passed,
        /// only the fact that it changed.
        /// </summary>
        public void VarUpdateRateChanged(uint nid, Action<NveException> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            NveException eSend = null;

            VWF_Common.CfgType nType = VWF_Common.CfgType.VarUpdateRateChg;
            if ( !( NativeMethodAccessors.CfgChanged( nid, nType ) ) )
            {
                eSend = new NveException("Could not update Variable Update Rate Settings for node: " + nid);
            }

            callback(eSend);
        }

#endregion

        /// <summary>
        /// Passes straight through to the native wrapper with no open-project check.
        /// </summary>
        public string GetDataLogPath(uint nid)
        {
            string logPath = NativeMethodAccessors.GetDataLogPath( nid );
            return logPath;
        }

        /// <summary>
        /// Needs both a project object and the valid flag. The placeholder that CloseProject leaves
        /// behind passes the first test but fails the second.
        /// </summary>
        private bool IsNveProjectOpened()
        {
            bool retval = false;

            if (_currentProject == null)
            {
                return false;
            }

            if (IsCurrentProjectFileValid())
            {
                retval = true;
            }

            return retval;
        }

        /// <summary>
        /// Returns the cached _prjDesc while the project file flag is set; otherwise it returns an
        /// empty string together with an error.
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

        /// <summary>
        /// The single gate that the native count and read helpers in this class use before calling
        /// the native side.
        /// </summary>
        private bool IsCurrentProjectFileValid()
        {
            return _isPrjFileValid;
        }

        /// <summary>
        /// nvex is always cleared and never set, so a count of 0 stands both for an empty project
        /// and for a false project file flag.
        /// </summary>
        private int GetNumberOfNodes(ref NveException nvex)
        {
            nvex = null;

            int ncount = 0;
            if (IsCurrentProjectFileValid())
            {
                ncount = NativeMethodAccessors.GetNodeCount();
            }

            return ncount;
        }

        /// <summary>
        /// Writes the nodename project node setting, the same key that FillInNodeItem reads back; a
        /// failure is only logged.
        /// </summary>
        private static void SetNodeName(uint nid, string nodeName)
        {
            if (!(NativeMethodAccessors.UpdateProjectNodeSetting(nid, "nodename", nodeName)))
            {
                NativeMethodAccessors.NLogE("Error setting node name (" + nodeName +
                                             ") for setting node ID : " + nid);
            }
        }

        /// <summary>
        /// Copies native node info into ni and prefers the nodename project setting over the info's
        /// own name. It returns false for a null item, a Nid not above 0 or a type of -1, and then
        /// leaves the item as it was constructed.
        /// </summary>
        private static bool FillInNodeItem(ref NodeItem ni, ref VwfNodeInfo NodeInfo, VWF_Common.EvwNodeType eType)
        {
            if (ni is null)
            {
                NativeMethodAccessors.NLogE( $"Can't fill in a node that is null" );
                return false;
            }

            if ((NodeInfo.Nid <= 0) || ((int)eType == -1))
                return false;

            bool bMatch = NativeMethodAccessors.GetProjectNodeSetting
                (NodeInfo.Nid, "nodename",
                NodeInfo.NodeName,
                "Name of the Node", out string sNodeName);

            if( !(bMatch) )
            {
                NativeMethodAccessors.NLogW(
                    $"Cannot get project setting: nodename"+
                    $" for node ({NodeInfo.Nid})." );
                ni.NodeName = NodeInfo.NodeName;
            }
            else
            {
                ni.NodeName = sNodeName;
            }

            ni.NodeType = eType;
            ni.Description = NodeInfo.Description;
            ni.XCfg = NodeInfo.CfgFile;
            ni.NodeID = NodeInfo.Nid;

            return true;
        }

        /// <summary>
        /// Builds the NodeItem subclass for the native node type, fills it from native info, loads
        /// its start-up overrides, lists its sections and loads every section's settings. It always
        /// returns an item, even on error, and sets nvex only when something fails, so callers must
        /// pass nvex in as null to detect a failure.
        /// </summary>
        private NodeItem GetNodeItem(uint nid, ref NetSimErrorType nvex)
        {
            var NodeInfo = new VwfNodeInfo();
            var eType = NativeMethodAccessors.GetNodeInfo(nid, ref NodeInfo);
            NodeItem ni;

            switch (eType)
            {
                case VWF_Common.EvwNodeType.VWF_GAP_NODE:
                    // Each item is built with this service instance passed to its constructor.
                    ni = new GapNode(this);
                    break;

                case VWF_Common.EvwNodeType.VWF_USERCONTROL_NODE:
                    ni = new UserControlNode(this);
                    break;

                case VWF_Common.EvwNodeType.VWF_EGD_NODE:
                    ni = new EgdControlNode(this);
                    break;

                case VWF_Common.EvwNodeType.VWF_CUSTOMMODEL_NODE:
                    ni = new CustomModelNode(this);
                    break;

                case VWF_Common.EvwNodeType.VWF_OBTANIXMODEL_NODE:
                    ni = new ObtanixNode(this);
                    break;

                case VWF_Common.EvwNodeType.VWF_EXTERNALMODEL_NODE:
                    ni = new ExternalModelNode(this);
                    break;

                case VWF_Common.EvwNodeType.VWF_MOKU_EGD_MODEL_NODE:
                    ni = new EgdModelNode(this);
                    break;

                default:
                    // Types without a case get a plain NodeItem with the native type stored, so
                    // NodeType still reads correctly.
                    ni = new NodeItem(this) {NodeType = eType};
                    break;
            }

            var tempNi = ni;
            // On a fill failure the item is returned as constructed, without name, id or sections.
            if (!FillInNodeItem(ref tempNi, ref NodeInfo, eType))
            {
                nvex = new NveException("Error filling in Node Item class!");
                return tempNi;
            }
                
            // Load the initial value of the startup overrides
            tempNi.LoadStartupOvrSettings();

            // get the node sections, if available
            NetSimErrorType eGetSection = null;
            int ncount = GetNumberOfNodeSections(nid, ref eGetSection);
            if (eGetSection != null)
            {
                nvex = eGetSection;
                return tempNi;
            }

            if (ncount > 0)
            {
                // Section numbers start at 1 in the native calls, and the sections are added to
                // the list in that order.
                for (uint s = 1; s <= ncount; s++)
                {
                    // always pass in the error
                    string sectionName = GetNodeSectionName(nid, s, ref eGetSection);
                    if (eGetSection != null)
                        break;

                    var section = new NodeSection(nid, s, sectionName);
                    tempNi.Sections.Add(section);
                }
            }

            // Settings are loaded in full, not delayed, so building one node reads every setting
            // of every section; the counting and search methods pay this for each node they visit.
            var errLoadNodeSettings = LoadNodeSettings(ref tempNi, false);
            if (errLoadNodeSettings != null)
            {
                nvex = errLoadNodeSettings;
            }

            return tempNi;
        }

        private int GetNumberOfNodeSections(uint nid, ref NetSimErrorType nvex)
        {
            nvex = null;

            int ncount = 0;
            if (IsCurrentProjectFileValid())
            {
                ncount = NativeMethodAccessors.GetNodeSectionCount(nid);
            }

            return ncount;
        }

        /// <summary>
        /// Returns the name of section number section of node nid. An exception or a false native
        /// result becomes nvex.
        /// </summary>
        private string GetNodeSectionName(uint nid, uint section, ref NetSimErrorType nvex)
        {
            nvex = null;

            string sectionName = string.Empty;
            if (IsCurrentProjectFileValid())
            {
                try
                {
                    if (!(NativeMethodAccessors.GetNodeSectionName(nid, section, out sectionName)))
                    {
                        nvex = new NetSimErrorType("Call to NVEWSFW failed to return a section at node: " +
                                             nid + " section number: " + section);
                    }
                }

                catch (Exception e)
                {
                    nvex = new NetSimErrorType(e.Message);
                }
            }

            // An empty name is an error even after a successful call, and this message replaces
            // any earlier one. With the project flag false no call is made and the name stays
            // empty, so that case reports this error too.
            if (sectionName.Length == 0)
            {
                nvex = new NetSimErrorType("Call to NVEWSFW returned a empty value for section name" +
                                     " at node: " + nid + " section number: " + section);
            }

            return sectionName;
        }

        /// <summary>
        /// Like the other count helpers, it clears nvex and returns 0 while the project file flag
        /// is false, without asking the native side.
        /// </summary>
        private int GetNumberOfNodeSettings(uint nid, uint section, ref NetSimErrorType nvex)
        {
            nvex = null;

            int ncount = 0;
            if (IsCurrentProjectFileValid())
            {
                ncount = NativeMethodAccessors.GetNodeSettingCount(nid, section);
            }

            return ncount;
        }
    }
}
