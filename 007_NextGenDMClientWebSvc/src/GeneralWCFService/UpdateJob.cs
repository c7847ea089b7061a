using System;
using System.Runtime.Serialization;
using LANTARIAReadinessCheck.LantariaCoreWebService;

namespace NextGenDMClientWebSvc.GeneralWCFService
{
    /// <summary>
    /// One job as the client reports it to the management server, and asks for its file or chunks
    /// with. The statuses are the server's enums; the job and execute statuses have no member for
    /// 0, so a job sent must have them set (InitializeJob does).
    /// </summary>
    [DataContract(Name = "UpdateJob", Namespace = "http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
    public class UpdateJob
    {
        [DataMember] public long JobID { get; set; }
        [DataMember] public string NodeID { get; set; }
        [DataMember] public string MgmtUnitID { get; set; }
        [DataMember] public CommonEnumsenumJobStatus ClientStatus { get; set; }
        [DataMember] public CommonEnumsenumJobStatus ServerStatus { get; set; }
        [DataMember] public CommonEnumsenumJobStatus JobStatus { get; set; }
        [DataMember] public CommonEnumsenumJobExecuteStatus ExecutionStatus { get; set; }
        [DataMember] public CommonEnumsenumPackageStatus PackageStatus { get; set; }
        [DataMember] public CommonEnumsenumPayloadStatus PayLoadStatus { get; set; }
        [DataMember] public Guid? OEAssetIdentifire { get; set; }
        [DataMember] public string URLFileName { get; set; }
        [DataMember] public string EventMessage { get; set; }
        [DataMember] public int PercentDownloaded { get; set; }
        /// <summary>The job's log, zlib-compressed, or a chunk of the file.</summary>
        [DataMember] public byte[] Data { get; set; }
        [DataMember] public long Offset { get; set; }
        [DataMember] public int BufferSize { get; set; }
    }

    /// <summary>
    /// One rule that a request broke, as the server's validation fault lists it.
    /// </summary>
    [DataContract(Name = "ValidationDetail", Namespace = "http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
    public class ValidationDetail
    {
        [DataMember] public string Key { get; set; }
        [DataMember] public string Message { get; set; }
        [DataMember] public string Tag { get; set; }
    }
}
