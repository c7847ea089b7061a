/*
 * Reads one configuration file beside the running assembly in two ways. Load deserializes it into
 * a typed Configuration, while GetConfigurationNode runs namespace-qualified XPath against a raw
 * XmlDocument. The raw document and its namespace manager are cached in static fields for the life
 * of the process.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace LANTARIACustomBootStrapper.Classes.Configuration
{
    internal static class ConfigurationLoader
    {
        /// <summary>
        /// Filled on first use and only while null, so later edits to the file are never seen.
        /// </summary>
        private static XmlDocument _doc;
        private static XmlNamespaceManager _nsmgr;

        public static Configuration Load()
        {
            try
            {
                var filePath = GetConfigurationPathFileName();
                var serializer = new XmlSerializer(typeof(Configuration));

                using (var stream = new FileStream(filePath, FileMode.Open))
                {
                    var reader = XmlReader.Create(stream);
                    return (Configuration)serializer.Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                // Any failure, from a missing file to invalid XML, is shown to the user and
                // becomes a null result, so callers must handle null.
                MessageBox.Show("Could not load configuration.xml : " + e.Message, "Configuration load error", MessageBoxButton.OK);
                return null;
            }
        }

        public static XmlDocument GetConfigurationXmlDocument()
        {
            if (_doc == null)
            {
                _doc = new XmlDocument();
                _doc.Load(GetConfigurationPathFileName());
            }

            return _doc;
        }
        public static XmlNode GetConfigurationNode(string xPathToNode)
        {
            if (_nsmgr == null)
            {
                _nsmgr = new XmlNamespaceManager(GetConfigurationXmlDocument().NameTable);
                _nsmgr.AddNamespace("ns", "http://skynet.kh.ua/BootstrapperConfiguration.xsd");
            }
            // _doc is non-null here because building the manager above called
            // GetConfigurationXmlDocument first. Paths use the ns prefix, and a path that matches
            // nothing returns null.
            return _doc.SelectSingleNode(xPathToNode, _nsmgr);
        }

        private static string GetConfigurationPathFileName()
        {
            var fileName = "LANTARIACustomBootStrapperConfiguration.xml";
            var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), fileName);
            return path;
        }

    }
}
