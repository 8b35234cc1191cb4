using Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;

namespace Dalrotia.Spotlight.Common.Utils.EventLogs
{
    /// <summary>
    /// Enumerate System/Security EventLogs and extract all relevant fields
    /// </summary>
    public interface IEventLogEnumerator
    {
        /// <summary>
        /// Executes the query and returns application entries.
        /// </summary>
        /// <param name="eventLogQuery">The event log query instance.</param>
        /// <returns></returns>
        IList<IEventLogEntry> GetEvents(EventLogQuery eventLogQuery);
    }
}
