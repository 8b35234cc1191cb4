namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.Caching
{
    using System.Collections.Generic;
    using System.Linq;
    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
    using Dalrotia.Spotlight.Common.Utils.Settings;
    using Dalrotia.Spotlight.Service.Core.Interface.Settings;
    using DryIocAttributes;

    /// <summary>
    /// Keeps the products of the last scan and the products the user excluded in the global
    /// settings, each list under its own entry.
    /// </summary>
    [ExportEx(typeof(IProductCache))]
    internal sealed class ProductCache : IProductCache
    {
        private const string DetectedProductsEntry = "ScanResult";
        private const string ExcludedProductsEntry = "SWUExcludedApps";

        private readonly IGlobalSettings _settings;
        private readonly object _excludedProductsLock = new object();

        public ProductCache(IGlobalSettings settings)
        {
            _settings = settings;
        }

        public ICollection<CachedProduct> GetDetectedProducts() => Read(DetectedProductsEntry);

        public void SetDetectedProducts(ICollection<Product> products) =>
            Write(DetectedProductsEntry, products.Select(CachedProduct.FromProduct).ToList());

        public ICollection<CachedProduct> GetExcludedProducts() => Read(ExcludedProductsEntry);

        /// <summary>
        /// A product already excluded (same id) is not added again.
        /// </summary>
        public void AddExcludedProducts(IEnumerable<CachedProduct> products)
        {
            lock (_excludedProductsLock)
            {
                var excludedProducts = Read(ExcludedProductsEntry);
                foreach (var product in products)
                {
                    if (excludedProducts.All(excluded => !Equals(excluded.Id, product.Id)))
                    {
                        excludedProducts.Add(product);
                    }
                }

                Write(ExcludedProductsEntry, excludedProducts);
            }
        }

        public void SetExcludedProducts(ICollection<CachedProduct> products)
        {
            lock (_excludedProductsLock)
            {
                Write(ExcludedProductsEntry, products.ToList());
            }
        }

        public void RemoveExcludedProduct(ProductIdentifier product)
        {
            lock (_excludedProductsLock)
            {
                Write(ExcludedProductsEntry, Read(ExcludedProductsEntry).Where(excluded => !Equals(excluded.Id, product)).ToList());
            }
        }

        private List<CachedProduct> Read(string entry) =>
            _settings.Read<List<CachedProduct>>(SettingsSections.SoftwareUpdater, entry, null) ?? new List<CachedProduct>();

        private void Write(string entry, List<CachedProduct> products) =>
            _settings.Write(SettingsSections.SoftwareUpdater, entry, products);
    }
}
