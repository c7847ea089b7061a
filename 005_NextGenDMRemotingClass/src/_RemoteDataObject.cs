/*
 * Defines the codes for remote event messages and the serializable payload that carries a message
 * type, a logging level, a list of message lines and a list of file names. Being serializable and
 * not a MarshalByRefObject, the payload crosses remoting by value, so the receiver works on a
 * copy.
 */
using System;
using System.Collections.Generic;

namespace NextGenDMRemotingClass
{
  // Enumerates the types of remote EVENTS

  public enum _RemoteEventMessage
{
          /// <summary>
          /// Two numbering bases: the BG codes run from 1002 to 1009 above _eBGMessages (1001), and
          /// the service codes from 2 to 5 above _eSVMessages (1), e.g. RMsgClose is 1 + 4 = 5.
          /// </summary>
          _eNone                        = 0
        , _eSVMessages                  = ( 1 )
        //
        , _eBGMessages                  = ( 1001 )
        //
        , _eBG_SequenceStatus           = ( _eBGMessages + 1 )
        , _eBG_ProgressUpdate           = ( _eBGMessages + 2 )
        , _eBG_DownloadComplete         = ( _eBGMessages + 3 )
        , _eBG_ExecuteFiles             = ( _eBGMessages + 4 )
        , _eBG_ShutdownDM               = ( _eBGMessages + 5 )
        , _eBG_DisconnectDM             = ( _eBGMessages + 6 )
        , _eBG_FilesAvailable           = ( _eBGMessages + 7 )
        , _eBG_MediaInserted            = ( _eBGMessages + 8 )
        // Messages of the service to its subscribers (a popup, a normal line, a progress update,
        // the end of a download), offsets from _eSVMessages.
        , eGetMessageToPopUp            = ( _eSVMessages + 1 )
        , RMsgNormal                    = ( _eSVMessages + 2 )
        , RMsgUpdate                    = ( _eSVMessages + 3 )
        , RMsgClose                     = ( _eSVMessages + 4 )
} ;
 

    [System.SerializableAttribute()]
     public class _RemoteDataObject
    {
        private _RemoteEventMessage _messageType            = _RemoteEventMessage._eNone;
        private DsLoggingLevel _loggingLevel                = DsLoggingLevel.eLoggingLevelNone;
        /// <summary>
        /// Has no initializer and no constructor sets it, so Messages is null until a caller
        /// assigns a list.
        /// </summary>
        private List<string> _Messages;
        public DsLoggingLevel LoggingLevel 
        { 
            get { return this._loggingLevel; } 
            set { this._loggingLevel = value; } 
            }
        private System.Collections.ArrayList _files         = new System.Collections.ArrayList();



        /// Constructor
        public _RemoteDataObject()
        {
            // Repeats the field initializers, so a new object has type _eNone, level None and an
            // empty file list.
            this._messageType = _RemoteEventMessage._eNone;
            this._loggingLevel = DsLoggingLevel.eLoggingLevelNone;
            this._files = new System.Collections.ArrayList();
        }
        /// Constructor
        public _RemoteDataObject(_RemoteEventMessage msg_type)
        {
            this._messageType = msg_type;
            this._loggingLevel = DsLoggingLevel.eLoggingLevelNone;
            this._files = new System.Collections.ArrayList();
        }


        // @ MESSAGES
        public List<string> Messages
        {
            get { return this._Messages; }
            set { this._Messages = value; }
        }


        // MESSAGE TYPE
        public _RemoteEventMessage MessageType
        {
            get { return _messageType; }
            set { _messageType = value; }
        }

          public System.Collections.ArrayList Files
          {
              get { return _files; }
              // Replacing the list also changes where Files_Add appends.
              set { _files = value; }
          }

          public void Files_Add ( string s )
          {
            // The list is an untyped ArrayList; this method only adds strings, but the Files
            // setter accepts a list with any contents.
            _files.Add ( s );
          }



    }// _RemoteDataObject

}// namespace NextGenDMRemotingClass
