/*
 * Implements the exported issue scanner/resolver for outdated software by picking, on every call,
 * either the real ScannerResolver or MockedScannerResolver and delegating to it. Both inner
 * objects are created lazily, and the first time one is picked its four events are chained to this
 * proxy's events with the proxy as sender. Mock flags are checked separately for scanning and
 * resolving, so a mocked scan can be paired with a real resolve. Resolving is also gated on the
 * UpdateSoftware license feature: without it no resolver runs and ResolveFinished is raised at
 * once from the stored issues' states.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver
{
    /// <summary>
    /// DryIocAttributes export, making this proxy the container's implementation of the interface.
    /// </summary>
    [ExportEx(typeof(Interface.IIssueScannerResolver))]
    internal sealed class ScannerResolverProxy : Interface.IIssueScannerResolver
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<ScannerResolverProxy>(Component.SoftwareUpdater);
        private readonly IssueStorage _issueStorage;
        private readonly IMockedScannerResolverInfo _mockedScannerResolverInfo;
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;

        /// <summary>
        /// Neither inner object exists until GetOrCreateScannerResolver first reads one of these.
        /// </summary>
        private readonly Lazy<Interface.IIssueScannerResolver> _newScannerResolver;
        private readonly Lazy<Interface.IIssueScannerResolver> _mockedScannerResolver;

        /// <summary>
        /// Both lazy factories capture the same IssueStorage, so the inner objects and this proxy's
        /// GetDetails all read and write one collection.
        /// </summary>
        [ImportingConstructor]
        public ScannerResolverProxy(IssueStorage issueStorage,
            IOutdatedSoftwareIssueConverter issueConverter,
            IClock clock,
            ITaskRunner taskRunner,
            IScanRunner scanRunner,
            IResolveRunner resolveRunner,
            IMemoryCache<OutdatedSoftwareIssueDetail> memoryCache,
            IMockedScannerResolverInfo mockedScannerResolverInfo,
            ILicenseFeatureProvider licenseFeatureProvider,
            IRegistry registry)
            : this(issueStorage,
                mockedScannerResolverInfo,
                new Lazy<Interface.IIssueScannerResolver>(() => new ScannerResolver(
                    issueStorage,
                    taskRunner,
                    scanRunner,
                    resolveRunner,
                    issueConverter,
                    memoryCache)),
                new Lazy<Interface.IIssueScannerResolver>(() => new MockedScannerResolver(issueStorage)),
                licenseFeatureProvider)
        {
        }

        /// <summary>
        /// Takes ready-made lazies so other inner implementations can be supplied in their place.
        /// </summary>
        internal ScannerResolverProxy(IssueStorage issueStorage,
            IMockedScannerResolverInfo mockedScannerResolverInfo,
            Lazy<Interface.IIssueScannerResolver> newScannerResolverFactory,
            Lazy<Interface.IIssueScannerResolver> mockedScannerResolverFactory,
            ILicenseFeatureProvider licenseFeatureProvider)
        {
            _issueStorage = issueStorage;
            _mockedScannerResolverInfo = mockedScannerResolverInfo;
            _newScannerResolver = newScannerResolverFactory;
            _mockedScannerResolver = mockedScannerResolverFactory;
            _licenseFeatureProvider = licenseFeatureProvider;
        }

        public event EventHandler<Interface.ProgressEventArgs> ScanProgressChanged;

        public event EventHandler<Interface.ProgressEventArgs> ResolveProgressChanged;

        public event EventHandler<Dalrotia.Spotlight.Common.Interface.Issues.ScanFinishedEventArgs> ScanFinished;

        public event EventHandler<ResolveFinishedEventArgs> ResolveFinished;

        public IEnumerable<IssueType> SupportedIssueTypes => new[] { IssueType.OutdatedSoftware };

        public void StartScan(int sessionId, CancellationToken cancellationToken, ScanContext scanContext)
        {
            // Chosen again on every call, so a change in the mock flags applies to the next scan.
            var issueScanner = CurrentIssueScanner;
            _logger.Information("Scan started with {ScannerType}", issueScanner.GetType());
            issueScanner.StartScan(sessionId, cancellationToken, scanContext);
        }

        public bool ResolveEvenIfNothingWasReportedDueToLicense()
        {
            return false;
        }

        public void StartResolve(int sessionId, IEnumerable<IIssueDetail> itemsToExclude)
        {
            // Without the feature no updates run, no recent-attempt cache entries are written, and
            // the outcome is computed from stored states alone.
            if (_licenseFeatureProvider.HasFeature(LicenseFeature.UpdateSoftware) == false)
            {
                _logger.Information("Resolve started, not licensed.");

                // Same Id-based exclusion as ScannerResolver.ResolveAsync uses.
                var issues = _issueStorage.Where(i => itemsToExclude.All(itemToExclude => itemToExclude.Id != i.Id))
                    .ToList();

                // Reported as Success regardless; e.g. 3 remaining issues of which 1 is already
                // Resolved give an Info finding of 1 and an Error finding of 2.
                ResolveFinished?.Invoke(this, new ResolveFinishedEventArgs(
                    OperationResult.Success,
                    new[]
                    {
                        new Finding(IssueType.OutdatedSoftware,
                            Convert.ToUInt64(issues.Count(m => m.State == State.Resolved)),
                            Severity.Info,
                            ulong.MaxValue),
                    },
                    new[]
                    {
                        new Finding(IssueType.OutdatedSoftware,
                            Convert.ToUInt64(issues.Count(m => m.State != State.Resolved)),
                            Severity.Error,
                            ulong.MaxValue),
                    },
                    restartRequired: false));

                return;
            }

            // Resolver mode is picked on its own, so it can differ from the one used for the scan.
            var issueResolver = CurrentIssueResolver;
            _logger.Information("Scan started with {ResolverType}", issueResolver.GetType());
            issueResolver.StartResolve(sessionId, itemsToExclude);
        }

        public IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType)
        {
            return GetDetails(issueType);
        }

        public IEnumerable<IIssueDetail> GetDetails(IssueType issueType)
        {
            // Reads the shared storage directly, whichever inner object filled it.
            return issueType == IssueType.OutdatedSoftware ? _issueStorage : Enumerable.Empty<OutdatedSoftwareIssueDetail>();
        }

        private Interface.IIssueScannerResolver CurrentIssueScanner => GetCurrentIssueScannerResolver(GetActiveScannerMode());

        private Interface.IIssueScannerResolver CurrentIssueResolver => GetCurrentIssueScannerResolver(GetActiveResolverMode());

        /// <summary>
        /// Any value outside the two enum members throws ArgumentOutOfRangeException.
        /// </summary>
        private Interface.IIssueScannerResolver GetCurrentIssueScannerResolver(ScannerResolverMode scannerResolver)
        {
            switch (scannerResolver)
            {
                case ScannerResolverMode.New:
                    return GetOrCreateScannerResolver(_newScannerResolver);

                case ScannerResolverMode.Mocked:
                    return GetOrCreateScannerResolver(_mockedScannerResolver);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private ScannerResolverMode GetActiveScannerMode()
        {
            if (_mockedScannerResolverInfo.IsMockedScanner)
            {
                return ScannerResolverMode.Mocked;
            }

            return GetActiveScannerResolverMode();
        }

        private ScannerResolverMode GetActiveResolverMode()
        {
            if (_mockedScannerResolverInfo.IsMockedResolver)
            {
                return ScannerResolverMode.Mocked;
            }

            return GetActiveScannerResolverMode();
        }

        /// <summary>
        /// With neither mock flag set, both scanning and resolving use the real implementation.
        /// </summary>
        private ScannerResolverMode GetActiveScannerResolverMode()
        {
            return ScannerResolverMode.New;
        }

        private Interface.IIssueScannerResolver GetOrCreateScannerResolver(Lazy<Interface.IIssueScannerResolver> lazy)
        {
            // A lazy whose value already exists is returned without attaching handlers, so
            // handlers are attached only on the call that creates it; a lazy created elsewhere
            // beforehand would never be chained.
            if (lazy.IsValueCreated)
            {
                return lazy.Value;
            }

            // We need to proxy the various events too.

            lazy.Value.ScanFinished += (sender, args) => ScanFinished?.Invoke(this, args);
            // Each chained handler re-raises with this proxy as sender, so subscribers never see
            // the inner object.
            lazy.Value.ResolveFinished += (sender, args) => ResolveFinished?.Invoke(this, args);
            lazy.Value.ScanProgressChanged += (sender, args) => ScanProgressChanged?.Invoke(this, args);
            lazy.Value.ResolveProgressChanged += (sender, args) => ResolveProgressChanged?.Invoke(this, args);

            return lazy.Value;
        }

        /// <summary>
        /// Only two modes exist, matching the two lazies held above.
        /// </summary>
        private enum ScannerResolverMode
        {
            New,
            Mocked,
        }
    }
}
