using System;
using Microsoft.Win32;

namespace RENTADEX.Utility
{
    /// <summary>
    /// Reads and writes registry values named by one full path: the hive, the key and the value
    /// name, such as "HKEY_LOCAL_MACHINE\SOFTWARE\RENTADEX\NextGenDMClient\LastConnected". The
    /// hive may be written HKEY_LOCAL_MACHINE, LOCALMACHINE or HKLM (HKEY_CURRENT_USER,
    /// CURRENTUSER or HKCU). The 64-bit view is used, as the proxy utility reads it.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// Null when the hive is not known or the key or value is missing.
        /// </summary>
        public static object GetValue(string fullPath)
        {
            using (RegistryKey hive = OpenHive(fullPath, out string keyPath, out string valueName))
            using (RegistryKey key = hive?.OpenSubKey(keyPath))
            {
                return key?.GetValue(valueName);
            }
        }

        /// <summary>
        /// Creates the key when it is missing.
        /// </summary>
        public static void SetValue(string fullPath, object value, RegistryValueKind kind)
        {
            using (RegistryKey hive = OpenHive(fullPath, out string keyPath, out string valueName))
            {
                if (hive == null)
                {
                    throw new ArgumentException("Unknown registry hive in " + fullPath, nameof(fullPath));
                }

                using (RegistryKey key = hive.CreateSubKey(keyPath))
                {
                    // Windows writes the text of any value for a string kind; Mono takes only strings.
                    key.SetValue(valueName, kind == RegistryValueKind.String ? value?.ToString() : value, kind);
                }
            }
        }

        private static RegistryKey OpenHive(string fullPath, out string keyPath, out string valueName)
        {
            int first = fullPath.IndexOf('\\');
            int last = fullPath.LastIndexOf('\\');
            keyPath = fullPath.Substring(first + 1, Math.Max(last - first - 1, 0));
            valueName = fullPath.Substring(last + 1);
            switch (fullPath.Substring(0, Math.Max(first, 0)).ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE":
                case "LOCALMACHINE":
                case "HKLM":
                    return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                case "HKEY_CURRENT_USER":
                case "CURRENTUSER":
                case "HKCU":
                    return RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                default:
                    return null;
            }
        }
    }
}
