/*
 * Publishes the system tray icon status to every registered ACP resource location whose path
 * contains "systray-icon-statuses". The status is recomputed and sent when a background scan
 * finishes, when scan results are cleared, when the license changes, and on Start. It is also sent
 * when a notification announces a newly posted status location. Stop publishes the status for an
 * empty set of findings. Findings are kept in _latestFindings, so a license change can rebuild the
 * status without a new scan.
 */
using Dalrotia.Acp;
using Dalrotia.Acp.Extensions;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Extensions;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.ExternalStatus
{
    [ExportEx(typeof(IManagedService), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class ExternalStatusProvider : IStartStoppable
    {
        private readonly IAcpMessageBroker _acpMessageBroker;
        private readonly IBackgroundScanner _backgroundScanner;
        private readonly ILicenseProvider _licenseProvider;
        private readonly IExternalIconStatusFactory _iconStatusFactory;
        private static readonly IReadOnlyCollection<Finding> EmptyFindings = Array.Empty<Finding>();
        /// <summary>
        /// Set at the start of every Update(findings) call and reread by the license-change
        /// handler.
        /// </summary>
        private IReadOnlyCollection<Finding> _latestFindings;

        private readonly ILogger _logger = LoggerFactory.GetLogger<ExternalStatusProvider>(Component.Service);

        public ExternalStatusProvider(IAcpMessageBroker acpMessageBroker,
                                      IBackgroundScanner backgroundScanner,
                                      ILicenseProvider licenseProvider,
                                      IExternalIconStatusFactory iconStatusFactory)
        {
            _acpMessageBroker = acpMessageBroker;
            _backgroundScanner = backgroundScanner;
            _licenseProvider = licenseProvider;
            _iconStatusFactory = iconStatusFactory;

            // ToList copies the scan's findings into a list before they are stored and published.
            _backgroundScanner.ScanFinished += (sender, e) => Update(e.Findings.ToList());
            // Clearing results publishes the same empty-findings status that Stop does.
            _backgroundScanner.ScanResultsCleared += (sender, e) => Update(EmptyFindings);

            _licenseProvider.LicenseChanged += (sender, e) => Update(_latestFindings);
        }

        /// <inheritdoc />
        public void Start()
        {
            // The subscription catches status locations registered later; the Update that follows
            // serves those already registered.
            _acpMessageBroker.CreateSubscription<ResourceLocation>(new ResourceLocation(_acpMessageBroker.HostName, "/resources"), OnNotification);
            Update(GetFindings());
        }

        /// <inheritdoc />
        public void Stop()
        {
            Update(EmptyFindings);
        }

        /// <summary>
        /// Falls back to an empty collection when the scanner has no findings, so the factory is
        /// always given a collection.
        /// </summary>
        private IReadOnlyCollection<Finding> GetFindings()
        {
            return _backgroundScanner.GetFindings()
                .ValueOr(EmptyFindings)
                .ToList();
        }

        /// <summary>
        /// Stores the findings first, then builds one payload and sends it to each matching
        /// location. Any exception from the broker, license provider or factory is logged as a
        /// warning and swallowed, so the event handlers that call this do not throw.
        /// </summary>
        private void Update(IReadOnlyCollection<Finding> findings)
        {
            try
            {
                _latestFindings = findings;

                var resourceLocations = _acpMessageBroker.GetRegisteredResourceLocations();

                var payload = CreatePayload(findings);
                // A plain substring match on the path selects the status locations; all other
                // registered resources are skipped.
                var iconStatusResources = resourceLocations.Where(res => res.Path.Contains("systray-icon-statuses"));
                foreach (var resourceLocation in iconStatusResources)
                {
                    Update(resourceLocation, payload);
                }
            }
            catch (Exception e)
            {
                _logger.Warning(e, "Updating external status failed.");
            }
        }

        private Resource<ExternalSystrayIconStatus> CreatePayload(IReadOnlyCollection<Finding> findings)
        {
            var license = _licenseProvider.GetMainLicense();
            return CreatePayload(_iconStatusFactory.Create(findings, license));
        }

        /// <summary>
        /// The fixed Id "1" matches the "/1" that Update appends to the PUT path.
        /// </summary>
        private static Resource<ExternalSystrayIconStatus> CreatePayload(ExternalSystrayIconStatus status)
            => new Resource<ExternalSystrayIconStatus>
            {
                Id = "1",
                Type = "systray_icon_status",
                Attributes = status
            };

        private void Update(ResourceLocation resourceLocation, Resource<ExternalSystrayIconStatus> payload)
        {
            _logger.Verbose("Setting new status...");
            // For a location path "/x/systray-icon-statuses", the request is a PUT to
            // "/x/systray-icon-statuses/1" on that location's host.
            var request = Request.Create("PUT", resourceLocation.Host, resourceLocation.Path + "/1", payload);
            _acpMessageBroker.DispatchRequest(request, response =>
            {
                // The response is only logged; a failed status code is neither retried nor
                // reported further.
                var success = response.StatusCode.IsSuccess();
                _logger.Verbose("Setting new status {Result}.", success ? "succeeded" : $"failed with code {response.StatusCode}");
            });
        }

        /// <summary>
        /// Reacts only to posted locations whose path contains "systray-icon-statuses". It reads
        /// fresh findings from the scanner instead of _latestFindings, does not change
        /// _latestFindings, and pushes to that one location only.
        /// </summary>
        private void OnNotification(Notification<ResourceLocation> notification)
        {
            var maybeLocation = notification.GetPostedData();
            maybeLocation = maybeLocation.Where(x => x.Path.Contains("systray-icon-statuses"));
            maybeLocation.MatchSome(location =>
            {
                var findings = GetFindings();
                var payload = CreatePayload(findings);
                Update(location, payload);
            });
        }
    }
}
