// The LANTARIA core web service (the management server) as the readiness client calls it: only its
// connection test. The client service's copy of this contract, with all operations, stands in
// NextGenDMClientWebSvc.GeneralWCFService.
namespace LANTARIAReadinessCheck.LantariaCoreWebService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://webservice.example/", ConfigurationName="LantariaCoreWebService.IGeneralWCFService")]
    public interface IGeneralWCFService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.example/IGeneralWCFService/TestConnection", ReplyAction="http://webservice.example/IGeneralWCFService/TestConnectionResponse")]
        bool TestConnection(CommonEnumsenumSubClientType _eClientType);
    }
}
