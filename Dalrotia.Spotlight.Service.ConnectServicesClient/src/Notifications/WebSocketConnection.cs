/*
 * Manages one web socket at a time for a fixed URI. ConnectAsync releases any socket that is no
 * longer open, connects a new WebSocketWrapper with its own cancellation source, and hands it to a
 * thread-pool loop that raises MessageReceived for each text message. When that loop ends, or
 * DisconnectAsync is called, the socket's output is closed and the socket disposed. Disconnected
 * is raised only by the call that swaps that socket out of _socket, so each socket raises it at
 * most once. The factory binds each connection to a URI and the shared task runner.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Common.Guards;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Notifications
{
    internal sealed class WebSocketConnection : IWebSocketConnection
    {
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        public event EventHandler Disconnected;

        private readonly ILogger _logger = LoggerFactory.GetLogger<WebSocketConnection>();
        private readonly ITaskRunner _taskRunner;
        private readonly Uri _uri;

        private IWebSocket _socket;
        private CancellationTokenSource _cancellationTokenSource;

        internal WebSocketConnection(ITaskRunner taskRunner, Uri uri)
        {
            _taskRunner = taskRunner;
            _uri = uri;
        }

        /// <summary>
        /// A missing socket counts as closed.
        /// </summary>
        private bool IsOpen => _socket?.IsOpen ?? false;

        public async Task ConnectAsync()
        {
            // An open socket is kept, so a repeated ConnectAsync does nothing.
            if (IsOpen)
            {
                return;
            }

            // Cancels and disposes the previous socket and its source, which are no longer open,
            // before replacing them.
            ReleaseCurrentConnection();

            _logger.Debug("Trying to open new connection to {Uri}", _uri);

            var socket = new WebSocketWrapper();
            var cancellationTokenSource = new CancellationTokenSource();

            // The fields point at the new socket before the connect is awaited. If the connect
            // fails, they are released again and the exception is rethrown.
            _socket = socket;
            _cancellationTokenSource = cancellationTokenSource;

            try
            {
                await socket.ConnectAsync(_uri, cancellationTokenSource.Token);
            }
            catch
            {
                ReleaseCurrentConnection();
                throw;
            }

            // Completes once the background listening task has begun, not when listening ends.
            await StartListeningAsync(socket, cancellationTokenSource);
        }

        public Task DisconnectAsync()
        {
            // Captures the current socket and source; the private overload then works on that pair
            // even if the fields change meanwhile.
            return DisconnectAsync(_socket, _cancellationTokenSource);
        }

        public async Task SendAsync(string message, CancellationToken cancellationToken)
        {
            Guard.NotNull(message, nameof(message));

            var socket = _socket;
            // _socket is read once, so the open check and the send use the same socket.
            if (socket?.IsOpen != true)
            {
                throw new InvalidOperationException("Cannot send message on a disconnected socket");
            }

            await socket.SendTextAsync(message, cancellationToken);
        }

        public void Dispose()
        {
            _cancellationTokenSource?.Dispose();
            _socket?.Dispose();
        }

        private async Task DisconnectAsync(IWebSocket socket, CancellationTokenSource cancellationTokenSource)
        {
            cancellationTokenSource.SafeCancel();
            try
            {
                if (socket != null)
                {
                    await socket.CloseOutputAsync();
                }
            }
            finally
            {
                socket?.Dispose();
            }

            // Raises Disconnected only if _socket still holds this socket. If
            // ReleaseCurrentConnection or an earlier call already cleared it, or a newer socket
            // replaced it, nothing is raised.
            if (socket != null && Interlocked.CompareExchange(ref _socket, null, socket) == socket)
            {
                Disconnected?.Invoke(this, EventArgs.Empty);
            }
        }

        private void ReleaseCurrentConnection()
        {
            // Both fields are cleared before disposal, so a listening loop that ends later finds
            // _socket no longer equal to its socket and raises no Disconnected.
            var currentSocket = Interlocked.Exchange(ref _socket, null);
            var currentSource = Interlocked.Exchange(ref _cancellationTokenSource, null);

            currentSource.SafeCancel();
            currentSocket?.Dispose();
            currentSource?.Dispose();
        }

        private async Task StartListeningAsync(IWebSocket socket, CancellationTokenSource cancellationTokenSource)
        {
            var cancellationToken = cancellationTokenSource.Token;
            // Lets ConnectAsync wait until the background task has begun. If the token is already
            // cancelled at that point, the awaited task is cancelled and ConnectAsync throws.
            var tsc = new TaskCompletionSource<bool>();
            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                try
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        tsc.SetCanceled();
                    }
                    else
                    {
                        tsc.SetResult(true);
                        await HandleMessagesAsync(socket, cancellationToken);
                    }
                }
                finally
                {
                    // However the loop ends, the socket is closed through the disconnect path.
                    await DisconnectAsync(socket, cancellationTokenSource);
                }
            }, cancellationToken);

            await tsc.Task;
        }

        private async Task HandleMessagesAsync(IWebSocket socket, CancellationToken cancellationToken)
        {
            while (socket.IsOpen)
            {
                var data = await socket.ReceiveTextAsync(cancellationToken);
                // An empty result means a close frame or a failed receive, and it ends the loop.
                if (!data.HasValue())
                {
                    return;
                }

                MessageReceived?.Invoke(this, new MessageReceivedEventArgs { Message = data.ValueOrDefault() });
            }
        }
    }

    [ExportEx(typeof(IWebSocketConnectionFactory))]
    internal class WebSocketConnectionFactory : IWebSocketConnectionFactory
    {
        private readonly ITaskRunner _taskRunner;

        public WebSocketConnectionFactory(ITaskRunner taskRunner)
        {
            _taskRunner = taskRunner;
        }

        /// <summary>
        /// Each call returns a new, unconnected connection for the given URI.
        /// </summary>
        public IWebSocketConnection Create(Uri uri)
        {
            return new WebSocketConnection(_taskRunner, uri);
        }
    }
}
