#pragma warning disable 1591

namespace Rentadex.PackageAgent.NextGenDMClientService {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="NextGenDMClientService.IClientServiceSubscription")]
    public interface IClientServiceSubscription {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/helloWorld", ReplyAction="http://tempuri.org/IClientServiceSubscription/helloWorldResponse")]
        string helloWorld();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/helloWorld", ReplyAction="http://tempuri.org/IClientServiceSubscription/helloWorldResponse")]
        System.Threading.Tasks.Task<string> helloWorldAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/isUpdateAvailable", ReplyAction="http://tempuri.org/IClientServiceSubscription/isUpdateAvailableResponse")]
        Rentadex.PackageAgent.NextGenDMClientService.GeneralFileParams isUpdateAvailable(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/isUpdateAvailable", ReplyAction="http://tempuri.org/IClientServiceSubscription/isUpdateAvailableResponse")]
        System.Threading.Tasks.Task<Rentadex.PackageAgent.NextGenDMClientService.GeneralFileParams> isUpdateAvailableAsync(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/checkForUpdates", ReplyAction="http://tempuri.org/IClientServiceSubscription/checkForUpdatesResponse")]
        Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientResponse checkForUpdates(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/checkForUpdates", ReplyAction="http://tempuri.org/IClientServiceSubscription/checkForUpdatesResponse")]
        System.Threading.Tasks.Task<Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientResponse> checkForUpdatesAsync(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/executeSetupPackage", ReplyAction="http://tempuri.org/IClientServiceSubscription/executeSetupPackageResponse")]
        bool executeSetupPackage(Rentadex.PackageAgent.NextGenDMClientService.GeneralFileParams _genFileParams);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/executeSetupPackage", ReplyAction="http://tempuri.org/IClientServiceSubscription/executeSetupPackageResponse")]
        System.Threading.Tasks.Task<bool> executeSetupPackageAsync(Rentadex.PackageAgent.NextGenDMClientService.GeneralFileParams _genFileParams);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/createSession", ReplyAction="http://tempuri.org/IClientServiceSubscription/createSessionResponse")]
        string createSession();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/createSession", ReplyAction="http://tempuri.org/IClientServiceSubscription/createSessionResponse")]
        System.Threading.Tasks.Task<string> createSessionAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/openSession", ReplyAction="http://tempuri.org/IClientServiceSubscription/openSessionResponse")]
        string openSession(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/openSession", ReplyAction="http://tempuri.org/IClientServiceSubscription/openSessionResponse")]
        System.Threading.Tasks.Task<string> openSessionAsync(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/closeSession", ReplyAction="http://tempuri.org/IClientServiceSubscription/closeSessionResponse")]
        bool closeSession(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/closeSession", ReplyAction="http://tempuri.org/IClientServiceSubscription/closeSessionResponse")]
        System.Threading.Tasks.Task<bool> closeSessionAsync(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/packageStatus", ReplyAction="http://tempuri.org/IClientServiceSubscription/packageStatusResponse")]
        bool packageStatus(Rentadex.PackageAgent.NextGenDMClientService.GeneralFileParams _genFileParams);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/packageStatus", ReplyAction="http://tempuri.org/IClientServiceSubscription/packageStatusResponse")]
        System.Threading.Tasks.Task<bool> packageStatusAsync(Rentadex.PackageAgent.NextGenDMClientService.GeneralFileParams _genFileParams);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/uploadPackage", ReplyAction="http://tempuri.org/IClientServiceSubscription/uploadPackageResponse")]
        Rentadex.PackageAgent.NextGenDMClientService.UploadDataResponse uploadPackage(Rentadex.PackageAgent.NextGenDMClientService.UploadDataRequest _clientDataReqObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/uploadPackage", ReplyAction="http://tempuri.org/IClientServiceSubscription/uploadPackageResponse")]
        System.Threading.Tasks.Task<Rentadex.PackageAgent.NextGenDMClientService.UploadDataResponse> uploadPackageAsync(Rentadex.PackageAgent.NextGenDMClientService.UploadDataRequest _clientDataReqObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/clientSvcData", ReplyAction="http://tempuri.org/IClientServiceSubscription/clientSvcDataResponse")]
        Rentadex.PackageAgent.NextGenDMClientService._RemoteDataObject[] clientSvcData(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/clientSvcData", ReplyAction="http://tempuri.org/IClientServiceSubscription/clientSvcDataResponse")]
        System.Threading.Tasks.Task<Rentadex.PackageAgent.NextGenDMClientService._RemoteDataObject[]> clientSvcDataAsync(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/clientSvcDataClear", ReplyAction="http://tempuri.org/IClientServiceSubscription/clientSvcDataClearResponse")]
        bool clientSvcDataClear(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/clientSvcDataClear", ReplyAction="http://tempuri.org/IClientServiceSubscription/clientSvcDataClearResponse")]
        System.Threading.Tasks.Task<bool> clientSvcDataClearAsync(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/updateClientData", ReplyAction="http://tempuri.org/IClientServiceSubscription/updateClientDataResponse")]
        Rentadex.PackageAgent.NextGenDMClientService.UploadDataResponse updateClientData(Rentadex.PackageAgent.NextGenDMClientService.UploadDataRequest _clientDataReqObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/updateClientData", ReplyAction="http://tempuri.org/IClientServiceSubscription/updateClientDataResponse")]
        System.Threading.Tasks.Task<Rentadex.PackageAgent.NextGenDMClientService.UploadDataResponse> updateClientDataAsync(Rentadex.PackageAgent.NextGenDMClientService.UploadDataRequest _clientDataReqObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/resetVersions", ReplyAction="http://tempuri.org/IClientServiceSubscription/resetVersionsResponse")]
        Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientResponse resetVersions(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/resetVersions", ReplyAction="http://tempuri.org/IClientServiceSubscription/resetVersionsResponse")]
        System.Threading.Tasks.Task<Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientResponse> resetVersionsAsync(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/GetProgramItemInfo", ReplyAction="http://tempuri.org/IClientServiceSubscription/GetProgramItemInfoResponse")]
        string GetProgramItemInfo(System.Guid OEProgramGuid, string Name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/GetProgramItemInfo", ReplyAction="http://tempuri.org/IClientServiceSubscription/GetProgramItemInfoResponse")]
        System.Threading.Tasks.Task<string> GetProgramItemInfoAsync(System.Guid OEProgramGuid, string Name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/LaunchProcess", ReplyAction="http://tempuri.org/IClientServiceSubscription/LaunchProcessResponse")]
        void LaunchProcess(string fileName, string args);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/LaunchProcess", ReplyAction="http://tempuri.org/IClientServiceSubscription/LaunchProcessResponse")]
        System.Threading.Tasks.Task LaunchProcessAsync(string fileName, string args);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/UpdateJobStatusComplete", ReplyAction="http://tempuri.org/IClientServiceSubscription/UpdateJobStatusCompleteResponse")]
        void UpdateJobStatusComplete(string fileName, string jobId, bool reActivateJob);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/UpdateJobStatusComplete", ReplyAction="http://tempuri.org/IClientServiceSubscription/UpdateJobStatusCompleteResponse")]
        System.Threading.Tasks.Task UpdateJobStatusCompleteAsync(string fileName, string jobId, bool reActivateJob);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/TestConnection", ReplyAction="http://tempuri.org/IClientServiceSubscription/TestConnectionResponse")]
        bool TestConnection();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientServiceSubscription/TestConnection", ReplyAction="http://tempuri.org/IClientServiceSubscription/TestConnectionResponse")]
        System.Threading.Tasks.Task<bool> TestConnectionAsync();
    }
    
    /// <remarks/>
    [System.Runtime.Serialization.DataContractAttribute(Name="_RemoteDataObject", Namespace="http://schemas.datacontract.org/2004/07/NextGenDMRemotingClass")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Rentadex.PackageAgent.NextGenDMClientService.GeneralFileParams))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientResponse))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Rentadex.PackageAgent.NextGenDMClientService.UploadDataRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Rentadex.PackageAgent.NextGenDMClientService.UploadDataResponse))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Rentadex.PackageAgent.NextGenDMClientService.enumSubClientType))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Rentadex.PackageAgent.NextGenDMClientService.enumJobExecutionStatus))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Rentadex.PackageAgent.NextGenDMClientService.enumJobLocalClientStatus))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Rentadex.PackageAgent.NextGenDMClientService.enumJobStatus))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Rentadex.PackageAgent.NextGenDMClientService.enumPayloadStatus))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Rentadex.PackageAgent.NextGenDMClientService.enumSubClientCmds))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Rentadex.PackageAgent.NextGenDMClientService._RemoteDataObject[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Rentadex.PackageAgent.NextGenDMClientService.DsLoggingLevel))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Rentadex.PackageAgent.NextGenDMClientService._RemoteEventMessage))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(string[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(object[]))]
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public class _RemoteDataObject : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string[] _MessagesField;
        
        private object[] _filesField;
        
        private Rentadex.PackageAgent.NextGenDMClientService.DsLoggingLevel _loggingLevelField;
        
        private Rentadex.PackageAgent.NextGenDMClientService._RemoteEventMessage _messageTypeField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string[] _Messages {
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
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public object[] _files {
            get {
                return this._filesField;
            }
            set {
                if ((object.ReferenceEquals(this._filesField, value) != true)) {
                    this._filesField = value;
                    this.RaisePropertyChanged("_files");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public Rentadex.PackageAgent.NextGenDMClientService.DsLoggingLevel _loggingLevel {
            get {
                return this._loggingLevelField;
            }
            set {
                if ((this._loggingLevelField.Equals(value) != true)) {
                    this._loggingLevelField = value;
                    this.RaisePropertyChanged("_loggingLevel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public Rentadex.PackageAgent.NextGenDMClientService._RemoteEventMessage _messageType {
            get {
                return this._messageTypeField;
            }
            set {
                if ((this._messageTypeField.Equals(value) != true)) {
                    this._messageTypeField = value;
                    this.RaisePropertyChanged("_messageType");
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
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SubscribedClientRequest", Namespace="http://schemas.datacontract.org/2004/07/NextGenDMClientSvc")]
    [System.SerializableAttribute()]
    public class SubscribedClientRequest : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CurrentVersionDetailsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProcessIDField;
        
        private Rentadex.PackageAgent.NextGenDMClientService.enumSubClientType eSubClientTypeField;
        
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
        public string CurrentVersionDetails {
            get {
                return this.CurrentVersionDetailsField;
            }
            set {
                if ((object.ReferenceEquals(this.CurrentVersionDetailsField, value) != true)) {
                    this.CurrentVersionDetailsField = value;
                    this.RaisePropertyChanged("CurrentVersionDetails");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProcessID {
            get {
                return this.ProcessIDField;
            }
            set {
                if ((object.ReferenceEquals(this.ProcessIDField, value) != true)) {
                    this.ProcessIDField = value;
                    this.RaisePropertyChanged("ProcessID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Rentadex.PackageAgent.NextGenDMClientService.enumSubClientType eSubClientType {
            get {
                return this.eSubClientTypeField;
            }
            set {
                if ((this.eSubClientTypeField.Equals(value) != true)) {
                    this.eSubClientTypeField = value;
                    this.RaisePropertyChanged("eSubClientType");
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
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GeneralFileParams", Namespace="http://schemas.datacontract.org/2004/07/NextGenDMClientSvc")]
    [System.SerializableAttribute()]
    public class GeneralFileParams : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FileNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FullPathField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string JobIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LogDataField;
        
        private bool StatusField;
        
        private Rentadex.PackageAgent.NextGenDMClientService.enumJobExecutionStatus eJobExecutionStatusField;
        
        private Rentadex.PackageAgent.NextGenDMClientService.enumJobLocalClientStatus eJobLocalClientStatusField;
        
        private Rentadex.PackageAgent.NextGenDMClientService.enumJobStatus eJobStatusCmdsField;
        
        private Rentadex.PackageAgent.NextGenDMClientService.enumPayloadStatus ePayloadStatusField;
        
        private Rentadex.PackageAgent.NextGenDMClientService.enumSubClientCmds eSubClientCmdsField;
        
        private Rentadex.PackageAgent.NextGenDMClientService.enumSubClientType eSubClientTypeDestField;
        
        private Rentadex.PackageAgent.NextGenDMClientService.enumSubClientType eSubClientTypeSrcField;
        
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
        public string FileName {
            get {
                return this.FileNameField;
            }
            set {
                if ((object.ReferenceEquals(this.FileNameField, value) != true)) {
                    this.FileNameField = value;
                    this.RaisePropertyChanged("FileName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FullPath {
            get {
                return this.FullPathField;
            }
            set {
                if ((object.ReferenceEquals(this.FullPathField, value) != true)) {
                    this.FullPathField = value;
                    this.RaisePropertyChanged("FullPath");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string JobId {
            get {
                return this.JobIdField;
            }
            set {
                if ((object.ReferenceEquals(this.JobIdField, value) != true)) {
                    this.JobIdField = value;
                    this.RaisePropertyChanged("JobId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LogData {
            get {
                return this.LogDataField;
            }
            set {
                if ((object.ReferenceEquals(this.LogDataField, value) != true)) {
                    this.LogDataField = value;
                    this.RaisePropertyChanged("LogData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Status {
            get {
                return this.StatusField;
            }
            set {
                if ((this.StatusField.Equals(value) != true)) {
                    this.StatusField = value;
                    this.RaisePropertyChanged("Status");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Rentadex.PackageAgent.NextGenDMClientService.enumJobExecutionStatus eJobExecutionStatus {
            get {
                return this.eJobExecutionStatusField;
            }
            set {
                if ((this.eJobExecutionStatusField.Equals(value) != true)) {
                    this.eJobExecutionStatusField = value;
                    this.RaisePropertyChanged("eJobExecutionStatus");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Rentadex.PackageAgent.NextGenDMClientService.enumJobLocalClientStatus eJobLocalClientStatus {
            get {
                return this.eJobLocalClientStatusField;
            }
            set {
                if ((this.eJobLocalClientStatusField.Equals(value) != true)) {
                    this.eJobLocalClientStatusField = value;
                    this.RaisePropertyChanged("eJobLocalClientStatus");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Rentadex.PackageAgent.NextGenDMClientService.enumJobStatus eJobStatusCmds {
            get {
                return this.eJobStatusCmdsField;
            }
            set {
                if ((this.eJobStatusCmdsField.Equals(value) != true)) {
                    this.eJobStatusCmdsField = value;
                    this.RaisePropertyChanged("eJobStatusCmds");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Rentadex.PackageAgent.NextGenDMClientService.enumPayloadStatus ePayloadStatus {
            get {
                return this.ePayloadStatusField;
            }
            set {
                if ((this.ePayloadStatusField.Equals(value) != true)) {
                    this.ePayloadStatusField = value;
                    this.RaisePropertyChanged("ePayloadStatus");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Rentadex.PackageAgent.NextGenDMClientService.enumSubClientCmds eSubClientCmds {
            get {
                return this.eSubClientCmdsField;
            }
            set {
                if ((this.eSubClientCmdsField.Equals(value) != true)) {
                    this.eSubClientCmdsField = value;
                    this.RaisePropertyChanged("eSubClientCmds");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Rentadex.PackageAgent.NextGenDMClientService.enumSubClientType eSubClientTypeDest {
            get {
                return this.eSubClientTypeDestField;
            }
            set {
                if ((this.eSubClientTypeDestField.Equals(value) != true)) {
                    this.eSubClientTypeDestField = value;
                    this.RaisePropertyChanged("eSubClientTypeDest");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Rentadex.PackageAgent.NextGenDMClientService.enumSubClientType eSubClientTypeSrc {
            get {
                return this.eSubClientTypeSrcField;
            }
            set {
                if ((this.eSubClientTypeSrcField.Equals(value) != true)) {
                    this.eSubClientTypeSrcField = value;
                    this.RaisePropertyChanged("eSubClientTypeSrc");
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
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SubscribedClientResponse", Namespace="http://schemas.datacontract.org/2004/07/NextGenDMClientSvc")]
    [System.SerializableAttribute()]
    public class SubscribedClientResponse : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string JobIdField;
        
        private bool StatusField;
        
        private Rentadex.PackageAgent.NextGenDMClientService.enumJobLocalClientStatus eJobLocalClientStatusField;
        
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
        public string JobId {
            get {
                return this.JobIdField;
            }
            set {
                if ((object.ReferenceEquals(this.JobIdField, value) != true)) {
                    this.JobIdField = value;
                    this.RaisePropertyChanged("JobId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Status {
            get {
                return this.StatusField;
            }
            set {
                if ((this.StatusField.Equals(value) != true)) {
                    this.StatusField = value;
                    this.RaisePropertyChanged("Status");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Rentadex.PackageAgent.NextGenDMClientService.enumJobLocalClientStatus eJobLocalClientStatus {
            get {
                return this.eJobLocalClientStatusField;
            }
            set {
                if ((this.eJobLocalClientStatusField.Equals(value) != true)) {
                    this.eJobLocalClientStatusField = value;
                    this.RaisePropertyChanged("eJobLocalClientStatus");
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
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UploadDataRequest", Namespace="http://schemas.datacontract.org/2004/07/NextGenDMClientSvc")]
    [System.SerializableAttribute()]
    public class UploadDataRequest : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string JobIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte[] byDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte[] byencodedOEProjectDataField;
        
        private Rentadex.PackageAgent.NextGenDMClientService.enumSubClientCmds eSubClientCmdsField;
        
        private Rentadex.PackageAgent.NextGenDMClientService.enumSubClientType eSubClientTypeField;
        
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
        public string JobId {
            get {
                return this.JobIdField;
            }
            set {
                if ((object.ReferenceEquals(this.JobIdField, value) != true)) {
                    this.JobIdField = value;
                    this.RaisePropertyChanged("JobId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] byData {
            get {
                return this.byDataField;
            }
            set {
                if ((object.ReferenceEquals(this.byDataField, value) != true)) {
                    this.byDataField = value;
                    this.RaisePropertyChanged("byData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] byencodedOEProjectData {
            get {
                return this.byencodedOEProjectDataField;
            }
            set {
                if ((object.ReferenceEquals(this.byencodedOEProjectDataField, value) != true)) {
                    this.byencodedOEProjectDataField = value;
                    this.RaisePropertyChanged("byencodedOEProjectData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Rentadex.PackageAgent.NextGenDMClientService.enumSubClientCmds eSubClientCmds {
            get {
                return this.eSubClientCmdsField;
            }
            set {
                if ((this.eSubClientCmdsField.Equals(value) != true)) {
                    this.eSubClientCmdsField = value;
                    this.RaisePropertyChanged("eSubClientCmds");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Rentadex.PackageAgent.NextGenDMClientService.enumSubClientType eSubClientType {
            get {
                return this.eSubClientTypeField;
            }
            set {
                if ((this.eSubClientTypeField.Equals(value) != true)) {
                    this.eSubClientTypeField = value;
                    this.RaisePropertyChanged("eSubClientType");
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
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UploadDataResponse", Namespace="http://schemas.datacontract.org/2004/07/NextGenDMClientSvc")]
    [System.SerializableAttribute()]
    public class UploadDataResponse : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private bool StatusField;
        
        private Rentadex.PackageAgent.NextGenDMClientService.enumJobExecutionStatus eJobExecutionStatusField;
        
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
        public bool Status {
            get {
                return this.StatusField;
            }
            set {
                if ((this.StatusField.Equals(value) != true)) {
                    this.StatusField = value;
                    this.RaisePropertyChanged("Status");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Rentadex.PackageAgent.NextGenDMClientService.enumJobExecutionStatus eJobExecutionStatus {
            get {
                return this.eJobExecutionStatusField;
            }
            set {
                if ((this.eJobExecutionStatusField.Equals(value) != true)) {
                    this.eJobExecutionStatusField = value;
                    this.RaisePropertyChanged("eJobExecutionStatus");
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
    [System.Runtime.Serialization.DataContractAttribute(Name="DsLoggingLevel", Namespace="http://schemas.datacontract.org/2004/07/NextGenDMRemotingClass")]
    public enum DsLoggingLevel {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        eLoggingLevelNone = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        eLoggingLevelOne = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        eLoggingLevelTwo = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        eLoggingLevelThree = 3,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        eLoggingLevelFour = 4,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        eLoggingLevelFive = 5,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        eInfo = 6,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Production = 7,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="_RemoteEventMessage", Namespace="http://schemas.datacontract.org/2004/07/NextGenDMRemotingClass")]
    public enum _RemoteEventMessage {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eNone = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eSVMessages = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        eGetMessageToPopUp = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RMsgNormal = 3,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RMsgUpdate = 4,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RMsgClose = 5,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eBGMessages = 1001,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eBG_SequenceStatus = 1002,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eBG_ProgressUpdate = 1003,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eBG_DownloadComplete = 1004,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eBG_ExecuteFiles = 1005,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eBG_ShutdownDM = 1006,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eBG_DisconnectDM = 1007,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eBG_FilesAvailable = 1008,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eBG_MediaInserted = 1009,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="enumSubClientCmds", Namespace="http://schemas.datacontract.org/2004/07/NextGenDMClientWebSvc")]
    public enum enumSubClientCmds {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eNone = -1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eUnPack = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _ePack = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eExecute = 3,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eUploadPackage = 4,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eUploadLog = 5,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eUploadInventoryData = 6,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="enumSubClientType", Namespace="http://schemas.datacontract.org/2004/07/NextGenDMClientWebSvc")]
    public enum enumSubClientType {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eNone = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eGeneral = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eRTLoaderStd = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eRTLoaderSpl = 3,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eMVCI = 4,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _ePegisysPCScan = 5,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eDMPackAgent = 6,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eDMConfigApp = 7,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="enumJobStatus", Namespace="http://schemas.datacontract.org/2004/07/NextGenDMClientWebSvc")]
    public enum enumJobStatus {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eReadyForDownload = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eDownloading = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eDownloadComplete = 3,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eDownloadError = 4,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eDownloadCancel = 5,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eDownloadCancelSuccess = 6,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eDownloadCancelFailed = 7,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eNone = 8,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="enumPayloadStatus", Namespace="http://schemas.datacontract.org/2004/07/NextGenDMClientWebSvc")]
    public enum enumPayloadStatus {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eNoStatus = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eScheduled = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eExecuting = 3,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eSuccess = 4,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eFailed = 5,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eCancelled = 6,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eNone = 7,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="enumJobExecutionStatus", Namespace="http://schemas.datacontract.org/2004/07/NextGenDMClientWebSvc")]
    public enum enumJobExecutionStatus {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eNone = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eUnPackSuccess = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eUnPackFailed = 3,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _ePackSuccess = 4,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _ePackFailed = 5,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eExecuteStarted = 6,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eExecuteSuccess = 7,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eExecuteFailed = 8,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eUploadStarted = 9,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eUploadSuccess = 10,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eUploadFailed = 11,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eInstallerSuccess = 12,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eInstallerFailure = 13,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="enumJobLocalClientStatus", Namespace="http://schemas.datacontract.org/2004/07/NextGenDMClientWebSvc")]
    public enum enumJobLocalClientStatus {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eNoUpdate = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eUpdate_AvailOnServer = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eDownloadingUpdate = 3,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eUpdate_AvailLocal = 4,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eUpdate_Disabled = 5,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eSoftwareVersion_Error = 6,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eClient_UpdatedSuccess = 7,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eClient_UpdatedFailed = 8,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eDownloadError = 9,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eSoftwareVersion_ResetSuccess = 10,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        _eSoftwareVersion_ResetFailed = 11,

}
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ClientServiceSubscriptionClient : System.ServiceModel.ClientBase<IClientServiceSubscription>, IClientServiceSubscription {
        
        /// <remarks/>
        public ClientServiceSubscriptionClient() {
        }
        
        /// <remarks/>
        public ClientServiceSubscriptionClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <remarks/>
        public ClientServiceSubscriptionClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public ClientServiceSubscriptionClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public ClientServiceSubscriptionClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        public string helloWorld() {
            return base.Channel.helloWorld();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<string> helloWorldAsync() {
            return base.Channel.helloWorldAsync();
        }
        
        /// <remarks/>
        public Rentadex.PackageAgent.NextGenDMClientService.GeneralFileParams isUpdateAvailable(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj) {
            return base.Channel.isUpdateAvailable(_subClientObj);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<Rentadex.PackageAgent.NextGenDMClientService.GeneralFileParams> isUpdateAvailableAsync(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj) {
            return base.Channel.isUpdateAvailableAsync(_subClientObj);
        }
        
        /// <remarks/>
        public Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientResponse checkForUpdates(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj) {
            return base.Channel.checkForUpdates(_subClientObj);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientResponse> checkForUpdatesAsync(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj) {
            return base.Channel.checkForUpdatesAsync(_subClientObj);
        }
        
        /// <remarks/>
        public bool executeSetupPackage(Rentadex.PackageAgent.NextGenDMClientService.GeneralFileParams _genFileParams) {
            return base.Channel.executeSetupPackage(_genFileParams);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<bool> executeSetupPackageAsync(Rentadex.PackageAgent.NextGenDMClientService.GeneralFileParams _genFileParams) {
            return base.Channel.executeSetupPackageAsync(_genFileParams);
        }
        
        /// <remarks/>
        public string createSession() {
            return base.Channel.createSession();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<string> createSessionAsync() {
            return base.Channel.createSessionAsync();
        }
        
        /// <remarks/>
        public string openSession(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj) {
            return base.Channel.openSession(_subClientObj);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<string> openSessionAsync(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj) {
            return base.Channel.openSessionAsync(_subClientObj);
        }
        
        /// <remarks/>
        public bool closeSession(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj) {
            return base.Channel.closeSession(_subClientObj);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<bool> closeSessionAsync(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj) {
            return base.Channel.closeSessionAsync(_subClientObj);
        }
        
        /// <remarks/>
        public bool packageStatus(Rentadex.PackageAgent.NextGenDMClientService.GeneralFileParams _genFileParams) {
            return base.Channel.packageStatus(_genFileParams);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<bool> packageStatusAsync(Rentadex.PackageAgent.NextGenDMClientService.GeneralFileParams _genFileParams) {
            return base.Channel.packageStatusAsync(_genFileParams);
        }
        
        /// <remarks/>
        public Rentadex.PackageAgent.NextGenDMClientService.UploadDataResponse uploadPackage(Rentadex.PackageAgent.NextGenDMClientService.UploadDataRequest _clientDataReqObj) {
            return base.Channel.uploadPackage(_clientDataReqObj);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<Rentadex.PackageAgent.NextGenDMClientService.UploadDataResponse> uploadPackageAsync(Rentadex.PackageAgent.NextGenDMClientService.UploadDataRequest _clientDataReqObj) {
            return base.Channel.uploadPackageAsync(_clientDataReqObj);
        }
        
        /// <remarks/>
        public Rentadex.PackageAgent.NextGenDMClientService._RemoteDataObject[] clientSvcData(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj) {
            return base.Channel.clientSvcData(_subClientObj);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<Rentadex.PackageAgent.NextGenDMClientService._RemoteDataObject[]> clientSvcDataAsync(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj) {
            return base.Channel.clientSvcDataAsync(_subClientObj);
        }
        
        /// <remarks/>
        public bool clientSvcDataClear(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj) {
            return base.Channel.clientSvcDataClear(_subClientObj);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<bool> clientSvcDataClearAsync(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj) {
            return base.Channel.clientSvcDataClearAsync(_subClientObj);
        }
        
        /// <remarks/>
        public Rentadex.PackageAgent.NextGenDMClientService.UploadDataResponse updateClientData(Rentadex.PackageAgent.NextGenDMClientService.UploadDataRequest _clientDataReqObj) {
            return base.Channel.updateClientData(_clientDataReqObj);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<Rentadex.PackageAgent.NextGenDMClientService.UploadDataResponse> updateClientDataAsync(Rentadex.PackageAgent.NextGenDMClientService.UploadDataRequest _clientDataReqObj) {
            return base.Channel.updateClientDataAsync(_clientDataReqObj);
        }
        
        /// <remarks/>
        public Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientResponse resetVersions(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj) {
            return base.Channel.resetVersions(_subClientObj);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientResponse> resetVersionsAsync(Rentadex.PackageAgent.NextGenDMClientService.SubscribedClientRequest _subClientObj) {
            return base.Channel.resetVersionsAsync(_subClientObj);
        }
        
        /// <remarks/>
        public string GetProgramItemInfo(System.Guid OEProgramGuid, string Name) {
            return base.Channel.GetProgramItemInfo(OEProgramGuid, Name);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<string> GetProgramItemInfoAsync(System.Guid OEProgramGuid, string Name) {
            return base.Channel.GetProgramItemInfoAsync(OEProgramGuid, Name);
        }
        
        /// <remarks/>
        public void LaunchProcess(string fileName, string args) {
            base.Channel.LaunchProcess(fileName, args);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task LaunchProcessAsync(string fileName, string args) {
            return base.Channel.LaunchProcessAsync(fileName, args);
        }
        
        /// <remarks/>
        public void UpdateJobStatusComplete(string fileName, string jobId, bool reActivateJob) {
            base.Channel.UpdateJobStatusComplete(fileName, jobId, reActivateJob);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task UpdateJobStatusCompleteAsync(string fileName, string jobId, bool reActivateJob) {
            return base.Channel.UpdateJobStatusCompleteAsync(fileName, jobId, reActivateJob);
        }
        
        /// <remarks/>
        public bool TestConnection() {
            return base.Channel.TestConnection();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<bool> TestConnectionAsync() {
            return base.Channel.TestConnectionAsync();
        }
    }
}

namespace Rentadex.PackageAgent {

    public enum PackageStatus {
        PackageStarted = 0,
        PackageScheduled = 1,
        PackageNotApprovedYet = 2,
        PackageExecuting = 3,
        PackageCompleted = 4
    }
}

#pragma warning restore 1591
