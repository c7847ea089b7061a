/*
 * Sits between the agent and an IPackageEngine. OpenDocument opens a .pak file through the engine
 * and keeps its property list, after which the forwarding members expose the engine's task,
 * entries, type and PowerShell variables. ScheduleParameters turns the first Schedule execution
 * property into a switch string built from /SC, /SD, /ED and further option text. Static helpers
 * save and load the package status list as XML in the configured data folder, and list Task
 * Scheduler jobs tagged with /JobID:. The property-based members need a package opened first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Management.Automation;
using System.Windows.Threading;
using System.Xml.Serialization;
using Rentadex.PackageEngine;
using TaskScheduler;

namespace Rentadex.PackageAgent
{
    /// <summary>
    /// Provides the interaction of the engines
    /// </summary>
    internal class AgentDocumentManager
    {
        /// <summary>
        /// The engine that actually opens, runs and stops packages; most members here forward to
        /// it.
        /// </summary>
        private readonly IPackageEngine _packageEngine;
        public AgentPackageStatus AgentPackageStatus { get; set; } = new AgentPackageStatus();
        /// <summary>
        /// Snapshot of the engine's property list, taken at the last successful .pak open and read
        /// by ScheduleParameters.
        /// </summary>
        private PropertyList _packagePropertyList;
        private string _currentFile;

        private const string PackageStatusListFileName = "PackageStatusList.xml";

        public AgentDocumentManager(IPackageEngine packageEngine)
        {
            _packageEngine = packageEngine;
        }

        public bool OpenDocument(string filepath)
        {
            // Recorded before any check, so it holds the path even when opening fails.
            _currentFile = filepath;
            var pakFile = new FileInfo(filepath);
            if (pakFile.Exists)
            {
                // The extension comparison is case-sensitive, so ".PAK" takes the else path.
                if (pakFile.Extension == ".pak")
                {
                    if (_packageEngine.Open(_currentFile))
                    {
                        EngineEventLog.LogInfo("Opened Package : " + filepath);
                        _packagePropertyList = _packageEngine.PropertyList;
                        return true;
                    }
                }
                else
                {
                    // An existing non-.pak file counts as opened without touching the engine, and
                    // the property list from any earlier package stays in place.
                    return true;
                }
            }
            // Also reached when the engine fails to open an existing .pak, so the same message
            // covers that case.
            EngineEventLog.LogError("Package: " + filepath + " Does not exist");
            return false;
        }


        public string Task { get { return _packageEngine.Task; } set { _packageEngine.Task = value; } }

        public PropertyList PropertyList { get { return _packagePropertyList; } }

        public bool CloseDocument()
        {
            return (_packageEngine.Close());

        }

        public PackageItems PackageEntries { get { return _packageEngine.PackageEntries; } }

        public void RunContinue(DispatcherObject invoker)
        {
            _packageEngine.StartTask(invoker);
        }


        public void StopDebugger()
        {
            _packageEngine.StopTask();
        }

        public static void SavePackageStatusList(AgentPackageStatusList packageStatusList)
        {
            // Nothing is written when the data folder is absent; an existing file is overwritten
            // in full.
            if (Directory.Exists(AgentMainWindow.AgentConfiguration.DataFolder))
            {
                var filePath = AgentMainWindow.AgentConfiguration.DataFolder + "\\" + PackageStatusListFileName;
                var serializer = new XmlSerializer(typeof(AgentPackageStatusList));
                using (TextWriter writer = new StreamWriter(filePath))
                {
                    serializer.Serialize(writer, packageStatusList);
                    writer.Close();
                }
            }
        }

        public static AgentPackageStatusList LoadPackageStatusList()
        {
            var packageStatusList = new AgentPackageStatusList();
            // A missing folder or file yields an empty list rather than null. Deserialization
            // errors are not caught here.
            if (Directory.Exists(AgentMainWindow.AgentConfiguration.DataFolder))
            {
                var filePath = AgentMainWindow.AgentConfiguration.DataFolder + "\\" + PackageStatusListFileName;
                if (File.Exists(filePath))
                {
                    var serializer = new XmlSerializer(typeof(AgentPackageStatusList));
                    using (TextReader reader = new StreamReader(filePath))
                    {
                        packageStatusList = (AgentPackageStatusList)serializer.Deserialize(reader);
                        reader.Close();
                    }
                }
            }
            return packageStatusList;
        }

        public PackageType PackageType => _packageEngine.PackageType;

        public PackageExecutionType PackageExecutionType => _packageEngine.ExecutionType;

        public bool PackageInteractive => _packageEngine.PackageInteractive;

        public Collection<PSObject> Variables => _packageEngine.Variables;

        public PSObject GetVariable(string variable)
        {
            return _packageEngine.GetVariable(variable);
        }

        /// <summary>
        /// Built from the first property named ExecutionType whose value is Schedule; with no such
        /// property the result is an empty string. PropertyList must already be set by a successful
        /// .pak open.
        /// </summary>
        public string ScheduleParameters
        {
            get
            {
                var scheduleParameters = "";
                foreach (Property property in PropertyList.Properties)
                {
                    if (property.Name == "ExecutionType" && property.Value == "Schedule")
                    {
                        var schedule = property.Parameter1;
                        schedule = schedule.Trim();
                        // Text without /SC becomes "/SC ONCE " with a trailing space.
                        schedule = Schedule(schedule);
                        // These three event-triggered types are returned alone, with no dates or
                        // options. The match is exact, so any extra text after the keyword falls
                        // through to the full build.
                        if (schedule == "/SC ONSTART"
                            || schedule == "/SC ONLOGON"
                            || schedule == "/SC ONIDLE")
                        {
                            scheduleParameters = schedule;
                            break;
                        }
                        // Parameter2 ends up last in the output, after days and months.
                        var moString = property.Parameter2;
                        var sdValues = property.Parameter3.Split('#');
                        // Start and end dates are only written when their values split into two
                        // parts; the schedule type is always written.
                        scheduleParameters = DateParameter(scheduleParameters, property, schedule, sdValues);
                        var interval = property.Parameter5;
                        var intervalType = property.Parameter6;
                        var durationHours = property.Parameter7;
                        var durationMinutes = property.Parameter8;
                        var days = property.Parameter9;
                        var months = property.Parameter10;
                        scheduleParameters = AppendScheduleOptions(scheduleParameters, moString, interval, intervalType, durationHours, durationMinutes, days, months);
                        break;
                    }
                }
                return scheduleParameters;
            }
        }

        private static string Schedule(string schedule)
        {
            if (!schedule.Contains("/SC"))
                schedule = "/SC ONCE ";
            return schedule;
        }

        /// <summary>
        /// The interval group is added only when both interval and duration hours are non-empty.
        /// Days, months and moString are always appended, each after a space, so with all three
        /// empty the string gains three trailing spaces.
        /// </summary>
        private static string AppendScheduleOptions(string scheduleParameters, string moString, string interval, string intervalType, string durationHours, string durationMinutes, string days, string months)
        {
            if (!string.IsNullOrEmpty(interval) && !string.IsNullOrEmpty(durationHours))
            {
                scheduleParameters = scheduleParameters + " " + interval + " " + intervalType + " " +
                                     durationHours + " " + durationMinutes;
            }
            scheduleParameters = scheduleParameters + " " + days + " " + months + " " + moString;
            return scheduleParameters;
        }

        /// <summary>
        /// The result starts from the schedule text. Parameter3 and Parameter4 are "date#time"
        /// pairs: the date loses its /SD or /ED prefix, is parsed with the invariant culture and is
        /// rewritten as month/day/year with two, two and four digits, while the time is only
        /// trimmed. A pair without '#' is skipped, and an unparseable date throws FormatException.
        /// </summary>
        private static string DateParameter(string scheduleParameters, Property property, string schedule, string[] sdValues)
        {
            scheduleParameters = schedule;
            if (sdValues.Length >= 2)
            {
                var startDate = sdValues[0];
                var startTime = sdValues[1];
                startDate = startDate.Trim();
                var dtSDMo = Convert.ToDateTime(startDate.Replace("/SD", "").Trim(), System.Globalization.CultureInfo.InvariantCulture);
                startDate = string.Format(System.Globalization.CultureInfo.InvariantCulture, "/SD {0:D2}/{1:D2}/{2:D4}", dtSDMo.Month, dtSDMo.Day, dtSDMo.Year);
                startTime = startTime.Trim();
                scheduleParameters = schedule + " " + startDate + " " + startTime;
            }
            var edValues = property.Parameter4.Split('#');
            if (edValues.Length >= 2)
            {
                var endDate = edValues[0];
                var endTime = edValues[1];
                endDate = endDate.Trim();
                var dtEDMo = Convert.ToDateTime(endDate.Replace("/ED", "").Trim(), System.Globalization.CultureInfo.InvariantCulture);
                endDate = string.Format(System.Globalization.CultureInfo.InvariantCulture, "/ED {0:D2}/{1:D2}/{2:D4}", dtEDMo.Month, dtEDMo.Day, dtEDMo.Year);
                endTime = endTime.Trim();
                scheduleParameters = scheduleParameters + " " + endDate + " " + endTime;
            }
            return scheduleParameters;
        }

        /// <summary>
        /// Lists Task Scheduler tasks whose parameters carry /JobID:, pairing each task name with
        /// its job id.
        /// </summary>
        public static List<ScheduledTaskEntry> GetScheduledTasks()
        {
            var scheduledTasks = new List<ScheduledTaskEntry>();
            try
            {
                var st = new ScheduledTasks();

                foreach (string name in st.GetTaskNames())
                {
                    var task = st.OpenTask(name);
                    if (task != null)
                    {
                        var parameters = task.Parameters;
                        if (parameters.Contains("/JobID:"))
                        {
                            var index = parameters.IndexOf("/JobID:", StringComparison.Ordinal);
                            // 7 is the length of "/JobID:", so the id is everything after it to
                            // the end of the parameters; "-run /JobID:42" gives "42".
                            var jobId = parameters.Substring(index + 7);
                            // "Nightly.job" becomes "Nightly"; every ".job" occurrence is removed.
                            var jobName = name.Replace(".job", "");
                            var entry = new ScheduledTaskEntry { Name = jobName, JobId = jobId };
                            scheduledTasks.Add(entry);
                        }
                        task.Close();
                    }
                }

                st.Dispose();
            }
            catch (Exception ex)
            {
                // Entries found before the exception are still returned.
                EngineEventLog.LogError("GetScheduledTasks Exception: " + ex.Message);
            }
            return scheduledTasks;
        }
    }
}
