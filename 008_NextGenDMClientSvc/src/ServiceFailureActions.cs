/*
 * Win32 SERVICE_FAILURE_ACTIONS layout, where lpsaActions points to 'actions' consecutive ScAction
 * records in unmanaged memory.
 */
using System;
using System.Runtime.InteropServices;

namespace NextGenDMClientSvc
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct ServiceFailureActions
    {
        /// <summary>
        /// Seconds without failures after which the failure count resets to zero.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint resetPeriod;
        [MarshalAs(UnmanagedType.LPStr)]
        public String rebootMsg;
        [MarshalAs(UnmanagedType.LPStr)]
        public String command;
        [MarshalAs(UnmanagedType.U4)]
        public uint actions;
        public IntPtr lpsaActions;
    }
}
