using System.Configuration;
using RENTADEX.Configuration;

namespace LANTARIAReadinessCheck
{
    /// <summary>
    /// The program's appSettings that the readiness client reads. ApplicationName, WebSvcTimeOut,
    /// ByPassProxyOnLocal and MaxReceivedMessageSize come from AppSettingsBase; the servers, service
    /// names and registry roots are read on every call, and a missing key gives null.
    /// </summary>
    public class AppSettings : AppSettingsBase
    {
        /// <summary>
        /// False when the key is missing or is not "true" or "false".
        /// </summary>
        public static bool HttpSSLEnabled
        {
            get
            {
                bool.TryParse(ConfigurationManager.AppSettings["HttpSSLEnabled"], out bool result);
                return result;
            }
        }

        /// <summary>
        /// Server and port of the readiness service; "0.0.0.0" selects the secondary server.
        /// </summary>
        public static string ReadinessPrimaryServer => ConfigurationManager.AppSettings["ReadinessPrimaryServer"];

        public static string ReadinessSecondaryServer => ConfigurationManager.AppSettings["ReadinessSecondaryServer"];

        public static string ReadinessPrimaryWebSvcName => ConfigurationManager.AppSettings["ReadinessPrimaryWebSvcName"];

        /// <summary>
        /// Server and port of the LANTARIA core web service; "0.0.0.0" selects the secondary server.
        /// </summary>
        public static string LantariaPrimaryServer => ConfigurationManager.AppSettings["LantariaPrimaryServer"];

        public static string LantariaSecondaryServer => ConfigurationManager.AppSettings["LantariaSecondaryServer"];

        public static string LantariaPrimaryWebSvcName => ConfigurationManager.AppSettings["LantariaPrimaryWebSvcName"];

        /// <summary>
        /// Registry key (hive included, e.g. "hklm\SOFTWARE\...") of the client's settings.
        /// </summary>
        public static string LantariaRegistryRootLM => ConfigurationManager.AppSettings["LantariaRegistryRootLM"];

        /// <summary>
        /// Registry key (hive included) of the stored PAK and its status.
        /// </summary>
        public static string ReadinessRegistryRootLM => ConfigurationManager.AppSettings["ReadinessRegistryRootLM"];
    }
}
