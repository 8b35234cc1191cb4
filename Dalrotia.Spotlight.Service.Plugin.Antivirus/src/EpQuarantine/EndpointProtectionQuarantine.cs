/*
 * Adapts an endpoint-protection quarantine API to the plugin's quarantine interface. The
 * constructor subscribes to the API's item-added and item-removed events and re-raises both as one
 * payload-free ItemsChanged notification, so listeners must re-read the list to learn what
 * changed. Listing converts each SDK item into a QuarantineItem. Restore and delete report
 * all-or-nothing counts: the whole batch counts as done when the API call succeeds, and as failed
 * when it returns an error. API errors are logged and turned into empty or zero results instead of
 * being thrown.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using Serilog;
using EpQuarantineItem = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Quarantine.QuarantineItem;
using QuaType = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Quarantine.QuaType;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpQuarantine
{
    public class EndpointProtectionQuarantine: IAntivirusQuarantine
    {
        private readonly IQuarantineApi _quarantineApi;
        private readonly ILogger _logger = LoggerFactory.GetLogger<EndpointProtectionQuarantine>();

        public EndpointProtectionQuarantine(IQuarantineApi quarantineApi)
        {
            _quarantineApi = quarantineApi;
            // Subscribing in the constructor means ItemsChanged can be raised as soon as the
            // object exists, before any list has been read.
            _quarantineApi.ItemAdded += OnItemAdded;
            _quarantineApi.ItemRemoved += OnItemRemoved;
        }

        /// <summary>
        /// The added item itself is discarded; subscribers get only EventArgs.Empty.
        /// </summary>
        private void OnItemAdded(object? sender, EpQuarantineItem item)
        {
            ItemsChanged?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// The removed item's string is discarded as well, so additions and removals look identical
        /// to subscribers.
        /// </summary>
        private void OnItemRemoved(object? sender, string e)
        {
            ItemsChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public event System.EventHandler<System.EventArgs>? ItemsChanged;

        public List<QuarantineItem> GetQuarantineItems()
        {
            // On error the failure is logged and an empty list is returned, so callers cannot tell
            // a failed API call from an empty quarantine.
            return _quarantineApi.GetItems().Match(
                items => items.Select(ConvertFrom).ToList(),
                error =>
                {
                    error.Log(_logger, "Failed to get Quarantine item(s).");
                    return new List<QuarantineItem>();
                }
            );
        }

        public RestoreResultArgs RestoreItems(List<string> itemsToRestore, bool whitelistItems)
        {
            _logger.Information("Restoring quarantine item(s)");

            var totalItemsCount = itemsToRestore.Count;
            // Stays zero unless Restore succeeds, and partial success is not represented. Example:
            // restoring 3 ids with an error gives RestoreFailed 3 and RestoredToSource 0, while
            // success gives 0 and 3.
            var restoredItemsCount = 0;

            _quarantineApi.Restore(itemsToRestore).Match(
                success =>
                {
                    restoredItemsCount = totalItemsCount;
                },
                error => error.Log(_logger, "Failed to restore Quarantine item(s).")
            );

            return new RestoreResultArgs
            {
                RestoreFailed = totalItemsCount - restoredItemsCount,
                RestoredToSource = restoredItemsCount
            };
        }

        public QuarantineDeleteResultArgs DeleteItems(List<string> itemsToDelete)
        {
            _logger.Information("Deleting quarantine item(s)");
            var totalItemsCount = itemsToDelete.Count;
            // Same all-or-nothing counting as RestoreItems: deleting 4 ids gives Deleted 4 on
            // success, or FailedToDelete 4 on error.
            var deletedItemsCount = 0;

            _quarantineApi.Delete(itemsToDelete).Match(
                success =>
                {
                    deletedItemsCount = totalItemsCount;
                },
                error => error.Log(_logger, "Failed to delete Quarantine items.")
            );

            return new QuarantineDeleteResultArgs
            {
                FailedToDelete = totalItemsCount - deletedItemsCount,
                Deleted = deletedItemsCount
            };
        }

        private QuarantineItem ConvertFrom(EpQuarantineItem epItem)
        {
            return new QuarantineItem
            {
                SourceFilePath = epItem.OriginalPath,
                Id = epItem.QuaItemName,
                InfectionName = epItem.Malware,
                QuarantineType = GetQuarantineType(epItem.Type),
                Date = epItem.UtcTime
            };
        }

        /// <summary>
        /// Unknown SDK types fall back to File rather than throwing, so new SDK values still
        /// produce a usable item.
        /// </summary>
        private QuarantineType GetQuarantineType(QuaType epType)
        {
            switch (epType)
            {
                case QuaType.File: return QuarantineType.File;
                case QuaType.Email: return QuarantineType.Email;
                case QuaType.System: return QuarantineType.System;
                default: return QuarantineType.File;
            }
        }
    }
}
