using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using nVe.Utils;
using nVe.ViewModel;
using nVe.ViewModel.Dialogs;
using VWF;

namespace nVe
{
    /// <summary>
    /// The service the nVe Server dialog hosts: every operation goes to nVe's PublicAPI. The projects a
    /// client may open are the ones listed in the dialog (DlgNveServerViewModel.Projects), by index.
    /// Commands are added to the dialog's RequestList; polling calls are not.
    /// </summary>
    public class NveServer : INveService
    {
        private static ObservableCollection<Project> Projects => ViewModelLocator.DlgNveServer.Projects;

        private static void AddRequest(string request)
        {
            var server = ViewModelLocator.DlgNveServer;
            lock (server.RequestListLock)
            {
                server.RequestList.Add(request);
            }
        }

        private static RET_CODE Logged(string request, RET_CODE result)
        {
            AddRequest(request + ": " + PublicAPI.GetReturnCodeString(result));
            return result;
        }

        public void ConnectionTest()
        {
            AddRequest("Connection test");
        }

        public RET_CODE Initialize() => Logged("Initialize", PublicAPI.Initialize());

        /// <summary>
        /// projectIndex picks the project from GetProjectList; projectName and projectDescription
        /// come back from the engine.
        /// </summary>
        public RET_CODE OpenProject(ref int projectIndex, ref string projectName, ref string projectDescription)
        {
            if (projectIndex < 0 || projectIndex >= Projects.Count)
            {
                return Logged("Open project " + projectIndex, RET_CODE.RC_PROJECT_INDEX_INVALID);
            }
            Project project = Projects[projectIndex];
            return Logged("Open project " + project.Title, PublicAPI.OpenProject(project.Path, ref projectName, ref projectDescription));
        }

        public bool SimulationHung() => PublicAPI.SimulationHung();
        public RET_CODE RunProject() => Logged("Run project", PublicAPI.RunProject());
        public RET_CODE CloseProject() => Logged("Close project", PublicAPI.CloseProject());
        public RET_CODE SaveSnapshot(string snapshotName) => Logged("Save snapshot " + snapshotName, PublicAPI.SaveSnapshot(snapshotName));
        public RET_CODE LoadSnapshot(string snapshotName) => Logged("Load snapshot " + snapshotName, PublicAPI.LoadSnapshot(snapshotName));
        public RET_CODE SetRunSpeed(int speedIndex) => Logged("Set run speed " + speedIndex, PublicAPI.SetRunSpeed(speedIndex));
        public RET_CODE GetRunSpeed(ref uint speedIndex) => PublicAPI.GetRunSpeed(ref speedIndex);
        public RET_CODE SingleStep(int mSeconds) => Logged("Single step " + mSeconds + " ms", PublicAPI.SingleStep(mSeconds));
        public RET_CODE PauseProject() => Logged("Pause project", PublicAPI.PauseProject());
        public RET_CODE StopProject() => Logged("Stop project", PublicAPI.StopProject());
        public NveStatus GetStatus() => PublicAPI.GetStatus();
        public string GetProjectName() => PublicAPI.GetProjectName();
        public NveStatus GetAtStatus() => PublicAPI.GetAtStatus();
        public Dictionary<string, string> GetDataLogFiles(uint nodeId) => PublicAPI.GetDataLogFiles(nodeId);

        public byte[] RetrieveDataLog(string logFileFullPath)
        {
            AddRequest("Retrieve data log " + logFileFullPath);
            return PublicAPI.RetrieveDataLog(logFileFullPath);
        }

        public RET_CODE UpdateNodeFile(byte[] fileInBytes, int index) => Logged("Update node file " + index, PublicAPI.UpdateNodeFile(fileInBytes, index));
        public Dictionary<string, int> GetGAPNodes() => PublicAPI.GetGAPNodes();
        public Dictionary<string, int> GetModelNodes() => PublicAPI.GetModelNodes();
        public string[] GetATFiles() => PublicAPI.GetATFiles().ToArray();
        public RET_CODE RunATFile(int index) => Logged("Run AutoTest " + index, PublicAPI.RunATFile(index));
        public RET_CODE StopAT() => Logged("Stop AutoTest", PublicAPI.StopAT());
        public double GetRealTimePct() => PublicAPI.GetRealTimePct();
        public double GetTime() => PublicAPI.GetTime();
        public string GetReturnCodeString(RET_CODE retCode) => PublicAPI.GetReturnCodeString(retCode);

        public bool GetLogValue(ref int numRemaining, out string date, out string time, out int logLevel, out string message)
        {
            return PublicAPI.GetLogValue(ref numRemaining, out date, out time, out logLevel, out message);
        }

        /// <summary>
        /// Returns the title of the project at index (null when there is none) and the number of
        /// projects in numProjects.
        /// </summary>
        public string GetProject(int index, ref int numProjects)
        {
            numProjects = Projects.Count;
            return index >= 0 && index < Projects.Count ? Projects[index].Title : null;
        }

        public string[] GetProjectList() => Projects.Select(p => p.Title).ToArray();

        public void Uninitialize()
        {
            AddRequest("Uninitialize");
            PublicAPI.Uninitialize();
        }
    }
}
