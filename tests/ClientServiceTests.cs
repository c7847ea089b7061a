/*
 * Starts the client service inside the test process by invoking its non-public OnStart and OnStop
 * handlers through reflection, then calls it over HTTP through the generated client with the same
 * request a package agent sends. Each test first resets the machine with
 * WebSvcClientTests.NewMachine. Where a management server is needed, it starts one with
 * StartServer and waits for the lines that server logs before taking the next step. Readiness
 * handlers run at once through subclasses of the service's timers. Every test that starts the
 * service stops it in a finally block, so the endpoint does not outlive the test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using Microsoft.Win32;
using RENTADEX.Configuration;
using RENTADEX.Utility;
using Rentadex.PackageAgent.NextGenDMClientService;
using Xunit;

namespace DeviceManagement.Tests
{
    /// <summary>
    /// The client service (008) as mono-service runs it, started and stopped in this process with the
    /// settings of tests/App.config (its endpoint: the service entry there), called through the
    /// generated client as the package agent calls it, against the management-server stand-in.
    /// </summary>
    public class ClientServiceTests
    {
        /// <summary>
        /// Must match the endpoint the service hosts; every client here is built with this address,
        /// so after OnStop calls to it fail.
        /// </summary>
        private const string Address = "http://localhost:18501/NextGenDMClientService";
        /// <summary>
        /// One request reused by every call, so the session, the announcements and the job lookups
        /// all come from the same package-agent caller.
        /// </summary>
        internal static readonly SubscribedClientRequest Agent = new SubscribedClientRequest
        {
            ProcessID = "4711", eSubClientType = enumSubClientType._eDMPackAgent, CurrentVersionDetails = "1.2"
        };

        /// <summary>
        /// GetMethod returns null for a misspelled handler, so the Invoke that follows throws
        /// NullReferenceException; an exception thrown inside the handler arrives wrapped in
        /// TargetInvocationException.
        /// </summary>
        internal static void Run(NextGenDMClientSvc.NextGen_ClientService service, string handler, params object[] args)
        {
            typeof(NextGenDMClientSvc.NextGen_ClientService).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, args);
        }

        /// <summary>
        /// Takes the binding settings from the named configuration entry but overrides its address
        /// with Address.
        /// </summary>
        private static ClientServiceSubscriptionClient Client() => new ClientServiceSubscriptionClient("BasicHttpBinding_IClientServiceSubscription", Address);

        /// <summary>
        /// True when any normal (not error) message queued for Agent has a line that contains text
        /// as a substring.
        /// </summary>
        private static bool Announced(ClientServiceSubscriptionClient client, string text) =>
            client.clientSvcData(Agent).Any(m => m._messageType == _RemoteEventMessage.RMsgNormal && m._Messages.Any(l => l.Contains(text)));

        [Fact]
        public void TheServiceChecksInAtItsStartAndServesTheAgentItsPackagesUntilItStops()
        {
            // The server offers these packages as job 1 and job 2, in this order, as the waits
            // below show.
            WebSvcClientTests.NewMachine("First.pak", "Second.pak");
            using (var server = WebSvcClientTests.StartServer(WebSvcClientTests.Packages))
            {
                var service = new NextGenDMClientSvc.NextGen_ClientService();
                // The string[] is wrapped in object[] on purpose: a bare string[] would bind as
                // the params array itself, giving zero arguments and a parameter count mismatch.
                Run(service, "OnStart", new object[] { new string[0] });
                // Cleared once the test stops the service itself, so the finally block does not
                // stop it a second time.
                var started = true;
                try
                {
                    // The check-in at the start registers the machine and downloads the first package offered.
                    server.WaitForLine("Offered job 1 (First.pak)");
                    var node = WebSvcClientTests.NodeId;
                    server.WaitForLine("Status of job 1 from node " + node + ": _eDownloadComplete 100%");
                    var client = Client();
                    client.openSession(Agent);
                    GeneralFileParams job = null;
                    // Polls for up to 30 seconds until Status is true; job keeps the last
                    // response, and the rest of the test reuses it.
                    Assert.True(SpinWait.SpinUntil(() => (job = client.isUpdateAvailable(Agent)).Status, TimeSpan.FromSeconds(30)));
                    // Comparing arrays puts all four fields into one assertion, so a failure shows
                    // every value together.
                    Assert.Equal(new object[] { "1", "First.pak", enumSubClientCmds._eUnPack, enumJobExecutionStatus._eNone },
                        new object[] { job.JobId, job.FileName, job.eSubClientCmds, job.eJobExecutionStatus });
                    Assert.True(File.Exists(job.FullPath), job.FullPath);

                    // The agent reports the run, the finished run goes to the server; its next check for updates
                    // finds the second package, which is downloaded and announced.
                    job.eJobExecutionStatus = enumJobExecutionStatus._eUnPackSuccess;
                    job.LogData = "package log";
                    // Only the second report, with its log, appears in the server line awaited
                    // below.
                    Assert.True(client.packageStatus(job));
                    job.eJobExecutionStatus = enumJobExecutionStatus._eExecuteSuccess;
                    job.LogData = "node log";
                    Assert.True(client.packageStatus(job));
                    server.WaitForLine("Status of job 1 from node " + node + ": _eDownloadComplete 100%, _eExecuteSuccess, , log: node log");
                    var response = client.checkForUpdates(Agent);
                    Assert.Equal(new object[] { true, "2", enumJobLocalClientStatus._eUpdate_AvailOnServer },
                        new object[] { response.Status, response.JobId, response.eJobLocalClientStatus });
                    server.WaitForLine("Status of job 2 from node " + node + ": _eDownloadComplete 100%");
                    // The expected text has two spaces after "JobID =", and the substring match
                    // needs them.
                    Assert.True(Announced(client, "New Update is available for download, JobID =  2 and Package Name = Second.pak"));
                    Assert.True(SpinWait.SpinUntil(() => client.isUpdateAvailable(Agent).JobId == "2", TimeSpan.FromSeconds(30)));

                    // A package run again (a scheduled run) makes its job active again.
                    client.UpdateJobStatusComplete(job.FullPath, "1", true);
                    // Running the package again sends job 1's status back to the server as _eNone.
                    server.WaitForLine("Status of job 1 from node " + node + ": _eDownloadComplete 100%, _eNone");
                    job = client.isUpdateAvailable(Agent);
                    Assert.Equal(new object[] { true, "1", enumJobExecutionStatus._eNone }, new object[] { job.Status, job.JobId, job.eJobExecutionStatus });
                    Assert.True(client.clientSvcDataClear(Agent));
                    Assert.Empty(client.clientSvcData(Agent));
                    Assert.True(client.closeSession(Agent));

                    Run(service, "OnStop");
                    started = false;
                    // A new client fails here because the endpoint closed with OnStop.
                    Assert.ThrowsAny<CommunicationException>(() => Client().helloWorld());
                }
                finally
                {
                    if (started)
                        Run(service, "OnStop");
                }
            }
        }

        /// <summary>The service's readiness timers, fired at once rather than after their delays.</summary>
        private sealed class ReadinessTimer : NextGenDMClientSvc.ReadinessCheckTimer
        {
            /// <summary>
            /// Calls the protected handler directly with a null state, skipping the timer's delay.
            /// </summary>
            public void Fire() => ReadinessCheckTimerHandler(null);
        }

        private sealed class PopupTimer : NextGenDMClientSvc.ReadinessShowPopupTimer
        {
            public void Fire() => ReadinessCheckPopupTimerHandler(null);
        }

        [Fact]
        public void TheReadinessCheckStartsTheClientWithTheInstallersPakAndThenTheHtaPage()
        {
            WebSvcClientTests.NewMachine();
            // The two Windows tools of the settings: scripts that record how they were started, in a folder
            // that the signed-in user may write.
            var bin = Path.GetDirectoryName(AppSettingsBase.ReadinessCheckClientApplicationName);
            var started = Path.Combine(bin, "started.txt");
            Directory.CreateDirectory(bin);
            foreach (var tool in new[] { AppSettingsBase.ReadinessCheckClientApplicationName, AppSettingsBase.HtaApplicationName })
                File.WriteAllText(tool, "#!/bin/sh\necho \"$0 $*\" >> " + started + "\n");
            // The folder and both scripts are opened to everyone, so the scripts can be run and
            // the signed-in user can append to started.txt.
            System.Diagnostics.Process.Start("chmod", "777 " + bin + " " + AppSettingsBase.ReadinessCheckClientApplicationName + " " + AppSettingsBase.HtaApplicationName).WaitForExit();
            using (WebSvcClientTests.StartServer(null))
            {
                new NextGenDMClientWebSvc.WebSvcClassHelper().ScanNow(true);
                // As the installer stores the PAK: waiting to be validated.
                RegistryHelper.SetValue(AppSettingsBase.ReadinessCheckRegistry + @"\PAK", "ABCD-1234", RegistryValueKind.String);
                // Status "0" marks the PAK as not yet validated, so the readiness check sends it
                // to the client.
                RegistryHelper.SetValue(AppSettingsBase.ReadinessCheckRegistry + @"\PAK_status", "0", RegistryValueKind.String);

                // The silent check looks up its way to the readiness server: as a signed-in user (see StartServer).
                using (new ProxyUtilityTests.SignedInUser())
                {
                    // Fired inside the signed-in user scope, because the check looks up its way to
                    // the readiness server as that user.
                    new ReadinessTimer().Fire();
                }
                // The command line the readiness client must be started with: the PAK from the
                // registry, passed as the ActivationCode value.
                var client = AppSettingsBase.ReadinessCheckClientApplicationName + " /rcval 3f2504e0-4f89-11d3-9a0c-0305e82c3301 /name ActivationCode /value ABCD-1234";
                Assert.True(SpinWait.SpinUntil(() => File.Exists(started) && File.ReadAllText(started).Contains(client), TimeSpan.FromSeconds(10)));
                // The popup handler is fired only once the client has started, and it then opens
                // the page with the HTA tool.
                new PopupTimer().Fire();
                var hta = AppSettingsBase.HtaApplicationName + " " + AppSettingsBase.ReadinessCheckApplicationName;
                Assert.True(SpinWait.SpinUntil(() => File.ReadAllText(started).Contains(hta), TimeSpan.FromSeconds(10)));
            }
        }

        [Fact]
        public void WhenTheManagementServerCantBeReachedTheAgentIsToldThatNoUpdateIsThere()
        {
            WebSvcClientTests.NewMachine();
            // No server is started in this test, so the check-in for this asset fails to reach
            // one.
            RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + @"\OEAssetGUID", "0c1f2a3b-4d5e-4f60-8172-839405a6b7c8", RegistryValueKind.String);
            var service = new NextGenDMClientSvc.NextGen_ClientService();
            Run(service, "OnStart", new object[] { new string[0] });
            try
            {
                var client = Client();
                client.openSession(Agent);
                var response = client.checkForUpdates(Agent);
                // When the server cannot be reached, the answer is no update, with an empty job
                // id.
                Assert.Equal(new object[] { false, "", enumJobLocalClientStatus._eNoUpdate },
                    new object[] { response.Status, response.JobId, response.eJobLocalClientStatus });
                Assert.True(Announced(client, "Error while processing information from the server."));
                var job = client.isUpdateAvailable(Agent);
                Assert.Equal(new object[] { false, "", enumSubClientCmds._eNone }, new object[] { job.Status, job.JobId, job.eSubClientCmds });
                // Nothing was downloaded, so the public download folder was never created.
                Assert.False(Directory.Exists(AppSettingsBase.PublicDownloadLocation));
            }
            finally
            {
                Run(service, "OnStop");
            }
        }
    }
}
