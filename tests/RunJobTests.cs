using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using ObtaTo;
using RENTADEX.Logging;
using RENTADEX.Utility;
using Rentadex.PackageAgent.NextGenDMClientService;
using Xunit;

namespace DeviceManagement.Tests
{
    /// <summary>ObtaTo's "Execute Package" form, with the folders and the service endpoint of tests/App.config.</summary>
    public class RunJobTests : IDisposable
    {
        private const string Root = "/tmp/DeviceManagementTests.Client";
        private const string AssetGuid = "5f0c6f1e-0b4e-4c3a-9d55-3a1f2f7d0c11";
        private static readonly string Archive = Root + "/ArchiveFiles/";
        private static readonly string Download = Path.Combine(Root, "PublicDownload");

        /// <summary>The local service (008) as RunJob's client sees it: records the jobs it is told to run again.</summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
        private sealed class LocalService : IClientServiceSubscription
        {
            public readonly List<string> Completed = new List<string>();

            public void UpdateJobStatusComplete(string fileName, string jobId, bool reActivateJob) => Completed.Add(fileName + "|" + jobId + "|" + reActivateJob);
            public Task UpdateJobStatusCompleteAsync(string fileName, string jobId, bool reActivateJob) => throw new NotSupportedException();
            public string helloWorld() => throw new NotSupportedException();
            public Task<string> helloWorldAsync() => throw new NotSupportedException();
            public GeneralFileParams isUpdateAvailable(SubscribedClientRequest r) => throw new NotSupportedException();
            public Task<GeneralFileParams> isUpdateAvailableAsync(SubscribedClientRequest r) => throw new NotSupportedException();
            public SubscribedClientResponse checkForUpdates(SubscribedClientRequest r) => throw new NotSupportedException();
            public Task<SubscribedClientResponse> checkForUpdatesAsync(SubscribedClientRequest r) => throw new NotSupportedException();
            public bool executeSetupPackage(GeneralFileParams p) => throw new NotSupportedException();
            public Task<bool> executeSetupPackageAsync(GeneralFileParams p) => throw new NotSupportedException();
            public string createSession() => throw new NotSupportedException();
            public Task<string> createSessionAsync() => throw new NotSupportedException();
            public string openSession(SubscribedClientRequest r) => throw new NotSupportedException();
            public Task<string> openSessionAsync(SubscribedClientRequest r) => throw new NotSupportedException();
            public bool closeSession(SubscribedClientRequest r) => throw new NotSupportedException();
            public Task<bool> closeSessionAsync(SubscribedClientRequest r) => throw new NotSupportedException();
            public bool packageStatus(GeneralFileParams p) => throw new NotSupportedException();
            public Task<bool> packageStatusAsync(GeneralFileParams p) => throw new NotSupportedException();
            public UploadDataResponse uploadPackage(UploadDataRequest r) => throw new NotSupportedException();
            public Task<UploadDataResponse> uploadPackageAsync(UploadDataRequest r) => throw new NotSupportedException();
            public _RemoteDataObject[] clientSvcData(SubscribedClientRequest r) => throw new NotSupportedException();
            public Task<_RemoteDataObject[]> clientSvcDataAsync(SubscribedClientRequest r) => throw new NotSupportedException();
            public bool clientSvcDataClear(SubscribedClientRequest r) => throw new NotSupportedException();
            public Task<bool> clientSvcDataClearAsync(SubscribedClientRequest r) => throw new NotSupportedException();
            public UploadDataResponse updateClientData(UploadDataRequest r) => throw new NotSupportedException();
            public Task<UploadDataResponse> updateClientDataAsync(UploadDataRequest r) => throw new NotSupportedException();
            public SubscribedClientResponse resetVersions(SubscribedClientRequest r) => throw new NotSupportedException();
            public Task<SubscribedClientResponse> resetVersionsAsync(SubscribedClientRequest r) => throw new NotSupportedException();
            public string GetProgramItemInfo(Guid g, string name) => throw new NotSupportedException();
            public Task<string> GetProgramItemInfoAsync(Guid g, string name) => throw new NotSupportedException();
            public void LaunchProcess(string fileName, string args) => throw new NotSupportedException();
            public Task LaunchProcessAsync(string fileName, string args) => throw new NotSupportedException();
            public bool TestConnection() => throw new NotSupportedException();
            public Task<bool> TestConnectionAsync() => throw new NotSupportedException();
        }

