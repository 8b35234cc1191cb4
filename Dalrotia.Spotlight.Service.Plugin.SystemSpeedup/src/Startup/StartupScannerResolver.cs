/*
 * Handles startup issues inside the ScannerResolverBase framework. The constructor picks the
 * "Integrated" or "Legacy" scanner and resolver depending on a product feature. RunScan gathers
 * entries into storage through the scanner's OnItemFound event, then lets the license limiter mark
 * over-limit entries and count visible and free findings. GetDetails and GetFreeDetails filter
 * that storage through the limiter. RunResolve drops excluded and non-resolvable entries, then
 * either simulates the resolve or delegates to the resolver and writes a resolve log. The storage
 * is the state shared between scan, resolve and ClearStorage.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Startup.Backend;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIoc;
using DryIocAttributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Startup
{
    [ExportEx(typeof(IIssueScannerResolver))]
    public class StartupScannerResolver : ScannerResolverBase
    {
        private readonly IStartupScanner _scanner;
        private readonly IStartupResolver _resolver;
        private readonly StartupIssueStorage _storage = new StartupIssueStorage();
        private readonly bool _integrated;
        private readonly IStartupLimiter _limit;
        private readonly IResolverLoggerFactory _resolverLoggerFactory;

        public StartupScannerResolver(IProductFeatureSet productFeatureSet, IContainer container, Common.Interface.Backends.IRegistry registry, IStartupLimiter limit, IStartupScannerResolverMode modeSelector, IResolverLoggerFactory resolverLoggerFactory)
            : base(LoggerFactory.GetLogger<StartupScannerResolver>(Component.SystemSpeedup), registry, modeSelector)
        {
            // A missing feature value counts as false, which selects the Legacy scanner and
            // resolver.
            _integrated = productFeatureSet.Contains("IntegratedBootOptimizer").GetValueOrDefault();
            _scanner = container.Resolve<IStartupScanner>(_integrated ? "Integrated" : "Legacy");
            _resolver = container.Resolve<IStartupResolver>(_integrated ? "Integrated" : "Legacy");
            _limit = limit;
            _resolverLoggerFactory = resolverLoggerFactory;
        }

        protected override IssueType SupportedIssueType => IssueType.StartupIssues;

        public override IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType)
        {
            if (issueType != SupportedIssueType)
            {
                return Enumerable.Empty<IIssueDetail>();
            }
            // Free details are entries that are both shown and resolvable under the current limit.
            return _storage.Where(e => _limit.ShowScanned(e.State) && _limit.CanResolve(e.State));
        }

        public override IEnumerable<IIssueDetail> GetDetails(IssueType issueType)
        {
            if (issueType != SupportedIssueType)
            {
                return Enumerable.Empty<IIssueDetail>();
            }
            return _storage.Where(e => _limit.ShowScanned(e.State));
        }

        public override bool ResolveEvenIfNothingWasReportedDueToLicense()
        {
            // True only when storage is non-empty and every entry hit the partial-fix limit; empty
            // storage gives false because Any fails.
            return _storage.Any() && _storage.All(e => e.State == State.SkippedPartialFixLimitReached);
        }

        protected override void ClearStorage()
        {
            _storage.Clear();
        }

        protected override void RunResolve(List<IIssueDetail> itemsToExclude, out ulong resolved, out ulong unresolved)
        {
            resolved = 0;
            unresolved = 0;
            if (!_storage.Any())
            {
                Logger.Information("({SupportedIssueType}) No items present to resolve", SupportedIssueType);
                return;
            }

            ulong remaining = 0;

            // The limiter is updated with the current mode before the CanResolve checks in the
            // loop below.
            _limit.Update(ResolverModeSelector.Mode);

            var toResolve = new List<StartupEntriesIssueDetail>();
            foreach (var item in _storage)
            {
                if (IsExcluded(item.Id, itemsToExclude))
                {
                    Logger.Verbose("({SupportedIssueType}) Excluding item {Id}", SupportedIssueType, item.Id);
                    // Excluded and skipped entries go into remaining, which is later added to
                    // unresolved.
                    remaining++;
                    continue;
                }
                if (!_limit.CanResolve(item.State))
                {
                    Logger.Verbose("({SupportedIssueType}) Skipping item {Id}", SupportedIssueType, item.Id);
                    remaining++;
                    continue;
                }
                Logger.Verbose("({SupportedIssueType}) Adding item {Id}", SupportedIssueType, item.Id);
                toResolve.Add(item);
            }

            // When resolving is disabled, progress is simulated and every selected entry is marked
            // Resolved and counted without touching the system.
            if (!ResolveEnabled)
            {
                SimulateResolveProgress();
                toResolve.ForEach(item => item.State = State.Resolved);
                resolved = (ulong)toResolve.Count;
            }
            else
            {
                Logger.Verbose("Integrated resolver: {Integrated}", _integrated);
                // LogAction is attached only for this resolve and detached after the log file is
                // written.
                _resolver.Log += LogAction;
                // Initialize must come before Resolve, because it loads settings and stores the
                // session id.
                _resolver.Initialize(SessionId, (ulong)toResolve.Count);
                resolved = _resolver.Resolve(toResolve);
                UpdateResolveProgress(100);
                // The log is opened in full form only in Full mode. It records every selected
                // entry, including those the resolver did not resolve.
                using (var logFile = _resolverLoggerFactory.CreateLogger("Startup", ResolverModeSelector.Mode == ResolverMode.Full))
                {
                    toResolve.ForEach(item =>
                    {
                        logFile.ResolveStartup(item.Kind.ToString(), item.Name, item.CurrentStartMode.ToString(), item.NewStartMode.ToString());
                    });
                }
                _resolver.Log -= LogAction;
            }

            // Example: 10 stored entries with 2 excluded and 1 not resolvable give remaining = 3
            // and toResolve = 7. If resolved is 5, then unresolved = 3 + 7 - 5 = 5.
            unresolved = remaining + (ulong)toResolve.Count - resolved;
        }

        /// <summary>
        /// Counts every non-excluded entry; unlike RunResolve, it does not apply the limiter.
        /// </summary>
        protected override void SumUpItems(List<IIssueDetail> itemsToExclude, out ulong total)
        {
            if (!_storage.Any())
            {
                Logger.Information("({SupportedIssueType}) No items present to resolve", SupportedIssueType);
                total = 0;
                return;
            }

            ulong count = 0;
            foreach (var item in _storage)
            {
                if (!IsExcluded(item.Id, itemsToExclude))
                {
                    Logger.Verbose("({SupportedIssueType}) Adding item {Id}", SupportedIssueType, item.Id);
                    count++;
                }
            }

            total = count;
        }

        protected override double ProgressStep()
        {
            return 2.5;
        }

        protected override void RunScan(out ulong findings, out ulong freeFindings)
        {
            // The handler is declared outside the try block so the finally block can detach it.
            StartupScannerOnItemFoundEventHandler onItemFound = null;
            try
            {
                Logger.Verbose("Integrated startup scanner: {Integrated}", _integrated);
                _scanner.Log += LogAction;
                ulong entries = 0;
                ulong freeEntries = 0;
                onItemFound = (sender, args) =>
                {
                    // Each reported entry is stored as Detected, with its icon loaded from the
                    // reported path.
                    _storage.Add(new StartupEntriesIssueDetail(args.Id, State.Detected, args.Title, args.CurrentState, args.NewState, args.Kind, FileUtils.GetFileIcon(args.Icon)));
                    entries++;
                };
                _scanner.OnItemFound += onItemFound;

                Logger.Verbose("({SupportedIssueType}) Running startup scan", SupportedIssueType);
                _scanner.ScanStartupList(SessionId, CancellationToken, true);
                entries = 0; // we want to count only findings, first always present
                // The limiter is initialized with the current mode before ExceedsLimit is asked
                // about any entry.
                _limit.Init(ResolverModeSelector.Mode);
                _storage.ForEach(e =>
                {
                    // Entries over the license limit are marked SkippedPartialFixLimitReached first, so the visibility
                    // and resolve checks below see the new state.
                    if (_limit.ExceedsLimit(e))
                    {
                        e.State = State.SkippedPartialFixLimitReached;
                    }

                    // An entry counts as a finding only if it is shown, and as a free finding only
                    // if it can also be resolved.
                    if (_limit.ShowScanned(e.State))
                    {
                        entries++;
                        if (_limit.CanResolve(e.State))
                        {
                            freeEntries++;
                        }
                    }
                });
                Logger.Verbose("({SupportedIssueType}) Startup scan finished: {Entries}/{Count}", SupportedIssueType, entries, _storage.Count);

                findings = entries;
                freeFindings = freeEntries;
            }
            catch (Exception e)
            {
                // On failure both counts are zero, but entries added before the error stay in
                // storage.
                Logger.Error(e, "({SupportedIssueType}) Startup scan error.", SupportedIssueType);
                findings = 0;
                freeFindings = 0;
            }
            finally
            {
                _scanner.Log -= LogAction;
                _scanner.OnItemFound -= onItemFound;
            }
        }

        /// <summary>
        /// The error flag chooses Error-level logging; otherwise messages go to Verbose.
        /// </summary>
        private void LogAction(string msg, bool error)
        {
            if (error)
            {
                Logger.Error("({SupportedIssueType}) {Msg}", SupportedIssueType, msg);
            }
            else
            {
                Logger.Verbose("({SupportedIssueType}) {Msg}", SupportedIssueType, msg);
            }
        }
    }
}
