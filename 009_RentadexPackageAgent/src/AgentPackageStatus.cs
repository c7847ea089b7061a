using System;
using System.Collections;
using System.Xml.Serialization;

namespace Rentadex.PackageAgent
{
    /// <summary>
    /// List of Package Statuses
    /// </summary>
    [XmlRoot("PackageStatusList")]
    public
    class AgentPackageStatusList
    {
        /// <summary>
        /// Package completed
        /// </summary>
        public const string CstrPackageCompleted = "PackageCompleted";

        /// <summary>
        /// Package scheduled
        /// </summary>
        public const string CstrPackageScheduled = "PackageScheduled";

        /// <summary>
        /// Package not approved yet
        /// </summary>
        public const string CstrPackageNotApprovedYet = "PackageNotApprovedYet";

        /// <summary>
        /// List of Package Status
        /// </summary>
        private ArrayList _packageStatusList;

        /// <summary>
        /// Initializes a new instance of the PackageStatusList class.
        /// </summary>
        public AgentPackageStatusList()
        {
            _packageStatusList = new ArrayList();
        }

        /// <summary>
        /// Gets or sets the PackageStatus
        /// </summary>
        [XmlElement("PackageStatus")]
        public AgentPackageStatus[] PackageStatusItems
        {
            get
            {
                // Returns a copy, so changing the array does not change the list; the
                // XmlSerializer sets the property as a whole on read.
                AgentPackageStatus[] packageStatusItems = new AgentPackageStatus[_packageStatusList.Count];
                _packageStatusList.CopyTo(packageStatusItems);
                return packageStatusItems;
            }
            set
            {
                // A null assignment keeps the current items instead of clearing them.
                if (value == null)
                {
                    return;
                }
                AgentPackageStatus[] packageStatusItem = (AgentPackageStatus[])value;
                _packageStatusList.Clear();
                foreach (AgentPackageStatus packageStatus in packageStatusItem)
                {
                    _packageStatusList.Add(packageStatus);
                }
            }
        }

        /// <summary>
        /// Used to initialize the Package Status
        /// </summary>
        /// <param name="agentPackageStatus">Instance of the Package Status.</param>
        public void AddPackageStatus(AgentPackageStatus agentPackageStatus)
        {
            // Inserts at the front so the newest status comes first when serialized.
            _packageStatusList.Insert(0, agentPackageStatus);
        }
    }

    /// <summary>
    /// Used to store the Package Status
    /// </summary>
    public
    class AgentPackageStatus
    {
        /// <summary>
        /// Gets or sets a value indicating whether Name.
        /// </summary>
        [XmlAttribute("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether FullPath.
        /// </summary>
        [XmlAttribute("FullPath")]
        public string FullPath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether JobId.
        /// </summary>
        [XmlAttribute("JobID")]
        public string JobId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether ExecutionStatus.
        /// </summary>
        [XmlAttribute("ExecutionStatus")]
        public string ExecutionStatus { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Cmd.
        /// </summary>
        [XmlAttribute("Cmd")]
        public string Cmd { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether SchedulerFullPath.
        /// </summary>
        [XmlAttribute("SchedulerFullPath")]
        public string SchedulerFullPath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether RequiredWarnings.
        /// </summary>
        [XmlAttribute("RequiredWarning")]
        public int RequiredWarnings { get; set; }

        /// <summary>
        /// Initializes a new instance of the PackageStatus class.
        /// </summary>
        public AgentPackageStatus() { }

        /// <summary>
        /// Initializes a new instance of the PackageStatus class.
        /// </summary>
        /// <param name="name">Name of the Package.</param>
        /// <param name="fullPath">Full path of the Package.</param>
        /// <param name="jobId">JOBID associated with the Package.</param>
        /// <param name="executionStatus">Execution status of the Package.</param>
        /// <param name="cmd">Command associated with the Package.</param>
        /// <param name="schedulerFullPath">Full path of the scheduler associated with the Package.</param>
        /// <param name="requiredWarnings">Required Warning count in the Package Log</param>
        public AgentPackageStatus(string name, string fullPath, string jobId, string executionStatus, string cmd, string schedulerFullPath, int requiredWarnings)
        {
            Name = name;
            FullPath = fullPath;
            JobId = jobId;
            ExecutionStatus = executionStatus;
            Cmd = cmd;
            SchedulerFullPath = schedulerFullPath;
            RequiredWarnings = requiredWarnings;
        }
    }
}
