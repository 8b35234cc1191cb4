/*
 * Declares the file name setting for the persistent cache store.
 */
namespace Dalrotia.Spotlight.Service.Core.Caching.Database
{
    public interface IPersistentCacheConfiguration
    {
        string FileName { get; }
    }
}
