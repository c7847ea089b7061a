using NextGenDMClientWebSvc;

namespace NextGenDMClientSvc
{
    /// <summary>
    /// Reply to a subscription. Status starts false and the local status _eNoUpdate, so a reply left
    /// unfilled reads as not yet succeeded.
    /// </summary>
    public class SubscribedClientResponse
    {
        #region Private Member Variables
        private bool _Status = false;
        private enumJobLocalClientStatus _eJobLocalClientStatus = enumJobLocalClientStatus._eNoUpdate;
        private string _JobId = string.Empty;
        #endregion Private Member Variables

        #region Public Properties
        public bool Status { get { return _Status;} set { _Status = value;} }
        public enumJobLocalClientStatus eJobLocalClientStatus { get { return _eJobLocalClientStatus; } set { _eJobLocalClientStatus = value; } }
        public string JobId { get { return _JobId; } set { _JobId = value; } }
        #endregion Public Properties
    }    
}
