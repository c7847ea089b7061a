/*
 * Runs file transfers through the Windows Background Intelligent Transfer Service (BITS) for the
 * download manager. It creates download, test and upload jobs, follows their state, and turns that
 * state into progress, completion and failure events on the shared DmDownloadEventArgs. Download
 * jobs get "LANTARIA_Download_" plus the job id as description and plus the file name as name, and
 * every lookup matches on those prefixed strings. StartDownload validates, then AysncWorkerDoWork
 * checks any matching job through UpdateBitsStatus and creates a new job only when that check
 * allows it. Job events then end in BitsComplete or BitsError, which both remove the job from the
 * static BitsJobList that all instances share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using LANNEVAN.Logger;
using LANNEVAN.ProxyUtility;
using BitsDownloadMgr.Interop;
using System.Configuration;
using RENTADEX.Logging;
using EventLogger = RENTADEX.Logging.EventLogger;
using RENTADEX.Configuration;
using NextGenDMClientWebSvc.BitsClasses;

namespace NextGenDMClientWebSvc
{
    public class BitsDownload : BaseDownloadManager
    {
        /// <summary>
        /// Table of jobs this process started or re-attached, keyed by BITS job id and shared by
        /// every instance; reads and writes of its entries here happen under a lock on the table
        /// itself.
        /// </summary>
        private static readonly DisposableDictionary<Guid, CopyJob> BitsJobList = new DisposableDictionary<Guid, CopyJob>();
        /// <summary>
        /// Count of transient-error states seen by this instance. Only BitsDownloadJobModification
        /// increases it and nothing in this class lowers it, so once it passes
        /// BitsTransientErrorCountLimit each later StartDownload on this instance fails at
        /// TransientErrorCountExceeded.
        /// </summary>
        private int bitsTransientErrorCount;
        /// <summary>
        /// Last percentage reported for the current job. Starting at -1 lets the first 0% reading
        /// pass the strictly-rising check in BitsDownloadJobModification; it is also the percent
        /// reported for a tolerated transient error.
        /// </summary>
        private int previousJobPercentComplete = -1;

        /// <summary>
        /// Looks in the BITS queue for a job with the prefixed id as description or the prefixed
        /// file name as name. A job found in error or transient error that can be cancelled is
        /// cancelled and reported as absent (false). Any other job found gives true, including an
        /// errored one that cannot be cancelled. Lookup failures are logged and give false.
        /// </summary>
        public static bool IsBitsJobExists(string jobId, string fileName = "")
        {
            try
            {
                LantariaSvcLog.LogInfo(fileName != null ? $"Checking JobId {jobId}, file name {fileName} in BITS queue" : $"Checking JobId {jobId}, in BITS queue");

                // These prefixes mirror the description and name that AysncWorkerDoWork gives
                // download jobs, so only jobs created that way can match.
                jobId = "LANTARIA_Download_" + jobId;
                fileName = "LANTARIA_Download_" + fileName;
                var job = BitsUtility.CopyManager.GetJobs().FirstOrDefault(x => x != null && (x.Description == jobId || x.DisplayName == fileName));

                if (job != null)
                {
                    LantariaSvcLog.LogError($"JobId {jobId}, file name {fileName} available in BITS queue");
                    if (job.State == BitsJobState.BitsJobStateTransientError || job.State == BitsJobState.BitsJobStateError)
                    {
                        if (job.CanCancel)
                        {
                            job.Cancel();
                            return false; ;
                        }

                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                LantariaSvcLog.LogError(e.ToString());
            }
            return false;
        }

        /// <summary>
        /// Runs a blocking trial download of one URL into destFolder and returns a message for the
        /// caller. After the job is resumed, its state is polled: an error cancels the job and
        /// returns the BITS error description; a transferred job is completed and reports success
        /// if the file is on disk; a timeout logs and returns "Download Started!".
        /// </summary>
        public static string TestBitsDownloadJob(string jobId, string urlFileName, string destFolder, BitsProxySettings bitsProxy, BitsCredentials bitsCreds)
        {
            string msg = string.Empty;

            try
            {
                LantariaSvcLog.LogInfo("Test BITS Download " + jobId + ", URL  " + urlFileName + ", Folder " + destFolder);

                var fJob = new FileCopyJobCreator()
                {                    
                    DestinationFolder = destFolder,
                    JobName = "LANTARIA_Test_Download_" + jobId,                    
                    JobDesc = "LANTARIA_Test_Download_" + urlFileName,
                    ProxySettings = bitsProxy,
                    Credentials = bitsCreds
                };

                // Clearing first leaves exactly this one URL in the job.
                fJob.FilesToCopy.Clear();
                fJob.FilesToCopy.Add(urlFileName);
                var copyJob = fJob.CreateJob(BitsUtility.CopyManager, BitsJobType.BitsJobTypeDownload, BitsJobPriority.BitsJobPriorityHigh);
                if (copyJob != null)
                {
                    // BITS jobs start suspended, so the Resume right after the job is added to the
                    // shared table is what begins the transfer.
                    lock (BitsJobList)
                    {
                        BitsJobList.Add(copyJob.Id, copyJob);
                        BitsJobList[copyJob.Id].Resume();
                    }
                    msg = "Download Started!";

                    // 300 rounds of 100 ms give a limit of about 30 seconds. States not named in
                    // the switch, such as queued or transferring, just keep the loop going.
                    for (int i = 0; i < 300; i++)
                    {
                        Thread.Sleep(100);

                        switch (copyJob.State)
                        {
                            case BitsJobState.BitsJobStateError:
                            case BitsJobState.BitsJobStateTransientError:

                                msg = copyJob.Error.Description;
                                LantariaSvcLog.LogError("BITS Test download Error " + copyJob.Error.Description);
                                lock (BitsJobList)
                                {
                                    BitsJobList[copyJob.Id].Cancel();
                                }
                                return msg;

                            case BitsJobState.BitsJobStateSuspended:
                                msg = "Suspended Job is Resumed!";
                                lock (BitsJobList)
                                {
                                    if (!BitsJobList[copyJob.Id].CanResume || BitsJobList[copyJob.Id].CanCancel)
                                    {
                                        BitsJobList[copyJob.Id].Cancel();
                                    }
                                    else
                                    {
                                        BitsJobList[copyJob.Id].Resume();
                                    }
                                }
                                break;

                            // Complete makes the transferred file available in destFolder. The
                            // success text is set only when that file is really present; otherwise
                            // msg still reads "Download Started!".
                            case BitsJobState.BitsJobStateTransferred:
                                //complete job
                                lock (BitsJobList)
                                {
                                    BitsJobList[copyJob.Id].Complete();
                                }

                                if (File.Exists(Path.Combine(destFolder, Path.GetFileName(urlFileName))))
                                {
                                    msg = "Finished downloading file! " + Path.GetFileName(urlFileName);
                                }

                                return msg;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LantariaSvcLog.LogError(e.ToString());
            }

            // Reached after a timeout or an exception, and logged at error level together with the
            // last message.
            LantariaSvcLog.LogError("Test BITS Download " + jobId + ", URL  " + urlFileName + ", Folder " + destFolder + ", Message " + msg);
            return msg;

        }

        /// <summary>
        /// Cancels a download by looking it up first in the BITS queue and then in the local table.
        /// Both paths go through BitsError without raising a failed event. The result is true
        /// whether or not a job was found, and false only when an exception escapes.
        /// </summary>
        public override bool CancelDownload(string jobId, string fileName)
        {

            try
            {
                LantariaSvcLog.LogInfo("Checking JobId " + jobId + ", file name " + fileName + " in BITS queue");

                jobId = "LANTARIA_Download_" + jobId;
                fileName = "LANTARIA_Download_" + fileName;

                var job = BitsUtility.CopyManager.GetJobs().FirstOrDefault(x => x != null && (x.Description == jobId || x.DisplayName == fileName));

                if (job != null)
                {
                    BitsError(job, "JobId " + jobId + ", file name " + fileName + " available in BITS queue, Canceling ");
                }

                LantariaSvcLog.LogInfo("Checking JobId " + jobId + ", file name " + fileName + " in BITS temp storage");
                jobId = "LANTARIA_Download_" + jobId;
                fileName = "LANTARIA_Download_" + fileName;
                lock (BitsJobList)
                {
                    var existingJobs = BitsJobList.FirstOrDefault(entry => entry.Value != null && (entry.Value.DisplayName == jobId || entry.Value.Description == fileName));
                    if (existingJobs.Value != null)
                    {
                        BitsError(job, "JobId " + jobId + ", file name " + fileName + " available in  BITS  temp storage, Canceling ");
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                LantariaSvcLog.LogError(e.ToString());
            }
            return false;
        }


        /// <summary>
        /// Starts a BITS upload of job.FullPath to the server's upload address and writes the
        /// outcome onto the caller's DownloadedJob through ref. The job is added to the table and
        /// resumed, but no event handlers are attached, so nothing in this class reports its
        /// progress. The result is true even when job creation failed (status _eUploadFailed); it
        /// is false only when building the address or the proxy settings throws.
        /// </summary>
        public bool CreateUploadJob(ref DownloadedJob job)
        {
            try
            {

                LantariaSvcLog.LogError("Create BITS Upload Job " + job.JobId + ", file name " + job.FullPath);
                var url = WebSvcConfigHelper.BuildRentadexDmUrl(WebSvcConfigHelper.RentadexDmPrimaryAddress, WebSvcConfigHelper.SslEnabled);
                // Only the bare file name is appended: a FullPath of C:\out\log.zip adds "log.zip"
                // after UploadUrl.
                url = url + AppSettingsBase.UploadUrl + Path.GetFileName(job.FullPath);
                Guid id = Guid.NewGuid();
                // The "B" format writes the GUID in braces; the same string goes into the job
                // description and, on success, into job.JobId.
                var sId = id.ToString("B");
                var fJob = new FileCopyJobCreator()
                {
                    DestinationFolder = url,
                    SrcFullFileName = job.FullPath,
                    JobDesc = "LANTARIA_Upload_" + sId,
                    JobName = "LANTARIA_Upload_" + job.FullPath,
                    ProxySettings = WebSvcConfigHelper.GenerateProxySettings(out var proxyData, WebSvcBindingHelper.GetCommandUrl, true),
                    Credentials = WebSvcConfigHelper.GenerateProxyCreds(WebSvcBindingHelper.GetCommandUrl)
                };


                try
                {
                    var copyJob = fJob.CreateJob(BitsUtility.CopyManager, BitsJobType.BitsJobTypeUpload, BitsJobPriority.BitsJobPriorityNormal);
                    if (copyJob != null)
                    {
                        lock (BitsJobList)
                        {
                            BitsJobList.Add(copyJob.Id, copyJob);
                            BitsJobList[copyJob.Id].Resume();

                        }
                        // The caller's JobId is replaced with the upload GUID, so later lookups
                        // use that id rather than the one passed in.
                        job.JobId = sId;
                        job.JobExecutionStatus = enumJobExecutionStatus._eUploadStarted;
                        job.ActiveJob = true;
                    }
                    else
                    {
                        job.JobExecutionStatus = enumJobExecutionStatus._eUploadFailed;
                        job.ActiveJob = false;
                    }

                }
                catch (Exception ex)
                {
                    LantariaSvcLog.LogError(ex.Message);
                    job.JobExecutionStatus = enumJobExecutionStatus._eUploadFailed;
                    job.ActiveJob = false;

                }


                return true;
            }


            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }

            return false;

        }

        /// <summary>
        /// Reports whether the BITS queue holds a download job whose description carries this id. A
        /// job in error or transient error is cancelled through BitsError without a failed event
        /// but still counts as existing (true). Exceptions give false.
        /// </summary>
        public override bool IsJobExists(string jobId)
        {

            try
            {
                LantariaSvcLog.LogInfo("Checking JobId " + jobId + ", in BITS queue");

                jobId = "LANTARIA_Download_" + jobId;
                var job = BitsUtility.CopyManager.GetJobs().FirstOrDefault(x => x != null && x.Description == jobId);

                if (job != null)
                {                    
                    LantariaSvcLog.LogInfo("JobId " + jobId + ", available in BITS queue");
                    if (job.State == BitsJobState.BitsJobStateTransientError || job.State == BitsJobState.BitsJobStateError)
                    {
                        BitsError(job, "JobId " + jobId + ", available in BITS queue, Canceling ");
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                LantariaSvcLog.LogError(e.ToString());
            }
            return false;
        }

        /// <summary>
        /// Counts the non LANTARIA download jobs in the BITS queue.
        /// Non LANTARIA jobs are those whose description does not start with "LANTARIA_Download_".
        /// </summary>
        public static int GetNumberOfNonLantariaJobs(out int numberOfNonLANTARIAJobsinErrorState, out int numberOfJobsinErrorState)
        {
            try
            {
                LantariaSvcLog.LogInfo("Checking Number of Non LANTARIA Jobs in BITS queue");

                var jobNamePrefix = "LANTARIA_Download_";

                // Only download-type jobs are read. The return value counts jobs without the
                // prefix in any state. The first out value counts those of them in either error
                // state, and the second counts every download job in either error state whatever
                // its prefix. Any exception leaves all three results at 0.
                var jobListFromBits = BitsUtility.CopyManager.GetJobs(BitsEnumJobType.BitsJobTypeDownload);

                var nonLantariaJobList = jobListFromBits.Where(job => (!(job.Description.StartsWith(jobNamePrefix)))).Select(job => new { job.Description });

                var nonLantariaJobListinErrorState = jobListFromBits.Where(job => (!(job.Description.StartsWith(jobNamePrefix)))
                    && (job.State == BitsJobState.BitsJobStateError || job.State == BitsJobState.BitsJobStateTransientError)).Select(job => new { job.DisplayName });

                var jobListinErrorState = jobListFromBits.Where(job => (job.State == BitsJobState.BitsJobStateError || job.State == BitsJobState.BitsJobStateTransientError)).Select(job => new { job.DisplayName });

                numberOfNonLANTARIAJobsinErrorState = nonLantariaJobListinErrorState.Count();

                numberOfJobsinErrorState = jobListinErrorState.Count();

                return (nonLantariaJobList.Count());

            }
            catch (Exception e)
            {
                LantariaSvcLog.LogError(e.ToString());
            }

            numberOfNonLANTARIAJobsinErrorState = 0;
            numberOfJobsinErrorState = 0;
            return 0;
        }


        /// <summary>
        /// Stores the args as the shared DmDownloadEventArgs, resets its progress fields, works out
        /// the file name, starts the BITS service and sets up the job. AysncWorkerDoWork runs
        /// synchronously here, so an exception it rethrows ends in the catch below and gives false.
        /// True only means setup finished, not that the transfer did.
        /// </summary>
        public override bool StartDownload(DownloadEventArgs downloadEventArgs)
        {
            try
            {
                LantariaSvcLog.LogInfo("BITS downloading started");

                DmDownloadEventArgs = downloadEventArgs;
                DmDownloadEventArgs.DownloadCompleted = false;
                DmDownloadEventArgs.DownloadType = DownloadType.BITS;

                // A true result from ValidateDownloadEventArgs stops the start here with false.
                if (ValidateDownloadEventArgs())
                {
                    return false;
                }

                // Once the instance counter has passed the limit, every start fails at this point
                // with a failed event.
                if (TransientErrorCountExceeded())
                {
                    RaiseFailedEvent("BITS Transient Error count more than limit");
                    return false;
                }

                DmDownloadEventArgs.Exception = null;
                DmDownloadEventArgs.DownloadCompleted = false;
                DmDownloadEventArgs.DownloadPercent = 0;
                DmDownloadEventArgs.DownloadTime = new TimeSpan();
                var fileName = string.IsNullOrEmpty(DmDownloadEventArgs.FileName)
                    ? Path.GetFileName(DmDownloadEventArgs.DownloadUrl)
                    : DmDownloadEventArgs.FileName;

                DmDownloadEventArgs.FileName = fileName;

                if (string.IsNullOrEmpty(fileName))
                {
                    RaiseFailedEvent("File name can't be empty");
                    return false;
                }

                WebSvcConfigHelper.StartBitsService();
                AysncWorkerDoWork();
            }
            catch (Exception e)
            {
                LantariaSvcLog.LogError(e.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes every .tmp file anywhere under PublicDownloadLocation, not only those of the
        /// current job. A file that cannot be deleted is logged and skipped so the rest are still
        /// tried.
        /// </summary>
        private static void ClearBitsTempFile()
        {
            LantariaSvcLog.LogInfo("Clear .tmp file");
            var d = new DirectoryInfo(AppSettingsBase.PublicDownloadLocation);
            var Files = d.GetFiles("*.tmp", SearchOption.AllDirectories);
            foreach (var file in Files)
            {
                try
                {
                    file.Delete();
                }
                catch (Exception e)
                {
                    LantariaSvcLog.LogError(e.ToString());
                }
            }
        }

        /// <summary>
        /// Prepares and starts the BITS job for DmDownloadEventArgs. IsBitsJobExistInSystem and
        /// IsBitsJobExistInQueue both return true when no matching job exists or the old one was
        /// disposed of. They return false when an existing job was re-attached or completed. Only
        /// when both give true are temp files cleared, jobs with the same description cancelled and
        /// a new high-priority job created.
        /// </summary>
        private void AysncWorkerDoWork()
        {
            // Delete any file that already exists with the same name
            var existingPathtoCheckForFile = Path.Combine(DmDownloadEventArgs.TargetFolder, DmDownloadEventArgs.FileName);
            try
            {
                // A failed delete is only logged and setup carries on.
                if (File.Exists(existingPathtoCheckForFile))
                {
                    LantariaSvcLog.LogWarning("file : " + existingPathtoCheckForFile + " already exists, deleting");
                    File.Delete(existingPathtoCheckForFile);
                }
            }
            catch (Exception e)
            {
                LantariaSvcLog.LogError(e.ToString());
            }

            // Restart the job if it already exists
            if (IsBitsJobExistInSystem(DmDownloadEventArgs.JobId.ToString(CultureInfo.InvariantCulture), DmDownloadEventArgs.FileName))
            {
                if (IsBitsJobExistInQueue(DmDownloadEventArgs.JobId.ToString(CultureInfo.InvariantCulture), DmDownloadEventArgs.FileName))
                {
                    try
                    {

                        ClearBitsTempFile();

                        var fcJob = new FileCopyJobCreator()
                        {                            
                            DestinationFolder = DmDownloadEventArgs.TargetFolder,
                            JobDesc = "LANTARIA_Download_" + DmDownloadEventArgs.JobId.ToString(CultureInfo.InvariantCulture),
                            JobName = "LANTARIA_Download_" + DmDownloadEventArgs.FileName,
                            ProxySettings = WebSvcConfigHelper.GenerateProxySettings(out var proxyData, DmDownloadEventArgs.DownloadUrl, true),
                            Credentials = WebSvcConfigHelper.GenerateProxyCreds(DmDownloadEventArgs.DownloadUrl)
                        };

                        // bool.TryParse ignores case, so "true" or "True" writes the proxy data,
                        // the first proxy (or empty when the list is empty), the proxy usage and
                        // the credential scheme and user name to the event log.
                        var proxyTesting = ConfigurationManager.AppSettings["ProxyTesting"];
                        if (!string.IsNullOrWhiteSpace(proxyTesting) && bool.TryParse(proxyTesting, out var debugging) && debugging)
                        {
                            var proxy = fcJob.ProxySettings.ProxyList.Length > 0
                                ? fcJob.ProxySettings.ProxyList[0]
                                : "";

                            EventLogger.WriteEvent_Information(
                                $"ProxyData: {proxyData.ToString()}, Proxy: {proxy}, Proxy usage: {fcJob.ProxySettings.ProxyUsage} JobName : {fcJob.JobName}, Cred.Schem: {fcJob.Credentials.AuthenticationScheme}, Cred.Name: {fcJob.Credentials.UserName}");
                        }

                        fcJob.FilesToCopy.Clear();
                        fcJob.FilesToCopy.Add(DmDownloadEventArgs.DownloadUrl);
                        LantariaSvcLog.LogInfo("URL " + DmDownloadEventArgs.DownloadUrl);

                        // Cancel the previous jobs
                        var foundJobs = BitsUtility.CopyManager.GetJobs().Where(job => job.Description == fcJob.JobDesc);
                        foreach (var foundJob in foundJobs)
                        {
                            foundJob.Cancel();
                        }
                        var copyJob = fcJob.CreateJob(BitsUtility.CopyManager, BitsJobType.BitsJobTypeDownload, BitsJobPriority.BitsJobPriorityHigh);
                        if (copyJob != null)
                        {
                            lock (BitsJobList)
                            {
                                // The Id check keeps the three handlers from being attached twice
                                // to the same job, which would double every event.
                                if (BitsJobList.All(x => x.Key != copyJob.Id))
                                {
                                    BitsJobList.Add(copyJob.Id, copyJob);
                                    BitsJobList[copyJob.Id].JobModification += BitsDownloadJobModification;
                                    BitsJobList[copyJob.Id].JobTransferred += BitsDownloadJobTransferred;
                                    BitsJobList[copyJob.Id].JobError += BitsDownloadJobError;

                                    // A direct call reports the starting state, such as queued,
                                    // before the first real event arrives; Resume then starts the
                                    // transfer.
                                    BitsDownloadJobModification(BitsJobList[copyJob.Id], null);
                                    BitsJobList[copyJob.Id].Resume();
                                }

                            }

                            // A job that already carries an error right after creation is
                            // cancelled, and a failed event marked for retry is raised.
                            if (copyJob.ErrorCount > 0)
                            {
                                // Cancel the job created
                                BitsError(copyJob, copyJob.Error.Description, true);
                            }

                        }
                        else
                        {
                            LantariaSvcLog.LogError("CreateJob Failed, copyJob is null");
                        }
                    }
                    catch (Exception ex)
                    {
                        LantariaSvcLog.LogError(ex.ToString());
                        // Rethrown so StartDownload lands in its catch and returns false.
                        throw;
                    }

                }
            }
        }

        /// <summary>
        /// Completes a transferred job and reports success. Complete runs under the base SyncLock
        /// and only if CanComplete. If it throws, BitsError cancels the job with a failed event and
        /// the method returns true without raising completion. Otherwise the job leaves the table,
        /// progress is set to 100 and the completed event is raised. This path returns false, which
        /// UpdateBitsStatus passes on as "no new job needed".
        /// </summary>
        private bool BitsComplete(CopyJob copyJob, string message)
        {
            try
            {
                LantariaSvcLog.LogInfo("BITS , Job " + copyJob.DisplayName + " , completed");
                try
                { 
                    try
                    {
                        lock (SyncLock)
                        {
                            if (copyJob.CanComplete) copyJob.Complete();
                        }
                    }
                    catch (Exception)
                    {
                        BitsError(copyJob, "Can't complete BITS , Job " + copyJob.DisplayName + " , Canceling", true);
                        return true;
                    }
                }
                catch(Exception ex)
                {
                    LantariaSvcLog.LogError(ex.Message);
                }

                lock (BitsJobList)
                {
                    // The entry is found by reference to the job object because its key is not at
                    // hand here.
                    var e = BitsJobList.SingleOrDefault(x => x.Value == copyJob);
                    if (BitsJobList.ContainsKey(e.Key))
                    {
                        BitsJobList.Remove(e.Key);
                    }

                }

                DmDownloadEventArgs.DownloadCompleted = true;
                DmDownloadEventArgs.DownloadPercent = 100;
                DmDownloadEventArgs.Message = message;
                RaiseOnDownloadCompleted(DmDownloadEventArgs);
            }
            catch (Exception e)
            {
                LantariaSvcLog.LogError(e.ToString());
            }

            return false;
        }

        /// <summary>
        /// Handle when a job in the list is in error.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The Event arguments.</param>
        private void BitsDownloadJobError(object sender, JobErrorEventArgs e)
        {
            CopyJob copyJob = sender as CopyJob;
            if (copyJob == null)
            {
                LantariaSvcLog.LogError("BITS , Job, Error event: No Job Information, copyJob is null");
                return;
            }

            // This path always raises the failed event: the job is cancelled, dropped from the
            // table and marked for retry.
            BitsError(copyJob, "BITS Error for Job : " + copyJob.DisplayName
                                               + " Error description : " + copyJob.Error.Description, true);
        }

        /// <summary>
        /// Turns state changes into progress events. Queued and connecting report 0%; acknowledged,
        /// cancelled and suspended are ignored; transient errors are counted against the limit; all
        /// other states recompute the percentage. AysncWorkerDoWork and event subscriptions both
        /// call it.
        /// </summary>
        private void BitsDownloadJobModification(object sender, EventArgs e)
        {
            CopyJob job = sender as CopyJob;
            if (job == null) return;

            LantariaSvcLog.LogInfo(string.Format("BITS , Job modification event: {0}", job.State));

            switch (job.State)
            {
                case BitsJobState.BitsJobStateQueued:
                    DmDownloadEventArgs.DownloadCompleted = false;
                    DmDownloadEventArgs.DownloadPercent = 0;
                    DmDownloadEventArgs.Message = "Queued BITS Download Job : " + job.DisplayName;
                    RaiseOnProgressChanged(DmDownloadEventArgs);
                    break;

                case BitsJobState.BitsJobStateConnecting:
                    DmDownloadEventArgs.DownloadCompleted = false;
                    DmDownloadEventArgs.DownloadPercent = 0;
                    DmDownloadEventArgs.Message = "Connecting BITS Download Job : " + job.DisplayName;
                    RaiseOnProgressChanged(DmDownloadEventArgs);

                    break;

                case BitsJobState.BitsJobStateAcknowledged:
                case BitsJobState.BitsJobStateCanceled:
                case BitsJobState.BitsJobStateSuspended:
                    //do nothing
                    break;

                case BitsJobState.BitsJobStateTransientError:
                    // Each transient-error event adds one. With a limit of 3, the fourth such
                    // event cancels the job with a failed event. Earlier ones report the last
                    // known percent, which is -1 if none has been reported yet.
                    bitsTransientErrorCount++;
                    LantariaSvcLog.LogInfo(string.Format("Checking BITS Transient Error count: {0}, Transient Error Count Limit: {1}", bitsTransientErrorCount, AppSettingsBase.BitsTransientErrorCountLimit));
                    if (bitsTransientErrorCount > AppSettingsBase.BitsTransientErrorCountLimit)
                    {
                        BitsError(job, "BITS Transient Error count more than limit, Job : " + job.DisplayName
                                                   + " Error description : " + job.Error.Description, true);
                    }
                    else
                    {
                        DmDownloadEventArgs.DownloadCompleted = false;
                        DmDownloadEventArgs.DownloadPercent = previousJobPercentComplete;
                        DmDownloadEventArgs.Message = "Transient Error on BITS Download Job : " + job.DisplayName;
                        RaiseOnProgressChanged(DmDownloadEventArgs);
                    }

                    break;

                default:
                    // recalc percent downloaded
                    int jobPercentComplete = (int)(((float)job.BytesTransferred / (float)job.BytesTotal) * 100);
                    if (jobPercentComplete == 0 && job.BytesTransferred == 0) jobPercentComplete = 0;
                    else if (jobPercentComplete == 0 && job.BytesTransferred > 0) jobPercentComplete = 1;
                    // Only values within 0..100 that rise above the last reported one get through,
                    // so repeated or falling readings raise no event.
                    if (jobPercentComplete >= 0 && jobPercentComplete <= 100 && previousJobPercentComplete < jobPercentComplete)
                    {
                        // A jump from 0 straight to 100 first raises a 100% progress event, so
                        // listeners see full progress before completion is handled.
                        if (jobPercentComplete == 100 && previousJobPercentComplete == 0)
                        {
                            DmDownloadEventArgs.DownloadCompleted = false;
                            DmDownloadEventArgs.DownloadPercent = jobPercentComplete;
                            DmDownloadEventArgs.Message = string.Format("Downloading Job : {0}, downloaded {1}%", job.DisplayName, jobPercentComplete); ;
                            RaiseOnProgressChanged(DmDownloadEventArgs);
                        }

                        previousJobPercentComplete = jobPercentComplete;

                        // DownloadCompleted is set before BitsComplete so that
                        // BitsDownloadJobTransferred, which checks the same flag, does not
                        // complete the job a second time.
                        if (jobPercentComplete == 100 && DmDownloadEventArgs.DownloadCompleted == false)
                        {
                            DmDownloadEventArgs.DownloadCompleted = true;
                            BitsComplete(job, "BITS download completed for Job : " + job.DisplayName);
                        }
                        else if (jobPercentComplete >= 0)
                        {
                            DmDownloadEventArgs.DownloadCompleted = false;
                            DmDownloadEventArgs.DownloadPercent = jobPercentComplete;
                            DmDownloadEventArgs.Message = string.Format("Downloading Job : {0}, downloaded {1}%", job.DisplayName, jobPercentComplete); 
                            RaiseOnProgressChanged(DmDownloadEventArgs);
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// Completion path for the transferred event. The DownloadCompleted flag makes it do
        /// nothing when the modification handler has already completed the job at 100%.
        /// </summary>
        private void BitsDownloadJobTransferred(object sender, EventArgs e)
        {
            if (DmDownloadEventArgs.DownloadCompleted == false)
            {
                DmDownloadEventArgs.DownloadCompleted = true;
                CopyJob copyJob = sender as CopyJob;
                if (copyJob == null)
                {
                    LantariaSvcLog.LogError("BitsDownload::BitsDownloadJobTransferred(): copyJob is null");
                    return;
                }
                BitsComplete(copyJob, "BITS download completed for Job : " + copyJob.DisplayName);
            }
        }

        /// <summary>
        /// Cancels a job and drops it from the local table. With throwError it also raises a failed
        /// event marked for retry. Cancel is first tried on the given object under SyncLock, then
        /// on the table's entry if that can still be cancelled; the entry is removed either way.
        /// All exceptions are logged here and none leave the method.
        /// </summary>
        private void BitsError(CopyJob copyJob, string errorMsg, bool throwError = false)
        {
            try
            {
                LantariaSvcLog.LogWarning("BITS , Job " + copyJob.DisplayName + " , Error " + errorMsg);
                try
                {
                    lock (SyncLock)
                    {
                        if (copyJob.CanCancel)
                        {
                            copyJob.Cancel();
                        }
                        else
                        {
                            LantariaSvcLog.LogWarning(string.Format("BITS , Job {0} , Could not cancel job, job state: {1}",
                                copyJob.DisplayName, copyJob.State));
                        }
                    }
                }
                catch (Exception e)
                {
                    LantariaSvcLog.LogError(e.ToString());
                }

                lock (BitsJobList)
                {
                    var e = BitsJobList.SingleOrDefault(x => x.Value == copyJob);
                    if (BitsJobList.ContainsKey(e.Key))
                    {
                        if (BitsJobList[e.Key].CanCancel)
                        {
                            BitsJobList[e.Key].Cancel();
                        }
                        else
                        {
                            LantariaSvcLog.LogWarning(string.Format("BITS , Job {0} , Could not cancel job, job State: {1}",
                                BitsJobList[e.Key].DisplayName, copyJob.State));
                        }
                        BitsJobList.Remove(e.Key);
                    }
                }

                // Only callers that pass throwError raise the failed event; others, such as
                // CancelDownload and IsJobExists, cancel silently.
                if (throwError)
                {
                    DmDownloadEventArgs.DownloadCompleted = false;
                    DmDownloadEventArgs.Exception = new Exception(errorMsg);
                    DmDownloadEventArgs.Message = errorMsg;
                    DmDownloadEventArgs.DownloadRetry = true;
                    RaiseOnDownloadFailed(DmDownloadEventArgs);
                }
            }
            catch (Exception e)
            {
                LantariaSvcLog.LogError(e.ToString());
            }
        }


        /// <summary>
        /// Looks in the local table for a matching job and, when one is found, returns
        /// UpdateBitsStatus's verdict on it. With no match the result is true. An exception during
        /// the search empties the whole table, dropping every tracked job; an exception outside the
        /// lock is rethrown to AysncWorkerDoWork.
        /// </summary>
        private bool IsBitsJobExistInQueue(string jobId, string fileName)
        {

            var flag = true;
            try
            {
                LantariaSvcLog.LogInfo("Checking JobId " + jobId + ", file name " + fileName + " in BITS temp storage");

                jobId = "LANTARIA_Download_" + jobId;
                fileName = "LANTARIA_Download_" + fileName;

                lock (BitsJobList)
                {
                    try
                    {
                        var existingJobs = BitsJobList.FirstOrDefault(job => job.Value != null && (job.Value.DisplayName == jobId || job.Value.Description == fileName));
                        if (existingJobs.Value != null)
                        {
                            LantariaSvcLog.LogWarning("JobId " + jobId + ", file name " + fileName + " available in BITS  temp storage, Re-initializing  ");
                            flag = UpdateBitsStatus(existingJobs.Value);
                        }
                    }
                    catch (Exception e)
                    {
                        BitsJobList.Clear();
                        LantariaSvcLog.LogError(e.ToString());
                    }
                }

            }
            catch (Exception e)
            {
                LantariaSvcLog.LogError(e.ToString());
                throw;
            }

            return flag;
        }

        /// <summary>
        /// Same check against the system BITS queue, matching the prefixed id against the
        /// description and the prefixed file name against the name. The result is true when nothing
        /// matches, otherwise UpdateBitsStatus's verdict.
        /// </summary>
        private bool IsBitsJobExistInSystem(string jobId, string fileName)
        {

            var flag = true;
            try
            {
                LantariaSvcLog.LogInfo("Checking JobId " + jobId + ", file name " + fileName + " in BITS queue");

                jobId = "LANTARIA_Download_" + jobId;
                fileName = "LANTARIA_Download_" + fileName;

                System.Collections.ObjectModel.Collection<CopyJob> copyJobs;
                try
                {
                    copyJobs = BitsUtility.CopyManager.GetJobs();
                }
                catch
                {
                    // A failed read triggers BitsUtility.Reconnect and one retry; a second failure
                    // propagates through the rethrow below to AysncWorkerDoWork and StartDownload.
                    BitsUtility.Reconnect();
                    copyJobs = BitsUtility.CopyManager.GetJobs();
                }

                if (copyJobs != null)
                {
                    CopyJob job = copyJobs.FirstOrDefault(x => x != null && (x.Description == jobId || x.DisplayName == fileName));

                    if (job != null)
                    {
                        LantariaSvcLog.LogWarning("JobId " + jobId + ", file name " + fileName + " available in BITS queue, Re-initializing  ");
                        flag = UpdateBitsStatus(job);
                    }
                }
            }
            catch (Exception e)
            {
                LantariaSvcLog.LogError(e.ToString());
                throw;
            }

            return flag;
        }



        /// <summary>
        /// Raises a failure without setting DownloadRetry, unlike BitsError with throwError.
        /// </summary>
        private void RaiseFailedEvent(string errorMsg)
        {
            DmDownloadEventArgs.DownloadCompleted = false;
            DmDownloadEventArgs.Exception = new Exception(errorMsg);
            DmDownloadEventArgs.Message = errorMsg;
            RaiseOnDownloadFailed(DmDownloadEventArgs);
        }

        /// <summary>
        /// Returns false while the counter is at or under the limit; with a limit of 5, a count of
        /// 5 still passes. Above the limit it clears the local table, stops the BITS service and
        /// returns true even if cancelling threw.
        /// </summary>
        private bool TransientErrorCountExceeded()
        {
            LantariaSvcLog.LogInfo(string.Format("Checking BITS Transient Error count: {0}, Transient Error Count Limit: {1}", bitsTransientErrorCount, AppSettingsBase.BitsTransientErrorCountLimit));
            if (bitsTransientErrorCount <= AppSettingsBase.BitsTransientErrorCountLimit)
                return false;
            try
            {
                LantariaSvcLog.LogWarning(string.Format("Cancel all BITS Job. BITS Transient Error Count Exceeded:  {0}", bitsTransientErrorCount));
                // Cancels every job in the manager, including jobs that are not LANTARIA jobs.
                BitsUtility.CopyManager.CancelAllJobs();

                if (BitsJobList != null)
                {
                    lock (BitsJobList)
                    {
                        BitsJobList.Clear();
                    }
                }
            }
            catch (Exception e)
            {
                LantariaSvcLog.LogError(e.ToString());
            }

            WebSvcConfigHelper.StopBitsService();

            return true;
        }


        /// <summary>
        /// Updates the BITS status using the job state.
        /// </summary>
        /// <param name="copyJob"></param>
        /// <param name="throwError"></param>
        private bool UpdateBitsStatus(CopyJob copyJob, bool throwError = false)
        {
            // True tells the caller to build a fresh job: after an error, a transient error, a
            // suspend, a cancel, or a transfer whose target file is missing. False comes from the
            // default case (job re-attached), from a normal BitsComplete, or from an exception,
            // and means no new job is made.
            bool flag = false;
            try
            {
                LantariaSvcLog.LogInfo(string.Format("Process based on BITS status , Job {0} , Job Status : {1}", copyJob.DisplayName, copyJob.State));

                switch (copyJob.State)
                {
                    case BitsJobState.BitsJobStateTransientError:
                        BitsError(copyJob, "BITS Transient Error for Job : " + copyJob.DisplayName
                                                 + " Error description : " + copyJob.Error.Description, true);
                        flag = true;
                        break;

                    case BitsJobState.BitsJobStateError:
                        BitsError(copyJob, "BITS Error for Job : " + copyJob.DisplayName
                                                 + " Error description : " + copyJob.Error.Description, true);
                        flag = true;
                        break;

                    case BitsJobState.BitsJobStateAcknowledged:
                    case BitsJobState.BitsJobStateTransferred:
                        // complete job and process file available in target folder
                        if (File.Exists(DmDownloadEventArgs.TargetFolder + "\\" + DmDownloadEventArgs.FileName))
                        {
                            flag = BitsComplete(copyJob, "BITS download completed for Job : " + copyJob.DisplayName);
                        }
                        else
                        {
                            flag = true;
                        }
                        break;

                    case BitsJobState.BitsJobStateSuspended:

                        // A resume failure raises a failed event only when throwError is passed;
                        // both callers here leave it false.
                        if (copyJob.CanResume)
                        {
                            try
                            {
                                copyJob.Resume();
                            }
                            catch (Exception e)
                            {
                                BitsError(copyJob, "Error thrown while resuming Job " + copyJob.DisplayName + " , Error description : " + e.Message + " ",
                                        throwError);
                            }
                        }
                        else
                        {
                            BitsError(copyJob, "BITS can't resume Job : " + copyJob.DisplayName + " , restarting Job");
                        }
                        flag = true;
                        break;

                    case BitsJobState.BitsJobStateCanceled:

                        BitsError(copyJob, "BITS canceled Job : " + copyJob.DisplayName);
                        flag = true;
                        break;

                    // Any state not handled above, such as queued, connecting or transferring,
                    // means the job is still live. A fresh object is read by id, replaces any
                    // table entry and gets the three handlers. The flag stays false, so no new job
                    // is made and progress keeps flowing through the events.
                    default:
                        LantariaSvcLog.LogWarning(string.Format("Re-adding BITS , Job {0} , Job Status : {1}", copyJob.DisplayName, copyJob.State));
                        // update job with last copyjob state
                        lock (BitsJobList)
                        {
                            // Removing before adding makes the entry hold the freshly read job
                            // object for this id.
                            var job = BitsUtility.CopyManager.GetJob(copyJob.Id);
                            if (BitsJobList.ContainsKey(job.Id))
                            {
                                BitsJobList.Remove(job.Id);
                            }

                            BitsJobList.Add(job.Id, job);
                            BitsJobList[job.Id].JobModification += BitsDownloadJobModification;
                            BitsJobList[job.Id].JobTransferred += BitsDownloadJobTransferred;
                            BitsJobList[job.Id].JobError += BitsDownloadJobError;
                        }

                        break;
                }

            }
            catch (Exception e)
            {
                LantariaSvcLog.LogError(e.ToString());
            }

            return flag;
        }


    }
}
