/*
 * Client side of a line-based pipe protocol. It sends commands over a named pipe text stream and
 * matches each reply to its request by message id. StartReaderLoop runs a background loop that
 * reads lines and parses them as SerializedMessage; it raises EventMessageReceived for events and
 * completes the waiting TaskCompletionSource for command replies. When the loop ends, for any
 * reason, it raises Disconnected. WaitForHandshakeAsync reads one line directly from the same
 * stream the loop consumes. Dispose cancels the shared token, stops the loop, cancels pending
 * requests and then disposes the stream.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Messaging
{
    internal sealed class MessengerClient : IDisposable
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger<MessengerClient>(Component.Communication);
        private readonly ITaskRunner _taskRunner;
        private readonly INamedPipeClientTextStream _stream;
        private Task _readerLoop;
        /// <summary>
        /// Stored as an int so that Interlocked.Exchange can ensure Dispose runs only once.
        /// </summary>
        private int _isDisposed;

        /// <summary>
        /// Commands waiting for a reply, keyed by message id. An entry is added before the write,
        /// removed once a result is known, and cancelled when the reader loop stops.
        /// </summary>
        private readonly ConcurrentDictionary<string, TaskCompletionSource<string>> _pendingRequests =
            new ConcurrentDictionary<string, TaskCompletionSource<string>>();

        /// <summary>
        /// Shared by every read, write and the reader loop, and cancelled in Dispose.
        /// </summary>
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();

        public MessengerClient(INamedPipeClientTextStream stream, ITaskRunner taskRunner)
        {
            _stream = stream;
            _taskRunner = taskRunner;
        }

        public event EventHandler<string> EventMessageReceived;
        public event EventHandler Disconnected;

        public bool IsConnected => _stream.IsConnected;

        /// <summary>
        /// A second call does nothing. The loop runs on a thread-pool thread through the task
        /// runner.
        /// </summary>
        public void StartReaderLoop()
        {
            if (_readerLoop != null)
            {
                return;
            }
            _readerLoop = _taskRunner.RunOnThreadPoolThread(TryRunReaderLoopAsync);
        }

        public async Task<Result<string, AsyncOperationError>> WaitForHandshakeAsync(TimeSpan timeout)
        {
            // A timeout, cancellation or exception while reading becomes an AsyncOperationError
            // instead of throwing.
            var result = await TryRunAsync(() => _stream.ReadLineAsync(_cancel.Token), timeout, nameof(WaitForHandshakeAsync));
            // Succeeds only if the line parses and its id is the bare "0" that marks a handshake;
            // the message value is then returned. Any other message is logged and becomes
            // GenericError.
            return result.MatchSuccess(response => { return SerializedMessage.TryParse(response)
                                                            .ToMaybe()
                                                            .Where(msg => msg.Type == MessageType.Handshake)
                                                            .Select(msg => msg.Value)
                                                            .Match(Result<string,AsyncOperationError>.Success,
                                                                   () =>
                                                                   {
                                                                       Logger.Warning("Received message is not a handshake: {Message}", response);
                                                                       return AsyncOperationError.GenericError;
                                                                   }); });
        }
        
        /// <summary>
        /// Sends a command and waits up to the timeout for the reply that carries the same id. The
        /// reply is completed by OnMessageReceived on the reader loop, so StartReaderLoop must have
        /// been called first.
        /// </summary>
        public async Task<Result<string, AsyncOperationError>> SendCommandAsync(string message, TimeSpan timeout)
        {
            var msg = SerializedMessage.Create(message, MessageType.Command);
            var completionSource = new TaskCompletionSource<string>();
            Logger.Verbose("SendCommandAsync: {Message} , PipeName: {PipeName}", msg, _stream.PipeName);

            // The request is registered before writing, so a reply that arrives before the await
            // resumes still finds its completion source. TryAdd fails only if the id is already
            // pending.
            if (!_pendingRequests.TryAdd(msg.Id, completionSource))
            {
                Logger.Error("Trying to send the command {Id} which has already been sent {PipeName}", msg.Id, _stream.PipeName);
                return AsyncOperationError.GenericError;
            }
            var sendResult = await TrySendMessageAsync(msg);
            // A write error is returned at once without waiting. Otherwise the wait ends when a
            // reply arrives, when the timeout expires, or as Cancelled when StopReaderLoop cancels
            // the source.
            var result = sendResult.HasValue()
                             ? sendResult.ValueOrDefault()
                             : await TryRunAsync(() => completionSource.Task,
                                                 timeout,
                                                 "WaitForResponse message id " + msg.Id);

            // The entry is removed whatever the outcome, so a reply that arrives after a timeout
            // reaches the default branch of OnMessageReceived and is logged as unexpected.
            _pendingRequests.TryRemove(msg.Id, out _);
            return result;
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _isDisposed, 1) != 0)
            {
                return;
            }
            // Cancelling first lets a ReadLineAsync that is blocked in the reader loop return
            // before StopReaderLoop waits for it.
            _cancel.SafeCancel();
            StopReaderLoop();
            // The stream is disposed only after the loop has had its chance to finish.
            _stream.Dispose();
            _cancel.Dispose();
        }

        private void StopReaderLoop()
        {
            Logger.Verbose("Stopping reader loop {PipeName}", _stream.PipeName);
            if (_readerLoop == null)
            {
                return;
            }
            // Waits at most 500 ms; if the loop is still running, shutdown continues anyway.
            if (!_readerLoop.Wait(TimeSpan.FromMilliseconds(500)))
            {
                Logger.Warning("Reader loop task didn't finish in time");
            }
            lock (_pendingRequests)
            {
                foreach (var pendingRequest in _pendingRequests)
                {
                    Logger.Verbose("Clear pending message {Key}", pendingRequest.Key);
                    // Each cancelled source makes the waiting SendCommandAsync return Cancelled
                    // instead of waiting for its timeout.
                    pendingRequest.Value.TrySetCanceled();
                }

                _pendingRequests.Clear();
            }

            Logger.Information("Reader loop stopped: {PipeName}", _stream.PipeName);
        }

        private void OnMessageReceived(string rawMessage)
        {
            // Cancellation is checked before and after parsing, so nothing is dispatched once
            // Dispose has started.
            if (_cancel.IsCancellationRequested)
            {
                return;
            }

            var message = SerializedMessage
                          .TryParse(rawMessage)
                          .Match(msg => msg,
                                 err =>
                                 {
                                     Logger.Warning("Error parsing message on {PipeName}: {Error}. Message: {Message} ",
                                                    _stream.PipeName,
                                                    err,
                                                    rawMessage);
                                     return null;
                                 });

            if (message is null)
            {
                return;
            }
            // A message without an id cannot be matched to a request, so it is dropped.
            if (string.IsNullOrEmpty(message.Id))
            {
                Logger.Warning("Invalid message: {Message}", rawMessage);
                return;
            }
            if (_cancel.IsCancellationRequested)
            {
                return;
            }

            switch (message.Type)
            {
                case MessageType.Event:
                    Logger.Verbose("Invoking event message id {Id}", message.Id);
                    EventMessageReceived?.Invoke(this, message.Value);
                    break;
                // A command is treated as a reply only if its id is still pending. Late replies,
                // unknown ids, handshakes and Unknown types all fall through to the error log.
                case MessageType.Command when _pendingRequests.TryGetValue(message.Id, out var completionSource):
                    Logger.Verbose("Signaling message id {Id}", message.Id);
                    completionSource.TrySetResult(message.Value);
                    break;
                default:
                    Logger.Error("Unexpected {Type} message: {Message}", message.Type, rawMessage);
                    break;
            }
        }

        private async Task<Maybe<AsyncOperationError>> TrySendMessageAsync(SerializedMessage message)
        {
            try
            {
                // If the pipe is already disconnected, the call returns Cancelled without
                // attempting the write.
                if (!_stream.IsConnected)
                {
                    Logger.Verbose("Writing message was cancelled du to disconnected stream {Id}", message.Id);
                    return AsyncOperationError.Cancelled;
                }

                // Writes the wire form from ToString, for example "cmd-4201#len=5#hello".
                await _stream.WriteLineAsync(message.ToString(), _cancel.Token);
                return Maybe.None;
            }
            catch (OperationCanceledException e)
            {
                Logger.Verbose(e, "Writing message was cancelled {Id}", message.Id);
                return AsyncOperationError.Cancelled;
            }
            catch (Exception e)
            {
                Logger.Verbose(e, "Writing message failed {Id}", message.Id);
                return AsyncOperationError.GenericError;
            }
        }
        
        /// <summary>
        /// Every exception, including cancellation, ends in a warning log rather than escaping the
        /// task. Disconnected is raised after every exit, including one caused by Dispose.
        /// </summary>
        private async Task TryRunReaderLoopAsync()
        {
            try
            {
                Logger.Verbose("Starting reader loop");
                await RunReaderLoopInternalAsync();
                Logger.Verbose("Reader loop stopped for {PipeName}", _stream.PipeName);
            }
            catch (Exception e)
            {
                var reason = e is OperationCanceledException ? "cancelled" : "failed";
                Logger.Warning("RunReaderLoopInternalAsync {Reason} for {PipeName}: {Message}",
                               reason,
                               _stream.PipeName,
                               e.Message);
            }
            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// OrTimeout yields either the value or nothing when the timeout expires. Nothing maps to
        /// Timeout, cancellation maps to Cancelled, and any other exception maps to GenericError.
        /// </summary>
        async Task<Result<T, AsyncOperationError>> TryRunAsync<T>(Func<Task<T>> func, TimeSpan timeout, string operationName)
        {
            try
            {
                var result = await func().OrTimeout(_taskRunner, timeout);
                return result.Match<Result<T, AsyncOperationError>>(response =>
                                    {
                                        Logger.Verbose("Operation {Operation} successfully completed",
                                                       operationName);
                                        return response;
                                    },
                                    () =>
                                    {
                                        Logger.Warning("Timeout while executing operation {Operation}",
                                                       operationName);
                                        return AsyncOperationError.Timeout;
                                    });
            }
            catch (OperationCanceledException)
            {
                Logger.Warning("Cancelled operation {Operation}", operationName);
                return AsyncOperationError.Cancelled;
            }
            catch (Exception e)
            {
                Logger.Warning(e, "Error executing {Operation}", operationName);
                return AsyncOperationError.GenericError;
            }
        }

        private async Task RunReaderLoopInternalAsync()
        {
            var invalidMsgCount = 0;
            // Runs until the pipe disconnects, cancellation is requested, or too many empty lines
            // arrive.
            while (IsConnected && !_cancel.IsCancellationRequested)
            {
                Logger.Verbose("Waiting for message on {PipeName}...", _stream.PipeName);
                var message = await _stream.ReadLineAsync(_cancel.Token);
                // A null line while the pipe is still connected does not end the loop; it is
                // counted as invalid below.
                if (message is null && !IsConnected)
                {
                    Logger.Verbose("No longer connected, exiting reader loop {PipeName}", _stream.PipeName);
                    break;
                }
                if (!string.IsNullOrEmpty(message))
                {
                    Logger.Verbose("Received message: {Message}", message);
                    invalidMsgCount = 0;
                    OnMessageReceived(message);
                }
                else
                {
                    // Counts consecutive empty or null lines. The sixth one in a row makes the
                    // count 6, which is greater than 5 and ends the loop. Any non-empty line
                    // resets the count to 0.
                    invalidMsgCount++;
                    Logger.Warning("Invalid message for {PipeName}", _stream.PipeName);
                    if (invalidMsgCount > 5)
                    {
                        Logger.Error("Too many invalid messages ({InvalidMsgCount}) for {PipeName}",
                                     invalidMsgCount,
                                     _stream.PipeName);
                        break;
                    }
                }
            }
        }
    }
}
