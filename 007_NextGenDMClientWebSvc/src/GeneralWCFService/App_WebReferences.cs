#pragma warning disable 1591
using LANTARIAReadinessCheck.LantariaCoreWebService;

namespace NextGenDMClientWebSvc.GeneralWCFService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://webservice.example/", ConfigurationName="GeneralWCFService.IGeneralWCFService")]
    public interface IGeneralWCFService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/RegisterToGetNodeID2", ReplyAction="http://webservice.example/IGeneralWCFService/RegisterToGetNodeID2Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValidationFault), Action="http://webservice.example/IGeneralWCFService/RegisterToGetNodeID2ValidationFaultFault", Name="ValidationFault", Namespace="http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
        ServerMgrUpdate RegisterToGetNodeID2(UpdateMachine _userStationObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/AreYouThere2", ReplyAction="http://webservice.example/IGeneralWCFService/AreYouThere2Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValidationFault), Action="http://webservice.example/IGeneralWCFService/AreYouThere2ValidationFaultFault", Name="ValidationFault", Namespace="http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
        Results AreYouThere2(UpdateMachine _genUpdateObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/GetFileSize2", ReplyAction="http://webservice.example/IGeneralWCFService/GetFileSize2Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValidationFault), Action="http://webservice.example/IGeneralWCFService/GetFileSize2ValidationFaultFault", Name="ValidationFault", Namespace="http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
        long GetFileSize2(UpdateJob _genUpdateObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/CheckFileHash", ReplyAction="http://webservice.example/IGeneralWCFService/CheckFileHashResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValidationFault), Action="http://webservice.example/IGeneralWCFService/CheckFileHashValidationFaultFault", Name="ValidationFault", Namespace="http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
        string CheckFileHash(GeneralUpdateClass _genUpdateObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/CheckFileHash2", ReplyAction="http://webservice.example/IGeneralWCFService/CheckFileHash2Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValidationFault), Action="http://webservice.example/IGeneralWCFService/CheckFileHash2ValidationFaultFault", Name="ValidationFault", Namespace="http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
        string CheckFileHash2(UpdateJob _genUpdateObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/TestConnection", ReplyAction="http://webservice.example/IGeneralWCFService/TestConnectionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValidationFault), Action="http://webservice.example/IGeneralWCFService/TestConnectionValidationFaultFault", Name="ValidationFault", Namespace="http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
        bool TestConnection(CommonEnumsenumSubClientType _eClientType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/TestDownloadConnection", ReplyAction="http://webservice.example/IGeneralWCFService/TestDownloadConnectionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValidationFault), Action="http://webservice.example/IGeneralWCFService/TestDownloadConnectionValidationFaultFault", Name="ValidationFault", Namespace="http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
        GeneralUpdateResponse TestDownloadConnection(GeneralUpdateClass _genUpdateObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/ResetOEAssetVersion", ReplyAction="http://webservice.example/IGeneralWCFService/ResetOEAssetVersionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValidationFault), Action="http://webservice.example/IGeneralWCFService/ResetOEAssetVersionValidationFaultFault", Name="ValidationFault", Namespace="http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
        void ResetOEAssetVersion(System.Guid oeAssetGUID, SubscribedClientRequest newVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/JobInformation", ReplyAction="http://webservice.example/IGeneralWCFService/JobInformationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValidationFault), Action="http://webservice.example/IGeneralWCFService/JobInformationValidationFaultFault", Name="ValidationFault", Namespace="http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
        System.Collections.Generic.List<GeneralUpdateResponse> JobInformation(UpdateJob _genUpdateReq, SubscribedClientRequest _subClientReq);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/GetProgramItemInfo", ReplyAction="http://webservice.example/IGeneralWCFService/GetProgramItemInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValidationFault), Action="http://webservice.example/IGeneralWCFService/GetProgramItemInfoValidationFaultFault", Name="ValidationFault", Namespace="http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
        string GetProgramItemInfo(System.Guid OEProgramGuid, string Name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/AnyUpdateAvailable3", ReplyAction="http://webservice.example/IGeneralWCFService/AnyUpdateAvailable3Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValidationFault), Action="http://webservice.example/IGeneralWCFService/AnyUpdateAvailable3ValidationFaultFault", Name="ValidationFault", Namespace="http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
        GeneralUpdateResponse2 AnyUpdateAvailable3(UpdateJob genUpdateReq);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/CheckInAnyUpdateAvailable2", ReplyAction="http://webservice.example/IGeneralWCFService/CheckInAnyUpdateAvailable2Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValidationFault), Action="http://webservice.example/IGeneralWCFService/CheckInAnyUpdateAvailable2ValidationFaultFault", Name="ValidationFault", Namespace="http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
        GeneralUpdateResponse2 CheckInAnyUpdateAvailable2(UpdateMachine genUpdateObj, UpdateJob genUpdateReq);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/ClientStatusUpdate2", ReplyAction="http://webservice.example/IGeneralWCFService/ClientStatusUpdate2Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValidationFault), Action="http://webservice.example/IGeneralWCFService/ClientStatusUpdate2ValidationFaultFault", Name="ValidationFault", Namespace="http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
        Results ClientStatusUpdate2(UpdateJob _genUpdateObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/GetAvailableUpdate3", ReplyAction="http://webservice.example/IGeneralWCFService/GetAvailableUpdate3Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValidationFault), Action="http://webservice.example/IGeneralWCFService/GetAvailableUpdate3ValidationFaultFault", Name="ValidationFault", Namespace="http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
        GeneralUpdateResponse2 GetAvailableUpdate3(UpdateJob genUpdateReq, SubscribedClientRequest subClientReq);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/CheckInGetAvailableUpdate2", ReplyAction="http://webservice.example/IGeneralWCFService/CheckInGetAvailableUpdate2Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValidationFault), Action="http://webservice.example/IGeneralWCFService/CheckInGetAvailableUpdate2ValidationFaultFault", Name="ValidationFault", Namespace="http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
        GeneralUpdateResponse2 CheckInGetAvailableUpdate2(UpdateMachine genUpdateObj, UpdateJob genUpdateReq, SubscribedClientRequest subClientReq);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/UpdateNodeInventory", ReplyAction="http://webservice.example/IGeneralWCFService/UpdateNodeInventoryResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValidationFault), Action="http://webservice.example/IGeneralWCFService/UpdateNodeInventoryValidationFaultFault", Name="ValidationFault", Namespace="http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
        Results UpdateNodeInventory(UpdateInventoryRequest _genUpdateObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/GetMaxRequestLength", ReplyAction="http://webservice.example/IGeneralWCFService/GetMaxRequestLengthResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValidationFault), Action="http://webservice.example/IGeneralWCFService/GetMaxRequestLengthValidationFaultFault", Name="ValidationFault", Namespace="http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
        long GetMaxRequestLength();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/DownloadChunk2", ReplyAction="http://webservice.example/IGeneralWCFService/DownloadChunk2Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValidationFault), Action="http://webservice.example/IGeneralWCFService/DownloadChunk2ValidationFaultFault", Name="ValidationFault", Namespace="http://www.microsoft.com/practices/EnterpriseLibrary/2007/01/wcf/validation")]
        byte[] DownloadChunk2(UpdateJob _genUpdateObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/GetAvailableUpdate2", ReplyAction="http://webservice.example/IGeneralWCFService/GetAvailableUpdate2Response")]
        GeneralUpdateResponse GetAvailableUpdate2(UpdateJob _genUpdateReq, SubscribedClientRequest _subClientReq);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/CheckInGetAvailableUpdate", ReplyAction="http://webservice.example/IGeneralWCFService/CheckInGetAvailableUpdateResponse")]
        GeneralUpdateResponse CheckInGetAvailableUpdate(UpdateMachine genUpdateObj, UpdateJob genUpdateReq, SubscribedClientRequest subClientReq);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/DownloadChunk", ReplyAction="http://webservice.example/IGeneralWCFService/DownloadChunkResponse")]
        byte[] DownloadChunk(GeneralUpdateClass _genUpdateObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/GetFileSize", ReplyAction="http://webservice.example/IGeneralWCFService/GetFileSizeResponse")]
        long GetFileSize(GeneralUpdateClass _genUpdateObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/ClientStatusUpdate", ReplyAction="http://webservice.example/IGeneralWCFService/ClientStatusUpdateResponse")]
        Results ClientStatusUpdate(GeneralUpdateClass _genUpdateObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/CheckInAnyUpdateAvailable", ReplyAction="http://webservice.example/IGeneralWCFService/CheckInAnyUpdateAvailableResponse")]
        GeneralUpdateResponse CheckInAnyUpdateAvailable(UpdateMachine genUpdateObj, UpdateJob genUpdateReq);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/AnyUpdateAvailable", ReplyAction="http://webservice.example/IGeneralWCFService/AnyUpdateAvailableResponse")]
        GeneralUpdateResponse AnyUpdateAvailable(GeneralUpdateRequest _genUpdateReq);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/AreYouThere", ReplyAction="http://webservice.example/IGeneralWCFService/AreYouThereResponse")]
        Results AreYouThere(GeneralUpdateClass _genUpdateObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/RegisterToGetNodeID", ReplyAction="http://webservice.example/IGeneralWCFService/RegisterToGetNodeIDResponse")]
        ServerMgrUpdate RegisterToGetNodeID(GeneralUpdateClass _userStationObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/AnyUpdateAvailable2", ReplyAction="http://webservice.example/IGeneralWCFService/AnyUpdateAvailable2Response")]
        GeneralUpdateResponse AnyUpdateAvailable2(UpdateJob _genUpdateReq);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/GetAvailableUpdate", ReplyAction="http://webservice.example/IGeneralWCFService/GetAvailableUpdateResponse")]
        GeneralUpdateResponse GetAvailableUpdate(GeneralUpdateRequest _genUpdateReq, SubscribedClientRequest _subClientReq);
    }
}

namespace WUApiLib {
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("8F45ABF1-F9AE-4B95-A933-F0F66E5056EA")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface IUpdateSearcher {
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743819)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IUpdateHistoryEntryCollection QueryHistory([System.Runtime.InteropServices.InAttribute()] int startIndex, [System.Runtime.InteropServices.InAttribute()] int Count);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743822)]
        int GetTotalHistoryCount();
    }

    /// <remarks/>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("b596cc9f-56e5-419e-a622-e01bb457431e", "WUApiLib.OperationResultCode")]
    public enum OperationResultCode {
        
        /// <remarks/>
        orcNotStarted = 0,

        /// <remarks/>
        orcInProgress = 1,

        /// <remarks/>
        orcSucceeded = 2,

        /// <remarks/>
        orcSucceededWithErrors = 3,

        /// <remarks/>
        orcFailed = 4,

        /// <remarks/>
        orcAborted = 5,
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("A7F04F3C-A290-435B-AADF-A116C3357A5C")]
    [System.Reflection.DefaultMemberAttribute("Item")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface IUpdateHistoryEntryCollection : System.Collections.IEnumerable {
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, " +
            "CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50" +
            "a3a")]
        new System.Collections.IEnumerator GetEnumerator();
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("BE56A644-AF0E-4E0E-A311-C1D8E695CBFF")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface IUpdateHistoryEntry {
        
        [System.Runtime.InteropServices.DispIdAttribute(1610743810)]
        OperationResultCode ResultCode {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(1610743810)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(1610743812)]
        System.DateTime Date {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(1610743812)]
            get;
        }
    }
}
