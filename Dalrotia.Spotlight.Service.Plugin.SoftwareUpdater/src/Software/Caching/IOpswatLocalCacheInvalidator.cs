/*
 * Exposes one call that invalidates the local cache only when it is outdated.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.Caching
{
    public interface IOpswatLocalCacheInvalidator
    {
        void InvalidateIfOutdated();
    }
}
