/*
 * Writes this process's information, warning and error messages to a Windows Event Log through one
 * shared instance. The static EngineLog instance is built when the type is first used. Its
 * constructor picks a log name and source from app settings or from the assembly description,
 * registers the source and opens the log. It also registers a fixed "Package" source in a
 * "RentadexPackage" log and writes "Ready" there. The static LogInfo, LogWarning and LogError
 * calls all go through that instance, and setup and write failures are dropped rather than passed
 * to callers.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace Rentadex.PackageEngine
{
    public class EngineEventLog
    {
        /// <summary>
        /// The log every entry from this instance goes to, bound to the chosen source; it is used
        /// for all later writes.
        /// </summary>
        private readonly EventLog _log;
        /// <summary>
        /// Each static Log method writes through this single instance, so the constructor's setup
        /// runs once per process.
        /// </summary>
        public static readonly EngineEventLog EngineLog = new EngineEventLog();

        /// <summary>
        /// Reads the assembly's description attribute, not its name; it serves as the fallback log
        /// and source name and as the prefix of every message.
        /// </summary>
        public static string ExecutingAssemblyName
        {
            get
            {
                return
                    ((AssemblyDescriptionAttribute)
                        Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof (AssemblyDescriptionAttribute)))
                        .Description;
            }
        }

        /// <summary>
        /// Sent as the event ID of every entry, so entries from different processes can be told
        /// apart.
        /// </summary>
        private readonly int _processId = Process.GetCurrentProcess().Id;

        public EngineEventLog()
        {
            try
            {
                // A missing or empty setting falls back through LogName and Source to names
                // derived from the assembly description.
                var logname = ConfigurationManager.AppSettings["LogName"];
                logname = LogName(logname);
                var appName = ConfigurationManager.AppSettings["ApplicationName"];
                appName = Source(appName);
                try
                {
                    // A registration failure does not stop setup; the log is still opened with the
                    // same names below.
                    CreateOrDeleteEventSource(logname, appName);
                }
                catch (Exception ex)
                {
                    do
                    {
                        LogError("LANTARIAPackage: " + ex.Message + Environment.NewLine + ex.StackTrace);
                        ex = ex.InnerException;
                    } while (ex != null);
                }
                _log = new EventLog(logname);
                _log.Source = appName;
                try
                {
                    // Lets the oldest entries be overwritten when the log is full; if this fails,
                    // the error is written to the log instead of ending setup.
                    _log.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 0);
                }
                catch (Exception ex)
                {
                    _log.WriteEntry(ex.ToString());
                }

                try
                {
                    // A failure to register the fixed package source is ignored, and the "Ready"
                    // write below is still attempted.
                    CreateOrDeleteEventSourceForPackage();
                }
                catch
                {
                    // ignored
                }
                // This second log is opened only to write "Ready" and is disposed straight away;
                // only _log is kept for later writes.
                using (var Log = new EventLog("RentadexPackage"))
                {
                    try
                    {
                        Log.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 0);
                    }
                    catch
                    {
                        // ignored
                    }

                    Log.Source = "Package";
                    Log.WriteEntry("Ready");
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// A configured source wins; null or empty falls back to the assembly description.
        /// </summary>
        private static string Source(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                source = ExecutingAssemblyName;
            }
            return source;
        }

        /// <summary>
        /// Same registration rule as CreateOrDeleteEventSource, for the fixed "Package" source and
        /// "RentadexPackage" log.
        /// </summary>
        private static void CreateOrDeleteEventSourceForPackage()
        {
            if (!EventLog.SourceExists("Package"))
            {
                EventLog.CreateEventSource("Package", "RentadexPackage");
                Thread.Sleep(1000);
            }
            else if (!EventLog.Exists("RentadexPackage"))
            {
                EventLog.DeleteEventSource("Package");
                EventLog.CreateEventSource("Package", "RentadexPackage");
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Registers the source under logName when the source is unknown. If the source exists but
        /// no log named logName exists, it deletes and re-registers the source. When both exist,
        /// nothing changes, even if the source is registered to another log.
        /// </summary>
        private static void CreateOrDeleteEventSource(string logName, string source)
        {
            if (!EventLog.SourceExists(source))
            {
                EventLog.CreateEventSource(source, logName);
                // Pauses one second after each registration, before the caller opens the log.
                Thread.Sleep(1000);
            }
            else if (!EventLog.Exists(logName))
            {
                EventLog.DeleteEventSource(source);
                EventLog.CreateEventSource(source, logName);
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// A configured name wins. Otherwise, a description of "Rentadex.PackageAgent" gives
        /// "RentadexPkgAgent", "Rentadex.PackageEditor" gives "RentadexPkgEditor", and any other
        /// description is used as the log name unchanged.
        /// </summary>
        private static string LogName(string logName)
        {
            if (string.IsNullOrEmpty(logName))
            {
                if (ExecutingAssemblyName == "Rentadex.PackageAgent")
                {
                    logName = "RentadexPkgAgent";
                }
                else if (ExecutingAssemblyName == "Rentadex.PackageEditor")
                {
                    logName = "RentadexPkgEditor";
                }
                else
                {
                    logName = ExecutingAssemblyName;
                }
            }
            return logName;
        }

        /// <summary>
        /// Message is prefixed with the description, e.g. "Rentadex.PackageAgent : msg". The process
        /// ID is used as the event ID; IDs above 65535 make WriteEntry throw, and the entry is then
        /// dropped.
        /// </summary>
        private void WriteInfoEntry(string msg)
        {
            try
            {
                var eventLogMsg = ExecutingAssemblyName + " : " + msg;
                _log.WriteEntry(eventLogMsg, EventLogEntryType.Information, _processId);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Same message format and event ID as WriteInfoEntry, written with the Warning type;
        /// failures are dropped.
        /// </summary>
        private void WriteWarningEntry(string msg)
        {
            try
            {
                var eventLogMsg = ExecutingAssemblyName + " : " + msg;
                _log.WriteEntry(eventLogMsg, EventLogEntryType.Warning, _processId);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Same message format and event ID as WriteInfoEntry, written with the Error type;
        /// failures are dropped.
        /// </summary>
        private void WriteErrorEntry(string msg)
        {
            try
            {
                var eventLogMsg = ExecutingAssemblyName + " : " + msg;
                _log.WriteEntry(eventLogMsg, EventLogEntryType.Error, _processId);
            }
            catch
            {
               // ignored
            }
        }

        /// <summary>
        /// Static entry points that route to the shared instance, so callers need no instance of
        /// their own.
        /// </summary>
        public static void LogInfo(string msg)
        {
            EngineLog.WriteInfoEntry(msg);
        }

        public static void LogWarning(string msg)
        {
            EngineLog.WriteWarningEntry(msg);
        }

        public static void LogError(string msg)
        {
            EngineLog.WriteErrorEntry(msg);
        }
    }
}
