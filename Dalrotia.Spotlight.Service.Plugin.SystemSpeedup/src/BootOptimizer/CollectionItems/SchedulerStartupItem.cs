/*
 * Holds a scheduled-task startup entry; with no Equals override, two instances are equal only when
 * they are the same object.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems
{
    public class SchedulerStartupItem : StartupItemBase, ISchedulerStartupItem
    {
        public string Path { get; set; }
        public string TargetFileName { get; set; }
        public string TargetArgs { get; set; }
        public string SystemRestore { get; set; }
        public string Description { get; set; }
    }
}
