/*
 * Describes a scheduler-type startup item on top of IStartupItemBase; SystemRestore is its only
 * settable member and the rest are read-only.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer
{
    public interface ISchedulerStartupItem : IStartupItemBase
    {
        string TargetFileName { get; }

        string Path { get; }

        string TargetArgs { get; }

        string SystemRestore { get; set; }

        string Description { get; }
    }
}
