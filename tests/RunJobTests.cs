/*
 * Tests RunJob's grid of archived packages and its run button against the client service's
 * folders, job list and registry value. The first test starts the service with a stub web server
 * and lets the service archive a package after a reported install. It then checks that running the
 * package from the grid makes the service offer the job again. The second test builds the archive
 * and job list by hand with no service running. It checks that a failed run leaves the package
 * archived and writes the error to the event log. Both tests share the fixed /tmp root and the
 * static EventLogger state.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using ObtaTo;
using RENTADEX.Configuration;
using RENTADEX.Logging;
using RENTADEX.Utility;
using Rentadex.PackageAgent.NextGenDMClientService;
using Xunit;

namespace DeviceManagement.Tests
{
    /// <summary>
    /// ObtaTo's "Execute Package" form, with the folders and the service endpoint of tests/App.config: the
    /// client service (008) that ClientServiceTests start, whose folders and registry key ObtaTo reads.
    /// </summary>
    public class RunJobTests
    {
        private const string Root = "/tmp/DeviceManagementTests.Client";
        private const string AssetGuid = "5f0c6f1e-0b4e-4c3a-9d55-3a1f2f7d0c11";
        /// <summary>
        /// Ends with "/" but is still joined with Path.Combine, which works with or without it.
        /// </summary>
        private static readonly string Archive = Root + "/ArchiveFiles/";
        private static readonly string Download = Path.Combine(Root, "PublicDownload");

        /// <summary>
        /// Two packages archived as the service leaves them (7001 this machine's, with its status in the job
        /// list; 7002 not in the list), a folder without a package, and a job of another machine for 7002.
        /// </summary>
        private static void ArchivedByHand()
        {
            WebSvcClientTests.NewMachine();
            // Each entry is a job folder and file. 7003 holds no package, and the grid is expected
            // to leave it out.
            foreach (var job in new[] { "7001/First.pak", "7002/Second.pak", "7003/readme.txt" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Archive, job)));
                File.WriteAllText(Path.Combine(Archive, job), "package");
            }
            Directory.CreateDirectory(Download);
            // As 007's DmClientFileWrapper writes it.
            Directory.CreateDirectory(AppSettingsBase.DataLocation);
            // The 7001 entry carries this machine's asset id and a status. The 7002 entry belongs
            // to another asset, so the grid shows 7002 with an empty status, as "7002 Second.pak
            // ".
            File.WriteAllText(Path.Combine(AppSettingsBase.DataLocation, "ClientList.jobs"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><DownloadedJobs>" +
                "<DownloadJob><ActiveJob>False</ActiveJob><oeassetid>" + AssetGuid + "</oeassetid><jobid>7001</jobid><filename>First.pak</filename><jobexecutionstatus>_eExecuteSuccess</jobexecutionstatus></DownloadJob>" +
                "<DownloadJob><ActiveJob>False</ActiveJob><oeassetid>00000000-0000-0000-0000-000000000009</oeassetid><jobid>7002</jobid><filename>Second.pak</filename><jobexecutionstatus>_eExecuteFailed</jobexecutionstatus></DownloadJob>" +
                "</DownloadedJobs>");
            // Gives the machine the asset id that the 7001 job-list entry carries.
            RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + @"\OEAssetGUID", AssetGuid, RegistryValueKind.String);
        }

        private static DataGridView Grid(RunJob form) => (DataGridView)form.Controls["dgJobs"];

        /// <summary>
        /// Only rows bound to a Job count. Rows are ordered by Jobid as strings, and an empty
        /// status leaves a trailing space.
        /// </summary>
        private static string[] Listed(RunJob form) =>
            Grid(form).Rows.Cast<DataGridViewRow>().Select(r => r.DataBoundItem as Job).Where(j => j != null)
                .OrderBy(j => j.Jobid).Select(j => j.Jobid + " " + j.Filename + " " + j.Jobexecutionstatus).ToArray();

        /// <summary>Selects the package's row and presses the run button, as a user does.</summary>
        private static void Run(RunJob form, string jobId)
        {
            var grid = Grid(form);
            // Clearing first leaves exactly one selected row. Single throws if the id is listed
            // twice or not at all.
            grid.ClearSelection();
            grid.Rows.Cast<DataGridViewRow>().Single(r => (r.DataBoundItem as Job)?.Jobid == jobId).Selected = true;
            ((Button)form.Controls["btnRunJob"]).PerformClick();
        }

        [Fact]
        public void APackageTheServiceInstalledIsArchivedListedAndOfferedAgainByTheRunButton()
        {
            WebSvcClientTests.NewMachine("First.pak");
            using (var server = WebSvcClientTests.StartServer(WebSvcClientTests.Packages))
            {
                var service = new NextGenDMClientSvc.NextGen_ClientService();
                // Starts the service with an empty argument array. The finally block stops it even
                // if an assertion fails.
                ClientServiceTests.Run(service, "OnStart", new object[] { new string[0] });
                try
                {
                    server.WaitForLine("Offered job 1 (First.pak)");
                    server.WaitForLine("Status of job 1 from node " + WebSvcClientTests.NodeId + ": _eDownloadComplete 100%");
                    var client = new ClientServiceSubscriptionClient();
                    GeneralFileParams job = null;
                    // Polls isUpdateAvailable for up to 30 seconds until it reports an update. The
                    // lambda stores the last reply in job for the steps below.
                    Assert.True(SpinWait.SpinUntil(() => (job = client.isUpdateAvailable(ClientServiceTests.Agent)).Status, TimeSpan.FromSeconds(30)));

                    // The agent reports an installer package's success: the server gets it, the job is closed
                    // and its package archived in the job's folder.
                    job.eJobExecutionStatus = enumJobExecutionStatus._eInstallerSuccess;
                    job.LogData = "installer log";
                    Assert.True(client.packageStatus(job));
                    server.WaitForLine("Status of job 1 from node " + WebSvcClientTests.NodeId + ": _eDownloadComplete 100%, _eInstallerSuccess, , log: installer log");
                    // With the job closed, the service no longer has an update to offer.
                    Assert.False(client.isUpdateAvailable(ClientServiceTests.Agent).Status);
                    Assert.True(File.Exists(Path.Combine(Archive, "1", "First.pak")));

                    using (var form = new RunJob())
                    {
                        form.Show();
                        Assert.Equal(new[] { "1 First.pak _eInstallerSuccess" }, Listed(form));

                        Run(form, "1");

                        // Running the package takes it out of the archive, so the grid is empty
                        // afterwards.
                        Assert.Empty(Listed(form));
                    }
                    job = client.isUpdateAvailable(ClientServiceTests.Agent);
                    // The service offers job 1 again with a reset status, and its file exists at
                    // the path it reports.
                    Assert.Equal(new object[] { true, "1", enumJobExecutionStatus._eNone }, new object[] { job.Status, job.JobId, job.eJobExecutionStatus });
                    Assert.True(File.Exists(job.FullPath), job.FullPath);
                }
                finally
                {
                    ClientServiceTests.Run(service, "OnStop");
                }
            }
        }

        [Fact]
        public void WhenTheServiceIsNotReachableThePackageIsMovedBackAndTheErrorLogged()
        {
            // No service is started, so the form's status update cannot reach an endpoint.
            ArchivedByHand();
            // Mono writes the event log to files in this folder.
            var eventLog = Path.Combine(Root, "EventLog");
            // EventLogger keeps its log in the static _log field. Clearing it after setting the
            // variable makes the next log call honour the test folder.
            var cachedLog = typeof(EventLogger).GetField("_log", BindingFlags.NonPublic | BindingFlags.Static);
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLog);
            cachedLog.SetValue(null, null);
            try
            {
                using (var form = new RunJob())
                {
                    form.Show();
                    Assert.Equal(new[] { "7001 First.pak _eExecuteSuccess", "7002 Second.pak " }, Listed(form));
                    Run(form, "7002");

                    Assert.True(File.Exists(Path.Combine(Archive, "7002", "Second.pak")));
                    // The copy made for running is removed from PublicDownload, and the package
                    // stays in the archive.
                    Assert.False(Directory.Exists(Path.Combine(Download, "7002")));
                    Assert.Equal(new[] { "7001 First.pak _eExecuteSuccess", "7002 Second.pak " }, Listed(form));
                }
                Assert.Contains(Directory.GetFiles(eventLog, "*.log", SearchOption.AllDirectories),
                    f => File.ReadAllText(f).Contains("Error while updating status") && File.ReadAllText(f).Contains("EndpointNotFoundException"));
            }
            finally
            {
                // Restores the variable and clears the cached log again, so later tests do not
                // write into this folder.
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
                cachedLog.SetValue(null, null);
            }
        }
    }
}
