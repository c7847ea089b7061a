// Stand-in for AdysTech.CredentialManager, the wrapper of the Windows Credential Manager, which
// is not served here and has no store on this machine. Generic credentials are read from a text
// file that the program's "CredentialStoreFile" appSetting names: one credential a line, as
// target, user name and password separated by tabs; a user name "DOMAIN\user" carries its domain.
using System;
using System.Configuration;
using System.IO;
using System.Net;

namespace AdysTech.CredentialManager
{
    public static class CredentialManager
    {
        public enum CredentialType
        {
            Generic
        }

        /// <summary>
        /// The credential stored under target, or null when there is none (or no store).
        /// </summary>
        public static NetworkCredential GetCredentials(string target, CredentialType type)
        {
            string store = ConfigurationManager.AppSettings["CredentialStoreFile"];
            if (string.IsNullOrEmpty(store) || !File.Exists(store))
            {
                return null;
            }

            foreach (string line in File.ReadAllLines(store))
            {
                string[] fields = line.Split('\t');
                if (fields.Length == 3 && string.Equals(fields[0], target, StringComparison.OrdinalIgnoreCase))
                {
                    string[] user = fields[1].Split('\\');
                    return user.Length == 2 ? new NetworkCredential(user[1], fields[2], user[0]) : new NetworkCredential(fields[1], fields[2]);
                }
            }

            return null;
        }
    }
}
