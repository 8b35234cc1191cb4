/*
 * Hosts the server end of a named-pipe RPC channel. Connect starts a thread-pool accept task that
 * creates a host stream, waits for a client, sends a handshake with AccessToken, marks the stream
 * ready and reads lines in a loop. Each parsed line is handled on its own task: the method is
 * resolved on ParentType, the token and any session are checked, then the method is invoked on
 * ParentObject and answered on the same stream. Events go to every ready stream, either directly
 * or through the event loop. All connections share one cancellation source, which Disconnect
 * cancels, waits on and replaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Communication.PipeRpc.Messaging;
using Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Threading;
using Serilog;
using Serilog.Events;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc
{
    public abstract class HostPipeService : IDisposable
    {
        /// <summary>
        /// Upper bound on how long Disconnect waits for the connection tasks after cancelling them.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);
        
        private readonly INamedPipeTextStreamFactory _streamFactory;
        private readonly PipeOperationPolicy _pipeOperationPolicy;
        private readonly IAsyncEventLoop _eventLoop;

        private readonly ITaskRunner _taskRunner;

        /// <summary>
        /// Shared by every connection task: a stream is added before a client connects, and it only
        /// receives events once SetReady runs after the handshake.
        /// </summary>
        protected ServerStreamCollection ServerStreams { get; } = new ServerStreamCollection();

        protected HostPipeService(INamedPipeTextStreamFactory streamFactory, IAsyncEventLoop eventLoop, ITaskRunner taskRunner)
        {
            _streamFactory = streamFactory;
            // Field initializers run before the constructor body, so _logger is already assigned
            // when it is handed to the policy here.
            _pipeOperationPolicy = new PipeOperationPolicy(_logger);
            _eventLoop = eventLoop;
            _taskRunner = taskRunner;
        }

        /// <summary>
        /// ParentType is where incoming method names are resolved and ParentObject is the instance
        /// they are invoked on. If the target is null for an instance method, Invoke throws, and
        /// ExecuteMethod turns that into a failed response.
        /// </summary>
        public Type ParentType { get; set; }
        public object ParentObject { get; set; }

        /// <summary>
        /// If set, events will be sent in the same order as they are enqueued.
        /// NOTE: this has to be set BEFORE calling Connect for the first time. 
        /// </summary>
        public bool IsStrictEventOrdering { get; set; }
        
        /// <summary>
        /// Null until the first Connect and again after Disconnect; while it is null, IsTokenValid
        /// rejects every request token.
        /// </summary>
        protected string AccessToken { get; private set; }
        
        protected CancellationToken CancellationToken => _cancel.Token;
        
        private readonly ILogger _logger = LoggerFactory.GetLogger<HostPipeService>(Component.Communication);

        /// <summary>
        /// Counter for EnqueueEvent's task ids, updated with Interlocked because events can be
        /// queued from several threads.
        /// </summary>
        private int _queuedTaskIndex;

        private readonly ConnectionTasks _connectionTasks = new ConnectionTasks();
        
        /// <summary>
        /// One source for all connections, so cancelling it stops every accept and read loop
        /// together; Disconnect replaces it so that a later Connect does not start already
        /// cancelled.
        /// </summary>
        private CancellationTokenSource _cancel = new CancellationTokenSource();
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the cancellation source is released here; each stream is disposed by its own
        /// connection task.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _cancel?.Dispose();
            }
        }

        /// <summary>
        /// The token is assigned before the accept task is queued, so a client that connects at
        /// once gets it in the handshake; a token kept from an earlier Connect is reused until
        /// Disconnect clears it.
        /// </summary>
        protected void Connect(string pipeName, bool allowMultipleClients)
        {
            if (AccessToken == null)
            {
                _logger.Verbose("HostPipeService start, creating a new AccessToken {PipeName}", pipeName);
                AccessToken = Guid.NewGuid().ToString();
            }
            else
            {
                _logger.Verbose("HostPipeService start, AccessToken already exists {PipeName}", pipeName);
            }

            // Only the first accept task is started here; further ones are chained from
            // WaitForHostPipeConnectionAsync when multiple clients are allowed.
            StartNewConnection(pipeName, allowMultipleClients);

            // The event loop is started only in strict mode and is given the current shared token.
            if (IsStrictEventOrdering)
            {
                _eventLoop.StartProcessing(CancellationToken);
            }
        }

        protected void Disconnect()
        {
            // Order matters: cancel first so the accept and read loops exit, wait up to Timeout
            // for them, and prune closed streams. Then replace the source and clear the token, so
            // the next Connect starts with a fresh source and a new AccessToken.
            _cancel.SafeCancel();

            _connectionTasks.WaitForRemainingTasks(Timeout);
            ServerStreams.RemoveDisconnected();

            _cancel.Dispose();
            _cancel = new CancellationTokenSource();

            AccessToken = null;
        }

        protected async Task SendEventAsync(DefaultArgs arguments)
        {
            // Sends to all ready streams concurrently and completes when every send has finished;
            // streams that dropped after becoming ready are skipped with a warning. The payload is
            // built separately for each stream.
            await Task.WhenAll(ServerStreams.GetReadyStreams()
                .Where(stream =>
                {
                    if (!stream.IsConnected)
                    {
                        _logger.Warning("Cannot send event '{EventInfo}' to pipe '{PipeName}' because pipe is not connected", arguments.CreatePayload(), stream.PipeName);
                        return false;
                    }

                    return true;
                })
                .Select(stream => SendResponseAsync(SerializedMessage.Create(arguments.CreatePayload(), MessageType.Event), stream)));
        }

        protected void EnqueueEvent(DefaultArgs args)
        {
            // Increment returns the new value, so subtracting one gives zero-based ids: the first
            // call for a method named Ping yields "Ping-0", the next "Ping-1".
            var taskIndex = Interlocked.Increment(ref _queuedTaskIndex) - 1;
            var taskId = $"{args.Method}-{taskIndex}";
            
            _logger.Verbose("Queueing task: {Task}", taskId);
            
            // Sending is deferred to the event loop, which Connect starts only when
            // IsStrictEventOrdering is set.
            _eventLoop.Enqueue(async () =>
            {
                _logger.Verbose("Dequeued task: {Task}", taskId);
                await SendEventAsync(args);
            });
        }

        private void StartNewConnection(string pipeName, bool allowMultipleClients)
        {
            // The task is recorded so that Disconnect can wait for it.
            _connectionTasks.Add(_taskRunner.RunOnThreadPoolThread(() => ConnectAsync(pipeName, allowMultipleClients)));
        }

        private async Task SendResponseAsync(SerializedMessage message, INamedPipeHostTextStream stream)
        {
            var pipeName = stream.PipeName;

            _logger.Verbose("HostPipeService SendResponse (packet:{Id}) {PipeName}", message.Id, pipeName);
            // An empty payload is only logged; it is still written.
            if (message.IsEmpty)
            {
                _logger.Warning("HostPipeService SendResponse (packet:{Id}) empty payload", message.Id);
            }
            
            // A message for a closed stream, or one sent after cancellation, is dropped with a
            // warning and no exception.
            if (!stream.IsConnected || _cancel.IsCancellationRequested)
            {
                var reason = _cancel.IsCancellationRequested ? "cancelled" : "disconnected";
                _logger.Warning("HostPipeService SendResponse {Reason} for packet: {Id} on pipe {PipeName}", reason, message.Id, pipeName);
                return;
            }
            
            // The drain wait and the write both run inside the policy, which is given the
            // operation name and the pipe and message ids.
            await _pipeOperationPolicy.TryAsync(async () =>
            {
                _logger.Verbose("HostPipeService SendResponse (packet:{Id}) waiting for pipe drain...{PipeName}", message.Id, pipeName);
                stream.WaitForPipeDrain();
                _logger.Verbose("HostPipeService SendResponse (packet:{Id}) writing...", message.Id);
                await stream.WriteLineAsync(message.ToString(), CancellationToken);
                _logger.Verbose("HostPipeService for pipe {PipeName} SendResponse message {Message}", pipeName, message.Id);
            }, "WriteLineAsync", $"PipeName: {pipeName}, messageId: {message.Id}");
        }

        /// <summary>
        /// Reply overload: wraps the payload in a message created from the original request.
        /// </summary>
        private Task SendResponseAsync(SerializedMessage request, string payload, INamedPipeHostTextStream stream)
        {
            return SendResponseAsync(SerializedMessage.Create(request, payload), stream);
        }

        private async Task HandleMessageReceivedAsync(SerializedMessage message, INamedPipeHostTextStream stream)
        {
            _logger.Verbose("HostPipeService handling received message: {PipeName} {Message}", stream.PipeName, message.Id);

            var msgEnvelope = MessageEnvelope.Deserialize(message.Value);
            // Method lookup runs before the connection, token and session checks, so an unknown
            // method gets a NotImplementedResponse even when the token is wrong. IsNull and
            // IsPublic tell whether a method was found and whether it is public.
            if (!msgEnvelope.TryExtractMethod(ParentType, out var methodInfo))
            {
                await SendResponseAsync(message, new NotImplementedResponse
                {
                    MethodName = msgEnvelope.Message.Method,
                    IsNull = methodInfo == null,
                    IsPublic = methodInfo != null && methodInfo.IsPublic
                }.CreatePayload(), stream);
                return;
            }

            // Checked after the lookup so that a closed or cancelled connection never runs the
            // method.
            if (!stream.IsConnected || _cancel.IsCancellationRequested)
            {
                _logger.Warning("HostPipeService dropping cancelled message: {PipeName} {Message}", stream.PipeName, message.Id);
                return;
            }
            
            // A bad token gets a plain Failed response, and the method does not run.
            if (!IsTokenValid(msgEnvelope.Message.Token))
            {
                _logger.Error("Unknown token for pipe {PipeName}", stream.PipeName);
                await SendResponseAsync(message, new DefaultResponse { Response = EResponse.Failed }.CreatePayload(), stream);
                return;
            }

            // Session-bound arguments may only target the caller's own session: the requested id
            // must be non-negative and equal to the session captured from the pipe client.
            if (msgEnvelope.Message is ISessionBoundArgs sessionBoundArgs && !IsSessionOwnedByCaller(sessionBoundArgs.SessionId, stream))
            {
                _logger.Error("Session mismatch for pipe {PipeName} method {Method}: requested {SessionId}, caller session {CallerSessionId}",
                    stream.PipeName, msgEnvelope.Message.Method, sessionBoundArgs.SessionId, stream.CallerSessionId);
                await SendResponseAsync(message, new DefaultResponse { Response = EResponse.Failed }.CreatePayload(), stream);
                return;
            }

            // The process id sent in the arguments is overwritten with the id captured from the
            // pipe, so the handler sees the process that actually connected.
            if (msgEnvelope.Message is ConnectionCreateServiceArgs connectionCreateServiceArgs)
            {
                connectionCreateServiceArgs.ClientProcessId = (int)stream.CallerProcessId;
            }

            // The subclass hook runs only for requests that passed every check, just before the
            // method is invoked.
            OnMessageReceived();
            var result = ExecuteMethod(methodInfo, msgEnvelope);

            await SendResponseAsync(message, result.CreatePayload(), stream);
        }

        private bool IsTokenValid(string token)
        {
            // Both values must be non-blank and match exactly (ordinal, case-sensitive).
            return !String.IsNullOrWhiteSpace(token) && !String.IsNullOrWhiteSpace(AccessToken) && token.Equals(AccessToken);
        }
        
        private static bool IsSessionOwnedByCaller(int sessionId, INamedPipeHostTextStream stream)
        {
            // Example: a caller in session 2 may use SessionId 2, but not 3 or -1.
            return sessionId >= 0 && sessionId == (int)stream.CallerSessionId;
        }

        private DefaultMessage ExecuteMethod(MethodInfo mi, MessageEnvelope msg)
        {
            try
            {
                // A method with parameters receives the deserialized message as its single
                // argument, and a parameterless one is called with null. A non-void return value
                // is cast to DefaultMessage.
                var parameters = mi.GetParameters().Length == 0 ? null : new object[] { msg.Message };
                return mi.ReturnType == typeof(void) ? ExecuteVoidMethod(mi, parameters) : (DefaultMessage)mi.Invoke(ParentObject, parameters);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Unhandled exception executing method {Method}", msg.Message.Method);
                return new UnhandledExceptionResponse { Response = EResponse.Failed, Message = ex.Message };
            }
        }

        private DefaultResponse ExecuteVoidMethod(MethodInfo mi, object[] parameters)
        {
            mi.Invoke(ParentObject, parameters);
            return new DefaultResponse { Response = EResponse.Ok };
        }

        private async Task ConnectAsync(string pipeName, bool allowMultipleClients)
        {
            _logger.Verbose("HostPipeService Communication started {PipeName}", pipeName);

            INamedPipeHostTextStream serverStream = null;
            try
            {
                // The stream is registered, not yet ready, before the wait, so it is tracked even
                // if no client arrives; the RemoveDisconnected call at the end removes it.
                serverStream = _streamFactory.CreateHost(pipeName);
                ServerStreams.Add(serverStream);
                if (await WaitForHostPipeConnectionAsync(serverStream, allowMultipleClients))
                {
                    _logger.Verbose("HostPipeService connected {PipeName}", pipeName);

                    // The handshake gives the client the current AccessToken, which IsTokenValid
                    // later requires on each request.
                    var response = SerializedMessage.Create(new DefaultResponse { Token = AccessToken, Response = EResponse.Ok }.CreatePayload(), MessageType.Handshake);

                    // Send handshake packet
                    await SendResponseAsync(response, serverStream);

                    try
                    {
                        // Marked ready only after the handshake, so events never reach a client
                        // that has not yet received its token.
                        ServerStreams.SetReady(serverStream);

                        // Wait for the next packet
                        await ProcessMessagesAsync(serverStream);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, "HostPipeService Waiting for new message or processing the current message failed on {PipeName}", pipeName);

                        // A failure on one connection cancels the shared source, and with it every
                        // other connection.
                        _cancel.SafeCancel();
                    }

                    _logger.Verbose("HostPipeService stopped reading from pipe: {PipeName}", pipeName);
                }

                // Also reached when the wait or the validation failed; an open stream is
                // disconnected here, disposed in finally and then pruned.
                if (serverStream.IsConnected) {
                    serverStream.Disconnect();
                }

                _logger.Verbose("HostPipeService closed: {PipeName}", pipeName);
            }
            finally
            {
                serverStream?.Dispose();
            }
            
            ServerStreams.RemoveDisconnected();
            _logger.Verbose("HostPipeService Communication stopped {PipeName}", pipeName);
        }

        private async Task<bool> WaitForHostPipeConnectionAsync(INamedPipeHostTextStream stream, bool allowMultipleClients)
        {
            var result = await _pipeOperationPolicy.TryAsync(() => stream.WaitForConnectionAsync(CancellationToken), "WaitForConnectionAsync");

            // The next accept task starts as soon as this wait ends, whether it succeeded or not,
            // unless cancelled, so a new client can connect while this one is served.
            if (allowMultipleClients && !_cancel.IsCancellationRequested)
            {
                _logger.Verbose("HostPipeService multiple connections are allowed, starting a new connection {PipeName}", stream.PipeName);
                StartNewConnection(stream.PipeName, allowMultipleClients: true);
            }

            // Short-circuits: the signature check runs only after a successful wait, and the
            // caller capture only for a valid signature. The captured caller later supplies the
            // session and process ids.
            return result && stream.IsSignatureValid() && stream.TryCaptureCaller();
        }

        private async Task ProcessMessagesAsync(INamedPipeHostTextStream stream)
        {
            // Reads that return no value (error, cancellation or end of stream) are tolerated up
            // to ten in a row; any read with a value resets the count.
            const int MaximumConsecutiveReadsWithoutResult = 10;

            var stoppedAfterNoReadResult = false;
            var consecutiveReadsWithoutResult = 0;

            while (stream.IsConnected && !stoppedAfterNoReadResult && !_cancel.IsCancellationRequested)
            {
                _logger.Verbose("Waiting for receiving messages on pipe: {PipeName}", stream.PipeName);

                var line = await  _pipeOperationPolicy.TryAsync(() => stream.ReadLineAsync(CancellationToken),"ReadLineAsync", "PipeName: " + stream.PipeName);

                line.Match(
                    value =>
                    {
                        consecutiveReadsWithoutResult = 0;

                        SerializedMessage
                            .TryParse(value)
                            .Match(
                                message =>
                                {
                                    _logger.Verbose("HostPipeService received: {PipeName} {Message}", stream.PipeName, message.Id);
                                    // Each message is handled on its own thread-pool task, so the
                                    // loop keeps reading and replies may go out in a different
                                    // order than the requests came in.
                                    _taskRunner.StartOnThreadPoolThread(() => HandleMessageReceivedAsync(message, stream), _cancel.Token);
                                }, error =>
                                {
                                    _logger.Warning("Error parsing message on {PipeName}: {Error}. Message: {Message} ", stream.PipeName, error, value);
                                });
                    },
                    () =>
                    {
                        // Example: after nine reads without a value, the tenth sets the flag and
                        // the loop exits at its next check.
                        var consecutiveAttempts = consecutiveReadsWithoutResult + 1;
                        consecutiveReadsWithoutResult = consecutiveAttempts;

                        if (consecutiveAttempts >= MaximumConsecutiveReadsWithoutResult)
                        {
                            stoppedAfterNoReadResult = true;
                            _logger.Verbose("HostPipeService stopping read loop on {PipeName}: no line after {ConsecutiveAttempts} consecutive reads without a value (read error, cancellation, or end of stream).", stream.PipeName, consecutiveReadsWithoutResult);
                        }
                    });
            }

            // Error is used only when none of the loop's stop conditions holds at this point; an
            // exit by the read limit, a disconnect or cancellation is logged at Information.
            var stopReason = !stoppedAfterNoReadResult && stream.IsConnected && !_cancel.IsCancellationRequested ? LogEventLevel.Error : LogEventLevel.Information;

            _logger.Write(stopReason,
                "Stopped listening for messages. Stream connected: {StreamConnected}. Cancelled: {Cancelled}", stream.IsConnected, _cancel.IsCancellationRequested);
        }

        protected abstract void OnMessageReceived();
        
        /// <summary>
        /// Tracks the per-connection tasks started by the accept loop,
        /// so shutdown can wait briefly for them to finish.
        /// </summary>
        private sealed class ConnectionTasks
        {
            private readonly object _lockObject = new object();
            private readonly List<Task> _connectionTasks = new List<Task>();

            public void Add(Task connectionTask)
            {
                lock (_lockObject)
                {
                    _connectionTasks.Add(connectionTask);
                }
            }

            public void WaitForRemainingTasks(TimeSpan timeout)
            {
                lock (_lockObject)
                {
                    try
                    {
                        // WaitAll returns false on timeout without throwing. The lock is held for
                        // the whole wait, so Add blocks until the wait ends.
                        Task.WaitAll(_connectionTasks.ToArray(), timeout);
                    }
                    catch (AggregateException ex)
                    {
                        // Faults made up only of cancellations are expected after Disconnect
                        // cancels, and they are swallowed; any other fault is rethrown.
                        if (ex.InnerExceptions.Any(e => !(e is OperationCanceledException)))
                            throw;
                    }
                    finally
                    {
                        // Cleared even after a timeout or a rethrow, so tasks that are still
                        // running are no longer tracked.
                        _connectionTasks.Clear();
                    }
                }
            }
        }
    }
}
