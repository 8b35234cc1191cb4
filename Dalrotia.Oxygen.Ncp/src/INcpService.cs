/*
 * Disposable service contract to start, stop, send typed commands and raise message-updated
 * events.
 */
using System;
using Dalrotia.Oxygen.Ncp.Commands;

namespace Dalrotia.Oxygen.Ncp
{
    public interface INcpService : IDisposable
    {
        event EventHandler<MessageUpdatedEventArgs> MessageUpdated;
        void Start();
        void Stop();
        MessageBase<T> SendCommand<T>(MessageBase args);
    }
}
