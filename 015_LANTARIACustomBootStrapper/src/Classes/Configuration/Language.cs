/*
 * Maps one Language element: its ID, DisplayName, Name, Code and Program attributes, plus nested
 * Language elements collected into SubLanguage, so entries can form a parent-child tree.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LANTARIACustomBootStrapper.Classes.Configuration
{
    public class Language
    {      
        [XmlAttribute("ID")]
        public string ID { get; set; }

        [XmlAttribute("DisplayName")]
        public string DisplayName { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Code")]
        public string Code { get; set; }
        
        [XmlElement("Language")]
        public List<Language> SubLanguage { get; set; }

        [XmlAttribute("Program")]
        public string Program { get; set; }
    }
}
