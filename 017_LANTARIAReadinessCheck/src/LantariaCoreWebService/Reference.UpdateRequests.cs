namespace LANTARIAReadinessCheck.LantariaCoreWebService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GeneralUpdateClass", Namespace="http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(LANTARIAReadinessCheck.LantariaCoreWebService.GeneralUpdateClass2))]
    public class GeneralUpdateClass : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.Guid> OEAssetIdentifireField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _BufferSizeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _ClientStatusField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _CopyToLocalFileStoreField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte[] _DataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _EventMessageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _ExecutionStatusField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _FileNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _IPAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long _JobIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _LocalFileNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _LocationField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _MachineNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _MachineOnlineField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _MgmtUnitIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _NodeIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _ONameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long _OffsetField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _PercentDownloadedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _ServerStatusField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _SoftwareVersionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _StatusField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _URLFileNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private LANTARIAReadinessCheck.LantariaCoreWebService.CommonEnumsenumPackageStatus _ePackageStatusField;
        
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
        public int _BufferSize {
            get {
                return this._BufferSizeField;
            }
            set {
                if ((this._BufferSizeField.Equals(value) != true)) {
                    this._BufferSizeField = value;
                    this.RaisePropertyChanged("_BufferSize");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _ClientStatus {
            get {
                return this._ClientStatusField;
            }
            set {
                if ((this._ClientStatusField.Equals(value) != true)) {
                    this._ClientStatusField = value;
                    this.RaisePropertyChanged("_ClientStatus");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _CopyToLocalFileStore {
            get {
                return this._CopyToLocalFileStoreField;
            }
            set {
                if ((this._CopyToLocalFileStoreField.Equals(value) != true)) {
                    this._CopyToLocalFileStoreField = value;
                    this.RaisePropertyChanged("_CopyToLocalFileStore");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] _Data {
            get {
                return this._DataField;
            }
            set {
                if ((object.ReferenceEquals(this._DataField, value) != true)) {
                    this._DataField = value;
                    this.RaisePropertyChanged("_Data");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _EventMessage {
            get {
                return this._EventMessageField;
            }
            set {
                if ((object.ReferenceEquals(this._EventMessageField, value) != true)) {
                    this._EventMessageField = value;
                    this.RaisePropertyChanged("_EventMessage");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _ExecutionStatus {
            get {
                return this._ExecutionStatusField;
            }
            set {
                if ((this._ExecutionStatusField.Equals(value) != true)) {
                    this._ExecutionStatusField = value;
                    this.RaisePropertyChanged("_ExecutionStatus");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _FileName {
            get {
                return this._FileNameField;
            }
            set {
                if ((object.ReferenceEquals(this._FileNameField, value) != true)) {
                    this._FileNameField = value;
                    this.RaisePropertyChanged("_FileName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _IPAddress {
            get {
                return this._IPAddressField;
            }
            set {
                if ((object.ReferenceEquals(this._IPAddressField, value) != true)) {
                    this._IPAddressField = value;
                    this.RaisePropertyChanged("_IPAddress");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long _JobID {
            get {
                return this._JobIDField;
            }
            set {
                if ((this._JobIDField.Equals(value) != true)) {
                    this._JobIDField = value;
                    this.RaisePropertyChanged("_JobID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _LocalFileName {
            get {
                return this._LocalFileNameField;
            }
            set {
                if ((object.ReferenceEquals(this._LocalFileNameField, value) != true)) {
                    this._LocalFileNameField = value;
                    this.RaisePropertyChanged("_LocalFileName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _Location {
            get {
                return this._LocationField;
            }
            set {
                if ((object.ReferenceEquals(this._LocationField, value) != true)) {
                    this._LocationField = value;
                    this.RaisePropertyChanged("_Location");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _MachineName {
            get {
                return this._MachineNameField;
            }
            set {
                if ((object.ReferenceEquals(this._MachineNameField, value) != true)) {
                    this._MachineNameField = value;
                    this.RaisePropertyChanged("_MachineName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _MachineOnline {
            get {
                return this._MachineOnlineField;
            }
            set {
                if ((this._MachineOnlineField.Equals(value) != true)) {
                    this._MachineOnlineField = value;
                    this.RaisePropertyChanged("_MachineOnline");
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _OName {
            get {
                return this._ONameField;
            }
            set {
                if ((object.ReferenceEquals(this._ONameField, value) != true)) {
                    this._ONameField = value;
                    this.RaisePropertyChanged("_OName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long _Offset {
            get {
                return this._OffsetField;
            }
            set {
                if ((this._OffsetField.Equals(value) != true)) {
                    this._OffsetField = value;
                    this.RaisePropertyChanged("_Offset");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _PercentDownloaded {
            get {
                return this._PercentDownloadedField;
            }
            set {
                if ((this._PercentDownloadedField.Equals(value) != true)) {
                    this._PercentDownloadedField = value;
                    this.RaisePropertyChanged("_PercentDownloaded");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _ServerStatus {
            get {
                return this._ServerStatusField;
            }
            set {
                if ((this._ServerStatusField.Equals(value) != true)) {
                    this._ServerStatusField = value;
                    this.RaisePropertyChanged("_ServerStatus");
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
        public bool _Status {
            get {
                return this._StatusField;
            }
            set {
                if ((this._StatusField.Equals(value) != true)) {
                    this._StatusField = value;
                    this.RaisePropertyChanged("_Status");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string _URLFileName {
            get {
                return this._URLFileNameField;
            }
            set {
                if ((object.ReferenceEquals(this._URLFileNameField, value) != true)) {
                    this._URLFileNameField = value;
                    this.RaisePropertyChanged("_URLFileName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LANTARIAReadinessCheck.LantariaCoreWebService.CommonEnumsenumPackageStatus _ePackageStatus {
            get {
                return this._ePackageStatusField;
            }
            set {
                if ((this._ePackageStatusField.Equals(value) != true)) {
                    this._ePackageStatusField = value;
                    this.RaisePropertyChanged("_ePackageStatus");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GeneralUpdateClass2", Namespace="http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
    public class GeneralUpdateClass2 : LANTARIAReadinessCheck.LantariaCoreWebService.GeneralUpdateClass {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string[] DownloadTargetsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] DownloadTargets {
            get {
                return this.DownloadTargetsField;
            }
            set {
                if ((object.ReferenceEquals(this.DownloadTargetsField, value) != true)) {
                    this.DownloadTargetsField = value;
                    this.RaisePropertyChanged("DownloadTargets");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SubscribedClientRequest", Namespace="http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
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
        private LANTARIAReadinessCheck.LantariaCoreWebService.CommonEnumsenumSubClientType _eSubClientTypeField;
        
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
        public LANTARIAReadinessCheck.LantariaCoreWebService.CommonEnumsenumSubClientType _eSubClientType {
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateInventoryRequest", Namespace="http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GeneralUpdateRequest", Namespace="http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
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
