/*
 * Keeps one WebSocket connection to the notification endpoint named in the backend configuration
 * and subscribes it with the caller's OAuth token. It relays the socket's message and disconnect
 * events to its own subscribers. ConnectAsync first tears down any previous connection, then
 * creates a new socket and wires its handlers before opening it. Once the socket is open, it sends
 * a SUBSCRIBE request with session and authorization headers. DisposeConnectionAsync takes the
 * current connection out of the field atomically, so only the caller that gets it unhooks and
 * disposes it.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Acp.Messages;
using Dalrotia.Spotlight.Common.Utils.Logging.Sensitive;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;
using Dalrotia.Spotlight.Service.ConnectServicesClient.DataObjects;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Claims;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Notifications
{
    [ExportEx(typeof(IAcnsConnection))]
    class AcnsConnection: IAcnsConnection
    {
        private readonly IWebSocketConnectionFactory _webSocketConnectionFactory;
        private readonly IBackendConfiguration _backendConfiguration;
        private readonly IJsonWebTokenDeserializer _jsonWebTokenDeserializer;
        private readonly IDelicateLogger _logger;
        /// <summary>
        /// Replaced on every ConnectAsync; null before the first connect and for the moment the
        /// previous connection is being torn down.
        /// </summary>
        private IWebSocketConnection _webSocketConnection;

        /// <inheritdoc />
        public event EventHandler Disconnected;

        /// <inheritdoc />
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        public AcnsConnection(
            IWebSocketConnectionFactory webSocketConnectionFactory,
            IBackendConfiguration backendConfiguration,
            IDelicateLoggerFactory loggerFactory,
            IJsonWebTokenDeserializer jsonWebTokenDeserializer)
        {
            _webSocketConnectionFactory = webSocketConnectionFactory;
            _backendConfiguration = backendConfiguration;
            _jsonWebTokenDeserializer = jsonWebTokenDeserializer;
            _logger = loggerFactory.CreateLogger<AcnsConnection>();
        }

        public async Task ConnectAsync(OAuthToken token)
        {
            // Tearing down the old socket first means its events stop reaching this object and
            // only one live connection is kept.
            await DisposeConnectionAsync();

            _webSocketConnection = _webSocketConnectionFactory.Create(_backendConfiguration.AcnsUri);
            // Handlers are attached before opening, so events raised during or right after the
            // connect are not lost.
            _webSocketConnection.Disconnected += WebSocketConnectionDisconnected;
            _webSocketConnection.MessageReceived += WebSocketConnectionMessageReceived;
            await _webSocketConnection.ConnectAsync();
            // The subscription can only be sent once the socket is open, which the awaited
            // ConnectAsync above ensures.
            await SubscribeAsync(token);
        }

        /// <summary>
        /// Closes the current socket but neither detaches its handlers nor disposes it; the next
        /// ConnectAsync does that. Returns a completed task when no connection was ever made.
        /// </summary>
        public Task DisconnectAsync()
        {
            return _webSocketConnection?.DisconnectAsync() ?? Task.CompletedTask;
        }

        private async Task SubscribeAsync(OAuthToken authToken)
        {
            var subscribeRequest = CreateSubscribeRequest(authToken);
            var json = AcpMessageSerializer.Instance.SerializeToJson(subscribeRequest);

            _logger.Information("WebSocket sending message: {message}", json);
            await _webSocketConnection.SendAsync(json, CancellationToken.None);
        }

        private Request CreateSubscribeRequest(OAuthToken authToken)
        {
            var ret = Request.Create("SUBSCRIBE", "launcher", "/notifications");
            // The null-conditional chain gives a null session value instead of throwing when the
            // token cannot be read or has no payload or device id.
            var token = _jsonWebTokenDeserializer.Deserialize<JwtPayload>(authToken.AccessToken);
            ret.Headers.Append("X-Dalrotia-Session",  token?.Payload?.DeviceId);
            ret.Headers.Append("Authorization", authToken.ToAuthHeader()?.ToString());
            return ret;
        }

        private void WebSocketConnectionMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            _logger.Information("WebSocket message received: {message}", e.Message);
            // Re-raised with this object as sender and the socket's arguments passed on unchanged.
            MessageReceived?.Invoke(this, e);
        }

        private void WebSocketConnectionDisconnected(object sender, EventArgs e)
        {
            _logger.Warning("WebSocket connection is disconnected.");
            Disconnected?.Invoke(this, e);
        }

        private async Task DisposeConnectionAsync()
        {
            // The atomic swap to null means two overlapping calls cannot both detach and dispose
            // the same connection; the second one sees null and returns.
            var connection = Interlocked.Exchange(ref _webSocketConnection, null);
            if (connection == null)
                return;

            connection.Disconnected -= WebSocketConnectionDisconnected;
            connection.MessageReceived -= WebSocketConnectionMessageReceived;
            await connection.DisconnectAsync();
            connection.Dispose();
        }
    }
}
