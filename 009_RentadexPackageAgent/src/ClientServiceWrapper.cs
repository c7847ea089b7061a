/*
 * Wraps one client proxy for the package service together with the job parameters the service last
 * returned, and reports progress both to the engine event log and to OnAppendLine subscribers. A
 * typical run calls CheckForUpdates, which connects, opens a session and stores the returned
 * GeneralFileParams and package path. The properties then read and write that stored object, the
 * upload methods take its JobId, and UpdateService posts the results in two calls before resetting
 * it. The proxy is created lazily by Connect or the ClientService getter, dropped on connect or
 * session failures, and closed by Dispose through CloseSvc. Connect and OpenSession rethrow
 * errors; the other service operations log them and return false.
 */
using System;
using System.IO;
using System.Management.Automation.Runspaces;
using System.Globalization;
using System.ServiceModel;

using Rentadex.PackageAgent.NextGenDMClientService;


namespace Rentadex.PackageAgent
{
    /// <summary>
    /// Wraps RENTADEX service connection plus other resources as one entity (IDisposable object)
    /// </summary>
    public
    class ClientServiceWrapper : IDisposable
    {
        /// <summary>
        /// Signature shared by OnAppendLine subscribers, which get one message line at a time.
        /// </summary>
        public delegate void AppendLineHandler(string line); 
        /// <summary>
        /// Null until Connect succeeds and reset to null after a failed connect or session or after
        /// CloseSvc; reading this field directly skips the on-demand connect done by ClientService.
        /// </summary>
        internal Rentadex.PackageAgent.NextGenDMClientService.ClientServiceSubscriptionClient clientService = null;
        private AppendLineHandler _synchAppendLine;
        /// <summary>
        /// Built by OpenSession and passed again to isUpdateAvailable; null until a session has
        /// been opened.
        /// </summary>
        internal Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest request = null;
        /// <summary>
        /// Replaced by the service's reply in CheckForUpdates and by an empty instance in
        /// Initialize and after UpdateService; most properties below read or write this object
        /// directly.
        /// </summary>
        private Rentadex.PackageAgent.NextGenDMClientService.GeneralFileParams _fileparams = null;

        public event AppendLineHandler OnAppendLine;

        public Rentadex.PackageAgent.NextGenDMClientService.ClientServiceSubscriptionClient ClientService
        {
            get 
            {
                // Reading this property connects on demand, so any use of it may throw from
                // Connect.
                if (clientService == null)
                {
                    Connect();
                }
                return clientService;
            }
            set
            {
                clientService = value;
            }
        }

        public Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest Request
        {
            get
            {
                return request;
            }
            set
            {
                request = value;
            }
        }

        public bool Status
        {
            get { return _fileparams.Status; }
        }

        public string NodeLogData
        {
            get { return _fileparams.LogData; }
            set { _fileparams.LogData = value; }
        }

        public string FileName
        {
            get { return _fileparams.FileName; }
            set { _fileparams.FileName = value; }
        }

        /// <summary>
        /// Local package path, set from the reply's FullPath by CheckForUpdates and checked with
        /// File.Exists by OpenScheduledSession; starts empty.
        /// </summary>
        public string PackageFile { get; set; } = "";

        public string FullPath
        {
            get { return _fileparams.FullPath; }
            set { _fileparams.FullPath = value; }
        }

        public string JobId
        {
            get { return _fileparams.JobId; }
            set { _fileparams.JobId = value; }
        }

        public Rentadex.PackageAgent.NextGenDMClientService.enumSubClientCmds ESubClientCmds
        {
            get { return _fileparams.eSubClientCmds; }
            set { _fileparams.eSubClientCmds = value; }
        }

        public Rentadex.PackageAgent.NextGenDMClientService.enumJobExecutionStatus EJobExecutionStatus
        {
            get { return _fileparams.eJobExecutionStatus; }
            set { _fileparams.eJobExecutionStatus = value; }
        }

        public Rentadex.PackageAgent.NextGenDMClientService.enumSubClientType ESubClientTypeDest
        {
            get { return _fileparams.eSubClientTypeDest; }
            set { _fileparams.eSubClientTypeDest = value; }
        }

        public Rentadex.PackageAgent.NextGenDMClientService.enumSubClientType ESubClientTypeSrc
        {
            get { return _fileparams.eSubClientTypeSrc; }
            set { _fileparams.eSubClientTypeSrc = value; }
        }

        public Rentadex.PackageAgent.NextGenDMClientService.enumJobStatus EJobStatusCmds
        {
            get { return _fileparams.eJobStatusCmds; }
            set { _fileparams.eJobStatusCmds = value; }
        }

