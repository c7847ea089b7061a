using System;
using System.Globalization;
using System.Runtime.Remoting;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading;
using NextGenDMClientWebSvc;
using NextGenDMRemotingClass;
using RENTADEX.Configuration;
using RENTADEX.Logging;
using RENTADEX.Utility;

namespace NextGenDMClientSvc
{
    /// <summary>
    /// The Windows service: hosts the local service (endpoint from the program's configuration),
    /// goes through the job list and checks in with the management server every
    /// ServiceRunFrequencyInMinutes, the check-in once CheckInInterval minutes (registry) have
    /// passed since the last one, and starts the readiness check. The remoting hub carries the
    /// client's messages to the local service's subscribers, and to remoting clients when
    /// CommunicateViaRemoting is set.
    /// </summary>
    public class NextGen_ClientService : ServiceBase
    {
        private WebSvcClassHelper webSvcClassHelper;
        private MainRemotingObject hub;
        private ServiceHost serviceHost;
        private ReadinessCheckTimer readinessCheckTimer;
        private Timer checkInTimer;

        public NextGen_ClientService()
        {
            ServiceName = "RENTADEX DSWinWebService";
        }

        protected override void OnStart(string[] args)
        {
            webSvcClassHelper = new WebSvcClassHelper();
            hub = new MainRemotingObject();
            RemoteMessageMediator.Hub = hub;
            if (AppSettingsBase.CommunicateViaRemoting)
            {
                // Channels from the program's configuration (system.runtime.remoting).
                RemotingConfiguration.Configure(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, false);
                RemotingServices.Marshal(hub, "MainRemotingObject");
            }

            serviceHost = new ServiceHost(new ClientServiceSubscription(webSvcClassHelper, hub));
            serviceHost.Open();

            readinessCheckTimer = new ReadinessCheckTimer();
            readinessCheckTimer.Start();
            int minutes;
            int.TryParse(AppSettingsBase.ServiceRunFrequencyInMinutes, out minutes);
            checkInTimer = new Timer(CheckIn, null, TimeSpan.Zero, TimeSpan.FromMinutes(minutes));
        }

        protected override void OnStop()
        {
            checkInTimer.Dispose();
            readinessCheckTimer.Stop();
            serviceHost.Close();
            if (AppSettingsBase.CommunicateViaRemoting)
                RemotingServices.Disconnect(hub);
            RemoteMessageMediator.Hub = null;
        }

        private void CheckIn(object state)
        {
            try
            {
                webSvcClassHelper.CleanupJobs();
                if (IsCheckInDue())
                    webSvcClassHelper.ScanNow(true);
            }
            catch (Exception ex)
            {
                EventLogger.WriteEvent_Error(ex);
            }
        }

        /// <summary>
        /// Due when no check-in is recorded (SchedLastRun) or CheckInInterval minutes have passed.
        /// </summary>
        private static bool IsCheckInDue()
        {
            DateTime lastRun;
            double interval;
            var value = RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + @"\SchedLastRun");
            return value == null
                   || !DateTime.TryParse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out lastRun)
                   || !double.TryParse(WebSvcConfigHelper.CheckInInterval, NumberStyles.Any, CultureInfo.InvariantCulture, out interval)
                   || DateTime.Now - lastRun >= TimeSpan.FromMinutes(interval);
        }
    }
}
