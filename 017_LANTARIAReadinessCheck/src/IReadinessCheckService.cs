using System.ServiceModel;

namespace LANTARIAReadinessCheck
{
    /// <summary>
    /// The readiness service: checks a product activation key (PAK).
    /// </summary>
    [ServiceContract(Namespace = "http://webservice.example/")]
    public interface IReadinessCheckService
    {
        [OperationContract]
        ReadinessCheckStatus ValidatePak(string pak);
    }
}
