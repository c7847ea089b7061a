namespace NextGenDMClientWebSvc
{
    /// <summary>
    /// Empty placeholder type with no members; it holds no enum values and only has a default
    /// constructor.
    /// </summary>
    public class CommonEnums
    {
        public CommonEnums()
        {
        }
    }
}

namespace NextGenDMClientWebSvc
{
    // The local service's enums. WCF sends them by name under the data-contract namespace of this
    // CLR namespace, which is what the package agent's client (009) expects. Members that the
    // server enums (CommonEnumsenum*) also hold have the same numbers, as the casts between them
    // need; the negative ones mark a value read back from the job file that is not valid, and no
    // server or client knows them.
    public enum enumSubClientType
    {
        _eInvalidSrc = -1,
        _eNone = 0,
        _eGeneral = 1,
        _eRTLoaderStd = 2,
        _eRTLoaderSpl = 3,
        _eMVCI = 4,
        _ePegisysPCScan = 5,
        _eDMPackAgent = 6,
        _eDMConfigApp = 7,
    }

    public enum enumSubClientCmds
    {
        _eError = -2,
        _eNone = -1,
        _eUnPack = 1,
        _ePack = 2,
        _eExecute = 3,
        _eUploadPackage = 4,
        _eUploadLog = 5,
        _eUploadInventoryData = 6,
    }

    public enum enumJobStatus
    {
        _eReadyForDownload = 1,
        _eDownloading = 2,
        _eDownloadComplete = 3,
        _eDownloadError = 4,
        _eDownloadCancel = 5,
        _eDownloadCancelSuccess = 6,
        _eDownloadCancelFailed = 7,
        _eNone = 8,
    }

    public enum enumPayloadStatus
    {
        _eInvalidStatus = -1,
        _eNoStatus = 1,
        _eScheduled = 2,
        _eExecuting = 3,
        _eSuccess = 4,
        _eFailed = 5,
        _eCancelled = 6,
        _eNone = 7,
    }

    public enum enumJobExecutionStatus
    {
        _ePending = -1,
        _eNone = 1,
        _eUnPackSuccess = 2,
        _eUnPackFailed = 3,
        _ePackSuccess = 4,
        _ePackFailed = 5,
        _eExecuteStarted = 6,
        _eExecuteSuccess = 7,
        _eExecuteFailed = 8,
        _eUploadStarted = 9,
        _eUploadSuccess = 10,
        _eUploadFailed = 11,
        _eInstallerSuccess = 12,
        _eInstallerFailure = 13,
    }

    public enum enumJobLocalClientStatus
    {
        _eNoUpdate = 1,
        _eUpdate_AvailOnServer = 2,
        _eDownloadingUpdate = 3,
        _eUpdate_AvailLocal = 4,
        _eUpdate_Disabled = 5,
        _eSoftwareVersion_Error = 6,
        _eClient_UpdatedSuccess = 7,
        _eClient_UpdatedFailed = 8,
        _eDownloadError = 9,
        _eSoftwareVersion_ResetSuccess = 10,
        _eSoftwareVersion_ResetFailed = 11,
    }

    /// <summary>
    /// How a package is transferred: BITS, the web download, or the management service's chunks.
    /// </summary>
    public enum DownloadType
    {
        BITS,
        Web,
        LANTARIAService
    }
}
