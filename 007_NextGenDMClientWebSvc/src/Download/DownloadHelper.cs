/*
 * Checks that a job's download URL can be reached, then downloads the package through a BITS
 * manager or a web-client manager and turns that manager's callbacks into this class's own
 * completed, failed and progress events. SetJobInformation (or the one-argument constructor) must
 * run before Download, because Download, IsUrlReachable and Initialize all read the stored update
 * response and its URL list. Download checks the URL and free disk space, picks a manager, and
 * hands it to Initialize, which starts the transfer. On failure, the failure handler can switch to
 * the other manager type for the next URL. The job id, sync flag, current URL and active manager
 * are shared state, and the completion and failure paths reset them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using NextGenDMClientWebSvc.BitsClasses;
using RENTADEX.Configuration;
using NextGenDMClientWebSvc.GeneralWCFService;
using LANTARIAReadinessCheck.LantariaCoreWebService;
using LANNEVAN.Utility;

namespace NextGenDMClientWebSvc.Download
{
    public class DownloadHelper
    {
        #region Events

        public delegate void DownloadEventHandler(object sender, DownloadEventArgs args);

        public event DownloadEventHandler OnDownloadCompleted;
        public event DownloadEventHandler OnProgressChanged;
        public event DownloadEventHandler OnDownloadFailed;

        #endregion

        #region Fields

        private const string CstrStatusCode = "OK";
        private const int bitsQueue = 50;
        /// <summary>
        /// This job list file is read by Download to spot jobs already recorded as
        /// download-complete.
        /// </summary>
        private readonly string _clientSvcJobFileName = AppSettingsBase.DataLocation + "\\ClientList.jobs";
        /// <summary>
        /// Only CancelDownload takes this lock when it reads _downloadManager.
        /// </summary>
        private readonly object _downloadManagerLock = new object();
        private string _currentUrl;
        private BaseDownloadManager _downloadManager;
        private GeneralUpdateResponse2 _generalUpdateResponse;
        /// <summary>
        /// IsUrlReachable uses this as a working list and removes each URL it tries. When the list
        /// is empty, it is refilled from the response's DownloadTargets.
        /// </summary>
        private List<string> _urlList;

        #endregion
      
        #region Constructors and Destructors

        public DownloadHelper()
        {
        }

        public DownloadHelper(GeneralUpdateResponse2 genUpdateResp)
        {
            SetJobInformation(genUpdateResp);
        }

        #endregion


        #region Properties

        public long DownloadJobId { get; set; }
        public bool SyncProcessing { get; set; }
        /// <summary>
        /// A new RelayServerName is built on every read, so each call checks the relay again.
        /// </summary>
        public bool UseRelayService => new RelayServerName().IsRelayServerAvailable;
        #endregion


        #region Public Methods

        /// <summary>
        /// Sends a HEAD request with a 30-second timeout through the proxy that ProxyUtility
        /// returns. The file is not fetched; only its length and last-modified date are read. It
        /// returns Result false when there is no network, when the proxy lookup fails, when the
        /// response is not OK, or when any exception occurs. Errors are logged and never thrown,
        /// except on a null url.
        /// </summary>
        public static FileProperties GetFilePropertiesFromWebSite(string url, bool serviceCall = true)
        {
            if (url == null) throw new ArgumentNullException("url");
            var result = new FileProperties {Result = false};

            try
            {
                var request = (HttpWebRequest) WebRequest.Create(url);
                request.Timeout = 30000;
                // When serviceCall is true the proxy is looked up at most once a day, otherwise on
                // every call.
                LANNEVAN.ProxyUtility.ProxyData pd = LANNEVAN.ProxyUtility.ProxyUtility.GetProxy(url, serviceCall ? LANNEVAN.ProxyUtility.ProxyUtility.CallFlag.CallOnceADay : LANNEVAN.ProxyUtility.ProxyUtility.CallFlag.CallAlways, true);
                if (pd.NoNetwork || ! pd.Success )
                {
                    Global.EventLogger.WriteError(new LANNEVAN.Logger.LogMessage { Message = "Cannot create proxy to reach " + url + ", may not be on-line." });
                    return result;
                }
                HttpWebResponse response = null;
                try
                {
                    request.Method = "HEAD";
                    request.Proxy = pd.Proxy;
                    request.ClientCertificates = pd.Certificates;
                    response = (HttpWebResponse) request.GetResponse();
                    // The status code is compared by its enum name, so only 200 (OK) counts as
                    // success. HttpWebRequest throws for error statuses, and the inner catch
                    // handles those.
                    if (response.StatusCode.ToString().Equals(CstrStatusCode))
                    {
                        // ContentLength is -1 when the server sends no length.
                        result.Size = response.ContentLength;
                        result.Date = response.LastModified;
                        result.Result = true;
                        return result;
                    }
                }
                catch (Exception ex1)
                {
                    LantariaSvcLog.LogError("Download Url : " + url + " is not reachable");
                    LantariaSvcLog.LogError("request.GetResponse()" + ex1.Message);
                }
                finally
                {
                    if (response != null)
                    {
                        response.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError("Download Url : " + url + " is not reachable");
                LantariaSvcLog.LogError("GetFilePropertiesFromWebSite " + ex.Message);
            }

            return result;
        }
        /// <summary>
        /// Calls GetFilePropertiesFromWebSite up to the given number of times and stops at the
        /// first success. With attempts of 0 or less, no request is made and Result stays false.
        /// </summary>
        public static FileProperties GetRemoteFileProperties(string url, int attempts, bool serviceCall = true)
        {
            if (url == null) throw new ArgumentNullException("url");
            var result = new FileProperties { Result = false };

            try
            {
                for (var i = 0; i < attempts; i++)
                {
                    result = GetFilePropertiesFromWebSite(url, serviceCall);

                    if (result.Result)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError("Download Url : " + url + " is not reachable");
                LantariaSvcLog.LogError("GetRemoteFileProperties " + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Clears SyncProcessing even when there is nothing to cancel. It returns true only when a
        /// manager exists and a job id is set. The manager raises its own events for the cancelled
        /// job.
        /// </summary>
        public bool CancelDownload()
        {
            SyncProcessing = false;
            lock (_downloadManagerLock)
            {
                if (_downloadManager != null && DownloadJobId != 0)
                {
                    _downloadManager.CancelDownload(DownloadJobId.ToString(CultureInfo.InvariantCulture), "");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when a download was started or the job was found already complete, and
        /// false when no URL could be reached or the disk check failed. An InvalidDataException
        /// from IsUrlReachable, thrown when no URL is left, reaches the caller.
        /// </summary>
        public bool Download(bool serviceCall = true)
        {
            var jobId = _generalUpdateResponse._genUpdateObj._JobID.ToString(CultureInfo.InvariantCulture);
            long fileSizeCheck;

            // DS API could send duplicated response, underlying library will cancel and leave empty file in the target folder. [Microsoft BITS implementation]
            if (!IsDownloadingJob(jobId) && DmClientFileWrapper.LoadActiveJobs(_clientSvcJobFileName).Any(x => x.JobId == jobId && x.JobStatusCmds == enumJobStatus._eDownloadComplete))
            {
                var eventArgs = new DownloadEventArgs
                {
                    DownloadCompleted = true,
                    DownloadRetry = false,
                    DownloadPercent = 100,
                    Message = String.Format("Job {0} already downloaded", _generalUpdateResponse._genUpdateObj._JobID)
                };

                downloadManager_OnDownloadCompleted(this, eventArgs);
                return true;
            }

            if (IsUrlReachable(out fileSizeCheck, serviceCall))
            {
                LantariaSvcLog.LogInfo("BITs downloading from URL " + _currentUrl);

                int numberOfNonLantariaJobs;
                int numberOfNonLantariaJobsWithErrors;
                numberOfNonLantariaJobs = BitsDownload.GetNumberOfNonLantariaJobs(out numberOfNonLantariaJobsWithErrors,
                    out var numberOfBitsJobsWithErrors);

                LantariaSvcLog.LogInfo(string.Format(
                    "numberOfNonLantariaJobs::{0}, numberOfNonLantariaJobsWithErrors::{1}, numberOfBITsJobsWithErrors::{2}, fileSizeCheck::{3} ",
                    numberOfNonLantariaJobs, numberOfNonLantariaJobsWithErrors, numberOfBitsJobsWithErrors, fileSizeCheck));
                // && binds tighter than ||, so the web client is used either when the config flag
                // is set, or when more than 50 BITS jobs have errors and the file is at most
                // 20971520 bytes. For example, 60 errored jobs and a 30000000-byte file still go
                // through BITS.
                if (WebSvcConfigHelper.DownloadViaWebClient || numberOfBitsJobsWithErrors > bitsQueue && fileSizeCheck <= 20971520)
                {
                    LantariaSvcLog.LogWarning("Web Download");
                    var webDownloadManager = new WebDownload();
                    Initialize(_generalUpdateResponse, webDownloadManager);
                    // The config flag is cleared after one use, so later jobs go back to the
                    // error-count rule.
                    WebSvcConfigHelper.DownloadViaWebClient = false;
                }
                else
                {
                    LantariaSvcLog.LogInfo("BITs Download");
                    var bitsManager = new BitsDownload();
                    Initialize(_generalUpdateResponse, bitsManager);
                }
                // The result is true even if StartDownload failed. In that case Initialize has
                // already cleared SyncProcessing.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks the Win32_LogicalDisk instances from WMI and stops at the first disk whose
        /// FreeSpace is not null. The value is parsed as a byte count. Any text that is not a plain
        /// integer, including array segments joined with separators, gives 0, and so does any WMI
        /// exception. A result of 0 makes IsUrlReachable report too little space for any file
        /// larger than zero bytes.
        /// </summary>
        public long GetPrimaryStorageFreeSpace()
        {
            // Query the system for logical disk information, The FreeSpace property indicates there is a missing property in Win 10 leaving the spacing null or empty.
            try
            {
                ManagementClass mgmtClass = new ManagementClass("Win32_LogicalDisk");
                ManagementObjectCollection mbo = mgmtClass.GetInstances();
                string freeSpace = string.Empty;
                int driveCount = 0;
                foreach (ManagementObject mgmtObj in mbo.OfType<ManagementObject>())
                {
                    try
                    {
                        if (mgmtObj["FreeSpace"] != null)
                        {
                            // kind of MediaDevice as CD-ROM drives also MediaDevice and in this case FreeSpace will be returned as an string array
                            if(mgmtObj["FreeSpace"].GetType().IsArray)
                            {
                                if (driveCount == 0)
                                {
                                    // we are only interested in X:\ as it'll typically be our configured device's drive.
                                    foreach (string freeSpaceSegment in (string[])mgmtObj["FreeSpace"])
                                    {
                                        freeSpace += freeSpaceSegment;
                                        freeSpace += " , ";
                                    }
                                }

                                driveCount++;
                                break;
                            }
                            freeSpace = mgmtObj["FreeSpace"].ToString();
                            if (string.IsNullOrEmpty(freeSpace) == false)
                            {
                                break;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        LantariaSvcLog.LogWarning("Wmi : " + ex.Message);
                        // An exception on a single disk ends the whole scan with 0; the method
                        // does not go on to the next disk.
                        return 0;
                    }
                }
                LantariaSvcLog.LogWarning("Free Space Value: " + freeSpace);
                long space;
                return long.TryParse(freeSpace, out space) ? space : 0;
            }
            catch (Exception ex1)
            {
                LantariaSvcLog.LogError("GetPrimaryStorageFreeSpace: " + ex1.Message);
                return 0;
            }
        }

        /// <summary>
        /// When a manager is active, it is the only source checked. Without one, the method checks
        /// for a BITS job with this id, or a match with the stored DownloadJobId.
        /// </summary>
        public bool IsDownloadingJob(string jobId)
        {
            if (_downloadManager != null)
                return _downloadManager.IsJobExists(jobId);

            return BitsDownload.IsBitsJobExists(jobId, "") || DownloadJobId.ToString(CultureInfo.InvariantCulture) == jobId;
        }

        /// <summary>
        /// Copies the target URLs into a fresh working list and drops the manager reference.
        /// Afterwards IsDownloadingJob falls back to the BITS query, and the next Initialize starts
        /// with no manager to dispose.
        /// </summary>
        public void SetJobInformation(GeneralUpdateResponse2 genUpdateResp)
        {
            _generalUpdateResponse = genUpdateResp;
            _urlList = _generalUpdateResponse._genUpdateObj.DownloadTargets.ToList();
            _downloadManager = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the job's folder under PublicDownloadLocation and creates it when it is missing.
        /// </summary>
        private string CheckAndCreateDirectory(string jobId)
        {
            var folder = Path.Combine(AppSettingsBase.PublicDownloadLocation, jobId);
            if (Directory.Exists(folder))
                return folder;
            return Directory.CreateDirectory(folder).FullName;
        }

        /// <summary>
        /// Subscribers see the event before DownloadJobId and SyncProcessing are reset.
        /// </summary>
        private void downloadManager_OnDownloadCompleted(object sender, DownloadEventArgs args)
        {
            RaiseOnDownloadCompleted(args);
            DownloadJobId = 0;
            SyncProcessing = false;
        }

        /// <summary>
        /// Handles a retryable failure by switching manager types. A BITS failure moves to the web
        /// client, and a web failure on the current URL moves to BITS. IsUrlReachable first picks
        /// the next URL from the working list, so the new attempt may use a different target. Any
        /// other failure, including one with DownloadRetry false, is passed on to subscribers, and
        /// the job state is reset.
        /// </summary>
        private void downloadManager_OnDownloadFailed(object sender, DownloadEventArgs args)
        {
            try
            {
                LantariaSvcLog.LogWarning("Download Failed, download URL " + _currentUrl);
                LantariaSvcLog.LogInfo(string.Format("Download Type: {0}, Download Retry: {1}", args.DownloadType, args.DownloadRetry));
                //check if the package still exist
                long fileSizeCheck;

                if (args.DownloadType == DownloadType.BITS && args.DownloadRetry)
                {
                    if (IsUrlReachable(out fileSizeCheck))
                    {
                        LantariaSvcLog.LogWarning("Switching to WebService download URL " + _currentUrl);
                        var webDownloadManager = new WebDownload();
                        Initialize(_generalUpdateResponse, webDownloadManager);
                    }
                    else
                    {
                        // This branch clears SyncProcessing and DownloadJobId, like the
                        // other failure paths.
                        RaiseOnDownloadFailed(args);
                        SyncProcessing = false;
                        DownloadJobId = 0;
                    }
                }
                else if (args.DownloadType == DownloadType.Web && args.DownloadUrl == _currentUrl &&
                         args.DownloadRetry)
                {
                    if (IsUrlReachable(out fileSizeCheck))
                    {
                        LantariaSvcLog.LogWarning("Using BITS to download URL " + _currentUrl);
                        var bitsManager = new BitsDownload();
                        Initialize(_generalUpdateResponse, bitsManager);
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
                    RaiseOnDownloadFailed(args);
                    SyncProcessing = false;
                    DownloadJobId = 0;
                }
            }
            catch (Exception ex)
            {
                // The failure is reported and the state reset before the exception is rethrown to
                // the manager that raised the event.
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
        /// Disposes any previous manager before the new one takes over. Then it marks the job as in
        /// progress and builds the start arguments with DownloadRetry true, so a failed attempt may
        /// fall back to the other manager type.
        /// </summary>
        private void Initialize(GeneralUpdateResponse2 genUpdateResp, BaseDownloadManager downloadManager)
        {
            try
            {
                if (_downloadManager != null)
                {
                    _downloadManager.Dispose();
                    _downloadManager = null;
                }
                _downloadManager = downloadManager;

                SyncProcessing = true;
                DownloadJobId = genUpdateResp._genUpdateObj._JobID;
                var eventArgs = new DownloadEventArgs
                {
                    FileName = genUpdateResp._genUpdateObj._FileName,
                    TargetFolder = CheckAndCreateDirectory(genUpdateResp._genUpdateObj._JobID.ToString(CultureInfo.InvariantCulture)),
                    JobId = genUpdateResp._genUpdateObj._JobID,
                    DownloadUrl = _currentUrl,
                    DownloadRetry = true
                };
              
                // The handlers are registered before StartDownload, so events raised while the
                // download starts are not lost.
                _downloadManager.RegisterEventHandlers(downloadManager_OnDownloadCompleted, downloadManager_OnDownloadFailed, downloadManager_OnProgressChanged);
                // Reset windows update to restart downloading
                if (Wuapihelper.CheckforInProgressStuckInstallations() > 0 || WebSvcConfigHelper.WindowsUpdateReset)
                {
                    Wuapihelper.ResetWindowsUpdate();
                    WebSvcConfigHelper.WindowsUpdateReset = false;
                }
                if (!_downloadManager.StartDownload(eventArgs))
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
        /// The first URL in the list that answers within two attempts becomes _currentUrl, and its
        /// size is returned in fileSizeCheck. Each URL tried, successful or not, is removed from
        /// the shared list, so the next call moves on to the next target. It throws
        /// InvalidDataException when no URL is left. If a relay server is available, a single relay
        /// URL from it replaces the list. When that relay call throws, the error is logged and the
        /// direct URLs are used.
        /// </summary>
        private bool IsUrlReachable(out long fileSizeCheck, bool serviceCall = true)
        {
            if (_urlList.Count == 0)
            {
                _urlList = _generalUpdateResponse._genUpdateObj.DownloadTargets.ToList();
            }

            var urlList = _urlList;

            try
            {
                if (UseRelayService )
                {
                    urlList = new List<string>{ RelayServerDownload.DownloadFromRelayServer(urlList).Result};
                    if (urlList.Count != 1 || String.IsNullOrEmpty(urlList[0]) )
                    {
                        fileSizeCheck = 0;
                        return false;
                    }

                }

            }
            catch (Exception ex)
            {
                int level = 0;
                // Logs the exception and each inner exception in turn, numbered from level 0
                // outward.
                do
                {
                    LantariaSvcLog.LogError( $"Error level {level++} in IsUrlReachable UseRelayService call: message: {ex.Message},  stack trace {ex.StackTrace}" );
                    ex = ex.InnerException;
                }
                while (null != ex);
            }
            bool isUrlReachabled;
            do
            {
                _currentUrl = urlList.FirstOrDefault();
                if (string.IsNullOrEmpty(_currentUrl))
                {
                    DownloadJobId = 0;
                    throw new InvalidDataException(string.Format(" Valid URL not found for Job {0}", _generalUpdateResponse._genUpdateObj._JobID));
                }
                var properties = GetRemoteFileProperties(_currentUrl, 2, serviceCall);
                isUrlReachabled = properties.Result;
                fileSizeCheck = properties.Size;
                // The package needs twice its size in free space; for example, a 500000000-byte
                // file needs at least 1000000000 bytes free. When there is less, the job is failed
                // with DownloadRetry false, so the failure handler reports it and does not retry.
                if (isUrlReachabled && GetPrimaryStorageFreeSpace() < (fileSizeCheck*2))
                {
                    LantariaSvcLog.LogWarning("Canceling Job: " + _generalUpdateResponse._genUpdateObj._JobID);
                    var downloadEventArgs = new DownloadEventArgs
                    {
                        DownloadCompleted = false,
                        DownloadPercent = 0,
                        DownloadRetry = false,
                        Message = string.Format("Job {0} There is not enough free disk space for package download", _generalUpdateResponse._genUpdateObj._JobID)
                    };
                    downloadManager_OnDownloadFailed(this, downloadEventArgs);
                    return false;
                }
                urlList.Remove(_currentUrl);
            } while (!isUrlReachabled && urlList.Count > 0);

            return isUrlReachabled;
        }

        #endregion

        #region Raise Events

        /// <summary>
        /// Each Raise method passes subscribers a copy made by DownloadEventArgs' copy constructor.
        /// A subscriber's exception is logged and swallowed, so it never reaches the manager's
        /// callback.
        /// </summary>
        private void RaiseOnDownloadCompleted(DownloadEventArgs downloadEventArgs)
        {
            try
            {
                OnDownloadCompleted?.Invoke(this, new DownloadEventArgs(downloadEventArgs));
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError("RaiseOnDownloadCompleted " + ex.Message);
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
                LantariaSvcLog.LogError("RaiseOnDownloadFailed " + ex.Message);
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
                LantariaSvcLog.LogError("RaiseOnProgressChanged " + ex.Message);
            }
        }

        #endregion

        #region Nested type: FileProperties

        /// <summary>
        /// When Result is false, Date and Size keep their default values.
        /// </summary>
        public struct FileProperties
        {
            public DateTime Date;
            public bool Result;
            public long Size;
        }

        #endregion
    }
}
