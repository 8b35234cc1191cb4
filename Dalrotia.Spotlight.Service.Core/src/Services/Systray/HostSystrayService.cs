/*
 * Exposes the system-tray actions as a host service and routes each request to the part of the
 * service that handles it: the UI launcher, the antivirus, VPN, user-profile and user-activity
 * models, and the game booster provider. Most actions answer with a fresh Ok response. Actions
 * that delegate to a model return that model's own response. Status changes from the tray status
 * feed are raised on the local StatusChanged event and also pushed by name through the base
 * class's SendEvent. Game booster engine-state changes and agent data are pushed only through
 * SendEvent. Telemetry requests are turned into event-tracker calls tagged with one context-menu
 * id.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;
using Dalrotia.Spotlight.Common.Interface.Systray;
using Dalrotia.Spotlight.Core.Enums;
using Dalrotia.Spotlight.Service.Core.Services.Systray.Antivirus;
using Dalrotia.Spotlight.Service.Core.Services.Systray.GameBooster;
using Dalrotia.Spotlight.Service.Core.Services.Systray.UserProfile;
using Dalrotia.Spotlight.Service.Core.Services.Systray.Vpn;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Service.Core.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray
{
    /// <summary>
    /// Registered with the DryIoc container under IHostSystrayService, so callers resolve it by
    /// that interface rather than by this class.
    /// </summary>
    [ExportEx(typeof(IHostSystrayService))]
    internal sealed class HostSystrayService : HostBaseService, IHostSystrayService
    {
        /// <summary>
        /// Context-menu identifier passed to every context-menu telemetry call in
        /// SendTelemetryEvent.
        /// </summary>
        private const string ContextMenuId = "systray";

        private readonly ISystrayStatusProvider _statusProvider;
        private readonly IUiLauncher _uiLauncher;
        private readonly IAntivirusModel _antivirus;
        private readonly IVpnModel _vpn;
        private readonly IUserProfileModel _userProfile;
        private readonly IEventTracker _eventTracker;
        private readonly IGameBoosterProvider _gameBoosterProvider;
        private readonly IUserActivityModel _userActivityModel;

        /// <summary>
        /// The status feed is only subscribed to and not kept. Its handlers, and those on the game
        /// booster provider, are attached here, so changes raised before construction are not
        /// relayed.
        /// </summary>
        public HostSystrayService(
            Common.Communication.Interface.IHostCommunicationService communicationService,
            IUiLauncher uiLauncher,
            ISystrayStatusProvider statusProvider,
            IAntivirusModel antivirus,
            IVpnModel vpn,
            IUserProfileModel userProfile,
            ISystrayStatusFeed statusFeed,
            IEventTracker eventTracker,
            IGameBoosterProvider gameBoosterProvider,
            IUserActivityModel userActivityModel) : base(communicationService)
        {
            _uiLauncher = uiLauncher;
            _statusProvider = statusProvider;
            _antivirus = antivirus;
            _vpn = vpn;
            _userProfile = userProfile;
            _eventTracker = eventTracker;
            _gameBoosterProvider = gameBoosterProvider;
            _userActivityModel = userActivityModel;
            // Each feed change becomes a local StatusChanged event and a pushed "StatusChanged"
            // event; see RaiseStatusChangedEvent.
            statusFeed.StatusChanged += (sender, status) => RaiseStatusChangedEvent(status);
            // Engine-state changes and agent data go only through SendEvent; the public
            // EngineStateChanged and ReceivedSystemAgentData events declared below are not raised
            // here.
            _gameBoosterProvider.EngineStateChanged += (sender, status) => RaiseEngineStateChangedEvent(status);
            _gameBoosterProvider.ReceivedSystemAgentData += (sender, status) => RaiseReceivedSystemAgentDataEvent(status);
        }

        public event EventHandler<SystrayStatusChangedArgs> StatusChanged;
        public event EventHandler<GameBoosterEngineStateChangedArgs> EngineStateChanged;
        public event EventHandler<GameBoosterNotifyAgentArgs> ReceivedSystemAgentData;

        /// <summary>
        /// Client-side interface type handed to the base class.
        /// </summary>
        protected override Type ClientServiceType { get; } = typeof(IClientSystrayService);

        /// <summary>
        /// Response is always Ok. The status is whatever the provider builds at the moment of the
        /// call.
        /// </summary>
        public SystrayStatusResponse GetStatus()
        {
            return new SystrayStatusResponse
            {
                Response = EResponse.Ok,
                Status = _statusProvider.GetStatus()
            };
        }

        public DefaultResponse StartMainUi()
        {
            _uiLauncher.StartMainUi();
            return OkResponse;
        }

        public DefaultResponse StartInbox()
        {
            _uiLauncher.StartInbox();
            return OkResponse;
        }

        public DefaultResponse InstallAntivirus()
        {
            _uiLauncher.StartInstallAntivirus();
            return OkResponse;
        }

        public DefaultResponse ManageAntivirus()
        {
            return _antivirus.ManageAntivirus();
        }

        public DefaultResponse UpdateAntivirus()
        {
            return _antivirus.UpdateAntivirus();
        }

        /// <summary>
        /// A smart scan is opened in the UI and answered with Ok. Every other profile goes to the
        /// antivirus model, whose response is returned unchanged.
        /// </summary>
        public DefaultResponse RunScan(RunScanRequestArgs args)
        {
            if (args.ScanProfileId == ScanProfileId.SmartScan)
            {
                _uiLauncher.StartSmartScan();
                return OkResponse;
            }

            return _antivirus.StartScan(args.ScanProfileId);
        }

        public DefaultResponse EnableRealTimeProtection()
        {
            return _antivirus.EnableRealtimeProtection();
        }

        public DefaultResponse SnoozeRealTimeProtection(SnoozeRealTimeProtectionRequestArgs args)
        {
            return _antivirus.SnoozeRealTimeProtection(args.Duration);
        }

        public DefaultResponse ConnectVpn()
        {
            _vpn.Connect();
            return OkResponse;
        }

        public DefaultResponse DisconnectVpn()
        {
            _vpn.Disconnect();
            return OkResponse;
        }

        /// <summary>
        /// The provider's bool result becomes the payload of a DefaultResponse&lt;bool&gt;;
        /// TurnOffGameBooster below works the same way.
        /// </summary>
        public DefaultResponse TurnOnGameBooster()
        {
            return new DefaultResponse<bool>(_gameBoosterProvider.TurnOnGameBooster());
        }

        public DefaultResponse TurnOffGameBooster()
        {
            return new DefaultResponse<bool>(_gameBoosterProvider.TurnOffGameBooster());
        }

        public DefaultResponse RegisterUser()
        {
            return _userProfile.Register();
        }

        /// <summary>
        /// Maps a tray telemetry kind to event-tracker calls. Kinds not listed in the switch record
        /// nothing. The method returns Ok in every case, whatever the kind.
        /// </summary>
        public DefaultResponse SendTelemetryEvent(TrackingEventArgs args)
        {
            switch (args.Kind)
            {
                case EventKind.ContextMenuOpen:
                    _eventTracker.ContextMenuOpen(ContextMenuId);
                    break;

                case EventKind.SystrayIconClick:
                    // The icon-click event carries the umbrella state, computed again at this
                    // moment from the status provider.
                    _eventTracker.SystrayIconClick(GetUmbrellaState());
                    break;

                case EventKind.ManageAntivirus:
                case EventKind.SnoozeProtection:
                case EventKind.StartMainUi:
                case EventKind.OpenAddin:
                case EventKind.OpenSupport:
                case EventKind.OpenFeedback:
                case EventKind.StartInbox:
                case EventKind.RunSmartScan:
                case EventKind.RegisterUser:
                case EventKind.OpenGameBooster:
                case EventKind.OpenVpn:
                    // The click label is the enum description of the kind, so the same tracker
                    // call serves all these kinds.
                    _eventTracker.ContextMenuClick(ContextMenuId, EnumValues.GetDescription(args.Kind));
                    break;

                // Besides the click, turning the booster on or off also records an overall-feature
                // flag change from the systray source, with an empty last argument.
                case EventKind.TurnOnGameBooster:
                    _eventTracker.ContextMenuClick(ContextMenuId, EnumValues.GetDescription(args.Kind));
                    _eventTracker.GameOptimizationFlagChanged(GameOptimizationFlagSource.systray,
                        GameOptimizationFlagType.overall_feature, GameOptimizationFlagState.on, string.Empty);
                    break;

                case EventKind.TurnOffGameBooster:
                    _eventTracker.ContextMenuClick(ContextMenuId, EnumValues.GetDescription(args.Kind));
                    _eventTracker.GameOptimizationFlagChanged(GameOptimizationFlagSource.systray,
                        GameOptimizationFlagType.overall_feature, GameOptimizationFlagState.off, string.Empty);
                    break;

                case EventKind.SnoozeRealTimeProtectionDuration:
                    // The free-form parameter is appended to the label: a Parameter of "60" gives
                    // "Snooze Real Time Protection 60".
                    _eventTracker.ContextMenuClick(ContextMenuId,
                        $"Snooze Real Time Protection {args.Parameter}");
                    break;
            }

            return OkResponse;
        }

        /// <summary>
        /// The provider's bool decides the code: true gives Ok, false gives NotAvailable.
        /// SendUserAgentData below follows the same rule.
        /// </summary>
        public DefaultResponse NotifyUserAgentConnectionStatus(GameBoosterConnectionStatusArgs args)
        {
            var wasNotified = _gameBoosterProvider.NotifyUserAgentConnectionStatus(args);
            return new DefaultResponse
            {
                Response = wasNotified ? EResponse.Ok : EResponse.NotAvailable
            };
        }

        public DefaultResponse SendUserAgentData(GameBoosterNotifyAgentArgs args)
        {
            var wasNotified = _gameBoosterProvider.SendUserAgentData(args);
            return new DefaultResponse
            {
                Response = wasNotified ? EResponse.Ok : EResponse.NotAvailable
            };
        }

        /// <summary>
        /// Response is Ok even when the model has no configuration; in that case Configuration
        /// holds the default value for its type.
        /// </summary>
        public UserActivityConfigurationResponse GetConfiguration()
        {
            return new UserActivityConfigurationResponse
            {
                Response = EResponse.Ok,
                Configuration = _userActivityModel.GetConfiguration().ValueOrDefault()
            };
        }

        public DefaultResponse SendUserActivityInfo(UserActivityInfoArgs args)
        {
            _userActivityModel.Update(args.Info);
            return OkResponse;
        }

        /// <summary>
        /// Picks a telemetry label by precedence: a null status or an unknown real-time protection
        /// state gives "unknown". A NotRunning state gives "unprotected". A Warning icon or any
        /// unread message gives "notification". Otherwise the result is "default". For example,
        /// NotRunning with 3 unread messages yields "unprotected", because that check comes first.
        /// </summary>
        private string GetUmbrellaState()
        {
            var systrayStatus = _statusProvider.GetStatus();
            if (systrayStatus == null)
            {
                return "unknown";
            }

            // A missing antivirus status is treated the same as an Unknown protection state.
            var realtimeProtectionStatus = systrayStatus.AntivirusStatus?.RealtimeProtectionStatus
                ?? RealtimeProtectionStatus.Unknown;
            if (realtimeProtectionStatus == RealtimeProtectionStatus.Unknown)
            {
                return "unknown";
            }

            if (realtimeProtectionStatus == RealtimeProtectionStatus.NotRunning)
            {
                return "unprotected";
            }

            if (systrayStatus.NotifyIconStatus == NotifyIconStatus.Warning || systrayStatus.UnreadMessageCount > 0)
            {
                return "notification";
            }

            return "default";
        }

        /// <summary>
        /// Local subscribers run before the event is sent, so both receive the same args instance.
        /// </summary>
        private void RaiseStatusChangedEvent(SystrayStatus status)
        {
            var args = new SystrayStatusChangedArgs { Status = status };
            StatusChanged?.Invoke(this, args);
            SendEvent("StatusChanged", args);
        }

        private void RaiseEngineStateChangedEvent(GameBoosterEngineStateChangedArgs status)
        {
            SendEvent("EngineStateChanged", status);
        }

        private void RaiseReceivedSystemAgentDataEvent(GameBoosterNotifyAgentArgs status)
        {
            SendEvent("ReceivedSystemAgentData", status);
        }

        /// <summary>
        /// Expression-bodied property, so each access creates a new response object.
        /// </summary>
        private static DefaultResponse OkResponse => new DefaultResponse { Response = EResponse.Ok };
    }
}
