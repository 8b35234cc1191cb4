/*
 * Handler for service control manager event-log entries: CanHandle selects the matching entries,
 * and Handle processes one entry and returns a bool.
 */
using Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries;

namespace Dalrotia.Spotlight.Service.Worker.Tasks.ServiceControlManagerEventHandling
{
    public interface IServiceControlManagerEventHandler
    {
        bool CanHandle(IEventLogEntry eventLogEntry);

        bool Handle(IEventLogEntry eventLogEntry);
    }
}
