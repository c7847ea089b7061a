/*
 * Root of the bootstrapper configuration XML; XmlRoot binds it to its namespace, and it holds only
 * the UI section.
 */
using System.Xml.Serialization;

namespace LANTARIACustomBootStrapper.Classes.Configuration
{
    [XmlRoot("BootstrapperConfig", Namespace = "http://skynet.kh.ua/BootstrapperConfiguration.xsd", IsNullable = false)]
    public class Configuration
    {
        [XmlElement("UI")]
        public ConfigurationUi Ui { get; set; }
    }
}
