/*
 * Reads the data file that sits beside the running assembly and deserializes it into a BundleInfo.
 * Nothing is caught, so a missing file or malformed XML throws to the caller.
 */
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace LANTARIACustomBootStrapper.Classes
{

    public class BundleInfoLoader
    {
        public static BundleInfo Load()
        {
            var fileName = "BootstrapperApplicationData.xml";
            var filePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), fileName);
            var serializer = new XmlSerializer(typeof(BundleInfo));
            using (var stream = new FileStream(filePath, FileMode.Open))
            {
                var reader = XmlReader.Create(stream);
                return (BundleInfo)serializer.Deserialize(reader);
            }
        }
    }
}
