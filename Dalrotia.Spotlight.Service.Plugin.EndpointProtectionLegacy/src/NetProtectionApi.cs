/*
 * Adapts the SDK's network protection object to the plugin's INetProtectionApi. Every query and
 * command goes through IEpSdkApi.Invoke and returns a Result. The SDK's five notification events
 * are raised again as plugin events with converted payloads. The SDK object is created in the
 * constructor. If that fails, the field stays null, a Connected handler is attached, and creation
 * is retried on each Connected event until one succeeds. Calls made while the field is null throw
 * NotConnectedException inside the delegate handed to Invoke. StopProtectionAsTrusted does not use
 * the cached object.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Serilog;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    internal sealed class NetProtectionApi : INetProtectionApi
    {
        /// <summary>
        /// Raised with the SDK object as sender. The forwarding handler reads this event at the
        /// moment the SDK fires, so subscribers added after construction still receive
        /// notifications.
        /// </summary>
        public event EventHandler<ProtectionStatus> StatusChanged;
        public event EventHandler<InfoOnDomainBlacklisted> DomainBlacklisted;
        public event EventHandler<InfoOnFileDetected> FileDetected;
        public event EventHandler<InfoOnWebContentCategoryMatch> WebContentCategoryMatch;
        public event EventHandler<InfoOnInvalidCertificate> InvalidCertificate;

        private readonly IEpSdkApi _epSdkApi;
        private readonly IEpSdkClient _epSdkClient;
        /// <summary>
        /// Null until creation succeeds, either in the constructor or in OnConnected. It is not
        /// readonly because OnConnected assigns it again. All public calls read it through
        /// NetProtectionInstance.
        /// </summary>
        private EndpointProtection.INetProtection _netProtection;

        private readonly ILogger _logger = LoggerFactory.GetLogger<NetProtectionApi>(Component.PluginPrimary);

        public NetProtectionApi(IEpSdkApi epSdkApi, IEpSdkClient epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            // On failure, the Connected subscription is added before logging, so a later
            // connection retries creation. An SDK error here leaves a null field instead of
            // failing construction.
            _netProtection = CreateNetProtectionInstance().Match(
                NetProtection => NetProtection,
                error =>
                {
                    _epSdkApi.Connected += OnConnected;
                    error.Log(_logger, "Failed to create NetProtection instance.");
                    return null;
                });
        }

        public Result<bool, EpSdkError> IsActive()
        {
            return _epSdkApi.Invoke(() => NetProtectionInstance.IsActive());
        }

        public Result<bool, EpSdkError> StartProtection()
        {
            // The bool is always true. Success or failure is carried by the Result that Invoke
            // returns, not by this value.
            return _epSdkApi.Invoke(() =>
            {
                NetProtectionInstance.StartProtection();
                return true;
            });
        }

        public Result<bool, EpSdkError> StopProtection()
        {
            return _epSdkApi.Invoke(() =>
            {
                NetProtectionInstance.StopProtection();
                return true;
            });
        }

        public Result<bool, EpSdkError> StopProtectionAsTrusted()
        {
            // Builds a new SDK object from the recorder that InvokeAsTrusted supplies, so this
            // path does not depend on _netProtection existing. That object gets no event
            // forwarding.
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
            {
                var netProtection = new EndpointProtection.NetProtection((EndpointProtection.MessageRecorder)messageRecorder);
                netProtection.StopProtection();
                return true;
            });
        }

        /// <summary>
        /// Runs on every Connected event while subscribed. On success it unsubscribes itself, so
        /// later connections keep the existing instance. On failure it stays subscribed and the
        /// field stays null, so the next Connected tries again.
        /// </summary>
        private void OnConnected(object sender, EventArgs e)
        {
            _netProtection = CreateNetProtectionInstance().Match(
                NetProtection =>
                {
                    _epSdkApi.Connected -= OnConnected;
                    return NetProtection;
                },
                error =>
                {
                    _logger.Error("Failed to create NetProtection instance");
                    return null;
                });
        }

        private Result<EndpointProtection.INetProtection, EpSdkError> CreateNetProtectionInstance()
        {
            return _epSdkApi.Invoke<EndpointProtection.INetProtection>(() =>
            {
                var netProtection = new EndpointProtection.NetProtection((EndpointProtection.EppClient)_epSdkClient);
                // Each handler converts the SDK payload and raises the matching plugin event. The
                // null-conditional call means a notification is dropped when nobody is subscribed,
                // but the conversion still runs first.
                netProtection.StatusChanged += (sender, args) => StatusChanged?.Invoke(sender, ToProtectionStatus(args));
                netProtection.OnDomainBlacklisted += (sender, args) => DomainBlacklisted?.Invoke(sender, ToInfoOnDomainBlacklisted(args));
                netProtection.OnFileDetected += (sender, args) => FileDetected?.Invoke(sender, ToInfoOnFileDetected(args));
                netProtection.OnWebContentCategoryMatch += (sender, args) => WebContentCategoryMatch?.Invoke(sender, ToInfoOnWebContentCategoryMatch(args));
                netProtection.OnInvalidCertificate += (sender, args) => InvalidCertificate?.Invoke(sender, ToInfoOnInvalidCertificate(args));
                return netProtection;
            });
        }

        /// <summary>
        /// Throws NotConnectedException when no instance exists. Callers read it inside the Invoke
        /// delegate, so the exception is raised there rather than in the public method body.
        /// </summary>
        private EndpointProtection.INetProtection NetProtectionInstance => _netProtection ?? throw new NotConnectedException();

        // Converts the SDK's protection status to the plugin's protection status.
        private ProtectionStatus ToProtectionStatus(EndpointProtection.ProtectionStatus sdkProtectionStatus)
        {
            // Only Inactive and Active are mapped. Any other SDK value throws
            // ArgumentOutOfRangeException inside the StatusChanged forwarding handler, and no
            // plugin event is raised for it.
            switch (sdkProtectionStatus)
            {
                case EndpointProtection.ProtectionStatus.Inactive: return ProtectionStatus.Inactive;
                case EndpointProtection.ProtectionStatus.Active: return ProtectionStatus.Active;
                default: throw new ArgumentOutOfRangeException(nameof(sdkProtectionStatus), sdkProtectionStatus, null);
            }
        }

        // Converts the SDK's InfoOnDomainBlacklisted to the plugin's InfoOnDomainBlacklisted.
        private InfoOnDomainBlacklisted ToInfoOnDomainBlacklisted(EndpointProtection.InfoOnDomainBlacklisted sdkInfoOnDomainBlacklisted)
        {
            // Copies the three fields one to one with no checks, so null values from the SDK reach
            // subscribers unchanged.
            return new InfoOnDomainBlacklisted
            {
                Domain = sdkInfoOnDomainBlacklisted.Domain,
                ProcessId = sdkInfoOnDomainBlacklisted.ProcessId,
                ProcessPath = sdkInfoOnDomainBlacklisted.ProcessPath
            };
        }

        // Converts the SDK's InfoOnFileDetected to the plugin's InfoOnFileDetected.
        private InfoOnFileDetected ToInfoOnFileDetected(EndpointProtection.InfoOnFileDetected sdkInfoOnFileDetected)
        {
            return new InfoOnFileDetected
            {
                Url = sdkInfoOnFileDetected.Url,
                FileSize = sdkInfoOnFileDetected.FileSize,
                DetectionName = sdkInfoOnFileDetected.DetectionName,
                ContentType = sdkInfoOnFileDetected.ContentType,
                ProcessId = sdkInfoOnFileDetected.ProcessId,
                ProcessPath = sdkInfoOnFileDetected.ProcessPath
            };
        }

        // Converts the SDK's InfoOnWebContentCategoryMatch to the plugin's InfoOnWebContentCategoryMatch.
        private InfoOnWebContentCategoryMatch ToInfoOnWebContentCategoryMatch(EndpointProtection.InfoOnWebContentCategoryMatch sdkInfoOnWebContentCategoryMatch)
        {
            // Categories and Origin are assigned as they are, so subscribers receive exactly what
            // the SDK supplied for them.
            return new InfoOnWebContentCategoryMatch
            {
                Url = sdkInfoOnWebContentCategoryMatch.Url,
                Categories = sdkInfoOnWebContentCategoryMatch.Categories,
                ProcessId = sdkInfoOnWebContentCategoryMatch.ProcessId,
                ProcessPath = sdkInfoOnWebContentCategoryMatch.ProcessPath,
                Origin = sdkInfoOnWebContentCategoryMatch.Origin
            };
        }

        // Converts the SDK's InfoOnInvalidCertificate to the plugin's InfoOnInvalidCertificate.
        private InfoOnInvalidCertificate ToInfoOnInvalidCertificate(EndpointProtection.InfoOnInvalidCertificate sdkInfoOnInvalidCertificate)
        {
            return new InfoOnInvalidCertificate
            {
                CertificateDomain = sdkInfoOnInvalidCertificate.CertificateDomain,
                CertificateThumbprint = sdkInfoOnInvalidCertificate.CertificateThumbprint,
                ProcessId = sdkInfoOnInvalidCertificate.ProcessId,
                ProcessPath = sdkInfoOnInvalidCertificate.ProcessPath
            };
        }
    }
}
