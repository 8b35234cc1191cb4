/*
 * A disposable text socket: it connects to a Uri, sends and receives text, closes its output side,
 * and reports IsOpen. ReceiveTextAsync returns a Maybe, so a receive can yield no text.
 */
using Dalrotia.Functional;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Notifications
{
    public interface IWebSocket : IDisposable
    {
        bool IsOpen { get; }

        Task ConnectAsync(Uri uri,CancellationToken cancellationToken);

        Task CloseOutputAsync();

        Task SendTextAsync(string message, CancellationToken cancellationToken);
        
        Task<Maybe<string>> ReceiveTextAsync(CancellationToken cancellationToken);
    }
}
