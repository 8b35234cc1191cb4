/*
 * Reads recent error-level entries from the Windows Application event log and turns those tied to
 * the product into event reports. It returns only reports it has not returned before. Collect
 * reads the log once and runs the same array through two filters: application crashes whose name
 * or path matches the product, and text entries from product providers. It then drops any report
 * whose identifier is already in the event history. It adds the returned identifiers to that
 * history, so a following Collect call skips them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.EventLogs;
using Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Worker.CrashCollector
{
    [ExportEx(typeof(ICrashCollector))]
    internal class CrashCollector : ICrashCollector
    {
        private const int LogLevelError = 2;
        private const int CustomError = 0;

        // Error codes from https://msdn.microsoft.com/en-us/library/windows/desktop/aa969287.aspx
        private const int ApplicationError = 1000;

        private readonly IEventLogEnumerator _eventLogEnumerator;
        private readonly IProductInformationProvider _productInformationProvider;
        private readonly IEnumerable<IProviderIgnoreCondition> _providerIgnoreConditions;
        private readonly IEventHistory _eventHistory;
        private readonly IEppInformationProvider _eppInformationProvider;

        private readonly ILogger _logger = LoggerFactory.GetLogger<CrashCollector>();

        public CrashCollector(
            IEventLogEnumerator eventLogEnumerator,
            IProductInformationProvider productInformationProvider,
            IEnumerable<IProviderIgnoreCondition> providerIgnoreConditions,
            IEventHistory eventHistory,
            IEppInformationProvider eppInformationProvider)
        {
            _eventLogEnumerator = eventLogEnumerator;
            _productInformationProvider = productInformationProvider;
            _providerIgnoreConditions = providerIgnoreConditions;
            _eventHistory = eventHistory;
            _eppInformationProvider = eppInformationProvider;
        }

        /// <summary>
        /// Collect "product crashes" and "product candidate events" from the Windows Event Log.
        /// </summary>
        public IReadOnlyCollection<IEventReport> Collect()
        {
            // Entries from which no EventIdentifier can be built are dropped here, because both
            // report builders construct one from the same time and record ID. ToArray materializes
            // the query, so the event log is read once for both passes.
            var eventLogEntries = GetRecentEventLogEntries().Where(e => EventIdentifier.CanCreate(e.TimeCreatedUtc, e.RecordId)).ToArray();

            IEnumerable<IEventReport> events = GetUnhandledProductCrashes(eventLogEntries)
                .Concat(GetEventsFromProductSource(eventLogEntries));

            // History is read before the new identifiers are added below, so this call still
            // returns the reports it is about to record.
            var eventsToSkip = _eventHistory.GetAll();
            var eventsToReturn = ReduceReports(events, eventsToSkip);

            LogNewEventReports(eventsToReturn);
            var eventsToSave = eventsToReturn.Select(x => x.Id).ToArray();
            _eventHistory.AddRange(eventsToSave);

            return eventsToReturn;
        }

        /// <summary>
        /// An application-error entry counts as a product crash when its application name contains
        /// the company name, or when its application path contains any of the EPP executable paths.
        /// Both are ordinal, case-sensitive substring checks, and both providers are queried again
        /// for each entry.
        /// </summary>
        private IEnumerable<IEventReport> GetUnhandledProductCrashes(IEnumerable<IEventLogEntry> events)
        {
            return events
                .OfType<IApplicationErrorEventLogEntry>()
                .Where(
                    e => e.ApplicationName.Contains(_productInformationProvider.GetCompanyName())
                         || _eppInformationProvider.GetEppExecutablesPaths().Any(x => e.ApplicationPath.Contains(x)))
                .Select(
                    e => new EventReport(
                        new EventIdentifier(e.TimeCreatedUtc, e.RecordId),
                        e.ProviderName,
                        e.GetErrorMessage(),
                        e.ApplicationName,
                        e.ApplicationVersion,
                        EventType.ApplicationCrash));
        }

        private IEnumerable<IEventReport> GetEventsFromProductSource(IEnumerable<IEventLogEntry> events)
        {
            return events
                .OfType<ITextEventLogEntry>()
                .Where(IsProductEvent)
                .Select(
                    e => new EventReport(
                        new EventIdentifier(e.TimeCreatedUtc, e.RecordId),
                        e.ProviderName,
                        e.Description,
                        null,
                        null,
                        EventType.Error));
        }

        /// <summary>
        /// Text entries qualify when the provider name contains the company name, unless an ignore
        /// condition names exactly that provider and is met. IsMet is evaluated only for conditions
        /// whose provider name matches.
        /// </summary>
        private bool IsProductEvent(ITextEventLogEntry entry)
        {
            return entry.ProviderName.Contains(_productInformationProvider.GetCompanyName())
                   && !_providerIgnoreConditions.Any(c => c.ProviderName == entry.ProviderName && c.IsMet());
        }

        /// <summary>
        /// The HashSet collapses reports that compare equal, so the result holds no duplicates by
        /// the report type's own equality.
        /// </summary>
        private static HashSet<IEventReport> ReduceReports(
            IEnumerable<IEventReport> reports,
            IReadOnlyCollection<IEventIdentifier> toExclude)
        {
            return reports
                .Where(r => !toExclude.Contains(r.Id))
                .ToHashSet();
        }

        /// <summary>
        /// Get the Windows Event Log entries which look like errors and were created in the past 5 days.
        /// </summary>
        private IList<IEventLogEntry> GetRecentEventLogEntries()
        {
            const string logName = "Application";
            // Five days is 432,000,000 ms. timediff(@SystemTime) gives the entry's age in
            // milliseconds, so the event log query itself filters out older entries.
            var fiveDaysInMilliseconds = (long)TimeSpan.FromDays(5).TotalMilliseconds;
            // Only Level 2 entries with event ID 0 or 1000 in that window pass this filter, so
            // nothing else reaches the typed filters in Collect.
            string query = $"*[System[(Level={LogLevelError}) and (EventID={CustomError} or EventID={ApplicationError})"
                           + $" and TimeCreated[timediff(@SystemTime) <= {fiveDaysInMilliseconds}]]]";

            // ReverseDirection yields the newest entries first.
            var eventLogQuery = new EventLogQuery(logName, PathType.LogName, query) { ReverseDirection = true };
            return _eventLogEnumerator.GetEvents(eventLogQuery);
        }

        private void LogNewEventReports(IEnumerable<IEventReport> reports)
        {
            foreach (var report in reports)
            {
                _logger.Debug("{EventName} found in Windows Event Log: {@Report}", report.EventType.GetName(), report);
            }
        }
    }
}
