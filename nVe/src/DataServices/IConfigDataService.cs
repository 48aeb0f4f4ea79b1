using System;
using System.Collections.ObjectModel;

using nVe.Utils;

namespace nVe.DataServices
{
    /// <summary>
    /// Contract between the views and the native configuration layer. Callback members pass a null
    /// exception on success. ConfigDataService invokes every callback before the method returns.
    /// </summary>
    public interface IConfigDataService
    {
        /// <summary>
        /// On failure nvex is set. On success it is left as it was passed in, so callers pass null
        /// and test it afterwards.
        /// </summary>
        void CreateProject(ProjectItem newProject, ref NveException nvex);
        /// <summary>
        /// Adds the node described by an existing configuration file. A null or empty cfgFile is
        /// reported through the callback and is not thrown.
        /// </summary>
        void AddProjectNode(string cfgFile, string nodeName, Action<NodeItem, NveException> callback);
        /// <summary>
        /// Creates a node of node.NodeType and saves the project configuration. The callback
        /// receives the new typed item, or null when the type has no create path.
        /// </summary>
        void CreateProjectNode(NodeItem node, Action<NodeItem, NveException> callback);
        void RemoveProjectNode(NodeItem node, Action<NveException> callback);

        void CreateLogZip(string archiveNameWPath, Action<NveException> callback);
        /// <summary>
        /// Orchestrates the creation of archive options data by going through all of the nodes in the project being archved and prepares
        /// the relavent data
        /// </summary>
        /// <param name="ao">On successful run, this will hold the state of which archive options are selected</param>
        /// <returns></returns>
        bool GetRuntimeArchiveCommandQuestions(string projectPath, ArchiveOptions ao, Action<NveException> callback);
        void CreateRuntimeArchive(string archiveNameWPath, ArchiveOptions ao, Action<NveException> callback);

        void SetRunSpeed(VWF.VWF_Common.CESpeed ers, Action<NveException> callback);

        void GetATInfo(Action<uint, string, NveException> callback);
        void SetATInfo(uint port, string ip, Action<NveException> callback);

        /// <summary>
        /// The callback passed here is kept and is also invoked by CreateProject.
        /// </summary>
        void GetProject(Action<ProjectItem, NveException> callback);
        void GetProjectNodes(Action<NodeItem[], NveException> callback);
        /// <summary>
        /// Counts only nodes whose type equals nodeType. Returns 0 when no project is open.
        /// </summary>
        int GetNumberOfNodes(VWF.VWF_Common.EvwNodeType nodeType);
        /// <summary>
        /// Control nodes are the GAP, user control and EGD node types.
        /// </summary>
        int GetNumberOfControlNodes();
        void GetSections(NodeItem node, Action<NodeSection[], NveException> callback);
        int GetNumberOfSettings(NodeSection section);
        void GetSettings(NodeSection section, Action<NodeSetting[], NveException> callback);

        //when a project is loaded into memory, set section and settings
        NodeSetting GetNodeSettingEx(uint nid, string section, string setting, string def, string type, string descr, string unit, string min, string max, ref NveException nvex);
        void SendPortSetCfgChanged(uint nid, Action<NveException> callback);

        void SaveProject(Action<NveException> callback);

        //changes project setting basic or network
        void UpdateProjectSetting(string setting, string newValue, Action<NveException> callback);

        void UpdateProjectNodeSetting(uint nid, string setting, string newValue, Action<NveException> callback);

        /// <summary>
        /// Returns sDefault whenever the setting cannot be read or created.
        /// </summary>
        string GetProjectSetting(string sName, string sDefault, string sDescription);
        string GetProjectNodeSetting(uint nid, string setting, string sDef);
        void UpdateProjectDescr(string sValue, Action<NveException> callback);
        /// <summary>
        /// Throws NveException when the project file is not valid.
        /// </summary>
        string GetProjectDescr();

        /// <summary>
        /// strPath is the full path of the project file, and its directory becomes Location.
        /// </summary>
        void OpenProject(string strPath, Action<ProjectItem, NveException> callback);
        bool ReplaceConfigFile(string projectRuntimeDir, string nodeName, string newConfigFile);
        VWF.VWF_Common.EvmReturnCodes ValidateProject(string strPath, ref string failedNodeName);
        VWF.VWF_Common.EvmReturnCodes UpdateNsiExt(string projectConfigFile);

