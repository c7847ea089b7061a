// Stand-in for BitsDownloadMgr.Interop, the wrapper of the Windows Background Intelligent Transfer
// Service (BITS), a COM service that can't be had here (COM activation aborts a Mono process).
// Called members only. It really transfers, over HTTP, in the background: a job starts suspended;
// resumed, it downloads its URL into a temporary file of the target folder (or posts its file to
// the URL, for an upload) on a thread of its own, and Complete puts the file in place. It goes
// through BITS's states (queued, connecting, transferring, transferred, acknowledged, canceled;
// a transient error, such as no connection or a server error, is tried again after a while; any
// other is an error) and raises the modification, transferred and error events. Its jobs live in
// this process, shared by every CopyManager, one file a job.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace BitsDownloadMgr.Interop
{
    public enum BitsJobState
    {
        BitsJobStateQueued = 0,
        BitsJobStateConnecting = 1,
        BitsJobStateTransferring = 2,
        BitsJobStateSuspended = 3,
        BitsJobStateError = 4,
        BitsJobStateTransientError = 5,
        BitsJobStateTransferred = 6,
        BitsJobStateAcknowledged = 7,
        BitsJobStateCanceled = 8
    }

    public enum BitsJobType
    {
        BitsJobTypeDownload = 0,
        BitsJobTypeUpload = 1
    }

    public enum BitsEnumJobType
    {
        BitsJobTypeDownload = 0
    }

    public enum BitsJobPriority
    {
        BitsJobPriorityHigh = 1,
        BitsJobPriorityNormal = 2
    }

    public enum BitsJobProxyUsage
    {
        BITS_JOB_NO_PROXY_USAGE = 1,
        BITS_JOB_OVERRIDE_PROXY_USAGE = 2,
        BITS_JOB_AUTODETECT_PROXY_USAGE = 3
    }

    public enum AuthenticationScheme
    {
        BITS_AUTHENTICATION_SCHEME_BASIC = 1
    }

    public enum AuthenticationTarget
    {
        BITS_AUTHENTICATION_TARGET_PROXY = 2
    }

    public class BitsProxySettings
    {
        public BitsJobProxyUsage ProxyUsage { get; set; }
        public string[] ProxyList { get; set; }
        public string[] ProxyBypassList { get; set; }
    }

    public class BitsCredentials
    {
        public AuthenticationScheme AuthenticationScheme { get; set; }
        public AuthenticationTarget AuthenticationTarget { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class CopyJobError
    {
        public CopyJobError(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    public class JobErrorEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The wrapper's map of jobs by id.
    /// </summary>
    public class DisposableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }

    public sealed class CopyManager : IDisposable
    {
        /// <summary>
        /// Jobs sit in a static list of this process and are gone when it ends, unlike BITS, whose
        /// service keeps jobs across processes and restarts, so a job started by one run can't be
        /// found by a later one here.
        /// </summary>
        private static readonly List<CopyJob> Jobs = new List<CopyJob>();

        public Collection<CopyJob> GetJobs()
        {
            lock (Jobs)
            {
                return new Collection<CopyJob>(Jobs.ToList());
            }
        }

        public IEnumerable<CopyJob> GetJobs(BitsEnumJobType jobType)
        {
            return GetJobs().Where(job => job.JobType == BitsJobType.BitsJobTypeDownload);
        }

        /// <summary>
        /// Throws when there is no such job.
        /// </summary>
        public CopyJob GetJob(Guid id)
        {
            return GetJobs().Single(job => job.Id == id);
        }

        public void CancelAllJobs()
        {
            foreach (var job in GetJobs())
                job.Cancel();
        }

        /// <summary>
        /// The jobs stay, as BITS keeps them.
        /// </summary>
        public void Dispose()
        {
        }

        internal static void Add(CopyJob job)
        {
            lock (Jobs)
                Jobs.Add(job);
        }

        internal static void Remove(CopyJob job)
        {
            lock (Jobs)
                Jobs.Remove(job);
        }
    }

    public class FileCopyJobCreator
    {
        /// <summary>
        /// The local folder of a download, or the URL of an upload.
        /// </summary>
        public string DestinationFolder { get; set; }

        /// <summary>
        /// The local file of an upload.
        /// </summary>
        public string SrcFullFileName { get; set; }

        public string JobName { get; set; }
        public string JobDesc { get; set; }
        public BitsProxySettings ProxySettings { get; set; }
        public BitsCredentials Credentials { get; set; }

        /// <summary>
        /// The URL of a download (the first one is used).
        /// </summary>
        public List<string> FilesToCopy { get; } = new List<string>();

        public CopyJob CreateJob(CopyManager manager, BitsJobType jobType, BitsJobPriority priority)
        {
            CopyJob job;
            if (jobType == BitsJobType.BitsJobTypeUpload)
            {
                job = new CopyJob(JobName, JobDesc, jobType, SrcFullFileName, DestinationFolder, Proxy());
            }
            else
            {
                var url = FilesToCopy.First();
                job = new CopyJob(JobName, JobDesc, jobType, url, Path.Combine(DestinationFolder, Path.GetFileName(new Uri(url).LocalPath)), Proxy());
            }
            CopyManager.Add(job);
            return job;
        }

        private IWebProxy Proxy()
        {
            switch (ProxySettings?.ProxyUsage)
            {
                case BitsJobProxyUsage.BITS_JOB_NO_PROXY_USAGE:
                    return null;
                case BitsJobProxyUsage.BITS_JOB_OVERRIDE_PROXY_USAGE:
                    var proxy = new WebProxy(ProxySettings.ProxyList[0]);
                    if (!string.IsNullOrEmpty(Credentials?.UserName))
                        proxy.Credentials = new NetworkCredential(Credentials.UserName, Credentials.Password);
                    return proxy;
                default:
                    return WebRequest.DefaultWebProxy;
            }
        }
    }

    public class CopyJob
    {
        /// <summary>
        /// How long a job waits in a transient error before it tries again.
        /// </summary>
        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(5);

        private readonly object _sync = new object();
        private readonly string _source;
        private readonly string _destination;
        private readonly string _temporaryFile;
        private readonly IWebProxy _proxy;
        private Thread _worker;
        private volatile bool _cancelled;

        internal CopyJob(string displayName, string description, BitsJobType jobType, string source, string destination, IWebProxy proxy)
        {
            DisplayName = displayName;
            Description = description;
            JobType = jobType;
            _source = source;
            _destination = destination;
            _proxy = proxy;
            if (jobType == BitsJobType.BitsJobTypeDownload)
                _temporaryFile = Path.Combine(Path.GetDirectoryName(destination), "BIT" + Id.ToString("N").Substring(0, 4).ToUpperInvariant() + ".tmp");
        }

        public event EventHandler JobModification;
        public event EventHandler JobTransferred;
        public event EventHandler<JobErrorEventArgs> JobError;

        public Guid Id { get; } = Guid.NewGuid();
        public string DisplayName { get; }
        public string Description { get; }
        public BitsJobType JobType { get; }
        public BitsJobState State { get; private set; } = BitsJobState.BitsJobStateSuspended;
        public CopyJobError Error { get; private set; }
        public int ErrorCount { get; private set; }
        public long BytesTotal { get; private set; }
        public long BytesTransferred { get; private set; }

        public bool CanCancel => State != BitsJobState.BitsJobStateAcknowledged && State != BitsJobState.BitsJobStateCanceled;

        public bool CanResume => State == BitsJobState.BitsJobStateSuspended || State == BitsJobState.BitsJobStateError;

        public bool CanComplete => State == BitsJobState.BitsJobStateTransferred;

        public void Resume()
        {
            Thread worker;
            lock (_sync)
            {
                if (!CanResume || _worker != null)
                    throw new InvalidOperationException("BITS job " + DisplayName + " can't be resumed in state " + State);
                worker = _worker = new Thread(Transfer) { IsBackground = true, Name = "BITS " + DisplayName };
            }
            SetState(BitsJobState.BitsJobStateQueued);
            worker.Start();
        }

        public void Cancel()
        {
            lock (_sync)
            {
                if (!CanCancel)
                    throw new InvalidOperationException("BITS job " + DisplayName + " can't be cancelled in state " + State);
                _cancelled = true;
                State = BitsJobState.BitsJobStateCanceled;
                CopyManager.Remove(this);
                if (_worker == null)
                    DeleteTemporaryFile();
            }
        }

        /// <summary>
        /// Puts a downloaded file in place, replacing one of the same name, and ends the job.
        /// </summary>
        public void Complete()
        {
            lock (_sync)
            {
                if (!CanComplete)
                    throw new InvalidOperationException("BITS job " + DisplayName + " can't be completed in state " + State);
                if (JobType == BitsJobType.BitsJobTypeDownload)
                {
                    File.Delete(_destination);
                    File.Move(_temporaryFile, _destination);
                }
                State = BitsJobState.BitsJobStateAcknowledged;
                CopyManager.Remove(this);
            }
        }

        private void Transfer()
        {
            try
            {
                while (!_cancelled)
                {
                    try
                    {
                        SetState(BitsJobState.BitsJobStateConnecting);
                        if (JobType == BitsJobType.BitsJobTypeDownload)
                            Download();
                        else
                            Upload();
                        if (_cancelled)
                            return;
                        SetState(BitsJobState.BitsJobStateTransferred);
                        JobTransferred?.Invoke(this, EventArgs.Empty);
                        return;
                    }
                    catch (Exception ex) when (!_cancelled)
                    {
                        ErrorCount++;
                        Error = new CopyJobError(ex.Message);
                        if (!IsTransient(ex))
                        {
                            lock (_sync)
                            {
                                State = BitsJobState.BitsJobStateError;
                                _worker = null;
                            }
                            JobError?.Invoke(this, new JobErrorEventArgs());
                            return;
                        }
                        SetState(BitsJobState.BitsJobStateTransientError);
                        var waitUntil = DateTime.Now + RetryDelay;
                        while (!_cancelled && DateTime.Now < waitUntil)
                            Thread.Sleep(100);
                    }
                }
            }
            finally
            {
                if (_cancelled)
                    DeleteTemporaryFile();
            }
        }

        private void Download()
        {
            // Each attempt sends one plain GET for the whole file and rewrites the temporary file
            // from its start, so a retry after a transient error begins again at zero bytes. BITS
            // instead resumes an interrupted download with range requests.
            var request = (HttpWebRequest)WebRequest.Create(_source);
            request.Proxy = _proxy;
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var body = response.GetResponseStream())
            using (var file = new FileStream(_temporaryFile, FileMode.Create, FileAccess.Write))
            {
                BytesTotal = response.ContentLength;
                BytesTransferred = 0;
                SetState(BitsJobState.BitsJobStateTransferring);
                Copy(body, file);
            }
        }

        private void Upload()
        {
            var request = (HttpWebRequest)WebRequest.Create(_destination);
            request.Proxy = _proxy;
            // The upload is a single plain HTTP POST of the whole file, unlike BITS, which uploads
            // with its own upload protocol and needs a server that supports BITS uploads.
            request.Method = "POST";
            using (var file = File.OpenRead(_source))
            {
                BytesTotal = request.ContentLength = file.Length;
                BytesTransferred = 0;
                SetState(BitsJobState.BitsJobStateTransferring);
                using (var body = request.GetRequestStream())
                    Copy(file, body);
            }
            request.GetResponse().Close();
        }

        /// <summary>
        /// Reports progress at each whole percent, short of the end: the end is the transferred
        /// state.
        /// </summary>
        private void Copy(Stream from, Stream to)
        {
            var buffer = new byte[81920];
            long reported = 0;
            int read;
            while (!_cancelled && (read = from.Read(buffer, 0, buffer.Length)) > 0)
            {
                to.Write(buffer, 0, read);
                BytesTransferred += read;
                var percent = BytesTotal > 0 ? BytesTransferred * 100 / BytesTotal : 0;
                if (percent > reported && BytesTransferred < BytesTotal)
                {
                    reported = percent;
                    JobModification?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private void SetState(BitsJobState state)
        {
            State = state;
            JobModification?.Invoke(this, EventArgs.Empty);
        }

        private static bool IsTransient(Exception ex)
        {
            var web = ex as WebException;
            if (web == null)
                return false;
            var response = web.Response as HttpWebResponse;
            return response == null || (int)response.StatusCode >= 500;
        }

        private void DeleteTemporaryFile()
        {
            try
            {
                if (_temporaryFile != null)
                    File.Delete(_temporaryFile);
            }
            catch (IOException)
            {
            }
        }
    }
}
