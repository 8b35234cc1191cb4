/*
 * Contract for the scheduled startup backend: update it from a list of startup items and get a
 * bool back, remove invalid entries, or clear everything.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Backend
{
    public interface IScheduledStartupBackend
    {
        bool Update(List<IStartupItemBase> items);
        void RemoveInvalidEntries();
        void Clear();
    }
}
