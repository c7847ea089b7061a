using System;
using System.Runtime.InteropServices;

namespace RENTADEX.Utility
{
    /// <summary>
    /// Field order and types mirror the native SERVICE_FAILURE_ACTIONS layout passed to
    /// ChangeServiceConfig2; reordering or retyping a field shifts every later offset.
    /// </summary>
    internal struct ServiceFailureActions
    {
        [MarshalAs(UnmanagedType.U4)]
        public uint resetPeriod;
        /// <summary>
        /// Marshalled as ANSI strings, so this layout suits the ANSI variant of the native call.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string rebootMsg;
        [MarshalAs(UnmanagedType.LPStr)]
        public string command;
        [MarshalAs(UnmanagedType.U4)]
        public uint actions;
        /// <summary>
        /// Points to unmanaged memory holding an array of recovery action entries whose length must
        /// equal actions; the caller allocates and frees it.
        /// </summary>
        public IntPtr lpsaActions;
    }

    [FlagsAttribute]
    enum ServiceControlAccessRights : int
    {
        /// <summary>
        /// 1     Specify this access right to connect to the service control manager and enumerate installed services.
        /// </summary>
        ScManagerConnect = 0x00001,
        /// <summary>
        /// 2     Specify this access right to call the CreateService function to create a service object and add it to the database.
        /// </summary>
        ScManagerCreateService = 0x00002,
        /// <summary>
        /// 4     This access right relates to a legacy client function and is deprecated for security reasons.
        /// </summary>
        ScManagerEnumerateService = 0x00004,
        /// <summary>
        /// 8     Specify this access right to call the LockServiceDatabase function to acquire a lock on the database.
        /// </summary>
        ScManagerLock = 0x00008,
        /// <summary>
        /// 16    Specify this access right to call the QueryServiceLockStatus function to retrieve the lock status information for the database.
        /// </summary>
        ScManagerQueryLockStatus = 0x00010,
        /// <summary>
        /// 32    Specify this access right to call the NotifyBootConfigStatus function.
        /// </summary>
        ScManagerModifyBootConfig = 0x00020,
        /// <summary>
        /// 983103    Includes STANDARD_RIGHTS_REQUIRED, in addition to all access rights in this table.
        /// </summary>
        ScManagerAllAccess = 0xF0000 | ScManagerConnect | ScManagerCreateService |
                      ScManagerEnumerateService | ScManagerLock | ScManagerQueryLockStatus | ScManagerModifyBootConfig,
    }
}
