using System.Collections.Generic;
using System.ServiceModel;
using VWF;

namespace nVe
{
    /// <summary>
    /// The nVe Server's WCF contract, as its client (012's NveServerReference) calls it over
    /// BasicHttpBinding. Projects are named by their index in GetProjectList.
    /// </summary>
    [ServiceContract]
    public interface INveService
    {
        [OperationContract] void ConnectionTest();
        [OperationContract] RET_CODE Initialize();
        [OperationContract] RET_CODE OpenProject(ref int projectIndex, ref string projectName, ref string projectDescription);
        [OperationContract] bool SimulationHung();
        [OperationContract] RET_CODE RunProject();
        [OperationContract] RET_CODE CloseProject();
        [OperationContract] RET_CODE SaveSnapshot(string snapshotName);
        [OperationContract] RET_CODE LoadSnapshot(string snapshotName);
        [OperationContract] RET_CODE SetRunSpeed(int speedIndex);
        [OperationContract] RET_CODE GetRunSpeed(ref uint speedIndex);
        [OperationContract] RET_CODE SingleStep(int mSeconds);
        [OperationContract] RET_CODE PauseProject();
        [OperationContract] RET_CODE StopProject();
        [OperationContract] NveStatus GetStatus();
        [OperationContract] string GetProjectName();
        [OperationContract] NveStatus GetAtStatus();
        [OperationContract] Dictionary<string, string> GetDataLogFiles(uint nodeId);
        [OperationContract] byte[] RetrieveDataLog(string logFileFullPath);
        [OperationContract] RET_CODE UpdateNodeFile(byte[] fileInBytes, int index);
        [OperationContract] Dictionary<string, int> GetGAPNodes();
        [OperationContract] Dictionary<string, int> GetModelNodes();
        [OperationContract] string[] GetATFiles();
        [OperationContract] RET_CODE RunATFile(int index);
        [OperationContract] RET_CODE StopAT();
        [OperationContract] double GetRealTimePct();
        [OperationContract] double GetTime();
        [OperationContract] string GetReturnCodeString(RET_CODE retCode);
        [OperationContract] bool GetLogValue(ref int numRemaining, out string date, out string time, out int logLevel, out string message);
        [OperationContract] string GetProject(int index, ref int numProjects);
        [OperationContract] string[] GetProjectList();
        [OperationContract] void Uninitialize();
    }
}
