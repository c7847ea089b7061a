// Stand-in for the remote-support web API (a hosted service that can't be had here) that SelraRel
// lists, registers and names the machine's device with. It serves the device list at the base
// address given on its command line and keeps the devices registered with it, in memory:
//   GET  <base>        {"devices":[...]}
//   POST <base>        a device; adds it (or moves the one with its remotecontrol_id) and
//                      answers it with its device_id
//   PUT  <base><id>    a device; updates the one with that device_id
// A request whose bearer token is not the one given is refused (401).
//   mono SelraRelApi.exe <base address, ending in "/"> <token>
// ENTER stops it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SelraRelApi
{
    public static class Program
    {
        private static readonly List<JObject> Devices = new List<JObject>();

        public static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            new Thread(() => Serve(listener, new Uri(args[0]).AbsolutePath, "Bearer " + args[1])) { IsBackground = true }.Start();
            Console.WriteLine("The service is ready.");
            Console.ReadLine();
            listener.Close();
        }

        private static void Serve(HttpListener listener, string basePath, string authorization)
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    try
                    {
                        Answer(context, basePath, authorization);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        Reply(context.Response, HttpStatusCode.BadRequest, null);
                    }
                }
            }
            catch (HttpListenerException)
            {
                // The listener was closed.
            }
        }

        private static void Answer(HttpListenerContext context, string basePath, string authorization)
        {
            HttpListenerRequest request = context.Request;
            Console.WriteLine(request.HttpMethod + " " + request.Url.AbsolutePath);
            if (request.Headers["Authorization"] != authorization)
            {
                Reply(context.Response, HttpStatusCode.Unauthorized, null);
                return;
            }

            string id = request.Url.AbsolutePath.Substring(basePath.Length);
            JObject sent = null;
            if (request.HasEntityBody)
            {
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    sent = JObject.Parse(reader.ReadToEnd());
                }
            }

            if (request.HttpMethod == "GET" && id.Length == 0)
            {
                Reply(context.Response, HttpStatusCode.OK, new JObject { ["devices"] = new JArray(Devices) });
            }
            else if (request.HttpMethod == "POST" && id.Length == 0)
            {
                JObject device = Devices.FirstOrDefault(d => (string)d["remotecontrol_id"] == (string)sent["remotecontrol_id"]);
                if (device == null)
                {
                    device = new JObject { ["device_id"] = "d" + (Devices.Count + 1) };
                    Devices.Add(device);
                }
                Update(device, sent);
                Reply(context.Response, HttpStatusCode.OK, device);
            }
            else if (request.HttpMethod == "PUT" && id.Length > 0)
            {
                JObject device = Devices.FirstOrDefault(d => (string)d["device_id"] == id);
                if (device == null)
                {
                    Reply(context.Response, HttpStatusCode.NotFound, null);
                    return;
                }
                Update(device, sent);
                Reply(context.Response, HttpStatusCode.OK, device);
            }
            else
            {
                Reply(context.Response, HttpStatusCode.MethodNotAllowed, null);
            }
        }

        /// <summary>
        /// Takes the fields sent with a value, except the device_id that this API gives.
        /// </summary>
        private static void Update(JObject device, JObject sent)
        {
            foreach (JProperty field in sent.Properties().Where(p => p.Name != "device_id" && p.Value.Type != JTokenType.Null))
            {
                device[field.Name] = field.Value;
            }
        }

        private static void Reply(HttpListenerResponse response, HttpStatusCode status, JObject body)
        {
            response.StatusCode = (int)status;
            if (body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
                response.ContentType = "application/json";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            response.Close();
        }
    }
}
