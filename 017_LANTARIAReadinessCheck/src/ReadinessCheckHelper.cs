using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace LANTARIAReadinessCheck
{
    /// <summary>
    /// Validates a PAK with the readiness service (ReadinessPrimaryServer, over its WS2007 "/ws"
    /// endpoint).
    /// </summary>
    public class ReadinessCheckHelper
    {
        /// <summary>
        /// The service's answer; when the service can't be reached, a refusal with
        /// ConnectionFailed.
        /// </summary>
        public ReadinessCheckStatus ReadinessCheckValidate(Binding binding, string pak)
        {
            ChannelFactory<IReadinessCheckService> factory = null;
            try
            {
                factory = new ChannelFactory<IReadinessCheckService>(binding, BindingHelper.GetReadinessCheckWebServiceEndpoint(true));
                ReadinessCheckStatus status = factory.CreateChannel().ValidatePak(pak);
                factory.Close();
                AppEventLog.LogInformationMessage("ReadinessCheckValidate: " + status.ReadinessCheckClientErrorCode);
                return status;
            }
            catch (Exception ex)
            {
                AppEventLog.LogErrorMessage(ex.ToString());
                factory?.Abort();
                return new ReadinessCheckStatus { ReadinessCheckClientErrorCode = ReadinessCheckClientErrorCode.ConnectionFailed };
            }
        }
    }
}
