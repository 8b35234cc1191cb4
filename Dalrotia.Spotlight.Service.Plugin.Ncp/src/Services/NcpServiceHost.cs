/*
 * Hosts the NCP service inside the service process and exposes it to INcpServiceClient clients.
 * Start, when the feature is enabled, hooks network changes, starts the configuration updater, and
 * starts or stops NCP as the configuration becomes valid or invalid. It then runs all scheduled
 * NCP tasks once after five seconds. Updates from NCP are re-raised as MessageUpdated and
 * forwarded to clients, and _isRunning records whether NCP was started so start and stop calls are
 * not repeated.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services
{
    using System;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using Dalrotia.Spotlight.Common.Communication.Host;
    using Dalrotia.Spotlight.Common.Communication.Interface;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Dalrotia.Spotlight.Common.Interface.Management;
    using Dalrotia.Spotlight.Common.Interface.Response;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Common.Utils.Ncp;
    using Dalrotia.Spotlight.Service.Plugin.Ncp.Communication;
    using Dalrotia.Spotlight.Service.Plugin.Ncp.Scheduler;
    using Dalrotia.Oxygen.Ncp;
    using Dalrotia.Oxygen.Ncp.Commands;
    using global::DryIocAttributes;
    using global::Serilog;
    using Dalrotia.Spotlight.Common.Utils.Networking;

    [ExportEx(typeof(INcpServiceHost))]
    [ExportEx(typeof(IManagedService))]
    internal sealed class NcpServiceHost : HostBaseService, INcpServiceHost, IStartStoppable, IDisposable
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger<NcpServiceHost>();

        private readonly INcpService _ncp;
        private readonly INcpFeature _ncpFeature;
        private readonly IScheduler _scheduler;
        private readonly INcpTaskScheduler _ncpTaskScheduler;
        private readonly IConfigurationUpdater _configurationUpdater;
        private readonly IConfigurationUpdateFeed _configurationUpdateFeed;
        private readonly INcpProductCallback _callback;
        private readonly IInternetConnectionMonitor _connectionMonitor;
        private IDisposable _configurationUpdateSubscription;
        private IDisposable _delayedStartupSubscription;
        /// <summary>
        /// Set only by StartNcp and StopNcp; together with the feature flag it decides whether
        /// callback commands are served.
        /// </summary>
        private bool _isRunning;
        private bool _isDisposed = false;

        public event EventHandler<NcpMessageUpdatedEventArgs> MessageUpdated;

        public NcpServiceHost(
            IHostCommunicationService svc,
            INcpService ncp,
            INcpCommunicatorSetup communicatorSetup,
            INcpFeature ncpFeature, 
            INcpProductCallback callback,
            IScheduler scheduler,
            INcpTaskScheduler ncpTaskScheduler,
            IConfigurationUpdater configurationUpdater,
            IConfigurationUpdateFeed configurationUpdateFeed, 
            IInternetConnectionMonitor connectionMonitor,
            INcpCallbackThunkSetup callbackSetup) 
            : base(svc)
        {
            this._ncp = ncp;
            this._ncpFeature = ncpFeature;
            this._callback = callback;
            this._scheduler = scheduler;
            this._ncpTaskScheduler = ncpTaskScheduler;
            this._configurationUpdater = configurationUpdater;
            this._configurationUpdateFeed = configurationUpdateFeed;
            this._connectionMonitor = connectionMonitor;

            // Hands the NCP service and the callback to their setup objects at construction,
            // before any Start.
            communicatorSetup.SetNcpHandler(this._ncp);
            callbackSetup.SetCallback(this._callback);

            Logger.Debug("NcpServiceHost initialized");

            // Two hops: NCP's event raises this class's MessageUpdated, and the forwarder
            // subscribed below sends every raised event to clients by name.
            this._ncp.MessageUpdated += this.OnMessageUpdatedFromNcp;
            this.MessageUpdated += this.OnMessageUpdatedForwarder;
        }

        protected override Type ClientServiceType => typeof(INcpServiceClient);

        /// <summary>
        /// Queried on each access, not cached, so Start, Stop and SendCallbackCommand each see the
        /// flag's current state.
        /// </summary>
        private bool IsEnabled => this._ncpFeature.IsEnabled();

        private bool IsActive => this.IsEnabled && this._isRunning;

        public void Start()
        {
            Logger.Debug("Requesting to start NCP service");
            this.EnsureNotDisposed();

            // When disabled nothing is hooked up and NCP is never started, so SendCallbackCommand
            // answers with Result false.
            if (!this.IsEnabled)
            {
                Logger.Information("NCP feature is disabled");
                return;
            }

            this._connectionMonitor.GlobalConnectivityChanged += this.OnNetworkChanged;
            // The updater is started before subscribing so that product values and stored settings
            // are already in the configuration.
            this._configurationUpdater.Start();
            this._configurationUpdateSubscription = this._configurationUpdateFeed.Subscribe(this.OnConfigurationUpdate);


            // The timer runs on the injected scheduler; ScheduleAll fires once, five seconds after
            // Start, and disposing the subscription earlier cancels it.
            this._delayedStartupSubscription = Observable
                .Timer(TimeSpan.FromSeconds(5), this._scheduler)
                .Subscribe(_ => this._ncpTaskScheduler.ScheduleAll());
        }

        public void Stop()
        {
            Logger.Debug("Requesting to stop NCP service");
            this.EnsureNotDisposed();

            if (!this.IsEnabled)
            {
                Logger.Information("NCP feature is disabled");
                return;
            }

            this._connectionMonitor.GlobalConnectivityChanged -= this.OnNetworkChanged;
            this._configurationUpdater.Stop();
            this._configurationUpdateSubscription?.Dispose();
            this._delayedStartupSubscription?.Dispose();

            // StopNcp does nothing when NCP was never started.
            this.StopNcp();
        }

        public void Dispose()
        {
            // Set first so every later Start, Stop or SendCallbackCommand throws
            // ObjectDisposedException.
            this._isDisposed = true;

            Logger.Debug("Disposing NcpServiceHost");
            this._configurationUpdateSubscription?.Dispose();
            this._ncp.Dispose();
            this._delayedStartupSubscription?.Dispose();
        }

        public NcpResponse<T> SendCallbackCommand<T>(NcpSendCommandArgs args)
        {
            this.EnsureNotDisposed();
            if (!this.IsActive)
            {
                // Inactive means the feature is off or NCP is not running; the reply leaves
                // Response at its default and only marks the message as failed.
                return new NcpResponse<T>() { Message = new MessageBase<T>() { Result = false } };
            }

            // Active commands go straight to the same callback that NCP uses, on the calling
            // thread.
            var response = this._callback.SendCommand<T>(args.Message);
            return new NcpResponse<T>() { Response = EResponse.Ok, Message = response };
        }

        private void OnConfigurationUpdate(bool isConfigurationValid)
        {
            // Both branches are guarded by _isRunning, so a repeated value would not start or stop
            // NCP twice.
            if (isConfigurationValid)
                this.StartNcp();
            else
                this.StopNcp();
        }

        private void StopNcp()
        {
            if (!this._isRunning)
            {
                Logger.Debug("NCP Plugin is not running");
                return;
            }

            Logger.Debug("NCP Plugin Stop");
            this._ncp.Stop();
            this._isRunning = false;
        }

        private void StartNcp()
        {
            if (this._isRunning)
            {
                Logger.Debug("NCP Plugin is already running");
                return;
            }

            // _isRunning is set only after Start returns, so if Start throws the host still counts
            // NCP as stopped.
            this._ncp.Start();
            this._isRunning = true;
            Logger.Debug("NCP Plugin Started Successfully");

        }

        private void EnsureNotDisposed()
        {
            if (this._isDisposed)
            {
                throw new ObjectDisposedException("Unable to access NcpServiceHost as it is already disposed.");
            }
        }

        private void OnMessageUpdatedFromNcp(object sender, MessageUpdatedEventArgs args)
        {
            this.MessageUpdated?.Invoke(this, new NcpMessageUpdatedEventArgs() { Data = args });
        }

        private void OnMessageUpdatedForwarder(object sender, NcpMessageUpdatedEventArgs args)
        {
            this.SendEvent(nameof(this.MessageUpdated), args);
        }

        private void OnNetworkChanged(object sender, EventArgs e)
        {
            // When connectivity is unknown, ValueOrDefault supplies the type's default, false; the
            // command's reply is ignored.
            this._ncp?.SendCommand<global::Dalrotia.Oxygen.Ncp.Commands.Nil>(new NetworkStatusChangeMessage()
            {
                IsConnected = this._connectionMonitor.IsConnectedToInternet.ValueOrDefault()
            });
        }
    }
}
