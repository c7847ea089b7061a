using System;

namespace NextGenDMRemotingClass
{
    [System.SerializableAttribute()]
    public class MainRemotingObject : MarshalByRefObject
    {
        public event RemoteEventCallback TheOneEvent;



        public MainRemotingObject()
        {
            Console.WriteLine("MainRemotingObject activated");

        }


        public void SendMessage(RemoteEventArgs remoteeventArgs)
        {
            // Unlike FireTheOneEvent, a throwing subscriber here stops the remaining ones and the
            // exception reaches the caller.
            if ( TheOneEvent != null )
            TheOneEvent( this, remoteeventArgs );
        }

        // Status
        public string Status(string msg)
        {
            return msg;
        }

        /// <summary>
        /// Returning null gives this object an infinite lease, so remoting never expires it while
        /// the service runs and clients keep their proxy.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }


        /// <summary>
        /// Function FirEventTheOne is called from a REMOTE SERVER to send an EVENT back to the CLIENT.
        /// This is an example of how a REMOTE SERVICE can EVENT callback to the CLIENT:
        /// </summary>
        /// <param name=”sender”>Obligatory Sender Parameter here, don’t need it, null.</param>
        /// <param name=”e”>Passing e of type RemoteEventArgs</param>
        public void FireTheOneEvent(object sender, RemoteEventArgs e)
        {
            try
            {
                // GetInvocationList throws NullReferenceException when there are no subscribers;
                // the outer catch turns that into a log line.
                foreach (Delegate del in TheOneEvent.GetInvocationList())
                {
                    // define a shim to capture case when SampleEvent’s hanlder is no longer active and remove
                    try
                    {
                        // Each subscriber is invoked on its own, so one unreachable client does
                        // not stop delivery to the rest.
                        del.Method.Invoke ( del.Target, new object[] { sender, e } );

                        Console.WriteLine("Fire event @ remoteobj.");
                    }
                    catch
                    {

                        // GetInvocationList returned a copy, so removing from the event inside
                        // this loop does not disturb the iteration.
                        TheOneEvent = (RemoteEventCallback)System.Delegate.Remove ( TheOneEvent, del );
                        Console.WriteLine("Removed missing event handler @ remoteobj.");

                    }
                }
            }
            catch (System.NullReferenceException ex)
            {
                Console.WriteLine("one event has no subscribers: " + ex );
            }
        }

    }

}//namespace NextGenDMRemotingClass
