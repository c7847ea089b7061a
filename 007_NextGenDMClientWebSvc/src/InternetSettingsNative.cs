using System;
using System.Runtime.InteropServices;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

namespace NextGenDMClientWebSvc
{
    // WinINet's per-connection options (wininet.h), as InternetSettingsReader queries them.

    [Flags]
    public enum PerConnFlags
    {
        /// <summary>
        /// Bit flags: a connection can set several at once, for example 0x1 | 0x8 for direct plus
        /// auto-detect.
        /// </summary>
        PROXY_TYPE_DIRECT = 0x1,
        PROXY_TYPE_PROXY = 0x2,
        PROXY_TYPE_AUTO_PROXY_URL = 0x4,
        PROXY_TYPE_AUTO_DETECT = 0x8,
    }

    internal enum PerConnOption
    {
        INTERNET_PER_CONN_FLAGS = 1,
        INTERNET_PER_CONN_PROXY_SERVER = 2,
        INTERNET_PER_CONN_PROXY_BYPASS = 3,
        INTERNET_PER_CONN_AUTOCONFIG_URL = 4,
    }

    /// <summary>
    /// INTERNET_PER_CONN_OPTION: the option asked for and its value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct InternetConnectionOption
    {
        /// <summary>
        /// The field order must follow the native struct, since the marshaller copies by position.
        /// </summary>
        public PerConnOption m_Option;
        public InternetConnectionOptionValue m_Value;

        [StructLayout(LayoutKind.Explicit)]
        public struct InternetConnectionOptionValue
        {
            /// <summary>
            /// All three fields overlay offset 0, as the native union does. m_Option decides which
            /// is valid: flags give m_Int, the server, bypass and autoconfig URL give m_StringPtr.
            /// </summary>
            [FieldOffset(0)] public int m_Int;
            [FieldOffset(0)] public IntPtr m_StringPtr;
            [FieldOffset(0)] public FILETIME m_FileTime;
        }
    }

    /// <summary>
    /// INTERNET_PER_CONN_OPTION_LIST: the connection (IntPtr.Zero for the LAN) and its options.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct InternetPerConnOptionList
    {
        /// <summary>
        /// Must hold the size of this struct before the query.
        /// </summary>
        public int dwSize;
        public IntPtr szConnection;
        public int dwOptionCount;
        public int dwOptionError;
        /// <summary>
        /// Points to dwOptionCount InternetConnectionOption entries in unmanaged memory.
        /// </summary>
        public IntPtr options;
    }

    internal static class NativeMethods
    {
        internal enum InternetQueryOptionEnum
        {
            INTERNET_OPTION_PER_CONNECTION_OPTION = 75
        }

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool InternetQueryOption(IntPtr hInternet, InternetQueryOptionEnum dwOption,
            ref InternetPerConnOptionList optionList, ref int lpdwBufferLength);
    }
}
