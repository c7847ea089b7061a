using LANTARIAReadinessCheck;
using Microsoft.Win32;
using RENTADEX.Utility;

namespace LANTARIAControls.Helpers
{
    public static class LantariaRegistryHelper
    {
        /// <summary>
        /// Clears the proxy values stored under LantariaRegistryRootLM that are not in use: the
        /// address and port when no proxy is used, the user and password when there is no proxy
        /// authentication. With clearAll (a failed test, a cancelled installation) proxy and
        /// authentication are turned off and every value is cleared.
        /// </summary>
        public static void ClearProxyData(bool clearAll)
        {
            string root = AppSettings.LantariaRegistryRootLM;
            ProxySettings settings = LANTARIAProxyManagement.GetCurrentSettings();

            if (clearAll)
            {
                RegistryHelper.SetValue(root + "\\HttpProxyEnabled", false.ToString(), RegistryValueKind.String);
                RegistryHelper.SetValue(root + "\\HttpProxyAuthEnabled", false.ToString(), RegistryValueKind.String);
            }

            if (clearAll || !settings.UseProxy)
            {
                RegistryHelper.SetValue(root + "\\HttpProxyAddress", string.Empty, RegistryValueKind.String);
                RegistryHelper.SetValue(root + "\\HttpProxyPort", string.Empty, RegistryValueKind.String);
            }

            if (clearAll || !settings.UseProxy || !settings.UseAuthentication)
            {
                RegistryHelper.SetValue(root + "\\HttpProxyData", new byte[0], RegistryValueKind.Binary);
                RegistryHelper.SetValue(root + "\\HttpProxyBytes", new byte[0], RegistryValueKind.Binary);
            }
        }
    }
}
