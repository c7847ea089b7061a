/*
 * Client-side update logic for a managed device. It builds the machine's identity from the
 * registry and system queries, registers with a web service when no node ID is stored, and asks
 * the service for update jobs. Each package is then obtained from a local share, the in-work or
 * archive folder, or a download through a shared DownloadHelper. Download events flow back into
 * UpdateJobStatus, UpdateJobStatusFailed and UpdateJobStatusComplete, which report to the server
 * and record the job in DownloadedJobs; .pak packages are then handed to a certificate-checked
 * package agent. That list is written to a job file after changes and revisited by
 * CleanDownloadJobs and GetFirstActiveJob, which report final states through ClientStatusComplete,
 * deactivate expired jobs and archive or delete their files. Static state (CurrentMachine, the
 * download helper and IsdownloadProcessing) is shared by all instances, so the identity loaded by
 * the constructor or ScanNow is what every report carries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using RENTADEX.Configuration;
using NextGenDMRemotingClass;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.ServiceModel;
using System.ServiceModel.Description;
using BitsDownloadMgr.Interop;
using Microsoft.Win32;
using NextGenDMClientWebSvc.Download;
using NextGenDMClientWebSvc.GeneralWCFService;
using LANTARIAReadinessCheck.LantariaCoreWebService;
using ServerMgrUpdate = NextGenDMClientWebSvc.GeneralWCFService.ServerMgrUpdate;
using SubscribedClientRequest = NextGenDMClientWebSvc.GeneralWCFService.SubscribedClientRequest;
using UpdateInventoryRequest = NextGenDMClientWebSvc.GeneralWCFService.UpdateInventoryRequest;
using UpdateMachine = NextGenDMClientWebSvc.GeneralWCFService.UpdateMachine;
using LANNEVAN.Logger;
using LANNEVAN.ProxyUtility;
using RENTADEX.Utility;
using Ionic.Zlib;

namespace NextGenDMClientWebSvc
{
    /// <summary>
    /// Derives from DispatcherObject, so each instance records the Dispatcher of the thread that
    /// creates it; no member here checks thread access through it. An instance owns the job list,
    /// the display handler and the local-share settings, while the machine identity, the download
    /// helper and the processing flag are static and shared by every instance.
    /// </summary>
    public class WebSvcClassHelper : DispatcherObject
    {
        #region Public Member Variables
        public static string JobId = string.Empty;
        #endregion Public Member Variables

        #region NextGenDM Registry Members
        /// <summary>
        /// Machine identity carried by every status report, because InitializeJob copies its
        /// management unit and node IDs into each request. It is static, so the constructor and
        /// ScanNow replace it for all instances at once; empty IDs mean the registry values were
        /// missing or not valid GUIDs.
        /// </summary>
        private static UpdateMachine CurrentMachine { get; set; } = new UpdateMachine();
        /// <summary>
        /// Registry value names appended to AppSettingsBase.RegistryRootLM by plain string
        /// concatenation, not Path.Combine, which is why each one begins with a backslash.
        /// OeIdentifireId is public so other classes can read the same value.
        /// </summary>
        private const string OeProgramId = @"\OEProgramGUID";
        private const string OeAssetId = @"\OEAssetGUID";
        public const string OeIdentifireId = @"\OEIdentifierGUID";
        private const string ScheduledLastRun = @"\SchedLastRun";
        private const string LastConnected = @"\LastConnected";
        private const string DateDiscovered = @"\DateDiscovered";
        /// <summary>
        /// Job list file name, with a leading separator for the same reason: it is appended
        /// directly to the data folder path below.
        /// </summary>
        private const string ClientListFileName = "\\ClientList.jobs";
        #endregion NextGenDM Registry Members
        /// <summary>
        /// Matches the last path segment that has an extension, stopping at '/', '\' or '|'. The
        /// whole match, not the captured group, is used, so 'pkgs/v2/app.pak' and 'C:\In\app.pak'
        /// both reduce to 'app.pak', and a name without a dot is left unchanged.
        /// </summary>
        private const string FileRegex = @"([^/|\\]*)\.[^.]*$";
        /// <summary>
        /// Resolved once when the type is first used, so a DataLocation change after that point is
        /// not picked up by the load and save calls.
        /// </summary>
        private static readonly string ClientSvcJobFileName = AppSettingsBase.DataLocation + ClientListFileName;
        /// <summary>
        /// One download helper for the whole process. Its SyncProcessing flag and DownloadJobId
        /// tell the scan methods whether a download is running and for which job, and they read
        /// both before starting another.
        /// </summary>
        private static readonly DownloadHelper DownloadHelper = new DownloadHelper();
        /// <summary>
        /// Format string whose single placeholder receives the RemoteMessageMediator.Now timestamp
        /// when ScanNow meets an access-denied registration failure.
        /// </summary>
        private const string ERROR_MSG = "{0}: A client-server communication issue was detected. Please contact technical support to ensure the device will get updates.";

        #region Member Variables
        /// <summary>
        /// Collects text with QueueMessage and pushes it with DisplayMessages; most public methods
        /// flush it in a finally block so queued text reaches the display even after an exception.
        /// </summary>
        private readonly DisplayMessageHandler displayMessageHandler;
        /// <summary>
        /// Set from the server response by CheckAvailableUpdate and ScanNow and read later by
        /// UpdateJobStatusComplete, which may run from the download-completed event; the copy to
        /// the share therefore uses whatever the most recent scan on this instance stored.
        /// </summary>
        private bool copyToLocalShare;
        private string localFileShareLoc = String.Empty;
        #endregion Member Variables

        #region Constants
        private const int reTryValue = 1;
        #endregion Constants

        #region NextGenDM properties
        /// <summary>
        /// Static flag copied from DownloadHelper.SyncProcessing right after a scan tries to start
        /// a download. The completion and failure handlers and each exception path of the two scan
        /// methods set it back to false.
        /// </summary>
        public static bool IsdownloadProcessing { get; set; }

        public List<string> ListMsgs { get; } = new List<string>();

        /// <summary>
        /// Persistent job list, loaded from the job file by the default constructor. The methods
        /// that search or change it lock on the list itself, and changes are followed by writing
        /// the whole list back; AddNewJob keeps job IDs unique.
        /// </summary>
        public List<DownloadedJob> DownloadedJobs { get; } = new List<DownloadedJob>();

        /// <summary>
        /// Only reports whether the operating system sees a usable network interface, through
        /// NetworkInterface.GetIsNetworkAvailable; reaching the server is tested separately by
        /// TestConnection or by the call itself. An exception yields false, and each read writes
        /// log lines, where the caller recorded by WriteLog is this getter.
        /// </summary>
        public static bool Connected
        {
            get
            {
                try
                {
                    WriteLog("Connect", false);
                    bool bNWConnected = false;
                    bNWConnected = NetworkInterface.GetIsNetworkAvailable();
                    WriteLog("Connection Status = " + bNWConnected.ToString(), true);
                    return bNWConnected;
                }
                catch (Exception ex)
                {
                    LantariaSvcLog.LogError(ex.ToString());
                    return false;
                }
            }
        }
        #endregion NextGenDM properties

        #region Constructors
        /// <summary>
        /// Order matters: the machine identity is loaded before the job list is processed, because
        /// cleanup reports job status with the IDs in CurrentMachine. The two try blocks are
        /// independent, so a failure while building identity still lets old files be purged and
        /// jobs be loaded.
        /// </summary>
        public WebSvcClassHelper()
        {
            try
            {
                displayMessageHandler = new DisplayMessageHandler();
                // The handlers are attached to the static helper, so events from any download it
                // runs reach this instance's reporting methods.
                DownloadHelper.OnProgressChanged += downloadHelper_OnProgressChanged;
                DownloadHelper.OnDownloadFailed += downloadHelper_OnDownloadFailed;
                DownloadHelper.OnDownloadCompleted += downloadHelper_OnDownloadCompleted;
                CurrentMachine = GetMachineObject();
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }

            try
            {
                ProcessApps.ProcessFiles.PurgeOldFiles();
                DownloadedJobs = DmClientFileWrapper.LoadActiveJobs(ClientSvcJobFileName);
                // Without both IDs no job result can be reported to the server, so the loaded jobs
                // are kept in memory unchanged and nothing is launched.
                if (CurrentMachine.MgmtUnitID.Length <= 0 || CurrentMachine.NodeID == null || CurrentMachine.NodeID.Length <= 0)
                    return;

                // Startup cleanup reports finished jobs, expires or relaunches active ones and,
                // because startup is true, archives the files of inactive jobs.
                if (DownloadedJobs.Count > 0)
                    CleanDownloadJobs(true);

                // If entries remain, an external app is started with an empty file name and
                // checkExt false, so the package-agent branch of LaunchExternalApp is not taken.
                if (DownloadedJobs.Count > 0)
                    LaunchExternalApp(string.Empty, false);
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Skips all setup: the display handler stays null, no download events are subscribed,
        /// CurrentMachine is not refreshed and the job list is only the empty list from its
        /// initializer.
        /// </summary>
        public WebSvcClassHelper(bool bSpecial)
        {
        }
        #endregion Constructors

        #region NextGenDM Private Methods
        /// <summary>
        /// Accepts the 8-4-4-4-12 hexadecimal form, upper or lower case, with an optional opening
        /// and an optional closing brace, each tested on its own; null or empty input gives false.
        /// GetMachineObject blanks any registry ID that fails this check.
        /// </summary>
        private static bool IsGuidValid(string expression)
        {
            bool isValid = false;
            if (!string.IsNullOrEmpty(expression))
            {
                Regex guidRegex = new Regex(@"^(\{{0,1}([0-9a-fA-F]){8}-([0-9a-fA-F]){4}-([0-9a-fA-F]){4}-([0-9a-fA-F]){4}-([0-9a-fA-F]){12}\}{0,1})$");
                isValid = guidRegex.IsMatch(expression);
            }
            return isValid;
        }

        /// <summary>
        /// Template for every status report: the job ID is 0 and each status field starts at its
        /// none value, so callers only set what they report. Node and management unit IDs are taken
        /// from CurrentMachine as it is at the moment of the call.
        /// </summary>
        private static UpdateJob InitializeJob()
        {
            UpdateJob updateJob = new UpdateJob();
            updateJob.JobID = 0;
            updateJob.NodeID = CurrentMachine.NodeID;
            updateJob.MgmtUnitID = CurrentMachine.MgmtUnitID;
            updateJob.ClientStatus = CommonEnumsenumJobStatus._eNone;
            updateJob.ExecutionStatus = CommonEnumsenumJobExecuteStatus._eNone;
            updateJob.ServerStatus = CommonEnumsenumJobStatus._eNone;
            updateJob.JobStatus = CommonEnumsenumJobStatus._eNone;
            updateJob.PackageStatus = CommonEnumsenumPackageStatus._eNone;
            updateJob.PayLoadStatus = CommonEnumsenumPayloadStatus._eNoStatus;
            try
            {
               
                // A missing or blank registry value becomes an empty string; new Guid then throws
                // FormatException, and the catch turns that into a null identifier instead of
                // failing the report.
                var oeIdentifier = (RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + OeIdentifireId)?.ToString() ?? "").Trim();
                updateJob.OEAssetIdentifire = new Guid(oeIdentifier);
            }
            catch
            {
                updateJob.OEAssetIdentifire = null;
            }
            return updateJob;
        }

        /// <summary>
        /// Returns the per-job folder under the public download location, creating it when absent;
        /// job 1234 gives &lt;PublicDownloadLocation&gt;\1234, and an existing folder is returned
        /// as the combined path without touching it.
        /// </summary>
        private static string CheckAndCreateDirectory(string jobId)
        {
            string dirName = Path.Combine(AppSettingsBase.PublicDownloadLocation, jobId);

            if (System.IO.Directory.Exists(dirName)) return dirName;
            var info = System.IO.Directory.CreateDirectory(dirName);
            return info.FullName;
        }

        /// <summary>
        /// Runs when the shared helper finishes a file. The job is reported complete and recorded
        /// locally, then the processing flag and the highest-percent tracker are reset so the next
        /// download starts reporting from zero.
        /// </summary>
        private void downloadHelper_OnDownloadCompleted(object sender, DownloadEventArgs args)
        {
            LantariaSvcLog.LogInfo("WebSvcClassHelper::downloadHelper_OnDownloadCompleted()");
            // The local path is rebuilt from the helper's target folder and file name; the numeric
            // job ID is turned into an invariant-culture string because UpdateJobStatusComplete
            // parses it back to a number.
            UpdateJobStatusComplete(
                args.TargetFolder + "\\" + args.FileName,
                args.JobId.ToString(CultureInfo.InvariantCulture),
                args.DownloadUrl);
            CloseConnection();
            IsdownloadProcessing = false;
            downloadPercent = 0;
        }

        /// <summary>
        /// Highest percentage already reported to the server for the current download; progress
        /// events at or below it are ignored, and the failure report reuses it.
        /// </summary>
        private int downloadPercent = 0;
        /// <summary>
        /// Shows the helper's failure message, logs it as a warning, clears the processing flag and
        /// reports a download error with the last percentage that reached the server.
        /// </summary>
        private void downloadHelper_OnDownloadFailed(object sender, DownloadEventArgs args)
        {
            LantariaSvcLog.LogInfo("WebSvcClassHelper::downloadHelper_OnDownloadFailed()");
            displayMessageHandler.DisplayMessages(args.Message, _RemoteEventMessage.RMsgNormal, DsLoggingLevel.Production);
            WriteLog(args.Message, false);
            IsdownloadProcessing = false;
            UpdateJobStatusFailed(downloadPercent, args.JobId, args.DownloadUrl, args.Message);
        }

        private void downloadHelper_OnProgressChanged(object sender, DownloadEventArgs args)
        {
            LantariaSvcLog.LogInfo("WebSvcClassHelper::downloadHelper_OnProgressChanged()");
            // Only a rise is sent: events at 10, 10 and 25 percent produce two server calls, for
            // 10 and 25. A server cancel is acted on inside SendStatusUpdate, so the returned flag
            // is not needed here.
            if (args.DownloadPercent > downloadPercent)
            {
                downloadPercent = args.DownloadPercent;
                UpdateJobStatus(downloadPercent, args.JobId, args.DownloadUrl, args.Message);
            }
        }

        /// <summary>
        /// Takes a package the server says is on a local file share instead of downloading it.
        /// _LocalFileName is treated as the share folder and the base name of _FileName as the file
        /// inside it; the file is copied, overwriting, into the per-job download folder and passed
        /// to UpdateJobStatusComplete without reactivation. The result is that call's return value;
        /// a missing folder or file, or any exception, gives false.
        /// </summary>
        private bool PerformFileCopyFromLocalShare(GeneralUpdateClass genUpdateObj)
        {
            bool retStatus = false;
            try
            {
                string src = "";
                string localFileStore = genUpdateObj._LocalFileName;
                // If the share folder is missing, src stays empty, so the existence test below
                // also fails and a second error is logged with an empty path.
                if (Directory.Exists(localFileStore))
                {
                    string fileName = Path.GetFileName(genUpdateObj._FileName);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        src = Path.Combine(localFileStore, fileName);
                    }
                }
                else
                    Global.EventLogger.WriteError(new LogMessage { Message = "Local Share Does not exist: " + localFileStore });

                if (File.Exists(src))
                {
                    string fileName = Path.GetFileName(genUpdateObj._FileName);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        string destFolder = CheckAndCreateDirectory(genUpdateObj._JobID.ToString(CultureInfo.InvariantCulture));
                        string destFileLoc = Path.Combine(destFolder,
                            fileName);

                        File.Copy(src, destFileLoc, true);
                        retStatus = UpdateJobStatusComplete(destFileLoc,
                            genUpdateObj._JobID.ToString(CultureInfo.InvariantCulture), string.Empty, false, true);
                    }
                }
                else
                    Global.EventLogger.WriteError(new LogMessage { Message = "Local Share File Does not exist: " + src });
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }
            return retStatus;
        }

        /// <summary>
        /// Informs the server that the current download status has changed.
        /// </summary>
        /// <param name="jobPercentComplete"></param>
        /// <param name="jobId"></param>
        /// <param name="downloadedUrl"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        internal bool UpdateJobStatusReadyForDownload(int jobPercentComplete, long jobId, string downloadedUrl, string message)
        {
            // Reports the job as ready for download with the given percentage and message. The
            // result comes from SendStatusUpdate, so it is true only when the server answered with
            // a cancel and the helper cancelled the download; the finally block then closes the
            // progress display instead of refreshing it.
            bool cancelDownload = false;
            try
            {
                var msg = string.Format(CultureInfo.InvariantCulture, "{0} : Ready for Download",
                    RemoteMessageMediator.Now);
                displayMessageHandler.QueueMessage(msg);
                WriteLog(msg, true);

                UpdateJob updateJob = InitializeJob();
                updateJob.JobID = jobId;
                updateJob.URLFileName = downloadedUrl;
                updateJob.ClientStatus = CommonEnumsenumJobStatus._eReadyForDownload;
                updateJob.PercentDownloaded = jobPercentComplete;
                updateJob.EventMessage = message;

                try {
                    // The inner catch keeps a failed server call from reaching the outer handler;
                    // cancelDownload stays false, so the display is refreshed rather than closed.
                    cancelDownload = SendStatusUpdate(updateJob);
                }
                catch (Exception exp) {
                    LantariaSvcLog.LogError(exp.ToString());
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }
            finally
            {
                if (cancelDownload)
                    displayMessageHandler.DisplayMessages("Download Canceled.", _RemoteEventMessage.RMsgClose,
                        DsLoggingLevel.Production);
                else
                    displayMessageHandler.DisplayMessages(_RemoteEventMessage.RMsgUpdate, DsLoggingLevel.Production);
            }
            return cancelDownload;
        }

        /// <summary>
        /// Prefixes the text with the calling method as MethodBase.ToString renders frame 1 of the
        /// stack, so each line shows where it came from; for the Connected property that caller is
        /// its getter, get_Connected. isinfo selects info level; false logs as a warning, which
        /// many ordinary messages here use.
        /// </summary>
        private static void WriteLog(string log, bool isinfo)
        {
            var stackTrace = new StackTrace();
            log = stackTrace.GetFrame(1).GetMethod() + Environment.NewLine + log;
            if (isinfo)
                LantariaSvcLog.LogInfo(log);
            else
                LantariaSvcLog.LogWarning(log);
        }

        /// <summary>
        /// Informs the server about the current download status
        /// </summary>
        /// <param name="jobPercentComplete"></param>
        /// <param name="jobId"></param>
        /// <param name="downloadedUrl"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        internal bool UpdateJobStatus(int jobPercentComplete, long jobId, string downloadedUrl, string message)
        {
            // Same flow as the ready-for-download report, with client status Downloading.
            bool cancelDownload = false;
            try
            {
                var msg = string.Format(CultureInfo.InvariantCulture, "{0} : Downloaded so far {1} %",
                    RemoteMessageMediator.Now, jobPercentComplete);
                displayMessageHandler.QueueMessage(msg);
                WriteLog(msg, true);

                // A second message holding only the number, such as '45', is queued after the
                // timestamped sentence.
                msg = string.Format(CultureInfo.InvariantCulture, "{0}", jobPercentComplete);
                displayMessageHandler.QueueMessage(msg);
                UpdateJob updateJob = InitializeJob();
                updateJob.JobID = jobId;
                updateJob.URLFileName = downloadedUrl;
                updateJob.ClientStatus = CommonEnumsenumJobStatus._eDownloading;
                updateJob.PercentDownloaded = jobPercentComplete;
                updateJob.EventMessage = message;
                
                try {
                    cancelDownload = SendStatusUpdate(updateJob);
                }
                catch (Exception exp) {
                    LantariaSvcLog.LogError(exp.ToString());
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }
            finally
            {
                if (cancelDownload)
                    displayMessageHandler.DisplayMessages("Download Canceled.", _RemoteEventMessage.RMsgClose,
                        DsLoggingLevel.Production);
                else
                    displayMessageHandler.DisplayMessages(_RemoteEventMessage.RMsgUpdate, DsLoggingLevel.Production);
            }
            return cancelDownload;
        }

        /// <summary>
        /// Informs the server that the current download status has not been successful
        /// </summary>
        /// <param name="jobPercentComplete"></param>
        /// <param name="jobId"></param>
        /// <param name="downloadedUrl"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        internal bool UpdateJobStatusFailed(int jobPercentComplete, long jobId, string downloadedUrl, string message)
        {
            // Same flow with client status DownloadError; the failure handler passes the last
            // percentage that reached the server, so a failure at 60 percent after a last report
            // of 55 is sent as 55.
            bool cancelDownload = false;
            try
            {
                var msg = string.Format(CultureInfo.InvariantCulture, "{0} : Download Failed",
                    RemoteMessageMediator.Now);
                displayMessageHandler.QueueMessage(msg);
                WriteLog(msg, true);

                UpdateJob updateJob = InitializeJob();
                updateJob.JobID = jobId;
                updateJob.URLFileName = downloadedUrl;
                updateJob.ClientStatus = CommonEnumsenumJobStatus._eDownloadError;
                updateJob.PercentDownloaded = jobPercentComplete;
                updateJob.EventMessage = message;

                try {
                    cancelDownload = SendStatusUpdate(updateJob);
                }
                catch (Exception exp) {
                    LantariaSvcLog.LogError(exp.ToString());
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }
            finally
            {
                if (cancelDownload)
                    displayMessageHandler.DisplayMessages("Download Canceled.", _RemoteEventMessage.RMsgClose,
                        DsLoggingLevel.Production);
                else
                    displayMessageHandler.DisplayMessages(_RemoteEventMessage.RMsgUpdate, DsLoggingLevel.Production);
            }
            return cancelDownload;
        }

        private bool CheckJobInArchiveList(string jobId, string fileName, out string localPath)
        {
            localPath = null;
            Regex fileRegex = new Regex(FileRegex);
            // The first match is used; with the end anchor there is at most one.
            if (fileRegex.IsMatch(fileName))
                fileName = fileRegex.Matches(fileName)[0].Value;

            if (!Directory.Exists(AppSettingsBase.ArchieveLocation)) return false;
            if (!Directory.Exists(Path.Combine(AppSettingsBase.ArchieveLocation, jobId))) return false;

            if (!File.Exists(Path.Combine(AppSettingsBase.ArchieveLocation, jobId + "\\" + fileName))) return false;
            localPath = Path.Combine(AppSettingsBase.ArchieveLocation, jobId + "\\" + fileName);
            return true;
        }

        /// <summary>
        /// Same check against the public download (in-work) folder; the scans try it before the
        /// archive, so a file already present there is completed without a new transfer or folder
        /// move.
        /// </summary>
        private bool CheckJobInInworkList(string jobId, string fileName, out string localPath)
        {
            localPath = null;

            Regex fileRegex = new Regex(FileRegex);
            if (fileRegex.IsMatch(fileName))
                fileName = fileRegex.Matches(fileName)[0].Value;

            //check in work folder exists
            if (!Directory.Exists(AppSettingsBase.PublicDownloadLocation)) return false;
            if (!Directory.Exists(Path.Combine(AppSettingsBase.PublicDownloadLocation, jobId))) return false;
            //check job exists in that folder
            if (!File.Exists(Path.Combine(AppSettingsBase.PublicDownloadLocation, jobId + "\\" + fileName))) return false;

            localPath = Path.Combine(AppSettingsBase.PublicDownloadLocation, jobId + "\\" + fileName);
            return true;
        }

        /// <summary>
        /// Sends one status report and is the only place here that stops a running download on a
        /// server cancel: an unsuccessful answer with status DownloadCancel makes the helper
        /// cancel, and a second report with DownloadCancelSuccess follows. The result is
        /// CancelDownload's value, so false covers no cancel, a cancel the helper could not
        /// perform, no network and any exception.
        /// </summary>
        private bool SendStatusUpdate(UpdateJob updateJob)
        {
            bool bRetVal = false;
            try
            {
                using (var rasConn = new RasConnection(false))
                {
                    if (Connected)
                    {
                        using (var xCoreWebService = new XCoreWebService(true)) {
                            WriteLog("SendStatusUpdate call: proxy", false);
                            var oTestRet = xCoreWebService.ClientStatusUpdate2(updateJob);
                            if (!oTestRet._Success &&
                                oTestRet._eJobServerStatus == CommonEnumsenumJobStatus._eDownloadCancel)
                            {
                                bRetVal = DownloadHelper.CancelDownload();
                                // The same request object is reused, so the follow-up carries the
                                // original job ID, percentage and message with only the client
                                // status changed; its result is not checked.
                                updateJob.ClientStatus = CommonEnumsenumJobStatus._eDownloadCancelSuccess;
                                displayMessageHandler.QueueMessage(RemoteMessageMediator.Now +
                                                                   ": Download canceled as requested by the server");
                                xCoreWebService.ClientStatusUpdate2(updateJob);
                            }
                        }
                    }
                    else
                        WriteLog("Not Connected.", false);
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }
            return bRetVal;
        }

        /// <summary>
        /// Returns true for active jobs that were deactivated because they did not execute correctly or the job counter was exceeded
        /// </summary>
        /// <param name="downloadJob"></param>
        /// <returns>True - if the job has been deactivated. 
        /// False - otherwise</returns>
        private bool HasJobExpired(DownloadedJob downloadJob)
        {
            // A job stays live while its counter is within AppSettingsBase.ActiveJobCounter and it
            // either targets another sub-client, has not started executing (None) or is uploading.
            // With a limit of 3, counter 2, no destination and status None stays live; counter 4
            // does not, whatever its status.
            if (downloadJob.JobCounter <= AppSettingsBase.ActiveJobCounter
                && (downloadJob.SubClientTypeDest != enumSubClientType._eNone
                || downloadJob.JobExecutionStatus == enumJobExecutionStatus._eNone
                || downloadJob.JobExecutionStatus == enumJobExecutionStatus._eUploadStarted))
            {
                return false;
            }

            WriteLog(
                string.Format("GetFirstActiveJob(), active Job, updating Status To Complete, job ID: {0}, job counter: {1}",
                    downloadJob.JobId, downloadJob.JobCounter), false);

            // Any started status, a recorded success included, is overwritten with ExecuteFailed
            // and a timeout note; with counter 3 the note says 4 attempts because the current try
            // is counted.
            if (downloadJob.JobExecutionStatus != enumJobExecutionStatus._eNone)
            {
                var execFailCount = downloadJob.JobCounter + 1;
                downloadJob.LogData = $"Package Agent Timed out before package finished executing, Attempted to execute Package {execFailCount} times.";
                downloadJob.JobExecutionStatus = enumJobExecutionStatus._eExecuteFailed;
            }

            // ClientStatusComplete is called first whenever this line is reached. The job is then
            // deactivated if that report succeeded or the counter is past the limit; only a failed
            // report within the limit keeps it active for another try. SaveDownloadJob re-enters
            // the list lock that callers already hold, which works because C# locks are re-entrant
            // on the same thread.
            if (!ClientStatusComplete(downloadJob) && downloadJob.JobCounter <= AppSettingsBase.ActiveJobCounter) return false;
            downloadJob.Deactivate();
            downloadJob.JobLocalClientStatus = enumJobLocalClientStatus._eUpdate_Disabled;
            SaveDownloadJob(downloadJob);
            return true;
        }

        /// <summary>
        /// Adds the job only when no entry has the same JobId, then writes the whole list to the
        /// job file. A duplicate returns false; so does an exception, including a failed write
        /// after the add, in which case the job stays in memory.
        /// </summary>
        private bool AddNewJob(DownloadedJob job)
        {
            try
            {
                lock (DownloadedJobs)
                {
                    if (DownloadedJobs.Exists(f => f.JobId == job.JobId)) return false;
                    DownloadedJobs.Add(job);
                    SaveDownloadJobs();
                    return true;
                }
            }
            catch (Exception e) {
                LantariaSvcLog.LogError(e.ToString());
            }
            return false;
        }

        /// <summary>
        /// Refreshes an existing entry from a newly built job instead of adding a second one:
        /// counter, execution status, update and creation times and the active flag are copied
        /// across. Returns false when no entry has the ID.
        /// </summary>
        private bool ReActivateJob(DownloadedJob job)
        {
            try
            {
                lock (DownloadedJobs)
                {
                    if (!DownloadedJobs.Exists(f => f.JobId == job.JobId)) return false;

                    var oJob = DownloadedJobs.SingleOrDefault(x => x.JobId == job.JobId);
                    if (oJob != null)
                    {
                        oJob.JobCounter = job.JobCounter;
                        oJob.JobExecutionStatus = job.JobExecutionStatus;
                        oJob.LastUpdatedTime = job.LastUpdatedTime;
                        oJob.CreationTime = job.CreationTime;
                        oJob.ActiveJob = job.ActiveJob;
                        WriteLog("Reactivate JobId: " + oJob.JobId, true);
                        // Scheduled payloads take the new job's path; any other payload status
                        // sets the path back to the entry's OriginalSrcPath.
                        oJob.FullPath = oJob.PayloadStatusCmds == enumPayloadStatus._eScheduled
                            ? job.FullPath
                            : oJob.OriginalSrcPath;

                    }
                    SaveDownloadJobs();
                    return true;
                }
            }
            catch (Exception exp) {
                LantariaSvcLog.LogError(exp.ToString());
            }
            return false;
        }

        /// <summary>
        /// For inactive jobs that never recorded an execution result: they are marked failed with a
        /// note naming the package and reported, and deactivated and saved only if the report
        /// succeeded. When the report fails, the change is still written by the list save at the
        /// end of CleanDownloadJobs.
        /// </summary>
        private void HandleInactiveJob(DownloadedJob downloadJob)
        {
            if (downloadJob.JobExecutionStatus != enumJobExecutionStatus._eNone) return;
            downloadJob.JobExecutionStatus = enumJobExecutionStatus._eExecuteFailed;
            downloadJob.LogData = "Package Agent Failed to execute package: " + downloadJob.FileName + ", Job is inactive: ";
            WriteLog(
                "Inactive Job, Execution Status : None, Finished Executing: Updating Status To Complete: " +
                downloadJob.JobId,
                false);
            if (!ClientStatusComplete(downloadJob)) return;

            downloadJob.Deactivate();
            SaveDownloadJob(downloadJob);
        }

       
        /// <summary>
        /// Run Active Jobs. Returns true if a new job is being executed. 
        /// </summary>
        /// <param name="downloadJob"></param>
        /// <returns>True - if new job is executed. False - otherwise. </returns>
        private bool HandleActivejob(DownloadedJob downloadJob)
        {
            // Finished jobs, success or failure, are reported and deactivated if the server
            // accepted the report. Any other job is first tested for expiry; a live job without a
            // result that came from the package agent and has no destination is then launched
            // again.
            if (downloadJob.JobExecutionStatus == enumJobExecutionStatus._eExecuteSuccess || downloadJob.JobExecutionStatus == enumJobExecutionStatus._eExecuteFailed)
            {
                WriteLog("Active Job, Finished Executing: Updating Status To Complete: " + downloadJob.JobId, false);
                if (!ClientStatusComplete(downloadJob)) return false;
                downloadJob.Deactivate();
                SaveDownloadJob(downloadJob);
            }
            else
            {
                if (HasJobExpired(downloadJob))
                    return false;

                // Launching needs the package agent file present and its certificate accepted by
                // Global.VerifyCertificate. Only a successful launch raises the counter, so
                // HasJobExpired counts real launch attempts, and returning true tells
                // CleanDownloadJobs to stop after this job.
                if (downloadJob.JobExecutionStatus == enumJobExecutionStatus._eNone && downloadJob.SubClientTypeSrc == enumSubClientType._eDMPackAgent && downloadJob.SubClientTypeDest == enumSubClientType._eNone)
                {
                    var packageAgentLocation = AppSettingsBase.PackageAgentFileLocation;
                    if (File.Exists(packageAgentLocation))
                    {
                        var certificateTuple = Global.VerifyCertificate(packageAgentLocation);
                        if (certificateTuple.Item1)
                        {
                            Global.EventLogger.WriteInfo(new LogMessage { Message = string.Format("Validate Certificate: {0}", packageAgentLocation) });
                            var isLaunchedSuccessfully = LaunchExternalApp(downloadJob.FileName, true);
                            if (isLaunchedSuccessfully)
                            {
                                downloadJob.JobCounter++;
                                SaveDownloadJob(downloadJob);
                                return true;
                            }
                            // A refused launch, such as an agent already running, returns false
                            // without touching the counter or status, so the job is tried again on
                            // a later pass.
                            return false;
                        }

                        // A rejected certificate marks the job failed and stores the checker's
                        // message as its log data.
                        downloadJob.JobExecutionStatus = enumJobExecutionStatus._eExecuteFailed;
                        downloadJob.LogData = certificateTuple.Item2;
                        displayMessageHandler.QueueMessage(certificateTuple.Item2);
                        Global.EventLogger.WriteError(new LogMessage { Message = string.Format("Unauthorize EXE: Failed to start this Process: {0}", packageAgentLocation) });
                    }
                    else
                    {
                        downloadJob.JobExecutionStatus = enumJobExecutionStatus._eExecuteFailed;
                        var errorMessage = string.Format("Error: {0} was not found. Kindly contact Tech support for further assistance.", "Package Agent");
                        downloadJob.LogData = errorMessage;
                        displayMessageHandler.QueueMessage(errorMessage);
                        Global.EventLogger.WriteError(new LogMessage { Message = errorMessage });
                    }

                    // Both failure branches end here: the failure is reported, and the job is
                    // deactivated and saved only if that report succeeds.
                    if (ClientStatusComplete(downloadJob))
                    {
                        Global.EventLogger.WriteError(new LogMessage { Message = string.Format("Job is Deactivated: {0}", downloadJob.FileName) });
                        downloadJob.Deactivate();
                        SaveDownloadJob(downloadJob);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Writes the entire list to the job file; every caller here holds the list lock, so the
        /// list cannot change during the write from another locking method.
        /// </summary>
        private void SaveDownloadJobs()
        {
            DmClientFileWrapper.SaveDownloadJobs(DownloadedJobs, ClientSvcJobFileName);
        }

        /// <summary>
        /// Moves a job file into a per-job folder under the archive, or deletes it when deleteNow
        /// is true, then removes the source folder once it holds no file. Paths with a
        /// 'ScheduledFiles' segment are left alone, folder cleanup included. Errors are logged and
        /// not thrown.
        /// </summary>
        private void ArchiveJob(string fullFileName, string destFileName, bool deleteNow)
        {
            try
            {
                // An empty path skips both the move and the folder cleanup.
                if (fullFileName.Length > 0)
                {
                    //src file exists
                    if (File.Exists(fullFileName))
                    {
                        // folderName is the name of the file's immediate parent folder. For
                        // example, for C:\Data\InWork\1234\pkg.pak (or /Data/InWork/1234\pkg.pak under
                        // Mono) the folder is "1234". The archive keeps that same per-job
                        // folder name.
                        var parts = fullFileName.Substring(0, fullFileName.LastIndexOfAny(new[] { '\\', '/' })).Split('\\', '/');
                        var folderName = parts[parts.Length - 1];

                        if (parts.Contains("ScheduledFiles"))
                            return;

                        if (deleteNow)
                            File.Delete(fullFileName);
                        else
                        {
                            //create destination folder
                            var destFileLocation = AppSettingsBase.ArchieveLocation + folderName;
                            // The archive folder above is formed by plain concatenation, so the
                            // configured archive location has to end with a separator for the
                            // result to be a subfolder, as in 'D:\Archive\' + '1234'.
                            if (!Directory.Exists(destFileLocation))
                                Directory.CreateDirectory(destFileLocation);

                            //create destination file
                            destFileLocation = destFileLocation + "\\" + destFileName;
                            // An older archived copy with the same name is deleted first because
                            // File.Move does not overwrite.
                            if (File.Exists(destFileLocation))
                                File.Delete(destFileLocation);

                            //archive this file
                            File.Move(fullFileName, destFileLocation);
                        }
                    }
                }

                //if src folder is empty, delete this folder, as we do not need to keep
                if (fullFileName.Length <= 0) return;
                var folder = Path.GetDirectoryName(fullFileName);
                if (folder == null) return;

                if (Directory.Exists(folder))
                {
                    // Subfolders are searched too, so the folder is removed only when no file is
                    // left anywhere below it; the data, archive and download roots are skipped
                    // when the folder string equals one of them exactly.
                    var files = Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories);
                    if (files.Length == 0 && !folder.Equals(AppSettingsBase.DataLocation)
                        && !folder.Equals(AppSettingsBase.ArchieveLocation)
                        && !folder.Equals(AppSettingsBase.PublicDownloadLocation))
                        Directory.Delete(folder);
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Resets the progress display to its normal state and logs; no connection object is
        /// touched here.
        /// </summary>
        private void CloseConnection()
        {
            try
            {
                displayMessageHandler.DisplayMessages(_RemoteEventMessage.RMsgNormal, DsLoggingLevel.Production);
                WriteLog("Closing Connection.", true);
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }
        }
        #endregion NextGenDM Private Methods

        #region NextGenDM Public Methods

        /// <summary>
        /// Returns the trimmed identifier string from the registry, or empty when it is missing or
        /// reading fails. The value is not checked as a GUID, so callers that build a Guid from it
        /// can still throw.
        /// </summary>
        public static string GetOeIdentifire()
        {
            try
            {
                var oeIdentifier = (RegistryHelper.GetValue(AppSettingsBase.RegistryRootLM + OeIdentifireId)?.ToString() ?? "").Trim();
                return oeIdentifier;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Finishes a job whose file is on disk, whether it came from a download, a local share,
        /// the in-work folder or the archive. It records a successful scan in the registry, reports
        /// DownloadComplete at 100 percent, then records the job locally and, for .pak files,
        /// starts the package agent. displayMessage false skips both the server report and the
        /// display messages. Returns true only when the server cancelled, and then the job is not
        /// recorded.
        /// </summary>
        public bool UpdateJobStatusComplete(string fileName, string jobId, string downloadedUrl, bool reActivateJob = false, bool displayMessage = true)
        {
 
            LantariaSvcLog.LogInfo("WebSvcClassHelper::UpdateJobStatusComplete()");
            var cancelDownload = false;
            try
            {
                RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + @"\LastJobScanSuccess", "1",
                    RegistryValueKind.String);

                var updateJob = InitializeJob();
                // An unparsable ID leaves parsedJobId at 0, so the report goes out for job 0,
                // while the local DownloadedJob still keeps the original string.
                int parsedJobId; int.TryParse(jobId, NumberStyles.Any, CultureInfo.InvariantCulture, out parsedJobId);
                updateJob.JobID = parsedJobId;
                updateJob.ClientStatus = CommonEnumsenumJobStatus._eDownloadComplete;
                updateJob.PercentDownloaded = 100;
                updateJob.URLFileName = downloadedUrl;

                bool expectsMore = false;
                // The suffix test ignores case: 'App.PAK' and 'app.pak' both go to the package
                // agent, while 'setup.exe' is reported as executed successfully at once. An empty
                // file name sets neither and follows the non-package branch.
                if (!string.IsNullOrEmpty(fileName))
                {
                    if (fileName.ToUpper(CultureInfo.InvariantCulture).EndsWith(".PAK"))
                        expectsMore = true;
                    else
                        updateJob.ExecutionStatus = CommonEnumsenumJobExecuteStatus._eExecuteSuccess;
                }

                if (displayMessage)
                    cancelDownload = SendStatusUpdate(updateJob);
                // An early return on cancel still runs the finally block, which closes the display
                // and clears SyncProcessing.
                if (cancelDownload)
                    return true;

                if (displayMessage)
                    displayMessageHandler.QueueMessage("100");
                var message = RemoteMessageMediator.Now + ": Finished downloading file! ";
                if (displayMessage)
                {
                    displayMessageHandler.QueueMessage(message);
                    displayMessageHandler.QueueMessage(fileName);
                }
                WriteLog(message, true);

                // Package path: with reActivateJob an existing entry for the ID is refreshed and a
                // new one is added only when none exists; without it, a duplicate ID makes
                // AddNewJob return false and the package is not run.
                if (expectsMore)
                {
                    bool result;
                    if (reActivateJob)
                    {
                        result = ReActivateJob(new DownloadedJob(enumSubClientType._eDMPackAgent, CurrentMachine.MgmtUnitID, CurrentMachine.NodeID,
                            jobId, fileName, Path.GetFileName(fileName),
                            enumSubClientCmds._eUnPack, enumJobStatus._eDownloadComplete,
                            enumPayloadStatus._eNoStatus, true));
                        if (!result)
                            result = AddNewJob(new DownloadedJob(enumSubClientType._eDMPackAgent, CurrentMachine.MgmtUnitID, CurrentMachine.NodeID,
                          jobId, fileName, Path.GetFileName(fileName),
                          enumSubClientCmds._eUnPack, enumJobStatus._eDownloadComplete, enumPayloadStatus._eNoStatus, true));
                    }
                    else
                        result = AddNewJob(new DownloadedJob(enumSubClientType._eDMPackAgent, CurrentMachine.MgmtUnitID, CurrentMachine.NodeID,
                          jobId, fileName, Path.GetFileName(fileName),
                          enumSubClientCmds._eUnPack, enumJobStatus._eDownloadComplete, enumPayloadStatus._eNoStatus, true));

                    // The copy to the share uses the settings from the latest scan and happens
                    // whether or not the job was recorded.
                    if (copyToLocalShare && localFileShareLoc.Length > 0)
                        PerformFileCopyToLocalShare(fileName, localFileShareLoc);
                    if (result)
                    {
                        // The package agent is launched only when the job was recorded, the agent
                        // file exists and its certificate is accepted; a missing agent file is not
                        // logged here.
                        if (File.Exists(AppSettingsBase.PackageAgentFileLocation))
                        {
                            var certificateTuple = Global.VerifyCertificate(AppSettingsBase.PackageAgentFileLocation);
                            if (certificateTuple.Item1)
                            {
                                LantariaSvcLog.LogInfo("Executing Package: " + fileName);
                                LaunchExternalApp(fileName, true);
                            }
                            else
                            {
                                LantariaSvcLog.LogError("UpdateJobStatusComplete: " + certificateTuple.Item2);
                            }
                        }
                    }
                    else
                        LantariaSvcLog.LogError("Could not execute Package: " + fileName + ", failed to add Download Job");
                }
                else
                {
                    //we are done so get back to the server and update
                    AddNewJob(new DownloadedJob(enumSubClientType._eDMPackAgent, CurrentMachine.MgmtUnitID, CurrentMachine.NodeID, jobId, fileName,
                        Path.GetFileName(fileName), enumSubClientCmds._eUnPack, enumJobStatus._eDownloadComplete,
                        enumPayloadStatus._eNoStatus, false));
                    if (copyToLocalShare && localFileShareLoc.Length > 0)
                        PerformFileCopyToLocalShare(fileName, localFileShareLoc);
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }
            finally
            {
                if (displayMessage)
                    displayMessageHandler.DisplayMessages(_RemoteEventMessage.RMsgClose, DsLoggingLevel.Production);
                // Cleared in the finally block so the scans can start the next download whatever
                // happened above; IsdownloadProcessing is cleared separately by the completion
                // handler.
                DownloadHelper.SyncProcessing = false;
            }

            return cancelDownload;
        }

        /// <summary>
        /// Polls for the package agent process by its file name without extension, up to 30 times
        /// 100 ms apart, so it waits at most about 3 seconds; it returns either way and the caller
        /// does not learn which.
        /// </summary>
        private static void WaitForProcessToStart()
        {
            var count = 30;
            var processFileName =
                Path.GetFileNameWithoutExtension(AppSettingsBase.PackageAgentFileLocation);
            bool isRunning;
            do
            {
                isRunning = ProcessApps.ProcessFiles.IsProcessRunning(processFileName);
                Thread.Sleep(100);
                count--;
            } while (!isRunning && count > 0);
        }

        /// <summary>
        /// Copies the finished file into the share folder under its own name, overwriting; it does
        /// nothing, without logging, when the share folder or the source file is missing.
        /// </summary>
        private static void PerformFileCopyToLocalShare(string srcFileName, string destFileLoc)
        {
            //make sure the destination file store is available.
            try
            {
                if (!Directory.Exists(destFileLoc))
                {
                    return;
                }

                if (!File.Exists(srcFileName))
                {
                    return;
                }

                string srcFileBaseName = Path.GetFileName(srcFileName);
                if (string.IsNullOrEmpty(srcFileBaseName))
                {
                    return;
                }
                string destFileName = Path.Combine(destFileLoc, srcFileBaseName);
                File.Copy(srcFileName, destFileName, true);
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Checks if the specified job exists or is downloading. 
        /// </summary>
        /// <param name="subClientTypeSrc"></param>
        /// <param name="jobId"></param>
        /// <param name="jobStatus"></param>
        /// <returns>True - Job exists in list, False - job is not found in the list </returns>
        public bool IsSpecifiedJobExist(enumSubClientType subClientTypeSrc, string jobId,
            out enumJobLocalClientStatus jobStatus)
        {
            // Looks for an entry with the ID whose destination sub-client equals the given type,
            // active or not; if none, asks the download helper whether that job is downloading. In
            // that fallback jobStatus stays NoUpdate even when true is returned.
            var jobExists = false;
            var clientStatus = enumJobLocalClientStatus._eNoUpdate;
            try
            {
                lock (DownloadedJobs)
                {
                    var index = DownloadedJobs.FindIndex(d => d.JobId == jobId && d.SubClientTypeDest == subClientTypeSrc);

                    if (index >= 0)
                    {
                        var downloadJob = DownloadedJobs[index];
                        jobExists = true;
                        clientStatus = downloadJob.JobLocalClientStatus;
                    }
                }

                if (!jobExists)
                {
                    jobExists = DownloadHelper.IsDownloadingJob(jobId);
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }

            jobStatus = clientStatus;
            return jobExists;
        }
        
        /// <summary>
        /// Checks if the specified job exists and is still active. 
        /// </summary>
        /// <param name="subClientTypeSource"></param>
        /// <param name="jobId"></param>
        /// <param name="jobStatus"></param>
        /// <returns>True - Job is active, False - job is Inactive or does not exists </returns>
        public bool IsSpecifiedJobExistLocallyActive(enumSubClientType subClientTypeSource, string jobId,
            out enumJobLocalClientStatus jobStatus)
        {
            // Same lookup limited to active entries; CheckAvailableUpdate uses it to decide that a
            // job the server knows about is still pending locally.
            var jobExists = false;
            var clientStatus = enumJobLocalClientStatus._eNoUpdate;
            try
            {
                lock (DownloadedJobs)
                {
                    var index = DownloadedJobs.FindIndex(d => d.ActiveJob && d.JobId == jobId && d.SubClientTypeDest == subClientTypeSource);

                    if (index >= 0)
                    {
                        var downloadJob = DownloadedJobs[index];
                        jobExists = true;
                        clientStatus = downloadJob.JobLocalClientStatus;
                    }
                }

                if (!jobExists)
                {
                    jobExists = DownloadHelper.IsDownloadingJob(jobId);
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }

            jobStatus = clientStatus;
            return jobExists;
        }

        /// <summary>
        /// Creates a BITS upload job for the entry, which the upload helper may change through ref,
        /// and then adds the entry to the list whatever the upload result; a duplicate ID is not
        /// added and no error is raised. Only the upload helper's result is returned.
        /// </summary>
        public bool CreateUploadJob(ref DownloadedJob job)
        {
            var uploadHelper = new UploadHelper();
            var res = uploadHelper.CreateBitsUploadJob(ref job);

            AddNewJob(job);

            return res;
        }

        /// <summary>
        /// Only asks the download helper; the local job list is not consulted.
        /// </summary>
        public bool IsJobExist(string jobId)
        {
            return DownloadHelper.IsDownloadingJob(jobId);
        }

        /// <summary>
        /// Copies command and source type from the given job and stamps the entry with the current
        /// local time as an invariant-culture string; returns false when the ID is not in the list.
        /// </summary>
        public bool UpdateJobTimeStamp(DownloadedJob downloadedJob)
        {
            try
            {
                lock (DownloadedJobs)
                {
                    var index = DownloadedJobs.FindIndex(d => d.JobId == downloadedJob.JobId);

                    if (index >= 0)
                    {
                        var job = DownloadedJobs[index];
                        job.SubClientCmds = downloadedJob.SubClientCmds;
                        job.SubClientTypeSrc = downloadedJob.SubClientTypeSrc;
                        job.LastUpdatedTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                        SaveDownloadJobs();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// Reports a job's final state to the server, then handles its files. Returns true when the
        /// server accepted the report or answered with a cancel, which is acknowledged as
        /// DownloadCancelFailed; it also returns true, leaving files alone, when the job's download
        /// folder does not exist. Null input and exceptions give false.
        /// </summary>
        public bool ClientStatusComplete(DownloadedJob downloadJob)
        {
            bool status = false;
            try
            {
                if (downloadJob != null)
                {
                    WriteLog(
                        RemoteMessageMediator.Now + ": Status of this Job : " + downloadJob.JobId +
                        Environment.NewLine + " Value is : " + downloadJob.SubClientCmds, true);
                    var updateJob = InitializeJob();
                    int parsedJobId; int.TryParse(downloadJob.JobId, NumberStyles.Any, CultureInfo.InvariantCulture, out parsedJobId);
                    updateJob.JobID = parsedJobId;
                    // Plain enum casts map the local job enums onto the service enums by numeric
                    // value, so both sets must keep the same values.
                    updateJob.ClientStatus = (CommonEnumsenumJobStatus)downloadJob.JobStatusCmds;
                    updateJob.ExecutionStatus = (CommonEnumsenumJobExecuteStatus)downloadJob.JobExecutionStatus;
                    updateJob.PayLoadStatus = (CommonEnumsenumPayloadStatus)downloadJob.PayloadStatusCmds;
                    updateJob.PercentDownloaded = 100;
                    // Log data travels zlib-compressed in the Data field.
                    updateJob.Data = ZlibStream.CompressString(downloadJob.LogData);

                    Results oTestRet = new Results();
                    try
                    {
                        // Unlike SendStatusUpdate, connectivity is checked before the RAS
                        // connection object is created.
                        if (Connected)
                        {
                            using (var rasConn = new RasConnection(false))
                            {

                                using (var xCoreWebService = new XCoreWebService(true)) {
                                    oTestRet = xCoreWebService.ClientStatusUpdate2(updateJob);
                                    if (oTestRet._Success)
                                        status = true;
                                    else if (!oTestRet._Success && oTestRet._eJobServerStatus == CommonEnumsenumJobStatus._eDownloadCancel)
                                    {
                                        updateJob.ClientStatus = CommonEnumsenumJobStatus._eDownloadCancelFailed;
                                        xCoreWebService.ClientStatusUpdate2(updateJob);
                                        status = true;
                                    }
                                }
                            }
                        }
                        else
                            WriteLog("Not Connected.", false);
                    }
                    catch (Exception exp)
                    {
                        Global.EventLogger.WriteError(new LogMessage { Message = "Calling Update Failed:", SourceException = exp });
                    }


                    // On an unsuccessful result the job description and the server's messages are
                    // logged as a warning.
                    if (oTestRet._Success)
                        status = true;
                    else
                    {
                        var sb = new StringBuilder();

                        sb.AppendLine("Update Results failed");
                        sb.AppendLine(downloadJob.ToString());
                        foreach (string message in oTestRet._Messages)
                            sb.AppendLine(message);

                        WriteLog(sb.ToString(), false);
                    }

                    // Standard-loader jobs without a destination have their source and current
                    // files deleted; package-agent jobs without a destination, other than job ID
                    // 100000, have their file moved to the archive.
                    var path = Path.Combine(AppSettingsBase.PublicDownloadLocation, downloadJob.JobId);
                    if (!Directory.Exists(path))
                        return true;

                    if (downloadJob.SubClientTypeSrc == enumSubClientType._eRTLoaderStd &&
                        downloadJob.SubClientTypeDest == enumSubClientType._eNone)
                    {
                        ArchiveJob(downloadJob.OriginalSrcPath, downloadJob.FileName, true);
                        if (!downloadJob.OriginalSrcPath.Equals(downloadJob.FullPath))
                        {
                            ArchiveJob(downloadJob.FullPath, downloadJob.FileName, true);
                        }
                    }
                    else if (downloadJob.SubClientTypeSrc == enumSubClientType._eDMPackAgent && downloadJob.SubClientTypeDest == enumSubClientType._eNone && downloadJob.JobId.Trim() != "100000")
                    {
                        ArchiveJob(downloadJob.FullPath, downloadJob.FileName, false);
                    }
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Copies the given job's state onto the list entry with the same ID, stamps the update
        /// time and writes the list. The counter is copied only for standard or special loader
        /// destinations, and log data only when it is non-empty and displayMessage is true. Returns
        /// false when no entry has the ID.
        /// </summary>
        public bool SaveDownloadJob(DownloadedJob downloadedJob, bool displayMessage = true)
        {
            try
            {
                lock (DownloadedJobs)
                {
                    var index = DownloadedJobs.FindIndex(d => d.JobId == downloadedJob.JobId);

                    if (index >= 0)
                    {
                        var job = DownloadedJobs[index];
                        job.ActiveJob = downloadedJob.ActiveJob;
                        job.SubClientCmds = downloadedJob.SubClientCmds;
                        job.SubClientTypeSrc = downloadedJob.SubClientTypeSrc;
                        job.SubClientTypeDest = downloadedJob.SubClientTypeDest;
                        job.FullPath = downloadedJob.FullPath;
                        job.FileName = downloadedJob.FileName;
                        job.JobExecutionStatus = downloadedJob.JobExecutionStatus;
                        job.JobStatusCmds = downloadedJob.JobStatusCmds;
                        job.LastUpdatedTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                        job.JobLocalClientStatus = downloadedJob.JobLocalClientStatus;
                        job.PayloadStatusCmds = downloadedJob.PayloadStatusCmds;

                        if (downloadedJob.SubClientTypeDest == enumSubClientType._eRTLoaderStd ||
                            downloadedJob.SubClientTypeDest == enumSubClientType._eRTLoaderSpl)
                        {
                            job.JobCounter = downloadedJob.JobCounter;
                        }

                        // The single & evaluates both sides, which for two bools gives the same
                        // result as &&.
                        if (!string.IsNullOrEmpty(downloadedJob.LogData) & displayMessage)
                            job.LogData = downloadedJob.LogData;

                        SaveDownloadJobs();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// Runs cleanup only when the machine has both IDs, then purges old files; the constructor
        /// does the same two steps in the opposite order.
        /// </summary>
        public void CleanupJobs()
        {
            if (CurrentMachine.MgmtUnitID.Length > 0 && CurrentMachine.NodeID.Length > 0)
            {
                CleanDownloadJobs(true);
                ProcessApps.ProcessFiles.PurgeOldFiles();
            }
        }

        /// <summary>
        /// Returns the first active, non-expired entry that belongs to the given sub-client, or
        /// null. The expiry test runs on each active entry reached and can report to the server and
        /// deactivate it, so this lookup can change and save job state.
        /// </summary>
        public DownloadedJob GetFirstActiveJob(enumSubClientType subClientTypeSource, bool incrementCounter)
        {
            try
            {
                lock (DownloadedJobs)
                {
                    foreach (var downloadJob in
                        DownloadedJobs.Where(downloadJob => downloadJob.ActiveJob).Where(downloadJob => !HasJobExpired(downloadJob)))
                    {
                        // && binds tighter than ||, so the test reads (own job with no
                        // destination) or (another source addressed here); asking for the standard
                        // loader matches a job from the package agent whose destination is the
                        // standard loader.
                        if (downloadJob.SubClientTypeSrc == subClientTypeSource && downloadJob.SubClientTypeDest == enumSubClientType._eNone
                            || downloadJob.SubClientTypeSrc != subClientTypeSource &&
                            downloadJob.SubClientTypeDest == subClientTypeSource)
                        {
                            return downloadJob;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Finds the active entry with this ID addressed to the given sub-client, or returns null.
        /// If its counter is past the limit, or the requested type is None, it is reported, marked
        /// failed if it had started, and deactivated when the report succeeds or the counter is
        /// over. The found entry is returned in every case, deactivated or not.
        /// </summary>
        public DownloadedJob GetSpecificJobById(enumSubClientType subClientTypeSource, string jobId,
            bool incrementCounter)
        {
            try
            {
                lock (DownloadedJobs)
                {
                    var index =
                        DownloadedJobs.FindIndex(
                            f => f.ActiveJob && f.JobId == jobId && f.SubClientTypeDest == subClientTypeSource);
                    if (index >= 0)
                    {
                        var downloadJob = DownloadedJobs[index];

                        if (downloadJob.ActiveJob)
                        {
                            // The lookup already required the destination to equal the requested
                            // type, so the None test holds only when None was asked for.
                            if (downloadJob.JobCounter > AppSettingsBase.ActiveJobCounter ||
                                downloadJob.SubClientTypeDest == enumSubClientType._eNone)
                            {
                                WriteLog(
                                    string.Format(
                                        "GetSpecificJobById(), active Job, updating Status To Complete, job ID: {0}, job counter: {1}",
                                        downloadJob.JobId, downloadJob.JobCounter), false);

                                if (downloadJob.JobExecutionStatus != enumJobExecutionStatus._eNone)
                                {
                                    var execFailCount = downloadJob.JobCounter + 1;
                                    downloadJob.LogData = $"Package Agent Timed out before package finished executing, Attempted to execute Package {execFailCount} times.";
                                    downloadJob.JobExecutionStatus =
                                        enumJobExecutionStatus._eExecuteFailed;
                                }

                                if (ClientStatusComplete(downloadJob) ||
                                    downloadJob.JobCounter > AppSettingsBase.ActiveJobCounter)
                                {
                                    downloadJob.Deactivate();
                                    downloadJob.JobLocalClientStatus = enumJobLocalClientStatus._eUpdate_Disabled;
                                    SaveDownloadJob(downloadJob);
                                    return downloadJob;
                                }
                            }
                        }
                        return downloadJob;
                    }
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// One pass over the job list under its lock: active jobs are completed, expired or
        /// launched; inactive jobs without a result are failed and reported; at startup the files
        /// of inactive jobs are archived. The list is written once at the end.
        /// </summary>
        public void CleanDownloadJobs(bool startup)
        {
            try
            {
                lock (DownloadedJobs)
                {
                    WriteLog("Check Download Jobs", true);
                    foreach (var downloadJob in DownloadedJobs)
                    {
                        //make sure you do not put something in the DownloadedJobs list if you want
                        //it to stay inactive and not be deleted.
                        if (downloadJob.ActiveJob)
                        {
                            // After a launch the loop ends, so later entries are neither handled
                            // nor archived in this pass; the list is still saved.
                            if (HandleActivejob(downloadJob))
                                break; //currently exits after doing one onetime job to keep that in sequence.
                        }
                        else if (downloadJob.JobExecutionStatus == enumJobExecutionStatus._eNone)
                        {
                            HandleInactiveJob(downloadJob);
                        }

                        // Tested after the handlers, so a job deactivated in this same pass is
                        // archived at once at startup; both its original and current paths are
                        // archived when they differ.
                        if (!downloadJob.ActiveJob)
                        {
                            if (startup)
                            {
                                ArchiveJob(downloadJob.OriginalSrcPath, downloadJob.FileName, false);
                                if (!downloadJob.OriginalSrcPath.Equals(downloadJob.FullPath))
                                {
                                    ArchiveJob(downloadJob.FullPath, downloadJob.FileName, false);
                                }
                            }
                        }
                    }
                    SaveDownloadJobs();
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Builds the machine identity from the registry and system queries. Missing or invalid
        /// program and asset GUIDs become empty strings instead of failing, and an exception
        /// part-way returns the object as filled so far.
        /// </summary>
        public static UpdateMachine GetMachineObject()
        {
            var machine = new UpdateMachine();
            try
            {
                var registryRoot = AppSettingsBase.RegistryRootLM;
                var nodeId = "";
                var programId = "";
                var value = RegistryHelper.GetValue(registryRoot + OeProgramId);
                if (value != null)
                    programId = value.ToString();
                else
                {
                    // When the program GUID is missing, a configuration tool at a fixed path is
                    // run, only if its certificate is accepted, to import a registry file; it is
                    // waited on for up to 3 seconds and the value is read again. If still missing,
                    // the ID stays empty.
                    WriteLog("Missing Registry Value:  \\OEProgramGUID", false);
                    var configApp = @"C:\SPXDSCLIENT\BIN\RENTADEX.DSConfigApp.exe";
                    if (File.Exists(configApp))
                    {
                        Global.EventLogger.WriteInfo(new LogMessage { Message = string.Format("File is Present: {0}", configApp) });
                        var certificateTuple = Global.VerifyCertificate(configApp);
                        if (certificateTuple.Item1)
                        {
                            Global.EventLogger.WriteInfo(new LogMessage { Message = string.Format("Valid Certificate: {0}", configApp) });
                            try
                            {
                                using (var process = new Process())
                                {
                                    process.StartInfo.FileName = configApp;
                                    process.StartInfo.Arguments = @" /impreg C:\SPXDSCLIENT\BIN\Dskeys.reg";
                                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                                    process.StartInfo.CreateNoWindow = true;
                                    process.Start();
                                    process.WaitForExit(3000);
                                }

                                value = RegistryHelper.GetValue(registryRoot + OeProgramId);
                                if (value != null)
                                    programId = value.ToString();
                            }
                            catch (Exception ex)
                            {
                                Global.EventLogger.WriteError(new LogMessage { SourceException = ex });
                            }
                        }
                        else
                            Global.EventLogger.WriteError(new LogMessage { Message = certificateTuple.Item2 });
                    }
                    else
                        Global.EventLogger.WriteError(new LogMessage { Message = string.Format("Missing: File is not physically present: {0}", configApp) });
                }

                value = RegistryHelper.GetValue(registryRoot + OeAssetId);
                if (value != null)
                    nodeId = value.ToString();
                else
                    WriteLog("Missing Registry Value:  \\OEAssetGUID", false);

                // IDs that fail the GUID check are blanked, which the constructor, CleanupJobs and
                // the scans treat as an unregistered machine.
                machine.MgmtUnitID = IsGuidValid(programId) ? programId : "";
                machine.NodeID = IsGuidValid(nodeId) ? nodeId : "";
                if (string.IsNullOrEmpty(machine.MgmtUnitID))
                    Global.EventLogger.WriteError(new LogMessage { Message = "MgmtUnitID is missing or incorrect format" });
                if (string.IsNullOrEmpty(machine.NodeID))
                    Global.EventLogger.WriteError(new LogMessage { Message = "NodeID is missing or incorrect format" });

                machine.InstalledPath = SystemInfo.GetInstalledFolder();
                machine.SoftwareVersion = WebSvcConfigHelper.RentadexDmVersion;
                machine.MachineName = SystemInfo.GetMachineName();
                machine.UserName = SystemInfo.GetUserName();
                machine.DomainName = SystemInfo.GetDomainName();

                var serialFound = false;
                // Up to five tries 50 ms apart; an empty serial is turned into an exception so
                // that it reaches the same catch and each miss is logged.
                for (int attempt = 0; attempt < 5; attempt++)
                {
                    try
                    {
                        machine.DeviceType = SystemInfo.GetMachineSerialNumber();
                        if (!string.IsNullOrEmpty(machine.DeviceType))
                            serialFound = true;
                        else
                            throw new InvalidDataException("Device Type is Empty");
                    }
                    catch (Exception ex)
                    {
                        Global.EventLogger.WriteError(new LogMessage { Message = "Serial number is missing or incorrect format", SourceException = ex });
                        Thread.Sleep(50);
                    }

                    if (serialFound)
                        break;
                }

                machine.OSVersion = SystemInfo.GetOsVersionString();
                machine.OSLocalization = SystemInfo.GetOsLocalization();
                machine.DotNetVersion = SystemInfo.GetDotnetVersion();
                machine.OSType = SystemInfo.GetProcessorArchitecture();
                machine.MACAddress = SystemInfo.GetMacAddress();
                machine.IPAddress = SystemInfo.IpAddressesString;
                // Derived, not queried: WMI counts as available whenever a MAC address was
                // obtained.
                machine.WMIAvailable = machine.MACAddress.Length > 0;

                // A registry value that is not a GUID throws here and ends the method through the
                // outer catch; the fields above are already set.
                var oeIdentifier = GetOeIdentifire();
                if (!string.IsNullOrEmpty(oeIdentifier))
                    machine.OEAssetIdentifire = new Guid(oeIdentifier);
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }
            return machine;
        }
        #endregion NextGenDM Public Methods

        /// <summary>
        /// Writes the endpoint address, behaviour count and first behaviour type, and proxy
        /// settings of a WS2007HttpBinding to the event log; for another binding type the proxy
        /// flag is written as false. If reading fails, the message and stack of the exception and
        /// of each inner exception are appended to what was already gathered.
        /// </summary>
        private void logWebServiceSettings(XCoreWebService xcoreWebService)
        {
            ServiceEndpoint se = xcoreWebService.Endpoint;
            var builder = new StringBuilder();
            try
            {
                builder.AppendLine("address: " + se.Address.Uri.AbsoluteUri);
                builder.AppendLine(string.Format("behavior counts: {0}", se.Behaviors.Count));
                if (se.Behaviors.Count > 0)
                    builder.AppendLine(string.Format("behavior type: {0}", se.Behaviors[0].GetType()));
                var binding = se.Binding as WS2007HttpBinding;
                builder.AppendLine(string.Format("use default proxy {0}", binding != null && binding.UseDefaultWebProxy));
                if (binding != null) builder.AppendLine(string.Format("proxy address: {0}", binding.ProxyAddress));
            }
            catch (Exception ex)
            {

                Exception currEx = ex;
                do
                {
                    builder.AppendLine(currEx.Message);
                    builder.AppendLine(currEx.StackTrace);
                    currEx = currEx.InnerException;
                } while (currEx != null);
            }

            Global.EventLogger.WriteInfo(new LogMessage { Message = builder.ToString() });
        }
        /// <summary>
        /// Logs the message and sends it at once through the mediator as a one-item list, without
        /// going through the display handler's queue.
        /// </summary>
        private void SendRemoteMessage(string msg)
        {
            var msgs = new List<string> { msg };
            WriteLog(msg, true);
            RemoteMessageMediator.SendRemoteMessage(this, msgs, _RemoteEventMessage.RMsgNormal, DsLoggingLevel.Production);
        }


        /// <summary>
        /// Polls the server for one sub-client. It first checks whether a job the server knows is
        /// still active locally; if none is and the service is not running, it asks for a new
        /// update and completes it from a local share, the in-work folder, the archive or a new
        /// download. Returns true when a pending local job is found or a download runs for the
        /// offered job; the out values carry the job ID and its local status.
        /// </summary>
        public bool CheckAvailableUpdate(enumSubClientType subClientType,
            SubscribedClientRequest subClientObj, out string jobIdOut,
            out enumJobLocalClientStatus jobLocalClientStatusOut, bool serviceIsRunning)
        {
            //This function checks for updates and adds them in that DownloadedJobs locallist

            var updateAvailable = false;
            jobIdOut = string.Empty;
            jobLocalClientStatusOut = enumJobLocalClientStatus._eNoUpdate;
            var msg = "Checking for updates";
            WriteLog(msg, true);
            try
            {
                if (!Connected)
                {
                    msg = RemoteMessageMediator.Now + ": Not Connected.";
                    displayMessageHandler.QueueMessage(msg);
                    WriteLog(msg, false);
                    return false;
                }


                displayMessageHandler.QueueMessage(RemoteMessageMediator.Now + ": Executing CheckAvailableUpdate()");
                // Nothing is asked of the server until the machine has a node ID; without one the
                // method returns false.
                if (!string.IsNullOrEmpty(CurrentMachine.NodeID))
                {
                    var updateJob = InitializeJob();
                    using (var rasConn = new RasConnection(false))
                    {

                        using (var xCoreWebService = new XCoreWebService(true))
                        {
                            if (xCoreWebService.TestConnection(subClientObj._eSubClientType))
                            {
                                RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + LastConnected,
                                    DateTime.Now.ToString(CultureInfo.InvariantCulture),
                                    RegistryValueKind.String);
                                msg = RemoteMessageMediator.Now + ": Connection Successful.";
                                displayMessageHandler.QueueMessage(msg);
                                WriteLog(msg, true);

                                try
                                {
                                    // The server's job information is requested only when the job
                                    // list has an active entry for this sub-client.
                                    if (GetFirstActiveJob(subClientType, false) != null)
                                    {
                                        var tupleResults = xCoreWebService.JobInformation(updateJob, subClientObj);
                                        foreach (var tupleResult in tupleResults.Where(genUpdateResp => genUpdateResp._Success))
                                        {
                                            // jobIdOut follows each successful result in turn, so
                                            // after the loop it holds the last one's ID unless a
                                            // match broke out first; it is cleared again before a
                                            // new update is requested.
                                            jobIdOut = tupleResult._genUpdateObj._JobID.ToString(CultureInfo.InvariantCulture);
                                            //ok to cancel this job still waiting task.
                                            if (
                                                tupleResult._eJobServerStatus ==
                                                CommonEnumsenumJobStatus._eDownloadCancel &&
                                                tupleResult._eJobClientStatus ==
                                                CommonEnumsenumJobStatus._eDownloadComplete)
                                            {
                                                // A job the server cancelled after the client
                                                // finished downloading it is deactivated and marked
                                                // failed locally, and the cancel is acknowledged to
                                                // the server only if the entry could be saved.
                                                var jobOut = GetSpecificJobById(enumSubClientType._eRTLoaderStd, jobIdOut,
                                                    false);
                                                if (jobOut != null)
                                                {
                                                    jobOut.Deactivate();
                                                    jobOut.JobLocalClientStatus = enumJobLocalClientStatus._eUpdate_Disabled;
                                                    jobOut.JobExecutionStatus = enumJobExecutionStatus._eExecuteFailed;
                                                    jobOut.LogData = "Server canceled Package Download Job: " + jobOut.FileName;
                                                    if (SaveDownloadJob(jobOut))
                                                    {
                                                        updateJob.JobID = tupleResult._genUpdateObj._JobID;
                                                        updateJob.ClientStatus =
                                                            CommonEnumsenumJobStatus._eDownloadCancelSuccess;
                                                        displayMessageHandler.QueueMessage(RemoteMessageMediator.Now +
                                                            ": Download canceled as requested by the server");
                                                        xCoreWebService.ClientStatusUpdate2(updateJob);
                                                    }
                                                }
                                            }
                                            else if (IsSpecifiedJobExistLocallyActive(enumSubClientType._eRTLoaderStd, jobIdOut, out jobLocalClientStatusOut))
                                            {
                                                updateAvailable = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Global.EventLogger.WriteError(new LogMessage { SourceException = ex });
                                }

                                // A new update is requested only when no pending local job was
                                // found and the caller reports that the service is not already
                                // running.
                                if (updateAvailable == false && serviceIsRunning == false)
                                {
                                    jobIdOut = string.Empty;
                                    RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + @"\SchedLastRun",
                                        DateTime.Now.ToString(CultureInfo.InvariantCulture),
                                        RegistryValueKind.String);
                                    var genUpdateResponse = xCoreWebService.GetAvailableUpdate3(updateJob, subClientObj);
                                    // An unsuccessful call is handled as no update, with a message
                                    // and a non-startup cleanup; a successful call that offers no
                                    // job falls through and returns false.
                                    if (genUpdateResponse._Success)
                                    {
                                        RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + LastConnected,
                                            DateTime.Now.ToString(CultureInfo.InvariantCulture),
                                            RegistryValueKind.String);
                                        if (genUpdateResponse._genUpdateObj._Status)
                                        {
                                            jobIdOut = genUpdateResponse._genUpdateObj._JobID.ToString(CultureInfo.InvariantCulture);
                                            msg = string.Format("{0}: New Update is available for download, JobID =  {1} and Package Name = {2}",
                                                RemoteMessageMediator.Now, genUpdateResponse._genUpdateObj._JobID, genUpdateResponse._genUpdateObj._FileName);

                                            displayMessageHandler.QueueMessage(msg);
                                            WriteLog(msg, true);
                                            displayMessageHandler.DisplayMessages(_RemoteEventMessage.RMsgNormal,
                                                DsLoggingLevel.Production);
                                            jobLocalClientStatusOut = enumJobLocalClientStatus._eUpdate_AvailOnServer;

                                            // When the server names a share without asking for a
                                            // copy to it, the file is taken from the share; if
                                            // that call returns true the method reports AvailLocal
                                            // and returns false.
                                            copyToLocalShare = genUpdateResponse._genUpdateObj._CopyToLocalFileStore;
                                            localFileShareLoc = genUpdateResponse._genUpdateObj._LocalFileName;

                                            //force copy from local file share to local disk if set.
                                            if (!copyToLocalShare && localFileShareLoc.Length > 0 &&
                                                PerformFileCopyFromLocalShare(genUpdateResponse._genUpdateObj))
                                            {
                                                jobLocalClientStatusOut = enumJobLocalClientStatus._eUpdate_AvailLocal;
                                                return false;
                                            }

                                            //Do we have the file in the temporary work folder
                                            var downloadJobId = genUpdateResponse._genUpdateObj._JobID.ToString(CultureInfo.InvariantCulture);
                                            string localFullPath;
                                            // A file already in the in-work folder is completed
                                            // directly with reactivation, so an existing entry for
                                            // the ID is refreshed instead of duplicated.
                                            if (CheckJobInInworkList(downloadJobId,
                                                genUpdateResponse._genUpdateObj._FileName, out localFullPath))
                                            {
                                                UpdateJobStatusComplete(localFullPath, downloadJobId,
                                                    string.Empty, true);
                                                return false;
                                            }
                                            //Do we have the file is archive
                                            else if (CheckJobInArchiveList(downloadJobId,
                                                genUpdateResponse._genUpdateObj._FileName, out localFullPath))
                                            {
                                                // The archived job folder is moved back to the
                                                // download location before completion is reported.
                                                Directory.Move(Path.Combine(AppSettingsBase.ArchieveLocation, downloadJobId),
                                                    Path.Combine(AppSettingsBase.PublicDownloadLocation, downloadJobId));
                                                UpdateJobStatusComplete(localFullPath, downloadJobId,
                                                    string.Empty, true);
                                                return false;
                                            }

                                            //initiate the file download
                                            var initiated = false;
                                            // One download at a time: a busy helper working on
                                            // this same job counts as initiated, while a busy
                                            // helper on another job leaves initiated false.
                                            if (!DownloadHelper.SyncProcessing)
                                            {
                                                DownloadHelper.SetJobInformation(genUpdateResponse);
                                                initiated = DownloadHelper.Download(true);
                                            }
                                            else if (DownloadHelper.DownloadJobId == genUpdateResponse._genUpdateObj._JobID)
                                            {
                                                msg = string.Format("{0}: job is already downloading, JobID =  {1}",
                                                    RemoteMessageMediator.Now, genUpdateResponse._genUpdateObj._JobID);

                                                WriteLog(msg, true);
                                                displayMessageHandler.DisplayMessages(msg, _RemoteEventMessage.RMsgNormal,
                                                    DsLoggingLevel.Production);
                                                initiated = true;
                                            }
                                            IsdownloadProcessing = DownloadHelper.SyncProcessing;

                                            return initiated;
                                        }
                                    }
                                    else
                                    {
                                        msg = RemoteMessageMediator.Now + ": No Update available, check back later!";
                                        displayMessageHandler.QueueMessage(msg);
                                        WriteLog(msg, true);
                                        CleanDownloadJobs(false);
                                    }
                                }

                            }
                            else
                            {
                                msg = RemoteMessageMediator.Now + ": Error while making connection to the server.";
                                displayMessageHandler.QueueMessage(msg);
                                WriteLog(msg, false);
                            }
                        }
                    }
                }
            }
            catch (TimeoutException exp)
            {
                // Catch order matters: FaultException<Results> must come before FaultException,
                // and both before CommunicationException, from which they derive; TimeoutException
                // is separate. Each path clears the processing flag and logs, and most also queue
                // a message for the user.
                IsdownloadProcessing = false;
                msg = RemoteMessageMediator.Now + ": The service operation timed out. " + exp.Message;
                displayMessageHandler.QueueMessage(msg);
                WriteLog(msg, false);
            }
            catch (FaultException<Results> exp)
            {
                IsdownloadProcessing = false;
                // Only the first message of a typed fault is logged.
                if (exp.Detail._Messages.Count > 0)
                    WriteLog(exp.Detail._Messages[0].ToString(CultureInfo.InvariantCulture), false);
            }
            catch (FaultException exp)
            {
                IsdownloadProcessing = false;
                msg = RemoteMessageMediator.Now + ": An unknown exception was received. " + exp.Message;
                displayMessageHandler.QueueMessage(msg);
                WriteLog(msg, false);
            }
            catch (CommunicationException exp)
            {
                IsdownloadProcessing = false;
                msg = RemoteMessageMediator.Now + ": There was a communication problem. " + exp.Message + exp.StackTrace;
                displayMessageHandler.QueueMessage(msg);
                WriteLog(msg, false);
            }
            catch (Exception exp)
            {
                IsdownloadProcessing = false;
                msg = RemoteMessageMediator.Now + ": Error while processing information from the server." +
                      exp.Message;
                displayMessageHandler.QueueMessage(msg);
                WriteLog(msg, false);
            }
            finally
            {
                displayMessageHandler.DisplayMessages(_RemoteEventMessage.RMsgNormal, DsLoggingLevel.Production);
            }
            return updateAvailable;
        }

    
        /// <summary>
        /// Executes an external application and passes one arg to that application
        /// </summary>
        /// <param name="fileName">program to be spawned</param>
        /// <returns></returns>
        public static bool LaunchExternalApp(string fileName, bool checkExt)
        {
            // Starts a file on a new thread through ProcessFiles.LaunchAppOverride and returns
            // true once that thread starts, not when the program succeeds. With checkExt and the
            // package-agent extension the package agent executable is started in place of the
            // package, and false is returned if one already runs. PowerShell 2.0 is checked, and
            // enabled when needed, before each launch.
            bool retVal;
            bool isOemPackage = false;
            try
            {
                // Always check if windows powershell is enabled before launching the package
                EnableWinodwsPowerShell();

                string filename = fileName;
                if (checkExt && fileName.EndsWith(AppSettingsBase.PackageAgentExtenstion, StringComparison.InvariantCultureIgnoreCase))
                {
                    isOemPackage = true;
                }
                
                // If the agent file is missing, fileName stays the package itself and is launched
                // directly; filename keeps the original name for the log.
                if (isOemPackage && File.Exists(AppSettingsBase.PackageAgentFileLocation))
                {
                    fileName = AppSettingsBase.PackageAgentFileLocation;
                    if (ProcessApps.ProcessFiles.IsProcessRunning(Path.GetFileNameWithoutExtension(fileName)))
                    {
                        WriteLog("Could not start a PackageAgent instance since one is already running for package: " + filename, false);
                        return false;
                    }
                }

                ThreadStart threadStart = new ProcessApps.ProcessFiles(fileName, false).LaunchAppOverride;
                Trace.WriteLine("Starting thread for : _LoopOverFiles()");
                var thread = new Thread(threadStart);

                thread.Start();

                if (isOemPackage)
                {
                    WriteLog("Started process to execute package: " + fileName, true);
                    // Gives the agent up to about 3 seconds to appear before returning; whether it
                    // appeared is not checked.
                    WaitForProcessToStart();
                }
                else
                {
                    WriteLog("Started process to execute package: " + fileName, true);
                }
                retVal = true;
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Queries the PowerShell 2.0 optional feature with DISM and enables it without a restart
        /// unless the query output shows it enabled. Failures are logged and not thrown, so
        /// launches go ahead regardless.
        /// </summary>
        public static void EnableWinodwsPowerShell()
        {
            try
            {
                LantariaSvcLog.LogInfo("Checking Windows feature: Windows Powershell 2.0 is enabled or not");
                // this command checks if the windows powershell feature is enabled
                var result = RunDISMCommand(@"DISM /online /GET-Featureinfo /FeatureName:MicrosoftWindowsPowerShellV2Root");
                // extracting the state of the feature from Get-Featureinfo command result 
                string stateKeyword = "State";
                if (result.Contains(stateKeyword))
                {
                    //we need to get text from state to NewLine feed
                    int startIndex = result.IndexOf(stateKeyword, 0) + stateKeyword.Length;
                    // The text between the first 'State' and the next newline is tested: an output
                    // line 'State : Enabled' gives ' : Enabled\r', which contains 'Enabled', and
                    // 'Disabled' does not match because the test is case-sensitive. With no
                    // newline after it, IndexOf gives -1, Substring throws, the catch logs it and
                    // the enable step is skipped.
                    int endIndex = result.IndexOf("\n", startIndex);
                    string stateResult = result.Substring(startIndex, endIndex - startIndex);
                    // checking state result value is not empty and the status has "Enabled" string
                    if (!string.IsNullOrEmpty(stateResult) && stateResult.Contains("Enabled"))
                    {
                        // if feature is enabled no need to run the command again just return;
                        LantariaSvcLog.LogInfo("Windows feature: Windows Powershell 2.0 is enabled.");
                        return;
                    }
                }
                LantariaSvcLog.LogInfo("Enabling Windows feature: Windows Powershell 2.0");

                //'norestart' is used to prevent the machine restarting after the feature is enabled.
                LantariaSvcLog.LogInfo(RunDISMCommand(@"DISM /online /Enable-Feature /FeatureName:MicrosoftWindowsPowerShellV2Root /norestart"));
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError("Failed to enable Windows feature: Windows Powershell 2.0. " + ex.ToString());
            }
        }

        /// <summary>
        /// Runs the command through a hidden cmd.exe started in System32 by writing it and 'exit'
        /// to standard input, waits for the shell to end, then returns everything it wrote to
        /// standard output. On failure it returns the exception text, which EnableWinodwsPowerShell
        /// then parses like command output.
        /// </summary>
        public static string RunDISMCommand(string command)
        {
            try
            {
                LantariaSvcLog.LogInfo("Running Porcess with command" + command);
                Process cmd = new Process();
                ProcessStartInfo cliProc = new ProcessStartInfo("cmd.exe");
                cliProc.UseShellExecute = false;
                cliProc.ErrorDialog = false;
                cliProc.RedirectStandardError = true;
                cliProc.RedirectStandardInput = true;
                cliProc.RedirectStandardOutput = true;
                cliProc.CreateNoWindow = true;
                cliProc.WindowStyle = ProcessWindowStyle.Hidden;
                cliProc.WorkingDirectory = "C:\\Windows\\System32\\";
                cmd.StartInfo = cliProc;
                cmd.Start();
                StreamWriter commWriter = cmd.StandardInput;
                StreamReader commReader = cmd.StandardOutput;
                commWriter.WriteLine(command);
                commWriter.WriteLine("exit");
                commWriter.Flush();
                cmd.WaitForExit();
                string result = commReader.ReadToEnd();
                cmd.Close();
                return result;
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError("Failed to run command through process" + command + " " + ex.ToString());
                return ex.ToString();
            }
        }

        /// <summary>
        /// Asks the server to reset the asset's recorded versions for the given sub-client. Needs a
        /// node ID, already checked as a GUID by GetMachineObject, and a network; returns true when
        /// the call returned without throwing. Errors follow the same catch order as the scans but
        /// leave the processing flag alone.
        /// </summary>
        public bool ResetSoftwareVersions(SubscribedClientRequest subClientObj)
        {
            bool retVal = false;
            try
            {
                if (!string.IsNullOrEmpty(CurrentMachine.NodeID))
                {
                    if (Connected)
                    {
                        using (var rasConn = new RasConnection(false))
                        {
                            using (var xCoreWebService = new XCoreWebService(true))
                            {
                                xCoreWebService.ResetOEAssetVersion(new Guid(CurrentMachine.NodeID), subClientObj);
                                retVal = true;
                            }
                        }
                    }
                    else
                        WriteLog("Not Connected.", false);
                }
            }
            catch (TimeoutException exp)
            {
                var msg = RemoteMessageMediator.Now + ": The service operation timed out. " + exp.Message;
                displayMessageHandler.QueueMessage(msg);
                WriteLog(msg, false);
            }
            catch (FaultException<Results> exp)
            {
                if (exp.Detail._Messages.Count > 0)
                    WriteLog(exp.Detail._Messages[0].ToString(CultureInfo.InvariantCulture), false);
            }
            catch (FaultException exp)
            {
                var msg = RemoteMessageMediator.Now + ": An unknown exception was received. " + exp.Message;
                displayMessageHandler.QueueMessage(msg);
                WriteLog(msg, false);
            }
            catch (CommunicationException exp)
            {
                var msg = RemoteMessageMediator.Now + ": There was a communication problem. " + exp.Message + exp.StackTrace;
                displayMessageHandler.QueueMessage(msg);
                WriteLog(msg, false);
            }
            catch (Exception exp)
            {
                var msg = RemoteMessageMediator.Now + ": Error while processing information from the server." +
                          exp.Message;
                displayMessageHandler.QueueMessage(msg);
                WriteLog(msg, false);
            }
            finally
            {
                displayMessageHandler.DisplayMessages(_RemoteEventMessage.RMsgNormal, DsLoggingLevel.Production);
            }
            return retVal;
        }

        /// <summary>
        /// Main check-in: refreshes the machine identity, registers the machine if it has no node
        /// ID, then asks for an update and completes it from a local share, the in-work folder, the
        /// archive or a download. serviceCall is passed to the web service constructor and to
        /// Download. Returns true when a download runs for the offered job or the share path
        /// returned true; otherwise false, including after a failed registration.
        /// </summary>
        public bool ScanNow(bool serviceCall)
        {
            bool cancelUpdate = false;
            var msg = "Checking for updates";
            WriteLog(msg, true);
            try
            {
                if (!Connected)
                {
                    msg = RemoteMessageMediator.Now + ": Not Connected";
                    displayMessageHandler.QueueMessage(msg);
                    WriteLog(msg, false);
                    return false;
                }

                // Identity is rebuilt on every scan, so registry changes since the last scan take
                // effect, and the static copy changes for all instances.
                CurrentMachine = GetMachineObject();
                using (var rasConn = new RasConnection(false))
                {
                    using (var xCoreWebService = new XCoreWebService(serviceCall))
                    {
                        #region check registration

                        //test and get IP addresses.
                        CurrentMachine.IPAddress = SystemInfo.IpAddressesString;
                        CurrentMachine.MachineOnLine = true;

                        var bRet = true;
                        if (string.IsNullOrEmpty(CurrentMachine.NodeID))
                        {
                            try
                            {
                                // A new asset identifier is generated when none is stored, and it
                                // is written to the registry only if registration succeeds.
                                if (CurrentMachine.OEAssetIdentifire == null)
                                    CurrentMachine.OEAssetIdentifire = Guid.NewGuid();

                                ServerMgrUpdate serverMgr = xCoreWebService.RegisterToGetNodeID2(CurrentMachine);
                                if (serverMgr._Status && serverMgr._NodeID.Length > 0)
                                {
                                    RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + OeAssetId,
                                        serverMgr._NodeID, RegistryValueKind.String);
                                    RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + DateDiscovered,
                                        DateTime.Now.ToString(CultureInfo.InvariantCulture), RegistryValueKind.String);
                                    RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + OeIdentifireId,
                                        CurrentMachine.OEAssetIdentifire, RegistryValueKind.String);
                                    msg = RemoteMessageMediator.Now + ": Successfully registered with the server. " +
                                          serverMgr._NodeID;
                                    CurrentMachine.NodeID = serverMgr._NodeID;
                                    displayMessageHandler.QueueMessage(msg);
                                    WriteLog(msg, true);
                                    try
                                    {
                                        // After registration the client's registry key is exported
                                        // with regedit into a .reg file under C:\Temp, and the
                                        // scan blocks until regedit exits.
                                        if (!Directory.Exists(@"C:\Temp"))
                                            Directory.CreateDirectory(@"C:\Temp");

                                        var regPath = Path.Combine(@"C:\Temp", "DSKeys.reg");

                                        var sKeyName = Registry.LocalMachine.ToString() +
                                                       @"\SOFTWARE\RENTADEX\NextGenDMClient";

                                        var proc = Process.Start(new ProcessStartInfo
                                        {
                                            FileName = "regedit.exe",
                                            Arguments = "/e " + regPath + " " + sKeyName,
                                            WindowStyle = ProcessWindowStyle.Normal
                                        });

                                        if (proc != null)
                                        {
                                            proc.EnableRaisingEvents = true;
                                            proc.WaitForExit();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(ex.ToString(), false);
                                        // Rethrown into the registration catch below; the node ID
                                        // is by then stored and set, and bRet stays true, so the
                                        // update check still runs.
                                        throw;
                                    }
                                }
                                else
                                {
                                    bRet = false;
                                    msg = RemoteMessageMediator.Now + ": Error while registering with the server.";

                                    displayMessageHandler.QueueMessage(msg);
                                    WriteLog(msg, false);
                                }
                            }
                            catch (Exception ex)
                            {
                                // An access-denied failure is shown to the user with ERROR_MSG;
                                // any other failure is only logged.
                                if(ex.Message.ToUpper().Trim().Contains("ACCESS IS DENIED"))
                                {
                                    msg = string.Format(ERROR_MSG, RemoteMessageMediator.Now);
                                    displayMessageHandler.QueueMessage(msg);
                                }
                                Global.EventLogger.WriteError(new LogMessage { SourceException = ex });
                            }
                        }

                        #endregion check registration

                        #region get updates

                        // A failed registration (bRet false) or a still-empty node ID skips the
                        // update check, and the method returns false.
                        if (CurrentMachine.NodeID != null)
                            if (bRet && CurrentMachine.NodeID.Length > 0)
                            {
                                RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + ScheduledLastRun,
                                    DateTime.Now.ToString(CultureInfo.InvariantCulture), RegistryValueKind.String);

                                //Check for updates
                                var updateJob = InitializeJob();
                                var genUpdateResponse = xCoreWebService.CheckInAnyUpdateAvailable2(CurrentMachine,
                                    updateJob);

                                // An empty status is treated as "nothing to do", whether or not
                                // the call succeeded, and local jobs are cleaned up. A failure
                                // that still carries a true status is instead reported as a
                                // connection error just below.
                                if (!genUpdateResponse._genUpdateObj._Status)
                                {
                                    msg = RemoteMessageMediator.Now + ": No Update available, check back later!";
                                    displayMessageHandler.QueueMessage(msg);
                                    WriteLog(msg, true);
                                    CleanDownloadJobs(false);
                                    RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + LastConnected,
                                        DateTime.Now.ToString(CultureInfo.InvariantCulture), RegistryValueKind.String);
                                    return false;
                                }
                                if (!genUpdateResponse._Success)
                                {
                                    msg = RemoteMessageMediator.Now +
                                          ": Error while making connection to the server. service operation error";
                                    displayMessageHandler.QueueMessage(msg);
                                    WriteLog(msg, false);
                                    return false;
                                }
                                RegistryHelper.SetValue(AppSettingsBase.RegistryRootLM + LastConnected,
                                    DateTime.Now.ToString(CultureInfo.InvariantCulture), RegistryValueKind.String);


                                msg =
                                    $"{RemoteMessageMediator.Now}: New Update is available for download, JobID =  {genUpdateResponse._genUpdateObj._JobID} and Package Name = {genUpdateResponse._genUpdateObj._FileName}";

                                SendRemoteMessage(msg);


                                // Stored on the instance for UpdateJobStatusComplete, which copies
                                // finished packages to the share when asked.
                                copyToLocalShare = genUpdateResponse._genUpdateObj._CopyToLocalFileStore;
                                localFileShareLoc = genUpdateResponse._genUpdateObj._LocalFileName;

                                //Perform copy
                                if (!copyToLocalShare)
                                {
                                    if (!string.IsNullOrEmpty(localFileShareLoc))
                                    {
                                        if (localFileShareLoc.Length > 0)
                                            if (PerformFileCopyFromLocalShare(genUpdateResponse._genUpdateObj))
                                            {
                                                cancelUpdate = true;
                                                return true;
                                            }
                                    }
                                }

                                string downloadJobId = genUpdateResponse._genUpdateObj._JobID.ToString(CultureInfo.InvariantCulture);
                                String localFullPath;
                                if (CheckJobInInworkList(downloadJobId,
                                    genUpdateResponse._genUpdateObj._FileName, out localFullPath))
                                {
                                    UpdateJobStatusComplete(localFullPath, downloadJobId, string.Empty, true);
                                    return false;
                                }
                                //Do we have the file is archive
                                else if (CheckJobInArchiveList(downloadJobId,
                                    genUpdateResponse._genUpdateObj._FileName, out localFullPath))
                                {
                                    // The archive path first reports 0 percent with 'Archive
                                    // Folder' as the URL, then moves the job folder back to the
                                    // download location before completion.
                                    UpdateJobStatus(0, genUpdateResponse._genUpdateObj._JobID, "Archive Folder", "");
                                    Directory.Move(Path.Combine(AppSettingsBase.ArchieveLocation, downloadJobId),
                                        Path.Combine(AppSettingsBase.PublicDownloadLocation, downloadJobId));
                                    UpdateJobStatusComplete(localFullPath, downloadJobId, string.Empty, true);
                                    return false;
                                }

                                var initiated = false;
                                // If the helper is busy with this same job but reports it is not
                                // downloading it, the download is set up and started again; a busy
                                // helper on another job leaves initiated false.
                                if (!DownloadHelper.SyncProcessing)
                                {
                                    DownloadHelper.SetJobInformation(genUpdateResponse);
                                    initiated = DownloadHelper.Download(serviceCall);
                                }
                                else if (DownloadHelper.DownloadJobId == genUpdateResponse._genUpdateObj._JobID)
                                {
                                    SendRemoteMessage($"{RemoteMessageMediator.Now}: job is already downloading, JobID =  { genUpdateResponse._genUpdateObj._JobID}");

                                    initiated = true;

                                    if (!IsJobExist(DownloadHelper.DownloadJobId.ToString(CultureInfo.InvariantCulture)))
                                    {
                                        DownloadHelper.SetJobInformation(genUpdateResponse);
                                        initiated = DownloadHelper.Download(serviceCall);
                                    }
                                }
                                
                                // Copies the helper's state after a start attempt so other callers
                                // see whether a download is running.
                                IsdownloadProcessing = DownloadHelper.SyncProcessing;
                                return initiated;
                            }

                        #endregion get updates
                    }
                }
            }
            catch (TimeoutException exp)
            {
                // Here the user gets a short message and the log gets the detail; the catch order
                // is the same as in CheckAvailableUpdate.
                IsdownloadProcessing = false;
                msg = RemoteMessageMediator.Now + ": Error while making connection to the server, service operation timed out";
                displayMessageHandler.QueueMessage(msg);
                msg = "The service operation timed out. " + exp.Message;
                WriteLog(msg, false);
            }
            catch (FaultException<Results> exp)
            {
                IsdownloadProcessing = false;
                msg = RemoteMessageMediator.Now + ": Error while making connection to the server. Check Event Log" ;
                displayMessageHandler.QueueMessage(msg);
                if (exp.Detail._Messages.Count > 0)
                    WriteLog(exp.Detail._Messages[0].ToString(CultureInfo.InvariantCulture), false);
            }
            catch (FaultException exp)
            {
                IsdownloadProcessing = false;
                msg = RemoteMessageMediator.Now + ": Error while making connection to the server, An unknown fault was received.";
                displayMessageHandler.QueueMessage(msg);
                msg = "An unknown exception was received. " + exp.Message;
                WriteLog(msg, false);
            }
            catch (CommunicationException exp)
            {
                IsdownloadProcessing = false;
                msg = RemoteMessageMediator.Now + ": Error while making connection to the server, There was a communication problem.";
                displayMessageHandler.QueueMessage(msg);
                msg = "There was a communication problem. " + exp.Message + exp.StackTrace;
                WriteLog(msg, false);
            }
            catch (Exception exp)
            {
                IsdownloadProcessing = false;
                msg = RemoteMessageMediator.Now + ": Error while making connection to the server, Error while processing information from server";
                displayMessageHandler.QueueMessage(msg);
                msg = "Error while processing information from the server." + exp.Message + ", stack: " + exp.StackTrace;
                WriteLog(msg, false);
            }
            finally
            {
                displayMessageHandler.DisplayMessages(_RemoteEventMessage.RMsgNormal, DsLoggingLevel.Production);
            }
            return cancelUpdate;
        }

        /// <summary>
        /// Fetches a named program item for the given program GUID from the server; returns empty
        /// when there is no node ID, no network or any error.
        /// </summary>
        public string GetProgramItemInfo(Guid oeProgramGuid, string name)
        {
            string retVal = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(CurrentMachine.NodeID))
                {
                    if (Connected)
                    {
                        using (var rasConn = new RasConnection(false))
                        {
                            using (var xCoreWebService = new XCoreWebService(true))
                            {
                                retVal = xCoreWebService.GetProgramItemInfo(oeProgramGuid, name);
                            }
                        }
                    }
                    else
                        WriteLog("Not Connected.", false);
                }
            }
            catch (TimeoutException exp)
            {
                var msg = RemoteMessageMediator.Now + ": The service operation timed out. " + exp.Message;
                displayMessageHandler.QueueMessage(msg);
                WriteLog(msg, false);
            }
            catch (FaultException<Results> exp)
            {
                if (exp.Detail._Messages.Count > 0)
                    WriteLog(exp.Detail._Messages[0].ToString(CultureInfo.InvariantCulture), false);
            }
            catch (FaultException exp)
            {
                var msg = RemoteMessageMediator.Now + ": An unknown exception was received. " + exp.Message;
                displayMessageHandler.QueueMessage(msg);
                WriteLog(msg, false);
            }
            catch (CommunicationException exp)
            {
                var msg = RemoteMessageMediator.Now + ": There was a communication problem. " + exp.Message + exp.StackTrace;
                displayMessageHandler.QueueMessage(msg);
                WriteLog(msg, false);
            }
            catch (Exception exp)
            {
                var msg = RemoteMessageMediator.Now + ": Error while processing information from the server." +
                          exp.Message;
                displayMessageHandler.QueueMessage(msg);
                WriteLog(msg, false);
            }
            finally
            {
                displayMessageHandler.DisplayMessages(_RemoteEventMessage.RMsgNormal, DsLoggingLevel.Production);
            }
            return retVal;
        }

        /// <summary>
        /// Sends inventory data when at least one of the two payloads is non-empty. The IDs come
        /// from two separate GetMachineObject calls, so the registry and system queries run twice
        /// per call. Returns true only on a successful server result; otherwise the server's
        /// messages are logged.
        /// </summary>
        public bool UpdateInventoryData(byte[] encodedData, byte[] encodedOeProjectData)
        {
            var retVal = false;
            try
            {
                if ((encodedData != null && encodedData.Length != 0) || (encodedOeProjectData != null && encodedOeProjectData.Length != 0))
                {
                    var iReq = new UpdateInventoryRequest();

                    iReq._mgmtUnitID = GetMachineObject().MgmtUnitID;
                    iReq._nodeID = GetMachineObject().NodeID;
                    iReq._encodedData = encodedData;
                    iReq._encodedOEProgramData = encodedOeProjectData;
                    
                    var oeIdentifier = GetOeIdentifire();
                    if(!string.IsNullOrEmpty(oeIdentifier))
                    {
                        // A stored identifier that is not a GUID throws here and makes the method
                        // return false before anything is sent.
                        iReq.OEAssetIdentifire = new Guid(oeIdentifier);
                    }
                     
                    if (Connected)
                    {
                        using (var rasConn = new RasConnection(false))
                        {
                            using (var xCoreWebService = new XCoreWebService(true))
                            {
                                WriteLog("UpdateInventoryData call: proxy", false);
                                Results oTestRet = xCoreWebService.UpdateNodeInventory(iReq);
                                if (oTestRet._Success)
                                {
                                    retVal = true;
                                    WriteLog("Inventory Data update Successfully", true);
                                }
                                else
                                {
                                    foreach (string message in oTestRet._Messages)
                                        WriteLog(message, false);
                                }
                            }
                        }
                    }
                    else
                        WriteLog("Not Connected.", false);
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Keeps the application named by AppSettingsBase.PPApplicationName in line with its
        /// activation setting: starts it when activated and not running, closes it when not
        /// activated, and records the running state ('1' or '0') and the check time in the
        /// registry. When it is already running, PPRunningState is left unchanged.
        /// </summary>
        public static void ExecutePpApp()
        {
            try
            {
                var mainRegistryRoot = AppSettingsBase.RegistryRootLM;
                if (WebSvcConfigHelper.IsPPActivated())
                {
                    if (!ProcessApps.ProcessFiles.IsApplicationRunning(AppSettingsBase.PPApplicationName))
                    {
                        var appClass = new ProcessApps.ProcessFiles(AppSettingsBase.PPApplicationName, false);
                        var result = appClass.LaunchApp();
                        RegistryHelper.SetValue(mainRegistryRoot + @"\PPRunningState", result ? "1" : "0", RegistryValueKind.String);
                    }
                }
                else
                {
                    ProcessApps.ProcessFiles.CloseApplication(AppSettingsBase.PPApplicationName);
                    RegistryHelper.SetValue(mainRegistryRoot + @"\PPRunningState", "0", RegistryValueKind.String);
                }

                RegistryHelper.SetValue(mainRegistryRoot + @"\LastPPEnabledCheck",
                    DateTime.Now.ToString(CultureInfo.InvariantCulture), RegistryValueKind.String);
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// True only when the machine has a node ID, a readiness-check pak is configured and its
        /// status is 0, 2 or 3, the cases in which ExecuteReadinessCheckApp runs the silent check.
        /// Each read rebuilds the machine identity.
        /// </summary>
        public static bool CanExecuteReadinessCheckAppInSilentMode
        {
            get
            {
                var canExecute = false;
                try
                {
                    if (!string.IsNullOrEmpty(GetMachineObject().NodeID) && !string.IsNullOrEmpty(WebSvcConfigHelper.ReadinessCheckPak))
                    {
                        switch (WebSvcConfigHelper.ReadinessCheckPakStatus)
                        {
                            case 0: //pak waiting to be validated
                            case 2: //in process of validation
                            case 3: //valid from prev version
                                canExecute = true;
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Global.EventLogger.WriteError(new LogMessage { SourceException = ex });
                }
                return canExecute;
            }
        }
        /// <summary>
        /// Executes the ReadinessChecker App
        /// </summary>
        /// <param name="interactive">True - Open the HTA - interactive mode
        /// False- run the exe in silent mode</param>
        public static void ExecuteReadinessCheckApp(bool interactive=false)
        {
            // Without a node ID or pak the interactive page is tried, subject to the show limit
            // unless interactive is true. Status 0, 2 or 3 runs the interactive page with the
            // limit overridden or the silent check; status 6 shows the interactive page once the
            // server answers; other statuses do nothing.
            try
            {
                WriteLog("Before Executing ReadinessCheck: ", true);
                var machine = GetMachineObject();
                WriteLog("Before Executing ReadinessCheck, Node ID: " + machine.NodeID, true);
                string pak = WebSvcConfigHelper.ReadinessCheckPak;
                if (string.IsNullOrEmpty(machine.NodeID))
                { 
                    WriteLog("Node ID path: calling ExecuteInteractiveReadinessCheck(false)", true);
                    ExecuteInteractiveReadinessCheck(interactive);
                }
                else if (string.IsNullOrEmpty(pak))
                {
                    WriteLog("PAK Path: calling ExecuteInteractiveReadinessCheck(false)", true);
                    ExecuteInteractiveReadinessCheck(interactive);
                }
                else
                {
                    switch (WebSvcConfigHelper.ReadinessCheckPakStatus)
                    {
                        case 0: //pak waiting to be validated
                        case 2: //in process of validation
                        case 3:// valid from prev version
                            if (interactive)
                            {
                                ExecuteInteractiveReadinessCheck(true);
                            }
                            else
                            {
                                ExecuteSilentReadinessCheck(machine, pak);
                            }
                            break;
                        case 6://pak is Invalid so we have to ask the OAS.
                            WriteLog("PAK is Invalid: calling ExecuteInteractiveReadinessCheck(false)", true);
                            if (Connected)
                            {
                                using (var xCoreWebService = new XCoreWebService(true))
                                {
                                    if (xCoreWebService.TestConnection(CommonEnumsenumSubClientType._eDMPackAgent))
                                    {
                                        ExecuteInteractiveReadinessCheck(true);
                                    }
                                }
                            }
                            else
                                WriteLog("Not Connected.", false);
                            break;
                        case 1://pak is waiting for approval; done....
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.EventLogger.WriteError(new LogMessage { SourceException = ex });
            }
        }

        /// <summary>
        /// Executes the HTA. Only possibility to interact with win7 after installation and we 
        /// cannot get machine lock from silent process. 
        /// It returns if overrideCount is not true and HTA was executed over the count configured in the .config file
        /// Only True if the OAS informs is invalid still several days after the package install
        /// </summary>
        /// <param name="overrideCount"></param>
        private static void ExecuteInteractiveReadinessCheck(bool overrideCount)
        {
            // Opens the readiness-check page through the HTA host unless it is already open. The
            // show count is raised on every allowed call, even when the page was already open:
            // with limit 3 and count 2 it is shown and the count becomes 3, after which calls do
            // nothing unless overrideCount is true.
            var htaCount = WebSvcConfigHelper.ReadinessCheckShowCount;
            if (htaCount < AppSettingsBase.ReadinessCheckShowLimit || overrideCount)
            {
                if (!ProcessApps.ProcessFiles.IsApplicationRunning(AppSettingsBase.HtaApplicationName))
                {
                    string sargs = "\"" + AppSettingsBase.ReadinessCheckApplicationName + "\"";
                    var appClass = new ProcessApps.ProcessFiles(AppSettingsBase.HtaApplicationName, sargs, false);
                    WriteLog("Launch Interactive Process: " + AppSettingsBase.HtaApplicationName + ", arguments: " + sargs, true);
                    appClass.LaunchApp(); // this depends on the .hta being registered to open IE as component app..
                }
                htaCount = htaCount + 1;
                WebSvcConfigHelper.ReadinessCheckShowCount = htaCount;
            }
        }
        /// <summary>
        /// Executes a process with silent switch using the information from the device manifesto 
        /// to request the machine lock key. Only if the pak has been downloaded
        /// </summary>
        /// <param name="machine"></param>
        /// <param name="pak"></param>
        private static void ExecuteSilentReadinessCheck(UpdateMachine machine, string pak)
        {
            // Launches the silent check only when the network is up and the server test for the
            // package-agent sub-client succeeds; no RAS connection object is used here, unlike the
            // other server calls.
            if (Connected)
            {
                using (var xCoreWebService = new XCoreWebService(true))
                {
                    if (xCoreWebService.TestConnection(CommonEnumsenumSubClientType._eDMPackAgent))
                    {
                        LaunchSilentReadinessCheck(machine.MgmtUnitID, pak);
                    }

                }
            }
            else
                WriteLog("Not Connected.", false);
        }

        /// <summary>
        /// Executes the ReadinessChecker App in silent mode
        /// </summary>
        /// <param name="programId"></param>
        /// <param name="pak"></param>
        private static void LaunchSilentReadinessCheck(string programId, string pak)
        {
            // Starts the silent readiness client with the program ID and pak as arguments unless
            // it is already running. Proxy credentials are appended only when a proxy is in use
            // and both user and password are non-blank; logArgs is taken before that, so the log
            // shows the arguments without them.
            if (!ProcessApps.ProcessFiles.IsApplicationRunning(AppSettingsBase.ReadinessCheckClientApplicationName))
            {

                var proxyObj = ProxyUtility.GetProxy("https://readinesscheck.example/ReceiveData.svc", ProxyUtility.CallFlag.CallNever, true);
                string sargs = " /rcval " + programId + " /name ActivationCode /value " + pak;
                string logArgs = sargs;
                if (proxyObj.UsesProxy && !string.IsNullOrWhiteSpace(proxyObj.GetCredentialUser) && !string.IsNullOrWhiteSpace(proxyObj.GetCredentialPassword))
                {
                    sargs += " /username " + proxyObj.GetCredentialUser + " /password " +
                        proxyObj.GetCredentialPassword;
                }
                var appClass = new ProcessApps.ProcessFiles(AppSettingsBase.ReadinessCheckClientApplicationName, sargs, false); //Silent Mode, no user interface
                WriteLog("Launching Process: " + AppSettingsBase.ReadinessCheckClientApplicationName + ", Arguments: " + logArgs, true);
                appClass.LaunchApp();
            }
        }
    }
}
