/*
 * Wraps the SDK's network protection object. One instance is created in the constructor or,
 * failing that, on a later Connected event, and its five notifications are re-raised as this
 * class's events. Status, start and stop calls run through IEpSdkApi.Invoke against that cached
 * instance and throw NotConnectedException until it exists. StopProtectionAsTrusted instead builds
 * its own instance on the trusted call's message recorder.
 */
using System;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces;
using DryIocAttributes;
using MessageRpc.Net;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    [ExportEx(typeof(INetProtectionApi))]
    internal sealed class NetProtectionApi : INetProtectionApi
    {
        private readonly IEpSdkApi _epSdkApi;
        /// <summary>
        /// Lazy, so the client is resolved only when creation first reads Value inside the Invoke
        /// delegate.
        /// </summary>
        private readonly Lazy<IEpSdkClient> _epSdkClient;
        private INetProtection _netProtection;

        public event EventHandler<ProtectionStatus> StatusChanged;

        public event EventHandler<InfoOnDomainBlacklisted> DomainBlacklisted;

        public event EventHandler<InfoOnFileDetected> FileDetected;

        public event EventHandler<InfoOnWebContentCategoryMatch> WebContentCategoryMatch;

        public event EventHandler<InfoOnInvalidCertificate> InvalidCertificate;

        private readonly ILogger _logger = LoggerFactory.GetLogger<NetProtectionApi>(Dalrotia.Spotlight.Common.Utils.Logging.Component.Service);

        /// <summary>
        /// On success no Connected handler is attached, so nothing is rebuilt on later connections.
        /// On failure, OnConnected keeps retrying.
        /// </summary>
        public NetProtectionApi(IEpSdkApi epSdkApi, Lazy<IEpSdkClient> epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;

            _netProtection = CreateNetProtectionInstance().Match(
                instance => instance,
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

        /// <summary>
        /// Works without the cached instance because it constructs a NetProtection on the message
        /// recorder that InvokeAsTrusted supplies.
        /// </summary>
        public Result<bool, EpSdkError> StopProtectionAsTrusted()
        {
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
            {
                new NetProtection(messageRecorder).StopProtection();
                return true;
            });
        }

        /// <summary>
        /// Stays subscribed after a failed attempt so that each Connected event retries, and
        /// unsubscribes after the first success so the instance is not rebuilt.
        /// </summary>
        private void OnConnected(object sender, EventArgs e)
        {
            _netProtection = CreateNetProtectionInstance().Match(
                instance =>
                {
                    _epSdkApi.Connected -= OnConnected;
                    return instance;
                },
                error =>
                {
                    _logger.Error("Failed to create NetProtection instance");
                    return null;
                });
        }

        private Result<INetProtection, EpSdkError> CreateNetProtectionInstance()
        {
            return _epSdkApi.Invoke<INetProtection>(() =>
            {
                // The cast requires the client to be the concrete EppClient; otherwise it throws
                // inside the Invoke delegate.
                var instance = new NetProtection((EppClient)_epSdkClient.Value);
                // Each handler reads this class's event at raise time, so later subscribers are
                // reached. The SDK object's sender and arguments pass through unchanged.
                instance.StatusChanged +=
                    (sender, args) => StatusChanged?.Invoke(sender, args);
                instance.OnDomainBlacklisted +=
                    (sender, args) => DomainBlacklisted?.Invoke(sender, args);
                instance.OnFileDetected +=
                    (sender, args) => FileDetected?.Invoke(sender, args);
                instance.OnWebContentCategoryMatch +=
                    (sender, args) => WebContentCategoryMatch?.Invoke(sender, args);
                instance.OnInvalidCertificate +=
                    (sender, args) => InvalidCertificate?.Invoke(sender, args);
                return instance;
            });
        }

        /// <summary>
        /// Throws inside the Invoke delegates while no instance has been created yet.
        /// </summary>
        private INetProtection NetProtectionInstance
        {
            get
            {
                if (_netProtection == null)
                {
                    throw new NotConnectedException();
                }

                return _netProtection;
            }
        }
    }
}
