using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;

namespace LANTARIAControls.Helpers
{
    public static class LocalizationHelper
    {
        /// <summary>
        /// Loads the texts of the current UI culture from the resources file beside this assembly
        /// (root/data elements with language and name attributes) for ApplicationController. A file
        /// without texts for the culture leaves every key untranslated.
        /// </summary>
        public static void SetCulture(string resourceFileName)
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(LocalizationHelper).Assembly.Location), resourceFileName);
            string language = CultureInfo.CurrentUICulture.Name;
            var hashtable = new Hashtable();

            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(path);
            foreach (XmlNode node in doc.SelectNodes("/root/data"))
            {
                if (string.Equals(node.Attributes["language"].Value, language, System.StringComparison.OrdinalIgnoreCase))
                {
                    hashtable[node.Attributes["name"].Value.Trim()] = node.InnerText.Trim();
                }
            }

            ApplicationController.HashTable = hashtable;
        }
    }
}
