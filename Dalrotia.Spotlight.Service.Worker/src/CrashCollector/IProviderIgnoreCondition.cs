/*
 * Pairs an event provider name with a check of whether its condition currently holds.
 */
namespace Dalrotia.Spotlight.Service.Worker.CrashCollector
{
    internal interface IProviderIgnoreCondition
    {
        string ProviderName { get; }

        bool IsMet();
    }
}
