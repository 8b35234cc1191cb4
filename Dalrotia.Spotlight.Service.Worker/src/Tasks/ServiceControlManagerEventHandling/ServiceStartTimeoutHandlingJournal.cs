/*
 * Persists start-timeout handling records in the worker database collection
 * "ServiceStartAttempts". The timeout handler reads them to find already handled records and to
 * apply its rate limit.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Common.Guards;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Worker.Tasks.ServiceControlManagerEventHandling
{
    [ExportEx(typeof(IServiceStartTimeoutHandlingJournal))]
    internal class ServiceStartTimeoutHandlingJournal : IServiceStartTimeoutHandlingJournal
    {
        private const string CollectionName = "ServiceStartAttempts";

        private readonly IWorkerDatabase _database;

        public ServiceStartTimeoutHandlingJournal(IWorkerDatabase database)
        {
            _database = database;
        }

        public void AddEntry(ServiceStartTimeoutHandlingJournalEntry entry)
        {
            Guard.NotNull(entry, nameof(entry));

            _database.UpdateOrInsert(CollectionName, entry);
        }

        /// <summary>
        /// Reads the whole collection into a new list on each call, so every filter over it scans
        /// all stored entries.
        /// </summary>
        public IList<ServiceStartTimeoutHandlingJournalEntry> GetEntries()
        {
            return _database.GetCollection<ServiceStartTimeoutHandlingJournalEntry>(CollectionName).ToList();
        }
    }
}
