/*
 * Maps the bundle properties element of the bootstrapper data file, read only for its DisplayName
 * attribute.
 */
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace LANTARIACustomBootStrapper.Classes
{

    public class BundleAttributes
    {
        [XmlAttribute("DisplayName")]
        public string DisplayName { get; set; }
    }
}
