namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.Caching
{
    using System.Collections.Generic;
    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

    /// <summary>
    /// Persists detected and excluded products.
    /// </summary>
    public interface IProductCache
    {
        ICollection<CachedProduct> GetDetectedProducts();

        /// <summary>
        /// This will overwrite all children of <see cref="ScanResult"/>!
        /// </summary>
        void SetDetectedProducts(ICollection<Product> products);

        /// <summary>
        /// Returns what was stored by the Set and Add methods below.
        /// </summary>
        ICollection<CachedProduct> GetExcludedProducts();

        /// <summary>
        /// This will add new elements to the existing ones!
        /// </summary>
        void AddExcludedProducts(IEnumerable<CachedProduct> products);

        /// <summary>
        /// This will overwrite all children of <see cref="Settings.SWUExcludedApps"/>!
        /// </summary>
        void SetExcludedProducts(ICollection<CachedProduct> products);

        /// <summary>
        /// Removes a single exclusion by its identifier.
        /// </summary>
        void RemoveExcludedProduct(ProductIdentifier product);
    }
}
