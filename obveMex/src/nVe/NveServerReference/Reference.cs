namespace nVe.NveServerReference {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="OpenProjectResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class OpenProjectResponse {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public VWF.RET_CODE OpenProjectResult;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public int projectIndex;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string projectName;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string projectDescription;
        
        public OpenProjectResponse() {
        }
        
        public OpenProjectResponse(VWF.RET_CODE OpenProjectResult, int projectIndex, string projectName, string projectDescription) {
            this.OpenProjectResult = OpenProjectResult;
            this.projectIndex = projectIndex;
            this.projectName = projectName;
            this.projectDescription = projectDescription;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRunSpeed", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetRunSpeedRequest {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public uint speedIndex;
        
        public GetRunSpeedRequest() {
        }
        
        public GetRunSpeedRequest(uint speedIndex) {
            this.speedIndex = speedIndex;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRunSpeedResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetRunSpeedResponse {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public VWF.RET_CODE GetRunSpeedResult;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public uint speedIndex;
        
        public GetRunSpeedResponse() {
        }
        
        public GetRunSpeedResponse(VWF.RET_CODE GetRunSpeedResult, uint speedIndex) {
            this.GetRunSpeedResult = GetRunSpeedResult;
            this.speedIndex = speedIndex;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLogValue", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetLogValueRequest {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public int numRemaining;
        
        public GetLogValueRequest() {
        }
        
        public GetLogValueRequest(int numRemaining) {
            this.numRemaining = numRemaining;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLogValueResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetLogValueResponse {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public bool GetLogValueResult;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public int numRemaining;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string date;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string time;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=4)]
        public int logLevel;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=5)]
        public string message;
        
        public GetLogValueResponse() {
        }
        
        public GetLogValueResponse(bool GetLogValueResult, int numRemaining, string date, string time, int logLevel, string message) {
            this.GetLogValueResult = GetLogValueResult;
            this.numRemaining = numRemaining;
            this.date = date;
            this.time = time;
            this.logLevel = logLevel;
            this.message = message;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetProject", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetProjectRequest {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public int index;

        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 1)]
        public int numProjects;
        

        public GetProjectRequest() {
        }
        
        public GetProjectRequest(int index, int numProjects) {
            this.index = index;
            this.numProjects = numProjects;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetProjectResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetProjectResponse {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string GetProjectResult;

        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 1)]
        public int numProjects;
        

        public GetProjectResponse() {
        }
        
        public GetProjectResponse(string GetProjectResult, int numProjects) {
            this.GetProjectResult = GetProjectResult;
            this.numProjects = numProjects;
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class NveServiceClient : System.ServiceModel.ClientBase<INveService>, INveService {
        public NveServiceClient() {
        }
        
        public NveServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public NveServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NveServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NveServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        public void ConnectionTest() {
            base.Channel.ConnectionTest();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task ConnectionTestAsync() {
            return base.Channel.ConnectionTestAsync();
        }
        
        /// <remarks/>
        public VWF.RET_CODE Initialize() {
            return base.Channel.Initialize();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VWF.RET_CODE> InitializeAsync() {
            return base.Channel.InitializeAsync();
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        OpenProjectResponse INveService.OpenProject(OpenProjectRequest request) {
            return base.Channel.OpenProject(request);
        }
        
        /// <remarks/>
        public VWF.RET_CODE OpenProject(ref int projectIndex, ref string projectName, ref string projectDescription) {
            OpenProjectRequest inValue = new OpenProjectRequest();
            inValue.projectIndex = projectIndex;
            inValue.projectName = projectName;
            inValue.projectDescription = projectDescription;
            OpenProjectResponse retVal = ((INveService)(this)).OpenProject(inValue);
            projectIndex = retVal.projectIndex;
            projectName = retVal.projectName;
            projectDescription = retVal.projectDescription;
            return retVal.OpenProjectResult;
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<OpenProjectResponse> OpenProjectAsync(OpenProjectRequest request) {
            return base.Channel.OpenProjectAsync(request);
        }
        
        /// <remarks/>
        public bool SimulationHung() {
            return base.Channel.SimulationHung();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<bool> SimulationHungAsync() {
            return base.Channel.SimulationHungAsync();
        }
        
        /// <remarks/>
        public VWF.RET_CODE RunProject() {
            return base.Channel.RunProject();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VWF.RET_CODE> RunProjectAsync() {
            return base.Channel.RunProjectAsync();
        }
        
        /// <remarks/>
        public VWF.RET_CODE CloseProject() {
            return base.Channel.CloseProject();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VWF.RET_CODE> CloseProjectAsync() {
            return base.Channel.CloseProjectAsync();
        }
        
        /// <remarks/>
        public VWF.RET_CODE SaveSnapshot(string snapshotName) {
            return base.Channel.SaveSnapshot(snapshotName);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VWF.RET_CODE> SaveSnapshotAsync(string snapshotName) {
            return base.Channel.SaveSnapshotAsync(snapshotName);
        }
        
        /// <remarks/>
        public VWF.RET_CODE LoadSnapshot(string snapshotName) {
            return base.Channel.LoadSnapshot(snapshotName);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VWF.RET_CODE> LoadSnapshotAsync(string snapshotName) {
            return base.Channel.LoadSnapshotAsync(snapshotName);
        }
        
        /// <remarks/>
        public VWF.RET_CODE SetRunSpeed(int speedIndex) {
            return base.Channel.SetRunSpeed(speedIndex);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VWF.RET_CODE> SetRunSpeedAsync(int speedIndex) {
            return base.Channel.SetRunSpeedAsync(speedIndex);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetRunSpeedResponse INveService.GetRunSpeed(GetRunSpeedRequest request) {
            return base.Channel.GetRunSpeed(request);
        }
        
        /// <remarks/>
        public VWF.RET_CODE GetRunSpeed(ref uint speedIndex) {
            GetRunSpeedRequest inValue = new GetRunSpeedRequest();
            inValue.speedIndex = speedIndex;
            GetRunSpeedResponse retVal = ((INveService)(this)).GetRunSpeed(inValue);
            speedIndex = retVal.speedIndex;
            return retVal.GetRunSpeedResult;
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<GetRunSpeedResponse> GetRunSpeedAsync(GetRunSpeedRequest request) {
            return base.Channel.GetRunSpeedAsync(request);
        }
        
        /// <remarks/>
        public VWF.RET_CODE SingleStep(int mSeconds) {
            return base.Channel.SingleStep(mSeconds);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VWF.RET_CODE> SingleStepAsync(int mSeconds) {
            return base.Channel.SingleStepAsync(mSeconds);
        }
        
        /// <remarks/>
        public VWF.RET_CODE PauseProject() {
            return base.Channel.PauseProject();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VWF.RET_CODE> PauseProjectAsync() {
            return base.Channel.PauseProjectAsync();
        }
        
        /// <remarks/>
        public VWF.RET_CODE StopProject() {
            return base.Channel.StopProject();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VWF.RET_CODE> StopProjectAsync() {
            return base.Channel.StopProjectAsync();
        }
        
        /// <remarks/>
        public VWF.NveStatus GetStatus() {
            return base.Channel.GetStatus();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VWF.NveStatus> GetStatusAsync() {
            return base.Channel.GetStatusAsync();
        }
        
        /// <remarks/>
        public string GetProjectName() {
            return base.Channel.GetProjectName();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<string> GetProjectNameAsync() {
            return base.Channel.GetProjectNameAsync();
        }
        
        /// <remarks/>
        public VWF.NveStatus GetAtStatus() {
            return base.Channel.GetAtStatus();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VWF.NveStatus> GetAtStatusAsync() {
            return base.Channel.GetAtStatusAsync();
        }
        
        /// <remarks/>
        public System.Collections.Generic.Dictionary<string, string> GetDataLogFiles(uint nodeId) {
            return base.Channel.GetDataLogFiles(nodeId);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, string>> GetDataLogFilesAsync(uint nodeId) {
            return base.Channel.GetDataLogFilesAsync(nodeId);
        }
        
        /// <remarks/>
        public byte[] RetrieveDataLog(string logFileFullPath) {
            return base.Channel.RetrieveDataLog(logFileFullPath);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<byte[]> RetrieveDataLogAsync(string logFileFullPath) {
            return base.Channel.RetrieveDataLogAsync(logFileFullPath);
        }
        
        /// <remarks/>
        public VWF.RET_CODE UpdateNodeFile(byte[] fileInBytes, int index) {
            return base.Channel.UpdateNodeFile(fileInBytes, index);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VWF.RET_CODE> UpdateNodeFileAsync(byte[] fileInBytes, int index) {
            return base.Channel.UpdateNodeFileAsync(fileInBytes, index);
        }
        
        /// <remarks/>
        public System.Collections.Generic.Dictionary<string, int> GetGAPNodes() {
            return base.Channel.GetGAPNodes();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, int>> GetGAPNodesAsync() {
            return base.Channel.GetGAPNodesAsync();
        }
        
        /// <remarks/>
        public System.Collections.Generic.Dictionary<string, int> GetModelNodes() {
            return base.Channel.GetModelNodes();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, int>> GetModelNodesAsync() {
            return base.Channel.GetModelNodesAsync();
        }
        
        /// <remarks/>
        public string[] GetATFiles() {
            return base.Channel.GetATFiles();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<string[]> GetATFilesAsync() {
            return base.Channel.GetATFilesAsync();
        }
        
        /// <remarks/>
        public VWF.RET_CODE RunATFile(int index) {
            return base.Channel.RunATFile(index);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VWF.RET_CODE> RunATFileAsync(int index) {
            return base.Channel.RunATFileAsync(index);
        }
        
        /// <remarks/>
        public VWF.RET_CODE StopAT() {
            return base.Channel.StopAT();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VWF.RET_CODE> StopATAsync() {
            return base.Channel.StopATAsync();
        }
        
        /// <remarks/>
        public double GetRealTimePct() {
            return base.Channel.GetRealTimePct();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<double> GetRealTimePctAsync() {
            return base.Channel.GetRealTimePctAsync();
        }
        
        /// <remarks/>
        public double GetTime() {
            return base.Channel.GetTime();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<double> GetTimeAsync() {
            return base.Channel.GetTimeAsync();
        }
        
        /// <remarks/>
        public string GetReturnCodeString(VWF.RET_CODE retCode) {
            return base.Channel.GetReturnCodeString(retCode);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<string> GetReturnCodeStringAsync(VWF.RET_CODE retCode) {
            return base.Channel.GetReturnCodeStringAsync(retCode);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetLogValueResponse INveService.GetLogValue(GetLogValueRequest request) {
            return base.Channel.GetLogValue(request);
        }
        
        /// <remarks/>
        public bool GetLogValue(ref int numRemaining, out string date, out string time, out int logLevel, out string message) {
            GetLogValueRequest inValue = new GetLogValueRequest();
            inValue.numRemaining = numRemaining;
            GetLogValueResponse retVal = ((INveService)(this)).GetLogValue(inValue);
            numRemaining = retVal.numRemaining;
            date = retVal.date;
            time = retVal.time;
            logLevel = retVal.logLevel;
            message = retVal.message;
            return retVal.GetLogValueResult;
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<GetLogValueResponse> GetLogValueAsync(GetLogValueRequest request) {
            return base.Channel.GetLogValueAsync(request);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetProjectResponse INveService.GetProject(GetProjectRequest request) {
            return base.Channel.GetProject(request);
        }
        
        /// <remarks/>
        public string GetProject(int index, ref int numProjects) {
            GetProjectRequest inValue = new GetProjectRequest();
            inValue.index = index;
            inValue.numProjects = numProjects;
            GetProjectResponse retVal = ((INveService)(this)).GetProject(inValue);
            numProjects = retVal.numProjects;
            return retVal.GetProjectResult;
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<GetProjectResponse> GetProjectAsync(GetProjectRequest request) {
            return base.Channel.GetProjectAsync(request);
        }
        
        /// <remarks/>
        public string[] GetProjectList() {
            return base.Channel.GetProjectList();
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<string[]> GetProjectListAsync() {
            return base.Channel.GetProjectListAsync();
        }
        
        /// <remarks/>
        public void Uninitialize() {
            base.Channel.Uninitialize();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task UninitializeAsync() {
            return base.Channel.UninitializeAsync();
        }
    }
}
