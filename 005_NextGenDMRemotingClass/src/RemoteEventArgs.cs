/*
 * Defines logging levels and the serializable event arguments that carry a _RemoteDataObject to
 * event handlers.
 */
using System;
using System.Diagnostics;

namespace NextGenDMRemotingClass
{
    public enum DsLoggingLevel
    {
          /// <summary>
          /// Unnumbered members count on from One, so Two is 2, Five is 5, eInfo is 6 and
          /// Production is 7.
          /// </summary>
          eLoggingLevelNone  =  0
        , eLoggingLevelOne   =  1
        , eLoggingLevelTwo
        , eLoggingLevelThree
        , eLoggingLevelFour
        , eLoggingLevelFive
        // Levels that the web-service client (007) gives its messages.
        , eInfo
        , Production
    }; 


    [System.SerializableAttribute()]
    public class RemoteEventArgs : EventArgs
    {
        private _RemoteDataObject __data   = new _RemoteDataObject();

        public RemoteEventArgs( _RemoteDataObject data )
        {
            Trace.WriteLine("Entering Args list...");
            // Replaces the initializer's empty object; a null argument leaves _data null.
            this.__data = data;
            Trace.WriteLine("Exiting Args list...");
        }

        public _RemoteDataObject _data
        {
            get { return this.__data; }
        }

      }// RemoteEventArgs

}// namespace NextGenDMRemotingClass
