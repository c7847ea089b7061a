/*
 * Wraps client event handlers in remotable shims that forward remote events to them. Create
 * records each shim in a static table keyed by the handler and returns a delegate bound to the
 * shim's forwarding method; Remove takes that entry back out and returns its shim.
 */
using System;
using System.Collections.Generic;


namespace NextGenDMRemotingClass
{
    public delegate void RemoteEventCallback(object sender, RemoteEventArgs e);

    public class RemoteEvent : MarshalByRefObject
    {
        readonly RemoteEventCallback _target;

        // Shims handed out by Create, keyed by the client's handler, so Remove can return the bound one.
        static readonly Dictionary<RemoteEventCallback, RemoteEvent> _shims = new Dictionary<RemoteEventCallback, RemoteEvent>();

        // Binding Constructor
        private RemoteEvent(RemoteEventCallback target)
        {
            // Combining into the still-null field makes _target exactly the given handler.
            _target += target;
            Console.WriteLine("Added event handler @ remoteevent.");
        }

        // Removing Binding Constructor
        private RemoteEvent(RemoteEventCallback target, bool flag)
        {
            // Subtracting from the still-null field leaves _target null; the bool only picks this
            // overload.
            _target -= target;
            Console.WriteLine("Removed event handler.");
        }

        public void RemoteEventShim(object sender, RemoteEventArgs e)
        {
            _target(sender, e);
            Console.WriteLine("Forewarded event @ remoteevent.");
        }

        // Create REMOTE BINDING
        public static RemoteEventCallback Create(RemoteEventCallback target)
        {
            RemoteEvent shim = new RemoteEvent(target);
            if (target != null)
            {
                // Delegate equality compares target and method, so a later Remove with a new
                // delegate for the same handler finds this entry; creating again for that handler
                // replaces it.
                lock (_shims) { _shims[target] = shim; }
            }
            return new RemoteEventCallback(shim.RemoteEventShim);
        }

        // Remove REMOTE BINDING
        public static RemoteEvent Remove(RemoteEventCallback target)
        {
            if (target != null)
            {
                lock (_shims)
                {
                    RemoteEvent shim;
                    if (_shims.TryGetValue(target, out shim))
                    {
                        _shims.Remove(target);
                        return shim;
                    }
                }
            }
            // Reached for a null handler or one that Create never recorded.
            return new RemoteEvent(target, false);
        }



        /// <summary>
        /// Overide Infinite Lifetime
        /// </summary>
        public override object InitializeLifetimeService()
        {
            // A null lease means the shim's lifetime does not expire.
            return null;
        }



    }

} //namespace NextGenDMRemotingClass
