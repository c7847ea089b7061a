/*
 * Plain data holder for one file-related job step: who sent it, where it goes, the file's path and
 * name, the job and session ids, and several status values and log text. It has no behaviour.
 * Strings start empty and most enums start at a none or no-update value, so a fresh instance means
 * no request rather than holding nulls.
 */
using NextGenDMClientWebSvc;

using RENTADEX.Logging;

namespace NextGenDMClientSvc
{
    public class GeneralFileParams
    {
        #region Public Properties
        /// <summary>
        /// Has no initializer, so it starts false.
        /// </summary>
        public bool Status { get; set; }
        public enumSubClientCmds eSubClientCmds { get; set; } = enumSubClientCmds._eNone;
        /// <summary>
        /// Unlike the source type, this has no initializer, so it holds the enum's zero value until
        /// it is set.
        /// </summary>
        public enumSubClientType eSubClientTypeDest { get; set; }
        public enumJobStatus eJobStatusCmds { get; set; } = enumJobStatus._eNone;
        public string FullPath { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;
        public string JobId { get; set; } = string.Empty;        
        public enumSubClientType eSubClientTypeSrc { get; set; } = enumSubClientType._eGeneral;
        public string SessionId { get; set; } = string.Empty;
        public enumJobExecutionStatus eJobExecutionStatus { get; set; } = enumJobExecutionStatus._eNone;
        /// <summary>
        /// Starts as _eFailed, so a payload counts as failed until it is marked otherwise.
        /// </summary>
        public enumPayloadStatus ePayloadStatus { get; set; } = enumPayloadStatus._eFailed;
        public string LogData { get; set; } = string.Empty;

        public enumJobLocalClientStatus eJobLocalClientStatus { get; set; } = enumJobLocalClientStatus._eNoUpdate;
        #endregion Public Properties
    }
}
