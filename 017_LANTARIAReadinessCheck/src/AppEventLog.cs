using RENTADEX.Logging;

namespace LANTARIAReadinessCheck
{
    /// <summary>
    /// The readiness client's log: the program's event log, through RENTADEX.Logging.EventLogger
    /// (source ApplicationName, failures to write swallowed).
    /// </summary>
    public static class AppEventLog
    {
        public static void LogInformationMessage(string msg)
        {
            EventLogger.WriteEvent_Information(msg);
        }

        public static void LogWarningMessage(string msg)
        {
            EventLogger.WriteEvent_Warning(msg);
        }

        public static void LogErrorMessage(string msg)
        {
            EventLogger.WriteEvent_Error(msg);
        }
    }
}
