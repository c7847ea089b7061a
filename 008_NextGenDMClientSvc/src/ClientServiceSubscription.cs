/*
 * Serves the local service's operations and keeps a message queue for each subscribing process.
 * Job queries, status reports and uploads pass to the shared helper, and requests bound for the
 * server are first converted by ToServerRequest. The hub's TheOneEvent appends each message to
 * every open queue. A caller registers with openSession, reads with clientSvcData, empties its
 * queue with clientSvcDataClear and drops it with closeSession. The event handler and the
 * operations can run on different threads, so every access to the subscribers dictionary holds its
 * lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using LANTARIAReadinessCheck.LantariaCoreWebService;
using NextGenDMClientWebSvc;
using NextGenDMRemotingClass;

namespace NextGenDMClientSvc
{
    /// <summary>
    /// The local service: each operation hands on to the one WebSvcClassHelper of the service.
    /// A subscriber (a process that opened a session) gets the messages that the hub carries
    /// queued for it until it clears them.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ClientServiceSubscription : IClientServiceSubscription
    {
        /// <summary>
        /// Passed in by the host, which uses the same helper instance for its own timer work.
        /// </summary>
        private readonly WebSvcClassHelper webSvcClassHelper;
        /// <summary>
        /// Keyed by the caller's ProcessID. Each list holds the messages that arrived since the
        /// session opened or was last cleared, and it keeps growing until one of those happens.
        /// </summary>
        private readonly Dictionary<string, List<_RemoteDataObject>> subscribers = new Dictionary<string, List<_RemoteDataObject>>();

        public ClientServiceSubscription(WebSvcClassHelper helper, MainRemotingObject hub)
        {
            webSvcClassHelper = helper;
            // Only queues that already exist receive a message, so a process misses anything
            // raised before its openSession.
            hub.TheOneEvent += QueueForSubscribers;
        }

        /// <summary>
        /// The same message object is added to every queue, so all subscribers share that one
        /// reference.
        /// </summary>
        private void QueueForSubscribers(object sender, RemoteEventArgs e)
        {
            lock (subscribers)
            {
                // With no open sessions the message is dropped.
                foreach (var queue in subscribers.Values)
                    queue.Add(e._data);
            }
        }

        public string helloWorld()
        {
            return "Hello World";
        }

        public GeneralFileParams isUpdateAvailable(SubscribedClientRequest _subClientObj)
        {
            // When no active job exists for the caller's type, the reply is a GeneralFileParams
            // with every field at its default.
            var job = webSvcClassHelper.GetFirstActiveJob(_subClientObj.eSubClientType, false);
            if (job == null)
                return new GeneralFileParams();
            // Copies the job field by field, with Status carrying ActiveJob.
            return new GeneralFileParams
            {
                Status = job.ActiveJob,
                eSubClientCmds = job.SubClientCmds,
                eSubClientTypeDest = job.SubClientTypeDest,
                eJobStatusCmds = job.JobStatusCmds,
                FullPath = job.FullPath,
                FileName = job.FileName,
                JobId = job.JobId,
                eSubClientTypeSrc = job.SubClientTypeSrc,
                SessionId = job.SessionId,
                eJobExecutionStatus = job.JobExecutionStatus,
                ePayloadStatus = job.PayloadStatusCmds,
                LogData = job.LogData,
                eJobLocalClientStatus = job.JobLocalClientStatus
            };
        }

        public SubscribedClientResponse checkForUpdates(SubscribedClientRequest _subClientObj)
        {
            string jobId;
            enumJobLocalClientStatus status;
            // The job id and the local status come back through the out parameters, and the static
            // IsdownloadProcessing flag is handed in with the request.
            var available = webSvcClassHelper.CheckAvailableUpdate(_subClientObj.eSubClientType, ToServerRequest(_subClientObj),
                out jobId, out status, WebSvcClassHelper.IsdownloadProcessing);
            return new SubscribedClientResponse { Status = available, JobId = jobId, eJobLocalClientStatus = status };
        }

        public bool executeSetupPackage(GeneralFileParams _genFileParams)
        {
            return WebSvcClassHelper.LaunchExternalApp(_genFileParams.FullPath, true);
        }

        public string createSession()
        {
            // A fresh GUID on each call; nothing is stored, so the id is not checked by any other
            // operation here.
            return Guid.NewGuid().ToString();
        }

        public string openSession(SubscribedClientRequest _subClientObj)
        {
            lock (subscribers)
            {
                // Opening twice for the same ProcessID keeps the existing queue and its pending
                // messages but still returns a new session id.
                if (!subscribers.ContainsKey(_subClientObj.ProcessID))
                    subscribers.Add(_subClientObj.ProcessID, new List<_RemoteDataObject>());
            }
            return createSession();
        }

        public bool closeSession(SubscribedClientRequest _subClientObj)
        {
            // False when the process has no open queue; any pending messages are discarded with
            // it.
            lock (subscribers)
                return subscribers.Remove(_subClientObj.ProcessID);
        }

        /// <summary>
        /// Records the status that the caller reports in the stored job. A finished run (executed or installed) is reported
        /// to the server (the job's files archived) and the job made inactive, as the job list's
        /// cleanup does with it; a job left with another status counts as a run that timed out.
        /// </summary>
        public bool packageStatus(GeneralFileParams _genFileParams)
        {
            var job = new DownloadedJob
            {
                ActiveJob = _genFileParams.Status,
                SubClientCmds = _genFileParams.eSubClientCmds,
                SubClientTypeSrc = _genFileParams.eSubClientTypeSrc,
                SubClientTypeDest = _genFileParams.eSubClientTypeDest,
                FullPath = _genFileParams.FullPath,
                FileName = _genFileParams.FileName,
                JobId = _genFileParams.JobId,
                JobExecutionStatus = _genFileParams.eJobExecutionStatus,
                JobStatusCmds = _genFileParams.eJobStatusCmds,
                JobLocalClientStatus = _genFileParams.eJobLocalClientStatus,
                PayloadStatusCmds = _genFileParams.ePayloadStatus,
                LogData = _genFileParams.LogData
            };
            // ClientStatusComplete runs only for the four end-of-run statuses because &&
            // short-circuits. Deactivating happens before the save, so the stored job is already
            // inactive.
            if ((job.JobExecutionStatus == enumJobExecutionStatus._eExecuteSuccess || job.JobExecutionStatus == enumJobExecutionStatus._eExecuteFailed
                 || job.JobExecutionStatus == enumJobExecutionStatus._eInstallerSuccess || job.JobExecutionStatus == enumJobExecutionStatus._eInstallerFailure)
                && webSvcClassHelper.ClientStatusComplete(job))
                job.Deactivate();
            // The job is saved in every case, and the reply is the helper's save result.
            return webSvcClassHelper.SaveDownloadJob(job);
        }

        public UploadDataResponse uploadPackage(UploadDataRequest _clientDataReqObj)
        {
            // FullPath is also kept as OriginalSrcPath, and FileName is its last segment, so
            // "C:\out\data.zip" gives "data.zip".
            var job = new DownloadedJob
            {
                SubClientTypeSrc = _clientDataReqObj.eSubClientType,
                SubClientCmds = _clientDataReqObj.eSubClientCmds,
                SessionId = _clientDataReqObj.SessionId,
                JobId = _clientDataReqObj.JobId,
                FullPath = _clientDataReqObj.FullPath,
                OriginalSrcPath = _clientDataReqObj.FullPath,
                FileName = Path.GetFileName(_clientDataReqObj.FullPath)
            };
            // Passed by ref, and the reply reads the job only after the call, so values set by the
            // helper are the ones returned.
            var created = webSvcClassHelper.CreateUploadJob(ref job);
            return new UploadDataResponse { Status = created, eSubClientType = job.SubClientTypeSrc, JobId = job.JobId, eJobExecutionStatus = job.JobExecutionStatus };
        }

        public _RemoteDataObject[] clientSvcData(SubscribedClientRequest _subClientObj)
        {
            lock (subscribers)
            {
                List<_RemoteDataObject> queue;
                // ToArray returns a copy that later messages don't change, and the queue stays
                // filled until cleared. An unknown process gets an empty array, not null.
                return subscribers.TryGetValue(_subClientObj.ProcessID, out queue) ? queue.ToArray() : new _RemoteDataObject[0];
            }
        }

        public bool clientSvcDataClear(SubscribedClientRequest _subClientObj)
        {
            lock (subscribers)
            {
                List<_RemoteDataObject> queue;
                // False only when no session is open; clearing an empty queue still returns true.
                if (!subscribers.TryGetValue(_subClientObj.ProcessID, out queue))
                    return false;
                queue.Clear();
                return true;
            }
        }

        public UploadDataResponse updateClientData(UploadDataRequest _clientDataReqObj)
        {
            var updated = webSvcClassHelper.UpdateInventoryData(_clientDataReqObj.byData, _clientDataReqObj.byencodedOEProjectData);
            // The execution status follows the helper's result: true gives _eUploadSuccess and
            // false gives _eUploadFailed. The type and job id are echoed from the request.
            return new UploadDataResponse
            {
                Status = updated,
                eSubClientType = _clientDataReqObj.eSubClientType,
                JobId = _clientDataReqObj.JobId,
                eJobExecutionStatus = updated ? enumJobExecutionStatus._eUploadSuccess : enumJobExecutionStatus._eUploadFailed
            };
        }

        public SubscribedClientResponse resetVersions(SubscribedClientRequest _subClientObj)
        {
            var reset = webSvcClassHelper.ResetSoftwareVersions(ToServerRequest(_subClientObj));
            // True maps to _eSoftwareVersion_ResetSuccess and false to
            // _eSoftwareVersion_ResetFailed, with the request's JobId echoed.
            return new SubscribedClientResponse
            {
                Status = reset,
                JobId = _subClientObj.JobId,
                eJobLocalClientStatus = reset ? enumJobLocalClientStatus._eSoftwareVersion_ResetSuccess : enumJobLocalClientStatus._eSoftwareVersion_ResetFailed
            };
        }

        public string GetProgramItemInfo(Guid OEProgramGuid, string Name)
        {
            return webSvcClassHelper.GetProgramItemInfo(OEProgramGuid, Name);
        }

        public void LaunchProcess(string fileName, string args)
        {
            new ProcessApps.ProcessFiles(fileName, args, false).LaunchApp();
        }

        public void UpdateJobStatusComplete(string fileName, string jobId, bool reActivateJob)
        {
            // An empty string fills the helper's third parameter.
            webSvcClassHelper.UpdateJobStatusComplete(fileName, jobId, string.Empty, reActivateJob);
        }

        public bool TestConnection()
        {
            // Returns the helper's static flag and does not contact the server itself.
            return WebSvcClassHelper.Connected;
        }

        /// <summary>
        /// The request as the management server takes it (007 hands it on).
        /// </summary>
        private static NextGenDMClientWebSvc.GeneralWCFService.SubscribedClientRequest ToServerRequest(SubscribedClientRequest request)
        {
            // The enum is cast by its numeric value, so the two enum types must keep matching
            // values. ProcessID becomes _PID and CurrentVersionDetails becomes _SoftwareVersion.
            return new NextGenDMClientWebSvc.GeneralWCFService.SubscribedClientRequest
            {
                _ArtifactID = request.ArtifactID,
                _PID = request.ProcessID,
                _ProfileName = request.ProfileName,
                _SessionID = request.SessionId,
                _SoftwareVersion = request.CurrentVersionDetails,
                _eSubClientType = (CommonEnumsenumSubClientType)request.eSubClientType
            };
        }
    }
}
