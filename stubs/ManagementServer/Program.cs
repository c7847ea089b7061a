// Stand-in for the management server (the LANTARIA core web service), which commands other
// machines and can't be had here. It hosts the management contract (007's IGeneralWCFService) over
// WS2007HttpBinding without security, as the client binds, at the URL given, with the operations
// that the client calls; it supports no other. It answers from what it is given: each machine that
// registers gets a node id of its own; each .pak file of the package folder at its start is a job,
// offered at each check-in of a node until that node reports it downloaded, with a download URL that
// it serves itself (under /packages/ on the service's host and port, whole or by range); the statuses
// it receives are kept (JobInformation answers from them) and, with the versions and inventories, printed,
// one line each.
//   mono ManagementServer.exe <service URL, ".../ws"> [package folder]
// ENTER stops it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using Ionic.Zlib;
using LANTARIAReadinessCheck.LantariaCoreWebService;
using NextGenDMClientWebSvc.GeneralWCFService;
using IGeneralWCFService = NextGenDMClientWebSvc.GeneralWCFService.IGeneralWCFService;
using ServerMgrUpdate = NextGenDMClientWebSvc.GeneralWCFService.ServerMgrUpdate;
using SubscribedClientRequest = NextGenDMClientWebSvc.GeneralWCFService.SubscribedClientRequest;
using UpdateInventoryRequest = NextGenDMClientWebSvc.GeneralWCFService.UpdateInventoryRequest;
using UpdateMachine = NextGenDMClientWebSvc.GeneralWCFService.UpdateMachine;
using GeneralUpdateRequest = NextGenDMClientWebSvc.GeneralWCFService.GeneralUpdateRequest;

