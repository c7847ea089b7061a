namespace LANTARIACustomBootStrapper.RegistryService {
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class RegistryServiceClient : System.ServiceModel.ClientBase<LANTARIACustomBootStrapper.RegistryService.IRegistryService>, LANTARIACustomBootStrapper.RegistryService.IRegistryService {
        
        public RegistryServiceClient() {
        }

        public RegistryServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public RegistryServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public RegistryServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public RegistryServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public object GetValue(string registryKeyName) {
            return base.Channel.GetValue(registryKeyName);
        }
        
        public void SetValue(string registryKeyName, object value, Microsoft.Win32.RegistryValueKind registryValueKind) {
            base.Channel.SetValue(registryKeyName, value, registryValueKind);
        }
        
        public bool DeleteRegistry(string key) {
            return base.Channel.DeleteRegistry(key);
        }
    }
}