        /// <summary>
        /// Two packages archived by the service (7001 this machine's, with its status in the job list; 7002
        /// not in the list), a folder without a package, and a job of another machine for 7002.
        /// </summary>
        public RunJobTests()
        {
            Dispose();
            foreach (var job in new[] { "7001/First.pak", "7002/Second.pak", "7003/readme.txt" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Archive, job)));
                File.WriteAllText(Path.Combine(Archive, job), "package");
            }
            Directory.CreateDirectory(Download);
            // As 007's DmClientFileWrapper writes it.
            File.WriteAllText(Path.Combine(Root, "ClientList.jobs"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><DownloadedJobs>" +
                "<DownloadJob><ActiveJob>False</ActiveJob><oeassetid>" + AssetGuid + "</oeassetid><jobid>7001</jobid><filename>First.pak</filename><jobexecutionstatus>_eExecuteSuccess</jobexecutionstatus></DownloadJob>" +
                "<DownloadJob><ActiveJob>False</ActiveJob><oeassetid>00000000-0000-0000-0000-000000000009</oeassetid><jobid>7002</jobid><filename>Second.pak</filename><jobexecutionstatus>_eExecuteFailed</jobexecutionstatus></DownloadJob>" +
                "</DownloadedJobs>");
            RegistryHelper.SetValue(@"HKEY_CURRENT_USER\Software\DeviceManagementTests\ObtaTo\OEAssetGUID", AssetGuid, RegistryValueKind.String);
        }

        public void Dispose()
        {
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
        }

        private static DataGridView Grid(RunJob form) => (DataGridView)form.Controls["dgJobs"];

        private static string[] Listed(RunJob form) =>
            Grid(form).Rows.Cast<DataGridViewRow>().Select(r => r.DataBoundItem as Job).Where(j => j != null)
                .OrderBy(j => j.Jobid).Select(j => j.Jobid + " " + j.Filename + " " + j.Jobexecutionstatus).ToArray();

        /// <summary>Selects the package's row and presses the run button, as a user does.</summary>
        private static void Run(RunJob form, string jobId)
        {
            var grid = Grid(form);
            grid.ClearSelection();
            grid.Rows.Cast<DataGridViewRow>().Single(r => (r.DataBoundItem as Job)?.Jobid == jobId).Selected = true;
            ((Button)form.Controls["btnRunJob"]).PerformClick();
        }

        [Fact]
        public void RecentJobsAreListedAndTheRunButtonHandsThePackageBackToTheService()
        {
            var service = new LocalService();
            var host = new ServiceHost(service);
            host.AddServiceEndpoint(typeof(IClientServiceSubscription), new BasicHttpBinding(), "http://localhost:18601/NextGenDMClientService");
            host.Open();
            try
            {
                using (var form = new RunJob())
                {
                    form.Show();
                    Assert.Equal(new[] { "7001 First.pak _eExecuteSuccess", "7002 Second.pak " }, Listed(form));

                    Run(form, "7001");

                    Assert.True(File.Exists(Path.Combine(Download, "7001", "First.pak")));
                    Assert.False(Directory.Exists(Path.Combine(Archive, "7001")));
                    Assert.Equal(new[] { Archive + "\\First.pak|7001|True" }, service.Completed);
                    Assert.Equal(new[] { "7002 Second.pak " }, Listed(form));
                }
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void WhenTheServiceIsNotReachableThePackageIsMovedBackAndTheErrorLogged()
        {
            // Mono writes the event log to files in this folder.
            var eventLog = Path.Combine(Root, "EventLog");
            var cachedLog = typeof(EventLogger).GetField("_log", BindingFlags.NonPublic | BindingFlags.Static);
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLog);
            cachedLog.SetValue(null, null);
            try
            {
                using (var form = new RunJob())
                {
                    form.Show();
                    Run(form, "7002");

                    Assert.True(File.Exists(Path.Combine(Archive, "7002", "Second.pak")));
                    Assert.False(Directory.Exists(Path.Combine(Download, "7002")));
                    Assert.Equal(new[] { "7001 First.pak _eExecuteSuccess", "7002 Second.pak " }, Listed(form));
                }
                Assert.Contains(Directory.GetFiles(eventLog, "*.log", SearchOption.AllDirectories),
                    f => File.ReadAllText(f).Contains("Error while updating status") && File.ReadAllText(f).Contains("EndpointNotFoundException"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
                cachedLog.SetValue(null, null);
            }
        }
    }
}
