using System;
using System.Text;
using Microsoft.Win32;
using RENTADEX.Utility;

namespace LANTARIAReadinessCheck
{
    /// <summary>
    /// Keeps the client's proxy settings under the LantariaRegistryRootLM key, in the values and
    /// form that the installer's registry host writes them: HttpProxyEnabled, HttpProxyAddress,
    /// HttpProxyPort and HttpProxyAuthEnabled as strings, the user and password as the shifted
    /// bytes of HttpProxyData and HttpProxyBytes.
    /// </summary>
    public static class LANTARIAProxyManagement
    {
        /// <summary>
        /// The message and stack trace of the last failed SetCurrentSettings.
        /// </summary>
        public static string Message { get; private set; }

        public static string StackTrace { get; private set; }

        public static ProxySettings GetCurrentSettings()
        {
            return new ProxySettings
            {
                UseProxy = Convert.ToBoolean(RegistryHelper.GetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyEnabled")),
                ProxyAddress = Convert.ToString(RegistryHelper.GetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyAddress")),
                ProxyPort = Convert.ToString(RegistryHelper.GetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyPort")),
                UseAuthentication = Convert.ToBoolean(RegistryHelper.GetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyAuthEnabled")),
                AuthUsername = Decode(RegistryHelper.GetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyData") as byte[]),
                AuthPassword = Decode(RegistryHelper.GetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyBytes") as byte[])
            };
        }

        /// <summary>
        /// Address, port and credentials are written only when they are in use and not empty, so
        /// earlier values stay behind otherwise. False, with Message and StackTrace set, on failure.
        /// </summary>
        public static bool SetCurrentSettings(ProxySettings proxySettings)
        {
            try
            {
                string root = AppSettings.LantariaRegistryRootLM;
                RegistryHelper.SetValue(root + "\\HttpProxyEnabled", proxySettings.UseProxy.ToString(), RegistryValueKind.String);
                RegistryHelper.SetValue(root + "\\HttpProxyAuthEnabled", proxySettings.UseAuthentication.ToString(), RegistryValueKind.String);
                if (proxySettings.UseProxy)
                {
                    if (!string.IsNullOrEmpty(proxySettings.ProxyAddress))
                    {
                        RegistryHelper.SetValue(root + "\\HttpProxyAddress", proxySettings.ProxyAddress, RegistryValueKind.String);
                    }
                    if (!string.IsNullOrEmpty(proxySettings.ProxyPort))
                    {
                        RegistryHelper.SetValue(root + "\\HttpProxyPort", proxySettings.ProxyPort, RegistryValueKind.String);
                    }
                    if (proxySettings.UseAuthentication)
                    {
                        if (!string.IsNullOrEmpty(proxySettings.AuthUsername))
                        {
                            RegistryHelper.SetValue(root + "\\HttpProxyData", Encode(proxySettings.AuthUsername), RegistryValueKind.Binary);
                        }
                        if (!string.IsNullOrEmpty(proxySettings.AuthPassword))
                        {
                            RegistryHelper.SetValue(root + "\\HttpProxyBytes", Encode(proxySettings.AuthPassword), RegistryValueKind.Binary);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Message = ex.Message;
                StackTrace = ex.StackTrace;
                AppEventLog.LogErrorMessage(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// The stored form: each ASCII byte raised by 32 and by its index.
        /// </summary>
        private static byte[] Encode(string value)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(value);
            for (int index = 0; index < bytes.Length; index++)
            {
                bytes[index] = checked((byte)(bytes[index] + 32 + index));
            }
            return bytes;
        }

        private static string Decode(byte[] stored)
        {
            if (stored == null)
            {
                return string.Empty;
            }
            var bytes = new byte[stored.Length];
            for (int index = 0; index < stored.Length; index++)
            {
                bytes[index] = checked((byte)(stored[index] - 32 - index));
            }
            return Encoding.ASCII.GetString(bytes);
        }
    }
}
