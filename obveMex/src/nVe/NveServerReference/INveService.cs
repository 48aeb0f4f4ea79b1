// The nVe server's service contract as the service reference sees it: the interface that
// Reference.cs's NveServiceClient implements and calls (its generated file was missing).
// Contract INveService in namespace http://tempuri.org/, as the server hosts it.
namespace nVe.NveServerReference {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="NveServerReference.INveService")]
    public interface INveService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/ConnectionTest", ReplyAction="http://tempuri.org/INveService/ConnectionTestResponse")]
        void ConnectionTest();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/ConnectionTest", ReplyAction="http://tempuri.org/INveService/ConnectionTestResponse")]
        System.Threading.Tasks.Task ConnectionTestAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/Initialize", ReplyAction="http://tempuri.org/INveService/InitializeResponse")]
        VWF.RET_CODE Initialize();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/Initialize", ReplyAction="http://tempuri.org/INveService/InitializeResponse")]
        System.Threading.Tasks.Task<VWF.RET_CODE> InitializeAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/OpenProject", ReplyAction="http://tempuri.org/INveService/OpenProjectResponse")]
        OpenProjectResponse OpenProject(OpenProjectRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/OpenProject", ReplyAction="http://tempuri.org/INveService/OpenProjectResponse")]
        System.Threading.Tasks.Task<OpenProjectResponse> OpenProjectAsync(OpenProjectRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/SimulationHung", ReplyAction="http://tempuri.org/INveService/SimulationHungResponse")]
        bool SimulationHung();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/SimulationHung", ReplyAction="http://tempuri.org/INveService/SimulationHungResponse")]
        System.Threading.Tasks.Task<bool> SimulationHungAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/RunProject", ReplyAction="http://tempuri.org/INveService/RunProjectResponse")]
        VWF.RET_CODE RunProject();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/RunProject", ReplyAction="http://tempuri.org/INveService/RunProjectResponse")]
        System.Threading.Tasks.Task<VWF.RET_CODE> RunProjectAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/CloseProject", ReplyAction="http://tempuri.org/INveService/CloseProjectResponse")]
        VWF.RET_CODE CloseProject();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/CloseProject", ReplyAction="http://tempuri.org/INveService/CloseProjectResponse")]
        System.Threading.Tasks.Task<VWF.RET_CODE> CloseProjectAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/SaveSnapshot", ReplyAction="http://tempuri.org/INveService/SaveSnapshotResponse")]
        VWF.RET_CODE SaveSnapshot(string snapshotName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/SaveSnapshot", ReplyAction="http://tempuri.org/INveService/SaveSnapshotResponse")]
        System.Threading.Tasks.Task<VWF.RET_CODE> SaveSnapshotAsync(string snapshotName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/LoadSnapshot", ReplyAction="http://tempuri.org/INveService/LoadSnapshotResponse")]
        VWF.RET_CODE LoadSnapshot(string snapshotName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/LoadSnapshot", ReplyAction="http://tempuri.org/INveService/LoadSnapshotResponse")]
        System.Threading.Tasks.Task<VWF.RET_CODE> LoadSnapshotAsync(string snapshotName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/SetRunSpeed", ReplyAction="http://tempuri.org/INveService/SetRunSpeedResponse")]
        VWF.RET_CODE SetRunSpeed(int speedIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/SetRunSpeed", ReplyAction="http://tempuri.org/INveService/SetRunSpeedResponse")]
        System.Threading.Tasks.Task<VWF.RET_CODE> SetRunSpeedAsync(int speedIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetRunSpeed", ReplyAction="http://tempuri.org/INveService/GetRunSpeedResponse")]
        GetRunSpeedResponse GetRunSpeed(GetRunSpeedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetRunSpeed", ReplyAction="http://tempuri.org/INveService/GetRunSpeedResponse")]
        System.Threading.Tasks.Task<GetRunSpeedResponse> GetRunSpeedAsync(GetRunSpeedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/SingleStep", ReplyAction="http://tempuri.org/INveService/SingleStepResponse")]
        VWF.RET_CODE SingleStep(int mSeconds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/SingleStep", ReplyAction="http://tempuri.org/INveService/SingleStepResponse")]
        System.Threading.Tasks.Task<VWF.RET_CODE> SingleStepAsync(int mSeconds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/PauseProject", ReplyAction="http://tempuri.org/INveService/PauseProjectResponse")]
        VWF.RET_CODE PauseProject();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/PauseProject", ReplyAction="http://tempuri.org/INveService/PauseProjectResponse")]
        System.Threading.Tasks.Task<VWF.RET_CODE> PauseProjectAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/StopProject", ReplyAction="http://tempuri.org/INveService/StopProjectResponse")]
        VWF.RET_CODE StopProject();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/StopProject", ReplyAction="http://tempuri.org/INveService/StopProjectResponse")]
        System.Threading.Tasks.Task<VWF.RET_CODE> StopProjectAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetStatus", ReplyAction="http://tempuri.org/INveService/GetStatusResponse")]
        VWF.NveStatus GetStatus();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetStatus", ReplyAction="http://tempuri.org/INveService/GetStatusResponse")]
        System.Threading.Tasks.Task<VWF.NveStatus> GetStatusAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetProjectName", ReplyAction="http://tempuri.org/INveService/GetProjectNameResponse")]
        string GetProjectName();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetProjectName", ReplyAction="http://tempuri.org/INveService/GetProjectNameResponse")]
        System.Threading.Tasks.Task<string> GetProjectNameAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetAtStatus", ReplyAction="http://tempuri.org/INveService/GetAtStatusResponse")]
        VWF.NveStatus GetAtStatus();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetAtStatus", ReplyAction="http://tempuri.org/INveService/GetAtStatusResponse")]
        System.Threading.Tasks.Task<VWF.NveStatus> GetAtStatusAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetDataLogFiles", ReplyAction="http://tempuri.org/INveService/GetDataLogFilesResponse")]
        System.Collections.Generic.Dictionary<string, string> GetDataLogFiles(uint nodeId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetDataLogFiles", ReplyAction="http://tempuri.org/INveService/GetDataLogFilesResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, string>> GetDataLogFilesAsync(uint nodeId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/RetrieveDataLog", ReplyAction="http://tempuri.org/INveService/RetrieveDataLogResponse")]
        byte[] RetrieveDataLog(string logFileFullPath);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/RetrieveDataLog", ReplyAction="http://tempuri.org/INveService/RetrieveDataLogResponse")]
        System.Threading.Tasks.Task<byte[]> RetrieveDataLogAsync(string logFileFullPath);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/UpdateNodeFile", ReplyAction="http://tempuri.org/INveService/UpdateNodeFileResponse")]
        VWF.RET_CODE UpdateNodeFile(byte[] fileInBytes, int index);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/UpdateNodeFile", ReplyAction="http://tempuri.org/INveService/UpdateNodeFileResponse")]
        System.Threading.Tasks.Task<VWF.RET_CODE> UpdateNodeFileAsync(byte[] fileInBytes, int index);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetGAPNodes", ReplyAction="http://tempuri.org/INveService/GetGAPNodesResponse")]
        System.Collections.Generic.Dictionary<string, int> GetGAPNodes();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetGAPNodes", ReplyAction="http://tempuri.org/INveService/GetGAPNodesResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, int>> GetGAPNodesAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetModelNodes", ReplyAction="http://tempuri.org/INveService/GetModelNodesResponse")]
        System.Collections.Generic.Dictionary<string, int> GetModelNodes();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetModelNodes", ReplyAction="http://tempuri.org/INveService/GetModelNodesResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, int>> GetModelNodesAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetATFiles", ReplyAction="http://tempuri.org/INveService/GetATFilesResponse")]
        string[] GetATFiles();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetATFiles", ReplyAction="http://tempuri.org/INveService/GetATFilesResponse")]
        System.Threading.Tasks.Task<string[]> GetATFilesAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/RunATFile", ReplyAction="http://tempuri.org/INveService/RunATFileResponse")]
        VWF.RET_CODE RunATFile(int index);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/RunATFile", ReplyAction="http://tempuri.org/INveService/RunATFileResponse")]
        System.Threading.Tasks.Task<VWF.RET_CODE> RunATFileAsync(int index);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/StopAT", ReplyAction="http://tempuri.org/INveService/StopATResponse")]
        VWF.RET_CODE StopAT();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/StopAT", ReplyAction="http://tempuri.org/INveService/StopATResponse")]
        System.Threading.Tasks.Task<VWF.RET_CODE> StopATAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetRealTimePct", ReplyAction="http://tempuri.org/INveService/GetRealTimePctResponse")]
        double GetRealTimePct();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetRealTimePct", ReplyAction="http://tempuri.org/INveService/GetRealTimePctResponse")]
        System.Threading.Tasks.Task<double> GetRealTimePctAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetTime", ReplyAction="http://tempuri.org/INveService/GetTimeResponse")]
        double GetTime();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetTime", ReplyAction="http://tempuri.org/INveService/GetTimeResponse")]
        System.Threading.Tasks.Task<double> GetTimeAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetReturnCodeString", ReplyAction="http://tempuri.org/INveService/GetReturnCodeStringResponse")]
        string GetReturnCodeString(VWF.RET_CODE retCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetReturnCodeString", ReplyAction="http://tempuri.org/INveService/GetReturnCodeStringResponse")]
        System.Threading.Tasks.Task<string> GetReturnCodeStringAsync(VWF.RET_CODE retCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetLogValue", ReplyAction="http://tempuri.org/INveService/GetLogValueResponse")]
        GetLogValueResponse GetLogValue(GetLogValueRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetLogValue", ReplyAction="http://tempuri.org/INveService/GetLogValueResponse")]
        System.Threading.Tasks.Task<GetLogValueResponse> GetLogValueAsync(GetLogValueRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetProject", ReplyAction="http://tempuri.org/INveService/GetProjectResponse")]
        GetProjectResponse GetProject(GetProjectRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetProject", ReplyAction="http://tempuri.org/INveService/GetProjectResponse")]
        System.Threading.Tasks.Task<GetProjectResponse> GetProjectAsync(GetProjectRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetProjectList", ReplyAction="http://tempuri.org/INveService/GetProjectListResponse")]
        string[] GetProjectList();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/GetProjectList", ReplyAction="http://tempuri.org/INveService/GetProjectListResponse")]
        System.Threading.Tasks.Task<string[]> GetProjectListAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/Uninitialize", ReplyAction="http://tempuri.org/INveService/UninitializeResponse")]
        void Uninitialize();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INveService/Uninitialize", ReplyAction="http://tempuri.org/INveService/UninitializeResponse")]
        System.Threading.Tasks.Task UninitializeAsync();
    }
}
