/*
 * Offers a single operation that invalidates the cached license data.
 */
namespace Dalrotia.Spotlight.Service.Licensing
{
    public interface ILicenseCacheInvalidator
    {
        void InvalidateCache();
    }
}
