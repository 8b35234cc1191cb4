/*
 * Keeps one notification connection open with the current OAuth token and turns its messages into
 * cache invalidations and NotificationReceived events. StartAsync marks the manager started,
 * subscribes to the token feed so that a token differing from the last one used triggers a
 * reconnect, and then connects. Disconnects, resumes and unauthorized replies also call
 * ReconnectAsync. That method lets only one reconnect run at a time through _connectionInProgress.
 * ReconnectInternalAsync loops fetching a token and connecting, waiting on the delay awaiter
 * between failures, until it connects or StopAsync clears _started.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Reactive.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Acp.Messages;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core;
using Dalrotia.Spotlight.Service.Core.Caching;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Notifications
{
    [ExportEx(typeof(IAcnsConnectionManager))]
    [ExportEx(typeof(IManagedService))]
    internal class AcnsConnectionManager : IAcnsConnectionManager, IAsyncResumable
    {
        /// <summary>
        /// Immediate connects at once. Delayed first waits on the delay awaiter and is used after
        /// disconnects and rejected tokens.
        /// </summary>
        private enum Mode
        {
            Immediate,
            Delayed,
        }

        /// <summary>
        /// Used only in log messages to show why a reconnect ran.
        /// </summary>
        private enum ReconnectReason
        {
            InitialConnect,
            Disconnected,
            TokenChanged,
            TokenInvalidated,
            Resumed,
        }

        public event EventHandler<AcnsMessageReceivedEventArgs> NotificationReceived;

        private readonly Lazy<IOAuthTokenProvider> _authTokenProvider;
        private readonly IAcnsConnection _acnsConnection;
        private readonly IDelayAwaiter _delayAwaiter;
        private readonly ICacheInvalidator _cacheInvalidator;
        private readonly ITaskRunner _taskRunner;
        private readonly IEqualityComparer<OAuthToken> _tokenEqualityComparer;
        private readonly Lazy<IOAuthTokenFeed> _authTokenFeed;

        private readonly ILogger _logger = LoggerFactory.GetLogger<AcnsConnectionManager>();
        private readonly WebSocketOperationPolicy _operationPolicy = new WebSocketOperationPolicy();
        /// <summary>
        /// Token used by the latest connect attempt. The feed filter compares against it, and a 401
        /// reply marks it expired.
        /// </summary>
        private OAuthToken _token;
        /// <summary>
        /// Set to 1 through Interlocked while a reconnect runs; any other reconnect request
        /// arriving meanwhile is dropped.
        /// </summary>
        private int _connectionInProgress;
        /// <summary>
        /// 1 between StartAsync and StopAsync. It keeps the connect loop running and lets
        /// Disconnected events trigger a reconnect.
        /// </summary>
        private int _started;
        private volatile bool _isDisposed;
        private IDisposable _tokenSubscription;

        public AcnsConnectionManager(
            Lazy<IOAuthTokenProvider> authTokenProvider,
            IAcnsConnection acnsConnection,
            IWebRequestDelayFactory delayAwaiterFactory,
            ICacheInvalidator cacheInvalidator,
            IEqualityComparer<OAuthToken> tokenEqualityComparer,
            Lazy<IOAuthTokenFeed> authTokenFeed,
            ITaskRunner taskRunner)
        {
            _authTokenProvider = authTokenProvider;
            _acnsConnection = acnsConnection;
            _tokenEqualityComparer = tokenEqualityComparer;
            _authTokenFeed = authTokenFeed;
            _delayAwaiter = delayAwaiterFactory.CreateAwaiter();
            _cacheInvalidator = cacheInvalidator;
            _taskRunner = taskRunner;

            // Handlers are attached once here, so a disconnect reported before StartAsync is
            // ignored by the _started check.
            _acnsConnection.MessageReceived += AcnsConnectionMessageReceived;
            _acnsConnection.Disconnected += AcnsConnectionDisconnected;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException(nameof(AcnsConnectionManager));
            }

            // Only the first caller moves _started from 0 to 1. Later calls log and return until
            // StopAsync resets it.
            if (Interlocked.CompareExchange(ref _started, 1, 0) != 0)
            {
                _logger.Warning("Unable to start ACNS connection - it's already been started");
                return;
            }

            // The filter skips feed values equal to the token last connected with, so repeating
            // the current token causes no reconnect. Subscribe runs this async lambda without
            // awaiting it, so the catch here is what handles a cancelled reconnect.
            _tokenSubscription = _authTokenFeed.Value.Where(x => !_tokenEqualityComparer.Equals(_token, x)).Subscribe(async _ =>
            {
                try
                {
                    await ReconnectAsync(Mode.Immediate, ReconnectReason.TokenChanged, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    _logger.Debug("Reconnecting AcnsConnection after token change was canceled");
                }
            });

            await ReconnectAsync(Mode.Immediate, ReconnectReason.InitialConnect, cancellationToken);
        }

        public Task ResumeAsync(CancellationToken cancellationToken)
        {
            // Only a started, undisposed manager reconnects. The method returns at once while the
            // reconnect runs on a thread-pool thread.
            if (_started == 1 && !_isDisposed)
            {
                _taskRunner.StartOnThreadPoolThread(() => ReconnectOnResumeAsync(cancellationToken));
            }

            return Task.CompletedTask;
        }

        public async Task StopAsync()
        {
            // Clearing _started first ends the connect loop after its current pass and keeps the
            // disconnect below from triggering a reconnect.
            _started = 0;
            _tokenSubscription?.Dispose();
            await _acnsConnection.DisconnectAsync();
        }

        private async Task ReconnectOnResumeAsync(CancellationToken cancellationToken)
        {
            try
            {
                await ReconnectAsync(Mode.Immediate, ReconnectReason.Resumed, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                _logger.Debug("Reconnecting AcnsConnection after resume was canceled");
            }
        }

        private async Task ReconnectAsync(Mode mode, ReconnectReason reason, CancellationToken cancellationToken)
        {
            // A concurrent request is dropped, not queued; for example, a Disconnected event
            // raised during the initial connect is only logged.
            if (Interlocked.CompareExchange(ref _connectionInProgress, 1, 0) != 0)
            {
                _logger.Debug("Reconnecting AcnsConnection skipped, already in progress. Reason: {Reason}", reason);
                return;
            }

            _logger.Information("Reconnecting AcnsConnection. Reason: {Reason}", reason);
            try
            {
                await ReconnectInternalAsync(mode, cancellationToken);
            }
            finally
            {
                // Cleared in finally so a cancelled or failed attempt does not block later
                // reconnects.
                _connectionInProgress = 0;
            }
        }

        private async Task ReconnectInternalAsync(Mode mode, CancellationToken cancellationToken)
        {
            _logger.Information("Starting ACNS connection");

            if (mode == Mode.Delayed)
            {
                await _delayAwaiter.DelayAsync(cancellationToken);
            }

            var connected = false;
            // Each pass fetches the token again, so a token marked expired after a 401 is replaced
            // on the next try.
            while (!connected && _started == 1)
            {
                try
                {
                    _token = await _authTokenProvider.Value.GetTokenAsync();
                    // TryAsync logs connect exceptions and returns false. The catch below handles
                    // errors from fetching the token.
                    connected = await _operationPolicy.TryAsync(
                        () => _acnsConnection.ConnectAsync(_token),
                        nameof(_acnsConnection.ConnectAsync));
                }
                catch (Exception e)
                {
                    _logger.Error(e, "AcnsConnection failed to connect");
                }

                if (!connected)
                {
                    // If cancellation is requested, the delay throws out of the loop and the Reset
                    // below is skipped.
                    await _delayAwaiter.DelayAsync(cancellationToken);
                }
            }

            // Runs whether the loop ended by connecting or by _started being cleared.
            _delayAwaiter.Reset();

            _logger.Debug("Successfully started ACNS connection");
        }

        private async void AcnsConnectionMessageReceived(object sender, MessageReceivedEventArgs args)
        {
            try
            {
                // Text that deserializes to null is ignored.
                var message = AcpMessageSerializer.Instance.DeserializeFromJson(args.Message);
                if (message == null)
                {
                    return;
                }

                message = ExtractMessagePayload(message);

                if (message.IsNotification())
                {
                    // Example: "/messages" becomes "/v2/messages" and "/v2/messages" is kept as
                    // is. The cache entry for that path is invalidated before subscribers are
                    // notified.
                    message.Path = message.Path.StartsWith("/v2/") ? message.Path : "/v2" + message.Path;
                    _cacheInvalidator.Invalidate(new CacheKey(message.Path));
                    NotificationReceived?.Invoke(this, new AcnsMessageReceivedEventArgs { Message = message });
                }

                if (message.StatusCode == HttpStatusCode.Unauthorized)
                {
                    _logger.Warning("Received unauthorized error {Message}, marking token as expired", args.Message);
                    // Marks the token from the last connect as expired so that the next
                    // GetTokenAsync in the reconnect loop can return another one.
                    _authTokenProvider.Value.MarkAsExpired(_token);

                    await ReconnectAsync(Mode.Delayed, ReconnectReason.TokenInvalidated, CancellationToken.None);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Exception while processing ACNS message");
            }
        }

        /// <summary>
        /// A message that is neither a notification nor a response but carries a payload is
        /// unwrapped once, by deserializing the payload. Other messages pass through unchanged.
        /// </summary>
        private static Message ExtractMessagePayload(Message message)
        {
            if (!message.IsNotification() && !message.IsResponse() && message.Payload != null)
            {
                message = AcpMessageSerializer.Instance.DeserializeFromJson(message.Payload);
            }

            return message;
        }

        /// <summary>
        /// Reconnects only while started, so the disconnect caused by StopAsync does not restart
        /// the connection.
        /// </summary>
        private async void AcnsConnectionDisconnected(object sender, EventArgs args)
        {
            if (_started != 0)
            {
                await ReconnectAsync(Mode.Delayed, ReconnectReason.Disconnected, CancellationToken.None);
            }
        }

        /// <summary>
        /// Returns without waiting for StopAsync. Afterwards _isDisposed makes StartAsync throw and
        /// ResumeAsync do nothing.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            _taskRunner.StartOnThreadPoolThread(StopAsync);
        }
    }
}
