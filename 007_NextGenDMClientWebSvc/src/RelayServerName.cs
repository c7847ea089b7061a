using System.Threading.Tasks;
using Microsoft.Win32;
using NextGenDMClientWebSvc.Properties;

namespace LANNEVAN.Utility
{
    /// <summary>
    /// The relay servers that packages can be fetched through: a relay on the local network and
    /// one on the internet, named (host[:port]) by the client's registry values LanRelayServer and
    /// WanRelayServer. Each instance reads them anew.
    /// </summary>
    public class RelayServerName
    {
        public RelayServerName()
        {
            LanRelayServer = Read("LanRelayServer");
            WanRelayServer = Read("WanRelayServer");
        }

        public string LanRelayServer { get; }

        public string WanRelayServer { get; }

        public bool IsRelayServerAvailable => !string.IsNullOrEmpty(LanRelayServer) || !string.IsNullOrEmpty(WanRelayServer);

        private static string Read(string valueName)
        {
            return Registry.GetValue(Registry.LocalMachine + Resources.LantariaRegPath, valueName, null)?.ToString();
        }
    }

    public class RelayServerFinder
    {
        public Task<RelayServerName> FindRelay()
        {
            return Task.Run(() => new RelayServerName());
        }
    }
}
