/*
 * Builds client-side WCF WS2007HttpBinding objects and endpoint addresses for calling a profile
 * web service, with timeouts, message size and reader quota limits taken from application
 * settings. Every binding starts from InitializeWS2007HttpBinding, which applies those settings
 * with security mode None. The GetWS2007HttpBinding overloads then switch to transport security
 * when HTTPS is asked for and set up a proxy, either one the caller gives or one that ProxyUtility
 * detects for the command URL. Proxy setup writes the process-wide WebRequest.DefaultWebProxy, so
 * the most recent call decides the proxy for every request that uses the default proxy.
 * Certificate callbacks are added to the process-wide ServicePointManager, and the reader quotas
 * and command URL are computed once and kept in static fields.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using RENTADEX.Utility;
using RENTADEX.Configuration;
using RENTADEX.Logging;
using LANNEVAN.ProxyUtility;
using System.Diagnostics;
using System.Configuration;
using LANNEVAN.Logger;
using EventLogger = RENTADEX.Logging.EventLogger;

namespace NextGenDMClientWebSvc
{
    /// <summary>
    /// Helper Class for configuring the web service binding
    /// </summary>
    public static class WebSvcBindingHelper
    {
        /// <summary>
        /// Built on the first GetReaderQuota call and returned as is afterwards, so app setting
        /// changes made after that call are not picked up.
        /// </summary>
        private static System.Xml.XmlDictionaryReaderQuotas objReaderQuotas = null;
        /// <summary>
        /// Cache for GetCommandUrl; it is recomputed while it is empty or whitespace.
        /// </summary>
        private static string commandUrl = string.Empty;
        public static string GetCommandUrl
        {
            get
            {
                // The regex strips only a trailing "/ws". For example, a profile URL ending in
                // "/svc/ws" becomes one ending in "/svc", and a URL without that suffix is kept
                // unchanged.
                if (String.IsNullOrWhiteSpace(commandUrl))
                {
                    var url = WebSvcConfigHelper.GetRentadexDmProfileUrl();
                    var regex = new Regex("/ws$");
                    commandUrl = regex.Replace(url, "");
                }

                return commandUrl;
            }
        }

        public static System.ServiceModel.Channels.Binding GetBinding(bool serviceCall = true)
        {
            var sslEnabled = WebSvcConfigHelper.SslEnabled;
            return GetWS2007HttpBinding(sslEnabled, serviceCall);
        }

        public static System.ServiceModel.EndpointAddress GetEndpoint()
        {
            // Errors from the URL lookup or the EndpointAddress constructor are logged here and
            // not rethrown. The fallback address below is built outside the try, so nothing here
            // catches an error it raises.
            try
            {
                var cmdUrl = WebSvcConfigHelper.GetRentadexDmProfileUrl();
                EventLogger.WriteEvent_Information("GetRentadexDmProfileUrl(): " + cmdUrl);

                return new System.ServiceModel.EndpointAddress(cmdUrl);
            }
            catch (Exception e)
            {
                EventLogger.WriteEvent_Error(e);
            }
            return new System.ServiceModel.EndpointAddress("");

        }

        public static System.ServiceModel.EndpointAddress GetEndpoint(string url)
        {
            try
            {
                EventLogger.WriteEvent_Information("url: " + url);

                return new System.ServiceModel.EndpointAddress(url);
            }
            catch (Exception e)
            {
                EventLogger.WriteEvent_Error(e);
            }
            return new System.ServiceModel.EndpointAddress("");

        }


        public static void SetCertificatePolicy()
        {
            // Each call adds another handler to the static multicast delegate. When several
            // handlers are attached, the delegate's result is the one from the last handler
            // invoked.
            ServicePointManager.ServerCertificateValidationCallback += RemoteCertificateValidate;
        }

        /// <summary>
        /// Remotes the certificate validate.
        /// </summary>
        private static bool RemoteCertificateValidate(
           object sender, X509Certificate certificate,
            X509Chain chain, SslPolicyErrors error)
        {
            // Accepts the server certificate only when there are no SSL policy errors at all. Any
            // error, such as a name mismatch or an untrusted chain, is written to the console and
            // the connection is refused.
            if (error != SslPolicyErrors.None)
            {
                System.Console.WriteLine("Warning, certificate validation failed: " + error);
            }
            return error == SslPolicyErrors.None;
        }

        public static WS2007HttpBinding InitializeWS2007HttpBinding()
        {
            var objWebSvcBinding = new WS2007HttpBinding
            {
                Name = RENTADEX.Configuration.AppSettingsBase.ApplicationName
            };

            try
            {
                // WebSvcTimeOut is read as minutes. For example, a value of 5 gives 00:05:00 for
                // all four timeouts.
                var ts = new TimeSpan(0, RENTADEX.Configuration.AppSettingsBase.WebSvcTimeOut, 0);
                objWebSvcBinding.CloseTimeout = ts;
                objWebSvcBinding.OpenTimeout = ts;
                objWebSvcBinding.ReceiveTimeout = ts;
                objWebSvcBinding.SendTimeout = ts;
                objWebSvcBinding.AllowCookies = false;
                objWebSvcBinding.BypassProxyOnLocal = RENTADEX.Configuration.AppSettingsBase.ByPassProxyOnLocal;
                objWebSvcBinding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
                objWebSvcBinding.MaxReceivedMessageSize = RENTADEX.Configuration.AppSettingsBase.MaxReceivedMessageSize;
                objWebSvcBinding.MessageEncoding = WSMessageEncoding.Text;
                objWebSvcBinding.TextEncoding = Encoding.UTF8;
                // Plain HTTP by default; the GetWS2007HttpBinding overloads switch to Transport
                // when HTTPS is requested.
                objWebSvcBinding.Security.Mode = SecurityMode.None;

                objWebSvcBinding.ReaderQuotas = GetReaderQuota();

                // ReadAppSettings returns 0 for a missing or unparsable key, so only a positive
                // value replaces the WCF default pool size.
                var webSvcBufferPoolSize = ReadAppSettings("MaxBufferPoolSize");
                if (webSvcBufferPoolSize > 0)
                {
                    objWebSvcBinding.MaxBufferPoolSize = webSvcBufferPoolSize;
                }

                objWebSvcBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                objWebSvcBinding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;

            }
            catch (Exception e)
            {
                // A failure partway through is logged and the binding is still returned, with
                // whatever settings were applied before the exception.
                EventLogger.WriteEvent_Error(e);
            }
            return objWebSvcBinding;

        }

        /// <summary>
        /// Initializes the WS2007HTTP Binding. 
        /// </summary>
        /// <param name="https"></param>
        /// <param name="serviceCall"></param>
        /// <returns></returns>
        public static WS2007HttpBinding GetWS2007HttpBinding(bool https, bool serviceCall = true)
        {
            WS2007HttpBinding objWebSvcBinding = InitializeWS2007HttpBinding();

            try
            {
                if (https)
                {
                    objWebSvcBinding.Security.Mode = SecurityMode.Transport;
                    // This adds a new anonymous handler to the process-wide callback on every
                    // HTTPS binding build.
                    ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                }

                // Throws when no network or proxy can be found. The catch logs the message and
                // rethrows, so callers see the original exception.
                SetWebProxyDefault(objWebSvcBinding, serviceCall);

                objWebSvcBinding.Security.Transport.Realm = string.Empty;
                objWebSvcBinding.Security.Message.AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default;
            }
            catch (Exception e)
            {
                EventLogger.WriteEvent_Error("Failed to connect with Proxy " + e.Message);
                throw;
            }

            return objWebSvcBinding;
        }

        private static void KillProxyApp()
        {
            try
            {
                // Only the first process whose name contains "LANTARIAProxy" is closed.
                var proc = Process.GetProcesses().FirstOrDefault(p => p.ProcessName.Contains("LANTARIAProxy"));
                if (proc != null)
                {
                    // WaitForExit blocks until the process has ended before logging. Failures to
                    // find, kill or wait are logged and never thrown.
                    proc.Kill();
                    proc.WaitForExit();
                    EventLogger.WriteEvent_Information("Internet is already connected. Running Proxy App is closed");
                }
            }
            catch (Exception ex)
            {
                EventLogger.WriteEvent_Error("Failed to close the running Proxy App. Exception: " + ex.ToString());
            }
        }


        /// <summary>
        /// set binding to use windows credential and default proxy
        /// </summary>
        /// <param name="binding"></param>
        private static void SetWebProxyDefault(WS2007HttpBinding binding, bool serviceCall = true)
        {
            // Service calls use the once-a-day flag and other calls the always flag.
            ProxyData pd = ProxyUtility.GetProxy(GetCommandUrl, serviceCall ? ProxyUtility.CallFlag.CallOnceADay : ProxyUtility.CallFlag.CallAlways, true);

            // Detection must have worked before anything else is changed, so a failed lookup
            // leaves the default proxy and the binding untouched.
            if (pd.NoNetwork || !pd.Success)
            {
                throw new Exception("Cannot create proxy to reach " + GetCommandUrl + ", may not be on-line.");
            }

            // The proxy process is closed only after detection has succeeded.
            KillProxyApp();

            String testing = System.Configuration.ConfigurationManager.AppSettings["ProxyTesting"];
            bool bTesting;
            // Logs the proxy data only when ProxyTesting is present and parses as true. For
            // example, "True" logs, while "yes" fails TryParse and a missing key skips it. The
            // short-circuit means bTesting is read only after TryParse has set it.
            if (!(String.IsNullOrWhiteSpace(testing) || !bool.TryParse(testing, out bTesting)) && bTesting)
            {
                EventLogger.WriteEvent_Information(pd.ToString());
            }

            // Process-wide: every WebRequest relying on the default proxy, not only this binding,
            // uses the detected proxy from now on.
            WebRequest.DefaultWebProxy = pd.Proxy;

            binding.UseDefaultWebProxy = true;
            binding.Security.Transport.Realm = string.Empty;
            binding.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
            binding.Security.Message.AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default;
            // Unlike the explicit-proxy path in the other overload, this path asks for Basic proxy
            // authentication. That path keeps the None set in InitializeWS2007HttpBinding.
            binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Basic;
        }

        /// <summary>
        /// Gets the WS2007HTTP Binding. 
        /// </summary>
        /// <param name="https"></param>
        /// <param name="serviceCall"></param>
        /// <returns></returns>
        public static WS2007HttpBinding GetWS2007HttpBinding(bool https, bool useProxy, bool useProxyAuthentication, string proxyUserName, string proxyPwd, Uri proxyUri, bool serviceCall = true)
        {
            // This overload has no try/catch, so exceptions from SetWebProxyDefault reach the
            // caller without being logged here.
            WS2007HttpBinding objWebSvcBinding = InitializeWS2007HttpBinding();

            if (https)
            {
                objWebSvcBinding.Security.Mode = SecurityMode.Transport;
                ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            }


            if (useProxy)
            {
                // The given proxy, with the given credentials or the current user's, for every
                // WebRequest, as SetWebProxyDefault does with the detected one.
                WebRequest.DefaultWebProxy = new WebProxy(proxyUri)
                {
                    Credentials = useProxyAuthentication
                        ? new NetworkCredential(proxyUserName, proxyPwd)
                        : CredentialCache.DefaultCredentials
                };
                objWebSvcBinding.UseDefaultWebProxy = true;
            }
            else
            {
                // With no explicit proxy, this overload falls back to the same detection as the
                // simpler overload, and it throws when offline.
                SetWebProxyDefault(objWebSvcBinding, serviceCall);
            }

            objWebSvcBinding.Security.Transport.Realm = string.Empty;
            objWebSvcBinding.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
            objWebSvcBinding.Security.Message.AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default;


            return objWebSvcBinding;
        }
        /// <summary>
        /// Reads the application settings.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        private static int ReadAppSettings(string key)
        {
            try
            {
                // The key match uses Equals and so is case-sensitive; an absent key returns 0
                // without trying to convert it.
                if (ConfigurationManager.AppSettings.AllKeys.Any(m => m.Equals(key)))
                {
                    // Convert.ToInt32 turns a null value into 0. Text such as "abc" throws
                    // FormatException, and "2147483648" throws OverflowException; both are logged
                    // and give 0. Negative values pass through, and callers ignore anything not
                    // positive.
                    return Convert.ToInt32(ConfigurationManager.AppSettings[key]);
                }
            }
            catch (Exception ex)
            {
                EventLogger.WriteEvent_Error(ex);
            }
            return 0;
        }


        /// <summary>
        /// Gets the Reader Quota
        /// </summary>
        /// <returns></returns>
        private static System.Xml.XmlDictionaryReaderQuotas GetReaderQuota()
        {
            if (objReaderQuotas != null) return objReaderQuotas;

            objReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas();

            var maxDepth = ReadAppSettings("MaxDepth");
            // Each limit replaces the XmlDictionaryReaderQuotas default only for a positive
            // setting. For example, MaxDepth "64" sets 64, while "0" or a missing key keeps the
            // default.
            if (maxDepth > 0)
            {
                objReaderQuotas.MaxDepth = maxDepth;
            }

            var maxStringContentLength = ReadAppSettings("MaxStringContentLength");
            if (maxStringContentLength > 0)
            {
                objReaderQuotas.MaxStringContentLength = maxStringContentLength;
            }

            var maxArrayLength = ReadAppSettings("MaxArrayLength");
            if (maxArrayLength > 0)
            {
                objReaderQuotas.MaxArrayLength = maxArrayLength;
            }

            var maxBytesPerRead = ReadAppSettings("MaxBytesPerRead");
            if (maxBytesPerRead > 0)
            {
                objReaderQuotas.MaxBytesPerRead = maxBytesPerRead;
            }

            var maxNameTableCharCount = ReadAppSettings("MaxNameTableCharCount");
            if (maxNameTableCharCount > 0)
            {
                objReaderQuotas.MaxNameTableCharCount = maxNameTableCharCount;
            }

            return objReaderQuotas;
        }
    }
}
