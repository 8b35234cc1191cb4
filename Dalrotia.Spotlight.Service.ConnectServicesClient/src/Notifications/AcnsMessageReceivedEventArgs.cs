/*
 * Carries a deserialized notification message to NotificationReceived subscribers.
 */
using System;
using Dalrotia.Acp.Messages;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Notifications
{
    public class AcnsMessageReceivedEventArgs : EventArgs
    {
        public Message Message { get; set; }
    }
}
