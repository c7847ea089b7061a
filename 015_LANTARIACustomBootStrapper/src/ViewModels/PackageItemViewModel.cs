namespace LANTARIACustomBootStrapper.ViewModels
{
    /// <summary>
    /// A package of the bundle, as BootstrapperApplicationData.xml lists it.
    /// </summary>
    public class PackageItemViewModel
    {
        public string PackageId { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public bool IsSelected { get; set; }
    }
}