        /// <summary>
        /// Appends the loaded settings to ns.Settings and returns the first error, or null.
        /// </summary>
        nVe.Utils.NveException GetNodeSettings(ref NodeSection ns);

        void CloseProject(Action<NveException> callback);
        void DeleteProject(string strPath, Action<NveException> callback);
        void ReInitializeLog(Action<NveException> callback);

        void SaveProjectNode(uint nid, Action<NveException> callback);
        void ReLoadCfgFile(uint nid, Action<NveException> callback);
        void UpdateNodeSetting(uint nid, string section, string setting, string newValue, Action<NveException> callback);
        /// <summary>
        /// Returns the error instead of calling back, and does not require an open project.
        /// </summary>
        NveException UpdateNodeSetting(uint nid, string section, string setting, string newval);
        void UpdateNode(NodeItem nd, Action<NveException> callback);
        NodeItem GetFirstGAPNode();
        NodeItem GetFirstControlNode();
        void SaveAsProject(string newProjectName, Action<NveException> callback);
        bool ValidateIoSpreadsheet(string outputFile, string spreadsheet, out bool showLogFileMessage, out bool isWarning, Action<NveException> callback);
        bool ValidateEgdCSpreadsheet(string ioFile, string cfgPath, Action<NveException> callback);
        bool ValidateEgdMSpreadsheet(string ioFile, string cfgPath, int modelNumber, Action<NveException> callback);
        bool ValidateSpreadsheets(string sessionOutputDirName, out bool showLogFileMessage, out bool isWarning, Action<NveException> callback);
        /// <summary>
        /// Instance numbers are resynchronised with the node count after the reorder.
        /// </summary>
        bool ChangeNodeOrder( int srcNodeID, int dstNodeID );
        /// <summary>
        /// resets the driver node list to an empty list. Next call to GetProjectNodes will reload the Driver node list from the
        /// currently loaded project file
        /// </summary>
        /// <param name="callback"></param>
        void ResetProjectNodes(Action<NveException> callback);

        int GetNumIpsSupported(uint nid);
        /// <summary>
        /// Gets all IPs of ethernet adapters on this machine.
        /// </summary>
        /// <returns>A collection of available IPs on this machine.</returns>
        Collection<string> GetAvailableIPs();
        /// <summary>
        /// Asynchronously gets all IP numbers that the specified node has.
        /// </summary>
        /// <param name="nid">The node id.</param>
        /// <param name="callback">The callback method. Called when this method completes.</param>
        void GetIpNumbers(uint nid, Action<Collection<IPSetting>, NveException> callback);
        /// <summary>
        /// Entries that fail IsIpNumOK are skipped. Success means at least one address was written.
        /// </summary>
        void SetIpNumbers(uint nid, Collection<IPSetting> ipnums, Action<NveException> callback);

        void GetLogTmdFilePath(uint nid, Action<string, NveException> callback);
        void SetLogTmdFilePath(uint nid, string path, Action<NveException> callback);

        void GetLogRate(uint nid, Action<int, NveException> callback);
        void SetLogRate(uint nid, int rate, Action<NveException> callback);

        void GetLogTimeZeroFlag(uint nid, Action<bool, NveException> callback);
        void SetLogTimeZeroFlag(uint nid, bool flag, Action<NveException> callback);

        void GetLogNoCategoryFlag(uint nid, Action<bool, NveException> callback);
        void SetLogNoCategoryFlag(uint nid, bool flag, Action<NveException> callback);

        void GetLogNoFieldNameFlag(uint nid, Action<bool, NveException> callback);
        void SetLogNoFieldNameFlag(uint nid, bool flag, Action<NveException> callback);

        void GetLogCommentOnlyFlag(uint nid, Action<bool, NveException> callback);
        void SetLogCommentOnlyFlag(uint nid, bool flag, Action<NveException> callback);

        /// <summary>
        /// Counts listed ids whose server status is CONNECTED. Returns 0 for a null list.
        /// </summary>
        int GetNumberOfConnectedNodes(Collection<uint> listNodes);

        void SendBreakPointsChanged(uint nid, bool active, Action<NveException> callback);
        void SendModbusForcesChanged(uint nid, bool active, Action<NveException> callback);

        void VarUpdateRateChanged(uint nid, Action<NveException> callback);

        string GetDataLogPath(uint nid);
    }
}
