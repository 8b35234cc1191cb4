/*
 * Reports through a single read-only flag whether this experiment is active.
 */
namespace Dalrotia.Spotlight.Common.Utils.Experiments
{
    public interface ILansazoSmartScanExperiment
    {
        bool IsActive { get; }
    }
}
