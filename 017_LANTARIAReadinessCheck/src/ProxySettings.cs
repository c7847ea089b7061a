using System;

namespace LANTARIAReadinessCheck
{
    /// <summary>
    /// The proxy that the installer's connection page edits: manual address and port, and the
    /// proxy credentials when UseAuthentication is set.
    /// </summary>
    public class ProxySettings : ICloneable
    {
        public bool UseProxy { get; set; }

        public string ProxyAddress { get; set; }

        public string ProxyPort { get; set; }

        public bool UseAuthentication { get; set; }

        public string AuthUsername { get; set; }

        public string AuthPassword { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
