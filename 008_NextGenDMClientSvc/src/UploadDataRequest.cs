/*
 * Request object for an upload: command, client type, session, job id, file path and two byte
 * payloads. Each is stored in a backing field behind a plain property. Both arrays start empty and
 * the strings start empty, so readers can take Length or compare values without a null check
 * unless a caller assigns null.
 */
using NextGenDMClientWebSvc;

namespace NextGenDMClientSvc
{
    public class UploadDataRequest
    {
        #region Private Member Variables
        private bool _Status = false;
        private enumSubClientCmds _eSubClientCmds = enumSubClientCmds._eNone;
        /// <summary>
        /// This field has no initializer, so the client type starts at the enum's zero value until
        /// it is set.
        /// </summary>
        private enumSubClientType _eSubClientType;
        private string _SessionId = string.Empty;
        private string _FullPath = string.Empty;
        private string _JobId = string.Empty;
        private byte[] _byData = new byte[0];
        private byte[] _byencodedOEProjectData = new byte[0];
        #endregion Private Member Variables

        #region Public Properties
        public bool Status { get { return _Status;} set {_Status = value;} }
        public string SessionId { get { return _SessionId; } set { _SessionId = value; } }        
        /// <summary>
        /// Stays _eNone until the sender names a command.
        /// </summary>
        public enumSubClientCmds eSubClientCmds { get { return _eSubClientCmds;} set {_eSubClientCmds = value;} }
        public enumSubClientType eSubClientType { get { return _eSubClientType;} set {_eSubClientType = value;} }
        public string JobId { get { return _JobId; } set { _JobId = value; } }
        public string FullPath { get { return _FullPath; } set { _FullPath = value; } }
        /// <summary>
        /// The setter keeps the caller's array reference, not a copy, so later changes to that
        /// array show through this property.
        /// </summary>
        public byte[] byData { get { return _byData; } set { _byData = value; } }
        public byte[] byencodedOEProjectData { get { return _byencodedOEProjectData; } set { _byencodedOEProjectData = value; } }
        #endregion Public Properties
    }
}
