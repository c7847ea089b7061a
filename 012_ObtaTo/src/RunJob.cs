/*
 * Lists package folders made in the archive folder during the last seven days, each with the first
 * .pak file found in it, and shows the execution status the client jobs XML file records for that
 * folder. The constructor builds four grid columns mapped to Job properties, and loading the form
 * fills the grid. The run button moves the selected folder from the archive to the public download
 * folder and reports completion through the service client. If that report throws, it moves the
 * folder back, then reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;
using System.Xml.Linq;
using RENTADEX.Logging;
using RENTADEX.Utility;
using RENTADEX.Windows.Forms;
using ObtaTo.Classes;
using Rentadex.PackageAgent.NextGenDMClientService;
using System.IO;

namespace ObtaTo
{
    public partial class RunJob : RENTADEX.Windows.Forms.Form
    {
        /// <summary>
        /// Cached service client; read it through CsClient so that a closed or faulted channel is
        /// replaced before use.
        /// </summary>
        private ClientServiceSubscriptionClient csClient;
        public sealed override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        /// <summary>
        /// Reuses the cached client in the Created, Opening or Opened state and builds a new one
        /// otherwise. If the constructor throws, the error is logged and null is returned, so a
        /// caller's member access then throws inside the caller's own catch.
        /// </summary>
        public ClientServiceSubscriptionClient CsClient
        {
            get
            {
                try
                {
                    if (csClient == null || csClient.State == CommunicationState.Closed ||
                        csClient.State == CommunicationState.Closing ||
                        csClient.State == CommunicationState.Faulted)
                    {
                        csClient = new ClientServiceSubscriptionClient();
                    }
                }
                catch (Exception exception)
                {
                    EventLogger.WriteEvent_Error(exception);
                    csClient = null;
                }
                return csClient;
            }
            set
            {
                csClient = value;
            }
        }

        public RunJob()
        {
            InitializeComponent();
            Text = ApplicationController.GetTranslation("ID_ExecutePackage");
            btnRunJob.Text = ApplicationController.GetTranslation("ID_ExecutePackage");
            // Columns are added here, before Load runs BindGrid, so the first binding already
            // finds them.
            CreateGrid();
        }

        private void CreateGrid()
        {
            try
            {
                // With this off, binding a List<Job> shows only the four columns below, not one
                // column for every public Job property. Each DataPropertyName must match a Job
                // property name exactly.
                dgJobs.AutoGenerateColumns = false;
                var colj = new DataGridViewTextBoxColumn();
                colj.DataPropertyName = "Jobid";
                colj.HeaderText = ApplicationController.GetTranslation("ID_JobID");
                colj.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                var coli = new DataGridViewTextBoxColumn();
                coli.DataPropertyName = "Filename";
                coli.HeaderText = ApplicationController.GetTranslation("ID_FileName");
                coli.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                var colt = new DataGridViewTextBoxColumn();
                colt.DataPropertyName = "Executiontime";
                colt.HeaderText = ApplicationController.GetTranslation("ID_ExecutionTime");
                colt.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                var cole = new DataGridViewTextBoxColumn();
                cole.DataPropertyName = "Jobexecutionstatus";
                cole.HeaderText = ApplicationController.GetTranslation("ID_JobStatus");
                cole.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

                // The order of these adds sets the left-to-right column order.
                dgJobs.Columns.Add(colj);
                dgJobs.Columns.Add(coli);
                dgJobs.Columns.Add(colt);
                dgJobs.Columns.Add(cole);
            }
            catch (Exception exception)
            {
                // A failure is only logged; the form still opens with whatever columns were added
                // before it.
                EventLogger.WriteEvent_Error(exception);
            }
        }

        private void RunJob_Load(object sender, EventArgs e)
        {
            BindGrid();
        }

        /// <summary>The archive folder that the list is read from and the run button moves out of.</summary>
        private static string ArchiveLocation => !string.IsNullOrEmpty(AppSettings.ArchieveLocation) ? AppSettings.ArchieveLocation : @"C:\SPXDSClient\ArchiveFiles";

        /// <summary>
        /// Rebuilds the whole list from disk on each call and replaces the grid's data source, so
        /// it is also used to refresh the grid after a run.
        /// </summary>
        private void BindGrid()
        {
            try
            {
                // With no setting the GUID is empty, so only jobs whose oeassetid element is empty
                // can match below.
                var oeAssetGuid = !string.IsNullOrEmpty(AppSettings.OEAssetGUID) ? RegistryHelper.GetValue(AppSettings.OEAssetGUID).ToString() : "";
                XElement jobXml = null;
                var jobs = new List<Job>();
                var clientListJob = !string.IsNullOrEmpty(AppSettings.ClientListJob) ? AppSettings.ClientListJob : @"C:\SPXDSClient\Data\ClientList.jobs";

                var archiveFiles = new DirectoryInfo(ArchiveLocation);
                // A missing file is not fatal: folders are still listed, just with an empty
                // status.
                if (File.Exists(clientListJob))
                {
                    jobXml = XElement.Load(clientListJob);
                }
                else
                {
                    EventLogger.WriteEvent_Warning("ClientList.jobs file not exists");
                }

                // Keeps folders created within seven days of now, in local time; one created eight
                // days ago is left out.
                foreach (var packageDir in archiveFiles.GetDirectories().Where(x => DateTime.Now.Subtract(x.CreationTime) <= new TimeSpan(7, 0, 0, 0)))
                {
                    try
                    {
                        var packageFile = packageDir.GetFiles("*.pak");
                        // A folder with no .pak file is skipped.
                        if (packageFile.Length == 0)
                            continue;

                        var job = new Job
                        {
                            Jobid = packageDir.Name,
                            Filename = packageFile[0].Name,
                            Executiontime = packageDir.CreationTime,
                        };

                        if (jobXml != null)
                        {
                            // Picks DownloadJob elements whose jobid equals the folder name and
                            // whose oeassetid is present and either empty or equal to this
                            // machine's GUID. An element without an oeassetid child never matches.
                            var tempDown = jobXml.Elements("DownloadJob")
                                .Select(p => new { p, xjobid = p.Element("jobid") })
                                .Where(a => a.xjobid != null && a.xjobid.Value == packageDir.Name)
                                .Select(e => new { pp = e.p, xassetid = e.p.Element("oeassetid") })
                                .Where(e => e.xassetid != null && (string.IsNullOrEmpty(e.xassetid.Value) || e.xassetid.Value == oeAssetGuid))
                                .Select(e => e.pp);
                            // Two matching elements make SingleOrDefault throw; the catch below
                            // logs it and that folder is left out of the list.
                            var matchingJob = tempDown.SingleOrDefault();
                            if (matchingJob != null)
                            {
                                var xStatus = matchingJob.Element("jobexecutionstatus");
                                if (xStatus != null)
                                {
                                    job.Jobexecutionstatus = xStatus.Value;
                                }
                            }
                        }

                        jobs.Add(job);
                    }
                    catch (Exception exception)
                    {
                        // One bad folder is logged and skipped without stopping the rest.
                        EventLogger.WriteEvent_Error("Error while creating job : " + packageDir.Name, exception);
                    }
                }
                dgJobs.DataSource = jobs;
            }
            catch (Exception exception)
            {
                EventLogger.WriteEvent_Error("Error while binding grid", exception);
            }
        }

        private void BtnRunJobClick(object sender, EventArgs e)
        {
            try
            {
                // MultiSelect is off in the designer, so at most one row can be selected.
                if (dgJobs.SelectedRows.Count == 0)
                {
                    MessageBox.Show(ApplicationController.GetTranslation("ID_SelectRow"));
                }
                else
                {
                    var job = dgJobs.SelectedRows[0].DataBoundItem as Job;
                    if (job != null)
                    {
                        // If the destination folder already exists, the move throws to the outer
                        // catch, which shows the error message, and nothing is moved.
                        Directory.Move(Path.Combine(ArchiveLocation, job.Jobid), Path.Combine(AppSettings.PublicDownloadLocation, job.Jobid));

                        try
                        {
                            CsClient.UpdateJobStatusComplete(AppSettings.PublicDownloadLocation + "\\" + job.Jobid + "\\" + job.Filename, job.Jobid, true);
                        }
                        catch (Exception exception)
                        {
                            EventLogger.WriteEvent_Error("Error while updating status", exception);
                            // Moves the folder back so the job stays in the archive list and can
                            // be run again. If this move fails too, the outer catch reports it.
                            Directory.Move(Path.Combine(AppSettings.PublicDownloadLocation, job.Jobid), Path.Combine(ArchiveLocation, job.Jobid));
                        }

                        // A folder that stayed in the download location is no longer in the
                        // archive, so it drops out of the reloaded list.
                        BindGrid();
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(ApplicationController.GetTranslation("ID_JobError"));
                EventLogger.WriteEvent_Error("Error while running the job", exception);
            }
        }
    }
}
