using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using LANNEVAN.ProxyUtility;
using Microsoft.Win32;
using NextGenDMClientWebSvc;
using RENTADEX.Configuration;
using RENTADEX.Utility;
using Xunit;

namespace DeviceManagement.Tests
{
    /// <summary>
    /// The check-in of the web-service client (007), as the service makes it, against the
    /// management-server stand-in: the settings are the tests' App.config, the machine's ids are in
    /// the registry key that RegistryRootLM names.
    /// </summary>
    public class WebSvcClientTests
    {
        private const string Root = "/tmp/DeviceManagementTests.Client";
        internal static readonly string Packages = Path.Combine(Root, "Packages");
        private static readonly byte[] Package = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7)).ToArray();

        /// <summary>
        /// A machine with its program id and no node id yet (not registered), no jobs, and the
        /// packages given for the server to offer.
        /// </summary>
        internal static void NewMachine(params string[] packages)
        {
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
            Directory.CreateDirectory(Packages);
            foreach (var package in packages)
                File.WriteAllBytes(Path.Combine(Packages, package), Package);
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\DeviceManagementTests\WebSvc", false);
            RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + @"\OEProgramGUID", "3f2504e0-4f89-11d3-9a0c-0305e82c3301", RegistryValueKind.String);
            RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + @"\HttpSSLEnabled", "False", RegistryValueKind.String);
        }

        /// <summary>
        /// The stand-in at the address that the settings give, offering the packages of the folder
        /// (if any), after the way to it is looked up as a signed-in user: run as root, Mono takes
        /// the SYSTEM account's way, which impersonates through Windows-only calls. The lookup keeps
        /// its answer for the host, and the client's own lookups, run as root (the registry
        /// emulation's files are root's), reuse it.
        /// </summary>
        internal static InstallerHostTests.HostProcess StartServer(string packageFolder)
        {
            var server = new InstallerHostTests.HostProcess(typeof(ManagementServer.Program), WebSvcConfigHelper.GetRentadexDmProfileUrl() + " " + packageFolder);
            using (new ProxyUtilityTests.SignedInUser())
            {
                Assert.True(ProxyUtility.GetProxy(WebSvcBindingHelper.GetCommandUrl, ProxyUtility.CallFlag.CallNever, true).Success);
            }
            return server;
        }

        internal static string NodeId => RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + @"\OEAssetGUID")?.ToString();

        internal static DownloadedJob[] StoredJobs => DmClientFileWrapper.LoadActiveJobs(AppSettingsBase.DataLocation + @"\ClientList.jobs").ToArray();

        private static bool WaitForJob(WebSvcClassHelper client)
        {
            return SpinWait.SpinUntil(() => { lock (client.DownloadedJobs) return client.DownloadedJobs.Count > 0; }, TimeSpan.FromSeconds(60));
        }

        [Fact]
        public void CheckInDownloadsTheOfferedPackageAndRecordsTheJobWhichARestartTakesUp()
        {
            NewMachine("Tools.pak");
            using (var server = StartServer(Packages))
            {
                var client = new WebSvcClassHelper();
                Assert.True(client.ScanNow(true));
                Assert.NotNull(NodeId);

                // The download runs in the background; the job is recorded once it is in place.
                Assert.True(WaitForJob(client));
                var job = StoredJobs.Single();
                Assert.Equal(new object[] { "1", "Tools.pak", true, enumJobStatus._eDownloadComplete, enumJobExecutionStatus._eNone, enumSubClientType._eDMPackAgent },
                    new object[] { job.JobId, job.FileName, job.ActiveJob, job.JobStatusCmds, job.JobExecutionStatus, job.SubClientTypeSrc });
                Assert.Equal(Package, File.ReadAllBytes(Path.Combine(AppSettingsBase.PublicDownloadLocation, "1", "Tools.pak")));
                server.WaitForLine("Status of job 1 from node " + NodeId + ": _eDownloadComplete 100%");

                // After a restart the stored job is taken up: with no package agent here it is
                // reported failed to the server, archived and made inactive.
                var restarted = new WebSvcClassHelper();
                server.WaitForLine("Status of job 1 from node " + NodeId + ": _eDownloadComplete 100%, _eExecuteFailed, , log: Error: Package Agent was not found");
                job = restarted.DownloadedJobs.Single();
                Assert.Equal(new object[] { "1", false, enumJobExecutionStatus._eExecuteFailed }, new object[] { job.JobId, job.ActiveJob, job.JobExecutionStatus });
                Assert.False(StoredJobs.Single().ActiveJob);
                Assert.False(File.Exists(Path.Combine(AppSettingsBase.PublicDownloadLocation, "1", "Tools.pak")));
                Assert.Equal(Package, File.ReadAllBytes(Path.Combine(AppSettingsBase.ArchieveLocation, "1", "Tools.pak")));
            }
        }

        /// <summary>
        /// The server test of the configuration app, with a proxy given: its requests go through that proxy with its
        /// credentials. (Mono sends requests to loopback past any proxy, so the proxy is looked at for another host.)
        /// </summary>
        [Fact]
        public void ServerTestIsSetToGoThroughTheGivenProxy()
        {
            IWebProxy systemProxy = WebRequest.DefaultWebProxy;
            try
            {
                var proxy = new Uri("http://127.0.0.1:18399/");
                WebSvcConfigHelper.TestRentadexDmServer("http://localhost:18398/GeneralWCFService.svc/ws", 1, true, "proxyuser", "secret", true, proxy);
                Assert.Equal(proxy, WebRequest.DefaultWebProxy.GetProxy(new Uri("http://managementserver.example/GeneralWCFService.svc/ws")));
                Assert.Equal("proxyuser", ((NetworkCredential)WebRequest.DefaultWebProxy.Credentials).UserName);
            }
            finally
            {
                WebRequest.DefaultWebProxy = systemProxy;
            }
        }

        [Fact]
        public void TheWebDownloadIsTakenForOneDownloadWhenTheSettingAsksForIt()
        {
            NewMachine("Tools.pak");
            RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + @"\WSCheck", "True", RegistryValueKind.String);
            using (var server = StartServer(Packages))
            {
                var client = new WebSvcClassHelper();
                Assert.True(client.ScanNow(true));
                Assert.False(WebSvcConfigHelper.DownloadViaWebClient);

                // Fetched in chunks, each reported to the server.
                server.WaitForLine("_eDownloading 43%, _eNone, Web download of Tools.pak: 128 KB of 293 KB");
                server.WaitForLine("Status of job 1 from node " + NodeId + ": _eDownloadComplete 100%");
                Assert.True(WaitForJob(client));
                Assert.Equal("1", StoredJobs.Single().JobId);
                Assert.Equal(Package, File.ReadAllBytes(Path.Combine(AppSettingsBase.PublicDownloadLocation, "1", "Tools.pak")));
            }
        }

        [Fact]
        public void NothingIsRecordedWhenTheOfferedPackageCantBeFetchedOrNoUpdateIsOffered()
        {
            NewMachine("Gone.pak");
            using (var server = StartServer(Packages))
            {
                File.Delete(Path.Combine(Packages, "Gone.pak"));
                var client = new WebSvcClassHelper();
                Assert.False(client.ScanNow(true));
                server.WaitForLine("HEAD /packages/Gone.pak: 404");
                Assert.Empty(client.DownloadedJobs);
                Assert.False(Directory.Exists(Path.Combine(AppSettingsBase.PublicDownloadLocation, "1")));
            }

            // A server with nothing to offer: the registered machine checks in, and its (empty)
            // job list is saved.
            using (var server = StartServer(null))
            {
                var client = new WebSvcClassHelper();
                Assert.False(client.ScanNow(true));
                server.WaitForLine("Check-in of node " + NodeId);
                Assert.Empty(client.DownloadedJobs);
                Assert.Empty(StoredJobs);
                Assert.True(File.Exists(AppSettingsBase.DataLocation + @"\ClientList.jobs"));
            }
        }
    }
}
