/*
 * Declares Win32 P/Invoke entry points from advapi32, kernel32, Wtsapi32 and userenv. They cover
 * logging a user on, duplicating and reverting tokens, getting the console session's user token,
 * loading and unloading profiles, starting a process under a token, trimming the working set and
 * showing a message box in a session. The structs carry the sequential field layouts those calls
 * marshal, and the constants and enums supply the flag and level arguments passed as plain
 * integers.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace LANNEVAN.ProxyUtility
{
    /// <summary>
    /// Values passed as dwLogonType to LogonUser. They are set explicitly, so the declaration order
    /// does not affect the numbers.
    /// </summary>
    public enum LoginType
    {
        Interactive = 2,
        Batch = 4,
        Network = 3,
        NetworkClearText = 8,
        Service = 5,
        Unlock = 7,
        NewCredentials = 9
    }

    /// <summary>
    /// Two-state choice of whether a user profile is loaded.
    /// </summary>
    public enum ProfileBehaviour
    {
        DontLoad = 0,
        Load = 1
    }

    /// <summary>
    /// The attribute skips the runtime's security stack walk on each call into these native
    /// methods.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static class SafeNativeMethods
    {
        /// <summary>
        /// SW_* values go in STARTUPINFO.wShowWindow and take effect only when dwFlags includes
        /// STARTF_USESHOWWINDOW.
        /// </summary>
        internal const int SW_SHOWDEFAULT = 10;
        internal const int SW_SHOWNORMAL = 1;
        internal const int TOKEN_ALL_ACCESS = 2032127;
        internal const short SW_SHOW = 5;
        /// <summary>
        /// TOKEN_* access rights are bit flags and can be ORed together when a token is opened or
        /// duplicated.
        /// </summary>
        internal const uint TOKEN_QUERY = 8;
        internal const uint TOKEN_DUPLICATE = 2;
        internal const uint TOKEN_ASSIGN_PRIMARY = 1;
        internal const int GENERIC_ALL_ACCESS = 268435456;
        internal const int STARTF_USESHOWWINDOW = 1;
        internal const int STARTF_FORCEONFEEDBACK = 64;
        /// <summary>
        /// Set in dwCreationFlags when lpEnvironment points to a Unicode environment block.
        /// </summary>
        internal const uint CREATE_UNICODE_ENVIRONMENT = 1024;
        internal const int LOGON32_PROVIDER_DEFAULT = 0;
        internal const int KEY_ALL_ACCESS = 983103;

        /// <summary>
        /// Returns a Win32 error code directly, 0 on success, rather than a success flag.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegOpenCurrentUser", SetLastError = true)]
        internal static extern int RegOpenCurrentUser(int SecurityDesired, ref IntPtr RegKeyHandle);

        /// <summary>
        /// Returns nonzero on success and fills phToken, which the caller must release with
        /// CloseHandle.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int LogonUser(string lpszUserName, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        /// <summary>
        /// Same native function as LogonUser, but takes the password as a pointer to unmanaged
        /// memory instead of a managed string.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "LogonUser", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int LogonUser2(string lpszUserName, string lpszDomain, IntPtr Password, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern int DuplicateToken(IntPtr hToken, int impersonationLevel, ref IntPtr hNewToken);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool RevertToSelf();

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern uint WTSGetActiveConsoleSessionId();

        /// <summary>
        /// Returns nonzero on success; the token it returns must be closed with CloseHandle.
        /// </summary>
        [DllImport("Wtsapi32.dll", SetLastError = true)]
        internal static extern int WTSQueryUserToken(uint SessionId, out IntPtr hUserToken);

        /// <summary>
        /// dwSize and lpUserName must be set before the call; hProfile is filled in and later
        /// passed to UnloadUserProfile.
        /// </summary>
        [DllImport("userenv.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool LoadUserProfile(IntPtr hToken, ref PROFILEINFO lpProfileInfo);

        [DllImport("userenv.dll", SetLastError = true)]
        internal static extern bool UnloadUserProfile(IntPtr hToken, IntPtr hProfile);

        /// <summary>
        /// Returns false on failure, with the reason available from the last Win32 error. On
        /// success, the caller owns the hProcess and hThread handles and must close them.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern bool CreateProcessAsUser(
       IntPtr hToken,
       string lpApplicationName,
       string lpCommandLine,
       ref SECURITY_ATTRIBUTES lpProcessAttributes,
       ref SECURITY_ATTRIBUTES lpThreadAttributes,
       bool bInheritHandles,
       uint dwCreationFlags,
       IntPtr lpEnvironment,
       string lpCurrentDirectory,
       ref STARTUPINFO lpStartupInfo,
       out PROCESS_INFORMATION lpProcessInformation);

        [DllImport("advapi32.dll")]
        internal static extern bool DuplicateTokenEx(
            IntPtr hExistingToken,
            int dwDesiredAccess,
            ref SECURITY_ATTRIBUTES lpThreadAttributes,
            int ImpersonationLevel,
            int dwTokenType,
            out IntPtr phNewToken);

        /// <summary>
        /// Length must be set to the marshalled size of this struct before it is passed by ref.
        /// </summary>
        internal struct SECURITY_ATTRIBUTES
        {
            public int Length;
            public IntPtr lpSecurityDescriptor;
            public bool bInheritHandle;
        }

        /// <summary>
        /// cb must hold the marshalled size of this struct; the strings marshal as Unicode to match
        /// CreateProcessAsUser.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        internal struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessID;
            public int dwThreadID;
        }

        /// <summary>
        /// dwSize must hold the marshalled size of this struct before LoadUserProfile is called.
        /// </summary>
        internal struct PROFILEINFO
        {
            public int dwSize;
            public int dwFlags;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpUserName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpProfilePath;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpDefaultPath;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpServerName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpPolicyPath;
            public IntPtr hProfile;
        }

        /// <summary>
        /// Passed as the int dwTokenType of DuplicateTokenEx; TokenPrimary is the kind
        /// CreateProcessAsUser takes.
        /// </summary>
        internal enum TOKEN_TYPE
        {
            TokenPrimary = 1,
            TokenImpersonation = 2
        }

        /// <summary>
        /// Implicit values 0 to 3, passed as the int ImpersonationLevel of DuplicateToken and
        /// DuplicateTokenEx.
        /// </summary>
        internal enum SECURITY_IMPERSONATION_LEVEL
        {
            SecurityAnonymous,
            SecurityIdentification,
            SecurityImpersonation,
            SecurityDelegation,
        }

        [DllImport("kernel32.dll")]
        internal static extern bool SetProcessWorkingSetSize(
            IntPtr proc,
            [MarshalAs(UnmanagedType.SysInt)] IntPtr min,
            [MarshalAs(UnmanagedType.SysInt)] IntPtr max);


        /// <summary>
        /// With bWait nonzero, the call waits up to Timeout seconds for the user's reply; response
        /// receives the reply code.
        /// </summary>
        [DllImport("Wtsapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern int WTSSendMessage(IntPtr hServer, uint SessionId, string title, uint titleLength, string message, uint messageLength, uint Style, uint Timeout, ref uint response, int bWait);


    }


}
