/*
 * Runs the boot optimizer's startup-item scan on a background task and keeps the boot store and
 * the startup result database in line with what it finds. Analyze locks the Original store
 * location and starts ScanThreadAction. That task loads exclusions and scan rules, snapshots and
 * clears the Original items, then re-adds each scanned item that passes the exclusions and rules,
 * carrying new/changed flags over by key. It then commits, rebuilds the result table, drops
 * optimized records whose entries vanished, and either runs boot protection or reconciles
 * optimized records with outside changes, rescanning once if that changed anything. Progress,
 * counts, the cancel flag and the working lists are instance fields shared between the scan task
 * and the status and cancel calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Communication;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Backend;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Services
{
    [ExportEx(typeof(IBootScanServiceHost))]
    public class HostBootScanService : HostBaseService, IBootScanServiceHost
    {
        private readonly IBootStoreServiceHost _storeService;
        private readonly IBootScanRulesBackend _scanRules;
        private readonly IRegistry _registry;
        private readonly IBootApplyServiceHost _bootApplyService;
        private readonly IBootProtectServiceHost _bootProtectService;
        private readonly IScheduledStartupBackend _scheduledStartupBackend;
        private readonly IBootScanBackend _bootScanBackend;
        private readonly BootOptimizerExclusions _exclusions;
        private readonly IDatabaseProvider _dbProvider;
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<HostBootScanService>();

        protected override Type ClientServiceType => typeof(IBootScanServiceClient);

        public event BootScanFinishedEventHandler Finished;

        /// <summary>
        /// Non-null while a scan runs; the continuation set up in Analyze resets it to null, and
        /// ScanIsBusy looks at nothing else.
        /// </summary>
        private Task _scanTask;
        /// <summary>
        /// Set by Cancel and polled by the scan between steps; Analyze clears it before each run,
        /// and its value when the task ends is what Finished reports.
        /// </summary>
        private bool _canceled;

        /// <summary>
        /// Items from this scan whose key was unseen before, or whose earlier record was still
        /// flagged new or changed; ResetNewOrChangedItems clears their flags in the store after
        /// reconciliation and empties the list.
        /// </summary>
        private readonly List<BootStoreItem> _newOrChangedItems = new List<BootStoreItem>();
        /// <summary>
        /// Snapshot of the Original location taken before it is cleared, used only to carry flags
        /// over by key; emptied in the finally of each scan pass.
        /// </summary>
        private readonly List<BootStoreItem> _storeExistingItems = new List<BootStoreItem>();
        /// <summary>
        /// Both counts are rewritten after each startup item kind is scanned, so GetStatus sees
        /// them grow during a scan; Analyze zeroes them before starting.
        /// </summary>
        private long _safeToOptimizeCount;
        private long _totalToOptimizeCount;
        /// <summary>
        /// Read from the registry only on the first pass of a scan and kept as is for the second
        /// pass.
        /// </summary>
        private bool _bootProtectEnabled;
        /// <summary>
        /// Percent from 0 to 100, raised by an equal step for each StartupItemKind value.
        /// </summary>
        private double _progress;

        public HostBootScanService(
            Common.Communication.Interface.IHostCommunicationService communicationService,
            BootOptimizerExclusions exclusions,
            IBootStoreServiceHost storeService,
            IBootScanRulesBackend scanRules,
            IRegistry registry,
            IBootApplyServiceHost bootApplyService,
            IBootProtectServiceHost bootProtectService,
            IScheduledStartupBackend scheduledStartupBackend,
            IBootScanBackend bootScanBackend,
            IDatabaseProvider dbProvider) : base(communicationService)
        {
            _exclusions = exclusions;
            _storeService = storeService;
            _scanRules = scanRules;
            _registry = registry;
            _bootApplyService = bootApplyService;
            _bootProtectService = bootProtectService;
            _scheduledStartupBackend = scheduledStartupBackend;
            _bootScanBackend = bootScanBackend;
            _dbProvider = dbProvider;
        }

        /// <summary>
        /// Starts a scan and returns at once: Success when the task was started, Busy when one is
        /// already running, ErrorInternal for a negative session id or when the Original store
        /// cannot be locked. The lock taken here is released by the EndUpdate calls inside the
        /// scan, with the one in ScanThreadAction's finally covering canceled or failed runs.
        /// </summary>
        public DefaultResponse Analyze(BootScanAnalyzeArgs args)
        {
            if (ScanIsBusy())
            {
                _logger.Warning("Analyze: Busy");
                return new DefaultResponse
                {
                    Response = EResponse.Busy
                };
            }

            if (args.SessionId < 0)
            {
                _logger.Warning("Analyze: Invalid session");
                return new DefaultResponse
                {
                    Response = EResponse.ErrorInternal
                };
            }

            _safeToOptimizeCount = _totalToOptimizeCount = 0;

            // CommitOnEndUpdate is requested so the items the scan re-adds are committed when
            // ScanSystemForBootItems ends this update.
            var lockResponse = _storeService.BeginUpdate(new BootStoreBeginEndUpdateArgs
            {
                Location = BootStoreLocation.Original,
                CommitOnEndUpdate = true
            });
            if (lockResponse.Response != EResponse.Success)
            {
                _logger.Warning("Analyze: Cannot lock store");
                return new DefaultResponse
                {
                    Response = EResponse.ErrorInternal
                };
            }

            _logger.Debug("Analyze: Start");

            _canceled = false;
            _scanTask = Task.Run(() => ScanThreadAction(args.SessionId, args.ForceProtection));
            // A plain ContinueWith runs whether the task completes, is canceled or throws, so the
            // busy state always clears and Finished always fires with the cancel flag; the task's
            // exception is not observed here.
            _ = _scanTask.ContinueWith((onFinish) =>
            {
                _scanTask = null;
                Finished?.Invoke(_canceled);
            });

            return new DefaultResponse
            {
                Response = EResponse.Success
            };
        }

        /// <summary>
        /// Only requests a stop: the scan checks _canceled between kinds and between items, so it
        /// may keep running briefly. Returns ErrorInternal when no scan runs or a cancel was
        /// already requested.
        /// </summary>
        public DefaultResponse Cancel()
        {
            if (ScanIsBusy() && !_canceled)
            {
                _canceled = true;
                _logger.Debug("Cancel: Success");
                return new DefaultResponse
                {
                    Response = EResponse.Success
                };
            }

            _logger.Debug("Cancel: Not running / already canceled");
            return new DefaultResponse
            {
                Response = EResponse.ErrorInternal
            };
        }

        /// <summary>
        /// Reads the fields the scan task writes, without any lock, so counts and progress reflect
        /// the last kind the scan finished.
        /// </summary>
        public BootScanGetStatusResponse GetStatus()
        {
            var status = ScanIsBusy() ? EResponse.Running : EResponse.Idle;

            _logger.Verbose("Boot Optimizer status: {Status}", status);
            return new BootScanGetStatusResponse
            {
                Response = status,
                UnoptimizedTotalItemsCount = _totalToOptimizeCount,
                UnoptimizedSafeItemsCount = _safeToOptimizeCount,
                Progress = _progress
            };
        }

        private bool ScanIsBusy()
        {
            return _scanTask != null;
        }

        /// <summary>
        /// Copies every readable Original item into _storeExistingItems and then empties the
        /// Original location so the scan rebuilds it. If the id query fails or returns no ids,
        /// nothing is cleared and the snapshot stays empty, which AddToStore treats as a first
        /// scan.
        /// </summary>
        private void LoadExistingItemsFromStore()
        {
            _storeExistingItems.Clear();
            var idResponse =
                _storeService.GetItems(new BootStoreGetItemsArgs
                {
                    Location = BootStoreLocation.Original
                });

            if (idResponse.Response != EResponse.Success || !idResponse.ItemIds.Any())
            {
                return;
            }

            foreach (var id in idResponse.ItemIds)
            {
                var item = _storeService.GetItem(new BootStoreGetDeleteArgs
                {
                    Location = BootStoreLocation.Original,
                    ItemId = id
                });
                // Ids that cannot be read stay out of the snapshot but are still removed by
                // ClearItems below, so their flags do not carry over.
                if (item.Response == EResponse.Success && item.Item != null)
                {
                    _storeExistingItems.Add(item.Item);
                }
            }

            _storeService.ClearItems(new BootStoreArgs
            {
                Location = BootStoreLocation.Original
            });
        }

        /// <summary>
        /// Drops Optimized records whose key no longer appears among the Original items, that is,
        /// entries the latest scan did not find. Returns without change when either location is
        /// empty or cannot be listed, so an empty scan result never clears the Optimized location.
        /// </summary>
        private void RemoveAbsentOptimizedItemsFromStore()
        {
            var foundIds =
                _storeService.GetItems(new BootStoreGetItemsArgs()
                {
                    Location = BootStoreLocation.Original
                });
            if (foundIds.Response != EResponse.Success || !foundIds.ItemIds.Any())
            {
                return;
            }

            // Matching is by Key, the same identity SetupNewFlag and ResolveCollisions use, not by
            // store id.
            var originalItemKeys = new List<string>(foundIds.ItemIds.Count);
            foreach (var id in foundIds.ItemIds)
            {
                var item = _storeService.GetItem(new BootStoreGetDeleteArgs
                {
                    Location = BootStoreLocation.Original,
                    ItemId = id
                });

                if (item.Response == EResponse.Success && item.Item != null)
                {
                    originalItemKeys.Add(item.Item.Key);
                }
            }

            var foundOptimizedIds =
                _storeService.GetItems(new BootStoreGetItemsArgs()
                {
                    Location = BootStoreLocation.Optimized
                });
            if (foundOptimizedIds.Response != EResponse.Success || !foundOptimizedIds.ItemIds.Any())
            {
                return;
            }

            // Removals are grouped in one update of the Optimized location; the finally ends it
            // even if RemoveItem throws.
            _storeService.BeginUpdate(new BootStoreBeginEndUpdateArgs
            {
                Location = BootStoreLocation.Optimized,
                CommitOnEndUpdate = false
            });

            try
            {
                foreach (var id in foundOptimizedIds.ItemIds)
                {
                    var data = _storeService.GetItem(new BootStoreGetDeleteArgs
                    {
                        Location = BootStoreLocation.Optimized,
                        ItemId = id
                    });

                    if (data.Response == EResponse.Success && data.Item != null && !originalItemKeys.Any(key => key.Equals(data.Item.Key)))
                    {
                        _logger.Verbose("Remove optimized but not found boot item: {Title}", data.Item.Title);
                        RemoveItem(data.Item);
                    }
                }
            }
            finally
            {
                _storeService.EndUpdate(new BootStoreBeginEndUpdateArgs
                {
                    Location = BootStoreLocation.Optimized
                });
            }
        }

        /// <summary>
        /// Deletes the record from the Optimized location. When the optimizer had disabled the
        /// entry, it also passes the startup item to the scheduled startup backend with
        /// OptimizedState Enabled and CurrentState Disabled, describing a change back to enabled.
        /// </summary>
        private void RemoveItem(BootStoreItem item)
        {
            _ = _storeService.DeleteItem(new BootStoreGetDeleteArgs
            {
                Location = BootStoreLocation.Optimized,
                ItemId = item.Id
            });

            if (item.OptimizedState == BootStoreItemState.Disabled)
            {
                var startupItem = StartupItemBase.FromBootStoreItem(item);
                startupItem.OptimizedState = BootStoreItemState.Enabled;
                startupItem.CurrentState = BootStoreItemState.Disabled;
                _ = _scheduledStartupBackend.Update(new List<IStartupItemBase>
                {
                    startupItem
                });
            }
        }

        /// <summary>
        /// Writes scanned items to the Original location, skipping those matched by an exclusion or
        /// rejected by the scan rules, and stops mid-list on cancel. With a snapshot of earlier
        /// records the flags come from SetupNewFlag; without one, items are not marked new and
        /// InitiallyValid just takes the current IsValid.
        /// </summary>
        private void AddToStore(List<BootStoreItem> items)
        {
            foreach (var item in items)
            {
                if (_canceled)
                {
                    return;
                }

                if (_exclusions.Match(item))
                {
                    continue;
                }

                if (!_scanRules.Apply(item))
                {
                    continue;
                }

                if (_storeExistingItems.Any())
                {
                    SetupNewFlag(item);
                }
                else
                {
                    item.InitiallyValid = item.IsValid;
                }

                _ = _storeService.AddItem(new BootStoreAddUpdateArgs
                {
                    Location = BootStoreLocation.Original,
                    Item = item
                });
            }
        }

        /// <summary>
        /// Carries IsChanged, IsNew and InitiallyValid over from the earlier record with the same
        /// Key, so validity keeps being compared with how the entry was first seen; a key missing
        /// from the snapshot is marked new. Example: an entry first seen valid and now invalid
        /// keeps InitiallyValid true, which ResolveCollisions then picks up.
        /// </summary>
        private void SetupNewFlag(BootStoreItem item)
        {
            var existing = _storeExistingItems.FirstOrDefault(it => it.Key.Equals(item.Key));

            if (existing != null)
            {
                item.IsChanged = existing.IsChanged;
                item.IsNew = existing.IsNew;
                item.InitiallyValid = existing.InitiallyValid;

                if (existing.IsChanged || existing.IsNew)
                {
                    // Looked up by key so one entry per key is tracked even across the second scan
                    // pass.
                    var existingNewOrChanged = _newOrChangedItems.FirstOrDefault(it =>
                        it.Key.Equals(existing.Key));
                    if (existingNewOrChanged == null)
                    {
                        _newOrChangedItems.Add(item);
                    }
                    else
                    {
                        // The item already in the list is replaced by the rescanned item, so the
                        // later flag reset updates the right store record.
                        _newOrChangedItems[_newOrChangedItems.IndexOf(existingNewOrChanged)] = item;
                    }
                }
            }
            else
            {
                item.IsNew = true;
                item.InitiallyValid = item.IsValid;
                _newOrChangedItems.Add(item);
            }
        }

        /// <summary>
        /// Converts startup items to store items; returns early for an empty list or a canceled
        /// scan.
        /// </summary>
        private void AddToStore<T>(List<T> items) where T : IStartupItemBase
        {
            if (items.Count == 0 || _canceled)
            {
                return;
            }

            var bootStoreItems = new List<BootStoreItem>(items.Count);
            bootStoreItems.AddRange(items.Select(item => StartupItemBase.ToBootStoreItem(item)));
            AddToStore(bootStoreItems);
        }

        /// <summary>
        /// Rewrites the startup result database from the Original items the query returns with
        /// Optimized false and SafeOnly true. Each becomes a checked BootResultItem in the APPS
        /// collection, and CollectionsList is rewritten to name that single collection; with no
        /// such items both collections are deleted. The database is released in the finally on
        /// every path.
        /// </summary>
        private void RebuildResultItemsTable()
        {
            var foundIds =
                _storeService.GetItems(new BootStoreGetItemsArgs()
                {
                    Location = BootStoreLocation.Original,
                    Optimized = false,
                    SafeOnly = true
                }).ItemIds;

            var database = _dbProvider.GetDatabase(DatabaseType.Startup, false);
            try
            {
                if (foundIds.Count == 0)
                {
                    database.DeleteCollection("APPS");
                    database.DeleteCollection("CollectionsList");
                    return;
                }

                var resultItemsList = new List<ResultItem>();
                foreach (var id in foundIds)
                {
                    var item = _storeService.GetItem(new BootStoreGetDeleteArgs
                    {
                        Location = BootStoreLocation.Original,
                        ItemId = id
                    }).Item;

                    resultItemsList.Add(new BootResultItem
                    {
                        Backend = ResultItemBackend.Task,
                        BootStoreId = id,
                        CategoryId = "APPS",
                        Checked = true,
                        DefaultChecked = true,
                        Icon = item.TargetIcon,
                        Title = item.Title
                    });
                }
                // Every entry has CategoryId APPS, so the first one's value names the collection.
                database.CreateOrRewriteCollection(resultItemsList[0].CategoryId, resultItemsList);
                var collectionsList = new List<ResultItemsCollectionInfo>()
                {
                    new ResultItemsCollectionInfo
                    {
                        Name = "APPS",
                        ItemType = ResultItemType.Boot,
                    }
                };
                database.CreateOrRewriteCollection("CollectionsList", collectionsList);
            }
            finally
            {
                _dbProvider.ReleaseDatabase(DatabaseType.Startup);
            }
        }

        /// <summary>
        /// Returns an empty list on failure, which callers treat the same as an empty location.
        /// </summary>
        private List<long> GetItemIds(BootStoreLocation location)
        {
            var ids = _storeService.GetItems(new BootStoreGetItemsArgs
            {
                Location = location
            });

            if (ids.Response != EResponse.Success)
            {
                _logger.Error("BootScan: failed to get item ids for location {Location}", location);
                return new List<long>();
            }
            return ids.ItemIds;
        }

        /// <summary>
        /// Finds optimized entries that changed outside the optimizer and reconciles each. A
        /// non-Predefined Optimized record counts when an Original record with the same Key has an
        /// OriginalState other than its OptimizedState, or became invalid though initially valid.
        /// Example: optimized to Disabled but now found Enabled gives one collision. Returns the
        /// number reconciled, or 0 when either location is empty.
        /// </summary>
        private uint ResolveCollisions(int sessionId)
        {
            var optimizedIds = GetItemIds(BootStoreLocation.Optimized);
            if (optimizedIds.Count == 0)
            {
                return 0;
            }

            var originalIds = GetItemIds(BootStoreLocation.Original);
            if (originalIds.Count == 0)
            {
                return 0;
            }

            var originalItems = new List<BootStoreItem>();
            foreach (var id in originalIds)
            {
                var item = _storeService.GetItem(new BootStoreGetDeleteArgs
                {
                    Location = BootStoreLocation.Original,
                    ItemId = id
                }).Item;

                if (item != null)
                {
                    originalItems.Add(item);
                }
            }

            var changedCount = 0U;
            foreach (var optimizedId in optimizedIds)
            {
                var optimizedItem = _storeService.GetItem(new BootStoreGetDeleteArgs
                {
                    Location = BootStoreLocation.Optimized,
                    ItemId = optimizedId
                }).Item;
                if (optimizedItem == null || optimizedItem.OptimizedState == BootStoreItemState.Predefined)
                {
                    continue;
                }

                var changedItem = originalItems.FirstOrDefault(it => it.Key == optimizedItem.Key && (it.OriginalState != optimizedItem.OptimizedState || !it.IsValid && it.InitiallyValid));
                
                if (changedItem != null)
                {
                    _logger.Debug("Changed {Title}, from {OptimizedState} to {OriginalState} (id={Id})", optimizedItem.Title, changedItem.OptimizedState, changedItem.OriginalState, changedItem.Id);
                    ResolveCollision(changedItem, optimizedItem, sessionId);
                    changedCount++;
                }
            }

            return changedCount;
        }

        /// <summary>
        /// Marks the Original record changed first. If the entry became invalid, the optimized
        /// record is applied with state Predefined, its old optimized state moved to OriginalState,
        /// and then deleted from Optimized. Otherwise the outside state wins: the record is applied
        /// with OptimizedState set to the state the scan found and saved back to Optimized. Store
        /// failures are logged and do not stop the next step.
        /// </summary>
        private void ResolveCollision(BootStoreItem changedItem, BootStoreItem optimizedItem, int sessionId)
        {
            changedItem.IsChanged = true;
            var changedItemArgs = new BootStoreAddUpdateArgs
            {
                Location = BootStoreLocation.Original,
                Item = changedItem
            };

            if (_storeService.UpdateItem(changedItemArgs).Response != EResponse.Success)
            {
                _logger.Debug("Failed to update BootStoreItem.IsChanged with id={Id} ({Kind}, {Title})", changedItem.Id, changedItem.Kind, changedItem.Title);
                _logger.Error("Can't mark BootStoreItem changed");
            }

            if (!changedItem.IsValid && changedItem.InitiallyValid)
            {
                optimizedItem.OriginalState = optimizedItem.OptimizedState;
                optimizedItem.OptimizedState = BootStoreItemState.Predefined;
                _bootApplyService.OptimizeItem(new BootApplyOptimizeItemArgs
                {
                    Item = optimizedItem,
                    SessionId = sessionId
                });

                var optimizedItemArgs = new BootStoreGetDeleteArgs
                {
                    Location = BootStoreLocation.Optimized,
                    ItemId = optimizedItem.Id
                };

                if (_storeService.DeleteItem(optimizedItemArgs).Response != EResponse.Success)
                {
                    _logger.Error("Can't delete BootStoreItem with id={Id}", optimizedItem.Id);
                }
            }
            else
            {
                optimizedItem.OriginalState = optimizedItem.OptimizedState;
                optimizedItem.OptimizedState = changedItem.OriginalState;
                _bootApplyService.OptimizeItem(new BootApplyOptimizeItemArgs
                {
                    Item = optimizedItem,
                    SessionId = sessionId
                });

                changedItemArgs = new BootStoreAddUpdateArgs
                {
                    Location = BootStoreLocation.Optimized,
                    Item = optimizedItem
                };

                if (_storeService.UpdateItem(changedItemArgs).Response != EResponse.Success)
                {
                    _logger.Error("Can't update BootStoreItem with id={Id}", optimizedItem.Id);
                }
            }
        }

        /// <summary>
        /// Feeds only the status count: an item counts when it passes exclusions and rules, its
        /// original and optimized states differ, and IsSafe holds.
        /// </summary>
        private bool IsSafeAndNotOptimizedStartupItem(IStartupItemBase item)
        {
            var bootStoreItem = StartupItemBase.ToBootStoreItem(item);

            if (_exclusions.Match(bootStoreItem))
            {
                return false;
            }

            if (!_scanRules.Apply(bootStoreItem))
            {
                return false;
            }

            if (bootStoreItem.OriginalState == bootStoreItem.OptimizedState)
            {
                return false;
            }

            return bootStoreItem.IsSafe();
        }

        /// <summary>
        /// One scan pass. The first pass (resolveCollisions true) reads GuardOptimizedEntries from
        /// the registry, where 1 enables boot protection; if reconciliation changes any entries, a
        /// second pass with resolveCollisions false rescans so the store reflects the applied
        /// changes, without rereading the registry or recursing again.
        /// </summary>
        private void ScanSystemForBootItems(int sessionId, bool forceProtection, bool resolveCollisions = true)
        {
            uint changedCount;
            if (resolveCollisions)
            {
                // A missing registry backend ends the scan before the store is touched;
                // ScanThreadAction still ends the update.
                if (_registry == null)
                {
                    _logger.Error("can't scan for boot items: RegistryBackend is null");
                    return;
                }
                var guardOptimizedEntries = _registry.ReadInteger(
                    BootOptimizerDefinitions.RegKey,
                    "GuardOptimizedEntries",
                    Convert.ToInt32("0")
                );
                _bootProtectEnabled = guardOptimizedEntries == 1;
            }

            try
            {
                LoadExistingItemsFromStore();

                var startupItems = new List<IStartupItemBase>();
                _progress = 0;
                // Each kind adds an equal share; if the enum had four values, each step would add
                // 25.0 and the last would bring progress to 100.
                var progressAddPerStep = 100.0 / Enum.GetValues(typeof(StartupItemKind)).Length;

                foreach (StartupItemKind kind in Enum.GetValues(typeof(StartupItemKind)))
                {
                    startupItems.AddRange(_bootScanBackend.GetStartupItems(sessionId, kind));
                    // The counts cover every item gathered so far, and the safe count is
                    // recomputed over the whole list each time.
                    _totalToOptimizeCount = startupItems.Count;
                    _safeToOptimizeCount = startupItems.Count(IsSafeAndNotOptimizedStartupItem);

                    _progress += progressAddPerStep;

                    // Returning here skips AddToStore, so items cleared from Original are not
                    // re-added in this pass.
                    if (_canceled)
                    {
                        return;
                    }
                }

                AddToStore(startupItems);
            }
            catch (Exception e)
            {
                // A scan failure ends the pass here, before the commit and every later step.
                _logger.Error(e, "Fatal scan error: {Message}", e.Message);
                return;
            }
            finally
            {
                _storeExistingItems.Clear();
            }

            if (_canceled)
            {
                return;
            }

            // Ends the update begun in Analyze, or the one reopened below before a second pass, so
            // the refilled Original items are committed before the result table and reconciliation
            // read them.
            _ = _storeService.EndUpdate(new BootStoreBeginEndUpdateArgs
            {
                Location = BootStoreLocation.Original
            });
            RebuildResultItemsTable();
            RemoveAbsentOptimizedItemsFromStore();

            // Boot protection takes the place of collision resolution when the registry enables it
            // or the caller forces it; either way changedCount decides whether to rescan.
            if (_bootProtectEnabled || forceProtection)
            {
                _logger.Debug("Reapply protected changes");
                changedCount = _bootProtectService.Run(new BootProtectRunArgs
                {
                    Force = forceProtection
                }).ChangedItemsCount;
            }
            else
            {
                _logger.Debug("Resolve collisions");
                changedCount = ResolveCollisions(sessionId);
            }

            _logger.Debug("Collisions found: {ChangedItemsCount}", changedCount);

            // Reopens an Original update so the next EndUpdate has a begin to pair with: the one
            // in the second pass, or the one in ScanThreadAction's finally.
            _ = _storeService.BeginUpdate(new BootStoreBeginEndUpdateArgs
            {
                Location = BootStoreLocation.Original,
                CommitOnEndUpdate = true
            });

            if (changedCount > 0 && resolveCollisions)
            {
                ScanSystemForBootItems(sessionId, forceProtection, false);
            }

            // After a second pass the list is already empty here, since that pass replaced the
            // first pass's entries with its rescanned items and reset them.
            ResetNewOrChangedItems();
        }

        /// <summary>
        /// Clears IsNew and IsChanged on the listed items and writes them back to Original, so the
        /// next scan's SetupNewFlag does not carry these flags forward again.
        /// </summary>
        private void ResetNewOrChangedItems()
        {
            if (!_newOrChangedItems.Any())
            {
                return;
            }

            foreach (var item in _newOrChangedItems)
            {
                item.IsChanged = false;
                item.IsNew = false;

                _ = _storeService.UpdateItem(new BootStoreAddUpdateArgs
                {
                    Location = BootStoreLocation.Original,
                    Item = item
                });
            }

            _newOrChangedItems.Clear();
        }

        /// <summary>
        /// Body of the scan task. Exclusions and rules are loaded for the session before the scan
        /// and unloaded after it; the finally ends the Original update on every exit path,
        /// including cancel and failure.
        /// </summary>
        private void ScanThreadAction(int sessionId, bool forceProtection)
        {
            try
            {
                _exclusions.Load(sessionId);
                _scanRules.Load(sessionId);
                ScanSystemForBootItems(sessionId, forceProtection, true);
                _exclusions.Unload();
                _scanRules.Unload();
            }
            finally
            {
                _ = _storeService.EndUpdate(new BootStoreBeginEndUpdateArgs
                {
                    Location = BootStoreLocation.Original
                });
            }
        }
    }
}
