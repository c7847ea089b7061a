namespace LANTARIAReadinessCheck.LantariaCoreWebService {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateMachine", Namespace="http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
    public class UpdateMachine : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DeviceTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DomainNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DotNetVersionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string IPAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string InstalledPathField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MACAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MachineNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool MachineOnLineField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MgmtUnitIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NodeIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.Guid> OEAssetIdentifireField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string OSLocalizationField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string OSTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string OSVersionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SoftwareVersionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UserNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool WMIAvailableField;
        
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
        public string DeviceType {
            get {
                return this.DeviceTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.DeviceTypeField, value) != true)) {
                    this.DeviceTypeField = value;
                    this.RaisePropertyChanged("DeviceType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DomainName {
            get {
                return this.DomainNameField;
            }
            set {
                if ((object.ReferenceEquals(this.DomainNameField, value) != true)) {
                    this.DomainNameField = value;
                    this.RaisePropertyChanged("DomainName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DotNetVersion {
            get {
                return this.DotNetVersionField;
            }
            set {
                if ((object.ReferenceEquals(this.DotNetVersionField, value) != true)) {
                    this.DotNetVersionField = value;
                    this.RaisePropertyChanged("DotNetVersion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IPAddress {
            get {
                return this.IPAddressField;
            }
            set {
                if ((object.ReferenceEquals(this.IPAddressField, value) != true)) {
                    this.IPAddressField = value;
                    this.RaisePropertyChanged("IPAddress");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string InstalledPath {
            get {
                return this.InstalledPathField;
            }
            set {
                if ((object.ReferenceEquals(this.InstalledPathField, value) != true)) {
                    this.InstalledPathField = value;
                    this.RaisePropertyChanged("InstalledPath");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MACAddress {
            get {
                return this.MACAddressField;
            }
            set {
                if ((object.ReferenceEquals(this.MACAddressField, value) != true)) {
                    this.MACAddressField = value;
                    this.RaisePropertyChanged("MACAddress");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MachineName {
            get {
                return this.MachineNameField;
            }
            set {
                if ((object.ReferenceEquals(this.MachineNameField, value) != true)) {
                    this.MachineNameField = value;
                    this.RaisePropertyChanged("MachineName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool MachineOnLine {
            get {
                return this.MachineOnLineField;
            }
            set {
                if ((this.MachineOnLineField.Equals(value) != true)) {
                    this.MachineOnLineField = value;
                    this.RaisePropertyChanged("MachineOnLine");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MgmtUnitID {
            get {
                return this.MgmtUnitIDField;
            }
            set {
                if ((object.ReferenceEquals(this.MgmtUnitIDField, value) != true)) {
                    this.MgmtUnitIDField = value;
                    this.RaisePropertyChanged("MgmtUnitID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string NodeID {
            get {
                return this.NodeIDField;
            }
            set {
                if ((object.ReferenceEquals(this.NodeIDField, value) != true)) {
                    this.NodeIDField = value;
                    this.RaisePropertyChanged("NodeID");
                }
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
        public string OSLocalization {
            get {
                return this.OSLocalizationField;
            }
            set {
                if ((object.ReferenceEquals(this.OSLocalizationField, value) != true)) {
                    this.OSLocalizationField = value;
                    this.RaisePropertyChanged("OSLocalization");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OSType {
            get {
                return this.OSTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.OSTypeField, value) != true)) {
                    this.OSTypeField = value;
                    this.RaisePropertyChanged("OSType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OSVersion {
            get {
                return this.OSVersionField;
            }
            set {
                if ((object.ReferenceEquals(this.OSVersionField, value) != true)) {
                    this.OSVersionField = value;
                    this.RaisePropertyChanged("OSVersion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SoftwareVersion {
            get {
                return this.SoftwareVersionField;
            }
            set {
                if ((object.ReferenceEquals(this.SoftwareVersionField, value) != true)) {
                    this.SoftwareVersionField = value;
                    this.RaisePropertyChanged("SoftwareVersion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UserName {
            get {
                return this.UserNameField;
            }
            set {
                if ((object.ReferenceEquals(this.UserNameField, value) != true)) {
                    this.UserNameField = value;
                    this.RaisePropertyChanged("UserName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool WMIAvailable {
            get {
                return this.WMIAvailableField;
            }
            set {
                if ((this.WMIAvailableField.Equals(value) != true)) {
                    this.WMIAvailableField = value;
                    this.RaisePropertyChanged("WMIAvailable");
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerMgrUpdate", Namespace="http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
    public class ServerMgrUpdate : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.Guid> OEAssetIdentifireField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _NodeIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _StatusField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _URLDistServerNameField;
        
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
        public string _URLDistServerName {
            get {
                return this._URLDistServerNameField;
            }
            set {
                if ((object.ReferenceEquals(this._URLDistServerNameField, value) != true)) {
                    this._URLDistServerNameField = value;
                    this.RaisePropertyChanged("_URLDistServerName");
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Results", Namespace="http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GeneralUpdateResponse))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GeneralUpdateResponse2))]
    public class Results : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<string> _MessagesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _PkIdentifierField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int _RowCountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool _SuccessField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private CommonEnumsenumJobStatus _eJobClientStatusField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private CommonEnumsenumJobExecuteStatus _eJobExecStatusField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private CommonEnumsenumJobStatus _eJobServerStatusField;
        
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
        public System.Collections.Generic.List<string> _Messages {
            get {
                return this._MessagesField;
            }
            set {
                if ((object.ReferenceEquals(this._MessagesField, value) != true)) {
                    this._MessagesField = value;
                    this.RaisePropertyChanged("_Messages");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _PkIdentifier {
            get {
                return this._PkIdentifierField;
            }
            set {
                if ((this._PkIdentifierField.Equals(value) != true)) {
                    this._PkIdentifierField = value;
                    this.RaisePropertyChanged("_PkIdentifier");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int _RowCount {
            get {
                return this._RowCountField;
            }
            set {
                if ((this._RowCountField.Equals(value) != true)) {
                    this._RowCountField = value;
                    this.RaisePropertyChanged("_RowCount");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool _Success {
            get {
                return this._SuccessField;
            }
            set {
                if ((this._SuccessField.Equals(value) != true)) {
                    this._SuccessField = value;
                    this.RaisePropertyChanged("_Success");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public CommonEnumsenumJobStatus _eJobClientStatus {
            get {
                return this._eJobClientStatusField;
            }
            set {
                if ((this._eJobClientStatusField.Equals(value) != true)) {
                    this._eJobClientStatusField = value;
                    this.RaisePropertyChanged("_eJobClientStatus");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public CommonEnumsenumJobExecuteStatus _eJobExecStatus {
            get {
                return this._eJobExecStatusField;
            }
            set {
                if ((this._eJobExecStatusField.Equals(value) != true)) {
                    this._eJobExecStatusField = value;
                    this.RaisePropertyChanged("_eJobExecStatus");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public CommonEnumsenumJobStatus _eJobServerStatus {
            get {
                return this._eJobServerStatusField;
            }
            set {
                if ((this._eJobServerStatusField.Equals(value) != true)) {
                    this._eJobServerStatusField = value;
                    this.RaisePropertyChanged("_eJobServerStatus");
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GeneralUpdateResponse", Namespace="http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
    public class GeneralUpdateResponse : Results {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private GeneralUpdateClass _genUpdateObjField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public GeneralUpdateClass _genUpdateObj {
            get {
                return this._genUpdateObjField;
            }
            set {
                if ((object.ReferenceEquals(this._genUpdateObjField, value) != true)) {
                    this._genUpdateObjField = value;
                    this.RaisePropertyChanged("_genUpdateObj");
                }
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GeneralUpdateResponse2", Namespace="http://schemas.datacontract.org/2004/07/XTendNextGenWebSvc")]
    public class GeneralUpdateResponse2 : Results {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private GeneralUpdateClass2 _genUpdateObjField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public GeneralUpdateClass2 _genUpdateObj {
            get {
                return this._genUpdateObjField;
            }
            set {
                if ((object.ReferenceEquals(this._genUpdateObjField, value) != true)) {
                    this._genUpdateObjField = value;
                    this.RaisePropertyChanged("_genUpdateObj");
                }
            }
        }
    }
}
