/*
 * Reads, writes and deletes Windows Credential Manager entries by target name through the
 * CredentialManagement library's Credential class. GetCredential returns only the password, or
 * null when the entry cannot be loaded. SetCredentials stores a username and password with the
 * chosen persistence, logs any exception message to the engine event log and rethrows it, while
 * RemoveCredentials lets exceptions pass unlogged.
 */
using System;
using CredentialManagement;

namespace Rentadex.PackageEngine
{
    public static class WindowsVaultCredentialUtil
    {
        public static string GetCredential(string target)
        {
            var credential = new Credential { Target = target }; 
            if (!credential.Load())
            {
                return null;
            }

            return credential.Password;
        }

        public static bool SetCredentials(string target, string username, string password, PersistanceType persistenceType)
        {
            try
            {
                var credential = new Credential
                {
                    Target = target,
                    Username = username,
                    Password = password,
                    PersistanceType = persistenceType
                };

                bool saveResult = credential.Save();
                return saveResult;
            }
            catch (Exception ex)
            {
                EngineEventLog.LogError(ex.Message);
                throw;
            }
        }

        public static bool RemoveCredentials(string target)        
        {
            return new Credential { Target = target }.Delete();
        }
    }
}
