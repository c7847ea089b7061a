/*
 * Checks internet access by sending one HEAD request to a fixed public URL and logging the outcome
 * through the Burn engine. The result is true only for a 200 OK reply; any other status or any
 * exception gives false.
 */
using System;
using System.Net;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;


namespace LANTARIACustomBootStrapper.Classes
{
    public class InternetConnectionValidator
    {

        /// <summary>
        /// Confirm if internet connection is available
        /// </summary>
        /// <param name="engine"></param>
        /// <returns></returns>
        public static bool IsInternetConnectionAvailabe(Engine engine)
        {

            return TestHeadRequest("http://www.google.com", engine);

        }



        /// <summary>
        /// Send http/s request
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        private static bool TestHeadRequest(string url, Engine engine)
        {

            engine.Log(LogLevel.Standard, "Initialize: TestHeadRequest()");
                          
            var request = (HttpWebRequest)WebRequest.Create(url);
            // Timeout is in milliseconds, so the check gives up after 10 seconds, and HEAD asks
            // for headers only.
            request.Timeout = 10000;
            request.Method = "HEAD";

            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    // Error statuses such as 404 or 500 make GetResponse throw a WebException,
                    // which the catch handles, so this branch sees only other non-error replies.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        engine.Log(LogLevel.Standard, "URL not reachable: " + url);
                        return false;
                    }
                    else
                    {
                        engine.Log(LogLevel.Standard, "URL reachable: " + url);
                        return true;
                    }
                }
            }
            catch (Exception x)
            {
                engine.Log(LogLevel.Standard, "SendTestHeadRequest exception: " + x.ToString());
                return false;
            }            

        }




    }
}
