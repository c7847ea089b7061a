/*
 * Registers this machine with a device-management web API and records the outcome in the registry.
 * The constructor reads settings, puts an authorization header on the shared WebClient, polls the
 * registry for the client id, and chains four steps into one delegate in this order: fetch the
 * device list, read the BIOS serial as the alias, post the record with the configured group, then
 * PUT the alias if it differs. The steps share state through deviceInfo, alias and groupid, and
 * each HTTP call is retried up to the configured count. Successful attempts and web failures write
 * a TeamViewerStatus code under the inventory key, and AddInventory stores the device and group
 * ids there.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Management;
using System.Net;
using System.Threading;
using SelraRel.APIBase;

namespace SelraRel
{
    public class TVResponse
    {
        private Devices deviceInfo;
        /// <summary>
        /// Static, like remoteControlID, baseaddress and registryoperation, so constructing another
        /// TVResponse overwrites these values for every instance.
        /// </summary>
        private static int retryAttempt;
        private static string remoteControlID;
        private readonly WebClient client;
        /// <summary>
        /// Starts as the configured group and may be switched to the fallback group by UpdateGroup;
        /// the group in effect when an update succeeds is the one saved by AddInventory.
        /// </summary>
        private string groupid = string.Empty;
        /// <summary>
        /// Filled by GetAlias with the BIOS serial; it stays empty when the query returns no rows.
        /// </summary>
        private string alias = string.Empty;
        private static Uri baseaddress;
        private static TVRegistryHelper registryoperation;
        /// <summary>
        /// Multicast delegate: Invoke runs the steps in the order they are added below, and an
        /// exception that a step does not catch stops the remaining steps.
        /// </summary>
        private readonly APIDelegate registrationSteps;
      
        /// <summary>
        /// initilize apis to refer apidelegate
        /// </summary>
        public TVResponse(WebClient requestObj)
        {                 
            registryoperation = new TVRegistryHelper();
            groupid = AppSettings.TVGroupID;
            client = requestObj;
            baseaddress = new Uri(AppSettings.TVBaseAddress);
            // The header stays on the WebClient, so every later request from any step sends it.
            client.Headers[HttpRequestHeader.Authorization] = "Bearer YOUR_API_TOKEN";              
            // The setting must be an integer string, because a missing key reads as an empty
            // string, which Convert.ToInt32 rejects with a FormatException; a value of zero or
            // less makes every retry loop run no attempts.
            retryAttempt = Convert.ToInt32( AppSettings.ServiceRetryAttempt );            
            // Blocks for up to about five minutes while polling the registry.
            GetRemoteControlID();           
            // Order matters: the alias is only known after GetAlias, and UpdateAlias needs a
            // device_id, which UpdateGroup can fill in from the POST response.
            registrationSteps += GetAllDevice;
            registrationSteps += GetAlias;
            registrationSteps += UpdateGroup;
            registrationSteps += UpdateAlias;
        }
        /// <summary>
        /// Invoke method for APIDelegate
        /// </summary>
        public void APIInvoke()
        {         
            // The id is built as "r" plus the registry value, so a length above 1 means a value
            // was found; for example, "123" gives "r123" (length 4), while a missing value leaves
            // only "r".
            if (remoteControlID.Length > 1)
                registrationSteps.Invoke();
            else
              registryoperation.SetValue(AppSettings.RegTeamViewerInventory + "\\TeamViewerStatus",
                   ((int)TeamViewerStatus.APIFailure).ToString(System.Globalization.CultureInfo.InvariantCulture), RegistryValueKind.String);
        }
        /// <summary>
        /// ProgramFiles(x86) is defined only on 64-bit Windows, so its absence selects the TV32
        /// path; the chosen path is joined directly to "ClientID" and must end with a separator.
        /// </summary>
        public static string RegistryKeyPath => Environment.GetEnvironmentVariable("ProgramFiles(x86)") == null ? AppSettings.TV32 : AppSettings.TV64;
        /// <summary>
        /// Get remote control id from registry
        /// </summary>
        private void GetRemoteControlID()
        {         
            var key = RegistryKeyPath + "ClientID";
            // A 300 s budget used in 5 s steps gives at most 60 reads, each failed read followed
            // by a sleep, so a missing id holds up the constructor for about five minutes.
            var maxRetryDuration = TimeSpan.FromMinutes(5);
            var retryInterval = TimeSpan.FromSeconds(5);

            do
            {
                // Convert.ToString turns a null registry value into an empty string, leaving only
                // the "r" prefix.
                remoteControlID = "r" + Convert.ToString(registryoperation.GetValue(key));
                if (remoteControlID !=null && remoteControlID.Length > 1) return;
                maxRetryDuration = maxRetryDuration.Subtract(retryInterval);
                Thread.Sleep(retryInterval);
            }
            while (maxRetryDuration > new TimeSpan(0, 0, 0, 0));
        }
        /// <summary>
        /// Get alias from Bios
        /// </summary>
        private void GetAlias()
        {
            const string query = "SELECT SerialNumber FROM Win32_Bios";

            using (var searcher = new ManagementObjectSearcher(query))
            using (var collection = searcher.Get())
            {
                // Each row overwrites alias, so if there are several BIOS rows the last serial
                // wins; a null serial becomes "Unknown".
                foreach (var item in collection)
                    alias = Convert.ToString(item["SerialNumber"] ?? "Unknown");
            }
        }
        /// <summary>
        /// Get Device List
        /// </summary>
        private void GetAllDevice()
        {
            bool isUpdated = false;
            // Stops at the first success or after retryAttempt tries; only WebException is retried
            // here, so any other exception ends the whole step chain.
            for (var retry = 1; retry <= retryAttempt && !isUpdated; retry++)
            {
                try
                {
                    var result = client.DownloadString(baseaddress);
                    // A device missing from the list becomes an empty Devices; UpdateGroup then
                    // posts it, because its null groupid differs, and sets its alias, so
                    // UpdateAlias finds nothing to change.
                    deviceInfo = JsonConvert.DeserializeObject<RootObject>(result).devices.Find(x => x.remotecontrol_id == remoteControlID) ?? new Devices();
                    AppEventLog.LogInformationMessage("Device listed Successfully.");
                    registryoperation.SetValue(AppSettings.RegTeamViewerInventory + "\\TeamViewerStatus",
                    ((int)TeamViewerStatus.APISuccessful).ToString(System.Globalization.CultureInfo.InvariantCulture), RegistryValueKind.String);
                    isUpdated = true;
                    // Skipped when every attempt fails; deviceInfo then stays null and the later
                    // update steps are skipped.
                    AddInventory();
                }
                catch (WebException ex) { WebClientException(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, remoteControlID, retry); }

            }
        }
        /// <summary>
        /// check and update alias
        /// </summary>
        private void UpdateAlias()
        {

            bool isUpdated = false;
            // When UpdateGroup has run, it has already set deviceInfo.alias, so this check passes
            // only for a known device whose group already matched.
            if (deviceInfo != null && deviceInfo.device_id != null && deviceInfo.alias != alias)
                for (var retry = 1; retry <= retryAttempt && !isUpdated; retry++)
                {
                    try
                    {
                        // Built by string concatenation, so TVBaseAddress needs a trailing
                        // separator for device_id to form its own path segment.
                        var deviceUri = new Uri(baseaddress + deviceInfo.device_id);
                        deviceInfo.alias = alias;
                        var uploadString = JsonConvert.SerializeObject(deviceInfo);
                        client.Headers.Add("Content-Type", "application/json");
                        // The PUT sends the whole record with the new alias, not just the alias
                        // field.
                        client.UploadString(deviceUri, "PUT", uploadString);                       
                        AppEventLog.LogInformationMessage("Alias Updated Successfully.");
                        registryoperation.SetValue(AppSettings.RegTeamViewerInventory + "\\TeamViewerStatus",
                        ((int)TeamViewerStatus.APISuccessful).ToString(System.Globalization.CultureInfo.InvariantCulture), RegistryValueKind.String);
                        isUpdated = true;
                    }
                    catch (WebException ex) { WebClientException(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, alias, retry); }
                }
        }
        /// <summary>
        /// update group id
        /// </summary>
        private void UpdateGroup()
        {
            bool isUpdated = false, isfallback = false;
            // A device missing from the list has a null groupid, so it always goes through this
            // update.
            if (deviceInfo != null && deviceInfo.groupid != groupid)
                for (var retry = 1; retry <= retryAttempt && !isUpdated; retry++)
                {
                    // A WebException can trigger the fallback below; any other exception is logged
                    // and the loop tries again on the current group without writing a status.
                    try
                    {
                        deviceInfo.groupid = groupid;
                        deviceInfo.remotecontrol_id = remoteControlID;
                        deviceInfo.alias = alias;
                        client.Headers.Add("Content-Type", "application/json");
                        // Two-argument UploadString uses POST; the response is parsed only for
                        // device_id, which AddInventory then stores.
                        var response = client.UploadString(baseaddress, JsonConvert.SerializeObject(deviceInfo));
                        deviceInfo.device_id = JsonConvert.DeserializeObject<Devices>(response).device_id;
                        AppEventLog.LogInformationMessage("Group Updated Successfully.");
                        registryoperation.SetValue(AppSettings.RegTeamViewerInventory + "\\TeamViewerStatus",
                        ((int)TeamViewerStatus.APISuccessful).ToString(System.Globalization.CultureInfo.InvariantCulture), RegistryValueKind.String);
                        AddInventory();
                        isUpdated = true;
                    }
                    catch (WebException ex)
                    {
                        WebClientException(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, groupid, retry);
                        // On the last failed attempt, switch once to the fallback group and
                        // restart the count: retry = 0 becomes 1 after the loop increment, so with
                        // retryAttempt 3 there are up to 3 + 3 = 6 attempts. There is no second
                        // round if the group already equals the fallback.
                        if (retry == retryAttempt && groupid != AppSettings.FallBackGroupID && !isfallback)
                        {
                            groupid = AppSettings.FallBackGroupID;
                            retry = 0;
                            isfallback = true;
                        }

                    }

                    catch (Exception ex) { AppEventLog.LogErrorMessage(ex.ToString()); }
                }
        }
        /// <summary>
        /// Logs one failed attempt (the step name, its key value and the attempt number) followed
        /// by the HTTP status or a no-response note and the exception details, and sets the stored
        /// status to APIFailure until a later success overwrites it.
        /// </summary>
        private void WebClientException(WebException ex, string callingMethod, string info, int attempts)
        {
            AppEventLog.LogWarningMessage(
                string.Format("{0} with {1} : Retry attempt = {2} ", callingMethod, info, attempts));
            
                 registryoperation.SetValue(AppSettings.RegTeamViewerInventory + "\\TeamViewerStatus",
                 ((int)TeamViewerStatus.APIFailure).ToString(System.Globalization.CultureInfo.InvariantCulture), RegistryValueKind.String);

            // Disposing the error response releases it; when no reply arrived it is null, and the
            // cast below keeps it null, which selects the no-response branch.
            using (WebResponse response = ex.Response)
            {
                var httpResponse = (HttpWebResponse)response;
                if (httpResponse == null) AppEventLog.LogErrorMessage("No Response : " + ex);
                else
                {
                    AppEventLog.LogErrorMessage(Convert.ToString(httpResponse.StatusCode));
                    AppEventLog.LogErrorMessage(httpResponse.StatusDescription);
                }
            }        
                        
            AppEventLog.LogErrorMessage(Convert.ToString(ex.Status));
            AppEventLog.LogErrorMessage(Convert.ToString(ex.InnerException));
            AppEventLog.LogErrorMessage(ex.Message);
        }
        /// <summary>
        /// Called after a successful list fetch and again after a successful group update, so the
        /// later call overwrites both values with the posted device_id and group; null values are
        /// stored as empty strings.
        /// </summary>
        private void AddInventory()
        {
            registryoperation.SetValue(AppSettings.RegTeamViewerInventory + "\\DeviceID",
                deviceInfo.device_id ?? string.Empty, RegistryValueKind.String);
            registryoperation.SetValue(AppSettings.RegTeamViewerInventory + "\\GroupID",
                deviceInfo.groupid ?? string.Empty, RegistryValueKind.String);
        }
        /// <summary>
        /// Parameterless step signature shared by the four registration methods.
        /// </summary>
        private delegate void APIDelegate();
    }
}
