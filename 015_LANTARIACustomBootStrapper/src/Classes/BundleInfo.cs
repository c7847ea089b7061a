/*
 * Root object that XmlSerializer fills from the bootstrapper application data XML. It holds one
 * bundle properties element and any number of package and package-feature elements, each repeated
 * element becoming one item in its collection, in document order.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace LANTARIACustomBootStrapper.Classes
{
    [XmlRoot("BootstrapperApplicationData", Namespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData", IsNullable = false)]
    public class BundleInfo
    {

        public BundleInfo()
        {
            // Both collections start empty, so a document without these elements gives empty
            // collections rather than null.
            Packages = new Collection<PackageInfo>();
            PackageFeatures = new Collection<FeatureInfo>();
        }

        [XmlElement("WixBundleProperties")]
        public BundleAttributes BundleAttributes { get; set; }

        [XmlElement("WixPackageProperties")]
        public Collection<PackageInfo> Packages { get; set; }

        [XmlElement("WixPackageFeatureInfo")]
        public Collection<FeatureInfo> PackageFeatures { get; set; }
    }
}
