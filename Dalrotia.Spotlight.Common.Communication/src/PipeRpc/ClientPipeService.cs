/*
 * Manages one client named-pipe connection to the pipe in PipeName. Connect builds the stream on a
 * thread-pool thread and waits up to 15 seconds each for the pipe and the handshake. It then
 * attaches event and disconnect handlers and starts the messenger's reader loop. _connected
 * records a successful connect response, IsStreamConnected reflects the live messenger, and
 * IsConnected combines the two and can reconnect. SendCommand blocks on a thread-pool send that
 * carries the stored access token and resends once after reconnecting when the reply is empty. It
 * also forces a full collection before the next send after a reply longer than 10000 characters.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Communication.PipeRpc.Messaging;
using Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Development;
using Serilog;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc
{
    public abstract class ClientPipeService
    {
        /// <summary>
        /// Used for the pipe connect and the handshake wait. Sends use this value plus 10 ms.
        /// </summary>
        private static readonly TimeSpan ConnectionTimeout = TimeSpan.FromSeconds(15);

        private readonly INamedPipeTextStreamFactory _streamFactory;
        private readonly ITaskRunner _taskRunner;

        /// <summary>
        /// None whenever no stream is assigned. Set before the handshake completes and cleared by
        /// Disconnect.
        /// </summary>
        private Maybe<MessengerClient> _messenger;
        /// <summary>
        /// Set by a large reply and consumed at the start of the following SendCommand.
        /// </summary>
        private bool _gcCollectNeeded;
        /// <summary>
        /// Becomes true only when a Connect response is Success, and false on every Disconnect.
        /// </summary>
        private bool _connected;
        /// <summary>
        /// Taken from the successful connect response and stamped onto every outgoing command.
        /// </summary>
        private string _accessToken;
        /// <summary>
        /// Guards only IsConnected; Connect and Disconnect take no lock of their own here.
        /// </summary>
        private readonly object _lock = new object();
        private readonly ILogger _logger = LoggerFactory.GetLogger<ClientPipeService>(Component.Communication);


        protected ClientPipeService(INamedPipeTextStreamFactory streamFactory, ITaskRunner taskRunner)
        {
            _streamFactory = streamFactory;
            _taskRunner = taskRunner;
        }

        /// <summary>
        /// Gets whether the stream has reached a connected state.
        /// </summary>
        public bool IsStreamConnected => _messenger.HasValue(messenger => messenger.IsConnected);

        /// <summary>
        /// Gets the pipe name as assigned by the server at registration/connect time.
        /// </summary>
        protected string PipeName { get; set; }

        /// <summary>
        /// Gets whether the Client has been assigned a stream after a call to <see cref="Connect()"/> 
        /// </summary>
        private bool HasStream => _messenger.HasValue();

        /// <summary>
        /// Detaches both handlers before disposing the messenger. It does nothing to the messenger
        /// when none is assigned, but always clears _connected.
        /// </summary>
        public void Disconnect()
        {
            _logger.Verbose("ClientPipeService Disconnect {Name}", GetType().Name);
            _messenger.MatchSome(messenger =>
            {
                messenger.EventMessageReceived -= OnEventMessageReceived;
                messenger.Disconnected -= OnDisconnected;
                messenger.Dispose();
                _messenger = Maybe.None;
            });
            _connected = false;
        }

        /// <summary>
        /// Returns false if no connect succeeded. Example: _connected is true but the stream
        /// dropped, so the messenger is torn down. With reconnectIfConnectionLost set, one Connect
        /// is tried and its Success decides the result.
        /// </summary>
        protected bool IsConnected(bool reconnectIfConnectionLost)
        {
            lock (_lock)
            {
                if (!_connected)
                {
                    return false;
                }
                if (IsStreamConnected)
                {
                    return true;
                }
                Disconnect();
                if (reconnectIfConnectionLost && Connect().Response == EResponse.Success)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Has three cases: with no stream, the blocking connect's payload is parsed; with a live
        /// stream, Success is returned with the cached token; with a dead stream, ConnectionFailed
        /// is returned. An empty payload from ConnectStreamAsync parses as ConnectionFailed.
        /// </summary>
        protected DefaultResponse Connect()
        {
            _logger.Verbose("ClientPipeService Connect {Name}", GetType().Name);
            DefaultResponse responseMsg;
            if (!HasStream)
            {
                responseMsg = _taskRunner.RunOnThreadPoolThread(ConnectStreamAsync).Result.CreateResponse<DefaultResponse>();
                if (responseMsg == null)
                {
                    _logger.Error("ClientPipeService Connect: Invalid response {Name}", GetType().Name);
                    responseMsg = new DefaultResponse { Response = EResponse.ConnectionFailed };
                }
            }
            else if(IsStreamConnected)
            {
                _logger.Verbose("ClientPipeService connected {Name}", GetType().Name);
                responseMsg = new DefaultResponse { Response = EResponse.Success, Token = _accessToken };
            }
            else
            {
                _logger.Error("ClientPipeService not connected {Name}", GetType().Name);
                responseMsg = new DefaultResponse { Response = EResponse.ConnectionFailed };
            }

            // Only Success marks the client connected and stores the token. Only ConnectionFailed
            // tears the stream down; other codes leave the state unchanged.
            switch (responseMsg.Response)
            {
                case EResponse.Success:
                    _logger.Verbose("Client.Services Connect Success: {Name}", GetType().Name);
                    _connected = true;
                    _accessToken = responseMsg.Token;
                    break;

                case EResponse.UnknownError:
                    _logger.Error("Client.Services Connect-Response Error: {Name}", GetType().Name);
                    break;
                case EResponse.ConnectionFailed:
                    _logger.Warning("Client.Services Connect Error: {Name}", GetType().Name);
                    Disconnect();
                    break;
                case EResponse.AccessViolation:
                    _logger.Error("Client.Services Connect Denied: {Name}", GetType().Name);
                    break;
                default:
                    _logger.Error("Client.Services Connect invalid: {Name}", GetType().Name);
                    break;
            }

            return responseMsg;
        }

        /// <summary>
        /// Sets the method name on the message itself and blocks the calling thread until the send
        /// completes.
        /// </summary>
        protected string SendCommand(DefaultMessage args, string methodName)
        {
            args.Method = methodName;

            if (_gcCollectNeeded)
            {
                // Do not ever remove this GC.Collect
                _logger.Verbose("ClientPipeService SendRequest releasing memory {Name}", GetType().Name);
                _gcCollectNeeded = false;
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }

            // sending message to host
            _logger.Verbose("SendRequest: {FullName} method: {Name}", GetType().FullName, methodName);
            var result = _taskRunner.RunOnThreadPoolThread(() => SendCommandMessageAsync(args)).Result;
            _logger.Verbose("SendRequest result: {Res}", result);

            // The size is measured in characters of the reply. The collection is deferred to the
            // next call rather than run while the result is still in use.
            if (result.Length > 10000)  // need to release moved objects to large object heap
            {
                _gcCollectNeeded = true;
            }
            return result;
        }

        /// <summary>
        /// No-op by default; derived classes override it to handle event messages pushed by the
        /// host.
        /// </summary>
        protected virtual void OnEventMessageReceived(object sender, string message)
        {
        }

        /// <summary>
        /// Clears the messenger and _connected, so the next IsConnected(true) tries a fresh
        /// connection.
        /// </summary>
        private void OnDisconnected(object sender, EventArgs args)
        {
            Disconnect();
        }

        /// <summary>
        /// Returns an empty string when PipeName is missing or the pipe does not connect in time.
        /// Any existing messenger is disconnected first. Handlers are attached before
        /// StartReaderLoop, so messages read from the start of the loop reach them. On success the
        /// handshake reply becomes the connect payload.
        /// </summary>
        private async Task<string> ConnectStreamAsync()
        {
            if (string.IsNullOrEmpty(PipeName))
            {
                _logger.Error("{FullName}Received no PipeName and/or Token from ClientConnectionService {Name}", GetType().FullName, GetType().Name);
                return string.Empty;
            }
            _logger.Verbose("ConnectStream {Name}", GetType().Name);
            try
            {
                Disconnect();
                _logger.Verbose("Connecting to pipe {PipeName}", PipeName);
                var stream = _streamFactory.CreateClient(PipeName);

                if (!stream.Connect(ConnectionTimeout))
                {
                    stream.Dispose();
                    return string.Empty;
                }

                var messenger = new MessengerClient(stream, _taskRunner);
                _messenger = messenger;
                var result = await messenger.WaitForHandshakeAsync(ConnectionTimeout);
                return result.Match(
                    response =>
                    {
                        messenger.EventMessageReceived += OnEventMessageReceived;
                        messenger.Disconnected += OnDisconnected;
                        messenger.StartReaderLoop();
                        return response;
                    },
                    error =>
                    {
                        Disconnect();
                        return GetErrorResponse(error).CreatePayload();
                    });
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to connect stream");
                Disconnect();
                return GetErrorResponse(AsyncOperationError.GenericError).CreatePayload();
            }
        }

        /// <summary>
        /// tryReconnectCount bounds resends. With the default 1, an empty reply causes a
        /// disconnect, a reconnect and a resend with 0. A second empty reply is returned as is and
        /// the caller's CreateResponse turns it into ConnectionFailed.
        /// </summary>
        private async Task<string> SendCommandMessageAsync(DefaultMessage args, int tryReconnectCount = 1)
        {
            if (!IsConnected(true))
            {
                _logger.Verbose("SendMessage - not connected {Name}", GetType().Name);
                return string.Empty;
            }
            args.Token = _accessToken;
            var resMessage = args.CreatePayload();
            // With no messenger, a Cancelled error is produced, which maps to a ConnectionFailed
            // payload.
            var resultTask = await _messenger.Match(
                messenger => messenger.SendCommandAsync(resMessage, ConnectionTimeout + TimeSpan.FromMilliseconds(10)),
                () => Task.FromResult(Result<string, AsyncOperationError>.Error(AsyncOperationError.Cancelled)));

            return await resultTask.Match(
                async resRes =>
                {
                    if (!string.IsNullOrEmpty(resRes))
                    {
                        return resRes;
                    }
                    _logger.Warning("try resending {Message} count: {TryReconnectCount} {Name}", resMessage, tryReconnectCount, GetType().Name);
                    Disconnect();
                    if (tryReconnectCount > 0)
                    {
                        // The result of Connect is not checked here; the recursive call's
                        // IsConnected(true) decides whether the resend goes out.
                        Connect();
                        return await SendCommandMessageAsync(args, tryReconnectCount - 1);
                    }
                    _logger.Warning("SendMessage: empty response. Resend limit reached {Name}", GetType().Name);
                    return resRes;
                },
                error => Task.FromResult(GetErrorResponse(error).CreatePayload()));
        }

        /// <summary>
        /// Maps Cancelled to ConnectionFailed and Timeout to TimeOut. Every other error becomes
        /// UnknownError.
        /// </summary>
        private static DefaultResponse GetErrorResponse(AsyncOperationError error)
        {
            switch (error)
            {
                case AsyncOperationError.Cancelled:
                    return new DefaultResponse { Response = EResponse.ConnectionFailed };
                case AsyncOperationError.Timeout:
                    return new DefaultResponse { Response = EResponse.TimeOut };
            }
            return new DefaultResponse { Response = EResponse.UnknownError };
        }
    }
}
