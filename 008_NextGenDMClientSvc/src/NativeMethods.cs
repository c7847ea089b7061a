/*
 * P/Invoke declarations for the Win32 service control manager API in advapi32.dll. They open the
 * manager and a service, query and change a service's extended configuration, and close the
 * handles. The private constructor prevents instances. SetLastError lets callers read the Win32
 * error through Marshal.GetLastWin32Error after a zero or IntPtr.Zero result.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace NextGenDMClientSvc
{
    internal class NativeMethods
    {
        private NativeMethods()
        {
        }

        // Methods
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern IntPtr OpenSCManager(
            string machineName,
            string databaseName,
            ServiceControlAccessRights desiredAccess
        );

        /// <summary>
        /// Each handle returned by OpenSCManager or OpenService must be passed here once it is no
        /// longer needed.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int CloseServiceHandle(
            IntPtr hScObject
        );

        /// <summary>
        /// CharSet.Auto binds to the wide-character export on NT-based Windows; OpenSCManager above
        /// uses default marshalling.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr OpenService(
            IntPtr hScManager,
            string serviceName,
            ServiceAccessRights desiredAccess
        );


        /// <summary>
        /// Returns zero on failure; pcbBytesNeeded reports how many bytes the information level
        /// needs when cbBufSize is too small.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int QueryServiceConfig2(
            IntPtr hService,
            ServiceConfig2InfoLevel dwInfoLevel,
            IntPtr lpBuffer,
            int cbBufSize,
            out int pcbBytesNeeded
        );

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ChangeServiceConfig2(
            IntPtr hService,
            ServiceConfig2InfoLevel dwInfoLevel,
            IntPtr lpInfo
        );

    }

}
