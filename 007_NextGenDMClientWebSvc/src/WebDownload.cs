using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using LANNEVAN.ProxyUtility;

namespace NextGenDMClientWebSvc
{
    /// <summary>
    /// The web download, used when BITS is not: fetches the package over HTTP on a thread of its
    /// own, in chunks (range requests) sized to the speed seen, through the proxy that the proxy
    /// utility finds. A server that ignores ranges sends the whole file at once. A failed chunk is
    /// asked again up to MaxRetries times in all; then the failure is reported for a retry with
    /// BITS.
    /// </summary>
    public class WebDownload : BaseDownloadManager
    {
        /// <summary>
        /// Volatile because Cancel and Dispose set it on another thread while the download loop
        /// reads it.
        /// </summary>
        private volatile bool _cancelled;

        public override bool StartDownload(DownloadEventArgs downloadEventArgs)
        {
            LantariaSvcLog.LogInfo("Web downloading started");
            DmDownloadEventArgs = downloadEventArgs;
            DmDownloadEventArgs.DownloadType = DownloadType.Web;
            if (ValidateDownloadEventArgs())
                return false;

            DmDownloadEventArgs.Exception = null;
            DmDownloadEventArgs.DownloadCompleted = false;
            DmDownloadEventArgs.DownloadPercent = 0;
            if (string.IsNullOrEmpty(DmDownloadEventArgs.FileName))
                DmDownloadEventArgs.FileName = Path.GetFileName(new Uri(DmDownloadEventArgs.DownloadUrl).LocalPath);

            // A background thread does not keep the process alive. The result arrives by event,
            // not by this return value.
            new Thread(DoWork) { IsBackground = true }.Start();
            return true;
        }

        public override bool CancelDownload(string jobId, string fileName)
        {
            // Only stops the loop: a cancelled transfer raises no event, and the partly written
            // file stays.
            _cancelled = true;
            return true;
        }

        public override void Dispose()
        {
            _cancelled = true;
            base.Dispose();
        }

        private void DoWork()
        {
            var started = DateTime.Now;
            var args = DmDownloadEventArgs;
            try
            {
                var proxy = ProxyUtility.GetProxy(args.DownloadUrl, ProxyUtility.CallFlag.CallOnceADay, true);
                if (proxy.NoNetwork || !proxy.Success)
                    throw new WebException("Cannot create proxy to reach " + args.DownloadUrl + ", may not be on-line.");

                // Stays -1 until the first response gives the size, so the loop runs at least
                // once.
                long fileSize = -1;
                var sampleIndex = 0;
                var previousPercent = 0;
                using (var stream = new FileStream(Path.Combine(args.TargetFolder, args.FileName), FileMode.Create, FileAccess.Write))
                {
                    while (!_cancelled && (fileSize < 0 || Offset < fileSize))
                    {
                        // Once every ChunkSizeSampleInterval passes, the clock starts before one
                        // chunk and the size is recomputed before the next from that chunk's time.
                        // With 10, chunks 0, 10 and 20 are timed. A retried pass counts too.
                        switch (sampleIndex++ % ChunkSizeSampleInterval)
                        {
                            case 0:
                                StartTime = DateTime.Now;
                                break;
                            case 1:
                                CalcAndSetChunkSize();
                                break;
                        }

                        try
                        {
                            fileSize = DownloadChunk(args.DownloadUrl, proxy, stream);
                        }
                        catch (WebException ex)
                        {
                            // Retries counts over the whole download, not per chunk. With
                            // MaxRetries 3 the fourth failure is rethrown.
                            if (Retries++ >= MaxRetries)
                                throw;
                            LantariaSvcLog.LogWarning("Web download chunk failed, asking again: " + ex.Message);
                            continue;
                        }

                        // Example: 5 MB of 20 MB gives 25. A file size of 0 counts as 100.
                        var percent = fileSize > 0 ? (int)(Offset * 100 / fileSize) : 100;
                        // Only rising values below 100 are reported; the completion event reports
                        // 100.
                        if (percent > previousPercent && percent < 100)
                        {
                            previousPercent = percent;
                            args.DownloadPercent = percent;
                            args.Message = string.Format(CultureInfo.InvariantCulture, "Web download of {0}: {1} of {2}",
                                args.FileName, CalcFileSize(Offset), CalcFileSize(fileSize));
                            RaiseOnProgressChanged(args);
                        }
                    }
                }

                // A cancelled transfer ends without any event.
                if (_cancelled)
                    return;
                args.DownloadTime = DateTime.Now - started;
                args.DownloadPercent = 100;
                args.DownloadCompleted = true;
                args.Message = "Web download completed for Job : " + args.JobId.ToString(CultureInfo.InvariantCulture);
                RaiseOnDownloadCompleted(args);
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
                args.Exception = ex;
                args.Message = "Web download failed for Job : " + args.JobId.ToString(CultureInfo.InvariantCulture) + ", " + ex.Message;
                RaiseOnDownloadFailed(args);
            }
        }

        /// <summary>
        /// Writes the next chunk at Offset and returns the size of the whole file.
        /// </summary>
        private long DownloadChunk(string url, ProxyData proxy, FileStream stream)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Proxy = proxy.Proxy;
            request.ClientCertificates = proxy.Certificates;
            // The range is inclusive: Offset 0 with ChunkSize 4096 asks for bytes 0 to 4095.
            request.AddRange(Offset, Offset + ChunkSize - 1);
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var body = response.GetResponseStream())
            {
                var fileSize = response.ContentLength;
                // Only a 206 response carries Content-Range, and its ContentLength is the chunk's
                // length, not the file's.
                if (response.StatusCode == HttpStatusCode.PartialContent)
                {
                    // Content-Range: bytes first-last/total
                    var range = response.Headers[HttpResponseHeader.ContentRange];
                    // Example: "bytes 0-4095/1048576" gives 1048576.
                    fileSize = long.Parse(range.Substring(range.LastIndexOf('/') + 1), CultureInfo.InvariantCulture);
                }
                else
                {
                    // Any other success is the whole file, so writing restarts from the beginning
                    // and earlier bytes are dropped.
                    Offset = 0;
                    stream.SetLength(0);
                }

                stream.Seek(Offset, SeekOrigin.Begin);
                // 81920 bytes is the buffer size that Stream.CopyTo uses by default.
                var buffer = new byte[81920];
                int read;
                while ((read = body.Read(buffer, 0, buffer.Length)) > 0)
                {
                    stream.Write(buffer, 0, read);
                    Offset += read;
                }

                // ContentLength is -1 when the server gives none. The bytes read so far then count
                // as the whole size, which ends the loop.
                return fileSize < 0 ? Offset : fileSize;
            }
        }
    }
}
