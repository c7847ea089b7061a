/*
 * Writes information, warning and error entries to the Windows event log under one source name
 * taken from the application settings, and defines the status codes that the registration code
 * stores in the registry. Each logging method catches and drops any exception, so a failed write
 * never reaches the caller.
 */
using System.Diagnostics;

namespace SelraRel.APIBase
{
    static class AppEventLog
    {        
        private static readonly string Source = AppSettings.TVEventLogSource;

        public static void LogInformationMessage(string msg)
        {
            try
            {                      
                // An exception from the write is dropped here and in the two methods below, so
                // these methods can be called from catch blocks without raising a new exception.
                EventLog.WriteEntry(Source, msg, EventLogEntryType.Information);
            }
            catch
            {
            }
        }
        public static void LogWarningMessage(string msg)
        {
            try
            {                
                EventLog.WriteEntry(Source, msg, EventLogEntryType.Warning);
            }
            catch
            {
            }
        }

        public static void LogErrorMessage(string msg)
        {
            try
            {               
                EventLog.WriteEntry(Source, msg, EventLogEntryType.Error);
            }
            catch
            {
               
            }
        }
    }
}

namespace SelraRel
{
    /// <summary>
    /// Stored in the registry as its integer value in invariant-culture text, for example
    /// APIFailure as "6" and APISuccessful as "5", so member order fixes the stored codes.
    /// </summary>
    public enum TeamViewerStatus
    {
        NoStatus,        
        DownloadSuccessful,
        DownloadFailure,       
        InstallationSuccessful,
        InstallationFailure,
        APISuccessful,
        APIFailure       
    }
}
