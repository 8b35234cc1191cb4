/*
 * A connection opened with an OAuth token and closed on request, which reports incoming messages
 * and loss of connection through two events.
 */
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using System;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Notifications
{
    internal interface IAcnsConnection
    {
        event EventHandler Disconnected;

        event EventHandler<MessageReceivedEventArgs> MessageReceived;

        Task ConnectAsync(OAuthToken token);

        Task DisconnectAsync();
    }
}
