using System.Runtime.Serialization;

namespace LANTARIAReadinessCheck
{
    /// <summary>
    /// The readiness service's answer to a PAK: Status is true only for an accepted key, the
    /// verification code is what the service hands back for it.
    /// </summary>
    [DataContract(Namespace = "http://webservice.example/")]
    public class ReadinessCheckStatus
    {
        [DataMember]
        public bool Status { get; set; }

        [DataMember]
        public ReadinessCheckClientErrorCode ReadinessCheckClientErrorCode { get; set; }

        [DataMember]
        public string VerificationCode { get; set; }
    }
}
