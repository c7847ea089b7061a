/*
 * Reads the machine's WinINet per-connection proxy settings through the native InternetQueryOption
 * call and turns them into .NET values. Every public property runs a fresh native query through
 * GetInternetConnectionOption, then parses the returned string or integer and stores it in a
 * private field, so each read reflects the settings at that moment. ProxyAddress and ProxyPort
 * share ParseProxyInfo, which fills both fields from the same proxy-server text.
 * GetInternetSettings reads the properties and writes a text summary to the event log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using RENTADEX.Logging;

namespace NextGenDMClientWebSvc
{
    public class InternetSettingsReader
    {
        private string _autoConfigAddr;

        private bool _bypassLocal;

        private PerConnFlags _flags;

        //Variables  
        private string _proxyAddr;

        /// <summary>
        /// Stays null until a non-empty bypass list is read, and keeps the last list when a later
        /// read returns nothing.
        /// </summary>
        private List<string> _proxyExceptions;

        /// <summary>
        /// -1 means no port is known; it changes only when ParseProxyInfo finds a parsable port
        /// after a colon.
        /// </summary>
        private int _proxyPort = -1;

        public string ProxyAddress
        {
            get
            {
                var optionString =
                    Marshal.PtrToStringUni(
                        GetInternetConnectionOption(PerConnOption.INTERNET_PER_CONN_PROXY_SERVER).m_Value.m_StringPtr);

                // This parse also refreshes _proxyPort, because the address and the port come from
                // one proxy-server string.
                ParseProxyInfo(optionString);

                return _proxyAddr;
            }
        }

        public int ProxyPort
        {
            get
            {
                var optionString =
                    Marshal.PtrToStringUni(
                        GetInternetConnectionOption(PerConnOption.INTERNET_PER_CONN_PROXY_SERVER).m_Value.m_StringPtr);

                // Re-queries and re-parses the proxy string, so the port is current even if
                // ProxyAddress was never read.
                ParseProxyInfo(optionString);

                return _proxyPort;
            }
        }

        public bool BypassLocalAddresses
        {
            get
            {
                var stringValue =
                    Marshal.PtrToStringUni(
                        GetInternetConnectionOption(PerConnOption.INTERNET_PER_CONN_PROXY_BYPASS).m_Value.m_StringPtr);

                if (!string.IsNullOrEmpty(stringValue))
                {
                    // Ordinal, case-sensitive search for the <local> token, e.g.
                    // "*.example;<local>" gives true and "<LOCAL>" gives false.
                    _bypassLocal = stringValue.IndexOf("<local>", StringComparison.Ordinal) != -1;
                }
                else
                {
                    _bypassLocal = false;
                }

                return _bypassLocal;
            }
        }

        public string AutoConfigurationAddress
        {
            get
            {
                var autoConfigOption = GetInternetConnectionOption(PerConnOption.INTERNET_PER_CONN_AUTOCONFIG_URL);
                // A null string pointer from the query maps to an empty string, so this property
                // does not return null.
                _autoConfigAddr = Marshal.PtrToStringUni(autoConfigOption.m_Value.m_StringPtr) ?? "";
                return _autoConfigAddr;
            }
        }

        public IList<string> ProxyExceptions
        {
            get
            {
                var exceptions =
                    Marshal.PtrToStringUni(
                        GetInternetConnectionOption(PerConnOption.INTERNET_PER_CONN_PROXY_BYPASS).m_Value.m_StringPtr);

                if (!string.IsNullOrEmpty(exceptions))
                {
                    // Splits on semicolons without trimming, so "a; b" yields "a" and " b".
                    _proxyExceptions = new List<string>(exceptions.Split(';'));
                }

                return _proxyExceptions;
            }
        }

        public PerConnFlags ConnectionType
        {
            get
            {
                var flags = GetInternetConnectionOption(PerConnOption.INTERNET_PER_CONN_FLAGS);
                // The raw integer option value is cast straight to PerConnFlags.
                _flags = (PerConnFlags) flags.m_Value.m_Int;

                return _flags;
            }
        }

        /// <summary>
        /// Splits on colons and fills _proxyAddr and _proxyPort. "proxy:8080" gives "proxy" and
        /// 8080; "proxy" gives "proxy" and -1; "http=a:1;https=b:2" splits into three parts, so it
        /// gives "http=a" and -1. A null or empty string leaves both fields unchanged.
        /// </summary>
        private void ParseProxyInfo(string proxyInfo)
        {
            if (!string.IsNullOrEmpty(proxyInfo))
            {
                var proxyInfoParts = proxyInfo.Split(':');

                if (proxyInfoParts.Length == 2)
                {
                    _proxyAddr = proxyInfoParts[0];

                    try
                    {
                        // A non-numeric port is caught below and becomes -1, but a numeric port
                        // too large for an int raises OverflowException, which is not caught here.
                        _proxyPort = Convert.ToInt32(proxyInfoParts[1]);
                    }
                    catch (FormatException)
                    {
                        _proxyPort = -1;
                    }
                }
                else
                {
                    _proxyAddr = proxyInfoParts[0];
                    _proxyPort = -1;
                }
            }
        }

        /// <summary>
        /// Queries one per-connection option: one InternetConnectionOption is copied into CoTaskMem
        /// memory, pointed to by the option list, and sent to InternetQueryOption with a null
        /// internet handle for the global settings. On success the filled option is marshalled
        /// back; the temporary block and the GC handle are released before returning.
        /// </summary>
        private static InternetConnectionOption GetInternetConnectionOption(PerConnOption pco)
        {
            // Create the structs
            var list = new InternetPerConnOptionList();
            var option = new InternetConnectionOption();

            var pinnedOption = GCHandle.Alloc(option, GCHandleType.Pinned);

            // Add our option to the struct
            option.m_Option = pco;

            // Call the option and retrieve option
            var size = Marshal.SizeOf(list);
            // dwSize must hold the list structure's size before the call, and size is passed by
            // reference as the buffer length.
            list.dwSize = size;
            // A zero connection name selects the LAN connection's settings.
            list.szConnection = IntPtr.Zero;
            list.dwOptionCount = 1;
            list.dwOptionError = 0;

            var optionSize = Marshal.SizeOf(option);
            list.options = Marshal.AllocCoTaskMem(optionSize);

            Marshal.StructureToPtr(option, list.options, false);

            if (NativeMethods.InternetQueryOption(IntPtr.Zero, NativeMethods.InternetQueryOptionEnum.
                INTERNET_OPTION_PER_CONNECTION_OPTION, ref list, ref size))
            {
                // Only on success is the option read back; on failure the caller gets the request
                // struct, whose value is still its default.
                option = (InternetConnectionOption) Marshal.PtrToStructure(list.options, typeof (InternetConnectionOption));
            }

            // Frees the unmanaged block on both the success and failure paths.
            Marshal.FreeCoTaskMem(list.options);

            pinnedOption.Free();

            return option;
        }

        /// <summary>
        /// Each property access here triggers its own native query, and ProxyExceptions is read
        /// twice.
        /// </summary>
        public static void GetInternetSettings()
        {
            var settings = new InternetSettingsReader();

            var ret =
                string.Empty +
                $"Proxy Address: {settings.ProxyAddress}\n" +
                $"Proxy Port: {settings.ProxyPort}\n" +
                $"ByPass Local Address setting: {settings.BypassLocalAddresses}\n";

            var strProxyAddr = "Exception addresses for proxy (bypass):";

            // Null when no bypass list has been read, in which case only the heading line is
            // logged.
            if (settings.ProxyExceptions != null)
            {
                strProxyAddr = settings.ProxyExceptions.Aggregate(strProxyAddr,
                    (current, addr) => current + $"\t{addr}");
            }

            strProxyAddr += "\n";

            ret = ret + strProxyAddr + $"Proxy connection type: {settings.ConnectionType}\n";

            EventLogger.WriteEvent_Information(ret);
        }
    }
}
