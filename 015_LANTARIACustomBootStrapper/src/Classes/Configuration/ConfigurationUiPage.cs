/*
 * Per-page settings for the PAK code and TV pages. Each page holds one child element's text as a
 * string, and nothing here parses it into a bool.
 */
using System.Xml.Serialization;

namespace LANTARIACustomBootStrapper.Classes.Configuration
{
    public class ConfigurationUiPage
    {
        [XmlElement("PAKCodePage")]
        public PAKCodePage PAKCode { get; set; }

        [XmlElement("TVPage")]
        public TVPage TV { get; set; }
    }
    public class TVPage
    {
        [XmlElement("ShowTV")]
        public string ShowTV { get; set; }
    }
    public class PAKCodePage
    {
        [XmlElement("ShowPak")]
        public string ShowPak { get; set; }
    }
}
