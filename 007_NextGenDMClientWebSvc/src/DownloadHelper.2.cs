/*
 * Downloads one update job's package. It probes candidate URLs with HTTP HEAD requests and checks
 * free disk space, then hands the job to a WebDownload or a BitsDownload manager and passes that
 * manager's completed, failed and progress events on to its own subscribers. SetJobInformation, or
 * the constructor that takes a response, must run before Download, because Download and
 * IsUrlReachable read _generalUpdateResponse and _urlList. On a failure that allows a retry, the
 * failure handler probes the next URL and restarts the job with the other download mechanism.
 * Initialize sets DownloadJobId and SyncProcessing; the completion and final-failure paths reset
 * them to 0 and false.
 */
using System;
using System.Globalization;
using RENTADEX.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.Win32;
using RENTADEX.Logging;
using RENTADEX.DSRemotingClass;
using System.Management;
using LANNEVAN.ProxyUtility;
using System.Collections.Generic;
using LANNEVAN.Utility;
using LANNEVAN.Logger;
using NextGenDMClientWebSvc.Download;


namespace NextGenDMClientWebSvc
{
    public class DownloadHelper
    {
        private static readonly string path =
            Registry.LocalMachine?.ToString() + @"SOFTWARE\RENTADEX\NextGenDMClient";

        /// <summary>
        /// Signature shared by the three public events and by the handlers registered with the
        /// download manager.
        /// </summary>
        public delegate void DownloadEventHandler(object sender, DownloadEventArgs args);
        /// <summary>
        /// Compared with the name of the HttpStatusCode enum value, so only a 200 response counts
        /// as success.
        /// </summary>
        private const string CstrStatusCode = @"OK";

        /// <summary>
        /// URL most recently picked by IsUrlReachable. It is logged, passed as DownloadUrl when a
        /// download starts, and matched against failed Web downloads.
        /// </summary>
        private string _currentUrl;
        /// <summary>
        /// Active manager, either WebDownload or BitsDownload. Null until Initialize runs and again
        /// after SetJobInformation.
        /// </summary>
        private BaseDownloadManager _downloadManager;
        private GeneralWCFService.GeneralUpdateResponse2 _generalUpdateResponse;
        /// <summary>
        /// Candidate URLs still to be tried. IsUrlReachable removes each probed URL from this same
        /// list and refills it from DownloadTargets once it is empty.
        /// </summary>
        private List<string> _urlList;

        /// <summary>
        /// Job list read by Download to see whether this job is already marked as
        /// download-complete.
        /// </summary>
        private readonly string _clientSvcJobFileName = AppSettingsBase.DataLocation + "\\ClientList.jobs";

        /// <summary>
        /// Taken only by CancelDownload, around its null check and cancel call on _downloadManager.
        /// </summary>
        private readonly object _downloadManagerLock = new object();

        public DownloadHelper()
        {
        }

        /// <summary>
        /// Only loads the job; no download starts until Download is called.
        /// </summary>
        public DownloadHelper(GeneralWCFService.GeneralUpdateResponse2 genUpdateResp)
        {
            SetJobInformation(genUpdateResp);
        }

        public event DownloadEventHandler OnDownloadCompleted;
        public event DownloadEventHandler OnProgressChanged;
        public event DownloadEventHandler OnDownloadFailed;

        /// <summary>
        /// Id of the job being downloaded, or 0 when idle. CancelDownload and IsDownloadingJob read
        /// it.
        /// </summary>
        public long DownloadJobId { get; set; }
        /// <summary>
        /// True while a manager is running the job. Cleared on completion, on final failure, on
        /// cancel or when StartDownload returns false.
        /// </summary>
        public bool SyncProcessing { get; set; }
        /// <summary>
        /// Builds a new RelayServerName on every read, so availability is checked again each time
        /// IsUrlReachable runs.
        /// </summary>
        public bool UseRelayService => new RelayServerName().IsRelayServerAvailable;

