/*
 * Builds WebProxy objects and stores proxy settings. The static SetProxy derives a proxy for one
 * URL from the settings the proxy management library reports, and falls back to the system proxy
 * when those settings say no proxy is used. The static GetProxy only delegates to the proxy
 * utility library. The instance GetProxy and SetProxy read and write the same settings as separate
 * values through RegistryServiceHelper, keeping the user name and password in the byte form made
 * by its conversion helpers.
 */
using System;
using System.Net;
using LANNEVAN.ProxyUtility;
using LANTARIAReadinessCheck;
using Microsoft.Win32;

namespace LANTARIACustomBootStrapper.Classes
{
    public class ProxyHelper
    {       

        /// <summary>
        /// Method to retrieve and set proxy settings
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static WebProxy SetProxy(string url)
        {
            // A proxy with no address sends requests directly. It is returned that way when the
            // system has no proxy for the URL.
            WebProxy proxyObject = new WebProxy();

            // Retrieve proxy settings
            ProxySettings proxySettings = LANTARIAProxyManagement.GetCurrentSettings();
            // None proxy has been configured. Get default.
            if (!proxySettings.UseProxy)
            {
                IWebProxy proxy = WebRequest.GetSystemWebProxy();
                if (proxy != null)
                {
                    // new Uri(url) throws for a malformed URL. For a bypassed URL the system proxy
                    // returns the URL itself, and the comparison below catches that, leaving
                    // Address empty so only credentials are set.
                    Uri proxyClassUri = proxy.GetProxy(new Uri(url));                      
                    if (proxyClassUri != null) 
                    {
                        proxyObject.UseDefaultCredentials = true;
                        proxyObject.BypassProxyOnLocal = false;
                        if (proxyClassUri != new Uri(url))
                        {
                            proxyObject.Address = new Uri(proxyClassUri.AbsoluteUri);
                        }
                        proxyObject.Credentials = CredentialCache.DefaultCredentials;
                    }
                }
            }
            else
            {
                int portNo = Convert.ToInt32(proxySettings.ProxyPort);
                proxyObject = new WebProxy(proxySettings.ProxyAddress, portNo);
                if (proxySettings.UseAuthentication)
                {
                    // Credentials are added only when authentication is on; otherwise this proxy
                    // has none.
                    proxyObject.Credentials = new NetworkCredential(proxySettings.AuthUsername, proxySettings.AuthPassword);
                }
            }

            return proxyObject;
        }


        /// <summary>
        /// Retrieves the installer proxy data
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static ProxyData GetProxy(string url, bool isSilent)
        {
           return LANNEVAN.ProxyUtility.ProxyUtility.GetInstallerProxy(url, isSilent, false);
        }
        public ProxySettings GetProxy()
        {
            // Each helper builds its own channel to the registry service, and every value below is
            // a separate service call.
            var helper = new RegistryServiceHelper();

            // SetProxy stores the flags as strings, and Convert.ToBoolean parses them back. If the
            // service returns null for a value, flags read false, strings read empty, and the two
            // byte values convert to empty strings.
            return new ProxySettings
            {

                UseProxy = Convert.ToBoolean(helper.GetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyEnabled")),
                ProxyAddress = Convert.ToString(helper.GetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyAddress")),
                ProxyPort = Convert.ToString(helper.GetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyPort")),
                UseAuthentication = Convert.ToBoolean(helper.GetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyAuthEnabled")),
                AuthUsername = RegistryServiceHelper.ConvertToString((byte[])helper.GetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyData")),
                AuthPassword = RegistryServiceHelper.ConvertToString((byte[])helper.GetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyBytes"))
            };
        }
        public bool SetProxy(ProxySettings proxySettings)
        {
            var helper = new RegistryServiceHelper();

            // Both flags are written every time, even when the proxy is off.
            helper.SetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyEnabled", proxySettings.UseProxy, RegistryValueKind.String);
            helper.SetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyAuthEnabled", proxySettings.UseAuthentication, RegistryValueKind.String);
            if (proxySettings.UseProxy)
            {
                // An empty address, port, user name or password leaves the earlier stored value in
                // place, so a later GetProxy can return old values.
                if (!string.IsNullOrEmpty(proxySettings.ProxyAddress))
                {
                    helper.SetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyAddress", proxySettings.ProxyAddress, RegistryValueKind.String);
                }
                if (!string.IsNullOrEmpty(proxySettings.ProxyPort))
                {
                    helper.SetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyPort", proxySettings.ProxyPort, RegistryValueKind.String);
                }
                if (proxySettings.UseAuthentication)
                {
                    if (!string.IsNullOrEmpty(proxySettings.AuthUsername))
                    {                     
                        // The user name and password are stored as binary after ConvertToArray,
                        // and ConvertToString in GetProxy reverses this.
                        helper.SetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyData", RegistryServiceHelper.ConvertToArray(proxySettings.AuthUsername), RegistryValueKind.Binary);
                    }
                    if (!string.IsNullOrEmpty(proxySettings.AuthPassword))
                    {                       
                        helper.SetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyBytes", RegistryServiceHelper.ConvertToArray(proxySettings.AuthPassword), RegistryValueKind.Binary);
                    }
                }
            }
            // Returns true whenever no exception occurs; service failures propagate to the caller.
            return true;
        }

    }
}
