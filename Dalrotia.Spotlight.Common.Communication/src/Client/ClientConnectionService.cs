/*
 * Client side of the connection: it waits for the host pipe named by ICommunicationConfiguration,
 * then opens the communication channel and raises Connected on success. A private state
 * (Disconnected, Connecting, Connected, Disposed) tracks progress. Connect, Disconnect and Dispose
 * all take _connectionLocker before changing that state. CreateService first makes sure a
 * connection exists, connecting on demand, and then sends its command to the
 * IConnectionServiceHost side. Connect on a disposed instance returns a Disposed response.
 */
using System;
using System.Threading;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Communication.Client
{
    [ExportEx(typeof(IConnectionServiceClient), IfAlreadyExported.AppendNotKeyed)]
    public class ClientConnectionService : ClientBaseService, IConnectionServiceClient
    {
        private readonly ICommunicationConfiguration _config;
        private readonly IConditionAwaiter _conditionAwaiter;
        private readonly IPipeMonitor _pipeMonitor;
        private readonly object _connectionLocker = new object();
        private readonly TimeSpan _defaultTimeout = TimeSpan.FromSeconds(15);
        private ConnectionState _connectionState;
        protected ILogger Logger { get; } = Utils.Logging.LoggerFactory.GetLogger<ClientConnectionService>(Utils.Logging.Component.Communication);

        public event EventHandler Connected;

        public ClientConnectionService(ICommunicationConfiguration communicationConfiguration, IClientCommunicationService communicationService,
            IConditionAwaiter conditionAwaiter, IPipeMonitor pipeMonitor) : base(communicationService)
        {
            _config = communicationConfiguration;
            _conditionAwaiter = conditionAwaiter;
            _pipeMonitor = pipeMonitor;
            // Sets IsMaster on the injected service at construction, before any connect can run.
            communicationService.IsMaster = true;
        }

        /// <summary>
        /// Both the local state and the stream must agree. The state alone becomes Connected as
        /// soon as the pipe wait succeeds, before ClientCommunicationService.Connect has run.
        /// </summary>
        public bool IsConnected => (_connectionState == ConnectionState.Connected && ClientCommunicationService.IsStreamConnected);

        protected override Type HostServiceType => typeof(IConnectionServiceHost);

        public virtual DefaultResponse Connect()
        {
            return Connect(_defaultTimeout, default(CancellationToken));
        }

        /// <summary>
        /// Double-checked: the unlocked check returns early when the instance is already connected
        /// or disposed. The check is repeated inside the lock because another thread may have
        /// connected in between.
        /// </summary>
        public DefaultResponse Connect(TimeSpan timeout, CancellationToken token)
        {
            var response = CheckAlreadyConnected();
            if (response != null)
            {
                return response;
            }

            lock (_connectionLocker)
            {
                response = CheckAlreadyConnected();

                if (response != null)
                {
                    return response;
                }

                var result = ConnectInternal(timeout, token);

                if (result.Response == EResponse.Ok)
                {
                    Logger.Verbose("Connection successful");
                    // Raised while _connectionLocker is still held, so handlers finish before
                    // other waiting Connect calls go on.
                    Connected?.Invoke(this, EventArgs.Empty);
                }

                return result;
            }
        }

        public ConnectionCreateServiceResponse CreateService(ConnectionCreateServiceArgs args)
        {
            // Waits while another thread holds the Connecting state, passing a 4 s limit and a 100
            // ms step. On timeout it only logs and carries on.
            if (!_conditionAwaiter.Await(() => !(_connectionState == ConnectionState.Connecting), TimeSpan.FromSeconds(4), TimeSpan.FromMilliseconds(100), default(CancellationToken)))
            {
                Logger.Warning("Waiting for client connecting timeout");
            }

            // Connects on demand only when a pipe name is configured. The result of Connect is not
            // read here; the next check decides.
            if (!ClientCommunicationService.IsConnected(false) && !string.IsNullOrEmpty(_config.PipeName))
            {
                Logger.Warning("Client is not yet connected, connecting...");
                Connect();
            }

            // The failure response is built locally, without a round trip to the host.
            if (!ClientCommunicationService.IsConnected(true))
            {
                return new ConnectionCreateServiceResponse
                {
                    Response = EResponse.Failure
                };
            }

            return SendCommand<ConnectionCreateServiceResponse>(args);
        }

        /// <summary>
        /// Hides the base Disconnect with new, so the state reset happens only when this is called
        /// through this type or IConnectionServiceClient. A call through a ClientBaseService
        /// reference skips the reset.
        /// </summary>
        public new DefaultResponse Disconnect()
        {
            lock (_connectionLocker)
            {
                _connectionState = ConnectionState.Disconnected;
                return base.Disconnect();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disconnect takes the same lock again, which Monitor allows on the same thread. Disposed
        /// is set after Disconnect because Disconnect itself writes Disconnected.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            lock (_connectionLocker)
            {
                if (disposing && (_connectionState != ConnectionState.Disposed))
                {
                    Disconnect();
                    _connectionState = ConnectionState.Disposed;
                }
            }
        }

        protected DefaultResponse ConnectInternal(TimeSpan timeout, CancellationToken token)
        {
            Logger.Verbose("Connecting client to host pipe {ConnectionPipeName}", _config.PipeName);

            // The state becomes Connected only if WaitPipeReady returned without throwing. An
            // exception leaves it Disconnected, and a TimeOut response comes back whatever the
            // exception was.
            WaitForPipe(timeout, token);

            if (_connectionState != ConnectionState.Connected)
            {
                return new DefaultResponse {Response = EResponse.TimeOut};
            }

            return ClientCommunicationService.Connect(_config.PipeName);
        }

        private void WaitForPipe(TimeSpan timeout, CancellationToken token)
        {
            _connectionState = ConnectionState.Connecting;

            try
            {
                _pipeMonitor.WaitPipeReady(_config.PipeName, timeout, token);
                _connectionState = ConnectionState.Connected;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to connect to host service");
                _connectionState = ConnectionState.Disconnected;
            }
        }

        /// <summary>
        /// Returns null to mean "go on and connect", or a finished response: Disposed for a
        /// disposed instance, or Ok when already connected.
        /// </summary>
        private DefaultResponse CheckAlreadyConnected()
        {
            if (_connectionState == ConnectionState.Disposed)
            {
                Logger.Warning("Connect: attempt to connect for a disposed {Service}", GetType().Name);
                return new DefaultResponse {Response = EResponse.Disposed};
            }

            if (IsConnected)
            {
                Logger.Verbose("Connect: already connected");
                return DefaultResponse.Ok;
            }

            return null;
        }

        private enum ConnectionState
        {
            Disconnected,
            Connecting,
            Connected,
            Disposed
        }
    }
}
