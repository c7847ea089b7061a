/*
 * Event data holding a verification code, a numeric status code, a message and a boolean status.
 * PakUserControl forwards it as the source of its routed event.
 */
using System;

namespace LANTARIAControls.ViewModels
{
    /// <summary>
    /// Pak Check Arguments
    /// </summary>
    public class ReadinessCheckArgs : EventArgs
    {
        #region Properites
        public string VarificationCode
        {
            get;
            set;
        }
        public int StatusCode
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        public bool Status
        {
            get;
            set;
        }
        #endregion


    }
}
