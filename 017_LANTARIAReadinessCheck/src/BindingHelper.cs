/*
 * Turns application settings into service URLs, endpoint addresses and WS2007HttpBinding objects
 * for the readiness and LANTARIA web services. The URL builders read AppSettings and feed the
 * endpoint methods. The binding methods start from InitializeWs2007HttpBinding and then add
 * transport security and a proxy. Their proxy and certificate steps write to
 * WebRequest.DefaultWebProxy and ServicePointManager, so the binding built last decides the proxy
 * that later requests use. Most methods log and swallow exceptions, and return null, an empty or
 * partial URL, or a partly configured binding instead of throwing.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using LANNEVAN.ProxyUtility;
using RENTADEX.Utility;
using System.Text;

namespace LANTARIAReadinessCheck
{
    /// <summary>
    /// Builds WCF endpoint addresses and WS2007HttpBinding instances for the readiness and LANTARIA
    /// services. Several methods change process-wide ServicePointManager and WebRequest state, so
    /// those changes reach every other web request in the process.
    /// </summary>
    public static class BindingHelper
    {
        /// <summary>
        /// URL scheme prefixes; the URL builders pick one from AppSettings.HttpSSLEnabled and
        /// append the server and service name to it.
        /// </summary>
        private const string Http = "http://";
        private const string Https = "https://";

        /// <summary>
        /// Create an endpoint address for the ProfileWS using 
        /// appConfig values to create URL
        /// </summary>
        public static EndpointAddress GetReadinessCheckWebServiceEndpoint(bool isWs2007Protocal = false)
        {
            try
            {
                AppEventLog.LogInformationMessage("GetReadinessCheckWebServiceEndpoint");

                EndpointAddress endpointAddress =
                    new EndpointAddress(GetReadinessCheckConnectionProfileUrl(isWs2007Protocal));

                AppEventLog.LogInformationMessage(endpointAddress.ToString());

                return endpointAddress;
            }
            catch (Exception ex)
            {
                AppEventLog.LogErrorMessage(ex.ToString());
            }
            // Reached only after an exception is logged, so callers must check for null before
            // creating a client.
            return null;
        }

        /// <summary>
        /// Create an endpoint address for the ProfileWS using 
        /// appConfig values to create URL
        /// </summary>
        public static EndpointAddress GetLantariaWebServiceEndpoint(bool isWs2007Protocal = false)
        {
            try
            {
                AppEventLog.LogInformationMessage("GetLantariaWebServiceEndpoint");

                EndpointAddress endpointAddress =
                    new EndpointAddress(GetLantariaWebServiceConnectionProfileUrl(isWs2007Protocal));

                AppEventLog.LogWarningMessage(string.Format("GetLantariaWebServiceEndpoint(), {0}", endpointAddress));

                return endpointAddress;
            }
            catch (Exception ex)
            {
                AppEventLog.LogErrorMessage(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Unlike the two endpoint methods above, this takes the URL as given and logs only the
        /// method name, not the address.
        /// </summary>
        public static EndpointAddress GetEndpoint(string url)
        {
            try
            {
                AppEventLog.LogInformationMessage("GetEndpoint");

                // A null, empty or malformed url makes the EndpointAddress constructor throw; the
                // exception is logged and the method returns null rather than passing it on.
                return new EndpointAddress(url);

            }
            catch (Exception ex)
            {
                AppEventLog.LogErrorMessage(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Set the certificate validator.
        /// (Nextgen and WSRFWS needs to use https)
        /// </summary>
        public static void SetCertificatePolicy()
        {
            AppEventLog.LogInformationMessage("SetCertificatePolicy");
            // Adds the handler to the process-wide callback, so it checks every HTTPS request in
            // the process, not only WCF calls; calling this method again attaches it again.
            ServicePointManager.ServerCertificateValidationCallback += RemoteCertificateValidate;
        }

        /// <summary>
        /// Validate the server is using a trusted certificate.
        /// </summary>
        static bool RemoteCertificateValidate(
            object sender,
            System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain,
            SslPolicyErrors error)
        {
            // Any policy error, such as a name mismatch or an untrusted chain, is logged and
            // rejects the connection; only SslPolicyErrors.None accepts it.
            if (error != SslPolicyErrors.None)
            {
                AppEventLog.LogWarningMessage("Warning, untrusted certificate: " + error);
            }
            return error == SslPolicyErrors.None;
        }

        /// <summary>
        /// Return fully qualified URL
        /// </summary>
        public static string GetReadinessCheckConnectionProfileUrl(bool isWs2007Protocal = false)
        {
            AppEventLog.LogInformationMessage("Initialize: GetReadinessCheckConnectionProfileUrl()");
            // Starts empty, so an exception before the scheme is chosen returns "" rather than
            // null.
            string url = string.Empty;
            try
            {
                string strServer = AppSettings.ReadinessPrimaryServer;
                if (strServer.Length > 0 && strServer.Equals("0.0.0.0"))
                {
                    string secondServer = AppSettings.ReadinessSecondaryServer;
                    //In the event we have a secondary server in the registry.
                    strServer = !string.IsNullOrEmpty(secondServer)
                        ? secondServer.ToString(CultureInfo.InvariantCulture)
                        : strServer;
                }

                url = AppSettings.HttpSSLEnabled ? Https : Http;

                if (!string.IsNullOrEmpty(strServer) && strServer.Length > 0)
                {
                    url = url + strServer + "/" + AppSettings.ReadinessPrimaryWebSvcName;

                    url = isWs2007Protocal ? url + "/ws" : url;
                }
            }
            catch (Exception ex)
            {
                AppEventLog.LogErrorMessage(ex.ToString());
            }

            return url;
        }

        public static string GetLantariaWebServiceConnectionProfileUrl(bool isWs2007Protocal = false)
        {
            string url = string.Empty;
            try
            {

                //eg. primaryServerName:7780/XMSWSRF
                AppEventLog.LogInformationMessage("GetLantariaWebServiceConnectionProfileUrl");

                // A null primary setting throws at the Length check below; the catch logs it, and
                // the finally block still logs the URL, which stays empty.
                string strServer = AppSettings.LantariaPrimaryServer;

                // Same fallback rule as the readiness URL, but it reads the LANTARIA primary and
                // secondary settings.
                if (strServer.Length > 0 && strServer.Equals("0.0.0.0"))
                {
                    string secondServer = AppSettings.LantariaSecondaryServer;
                    //In the event we have a secondary server in the registry.
                    strServer = !string.IsNullOrEmpty(secondServer)
                        ? secondServer.ToString(CultureInfo.InvariantCulture)
                        : strServer;
                }


                url = AppSettings.HttpSSLEnabled ? Https : Http;

                if (!string.IsNullOrEmpty(strServer) && strServer.Length > 0)
                {
                    url = url + strServer + "/" + AppSettings.LantariaPrimaryWebSvcName;

                    url = isWs2007Protocal ? url + "/ws" : url;
                }
            }
            catch (Exception ex)
            {
                AppEventLog.LogErrorMessage(ex.ToString());
            }
            finally
            {
                // Runs on success and failure alike, so the log shows the final URL even when it
                // is empty or only a scheme.
                AppEventLog.LogWarningMessage(string.Format("GetLantariaWebServiceConnectionProfileUrl(), url: {0}", url));
            }

            return url;
        }

        /// <summary>
        /// Get a WS2007HttpBinding binding - using custom proxy
        /// </summary>
        /// <param name="https">If true, use Https, otherwise use http</param>
        /// <param name="useProxy">If true, use proxy server.</param>
        public static WS2007HttpBinding GetWs2007HttpBinding(bool https,
            bool useProxy,
            string proxyAddress,
            string proxyPort,
            bool useProxyAuthentication,
            string proxyUserName,
            string proxyPwd)
        {
            // Starts from the shared defaults, including SecurityMode.None; only the https flag
            // switches the binding to transport security.
            WS2007HttpBinding ws2007Binding = InitializeWs2007HttpBinding();

            //Https use Transport mode
            if (https)
            {
                ws2007Binding.Security.Mode = SecurityMode.Transport;

                // Each call adds one more process-wide handler, which accepts a certificate only
                // when there are no SSL policy errors.
                ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

            }

            if (useProxy)
            {
                // Convert.ToInt32 throws FormatException or OverflowException for a port that is
                // not a whole number in Int32 range, and nothing here catches it, so it reaches
                // the caller; a null port becomes 0.
                int port = Convert.ToInt32(proxyPort);
                // Without proxy authentication the proxy gets the current user's default
                // credentials; with it, the given user name and password.
                WebProxy proxy = new WebProxy(proxyAddress, port)
                {
                    Credentials = !useProxyAuthentication
                        ? CredentialCache.DefaultCredentials
                        : new NetworkCredential(proxyUserName, proxyPwd),
                    BypassProxyOnLocal = false
                };

                // Replaces the process-wide default proxy; UseDefaultWebProxy makes this binding
                // route through it, as does every other WebRequest that relies on the default.
                WebRequest.DefaultWebProxy = proxy;
                ws2007Binding.UseDefaultWebProxy = true;
            }
            else
            {
                // Takes the system proxy settings and attaches the logged-on user's credentials
                // before making them the process default.
                IWebProxy webProxy = WebRequest.GetSystemWebProxy();
                webProxy.Credentials = CredentialCache.DefaultCredentials;
                WebRequest.DefaultWebProxy = null;    // Explicitly force proxy to null for now.
                WebRequest.DefaultWebProxy = webProxy;

                ws2007Binding.UseDefaultWebProxy = true;
            }

            // The same realm, client credential type and algorithm suite are set whatever the
            // https and proxy arguments were.
            ws2007Binding.Security.Transport.Realm = string.Empty;
            ws2007Binding.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
            ws2007Binding.Security.Message.AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default;


            return ws2007Binding;

        }

        /// <summary>
        /// Return a fully qualified Binding that utilizes the WSHttpBinding.
        /// </summary>
        public static Binding GetWs2007Binding(bool https,
            bool useProxy,
            string proxyAddress,
            string proxyPort,
            bool useProxyAuthentication,
            string proxyUserName,
            string proxyPwd)
        {
            // Returns the same WS2007HttpBinding typed as Binding, with the same process-wide
            // proxy and certificate side effects.
            return GetWs2007HttpBinding(
                https,
                useProxy,
                proxyAddress,
                proxyPort,
                useProxyAuthentication,
                proxyUserName,
                proxyPwd);
        }

        /// <summary>
        /// Return a fully qualified Binding that utilizes the WSHttpBinding.
        /// </summary>
        public static Binding GetWs2007Binding()
        {
            AppEventLog.LogInformationMessage("GetWs2007Binding");
            // This overload probes the proxy against the LANTARIA URL, not the readiness URL.
            return GetWs2007HttpBinding(AppSettings.HttpSSLEnabled);
        }


        /// <summary>
        /// Creates and initializes WS2007HTTP binding.
        /// </summary>
        public static WS2007HttpBinding InitializeWs2007HttpBinding()
        {
            AppEventLog.LogInformationMessage("Initializing: InitializeWs2007HttpBinding()");

            // The binding is created before the try, so a failing settings read still returns a
            // binding that keeps the settings applied up to that point.
            WS2007HttpBinding webSvcBinding = new WS2007HttpBinding { Name = AppSettings.ApplicationName };
            try
            {
                // AppSettings.WebSvcTimeOut counts minutes: a value of 5 gives 00:05:00 for the
                // open, close, send and receive timeouts alike.
                TimeSpan timeout = new TimeSpan(0, AppSettings.WebSvcTimeOut, 0);
                webSvcBinding.CloseTimeout = timeout;
                webSvcBinding.OpenTimeout = timeout;
                webSvcBinding.ReceiveTimeout = timeout;
                webSvcBinding.SendTimeout = timeout;
                webSvcBinding.AllowCookies = false;
                webSvcBinding.BypassProxyOnLocal = AppSettings.ByPassProxyOnLocal;
                webSvcBinding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
                webSvcBinding.MaxBufferPoolSize = 524288;
                webSvcBinding.MaxReceivedMessageSize = AppSettings.MaxReceivedMessageSize;
                webSvcBinding.MessageEncoding = WSMessageEncoding.Text;
                webSvcBinding.TextEncoding = Encoding.UTF8;

                // Http by default not Https
                // Later on in the code Set mode to Message or Transport 
                webSvcBinding.Security.Mode = SecurityMode.None;

                // These quotas limit the XML reader for each message to a nesting depth of 32 and
                // string content of 65535 characters, and allow arrays up to Int32.MaxValue
                // elements.
                webSvcBinding.ReaderQuotas = new XmlDictionaryReaderQuotas

                {
                    MaxDepth = 32,
                    MaxStringContentLength = 65535,
                    MaxArrayLength = 2147483647,
                    MaxBytesPerRead = 4096,
                    MaxNameTableCharCount = 16384
                };

            }
            catch (Exception ex)
            {
                AppEventLog.LogErrorMessage(ex.ToString());
            }

            return webSvcBinding;

        }

        /// <summary>
        /// Gets a WS2007HTTP binding that is configured to use a specific proxy.
        /// </summary>
        public static WS2007HttpBinding GetWs2007HttpBinding(bool https)
        {

            AppEventLog.LogInformationMessage("Initialize: GetWs2007HttpBinding()");
            // Shares the defaults with the explicit-proxy overload, but finds the proxy by probing
            // instead of taking it as arguments.
            WS2007HttpBinding webSvcBinding = InitializeWs2007HttpBinding();

            try
            {
                if (https)
                {
                    webSvcBinding.Security.Mode = SecurityMode.Transport;

                    ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                }

                //////////////////////////////////////////////////////////////////////////
                // Find out our proxy.
                //////////////////////////////////////////////////////////////////////////
                AppEventLog.LogInformationMessage("Initialize: ProxyUtility.GetInstallerProxy()");
                // The probe uses the LANTARIA URL without the /ws suffix, and its result decides
                // the default proxy below.
                ProxyData proxyData = ProxyUtility.GetInstallerProxy(GetLantariaWebServiceConnectionProfileUrl(), false, false);

                if (!proxyData.Success)
                {
                    AppEventLog.LogErrorMessage("Exception:Failed to reach " + GetLantariaWebServiceConnectionProfileUrl() + " in proxy test");
                    // This throw is caught by the catch below, so the caller still gets the
                    // binding, with transport security already set when https is true, but without
                    // the proxy, realm and message settings that follow.
                    throw new Exception("Failed to reach " + GetLantariaWebServiceConnectionProfileUrl() + " in proxy test");
                }

                // Overwrites the process-wide default proxy with the probed one, which also
                // affects later WebRequest calls outside WCF.
                WebRequest.DefaultWebProxy = proxyData.Proxy;
                webSvcBinding.UseDefaultWebProxy = true;

                // Authentication
                webSvcBinding.Security.Transport.Realm = string.Empty;
                webSvcBinding.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
                webSvcBinding.Security.Message.AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default;

            }
            catch (Exception ex)
            {
                AppEventLog.LogErrorMessage(ex.ToString());
            }
            // Never null: a failure only leaves the binding less configured and is recorded in the
            // event log.
            return webSvcBinding;
        }

    }
}
