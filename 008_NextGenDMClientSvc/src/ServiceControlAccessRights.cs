/*
 * Access mask bits for a connection to the service control manager, not to a single service.
 */
using System;

namespace NextGenDMClientSvc
{
    [Flags]
    internal enum ServiceControlAccessRights
    {
        ScManagerConnect = 0x0001,
        ScManagerCreateService = 0x0002,
        ScManagerEnumerateService = 0x0004,
        ScManagerLock = 0x0008,
        ScManagerQueryLockStatus = 0x0010,
        ScManagerModifyBootConfig = 0x0020,
        /// <summary>
        /// Adds the standard rights 0xF0000 to all six manager bits, giving 0xF003F.
        /// </summary>
        ScManagerAllAccess = 0xF0000 | ScManagerConnect | ScManagerCreateService | ScManagerEnumerateService | ScManagerLock | ScManagerModifyBootConfig | ScManagerQueryLockStatus

    }
}
