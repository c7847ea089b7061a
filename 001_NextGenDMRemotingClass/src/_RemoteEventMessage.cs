/*
 * Defines numbered message kinds and logging levels, and a serializable payload that carries a
 * message type, a logging level, a file list and an optional list of message strings. Both
 * constructors start with an empty file list and logging level none. Messages stays null until a
 * caller assigns a list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace NextGenDMRemotingClass
{	
    public enum _RemoteEventMessage
    {
        _eNone = 0,
        _eSVMessages = 0x1,
        _eBGMessages = 1001,
        _eBG_SequenceStatus = 1002,
        _eBG_ProgressUpdate = 1003,
        _eBG_DownloadComplete = 1004,
        _eBG_ExecuteFiles = 1005,
        _eBG_ShutdownDM = 1006,
        _eBG_DisconnectDM = 1007,
        _eBG_FilesAvailable = 1008,
        _eBG_MediaInserted = 1009,
    }
		 	
		public enum DsLoggingLevel
		{
				eLoggingLevelNone = 0,
				/// <summary>
				/// Implicit numbering continues from zero, so One is 1 and so on up to Five at 5.
				/// </summary>
				eLoggingLevelOne,
				eLoggingLevelTwo,
				eLoggingLevelThree,
				eLoggingLevelFour,
				eLoggingLevelFive
		}
	 
		/// <summary>
		/// Serializable lets the payload be copied by value across a remoting boundary inside
		/// RemoteEventArgs.
		/// </summary>
		[Serializable]
		public class _RemoteDataObject
		{
				private _RemoteEventMessage _messageType;
				private DsLoggingLevel _loggingLevel;
				public DsLoggingLevel LoggingLevel
				{
						get
						{
								return this._loggingLevel;
						}
						set
						{
								this._loggingLevel = value;
						}
				}
				private ArrayList _files = new ArrayList();
				/// <summary>
				/// Neither constructor sets this field, so Messages reads null until a list is
				/// assigned.
				/// </summary>
				private List<String> _Messages;
	 
				public _RemoteDataObject()
				{
						this._messageType = _RemoteEventMessage._eNone;
						this._loggingLevel = DsLoggingLevel.eLoggingLevelNone;
						this._files = new ArrayList();
				}
	 
				/// <summary>
				/// Differs from the parameterless constructor only in taking the message type from
				/// the caller.
				/// </summary>
				public _RemoteDataObject(_RemoteEventMessage msg_type)
				{
						this._messageType = msg_type;
						this._loggingLevel = DsLoggingLevel.eLoggingLevelNone;
						this._files = new ArrayList();
				}
				public List<String> Messages
				{
						get
						{
								return this._Messages;
						}
						set
						{
								this._Messages = value;
						}
				}
	
				public _RemoteEventMessage MessageType
				{
						get
						{
								return this._messageType;
						}
						set
						{
								this._messageType = value;
						}
				}
				/// <summary>
				/// The setter replaces the list reference, so later Files_Add calls append to the
				/// assigned list.
				/// </summary>
				public ArrayList Files
				{
						get
						{
								return this._files;
						}
						set
						{
								this._files = value;
						}
				}
				public void Files_Add(string s)
				{
						this._files.Add(s);
				}
		}
}