namespace ManagementServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ManagementService : IGeneralWCFService
    {
        private readonly object _sync = new object();
        private readonly List<string> _packages = new List<string>();
        private readonly string _packagesUrl;
        // Node id by the machine's asset identifier (or name); the last status of each node's jobs.
        private readonly Dictionary<string, string> _nodes = new Dictionary<string, string>();
        private readonly Dictionary<Tuple<string, long>, UpdateJob> _statuses = new Dictionary<Tuple<string, long>, UpdateJob>();

        /// <summary>
        /// Without a package folder no job is offered.
        /// </summary>
        public ManagementService(string packageFolder = null, string packagesUrl = null)
        {
            if (packageFolder != null)
                _packages.AddRange(Directory.GetFiles(packageFolder, "*.pak").OrderBy(f => f, StringComparer.Ordinal));
            _packagesUrl = packagesUrl;
        }

        public bool TestConnection(CommonEnumsenumSubClientType _eClientType)
        {
            Console.WriteLine("TestConnection from " + _eClientType);
            return true;
        }

        public ServerMgrUpdate RegisterToGetNodeID2(UpdateMachine _userStationObj)
        {
            var machine = _userStationObj.OEAssetIdentifire?.ToString() ?? _userStationObj.MachineName;
            string nodeId;
            lock (_sync)
            {
                if (!_nodes.TryGetValue(machine, out nodeId))
                    _nodes.Add(machine, nodeId = Guid.NewGuid().ToString());
            }
            Console.WriteLine("Registered " + _userStationObj.MachineName + " (" + machine + ") as node " + nodeId);
            return new ServerMgrUpdate { _Status = true, _NodeID = nodeId, OEAssetIdentifire = _userStationObj.OEAssetIdentifire };
        }

        public GeneralUpdateResponse2 CheckInAnyUpdateAvailable2(UpdateMachine genUpdateObj, UpdateJob genUpdateReq)
        {
            Console.WriteLine("Check-in of node " + genUpdateReq.NodeID + " (" + genUpdateObj.MachineName + ", " + genUpdateObj.IPAddress + ")");
            return Offer(genUpdateReq.NodeID);
        }

        public GeneralUpdateResponse2 GetAvailableUpdate3(UpdateJob genUpdateReq, SubscribedClientRequest subClientReq)
        {
            Console.WriteLine("Update asked for by node " + genUpdateReq.NodeID + " (" + subClientReq._eSubClientType + ")");
            return Offer(genUpdateReq.NodeID);
        }

        public List<GeneralUpdateResponse> JobInformation(UpdateJob _genUpdateReq, SubscribedClientRequest _subClientReq)
        {
            lock (_sync)
            {
                return _statuses.Where(s => s.Key.Item1 == _genUpdateReq.NodeID).Select(s => new GeneralUpdateResponse
                {
                    _Success = true,
                    _Messages = new List<string>(),
                    _eJobServerStatus = CommonEnumsenumJobStatus._eReadyForDownload,
                    _eJobClientStatus = s.Value.ClientStatus,
                    _eJobExecStatus = s.Value.ExecutionStatus,
                    _genUpdateObj = new GeneralUpdateClass { _JobID = s.Key.Item2, _NodeID = s.Key.Item1, _Status = true, _LocalFileName = string.Empty }
                }).ToList();
            }
        }

        public Results ClientStatusUpdate2(UpdateJob _genUpdateObj)
        {
            lock (_sync)
                _statuses[Tuple.Create(_genUpdateObj.NodeID, _genUpdateObj.JobID)] = _genUpdateObj;
            var log = _genUpdateObj.Data == null ? string.Empty : ", log: " + ZlibStream.UncompressString(_genUpdateObj.Data);
            Console.WriteLine("Status of job " + _genUpdateObj.JobID + " from node " + _genUpdateObj.NodeID + ": " + _genUpdateObj.ClientStatus + " " +
                              _genUpdateObj.PercentDownloaded + "%, " + _genUpdateObj.ExecutionStatus + ", " + _genUpdateObj.EventMessage + log);
            return Result(true, _genUpdateObj.ClientStatus, _genUpdateObj.ExecutionStatus);
        }

        public void ResetOEAssetVersion(Guid oeAssetGUID, SubscribedClientRequest newVersion)
        {
            Console.WriteLine("Version of " + oeAssetGUID + " reset to " + newVersion._SoftwareVersion + " (" + newVersion._eSubClientType + ")");
        }

        /// <summary>
        /// The stand-in holds no program items.
        /// </summary>
        public string GetProgramItemInfo(Guid OEProgramGuid, string Name)
        {
            Console.WriteLine("Program item " + Name + " of " + OEProgramGuid + " asked for: none");
            return string.Empty;
        }

        public Results UpdateNodeInventory(UpdateInventoryRequest _genUpdateObj)
        {
            Console.WriteLine("Inventory of node " + _genUpdateObj._nodeID + ": " + (_genUpdateObj._encodedData?.Length ?? 0) + " bytes, program data " +
                              (_genUpdateObj._encodedOEProgramData?.Length ?? 0) + " bytes");
            return Result(true, CommonEnumsenumJobStatus._eNone, CommonEnumsenumJobExecuteStatus._eNone);
        }

        /// <summary>
        /// The first job (job n is the n-th package) that the node has not reported downloaded.
        /// </summary>
        private GeneralUpdateResponse2 Offer(string nodeId)
        {
            var index = -1;
            lock (_sync)
            {
                for (var i = 0; i < _packages.Count && index < 0; i++)
                {
                    if (!_statuses.TryGetValue(Tuple.Create(nodeId, i + 1L), out var status) || status.ClientStatus != CommonEnumsenumJobStatus._eDownloadComplete)
                        index = i;
                }
            }
            var response = new GeneralUpdateResponse2
            {
                _Success = index >= 0,
                _Messages = new List<string>(),
                _eJobClientStatus = CommonEnumsenumJobStatus._eNone,
                _eJobServerStatus = index >= 0 ? CommonEnumsenumJobStatus._eReadyForDownload : CommonEnumsenumJobStatus._eNone,
                _eJobExecStatus = CommonEnumsenumJobExecuteStatus._eNone,
                _genUpdateObj = new GeneralUpdateClass2 { _Status = index >= 0, _NodeID = nodeId, _LocalFileName = string.Empty }
            };
            if (index >= 0)
            {
                var fileName = Path.GetFileName(_packages[index]);
                response._genUpdateObj._JobID = index + 1;
                response._genUpdateObj._FileName = fileName;
                response._genUpdateObj._URLFileName = _packagesUrl + Uri.EscapeDataString(fileName);
                response._genUpdateObj.DownloadTargets = new[] { response._genUpdateObj._URLFileName };
                Console.WriteLine("Offered job " + (index + 1) + " (" + fileName + ") to node " + nodeId);
            }
            return response;
        }

        private static Results Result(bool success, CommonEnumsenumJobStatus clientStatus, CommonEnumsenumJobExecuteStatus executeStatus)
        {
            return new Results
            {
                _Success = success,
                _Messages = new List<string>(),
                _eJobClientStatus = clientStatus,
                _eJobServerStatus = CommonEnumsenumJobStatus._eReadyForDownload,
                _eJobExecStatus = executeStatus
            };
        }

        public Results AreYouThere2(UpdateMachine _genUpdateObj) => throw new NotSupportedException();
        public long GetFileSize2(UpdateJob _genUpdateObj) => throw new NotSupportedException();
        public string CheckFileHash(GeneralUpdateClass _genUpdateObj) => throw new NotSupportedException();
        public string CheckFileHash2(UpdateJob _genUpdateObj) => throw new NotSupportedException();
        public GeneralUpdateResponse TestDownloadConnection(GeneralUpdateClass _genUpdateObj) => throw new NotSupportedException();
        public GeneralUpdateResponse2 AnyUpdateAvailable3(UpdateJob genUpdateReq) => throw new NotSupportedException();
        public GeneralUpdateResponse2 CheckInGetAvailableUpdate2(UpdateMachine genUpdateObj, UpdateJob genUpdateReq, SubscribedClientRequest subClientReq) => throw new NotSupportedException();
        public long GetMaxRequestLength() => throw new NotSupportedException();
        public byte[] DownloadChunk2(UpdateJob _genUpdateObj) => throw new NotSupportedException();
        public GeneralUpdateResponse GetAvailableUpdate2(UpdateJob _genUpdateReq, SubscribedClientRequest _subClientReq) => throw new NotSupportedException();
        public GeneralUpdateResponse CheckInGetAvailableUpdate(UpdateMachine genUpdateObj, UpdateJob genUpdateReq, SubscribedClientRequest subClientReq) => throw new NotSupportedException();
        public byte[] DownloadChunk(GeneralUpdateClass _genUpdateObj) => throw new NotSupportedException();
        public long GetFileSize(GeneralUpdateClass _genUpdateObj) => throw new NotSupportedException();
        public Results ClientStatusUpdate(GeneralUpdateClass _genUpdateObj) => throw new NotSupportedException();
        public GeneralUpdateResponse CheckInAnyUpdateAvailable(UpdateMachine genUpdateObj, UpdateJob genUpdateReq) => throw new NotSupportedException();
        public GeneralUpdateResponse AnyUpdateAvailable(GeneralUpdateRequest _genUpdateReq) => throw new NotSupportedException();
        public Results AreYouThere(GeneralUpdateClass _genUpdateObj) => throw new NotSupportedException();
        public ServerMgrUpdate RegisterToGetNodeID(GeneralUpdateClass _userStationObj) => throw new NotSupportedException();
        public GeneralUpdateResponse AnyUpdateAvailable2(UpdateJob _genUpdateReq) => throw new NotSupportedException();
        public GeneralUpdateResponse GetAvailableUpdate(GeneralUpdateRequest _genUpdateReq, SubscribedClientRequest _subClientReq) => throw new NotSupportedException();
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var service = new Uri(args[0]);
            var packagesUrl = service.GetLeftPart(UriPartial.Authority) + "/packages/";
            var packageFolder = args.Length > 1 ? args[1] : null;
            using (var host = new ServiceHost(new ManagementService(packageFolder, packagesUrl)))
            {
                var files = new HttpListener();
                // On all addresses, as the service host listens: the two share the port.
                files.Prefixes.Add(service.Scheme + "://*:" + service.Port + "/packages/");
                files.Start();
                new Thread(() => Serve(files, packageFolder)) { IsBackground = true }.Start();
                host.AddServiceEndpoint(typeof(IGeneralWCFService), new WS2007HttpBinding(SecurityMode.None), service);
                host.Open();
                Console.WriteLine("The service is ready.");
                Console.ReadLine();
                files.Close();
            }
        }

        /// <summary>
        /// Serves the package folder's files: GET sends one, or the range of it asked for; HEAD
        /// answers whether it is there, with no length, unlike a plain file server: the client wants
        /// twice a known length free on disk and reads the free space through WMI, which Mono lacks
        /// (it reads 0), so under Mono it cancels every package whose length it is given. (Chunked:
        /// left alone, the listener would send a length of 0.)
        /// </summary>
        private static void Serve(HttpListener listener, string folder)
        {
            try
            {
                while (true)
                {
                    var context = listener.GetContext();
                    var file = folder == null ? null : Path.Combine(folder, Path.GetFileName(Uri.UnescapeDataString(context.Request.Url.AbsolutePath)));
                    using (var response = context.Response)
                    {
                        if (file == null || !File.Exists(file))
                        {
                            response.StatusCode = 404;
                        }
                        else if (context.Request.HttpMethod == "GET")
                        {
                            var content = File.ReadAllBytes(file);
                            long first = 0, last = content.Length - 1;
                            var range = context.Request.Headers["Range"];
                            if (range != null && range.StartsWith("bytes=", StringComparison.Ordinal))
                            {
                                var bounds = range.Substring(6).Split('-');
                                first = long.Parse(bounds[0]);
                                last = bounds[1].Length > 0 ? Math.Min(long.Parse(bounds[1]), last) : last;
                                response.StatusCode = 206;
                                response.AddHeader("Content-Range", "bytes " + first + "-" + last + "/" + content.Length);
                            }
                            response.ContentLength64 = last - first + 1;
                            response.OutputStream.Write(content, (int)first, (int)(last - first + 1));
                        }
                        else
                        {
                            response.SendChunked = true;
                        }
                        Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + ": " + response.StatusCode);
                    }
                }
            }
            catch (Exception)
            {
                // The listener was closed.
            }
        }
    }
}
