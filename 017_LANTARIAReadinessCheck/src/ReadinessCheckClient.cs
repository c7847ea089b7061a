using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using LANTARIAReadinessCheck.LantariaCoreWebService;

namespace LANTARIAReadinessCheck
{
    /// <summary>
    /// Tests the connection to the LANTARIA core web service (LantariaPrimaryServer, over its
    /// WS2007 "/ws" endpoint).
    /// </summary>
    public static class ReadinessCheckClient
    {
        /// <summary>
        /// Uses the proxy settings that LANTARIAProxyManagement keeps.
        /// </summary>
        public static ReadinessCheckClientErrorCode TestLantariaCoreWebServiceConnection()
        {
            ProxySettings proxySettings = LANTARIAProxyManagement.GetCurrentSettings();
            return TestLantariaCoreWebServiceConnection(BindingHelper.GetWs2007Binding(AppSettings.HttpSSLEnabled,
                proxySettings.UseProxy, proxySettings.ProxyAddress, proxySettings.ProxyPort,
                proxySettings.UseAuthentication, proxySettings.AuthUsername, proxySettings.AuthPassword));
        }

        /// <summary>
        /// Success when the service answers that it is there; ConnectionFailed, logged, for any
        /// failure or a negative answer.
        /// </summary>
        public static ReadinessCheckClientErrorCode TestLantariaCoreWebServiceConnection(Binding binding)
        {
            ChannelFactory<IGeneralWCFService> factory = null;
            try
            {
                factory = new ChannelFactory<IGeneralWCFService>(binding, BindingHelper.GetLantariaWebServiceEndpoint(true));
                IGeneralWCFService channel = factory.CreateChannel();
                bool connected = channel.TestConnection(CommonEnumsenumSubClientType._eGeneral);
                factory.Close();
                return connected ? ReadinessCheckClientErrorCode.Success : ReadinessCheckClientErrorCode.ConnectionFailed;
            }
            catch (Exception ex)
            {
                AppEventLog.LogErrorMessage(ex.ToString());
                factory?.Abort();
                return ReadinessCheckClientErrorCode.ConnectionFailed;
            }
        }
    }
}
