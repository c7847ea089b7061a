/*
 * Defines the Win32 SC_ACTION record, which pairs one failure-recovery action with its wait.
 */
using System;
using System.Runtime.InteropServices;

namespace NextGenDMClientSvc
{
    internal enum ScActionType : uint
    {
        ScActionNone = 0x00000000,
        ScActionRestart = 0x00000001,
        ScActionReboot = 0x00000002,
        ScActionRunCommand = 0x00000003
    }


    [StructLayout(LayoutKind.Sequential)]
    internal struct ScAction
    {
        [MarshalAs(UnmanagedType.U4)]
        public ScActionType Type;
        /// <summary>
        /// Milliseconds the service controller waits before taking the action.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 Delay;
    }
}
