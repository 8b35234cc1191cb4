/*
 * Stores boot items for each BootStoreLocation in the Startup database, one collection per
 * location, and answers client requests for them. Each data method opens the database through the
 * provider and releases it in a finally block. Exceptions inside the try blocks are logged and
 * become EResponse.Failure responses. Adds can be batched: BeginUpdate takes the location's lock
 * without waiting and records whether adds are deferred, AddItem then buffers clones in memory,
 * and EndUpdate releases the lock and writes the buffer in one call. UpdateItem, DeleteItem and
 * ClearItems always write straight to the database.
 */
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Services
{
    /// <summary>
    /// Exported through DryIocAttributes under the IBootStoreServiceHost contract.
    /// </summary>
    [ExportEx(typeof(IBootStoreServiceHost))]
    public class HostBootStoreService : HostBaseService, IBootStoreServiceHost
    {
        /// <summary>
        /// The collection name is this prefix plus the location's enum member name, so
        /// BootStoreLocation.MsConfig maps to the collection BootStoreMsConfig.
        /// </summary>
        private const string BootStoreTablePrefix = "BootStore";

        private readonly ILogger _logger = LoggerFactory.GetLogger<HostBootStoreService>();

        private readonly IDatabaseProvider _dbProvider;

        /// <summary>
        /// One single-slot semaphore per location. Only the locations listed here have entries, so
        /// any other location throws on lookup in BeginUpdate and EndUpdate.
        /// </summary>
        private readonly Dictionary<BootStoreLocation, SemaphoreSlim> _storeLocks = new Dictionary<BootStoreLocation, SemaphoreSlim>
        {
            { BootStoreLocation.MsConfig, new SemaphoreSlim(1, 1) },
            { BootStoreLocation.TaskScheduler, new SemaphoreSlim(1, 1) },
            { BootStoreLocation.Original, new SemaphoreSlim(1, 1) },
            { BootStoreLocation.Optimized, new SemaphoreSlim(1, 1) },
            { BootStoreLocation.Passive, new SemaphoreSlim(1, 1) },
            { BootStoreLocation.Current, new SemaphoreSlim(1, 1) },
            { BootStoreLocation.Registry, new SemaphoreSlim(1, 1) },
        };

        /// <summary>
        /// One flag per location, set by the BeginUpdate that took that location's lock, so it
        /// governs AddItem for that location only.
        /// </summary>
        private readonly ConcurrentDictionary<BootStoreLocation, bool> _commitOnEndUpdate = new ConcurrentDictionary<BootStoreLocation, bool>();

        /// <summary>
        /// Items added while a batch is open, held per location until EndUpdate commits them. Only
        /// the locations that have a semaphore above have lists here.
        /// </summary>
        private readonly Dictionary<BootStoreLocation, List<BootStoreItem>> _commitPendingItems = new Dictionary<BootStoreLocation, List<BootStoreItem>>
        {
            { BootStoreLocation.MsConfig, new List<BootStoreItem>() },
            { BootStoreLocation.TaskScheduler, new List<BootStoreItem>() },
            { BootStoreLocation.Original, new List<BootStoreItem>() },
            { BootStoreLocation.Optimized, new List<BootStoreItem>() },
            { BootStoreLocation.Passive, new List<BootStoreItem>() },
            { BootStoreLocation.Current, new List<BootStoreItem>() },
            { BootStoreLocation.Registry, new List<BootStoreItem>() },
        };

        protected override Type ClientServiceType { get; } = typeof(IBootStoreServiceClient);

        public HostBootStoreService(IHostCommunicationService communicationService,
            IDatabaseProvider dbProvider)
            : base(communicationService)
        {
            _dbProvider = dbProvider;
        }

        /// <summary>
        /// Returns only the ids of matching items; GetItem returns a full item for one id. The
        /// optional optimized-state filter runs first, then SafeOnly. On failure the id list is
        /// empty.
        /// </summary>
        public BootStoreGetItemsResponse GetItems(BootStoreGetItemsArgs args)
        {
            IDatabaseService database = GetDatabase(args.UseDatabaseReadonly);
            try
            {
                var items = database.GetCollection<BootStoreItem>(BootStoreTablePrefix + args.Location.ToString());

                // A null Optimized means no filtering. True keeps items whose OriginalState equals
                // their OptimizedState, and false keeps those where the two differ. An item with
                // states A and B survives only Optimized == false.
                if (args.Optimized != null)
                {
                    items = items.Where(item => (item.OriginalState == item.OptimizedState) == args.Optimized.Value).ToList();
                }

                if (args.SafeOnly)
                {
                    items = items.Where(item => item.IsSafe()).ToList();
                }

                _logger.Verbose("BootStore getting items, found {Count}", items.Count);
                return new BootStoreGetItemsResponse()
                {
                    Response = EResponse.Successful,
                    Location = args.Location,
                    ItemIds = items.Select(item => item.Id).ToList(),
                };
            }
            catch (Exception e)
            {
                _logger.Error(e, "BootStore GetItems error: {Message}", e.Message);
            }
            finally
            {
                // Runs after the successful return as well as the failing one, and asks for the
                // delayed release.
                ReleaseDatabase(true);
            }

            return new BootStoreGetItemsResponse()
            {
                Response = EResponse.Failure,
                Location = args.Location,
                ItemIds = new List<long>(),
            };
        }

        /// <summary>
        /// Returns the first item whose Id matches. When nothing matches or the query throws, it
        /// returns Failure with a null Item.
        /// </summary>
        public BootStoreItemResponse GetItem(BootStoreGetDeleteArgs args)
        {
            IDatabaseService database = GetDatabase(args.UseDatabaseReadonly);
            try
            {
                var items = database.Find<BootStoreItem>(BootStoreTablePrefix + args.Location.ToString(), item => item.Id == args.ItemId);
                if (items.Any())
                {
                    var item = items.First();
                    // TargetIcon is replaced by what FileUtils.GetFileIcon returns for the stored
                    // value; nothing here writes the changed item back to the database.
                    if (args.IconAsContent)
                    {
                        item.TargetIcon = FileUtils.GetFileIcon(item.TargetIcon);
                    }

                    return new BootStoreItemResponse()
                    {
                        Response = EResponse.Successful,
                        Item = item,
                        Location = args.Location,
                    };
                }

                _logger.Verbose("BootStore getting item failure");
            }
            catch (Exception e)
            {
                _logger.Error(e, "BootStore GetItem error: {Message}", e.Message);
            }
            finally
            {
                ReleaseDatabase(true);
            }

            return new BootStoreItemResponse()
            {
                Response = EResponse.Failure,
                Item = null,
                Location = args.Location,
            };
        }

        /// <summary>
        /// Wait(0) never blocks. If a batch already holds the location's lock, this returns Failure
        /// at once, and a second BeginUpdate without an EndUpdate between them fails too. The flag
        /// is stored only after the lock is taken, so a failed call leaves the running batch's flag
        /// as it was.
        /// </summary>
        public DefaultResponse BeginUpdate(BootStoreBeginEndUpdateArgs args)
        {
            if (_storeLocks[args.Location].Wait(0))
            {
                _logger.Verbose("BootStore lock success: {Location} ({CommitOnEndUpdate})", args.Location, args.CommitOnEndUpdate);
                _commitOnEndUpdate[args.Location] = args.CommitOnEndUpdate;
                return new DefaultResponse() { Response = EResponse.Successful };
            }

            _logger.Verbose("BootStore lock failure: {Location}", args.Location);
            return new DefaultResponse() { Response = EResponse.Failure };
        }

        /// <summary>
        /// SemaphoreSlim.Release returns the count before releasing. After BeginUpdate that count
        /// is 0, so the buffer is committed and the flag reset. Without a held lock, Release would
        /// exceed the maximum of 1 and throw SemaphoreFullException, which is caught and reported
        /// as Failure.
        /// </summary>
        public DefaultResponse EndUpdate(BootStoreBeginEndUpdateArgs args)
        {
            try
            {
                if (_storeLocks[args.Location].Release() == 0)
                {
                    // Commits the pending items of args.Location only.
                    CommitPendingItems(args.Location);
                    // Reached only if the commit did not throw. If it throws, the lock is already
                    // released but the flag stays true, so later AddItem calls for this location
                    // keep buffering.
                    _commitOnEndUpdate[args.Location] = false;
                }

                _logger.Verbose("BootStore unlock success: {Location}", args.Location);
                return new DefaultResponse() { Response = EResponse.Successful };
            }
            catch (Exception e)
            {
                _logger.Error(e, "BootStore EndUpdate error: {Message}", e.Message);
            }

            _logger.Verbose("BootStore unlock failure: {Location}", args.Location);
            return new DefaultResponse() { Response = EResponse.Failure };
        }

        /// <summary>
        /// The clone always gets Id 0, whether it is buffered or written. Only the flag is checked,
        /// not the lock, so any add to the location while its flag is true is buffered and reported
        /// Successful without a database write.
        /// </summary>
        public DefaultResponse AddItem(BootStoreAddUpdateArgs args)
        {
            IDatabaseService database = GetDatabase(false);
            try
            {
                var item = args.Item.Clone();
                item.Id = 0;
                // A location that never had BeginUpdate has no flag entry, so TryGetValue fails
                // and the item is written directly.
                if (_commitOnEndUpdate.TryGetValue(args.Location, out var commitOnEndUpdate) && commitOnEndUpdate)
                {
                    _commitPendingItems[args.Location].Add(item);
                    return new DefaultResponse() { Response = EResponse.Successful };
                }

                if (database.UpdateOrInsert(BootStoreTablePrefix + args.Location.ToString(), item))
                {
                    return new DefaultResponse() { Response = EResponse.Successful };
                }

                _logger.Verbose("BootStore adding item failure");
            }
            catch (Exception e)
            {
                _logger.Error(e, "BootStore AddItem error: {Message}", e.Message);
            }
            finally
            {
                ReleaseDatabase(true);
            }

            return new DefaultResponse() { Response = EResponse.Failure };
        }

        /// <summary>
        /// Matches on Key and writes directly, even while a batch is open on the location, because
        /// it never checks the batch flag.
        /// </summary>
        public DefaultResponse UpdateItem(BootStoreAddUpdateArgs args)
        {
            IDatabaseService database = GetDatabase(false);
            try
            {
                var items = database.Find<BootStoreItem>(BootStoreTablePrefix + args.Location.ToString(), item => item.Key == args.Item.Key);

                // Throwing here sends a missing key to the catch block, which logs it and returns
                // Failure.
                if (items.Count < 1)
                {
                    throw new Exception($"item is not found");
                }

                // Duplicates are logged but not rejected. The clone takes the Id of items[0], the
                // first match returned, so matches with Ids 4 and 9 in that order write Id 4, and
                // this code leaves the other match alone.
                if (items.Count > 1)
                {
                    _logger.Debug("Ambiguous update for item {Title} in location {Location}, count: {Count}", args.Item?.Title, args.Location, items.Count);
                    _logger.Error("Ambiguous item update in location  {Location}", args.Location);
                }

                var item = args.Item.Clone();
                item.Id = items[0].Id;

                if (database.UpdateOrInsert(BootStoreTablePrefix + args.Location.ToString(), item))
                {
                    return new DefaultResponse() { Response = EResponse.Successful };
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to update item {Title} in location {Location}, error: {Message}", args.Item?.Title, args.Location, e.Message);
            }
            finally
            {
                ReleaseDatabase(true);
            }

            return new DefaultResponse() { Response = EResponse.Failure };
        }

        public DefaultResponse DeleteItem(BootStoreGetDeleteArgs args)
        {
            IDatabaseService database = GetDatabase(false);
            try
            {
                if (database.Delete<BootStoreItem>(BootStoreTablePrefix + args.Location.ToString(), item => item.Id == args.ItemId))
                {
                    return new DefaultResponse() { Response = EResponse.Successful };
                }

                _logger.Verbose("BootStore deleting item failure");
            }
            catch (Exception e)
            {
                _logger.Error(e, "BootStore DeleteItem error: {Message}", e.Message);
            }
            finally
            {
                ReleaseDatabase(true);
            }

            return new DefaultResponse() { Response = EResponse.Failure };
        }

        /// <summary>
        /// Drops the whole collection and releases the database with no delay. Items buffered by an
        /// open batch are kept, so EndUpdate still writes them afterwards.
        /// </summary>
        public DefaultResponse ClearItems(BootStoreArgs args)
        {
            IDatabaseService database = GetDatabase(false);
            try
            {
                database.DeleteCollection(BootStoreTablePrefix + args.Location.ToString());
                return new DefaultResponse() { Response = EResponse.Successful };
            }
            catch (Exception e)
            {
                _logger.Error(e, "BootStore ClearItems error: {Message}", e.Message);
            }
            finally
            {
                ReleaseDatabase(false);
            }

            return new DefaultResponse() { Response = EResponse.Failure };
        }

        /// <summary>
        /// Unlike the other reads, it always opens the database read-only, and it reports ItemId -1
        /// when no Key matches or the query throws.
        /// </summary>
        public BootStoreGetItemIdForKeyResponse GetItemIdForKey(BootStoreGetItemForIdArgs args)
        {
            IDatabaseService database = GetDatabase(true);
            try
            {
                var items = database.Find<BootStoreItem>(BootStoreTablePrefix + args.Location.ToString(), item => item.Key == args.ItemKey);
                if (items.Any())
                {
                    return new BootStoreGetItemIdForKeyResponse()
                    {
                        Response = EResponse.Successful,
                        ItemId = items.First().Id,
                        Location = args.Location,
                    };
                }

                _logger.Verbose("BootStore getting item id for key failure");
            }
            catch (Exception e)
            {
                _logger.Error(e, "BootStore GetItemIdForKey error: {Message}", e.Message);
            }
            finally
            {
                ReleaseDatabase(true);
            }

            return new BootStoreGetItemIdForKeyResponse()
            {
                Response = EResponse.Failure,
                ItemId = -1,
                Location = args.Location,
            };
        }

        private IDatabaseService GetDatabase(bool readOnly = false)
        {
            return _dbProvider.GetDatabase(DatabaseType.Startup, readOnly);
        }

        /// <summary>
        /// True asks for a 3-second release delay and false for none. Single-item reads and writes
        /// pass true; ClearItems and CommitPendingItems pass false.
        /// </summary>
        private void ReleaseDatabase(bool delayed)
        {
            _dbProvider.ReleaseDatabase(DatabaseType.Startup, TimeSpan.FromSeconds(delayed ? 3 : 0));
        }

        /// <summary>
        /// Only EndUpdate calls this, after a release that proves BeginUpdate stored a flag, so the
        /// indexer below finds an entry. With the flag false nothing is written, and exceptions
        /// from the write reach EndUpdate's catch.
        /// </summary>
        private void CommitPendingItems(BootStoreLocation location)
        {
            // _commitPendingItems always has its keys, so Any() is true even when every list is
            // empty. An empty list is still passed to UpdateOrInsertList.
            if (!_commitOnEndUpdate[location] || !_commitPendingItems.Any())
            {
                return;
            }

            IDatabaseService database = GetDatabase(false);
            try
            {
                // The location's buffered items are written in one call, each still carrying the
                // Id 0 that AddItem gave it.
                database.UpdateOrInsertList(BootStoreTablePrefix + location.ToString(), _commitPendingItems[location]);
                // The list is cleared only after its write succeeds. If the write throws, it
                // stays pending.
                _commitPendingItems[location].Clear();
            }
            finally
            {
                ReleaseDatabase(false);
            }
        }
    }
}
