/*
 * A disposable connection whose address is fixed when it is created, so ConnectAsync takes no Uri;
 * it sends text and reports incoming messages and disconnection through events.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Notifications
{
    internal interface IWebSocketConnection : IDisposable
    {
        Task ConnectAsync();

        Task DisconnectAsync();

        Task SendAsync(string message, CancellationToken cancellationToken);

        event EventHandler<MessageReceivedEventArgs> MessageReceived;

        event EventHandler Disconnected;
    }
}
