// The management server's CommonEnums, as its data contracts name them. Members and numbers are
// those of the client service's enums (enumSubClientType, enumJobStatus, enumJobExecutionStatus,
// enumPayloadStatus), which the client casts to and from these. Of the package status only _eNone
// is known.
namespace LANTARIAReadinessCheck.LantariaCoreWebService {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CommonEnums.enumSubClientType", Namespace="http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
    public enum CommonEnumsenumSubClientType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eNone = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eGeneral = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eRTLoaderStd = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eRTLoaderSpl = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eMVCI = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _ePegisysPCScan = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eDMPackAgent = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eDMConfigApp = 7,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CommonEnums.enumJobStatus", Namespace="http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
    public enum CommonEnumsenumJobStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eReadyForDownload = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eDownloading = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eDownloadComplete = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eDownloadError = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eDownloadCancel = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eDownloadCancelSuccess = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eDownloadCancelFailed = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eNone = 8,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CommonEnums.enumJobExecuteStatus", Namespace="http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
    public enum CommonEnumsenumJobExecuteStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eNone = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eUnPackSuccess = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eUnPackFailed = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _ePackSuccess = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _ePackFailed = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eExecuteStarted = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eExecuteSuccess = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eExecuteFailed = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eUploadStarted = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eUploadSuccess = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eUploadFailed = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eInstallerSuccess = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eInstallerFailure = 13,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CommonEnums.enumPackageStatus", Namespace="http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
    public enum CommonEnumsenumPackageStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eNone = 0,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CommonEnums.enumPayloadStatus", Namespace="http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
    public enum CommonEnumsenumPayloadStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eNoStatus = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eScheduled = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eExecuting = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eSuccess = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eFailed = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eCancelled = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eNone = 7,
    }
}
