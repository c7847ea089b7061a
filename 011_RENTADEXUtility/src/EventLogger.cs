using System;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace RENTADEX.Logging
{
    /// <summary>
    /// Writes the program's entries to the Windows event log, as the engine's and the web
    /// service's own loggers do: the log is the "LogName" setting and the source the
    /// "ApplicationName" setting, each falling back to the name of the program. A failure to
    /// write is swallowed, so logging never stops the caller.
    /// </summary>
    public static class EventLogger
    {
        private static readonly object SyncRoot = new object();
        private static EventLog _log;

        public static void WriteEvent_Error(Exception exception)
        {
            Write(Convert.ToString(exception), EventLogEntryType.Error);
        }

        public static void WriteEvent_Error(string message)
        {
            Write(message, EventLogEntryType.Error);
        }

        public static void WriteEvent_Error(string message, Exception exception)
        {
            Write(message + Environment.NewLine + exception, EventLogEntryType.Error);
        }

        public static void WriteEvent_Warning(string message)
        {
            Write(message, EventLogEntryType.Warning);
        }

        public static void WriteEvent_Information(string message)
        {
            Write(message, EventLogEntryType.Information);
        }

        private static void Write(string message, EventLogEntryType type)
        {
            try
            {
                lock (SyncRoot)
                {
                    if (_log == null)
                    {
                        _log = OpenLog();
                    }

                    _log.WriteEntry(message, type);
                }
            }
            catch (Exception)
            {
            }
        }

        private static EventLog OpenLog()
        {
            string program = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name;
            string logName = ConfigurationManager.AppSettings["LogName"];
            string source = ConfigurationManager.AppSettings["ApplicationName"];
            logName = string.IsNullOrEmpty(logName) ? program : logName;
            source = string.IsNullOrEmpty(source) ? program : source;
            try
            {
                // Registering a source needs administrative rights. A source whose log is
                // missing belongs to another log and is registered again for this one.
                if (!EventLog.SourceExists(source))
                {
                    EventLog.CreateEventSource(source, logName);
                    Thread.Sleep(1000);
                }
                else if (!EventLog.Exists(logName))
                {
                    EventLog.DeleteEventSource(source);
                    EventLog.CreateEventSource(source, logName);
                    Thread.Sleep(1000);
                }
            }
            catch (Exception)
            {
            }

            return new EventLog(logName) { Source = source };
        }
    }
}
