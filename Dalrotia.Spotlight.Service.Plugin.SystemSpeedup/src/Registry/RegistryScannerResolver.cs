/*
 * Runs the registry part of a checkup: it scans into an in-memory storage, reports counts and
 * details, and resolves stored entries through the worker-based resolver. RunScan subscribes to
 * the scanner's item events and files each item under a category prefixed SFW_. It then lets the
 * limiter mark entries over the allowed number as skipped and counts what the limiter shows.
 * GetDetails and SumUpItems read the same storage. RunResolve collects the entries of non-excluded
 * categories, queues those the limiter allows with the resolver, and then releases the resolver so
 * the worker does the deletion. The storage keeps the last scan's results until ClearStorage
 * empties it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry.Backend;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry
{
    [ExportEx(typeof(IIssueScannerResolver), IfAlreadyExported.AppendNotKeyed)]
    public class RegistryScannerResolver : ScannerResolverBase
    {
        private readonly IWorkerRegistryResolver _resolver;
        private readonly IWorkerRegistryScanner _scanner;
        private readonly IRegistryLimiter _limit;
        private readonly IResolverLoggerFactory _resolverLoggerFactory;
        /// <summary>
        /// Shared by scan, details, summing and resolving; only RunScan adds to it and only
        /// ClearStorage empties it.
        /// </summary>
        private readonly RegistryIssueStorage _storage = new RegistryIssueStorage();
        /// <summary>
        /// Supplies the Id given to each new entry during a scan.
        /// </summary>
        private readonly UniqueIdGenerator _idGenerator = new UniqueIdGenerator(nameof(Registry));
        /// <summary>
        /// Used both as the scanner's timeout and as the resolver's limit for waiting on the worker
        /// process.
        /// </summary>
        private static readonly TimeSpan ScanResolveTimeout = TimeSpan.FromMinutes(5);

        protected override IssueType SupportedIssueType => IssueType.RegistryIssues;

        public RegistryScannerResolver(IRegistryScannerResolverMode modeSelector, IWorkerRegistryResolver resolver, IWorkerRegistryScanner scanner, IRegistryLimiter limit, IRegistryScannerResolverMode mode, IRegistry registry, IResolverLoggerFactory resolverLoggerFactory)
            : base(LoggerFactory.GetLogger<RegistryScannerResolver>(Component.Checkup), registry, modeSelector)
        {
            _limit = limit;
            _resolver = resolver;
            _scanner = scanner;
            _resolverLoggerFactory = resolverLoggerFactory;
        }

        public override IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType)
        {
            // Free details are identical to full details, filtered only by the limiter's
            // ShowScanned.
            return GetDetails(issueType);
        }

        public override IEnumerable<IIssueDetail> GetDetails(IssueType issueType)
        {
            if (issueType != SupportedIssueType)
            {
                return Enumerable.Empty<RegistryEntriesIssueDetail>();
            }

            return _storage.ToDetailsList(_limit.ShowScanned);
        }

        public override bool ResolveEvenIfNothingWasReportedDueToLicense()
        {
            // Returns true only when at least one entry exists and every entry in every category
            // is SkippedPartialFixLimitReached. An empty storage returns false because of the Any
            // check, although All alone would be true for it.
            return _storage.Any(cat => cat.Value.Entries.Count > 0) && _storage.All(cat => cat.Value.Entries.All(e => e.Resolved == ResolveStatus.SkippedPartialFixLimitReached));
        }

        protected override void ClearStorage()
        {
            _storage.Clear();
        }

        protected override void RunResolve(List<IIssueDetail> itemsToExclude, out ulong resolved, out ulong unresolved)
        {
            if (!_storage.Any())
            {
                Logger.Information("({SupportedIssueType}) No categories present to resolve", SupportedIssueType);
                resolved = 0;
                unresolved = 0;
                return;
            }

            ulong totalResolvedEntries = 0;
            ulong totalUnresolvedEntries = 0;
            var sizedEntries = new List<RegistryIssueStorageItemEntry>();
            foreach (var categoryId in _storage.Keys)
            {
                // An excluded category adds its full entry count to unresolved and keeps its
                // state, while each included category is marked Resolved before any of its entries
                // is processed.
                if (IsExcluded(categoryId, itemsToExclude))
                {
                    Logger.Verbose("({SupportedIssueType}) Excluding all items of category {CategoryId}", SupportedIssueType, categoryId);
                    totalUnresolvedEntries += (ulong)_storage[categoryId].Entries.Count;
                    continue;
                }

                Logger.Verbose("({SupportedIssueType}) Adding all items of category {CategoryId}", SupportedIssueType, categoryId);
                sizedEntries.AddRange(_storage[categoryId].Entries);
                _storage[categoryId].State = State.Resolved;
            }

            // The limiter is refreshed for the current mode before CanResolve is consulted below.
            _limit.Update(ResolverModeSelector.Mode);

            // With resolving disabled, progress is simulated and every collected entry is marked
            // Succeeded and counted as resolved without touching the registry.
            if (!ResolveEnabled)
            {
                SimulateResolveProgress();
                sizedEntries.ForEach(item => { item.Resolved = ResolveStatus.Succeeded; });
                resolved = (ulong)sizedEntries.Count;
                unresolved = 0;
                return;
            }

            // The second argument is true only in Full mode.
            using (var logFile = _resolverLoggerFactory.CreateLogger(nameof(Registry), ResolverModeSelector.Mode == ResolverMode.Full))
            {
                _resolver.Initialize(ScanResolveTimeout);

                double progress = 0;
                // Example: with 4 entries the step is 25, so progress reaches 100 only if all four
                // pass CanResolve. With zero entries the division gives infinity, but the loop
                // then has nothing to report.
                double progressStep = 100.0 / sizedEntries.Count;

                // Entries the limiter rejects are neither resolved nor added to the unresolved
                // count.
                sizedEntries.Where(item => _limit.CanResolve(item.Resolved)).ForEach(item =>
                {
                    // With the worker resolver, true means the entry was queued; the actual
                    // deletion happens in Release below.
                    if (_resolver.Resolve(item))
                    {
                        totalResolvedEntries++;
                    }

                    // Only entries marked Succeeded are written to the resolve log.
                    if (item.Resolved == ResolveStatus.Succeeded)
                    {
                        logFile.ResolveRegistry(item.Key, item.Item);
                    }

                    progress += progressStep;
                    UpdateResolveProgress(progress);
                });
                
                // Release must follow the loop so the worker receives the complete batch, and it
                // runs before the log file is disposed.
                _resolver.Release();
            }

            Logger.Debug("({SupportedIssueType}) Items resolved: {TotalResolvedEntries}, unresolved: {TotalUnresolvedEntries}", SupportedIssueType, totalResolvedEntries, totalUnresolvedEntries);

            resolved = totalResolvedEntries;
            unresolved = totalUnresolvedEntries;
        }

        protected override void SumUpItems(List<IIssueDetail> itemsToExclude, out ulong total)
        {
            if (!_storage.Any())
            {
                Logger.Information("({SupportedIssueType}) No categories present to resolve", SupportedIssueType);
                total = 0;
                return;
            }

            // Counts every entry of each non-excluded category, regardless of its Resolved status
            // or the limiter.
            ulong totalEntries = 0;

            foreach (var categoryId in _storage.Keys)
            {
                if (IsExcluded(categoryId, itemsToExclude))
                {
                    continue;
                }

                Logger.Verbose("({SupportedIssueType}) Adding all items of category {CategoryId}", SupportedIssueType, categoryId);
                totalEntries += (ulong)_storage[categoryId].Entries.Count;
            }

            total = totalEntries;
        }

        protected override double ProgressStep()
        {
            return 0.75;
        }

        protected override void RunScan(out ulong findings, out ulong freeFindings)
        {
            ulong totalIssues = 0;

            // Example: an item reported in category X is stored under SFW_X; each new entry gets a
            // fresh Id and starts as Untouched.
            EventHandler<RegistryScannerItemFoundEventArgs> onItemFound = (sender, args) =>
            {
                _storage.Add($"SFW_{args.Item.Category}", new RegistryIssueStorageItemEntry
                {
                    Id = _idGenerator.Get(),
                    Key = args.Item.Key,
                    Item = args.Item.Item,
                    Resolved = ResolveStatus.Untouched,
                });

                // The lambda captures totalIssues, so the counter includes every item the scanner
                // reports.
                totalIssues++;
            };

            try
            {
                _scanner.OnItemFound += onItemFound;

                Logger.Verbose("({SupportedIssueType}) Running scan", SupportedIssueType);

                _scanner.ScanRegistry(SessionId, CancellationToken, ScanResolveTimeout);

                // The limiter is initialized with the raw number of reported items before any
                // entry is marked.
                _limit.Init(ResolverModeSelector.Mode, totalIssues);

                // The counter is reused: from here it counts only the entries that ShowScanned
                // accepts, and that count becomes findings.
                totalIssues = 0;

                _storage.Values.ForEach(i =>
                {
                    i.Entries.ForEach(e =>
                    {
                        // ExceedsLimit is asked once per entry in storage order, and each entry it
                        // flags is marked SkippedPartialFixLimitReached for the later CanResolve
                        // and license checks.
                        if (_limit.ExceedsLimit())
                        {
                            e.Resolved = ResolveStatus.SkippedPartialFixLimitReached;
                        }

                        if (_limit.ShowScanned(e.Resolved))
                        {
                            totalIssues++;
                        }
                    });
                });

                Logger.Verbose("({SupportedIssueType}) Scan finished: {TotalIssues}", SupportedIssueType, totalIssues);

                findings = totalIssues;
            }
            catch (Exception e)
            {
                // On any error findings becomes 0, although the storage may already hold entries
                // added before the failure.
                Logger.Error(e, "({SupportedIssueType}) Scan error.", SupportedIssueType);
                findings = 0;
            }

            // No separate free count is computed; freeFindings always equals findings.
            freeFindings = findings;
            // The handler is detached after the try/catch, so it is removed on both the success
            // and error paths and later scans do not also feed this run's handler.
            _scanner.OnItemFound -= onItemFound;
        }
    }
}
