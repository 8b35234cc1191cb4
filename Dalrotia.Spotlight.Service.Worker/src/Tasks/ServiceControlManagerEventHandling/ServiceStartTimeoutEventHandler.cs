/*
 * Reacts to service start-timeout entries from the event log. CanHandle admits an entry only if it
 * has a record ID that is not yet journaled and names a known service. Handle then maps that name,
 * may restart the service, and records the outcome. Each Handle call reports detection and outcome
 * to the event tracker and writes a journal entry. That entry marks the record as handled for
 * CanHandle and feeds the hourly rate limit. Handle assumes CanHandle returned true for the same
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.ServiceWorker;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using DryIocAttributes;
using Serilog;
using static Dalrotia.Functional.MaybeExtensions;

namespace Dalrotia.Spotlight.Service.Worker.Tasks.ServiceControlManagerEventHandling
{
    [ExportEx(typeof(IServiceControlManagerEventHandler))]
    public class ServiceStartTimeoutEventHandler : IServiceControlManagerEventHandler
    {
        /// <summary>
        /// Maps supported service display names to corresponding service names.
        /// </summary>
        private static readonly IDictionary<string, string> SupportedServices = new Dictionary<string, string>
        {
            { ProductDefinitions.ServiceName, ProductDefinitions.ServiceName },
            { ProductDefinitions.ServiceDisplayName, ProductDefinitions.ServiceName },
            { ProductDefinitions.UpdaterServiceName, ProductDefinitions.UpdaterServiceName },
            { ProductDefinitions.UpdaterServiceDisplayName, ProductDefinitions.UpdaterServiceName },
            { "EndpointProtectionService", "Endpoint Protection Service" },
            { "Endpoint Protection Service", "Endpoint Protection Service" },
            { "EndpointProtectionService2", "Endpoint Protection Service" },
            { "Endpoint Protection Secondary Service", "Endpoint Protection Service" }
        };

        /// <summary>
        /// Service names that can be restarted by SpotlightService.
        /// </summary>
        private static readonly IList<string> ServicesToStart = new List<string>
        {
            ProductDefinitions.ServiceName,
            ProductDefinitions.ServiceDisplayName
        };

        private readonly IServicesBackend _servicesBackend;
        private readonly IServiceStartTimeoutHandlingJournal _journal;
        private readonly IEventTracker _eventTracker;
        private readonly IClock _clock;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ServiceStartTimeoutEventHandler>();

        public ServiceStartTimeoutEventHandler(
            IServicesBackend servicesBackend,
            IServiceStartTimeoutHandlingJournal journal,
            IEventTracker eventTracker,
            IClock clock)
        {
            _servicesBackend = servicesBackend;
            _journal = journal;
            _eventTracker = eventTracker;
            _clock = clock;
        }

        /// <summary>
        /// Determine if a service timeout-start event should be handled and let the user know the service is not going to be started by SpotlightService.
        /// </summary>
        public bool CanHandle(IEventLogEntry eventLogEntry)
        {
            // Any entry type other than a start-timeout entry is rejected here, which is what
            // makes the cast in Handle valid.
            if (!(eventLogEntry is IServiceStartTimeoutLogEntry timeoutLogEntry))
            {
                _logger.Information("Event type is not supported");
                return false;
            }

            // When the entry has no record ID, WasAlreadyHandled yields nothing and the fallback
            // branch rejects the entry.
            return WasAlreadyHandled(timeoutLogEntry).Match(
                alreadyHandled =>
                {
                    if (alreadyHandled)
                    {
                        _logger.Information("Event was already handled for {ServiceIdentifier}", timeoutLogEntry.ServiceIdentifier);
                        return false;
                    }

                    // The null check guards the dictionary lookup, which throws on a null key;
                    // Handle relies on this check having passed.
                    var supported = timeoutLogEntry.ServiceIdentifier != null && SupportedServices.ContainsKey(timeoutLogEntry.ServiceIdentifier);
                    if (!supported)
                    {
                        _logger.Information("Service {ServiceIdentifier} is not supported", timeoutLogEntry.ServiceIdentifier);
                        return false;
                    }

                    return true;
                },
                () =>
                {
                    _logger.Warning("Cannot determine if event was already handled");
                    return false;
                });
        }

        /// <summary>
        /// Start the service from the timeout-start event if it is in the list of services allowed to be restarted.
        /// </summary>
        public bool Handle(IEventLogEntry eventLogEntry)
        {
            // Both the cast and the dictionary indexer throw unless CanHandle accepted this entry.
            var timeoutLogEntry = (IServiceStartTimeoutLogEntry)eventLogEntry;
            var serviceName = SupportedServices[timeoutLogEntry.ServiceIdentifier];
            // Error is the default outcome, so if anything in the try block throws, the finally
            // block still reports Error and journals the entry.
            var timeoutStartHandleType = TimeoutStartHandleType.Error;

            _eventTracker.ServiceStartTimeoutDetected(serviceName);

            try
            {
                // A mapped name outside ServicesToStart returns true with outcome Skipped, and it
                // is still journaled below.
                if (!ServicesToStart.Contains(serviceName))
                {
                    _logger.Information("Skip {ServiceName} because restarting is not needed", serviceName);
                    timeoutStartHandleType = TimeoutStartHandleType.Skipped;
                    return true;
                }

                // An entry blocked by the limit is journaled too, which keeps the hourly count
                // raised.
                if (HasRateLimitReached(serviceName))
                {
                    _logger.Information("Rate limit reached for {ServiceName}", serviceName);
                    timeoutStartHandleType = TimeoutStartHandleType.LimitReached;
                    return false;
                }

                bool isServiceStarted = StartService(serviceName);
                timeoutStartHandleType = isServiceStarted ? TimeoutStartHandleType.Started : TimeoutStartHandleType.Failed;

                return isServiceStarted;
            }
            finally
            {
                // Runs on every path, including exceptions. The journal entry written here is what
                // WasAlreadyHandled finds next time and what HasRateLimitReached counts.
                _eventTracker.ServiceStartTimeoutHandled(serviceName, timeoutStartHandleType);
                SaveAsHandled(eventLogEntry, serviceName);
            }
        }

        private void SaveAsHandled(IEventLogEntry eventLogEntry, string serviceName)
        {
            var entry = ServiceStartTimeoutHandlingJournalEntry.Create(eventLogEntry, _clock.UtcNow, serviceName);
            _journal.AddEntry(entry);
        }

        /// <summary>
        /// Returns false without calling start when the status cannot be read or the service
        /// already runs, so the outcome becomes Failed.
        /// </summary>
        private bool StartService(string serviceName)
        {
            if (!_servicesBackend.GetServiceStatus(serviceName, out var status))
            {
                _logger.Error("Failed to get status from service {ServiceName}", serviceName);
                return false;
            }

            if (status == ServiceControllerStatus.Running)
            {
                _logger.Error("Requesting to start service {ServiceName}, but it is already running", serviceName);
                return false;
            }

            if(!_servicesBackend.StartService(serviceName))
            {
                _logger.Error("Failed to start service {ServiceName}", serviceName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// RecordId is nullable. A missing value gives an empty Maybe; otherwise the Maybe holds
        /// whether any journal entry has the same record ID.
        /// </summary>
        private Maybe<bool> WasAlreadyHandled(IServiceStartTimeoutLogEntry serviceStartTimeoutLogEntry) =>
            serviceStartTimeoutLogEntry.RecordId.AsMaybe().Select(recordId =>
                _journal.GetEntries().Any(handledEvent => handledEvent.RecordId == recordId));

        /// <summary>
        /// Counts this service's journal entries handled less than an hour ago; the current attempt
        /// is journaled only after this check. With three such entries the count is not above 3, so
        /// a fourth start is tried. With four, the limit applies, and because limited attempts are
        /// also journaled, it holds until older entries age past an hour.
        /// </summary>
        private bool HasRateLimitReached(string serviceName)
        {
            const int maxAttempts = 3;
            var targetTimeSpan = TimeSpan.FromHours(1);
            var utcNow = _clock.UtcNow;
            var recordsNr = _journal.GetEntries().Count(entry => entry.ServiceName.Equals(serviceName) && utcNow - entry.HandledUtc < targetTimeSpan);

            return recordsNr > maxAttempts;
        }
    }
}
