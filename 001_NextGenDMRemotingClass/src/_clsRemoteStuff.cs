/*
 * Passes _RemoteDataObject payloads between processes through a single remotable event.
 * MainRemotingObject is marshaled by reference and raises TheOneEvent either directly through
 * SendMessage or through FireTheOneEvent, which calls each subscriber separately and drops any
 * that throw. RemoteEvent wraps a client callback in a by-reference shim held in a static list, so
 * the server calls the shim and the shim forwards to the wrapped callback; Remove finds and
 * unhooks a shim. RemoteEventArgs carries the payload by value.
 */
using System;
using System.Collections.Generic;

namespace NextGenDMRemotingClass
{
    public delegate void RemoteEventCallback(System.Object sender, RemoteEventArgs e);
    
    [Serializable]
    public class MainRemotingObject : MarshalByRefObject
    {
        /// <summary>
        /// All message kinds travel through this one event and are told apart by the payload's
        /// MessageType.
        /// </summary>
        public event RemoteEventCallback TheOneEvent;
        
        public MainRemotingObject()
        {
            System.Console.WriteLine("MainRemotingObject activated");
        }
        
        /// <summary>
        /// Invokes the whole chain at once, so a subscriber that throws stops the later ones and
        /// the exception reaches the caller.
        /// </summary>
        public void SendMessage(RemoteEventArgs remoteeventArgs)
        {
            if (TheOneEvent != null)
            {
                TheOneEvent(this, remoteeventArgs);
            }
        }
        
        public string Status(string msg)
        {
            return msg;
        }
        
        /// <summary>
        /// Returning null gives an unlimited lease, so the remoting runtime never disconnects the
        /// object when a lease expires.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void FireTheOneEvent(System.Object sender, RemoteEventArgs e)
        {
	        // This function fires off the event for any subscribers.
	        try
	        {
		        // With no subscribers TheOneEvent is null and this call throws
		        // NullReferenceException, caught below; the returned array is a copy, so removing
		        // entries during the loop is allowed.
		        foreach (Delegate subscriber in TheOneEvent.GetInvocationList())
		        {
			        // Each subscriber gets its own try, so a failing one is removed and the loop
			        // goes on to the rest.
			        try 
			        {
				        subscriber.Method.Invoke(subscriber.Target, new object[]{sender, e});
				        System.Console.WriteLine("Fire event @ remoteobj.");
			        }
			        catch // The target object has been removed, somehow...
			        {
				        // Marked method no longer exists, 
				        TheOneEvent = (RemoteEventCallback) Delegate.Remove(TheOneEvent, subscriber);
				        System.Console.WriteLine("Removed missing event handler @ remoteobj.");
			        }
			
		        } // Next object with callback.(delegate)
	        } 
	        catch (System.NullReferenceException ex) 
	        {
		        System.Console.WriteLine("one event has no subscribers: " + ex);
	        }
        }
    }
    
    public class RemoteEvent : MarshalByRefObject
    {
        private RemoteEventCallback _target = null;
        /// <summary>
        /// Static and shared across threads, hence every access is locked; it keeps a strong
        /// reference to each shim.
        /// </summary>
        private static readonly List<RemoteEvent> _shims = new List<RemoteEvent>();

        private RemoteEvent(RemoteEventCallback target)
        {
            // Register a callback handler.
            _target += target;
            System.Console.WriteLine("Added event handler @ remoteevent.");
        }
        /// <summary>
        /// The flag only selects this overload and its value is not read.
        /// </summary>
        private RemoteEvent(RemoteEventCallback target, bool flag)
        {
            // Unregister callback handler
            _target -= target;
            System.Console.WriteLine("Removed event handler.");
        }
        
        public void RemoteEventShim(System.Object sender, RemoteEventArgs e)
        {
            // Copying to a local keeps the null check and the call on the same delegate.
            RemoteEventCallback target = _target;
            if (target != null)
            {
                target(sender, e);
            }
            System.Console.WriteLine("Forewarded event @ remoteevent.");
        }
        
        /// <summary>
        /// The returned delegate points at the shim, so subscribing it to TheOneEvent makes server
        /// raises run the shim, which calls target.
        /// </summary>
        public static RemoteEventCallback Create(RemoteEventCallback target)
        {
            RemoteEvent shim = new RemoteEvent(target);
            lock (_shims)
            {
                _shims.Add(shim);
            }
            return new RemoteEventCallback(shim.RemoteEventShim);
        }
        
        public static RemoteEvent Remove(RemoteEventCallback target)
        {
            lock (_shims)
            {
                // Delegate equality needs the same target object and method; only the first
                // matching shim is taken.
                RemoteEvent shim = _shims.Find(s => s._target != null && s._target.Equals(target));
                if (shim != null)
                {
                    _shims.Remove(shim);
                    shim._target -= target;
                    System.Console.WriteLine("Removed event handler.");
                    return shim;
                }
            }
            // With no match, a new instance is returned rather than null.
            return new RemoteEvent(target, false);
        }
        
        public override object InitializeLifetimeService()
        {
            return null;
        }
	}
	
	[Serializable]
	public class RemoteEventArgs : EventArgs
	{	
		/// <summary>
		/// The initializer's default object is replaced by data, which is stored as given even if
		/// null.
		/// </summary>
		public RemoteEventArgs(_RemoteDataObject data)
		{
			System.Diagnostics.Trace.WriteLine("Entering Args list...");
			__data = data;
			System.Diagnostics.Trace.WriteLine("Exiting Args list...");
		}
		
		private _RemoteDataObject __data = new _RemoteDataObject();
		
		public _RemoteDataObject _data
		{
			get
			{
				return __data;
			}
		}
	}
}
