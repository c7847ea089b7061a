/*
 * Reads and validates product activation state kept in the registry during setup. GetPak and
 * IsRcRevokeRequired read the stored PAK value, while GetLantariaVersion and DoesProgramRequirePak
 * read the installed product's version and program GUID. ValidateRegistryPak sends a PAK to the
 * readiness-check service and writes the returned status and verification codes back beside it.
 * Each method creates its own RegistryServiceHelper, so no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.ServiceModel.Channels;
using System.Threading;
using Microsoft.Win32;
using LANTARIACustomBootStrapper.Classes;
using LANTARIAReadinessCheck;

namespace LANTARIAControls.Helpers
{
    internal class ReadinessCheckValidator
    {
        /// <summary>
        /// Names of the registry values that ValidateRegistryPak and the PAK page write, there as
        /// literal strings, under the readiness root.
        /// </summary>
        public const string CstrPAKStatus = "PAK_status";
        public const string CstrPAKVerificationCode = "VerificationCode";

        /// <summary>
        /// Returns the stored PAK value converted to a string; callers test the result with
        /// string.IsNullOrEmpty.
        /// </summary>
        public static string GetPak()
        {
            var registryService = new RegistryServiceHelper();
            var pak = registryService.GetValue(AppSettings.ReadinessRegistryRootLM + "\\PAK");
            var pakResult = Convert.ToString(pak);

            return pakResult;
        }

        /// <summary>
        /// A revoke is needed whenever any non-empty PAK is stored; whether that PAK is valid is
        /// not checked here.
        /// </summary>
        public static bool IsRcRevokeRequired()
        {
            var pakResult = GetPak();
            var result = !string.IsNullOrEmpty(pakResult);

            return result;
        }

        /// <summary>
        /// Reads the installed version, making up to 30 attempts one second apart. Count starts at
        /// 1, and each failed read, including a malformed string rejected by the Version
        /// constructor, sleeps and retries until count reaches 30; the exception is then rethrown
        /// after about 29 seconds. An empty or missing value is not a failure and yields 0.0, which
        /// the bootstrapper treats as no installed product.
        /// </summary>
        public Version GetLantariaVersion()
        {
            System.Diagnostics.EventLog.WriteEntry("Application", "GetLantariaVersion", EventLogEntryType.Information);
            var result = new Version();

            bool success;
            var count = 1;
            do
            {
                System.Diagnostics.EventLog.WriteEntry("Application", "GetLantariaVersion:Retry Cont: " + count, EventLogEntryType.Information);
                success = true;
                try
                {
                    var registryService = new RegistryServiceHelper();
                    var version = registryService.GetValue(AppSettings.LantariaRegistryRootLM + "\\Version");
                    var versionResult = Convert.ToString(version);

                    result = new Version(0, 0);
                    if (!string.IsNullOrEmpty(versionResult))
                    {
                        System.Diagnostics.EventLog.WriteEntry("Application", "GVersion" + versionResult, EventLogEntryType.Information);
                        result = new Version(versionResult);
                    }
                    else
                    {
                        System.Diagnostics.EventLog.WriteEntry("Application", "Version is empty or null" + versionResult, EventLogEntryType.Information);
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.EventLog.WriteEntry("Application", ex.ToString(), EventLogEntryType.Information);
                    if (count < 30)
                    {
                        count++;
                        success = false;
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        System.Diagnostics.EventLog.WriteEntry("Application", "throws the exception: " + ex.ToString(), EventLogEntryType.Information);
                        throw;
                    }
                }
            } while (!success);
            System.Diagnostics.EventLog.WriteEntry("Application", "End: Do-While", EventLogEntryType.Information);
            return result;
        }


        /// <summary>
        /// True only when the stored program GUID, upper-cased, matches one of the three listed
        /// GUIDs; these are written in upper case, so the match ignores case.
        /// </summary>
        public bool DoesProgramRequirePak()
        {
            var list = new List<string>();
            list.Add("AA06BE90-7571-48E1-8012-11E8CA167D3D");
            list.Add("35C3D1E5-4B28-405C-9C15-F2A1E7980B8A");
            list.Add("C2F89E25-E829-459F-95BE-F5301C014D61");
          
            var registryService = new RegistryServiceHelper();
            var version = registryService.GetValue(AppSettings.LantariaRegistryRootLM + "\\OEProgramGUID");
            var versionResult = Convert.ToString(version);

            var result = list.Contains(versionResult.ToUpper());

            return result;
        }

        /// <summary>
        /// Validates the PAK with the readiness service over the WS2007 binding. It stores the
        /// result code, as an invariant-culture integer string, and the verification code before
        /// deciding, so failures are recorded too. Returns true only when Status is set and the
        /// code is NormalProcessing; a true Status with any other code still returns false.
        /// </summary>
        public bool ValidateRegistryPak(string strPak)
        {
            var readiness = new ReadinessCheckHelper();
            var binding = BindingHelper.GetWs2007Binding();
            var readinessCheckStatus = readiness.ReadinessCheckValidate(binding, strPak);

            var registryService = new RegistryServiceHelper();
            registryService.SetValue(AppSettings.ReadinessRegistryRootLM + "\\PAK_status", ((int)readinessCheckStatus.ReadinessCheckClientErrorCode).ToString(CultureInfo.InvariantCulture), RegistryValueKind.String);
            registryService.SetValue(AppSettings.ReadinessRegistryRootLM + "\\VerificationCode", readinessCheckStatus.VerificationCode, RegistryValueKind.String);

            // Checks for Normal Status Submission
            if (readinessCheckStatus.Status && readinessCheckStatus.ReadinessCheckClientErrorCode == ReadinessCheckClientErrorCode.NormalProcessing)
            {
                return true;
            }

            return false;
        }
    }

}
