/*
 * Downloads a file from a web service in chunks for an update job and writes it to disk, and
 * provides an event-log writer for progress messages. StartDownload prepares the download
 * arguments and resolves the file name. DoWork then opens the service client, works out the
 * request limit and the resume offset, asks for the file size and loops over DownloadChunk2 calls
 * until the offset reaches that size. During the loop it retries failed chunks and re-tunes the
 * chunk size at regular intervals. Progress goes both to listeners, through
 * RaiseOnProgressChanged, and to LantariaSvcLog, a static singleton whose writers share one lock.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using NextGenDMClientWebSvc.GeneralWCFService;
using RENTADEX.Logging;
using LANNEVAN.Logger;
using EventLogger = RENTADEX.Logging.EventLogger;

namespace NextGenDMClientWebSvc
{   
    public class LantariaServiceDownload : BaseDownloadManager
    {
        /// <summary>
        /// The job is sent with every service request; its Offset and BufferSize are overwritten
        /// before each chunk.
        /// </summary>
        private readonly UpdateJob _updateJob;
        /// <summary>
        /// When null or empty, DoWork uses the default endpoint from WebSvcBindingHelper instead.
        /// </summary>
        private readonly string _lantariaServiceUrl;

        public LantariaServiceDownload(UpdateJob updateJob, string lantariaServiceUrl = null)
        {
            _updateJob = updateJob;
            _lantariaServiceUrl = lantariaServiceUrl;
        }

        /// <summary>
        /// Only prepares the shared DmDownloadEventArgs; no data is transferred here. It returns
        /// true when the arguments are ready, and false when validation reports a problem or no
        /// file name can be resolved.
        /// </summary>
        public override bool StartDownload(DownloadEventArgs downloadEventArgs)
        {   
            Global.EventLogger.WriteDebug(new LogMessage
            {
                Message = "Lantaria service download started"
            });

            DmDownloadEventArgs = downloadEventArgs;
            DmDownloadEventArgs.DownloadType = DownloadType.LANTARIAService;
            // When ValidateDownloadEventArgs returns true, the method returns false before the
            // progress state below is reset.
            if (ValidateDownloadEventArgs())
            {
                return false;
            }

            DmDownloadEventArgs.Exception = null;
            DmDownloadEventArgs.DownloadCompleted = false;
            DmDownloadEventArgs.DownloadPercent = 0;
            DmDownloadEventArgs.DownloadTime = new TimeSpan();

            // Update file name because it is empty
            // We assume the part of download URL after the last forward slash is file name
            string fileName = String.IsNullOrEmpty(DmDownloadEventArgs.FileName) ?
                Path.GetFileName(DmDownloadEventArgs.DownloadUrl) :
                DmDownloadEventArgs.FileName;

            DmDownloadEventArgs.FileName = fileName;
            if (String.IsNullOrEmpty(fileName))
            {
                DmDownloadEventArgs.Exception = new Exception("File name can't empty");
                RaiseOnDownloadFailed(DmDownloadEventArgs);
                return false;
            }

            return true;
        }

        public override bool CancelDownload(string jobId, string fileName)
        {
            return true;
        }

        /// <summary>
        /// Starts at -1 so that the first computed percentage, even 0, is reported. It is not reset
        /// in DoWork, so a later run on the same instance reports only values above the highest one
        /// seen.
        /// </summary>
        private int _previousJobPercentComplete = -1;


        /// <summary>
        /// Transfers the file and ends by raising exactly one of the completed or failed events;
        /// any exception not handled inside is reported through the outer catch as a failure.
        /// </summary>
        protected void DoWork()
        {
            try
            {
                var stopwatch = Stopwatch.StartNew();
                // Client download doesn't need an update job. 
                if (_updateJob == null)
                {
                    DmDownloadEventArgs.Exception = new Exception("UpdateJob can't empty for LantariaServiceDownload");
                    RaiseOnDownloadFailed(DmDownloadEventArgs);
                    return;
                }
                // Initialize ws2005 service client
                using (var svcClient =
                    new XCoreWebService(WebSvcBindingHelper.GetBinding(serviceCall:true),
                    string.IsNullOrEmpty(_lantariaServiceUrl) ? WebSvcBindingHelper.GetEndpoint() : WebSvcBindingHelper.GetEndpoint(_lantariaServiceUrl), true))
                {
                    Global.EventLogger.WriteDebug(new LogMessage
                    {
                        Message = $"LANTARIA service download started with URL {svcClient.Endpoint.Address.Uri}"
                    });
                    // Grab max request length, accounting for overhead
                    try
                    {
                        var maxRequestLength = svcClient.GetMaxRequestLength();
                        // The limit is taken as kilobytes and 2048 bytes are kept back for
                        // overhead, e.g. 4096 gives 4096 * 1024 - 2048 = 4192256 bytes; Math.Max
                        // keeps the result at least 1.
                        MaxRequestLength = Math.Max(1, maxRequestLength * 1024 - 2048);
                    }
                    catch (Exception ex)
                    {
                        // Fallback used when the limit cannot be queried.
                        MaxRequestLength = 4096;
                        EventLogger.WriteEvent_Error(ex);
                    }

                    // Counts loop iterations and decides when the chunk timing restarts and when
                    // the chunk size is recalculated.
                    var sampleIndex = 0;
                    // TargetBaseFloder is in form of https://myLocation:port//somePath/ or //somePath
                    var completeFileName = Path.Combine(DmDownloadEventArgs.TargetFolder, DmDownloadEventArgs.FileName);

                    // If PercentComplete is not 0 then try to resume from same location.
                    // WebSvc service is not transactional so we'll use the length of the file on disk as offset.

                    try
                    {
                        if (DmDownloadEventArgs.DownloadPercent > 0)
                        {
                            // Set offset to length of file on disk
                            if (File.Exists(completeFileName))
                            {
                                // Resumes from the bytes already on disk, e.g. a 300000-byte
                                // partial file makes the next request start at offset 300000.
                                Offset = (new FileInfo(completeFileName)).Length;
                            }
                            else
                            {
                                // No partial file exists, so an empty one is created and Offset
                                // keeps its current value.
                                File.Create(completeFileName).Close();
                            }
                        }
                        else if (Offset == 0 && File.Exists(completeFileName))
                        {
                            // Delete and recreate the file.
                            // It's possible this file is partial from a failed attempt to download
                            // If so, it may still contain file locking info which will prevent calls 
                            // to DownloadChunk from succeeding.
                            File.Delete(completeFileName);
                            File.Create(completeFileName).Close();
                        }
                    }
                    catch(Exception ex)
                    {
                        // Problems while preparing the file are only logged; the download still
                        // goes on, and the FileStream below opens or creates the file itself.
                        EventLogger.WriteEvent_Error(ex);
                    }
                    

                    // The client should always pass in an OE Identifier.  If the client does not pass in this value
                    // the service defaults it to a random Guid.  This results in the sequential downloads being denied,
                    // because all client communication must be from the same OE.
                    var oeIdentifier = WebSvcClassHelper.GetOeIdentifire();
                    // An empty identifier leaves the job's OEAssetIdentifire unchanged; a string
                    // that is not a valid Guid throws, and the outer catch reports the download as
                    // failed.
                    if (!string.IsNullOrEmpty(oeIdentifier))
                    {
                        _updateJob.OEAssetIdentifire = new Guid(oeIdentifier);
                    }

                    // Get the size of the file to be downloaded
                    long fileSize = svcClient.GetFileSize2(_updateJob);

                    // Formatted once and reused in each progress message.
                    string fileSizeString = CalcFileSize(fileSize);

                    using (var stream = new FileStream(completeFileName, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        // OpenOrCreate does not truncate the file, so seeking to Offset places new
                        // chunks right after the bytes already written.
                        stream.Seek(Offset, SeekOrigin.Begin);  // Goto Offset.

                        #region Download loop

                        // A file size of 0, or an offset already at the file size, skips the loop
                        // and the download is reported complete.
                        while (Offset < fileSize)
                        {
                            // With an interval of 10, iterations 0, 10, 20 restart the speed timer
                            // and iterations 1, 11, 21 recalculate the chunk size from it; with an
                            // interval of 1 only case 0 can match.
                            int sampleIndexMode = sampleIndex % ChunkSizeSampleInterval;

                            switch (sampleIndexMode)
                            {
                                case 0:
                                    StartTime = DateTime.Now; // Start timer for chunk transfer speed test
                                    break;
                                case 1:
                                    CalcAndSetChunkSize();
                                    break;
                            }
                            try
                            {
                                _updateJob.Offset = Offset;
                                _updateJob.BufferSize = ChunkSize;

                                byte[] buffer = svcClient.DownloadChunk2(_updateJob);

                                // Execution continues here once web svc returns
                                stream.Write(buffer, 0, buffer.Length);
                                // Advances by the bytes actually returned, not by ChunkSize, so a
                                // short final chunk ends exactly at the file size; an empty buffer
                                // leaves Offset unchanged and the same range is requested again.
                                Offset += buffer.Length;
                            }
                            catch (Exception ex)
                            {
                                // Post-increment compares before counting: with MaxRetries 3, the
                                // first three failures are retried at the same offset and the
                                // fourth fails the download. Retries is not reset here after a
                                // successful chunk, so the limit covers failures across the whole
                                // download.
                                if (Retries++ >= MaxRetries)
                                {
                                    DmDownloadEventArgs.Exception = ex;
                                    RaiseOnDownloadFailed(DmDownloadEventArgs);
                                    return;
                                }
                            }

                            // Log Progress Info
                            string.Format(CultureInfo.InvariantCulture, "Transferred {0} / {1}",
                                CalcFileSize(Offset), fileSizeString);

                            // Decimal math avoids integer truncation before scaling, e.g. 2500 of
                            // 10000 bytes gives 25.
                            var percentComplete = (int)((decimal)Offset / (decimal)fileSize * 100);
                            // Progress is reported only when the whole percentage rises, so many
                            // small chunks within the same percent produce one event.
                            if (_previousJobPercentComplete < percentComplete)
                            {
                                _previousJobPercentComplete = percentComplete;
                                UpdateProgressChange(percentComplete);
                            }
                            sampleIndex++;
                        }

                        #endregion

                    }

                    stopwatch.Stop();
                    // The time covers the whole of DoWork, including the client setup and the
                    // file-size query, not just the chunk loop.
                    DmDownloadEventArgs.DownloadTime = stopwatch.Elapsed;
                    DmDownloadEventArgs.DownloadCompleted = true;

                    // The download completed successfully.
                    RaiseOnDownloadCompleted(DmDownloadEventArgs);
                }
            }
            catch (Exception ex)
            {
                // Any other failure, such as the file-size query or opening the file, is reported
                // through the same failed event.
                DmDownloadEventArgs.Exception = ex;
                RaiseOnDownloadFailed(DmDownloadEventArgs);
            }
        }

        /// <summary>
        /// Writes to the event log first, then stores the percentage on the shared arguments before
        /// raising the progress event.
        /// </summary>
        private void UpdateProgressChange(int percentComplete)
        {
            // Log Progress Info
            LantariaSvcLog.LogInfo(string.Format("Web download completed {0} %", percentComplete));

            DmDownloadEventArgs.DownloadPercent = percentComplete;
            RaiseOnProgressChanged(DmDownloadEventArgs);
        }
    }

    /// <summary>
    /// The static instance is built when the class is first used, so the event log is registered
    /// and prepared before the first LogInfo, LogWarning or LogError call writes to it.
    /// </summary>
    public class LantariaSvcLog
    {
        // Singleton Instance
        private static LantariaSvcLog serviceLog = new LantariaSvcLog();
        /// <summary>
        /// One static lock is shared by all instances, so entries from concurrent callers are
        /// written one at a time.
        /// </summary>
        private static object _syncRoot = new object();
        private readonly EventLog _log;
        /// <summary>
        /// The process id is written as the event ID of every entry.
        /// </summary>
        private readonly int _processId = Process.GetCurrentProcess().Id;

        /// <summary>
        /// Registers the source against its own log, sets the overwrite policy, binds _log to that
        /// source and writes a "Ready" entry. Any failure is logged to the general event logger
        /// instead of being thrown.
        /// </summary>
        public LantariaSvcLog()
        {
            try
            {
                const string logName = "SPXDSClientWinWebSvc";
                const string sourceName = "SPXDSClientWinWebSvc";

                // Create special event log if it doesn't exist
                try
                {
                    // A missing source is registered; a source whose log is missing is deleted and
                    // registered again so that it maps to this log. Each registration is followed
                    // by a one-second pause.
                    if (EventLog.SourceExists(sourceName) == false)
                    {
                        EventLog.CreateEventSource(sourceName, logName);
                        Thread.Sleep(1000);
                    }
                    else if (EventLog.Exists(logName) == false)
                    {
                        EventLog.DeleteEventSource(sourceName);
                        EventLog.CreateEventSource(sourceName, logName);
                        Thread.Sleep(1000);
                    }
                }
                catch (Exception ex)
                {
                    EventLogger.WriteEvent_Error(ex);
                }

                // Setup special event log source
                _log = new EventLog(logName);

                try
                {
                    // OverwriteAsNeeded lets the oldest entries be replaced when the log is full;
                    // the day count of 0 is not used by this action.
                    _log.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 0);
                }
                catch(Exception ex)
                {
                    EventLogger.WriteEvent_Error(ex);
                }

                // Entries written through _log appear under this source name.
                _log.Source = sourceName;

                

                // Repeats the same registration check, using literal names equal to the constants
                // above.
                try
                {
                    if (EventLog.SourceExists("SPXDSClientWinWebSvc") == false)
                    {
                        EventLog.CreateEventSource("SPXDSClientWinWebSvc", "SPXDSClientWinWebSvc");
                        Thread.Sleep(1000);
                    }
                    else if (EventLog.Exists("SPXDSClientWinWebSvc") == false)
                    {
                        EventLog.DeleteEventSource("SPXDSClientWinWebSvc");
                        EventLog.CreateEventSource("SPXDSClientWinWebSvc", "SPXDSClientWinWebSvc");
                        Thread.Sleep(1000);
                    }
                }
                catch (Exception ex)
                {
                    EventLogger.WriteEvent_Error(ex);
                }


                // A separate short-lived EventLog writes the "Ready" entry and is disposed
                // immediately, leaving _log open for later writes.
                using (var wcfLog = new EventLog("SPXDSClientWinWebSvc"))
                {
                    try
                    {
                        wcfLog.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 0);
                    }
                    catch(Exception ex)
                    {
                        EventLogger.WriteEvent_Error(ex);
                    }

                    wcfLog.Source = "SPXDSClientWinWebSvc";
                    wcfLog.WriteEntry("Ready");
                }
            }
            catch(Exception ex)
            {
                // If the failure happens before _log is assigned, _log stays null and later writes
                // raise exceptions that the write methods catch and log.
                EventLogger.WriteEvent_Error(ex);
            }
            
        }


        // Gets the description of the executing assembly, used to prefix each log entry.
        public static string ExecutingAssemblyName
        {
            // Without an AssemblyDescriptionAttribute the cast yields null and reading Description
            // throws; inside the write methods that exception is caught and logged instead of the
            // entry.
            get { return ((AssemblyDescriptionAttribute)(Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyDescriptionAttribute)))).Description; }
        }

        // Write Log message to Event Log
        private void WriteInfoEntry(string msg)
        {
            try
            {
                //REM Shared EventLog Module instance class requires this kind of exclusion
                lock (_syncRoot)
                {
                    // Entries read as "<assembly description> : <message>".
                    string logMessage = ExecutingAssemblyName + " : " + msg;
                    _log.WriteEntry(logMessage, EventLogEntryType.Information, _processId);
                }
            }
            catch(Exception ex)
            {
                EventLogger.WriteEvent_Error(ex);
            }
            
        }

        private void WriteWarningEntry(string msg)
        {
            try
            {
                //REM Shared EventLog Module instance class requires this kind of exclusion
                lock (_syncRoot)
                {
                    string logMessage = ExecutingAssemblyName + " : " + msg;
                    // Same as WriteInfoEntry, but the entry is written as a warning.
                    _log.WriteEntry(logMessage, EventLogEntryType.Warning, _processId);
                }
            }
            catch(Exception ex)
            {
                EventLogger.WriteEvent_Error(ex);
            }
            
        }

        private void WriteErrorEntry(string msg)
        {
            try
            {
                //REM Shared EventLog Module instance class requires this kind of exclusion
                lock (_syncRoot)
                {
                    string logMessage = ExecutingAssemblyName + " : " + msg;
                    // Same as WriteInfoEntry, but the entry is written as an error.
                    _log.WriteEntry(logMessage, EventLogEntryType.Error, _processId);
                }
            }
            catch(Exception ex)
            {
                EventLogger.WriteEvent_Error(ex);
            }
            
        }
        

        // Write Log message to Event Log
        public static void LogInfo(string msg)
        {   
             // The static entry points forward to the singleton, so callers never need their own
             // instance.
             serviceLog.WriteInfoEntry(msg);
        }
        public static void LogWarning(string msg)
        {
            serviceLog.WriteWarningEntry(msg);
        }
        public static void LogError(string msg)
        {
            serviceLog.WriteErrorEntry(msg);
        }
            
    }

}
