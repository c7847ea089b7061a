using System.Xml.Serialization;

namespace LANTARIACustomBootStrapper.Classes
{

    /// <summary>
    /// Package links this feature to PackageInfo.Id.
    /// </summary>
    public class FeatureInfo
    {
        [XmlAttribute("Package")]
        public string PackageId { get; set; }

        [XmlAttribute("Feature")]
        public string FeatureId { get; set; }

        /// <summary>
        /// Kept as the text from the file. Parse it before doing arithmetic.
        /// </summary>
        [XmlAttribute("Size")]
        public string Size { get; set; }

        /// <summary>
        /// Gets or sets Pkg Title
        /// </summary>
        [XmlAttribute("Title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets Pkg Description
        /// </summary>
        [XmlAttribute("Description")]
        public string Description { get; set; }

    }
}
