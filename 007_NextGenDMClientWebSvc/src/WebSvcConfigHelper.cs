/*
 * Reads and writes the agent's settings as registry values under AppSettingsBase.RegistryRootLM,
 * builds server URLs from them, tests whether the service and arbitrary web sites can be reached,
 * and starts or stops Windows services. Server addresses come from registry values with fallbacks
 * (primary to secondary, distribution to primary). SslEnabled picks the scheme, and
 * GetRentadexDmUrl and the URL builders combine the two into the addresses that callers pass to
 * the connection tests. Proxy data from ProxyUtility.GetProxy is either applied to an
 * HttpWebRequest or turned into BITS proxy settings and credentials for download jobs. Every
 * member is static, and several reads write a default back to the registry when a value is
 * missing, so reading a setting can change the registry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Channels;
using System.ServiceProcess;
using BitsDownloadMgr.Interop;
using NextGenDMClientWebSvc.BitsClasses;
using NextGenDMClientWebSvc.GeneralWCFService;
using LANTARIAReadinessCheck.LantariaCoreWebService;
using NextGenDMRemotingClass;
using LANNEVAN.ProxyUtility;
using RENTADEX.Utility;
using RENTADEX.Configuration;
using RENTADEX.Logging;

namespace NextGenDMClientWebSvc
{
    /// <summary>
    /// Callers use the static members directly as a set of functions over registry values, services
    /// and HTTP tests; the class's only mutable fields are the two server value names and
    /// _defaultTimeout.
    /// </summary>
    public class WebSvcConfigHelper
    {
        #region Internal Variables

        /// <summary>
        /// Registry value name, not an address. It is public and writable, so reassigning it
        /// changes which value every secondary-address read and write in this class uses.
        /// </summary>
        public static string SecondaryServer = "SecondaryServer";

        /// <summary>
        /// Registry value name read by GetRentadexDmUrl, RentadexDmPrimaryAddress and the
        /// distribution fallback. Like SecondaryServer it is writable, and a change affects all of
        /// them at once.
        /// </summary>
        public static string PrimaryServer = "PrimaryServer";

        /// <summary>
        /// Request timeout in milliseconds (20000 = 20 s), shared by both HTTP test methods.
        /// TestWebConnectionWithCert overwrites it whenever it gets a positive timeout, and the new
        /// value stays for every later call in the process, including TestEpmAgentConnection.
        /// </summary>
        private static int _defaultTimeout = 20000;

        private const string StrHttp = "http://";
        private const string StrHttps = "https://";
        private const string HttpSslEnabled = "HttpSSLEnabled";
        private const string RentadexDmServiceName = "RENTADEX DSWinWebService";
        private const string AgentAdvancedLockSettings = "AgentAdvancedLockSettings";
        private const string AgentAdvancedRunHidden = "AgentAdvancedRunHidden";
        private const string CheckInterval = "CheckInInterval";
        private const string PakAgentState = "AgentState";
        private const string DmVersion = "Version";
        private const string UseWeb = "WSCheck";
        private const string WUReset = "WUReset";
        private const string DistributionServerUrl = "\\DistributionServerURL";
        private const string EnablePPApp = "EnablePPApp";
        private const string EnableMessagingApp = "EnableMessagingApp";
        private const string MessagingAppUrl = "MessagingAppURL";
        private const string MessagingOeId = "MessagingOEID";
        /// <summary>
        /// The name holds a backslash, so the joined path reads a Culture_name value one level
        /// below RegistryRootLM, in a CultureInfo subkey.
        /// </summary>
        private const string CultureInfoRegValueName = "CultureInfo\\Culture_name";
        private const string PPActivated = "PPActive";
        /// <summary>
        /// Compared with HttpStatusCode.ToString(), so only status 200, whose enum name is OK,
        /// counts as success. A 201 gives "Created" and a 204 gives "NoContent", and both fail the
        /// tests.
        /// </summary>
        private const string StrStatusCode = "OK";
        private const string StrDsState = "DSState";
        private const string BitsServiceName = "BITS";


        /// <summary>
        /// WinINet import. The out flags are discarded by CheckInternetConnectivity, and the call
        /// reports only the machine's local connection state; it does not contact any server.
        /// </summary>
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int Description, int ReservedValue);

        /// <summary>
        /// Logs before and after the check. The first entry uses isInfo false, so it goes out as a
        /// warning, and the result goes out as information. Any exception is written to the event
        /// log and reported as false.
        /// </summary>
        public static bool Connected
        {
            get
            {
                try
                {
                    WriteLog("Connecting...", false);
                    bool result = false;

                    result = CheckInternetConnectivity();
                    WriteLog("Test Connection Status = " + result, true);
                    return result;
                }
                catch (Exception ar)
                {
                    EventLogger.WriteEvent_Error(ar);
                    return false;
                }
            }
        }

        public static bool CheckInternetConnectivity()
        {
            int Desc;
            return InternetGetConnectedState(out Desc, 0);
        }


        /// <summary>
        /// Every message goes two ways: to the event log, at information or warning level chosen by
        /// isInfo, and to RemoteMessageMediator as a pop-up message.
        /// </summary>
        private static void WriteLog(string log, bool isInfo = false)
        {
            if (isInfo) {
                EventLogger.WriteEvent_Information (log);
            } else {
                EventLogger.WriteEvent_Warning (log);
            }
            
            // The remote message is a two-line list, the timestamped text plus a blank line. For
            // example, WriteLog("Empty Registry Value : PrimaryServer") sends "<now> : Warning,
            // Empty Registry Value : PrimaryServer".
            List<String> strLog = new List<string> ();
            String now = RemoteMessageMediator.Now;
            if (isInfo) {
                strLog.Add (now + " : " + log);
            } else {
                strLog.Add (now + " : Warning, " + log);
            }
            strLog.Add (" ");

            // The remote message is always sent at DsLoggingLevel.eInfo, even when isInfo is
            // false; only the "Warning, " prefix tells the two cases apart.
            RemoteMessageMediator.SendRemoteMessage (
                new Object (),
                strLog,
                _RemoteEventMessage.eGetMessageToPopUp,
                DsLoggingLevel.eInfo);
        }

        /// <summary>
        /// Whatever GetInternetSettings returns is discarded here. Any exception it throws is
        /// logged and suppressed, so callers never see a failure.
        /// </summary>
        public static void LogSystemProxyParameters()
        {
            try
            {
                InternetSettingsReader.GetInternetSettings();
            }
            catch (System.Exception ar)
            {
                EventLogger.WriteEvent_Error(ar);
            }
        }

        public static string GetRentadexDmUrl()
        {
            string url = "";
            string server = AppSettingsBase.PrimaryServer;
            try
            {
                object value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\" + PrimaryServer);
                if (value != null)
                {
                    if (value.ToString().Length > 0)
                    {
                        server = value.ToString();
                    }
                    else
                    {
                        WriteLog("Empty Registry Value : " + PrimaryServer);
                    }   
                }
                else
                {
                    WriteLog("Missing Registry Value : " + PrimaryServer);
                    // Only a missing value is written back, not an empty one, so the next call
                    // finds the default in the registry and no longer logs a warning.
                    RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + "\\" + PrimaryServer, AppSettingsBase.PrimaryServer, Microsoft.Win32.RegistryValueKind.String);
                }

                //If Primary IP is 0.0.0.0 use Secondary IP Address...
                if (server.Length > 0 && server.Equals("0.0.0.0"))
                {
                    value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\" + SecondaryServer);
                    if (value != null)
                    {
                        server = value.ToString();
                    }
                    else
                    {
                        WriteLog("Missing Registry Value : " + SecondaryServer);
                    }
                    
                }

                // SslEnabled reads the registry and may itself write true when the value is
                // missing, so this line can also change the registry.
                url = StrHttp;
                if (SslEnabled)
                {
                    url = StrHttps;
                }
                url += server;

            }
            catch (Exception ar)
            {
                EventLogger.WriteEvent_Error(ar);
            }
            // If an exception occurs, an empty string comes back; GetRentadexDmProfileUrl depends
            // on that to build no URL.
            return url;
        }

        public static string GetRentadexDmProfileUrl()
        {
            string url = "";
            try
            {
                string strUrl = GetRentadexDmUrl();
                if (strUrl.Length > 0)
                {
                    url = url + strUrl + "/" + AppSettingsBase.PrimaryWebSvcName + "/ws";
                }
               }
            catch (Exception ar)
            {
                EventLogger.WriteEvent_Error(ar);
            }
            return url;
        }

        public static string GetRentadexDistributionServerUrl()
        {
            string distUrl = string.Empty;
            string server = AppSettingsBase.PrimaryServer;
            try
            {
                //Distribution server url from registry.
                object value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\" + DistributionServerUrl);
                if (value != null)
                {
                    if (value.ToString().Length > 0)
                    {
                        server = value.ToString();
                    }
                    else
                    {
                        WriteLog("Empty Registry Value : " + DistributionServerUrl);
                    }
                }
                else
                {
                    WriteLog("Missing Registry Value : " + DistributionServerUrl);
                }

                //If Distribution IP is 0.0.0.0 use Primary Server Address...
                if (server.Length > 0 && server.Equals("0.0.0.0"))
                {
                    value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\" + PrimaryServer);
                    if (value != null)
                    {
                        server = value.ToString();
                    }
                    else
                    {
                        WriteLog("Missing Registry Value : " + PrimaryServer);
                    }
                }

                distUrl = StrHttp;
                if (SslEnabled)
                {
                    distUrl = StrHttps;
                }
                if (server.Length > 0)
                {
                    distUrl = distUrl + server + "/" + AppSettingsBase.PrimaryWebSvcName;
                }
                           
            }
            catch (Exception ar)
            {
                EventLogger.WriteEvent_Error(ar);
            }
            return distUrl;
        }

        /// <summary>
        /// Stores the text exactly as given. The getter puts a scheme in front of it and appends
        /// "/" plus the service name, so it expects a bare host, optionally with a port.
        /// </summary>
        public static void SetRentadexDistributionServerUrl(string distServerUrl)
        {
            try
            {
                RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + "\\" + DistributionServerUrl, distServerUrl, Microsoft.Win32.RegistryValueKind.String);
            }
            catch (Exception ar)
            {
                EventLogger.WriteEvent_Error(ar);
            }
        }


        /// <summary>
        /// Tries the connection without a proxy up to attempts times and stops at the first
        /// success. With attempts of 0 or less it returns false without any request. Each attempt
        /// already catches its own errors, so the outer catch only sees failures outside them.
        /// </summary>
        public static bool TestSpxdmServer(string url, int attempts, bool serviceCall = true)
        {
            try
            {
                for (int c = 0; c < attempts; c++)
                {
                    // Check if the test connection is working...
                    if (TestRentadexDmAgentConnection(url, serviceCall))
                    {
                        return true;
                    }
                }
           
            }
            catch (Exception ar)
            {
                Trace.WriteLine(ar.Message);
            }
            return false;
        }

        /// <summary>
        /// Same retry loop, but through the proxy-aware overload. Note the argument order:
        /// manaualWebProxy becomes that overload's useProxy and proxyAuth follows it, which is not
        /// the order of this method's own parameters.
        /// </summary>
        public static bool TestRentadexDmServer(string url, int attempts, bool proxyAuth, string proxyUserName, string proxyPwd, bool manaualWebProxy, Uri uri, bool serviceCall = true)
        {
            try
            {
                for (int c = 0; c < attempts; c++)
                {
                    // Check if the test connection is working...
                    if (TestRentadexDmAgentConnection(url, manaualWebProxy, proxyAuth, proxyUserName, proxyPwd, uri, serviceCall))
                    {
                        return true;
                    }
                }

            }
            catch (Exception ar)
            {
                Trace.WriteLine(ar.Message);
            }
            return false;
        }

        /// <summary>
        /// The binding gets both proxy and proxy-authentication flags set to false and empty proxy
        /// strings. Only the scheme of url (https or not) and serviceCall vary the binding.
        /// </summary>
        private static bool TestRentadexDmAgentConnection(string url, bool serviceCall = true)
        {
            bool result;
            try
            {
                string manualProxyIp = string.Empty;
                string proxyExclip = string.Empty;
                System.Uri proxyUri = new System.Uri("http://localhost");

                bool httpsEnabled = false;
                httpsEnabled = url.StartsWith(StrHttps);

                // Both the RasConnection and the service client are disposed when the test
                // returns, on success or on exception. The TestConnection result identifies the
                // caller as the _eDMConfigApp client type.
                using (new RasConnection(true))
                {
                    using (XCoreWebService webSer = new XCoreWebService(WebSvcBindingHelper.GetWS2007HttpBinding(httpsEnabled, false, false, manualProxyIp, proxyExclip, proxyUri, serviceCall),
                        WebSvcBindingHelper.GetEndpoint(url), serviceCall))
                    {
                        result = webSer.TestConnection(CommonEnumsenumSubClientType._eDMConfigApp);
                    }
                }
            }
            catch (Exception ae)
            {
                result = false;
                EventLogger.WriteEvent_Error(ae);
            }
            return result;
        }

        /// <summary>
        /// Passes the proxy flags, the credentials and uri straight into the binding. Any
        /// exception, from building the binding to the call itself, is logged and turns into false.
        /// </summary>
        private static bool TestRentadexDmAgentConnection(string url, bool useProxy, bool proxyAuth, string proxyUserName, string proxyPwd, Uri uri, bool serviceCall = true)
        {
            bool result;
            try
            {
                bool httpsEnabled = false;
                httpsEnabled = url.StartsWith(StrHttps);
                using (new RasConnection(true))
                {
                    using (XCoreWebService webSer = new XCoreWebService(
                        WebSvcBindingHelper.GetWS2007HttpBinding(httpsEnabled, useProxy, proxyAuth, proxyUserName, proxyPwd, uri, serviceCall), 
                        WebSvcBindingHelper.GetEndpoint(url), serviceCall))
                    {
                        result = webSer.TestConnection(CommonEnumsenumSubClientType._eDMConfigApp);
                    }
                }
            }
            catch (Exception ae)
            {
                result = false;
                EventLogger.WriteEvent_Error(ae);
            }
            return result;
        }

        /// <summary>
        /// Returns the string that BitsDownload.TestBitsDownloadJob gives for a job named
        /// "TestFromConfigApp", or an empty string if anything throws. The proxy settings and
        /// credentials come from the same ProxyUtility lookup that is used for real downloads.
        /// </summary>
        public static string TestRentadexDmDownload(string url, string destFolder, bool proxyAuth, string proxyUserName, string proxyPwd, bool manaualWebProxy, string ipAddress, string portNo)
        {
            string dnsHostName = string.Empty;
            try
            {
                
                WebSvcClassHelper _webSvcObj = new NextGenDMClientWebSvc.WebSvcClassHelper(true);
                //--------------------------
                // Pull Bits Job Proxy...
                //--------------------------
                BitsDownloadMgr.Interop.BitsProxySettings proxySet;
                ProxyData proxyData;
                // serviceCall is false here, so the proxy lookup uses CallFlag.CallAlways.
                // GenerateProxyCreds, however, always uses CallOnceADay.
                proxySet = GenerateProxySettings(out proxyData, url, false);
                //--------------------------
                // Pull Bits Job Credentials...
                //--------------------------
                BitsCredentials cred = GenerateProxyCreds(url);
                if (_webSvcObj.IsJobExist("TestFromConfigApp"))
                {
                    dnsHostName = "Downloading Job!";
                }
                //Start BITS Download...
                dnsHostName = BitsDownload.TestBitsDownloadJob("TestFromConfigApp", url, destFolder, proxySet, cred);
                EventLogger.WriteEvent_Information("After _webSvcObj._StartBitsDownloadJob : " + dnsHostName);
            }
            catch (Exception ar)
            {
                Trace.WriteLine(ar.Message);
                EventLogger.WriteEvent_Error(ar);
            }
            return dnsHostName;
        }

        /// <summary>
        /// Returns DnsSafeHost, the host part without scheme, port or path. Input the Uri
        /// constructor rejects is logged, and the result is an empty string.
        /// </summary>
        public static string GetDnsHostName(string url)
        {
            string dnsHostName = "";
            try
            {
                System.Uri uriTest = new System.Uri(url);
                if (uriTest.IsAbsoluteUri)
                {
                    dnsHostName = uriTest.DnsSafeHost;
                }
            }
            catch (Exception ar)
            {
                EventLogger.WriteEvent_Error(ar);
            }
            return dnsHostName;
        }

        /// <summary>
        /// Runs two rounds of up to attempts requests each, first with autoDetectProxyFromScript
        /// false and then true, so up to 2 × attempts requests are made before it returns false.
        /// Example: attempts 3 with every request failing means 6 requests.
        /// </summary>
        public static bool TestAnyWebsites(string url, int attempts, bool proxyAuth, string proxyUserName, string proxyPwd, bool serviceCall = true)
        {
            try
            {
                string proxyip = string.Empty;
                //Try to use WebProxy..
                for (int c = 0; c < attempts; c++)
                {
                    //checking for connection with web proxy. WebProxy Present..
                    if (TestEpmAgentConnection(url, true, true, proxyip, proxyAuth, proxyUserName, proxyPwd, false, serviceCall))
                    {
                        return true;
                    }
                }
                for (int c = 0; c < attempts; c++)
                {
                    //checking for connection with web proxy. UseScript Is True.
                    if (TestEpmAgentConnection(url, true, true, proxyip, proxyAuth, proxyUserName, proxyPwd, true, serviceCall))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ar)
            {
                Trace.WriteLine(ar.Message);
            }
            return false;
        }

        /// <summary>
        /// Sends a GET (the HttpWebRequest default) and returns true only for status 200. The proxy
        /// used comes from ProxyUtility.GetProxy, and a lookup reporting NoNetwork or failure
        /// aborts the test with false before any request is sent.
        /// </summary>
        public static bool TestEpmAgentConnection(string url, bool enableProxy, bool autoDetectProxy, string proxyIpAdd, bool proxyAuth, string proxyUserName, string proxyPwd, bool autoDetectProxyFromScript, bool serviceCall = true)
        {
            HttpWebRequest httpWebRequest;
            ProxyData proxyData;
            try
            {
                httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Timeout = _defaultTimeout;
                // serviceCall true selects CallFlag.CallOnceADay and false selects CallAlways. The
                // same choice appears in TestWebConnectionWithCert and GenerateProxySettings.
                proxyData = ProxyUtility.GetProxy(url, serviceCall ? ProxyUtility.CallFlag.CallOnceADay : ProxyUtility.CallFlag.CallAlways);

                // The exception is thrown only so that the outer catch turns it into a false
                // result; nothing outside this method sees it.
                if (proxyData.NoNetwork || !proxyData.Success)
                {
                    throw new System.Exception("Cannot connect to service");
                }
                // Proxy details are logged only when the ProxyTesting app setting parses as true.
                // bool.TryParse ignores case, so "True" and "true" both enable it, while "1" does
                // not.
                string proxyTestingSetting = ConfigurationManager.AppSettings["ProxyTesting"];
                bool proxyTestingEnabled;
                if (!string.IsNullOrWhiteSpace(proxyTestingSetting) && bool.TryParse(proxyTestingSetting, out proxyTestingEnabled) && proxyTestingEnabled)
                {
                    EventLogger.WriteEvent_Information(proxyData.ToString());
                }

                // Setting Proxy to null sends the request directly and skips the system default
                // proxy. Leaving it unset would let HttpWebRequest pick up the machine's proxy
                // configuration.
                if (proxyData.Success && proxyData.UsesProxy)
                {
                    httpWebRequest.Proxy = proxyData.Proxy;  
                }
                else
                {
                    httpWebRequest.Proxy = null;
                }

                System.Net.HttpWebResponse httpWebResponse = null;
                try
                {
                    // GetResponse throws a WebException for 4xx and 5xx replies and for timeouts.
                    // The inner catch turns those into false, and redirects are followed by
                    // default before the status is checked.
                    httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    string rs = httpWebResponse.StatusCode.ToString();
                    Console.WriteLine("Response Code is: {0}", rs);

                    if (rs.Equals(StrStatusCode))
                    {
                        return true;
                    }
                }
                catch (System.Exception ar)
                {
                    Console.WriteLine(ar.Message);
                }
                finally
                {
                    // The response is closed in every case so that its connection goes back to the
                    // pool, including when the status is not OK and the method falls through to
                    // false.
                    if (httpWebResponse != null)
                        httpWebResponse.Close();
                }
            }
            catch (Exception ar)
            {
                Trace.WriteLine(ar.Message);
            }
            return false;
        }

        public static bool TestAnyWebsitesWithCert(string url, int attempts, bool proxyAuth, string proxyUserName, string proxyPwd, int timeout, bool serviceCall = true)
        {
            try
            {
                string proxyip = string.Empty;
                //Try to use WebProxy..
                for (int c = 0; c < attempts; c++)
                {
                    //checking for connection with web proxy. WebProxy Present..
                    if (TestWebConnectionWithCert(url, true, true, proxyip, proxyAuth, proxyUserName, proxyPwd, timeout, false, serviceCall))
                    {
                        return true;
                    }
                }
                for (int c = 0; c < attempts; c++)
                {
                    //checking for connection with web proxy. UseScript Is True.
                    if (TestWebConnectionWithCert(url, true, true, proxyip, proxyAuth, proxyUserName, proxyPwd, timeout, true, serviceCall))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ar)
            {
                Trace.WriteLine(ar.Message);
            }
            return false;
        }

        /// <summary>
        /// POSTs with no body and, on status 200, stores the whole response text in a fixed
        /// registry value. A positive timeout is in seconds (30 becomes 30000 ms); zero or a
        /// negative value keeps the current shared timeout.
        /// </summary>
        public static bool TestWebConnectionWithCert(string url, bool enableProxy, bool autoDetectProxy, string proxyIpAdd, bool proxyAuth, string proxyUserName, string proxyPwd, int timeout, bool autoDetectProxyFromScript, bool serviceCall = true)
        {
            HttpWebRequest httpWebRequest;
            ProxyData proxyData;
            try
            {
                httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                if (timeout > 0)
                    _defaultTimeout = timeout * 1000;
                httpWebRequest.Timeout = _defaultTimeout;
                proxyData = ProxyUtility.GetProxy(url, serviceCall ? ProxyUtility.CallFlag.CallOnceADay : ProxyUtility.CallFlag.CallAlways);
                if (proxyData.NoNetwork || !proxyData.Success)
                {
                    throw new System.Exception("Cannot connect to service");
                }
                string proxyTestingSetting = ConfigurationManager.AppSettings["ProxyTesting"];
                bool proxyTestingEnabled;
                if (!string.IsNullOrWhiteSpace(proxyTestingSetting) && bool.TryParse(proxyTestingSetting, out proxyTestingEnabled) && proxyTestingEnabled)
                {
                    EventLogger.WriteEvent_Information(proxyData.ToString());
                }

                if (proxyData.Success && proxyData.UsesProxy)
                {
                    httpWebRequest.Proxy = proxyData.Proxy;
                }
                else
                {
                    httpWebRequest.Proxy = null;
                }
                // The client certificates come from the proxy lookup, so the same ProxyData object
                // decides both the proxy and the certificates that are sent.
                httpWebRequest.ClientCertificates = proxyData.Certificates;

                // The handler is added to the process-wide ServicePointManager on every call. It
                // accepts a server certificate only when there are no policy errors, and it
                // remains registered after this method returns, so later HTTPS requests in the
                // process are affected too.
                ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
                // No request stream is ever written, so the POST goes out with an empty body.
                // KeepAlive false makes the connection close after this single exchange.
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/octet-stream";
                httpWebRequest.KeepAlive = false;
                httpWebRequest.UserAgent = null;
                httpWebRequest.Timeout = _defaultTimeout;
                httpWebRequest.ServicePoint.MaxIdleTime = _defaultTimeout;
                System.Net.HttpWebResponse httpWebResponse = null;
                string epmconfiguratorData = string.Empty;
                try
                {
                    httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    // Only a 200 reply is read. Any other status that does not throw falls through
                    // to the final false without touching the registry.
                    if (httpWebResponse.StatusCode.ToString().Equals(StrStatusCode))
                    {
                        using (StreamReader reader = new StreamReader(httpWebResponse.GetResponseStream()))
                        {
                            while (!reader.EndOfStream)
                            {
                                // Lines are joined with Environment.NewLine, so a body without a
                                // trailing newline still ends with one. Example: "a\nb" is stored
                                // as "a\r\nb\r\n".
                                epmconfiguratorData = epmconfiguratorData + reader.ReadLine() + Environment.NewLine;
                            }
                        }

                        try
                        {
                            // A failed registry write is ignored and the method still returns
                            // true, so true means the server answered, not that the data was
                            // saved.
                            RegistryHelper.SetValue("HKLM\\SOFTWARE\\RENTADEX\\Jalberex\\epmconfiguratorData", epmconfiguratorData, Microsoft.Win32.RegistryValueKind.String);
                        }
                        catch { }

                        return true;
                    }
                }
                catch (System.Exception ar)
                {
                    Console.WriteLine(ar.Message);
                }
                finally
                {
                    if (httpWebResponse != null)
                        httpWebResponse.Close();
                }
            }
            catch (Exception ar)
            {
                Trace.WriteLine(ar.Message);
            }
            return false;
        }

        /// <summary>
        /// The name must match one of two fixed names exactly, with ordinal, case-sensitive
        /// comparison; null or any other text gives false.
        /// </summary>
        public static bool IsValidCert(string certName)
        {
            return (new string[] { "Class 2 Authentication CA", "Sub DCS CA Jalberex" }).Any(temp => temp == certName); 
        }

        public static bool IsDefaultProxyEnabledInBrowser()
        {
            return true;
        }

        /// <summary>
        /// The key path is opened directly under LocalMachine and read only. A missing value makes
        /// GetValue return null, the ToString call then throws, and the empty catch turns that into
        /// an empty string.
        /// </summary>
        public static string GetProxySetupDtls(string regName)
        {
            string sProxyAddress = string.Empty;
            try
            {
                Microsoft.Win32.RegistryKey regKeyNW = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(AppSettingsBase.RegistryRootLM);
                if (regKeyNW != null)
                {
                    sProxyAddress = regKeyNW.GetValue(regName, null).ToString();
                }
            }
            catch { }
            return sProxyAddress;
        }

        /// <summary>
        /// Returns false without acting when the service is not installed. A failure to start is
        /// only traced. After that the method waits up to 10 seconds for Running.
        /// </summary>
        private static bool StartRentadexDmClient()
        {
            //Returntypes - True if started else False
            bool bResult = false;
            try
            {
                // ListServices holds service (short) names, and ArrayList.Contains compares them
                // case-sensitively, so the constant must match the installed service name exactly.
                if(ListServices().Contains(RentadexDmServiceName))
                {
                    using (ServiceController sc = new ServiceController(RentadexDmServiceName))
                    {
                        if (sc.Status != ServiceControllerStatus.Running)
                        {
                            Trace.WriteLine("Trying to start the server manually");
                            try
                            {
                                sc.Start();
                            }
                            catch
                            {
                                Trace.WriteLine("Failed to start the server manually...");
                            }
                        }
                        // If Running is not reached within 10 seconds, WaitForStatus throws a
                        // System.ServiceProcess.TimeoutException. The outer catch turns it into a
                        // new Exception that carries only the message text.
                        sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 10));
                        if (sc.Status != ServiceControllerStatus.Running)
                        {
                            Trace.WriteLine("Failed to start the server");
                        }
                        else
                        {
                            bResult = true;
                        }
                    }
                }
            }
            catch (System.Exception ar)
            {
                string s = "Unexpected error while StartRentadexDmClient():(\n" + ar.Message;
                Trace.WriteLine(s);
                // The rethrown exception keeps the original message but not the original exception
                // as InnerException, so its stack trace is lost to callers.
                throw new System.Exception(s);
            }
            return bResult;
        }

        /// <summary>
        /// Only requests the stop and does not wait for Stopped. The result is false on every path,
        /// so callers cannot use it to learn whether the service stopped.
        /// </summary>
        private static bool StopRentadexDmClient()
        {
            try
            {
                if (ListServices().Contains(RentadexDmServiceName))
                {
                    using (ServiceController sc = new ServiceController(RentadexDmServiceName))
                    {
                        if (sc.Status == ServiceControllerStatus.Running)
                        {
                            Trace.WriteLine("Trying to start the server manually");
                            try
                            {
                                sc.Stop();
                            }
                            catch
                            {
                                Trace.WriteLine("Failed to stop the server manually...");
                            }
                        }
                    }
                }            
            }
            catch (System.Exception ar)
            {
                string s = "Unexpected error while StopRentadexDmClient():(\n" + ar.Message;
                Trace.WriteLine(s);
                throw new System.Exception(s);
            }
            return false;
        }

        /// <summary>
        /// Compares ProcessName, which has no ".exe" extension, case-sensitively, and kills only
        /// the first match before returning true. Other processes with the same name keep running.
        /// </summary>
        public static bool KillRunningProcess(string processName)
        {
            Process[] processlist = Process.GetProcesses();

            foreach (Process theprocess in processlist)
            {
                if (theprocess.ProcessName.Equals(processName))
                {
                    // Kill throws when access is denied or the process has already exited, and
                    // nothing here catches it, so the exception reaches the caller.
                    theprocess.Kill();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Process.Start returns null when no new process is started, for example when an existing
        /// process is reused for a document, and that case reports false just like an exception
        /// does.
        /// </summary>
        public static bool StartNewProcess(string processName)
        {
            try
            {
                Process p = Process.Start(processName);
                if (p != null)
                    return true;
            }
            catch(System.Exception ar)
            {
                Trace.Write(ar.Message);
            }
            return false;
        }

        /// <summary>
        /// Returns every installed service's short name. If enumeration throws, the list collected
        /// so far is returned, possibly empty, so a lookup then simply finds nothing.
        /// </summary>
        private static ArrayList ListServices()
        {
            ArrayList servList = new ArrayList();

            try
            {
                foreach (ServiceController scTemp in ServiceController.GetServices())
                {
                    servList.Add(scTemp.ServiceName);
                }
            }
            catch
            {
                Trace.WriteLine("Error while trying to find the list of services...");
            }
            finally
            {
                if (servList.Count > 0)
                {
                    Trace.WriteLine( servList.Count,"Total number of services is :");
                }
            }
            return servList;
        }

        /// <summary>
        /// Only the enable path does anything, and a false argument leaves the registry untouched.
        /// A missing key is skipped without a log entry.
        /// </summary>
        public static void EnableDisableRentadexDmClient(bool enable)
        {
            try
            {
                Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(AppSettingsBase.RegistryRootLM, true);
                if (regKey != null)
                {
                    if (enable)
                    {
                        // The key is opened writable. The value read here is thrown away, and any
                        // error from the SetValue that follows is swallowed by the empty catch.
                        regKey.GetValue(AgentAdvancedLockSettings, "1");
                        regKey.SetValue(AgentAdvancedRunHidden, "1");
                    }
                }
            }
            catch
            { }
        }

        public static string RentadexDmPrimaryAddress
        {
            get
            {
                string ipText = AppSettingsBase.PrimaryServer;
                object value  = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\" + PrimaryServer);
                if (value != null)
                {
                    if (value.ToString().Length > 0)
                    {
                        ipText = value.ToString();
                    }
                    else
                    {
                        WriteLog("Empty Registry Value : " + PrimaryServer);
                    }
                }
                else
                {
                    WriteLog("Missing Registry Value : " + PrimaryServer);
                }

                //If Primary IP is 0.0.0.0 use Secondary IP Address...
                if (ipText.Length > 0 && ipText.Equals("0.0.0.0"))
                {
                    value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\" + SecondaryServer);
                    if (value != null)
                    {
                        // Returns straight away, so a secondary that is present wins even when it
                        // is an empty string.
                        return value.ToString();
                    }
                    else
                    {
                        WriteLog("Missing Registry Value : " + SecondaryServer);
                    }
                }
                return ipText;
            }
            set
            {
                RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + "\\" + PrimaryServer, value, Microsoft.Win32.RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Missing gives an empty string after a logged warning; unlike the primary there is no
        /// AppSettingsBase default.
        /// </summary>
        public static string RentadexDmSecondaryAddress
        {
            get
            {
                object value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\" + SecondaryServer);
                if (value != null)
                {
                    return value.ToString();
                }
                else
                {
                    WriteLog("Missing Registry Value : " + SecondaryServer);
                    return string.Empty;
                }
            }
            set
            {
                RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + "\\" + SecondaryServer, value, Microsoft.Win32.RegistryValueKind.String);
            }
        }


        /// <summary>
        /// Parses with bool.TryParse, so "True" or "false" in any case work, while "1", "0" or
        /// other text read as false. A missing value is created as true by the setter, and true is
        /// returned.
        /// </summary>
        public static bool SslEnabled
        {
            get
            {
                object value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\" + HttpSslEnabled);
                if (value != null)
                {
                    bool val;
                    bool.TryParse(value.ToString(), out val);
                    return val;
                }
                else
                {
                    WriteLog("Missing Registry Value: " + HttpSslEnabled);
                    // This recursive use of the setter is how a missing value gets written. Later
                    // reads then find it and no longer log the warning.
                    SslEnabled = true;
                    return true;
                }
            }
            set
            {
                // Passes the bool with String value kind, so what is stored must parse back
                // through bool.TryParse in the getter.
                RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + "\\" + HttpSslEnabled, value, Microsoft.Win32.RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Returns the stored text as it is, with no numeric check. When the value is missing it
        /// writes "15" to the registry but returns
        /// AppSettingsBase.MinimumTimeBetweenCallsToServiceFunctionInMinutes for that call; later
        /// calls return "15".
        /// </summary>
        public static string CheckInInterval
        {
            get
            {
                object value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\" + CheckInterval);
                if (value != null)
                {
                    return value.ToString();
                }
                else
                {
                    WriteLog("Missing Registry Value : " + CheckInterval);
                    CheckInInterval = "15";
                    return AppSettingsBase.MinimumTimeBetweenCallsToServiceFunctionInMinutes;
                }
            }
            set
            {
                RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + "\\" + CheckInterval, value, Microsoft.Win32.RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Read only. A missing or non-numeric value gives 0; only the missing case is logged.
        /// </summary>
        public static int RentadexDmAgentState
        {
            get
            {
                int iResult = 0;
                object value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\" + PakAgentState);
                if (value != null)
                {
                    int.TryParse(value.ToString(), out iResult);
                }
                else
                {
                    WriteLog("Missing Registry Value : " + PakAgentState);
                }
                return iResult;
            }
        }

        /// <summary>
        /// When the value is missing it takes the file version of the executing assembly and writes
        /// it back, so later reads use the registry. If that lookup or write throws, the result
        /// stays an empty string.
        /// </summary>
        public static string RentadexDmVersion
        {
            get
            {
                object value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\" + DmVersion);
                string version = "";
                if (value != null)
                {
                    version = value.ToString();
                }
                else
                {
                    WriteLog("Missing Registry Value: " + DmVersion);
                    try
                    {
                        version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
                        RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + "\\" + DmVersion, version, Microsoft.Win32.RegistryValueKind.String);
                    }
                    catch (Exception ar)
                    {
                        EventLogger.WriteEvent_Error(ar);
                    }
                    
                }
                return version;
            }
        }

        
        /// <summary>
        /// A missing value gives false and is only logged, never created. Example: a stored "1"
        /// fails bool.TryParse and also reads as false.
        /// </summary>
        public static bool DownloadViaWebClient
        {
            get
            {
                object value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\" + UseWeb);
                if (value != null)
                {
                    bool isWeb;
                    bool.TryParse(value.ToString(), out isWeb);
                    return isWeb;
                }
                else
                {
                    WriteLog("Missing Registry Value: " + UseWeb);
                    return false;
                }
            }
            set
            {
                RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + "\\" + UseWeb, value, Microsoft.Win32.RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Same parsing and missing-value rule as DownloadViaWebClient. The setter stores the bool
        /// with String kind, so its text parses back.
        /// </summary>
        public static bool WindowsUpdateReset
        {
            get
            {
                object value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\" + WUReset);
                if (value != null)
                {
                    bool isWUReset;
                    bool.TryParse(value.ToString(), out isWUReset);
                    return isWUReset;
                }
                else
                {
                    WriteLog("Missing Registry Value: " + WUReset);
                    return false;
                }
            }
            set
            {
                RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + "\\" + WUReset, value, Microsoft.Win32.RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Has no setter. A missing value falls back to AppSettingsBase.EnablePPApp without a log
        /// entry, and any exception is logged and read as false.
        /// </summary>
        public static bool UsePoisenPill
        {
            get
            {
                try
                {
                    object value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\" + EnablePPApp);
                    if (value != null)
                    {
                        bool isPP;
                        bool.TryParse(value.ToString(), out isPP);
                        return isPP;
                    }
                    else
                    {
                        return AppSettingsBase.EnablePPApp;
                    }
                }
                catch (Exception ar)
                {
                    EventLogger.WriteEvent_Error(ar);
                }
                return false;
            }
        }

        /// <summary>
        /// A missing value falls back to AppSettingsBase.AppCultureInfo and is not written back, so
        /// the warning is logged on every read.
        /// </summary>
        public static string CultureInfo
        {
            get
            {
                //Registry for Culture Info as 'Culture_name' is under \\CultureInfo.
                object value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\" + CultureInfoRegValueName);
                string cultureInfo = "";
                if (value != null)
                {
                    cultureInfo = value.ToString();
                }
                else
                {
                    WriteLog("Missing Registry Value: " + CultureInfoRegValueName);
                    cultureInfo = AppSettingsBase.AppCultureInfo;
                }
                return cultureInfo;
            }
        }

        public static string BuildRentadexDmUrl(string urlAddress, bool httpsEnabled, string webSvcName)
        {
            string url;
            if (httpsEnabled)
            {
                url = StrHttps + urlAddress;
            }
            else
            {
                url = StrHttp + urlAddress;
            }
            if (url.Length > 0)
            {
                url = url + "/" + webSvcName;
            }
            return url;
        }

        /// <summary>
        /// Produces the same base form as GetRentadexDmUrl, scheme plus address, but with the
        /// caller choosing https rather than reading SslEnabled.
        /// </summary>
        public static string BuildRentadexDmUrl(string urlAddress, bool httpsEnabled)
        {
            string url;
            if (httpsEnabled)
            {
                url = StrHttps + urlAddress;
            }
            else
            {
                url = StrHttp + urlAddress;
            }
            return url;
        }

        /// <summary>
        /// Starts from no proxy and empty lists. Success with a proxy switches to an override with
        /// that single address; any other lookup result switches to autodetect. If the lookup
        /// throws, the no-proxy settings are returned and proxy holds the "no proxy used" ProxyData
        /// built before the lookup.
        /// </summary>
        public static BitsDownloadMgr.Interop.BitsProxySettings GenerateProxySettings(out ProxyData proxy, string url = "",bool serviceCall = true)
        {
            BitsDownloadMgr.Interop.BitsProxySettings proxySet = new BitsDownloadMgr.Interop.BitsProxySettings
            {
                ProxyUsage = BitsDownloadMgr.Interop.BitsJobProxyUsage.BITS_JOB_NO_PROXY_USAGE,
                ProxyList = new string[] { },
                ProxyBypassList = new string[] { }
            };

            // Built before the lookup so that the out parameter always has a value, even when
            // GetProxy throws.
            ProxyData actual = new ProxyData("no proxy used", true, false);
            try
            {
                actual = ProxyUtility.GetProxy(url, serviceCall? ProxyUtility.CallFlag.CallOnceADay: ProxyUtility.CallFlag.CallAlways);
                if (actual.Success && actual.UsesProxy)
                {
                    proxySet.ProxyList = new string[] { actual.GetProxyAddress };
                    // The bypass list stays empty, so with the override every request in the job
                    // goes through this one proxy.
                    proxySet.ProxyUsage = BitsDownloadMgr.Interop.BitsJobProxyUsage.BITS_JOB_OVERRIDE_PROXY_USAGE;
                }
                else
                {
                    proxySet.ProxyUsage = BitsDownloadMgr.Interop.BitsJobProxyUsage.BITS_JOB_AUTODETECT_PROXY_USAGE;
                }
            }
            catch (Exception ar)
            {
                EventLogger.WriteEvent_Error(ar);
            }

            // The chosen usage is logged every time, including after a failed lookup, so the event
            // log shows which of the three modes the job received.
            EventLogger.WriteEvent_Information("Proxy Settings Usage: " + proxySet.ProxyUsage.ToString());
            proxy = actual;
            return proxySet;
        }

        /// <summary>
        /// Always uses CallOnceADay, whatever the caller's serviceCall. The result asks for Basic
        /// authentication against the proxy with the user and password from the lookup, or is null
        /// if anything throws, so callers must accept a null.
        /// </summary>
        public static BitsDownloadMgr.Interop.BitsCredentials GenerateProxyCreds(string url = "")
        {
            BitsDownloadMgr.Interop.BitsCredentials cred = null;
            try
            {
                var data = ProxyUtility.GetProxy(url, ProxyUtility.CallFlag.CallOnceADay);
                cred = new BitsDownloadMgr.Interop.BitsCredentials
                {
                    AuthenticationScheme = BitsDownloadMgr.Interop.AuthenticationScheme.BITS_AUTHENTICATION_SCHEME_BASIC,
                    AuthenticationTarget = BitsDownloadMgr.Interop.AuthenticationTarget.BITS_AUTHENTICATION_TARGET_PROXY,
                    UserName = data.GetCredentialUser,
                    Password = data.GetCredentialPassword
                };
            }
            catch (Exception ar)
            {
                EventLogger.WriteEvent_Error(ar);
            }
            return cred;
        }

        /// <summary>
        /// Read only and silent: a missing value gives false without a log entry, and text other
        /// than "true" or "false" in any case also gives false.
        /// </summary>
        public static bool IsPPActivated()
        {
            object value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\" + PPActivated);
            if (value != null)
            {
                bool pp;
                bool.TryParse(value.ToString(), out pp);
                return pp;
            }
            return false;
        }

        /// <summary>
        /// A missing DSState is created as "1" and treated as visible. Only the exact strings "1"
        /// and "2" mean visible; "0", "3", " 1" or an exception give invisible, and every path logs
        /// the outcome.
        /// </summary>
        public static bool IsAgentVisible()
        {
            try
            {
                string dsState = "0";
                object value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\" + StrDsState);
                if (value != null)
                {
                    dsState = value.ToString();
                }
                else
                {
                    EventLogger.WriteEvent_Warning("Missing Registry Value : " + StrDsState);
                    RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + "\\" + StrDsState, "1", Microsoft.Win32.RegistryValueKind.String);
                    dsState = "1";
                }

                // Run through all if set to 1 or set to 2...
                if (dsState.Equals("1") || dsState.Equals("2"))
                {
                    EventLogger.WriteEvent_Information("RENTADEX.Configuration App is Visible");
                    return true;
                }
            }
            catch (Exception ar)
            {
                EventLogger.WriteEvent_Error(ar);
            }
            EventLogger.WriteEvent_Information("RENTADEX.Configuration App is Invisible");
            return false;
        }

        /// <summary>
        /// Gated by AppSettingsBase.UseReadinessCheck. With both status values missing it returns
        /// false, and a single missing value counts as 0. Examples: rc 1 with PAK 9 gives false, rc
        /// 1 with PAK 2 gives true, and rc 0 with any PAK gives true.
        /// </summary>
        public static bool UseReadinessCheck
        {
            get
            {
                if (AppSettingsBase.UseReadinessCheck)
                {
                    try
                    {
                        //Check for PAK_Status Exists or not....
                        object valuePakStatus = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\ReadinessCheck\\PAK_status");

                        //Check for RC_Status Exists or not....
                        object valueRCStatus = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\ReadinessCheck\\rc_status");

                        if ((valuePakStatus == null) && (valueRCStatus == null))
                        {
                            return false;
                        }

                        int pakStatus = 0;
                        int rcStatus = 0;

                        if (valuePakStatus != null)
                        {
                            int.TryParse(valuePakStatus.ToString(), out pakStatus);
                        }
                        if (valueRCStatus != null)
                        {
                            int.TryParse(valueRCStatus.ToString(), out rcStatus);
                        }

                        // The combination rc_status 1 with PAK_status 1 or 9 is the only one,
                        // besides both values missing, that turns the check off.
                        if (rcStatus == 1)
                        {
                            if ((pakStatus == 1) || (pakStatus == 9))
                            {
                                return false;
                            }
                        }
                        return true;

                    }
                    catch (Exception ar)
                    {
                        EventLogger.WriteEvent_Error(ar);
                    }
                }
                return false;

            }
        }

        /// <summary>
        /// Reads below AppSettingsBase.ReadinessCheckRegistry, whereas PAK_status, RCShowCount and
        /// RCExecuteOnRestart are built from RegistryRootLM plus "\\ReadinessCheck". A change to
        /// either base affects only its own group of these properties.
        /// </summary>
        public static string ReadinessCheckPak
        {
            get
            {
                object value = RegistryHelper.GetValue(AppSettingsBase.ReadinessCheckRegistry + "\\PAK");
                string strPakName = string.Empty;
                if (value != null)
                {
                    strPakName = value.ToString();
                }

                return strPakName;
            }
        }

        /// <summary>
        /// A missing or non-numeric value gives 0, the same value UseReadinessCheck assumes for a
        /// missing status.
        /// </summary>
        public static int ReadinessCheckPakStatus
        {
            get
            {
                object value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\ReadinessCheck\\PAK_status");
                if (value != null)
                {
                    int result;
                    int.TryParse(value.ToString(), out result);
                    return result;
                }
                return 0;
            }
        }

        /// <summary>
        /// Uses the ReadinessCheckRegistry base, so it reads from the same place as
        /// UseReadinessCheck only when that setting points at RegistryRootLM\\ReadinessCheck.
        /// </summary>
        public static int ReadinessCheckRcStatus
        {
            get
            {
                object value = RegistryHelper.GetValue(AppSettingsBase.ReadinessCheckRegistry + "\\rc_status");
                if (value != null)
                {
                    int result;
                    int.TryParse(value.ToString(), out result);
                    return result;

                }
                return 0;
            }
        }

        /// <summary>
        /// A missing or non-numeric count reads as 0. The setter stores the int with String kind,
        /// and int.TryParse reads it back.
        /// </summary>
        public static int ReadinessCheckShowCount
        {
            get
            {
                object value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\ReadinessCheck\\RCShowCount");
                if (value != null)
                {
                    int result;
                    int.TryParse(value.ToString(), out result);
                    return result;

                }
                else
                {
                    return 0;
                }
            }
            set
            {
                RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + "\\ReadinessCheck\\RCShowCount", value, Microsoft.Win32.RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Same read and write rules as ReadinessCheckShowCount: missing or unparsable reads as 0.
        /// </summary>
        public static int ReadinessCheckExecuteOnRestart
        {
            get
            {
                object value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + "\\ReadinessCheck\\RCExecuteOnRestart");
                if (value != null)
                {
                    int result;
                    int.TryParse(value.ToString(), out result);
                    return result;

                }
                else
                {
                    return 0;
                }
            }
            set
            {
                RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + "\\ReadinessCheck\\RCExecuteOnRestart", value, Microsoft.Win32.RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Same flow as StartRentadexDmClient, with two extra steps when BITS is not running: the
        /// start mode is set to Automatic first, and BitsUtility.Reconnect is called after the
        /// start attempt. A service that is not installed gives false, and a 10-second timeout ends
        /// in the rethrown Exception.
        /// </summary>
        public static bool StartBitsService()
        {
            //Returntypes - True if started else False
            bool bResult = false;
            try
            {
                if (ListServices().Contains(BitsServiceName))
                {
                    using (ServiceController sc = new ServiceController(BitsServiceName))
                    {
                        if (sc.Status != ServiceControllerStatus.Running)
                        {
                            // The mode change comes before Start because a service with a Disabled
                            // start type cannot be started.
                            ChangeBitsServiceMode();
                            Trace.WriteLine("Trying to start the server manually");
                            try
                            {
                                sc.Start();
                            }
                            catch
                            {
                                Trace.WriteLine("Failed to start the server manually...");
                            }
                            // Runs whether or not Start threw, and before the wait, so it happens
                            // even when the service never reaches Running.
                            BitsUtility.Reconnect();
                        }
                        sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 10));
                        if (sc.Status != ServiceControllerStatus.Running)
                        {
                            Trace.WriteLine("Failed to start the server");
                        }
                        else
                        {
                            bResult = true;
                        }
                    }
                }
            }
            catch (System.Exception ar)
            {
                string s = "Unexpected error while StartBitsService():(\n" + ar.Message;
                Trace.WriteLine(s);
                throw new System.Exception(s);
            }
            return bResult;
        }


        /// <summary>
        /// Searches every Win32_Service through WMI for the exact, case-sensitive name "BITS" and
        /// stops at the first match. It leaves the service alone when StartMode is already
        /// "Automatic".
        /// </summary>
        private static void ChangeBitsServiceMode()
        {
            string strServiceName = BitsServiceName;
            ManagementObjectSearcher mgmtObjSearch = new ManagementObjectSearcher("Select * from Win32_Service");

            foreach (ManagementObject obj in mgmtObjSearch.Get())
            {
                if (obj["name"].ToString() == strServiceName)
                {
                    if (obj["StartMode"].ToString() == "Automatic")
                        break;
                    // The WMI return code is not checked, so the warning is logged even when
                    // ChangeStartMode did not take effect.
                    obj.InvokeMethod("ChangeStartMode", new object[] { "Automatic" });
                    EventLogger.WriteEvent_Warning("BITS Service Mode Set");
                    break;
                }
            }
        }

        /// <summary>
        /// Like StopRentadexDmClient, this only requests the stop and returns false on every path.
        /// An error outside the inner catch is rethrown as a new Exception carrying only the
        /// message.
        /// </summary>
        public static bool StopBitsService()
        {
            try
            {
                if(ListServices().Contains(BitsServiceName))
                {
                    using (ServiceController sc = new ServiceController(BitsServiceName))
                    {
                        if (sc.Status == ServiceControllerStatus.Running)
                        {
                            Trace.WriteLine("Trying to start the server manually");
                            try
                            {
                                sc.Stop();
                            }
                            catch
                            {
                                Trace.WriteLine("Failed to stop the server manually...");
                            }
                        }
                    }
                }            
            }
            catch (System.Exception ar)
            {
                string s = "Unexpected error while StopBitsService():(\n" + ar.Message;
                Trace.WriteLine(s);
                throw new System.Exception(s);
            }
            return false;
        }
    }
#endregion
}
