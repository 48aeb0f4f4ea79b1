/*
 * Exposes the API class as a public static surface. Calls that need instance state (Initialize,
 * OpenProject, CloseProject, GetATFiles, RunATFile, GetLogValue and GetProjectName) go through one
 * shared private API instance. The other calls forward to API's static methods. Initialize, or
 * OpenProject, which initializes when the runtime is closed, should come before the project and
 * log calls.
 */
namespace Nve_API
{
    /// <summary>
    /// Every command returns a RET_CODE, and GetReturnCodeString turns any of them into display
    /// text.
    /// </summary>
    public static class PublicAPI
    {

        #region Public Interface to NetSim....
        /////Calls to this interface class should use return code checking
        ///// as the running application will likely use these parameters

        private static readonly API privateApi = new API();  ////External Access

        /// <summary>
        /// Starts the data services and the log refresh timer on the shared instance. The returned
        /// code reports a blocking process or a hung simulation.
        /// </summary>
        public static VWF.RET_CODE Initialize() { return privateApi.Initialize(); }

        public static void             ReInit() { API.ReInit(); }

        /// <summary>
        /// Opens the project through the shared instance, whose stored path and name later serve
        /// GetATFiles, RunATFile, CloseProject and GetProjectName.
        /// </summary>
        public static VWF.RET_CODE OpenProject(string projectWithPath, ref string projectName, ref string projectDescription)
        {
            return privateApi.OpenProject(projectWithPath, ref projectName, ref projectDescription);
        }
        public static bool              SimulationHung() { return API.SimulationHung(); }
        public static VWF.RET_CODE  RunProject() { return API.RunProject(); }
        /// <summary>
        /// Closes the project named by the last successful OpenProject on the shared instance.
        /// </summary>
        public static VWF.RET_CODE CloseProject() 
        { 
            return privateApi.CloseProject(); 
        }
        public static VWF.RET_CODE   SaveSnapshot(string snapshotName) { return API.SaveSnapshot(snapshotName); }
        public static VWF.RET_CODE   LoadSnapshot(string snapshotName) 
        { 
            return API.LoadSnapshot(snapshotName); 
        }


        public static VWF.RET_CODE SetRunSpeed(int speedIndex)
        {
            return API.SetRunSpeed(speedIndex);
        }

        public static VWF.RET_CODE GetRunSpeed(ref uint speedIndex)
        {
            return API.GetRunSpeed(ref speedIndex);
        }
        public static VWF.RET_CODE SingleStep(int mSeconds) { return API.SingleStep(mSeconds); }

        public static VWF.RET_CODE PauseProject() { return API.PauseProject(); }

        public static VWF.RET_CODE    StopProject() { return API.StopProject(); }

        /// <summary>
        /// Returns an empty string until an OpenProject call succeeds.
        /// </summary>
        public static string        GetProjectName() { return privateApi.ProjectName; }

        public static VWF.NveStatus GetStatus() { return API.GetStatus(); }

        public static VWF.NveStatus GetAtStatus() { return API.GetAtStatus(); }

        public static VWF.RET_CODE   UpdateNodeFile(byte[] fileInBytes, int index) { return API.UpdateNodeFile(fileInBytes, index); }

        public static byte[]        RetrieveDataLog(string datalogWithPath) { return API.RetrieveDataLog(datalogWithPath); }

        public static System.Collections.Generic.Dictionary<string, int> GetGAPNodes() 
            { return API.GetGAPNodes(); }

        public static System.Collections.Generic.Dictionary<string, string> GetDataLogFiles(uint nodeId)
            { return API.GetDataLogFiles(nodeId); }

        public static System.Collections.Generic.Dictionary<string, int> GetModelNodes() 
            { return API.GetModelNodes(); }

        public static System.Collections.Generic.List<string> GetATFiles()
        {
            return privateApi.GetATFiles();
        }

        /// <summary>
        /// The index refers to the list that GetATFiles returns at the moment of the call.
        /// </summary>
        public static VWF.RET_CODE RunATFile(int index)
        {
            return privateApi.RunATFile(index);
        }

        public static VWF.RET_CODE RunAT(string fileWithPath)
        {
            return API.RunAt(fileWithPath);
        }

        public static VWF.RET_CODE StopAT()
        {
            return API.StopAt();
        }

        public static double GetRealTimePct() { return API.GetRealTimePct(); }

        public static double GetTime() { return API.GetTime(); }

        public static string GetReturnCodeString(VWF.RET_CODE retCode)
        {
            return API.GetReturnCodeString(retCode);
        }

        public static string GetProjectStatusString(VWF.NveStatus status)
        {
            return API.GetProjectStatusString(status);
        }

        /// <summary>
        /// Drains one line from the shared log queue per call. Call it repeatedly while
        /// numRemaining is above zero to empty the queue.
        /// </summary>
        public static bool GetLogValue(ref int numRemaining, out string date, out string time, out int logLevel, out string message)
        {
            return privateApi.GetLogValue(ref numRemaining, out date, out time, out logLevel, out message);
        }
        public static void Uninitialize() { API.Uninitialize(); }
        #endregion
    }
}
