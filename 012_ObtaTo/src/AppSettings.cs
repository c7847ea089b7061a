using System.Configuration;
using RENTADEX.Configuration;

namespace ObtaTo
{
    /// <summary>
    /// ObtaTo's appSettings; the folders (ArchieveLocation, PublicDownloadLocation) and the culture
    /// come from AppSettingsBase. Each is read on every call, as there.
    /// </summary>
    public class AppSettings : AppSettingsBase
    {
        /// <summary>
        /// Full registry path of the value that holds this machine's asset GUID, which the service
        /// writes when it registers; its jobs in the job list carry it.
        /// </summary>
        public static string OEAssetGUID
        {
            get { return ConfigurationManager.AppSettings["OEAssetGUID"]; }
        }

        /// <summary>
        /// The service's job list file (ClientList.jobs).
        /// </summary>
        public static string ClientListJob
        {
            get { return ConfigurationManager.AppSettings["ClientListJob"]; }
        }

        /// <summary>
        /// The translation XML, relative to the program's folder.
        /// </summary>
        public static string ResourceFileName
        {
            get { return ConfigurationManager.AppSettings["ResourceFileName"]; }
        }
    }
}
