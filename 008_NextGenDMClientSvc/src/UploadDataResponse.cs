using NextGenDMClientWebSvc;

namespace NextGenDMClientSvc
{
    /// <summary>
    /// Reply to an upload. Status begins false, so success must be set explicitly. Job status
    /// starts _eNone and client type _eGeneral.
    /// </summary>
    public class UploadDataResponse
    {
        #region Private Member Variables
        private bool _Status = false;        
        private enumSubClientType _eSubClientType = enumSubClientType._eGeneral;
        private string _JobId = string.Empty;
        private enumJobExecutionStatus _eJobExecutionStatus = enumJobExecutionStatus._eNone;
        #endregion Private Member Variables

        #region Public Properties
        public bool Status { get { return _Status;} set {_Status = value;} }        
        public enumSubClientType eSubClientType { get { return _eSubClientType;} set {_eSubClientType = value;} }
        public string JobId { get { return _JobId; } set { _JobId = value; } }
        public enumJobExecutionStatus eJobExecutionStatus { get { return _eJobExecutionStatus;} set {_eJobExecutionStatus = value;} }
        #endregion Public Properties
    }
}
