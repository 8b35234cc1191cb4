/*
 * Re-applies stored boot optimizations to startup entries whose current state has drifted from the
 * optimized state, and reports how many drifted entries it found. Run reads a registry switch, or
 * honors a force flag. If either allows it, it loads the ids of both store locations, Optimized
 * and Found. It materializes every Found item once and then checks each Optimized item against
 * that list. Drifted items go to the apply service, and the store is updated when applying fails.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using DryIocAttributes;
using Serilog;

#endregion

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Services
{
    [ExportEx(typeof(IBootProtectServiceHost))]
    public class HostBootProtectService : IBootProtectServiceHost
    {
        private readonly IBootApplyServiceHost _bootApplyService;
        private readonly IBootStoreServiceHost _bootStoreService;
        private readonly ILogger _logger = LoggerFactory.GetLogger<HostBootApplyService>();
        private readonly IRegistry _registry;

        public HostBootProtectService(IBootStoreServiceHost bootStoreService, IBootApplyServiceHost bootApplyService, IRegistry registry)
        {
            _bootStoreService = bootStoreService;
            _bootApplyService = bootApplyService;
            _registry = registry;
        }

        public BootProtectResponse Run(BootProtectRunArgs args)
        {
            // The registry value counts as enabled only when it equals exactly 1. A missing value
            // reads as the default 0 and leaves protection off.
            var enabled = _registry.ReadInteger(BootOptimizerDefinitions.RegKey, "GuardOptimizedEntries", Convert.ToInt32("0")) == 1;

            uint changedItemsCount = 0;

            // Force bypasses the registry switch. When neither applies, the response is still
            // Success, with ChangedItemsCount 0.
            if (true == args.Force || enabled)
            {
                _logger.Information("BootProtect keep optimized entries");
                changedItemsCount = CheckAndReapplyOptimizedItems();
            }

            return new BootProtectResponse
            {
                Response = Common.Interface.Response.EResponse.Success,
                ChangedItemsCount = changedItemsCount
            };
        }

        /// <summary>
        /// A failed store response is logged and turned into an empty list, so callers treat it the
        /// same as a location with no items.
        /// </summary>
        private List<long> GetItemIds(BootStoreLocation location)
        {
            var listItemIdsResponse = _bootStoreService.GetItems(new BootStoreGetItemsArgs {Location = location});

            if (listItemIdsResponse.Response != Common.Interface.Response.EResponse.Success)
            {
                _logger.Error("BootProtect: failed to get item ids for location {Location}", location);
                return new List<long>();
            }

            return listItemIdsResponse.ItemIds;
        }

        /// <summary>
        /// Returns early with 0 if either location is empty, because a drifted item needs a match
        /// in both.
        /// </summary>
        private uint CheckAndReapplyOptimizedItems()
        {
            var optimizedItemIds = GetItemIds(BootStoreLocation.Optimized);

            if (0 == optimizedItemIds.Count)
            {
                _logger.Verbose("No protected items found");
                return 0;
            }

            var foundItemIds = GetItemIds(BootStoreLocation.Found);

            if (0 == foundItemIds.Count)
            {
                _logger.Verbose("Nothing to protect found");
                return 0;
            }

            // Found items are loaded once here rather than per optimized item, so ReapplyItem only
            // scans memory. Ids whose item comes back null are dropped.
            var foundItems = new List<BootStoreItem>();

            foreach (var foundItemId in foundItemIds)
            {
                var foundItem = _bootStoreService.GetItem(new BootStoreGetDeleteArgs {Location = BootStoreLocation.Found, ItemId = foundItemId}).Item;

                if (null != foundItem)
                {
                    foundItems.Add(foundItem);
                }
            }

            var cntChanged = 0u;

            foreach (var optimizedItemId in optimizedItemIds)
            {
                if (true == ReapplyItem(optimizedItemId, foundItems))
                {
                    cntChanged++;
                }
            }

            _logger.Verbose("Protected reapplied items: {ReappliedItems}", cntChanged);

            return cntChanged;
        }

        /// <summary>
        /// Returns true whenever a matching Found item shows drift, even if OptimizeItem then
        /// fails. The caller's count is therefore of drifted items, not of successful applies.
        /// </summary>
        private bool ReapplyItem(long optimizedItemId, List<BootStoreItem> foundItems)
        {
            var optimizedItem = _bootStoreService.GetItem(new BootStoreGetDeleteArgs {Location = BootStoreLocation.Optimized, ItemId = optimizedItemId}).Item;

            if (null == optimizedItem)
            {
                return false;
            }

            // A match needs the same Key and an OriginalState different from the desired
            // OptimizedState. For example, an optimized item with key K and state S1 and a found
            // item K in state S2 triggers a reapply. A found K already in S1 does not.
            var linkedFoundItem = foundItems.FirstOrDefault(item => item.Key == optimizedItem.Key && item.OriginalState != optimizedItem.OptimizedState);

            if (null == linkedFoundItem)
            {
                _logger.Debug("Item {Title} is not changed, state = {OptimizedState}", optimizedItem.Title, optimizedItem.OptimizedState);
                return false;
            }

            _logger.Debug("Reapply boot item {Title} from state {OriginalState} to {OptimizedState}",
                optimizedItem.Title, linkedFoundItem.OriginalState, optimizedItem.OptimizedState);

            // Items with no UserName use session 0. Otherwise the session is looked up from the
            // item's user name.
            var sessionId = string.IsNullOrEmpty(optimizedItem.UserName) ? 0 : UserModeHelper.GetSessionIdByUsername(optimizedItem.UserName);

            var optimizeResponse = _bootApplyService.OptimizeItem(new BootApplyOptimizeItemArgs {Item = optimizedItem, SessionId = sessionId}).Response;

            // When applying fails, the unchanged optimized item is written back to the Optimized
            // location.
            if (optimizeResponse != Common.Interface.Response.EResponse.Success)
            {
                _logger.Information("Try to fix optimized state in db");

                var updateItemArgs = new BootStoreAddUpdateArgs
                {
                    Location = BootStoreLocation.Optimized,
                    Item = optimizedItem
                };

                var updateResponse = _bootStoreService.UpdateItem(updateItemArgs).Response;

                if (updateResponse != Common.Interface.Response.EResponse.Success)
                {
                    // The error logs the Found item's Id, although the update was for the
                    // optimized item.
                    _logger.Error("Can't update BootStoreItem with id={Id}", linkedFoundItem.Id);
                }
            }

            return true;
        }
    }
}
