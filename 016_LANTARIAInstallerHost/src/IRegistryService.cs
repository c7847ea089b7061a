/*
 * Declares a WCF service contract through which remote clients read, write and delete registry
 * entries by key name; writes default to string values.
 */
using Microsoft.Win32;
using System.ServiceModel;

namespace LANTARIAInstallerHost
{
    /// <summary>
    /// The Namespace value sets the contract's XML namespace, which client proxies must match.
    /// </summary>
    [ServiceContract(Namespace = "LANTARIAInstallerHost")]
    public interface IRegistryService
    {
        [OperationContract]
        object GetValue(string registryKeyName);
        [OperationContract]
        void SetValue(string registryKeyName, object value, RegistryValueKind registryValueKind = RegistryValueKind.String);
        [OperationContract]
        bool DeleteRegistry(string key);
    }
}
