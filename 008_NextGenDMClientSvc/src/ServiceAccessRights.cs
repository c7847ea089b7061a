/*
 * Access mask bits requested when opening a handle to an individual service.
 */
using System;

namespace NextGenDMClientSvc
{
    [Flags]
    internal enum ServiceAccessRights
    {
        ServiceQueryConfig = 0x1,
        ServiceChangeConfig = 0x2,
        ServiceQueryStatus = 0x4,
        ServiceEnumerateDependents = 0x8,
        ServiceStart = 0x10,
        ServiceStop = 0x20,
        ServicePauseContinue = 0x40,
        ServiceInterrogate = 0x80,
        ServiceUserDefinedControl = 0x100,
        /// <summary>
        /// Combines the standard rights 0xF0000 with every service-specific bit above, giving
        /// 0xF01FF.
        /// </summary>
        ServiceAllAccess = 0xF0000 | ServiceQueryConfig | ServiceChangeConfig | ServiceQueryStatus | ServiceEnumerateDependents | ServiceStart | ServiceStop | ServicePauseContinue | ServiceInterrogate | ServiceUserDefinedControl
    }

}
