/*
 * Selects how product ids are reduced: by priority alone, or also aware of cancel and retry.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    public enum ReducerStrategy
    {
        PriorityAware,
        PriorityAndCancelOrRetryAware
    }
}