        public Rentadex.PackageAgent.NextGenDMClientService.enumPayloadStatus EPayloadStatusCmds
        {
            get { return _fileparams.ePayloadStatus; }
            set { _fileparams.ePayloadStatus = value; }
        }

        public AgentPackageStatus AgentPackageStatus
        {
            get 
            { 
                // Builds a new snapshot on each read; SchedulerFullPath repeats FullPath, Cmd is
                // the command enum's name, and ExecutionStatus and RequiredWarnings keep their
                // defaults.
                return new AgentPackageStatus
                    {
                        Name = _fileparams.FileName,
                        FullPath = _fileparams.FullPath,
                        JobId = _fileparams.JobId,
                        Cmd = _fileparams.eSubClientCmds.ToString(),
                        SchedulerFullPath = _fileparams.FullPath,
                    }; 
            }
        }

        /// <summary>
        /// Initialize instance variables
        /// </summary>
        public ClientServiceWrapper()
        {
            // Starting with an empty parameter object lets the pass-through properties be used
            // before any reply arrives.
            _fileparams = new Rentadex.PackageAgent.NextGenDMClientService.GeneralFileParams();
            _synchAppendLine = new AppendLineHandler(SynchAppendLine);
        }

        public void Dispose()
        {
            // Dispose(true) closes the proxy; SuppressFinalize follows the standard dispose
            // pattern.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Discards the current job parameters, as UpdateService also does; PackageFile and the
        /// proxy are left unchanged.
        /// </summary>
        public void Initialize()
        {
            // Initialize static/Non Static members
            _fileparams = new Rentadex.PackageAgent.NextGenDMClientService.GeneralFileParams();
        }

        /// <summary>
        /// Connect to an instance of Service//
        /// 
        /// </summary>
        public void Connect()
        {
            // Single Call to Connect
            if (clientService == null)
            {
                try
                {
                    // Success is logged and reported once the proxy object is built; the first
                    // service call happens later.
                    clientService = new Rentadex.PackageAgent.NextGenDMClientService.ClientServiceSubscriptionClient();
                    PackageEngine.EngineEventLog.LogInfo(Properties.Resources.cstrConnectedToService);
                    SynchAppendLine(Properties.Resources.cstrConnectedToService);
                }
                catch (Exception e)
                {
                    // The field is cleared and the exception rethrown after logging, so callers
                    // such as CheckForUpdates decide how to proceed.
                    clientService = null;
                    var m = string.Format(CultureInfo.CurrentCulture, Properties.Resources.cstrFailedToConnectToServiceError, e.Message);
                    PackageEngine.EngineEventLog.LogError(m);
                    SynchAppendLine(m);
                    throw;
                }
            }
        }


        public bool OpenSession()
        {
            bool status = false;

            if (clientService != null)
            {
                // Carries this process id formatted in the current culture, the package-agent
                // client type and the fixed version text "1.2"; it is kept in the field for the
                // later isUpdateAvailable call.
                request = new SubscribedClientRequest
                {
                    ProcessID = System.Diagnostics.Process.GetCurrentProcess().Id.ToString(CultureInfo.CurrentCulture),
                    eSubClientType = Rentadex.PackageAgent.NextGenDMClientService.enumSubClientType._eDMPackAgent,
                    CurrentVersionDetails = "1.2",
                };

                try
                {
                    clientService.openSession(request);
                    status = true;
                }
                catch (Exception e)
                {
                    // Drops the proxy without closing it so the next Connect builds a fresh one;
                    // the exception still reaches the caller.
                    clientService = null;
                    var m = string.Format(CultureInfo.CurrentCulture, Properties.Resources.cstrFailedToOpenSession, e.Message);
                    PackageEngine.EngineEventLog.LogError(m);
                    SynchAppendLine(m);
                    throw;
                }
            }
            // False only when there was no proxy; any other failure throws.
            return status;
        }

        /// <summary>
        ///  Close session to prevent process indefinitely blocked in the service
        /// </summary>
        internal void CloseSvc()
        {
            // Close waits for the channel to shut down gracefully; a faulted channel is aborted
            // instead.
            if (clientService != null)
            {
                try
                {
                    clientService.Close();
                }
                catch (CommunicationException)
                {
                    clientService.Abort();
                }
                catch (TimeoutException)
                {
                    clientService.Abort();
                }
                // Cleared after Close or Abort because a closed or aborted client cannot be used
                // again; the next Connect creates a new one.
                clientService = null;
            }
        }


        public bool CheckForUpdates()
        {
            bool isSuccessful;
            try
            {
                // Connect first so a fresh wrapper has a proxy; OpenSession returns false without
                // throwing when there is no proxy, and that case counts as failure here.
                Connect();
                isSuccessful = OpenSession();
            }
            catch (Exception e)
            {
                var m = string.Format(CultureInfo.CurrentCulture, Properties.Resources.cstrErrorOnUploadingInventoryData, PackageFile, e.Message);
                PackageEngine.EngineEventLog.LogError(m);
                SynchAppendLine(m);
                isSuccessful = false;
            }

            if (!isSuccessful)
            {
                return false;
            }

            try
            {
                // The reply replaces the whole parameter object, so JobId, FullPath, FileName and
                // command values all come from this call; Status false means no update is
                // available.
                _fileparams = ClientService.isUpdateAvailable(request);

                if (_fileparams.Status == false)
                {
                    PackageEngine.EngineEventLog.LogInfo(Properties.Resources.cstrUpdateIsNotAvailable);
                    SynchAppendLine(Properties.Resources.cstrUpdateIsNotAvailable);
                    return false;
                }

                // FullPath is checked as a local file on this machine; a missing file makes the
                // check fail even though the service reported an update.
                PackageFile = _fileparams.FullPath;
                if (!File.Exists(PackageFile))
                {
                    var m = string.Format(CultureInfo.CurrentCulture, Properties.Resources.cstrErrorPackageFileDoesNotExist, PackageFile);
                    PackageEngine.EngineEventLog.LogInfo(m);
                    SynchAppendLine(m);
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                // Any exception from the service call or the file check is logged and turned into
                // false; _fileparams keeps whatever was last assigned.
                var m = string.Format(CultureInfo.CurrentCulture, Properties.Resources.cstrErrorOnUploadingInventoryData, PackageFile, e.Message);
                PackageEngine.EngineEventLog.LogError(m);
                SynchAppendLine(m);
                return false;
            }

        }
        /// <summary>
        /// This method must execute after opensession() in the ClientService.
        /// </summary>
        public bool UpdateService(string nodelog, string packagelog)
        {
            bool status = false;

            try
            {
                // Saved because the first call overwrites the execution status with
                // _eUnPackSuccess; it is restored before the second call.
                var tempExecutionState = _fileparams.eJobExecutionStatus;
                _fileparams.eJobExecutionStatus = Rentadex.PackageAgent.NextGenDMClientService.enumJobExecutionStatus._eUnPackSuccess;
                // The local client status stays _eNoUpdate for both calls.
                _fileparams.eJobLocalClientStatus = Rentadex.PackageAgent.NextGenDMClientService.enumJobLocalClientStatus._eNoUpdate;
                _fileparams.LogData = packagelog;
                // Update Package Log first.
                status = ClientService.packageStatus(_fileparams);
                // Update Normal Status and Node Log Information
                _fileparams.eJobExecutionStatus = tempExecutionState;
                // We will send the complete logdata  now with both NodeLog and PackageLog
                _fileparams.LogData = nodelog + "\n" + packagelog;
                // Second upload: nodelog "N" and packagelog "P" send LogData "N\nP" with the
                // original execution status.
                var packagestatus = ClientService.packageStatus(_fileparams);
                if (packagestatus == false)
                {
                    PackageEngine.EngineEventLog.LogError("Failed to upload package log");
                }
                // True only when both calls returned true; a false first call is not logged on its
                // own.
                status = status && packagestatus;
            }
            catch (Exception e)
            {
                status = false;
                var m = string.Format(CultureInfo.CurrentCulture, Properties.Resources.cstrErrorOnUpdatingPackageStatus, PackageFile, e.Message);
                PackageEngine.EngineEventLog.LogError(m);
                SynchAppendLine(m);
            }

            if (status == true)
            {
                var m = string.Format(CultureInfo.CurrentCulture, Properties.Resources.cstrPackageUpdatedSuccessfully, PackageFile);
                SynchAppendLine(m);
                PackageEngine.EngineEventLog.LogInfo(m);
            }
            else
            {
                // Here the second format argument is the status text "False", not an exception
                // message.
                var m = string.Format(CultureInfo.CurrentCulture, Properties.Resources.cstrErrorOnUpdatingPackageStatus, PackageFile, status.ToString(CultureInfo.InvariantCulture));
                PackageEngine.EngineEventLog.LogError(m);
                SynchAppendLine(m);
            }
            // Runs on success and failure alike, so JobId and the other pass-through properties
            // return defaults afterwards and later uploads no longer carry this job's JobId.
            _fileparams = new GeneralFileParams();
            return status;
        }


        /// <summary>
        /// Unlike CheckForUpdates, fetches no reply from the service; it relies on PackageFile
        /// already set by the caller or an earlier CheckForUpdates.
        /// </summary>
        public bool OpenScheduledSession()
        {
            bool isSuccessful;
            try
            {
                Connect();
                isSuccessful = OpenSession();
            }
            catch (Exception e)
            {
                var m = string.Format(CultureInfo.CurrentCulture, Properties.Resources.cstrErrorOnUploadingInventoryData, PackageFile, e.Message);
                PackageEngine.EngineEventLog.LogError(m);
                SynchAppendLine(m);
                isSuccessful = false;
            }

            // Checked even when the session failed; a missing file returns false, and an empty
            // PackageFile also fails File.Exists. The message shows _fileparams.FullPath, which
            // may differ from PackageFile.
            if (!File.Exists(PackageFile))
            {
                var m = string.Format(CultureInfo.CurrentCulture, Properties.Resources.cstrErrorPackageFileDoesNotExist, _fileparams.FullPath);
                PackageEngine.EngineEventLog.LogInfo(m);
                SynchAppendLine(m);
                return false;
            }
            return isSuccessful;
        }

        public bool UploadInventoryData(Byte[] data)
        {
            try
            {
                // This local request hides the request field; JobId comes from the current
                // parameters, so it is set only while they still hold a reply.
                UploadDataRequest request = new UploadDataRequest();
                request.byData = data;
                request.JobId = _fileparams.JobId;
                request.eSubClientType = enumSubClientType._eDMPackAgent ;
                request.eSubClientCmds = enumSubClientCmds._eUploadInventoryData;
                
                // ClientService connects on demand if no proxy exists, and a connect failure lands
                // in the catch below.
                var response = ClientService.updateClientData(request);

                if (!response.Status)
                {
                    // _eUploadFailed in the reply selects the service-failure message; any other
                    // status gives the generic one.
                    var message = (response.eJobExecutionStatus == enumJobExecutionStatus._eUploadFailed)
                        ? "Service Failed to upload inventory data"
                        : "Failed to upload inventory data, Error unknown";

                    PackageEngine.EngineEventLog.LogError(message);
                }

                // The result is the reply's own Status.
                return response.Status;
            }
            catch (Exception e)
            {
                var m = string.Format(CultureInfo.CurrentCulture, Properties.Resources.cstrErrorOnUploadingInventoryData, PackageFile, e.Message);
                PackageEngine.EngineEventLog.LogError(m);
                SynchAppendLine(m);
            }
            return false;
        }

        public bool UploadCustomInventoryData(Byte[] data)
        {
            try
            {
                UploadDataRequest request = new UploadDataRequest();
                // Same flow as UploadInventoryData, but the bytes go into byencodedOEProjectData
                // while the command value is still _eUploadInventoryData.
                request.byencodedOEProjectData = data;
                request.JobId = _fileparams.JobId;
                request.eSubClientType = enumSubClientType._eDMPackAgent;
                request.eSubClientCmds = enumSubClientCmds._eUploadInventoryData;

                var response = ClientService.updateClientData(request);

                if (!response.Status)
                {
                    var message = (response.eJobExecutionStatus == enumJobExecutionStatus._eUploadFailed)
                        ? "Service Failed to upload custom inventory data"
                        : "Failed to upload custom inventory data, Error unknown";

                    PackageEngine.EngineEventLog.LogError(message);
                }

                return response.Status;
            }
            catch (System.Exception e)
            {
                var m = string.Format(CultureInfo.CurrentCulture, Properties.Resources.cstrErrorOnUploadingInventoryData, PackageFile, e.Message);
                PackageEngine.EngineEventLog.LogError(m);
                SynchAppendLine(m);
            }
            return false;
        }

        public bool LaunchProcess(string processName, string args)
        {
            try
            {
                // Forwards the name and arguments to the service; exceptions, including a failed
                // on-demand connect, are logged and reported to OnAppendLine.
                ClientService.LaunchProcess(processName, args);
            }
            catch (Exception e)
            {
                var m = string.Format(CultureInfo.CurrentCulture, Properties.Resources.cstrErrorOnUploadingInventoryData, PackageFile, e.Message);
                PackageEngine.EngineEventLog.LogError(m);
                SynchAppendLine(m);
            }
            return false;
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path closes the proxy; nothing is closed when disposing is
            // false.
            if (disposing)
            {
                CloseSvc();
            }
        }

        private void SynchAppendLine(string line)
        {
            // Copying the event to a local means an unsubscribe between the null check and the
            // call cannot cause a null reference.
            AppendLineHandler appendLineHandler = OnAppendLine;

            if (appendLineHandler != null)
            {
                // BeginInvoke queues the handler on the calling thread's dispatcher at Normal
                // priority and returns at once; the handler runs only when that thread processes
                // its dispatcher queue, and with no subscribers the line is dropped.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                                                  new Action<string>(appendLineHandler), line);
            }
        }
    }
}
