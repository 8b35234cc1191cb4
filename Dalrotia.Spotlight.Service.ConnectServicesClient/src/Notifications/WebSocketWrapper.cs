/*
 * Adapts a client WebSocket created by SystemClientWebSocket to IWebSocket with text-only send and
 * receive. Receives go through WebSocketOperationPolicy, so failures come back as an empty result.
 * Connect and send let exceptions propagate, and closing the output logs and swallows them.
 */
using System;
using System.Text;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Notifications
{
    public class WebSocketWrapper : IWebSocket
    {
        private readonly System.Net.WebSockets.WebSocket _socket = SystemClientWebSocket.CreateClientWebSocket();
        private readonly ILogger _logger = LoggerFactory.GetLogger<WebSocketWrapper>();
        private readonly WebSocketOperationPolicy _operationPolicy = new WebSocketOperationPolicy();

        private readonly Lazy<ArraySegment<byte>> _receiveBuffer;

        public WebSocketWrapper()
        {
            // The 64 KB (65,536-byte) receive buffer is allocated on the first receive and reused
            // by every later one.
            _receiveBuffer = new Lazy<ArraySegment<byte>>(() => new ArraySegment<byte>(new byte[64 * 1024]));
        }

        public bool IsOpen => _socket.State == WebSocketState.Open;

        public Task ConnectAsync(Uri uri, CancellationToken cancellationToken)
        {
            return SystemClientWebSocket.ConnectAsync(_socket, uri, cancellationToken);
        }

        public async Task CloseOutputAsync()
        {
            try
            {
                // Sends a normal-closure frame with no cancellation; only the output side is
                // closed here.
                await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
            }
            catch (Exception e)
            {
                _logger.Warning(e, "Failed to close the socket output");
            }
        }

        public async Task SendTextAsync(string message, CancellationToken cancellationToken)
        {
            var bytes = Encoding.UTF8.GetBytes(message);
            var sendBuffer = new ArraySegment<byte>(bytes);

            await _socket.SendAsync(sendBuffer, WebSocketMessageType.Text, true, cancellationToken);
        }

        public async Task<Maybe<string>> ReceiveTextAsync(CancellationToken cancellationToken)
        {
            var buffer = _receiveBuffer.Value;
            WebSocketReceiveResult response;
            var receivedData = new StringBuilder();

            // A message larger than the buffer spans several receives. For example, a 100 KB
            // message needs at least two, and each chunk is decoded and appended until
            // EndOfMessage.
            do
            {
                var result = await _operationPolicy.TryAsync(
                    () => _socket.ReceiveAsync(buffer, cancellationToken),
                    nameof(_socket.ReceiveAsync));

                response = result.ValueOrDefault();
                // A failed receive or a close frame returns None and discards any text already
                // read for this message.
                if (response == null || response.MessageType == WebSocketMessageType.Close)
                {
                    return Maybe.None;
                }

                // Only the first Count bytes of the reused buffer belong to this receive.
                var messageSegment = Encoding.UTF8.GetString(buffer.Array ?? Array.Empty<byte>(), 0, response.Count);
                receivedData.Append(messageSegment);
            }
            while (!response.EndOfMessage);

            return receivedData.ToString();
        }

        public void Dispose()
        {
            _socket?.Dispose();
        }
    }
}
