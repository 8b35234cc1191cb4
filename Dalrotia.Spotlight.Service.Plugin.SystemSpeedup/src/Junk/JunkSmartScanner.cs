/*
 * Finds junk files through an injected scanner, stores them by category, applies a license-driven
 * size limiter and later resolves the selected categories. RunScan subscribes to the scanner's
 * events and runs CalculateJunk; each ItemFound event adds an entry to Storage. RunScan then sizes
 * the results, initialises the limiter with the total and flags entries over the limit.
 * RunResolve, SumUpItems and the detail getters all read that Storage and limiter state, so they
 * only reflect the most recent scan. Locations handled during a resolve are sent back to the
 * exclusion service as dynamic standard exclusions.
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Backend;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Licensing;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk.Backend;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIocAttributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Principal;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk
{
    [ExportEx(typeof(IIssueScannerResolver))]
    public class JunkSmartScannerResolver : ScannerResolverBase
    {
        private readonly IJunkSmartScanner _scanner;
        private readonly IJunkResolver _resolver;
        private readonly IJunkLimiter _limit;
        private readonly IImpersonate _impersonate;
        private readonly IUserModeHelperBackend _userModeHelperBackend;
        private readonly IResolverLoggerFactory _resolverLoggerFactory;
        private readonly IExclusionListService _exclusionListService;

        // key is category id
        protected JunkIssueStorage Storage { get; } = new JunkIssueStorage();

        private readonly UniqueIdGenerator _idGenerator = new UniqueIdGenerator("Junk");

        /// <summary>
        /// The registry is used only by the base class; the remaining services are kept for
        /// scanning, limiting and resolving.
        /// </summary>
        public JunkSmartScannerResolver(IImpersonate impersonate,
                                        IUserModeHelperBackend userModeHelperBackend,
                                        IJunkSmartScanner scanner,
                                        IJunkResolver resolver,
                                        IRegistry registry,
                                        IJunkLimiter limit,
                                        IJunkSmartScannerResolverMode modeSelector,
                                        IResolverLoggerFactory resolverLoggerFactory,
                                        IExclusionListService exclusionListService)
            : base(LoggerFactory.GetLogger<JunkSmartScannerResolver>(Component.Junk), registry, modeSelector)
        {
            _impersonate = impersonate;
            _userModeHelperBackend = userModeHelperBackend;
            _scanner = scanner;
            _resolver = resolver;
            _limit = limit;
            _resolverLoggerFactory = resolverLoggerFactory;
            _exclusionListService = exclusionListService;
        }

        protected override IssueType SupportedIssueType => IssueType.JunkFiles;

        /// <summary>
        /// Returns true only when at least one category has entries and every entry is flagged
        /// SkippedPartialFixLimitReached. Categories with no entries pass the inner All trivially,
        /// and empty storage gives false.
        /// </summary>
        public override bool ResolveEvenIfNothingWasReportedDueToLicense()
        {
            if (Storage.Any(cat => cat.Value.Entries.Count > 0))
            {
                return Storage.All(cat => cat.Value.Entries.All(e => e.ResolveStatus == ResolveStatus.SkippedPartialFixLimitReached));
            }

            return false;
        }

        /// <summary>
        /// Free details are the subset of shown entries whose status the limiter also lets be
        /// resolved.
        /// </summary>
        public override IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType)
            => issueType == SupportedIssueType
                ? Storage.ToDetailsList(s => _limit.ShowScanned(s) && _limit.CanResolve(s))
                : Enumerable.Empty<IIssueDetail>();

        public override IEnumerable<IIssueDetail> GetDetails(IssueType issueType)
            => issueType == SupportedIssueType
                ? Storage.ToDetailsList(s => _limit.ShowScanned(s))
                : Enumerable.Empty<IIssueDetail>();

        protected override void ClearStorage() => Storage.Clear();

        protected override double ProgressStep() => 10.0;

        protected override void RunScan(out ulong findings, out ulong freeFindings)
        {
            try
            {
                // Handlers are attached before CalculateJunk so that every found item reaches
                // OnItemFound. They are detached in the finally block, so repeated scans don't
                // stack duplicate handlers.
                _scanner.Log += LogAction;
                _scanner.ItemFound += OnItemFound;

                Logger.Verbose("({SupportedIssueType}) Running junk scan", SupportedIssueType);

                _scanner.CalculateJunk(SessionId, ActiveUserSid(), GetScanExclusion(), CancellationToken);

                // Initialize limits
                ulong totalSize = 0;
                // The first pass sums every entry, so the limiter learns the full size before any
                // per-entry decision is made.
                ulong freeSize = 0;
                Storage.ForEach(kv =>
                {
                    kv.Value.Entries.ForEach(e => totalSize += e.Size);
                });

                _limit.Init(ResolverModeSelector.Mode, totalSize);

                // totalSize is reused for the second pass, where it counts only the entries the
                // limiter lets be shown.
                totalSize = 0;
                Storage.Values.SelectMany(v => v.Entries)
                    .ForEach(e =>
                    {
                        // Entries the limiter reports as over the limit are given a status that
                        // CanResolve and ResolveEvenIfNothingWasReportedDueToLicense later check.
                        if (_limit.ExceedsLimit((long)e.Size))
                        {
                            e.ResolveStatus = ResolveStatus.SkippedPartialFixLimitReached;
                        }

                        // Example: with entries of 100 and 50 bytes, both shown and only the first
                        // resolvable, findings is 150 and freeFindings is 100.
                        if (_limit.ShowScanned(e.ResolveStatus))
                        {
                            totalSize += e.Size;

                            if (_limit.CanResolve(e.ResolveStatus))
                            {
                                freeSize += e.Size;
                            }
                        }
                    });

                Logger.Verbose("({SupportedIssueType}) Junk scan finished: {TotalSize}", SupportedIssueType, totalSize);

                findings = totalSize;
                freeFindings = freeSize;
            }
            catch (Exception ex)
            {
                // Any failure reports zero findings instead of propagating. Entries added to
                // Storage before the failure stay there.
                Logger.Error(ex, "({SupportedIssueType}) Junk scan error.", SupportedIssueType);

                findings = 0;
                freeFindings = 0;
            }
            finally
            {
                _scanner.ItemFound -= OnItemFound;
                _scanner.Log -= LogAction;
            }
        }

        protected override void RunResolve(List<IIssueDetail> itemsToExclude, out ulong resolved, out ulong unresolved)
        {
            // With empty storage both sizes are zero, and the exclusion service is not called.
            if (!Storage.Any())
            {
                Logger.Information("({SupportedIssueType}) No categories present to resolve", SupportedIssueType.ToString());

                resolved = 0;
                unresolved = 0;
                return;
            }

            ulong resolvedSize = 0;
            ulong unresolvedSize = 0;
            var itemsResolved = new List<string>();

            // Without an exclusion service, exclusions is null and the resolver is initialised
            // with null.
            var exclusions = _exclusionListService?.GetList(new GetExclusionListRequest
            {
                ExclusionType = ExclusionType.Standard,
                SessionId = SessionId,
            });

            // Excluded categories add their size to unresolvedSize here through the ref parameter,
            // before any entry is resolved.
            var items = GetSelectedItems(itemsToExclude, ref unresolvedSize);

            _resolver.Initialize(exclusions?.Exclusions);
            // Refreshes the limiter with the current mode before the CanResolve checks below.
            _limit.Update(ResolverModeSelector.Mode);

            // The flag passed to the logger is true only in Full mode.
            using (var logFile = _resolverLoggerFactory.CreateLogger("Junk", ResolverModeSelector.Mode == ResolverMode.Full))
            {
                var progress = 0d;
                // If items is empty this step is infinite, but the loop never runs, so it is never
                // used.
                var step = 100d / items.Count;

                foreach (var item in items)
                {
                    // Entries that have already Succeeded are not counted or logged again, but
                    // they still advance progress.
                    if (item.ResolveStatus != ResolveStatus.Succeeded)
                    {
                        // Entries the limiter won't allow are counted as unresolved without
                        // calling the resolver.
                        if (_limit.CanResolve(item.ResolveStatus))
                        {
                            if (_resolver.Resolve(item))
                            {
                                resolvedSize += item.Size;
                            }
                            else
                            {
                                unresolvedSize += item.Size;
                            }
                        }
                        else
                        {
                            unresolvedSize += item.Size;
                        }

                        // Every attempted location is recorded, whether or not it succeeded.
                        itemsResolved.Add(item.Location);

                        // Logging reads the entry's status after the resolver call; entries never
                        // passed to the resolver keep their earlier status.
                        LogResolveResult(logFile, item);
                    }

                    progress += step;
                    UpdateResolveProgress(progress);
                }
            }

            if (itemsResolved.Count > 0)
            {
                // Attempted locations are stored as a dynamic standard exclusion list; nothing is
                // sent when no entry was attempted.
                _exclusionListService?.SetList(
                new SetExclusionListRequest
                {
                    ExclusionType = ExclusionType.Standard,
                    Exclusions = itemsResolved,
                    IsDynamic = true
                });
            }

            Logger.Debug("({SupportedIssueType}) Size resolved: {TotalResolvedSize}, unresolved: {TotalUnresolvedSize}",
                SupportedIssueType.ToString(), resolvedSize, unresolvedSize);

            resolved = resolvedSize;
            unresolved = unresolvedSize;
        }

        /// <summary>
        /// Sums the sizes of non-excluded categories only. Unlike GetSelectedItems, it neither
        /// counts excluded sizes nor marks categories as resolved.
        /// </summary>
        protected override void SumUpItems(List<IIssueDetail> itemsToExclude, out ulong total)
        {
            if (!Storage.Any())
            {
                Logger.Information("({V}) No categories present to sum up", SupportedIssueType.ToString());

                total = 0;
                return;
            }

            ulong sizeToResolve = 0;

            foreach (var categoryId in Storage.Keys)
            {
                if (!IsExcluded(categoryId, itemsToExclude))
                {
                    // On cancellation the loop stops and returns the partial sum gathered so far.
                    if (CancellationToken.IsCancellationRequested)
                    {
                        Logger.Verbose("Resolve is cancelled");
                        break;
                    }

                    Logger.Verbose("({SupportedIssueType}) Adding all items of category to sum up {CategoryId}", SupportedIssueType.ToString(), categoryId);
                    Storage[categoryId].Entries.ForEach(i => sizeToResolve += i.Size);
                }
            }

            total = sizeToResolve;
        }

        /// <summary>
        /// Falls back to an empty list when there is no exclusion service or it returns no list.
        /// </summary>
        private IReadOnlyCollection<string> GetScanExclusion() =>
            _exclusionListService?.GetList(new GetExclusionListRequest
            {
                ExclusionType = ExclusionType.Standard,
                SessionId = SessionId,
            })?.Exclusions ?? Enumerable.Empty<string>().ToList();

        /// <summary>
        /// Only success and the two failure statuses are written; skipped or untouched entries
        /// leave no line in the file.
        /// </summary>
        private void LogResolveResult(ResolverLogger logFile, JunkIssueStorageItemEntry item)
        {
            if (item.ResolveStatus == ResolveStatus.Succeeded)
            {
                logFile.ResolveFile(item.Location);
            }

            if (item.ResolveStatus == ResolveStatus.FailedToResolve || item.ResolveStatus == ResolveStatus.GeneralError)
            {
                logFile.SkipFile(item.Location);
            }
        }

        /// <summary>
        /// Collects the entries of every category not excluded by itemsToExclude. The sizes of
        /// excluded categories go into totalUnresolvedSize.
        /// </summary>
        private List<JunkIssueStorageItemEntry> GetSelectedItems(List<IIssueDetail> itemsToExclude, ref ulong totalUnresolvedSize)
        {
            var itemsToResolve = new List<JunkIssueStorageItemEntry>();

            foreach (var pair in Storage)
            {
                if (IsExcluded(pair.Key, itemsToExclude))
                {
                    Logger.Verbose("({SupportedIssueType}) Excluding all items of category {CategoryId}", SupportedIssueType.ToString(), pair.Key);
                    // Sizes are summed as long and cast back to ulong.
                    totalUnresolvedSize += (ulong)pair.Value.Entries.Sum(item => (long)item.Size);
                }
                else
                {
                    if (CancellationToken.IsCancellationRequested)
                    {
                        Logger.Verbose("Resolve is cancelled");
                        // Categories after the cancellation point are neither selected nor counted
                        // as unresolved.
                        break;
                    }

                    Logger.Verbose("({SupportedIssueType}) Adding all items of category {CategoryId}", SupportedIssueType.ToString(), pair.Key);
                    itemsToResolve.AddRange(pair.Value.Entries);
                    // A category is marked Resolved as soon as it is selected, before any of its
                    // entries is passed to the resolver.
                    pair.Value.State = State.Resolved;
                }
            }

            return itemsToResolve;
        }

        /// <summary>
        /// Scanner log messages are routed to the error or verbose level according to the scanner's
        /// flag.
        /// </summary>
        private void LogAction(string msg, bool error)
        {
            if (error)
            {
                Logger.Error("({SupportedIssueType}) {Msg}", SupportedIssueType.ToString(), msg);
            }
            else
            {
                Logger.Verbose("({SupportedIssueType}) {Msg}", SupportedIssueType.ToString(), msg);
            }
        }

        /// <summary>
        /// Outside the system context this returns the current process identity's SID. In the
        /// system context it asks the helper for the session's user name and converts that name. An
        /// empty name or any exception gives an empty string.
        /// </summary>
        private string ActiveUserSid()
        {
            try
            {
                if (!_impersonate.IsSystemContext())
                {
                    return WindowsIdentity.GetCurrent().User?.ToString() ?? string.Empty;
                }

                // SessionId is set before GetUserName so the helper looks up the user of the
                // session being scanned.
                _userModeHelperBackend.SessionId = SessionId;

                string username = _userModeHelperBackend.GetUserName();
                return string.IsNullOrEmpty(username) ? string.Empty : UserSid.GetUserSid(username);
            }
            catch

            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Event arguments of any other type are ignored.
        /// </summary>
        private void OnItemFound(object sender, object args)
        {
            if (args is JunkSmartScannerItemEventArgs item)
            {
                // The storage key prefixes the category, so a category value of 3 gives the key
                // SFW_3. New entries start as Untouched.
                Storage.Add(
                $"SFW_{item.Category}",
                new JunkIssueStorageItemEntry
                {
                    Id = _idGenerator.Get(),
                    Location = item.Location,
                    Size = item.Size,
                    ResolveStatus = ResolveStatus.Untouched
                });
            }
        }
    }

    /// <summary>
    /// Passed to the base class as the mode selector whose Mode drives the limiter in RunScan and
    /// RunResolve, and the log file flag.
    /// </summary>
    [ExportEx(typeof(IJunkSmartScannerResolverMode))]
    public class JunkSmartScannerResolverMode : ResolverModeSelector, IJunkSmartScannerResolverMode
    {
        public JunkSmartScannerResolverMode(IGlobalSettings settings, ILicenseProvider licenseService, ILicenseFeatureProvider licenseFeatureProvider)
            : base(settings, true, licenseService, Component.Junk, licenseFeatureProvider)
        { }
    }
}