        /// <summary>
        /// Sends one HEAD request and reports the size and last-modified date from the response
        /// headers. A proxy failure, an exception or a non-OK status all yield Result false.
        /// </summary>
        public static FileProperties GetFilePropertiesFromWebSite(string url, bool serviceCall = true)
        {
            if (url == null)
                throw new ArgumentNullException(nameof(url));

            FileProperties ret = new FileProperties();
            ret.Result = false;
            var checkResult = new FileProperties();

            try
            {
                var request = (HttpWebRequest) WebRequest.Create(url);
                // Timeout is in milliseconds, so the HEAD request waits at most 30 seconds.
                request.Timeout = 30000;
                var proxyData =
                    ProxyUtility.GetProxy(url, serviceCall
                        ? ProxyUtility.CallFlag.Service
                        : ProxyUtility.CallFlag.Client, true);
                // With no network or no usable proxy, it returns a default FileProperties (Result
                // false, Size 0) without sending the request.
                if (proxyData.NoNetwork || !proxyData.Success)
                {
                    Global.EventLogger.WriteError(new LogMessage
                        { Message = $"Cannot create proxy to reach {url}, may not be on-line." });
                    return checkResult;
                }

                HttpWebResponse response = null;
                try
                {
                    request.Method = "HEAD";
                    request.Proxy = proxyData.Proxy;
                    request.ClientCertificates = proxyData.Certificates;
                    response = (HttpWebResponse)request.GetResponse();
                    // GetResponse throws for error statuses, so those reach the catch below. Other
                    // non-OK statuses fall through to the Result-false return.
                    if (response.StatusCode.ToString().Equals(CstrStatusCode))
                    {
                        ret.Size = response.ContentLength;
                        ret.Date = response.LastModified;
                        ret.Result = true;

                        return ret;
                    }
                }
                catch (Exception ex)
                {
                    LantariaSvcLog.LogError($"Download Url : {url} is not reachable");
                    LantariaSvcLog.LogError(@"request.GetResponse()" + ex.Message);
                }
                finally
                {
                    // Closes the response on every path, including the early return with the
                    // properties.
                    response?.Close();
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError($"Download Url : {url} is not reachable");
                LantariaSvcLog.LogError(@"GetFilePropertiesFromWebSite " + ex.Message);
            }

            return ret;
        }
        
        /// <summary>
        /// Retries GetFilePropertiesFromWebSite up to attempts times and stops at the first
        /// success. With attempts of 0 or less, no request is sent and Result is false.
        /// </summary>
        public static FileProperties GetRemoteFileProperties(string url, int attempts, bool serviceCall = true)
        {
            if (url == null)
                throw new ArgumentNullException(nameof(url));

            FileProperties ret = new FileProperties();
            ret.Result = false;
            var checkResult = new FileProperties();

            try
            {
                for (var ii = 0; ii < attempts; ii++)
                {
                    ret = GetFilePropertiesFromWebSite(url, serviceCall);
                    if (ret.Result)
                    {
                        return ret;
                    }
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError($"Download Url : {url} is not reachable");
                LantariaSvcLog.LogError(@"GetRemoteFileProperties " + ex.Message);
            };

            return ret;
        }

        /// <summary>
        /// Result is true only when a HEAD request returned OK; Size and Date are meaningful only
        /// then.
        /// </summary>
        public struct FileProperties
        {
            public bool Result;
            public long Size;
            public DateTime Date;
        }
        
        public bool CancelDownload()
        {
            // Cleared before the lock, so it is false even when no manager or job exists.
            SyncProcessing = false;
            lock (_downloadManagerLock)
            {
                // Returns false when nothing is running, either because no manager exists or
                // because DownloadJobId is 0.
                if (_downloadManager == null || DownloadJobId == 0)
                    return false;

                _downloadManager.CancelDownload(DownloadJobId.ToString(CultureInfo.InvariantCulture), "");
                return true;
            }

        }
        /// <summary>
        /// Returns true when the job was already complete or a manager was started. Returns false
        /// when no URL passed the probe or free space ran short. IsUrlReachable can throw
        /// InvalidDataException when no URL is left.
        /// </summary>
        public bool Download(bool serviceCall = true)
        {
            string jobId = _generalUpdateResponse._genUpdateObj._JobID.ToString(CultureInfo.InvariantCulture);


            // A job marked complete in the job file, and not currently downloading, is reported as
            // done at 100% without fetching anything.
            if (!IsDownloadingJob(jobId)
                && DmClientFileWrapper.LoadActiveJobs(_clientSvcJobFileName).Any(x => x.JobId == jobId && x.JobStatusCmds == enumJobStatus._eDownloadComplete))
            {
                var downloadEventArgs = new DownloadEventArgs
                {
                    DownloadCompleted = true,
                    DownloadRetry = false,
                    DownloadPercent = 100,
                    Message = $@"Job {_generalUpdateResponse._genUpdateObj._JobID} already downloaded"
                };
                downloadManager_OnDownloadCompleted(this, downloadEventArgs);

                return true;
            }

            long fileSize;
            // Also sets _currentUrl to the URL that was probed, which Initialize passes on as
            // DownloadUrl.
            if (IsUrlReachable(out fileSize, serviceCall))
            {
                LantariaSvcLog.LogInfo("BITs downloading from URL " + _currentUrl);
                int non_lantaria_jobs;
                int non_lantaria_processes;
                non_lantaria_jobs = BitsDownload.GetNumberOfNonLantariaJobs(out non_lantaria_processes);
                // Uses WebDownload when the config flag asks for it, or when other jobs exist and
                // the file is at most 20 MB, or when other jobs and processes both exist. Example:
                // 2 other jobs, 0 processes and a 50 MB file go to BITS; the same counts with a 10
                // MB file go to WebDownload.
                if (WebSvcConfigHelper.DownloadViaWebClient ||
                    (non_lantaria_jobs > 0 && fileSize <= 20971520)  //20971520 == 20*1024*1024 => 20MB
                    ||
                    ((non_lantaria_jobs > 0) && (non_lantaria_processes > 0)))
                {
                    WebDownload webDownload = new WebDownload();
                    Initialize(_generalUpdateResponse, webDownload);

                    // The flag applies to a single download; the next call goes back to the
                    // count-based choice.
                    WebSvcConfigHelper.DownloadViaWebClient = false; //reset web download flag
                }
                else
                {
                    BitsDownload bitsDownload = new BitsDownload();
                    Initialize(_generalUpdateResponse, bitsDownload);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads FreeSpace from the Win32_LogicalDisk instances through WMI and returns the first
        /// value that parses as a long. Returns 0 on any error, so the caller's space check then
        /// fails for any file larger than zero bytes.
        /// </summary>
        public long GetPrimaryStorageFreeSpace()
        {
            try
            {
                var subkey = new ManagementClass(@"Win32_LogicalDisk");
                var queryCollection =
                    subkey.GetInstances();

                var freespace = string.Empty;

                int multiple_freespace_count = 0;
                // Stops at the first disk whose FreeSpace gives a non-empty value, so only one
                // disk is counted.
                foreach (var item in queryCollection.OfType<ManagementObject>())
                {
                    try
                    {
                        if (item[@"FreeSpace"] == null)
                        {
                            continue;
                        }

                        // An array value is joined into a comma-separated string that will not
                        // parse as a long, so this path ends with a result of 0.
                        if (item[@"FreeSpace"].GetType()
                            .IsArray) //array loop pick each array element multiple array items my need pickup
                        {
                            if (multiple_freespace_count == 0) //special debug string of multiple disk space value
                            {
                                foreach (var freespace_item in (string[]) item[@"FreeSpace"])
                                {
                                    freespace = freespace + freespace_item + @" , ";
                                }
                            }

                            multiple_freespace_count++;

                            if (multiple_freespace_count > 0)
                            {
                                break;
                            }
                        }
                        else
                        {
                            freespace = item[@"FreeSpace"].ToString();

                            if (!string.IsNullOrEmpty(freespace))
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        LantariaSvcLog.LogWarning(@"Wmi : " + e.Message);
                        return 0;
                    }
                }

                LantariaSvcLog.LogWarning(@"Free Space Value: " + freespace);

                long freespace_value;

                // Example: a FreeSpace of "10737418240" returns 10737418240 bytes. An empty or
                // joined string returns 0.
                if (long.TryParse(freespace, out freespace_value))
                {
                    return freespace_value;
                }

                return 0;
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(@"GetPrimaryStorageFreeSpace: " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Checks in order: the current manager, then an existing BITS job with this id, then the
        /// stored DownloadJobId. When a manager exists, its answer alone decides.
        /// </summary>
        public bool IsDownloadingJob(string jobId)
        {
            if (_downloadManager != null)
            {
                return _downloadManager.IsJobExists(jobId);
            }
            if (BitsDownload.IsBitsJobExists( jobId, @""))
            {
                return true;
            }
            return DownloadJobId.ToString(CultureInfo.InvariantCulture) == jobId;
        }

        /// <summary>
        /// Call this before Download; it replaces the job and its URL list.
        /// </summary>
        public void SetJobInformation(GeneralWCFService.GeneralUpdateResponse2 genUpdateResp)
        {
            _generalUpdateResponse = genUpdateResp;
            _urlList = _generalUpdateResponse._genUpdateObj.DownloadTargets.ToList();
            // Clearing the manager makes IsDownloadingJob fall back to the BITS and DownloadJobId
            // checks.
            _downloadManager = null;
        }

        /// <summary>
        /// Returns PublicDownloadLocation\&lt;jobId&gt; and creates the folder when it is missing.
        /// </summary>
        private string CheckAndCreateDirectory(string jobId)
        {
            string downloadFolder = Path.Combine(AppSettingsBase.PublicDownloadLocation, jobId);
            if (Directory.Exists(downloadFolder))
            {
                return downloadFolder;
            }

            return Directory.CreateDirectory(downloadFolder).FullName;
        }

        /// <summary>
        /// Runs for manager completions and for the already-downloaded path in Download.
        /// Subscribers are told first, then the job state is cleared.
        /// </summary>
        private void downloadManager_OnDownloadCompleted(object sender, DownloadEventArgs args)
        {
            RaiseOnDownloadCompleted(args);
            DownloadJobId = 0;
            SyncProcessing = false;
        }

        /// <summary>
        /// Decides between a retry with the other mechanism and a final failure, which raises
        /// OnDownloadFailed and clears the job state.
        /// </summary>
        private void downloadManager_OnDownloadFailed(object sender, DownloadEventArgs args)
        {
            try
            {
                LantariaSvcLog.LogWarning("Download Failed, download URL " + _currentUrl);
                LantariaSvcLog.LogInfo($"Download Type: {args.DownloadType}, Download Retry: {args.DownloadRetry}");
                long fileSize;
                // A retriable BITS failure switches to WebDownload. A retriable Web failure
                // switches back to BITS, but only when it is for the current URL. Each switch
                // probes the next URL in _urlList first. Example: targets [A, B]; A was probed and
                // removed, so a BITS failure probes B, and a later Web failure on B refills the
                // list and probes A.
                if (args.DownloadType == DownloadType.BITS && args.DownloadRetry)
                {
                    if (IsUrlReachable(out fileSize, true))
                    {
                        LantariaSvcLog.LogWarning("Switching to WebService download URL " + _currentUrl);
                        WebDownload webDownload = new WebDownload();
                        Initialize(_generalUpdateResponse, webDownload);
                    }
                    else
                    {
                        RaiseOnDownloadFailed(args);
                        SyncProcessing = false;
                        DownloadJobId = 0;
                    }
                }
                else if (args.DownloadType == DownloadType.Web && args.DownloadUrl == _currentUrl &&
                         args.DownloadRetry)
                {
                    if (IsUrlReachable(out fileSize, true))
                    {
                        LantariaSvcLog.LogWarning("Using BITS to download URL " + _currentUrl);
                        BitsDownload bitsDownload = new BitsDownload();
                        Initialize(_generalUpdateResponse, bitsDownload);
                    }
                    else
                    {
                        RaiseOnDownloadFailed(args);
                        SyncProcessing = false;
                        DownloadJobId = 0;
                    }
                }
                else
                {
                    // Reached by failures that cannot be retried, including the low-disk-space
                    // report from IsUrlReachable, which sets DownloadRetry to false.
                    RaiseOnDownloadFailed(args);
                    SyncProcessing = false;
                    DownloadJobId = 0;
                }
            }
            catch (Exception ex)
            {
                // Subscribers are told and the state is cleared before the exception is rethrown
                // to whoever raised the failure.
                LantariaSvcLog.LogError(ex.ToString());
                RaiseOnDownloadFailed(args);
                SyncProcessing = false;
                DownloadJobId = 0;
                throw;
            }
        }

        private void downloadManager_OnProgressChanged(object sender, DownloadEventArgs args)
        {
            RaiseOnProgressChanged(args);
        }

        /// <summary>
        /// The previous manager is disposed before the new one is stored, so only one manager stays
        /// referenced. Handlers are registered before StartDownload so that no event is lost.
        /// </summary>
        private void Initialize(GeneralWCFService.GeneralUpdateResponse2 genUpdateResp, BaseDownloadManager downloadManager)
        {
            try
            {
                _downloadManager?.Dispose();
                _downloadManager = null;

                _downloadManager = downloadManager;
                SyncProcessing = true;
                DownloadJobId = genUpdateResp._genUpdateObj._JobID;

                // The target folder is PublicDownloadLocation\<jobId>. DownloadRetry true lets the
                // first failure take the switch path in the failure handler.
                var downloadEventArgs = new DownloadEventArgs
                {
                    FileName = genUpdateResp._genUpdateObj._FileName,
                    TargetFolder = CheckAndCreateDirectory(genUpdateResp._genUpdateObj._JobID.ToString(CultureInfo.InvariantCulture)),
                    JobId = genUpdateResp._genUpdateObj._JobID,
                    DownloadUrl = _currentUrl,
                    DownloadRetry = true
                };

                _downloadManager.RegisterEventHandlers(downloadManager_OnDownloadCompleted,
                    downloadManager_OnDownloadFailed,
                    downloadManager_OnProgressChanged);

                // Resets Windows Update when stuck installations exist or the config flag is set,
                // then clears the flag so the reset happens only once.
                if (Wuapihelper.CheckforInProgressStuckInstallations() > 0 || WebSvcConfigHelper.WindowsUpdateReset)
                {
                    Wuapihelper.ResetWindowsUpdate();
                    WebSvcConfigHelper.WindowsUpdateReset = false;
                }

                // A false start leaves DownloadJobId set and only clears SyncProcessing.
                if (!_downloadManager.StartDownload(downloadEventArgs))
                {
                    SyncProcessing = false;
                }
            }
            catch
            {
                SyncProcessing = false;
                throw;
            }
        }

        /// <summary>
        /// Probes URLs in list order until one answers, and reports its size through fileSizeCheck.
        /// Returns false when none answers or free space is too small; in the low-space case the
        /// job is reported failed.
        /// </summary>
        private bool IsUrlReachable(out long fileSizeCheck, bool serviceCall = true)
        {
            // The list is consumed by earlier probes, so it is refilled from the job's targets
            // once it is empty.
            if (_urlList.Count == 0)
            {
                _urlList = _generalUpdateResponse._genUpdateObj.DownloadTargets.ToList();
            }

            // Refers to _urlList itself, so the Remove below also shrinks _urlList.
            List<string> requestUrls = _urlList;

            // With a relay server, the relay's single URL replaces the whole candidate list, and
            // _urlList is left untouched.
            if (UseRelayService)
            {
                var url = RelayServerDownload.DownloadFromRelayServer(requestUrls).Result;
                requestUrls = new List<string> { url };

                if (requestUrls.Count != 1 || string.IsNullOrEmpty(requestUrls[0]))
                {
                    fileSizeCheck = 0;
                    return false;
                }
            }

            bool result;
            do
            {
                _currentUrl = requestUrls.FirstOrDefault();
                if (string.IsNullOrEmpty(_currentUrl))
                {
                    DownloadJobId = 0;
                    throw new InvalidDataException(
                        $@" Valid URL not found for Job {_generalUpdateResponse._genUpdateObj._JobID}");
                }
                //pick value
                var prop = GetRemoteFileProperties(_currentUrl, 2, serviceCall);
                // Each URL gets two HEAD attempts before the next URL is tried.
                result = prop.Result;
                var fileSize = prop.Size;
                fileSizeCheck = fileSize; //tell caller file size

                //preventing download when ristricting disk space
                if (result && GetPrimaryStorageFreeSpace() < (fileSize*2))
                {
                    // Requires free space of at least twice the file size. Example: a 500 MB
                    // package needs 1000 MB free.
                    LantariaSvcLog.LogWarning(@"Canceling Job: " + _generalUpdateResponse._genUpdateObj._JobID);

                    var downloadEventArgs = new DownloadEventArgs
                    {
                        DownloadCompleted = false,
                        DownloadPercent = 0,
                        DownloadRetry = false,
                        Message =
                            $@"Job {_generalUpdateResponse._genUpdateObj._JobID} There is not enough free disk space for package download"
                    };
                    downloadManager_OnDownloadFailed(this, downloadEventArgs);
                    return false;
                }

                // Removes the URL even after a successful probe, so a later retry starts from the
                // next candidate.
                requestUrls.Remove(_currentUrl);
            } while (!result && requestUrls.Count > 0);

            return result;
        }

        /// <summary>
        /// Subscribers receive a new DownloadEventArgs built from the incoming one. Their
        /// exceptions are logged and do not reach the download manager; the other two Raise methods
        /// work the same way.
        /// </summary>
        private void RaiseOnDownloadCompleted(DownloadEventArgs downloadEventArgs)
        {
            try
            {
                OnDownloadCompleted?.Invoke(this, new DownloadEventArgs(downloadEventArgs));
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(@"RaiseOnDownloadCompleted " + ex.Message);
            }
        }

        private void RaiseOnDownloadFailed(DownloadEventArgs downloadEventArgs)
        {
            try
            {
                OnDownloadFailed?.Invoke(this, new DownloadEventArgs(downloadEventArgs));
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(@"RaiseOnDownloadFailed " + ex.Message);
            }
        }

        private void RaiseOnProgressChanged(DownloadEventArgs downloadEventArgs)
        {
            try
            {
                OnProgressChanged?.Invoke(this, new DownloadEventArgs(downloadEventArgs));
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(@"RaiseOnProgressChanged " + ex.Message);
            }
        }
    }
}
