/*
 * Controls real-time protection through one shared SDK instance: it reports whether protection is
 * active, starts or stops it, and sets how behavior detections are handled. Every call runs inside
 * _epSdkApi.Invoke and comes back as a Result. A failed first build hooks the Connected event.
 * Each connection then retries the build until one succeeds and unhooks it. The SDK's five events
 * are relayed through this class's own events, so handlers stay attached if the instance is
 * rebuilt.
 */
using System;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    [ExportEx(typeof(IRealTimeProtectionApi))]
    internal sealed class RealTimeProtectionApi : IRealTimeProtectionApi
    {
        private readonly IEpSdkApi             _epSdkApi;
        private readonly Lazy<IEpSdkClient>    _epSdkClient;
        private readonly ILogger               _logger = LoggerFactory.GetLogger<RealTimeProtectionApi>(Component.ThreatProtection);
        private          IRealTimeProtection? _realTimeProtection;

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeProtectionApi"/> class.
        /// </summary>
        /// <param name="epSdkApi">Instance of IEpSdkApi SDK.</param>
        /// <param name="epSdkClient">Instance of IEpSdkClient messanger.</param>
        public RealTimeProtectionApi(IEpSdkApi epSdkApi, Lazy<IEpSdkClient> epSdkClient)
        {
            _epSdkApi     = epSdkApi;
            _epSdkClient  = epSdkClient;

            // On failure _realTimeProtection stays null, and every public call raises
            // NotConnectedException inside Invoke until OnConnected builds an instance.
            _realTimeProtection = CreateRealTimeProtectionInstance().Match(instance => instance, error =>
            {
                _epSdkApi.Connected += OnConnected;
                error.Log(_logger, "Failed to create RealTimeProtection instance.");
                return null;
            });
        }

        /// <summary>
        /// Before connection this yields an error result, not false, so callers must check the
        /// error branch rather than treating failure as inactive.
        /// </summary>
        public Result<bool, EpSdkError> IsActive() => _epSdkApi.Invoke(() => RealTimeProtectionInstance.IsActive());

        public Result<bool, EpSdkError> SetActionForBehaviorDetection(string behaviorDetectionId, ActionOnDetection action) =>
            _epSdkApi.Invoke(() =>
            {
                // The true only means the SDK call returned without throwing; the setters and
                // start/stop carry no other result.
                RealTimeProtectionInstance.SetActionForBehaviorDetection(behaviorDetectionId, action);
                return true;
            });

        public Result<bool, EpSdkError> SetIgnoreAlwaysForBehaviorDetection(string behaviorDetectionId) =>
            _epSdkApi.Invoke(() =>
            {
                RealTimeProtectionInstance.SetIgnoreAlwaysForBehaviorDetection(behaviorDetectionId);
                return true;
            });

        public Result<bool, EpSdkError> StartProtection() =>
            _epSdkApi.Invoke(() =>
            {
                RealTimeProtectionInstance.StartProtection();
                return true;
            });

        public Result<bool, EpSdkError> StopProtection() =>
            _epSdkApi.Invoke(() =>
            {
                RealTimeProtectionInstance.StopProtection();
                return true;
            });

        private void OnConnected(object? sender, EventArgs e)
        {
            // A failed retry writes null again and keeps the handler subscribed, so the next
            // Connected event tries once more.
            _realTimeProtection = CreateRealTimeProtectionInstance().Match(instance =>
            {
                _epSdkApi.Connected -= OnConnected;
                return instance;
            }, error =>
            {
                _logger.Error($"Failed to create RealTimeProtection instance");
                return null;
            });
        }

        private Result<IRealTimeProtection, EpSdkError> CreateRealTimeProtectionInstance() => _epSdkApi.Invoke<IRealTimeProtection>(() =>
        {
            var realTimeProtection = new RealTimeProtection((EppClient)_epSdkClient.Value);
            // Each relay reads this class's event at raise time and uses ?.Invoke, so SDK events
            // arriving with no subscriber are dropped without error.
            realTimeProtection.OnMalwareDetected +=(sender, args) => MalwareDetected?.Invoke(sender, args);
            realTimeProtection.RemediationFinished += (sender, args) => RemediationFinished?.Invoke(sender, args);
            realTimeProtection.OnBehaviorDetection += (sender, args) => BehaviorDetection?.Invoke(sender, args);
            realTimeProtection.StatusChanged += (sender, args) => StatusChanged?.Invoke(sender, args);
            realTimeProtection.QuickScanNeeded += (sender, args) => QuickScanNeeded?.Invoke(sender, args);
            return realTimeProtection;
        });

        /// <summary>
        /// This throws inside the Invoke lambdas, so a missing instance surfaces as an error result
        /// instead of escaping to callers.
        /// </summary>
        private IRealTimeProtection RealTimeProtectionInstance => _realTimeProtection ?? throw new NotConnectedException();

        public event EventHandler<RtpScanItem>?         MalwareDetected;
        public event EventHandler<RemediationItem>?     RemediationFinished;
        public event EventHandler<BehaviorDetection>?   BehaviorDetection;
        public event EventHandler<ProtectionStatus>?    StatusChanged;
        public event EventHandler?                      QuickScanNeeded;
    }
}
