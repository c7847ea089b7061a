/*
 * Wraps the service control manager calls that read and write a named service's failure actions.
 * Each public method goes through WithService, which opens the manager and the service with only
 * the access needed, runs the work on the service handle and closes both handles.
 * HasRestartOnFailure copies the failure-actions structure into unmanaged memory and walks its
 * action array. SetRestartOnFailure writes a list with one restart action. API failures are thrown
 * as Win32Exception.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace NextGenDMClientSvc
{
    /// <summary>
    /// Reads and sets a service's failure actions through the service control manager.
    /// </summary>
    public class ServiceControlManager
    {
        /// <summary>
        /// Restart one minute after a failure; the failure count is reset after a day.
        /// </summary>
        private const uint RestartDelay = 60000;
        /// <summary>
        /// In seconds, 86400 = 24 × 60 × 60, while RestartDelay is in milliseconds, 60000 = 60 s,
        /// as the two Win32 structures expect.
        /// </summary>
        private const uint ResetPeriod = 86400;

        /// <summary>
        /// True when one of the service's failure actions is a restart.
        /// </summary>
        public bool HasRestartOnFailure(string serviceName)
        {
            return WithService(serviceName, ServiceAccessRights.ServiceQueryConfig, service =>
            {
                int needed;
                // This first call, with a zero-size buffer, only learns the size needed; its
                // failure is expected and its result ignored.
                NativeMethods.QueryServiceConfig2(service, ServiceConfig2InfoLevel.ServiceConfigFailureActions, IntPtr.Zero, 0, out needed);
                IntPtr buffer = Marshal.AllocHGlobal(needed);
                try
                {
                    if (NativeMethods.QueryServiceConfig2(service, ServiceConfig2InfoLevel.ServiceConfigFailureActions, buffer, needed, out needed) == 0)
                        throw new Win32Exception();
                    var failureActions = (ServiceFailureActions)Marshal.PtrToStructure(buffer, typeof(ServiceFailureActions));
                    // lpsaActions points into the same buffer, so every action must be read before
                    // the buffer is freed.
                    for (var i = 0; i < failureActions.actions; i++)
                    {
                        // Each element sits at the array start plus i times the size of ScAction,
                        // so the second is one element size past the first.
                        var action = (ScAction)Marshal.PtrToStructure(failureActions.lpsaActions + i * Marshal.SizeOf(typeof(ScAction)), typeof(ScAction));
                        if (action.Type == ScActionType.ScActionRestart)
                            return true;
                    }
                    return false;
                }
                finally
                {
                    // Freed on the early return and on an exception too.
                    Marshal.FreeHGlobal(buffer);
                }
            });
        }

        /// <summary>
        /// Makes the service control manager restart the service when it fails.
        /// </summary>
        public void SetRestartOnFailure(string serviceName)
        {
            // Setting a restart action needs the right to start the service as well.
            WithService(serviceName, ServiceAccessRights.ServiceChangeConfig | ServiceAccessRights.ServiceStart, service =>
            {
                // Both structures go into unmanaged memory because the call takes a pointer and
                // the outer structure itself points to the action array.
                IntPtr actions = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ScAction)));
                IntPtr info = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ServiceFailureActions)));
                try
                {
                    Marshal.StructureToPtr(new ScAction { Type = ScActionType.ScActionRestart, Delay = RestartDelay }, actions, false);
                    // The service's earlier action list is replaced by this single restart.
                    Marshal.StructureToPtr(new ServiceFailureActions { resetPeriod = ResetPeriod, actions = 1, lpsaActions = actions }, info, false);
                    if (NativeMethods.ChangeServiceConfig2(service, ServiceConfig2InfoLevel.ServiceConfigFailureActions, info) == 0)
                        throw new Win32Exception();
                    // The value only satisfies the Func signature; SetRestartOnFailure discards
                    // it.
                    return true;
                }
                finally
                {
                    Marshal.FreeHGlobal(info);
                    Marshal.FreeHGlobal(actions);
                }
            });
        }

        /// <summary>
        /// The manager is opened with connect rights only, and both handles are closed in reverse
        /// order even when the action throws.
        /// </summary>
        private static bool WithService(string serviceName, ServiceAccessRights access, Func<IntPtr, bool> action)
        {
            IntPtr manager = NativeMethods.OpenSCManager(null, null, ServiceControlAccessRights.ScManagerConnect);
            if (manager == IntPtr.Zero)
                throw new Win32Exception();
            try
            {
                IntPtr service = NativeMethods.OpenService(manager, serviceName, access);
                if (service == IntPtr.Zero)
                    throw new Win32Exception();
                try
                {
                    return action(service);
                }
                finally
                {
                    NativeMethods.CloseServiceHandle(service);
                }
            }
            finally
            {
                NativeMethods.CloseServiceHandle(manager);
            }
        }
    }
}
