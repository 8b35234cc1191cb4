/*
 * Defines a single parameterless operation that runs the excluded-products migration.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.Caching
{
    public interface IExcludedProductsMigration
    {
        void Run();
    }
}
