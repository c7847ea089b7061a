/*
 * Exposes each configuration value as a static string that is read from the assembly's own config
 * file on first access and cached in a private field. The AssemblySettings indexer returns an
 * empty string rather than null for a missing key, so the cached value is never null. A second
 * access therefore reuses the cached value instead of reading the config again, and a missing
 * setting reads as empty.
 */
namespace SelraRel
{
    public class AppSettings
    {

        private static string applicationName;
        private static string eventLogSource;
        private static string tv32;
        private static string tv64;
        private static string tvHost;
        private static string tvBaseAddress;
        private static string tvGroupID;
        private static string serviceRetryAttempt;
        private static string fallbackgroupId;
        private static string regTeamViewerInventory;
        /// <summary>
        /// Built during type initialization of AppSettings; its parameterless constructor picks the
        /// assembly whose code creates it, which is the one holding this class.
        /// </summary>
        private static readonly AssemblySettings AssemblySettings = new AssemblySettings();

        public static string ApplicationName => applicationName ?? (applicationName = AssemblySettings["ApplicationName"]);

        public static string TVEventLogSource => eventLogSource ?? (eventLogSource = AssemblySettings["TVEventLogSource"]);

        public static string TV32 => tv32 ?? (tv32 = AssemblySettings["TV32"]);

        public static string TV64 => tv64 ?? (tv64 = AssemblySettings["TV64"]);

        public static string TVBaseAddress => tvBaseAddress ?? (tvBaseAddress = AssemblySettings["TVBaseAddress"]);

        public static string TVHost => tvHost ?? (tvHost = AssemblySettings["TVHost"]);

        public static string TVGroupID => tvGroupID ?? (tvGroupID = AssemblySettings["TVGroupID"]);

        public static string ServiceRetryAttempt => serviceRetryAttempt ?? (serviceRetryAttempt = AssemblySettings["ServiceRetryAttempt"]);

        public static string FallBackGroupID => fallbackgroupId ?? (fallbackgroupId = AssemblySettings["TVFallBackGroupID"]);

        public static string RegTeamViewerInventory => regTeamViewerInventory ?? (regTeamViewerInventory = AssemblySettings["RegTeamViewerInventory"]);
    }
}
