// Stand-in for the Network List Manager COM class of the NETWORKLIST type library. Its interop
// types are embedded in the assembly that uses them (as NLM_CONNECTIVITY is), so this file is
// compiled into LANNEVAN.ProxyUtility. COM activation aborts a Mono process; this class reads
// the connectivity from the machine's network interfaces instead: an interface that is up with
// an address of a family has local connectivity in it, and internet connectivity when it also
// has a gateway of that family.
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace NETWORKLIST
{
    public interface INetworkListManager
    {
        NLM_CONNECTIVITY GetConnectivity();
    }

    public class NetworkListManager : INetworkListManager
    {
        public NLM_CONNECTIVITY GetConnectivity()
        {
            NLM_CONNECTIVITY connectivity = NLM_CONNECTIVITY.NLM_CONNECTIVITY_DISCONNECTED;
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }

                IPInterfaceProperties properties = nic.GetIPProperties();
                connectivity |= Family(properties, AddressFamily.InterNetwork, NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_LOCALNETWORK, NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_INTERNET);
                connectivity |= Family(properties, AddressFamily.InterNetworkV6, NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_LOCALNETWORK, NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_INTERNET);
            }

            return connectivity;
        }

        private static NLM_CONNECTIVITY Family(IPInterfaceProperties properties, AddressFamily family, NLM_CONNECTIVITY local, NLM_CONNECTIVITY internet)
        {
            if (!properties.UnicastAddresses.Any(address => address.Address.AddressFamily == family))
            {
                return NLM_CONNECTIVITY.NLM_CONNECTIVITY_DISCONNECTED;
            }

            return properties.GatewayAddresses.Any(gateway => gateway.Address.AddressFamily == family) ? internet : local;
        }
    }
}
