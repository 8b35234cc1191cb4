/*
 * Contract for storing and listing already recorded event identifiers, plus a check of whether the
 * history store exists yet.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries;

namespace Dalrotia.Spotlight.Service.Worker.CrashCollector
{
    internal interface IEventHistory
    {
        bool AddRange(IReadOnlyCollection<IEventIdentifier> identifiers);

        IReadOnlyCollection<IEventIdentifier> GetAll();

        bool IsInitialized();
    }
}
