namespace nVe.NveServerReference {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="OpenProject", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class OpenProjectRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public int projectIndex;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string projectName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string projectDescription;
        
        public OpenProjectRequest() {
        }
        
        public OpenProjectRequest(int projectIndex, string projectName, string projectDescription) {
            this.projectIndex = projectIndex;
            this.projectName = projectName;
            this.projectDescription = projectDescription;
        }
    }
}
