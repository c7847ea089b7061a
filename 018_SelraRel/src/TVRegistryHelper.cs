/*
 * Reads and writes registry values by calling a WCF service over basic HTTP on the local machine
 * instead of using the Registry API. One channel, created in the constructor, serves every call,
 * and service or connection failures reach the caller as exceptions.
 */
using Microsoft.Win32;
using System.ServiceModel;
using LANTARIAInstallerHost;

namespace SelraRel
{
    public class TVRegistryHelper
    {
        private readonly IRegistryService client;

        public TVRegistryHelper()
        {
            string s = string.Format("http://localhost:8524/RegistryService");
            ChannelFactory<IRegistryService> channelFactory = new ChannelFactory<IRegistryService>(new BasicHttpBinding());
            this.client = channelFactory.CreateChannel(new EndpointAddress(s));
        }

        public object GetValue(string registryKeyName)
        {
            return this.client.GetValue(registryKeyName);
        }

        public void SetValue(string registryKeyName, object value, RegistryValueKind registryValueKind = RegistryValueKind.String)
        {
            this.client.SetValue(registryKeyName, value, registryValueKind);
        }
    }
}
