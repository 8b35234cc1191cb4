using System;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Notifications
{
    /// <summary>
    /// Raw text message as received, before JSON deserialization.
    /// </summary>
    public class MessageReceivedEventArgs : EventArgs
    {
        /// <summary> Retrieves the message received by the web socket connection </summary>
        public string Message { get; set; }
    }
}
