/*
 * Exposes the application's appSettings entries as static, read-only properties, each backed by a
 * private static field that holds the last value read or a starting value. The getters read in a
 * few styles: some re-read their key on every call, some read only while their cached field is
 * null or empty, and three boolean flags read their key text once and then keep it. Numeric
 * getters parse with TryParse and keep the earlier value when the key is missing or its text does
 * not parse. When the key is missing, calling ToString on the null it returns throws, and the bare
 * catch swallows that exception. No property depends on another, so they can be called in any
 * order, and the fields are shared by every caller in the process.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Linq;

namespace RENTADEX.Configuration
{
    /// <summary>
    /// Every member is static, so all callers share the same cached values and an instance of this
    /// class carries no state of its own.
    /// </summary>
    public class AppSettingsBase
    {
        /// <summary>
        /// Stays null until ApplicationName finds its key; after that the getter never reads the
        /// key again.
        /// </summary>
        private static string _applicationName;

        private static string _logName;

        private static string _logFileName;

        /// <summary>
        /// Meaningful only after EnableGoogleAnalytics has filled the companion text field; until
        /// then it holds the default false.
        /// </summary>
        private static bool _enableGoogleAnalytics;

        private static string _unauthorizedAccessPageURL;

        private static string _fileUploadLocation;

        private static string _processedFileLocation;

        private static string _primaryServer;

        private static string _downloadTestURL;

        private static string _grtgProjectTemplate;

        private static string _productSupportEmail;

        private static bool _downloadViaService;

        private static string _packageAgentFileLocation;

        private static string _packageAgentExtenstion;

        private static bool _communicateViaRemoting;

        /// <summary>
        /// Starts at 0, so ActiveJobCounter returns 0 until a configured value parses.
        /// </summary>
        private static int _nActiveJobCounter;

        private static bool _useReadinessCheck;

        private static string _readinessCheckRegistry;

        private static string _readinessCheckApplicationName;

        private static string _htaApplicationName;

        private static string _readinessCheckClientApplicationName;

        /// <summary>
        /// Kept as raw text; the getter does not parse or check it, so callers must convert the
        /// minutes themselves.
        /// </summary>
        private static string _minimumTimeBetweenCallsToServiceFunctionInMinutes;

        private static string _serviceRunFrequencyInMinutes;

        private static bool _byPassProxyOnLocal;

        private static bool _enablePPApp;

        private static bool _enableMessagingApp;

        /// <summary>
        /// Starts at 0, which Oeid returns until the OEID key parses under its own, narrower
        /// parsing rules.
        /// </summary>
        private static int _oeid;

        private static bool _useRasConnection;

        private static string _rasConnectionName;

        /// <summary>
        /// Empty means the key has not been read yet; after the first call it holds either the
        /// configured text or a marker text, so it is never empty again.
        /// </summary>
        private static string _enableGoogleAnalyticsText = string.Empty;

        /// <summary>
        /// This starting name survives only if the first read of the section throws, because a
        /// missing key makes PrimaryWebSvcName store null over it.
        /// </summary>
        private static string _primaryWebSvcName = "GeneralWCFService.svc";

        /// <summary>
        /// Starts empty so that the null-or-empty guard in PublicDownloadLocation reads the key on
        /// the first call; the same holds for the empty-initialized strings below.
        /// </summary>
        private static string _publicDownloadLocation = string.Empty;

        private static string _noReplyEmail = string.Empty;

        private static string _pageTitlePrefix = string.Empty;

        private static string _uploadUrl = string.Empty;

        private static string _smtpServer = string.Empty;

        private static string _techSupportEmail = string.Empty;

        private static string _registryRootLM = string.Empty;

        private static string _registryRootCu = string.Empty;

        private static string _archieveLocation = string.Empty;

        private static string _dataLocation = string.Empty;

        /// <summary>
        /// The numeric initializers below are what the getters return until a configured value
        /// parses.
        /// </summary>
        private static int _nPurgeOlderThan = 7;

        /// <summary>
        /// A configured value replaces 40 only if it parses as an int; a negative number parses and
        /// is stored as it is.
        /// </summary>
        private static int _readinessCheckRetryCount = 40;

        private static int _readinessCheckShowLimit = 0;

        private static int _readinessCheckOnRestartTimeDelay = 120;

        private static int _bitsTransientErrorCountLimit = 1;

        private static uint _bitsTransientErrorProgressTimeoutInHours = 1;

        private static string _serialNumberType = string.Empty;

        /// <summary>
        /// Unlike the other re-read strings, this one stays empty rather than null when its key is
        /// absent, because SerialNumberArgument checks for the key before it reads.
        /// </summary>
        private static string _serialNumberArgument = string.Empty;

        private static string _authorizeExecutable = string.Empty;

        /// <summary>
        /// int.MaxValue stays in effect until MaxReceivedMessageSize parses a configured number, so
        /// by default there is no smaller cap.
        /// </summary>
        private static int _nMaxReceivedMessageSize = int.MaxValue;

        /// <summary>
        /// 3 is returned until WebSvcTimeOut parses a configured value.
        /// </summary>
        private static int _webSvcTimeOut = 3;

        /// <summary>
        /// Starts true, so a missing or unparsable UseDefaultWebProxy key leaves the default proxy
        /// turned on.
        /// </summary>
        private static bool _useDefaultWebProxy = true;

        /// <summary>
        /// 131072 is returned until ChunkSize parses a configured value; the getter does not check
        /// its range.
        /// </summary>
        private static int _chunkSize = 131072;

        /// <summary>
        /// This starting culture name is replaced by null if the CultureInfo key is missing,
        /// because AppCultureInfo stores whatever the indexer returns.
        /// </summary>
        private static string _cultureInfo = "en-US";

        private static string _ppApplicationName = string.Empty;

        private static string _messagingApplicationName = string.Empty;

        private static string _messagingAppUrl = string.Empty;

        /// <summary>
        /// Empty means EnablePPApp has not read its key yet; the same latch rule holds for
        /// _enableMessagingAppText.
        /// </summary>
        private static string _enablePPAppText = string.Empty;

        private static string _enableMessagingAppText = string.Empty;

        /// <summary>
        /// The uint fields below reject negative text such as "-1" at TryParse, so their starting
        /// values stay in place.
        /// </summary>
        private static uint _bitsNoProgressTimeout = 300;

        private static uint _bitsMinimumRetryDelay = 120;

        private static uint _windowsUpdateStuckProgressLimit = 3;

        /// <summary>
        /// Re-reads the key on every call, so the cached field is overwritten each time; a missing
        /// key makes the NameValueCollection indexer return null, and that null is what the caller
        /// gets.
        /// </summary>
        public static string MinimumTimeBetweenCallsToServiceFunctionInMinutes
        {
            get
            {
                try
                {
                    _minimumTimeBetweenCallsToServiceFunctionInMinutes = ConfigurationManager.AppSettings["MinimumTimeBetweenCallsToServiceFunctionInMinutes"];
                }
                catch (ConfigurationErrorsException)
                {
                }

                return _minimumTimeBetweenCallsToServiceFunctionInMinutes;
            }
        }

        /// <summary>
        /// Same re-read-every-call style as the property above; the text is returned unchecked, so
        /// "abc" reaches callers as it is.
        /// </summary>
        public static string ServiceRunFrequencyInMinutes
        {
            get
            {
                try
                {
                    _serviceRunFrequencyInMinutes = ConfigurationManager.AppSettings["ServiceRunFrequencyInMinutes"];
                }
                catch (ConfigurationErrorsException)
                {
                }

                return _serviceRunFrequencyInMinutes;
            }
        }

        /// <summary>
        /// The local starts empty, but a missing key still returns null because the indexer result
        /// replaces it; empty is returned only when reading the section throws.
        /// </summary>
        public static string RunSchedule
        {
            get
            {
                string strResult = string.Empty;
                try
                {
                    strResult = ConfigurationManager.AppSettings["RunSchedule"];
                }
                catch (ConfigurationErrorsException)
                {
                }

                return strResult;
            }
        }

        /// <summary>
        /// Re-reads on each call and only overwrites the cached size when the text parses as an
        /// int. With NumberStyles.Any and the invariant culture, "65,536" gives 65536. "3000000000"
        /// overflows int, so TryParse returns false and the previous value stays.
        /// </summary>
        public static int MaxReceivedMessageSize
        {
            get
            {
                try
                {
                    // For a string, ToString with a format provider returns the same text; its
                    // real effect here is that a missing key's null throws NullReferenceException,
                    // which the bare catch below swallows, leaving the field unchanged.
                    if (int.TryParse(ConfigurationManager.AppSettings["MaxReceivedMessageSize"]
                        .ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out int nResult))
                    {
                        _nMaxReceivedMessageSize = nResult;
                    }
                }
                catch
                {
                }

                return _nMaxReceivedMessageSize;
            }
        }

        /// <summary>
        /// Follows the same parse-or-keep rule as MaxReceivedMessageSize, so an unparsable value
        /// leaves 3, or the last parsed value, in place.
        /// </summary>
        public static int WebSvcTimeOut
        {
            get
            {
                try
                {
                    if (int.TryParse(ConfigurationManager.AppSettings["WebSvcTimeOut"]
                        .ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out int nResult))
                    {
                        _webSvcTimeOut = nResult;
                    }
                }
                catch
                {
                }

                return _webSvcTimeOut;
            }
        }

        /// <summary>
        /// bool.TryParse returns false for null without throwing, so a missing key keeps the
        /// previous value. Text such as "True" or " false " parses because case and surrounding
        /// white space are ignored, but "1" or "yes" fail and keep the previous value.
        /// </summary>
        public static bool ByPassProxyOnLocal
        {
            get
            {
                try
                {
                    if (bool.TryParse(ConfigurationManager.AppSettings["ByPassProxyOnLocal"], out bool result))
                    {
                        _byPassProxyOnLocal = result;
                    }
                }
                catch
                {
                }

                return _byPassProxyOnLocal;
            }
        }

        /// <summary>
        /// Same TryParse rule as ByPassProxyOnLocal, but because the field starts at true, the
        /// result is true until a valid "false" is read.
        /// </summary>
        public static bool UseDefaultWebProxy
        {
            get
            {
                try
                {
                    if (bool.TryParse(ConfigurationManager.AppSettings["UseDefaultWebProxy"], out bool result))
                    {
                        _useDefaultWebProxy = result;
                    }
                }
                catch
                {
                }

                return _useDefaultWebProxy;
            }
        }

        /// <summary>
        /// Parse-or-keep like the other int getters; "0" or "-5" parse successfully and are
        /// returned as they are.
        /// </summary>
        public static int ChunkSize
        {
            get
            {
                try
                {
                    if (int.TryParse(ConfigurationManager.AppSettings["ChunkSize"]
                        .ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out int nResult))
                    {
                        _chunkSize = nResult;
                    }
                }
                catch
                {
                }

                return _chunkSize;
            }
        }

        /// <summary>
        /// Re-reads on every call and stores the raw text without checking that it names a real
        /// culture; a missing key returns null, not the starting value.
        /// </summary>
        public static string AppCultureInfo
        {
            get
            {
                try
                {
                    _cultureInfo = ConfigurationManager.AppSettings["CultureInfo"];
                }
                catch (ConfigurationErrorsException)
                {
                }

                return _cultureInfo;
            }
        }

        /// <summary>
        /// Re-read on every call; a missing key returns null.
        /// </summary>
        public static string PPApplicationName
        {
            get
            {
                try
                {
                    _ppApplicationName = ConfigurationManager.AppSettings["PPApplicationName"];
                }
                catch (ConfigurationErrorsException)
                {
                }

                return _ppApplicationName;
            }
        }

        /// <summary>
        /// Re-read on every call; a missing key returns null.
        /// </summary>
        public static string MessagingApplicationName
        {
            get
            {
                try
                {
                    _messagingApplicationName = ConfigurationManager.AppSettings["MessagingApplicationName"];
                }
                catch (ConfigurationErrorsException)
                {
                }

                return _messagingApplicationName;
            }
        }

        /// <summary>
        /// Note that the key is spelled "MessagingAppURL", while the property uses a different
        /// casing.
        /// </summary>
        public static string MessagingAppUrl
        {
            get
            {
                try
                {
                    _messagingAppUrl = ConfigurationManager.AppSettings["MessagingAppURL"];
                }
                catch (ConfigurationErrorsException)
                {
                }

                return _messagingAppUrl;
            }
        }

        /// <summary>
        /// Reads the key only while the text field is empty, so in practice the key is read on the
        /// first call and the result is kept for the rest of the process.
        /// </summary>
        public static bool EnablePPApp
        {
            get
            {
                if ((_enablePPAppText.Length == 0))
                {
                    try
                    {
                        _enablePPAppText = ConfigurationManager.AppSettings["EnablePPApp"];
                    }
                    catch (ConfigurationErrorsException)
                    {
                    }

                    // The marker text makes the field non-empty, so later calls skip the read and
                    // return false.
                    if (string.IsNullOrEmpty(_enablePPAppText))
                    {
                        _enablePPAppText = "not in web.config";
                        _enablePPApp = false;
                    }
                    else
                    {
                        // bool.Parse sits outside the try, so text other than true or false, in
                        // any case, throws FormatException to the caller on the first read.
                        _enablePPApp = bool.Parse(_enablePPAppText);
                    }
                }

                return _enablePPApp;
            }
        }

        /// <summary>
        /// Works the same way as EnablePPApp, using the EnableMessagingApp key and its own text and
        /// flag fields.
        /// </summary>
        public static bool EnableMessagingApp
        {
            get
            {
                if ((_enableMessagingAppText.Length == 0))
                {
                    try
                    {
                        _enableMessagingAppText = ConfigurationManager.AppSettings["EnableMessagingApp"];
                    }
                    catch (ConfigurationErrorsException)
                    {
                    }

                    if (string.IsNullOrEmpty(_enableMessagingAppText))
                    {
                        _enableMessagingAppText = "not in web.config";
                        _enableMessagingApp = false;
                    }
                    else
                    {
                        _enableMessagingApp = bool.Parse(_enableMessagingAppText);
                    }
                }

                return _enableMessagingApp;
            }
        }

        /// <summary>
        /// This is the only int getter that parses without NumberStyles or a provider, so it uses
        /// integer style and the current culture. Here "1,000" fails and keeps the previous value,
        /// whereas the other int getters would accept it.
        /// </summary>
        public static int Oeid
        {
            get
            {
                try
                {
                    if (int.TryParse(ConfigurationManager.AppSettings["OEID"]
                        .ToString(CultureInfo.InvariantCulture), out int nResult))
                    {
                        _oeid = nResult;
                    }
                }
                catch
                {
                }
                return _oeid;
            }
        }

        /// <summary>
        /// Convert.ToBoolean returns false for a null string, so a missing key resets the field to
        /// false on every call. Text like "yes" throws FormatException, which the bare catch
        /// swallows, keeping the last value.
        /// </summary>
        public static bool UseRasConnection
        {
            get
            {
                try
                {
                    _useRasConnection = Convert.ToBoolean(ConfigurationManager.AppSettings["UseRasConnection"]);
                }
                catch
                {
                }

                return _useRasConnection;
            }
        }

        /// <summary>
        /// Re-read on every call; a missing key returns null.
        /// </summary>
        public static string RasConnectionName
        {
            get
            {
                try
                {
                    _rasConnectionName = ConfigurationManager.AppSettings["RasConnectionName"];
                }
                catch (ConfigurationErrorsException)
                {
                }

                return _rasConnectionName;
            }
        }

        #region boilerplate component stuff


        /// <summary>
        /// Caches on first success: once the key yields a non-null value, even an empty string, it
        /// is never read again. A missing key leaves the field null, so the key is read again on
        /// each call.
        /// </summary>
        public static string ApplicationName
        {
            get
            {
                if ((_applicationName == null))
                {
                    try
                    {
                        _applicationName = ConfigurationManager.AppSettings["ApplicationName"];

                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _applicationName;
            }
        }

        /// <summary>
        /// The null-or-empty guard means an empty configured value is read again on every call,
        /// whereas ApplicationName keeps an empty value once it has been read.
        /// </summary>
        public static string AuthorizeExecutable
        {
            get
            {
                if (string.IsNullOrEmpty(_authorizeExecutable))
                {
                    try
                    {
                        _authorizeExecutable = ConfigurationManager.AppSettings["AuthorizeExecutable"];
                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }

                return _authorizeExecutable;
            }
        }

        /// <summary>
        /// Uses the same null-guarded caching as ApplicationName.
        /// </summary>
        public static string LogName
        {
            get
            {
                if (_logName == null)
                {
                    try
                    {
                        _logName = ConfigurationManager.AppSettings["LogName"];

                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _logName;
            }
        }

        /// <summary>
        /// Uses the same null-guarded caching as ApplicationName.
        /// </summary>
        public static string LogFileName
        {
            get
            {
                if (_logFileName == null)
                {
                    try
                    {
                        _logFileName = ConfigurationManager.AppSettings["LogFileName"];

                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _logFileName;
            }
        }

        /// <summary>
        /// Uses the same read-once latch as EnablePPApp: if the key is missing, the marker text is
        /// stored and false is kept, and text that is not a boolean throws from bool.Parse.
        /// </summary>
        public static bool EnableGoogleAnalytics
        {
            get
            {
                if ((_enableGoogleAnalyticsText.Length == 0))
                {
                    try
                    {

                        _enableGoogleAnalyticsText = ConfigurationManager.AppSettings["EnableGoogleAnalytics"];

                    }
                    catch (ConfigurationErrorsException)
                    {
                    }

                    if (string.IsNullOrEmpty(_enableGoogleAnalyticsText))
                    {
                        _enableGoogleAnalyticsText = "not in web.config";
                        _enableGoogleAnalytics = false;
                    }
                    else
                    {
                        _enableGoogleAnalytics = bool.Parse(_enableGoogleAnalyticsText);
                    }
                }

                return _enableGoogleAnalytics;
            }
        }

        /// <summary>
        /// Re-read on every call, so the starting service name is returned only if the section read
        /// throws.
        /// </summary>
        public static string PrimaryWebSvcName
        {
            get
            {
                try
                {
                    _primaryWebSvcName = ConfigurationManager.AppSettings["PrimaryWebSvcName"];

                }
                catch (ConfigurationErrorsException)
                {
                }

                return _primaryWebSvcName;
            }
        }

        /// <summary>
        /// Null-guarded cache: read until the key returns a non-null value, then fixed for the life
        /// of the process.
        /// </summary>
        public static string UnauthorizedAccessPageUrl
        {
            get
            {
                if (_unauthorizedAccessPageURL == null)
                {
                    try
                    {

                        _unauthorizedAccessPageURL = ConfigurationManager.AppSettings["UnauthorizedAccessPageURL"];

                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _unauthorizedAccessPageURL;
            }
        }

        /// <summary>
        /// Null-guarded cache like UnauthorizedAccessPageUrl.
        /// </summary>
        public static string FileUploadLocation
        {
            get
            {
                if (_fileUploadLocation == null)
                {
                    try
                    {

                        _fileUploadLocation = ConfigurationManager.AppSettings["FileUploadLocation"];

                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _fileUploadLocation;
            }
        }

        /// <summary>
        /// Null-guarded cache like UnauthorizedAccessPageUrl.
        /// </summary>
        public static string ProcessedFileLocation
        {
            get
            {
                if (_processedFileLocation == null)
                {
                    try
                    {

                        _processedFileLocation = ConfigurationManager.AppSettings["ProcessedFileLocation"];

                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _processedFileLocation;
            }
        }


        /// <summary>
        /// Re-read on every call; a missing key returns null.
        /// </summary>
        public static string PrimaryServer
        {
            get
            {
                try
                {

                    _primaryServer = ConfigurationManager.AppSettings["PrimaryServer"];

                }
                catch (ConfigurationErrorsException)
                {
                }
                return _primaryServer;
            }
        }


        /// <summary>
        /// Re-read on every call; a missing key returns null.
        /// </summary>
        public static string DownloadTestUrl
        {
            get
            {
                try
                {

                    _downloadTestURL = ConfigurationManager.AppSettings["DownloadTestURL"];

                }
                catch (ConfigurationErrorsException)
                {
                }
                return _downloadTestURL;
            }
        }

        /// <summary>
        /// Null-guarded cache reading the key "GRTG_ProjectTemplate"; note the underscore, which
        /// the property name does not have.
        /// </summary>
        public static string GrtgProjectTemplate
        {
            get
            {
                if (_grtgProjectTemplate == null)
                {
                    try
                    {

                        _grtgProjectTemplate = ConfigurationManager.AppSettings["GRTG_ProjectTemplate"];

                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _grtgProjectTemplate;
            }
        }

        /// <summary>
        /// Null-or-empty guard: read until a non-empty value arrives, after which the value is
        /// fixed for the process.
        /// </summary>
        public static string PublicDownloadLocation
        {
            get
            {
                if (string.IsNullOrEmpty(_publicDownloadLocation))
                {
                    try
                    {

                        _publicDownloadLocation = ConfigurationManager.AppSettings["PublicDownloadLocation"];

                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _publicDownloadLocation;
            }
        }

        /// <summary>
        /// Reads the key "EmailNoReply", using the same null-or-empty guard as
        /// PublicDownloadLocation.
        /// </summary>
        public static string NoReplyEmail
        {
            get
            {
                if (string.IsNullOrEmpty(_noReplyEmail))
                {
                    try
                    {
                        _noReplyEmail = ConfigurationManager.AppSettings["EmailNoReply"];

                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _noReplyEmail;
            }
        }

        /// <summary>
        /// Null-or-empty guard like PublicDownloadLocation.
        /// </summary>
        public static string PageTitlePrefix
        {
            get
            {
                if (string.IsNullOrEmpty(_pageTitlePrefix))
                {
                    try
                    {
                        _pageTitlePrefix = ConfigurationManager.AppSettings["PageTitlePrefix"];

                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _pageTitlePrefix;
            }
        }

        /// <summary>
        /// Null-or-empty guard reading the key "UploadURL".
        /// </summary>
        public static string UploadUrl
        {
            get
            {
                if (string.IsNullOrEmpty(_uploadUrl))
                {
                    try
                    {
                        _uploadUrl = ConfigurationManager.AppSettings["UploadURL"];

                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _uploadUrl;
            }
        }

        /// <summary>
        /// Reads the lower-case key "smtp", using the null-or-empty guard.
        /// </summary>
        public static string SmtpServer
        {
            get
            {
                if (string.IsNullOrEmpty(_smtpServer))
                {
                    try
                    {
                        _smtpServer = ConfigurationManager.AppSettings["smtp"];

                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _smtpServer;
            }
        }

        /// <summary>
        /// Null-or-empty guard like PublicDownloadLocation.
        /// </summary>
        public static string TechSupportEmail
        {
            get
            {
                if (string.IsNullOrEmpty(_techSupportEmail))
                {
                    try
                    {
                        _techSupportEmail = ConfigurationManager.AppSettings["TechSupportEmail"];

                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _techSupportEmail;
            }
        }

        /// <summary>
        /// Uses a null-only guard, unlike TechSupportEmail, so a configured empty string is cached
        /// and not read again.
        /// </summary>
        public static string ProductSupportEmail
        {
            get
            {
                if (_productSupportEmail == null)
                {
                    try
                    {

                        _productSupportEmail = ConfigurationManager.AppSettings["ProductSupportEmail"];

                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _productSupportEmail;
            }
        }

        /// <summary>
        /// Null-or-empty guard reading the key "RegistryRootLM".
        /// </summary>
        public static string RegistryRootLM
        {
            get
            {
                if (string.IsNullOrEmpty(_registryRootLM))
                {
                    try
                    {
                        _registryRootLM = ConfigurationManager.AppSettings["RegistryRootLM"];
                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _registryRootLM;
            }
        }

        /// <summary>
        /// Null-or-empty guard reading the key "RegistryRootCU".
        /// </summary>
        public static string RegistryRootCu
        {
            get
            {
                if (string.IsNullOrEmpty(_registryRootCu))
                {
                    try
                    {
                        _registryRootCu = ConfigurationManager.AppSettings["RegistryRootCU"];
                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _registryRootCu;
            }
        }

        /// <summary>
        /// Reads into a local first, so a missing or empty key returns false without touching the
        /// cached field. Example: "true" on one call stores true; a later "maybe" fails TryParse
        /// and still returns true; a later missing key returns false while the field still holds
        /// true.
        /// </summary>
        public static bool DownloadViaService
        {
            get
            {
                string downloadViaServiceStr = string.Empty;
                try
                {
                    downloadViaServiceStr = ConfigurationManager.AppSettings["DownloadViaService"];

                }
                catch (ConfigurationErrorsException)
                {
                }

                if (!string.IsNullOrEmpty(downloadViaServiceStr))
                {
                    bool isValid = false;
                    bool compareValue;
                    isValid = bool.TryParse(downloadViaServiceStr, out compareValue);
                    if (isValid)
                    {
                        _downloadViaService = compareValue;
                    }

                    // This is reached for any non-empty text; when the text is unparsable, it
                    // returns the last successful parse, starting from false.
                    return _downloadViaService;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Re-read on every call; a missing key returns null.
        /// </summary>
        public static string PackageAgentFileLocation
        {
            get
            {
                try
                {
                    _packageAgentFileLocation = ConfigurationManager.AppSettings["PackageAgentFileLocation"];
                }
                catch (ConfigurationErrorsException)
                {
                }

                return _packageAgentFileLocation;
            }
        }

        /// <summary>
        /// Re-read on every call, using the key spelled "PackageAgentExtenstion", which matches the
        /// property name.
        /// </summary>
        public static string PackageAgentExtenstion
        {
            get
            {
                try
                {
                    _packageAgentExtenstion =
                      ConfigurationManager.AppSettings["PackageAgentExtenstion"];
                }
                catch (ConfigurationErrorsException)
                {
                }

                return _packageAgentExtenstion;
            }
        }

        /// <summary>
        /// Re-read on every call, using the key "ArchieveLocation"; a missing key replaces the
        /// empty starting value with null.
        /// </summary>
        public static string ArchieveLocation
        {
            get
            {
                try
                {
                    _archieveLocation = ConfigurationManager.AppSettings["ArchieveLocation"];

                }
                catch (ConfigurationErrorsException)
                {
                }

                return _archieveLocation;
            }
        }

        /// <summary>
        /// Re-read on every call; a missing key replaces the empty starting value with null.
        /// </summary>
        public static string DataLocation
        {
            get
            {
                try
                {
                    _dataLocation = ConfigurationManager.AppSettings["DataLocation"];

                }
                catch (ConfigurationErrorsException)
                {
                }

                return _dataLocation;
            }
        }

        /// <summary>
        /// Unlike the other int getters, the catch resets the value to 7. Example: an earlier read
        /// stored 30; if the key is then missing, ToString on null throws and 7 is returned. If the
        /// key instead holds "abc", TryParse fails quietly and 30 is kept.
        /// </summary>
        public static int PurgeOlderThan
        {
            get
            {
                try
                {
                    if (int.TryParse(ConfigurationManager.AppSettings["PurgeOlderThan"].ToString(CultureInfo.InvariantCulture),
                        NumberStyles.Any, CultureInfo.InvariantCulture, out int nResult))
                    {
                        _nPurgeOlderThan = nResult;
                    }

                }
                catch
                {
                    _nPurgeOlderThan = 7; // default to 7 days
                }

                return _nPurgeOlderThan;
            }
        }

        /// <summary>
        /// There is no try here: bool.TryParse handles null and bad text, but any exception from
        /// reading the appSettings section reaches the caller. A missing key keeps the previous
        /// value.
        /// </summary>
        public static bool CommunicateViaRemoting
        {
            get
            {
                if (bool.TryParse(ConfigurationManager.AppSettings["CommunicateViaRemoting"],
                out bool compareValue))
                {
                    _communicateViaRemoting = compareValue;
                }

                return _communicateViaRemoting;
            }
        }

        /// <summary>
        /// Parse-or-keep like the other int getters, starting from 0.
        /// </summary>
        public static int ActiveJobCounter
        {
            get
            {
                try
                {
                    if (int.TryParse(ConfigurationManager.AppSettings["ActiveJobCounter"]
                        .ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out int nResult))
                    {
                        _nActiveJobCounter = nResult;
                    }

                }
                catch
                {
                }

                return _nActiveJobCounter;
            }
        }

        /// <summary>
        /// Uses the same Convert.ToBoolean rules as UseRasConnection: a missing key gives false,
        /// and bad text keeps the last value.
        /// </summary>
        public static bool UseReadinessCheck
        {
            get
            {
                try
                {
                    _useReadinessCheck = Convert.ToBoolean(ConfigurationManager.AppSettings["UseReadinessCheck"]);

                }
                catch
                {
                }
                return _useReadinessCheck;
            }
        }


        /// <summary>
        /// Null-or-empty guard: read until non-empty, then fixed for the process.
        /// </summary>
        public static string ReadinessCheckRegistry
        {
            get
            {
                if (string.IsNullOrEmpty(_readinessCheckRegistry))
                {
                    try
                    {

                        _readinessCheckRegistry = ConfigurationManager.AppSettings["ReadinessCheckRegistry"];

                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _readinessCheckRegistry;
            }
        }

        /// <summary>
        /// Null-or-empty guard like ReadinessCheckRegistry.
        /// </summary>
        public static string ReadinessCheckApplicationName
        {
            get
            {
                if (string.IsNullOrEmpty(_readinessCheckApplicationName))
                {
                    try
                    {
                        _readinessCheckApplicationName = ConfigurationManager.AppSettings["ReadinessCheckApplicationName"];
                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _readinessCheckApplicationName;
            }
        }

        /// <summary>
        /// Null-or-empty guard like ReadinessCheckRegistry.
        /// </summary>
        public static string HtaApplicationName
        {
            get
            {
                if (string.IsNullOrEmpty(_htaApplicationName))
                {
                    try
                    {
                        _htaApplicationName = ConfigurationManager.AppSettings["HtaApplicationName"];
                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _htaApplicationName;
            }

        }

        /// <summary>
        /// Parse-or-keep starting from 40; because of NumberStyles.Any, "1,000" would be accepted
        /// as 1000.
        /// </summary>
        public static int ReadinessCheckRetryCount
        {
            get
            {
                try
                {
                    if (int.TryParse(ConfigurationManager.AppSettings["ReadinessCheckRetryCount"]
                        .ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out int nResult))
                    {
                        _readinessCheckRetryCount = nResult;
                    }

                }
                catch
                {
                }

                return _readinessCheckRetryCount;
            }
        }

        /// <summary>
        /// Null-or-empty guard like ReadinessCheckRegistry.
        /// </summary>
        public static string ReadinessCheckClientApplicationName
        {
            get
            {
                if (string.IsNullOrEmpty(_readinessCheckClientApplicationName))
                {
                    try
                    {
                        _readinessCheckClientApplicationName = ConfigurationManager.AppSettings["ReadinessCheckClientApplicationName"];
                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                }
                return _readinessCheckClientApplicationName;
            }
        }

        /// <summary>
        /// Parse-or-keep starting from 0.
        /// </summary>
        public static int ReadinessCheckShowLimit
        {
            get
            {
                try
                {

                    if (int.TryParse(ConfigurationManager.AppSettings["ReadinessCheckShowLimit"]
                        .ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out int nResult))
                    {
                        _readinessCheckShowLimit = nResult;
                    }
                }
                catch
                {
                }

                return _readinessCheckShowLimit;
            }
        }

        /// <summary>
        /// Parse-or-keep starting from 120.
        /// </summary>
        public static int ReadinessCheckOnRestartTimeDelay
        {
            get
            {
                try
                {
                    if (int.TryParse(ConfigurationManager.AppSettings["ReadinessCheckOnRestartTimeDelay"]
                        .ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out int nResult))
                    {
                        _readinessCheckOnRestartTimeDelay = nResult;
                    }
                }
                catch
                {
                }
                return _readinessCheckOnRestartTimeDelay;
            }
        }

        /// <summary>
        /// The number of transient errors in a row to allow without a real BITS progress
        /// </summary>
        /// <value>The bits transient error count limit.</value>
        public static int BitsTransientErrorCountLimit
        {
            // Parse-or-keep starting from 1; "0" parses and replaces it, and a missing key keeps
            // the last parsed value.
            get
            {
                try
                {
                    /* Synopsis: set the number of consecutive transient repeats 
                    * for the same error to repeats the job while the transient count isn't reset by BITs Progress messages being received
                    */
                    if (int.TryParse(ConfigurationManager.AppSettings["BitsTransientErrorCountLimit"]
                        .ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture,
                        out int nResult))
                    {
                        _bitsTransientErrorCountLimit = nResult;
                    }
                }
                catch
                {
                }

                return _bitsTransientErrorCountLimit;
            }
        }

        /// <summary>
        /// The number of hours that can elapse from the actual start of the BITs job until the job goes to a final error
        /// for transient errors only  <br />
        /// </summary>
        /// <value>The bits transient error progress timeout in hours.</value>
        public static uint BitsTransientErrorProgressTimeoutInHours
        {
            // Parsed as uint, so negative text or text above uint.MaxValue fails TryParse and
            // leaves 1, or the last parsed value, in place.
            get
            {
                try
                {
                    /* Synopsis: set the number of hours that can elapse from the actual start of the BITs job until the job goes to a final error
                     * for transient errors only
                     */
                    if (uint.TryParse(
                        ConfigurationManager.AppSettings["BitsTransientErrorProgressTimeoutInHours"]
                            .ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture,
                        out uint nResult))
                    {
                        _bitsTransientErrorProgressTimeoutInHours = nResult;
                    }
                }
                catch
                {
                }
                return _bitsTransientErrorProgressTimeoutInHours;
            }
        }

        /// <summary>
        /// Re-read on every call; a missing key replaces the empty starting value with null.
        /// </summary>
        public static string SerialNumberType
        {
            get
            {
                try
                {
                    _serialNumberType = ConfigurationManager.AppSettings["SerialNumberType"];

                }
                catch (ConfigurationErrorsException)
                {
                }

                return _serialNumberType;
            }
        }

        /// <summary>
        /// Checks AllKeys with LINQ Contains before reading, so a missing key leaves the field at
        /// its previous value, empty at first, instead of null. A key that is present with an empty
        /// value stores empty.
        /// </summary>
        public static string SerialNumberArgument
        {
            get
            {
                try
                {
                    if (ConfigurationManager.AppSettings.AllKeys.Contains("SerialNumberArgument"))
                    {
                        _serialNumberArgument = ConfigurationManager.AppSettings["SerialNumberArgument"];
                    }
                }
                catch (ConfigurationErrorsException)
                {
                }

                return _serialNumberArgument;
            }
        }

        /// <summary>
        /// The BITS no-progress timeout for the non-transient errors
        /// </summary>
        /// <value>The bits no progress timeout.</value>
        public static uint BitsNoProgressTimeout
        {
            // uint parse-or-keep starting from 300.
            get
            {
                try
                {
                    if (uint.TryParse(
                        ConfigurationManager.AppSettings["BitsNoProgressTimeout"]
                            .ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture,
                        out uint nResult))
                    {
                        _bitsNoProgressTimeout = nResult;
                    }
                }
                catch
                {
                }
                return _bitsNoProgressTimeout;
            }
        }

        /// <summary>
        /// The bits suggested minimum window between retries in seconds, typically once per 2 minutes
        /// </summary>
        /// <value>The bits minimum retry delay in seconds.</value>
        public static uint BitsMinimumRetryDelay
        {
            // uint parse-or-keep starting from 120.
            get
            {
                try
                {
                    if (uint.TryParse(
                        ConfigurationManager.AppSettings["BitsMinimumRetryDelay"]
                            .ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture,
                        out uint nResult))
                    {
                        _bitsMinimumRetryDelay = nResult;
                    }
                }
                catch
                {
                }
                return _bitsMinimumRetryDelay;
            }
        }

        /// <summary>
        /// How many times the ConfigMgr progress % must be unchanged to flag as Windows Update stuck at 98%
        /// </summary>
        /// <value>The number of intervals for stuck at 98% percent to admit possibility of win update errant</value>
        public static uint WindowsUpdateStuckProgressLimit
        {
            // uint parse-or-keep starting from 3; negative text fails and keeps the previous
            // value.
            get
            {
                try
                {
                    if (uint.TryParse(
                        ConfigurationManager.AppSettings["WindowsUpdateStuckProgressLimit"]
                            .ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture,
                        out uint nResult))
                    {
                        _windowsUpdateStuckProgressLimit = nResult;
                    }
                }
                catch
                {
                }
                return _windowsUpdateStuckProgressLimit;
            }
        }

        #endregion
    }
}
