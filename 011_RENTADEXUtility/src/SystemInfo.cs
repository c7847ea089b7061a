using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace RENTADEX.Utility
{
    /// <summary>
    /// Facts about this machine that the client reports to the management server.
    /// </summary>
    public static class SystemInfo
    {
        /// <summary>
        /// The IPv4 addresses of the network interfaces that are up, loopback aside, comma-separated.
        /// </summary>
        public static string IpAddressesString
        {
            get
            {
                return string.Join(",", NetworkInterface.GetAllNetworkInterfaces()
                    .Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
                    .Where(address => address.Address.AddressFamily == AddressFamily.InterNetwork)
                    .Select(address => address.Address.ToString()));
            }
        }

        /// <summary>
        /// The folder the client is installed in: the one this library was loaded from.
        /// </summary>
        public static string GetInstalledFolder()
        {
            return Path.GetDirectoryName(typeof(SystemInfo).Assembly.Location);
        }

        public static string GetMachineName()
        {
            return Environment.MachineName;
        }

        public static string GetUserName()
        {
            return Environment.UserName;
        }

        public static string GetDomainName()
        {
            return Environment.UserDomainName;
        }

        /// <summary>
        /// The BIOS serial number, read through WMI; throws when WMI cannot be queried.
        /// </summary>
        public static string GetMachineSerialNumber()
        {
            return QueryWmi("SELECT SerialNumber FROM Win32_BIOS", "SerialNumber");
        }

        public static string GetOsVersionString()
        {
            return Environment.OSVersion.VersionString;
        }

        public static string GetOsLocalization()
        {
            return CultureInfo.InstalledUICulture.Name;
        }

        public static string GetDotnetVersion()
        {
            return Environment.Version.ToString();
        }

        public static string GetProcessorArchitecture()
        {
            return RuntimeInformation.OSArchitecture.ToString();
        }

        /// <summary>
        /// The MAC address of the first IP-enabled adapter, read through WMI; empty when WMI
        /// cannot be queried, so callers take an empty address for WMI being unavailable.
        /// </summary>
        public static string GetMacAddress()
        {
            try
            {
                return QueryWmi("SELECT MACAddress FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = TRUE", "MACAddress");
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static string QueryWmi(string query, string property)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementBaseObject item in searcher.Get())
                {
                    return Convert.ToString(item[property]).Trim();
                }
            }

            return string.Empty;
        }
    }
}
