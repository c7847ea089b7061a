using System.Xml.Serialization;

namespace LANTARIACustomBootStrapper.Classes
{

    /// <summary>
    /// Packages Info
    /// </summary>
    public class PackageInfo
    {

        /// <summary>
        /// Gets or sets the Package ID
        /// </summary>
        [XmlAttribute("Package")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the Display name
        /// </summary>
        [XmlAttribute("DisplayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// A short decription of the pacakge
        /// </summary>
        [XmlAttribute("Description")]
        public string Description { get; set; }
    }
}
