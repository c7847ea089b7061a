/*
 * Supplies the agent's settings from appSettings, falling back to built-in defaults. Three static
 * properties read their key on first access and cache the result for the life of the process.
 * Instance values are filled by the constructor, which starts from the field defaults and replaces
 * each one only when the config holds a usable value. Every folder property joins the root folder
 * with a subfolder name, so changing the root moves them all. Read errors are logged, and any
 * value not yet read keeps its default.
 */
using System;
using System.Configuration;
using System.Globalization;
using Rentadex.PackageEngine;

namespace Rentadex.PackageAgent
{
    public class AgentConfiguration
    {
        private static string baseAddress = string.Empty;

        public static string[] BadPortMessages
        {
            get
            {
                if (badPortMessages == null)
                {
                    // The setting is one '~'-separated string, split once and cached; "a~b" gives
                    // two messages.
                    badPortMessages = ConfigurationManager.AppSettings[nameof(BadPortMessages)].Split('~');
                }
                return badPortMessages;
            }
        } private static string[] badPortMessages;

        public static string BaseAddress
        {
            get
            {
                // Empty string marks "not yet read". A missing key stores null, which no longer
                // equals string.Empty, so null is returned from then on without reading again.
                if (baseAddress == string.Empty)
                {
                    baseAddress = ConfigurationManager.AppSettings[nameof(BaseAddress)];
                }
                return baseAddress;
            }
        }

        public static int PortRetryMs
        {
            get
            {
                // Zero marks "not yet computed", so the minutes-to-milliseconds conversion runs
                // once per cached value.
                if (portRetryMs == default(int))
                {
                    if (int.TryParse(ConfigurationManager.AppSettings["RetryPortMinuteTimer"], out portRetryMs) == false)
                    {
                        // Missing or unparseable minutes fall back to 5, which becomes 300000 ms
                        // after the multiply below.
                        portRetryMs = 5;
                    }

                    portRetryMs *= 60000; // Convert to ms.
                }

                return portRetryMs;
            }
        } private static int portRetryMs;

        public string ApplicationName => _applicationName;

        public string LogName => _logName;

        public string RootFolder => _rootFolder;

        /// <summary>
        /// Plain concatenation with no separator, so the root must end in a backslash, as the
        /// default does: C:\RentadexDSClient\ plus Data gives C:\RentadexDSClient\Data.
        /// </summary>
        public string DataFolder => _rootFolder + _dataFolder;

        public string ExecuteFolder => _rootFolder + _executeFolder;

        public string InWorkFolder => _rootFolder + _inWorkFolder;

        public string ScheduledFolder => _rootFolder + _scheduledFolder;

        public string ArchiveFolder => _rootFolder + _archiveFolder;

        public string NextGenClientServiceRegistryRootLM => _nextGenClientServiceRegistryRootLM;

        public int PurgeOlderThan => _purgeOlderThan;

        public int PackageTimeout => _packageTimeout;

        private string _applicationName = "Rentadex.PackageAgent";
        private string _logName = "RentadexPkgAgent";
        private string _rootFolder = @"C:\RentadexDSClient\";
        private string _dataFolder = "Data";
        private string _executeFolder = "ExecuteFiles";
        private string _inWorkFolder = "InWorkFiles";
        private string _scheduledFolder = "ScheduledFiles";
        private string _archiveFolder = "ArchiveFiles";
        private string _nextGenClientServiceRegistryRootLM = @"HKLM\SOFTWARE\RENTADEX\NextGenDMClient";
        /// <summary>
        /// Age limit in whole days used by CleanFolder; zero or less turns purging off there.
        /// </summary>
        private int _purgeOlderThan = 7; //7 days
        private int _packageTimeout = 10;

        /// <summary>
        /// Each instance reads appSettings again, so a new instance picks up the current config
        /// values.
        /// </summary>
        public AgentConfiguration()
        {
            LoadValuesFromConfigurationXml();
        }

        public static AgentConfiguration GetConfig()
        {
            return new AgentConfiguration();
        }

        internal void LoadValuesFromConfigurationXml()
        {
            try
            {
                // Each string setting replaces its default only when present and non-empty; a
                // missing or blank key keeps the built-in value.
                var rootFolder = ConfigurationManager.AppSettings["RootFolder"];
                // Root Folder
                if (!string.IsNullOrEmpty(rootFolder))
                {
                    _rootFolder = rootFolder;
                }
                // Data Folder
                var dataFolder = ConfigurationManager.AppSettings["DataFolder"];
                if (!string.IsNullOrEmpty(dataFolder))
                {
                    _dataFolder = dataFolder;
                }
                // Execute Folder
                var executeFolder = ConfigurationManager.AppSettings["ExecuteFolder"];
                if (!string.IsNullOrEmpty(executeFolder))
                {
                    _executeFolder = executeFolder;
                }
                // In Work Folder
                var inWorkFolder = ConfigurationManager.AppSettings["InWorkFolder"];
                if (!string.IsNullOrEmpty(inWorkFolder))
                {
                    _inWorkFolder = inWorkFolder;
                }
                // Scheduled Folder
                var scheduledFolder = ConfigurationManager.AppSettings["ScheduledFolder"];
                if (!string.IsNullOrEmpty(scheduledFolder))
                {
                    _scheduledFolder = scheduledFolder;
                }
                // Archive Folder
                var archiveFolder = ConfigurationManager.AppSettings["ArchiveFolder"];
                if (!string.IsNullOrEmpty(archiveFolder))
                {
                    _archiveFolder = archiveFolder;
                }
                // Service Registry Path
                var nextGenClientServiceRegistryRootLM = ConfigurationManager.AppSettings["NextGenClientServiceRegistryRootLM"];
                if (!string.IsNullOrEmpty(nextGenClientServiceRegistryRootLM))
                {
                    _nextGenClientServiceRegistryRootLM = nextGenClientServiceRegistryRootLM;
                }
                // LogName
                var logName = ConfigurationManager.AppSettings["LogName"];
                if (!string.IsNullOrEmpty(logName))
                {
                    _logName = logName;
                }
                // ApplicationName
                var applicationName = ConfigurationManager.AppSettings["ApplicationName"];
                if (!string.IsNullOrEmpty(applicationName))
                {
                    _applicationName = applicationName;
                }
                // CleanFolder purgeOlderThan time
                if (Int32.TryParse((ConfigurationManager.AppSettings["PurgeOlderThan"].ToString(CultureInfo.InvariantCulture)),
                    System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out int purgeOlderThan))
                {
                    // Reached only when parsing succeeded. NumberStyles.Any with the invariant
                    // culture accepts surrounding spaces, a sign and group separators, so " 14 "
                    // yields 14. A missing key makes the ToString call above throw, which jumps to
                    // the catch and leaves PackageTimeout at its default as well.
                    _purgeOlderThan = purgeOlderThan;
                }
                // PackageTimeout
                if (Int32.TryParse((ConfigurationManager.AppSettings["PackageTimeout"].ToString(CultureInfo.InvariantCulture)),
                    System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out int packageTimeout))
                {
                    // The timeout stays 10 when the value does not parse as an integer.
                    _packageTimeout = packageTimeout;
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged. Fields assigned before the failure keep their new
                // values, and later ones keep their defaults.
                EngineEventLog.LogError("Configuration read error: " + ex.Message);
            }
        }
    }
}
