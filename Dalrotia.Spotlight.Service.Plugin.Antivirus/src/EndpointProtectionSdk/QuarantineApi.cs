/*
 * Wraps the SDK quarantine. Items are listed through one long-lived instance, while deletes and
 * restores each run as a separate InvokeAsAdmin call on a fresh Quarantine. The constructor tries
 * once to build the shared instance; if that fails it hooks OnConnected to Connected. OnConnected
 * retries on each connection and unhooks after the first success. Until then _quarantine is null
 * and GetItems fails with NotConnectedException inside Invoke. Item events from the live instance
 * are relayed through this class's own events, so subscribers keep working when the instance is
 * rebuilt.
 */
using System;
using System.Collections.Generic;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces;
using DryIocAttributes;
using MessageRpc.Net;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    [ExportEx(typeof(IQuarantineApi))]
    internal sealed class QuarantineApi : IQuarantineApi
    {
        private readonly IEpSdkApi          _epSdkApi;
        private readonly Lazy<IEpSdkClient> _epSdkClient;
        private readonly ILogger _logger = LoggerFactory.GetLogger<QuarantineApi>(Component.ThreatProtection);
        private IQuarantine? _quarantine;

        public QuarantineApi(IEpSdkApi epSdkApi, Lazy<IEpSdkClient> epSdkClient)
        {
            _epSdkApi     = epSdkApi;
            _epSdkClient  = epSdkClient;

            _quarantine = CreateQuarantineInstance().Match(instance => instance, error =>
            {
                // The retry hook is attached only on this failure path; a successful first build
                // never listens to Connected.
                _epSdkApi.Connected += OnConnected;
                error.Log(_logger, "Failed to create Quarantine instance.");
                return null;
            });
        }

        public Result<List<QuarantineItem>, EpSdkError> GetItems() => _epSdkApi.Invoke(() => QuarantineInstance.GetItems());

        public Result<bool, EpSdkError> Delete(List<string> items) => _epSdkApi.InvokeAsAdmin(messageRecorder =>
        {
            var quarantine = new Quarantine(messageRecorder);
            // List.ForEach stops at the first exception, so earlier items stay deleted and later
            // ones are not attempted. An empty list does nothing and yields true.
            items.ForEach(item => quarantine.DeleteFromQuarantine(item));
            return true;
        });

        public Result<bool, EpSdkError> Restore(List<string> items) => _epSdkApi.InvokeAsAdmin(messageRecorder =>
        {
            var quarantine = new Quarantine(messageRecorder);
            items.ForEach(item => {
                quarantine.RestoreFromQuarantine(item, true);
                // After the restore the item is also deleted from quarantine, so it no longer
                // appears in GetItems.
                quarantine.DeleteFromQuarantine(item);
            });
            return true;
        });

        private void OnConnected(object? sender, EventArgs e)
        {
            _quarantine = CreateQuarantineInstance().Match(instance =>
            {
                // Unhooking only on success keeps the handler attached, so every later connection
                // retries until a build works.
                _epSdkApi.Connected -= OnConnected;
                return instance;
            }, error =>
            {
                _logger.Error($"Failed to create Quarantine instance");
                return null;
            });
        }

        private Result<IQuarantine, EpSdkError> CreateQuarantineInstance() => _epSdkApi.Invoke<IQuarantine>(() =>
        {
            var quarantine = new Quarantine((EppClient)_epSdkClient.Value);
            quarantine.OnItemAdded += (sender, args) => ItemAdded?.Invoke(sender, args);
            quarantine.OnItemRemoved += (sender, args) => ItemRemoved?.Invoke(sender, args);
            return quarantine;
        });

        private IQuarantine QuarantineInstance => _quarantine ?? throw new NotConnectedException();

        public event EventHandler<QuarantineItem>? ItemAdded;
        public event EventHandler<string>?         ItemRemoved;
    }
}
