/*
 * The UI section of the configuration: the language list and the per-page settings, each mapped
 * from a child element.
 */
using System.Xml.Serialization;

namespace LANTARIACustomBootStrapper.Classes.Configuration
{
    public class ConfigurationUi
    {
        [XmlElement("Languages")]
        public Languages Languages { get; set; }

        [XmlElement("Pages")]
        public ConfigurationUiPage Pages { get; set; }
    }
}
