/*
 * Data holder for a client's subscription request. It carries identifiers, client type, version
 * text and a manual flag. Strings default to empty, IsManual to false and the type to _eGeneral,
 * so unset fields are never null.
 */
using NextGenDMClientWebSvc;

namespace NextGenDMClientSvc
{
    public class SubscribedClientRequest
    {
        #region Public Properties
        public string ProcessID { get; set; } = string.Empty;
        public enumSubClientType eSubClientType { get; set; } = enumSubClientType._eGeneral;
        public string SessionId { get; set; } = string.Empty;
        public bool IsManual { get; set; } = false;
        public string CurrentVersionDetails { get; set; } = string.Empty;
        public string ArtifactID { get; set; } = string.Empty;
        public string ProfileName { get; set; } = string.Empty;
        public string JobId { get; set; } = string.Empty;
        #endregion Public Properties
    }
}
