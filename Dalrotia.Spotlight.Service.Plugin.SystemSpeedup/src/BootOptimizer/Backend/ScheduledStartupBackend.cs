/*
 * Exposes the static ScheduledStartup operations through IScheduledStartupBackend for the
 * container. Each call builds and disposes its own ScheduledStartup. Only Update passes back a
 * success flag; RemoveInvalidEntries and Clear drop the result.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Backend;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend
{
    [ExportEx(typeof(IScheduledStartupBackend), IfAlreadyExported.AppendNotKeyed)]
    public class ScheduledStartupBackend : IScheduledStartupBackend
    {
        public bool Update(List<IStartupItemBase> items)
        {
            return ScheduledStartup.Update(items);
        }

        public void RemoveInvalidEntries()
        {
            ScheduledStartup.RemoveInvalidEntries();
        }

        public void Clear()
        {
            ScheduledStartup.Clear();
        }
    }
}
