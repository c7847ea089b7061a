using LANTARIAReadinessCheck.LantariaCoreWebService;
namespace NextGenDMClientWebSvc.GeneralWCFService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SubscribedClientRequest", Namespace="http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
    [System.SerializableAttribute()]
    public class SubscribedClientRequest : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _ArtifactIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _PIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _ProfileNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _SessionIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _SoftwareVersionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private CommonEnumsenumSubClientType _eSubClientTypeField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _ArtifactID {
            get {
                return this._ArtifactIDField;
            }
            set {
                if ((object.ReferenceEquals(this._ArtifactIDField, value) != true)) {
                    this._ArtifactIDField = value;
                    this.RaisePropertyChanged("_ArtifactID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _PID {
            get {
                return this._PIDField;
            }
            set {
                if ((object.ReferenceEquals(this._PIDField, value) != true)) {
                    this._PIDField = value;
                    this.RaisePropertyChanged("_PID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _ProfileName {
            get {
                return this._ProfileNameField;
            }
            set {
                if ((object.ReferenceEquals(this._ProfileNameField, value) != true)) {
                    this._ProfileNameField = value;
                    this.RaisePropertyChanged("_ProfileName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _SessionID {
            get {
                return this._SessionIDField;
            }
            set {
                if ((object.ReferenceEquals(this._SessionIDField, value) != true)) {
                    this._SessionIDField = value;
                    this.RaisePropertyChanged("_SessionID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _SoftwareVersion {
            get {
                return this._SoftwareVersionField;
            }
            set {
                if ((object.ReferenceEquals(this._SoftwareVersionField, value) != true)) {
                    this._SoftwareVersionField = value;
                    this.RaisePropertyChanged("_SoftwareVersion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public CommonEnumsenumSubClientType _eSubClientType {
            get {
                return this._eSubClientTypeField;
            }
            set {
                if ((this._eSubClientTypeField.Equals(value) != true)) {
                    this._eSubClientTypeField = value;
                    this.RaisePropertyChanged("_eSubClientType");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateInventoryRequest", Namespace="http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
    [System.SerializableAttribute()]
    public class UpdateInventoryRequest : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.Guid> OEAssetIdentifireField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte[] _encodedDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte[] _encodedOEProgramDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _mgmtUnitIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _nodeIDField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.Guid> OEAssetIdentifire {
            get {
                return this.OEAssetIdentifireField;
            }
            set {
                if ((this.OEAssetIdentifireField.Equals(value) != true)) {
                    this.OEAssetIdentifireField = value;
                    this.RaisePropertyChanged("OEAssetIdentifire");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] _encodedData {
            get {
                return this._encodedDataField;
            }
            set {
                if ((object.ReferenceEquals(this._encodedDataField, value) != true)) {
                    this._encodedDataField = value;
                    this.RaisePropertyChanged("_encodedData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] _encodedOEProgramData {
            get {
                return this._encodedOEProgramDataField;
            }
            set {
                if ((object.ReferenceEquals(this._encodedOEProgramDataField, value) != true)) {
                    this._encodedOEProgramDataField = value;
                    this.RaisePropertyChanged("_encodedOEProgramData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _mgmtUnitID {
            get {
                return this._mgmtUnitIDField;
            }
            set {
                if ((object.ReferenceEquals(this._mgmtUnitIDField, value) != true)) {
                    this._mgmtUnitIDField = value;
                    this.RaisePropertyChanged("_mgmtUnitID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _nodeID {
            get {
                return this._nodeIDField;
            }
            set {
                if ((object.ReferenceEquals(this._nodeIDField, value) != true)) {
                    this._nodeIDField = value;
                    this.RaisePropertyChanged("_nodeID");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GeneralUpdateRequest", Namespace="http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
    [System.SerializableAttribute()]
    public class GeneralUpdateRequest : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _IsPackagesPublishedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _JobIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _JobStatusField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _MgmtUnitIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _MgmtUnitNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _NodeIDField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _IsPackagesPublished {
            get {
                return this._IsPackagesPublishedField;
            }
            set {
                if ((this._IsPackagesPublishedField.Equals(value) != true)) {
                    this._IsPackagesPublishedField = value;
                    this.RaisePropertyChanged("_IsPackagesPublished");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _JobID {
            get {
                return this._JobIDField;
            }
            set {
                if ((object.ReferenceEquals(this._JobIDField, value) != true)) {
                    this._JobIDField = value;
                    this.RaisePropertyChanged("_JobID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _JobStatus {
            get {
                return this._JobStatusField;
            }
            set {
                if ((this._JobStatusField.Equals(value) != true)) {
                    this._JobStatusField = value;
                    this.RaisePropertyChanged("_JobStatus");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _MgmtUnitID {
            get {
                return this._MgmtUnitIDField;
            }
            set {
                if ((object.ReferenceEquals(this._MgmtUnitIDField, value) != true)) {
                    this._MgmtUnitIDField = value;
                    this.RaisePropertyChanged("_MgmtUnitID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _MgmtUnitName {
            get {
                return this._MgmtUnitNameField;
            }
            set {
                if ((object.ReferenceEquals(this._MgmtUnitNameField, value) != true)) {
                    this._MgmtUnitNameField = value;
                    this.RaisePropertyChanged("_MgmtUnitName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _NodeID {
            get {
                return this._NodeIDField;
            }
            set {
                if ((object.ReferenceEquals(this._NodeIDField, value) != true)) {
                    this._NodeIDField = value;
                    this.RaisePropertyChanged("_NodeID");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
}

namespace NextGenDMClientWebSvc.GeneralWCFService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GeneralWCFServiceClient : System.ServiceModel.ClientBase<IGeneralWCFService>, IGeneralWCFService {
        
        public GeneralWCFServiceClient() {
        }
        
        public GeneralWCFServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public GeneralWCFServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public GeneralWCFServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public GeneralWCFServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public ServerMgrUpdate RegisterToGetNodeID2(UpdateMachine _userStationObj) {
            return base.Channel.RegisterToGetNodeID2(_userStationObj);
        }
        
        public Results AreYouThere2(UpdateMachine _genUpdateObj) {
            return base.Channel.AreYouThere2(_genUpdateObj);
        }
        
        public long GetFileSize2(UpdateJob _genUpdateObj) {
            return base.Channel.GetFileSize2(_genUpdateObj);
        }
        
        public string CheckFileHash(GeneralUpdateClass _genUpdateObj) {
            return base.Channel.CheckFileHash(_genUpdateObj);
        }
        
        public string CheckFileHash2(UpdateJob _genUpdateObj) {
            return base.Channel.CheckFileHash2(_genUpdateObj);
        }
        
        public bool TestConnection(CommonEnumsenumSubClientType _eClientType) {
            return base.Channel.TestConnection(_eClientType);
        }
        
        public GeneralUpdateResponse TestDownloadConnection(GeneralUpdateClass _genUpdateObj) {
            return base.Channel.TestDownloadConnection(_genUpdateObj);
        }
        
        public void ResetOEAssetVersion(System.Guid oeAssetGUID, SubscribedClientRequest newVersion) {
            base.Channel.ResetOEAssetVersion(oeAssetGUID, newVersion);
        }
        
        public System.Collections.Generic.List<GeneralUpdateResponse> JobInformation(UpdateJob _genUpdateReq, SubscribedClientRequest _subClientReq) {
            return base.Channel.JobInformation(_genUpdateReq, _subClientReq);
        }
        
        public string GetProgramItemInfo(System.Guid OEProgramGuid, string Name) {
            return base.Channel.GetProgramItemInfo(OEProgramGuid, Name);
        }
        
        public GeneralUpdateResponse2 AnyUpdateAvailable3(UpdateJob genUpdateReq) {
            return base.Channel.AnyUpdateAvailable3(genUpdateReq);
        }
        
        public GeneralUpdateResponse2 CheckInAnyUpdateAvailable2(UpdateMachine genUpdateObj, UpdateJob genUpdateReq) {
            return base.Channel.CheckInAnyUpdateAvailable2(genUpdateObj, genUpdateReq);
        }
        
        public Results ClientStatusUpdate2(UpdateJob _genUpdateObj) {
            return base.Channel.ClientStatusUpdate2(_genUpdateObj);
        }
        
        public GeneralUpdateResponse2 GetAvailableUpdate3(UpdateJob genUpdateReq, SubscribedClientRequest subClientReq) {
            return base.Channel.GetAvailableUpdate3(genUpdateReq, subClientReq);
        }
        
        public GeneralUpdateResponse2 CheckInGetAvailableUpdate2(UpdateMachine genUpdateObj, UpdateJob genUpdateReq, SubscribedClientRequest subClientReq) {
            return base.Channel.CheckInGetAvailableUpdate2(genUpdateObj, genUpdateReq, subClientReq);
        }
        
        public Results UpdateNodeInventory(UpdateInventoryRequest _genUpdateObj) {
            return base.Channel.UpdateNodeInventory(_genUpdateObj);
        }
        
        public long GetMaxRequestLength() {
            return base.Channel.GetMaxRequestLength();
        }
        
        public byte[] DownloadChunk2(UpdateJob _genUpdateObj) {
            return base.Channel.DownloadChunk2(_genUpdateObj);
        }
        
        public GeneralUpdateResponse GetAvailableUpdate2(UpdateJob _genUpdateReq, SubscribedClientRequest _subClientReq) {
            return base.Channel.GetAvailableUpdate2(_genUpdateReq, _subClientReq);
        }
        
        public GeneralUpdateResponse CheckInGetAvailableUpdate(UpdateMachine genUpdateObj, UpdateJob genUpdateReq, SubscribedClientRequest subClientReq) {
            return base.Channel.CheckInGetAvailableUpdate(genUpdateObj, genUpdateReq, subClientReq);
        }
        
        public byte[] DownloadChunk(GeneralUpdateClass _genUpdateObj) {
            return base.Channel.DownloadChunk(_genUpdateObj);
        }
        
        public long GetFileSize(GeneralUpdateClass _genUpdateObj) {
            return base.Channel.GetFileSize(_genUpdateObj);
        }
        
        public Results ClientStatusUpdate(GeneralUpdateClass _genUpdateObj) {
            return base.Channel.ClientStatusUpdate(_genUpdateObj);
        }
        
        public GeneralUpdateResponse CheckInAnyUpdateAvailable(UpdateMachine genUpdateObj, UpdateJob genUpdateReq) {
            return base.Channel.CheckInAnyUpdateAvailable(genUpdateObj, genUpdateReq);
        }
        
        public GeneralUpdateResponse AnyUpdateAvailable(GeneralUpdateRequest _genUpdateReq) {
            return base.Channel.AnyUpdateAvailable(_genUpdateReq);
        }
        
        public Results AreYouThere(GeneralUpdateClass _genUpdateObj) {
            return base.Channel.AreYouThere(_genUpdateObj);
        }
        
        public ServerMgrUpdate RegisterToGetNodeID(GeneralUpdateClass _userStationObj) {
            return base.Channel.RegisterToGetNodeID(_userStationObj);
        }
        
        public GeneralUpdateResponse AnyUpdateAvailable2(UpdateJob _genUpdateReq) {
            return base.Channel.AnyUpdateAvailable2(_genUpdateReq);
        }
        
        public GeneralUpdateResponse GetAvailableUpdate(GeneralUpdateRequest _genUpdateReq, SubscribedClientRequest _subClientReq) {
            return base.Channel.GetAvailableUpdate(_genUpdateReq, _subClientReq);
        }
    }
}
