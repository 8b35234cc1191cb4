/*
 * Journal of service-start-timeout handling entries, added one at a time and read back as a list.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Worker.Tasks.ServiceControlManagerEventHandling
{
    public interface IServiceStartTimeoutHandlingJournal
    {
        void AddEntry(ServiceStartTimeoutHandlingJournalEntry entry);

        IList<ServiceStartTimeoutHandlingJournalEntry> GetEntries();
    }
}
