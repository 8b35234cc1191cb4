/*
 * Exposes a smart scanner to a remote client. Client requests start scans and resolves on
 * background tasks, fetch issue details and list the supported issue types. Scanner events are
 * relayed in two hops: the constructor subscribes to each scanner event, a private method turns
 * its args into client-facing args with copied lists and dictionaries and raises this class's
 * matching event, and a second set of constructor handlers passes that event to SendEvent by name.
 * When a scan finishes, telemetry is sent before ScanFinished is raised; it uses the start time
 * that StartScan stored, the privacy profile status, Identity Assistant statistics and the names
 * of outdated software.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Tracking;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Response;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    [ExportEx(typeof(ISmartScannerServiceHost), IfAlreadyExported.AppendNotKeyed)]
    public class HostSmartScannerService : HostBaseService, ISmartScannerServiceHost
    {
        private readonly ISmartScanner _smartScanner;
        private readonly IEventTracker _eventTracker;
        private readonly IPrivacyProfileServiceHost _privacyProfileService;
        private readonly IProductFeatureSet _featureSet;
        private readonly IAntivirusUpdater _antivirusUpdater;
        private readonly IIssueTypeProvider _issueTypeProvider;
        /// <summary>
        /// Written by StartScan's background task and read by SendSmartScanStopEvent to compute the
        /// scan duration. It is a single field, so it holds the most recent start. If no scan was
        /// started through this host it stays DateTime.MinValue, and the reported duration becomes
        /// roughly the whole current date.
        /// </summary>
        private DateTime _timeScanStarted;
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<HostSmartScannerService>();

        public HostSmartScannerService(ISmartScanner smartScanner,
                                       IEventTracker eventTracker,
                                       IPrivacyProfileServiceHost privacyProfileServiceHost,
                                       IHostCommunicationService communicationService,
                                       IProductFeatureSet featureSet,
                                       IAntivirusUpdater antivirusUpdater,
                                       IIssueTypeProvider issueTypeProvider)
            : base(communicationService)
        {
            _smartScanner = smartScanner;
            _eventTracker = eventTracker;
            _privacyProfileService = privacyProfileServiceHost;
            _featureSet = featureSet;
            _antivirusUpdater = antivirusUpdater;
            _issueTypeProvider = issueTypeProvider;

            // Each scanner event is wrapped rather than passed through, so subscribers see this
            // host as the sender and get args built from the scanner's args.
            _smartScanner.ScanStarted += (sender, args) => ScanStarted?.Invoke(this, new DefaultArgs());
            _smartScanner.ScanProgressChanged += (sender, args) => ForwardScanProgressEvent(args);
            _smartScanner.ScanStepFinished += (sender, args) => ForwardScanStepFinishedEvent(args);
            _smartScanner.ScanFinished += (sender, args) => HandleAndForwardScanFinishedEvent(args);
            _smartScanner.ResolveProgressChanged += (sender, args) => ForwardResolveProgressChangeEvent(args);
            _smartScanner.ResolveFinished += (sender, args) => ForwardResolveFinishedEvent(args);
            _issueTypeProvider.SupportedIssueTypesChanged += (sender, args) => SupportedIssueTypesChanged?.Invoke(this, new DefaultArgs());

            // forward the events to the client
           this.ScanStarted += (sender, args) => SendEvent("ScanStarted", args);
           // These are subscribed in the constructor, ahead of any outside subscriber, so
           // SendEvent runs first whenever one of the public events is raised, because multicast
           // delegates run in subscription order.
           this.ScanProgressChanged += (sender, response) => SendEvent("ScanProgressChanged", response);
           this.ScanStepFinished += (sender, response) => SendEvent("ScanStepFinished", response);
           this.ScanFinished += (sender, response) => SendEvent("ScanFinished", response);
           this.ResolveProgressChanged += (sender, response) => SendEvent("ResolveProgressChanged", response);
           this.ResolveFinished += (sender, response) => SendEvent("ResolveFinished", response);
           this.SupportedIssueTypesChanged += (sender, response) => SendEvent("SupportedIssueTypesChanged", response);
        }

        public event EventHandler<DefaultArgs> ScanStarted;
        public event EventHandler<SmartScannerScanProgressArgs> ScanProgressChanged;
        public event EventHandler<SmartScannerScanStepFinishedArgs> ScanStepFinished;
        public event EventHandler<SmartScannerScanFinishedArgs> ScanFinished;
        public event EventHandler<SmartScannerResolveProgressArgs> ResolveProgressChanged;
        public event EventHandler<SmartScannerResolveFinishedArgs> ResolveFinished;
        public event EventHandler<DefaultArgs> SupportedIssueTypesChanged;

        protected override Type ClientServiceType => typeof(ISmartScannerServiceClient);

        /// <summary>
        /// Reports Success once the scanner's CancelScan returns, whether or not a scan was
        /// running; an exception from that call reaches the caller.
        /// </summary>
        public DefaultResponse CancelScan()
        {
            _smartScanner.CancelScan();
            return new DefaultResponse() {Response = EResponse.Success };
        }

        /// <summary>
        /// FreeOnly selects GetFreeDetails. A null result from the scanner is answered as
        /// Unsupported with an empty list, so callers can always enumerate IssueDetails.
        /// Cast&lt;T&gt; throws InvalidCastException if any detail is not a T; for example, three
        /// OutdatedSoftware details requested as OutdatedSoftwareIssueDetail give Success with a
        /// list of 3.
        /// </summary>
        public SmartScannerGetDetailsResponse<T> GetDetails<T>(SmartScannerGetDetailsArgs args) where T : class, IIssueDetail
        {
            var issueDetails = args.FreeOnly ? _smartScanner.GetFreeDetails(args.IssueType) : _smartScanner.GetDetails(args.IssueType);
            return issueDetails == null
                       ? new SmartScannerGetDetailsResponse<T>() { Response = EResponse.Unsupported, IssueDetails = new List<T>() }
                       : new SmartScannerGetDetailsResponse<T>() { Response = EResponse.Success, IssueDetails = new List<T>(issueDetails.Cast<T>()) };
        }

        /// <summary>
        /// Returns Success as soon as the task is queued; how the resolve went is reported only
        /// through ResolveProgressChanged and ResolveFinished.
        /// </summary>
        public DefaultResponse StartResolve(SmartScannerStartResolveArgs args)
        {
            Task.Factory.StartNew(() =>
                                  {
                                      List<IIssueDetail> issueDetailsToExclude = new List<IIssueDetail>();
                                      foreach (var excludedIssueId in args.IssueDetailIdToExclude)
                                      {
                                          // Excluded items are passed by id alone, each wrapped
                                          // with State.Detected, as the scanner's StartResolve
                                          // takes issue details rather than ids.
                                          issueDetailsToExclude.Add(new IssueDetail(excludedIssueId, State.Detected));
                                      }
                                      _smartScanner.StartResolve(args.SessionId, args.IssueTypes, issueDetailsToExclude, args.Mode);
                                  });
            return new DefaultResponse() {Response = EResponse.Success };
        }

        public SupportedIssueTypesResponse GetSupportedIssueTypes()
        {
            // ToArray copies the provider's types, so the response is unaffected if the provider's
            // set changes later.
            return new SupportedIssueTypesResponse()
                   {
                       Response = EResponse.Success,
                       SupportedIssueTypes = _issueTypeProvider.GetSupportedIssueTypes().ToArray()
                   };
        }

        /// <summary>
        /// Success here means only that the task was queued. A failure thrown by the scanner or the
        /// tracker is logged, and the client is not told.
        /// </summary>
        public DefaultResponse StartScan(SmartScannerStartScanArgs args)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Set before the scanner call, so even a ScanFinished raised during StartScan
                    // itself measures its duration from this time.
                    _timeScanStarted = DateTime.Now;
                    _smartScanner.StartScan(args.SessionId, args.IssueTypes, ScanContext.Regular, ExecutionMode.Interactive);
                    _eventTracker.SmartScanStart("UI");
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Smart scan failed");
                }
            });

            return new DefaultResponse() { Response = EResponse.Success };
        }

        

        // forward some events to the client
        private void ForwardResolveFinishedEvent(ResolveFinishedEventArgs args)
        {
            // ToList copies the scanner's sequences into concrete lists for the client args. No
            // null fallback is applied here, so ResolvedItems, UnresolvedItems and ErrorMessages
            // must be non-null, because ToList on null throws ArgumentNullException.
            ResolveFinished?.Invoke(
                                    this,
                                    new SmartScannerResolveFinishedArgs()
                                    {
                                        OperationResult = args.OperationResult,
                                        ResolvedItems = args.ResolvedItems.ToList(),
                                        UnresolvedItems = args.UnresolvedItems.ToList(),
                                        ErrorMessages = args.ErrorMessages.ToList(),
                                        RestartRequired = args.RestartRequired
                                    });
        }

        private void ForwardResolveProgressChangeEvent(ResolveProgressEventArgs args)
        {
            // ToDictionary copies the progress pairs into a new dictionary that is separate from
            // the scanner's object; a duplicate key in the source would throw ArgumentException.
            ResolveProgressChanged?.Invoke(
                                           this,
                                           new SmartScannerResolveProgressArgs()
                                           {
                                               Progress = args.Progress.ToDictionary(item => item.Key, item => item.Value)
                                           });
        }

        private void HandleAndForwardScanFinishedEvent(ScanFinishedEventArgs args)
        {
            // Telemetry comes first. If it throws, ScanFinished is not raised and the client gets
            // no finish event.
            SendSmartScanStopEvent(args);
            // Only Prerequisites falls back to an empty sequence; Findings and ErrorMessages are
            // expected to be non-null.
            var prerequisites = args.Prerequisites ?? Enumerable.Empty<Prerequisite>();
            ScanFinished?.Invoke(
                                 this,
                                 new SmartScannerScanFinishedArgs()
                                 {
                                     OperationResult = args.OperationResult,
                                     Findings = args.Findings.ToList(),
                                     Prerequisites = prerequisites.ToList(),
                                     ErrorMessages = args.ErrorMessages.ToList()
                                 });
        }

        private void ForwardScanStepFinishedEvent(ScanStepFinishedEventArgs args)
        {
            // Any of the four collections may be null for a step. Each null one becomes empty, so
            // the client always receives lists.
            var findings = args.Findings ?? Enumerable.Empty<Finding>();
            var errorMessages = args.ErrorMessages ?? Enumerable.Empty<string>();
            var prerequisites = args.Prerequisites ?? Enumerable.Empty<Prerequisite>();
            var issueTypes = args.IssueTypes ?? Enumerable.Empty<IssueType>();
            ScanStepFinished?.Invoke(
                                 this,
                                 new SmartScannerScanStepFinishedArgs()
                                 {
                                     OperationResult = args.OperationResult,
                                     Findings = findings.ToList(),
                                     Prerequisites = prerequisites.ToList(),
                                     ErrorMessages = errorMessages.ToList(),
                                     IssueTypes = issueTypes.ToList()
                                 });
        }

        private void ForwardScanProgressEvent(ScanProgressEventArgs args)
        {
            // Copies the progress pairs the same way as the resolve-progress relay.
            ScanProgressChanged?.Invoke(
                                        this,
                                        new SmartScannerScanProgressArgs()
                                        {
                                            Progress = args.Progress.ToDictionary(item => item.Key, item => item.Value)
                                        });
        }

        /// <summary>
        /// Builds the scan-stop telemetry record. Statistics derived from the findings are extended
        /// with the privacy profile level and mode as strings and with the Identity Assistant
        /// figures. The event also carries the outdated software names, the elapsed time since
        /// _timeScanStarted and whether the antivirus updater is busy.
        /// </summary>
        private void SendSmartScanStopEvent(ScanFinishedEventArgs args)
        {
            // ReadStatus asks for the current profile status; a failure here propagates and stops
            // the finish event.
            var profileStatus = _privacyProfileService.GetStatus(new PrivacyProfileStatusArgs { ReadStatus = true });
            var stats = TelemetryHelper.GetDetailedScanStatistics(args.Findings);
            stats.PrivacyProfile = profileStatus.Level.ToString();
            stats.PrvacyMode = profileStatus.Mode.ToString();
            PopulateIdentityAssistantScanStatistics(stats);
            // FreeOnly is left false, so the full details are read. An unsupported type yields an
            // empty list, so the names sequence is empty rather than null.
            var outdatedInfo = GetDetails<OutdatedSoftwareIssueDetail>(new SmartScannerGetDetailsArgs()
                                                                                  {
                                                                                      IssueType = IssueType.OutdatedSoftware
                                                                                  });
            var outdatedSoftwareList = outdatedInfo.IssueDetails;
            // Select is lazy, so DisplayName is read only when the tracker enumerates the names.
            var outdatedSoftwareNamesList = outdatedSoftwareList.Select(d => d.DisplayName);
            _eventTracker.SmartScanStop(
                                        args.OperationResult,
                                        "UI",
                                        stats,
                                        args.ErrorMessages,
                                        DateTime.Now - _timeScanStarted,
                                        outdatedSoftwareNamesList,
                                        _antivirusUpdater.IsUpdating);
        }

        /// <summary>
        /// Errors are caught and logged so that missing Identity Assistant figures never block the
        /// stop event; whatever was set before the error stays in the statistics.
        /// </summary>
        private void PopulateIdentityAssistantScanStatistics(DetailedScanStatistics scanStatistics)
        {
            try
            {
                // Contains returns a nullable bool; a null answer counts as disabled.
                scanStatistics.IdentityAssistantFeatureEnabled = _featureSet.Contains("IntegratedIdentityAssistant") ?? false;
                var detailsArgs = new SmartScannerGetDetailsArgs()
                                  {
                                      IssueType = IssueType.IdentityAssistantInactive
                                  };
                var details = this.GetDetails<Common.Interface.Issues.Details.IdentityAssistantInactiveIssueDetail>(detailsArgs).IssueDetails;
                // With no detail nothing is filled in. More than one detail makes SingleOrDefault
                // throw InvalidOperationException, which the catch logs, leaving only the feature
                // flag set.
                details.SingleOrDefault()?.FillStatistics(scanStatistics);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to get Identity Assistant statistics");
            }
        }
    }
}
