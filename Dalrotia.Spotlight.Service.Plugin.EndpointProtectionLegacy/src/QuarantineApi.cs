/*
 * Exposes the endpoint protection SDK's quarantine as an IQuarantineApi: it lists quarantined
 * items, deletes or restores them, and relays the SDK's item-added and item-removed notifications
 * as this class's events. The constructor tries to create a shared SDK Quarantine bound to the
 * client. If that fails, it subscribes to the SDK's Connected event and tries again on each
 * connection until one attempt succeeds. GetItems needs that shared instance. Delete and Restore
 * do not: each call builds its own Quarantine from the message recorder that InvokeAsAdmin
 * supplies.
 */
using System;
using System.Collections.Generic;
using Dalrotia.EndpointProtection;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Quarantine;
using Serilog;
using QuarantineItem = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Quarantine.QuarantineItem;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    internal sealed class QuarantineApi : IQuarantineApi
    {
        private readonly IEpSdkApi _epSdkApi;
        private readonly IEpSdkClient _epSdkClient;
        /// <summary>
        /// Null until an instance has been created successfully; OnConnected may set it later, so
        /// it is not readonly.
        /// </summary>
        private IQuarantine _quarantine;
        
        public event EventHandler<QuarantineItem> ItemAdded;
        
        public event EventHandler<string> ItemRemoved;
        
        private readonly ILogger _logger = LoggerFactory.GetLogger<QuarantineApi>(Component.AntispywareEngine);
        
        public QuarantineApi(IEpSdkApi epSdkApi, IEpSdkClient epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            // The handler is subscribed before null is returned, so a failed first attempt is
            // retried on the next Connected event.
            _quarantine = CreateQuarantineInstance().Match(
                instance => instance,
                error =>
                {
                    _epSdkApi.Connected += OnConnected;
                    error.Log(_logger, "Failed to create Quarantine instance.");
                    return null;
                });
        }

        public Result<List<QuarantineItem>, EpSdkError> GetItems()
        {
            return _epSdkApi.Invoke(() =>
            {
                // QuarantineInstance throws NotConnectedException while no instance exists; the
                // throw happens inside the delegate passed to Invoke.
                var items = QuarantineInstance.GetItems();
                return items.Select(x => ToQuarantineItem(x)).ToList();
            });
        }

        public Result<bool, EpSdkError> Delete(List<string> items)
        {
            return _epSdkApi.InvokeAsAdmin(messageRecorder =>
            {
                // A fresh Quarantine tied to the admin call's message recorder is used instead of
                // the shared instance, so deleting does not depend on _quarantine being set.
                var quarantine = new Quarantine((MessageRecorder)messageRecorder);
                items.ForEach(item =>
                {
                    quarantine.DeleteFromQuarantine(item);
                });
                // True is returned after every item has been processed; an empty list makes no SDK
                // calls and still returns true.
                return true;                
            });
        }

        public Result<bool, EpSdkError> Restore(List<string> items)
        {
            return _epSdkApi.InvokeAsAdmin(messageRecorder =>
            {
                var quarantine = new Quarantine((MessageRecorder)messageRecorder);
                items.ForEach(item =>
                {
                    // For each item, the restore runs first and the delete second, so the
                    // quarantine entry is removed only after the restore call has returned.
                    quarantine.RestoreFromQuarantine(item, true);
                    quarantine.DeleteFromQuarantine(item);
                });
                return true;
            });
        }

        private void OnConnected(object sender, EventArgs e)
        {
            _quarantine = CreateQuarantineInstance().Match(
                instance =>
                {
                    // The handler is removed only on success; after a failure it stays attached,
                    // so each later Connected event tries again.
                    _epSdkApi.Connected -= OnConnected;
                    return instance;
                },
                error =>
                {
                    _logger.Error("Failed to create Quarantine instance");
                    return null;
                });
        }
        
        private Result<IQuarantine, EpSdkError> CreateQuarantineInstance()
        {
            return _epSdkApi.Invoke<IQuarantine>(() =>
            {
                var quarantine = new Quarantine((EppClient)_epSdkClient);

                // The handlers are attached to each new instance and forward to this class's
                // events; added items are converted with ToQuarantineItem, while removals pass
                // their string argument through unchanged.
                quarantine.OnItemAdded += (sender, args) => ItemAdded?.Invoke(sender, ToQuarantineItem(args));
                quarantine.OnItemRemoved += (sender, args) => ItemRemoved?.Invoke(sender, args);

                return quarantine;
            });
        }
        
        private IQuarantine QuarantineInstance => _quarantine ?? throw new NotConnectedException();

        /// <summary>
        /// Copies each field of the SDK item into the plugin interface's QuarantineItem; Type is
        /// cast between the two enum types by numeric value, not matched by name.
        /// </summary>
        private QuarantineItem ToQuarantineItem(global::Dalrotia.EndpointProtection.QuarantineItem sdkQuarantineItem)
        {
            return new QuarantineItem
            {
                OriginalPath = sdkQuarantineItem.OriginalPath,
                QuaItemName = sdkQuarantineItem.QuaItemName,
                Malware = sdkQuarantineItem.Malware,
                GroupId = sdkQuarantineItem.GroupId,
                Os = sdkQuarantineItem.Os,
                EngineVersion = sdkQuarantineItem.EngineVersion,
                VdfVersion = sdkQuarantineItem.VdfVersion,
                UtcTime = sdkQuarantineItem.UtcTime,
                Type = (global::Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Quarantine.QuaType)sdkQuarantineItem.Type,
                Sha256 = sdkQuarantineItem.Sha256
            };
        }
    }
}
