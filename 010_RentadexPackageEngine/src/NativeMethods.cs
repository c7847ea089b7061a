/*
 * Collects P/Invoke declarations for Windows logon, token, profile, session and process-creation
 * calls, along with the structs, enums and constants those calls take. A caller can get a user
 * token from LogonUser with a name and password or from WTSQueryUserToken for the active console
 * session, convert it with DuplicateToken or DuplicateTokenEx, load the user's profile and start a
 * process under it with CreateProcessAsUser, releasing handles with CloseHandle. The public enums
 * at the end hold logon types and the engine's mode, package, execution and profile options.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Rentadex.PackageEngine
{
    /// <summary>
    /// Skips the code access security stack walk for unmanaged-code permission on each call made
    /// through these declarations.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    static class SafeNativeMethods
    {
        /// <summary>
        /// Returns a Win32 error code rather than a bool: zero means success, and RegKeyHandle then
        /// receives the HKEY_CURRENT_USER key of the user the calling thread is impersonating.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegOpenCurrentUser", SetLastError = true)]
        internal static extern int RegOpenCurrentUser(int SecurityDesired, ref IntPtr RegKeyHandle);

        /// <summary>
        /// Returns nonzero on success and writes a token handle to phToken that the caller must
        /// release with CloseHandle; because SetLastError is set, Marshal.GetLastWin32Error gives
        /// the failure reason. dwLogonType takes a LoginType value.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "LogonUser", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int LogonUser(string lpszUserName, 
                                             string lpszDomain, 
                                             string lpszPassword, 
                                             int dwLogonType,
                                             int dwLogonProvider, 
                                             ref IntPtr phToken);

        /// <summary>
        /// Binds the same native LogonUser entry point but takes the password as a pointer to an
        /// unmanaged Unicode string, such as one from Marshal.SecureStringToGlobalAllocUnicode, so
        /// the caller must free that buffer itself.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "LogonUser", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int LogonUser2(string lpszUserName,
                                             string lpszDomain,
                                             IntPtr Password,
                                             int dwLogonType,
                                             int dwLogonProvider,
                                             ref IntPtr phToken);

        /// <summary>
        /// Produces an impersonation token only; impersonationLevel takes a
        /// SECURITY_IMPERSONATION_LEVEL value cast to int, and hNewToken also needs CloseHandle.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "DuplicateToken", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int DuplicateToken(IntPtr hToken, int impersonationLevel, ref IntPtr hNewToken);

        /// <summary>
        /// Ends any impersonation on the calling thread so it runs again under the process's own
        /// token.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RevertToSelf", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool RevertToSelf();

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Returns 0xFFFFFFFF when no session is attached to the physical console, and passing that
        /// value on to WTSQueryUserToken makes that call fail.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "WTSGetActiveConsoleSessionId", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern uint WTSGetActiveConsoleSessionId();

        /// <summary>
        /// Gives the primary token of the user logged on to SessionId; Windows allows this only to
        /// callers running as LocalSystem with the SE_TCB_NAME privilege, and the returned handle
        /// must be closed.
        /// </summary>
        [DllImport("Wtsapi32.dll", EntryPoint = "WTSQueryUserToken", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int WTSQueryUserToken(uint SessionId, out IntPtr hUserToken);

        /// <summary>
        /// PROFILEINFO.dwSize and lpUserName must be set before the call; on success hProfile
        /// receives the user's registry hive handle, which UnloadUserProfile later takes together
        /// with the same token.
        /// </summary>
        [DllImport("userenv.dll", EntryPoint = "LoadUserProfile", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool LoadUserProfile(IntPtr hToken, ref PROFILEINFO lpProfileInfo);

        [DllImport("userenv.dll", EntryPoint = "UnloadUserProfile", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool UnloadUserProfile(IntPtr hToken,
                                                    IntPtr hProfile);
                                                    
        /// <summary>
        /// Unicode marshaling matches the Unicode STARTUPINFO below. hToken must be a primary
        /// token, for example one from DuplicateTokenEx with TokenPrimary; a Unicode environment
        /// block needs CREATE_UNICODE_ENVIRONMENT in dwCreationFlags, and both handles in the
        /// returned PROCESS_INFORMATION belong to the caller.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "CreateProcessAsUser", CharSet = CharSet.Unicode, SetLastError = true)]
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

        /// <summary>
        /// Windows reads STARTUPINFO.wShowWindow only when dwFlags includes STARTF_USESHOWWINDOW.
        /// </summary>
        internal const short SW_SHOW = 5;
        /// <summary>
        /// A token passed to CreateProcessAsUser must carry these three rights, combined as 0x0008
        /// | 0x0002 | 0x0001 = 0x000B.
        /// </summary>
        internal const uint TOKEN_QUERY = 0x0008;
        internal const uint TOKEN_DUPLICATE = 0x0002;
        internal const uint TOKEN_ASSIGN_PRIMARY = 0x0001;
        /// <summary>
        /// The GENERIC_ALL bit, which Windows maps to every specific right of the object type it is
        /// applied to.
        /// </summary>
        internal const int GENERIC_ALL_ACCESS = 0x10000000;
        internal const int STARTF_USESHOWWINDOW = 0x00000001;
        internal const int STARTF_FORCEONFEEDBACK = 0x00000040;
        internal const uint CREATE_UNICODE_ENVIRONMENT = 0x00000400;

        internal const int LOGON32_PROVIDER_DEFAULT = 0;

        /// <summary>
        /// Unlike most imports here it lacks SetLastError, so Marshal.GetLastWin32Error after a
        /// false return may not describe this call. dwTokenType takes a TOKEN_TYPE value, and
        /// TokenPrimary yields a token that CreateProcessAsUser accepts.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "DuplicateTokenEx")]
        internal static extern bool
        DuplicateTokenEx(
            IntPtr hExistingToken,
            int dwDesiredAccess,
            ref SECURITY_ATTRIBUTES lpThreadAttributes,
            int ImpersonationLevel,
            int dwTokenType,
            out IntPtr phNewToken);

        /// <summary>
        /// Passing IntPtr values of -1 for both min and max asks Windows to trim as many pages as
        /// possible from the process's working set.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        internal static extern bool SetProcessWorkingSetSize(IntPtr proc, IntPtr min, IntPtr max);

        /// <summary>
        /// titleLength and messageLength are byte counts, so for these Unicode strings each is
        /// twice the character count; for example, a 5-character title gives 10. With bWait nonzero
        /// the call blocks for up to Timeout seconds, and response receives the button the user
        /// chose.
        /// </summary>
        [DllImport("Wtsapi32.dll", EntryPoint = "WTSSendMessage", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int WTSSendMessage(
            IntPtr hServer, [MarshalAs(UnmanagedType.U4)] UInt32 SessionId, String title, [MarshalAs(UnmanagedType.U4)] UInt32 titleLength, String message, [MarshalAs(UnmanagedType.U4)] UInt32 messageLength, [MarshalAs(UnmanagedType.U4)] UInt32 Style, [MarshalAs(UnmanagedType.U4)] UInt32 Timeout, [MarshalAs(UnmanagedType.U4)] ref UInt32 response, 
            int bWait
            );

        /// <summary>
        /// Registry access mask suited to RegOpenCurrentUser's SecurityDesired.
        /// </summary>
        internal const int KEY_ALL_ACCESS = 0xF003F;

        /// <summary>
        /// Filled by CreateProcessAsUser; hProcess and hThread are open handles that the caller
        /// must close.
        /// </summary>
        internal struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessID;
            public int dwThreadID;
        }

        /// <summary>
        /// LPTStr fields marshal as Unicode on Windows, which matches the Auto charset of the
        /// LoadUserProfile import; dwSize must hold Marshal.SizeOf of this struct.
        /// </summary>
        internal struct PROFILEINFO
        {
            public int dwSize;
            public int dwFlags;

            [MarshalAs(UnmanagedType.LPTStr)]
            public String lpUserName;

            [MarshalAs(UnmanagedType.LPTStr)]
            public String lpProfilePath;

            [MarshalAs(UnmanagedType.LPTStr)]
            public String lpDefaultPath;

            [MarshalAs(UnmanagedType.LPTStr)]
            public String lpServerName;

            [MarshalAs(UnmanagedType.LPTStr)]
            public String lpPolicyPath;

            public IntPtr hProfile;
        }

        /// <summary>
        /// Length must equal the marshaled size of the struct; a zero lpSecurityDescriptor means
        /// default security.
        /// </summary>
        internal struct SECURITY_ATTRIBUTES
        {
            public int Length;
            public IntPtr lpSecurityDescriptor;
            public bool bInheritHandle;
        }

        /// <summary>
        /// Implicit numbering gives 0 to 3, which matches the native enumeration, so an int cast
        /// yields the value that DuplicateToken and DuplicateTokenEx expect.
        /// </summary>
        internal enum SECURITY_IMPERSONATION_LEVEL
        {
            SecurityAnonymous,
            SecurityIdentification,
            SecurityImpersonation,
            SecurityDelegation
        }

        /// <summary>
        /// Field order and Unicode strings must match the native STARTUPINFOW layout, and cb must
        /// be set to Marshal.SizeOf before CreateProcessAsUser reads the struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct STARTUPINFO
        {
            public int cb;
            public String lpReserved;
            public String lpDesktop;
            public String lpTitle;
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

        internal const int SW_SHOWDEFAULT = 10;
        internal const int SW_SHOWNORMAL = 1;
        internal const int TOKEN_ALL_ACCESS = 0x1F01FF;

        /// <summary>
        /// TokenImpersonation becomes 2 by following TokenPrimary = 1, matching the native
        /// TOKEN_TYPE values.
        /// </summary>
        internal enum TOKEN_TYPE
        {
            TokenPrimary = 1,
            TokenImpersonation
        }

        /// <summary>
        /// Requests every access right the caller is permitted instead of a fixed set.
        /// </summary>
        internal enum ACCESS_MASK
        {
            MAXIMUM_ALLOWED = 0x02000000
        }

        internal enum STARTF
        {
            STARTF_USESHOWWINDOW = 0x00000001,
            STARTF_USEPOSITION = 0x00000004
        }

        internal enum ShowWindowCommands
        {
            Show = 5
        }

        internal enum ProcessCreationFlags : uint
        {
            CREATE_NEW_CONSOLE = 0x00000010
        }
    }

    /// <summary>
    /// Values are the native LOGON32_LOGON constants for LogonUser's dwLogonType.
    /// </summary>
    public enum LoginType
    {
        NetworkClearText = 8, // This logon type preserves the name and password in the authentication package, which allows the server to make connections to other network servers while impersonating the client.

        Interactive = 2, // A user logging on with this logon type must have the logon right; members of the Administrators, Backup Operators, Power Users, and Users groups have this right.

        Network = 3, // A service or program using this logon type must have the logon right; all users have this right.

        Batch = 4, // The batch logon type is intended for batch servers, where processes can be executed on behalf of a user without their direct intervention. 

        Service = 5, // A service using this logon type must be configured with a user account and password.

        Unlock = 7, // When a computer unlocks, this logon type is used. This logon type is intended for graphical user interface (GUI) applications that require credentials from a user before running.

        NewCredentials = 9, // This logon type is similar to LOGON32_LOGON_NETWORK_CLEARTEXT in that the logon information is then used to make outbound network connections. 
    }

    public enum PackageEngineMode
    {
        Interactive,
        Silent
    }

    public enum PackageExecutionType
    {
        Execute,
        Schedule
    }

    public enum PackageType
    {
        DeviceManagement,
        Install,
        Files,
        DMInstall
    }

    public enum ProfileBehaviour
    {
        DontLoad,
        Load
    }
}
