using System;
using System.Collections.Generic;
using System.Globalization;
using NextGenDMRemotingClass;

namespace NextGenDMClientWebSvc
{
    /// <summary>
    /// Hands the client's messages to the service's subscribers through the remoting hub (005)
    /// that the service sets here: the hub's event reaches the service itself, which queues the
    /// messages for its subscribers, and the remoting clients. With no hub set, messages go
    /// nowhere.
    /// </summary>
    public static class RemoteMessageMediator
    {
        public static MainRemotingObject Hub { get; set; }

        /// <summary>
        /// The time that starts each message line.
        /// </summary>
        public static string Now => DateTime.Now.ToString(CultureInfo.InvariantCulture);

        public static void SendRemoteMessage(object sender, List<string> messages, _RemoteEventMessage messageType, DsLoggingLevel loggingLevel)
        {
            var hub = Hub;
            if (hub == null)
                return;

            var data = new _RemoteDataObject(messageType) { LoggingLevel = loggingLevel, Messages = messages };
            // The sender stays in this process: the hub's subscribers get null, as it asks.
            hub.FireTheOneEvent(null, new RemoteEventArgs(data));
        }
    }

    /// <summary>
    /// Collects the lines of one exchange with the server and sends them to the service's
    /// subscribers as one message of the given kind.
    /// </summary>
    public class DisplayMessageHandler
    {
        private readonly List<string> _queue = new List<string>();

        public void QueueMessage(string message)
        {
            lock (_queue)
            {
                _queue.Add(message);
            }
        }

        public void DisplayMessages(string message, _RemoteEventMessage messageType, DsLoggingLevel loggingLevel)
        {
            QueueMessage(message);
            DisplayMessages(messageType, loggingLevel);
        }

        /// <summary>
        /// Sends the queued lines, none if nothing was queued, and empties the queue.
        /// </summary>
        public void DisplayMessages(_RemoteEventMessage messageType, DsLoggingLevel loggingLevel)
        {
            List<string> messages;
            lock (_queue)
            {
                messages = new List<string>(_queue);
                _queue.Clear();
            }
            RemoteMessageMediator.SendRemoteMessage(this, messages, messageType, loggingLevel);
        }
    }
}
