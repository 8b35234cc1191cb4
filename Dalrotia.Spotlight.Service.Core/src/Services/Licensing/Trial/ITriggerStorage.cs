/*
 * Adds trigger storage entries one at a time and reads all of them back as a List.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Trial
{
    public interface ITriggerStorage
    {
        void Add(TriggerStorageEntry entry);
        List<TriggerStorageEntry> GetAll();
    }
}
