using Microsoft.Win32;

namespace LANTARIACustomBootStrapper.RegistryService
{
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.ServiceModel.ServiceContractAttribute(Namespace="LANTARIAInstallerHost", ConfigurationName="RegistryService.IRegistryService")]
  public interface IRegistryService
  {
    [System.ServiceModel.OperationContractAttribute(Action="LANTARIAInstallerHost/IRegistryService/GetValue", ReplyAction="LANTARIAInstallerHost/IRegistryService/GetValueResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Microsoft.Win32.RegistryValueKind))]
    object GetValue(string registryKeyName);
    
    [System.ServiceModel.OperationContractAttribute(Action="LANTARIAInstallerHost/IRegistryService/SetValue", ReplyAction="LANTARIAInstallerHost/IRegistryService/SetValueResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Microsoft.Win32.RegistryValueKind))]
    void SetValue(string registryKeyName, object value, Microsoft.Win32.RegistryValueKind registryValueKind);
    
    [System.ServiceModel.OperationContractAttribute(Action="LANTARIAInstallerHost/IRegistryService/DeleteRegistry", ReplyAction="LANTARIAInstallerHost/IRegistryService/DeleteRegistryResponse")]
    bool DeleteRegistry(string key);
  }
}
