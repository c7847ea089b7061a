/*
 * Asks a relay server for the download URL of a package and returns it, or an empty string on any
 * failure. DownloadFromRelayServer reads three GUIDs and an HTTP switch from one registry key. It
 * gets relay host names from RelayServerFinder and sends the GUIDs and the first URL-list entry as
 * request headers in a GET to api/Package. ParseWebData turns the reply text into a
 * PackageResponse with a regex, and the first package's URL becomes the result. Registry, lookup,
 * HTTP and parse failures are all logged, and url is set to empty.
 */
using NextGenDMClientWebSvc.Properties;
using LANNEVAN.Utility;
using System;
using static System.String;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace NextGenDMClientWebSvc.Download
{
    /// <summary>
    /// One package entry parsed from the relay response.
    /// </summary>
    public class LantariaPackage
    {
        /// <summary>
        /// ParseWebData fills these from matching reply keys. It never assigns CreatedOn, so that
        /// keeps default(DateTime).
        /// </summary>
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public DateTime CreatedOn { get; set; }
        public string CdnUrl { get; set; }
        public string URL { get; set; }
        public bool IsWanURL { get; set; }

        /// <summary>
        /// Starts the strings empty rather than null, so a package whose keys never arrive still
        /// has usable values.
        /// </summary>
        public LantariaPackage()
        {
            FileName = string.Empty;
            FileSize = 0;
            CdnUrl = string.Empty;
            IsWanURL = false;
           URL = string.Empty;
        }
    }

    /// <summary>
    /// PackageNames is null on a new instance. ParseWebData always assigns it a list of zero or one
    /// entries.
    /// </summary>
    public class PackageResponse : BaseResponse
    {
        public List<LantariaPackage> PackageNames { get; set; }
    }

    public class BaseResponse
    {
        [System.Runtime.Serialization.DataMember]
        public bool Result { get; set; }

        [System.Runtime.Serialization.DataMember]
        public List<string> Message { get; set; }

        /// <summary>
        /// Message is created here, so a new response never has a null list. ParseWebData replaces
        /// the list rather than adding to it.
        /// </summary>
        public BaseResponse()
        {
            Message = new List<string>();
        }
    }

    /// <summary>
    /// Its values are only copied into request headers. It is never sent as a body.
    /// </summary>
    public class RelayRequest
    {
        public Guid ProgramGuid { get; set; }
        public Guid AssetGuid { get; set; }
        public Guid AssetIdentifier { get; set; }
        public string PackageName { get; set; }

    }


    /// <summary>
    /// Asks a relay server for the download address of the first URL. Returns that URL unchanged
    /// when the relay has no data path, or an empty string on any error or an empty package list.
    /// </summary>
    public static class RelayServerDownload
    {
        /// <summary>
        /// urlList must not be null, because FirstOrDefault runs before the try. An empty list
        /// leaves url null.
        /// </summary>
        public static async Task<string> DownloadFromRelayServer( List<string> urlList )
        {
            string url = urlList.FirstOrDefault();
            try
            {
                // Registry.LocalMachine converts to its name, giving a full key path for
                // Registry.GetValue.
                var lantariaKeyPath = Registry.LocalMachine+ $"{Resources.LantariaRegPath}";

                // Registry.GetValue returns null when the key is absent and the given default when
                // only the value is absent. Guid.Parse throws for both null and empty text, and
                // the outer catch then returns an empty string.
                var request = new RelayRequest
                {
                    ProgramGuid = Guid.Parse(Registry.GetValue( lantariaKeyPath, Resources.OEProgramGUID, string.Empty)?.ToString()),
                    AssetGuid = Guid.Parse( Registry.GetValue( lantariaKeyPath, Resources.OEAssetGUID , string.Empty )?.ToString()),
                    AssetIdentifier = Guid.Parse( Registry.GetValue( lantariaKeyPath, Resources.OEIdentifierGUID , string.Empty )?.ToString()),
                    PackageName = url

                };

                // The ?? covers a missing key. Text other than true or false in any letter case,
                // such as "1", makes bool.Parse throw into the outer catch.
                var useHttp = bool.Parse((Registry.GetValue(lantariaKeyPath, Resources.HttpRelayEnabled, "false") ?? "false").ToString());
                // Reads the registry a second time only to log the raw value.
                LantariaSvcLog.LogInfo($"DownloadFromRelayServer: HttpRelayEnabled, value { Registry.GetValue(lantariaKeyPath, Resources.HttpRelayEnabled, "false") }");
                LantariaSvcLog.LogInfo($"DownloadFromRelayServer: useHttp, value {useHttp}");


                var relayFinder = new RelayServerFinder();
                var findRelayTask = relayFinder.FindRelay();

                // The LAN relay is preferred over the WAN relay. Without useHttp the scheme is
                // https. Result blocks on the lookup.
                var baseAddress = "http" + (useHttp ? String.Empty : "s") + "://" +
                                  (!IsNullOrEmpty(findRelayTask.Result.LanRelayServer)
                                      ? findRelayTask.Result.LanRelayServer
                                      : findRelayTask.Result.WanRelayServer) +
                                  "/";

                using (var client = new HttpClient())
                {
                    try
                    {

                        LantariaSvcLog.LogInfo("DownloadFromRelayServer: DNSUrl "+ baseAddress);
                        // The trailing "/" on the base address matters. It makes the relative
                        // "api/Package" resolve to host/api/Package rather than replacing the last
                        // path segment.
                        var relayServerResponceBaseAddress = new Uri(baseAddress);
                        client.BaseAddress = relayServerResponceBaseAddress;

                        // Only these headers go out, each read from the request built above.
                        client.DefaultRequestHeaders.Clear();
                        client.DefaultRequestHeaders.Add("ProgramGuid", request.ProgramGuid.ToString());
                        client.DefaultRequestHeaders.Add("AssetGuid", request.AssetGuid.ToString());
                        client.DefaultRequestHeaders.Add("AssetIdentifier", request.AssetIdentifier.ToString());
                        client.DefaultRequestHeaders.Add("PackageName", request.PackageName);
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                        // Logs every header. A header with several values has them joined by
                        // spaces, and a single value comes out as it is.
                        using (var kvp = client.DefaultRequestHeaders.GetEnumerator())
                            while (kvp.MoveNext())
                            { LantariaSvcLog.LogInfo($"DownloadFromRelayServer: key: {kvp.Current.Key}, value {kvp.Current.Value.Aggregate((x,y) => x + " " + y)}" ); }

                        var response = await client.GetAsync("api/Package");
                        // Throws on a non-success status, which the inner catch turns into an
                        // empty URL, so the check below is always true.
                        response.EnsureSuccessStatusCode();

                        if (response.IsSuccessStatusCode)
                        {
                            // Anything ParseWebData throws, including an unknown key, lands in the
                            // catch below and empties url.
                            var packageResponse = await ParseWebData(response.Content);

                            var packageList = packageResponse.PackageNames;


                            // ParseWebData gives at most one package.
                            if (packageList.Count > 0)
                            {
                                // Replaces the caller's URL with the one the relay returned.
                                url = packageList[0].URL;
                                LantariaSvcLog.LogInfo($"Relay server response success and the URL is " + url);
                            }
                            else
                            {
                                url = string.Empty;
                                LantariaSvcLog.LogInfo("Relay server response success but there is no file to download");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Handles failures from the Uri, the HTTP call, the status check and
                        // parsing. The outer catch handles registry and relay lookup failures.
                        url = String.Empty;
                        LantariaSvcLog.LogError($"DownloadFromRelayServer response Exception: ex.Msg {e.Message}, inner?.Msg {e.InnerException?.Message}");
                        LantariaSvcLog.LogError($"DownloadFromRelayServer response Exception: stack {e.StackTrace}, inner?stack {e.InnerException?.StackTrace}");
                    }

                }

            }
            catch (Exception e)
            {
                // Reached for bad or missing registry values and for a failed relay lookup, before
                // any HTTP request is made.
                url = String.Empty;
                LantariaSvcLog.LogError($"DownloadFromRelayServer request Exception: ex.Msg {e.Message}, inner?.Msg {e.InnerException?.Message}");
                LantariaSvcLog.LogError($"DownloadFromRelayServer request Exception: stack {e.StackTrace}, inner?stack {e.InnerException?.StackTrace}");

               
            }

            // Every path above assigns url. It is therefore the relay's package URL or an empty
            // string.
            return url;
        }


        /// <summary>
        /// Regex-based reader for a flat response. Only string values, arrays holding a single
        /// string, and null/true/false/digit values are matched. Fields of several packages
        /// overwrite each other, and any unknown key throws.
        /// </summary>
        static async Task<PackageResponse> ParseWebData(HttpContent data)
        {
            var packageResponse = new PackageResponse();

            // The whole body is read as one string, then scanned as flat key/value pairs with no
            // regard to nesting.
            var rawData = await data.ReadAsStringAsync();



            // Groups: 1 is the key, 3 is the string value, 4 is the literal or number value.
            const string pattern = "\"([^\"]*)\":(\\[?\"([^\"]*)\"\\]?|(null|true|false|\\d*))";

            // For example, "URL":"u" gives group 1 = URL and group 3 = u, and "FileSize":42 gives
            // group 4 = 42. The value must follow the colon directly.
            var regex = new Regex(pattern);
            var matches = regex.Matches(rawData);

            var package = new LantariaPackage();
            // One package object collects fields for the whole reply, so a later key overwrites an
            // earlier one.
            for (var x = 0; x < matches.Count; x++)
            {
                if (matches[x].Success)
                {
                    var groups = matches[x].Groups;


                    // "PackageNames":[{ matches with an empty group 4, because \d* matches nothing
                    // before the "[{". It must be skipped here or it would reach the throw.
                    if (null != groups && groups.Count == 5 && groups[1].Success && groups[1].Value == "PackageNames")
                    {
                        continue;
                    }

                    if (null != groups && groups.Count == 5 && groups[1].Success && groups[1].Value == "FileName")
                    {
                        package.FileName = groups[3].Value;
                        continue;
                    }

                    // Group 4 must hold digits. "FileSize":null gives "null", and Convert.ToInt64
                    // throws a FormatException.
                    if (null != groups && groups.Count == 5 && groups[1].Success && groups[1].Value == "FileSize")
                    {
                        package.FileSize = Convert.ToInt64(groups[4].Value);
                        continue;
                    }

                    // The value is matched but discarded.
                    if (null != groups && groups.Count == 5 && groups[1].Success && groups[1].Value == "CreatedOn")
                    {
                        continue;
                    }

                    if (null != groups && groups.Count == 5 && groups[1].Success && groups[1].Value == "CdnUrl")
                    {
                        package.CdnUrl = groups[3].Value;
                        continue;
                    }

                    if (null != groups && groups.Count == 5 && groups[1].Success && groups[1].Value == "URL")
                    {
                        package.URL = groups[3].Value;
                        continue;
                    }

                    // Only an unquoted true or false works here. "true" in quotes lands in group
                    // 3, leaving group 4 empty, and Convert.ToBoolean("") throws.
                    if (null != groups && groups.Count == 5 && groups[1].Success && groups[1].Value == "IsWanURL")
                    {

                        package.IsWanURL = Convert.ToBoolean(groups[4].Value);
                        continue;
                    }

                    if (null != groups && groups.Count == 5 && groups[1].Success && groups[1].Value == "Result")
                    {

                        packageResponse.Result = Convert.ToBoolean(groups[4].Value);
                        continue;
                    }

                    // Keeps one message. "Message":[] matches with nothing in group 3, giving a
                    // list holding one empty string.
                    if (null != groups && groups.Count == 5 && groups[1].Success && groups[1].Value == "Message")
                    {
                        packageResponse.Message = new List<string> { groups[3].Value };
                        continue;
                    }

                    // Any key not handled above, even one harmless to the result, aborts the
                    // parse.
                    throw new Exception($"Unknown JSON object name: {matches[x].Value}, Count: {matches[x].Groups.Count}, Success: {matches[x].Groups[1].Success}, Value: {matches[x].Groups[1].Value}" );
                }
            }

            // A package counts only when it has a non-blank URL.
            packageResponse.PackageNames = !string.IsNullOrWhiteSpace(package.URL) ? new List<LantariaPackage> { package } : new List<LantariaPackage>();


            return packageResponse;
        }

    }

}
