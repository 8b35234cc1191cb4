/*
 * Weekly update stats storage that adds an explicit Refresh of its cache.
 */
namespace Dalrotia.Spotlight.Common.Utils.Statistics
{
    public interface IWeeklyUpdateStatsCachedStorage : IWeeklyUpdateStatsStorage
    {
        void Refresh();
    }
}
