/*
 * Once the service process installer commits, this installer changes the newly installed service.
 * RunInstaller(true) lets the .NET installation tools find it. The Committed handler first calls
 * WMI's Win32_Service.Change to set DesktopInteract to true. It then asks ServiceControlManager
 * whether restart-on-failure is already configured and sets it only if not. Any exception is
 * logged and not rethrown, so it never leaves the handler.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;

using System.Management;
using System.ServiceProcess;

using Microsoft.Win32;

using RENTADEX.Logging;

namespace NextGenDMClientSvc
{
    [RunInstaller(true)]
    public partial class ClientSvcInstaller : Installer
    {
        public ClientSvcInstaller()
        {
            // InitializeComponent creates both installers and subscribes
            // ServiceProcessInstaller1Committed to Committed; without this call the handler never
            // runs.
            InitializeComponent();
        }
        void ServiceProcessInstaller1Committed(object sender, InstallEventArgs e)
        {
            try
            {
                ConnectionOptions options = new ConnectionOptions();
                options.Impersonation = ImpersonationLevel.Impersonate;
                ManagementScope scope = new ManagementScope("root\\CIMV2", options);
                scope.Connect();
                ManagementObject ob =
                new ManagementObject("Win32_Service.Name='" + this.serviceInstaller1.ServiceName + "'");
                ManagementBaseObject args = ob.GetMethodParameters("Change");
                {
                    args["DesktopInteract"] = true;
                }
                ob.InvokeMethod("Change", args, null);

                ServiceControlManager manager = new ServiceControlManager();
                if (!manager.HasRestartOnFailure(serviceInstaller1.ServiceName))
                {
                    manager.SetRestartOnFailure(serviceInstaller1.ServiceName);
                }
            }
            catch (Exception exp)
            {
                EventLogger.WriteEvent_Error(exp);
            }
        }
    }
}
