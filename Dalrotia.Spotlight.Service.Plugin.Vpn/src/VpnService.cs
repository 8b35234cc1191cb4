/*
 * Keeps one message channel to the VPN service and sends requests and event subscriptions over it.
 * The constructor starts a background connect that sets the channel, sends the integration flag,
 * registers a shared start event and replays the stored subscriptions. Subscriptions are kept in
 * _subscriptions so they can be applied again each time the shared event fires and ReconnectToVpn
 * builds a new channel. Requests run one at a time under a semaphore, and a reconnect cancels the
 * request that is waiting.
 */
using Dalrotia.Spotlight.Service.Plugin.Vpn.Common;
using Dalrotia.Spotlight.Service.Plugin.Vpn.WindowsService;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Vpn;
using Dalrotia.Win.Messaging;
using DryIocAttributes;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    [ExportEx(typeof(IVpnService))]
    public class VpnService : IVpnService, IDisposable
    {
        public event EventHandler<EventArgs> Reconnected;

        /// <summary>
        /// Because this is static, requests from every instance are serialized together. Only one
        /// request is ever outstanding, which is what lets the single _pendingRequest field track
        /// it.
        /// </summary>
        private static readonly SemaphoreSlim _requestSemaphore = new SemaphoreSlim(1);
        private readonly ILogger _logger = LoggerFactory.GetLogger<VpnService>(Component.Vpn);
        private readonly Dictionary<string, Action<Message>> _subscriptions = new Dictionary<string, Action<Message>>();

        private readonly IVpnServiceConnector _vpnServiceConnector;
        private readonly IVpnSharedStartEvent _vpnServiceStartedEvent;
        private readonly IVpnSettings _vpnSettings;
        private readonly ITaskRunner _taskRunner;
        private readonly IThreadPool _threadPool;
        private readonly Task _connectTask;
        private readonly CancellationTokenSource _connectCTS;

        private Task _reconnectTask;
        private CancellationTokenSource _reconnectCTS;
        /// <summary>
        /// Null until a connect finishes, while a reconnect is running, or when the connector
        /// returned null. Callers treat null as having no connection.
        /// </summary>
        private volatile IService _vpn;
        /// <summary>
        /// Completion source of the request in flight, kept so that ReconnectToVpn can cancel it
        /// when the channel is dropped.
        /// </summary>
        private volatile TaskCompletionSource<JToken> _pendingRequest;

        private System.Threading.RegisteredWaitHandle _registeredSharedStartWaitHandle;
        private EventWaitHandle _sharedStartWaitHandle;

        public VpnService(IVpnServiceConnector vpnServiceConnector, IVpnSharedStartEvent vpnSharedStartEvent, IVpnSettings vpnSettings, ITaskRunner taskRunner, IThreadPool threadPool)
        {
            _vpnServiceConnector = vpnServiceConnector;
            _vpnServiceStartedEvent = vpnSharedStartEvent;
            _vpnSettings = vpnSettings;
            _taskRunner = taskRunner;
            _threadPool = threadPool;
            _connectCTS = new CancellationTokenSource();
            // Order matters: Request sends nothing while _vpn is null, so the integration flag can
            // only go out after the connect has set the channel.
            _connectTask = _taskRunner.RunOnThreadPoolThread(async () =>
           {
               _vpn = await _vpnServiceConnector.ConnectAsync(_connectCTS.Token);

               await Request("spotlightVpnIntegrated", _vpnSettings.IsIntegrated);

               InitVpnServiceStartedEvent();

               SubscribeForVpnEvents();
           }, _connectCTS.Token);
        }

        public async Task<JToken> Request(string method)
        {
            return await Request(Message.CreateRequest(method));
        }

        public async Task<JToken> Request(string method, JToken param)
        {
            Message message = Message.CreateRequest(method);
            message.Params = param;
            return await Request(message);
        }

        public void Subscribe(string messageCommand, Action<Message> onMessage)
        {
            try
            {
                // Stores the handler under its command, replacing any earlier one, and subscribes
                // it on the live channel if there is one. If there is none yet,
                // SubscribeForVpnEvents applies it after the next connect.
                lock (_subscriptions)
                {
                    _subscriptions[messageCommand] = onMessage;
                    _vpn?.Subscribe(messageCommand, onMessage);
                }
            }
            catch (TimeoutException ex)
            {
                _logger.Error(ex, "Timeout when trying to subscribe for Vpn notifications.");
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to subscribe for Vpn notifications.");
            }
        }

        public void Unsubscribe(string messageCommand, Action<Message> onMessage)
        {
            try
            {
                lock (_subscriptions)
                {
                    // The entry is removed from the map before the live unsubscribe, so it is not
                    // replayed after a reconnect even if that call throws.
                    _subscriptions.Remove(messageCommand);
                    _vpn?.Unsubscribe(messageCommand, onMessage);
                }
            }
            catch (TimeoutException ex)
            {
                _logger.Error(ex, "Timeout when trying to unsubscribe from Vpn notifications.");
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to unsubscribe from Vpn notifications.");
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called from a thread-pool wait callback each time the shared start event is signalled.
        /// Clearing _vpn first makes new requests return null instead of using the old channel.
        /// Cancelling the pending request ends its await, so the semaphore is released.
        /// </summary>
        private void ReconnectToVpn()
        {
            _logger.Information("Reconnecting to the VPN service...");
            _reconnectCTS = new CancellationTokenSource();
            _vpn = null;
            _pendingRequest?.TrySetCanceled();
            _reconnectTask = _taskRunner.RunOnThreadPoolThread(async () =>
            {
                _vpn = await _vpnServiceConnector.ConnectAsync(_reconnectCTS.Token);
                // A reconnect replays only the stored subscriptions; it does not send the
                // integration flag again or register the shared event again.
                SubscribeForVpnEvents();
                Reconnected?.Invoke(this, new EventArgs());
            }, _reconnectCTS.Token);
        }

        private void SubscribeForVpnEvents()
        {
            lock (_subscriptions)
            {
                foreach (var subscription in _subscriptions)
                {
                    _vpn?.Subscribe(subscription.Key, subscription.Value);
                }
            }
        }

        private void InitVpnServiceStartedEvent()
        {
            try
            {
                _sharedStartWaitHandle = _vpnServiceStartedEvent.Create();
                // Create can return null. In that case no reconnect hook is registered, and the
                // service never reconnects on its own.
                if (_sharedStartWaitHandle != null)
                {
                    _registeredSharedStartWaitHandle =
                        _threadPool.RegisterWaitForSingleObject(_sharedStartWaitHandle, (o, _) => ReconnectToVpn());
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to initialize the Vpn service start shared event.");
            }
        }

        /// <summary>
        /// Sends one request and waits for its success or error callback. When there is no channel,
        /// nothing is sent and null is returned. An error reply, a cancellation from ReconnectToVpn
        /// or any exception is logged and also returns null.
        /// </summary>
        private async Task<JToken> Request(Message request)
        {
            JToken responseMessage = null;
            await _requestSemaphore.WaitAsync();
            var tcs = new TaskCompletionSource<JToken>();
            _pendingRequest = tcs;
            // The field is read once, so the null check and the send use the same channel even if
            // a reconnect replaces _vpn in the meantime.
            var vpn = _vpn;
            try
            {
                vpn?.Request(
                    request,
                    (message) =>
                    {
                        tcs.TrySetResult(message.Result);
                    },
                    (message) =>
                    {
                        tcs.TrySetException(new Exception(message.Result.ToString()));
                    });
                if (vpn != null)
                {
                    responseMessage = await tcs.Task;
                }
            }
            catch (Exception ex)
            {
                _logger.Warning(ex, "Failed to send request {Request}. Error : {ExceptionMessage}", request.ToString(), ex.Message);
            }
            finally
            {
                _requestSemaphore.Release();
            }

            return responseMessage;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both connect tasks are cancelled before the Wait calls below. A cancelled or
                // failed task makes Wait throw, and that exception is only logged.
                _connectCTS?.Cancel();
                _reconnectCTS?.Cancel();
                try
                {
                    _connectTask?.Wait();
                    _reconnectTask?.Wait();
                }
                catch (Exception e)
                {
                    _logger.Warning(e, "The connect task was either canceled or failed.");
                }

                _registeredSharedStartWaitHandle?.Unregister(_sharedStartWaitHandle);
            }
        }
    }
}
